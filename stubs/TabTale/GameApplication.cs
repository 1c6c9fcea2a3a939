// Stand-in for the SDK's GameApplication: its SceneManager switches scenes through the engine's
// scene loading and raises SceneLoaded with the scene's name once it has loaded.
using System;

namespace TabTale.Core.Application
{
    public class GameApplication
    {
        static GameApplication s_Instance;

        static GameApplication()
        {
            UnityEngine.EngineLoop.Resetting += () => s_Instance = null;
        }

        public static GameApplication Instance
        {
            get { return s_Instance ?? (s_Instance = new GameApplication()); }
        }

        public GameSceneManager SceneManager { get; } = new GameSceneManager();
    }

    public class GameSceneManager
    {
        public event Action<string> SceneLoaded;

        public GameSceneManager()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => SceneLoaded?.Invoke(scene.name);
        }

        public void SwitchScene(string sceneName)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
        }
    }
}
