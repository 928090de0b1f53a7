// Stand-in of the engine's scene manager, written for this project. There are no scene files:
// loading scene NAME ends the objects of the old scene (not the DontDestroyOnLoad ones) and makes
// a placeholder root object named NAME carrying the scene's root script, the class NAME.Scene.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string sceneName;
        internal int index;
        public string name { get { return sceneName; } }
        /// <summary>
        /// The number of scenes loaded before this one (the first scene is 0), unlike Unity, where
        /// it is the scene's place in the build settings.
        /// </summary>
        public int buildIndex { get { return index; } }
        public bool isLoaded { get { return sceneName != null; } }
    }

    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public static class SceneManager
    {
        static Scene active;
        static string pending;
        static AsyncOperation pendingOperation;
        static int loads;

        public static event Action<Scene, Scene> activeSceneChanged;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        public static Scene GetActiveScene() { return active; }
        /// <summary>
        /// Gives the active scene for any index, unlike Unity, which gives the loaded scene at that
        /// index and throws when the index is out of range.
        /// </summary>
        public static Scene GetSceneAt(int index) { return active; }

        /// <summary>
        /// The mode is ignored, so every load replaces the old scene as Single does; in Unity,
        /// Additive keeps the scenes already loaded.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (Check(sceneName)) pending = sceneName;
        }

        /// <summary>The stand-in's build order: the first scene, then the other scene classes by name.</summary>
        public static void LoadScene(int buildIndex)
        {
            string[] build = Engine.ScriptTypes().Where(t => t.Name == "Scene" && t.Namespace != null && typeof(MonoBehaviour).IsAssignableFrom(t))
                .Select(t => t.Namespace).OrderBy(n => n == firstScene ? "" : n, StringComparer.Ordinal).ToArray();
            if (buildIndex >= 0 && buildIndex < build.Length) pending = build[buildIndex];
            else Debug.LogError("Cannot load scene: Invalid scene name (empty string) and invalid build index " + buildIndex);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Check(sceneName)) return null;
            pending = sceneName;
            pendingOperation = new AsyncOperation();
            return pendingOperation;
        }

        static bool Check(string sceneName)
        {
            if (SceneType(sceneName) != null) return true;
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        static Type SceneType(string sceneName)
        {
            Type t = Engine.FindScriptType(sceneName + ".Scene");
            return t != null && typeof(MonoBehaviour).IsAssignableFrom(t) ? t : null;
        }

        internal static void ProcessPending()
        {
            if (pending == null) return;
            string name = pending;
            AsyncOperation op = pendingOperation;
            pending = null;
            pendingOperation = null;
            LoadNow(name);
            op?.Complete();
        }

        internal static string firstScene;

        internal static void LoadNow(string sceneName)
        {
            if (firstScene == null) firstScene = sceneName;
            Type type = SceneType(sceneName);
            if (type == null) { Check(sceneName); return; }
            Scene previous = active;
            foreach (GameObject root in Engine.Roots().ToArray())
                if (!root.dontDestroyOnLoad) Engine.DestroyNow(root);
            if (previous.isLoaded) sceneUnloaded?.Invoke(previous);
            active = new Scene { sceneName = sceneName, index = loads++ };
            Console.WriteLine("[Scene] loaded " + sceneName);
            var sceneRoot = new GameObject(sceneName, false, true);
            sceneRoot.AddComponent(type);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
            activeSceneChanged?.Invoke(previous, active);
            if (previous.isLoaded) Engine.SendToAll("OnLevelWasLoaded", active.index);
        }

        internal static void ResetState()
        {
            active = default(Scene);
            firstScene = null;
            pending = null;
            pendingOperation = null;
            activeSceneChanged = null;
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}
