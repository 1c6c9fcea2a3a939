/*
 * Sets up the game's StrangeIoC MVCS context. The constructor takes three components that already
 * exist on the root object, and mapBindings hands those out as fixed values. It also makes the
 * models, services and plain signals shared singletons and ties each command signal to its
 * command. Launch then fills the item and IAP config models from StoreData, routes GameData's
 * scene-switch requests into GameLoadLevelSignal, switches the main controller's object on and
 * requests the cover page.
 */
namespace TabTale.Zenmenia
{
    using strange.extensions.context.impl;
    using TabTale.Analytics;
    using TabTale.Publishing;
    using UnityEngine;

    /// <summary>
    /// Binds every injected type: models, services and signals as singletons, the root's
    /// controllers as themselves, and each command to its signal. On launch it wakes the
    /// controllers and enters the first scene.
    /// </summary>
    public class GameContext : MVCSContext
    {
        /// <summary>
        /// Scene components handed in by the constructor; mapBindings binds them by value, so
        /// injection gives these very objects rather than new ones.
        /// </summary>
        private GameMainController mMainController;
        private GamePluginManager mPluginManager;
        private GamePlayerDressController mDressController;

        /// <summary>
        /// pView goes to the base context; the other three are only stored here, for mapBindings to
        /// bind as given.
        /// </summary>
        public GameContext(MonoBehaviour pView, GameMainController pMainController, GamePluginManager pPluginManager, GamePlayerDressController pDressController)
            : base(pView)
        {
            mMainController = pMainController;
            mPluginManager = pPluginManager;
            mDressController = pDressController;
        }

