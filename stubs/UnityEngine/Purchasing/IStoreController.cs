// Stand-in for Unity IAP's IStoreController and IExtensionProvider: the handles that
// UnityPurchasing.Initialize gives the game.
namespace UnityEngine.Purchasing
{
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider
    {
    }
}
