// Stand-in for UnityEngine.Resources: only UnloadUnusedAssets, which has nothing to unload here.
namespace UnityEngine
{
    public static class Resources
    {
        public static void UnloadUnusedAssets() { }
    }
}
