/*
 * Runs one dressup item button: it shows a cloth asset's icon, a lock or free badge, and a
 * selection marker. A click either puts on or takes off the cloth on the current character, or,
 * while the item is locked, requests a rewarded ad or opens the mini store. The asset arrives
 * through Init from the shared init signal, and Init fills in the icon and the lock state. A
 * listener for the ad result is attached only when an ad is requested and is detached once the
 * result for this asset arrives. Select and refresh signals keep the marker and the badges in step
 * with the character and with other buttons.
 */
using TabTale;
using TabTale.Publishing;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace TabTale.Zenmenia
{
    public class GameDressupItemView : GameView, IPointerClickHandler
    {
        /// <summary>
        /// Ownership of this product's bundle identifier unlocks the item; the default is AllItems.
        /// </summary>
        public GameProductId targetProductId = GameProductId.AllItems;

        public GameObject mLockekObj;
        public GameObject mGetFreeObj;
        /// <summary>
        /// Starts false and is only set by InitLockStatus, so a click before lock status is
        /// computed takes the locked path.
        /// </summary>
        private bool mIsUnlocked;

        public GameObject mSelectObj;
        public Image mTargetImage;

        private bool mIsSelect;

        /// <summary>
        /// True only while the item is locked and a rewarded ad may be offered for it.
        /// </summary>
        private bool mIsRvReady;

        /// <summary>
        /// When set, InitLockStatus marks the item unlocked and skips every other check and badge
        /// change.
        /// </summary>
        public bool isNeverLock = false;

        public Material targetMaterial;


        [Inject]
        public TallenorAssetData clothAssetData{ get;set;}

        [Inject]
        public InitUICategoryItemButtonSignal dressupItemInitSignal{ get;set;}

        [Inject]
        public GamePlayerDressController dressController{ get; set;}

        [Inject]
        public InventoryStateModel inventoryStateModel{ get; set;}

        [Inject]
        public GameShowMiniStoreSignal showMiniStoreSignal{ get;set;}

        [Inject]
        public GameData gameData{get;set;}

        [Inject]
        public IRewardedAds rewardedAds{ get; set;}

        [Inject]
        public UICategoryItemButtonSelectSignal buttonSelectSignal{ get;set;}

        [Inject]
        public RequestRefreshButtonRvSignal refreshRvSignal{ get; set;}

        [Inject]
        public RequestRewardedAdsSignal requestRvSignal{ get; set;}

        [Inject]
        public RewardedAdResultSignal rewardAdResultSignal{ get; set;}

        [Inject]
        public SoundManager soundManager{ get; set;}

        [Inject]
        public GamePluginManager pluginManager{get;set;}

        public GameObject getFreeEffect;

        protected override void OnRegister()
        {
            base.OnRegister();          

            dressupItemInitSignal.AddListener(Init);
            buttonSelectSignal.AddListener(ItemButtonSelectEvent);
            refreshRvSignal.AddListener(InitLockStatus);
            gameData.refreshUISelectSignal.AddListener(InitButtonSelectStatus);

            // Both badges start hidden until InitLockStatus decides which one applies.
            mLockekObj.SetActive(false);
            mGetFreeObj.SetActive(false);
            // mIsSelect is false at registration unless it was set earlier, so the marker normally
            // starts hidden.
            mSelectObj.SetActive(mIsSelect);
        }

        protected override void OnUnRegister()
        {
            getFreeEffect = null;
            dressupItemInitSignal.RemoveListener(Init);

            buttonSelectSignal.RemoveListener(ItemButtonSelectEvent);
            refreshRvSignal.RemoveListener(InitLockStatus);
            gameData.refreshUISelectSignal.RemoveListener(InitButtonSelectStatus);
            // Also detaches a pending ad result listener if the view is torn down before the
            // result arrives.
            rewardAdResultSignal.RemoveListener(RewardResultEvent);

            base.OnUnRegister();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main, false);            
            // A locked item offers a rewarded ad when one is ready; otherwise it opens the mini
            // store. Neither path changes clothing.
            if (!mIsUnlocked)
            {
                if (mIsRvReady)
                {
                    pluginManager.ButtonRvClickedRecord(clothAssetData.targetCategoryType, clothAssetData.targetIndex);
                    // Attached per request so that only a button that asked for an ad reacts to a
                    // result.
                    rewardAdResultSignal.AddListener(RewardResultEvent);
                    requestRvSignal.Dispatch(new GameElementData(GameElementType.Item, clothAssetData.targetAssetId, 0));

                    return;
                }

                showMiniStoreSignal.Dispatch(false);
                return;
            }


            // Clicks are ignored while the character's clothes are not all ready.
            if (!dressController.mCurCharacterController.IsAllClothReady)
            {
                return;
            }

            // cancel selected
            if (mIsSelect)
            {
                dressController.mCurCharacterController.RemoveClothByClothAssetData(clothAssetData, true);
            }
            else
            {
                dressController.mCurCharacterController.MakeCharacterFaceToCamera(Camera.main.transform, null);

                // Request to new cloth
                dressController.mCurCharacterController.RequestNewClothByClothAssetData(clothAssetData, true);

                // The asset id is broadcast only when an item is requested, not when it is
                // removed.
                gameData.clickItemByNameSignal.Dispatch(clothAssetData.targetAssetId);
            }
        }

        // Inital button view
        void Init(TallenorAssetData pData)
        {
            clothAssetData = pData;
            Debug.LogWarning(transform.name + " - " + clothAssetData.targetAssetId + " -- " + clothAssetData.targetIndex);

            InitIcon();
            InitLockStatus();

            // Avoid triggering Init again due to signal is recyclable
            dressupItemInitSignal.RemoveListener(Init);
        }

        void InitIcon()
        {
            // Bib items skip icon loading but still refresh their selection marker.
            if (clothAssetData.targetCategoryType != AssetCategoryType.DU_Bib)
            {
                if (clothAssetData == null || clothAssetData.AssetsHolder.imageHolderList.Count < 1)
                {
                    return;
                }

                string path = clothAssetData.AssetsHolder.imageHolderList[0].imagePath;
                if (clothAssetData.AssetsHolder.iconChangeColor)
                {
                    Material targetMat = Resources.Load(path, typeof(Material)) as Material;

                    // The copy keeps this button's material changes from altering the loaded
                    // material asset.
                    targetMat = Instantiate(targetMat);
                    mTargetImage.material = targetMat;
                }
                else
                {
                    Texture2D tempTexture = Resources.Load(path, typeof(Texture2D)) as Texture2D;

                    // The sprite covers the whole texture with its pivot at the bottom-left
                    // corner.
                    Sprite targetSp = Sprite.Create(tempTexture, new Rect(0, 0, tempTexture.width, tempTexture.height), Vector2.zero);

                    mTargetImage.sprite = targetSp;

                    mTargetImage.color = Color.white;
                    mTargetImage.SetNativeSize();
                }
            }
            InitButtonSelectStatus();
        }

        void InitButtonSelectStatus()
        {
            if (dressController.mCurCharacterController == null)
            {
                return;
            }

            // The character's current asset in this item's category decides selection; null means
            // nothing is worn there.
            TallenorAssetData tempAssetData = dressController.mCurCharacterController.GetDressupStatusRef(clothAssetData.targetCategoryType);

            mIsSelect = tempAssetData != null && tempAssetData.targetAssetId == clothAssetData.targetAssetId;
            mSelectObj.SetActive(mIsSelect);
        }

        void InitLockStatus()
        {
            if (isNeverLock)
            {
                mIsUnlocked = true;
                return;
            }

            string targetPackId = gameData.GetProductBundleIdentifier(targetProductId);
            // Any one of four conditions unlocks the item: it is not locked by default, the
            // product bundle is owned, a rewarded unlock is recorded for the asset, or it is a
            // default dress.
            mIsUnlocked = (!clothAssetData.lockDefault) || inventoryStateModel.HasItem(targetPackId) || gameData.GetExistRvButtonData(clothAssetData.targetAssetId) || gameData.IsDefaultDress(clothAssetData.targetAssetId);

            if (!mIsUnlocked)
            {
                // Every third index cannot be unlocked by an ad; for example, index 5 gives 5 % 3
                // = 2, so it shows the lock badge even when an ad is ready, while index 4 gives 1
                // and can show the free badge.
                mIsRvReady = clothAssetData.targetIndex % 3 != 2 && pluginManager.IsRvReady;


                if (mIsRvReady)
                {
                    pluginManager.ButtonRvAvailableRecord(clothAssetData.targetCategoryType, clothAssetData.targetIndex);
                }
                // A locked item shows exactly one badge: the lock badge when no ad is offered, or
                // the free badge when one is.
                mLockekObj.SetActive(!mIsRvReady);
                mGetFreeObj.SetActive(mIsRvReady);

            }
            else
            {
                mLockekObj.SetActive(false);
                mGetFreeObj.SetActive(false);
            }
        }

        void RewardResultEvent(bool pResult, GameElementData pData)
        {      
            // Every button that requested an ad hears every result, so results for other assets
            // are ignored and this listener stays attached until its own result arrives.
            if (pData.key != clothAssetData.targetAssetId)
            {
                return;
            }

            
            if (pResult)
			{
                if (getFreeEffect !=null)
                {
                    var tempEffect = Instantiate(getFreeEffect);
                    
                    tempEffect.transform.SetParent(this.transform);
                    tempEffect.transform.localPosition = Vector3.zero;
                    tempEffect.transform.localEulerAngles = Vector3.zero;
                    // The effect is placed at the button's centre with a fixed scale relative to
                    // the button.
                    tempEffect.transform.localScale = new Vector3(160f,130f,1f);
                }

				
				// The asset id is stored in game data only when the ad succeeds.
				gameData.AddRvGetButtonDatas(clothAssetData.targetAssetId);
			}

            // Sent whether or not the ad succeeded, so every listening button re-runs
            // InitLockStatus and redraws its badges.
            refreshRvSignal.Dispatch();
            rewardAdResultSignal.RemoveListener(RewardResultEvent);
        }


        void ItemButtonSelectEvent(TallenorAssetData pTargetData)
        {
            // Selection in one category leaves the markers of other categories unchanged, so one
            // marker per category can stay lit.
            if (pTargetData.targetCategoryType != clothAssetData.targetCategoryType)
            {
                return;
            }
            mIsSelect = (pTargetData.targetAssetId == clothAssetData.targetAssetId);
            mSelectObj.SetActive(mIsSelect);
        }
    }
}
