/*
 * Checks the in-game test tools: a billing label that shows a price after a delay, and a purchase
 * tool that reports failure or success through static TestBuy fields. Ad labels track interstitial
 * and rewarded readiness and show the ads, and a scale component stretches a panel over its
 * canvas.
 */
using TabTale;
using TabTale.Publishing;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class TestToolTests
{
    /// <summary>
    /// TestBill copies the price into its label only after a delay, and 2.1 of Run time is enough.
    /// TestBuy starts empty, then reports Purchased Failed or Purchased depending on whether
    /// UnityPurchasing succeeds the next purchase.
    /// </summary>
    [Fact]
    public void TheBillingToolsShowThePriceAndThePurchaseTheStoreAnswers()
    {
        using Harness game = new Harness();
        game.Start();
        Text label = Harness.Make("Bill", null, typeof(Text), typeof(TestBill)).GetComponent<Text>();
        label.text = "price";
        ((BillingService)Harness.Get<IBillingService>()).SetPrice("com.zenmenia.girlspjparty.fullversion", "$4.99");
        // Right after the price is set the label is unchanged, so the tool reads the price later,
        // not at once.
        Assert.Equal("price", label.text);
        Harness.Run(2.1f);
        Assert.Equal("$4.99", label.text);

        Harness.Make("Buy", null, typeof(TestBuyNormalClass));
        Harness.Run(0.1f);
        Assert.Equal(string.Empty, TestBuy.priceString);
        TestBuy.controller.InitiatePurchase(TestBuy.fullversionId);
        Assert.Equal("Purchased Failed", TestBuy.priceString);
        UnityPurchasing.SucceedNextPurchase();
        TestBuy.controller.InitiatePurchase(TestBuy.fullversionId);
        Assert.Equal("Purchased", TestBuy.priceString);
    }

    /// <summary>A test tool with the label it writes to under it, as its prefab holds them.</summary>
    static Text Tool<T>(string name) where T : Component
    {
        // The tool stays inactive while its label is added, so the component wakes only after the
        // label exists.
        GameObject tool = Harness.Make(name, null);
        tool.SetActive(false);
        Text label = Harness.Make("Label", tool.transform, typeof(Text)).GetComponent<Text>();
        tool.AddComponent<T>();
        tool.SetActive(true);
        return label;
    }

    /// <summary>
    /// Both labels read not ready until the services are made ready. Showing marks the interstitial
    /// Closed and sends one successful rewarded result.
    /// </summary>
    [Fact]
    public void TheAdToolsTellWhenAnAdIsReadyAndShowIt()
    {
        using Harness game = new Harness();
        game.Start();
        Text interstitial = Tool<GameTestInsterial>("Interstitial");
        Text rewarded = Tool<GameTestRV>("Rewarded");
        Harness.Run(0.1f);
        Assert.Equal(("NotLoaded", "NotReady"), (interstitial.text, rewarded.text));

        ((LocationManager)Harness.Get<ILocationManager>()).MakeReady();
        ((RewardedAds)Harness.Get<IRewardedAds>()).MakeReady(true);
        Harness.Run(0.1f);
        Assert.Equal(("Loaded", "Ready"), (interstitial.text, rewarded.text));

        GameObject.Find("Interstitial").GetComponent<GameTestInsterial>().OnButtonClick();
        Assert.Equal("Closed", interstitial.text);
        System.Collections.Generic.List<bool> results = new System.Collections.Generic.List<bool>();
        Harness.Get<RewardedAdResultSignal>().AddListener((ok, data) => results.Add(ok));
        GameObject.Find("Rewarded").GetComponent<GameTestRV>().OnButtonClick();
        Harness.Run(0.1f);
        Assert.Equal(new[] { true }, results);
        // Once shown, each ad is used up, so both labels fall back to not ready.
        Assert.Equal(("NotLoaded", "NotReady"), (interstitial.text, rewarded.text));
    }

    /// <summary>
    /// TestScale makes an 800 by 600 panel match the canvas size to three decimals.
    /// </summary>
    [Fact]
    public void TheScaleToolStretchesItsPanelOverTheCanvas()
    {
        using Harness game = new Harness();
        RectTransform canvas = Harness.Make("Canvas", null, typeof(RectTransform), typeof(CanvasScaler)).GetComponent<RectTransform>();
        RectTransform panel = Harness.Make("Panel", canvas, typeof(RectTransform)).GetComponent<RectTransform>();
        panel.sizeDelta = new Vector2(800, 600);
        // Added after sizeDelta is set, so the stretch has to override the panel's own size.
        panel.gameObject.AddComponent<TestScale>();
        Harness.Run(0.1f);
        Assert.Equal(canvas.rect.width, panel.rect.width, 3);
        Assert.Equal(canvas.rect.height, panel.rect.height, 3);
    }
}
