// Stand-in for Unity's UnityEngine.SceneManagement: scene loading through EngineLoop (at the
// start of the next frame, as Unity does) and the loaded events.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string m_Name;
        readonly int m_BuildIndex;

        internal Scene(string name, int buildIndex)
        {
            m_Name = name;
            m_BuildIndex = buildIndex;
        }

        public string name { get { return m_Name; } }
        public int buildIndex { get { return m_BuildIndex; } }
        /// <summary>
        /// Fixed at true in this stub, while Unity reports false for a scene that is not loaded or
        /// is still loading.
        /// </summary>
        public bool isLoaded { get { return true; } }
        public bool IsValid() { return m_Name != null; }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager()
        {
            EngineLoop.Resetting += () =>
            {
                sceneLoaded = null;
                sceneUnloaded = null;
                activeSceneChanged = null;
            };
        }

        public static Scene GetActiveScene() { return EngineLoop.s_ActiveScene; }

        public static void LoadScene(string sceneName) { EngineLoop.LoadScene(sceneName, null); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            EngineLoop.LoadScene(sceneName, op);
            return op;
        }

        internal static void RaiseUnloaded(Scene scene) { sceneUnloaded?.Invoke(scene); }

        internal static void RaiseLoaded(Scene old, Scene scene)
        {
            // The mode passed is always Single because this stub has no additive loading.
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
            activeSceneChanged?.Invoke(old, scene);
        }
    }
}
