// Stand-in for Unity IAP's UnityPurchasing, the billing service. Initialize hands the listener a
// controller at once; nothing is ever purchased: InitiatePurchase ends in OnPurchaseFailed, unless
// a test has called SucceedNextPurchase, and then that one purchase ends in ProcessPurchase.
using System.Linq;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        static bool s_NextPurchaseSucceeds;

        static UnityPurchasing()
        {
            EngineLoop.Resetting += () => s_NextPurchaseSucceeds = false;
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreController controller = new StoreController(listener, builder.m_Products.ToArray());
            listener.OnInitialized(controller, controller);
        }

        /// <summary>For a test only: the next InitiatePurchase of a known product succeeds.</summary>
        public static void SucceedNextPurchase()
        {
            s_NextPurchaseSucceeds = true;
        }

        sealed class StoreController : IStoreController, IExtensionProvider
        {
            readonly IStoreListener m_Listener;

            public StoreController(IStoreListener listener, Product[] products)
            {
                m_Listener = listener;
                this.products = new ProductCollection(products);
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(string productId)
            {
                Product product = products.all.FirstOrDefault(p => p.m_Id == productId);
                bool succeeds = s_NextPurchaseSucceeds && product != null;
                s_NextPurchaseSucceeds = false;
                if (succeeds)
                    m_Listener.ProcessPurchase(new PurchaseEventArgs());
                else
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
            }
        }
    }
}
