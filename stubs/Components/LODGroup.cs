// Stand-in for UnityEngine.LODGroup: remembers the level forced with ForceLOD (host: forcedLOD, -1 = none).
namespace UnityEngine
{
    public class LODGroup : Component
    {
        public int forcedLOD { get; private set; } = -1;

        public void ForceLOD(int index) { forcedLOD = index; }
    }
}
