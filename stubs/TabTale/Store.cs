// Stand-in for the SDK's store manager: BuyItem asks the billing stand-in to buy the config
// item's product and answers through a promise at once. The purchase ends not successful unless
// a test's own call (BillingService.SucceedNextPurchase) says otherwise. RestorePurchasesCommand
// answers a restore request with what the billing stand-in holds.
using System;
using strange.extensions.command.impl;

namespace TabTale
{
    public enum IAPResult
    {
        SUCCESS,
        FAILED
    }

    public class InAppPurchasableItem
    {
        public string id;
    }

    public class PurchaseIAPResult
    {
        public IAPResult result;
        public InAppPurchasableItem purchasedItem;
    }

    public class BuyItemResult
    {
        public PurchaseIAPResult purchaseIAPResult;
    }

    public class Promise<T>
    {
        T m_Value;
        bool m_Resolved;
        Action<T> m_Done;

        public Promise<T> Done(Action<T> callback)
        {
            if (m_Resolved) callback(m_Value);
            else m_Done += callback;
            return this;
        }

        internal void Resolve(T value)
        {
            m_Value = value;
            m_Resolved = true;
            m_Done?.Invoke(value);
        }
    }

    public class StoreManager
    {
        [Inject] public IBillingService billingService { get; set; }
        [Inject] public IAPConfigModel iapConfigModel { get; set; }

        public Promise<BuyItemResult> BuyItem(string itemId)
        {
            string iapId = iapConfigModel.GetIAPId(itemId);
            bool bought = ((BillingService)billingService).Purchase(iapId);
            Promise<BuyItemResult> promise = new Promise<BuyItemResult>();
            promise.Resolve(new BuyItemResult
            {
                purchaseIAPResult = new PurchaseIAPResult
                {
                    result = bought ? IAPResult.SUCCESS : IAPResult.FAILED,
                    purchasedItem = new InAppPurchasableItem { id = iapId }
                }
            });
            return promise;
        }
    }

    /// <summary>The store restores what it holds: PurchasesRestoredSignal(true).</summary>
    public class RestorePurchasesCommand : Command
    {
        [Inject] public PurchasesRestoredSignal purchasesRestoredSignal { get; set; }

        public override void Execute() { purchasesRestoredSignal.Dispatch(true); }
    }
}
