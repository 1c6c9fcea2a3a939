/*
 * A store button for the no-ads product that shows its price, or a no-ads label once it is owned,
 * and starts its purchase when tapped. Registration centres the button horizontally, resolves the
 * product's IAP config through GameData and IAPConfigModel, and subscribes to
 * RequestUpdatePriceSignal so it rechecks ownership whenever a purchase or restore dispatches that
 * signal. A successful purchase whose IAP id matches writes ownership into InventoryStateModel,
 * may grant the FullVersion bundle when every other bundle is owned, and dispatches the refresh
 * signals.
 */
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;
using Object = UnityEngine.Object;
using strange.extensions.mediation.impl;

namespace TabTale.Zenmenia
{
	public class GameNoAdsButtonView : GameView , IPointerClickHandler , IPointerDownHandler , IPointerUpHandler
	{
		public StoreType storeType = StoreType.Main;

		public GameProductId targetProductId;
		private string itemID;
		public IAPConfigData iapConfigData;
		public Text price;
		public Text Name;

		[Inject]
		public IBillingService billingService{ get ; set ;}
		[Inject]
		public IAPConfigModel iapConfigModel { get; set;}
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
		public GamePluginManager pluginManager{ get; set;}
		[Inject]
		public StorePopupCloseSignal storePopupCloseSignal { get; set;}

		[Inject]
		public RequestUpdatePriceSignal requestUpdatePriceSignal{ get ; set ;}
		[Inject]
		public RequestRefreshButtonRvSignal refreshRvSignal { get; set;}

		// use this animation for main scene store
		public bool useScaleChange = true;
		public Vector3 onPressScale = Vector3.one * 1.1f;
		public Vector3 onReleaseScale = Vector3.one;

		protected override void OnRegister() 
		{
			base.OnRegister();

			// Subtracts the x coordinate, leaving x at 0 while y and z stay unchanged.
			transform.localPosition -= Vector3.right * transform.localPosition.x;

			itemID = gameData.GetProductBundleIdentifier (targetProductId);

			// The config is looked up with GetConfig, and its id drives the inventory, analytics
			// and purchase calls below.
			iapConfigData = iapConfigModel.GetConfig (itemID);
			Name.text = GameLocalization.Get("txt_store_remove_ads");
			price.text = string.Empty;
			// The price is requested from billing only when the product is not already owned.
			if(!IsItemPurchased())
				UpdatePrice();

			// Subscribed after the initial label setup, so later purchases and restores recheck
			// it.
			requestUpdatePriceSignal.AddListener(updatePriceLabel);
		}

		protected override void OnUnRegister() {

			requestUpdatePriceSignal.RemoveListener(updatePriceLabel);

			base.OnUnRegister();
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			OnClick();	
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (!this.useScaleChange)
				return;

			// need Animation
			transform.localScale = onPressScale;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (!this.useScaleChange)
				return;
			
			// need Animation
			transform.localScale = onReleaseScale;
		}

		public void OnClick()
		{
			// The click is logged, the sound played and the analytics event recorded before the
			// ownership check, so all three happen for owned items too.
			Debug.LogWarning("BuyItemButton itemId:" + itemID + " click");
			soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main);

			pluginManager.RecordStoreClickFlurry (this.storeType, this.iapConfigData.id );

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
			if(pResult.purchaseIAPResult.result != IAPResult.SUCCESS)
				return;	

			// Results for another IAP id are ignored, so only this product's own purchase marks it
			// owned.
			if(iapConfigModel.GetIAPId (iapConfigData) != pResult.purchaseIAPResult.purchasedItem.id)
				return;

			OnPurchase();	
		}

		/// <summary>
		/// Marks this product owned, then grants FullVersion when every other bundle is either in
		/// the inventory or reported purchased by billing; the loop breaks at the first missing
		/// one. Unlike the buy button, it never closes the store popup.
		/// </summary>
		public void OnPurchase()
		{
			// iap id is equals item id now
			inventoryStateModel.SetQuantity(iapConfigData.id, 1);
			IsItemPurchased();
			pluginManager.PurchaseRecord ( "main_store");
			var fullversionBundle = gameData.GetProductBundleIdentifier (TabTale.Zenmenia.GameProductId.FullVersion);
			// load check every iap id
			var allSetUnlock = true;
			foreach(var bundleID in gameData.GetGameProductIdsDic.Values){
				if (bundleID == fullversionBundle)
					continue;
				
				if (!inventoryStateModel.HasItem (bundleID) 
					&& !billingService.IsPurchased (iapConfigModel.GetIAPId (bundleID))) {
					allSetUnlock = false;
					break;
				}
			}

			if (allSetUnlock) {
				inventoryStateModel.SetQuantity (fullversionBundle, 1);
			}

			requestUpdatePriceSignal.Dispatch();

			refreshRvSignal.Dispatch ();

		}

		// Event Func
		private void updatePriceLabel()
		{ 
			IsItemPurchased();
		}

		/// <summary>
		/// Copies billing state into the inventory: the product is marked owned if billing reports
		/// it or FullVersion purchased, or if the inventory holds FullVersion. For an owned
		/// non-consumable, it switches Name to the no-ads text, moves Name to x 0 and y 0 while
		/// keeping z, clears the price and returns true.
		/// </summary>
		public bool IsItemPurchased()
		{
			// Full Version을 구매하면 다른 아이템도 purchase open
			var fullVersionBundle = gameData.GetProductBundleIdentifier (GameProductId.FullVersion);
			if(billingService.IsPurchased(iapConfigModel.GetIAPId (iapConfigData)) || 
					billingService.IsPurchased( iapConfigModel.GetIAPId (fullVersionBundle)) || 
					inventoryStateModel.HasItem(fullVersionBundle))
			{	
				inventoryStateModel.SetQuantity(iapConfigData.id, 1);

			}

			bool hasItem = inventoryStateModel.HasItem(iapConfigData.id);
			if(!IsConsumableItem() && hasItem)
			{
				this.Name.text = GameLocalization.Get("txt_store_no_ads");
				this.Name.transform.localPosition = new Vector3 (0, 0, this.Name.transform.localPosition.z);
				this.price.text = string.Empty;
				return true;
		}

			return false;
		}

		private bool IsConsumableItem()
		{
			// Without an IAP id, the product is treated as non-consumable.
			if(!string.IsNullOrEmpty(iapConfigModel.GetIAPId (iapConfigData)))
				return billingService.IsConsumable (iapConfigModel.GetIAPId (iapConfigData));

			return false;
		}

		private void UpdatePrice()
		{
			// An empty price leaves the label as it was.
			string priceString = billingService.GetLocalizedPriceString(iapConfigModel.GetIAPId (iapConfigData));
			if(!string.IsNullOrEmpty(priceString))
				price.text = priceString;
		}
	}
}
