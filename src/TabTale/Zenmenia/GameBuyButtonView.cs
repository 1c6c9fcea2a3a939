/*
 * A store button that shows a product's price, or an unlocked label, and starts the purchase when
 * tapped. On registration it resolves the product's bundle id through GameData, fetches the IAP
 * config, and listens on RequestUpdatePriceSignal, so every button refreshes whenever any purchase
 * or restore dispatches that signal. A tap checks the inventory and the network, then asks
 * StoreManager to buy. A successful result for the matching IAP id runs OnPurchase, which writes
 * ownership into InventoryStateModel, cascades it between the FullVersion bundle and the
 * individual products, and dispatches the refresh signals.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia{

	public class GameBuyButtonView : GameView , IPointerClickHandler , IPointerDownHandler , IPointerUpHandler
	{
		[Inject]
		public RequestUpdatePriceSignal requestUpdatePriceSignal{ get ; set ;}

		public GameProductId targetProductId;
		private string itemID;
		public IAPConfigData iapConfigData;
		public Text price;

		[Inject]
		public IBillingService billingService{ get ; set ;}

		[Inject]
		public SoundManager soundManager { get; set;}

		[Inject]
		public NetworkCheck networkCheck { get; set;}

		[Inject]
		public StoreManager storeManager { get; set;}

		[Inject]
		public InventoryStateModel inventoryStateModel { get; set;}
		[Inject]
		public GameData gameData { get; set;}
		[Inject]
		public GameMainController mainCtrl{ get; set;}
		[Inject]
		public RequestRefreshButtonRvSignal refreshRvSignal { get; set;}
		[Inject]
		public GamePluginManager pluginManager { get; set;}
		[Inject]
		public StorePopupCloseSignal storePopupCloseSignal { get; set;}
		[Inject]
		public IAPConfigModel iapConfigModel { get; set;}

		/// <summary>
		/// Main or Mini: Mini buttons hide unless they match the current scene, and a Mini purchase
		/// also closes the store popup.
		/// </summary>
		public StoreType storeType = StoreType.Main;

		// use this animation for main scene store
		public bool useScaleChange = true;
		public Vector3 onPressScale = Vector3.one * 1.1f;
		public Vector3 onReleaseScale = Vector3.one;

		public bool tweenScale = false;
		public Vector3 toScale = Vector3.one;
		/// <summary>
		/// Scale captured at registration and restored on pointer up, before the ping-pong tween
		/// restarts.
		/// </summary>
		private Vector3 recordScale = Vector3.one;

		protected override void OnRegister() 
		{
			base.OnRegister();

			// disapear special map store
			if (storeType == StoreType.Mini && (targetProductId != gameData.SceneMiniStoreMappingProduct(gameData.currentSceneId) && targetProductId != GameProductId.FullVersion)) {
				// In a mini store, only the product mapped to the current scene and FullVersion
				// stay visible; any other button deactivates and skips the rest of setup,
				// including the price listener.
				this.gameObject.SetActive (false);
				return;
			}

			this.recordScale = this.transform.localScale;

			requestUpdatePriceSignal.AddListener(updatePriceLabel);

			// item에서 check prifix를 통해 buy UI에 값 찍어줌.
			itemID = gameData.GetProductBundleIdentifier (targetProductId);

			// The IAP config found by bundle id supplies the id used below for the inventory,
			// billing and purchase calls.
			iapConfigData = iapConfigModel.GetIAP (itemID);

			// The label starts blank; IsItemPurchased may set it to the unlocked text, and the
			// localized price is fetched only when it does not.
			price.text = string.Empty;
			if(!IsItemPurchased())
				UpdatePrice ();

			if (tweenScale) 
			{
				LeanTween.scale (this.gameObject, this.toScale, 1f).setLoopPingPong ();
			}
		}

		protected override void OnUnRegister() {

			requestUpdatePriceSignal.RemoveListener(updatePriceLabel);

			base.OnUnRegister();
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			OnClick();	
		}

		/// <summary>
		/// Cancels the ping-pong tween first, so the tween does not overwrite the press scale.
		/// </summary>
		public void OnPointerDown(PointerEventData eventData)
		{
			if (tweenScale) {
				if (LeanTween.isTweening (this.gameObject))
					LeanTween.cancel (this.gameObject);
			}

			if (!this.useScaleChange)
				return;
			
			// need Animation
			this.transform.localScale = this.onPressScale;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (tweenScale) 
			{
				this.transform.localScale = this.recordScale;
				LeanTween.scale (this.gameObject, this.toScale, 1f).setLoopPingPong ();
			}

			if (!this.useScaleChange)
				return;
			
			// need Animation
			this.transform.localScale = this.onReleaseScale;
		}

		/// <summary>
		/// Analytics and the click sound run before the ownership check, so they fire even for
		/// items already owned; a purchase starts only when online, and its result arrives in
		/// PurchaseFinishedEvent.
		/// </summary>
		public void OnClick()
		{
			pluginManager.RecordStoreClickFlurry (this.storeType, this.iapConfigData.id );

			soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);

			var hasItem = inventoryStateModel.HasItem(iapConfigData.id);
			if (hasItem) {
				Debug.LogWarning ("Is Already Buy Item");
				return;
			}

			if(networkCheck.HasInternetConnection())
				storeManager.BuyItem (iapConfigData.id).Done(PurchaseFinishedEvent);
			else
			{
				networkCheck.ShowNoConnectionPopup();	
			}
		}

		private void PurchaseFinishedEvent(BuyItemResult pResult)
		{
			if (pResult.purchaseIAPResult.result != IAPResult.SUCCESS)
			{
				return;		
			}

			// Only a successful result whose purchased item id equals this button's IAP id counts
			// as this button's purchase.
			if (iapConfigModel.GetIAPId (iapConfigData) != pResult.purchaseIAPResult.purchasedItem.id)
			{
				return;
			}

			OnPurchase();
		}

		public void OnPurchase()
		{
			// iap id is equals item id now
			inventoryStateModel.SetQuantity(iapConfigData.id, 1);
			// Called here so the label switches to the unlocked text right away.
			IsItemPurchased();

			mCurSceneIsLock = mainCtrl.getCurSceneLock;

			string storeTypeRecordTag = this.storeType == StoreType.Main ? "main_store_popup" : "mini_store_popup";
			pluginManager.PurchaseRecord (storeTypeRecordTag);

			// 개별 구매시
			if (targetProductId != GameProductId.FullVersion) {
				// full_version bundle이 purchase 되지 않았지만 모든 item이 구입상태인지 확인.(buyItemButton 고려)
				var fullBundleLocal = gameData.GetProductBundleIdentifier (GameProductId.FullVersion);

				// Walks every product bundle except FullVersion; a bundle counts as owned if it is
				// in the inventory or billing reports it purchased. Example: if park, bath and
				// doctor are owned but photobooth is not, the loop stops at photobooth and
				// FullVersion is not granted.
				var allSetUnlock = true;

				// check every Item get and purchase
				foreach (var bundleID in gameData.GetGameProductIdsDic.Values) {
					if (bundleID == fullBundleLocal)
						continue;

					if (!inventoryStateModel.HasItem (bundleID) 
						&& !billingService.IsPurchased (iapConfigModel.GetIAPId (bundleID))) {
						allSetUnlock = false;
						break;
					}
				}

				// all sets unlock then all set purchased
				if (allSetUnlock) {
					inventoryStateModel.SetQuantity (fullBundleLocal, 1);
				}

			} 
			// 풀버전 구매시
			else {
				// Buying FullVersion grants every bundle in the product dictionary, FullVersion
				// included.
				foreach(var bundleID in gameData.GetGameProductIdsDic.Values){
					inventoryStateModel.SetQuantity(bundleID, 1);
				}
			}

			// Every listening button rechecks its label before the RV refresh signal is sent.
			requestUpdatePriceSignal.Dispatch();
			refreshRvSignal.Dispatch ();

			// only mini store close popup
			if(this.storeType == StoreType.Mini)
				this.storePopupCloseSignal.Dispatch();
		}

		// Event Func
		private void updatePriceLabel()
		{ 
			IsItemPurchased();
		}

		private bool mCurSceneIsLock = false;

		/// <summary>
		/// Has side effects, because it may write ownership into the inventory before reading it.
		/// First, an unowned FullVersion is granted when billing alone reports every other bundle
		/// purchased. Then any unowned product is granted when billing reports it or FullVersion
		/// purchased, or when the inventory holds FullVersion. It returns true and shows the
		/// unlocked text only for an owned non-consumable; otherwise the label is left as it is.
		/// </summary>
		public bool IsItemPurchased()
		{
			// unity iap에서 쉽게 확인 가능하도록 변경 
			if(targetProductId == GameProductId.FullVersion && !inventoryStateModel.HasItem (iapConfigData.id))
			{
				var allSetUnlock = true;

				foreach(var bundleID in gameData.GetGameProductIdsDic.Values){
					if (bundleID == iapConfigData.id)
						continue;

					if (!billingService.IsPurchased (iapConfigModel.GetIAPId (bundleID))) {
						allSetUnlock = false;
						break;
					}
				}

				if (allSetUnlock) {
					inventoryStateModel.SetQuantity (iapConfigData.id, 1);
				}

			}

			// Full Version을 구매하면 다른 아이템도 purchase open
			if (!inventoryStateModel.HasItem (iapConfigData.id)) 
			{
				var fullBundleLocal = gameData.GetProductBundleIdentifier (GameProductId.FullVersion);

				// full_version bundle 을 획득했는지 확인하고. purchase 상태로 만들어준다.
				if (billingService.IsPurchased (iapConfigModel.GetIAPId (iapConfigData)) || 
						billingService.IsPurchased (iapConfigModel.GetIAPId (fullBundleLocal)) || 
						inventoryStateModel.HasItem (fullBundleLocal)) {
						
					inventoryStateModel.SetQuantity (iapConfigData.id, 1);
				}
			}

			bool hasItem = inventoryStateModel.HasItem(iapConfigData.id);

			if(!IsConsumableItem() && hasItem)
			{
				price.text = GameLocalization.Get("txt_store_product_unlocked");
				return true;
			}

			return false;
		}

		/// <summary>
		/// A product without an IAP id is treated as non-consumable.
		/// </summary>
		private bool IsConsumableItem()
		{
			if(!string.IsNullOrEmpty(iapConfigModel.GetIAPId (iapConfigData.id)))
				return billingService.IsConsumable (iapConfigModel.GetIAPId (iapConfigData.id));

			return false;
		}

		/// <summary>
		/// An empty price string from billing leaves the current label unchanged.
		/// </summary>
		private void UpdatePrice()
		{
			string priceString = billingService.GetLocalizedPriceString(iapConfigModel.GetIAPId(iapConfigData.id));
			if(!string.IsNullOrEmpty(priceString))
				price.text = priceString;
		}
	}

	/// <summary>
	/// Parameterless signal that makes every subscribed buy and no-ads button recheck its ownership
	/// and label.
	/// </summary>
	public class RequestUpdatePriceSignal : Signal
	{
	}
}
