/*
 * Shows the localized price of one fixed product key in the Text on this object. The price is
 * refreshed on registration and then every two seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;


public class TestBill : GameView {
    const string productKey = "com.zenmenia.girlspjparty.fullversion";
    [Inject] public IBillingService billingService { get; set; }
    [Inject] public ItemConfigModel itemConfigModel { get; set; }
    [Inject] public SoundManager soundManager { get; set; }
    [Inject] public NetworkCheck networkCheck { get; set; }
    [Inject] public StoreManager storeManager { get; set; }

    private Text priceText = null;
    private float timeRecord;

    protected override void OnRegister() {
        base.OnRegister();
        priceText = GetComponent<Text>();

        UpdatePrice();
        // timeRecord holds the time of the next refresh. Update compares it with Time.time and
        // moves it two seconds ahead after each refresh.
        timeRecord = Time.time + 2f;
    }

    protected override void OnUnRegister() {
        base.OnUnRegister();
    }

    void Update() {
        if (timeRecord < Time.time) {
            timeRecord = Time.time + 2f;
            UpdatePrice();
        }
    }

    void UpdatePrice() {
        // returns the local-specific formatted price string for a given product key Id 
        string priceString = billingService.GetLocalizedPriceString(productKey);
        // A null or empty price string leaves the previous text in place, so the label is not
        // blanked while no price is available.
        if (priceText != null && !string.IsNullOrEmpty(priceString))
            priceText.text = priceString;
    }

}
