using System;
using TabTale;
using TabTale.Zenmenia;
using Xunit;

public class MainControllerTests
{

    [Fact]
    public void ScenesStayLockedUntilBoughtAndAllSixPartsGrantTheFullVersion()
    {
        using Harness game = new Harness();
        game.Start();
        GameMainController main = Harness.Get<GameMainController>();
        BillingService billing = (BillingService)Harness.Get<IBillingService>();
        InventoryStateModel inventory = Harness.Get<InventoryStateModel>();

        Assert.True(main.IsSceneLocked(GameSceneID.Bath));
        Assert.False(main.IsSceneLocked(GameSceneID.Dress));
        Assert.False(main.IsItemLocked(GameProductId.None, null));
        // GetItemCount(0) is 10 while parts are missing and becomes -1 once the full version is
        // held.
        Assert.Equal(10, main.GetItemCount(0));

        // A purchase both unlocks the scene and appears in the inventory. On its own it does not
        // grant FullVersion.
        billing.SetPurchased(Harness.ProductKey(GameProductId.Bath));
        Assert.False(main.IsSceneLocked(GameSceneID.Bath));
        Assert.True(inventory.HasItem(Harness.ProductKey(GameProductId.Bath)));
        Assert.False(main.IsPurchased(GameProductId.FullVersion));

        // Together with Bath above, these five make six parts. Only setting their quantities,
        // without buying FullVersion itself, adds it to the inventory.
        foreach (GameProductId part in new[] { GameProductId.Park, GameProductId.Doctor, GameProductId.Photobooth, GameProductId.AllItems, GameProductId.NoAds })
            inventory.SetQuantity(Harness.ProductKey(part), 1);
        Assert.True(main.IsPurchased(GameProductId.Park));
        Assert.True(inventory.HasItem(Harness.ProductKey(GameProductId.FullVersion)));
        Assert.Equal(-1, main.GetItemCount(0));
    }

    [Fact]
    public void TheParkOpensWithADailyInvitationAndTheDailyGiftWaitsItsHours()
    {
        using Harness game = new Harness();
        game.Start();
        GameMainController main = Harness.Get<GameMainController>();
        GameRecordStateModel record = Harness.Get<GameRecordStateModel>();

        Assert.True(main.GetSceneIsLocked(GameSceneID.Park));
        // One daily invitation unlocks the park but not the clinic. The map is never locked.
        record.dailyInvitationCount = 1;
        Assert.False(main.GetSceneIsLocked(GameSceneID.Park));
        Assert.True(main.GetSceneIsLocked(GameSceneID.Clinic));
        Assert.False(main.GetSceneIsLocked(GameSceneID.Map));

        Assert.True(main.isDailyFinish);
        record.dailyInvitationShowed = true;
        // Clears the shown flag and starts a wait of six hours. The 5.9 lower bound allows for
        // time passing before the check.
        main.SetNextDailyTime();
        Assert.False(main.isDailyFinish);
        Assert.False(record.dailyInvitationShowed);
        Assert.InRange(main.dailyRemaining.TotalHours, 5.9, 6.0);
    }

    [Fact]
    public void FeedFoodCountsStartAtZeroAndNeverGoBelowIt()
    {
        using Harness game = new Harness();
        game.Start();
        GameMainController main = Harness.Get<GameMainController>();

        Assert.Equal(0, main.GetFeedFoodNumByType(FeedFoodType.Apple));
        main.AddFeedFoodNumByType(FeedFoodType.Apple, 3);
        // 3 - 5 would be -2, but the count stops at 0.
        main.AddFeedFoodNumByType(FeedFoodType.Apple, -5);
        Assert.Equal(0, main.GetFeedFoodNumByType(FeedFoodType.Apple));
        main.AddFeedFoodNumByType(FeedFoodType.Banana, 2);
        Assert.Equal(2, main.GetFeedFoodNumByType(FeedFoodType.Banana));
    }

    [Fact]
    public void RateUsWaitsForTwoScenesAndTheFirstParkVisitOnlyClearsTheList()
    {
        using Harness game = new Harness();
        game.Start();
        GameMainController main = Harness.Get<GameMainController>();
        GameData data = Harness.Get<GameData>();

        data.RateusSceneList.Add(GameSceneID.Bath);
        Assert.False(main.canShowRateus);
        // The first Park entry empties the list without allowing rate-us. A later Park entry,
        // alone in the list, does allow it.
        data.RateusSceneList.Add(GameSceneID.Park);
        Assert.False(main.canShowRateus);
        Assert.Empty(data.RateusSceneList);
        data.RateusSceneList.Add(GameSceneID.Park);
        Assert.True(main.canShowRateus);
    }
}
