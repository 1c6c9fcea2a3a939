/*
 * Loads a new scene behind a transition overlay and may show an interstitial ad on the way.
 * Execute rejects the request while a transition is running, updates the scene ids and rate-us
 * list, and starts LoadNewSceneProcess on the main controller. The coroutine switches to an empty
 * scene, optionally shows the ad, loads the target scene, and waits on the delay signal. It then
 * calls OnSceneLoadFinished, which clears the controller's busy flag, removes listeners and
 * releases the retained command. GameMainController.SceneTransitionFinished is the shared lock
 * that keeps loads from overlapping.
 */
namespace TabTale.Zenmenia
{
    using System.Collections;
    using System;
    using strange.extensions.command.impl;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using TabTale.Core.Application;
    using TabTale.Publishing;

    public class GameLoadLevelButtonCommand : Command
	{
		[Inject] public GameData mData { get; set; }
		[Inject] public GameMainController mainCtrl { get; set; }
		[Inject] public GameSceneID targetSceneId{ get; set; }
        [Inject] public GameDelayLoadLevelSignal delaySignal { get; set; }
        [Inject] public GameLoadLevelFinishedSignal finishedSignal { get; set; }
        [Inject] public RequestInterstitialSignal requestInterstitialSignal { get; set; }
        [Inject] public LocationClosedSignal interstitialAdResultSignal { get; set; }
        [Inject] public InventoryStateModel inventoryStateModel { get; set; }
        [Inject] public ILocationManager locationManager { get; set; }
        [Inject] public GameSceneLockMaskSignal lockMaskSignal { get; set; }
		[Inject] public SoundManager soundManager { get; set; }
		[Inject] public GameShowNormalStoreSignal showNormalStoreSignal { get; set; }

        private string targetSceneName;
        /// <summary>
        /// Set by OnInterstitialAdResult; the coroutine waits on it while the ad is up.
        /// </summary>
        private bool mIsInterstitialAdClosed = false;

        /// <summary>
        /// Latest value from GameDelayLoadLevelSignal; while true, the overlay stays up after the
        /// target scene loads.
        /// </summary>
        private bool delayLoadLevel = false;

        private string targetSceneTransitionResName = "Commons/UI Scene Transition";
        /// <summary>
        /// Set by the SceneLoaded callback and reset between the two scene switches.
        /// </summary>
        private bool isNewSceneLoaded;
        
		public override void Execute ()
		{
            // Taps during a running transition are ignored, so only one load runs at a time.
            if (!mainCtrl.SceneTransitionFinished) return;
            
                mainCtrl.SceneTransitionFinished = false;
                
                Debug.LogWarning("Scene ID = " + targetSceneId);

			// The store opens as a dialog instead of a scene, so the lock is released at once and
			// nothing is retained.
			if(targetSceneId == GameSceneID.Store)
			{
				showNormalStoreSignal.Dispatch();
				mainCtrl.SceneTransitionFinished = true;
				return;
			}

				// Retained until OnSceneLoadFinished, because the coroutine and signal listeners
				// outlive Execute.
				Retain();

				delaySignal.AddListener(OnFinishedLoadSignalEvent);
			
                // currentSceneId is set to the target before the lock check below, so
                // getCurSceneLock reports on the target scene.
                mData.lastSceneId = mData.currentSceneId;
                mData.currentSceneId = targetSceneId;

                // Only unlocked content scenes count toward rate-us, and each scene is listed
                // once.
                if (targetSceneId != GameSceneID.CoverPage
                    && targetSceneId != GameSceneID.Home
                    && targetSceneId != GameSceneID.Map
                    && targetSceneId != GameSceneID.None
                    && targetSceneId != GameSceneID.Store
                    && !mainCtrl.getCurSceneLock
                    && !mData.RateusSceneList.Contains(targetSceneId))
                {
                    mData.RateusSceneList.Add(targetSceneId);
                }

                RecordSceneSwitchFlurry();

				targetSceneName = mData.GetSceneName(targetSceneId);

                // The coroutine runs synchronously up to its first yield, so the ad listener added
                // next is in place before any ad can close.
                mainCtrl.StartCoroutine(LoadNewSceneProcess());
            
				interstitialAdResultSignal.AddListener(OnInterstitialAdResult);
		}

