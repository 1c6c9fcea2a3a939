/*
 * Store tests cover product buttons, the no-ads product, the main and mini store popups, and scene
 * lock masks. Each test assembles the views it needs with Harness.Make, Woken or Prefab and wires
 * serialized fields by name through Harness.Set. It then starts the game and drives purchases
 * through the harness billing service. In these tests a purchase succeeds only after
 * SucceedNextPurchase; otherwise it grants nothing. Assertions read inventory by
 * Harness.ProductKey, popups through Harness.Popup, and values or counts recorded from signals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoreTests
{
    /// <summary>
    /// A bare, parentless Text used as a button's price or name target.
    /// </summary>
    static Text Label(string name) { return Harness.Make(name, null, typeof(Text)).GetComponent<Text>(); }
    /// <summary>
    /// A UI object under parent that always gets a RectTransform first, then the listed components.
    /// </summary>
    static GameObject Ui(string name, Transform parent, params Type[] components) { return Harness.Make(name, parent, new[] { typeof(RectTransform) }.Concat(components).ToArray()); }

    /// <summary>
    /// A Park button shows the price billing holds. Offline, it raises one no-connection popup.
    /// Online, it grants Park only after a queued success, then reads Unlocked and raises one
    /// refresh request.
    /// </summary>
    [Fact]
    public void AProductButtonShowsItsPriceBuysOnlyWhenTheStoreSaysSoAndThenSaysUnlocked()
    {
        using Harness game = new Harness();
        game.Start();
        BillingService billing = (BillingService)Harness.Get<IBillingService>();
        NetworkCheck network = Harness.Get<NetworkCheck>();
        InventoryStateModel inventory = Harness.Get<InventoryStateModel>();
        billing.SetPrice(Harness.ProductKey(GameProductId.Park), "$2.99");
        Text price = Label("Price");
        // Woken sets the named fields before the view wakes, so the price label is already filled
        // when checked just below.
        GameBuyButtonView button = Harness.Woken<GameBuyButtonView>("Park", null, ("targetProductId", GameProductId.Park), ("price", price));
        // Count returns a function that reads how many times the signal has fired since this call.
        Func<int> refreshed = Harness.Count(Harness.Get<RequestRefreshButtonRvSignal>());
        Assert.Equal("$2.99", price.text);

        network.Connected = false;
        button.OnPointerClick(null);
        Assert.Equal(1, network.NoConnectionPopupsShown);
        network.Connected = true;
        // Online but with no queued success, the purchase grants nothing.
        button.OnPointerClick(null);
        Assert.False(inventory.HasItem(Harness.ProductKey(GameProductId.Park)));

        billing.SucceedNextPurchase();
        button.OnPointerClick(null);
        Assert.True(inventory.HasItem(Harness.ProductKey(GameProductId.Park)));
        // Owning Park alone does not complete the full version.
        Assert.False(inventory.HasItem(Harness.ProductKey(GameProductId.FullVersion)));
        Assert.Equal("Unlocked", price.text);
        Assert.Equal(1, refreshed());
        button.OnPointerClick(null);
        // Clicking an owned product raises no further refresh.
        Assert.Equal(1, refreshed());
    }

    /// <summary>
    /// With every other paid part owned, buying NoAds in the mini store renames the button and
    /// grants FullVersion. A mini purchase closes the store, and afterwards neither rewarded nor
    /// interstitial ads run.
    /// </summary>
    [Fact]
    public void RemovingAdsInTheMiniStoreCompletesTheSetClosesItAndStopsEveryAd()
    {
        using Harness game = new Harness();
        new GameRecordStateModel();
        game.Start();
        BillingService billing = (BillingService)Harness.Get<IBillingService>();
        InventoryStateModel inventory = Harness.Get<InventoryStateModel>();
        // All paid parts except NoAds are owned, so buying NoAds completes the set and FullVersion
        // follows.
        foreach (GameProductId part in new[] { GameProductId.Park, GameProductId.Bath, GameProductId.Doctor, GameProductId.Photobooth, GameProductId.AllItems })
            inventory.SetQuantity(Harness.ProductKey(part), 1);
        Text name = Label("Name");
        GameNoAdsButtonView noAds = Harness.Woken<GameNoAdsButtonView>("NoAds", null, ("targetProductId", GameProductId.NoAds), ("storeType", StoreType.Mini), ("price", Label("Price")), ("Name", name));
        Func<int> closed = Harness.Count(Harness.Get<StorePopupCloseSignal>());
        // Before purchase the label reads Remove Ads. After a successful buy it reads No Ads.
        Assert.Equal("Remove Ads", name.text);

        billing.SucceedNextPurchase();
        noAds.OnPointerClick(null);
        Assert.Equal("No Ads", name.text);
        Assert.True(inventory.HasItem(Harness.ProductKey(GameProductId.FullVersion)));

        GameBuyButtonView mini = Harness.Woken<GameBuyButtonView>("Mini", null, ("targetProductId", GameProductId.NoAds), ("storeType", StoreType.Mini), ("price", Label("Price")));
        billing.SucceedNextPurchase();
        // NoAds is cleared so this second Mini button can buy it again. Its successful mini-store
        // purchase fires StorePopupCloseSignal once.
        inventory.SetQuantity(Harness.ProductKey(GameProductId.NoAds), 0);
        mini.OnPointerClick(null);
        Assert.Equal(1, closed());

        ((RewardedAds)Harness.Get<TabTale.Publishing.IRewardedAds>()).MakeReady(true);
        // The plugin manager reports rewarded ads as not ready even though the rewarded service
        // was made ready, because ads are removed.
        Assert.False(Harness.Get<GamePluginManager>().IsRvReady);
        LocationManager interstitials = (LocationManager)Harness.Get<ILocationManager>();
        // The interstitial is ready and a scene change follows, yet nothing is shown.
        interstitials.MakeReady();
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Map);
        Harness.Run(2f);
        Assert.Equal(0, interstitials.Shown);
    }

    /// <summary>
    /// A Store request opens the main store and scales its center panel to full size with Restore
    /// and God hidden. The Restore click puts a billing-owned product into inventory, and Close
    /// removes the popup.
    /// </summary>
    [Fact]
    public void TheMainStoreScalesInRestoresWhatTheStoreHoldsAndClosesOnItsButton()
    {
        using Harness game = new Harness();
        // The popup is assembled by hand, and all MainStoreManager fields are wired before Start
        // so the store finds them when opened.
        GameObject store = Harness.Prefab("Commons/Game_MainStore_Popup", typeof(RectTransform));
        foreach (string part in new[] { "Restore", "God", "Reset", "Close" })
            Ui(part, store.transform, typeof(CUIBaseButton));
        store.transform.Find("Restore").gameObject.AddComponent<GameRestoreButtonView>();
        // The Text goes on before GameBuyGodResetButtonView, so the label already exists when that
        // view is added.
        store.transform.Find("God").gameObject.AddComponent<Text>();
        store.transform.Find("God").gameObject.AddComponent<GameBuyGodResetButtonView>();
        store.AddComponent<MainStoreManager>();
        foreach ((string field, string child) in new[] { ("restoreButton", "Restore"), ("godButton", "God"), ("reSetButton", "Reset"), ("closeButton", "Close") })
            Harness.Set(store.GetComponent<MainStoreManager>(), field, store.transform.Find(child).GetComponent<CUIBaseButton>());
        Harness.Set(store.GetComponent<MainStoreManager>(), "modelBg", Ui("Bg", store.transform, typeof(Image)).GetComponent<Image>());
        Harness.Set(store.GetComponent<MainStoreManager>(), "centerPanel", Ui("Center", store.transform).GetComponent<RectTransform>());
        Harness.Set(store.GetComponent<MainStoreManager>(), "m_PosLeftBottom", Ui("Corner", store.transform));
        game.Start();
        ((BillingService)Harness.Get<IBillingService>()).SetPurchased(Harness.ProductKey(GameProductId.Bath));
        // Counting starts after Start, so boot-time price requests are excluded. Two are expected
        // by the end.
        Func<int> prices = Harness.Count(Harness.Get<RequestUpdatePriceSignal>());

        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Store);
        // 0.6 of Run time lets the scale-in finish. The panel scale is compared to two decimals.
        Harness.Run(0.6f);
        Transform shown = Harness.Popup("Game_MainStore_Popup");
        Assert.Equal(1f, shown.Find("Center").localScale.x, 2);
        Assert.False(shown.Find("Restore").gameObject.activeSelf);
        Assert.False(shown.Find("God").gameObject.activeSelf);

        // Bath was marked as bought in billing, so restoring places it in the inventory.
        EventTriggerClick(shown.Find("Restore"));
        Assert.True(Harness.Get<InventoryStateModel>().HasItem(Harness.ProductKey(GameProductId.Bath)));
        Assert.Equal(2, prices());

        EventTriggerClick(shown.Find("Close"));
        // Close takes effect once the 0.5 of Run time for the close has passed.
        Harness.Run(0.5f);
        Assert.Null(Harness.Popup("Game_MainStore_Popup"));
    }

    /// <summary>
    /// Clicks a button through its EventTrigger, passing a pointer event built with no EventSystem.
    /// </summary>
    static void EventTriggerClick(Transform button)
    {
        button.GetComponent<UnityEngine.EventSystems.EventTrigger>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
    }

    /// <summary>
    /// A store item click requests a purchase and reports each outcome on
    /// ResultPurchaseProductSignal: 0 for the failed try and 1 for the success. afterPurchased runs
    /// only for the success, and Doctor ends with quantity 2.
    /// </summary>
    [Fact]
    public void AStoreItemBuysByTheSignalRaisesItsItemsAndReportsTheResult()
    {
        using Harness game = new Harness();
        game.Start();
        StoreItemButton item = Harness.Woken<StoreItemButton>("Doctor", null, ("ProductID", GameProductId.Doctor));
        int after = 0;
        item.afterPurchased = () => after++;
        List<(GameProductId, int)> results = new List<(GameProductId, int)>();
        Harness.Get<ResultPurchaseProductSignal>().AddListener((id, n) => results.Add((id, n)));

        item.OnPointerClick(null);
        ((BillingService)Harness.Get<IBillingService>()).SucceedNextPurchase();
        item.OnPointerClick(null);
        // The results and callback are checked after a short Run, so they need not arrive within
        // the click itself.
        Harness.Run(0.1f);
        Assert.Equal(new[] { (GameProductId.Doctor, 0), (GameProductId.Doctor, 1) }, results);
        Assert.Equal(1, after);
        Assert.Equal(2, Harness.Get<InventoryStateModel>().GetQuantity(Harness.ProductKey(GameProductId.Doctor)));
    }

    /// <summary>
    /// Opening the mini store scales its content in and keeps a LeanTween pulse on FullVersion
    /// within 0.95 to 1 scale. The close signal removes the popup and sends a lock-mask value of
    /// false.
    /// </summary>
    [Fact]
    public void TheMiniStorePulsesTheFullVersionAndItsPopupScalesInAndClosesOnTheCloseSignal()
    {
        using Harness game = new Harness();
        GameObject mini = Harness.Prefab("Commons/Game_MiniStore_Popup", typeof(RectTransform), typeof(GameStorePopupView));
        GameObject content = Ui("Content", mini.transform, typeof(MiniStoreManager));
        Ui("FullVersion", content.transform, typeof(StoreItemButton)).GetComponent<StoreItemButton>().ProductID = GameProductId.FullVersion;
        // Each named category field of MiniStoreManager gets its own child object under Content.
        foreach (string field in new[] { "m_ItemAllitems", "m_HairSalon", "m_Contest", "m_Personal", "m_Designer", "m_Sport", "m_Casual" })
            Harness.Set(content.GetComponent<MiniStoreManager>(), field, Ui(field, content.transform));
        // scaleParent is the object the popup scales. The assertion below reads its scale on
        // Content.
        Harness.Set(mini.GetComponent<GameStorePopupView>(), "scaleParent", content);
        game.Start();
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Bath);
        Harness.Run(2f);
        // Recorded after Bath is entered, so only the value sent by the close is seen.
        List<bool> lockMask = Harness.Record(Harness.Get<GameSceneLockMaskSignal>());

        Harness.Get<GameShowMiniStoreSignal>().Dispatch(false);
        Harness.Run(0.6f);
        Transform shown = Harness.Popup("Game_MiniStore_Popup");
        Assert.Equal(1f, shown.Find("Content").localScale.x, 2);
        Assert.InRange(shown.Find("Content/FullVersion").localScale.x, 0.95f, 1f);
        // isTweening shows the pulse is a live tween, not a fixed scale.
        Assert.True(LeanTween.isTweening(shown.Find("Content/FullVersion").gameObject));

        Harness.Get<StorePopupCloseSignal>().Dispatch();
        Harness.Run(0.6f);
        Assert.Null(Harness.Popup("Game_MiniStore_Popup"));
        Assert.Equal(new[] { false }, lockMask);
    }

    /// <summary>
    /// Dress opens no lock popup. Clinic opens one with its countdown hidden, and two taps close it
    /// while asking for the mini store only once.
    /// </summary>
    [Fact]
    public void ALockedSceneKeepsItsMaskUntilTappedAndThenOffersTheMiniStore()
    {
        using Harness game = new Harness();
        // Registers the lock-mask popup prefab that the lock tests open.
        Harness.LockMaskPrefab();
        game.Start();
        List<bool> miniStores = Harness.Record(Harness.Get<GameShowMiniStoreSignal>());
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Dress);
        Harness.Run(2f);
        Assert.Null(Harness.Popup("Game_SceneLock_Popup"));

        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Clinic);
        Harness.Run(5f);
        Transform shown = Harness.Popup("Game_SceneLock_Popup");
        // A zero scale means this lock shows no countdown.
        Assert.Equal(Vector3.zero, shown.Find("Countdown").localScale);
        shown.GetComponent<GameSceneLockMaskView>().OnLockClick();
        // The second tap adds nothing: exactly one mini-store request, carrying true.
        shown.GetComponent<GameSceneLockMaskView>().OnLockClick();
        Harness.Run(0.1f);
        Assert.Null(Harness.Popup("Game_SceneLock_Popup"));
        Assert.Equal(new[] { true }, miniStores);
        Assert.NotNull(Harness.Popup("Game_MiniStore_Popup"));
    }

    /// <summary>
    /// In Park the lock popup counts down to nextDailyTime. Once that time passes, the popup
    /// closes, the invitation count becomes 1 and Park reports unlocked.
    /// </summary>
    [Fact]
    public void InTheParkTheDailyInvitationCountsDownAndThenUnlocksIt()
    {
        using Harness game = new Harness();
        Harness.LockMaskPrefab();
        game.Start();
        GameRecordStateModel record = Harness.Get<GameRecordStateModel>();
        record.nextDailyTime = DateTime.Now.AddHours(1);
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Park);
        Harness.Run(2f);
        Transform shown = Harness.Popup("Game_SceneLock_Popup");
        Assert.Equal(Vector3.one, shown.Find("Countdown").localScale);
        // One hour ahead, less the couple of seconds of Run, formats as 00:59: followed by the
        // remaining seconds.
        Assert.StartsWith("00:59:", shown.Find("Countdown/Time").GetComponent<Text>().text);

        // Moving the time into the past lets the next Run unlock Park.
        record.nextDailyTime = DateTime.Now.AddSeconds(-1);
        Harness.Run(2f);
        Assert.Null(Harness.Popup("Game_SceneLock_Popup"));
        Assert.Equal(1, record.dailyInvitationCount);
        Assert.False(Harness.Get<GameMainController>().GetSceneIsLocked(GameSceneID.Park));
    }
}
