/*
 * A persistent main view that holds app-wide state and answers ownership and lock questions for
 * the rest of the game. On registration it copies the install flag, restores the current character
 * and saved character records, and starts purchase restoration on Android. Its lock queries follow
 * two paths: IsPurchased and IsSceneLocked check the inventory and then the billing service, while
 * GetSceneIsLocked checks the inventory only. GameLoadLevelButtonCommand reads
 * SceneTransitionFinished as its lock, along with shouldShowInterstitial and getCurSceneLock. It
 * also keeps the rate-us, daily gift, feed count and screen-touch state.
 */
namespace TabTale.Zenmenia
{
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine.Events;
    using TabTale.Core.Application;
    using UnityEngine.EventSystems;
    using System.Linq;
    using System;
    using TabTale.Publishing;
    

    public class GameMainController : GameView
    {
        public UnityEvent unityEvent;

        Transform canvasDialogTrans;
        [Inject] public GameRecordStateModel gameRecord { get; set; }
        [Inject] public GameData gameData { get; set; }
        [Inject] public InventoryStateModel inventoryStateModel { get; set; }
        [Inject] public RequestRestoreSignal requestRestoreSignal { get; set; }
        [Inject] public PurchasesRestoredSignal purchaseRestoredSignal { get; set; }
        [Inject] public NetworkCheck networkCheck { get; set; }
        [Inject] public IBillingService billingService { get; set; }
        [Inject] public ItemConfigModel itemConfigModel { get; set; }
        [Inject] public IAPConfigModel m_IAPConfigModel { get; set; } 
        [Inject] public BillerInitDoneSignal billerInitDoneSignal { get; set; }


        /// <summary>
        /// Holds the text passed to StartActivityIndicator and is cleared on stop.
        /// </summary>
        private string indicatorText = string.Empty;
        /// <summary>
        /// Keeps the indicator start and stop calls balanced.
        /// </summary>
        private bool mIndicatorIsShowing;

        private bool billingServiceIsReady = false;

        private GameObject shieldMaskObj;

        public bool rateUsShowed;

        GameScreenMask m_ScreenMask;
        /// <summary>
        /// m_ScreenMask is found here, so SetTouchEnable and GetTouchEnable need Start to have run.
        /// </summary>
        protected override void Start()
        {
            m_ScreenMask = GetComponentInChildren<GameScreenMask>();
            InitFeedData();
        }

        static Camera m_UICamera;
        /// <summary>
        /// Cached on first use and looked up again if the camera is destroyed, because Unity's null
        /// check is true for destroyed objects.
        /// </summary>
        public static Camera UICamera
        {
            get
            {
                if (m_UICamera == null)
                {
                    m_UICamera = GameObject.FindWithTag("UICamera").GetComponent<UnityEngine.Camera>();
                }

                return m_UICamera;
            }
        }


        protected override void OnRegister()
        {
            base.OnRegister();

            gameData.AppIsNewInstalled = gameRecord.AppIsNewInstalled;
            Debug.LogWarning("Is App New Installed ? " + gameData.AppIsNewInstalled + " Current Version : " + gameRecord.AppVersion);

            // On a fresh install, interstitials are held off for 180 seconds by
            // LimitInterstitialShow.
            shouldShowInterstitial = true;
            if (gameData.AppIsNewInstalled)
            {
                shouldShowInterstitial = false;
                StartCoroutine(LimitInterstitialShow());
            } 

            // A negative index means no saved character, so the current role is saved; otherwise
            // the saved role replaces it.
            if (gameRecord.GetCharacterRecordIndex < 0)
            {
                gameRecord.GetCharacterRecordIndex = (int)gameData.curRole;
            }
            else
            {
                gameData.curRole = (GameCharacterTypes)gameRecord.GetCharacterRecordIndex;
            }

            List<string> pRecordList = gameRecord.GetCharacterRecordDataList;
            for (int i = 0; i < pRecordList.Count; i++)
            {
                TallenorCharacterRecordData pRecordData = LitJson.JsonMapper.ToObject<TallenorCharacterRecordData>(pRecordList[i]);

                // Only records for character types that GameData knows are loaded; others are
                // skipped.
                if (gameData.GetCharacterDic.Keys.Contains(pRecordData.selfCharacterType))
                {
                    gameData.AddCharacterRecord(pRecordData.selfCharacterType, pRecordData.clothRecordList);
                }
            }

            // The saved list is rewritten from the dictionary, so records for unknown types are
            // dropped and every known character is stored.
            List<string> pMergedList = new List<string>();
            foreach (KeyValuePair<GameCharacterTypes, TallenorCharacterRecordData> item in gameData.GetCharacterDic)
            {
                pMergedList.Add(item.Value.ToJsonString());
            }
            gameRecord.GetCharacterRecordDataList = pMergedList;

            StartCoroutine(StartRestoreProcess());

            AllowUiTouch = true;
            // Must start true, or the first scene load would be rejected.
            SceneTransitionFinished = true;

        }
    