        /// <summary>
        /// Runs before Launch during the context's start-up, so everything Launch asks the
        /// injection binder for is bound by then.
        /// </summary>
        protected override void mapBindings()
        {
            injectionBinder.Bind<GameMainController>().ToValue(mMainController);
            injectionBinder.Bind<GamePluginManager>().ToValue(mPluginManager);
            injectionBinder.Bind<GamePlayerDressController>().ToValue(mDressController);

            // ToSingleton makes one shared instance, so every view and command that injects
            // GameData or one of these models sees the same state.
            injectionBinder.Bind<GameData>().ToSingleton();
            injectionBinder.Bind<GameRecordStateModel>().ToSingleton();
            injectionBinder.Bind<InventoryStateModel>().ToSingleton();
            injectionBinder.Bind<SoundManager>().ToSingleton();
            // Interfaces are bound to their implementations, so injectees ask for the interface
            // and get the single implementing instance.
            injectionBinder.Bind<IModalityManager>().To<ModalityManager>().ToSingleton();
            injectionBinder.Bind<NetworkCheck>().ToSingleton();
            injectionBinder.Bind<IBillingService>().To<BillingService>().ToSingleton();
            injectionBinder.Bind<ItemConfigModel>().ToSingleton();
            injectionBinder.Bind<IAPConfigModel>().ToSingleton();
            injectionBinder.Bind<IAnalyticsService>().To<AnalyticsService>().ToSingleton();
            injectionBinder.Bind<ILocationManager>().To<LocationManager>().ToSingleton();
            injectionBinder.Bind<IRewardedAds>().To<RewardedAds>().ToSingleton();
            injectionBinder.Bind<StoreManager>().ToSingleton();
            injectionBinder.Bind<IRateUsService>().To<RateUsService>().ToSingleton();
            injectionBinder.Bind<RateUsStateModel>().ToSingleton();
            injectionBinder.Bind<IAppInfo>().To<AppInfo>().ToSingleton();
            injectionBinder.Bind<IBackButtonService>().To<BackButtonService>().ToSingleton();
            injectionBinder.Bind<GeneralParameterConfigModel>().ToSingleton();

            // Signals are singletons too: a view that dispatches one and a listener that
            // subscribes to it must hold the same instance, or the dispatch reaches no one.
            injectionBinder.Bind<RequestRestoreSignal>().ToSingleton();
            injectionBinder.Bind<PurchasesRestoredSignal>().ToSingleton();
            injectionBinder.Bind<BillerInitDoneSignal>().ToSingleton();
            injectionBinder.Bind<RequestInterstitialSignal>().ToSingleton();
            injectionBinder.Bind<LocationClosedSignal>().ToSingleton();
            injectionBinder.Bind<RewardedAdReadySignal>().ToSingleton();
            injectionBinder.Bind<GameDelayLoadLevelSignal>().ToSingleton();
            injectionBinder.Bind<GameLoadLevelFinishedSignal>().ToSingleton();
            injectionBinder.Bind<GameSceneLockMaskSignal>().ToSingleton();
            injectionBinder.Bind<GameShowNormalStoreSignal>().ToSingleton();
            injectionBinder.Bind<GameShowMiniStoreSignal>().ToSingleton();
            injectionBinder.Bind<RequestRefreshButtonRvSignal>().ToSingleton();
            injectionBinder.Bind<GameCommonNameButtonSignal>().ToSingleton();
            injectionBinder.Bind<GameCommonIdButtonSignal>().ToSingleton();
            injectionBinder.Bind<BrushItemClickSigin>().ToSingleton();
            injectionBinder.Bind<PhotoAlbumSaveImageSignal>().ToSingleton();
            injectionBinder.Bind<PhotoInitBgImageByTypeSignal>().ToSingleton();
            injectionBinder.Bind<PhotoStudioBgImageMoveSignal>().ToSingleton();
            injectionBinder.Bind<InitUICategoryItemButtonSignal>().ToSingleton();
            injectionBinder.Bind<UICategoryItemButtonSelectSignal>().ToSingleton();
            injectionBinder.Bind<GamePaueseSignal>().ToSingleton();
            injectionBinder.Bind<GameResumeSignal>().ToSingleton();
            injectionBinder.Bind<StorePopupCloseSignal>().ToSingleton();
            injectionBinder.Bind<RateUsCloseSignal>().ToSingleton();
            injectionBinder.Bind<InvitationGoNowSigin>().ToSingleton();
            injectionBinder.Bind<PaintingCategoryClickSigin>().ToSingleton();
            injectionBinder.Bind<ProducteItemClickSingle>().ToSingleton();
            injectionBinder.Bind<RequestRewardedAdsSignal>().ToSingleton();
            injectionBinder.Bind<RewardedAdResultSignal>().ToSingleton();
            injectionBinder.Bind<RewardedAdClosedSignal>().ToSingleton();
            injectionBinder.Bind<RequestUpdatePriceSignal>().ToSingleton();
            injectionBinder.Bind<ResultPurchaseProductSignal>().ToSingleton();
            injectionBinder.Bind<GameSceneLockAutoToMiniStore>().ToSingleton();
            injectionBinder.Bind<ResultClothAssetBundleSignal>().ToSingleton();
            injectionBinder.Bind<ResultAssetIconSignal>().ToSingleton();
            injectionBinder.Bind<ResultAssetMaterialSignal>().ToSingleton();
            injectionBinder.Bind<GameDesignCharacterFinishedSignal>().ToSingleton();
            injectionBinder.Bind<TapGestureSignal>().ToSingleton();
            injectionBinder.Bind<DragGestureSignal>().ToSingleton();
            injectionBinder.Bind<SwipeGestureSignal>().ToSingleton();
            // Without ToSingleton, each injection of TallenorAssetData builds a new instance.
            injectionBinder.Bind<TallenorAssetData>().To<TallenorAssetData>();

            // Each dispatch of a command-bound signal runs a new instance of its command, with the
            // signal's payload available to it by injection.
            commandBinder.Bind<GameLoadLevelSignal>().To<GameLoadLevelButtonCommand>();
            commandBinder.Bind<RequestGeneralLocalNotificationSignal>().To<RequestGeneralLocalNotificationCommand>();
            commandBinder.Bind<GameDesignDressSignal>().To<GameDesignDressCommand>();
            commandBinder.Bind<GameDesignFaceliftSignal>().To<GameDesignFaceliftCommand>();
            commandBinder.Bind<GameMegaMorphSignal>().To<GameMegaMorphCommand>();
            commandBinder.Bind<GameDesignSkinColorByColorSignal>().To<GameDesignSkinColorByColorCommand>();
            commandBinder.Bind<GameDesignSkinColorByTextureSignal>().To<GameDesignSkinColorByTextureCommand>();
            commandBinder.Bind<RequestClothAssetBundleSignal>().To<RequestAssetBundleCommand>();
            commandBinder.Bind<RequestAssetIconSignal>().To<RequestAssetIconCommand>();
            commandBinder.Bind<RequestAssetMaterialSignal>().To<RequestAssetMaterialCommand>();
            commandBinder.Bind<RequestPurchaseProductSignal>().To<RequestPurchaseProductCommand>();
            commandBinder.Bind<RequestRestoreSignal>().To<RestorePurchasesCommand>();
            commandBinder.Bind<GameShowRateUsSignal>().To<GameShowRateUsCommand>();
            commandBinder.Bind<GameForParentButtonSignal>().To<GameForParentButtonCommand>();
            commandBinder.Bind<PhotoAlbumSaveImageSignal>().To<PhotoAlbumSaveImageCommand>();
        }

        /// <summary>
        /// Runs once the bindings are mapped. The configs are loaded and the scene-switch listener
        /// is attached before the first scene is requested.
        /// </summary>
        public override void Launch()
        {
            // The config database holds the store's rows, as StoreData gives them.
            IAPConfigModel pIAPConfigModel = injectionBinder.GetInstance<IAPConfigModel>();
            ItemConfigModel pItemConfigModel = injectionBinder.GetInstance<ItemConfigModel>();
            // Each StoreData row feeds both models, so an item and its IAP entry come from the
            // same row.
            foreach (StoreConfigData pConfig in StoreData.Instance.m_ConfigData.Values)
            {
                pIAPConfigModel.AddConfig(pConfig.GetDBIAPData());
                pItemConfigModel.AddConfig(pConfig.GetDBItemData());
            }

            // Taken from the injection binder, so it is the instance the command binder ties to
            // GameLoadLevelButtonCommand; dispatching it runs that command.
            GameLoadLevelSignal pLoadLevelSignal = injectionBinder.GetInstance<GameLoadLevelSignal>();
            // The tutorial's scene switches go through the same loading as every other.
            injectionBinder.GetInstance<GameData>().switchSceneByIdSignal.AddListener(pLoadLevelSignal.Dispatch);

            // The main controller is switched on only after the bindings and the scene-switch
            // listener exist.
            mMainController.gameObject.SetActive(true);
            // CoverPage is the first scene on every launch, and it goes through the same command
            // as every later load.
            pLoadLevelSignal.Dispatch(GameSceneID.CoverPage);
        }
    }
}