        IEnumerator LoadNewSceneProcess()
        {
            // DontDestroyOnLoad keeps the overlay alive across both scene switches until it is
            // destroyed near the end.
            GameObject pTransition = UnityEngine.Object.Instantiate(Resources.Load(targetSceneTransitionResName, typeof(GameObject))) as GameObject;
            UnityEngine.Object.DontDestroyOnLoad(pTransition);

            // Lets the current scene wind down; it can set delayEndScene to hold the switch.
            mData.endSceneSignal.Dispatch(targetSceneId);

            yield return new WaitForEndOfFrame();

            while (mData.delayEndScene)
            {
                yield return new WaitForEndOfFrame();
            }

            GameApplication.Instance.SceneManager.SceneLoaded += OnNewSceneLoaded;
            // Switching to "Empty" first unloads the old scene before the ad and the target scene.
            GameApplication.Instance.SceneManager.SwitchScene("Empty");

            while (!isNewSceneLoaded)
            {
                yield return new WaitForEndOfFrame();
            }

            GameApplication.Instance.SceneManager.SceneLoaded -= OnNewSceneLoaded;

			soundManager.StopSoundLayer(SoundLayer.Main);

            yield return new WaitForEndOfFrame();

            string pNoAdsId = StoreData.Instance.GetProductKey(GameProductId.NoAds);
            bool pNeedShowInterstitial = false;
            // No ad on the first load, when there was no previous scene.
            if (mData.lastSceneId != GameSceneID.None)
            {
                pNeedShowInterstitial = true;
            }
            // All four must hold: a previous scene, the controller allows ads (false for the first
            // 180 seconds after a new install), the ad location is ready, and NoAds is not owned.
            if (pNeedShowInterstitial && mainCtrl.shouldShowInterstitial && locationManager.IsReady(ApplicationLocation.SceneTransitions) && !inventoryStateModel.HasItem(pNoAdsId))
            {
                mIsInterstitialAdClosed = false;
				// The music and sound mute states are read before everything is muted, so a player
				// who had music off keeps it off after the ad, and sounds that were on come back.
				bool pAudioMuteStatus = soundManager.IsLayerMuted(SoundLayer.Music);
				bool pSoundMuteStatus = soundManager.IsLayerMuted(SoundLayer.Main);
				soundManager.StopSoundLayer(SoundLayer.Main);
				soundManager.MuteAllLayers();
                mData.muteGameMusicSignal.Dispatch(true);
                locationManager.Show(ApplicationLocation.SceneTransitions);

                while (!mIsInterstitialAdClosed)
                {
                    yield return new WaitForEndOfFrame();
                }
				// If music was on, everything is unmuted; if only music was off, just the main
				// sound layer returns; if both were off, all stays muted.
				if (pAudioMuteStatus == false)
				{
	                mData.muteGameMusicSignal.Dispatch(false);
					soundManager.UnMuteAllLayers(true);
				}
				else if (pSoundMuteStatus == false)
				{
					soundManager.UnMuteLayer(SoundLayer.Main);
				}
            }

            yield return new WaitForSeconds(0.3f);

            // The flag is still true from the empty-scene load and must be cleared before waiting
            // for the target scene.
            isNewSceneLoaded = false;
            GameApplication.Instance.SceneManager.SceneLoaded += OnNewSceneLoaded;
            GameApplication.Instance.SceneManager.SwitchScene(targetSceneName);

            while (!isNewSceneLoaded)
            {
                yield return new WaitForEndOfFrame();
            }

            GameApplication.Instance.SceneManager.SceneLoaded -= OnNewSceneLoaded;

            // Another component can hold the overlay by dispatching true on
            // GameDelayLoadLevelSignal and free it with false.
            while (delayLoadLevel)
            {
                yield return new WaitForEndOfFrame();
            }

            UnityEngine.Object.Destroy(pTransition);

            yield return new WaitForEndOfFrame();
            // Assets from the old scene are freed only after the overlay is gone and the new scene
            // is up.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
            yield return new WaitForEndOfFrame();

            OnSceneLoadFinished();
        }

        void OnInterstitialAdResult(LocationResult pLocationResult)
        {
            // Either location counts as the ad closing, so the wait ends whichever one reports.
            if (pLocationResult.location == ApplicationLocation.Interstitial || pLocationResult.location == ApplicationLocation.SceneTransitions)
                mIsInterstitialAdClosed = true;
        }

        /// <summary>
        /// SceneTransitionFinished is set to true before finishedSignal is dispatched, so a handler of
        /// that signal can start another load.
        /// </summary>
        void OnSceneLoadFinished()
        {
            // Sets the drag threshold to half a centimetre; at 326 dpi, 0.5 * 326 / 2.54 = 64.17,
            // which becomes 64 pixels. A dpi of 0 (unknown) leaves it unchanged.
            if(EventSystem.current != null && Screen.dpi > 0)
                EventSystem.current.pixelDragThreshold = (int)(0.5f * Screen.dpi / 2.54f);

            mainCtrl.SceneTransitionFinished = true;
            delaySignal.RemoveListener(OnFinishedLoadSignalEvent);

            interstitialAdResultSignal.RemoveListener(OnInterstitialAdResult);

            finishedSignal.Dispatch();

            lockMaskSignal.Dispatch(true);

            // Release comes last, so the command stays alive while the signals above are
            // dispatched.
            Release();
        }

        void OnFinishedLoadSignalEvent(bool pResult)
        {
            delayLoadLevel = pResult;
        }

        void OnNewSceneLoaded(string pSceneName)
        {
            Debug.LogWarning("New Scene Loaded! " + pSceneName);
            isNewSceneLoaded = true;
        }
        private void RecordSceneSwitchFlurry()
        {
        }
	}

	/// <summary>
	/// The scene id dispatched here is what the load command receives as targetSceneId.
	/// </summary>
	public class GameLoadLevelSignal : strange.extensions.signal.impl.Signal<GameSceneID>
	{
	}

    public class GameLoadLevelFinishedSignal : strange.extensions.signal.impl.Signal
    {
    }

    public class GameDelayLoadLevelSignal : strange.extensions.signal.impl.Signal<bool>
    {
    }
}
