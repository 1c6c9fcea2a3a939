/*
 * A command that buys one product and reports the outcome through ResultPurchaseProductSignal,
 * with a count of 1 on success and 0 otherwise. Execute retains the command and starts a coroutine
 * on GameMainController. The coroutine shows an activity indicator, starts the StoreManager
 * purchase, and polls each frame until OnBuyItemFinished sets a result. On success, it records the
 * bundle in the inventory and adds one to every item whose IAP config id is that bundle; then the
 * indicator stops, the signal fires and the command is released.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using strange.extensions.command.impl;

namespace TabTale.Zenmenia
{
	public class RequestPurchaseProductCommand : Command
	{
		[Inject]
		public GameProductId targetProductId { get; set; }
		[Inject]
		public ResultPurchaseProductSignal resultPurchaseSignal { get; set; }
		[Inject]
		public GameData gameData { get; set;}
		[Inject]
		public InventoryStateModel inventoryModel { get;set; }
		[Inject]
		public ItemConfigModel itemConfigModel { get; set;}
		[Inject]
		public IBillingService billingService {get;set;}
		[Inject]
		public GameMainController mainController { get; set;}
		[Inject]
		public StoreManager storeManager { get; set;}
		[Inject]
		public IAPConfigModel iapConfigModel { get; set;}

		/// <summary>
		/// Sent as the result signal's second argument, and stays 0 unless the Success case runs.
		/// </summary>
		private int purchasedProductNum = 0;

		private string requestedId = string.Empty;

		private ProcessResult processResult = ProcessResult.Noresult;

		private enum ProcessResult{
			Noresult,
			AlreadyGet,
			Success,
			Failed,
			Cancelled,
		}
		public override void Execute ()
		{
			// Retain keeps the command alive across frames until OnPurchaseProcessFinished calls
			// Release.
			Retain ();

			mainController.StartCoroutine (PurchaseProductProgress ());
		}

		private IEnumerator PurchaseProductProgress(){

			mainController.StartActivityIndicator ("Processing");

			this.processResult = ProcessResult.Noresult;
			purchasedProductNum = 0;

			var id = gameData.GetProductBundleIdentifier(targetProductId);
			requestedId = id;

			storeManager.BuyItem (id).Done(OnBuyItemFinished);

			// Waits one frame per pass, ending only once processResult leaves Noresult.
			while (this.processResult == ProcessResult.Noresult)
				yield return null;

			switch(processResult){
			case ProcessResult.AlreadyGet:
				Debug.LogWarning(" already get it !");
				break;
			case ProcessResult.Failed:
				Debug.LogWarning(" purchase failed !");
				break;
			case ProcessResult.Cancelled:
				Debug.LogWarning(" purchase cancelled !");
				break;
			case ProcessResult.Success:
				Debug.LogWarning(" purchase success !-" + id);
				//inventory set iap id
				inventoryModel.SetQuantity (id, 1);
				// Each item tied to this bundle through its IAP config id has its quantity raised
				// by 1.
				var itemIds=itemConfigModel.GetItemsByIapConfigId (id).Select(item=>item.id).ToList();
				foreach (var itemId in itemIds) {
					Debug.LogWarning ("item id " + itemId);
					inventoryModel.IncreaseQuantity (itemId, 1);
				}
				purchasedProductNum = 1;
				break;
			}
			OnPurchaseProcessFinished();
		}

		private void OnPurchaseProcessFinished()
		{
			mainController.StopActivityIndicator();

			resultPurchaseSignal.Dispatch(targetProductId, purchasedProductNum);
			Release();
		}

		private void OnBuyItemFinished(BuyItemResult pResult)
		{
			// Success needs both a SUCCESS result and a purchased item id equal to the requested
			// bundle's IAP id; anything else counts as Failed.
			if (pResult.purchaseIAPResult.result == IAPResult.SUCCESS
				&& iapConfigModel.GetIAPId (requestedId) == pResult.purchaseIAPResult.purchasedItem.id)
			{
				this.processResult = ProcessResult.Success;
			}
			else
			{
				this.processResult = ProcessResult.Failed;
			}
		}

		private void OnPurchasedEvent(InAppPurchasableItem pItem)
		{
			this.processResult = ProcessResult.Success;
		}
		private void OnPurchasedFailedEvent(InAppPurchasableItem pItem)
		{
			this.processResult = ProcessResult.Failed;
		}
		private void OnPurchasedCancelledEvent(InAppPurchasableItem pItem)
		{
			this.processResult = ProcessResult.Cancelled;
		}
	}
}
