// Stand-in for the SDK's billing service: a plain stand-in that answers unpaid. Nothing is
// purchased and no purchase goes through unless a test's own call (SetPurchased,
// SucceedNextPurchase) says so; no start, setting or date does.
using System.Collections.Generic;
using strange.extensions.signal.impl;

namespace TabTale
{
    public enum BillerErrors
    {
        NoError,
        NotInitialised
    }

    public class BillerInitDoneSignal : Signal<BillerErrors> { }

    public class RequestRestoreSignal : Signal { }

    public class PurchasesRestoredSignal : Signal<bool> { }

    public interface IBillingService
    {
        bool IsInitialised { get; }
        bool IsPurchased(string iapId);
        bool IsConsumable(string iapId);
        string GetLocalizedPriceString(string iapId);
    }

    public class BillingService : IBillingService
    {
        readonly HashSet<string> m_Purchased = new HashSet<string>();
        readonly Dictionary<string, string> m_Prices = new Dictionary<string, string>();

        public bool IsInitialised { get { return true; } }

        public bool IsPurchased(string iapId) { return iapId != null && m_Purchased.Contains(iapId); }

        public bool IsConsumable(string iapId) { return false; }

        /// <summary>The price the store gave; empty until it gave one.</summary>
        public string GetLocalizedPriceString(string iapId) { return iapId != null && m_Prices.TryGetValue(iapId, out string price) ? price : string.Empty; }

        /// <summary>For a test's own call only: the price the store gives for a product.</summary>
        public void SetPrice(string iapId, string price) { m_Prices[iapId] = price; }

        /// <summary>For a test's own call only: the store reports this product as bought.</summary>
        public void SetPurchased(string iapId) { m_Purchased.Add(iapId); }

        bool m_NextPurchaseSucceeds;

        /// <summary>For a test's own call only: the next purchase goes through.</summary>
        public void SucceedNextPurchase() { m_NextPurchaseSucceeds = true; }

        internal bool Purchase(string iapId)
        {
            bool bought = m_NextPurchaseSucceeds && iapId != null;
            m_NextPurchaseSucceeds = false;
            if (bought) m_Purchased.Add(iapId);
            return bought;
        }
    }
}
