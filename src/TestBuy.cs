/*
 * Sets up Unity IAP for one non-consumable product that uses the same id on Google Play and the
 * Apple App Store. The store controller and a status string are shared through static fields.
 * Successful initialization stores the controller and the product's localized price. A purchase or
 * a failed purchase overwrites the string.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class TestBuy : IStoreListener
{
	public const string fullversionId="com.zenmenia.shoppinggirl.fullversion";
	static TestBuy testBuy;
	public static IStoreController controller; // The Unity Purchasing system.
	static public string priceString="price";
	public static void StartTest()
	{
		testBuy = new TestBuy();
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		builder.AddProduct(fullversionId, ProductType.NonConsumable,new IDs
		                                  { 
			{fullversionId, "GooglePlay" },
			{fullversionId, "AppleAppStore"}
		});
		UnityPurchasing.Initialize(testBuy, builder);
	}
	public void OnInitialized(IStoreController pController, IExtensionProvider extensions)
	{
		controller = pController;
		// Only one product is registered, so index 0 is that product.
		priceString = pController.products.all[0].metadata.localizedPriceString;
	}
	
	
	public void OnInitializeFailed(InitializationFailureReason error)
	{
	}
	
	
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		priceString ="Purchased";
		// Complete tells Unity IAP that the purchase is handled and need not be delivered again.
		return PurchaseProcessingResult.Complete;
	}
	
	
	public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
	{
		priceString ="Purchased Failed";
	}
}
