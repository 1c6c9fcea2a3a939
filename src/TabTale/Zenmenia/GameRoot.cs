/*
 * Makes the controllers object, its components and the dialog canvas before the context, so the
 * main, plugin and dress controllers given to GameContext already exist; the context is then
 * assigned to the view and started.
 */
namespace TabTale.Zenmenia
{
    using strange.extensions.context.impl;
    using UnityEngine;

    /// <summary>
    /// The object that starts the game: it creates the context, holds the main controller and the
    /// dialog canvas, and stays over scene loads.
    /// </summary>
    public class GameRoot : ContextView
    {
        void Awake()
        {
            // Children made below go with the root, so they also survive scene loads.
            DontDestroyOnLoad(gameObject);

            GameObject pControllers = new GameObject("GameMainController");
            // While this object stays inactive, Unity holds back Awake and OnEnable of the
            // components added below.
            pControllers.SetActive(false);
            pControllers.transform.SetParent(transform, false);
            GameMainController pMainController = pControllers.AddComponent<GameMainController>();
            GamePluginManager pPluginManager = pControllers.AddComponent<GamePluginManager>();
            GamePlayerDressController pDressController = pControllers.AddComponent<GamePlayerDressController>();
            pControllers.AddComponent<GameMoodBarView>();
            pControllers.AddComponent<GameStoreController>();
            pControllers.AddComponent<GameGestureView>();
            new GameObject("ScreenMask", typeof(GameScreenMask)).transform.SetParent(pControllers.transform, false);
            new GameObject("DialogCanvas").transform.SetParent(transform, false);

            GameContext pContext = new GameContext(this, pMainController, pPluginManager, pDressController);
            context = pContext;
            pContext.Start();
        }
    }
}
