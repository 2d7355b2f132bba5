// Stand-in for UnityEngine.LODGroup: nothing is drawn, so ForceLOD has no effect.
namespace UnityEngine
{
    public class LODGroup : Component
    {
        public void ForceLOD(int index) { }
    }
}
