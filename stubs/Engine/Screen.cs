// Stand-in for UnityEngine.Screen: the simulated screen size in pixels (host-settable; 1920x1080 after ResetWorld).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }
}