        protected override void OnUnRegister()
        {
            billerInitDoneSignal.RemoveListener(OnBillerInitDoneEvent);

            purchaseRestoredSignal.RemoveListener(OnRestoreEvent);

            base.OnUnRegister();
        }

        public bool AllowUiTouch { get; set; }
        public bool SceneTransitionFinished { get; set; }
        public void StartActivityIndicator(string pIndicatorText)
        {
            if (mIndicatorIsShowing)
            {
                return;
            }

            mIndicatorIsShowing = true;
			indicatorText = pIndicatorText;

            // Uses the native activity indicator.
            Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);     
            Handheld.StartActivityIndicator();
        }		

        public void StopActivityIndicator()
        {
            if (!mIndicatorIsShowing)
            {
                return;
            }

            mIndicatorIsShowing = false;
            indicatorText = string.Empty;

            Handheld.StopActivityIndicator();
        }

        IEnumerator StartRestoreProcess()
        {
            // Only Android restores here: it polls every 0.1 seconds for internet and then for
            // billing init, and then runs the restore directly.
            if (Application.platform == RuntimePlatform.Android)
            {
                billerInitDoneSignal.AddListener(OnBillerInitDoneEvent);

                while (!networkCheck.HasInternetConnection())
                {
                    yield return new WaitForSeconds(0.1f);
                }

                while (!billingService.IsInitialised)
                {
                    yield return new WaitForSeconds(0.1f);
                }

                yield return new WaitForEndOfFrame();

                Debug.LogWarning("XXXXXXX StartRestoreProcess");
                OnRestoreEvent(true);
            }           
            
        }

        /// <summary>
        /// With the full version owned, every product id in GameData's dictionary gets quantity 1;
        /// otherwise only the ids the billing service reports as bought.
        /// </summary>
        void OnRestoreEvent(bool success)
        {
           
            if (success)
            {
                string pFullversionString = gameData.GetProductBundleIdentifier(GameProductId.FullVersion);
                bool pCheckFull = false;
                if(billingService.IsPurchased(pFullversionString))
                {
                    pCheckFull = true;
                }
                foreach(string pProductId in gameData.GetGameProductIdsDic.Values)
                {
                    if (pCheckFull || billingService.IsPurchased(pProductId))
                    {
                        inventoryStateModel.SetQuantity(pProductId, 1);
                    }
                }
            }
            purchaseRestoredSignal.RemoveListener(OnRestoreEvent);
        }

        /// <summary>
        /// On an error the listener stays attached for a later init; on success it removes itself.
        /// </summary>
        void OnBillerInitDoneEvent(BillerErrors pErrors)
        {
            if (pErrors != BillerErrors.NoError)
            {
                return;
            }

            Debug.LogWarning("XXXX OnBillerInitDoneEvent " + pErrors);
            billerInitDoneSignal.RemoveListener(OnBillerInitDoneEvent);
        }

