// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode). A "scene" is a builder the host
// registered with EngineHost.RegisterScene(buildIndex, name, build). LoadScene runs at once (Unity defers it to the
// next frame): Single first destroys every object not passed to DontDestroyOnLoad (OnDisable/OnDestroy run) and
// forgets the loaded scenes; then build() runs and the objects it creates belong to the new scene (their Awake and
// OnEnable run as they are created, Start at the next frame). Additive adds a scene after the loaded ones.
// GetSceneAt(0) is the first loaded scene. Objects made outside any load belong to the first loaded scene, or to a
// default scene "Untitled" (build index -1) that is created for them (then sceneCount is 1).
using System;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        static int s_Handles;
        public readonly string name;
        public readonly int buildIndex;
        public readonly int handle = ++s_Handles;
        public SceneData(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }

    internal static class SceneLoader
    {
        internal static int FindRegistered(string name)
        {
            foreach (var kv in Runtime.Registered) if (kv.Value.name == name) return kv.Key;
            return int.MinValue;
        }

        internal static void Load(int buildIndex, SceneManagement.LoadSceneMode mode)
        {
            if (!Runtime.Registered.TryGetValue(buildIndex, out var rec))
            {
                Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded because it is not registered.");
                return;
            }
            if (mode == SceneManagement.LoadSceneMode.Single)
            {
                foreach (GameObject root in Runtime.Roots())
                    if (!root.m_Destroyed && root.m_Scene != Runtime.DontDestroyScene) Runtime.DestroyNow(root);
                Runtime.LoadedScenes.Clear();
                Runtime.Compact();
            }
            var sd = new SceneData(rec.name, buildIndex);
            Runtime.LoadedScenes.Add(sd);
            Runtime.Building.Push(sd);
            try { rec.build?.Invoke(); }
            finally { Runtime.Building.Pop(); }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }

        public string name => m_Data?.name;
        public int buildIndex => m_Data?.buildIndex ?? -1;

        public bool Equals(Scene other) => m_Data == other.m_Data;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => m_Data?.handle ?? 0;
    }

    public static class SceneManager
    {
        public static int sceneCount => Runtime.LoadedScenes.Count;

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= Runtime.LoadedScenes.Count)
                throw new ArgumentException("GetSceneAt: index " + index + " is out of range (sceneCount " + sceneCount + ").");
            return new Scene(Runtime.LoadedScenes[index]);
        }

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => SceneLoader.Load(sceneBuildIndex, mode);
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            int index = SceneLoader.FindRegistered(sceneName);
            if (index == int.MinValue)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it is not registered.");
                return;
            }
            SceneLoader.Load(index, mode);
        }
    }
}
