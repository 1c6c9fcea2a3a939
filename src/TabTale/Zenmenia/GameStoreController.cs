namespace TabTale.Zenmenia
{
    /// <summary>
    /// Opens the store popups when they are asked for, and the lock mask over a locked scene when
    /// a scene has been entered; GameSceneLockMaskSignal(false) takes the mask away.
    /// </summary>
    public class GameStoreController : GameView
    {
        private const string MainStorePrefab = "Commons/Game_MainStore_Popup";
        private const string MiniStorePrefab = "Commons/Game_MiniStore_Popup";
        private const string LockMaskPrefab = "Commons/Game_SceneLock_Popup";

        [Inject]
        public IModalityManager modalityManager { get; set; }
        [Inject]
        public GameMainController mainController { get; set; }
        [Inject]
        public GameShowNormalStoreSignal showNormalStoreSignal { get; set; }
        [Inject]
        public GameShowMiniStoreSignal showMiniStoreSignal { get; set; }
        [Inject]
        public GameSceneLockMaskSignal lockMaskSignal { get; set; }

        private IModalHandle mLockMaskHandle;

        protected override void OnRegister()
        {
            base.OnRegister();
            showNormalStoreSignal.AddListener(ShowNormalStore);
            showMiniStoreSignal.AddListener(ShowMiniStore);
            lockMaskSignal.AddListener(ProcessLockMask);
        }

        protected override void OnUnRegister()
        {
            showNormalStoreSignal.RemoveListener(ShowNormalStore);
            showMiniStoreSignal.RemoveListener(ShowMiniStore);
            lockMaskSignal.RemoveListener(ProcessLockMask);
            base.OnUnRegister();
        }

        private void ShowNormalStore()
        {
            modalityManager.Add(new AppModalHandle(MainStorePrefab, IModalMaskType.NonMasked), true);
        }

        private void ShowMiniStore(bool pFromSceneLock)
        {
            modalityManager.Add(new AppModalHandle(MiniStorePrefab, IModalMaskType.NonMasked), true);
        }

        private void ProcessLockMask(bool pShow)
        {
            if (pShow && mLockMaskHandle == null && mainController.getCurSceneLock)
            {
                // Listened to before it opens: a mask that closes itself while opening leaves no handle.
                AppModalHandle handle = new AppModalHandle(LockMaskPrefab, IModalMaskType.NonMasked);
                mLockMaskHandle = handle;
                handle.CloseCompleteEvent += pHandle => mLockMaskHandle = null;
                modalityManager.Add(handle, true);
            }
            else if (!pShow && mLockMaskHandle != null)
            {
                // A handle whose popup has already gone is dropped, not closed again.
                if (mLockMaskHandle.Parent == null)
                    mLockMaskHandle = null;
                else
                    mLockMaskHandle.Parent.GetComponent<AppModalView>().Close();
            }
        }
    }
}
