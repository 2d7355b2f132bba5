// Stand-in for UnityEngine.Application. isEditor and isPlaying are host-settable (false and true by default: the
// editor-only debug paths and edit mode stay off). persistentDataPath is EngineHost.SaveFolder. OpenURL opens nothing: it
// records the URL in LastOpenedURL (host-readable) and prints it. CanStreamedLevelBeLoaded is true for a scene
// registered with EngineHost.RegisterScene.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static bool isEditor { get; set; }
        public static bool isPlaying { get; set; } = true;
        public static string version { get; } = "1.0";
        public static string bundleIdentifier { get; } = "com.example.aceswings";

        public static string persistentDataPath
        {
            get
            {
                string dir = EngineHost.SaveFolder;
                try { Directory.CreateDirectory(dir); } catch (Exception) { }
                return dir;
            }
        }

        /// <summary>Host-readable: the last URL passed to OpenURL (null after ResetWorld).</summary>
        public static string LastOpenedURL { get; internal set; }

        public static void OpenURL(string url)
        {
            LastOpenedURL = url;
            Console.WriteLine("[Application.OpenURL] " + url);
        }

        public static bool CanStreamedLevelBeLoaded(string levelName) => SceneLoader.FindRegistered(levelName) != int.MinValue;
    }
}