        /// <summary>
        /// The inventory is checked first. A purchase the billing service reports under the mapped
        /// IAP id is copied into the inventory, so later calls stop at the inventory check.
        /// </summary>
        bool IsPurchasedProduct(GameProductId ID)
        {
            string pIDString = StoreData.Instance.GetProductKey(ID);

            string GoogleIDString = m_IAPConfigModel.GetIAPId(pIDString);

            if (inventoryStateModel.HasItem(pIDString))
            {
                return true;
            }
            else if (billingService.IsPurchased(GoogleIDString))
            {
                if(!inventoryStateModel.HasItem(pIDString))
                {
                    inventoryStateModel.SetQuantity(pIDString, 1);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// CheckFullversion may grant the full version, and with it every product, before the
        /// requested product is checked.
        /// </summary>
        public bool IsPurchased(GameProductId ID)
        {
            if (IsPurchasedProduct(GameProductId.FullVersion))
                return true;

            CheckFullversion();

            
            return IsPurchasedProduct(ID);
        }

        /// <summary>
        /// The full version is granted only when all six single products are owned: Park, Bath,
        /// Doctor, Photobooth, AllItems and NoAds. Every id in the store config then gets quantity
        /// 1.
        /// </summary>
        public void CheckFullversion()
        {
            if (IsPurchasedProduct(GameProductId.FullVersion))
                return;

            if(!IsPurchasedProduct(GameProductId.Park))
                return;
            if (!IsPurchasedProduct(GameProductId.Bath))
                return;
            if (!IsPurchasedProduct(GameProductId.Doctor))
                return;
            if (!IsPurchasedProduct(GameProductId.Photobooth))
                return;
            if (!IsPurchasedProduct(GameProductId.AllItems))
                return;
            if (!IsPurchasedProduct(GameProductId.NoAds))
                return;

            string pFullversionString = StoreData.Instance.GetProductKey(GameProductId.FullVersion);
            inventoryStateModel.SetQuantity(pFullversionString, 1);
            foreach (KeyValuePair<GameProductId, StoreConfigData> kvp in StoreData.Instance.m_ConfigData)
            {
                string pIDString = kvp.Value.id;
                inventoryStateModel.SetQuantity(pIDString, 1);
            }
        }

        public bool IsItemLocked(GameItemID ID)
        {
            if (GetItemCount(ID) > 0)
            {
                return false;
            }

            return true;
        }

        public bool IsItemLocked(GameProductId pProductID, string pRVStr)
        {

            // GameProductId.None marks free content, which is never locked.
            if (pProductID == GameProductId.None)
            {
                return false;
            }

            if (IsPurchased(pProductID))
            {
                return false;
            }

            return true;
        }

        public bool IsCurSceneLock
        {
            get
            {
                return IsSceneLocked(gameData.currentSceneId);
            }
        }

		/// <summary>
		/// Bath, Park, PhotoStudio and Clinic need their products; any other scene is unlocked.
		/// </summary>
		public bool IsSceneLocked(GameSceneID pSceneID)
		{
			switch (pSceneID)
			{
			case GameSceneID.Bath:
				if (!IsPurchased(GameProductId.Bath))
				{
					return true;
				}
				break;
			case GameSceneID.Park:
				if (!IsPurchased(GameProductId.Park))
				{
					return true;
				}
				break;
			case GameSceneID.PhotoStudio:
				if (!IsPurchased(GameProductId.Photobooth))
				{
					return true;
				}
				break;
			case GameSceneID.Clinic:
				if (!IsPurchased(GameProductId.Doctor))
				{
					return true;
				}
				break;
			}
			return false;
		}

        public int GetItemCount(GameItemID ID)
        {
            // -1 is returned when AllItems is owned; otherwise the count is a fixed 10.
            if (IsPurchased(GameProductId.AllItems))
            {
                return -1;
            }
            return 10;
        }

        public void ShowShieldMask(bool enableMask)
        {
            // Each enable builds a new mask under the sibling "DialogCanvas" and starts the
            // activity indicator; disable destroys the tracked mask and stops the indicator.
            if (enableMask == true)
            {
                canvasDialogTrans = this.transform.parent.FindChild("DialogCanvas");
                shieldMaskObj = Instantiate(Resources.Load("UIPrefabs/Shield_Mask", typeof(GameObject))) as GameObject;
                shieldMaskObj.transform.SetParent(canvasDialogTrans);
                shieldMaskObj.transform.localScale = Vector3.one;

                StartActivityIndicator(string.Empty);
            }
            else
            {
                if (shieldMaskObj != null)
                {
                    Destroy(shieldMaskObj);
                    shieldMaskObj = null;
                }
                StopActivityIndicator();
            }
        }

        public bool IsUGUITouched
        {
            get
            {
                if (EventSystem.current == null)
                {
                    return false;
                }
                // On devices, the first touch's finger id is tested; in the editor or on desktop,
                // the mouse pointer is tested.
                if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
                {
                    return EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
                }
                else
                {
                    return EventSystem.current.IsPointerOverGameObject();
                }
            }
        }

        IEnumerator TestCoro()
        {
            Debug.LogWarning("GameMainController - > 000");
            yield return new WaitForSeconds(10f);
            Debug.LogWarning("GameMainController - > 111");
        }

        public bool shouldShowInterstitial { get; set; }

        IEnumerator LimitInterstitialShow()
        {
            // 3 * 60 = 180 seconds from now.
            float pLimitTime = Time.time + 3 * 60;
            while (pLimitTime > Time.time)
            {
                yield return new WaitForEndOfFrame();
            }

            shouldShowInterstitial = true;
        } 

        /// <summary>
        /// This getter has side effects. The first time Park is in the list, it sets
        /// firstMainEndRateUsUsed, clears the rate-us data and returns false; later calls return
        /// true while Park is listed. Otherwise it returns true once the number of listed scenes
        /// reaches rateusSceneNumberLimit, and it is always false after rateUsShowed is set.
        /// </summary>
        public bool canShowRateus
        {
            get
            {
                if (rateUsShowed)
                    return false;

                if (gameData.RateusSceneList.Contains(GameSceneID.Park))
                {
                    if (gameRecord.firstMainEndRateUsUsed)
                    {
                        return true;
                    }
                    else
                    {
                        gameRecord.firstMainEndRateUsUsed = true;
                        gameData.ClearRateusLimitData();
                        return false;
                    }
                }
             
                if (gameData.RateusSceneList.Count >= gameData.rateusSceneNumberLimit)
                {
                    return true;
                }

                return false;
            }
        }

        public bool isDailyFinish
        {
            get
            {
                // Finished once the next gift time has been reached; a time in the past counts as
                // finished.
                if (dailyRemaining.TotalSeconds > 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public TimeSpan dailyRemaining
        {
            get
            {
                return gameRecord.nextDailyTime - DateTime.Now;
            }
        }

        public void SetNextDailyTime()
        {
            // The next gift comes giftTime hours from now, and the daily invitation is marked as
            // not yet shown.
            gameRecord.nextDailyTime = DateTime.Now.AddHours(gameData.giftTime);

            gameRecord.dailyInvitationShowed = false;
        }

        /// <summary>
        /// An owned daily invitation unlocks Park; otherwise the lock depends only on the inventory
        /// holding the product's bundle identifier.
        /// </summary>
        public bool GetProductIsLocked(GameProductId pId)
        {
            if (pId == GameProductId.Park)
            {
                if (gameRecord.dailyInvitationCount > 0)
                {
                    return false;
                }
            }

            return !inventoryStateModel.HasItem( gameData.GetProductBundleIdentifier(pId));
        }

        /// <summary>
        /// Unlike IsSceneLocked, this checks the inventory only and never queries the billing
        /// service.
        /// </summary>
        public bool GetSceneIsLocked(GameSceneID pId)
        {
            bool pResult = false;
            switch (pId)
            {
                case GameSceneID.Park:
                    pResult = GetProductIsLocked(GameProductId.Park);
                    break;
                case GameSceneID.Clinic:
                    pResult = GetProductIsLocked(GameProductId.Doctor);
                    break;
                case GameSceneID.PhotoStudio:
                    pResult = GetProductIsLocked(GameProductId.Photobooth);
                    break;
                case GameSceneID.Bath:
                    pResult = GetProductIsLocked(GameProductId.Bath);
                    break;
                case GameSceneID.Animation:
                case GameSceneID.CoverPage:
                case GameSceneID.Home:
                case GameSceneID.Map:
                case GameSceneID.None:
				case GameSceneID.Store:
                default:
                    pResult = false;
                    break;
            }

            return pResult;
        }

        /// <summary>
        /// Reads the lock for gameData.currentSceneId; the load command sets that id to the target
        /// scene before asking.
        /// </summary>
        public bool getCurSceneLock
        {
            get
            {


                return GetSceneIsLocked(gameData.currentSceneId);
            }
        }

        public void SetTouchEnable(bool enable)
        {
            m_ScreenMask.TouchEnable = enable;
        }

        public bool GetTouchEnable()
        {
            return m_ScreenMask.TouchEnable;
        }

        public void EnterNextScene(GameSceneID id)
        {
        }

        #region feed

        void InitFeedData()
        {
        }

        void InitFeedFoodNum(FeedFoodType pFoodType, int pNum)
        {
            // Counts are stored per food type under "<FoodType>_NumKey".
            string pKey = pFoodType.ToString() + "_NumKey";
            // An existing count is kept; the given number only seeds a missing key.
            if (!gameRecord.HasIntKey(pKey))
            {
                gameRecord.SetInt(pKey, pNum);
            }
        }

        public void AddFeedFoodNumByType(FeedFoodType pFoodType, int pNum)
        {
            string pKey = pFoodType.ToString() + "_NumKey";

            // With a stored count the sum is clamped at 0; for example, 3 plus -5 is saved as 0.
            // With no stored key, the given number is saved unchanged.
            if (gameRecord.HasIntKey(pKey))
            {
                int pHoldNum = gameRecord.GetInt(pKey);
                pNum = Mathf.Clamp(pHoldNum + pNum, 0, int.MaxValue);
            }

            gameRecord.SetInt(pKey, pNum);
        }

        public int GetFeedFoodNumByType(FeedFoodType pFoodType)
        {
            string pKey = pFoodType.ToString() + "_NumKey";
            // A missing key is created with 0, so reading a count also saves it.
            if (!gameRecord.HasIntKey(pKey))
            {
                gameRecord.SetInt(pKey, 0);
            }


            return gameRecord.GetInt(pKey);
        }
        #endregion
    }
}
