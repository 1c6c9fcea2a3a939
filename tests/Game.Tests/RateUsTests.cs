/*
 * Tests for the rate-us flow. Each test builds a fresh Harness, starts it and drives the game
 * through its signals, services and models. It then checks popups under DialogCanvas, signal
 * counts, stored state and the last opened URL. Harness.Count returns a function that reads how
 * many times a signal has fired, and the count keeps running through a test (1, then 4, then 5).
 */
using System;
using System.Linq;
using TabTale;
using TabTale.Analytics;
using TabTale.Zenmenia;
using UnityEngine;
using Xunit;

public class RateUsTests
{

    [Fact]
    public void RateUsOpensUnlessNeverAndEachButtonClosesIt()
    {
        using Harness game = new Harness();
        // The prefab and its Later child are set up before game.Start(), as each test here does
        // with the prefabs it needs. The child carries the button id that the click below sends.
        GameObject prefab = Harness.Prefab("Commons/RateusPrefab", typeof(RateusPopView), typeof(RateUsEventListener));
        Harness.Make("Later", prefab.transform, typeof(GameCommonIdButtonView)).GetComponent<GameCommonIdButtonView>().buttonId = GameButtonID.RateUs_Later;
        game.Start();
        Func<int> closes = Harness.Count(Harness.Get<RateUsCloseSignal>());

        Harness.Get<GameShowRateUsSignal>().Dispatch();
        Transform shown = Harness.Popup("RateusPrefab");
        // Clicking Later with a null event fires the close signal at once. The popup only leaves
        // the canvas during the 0.5 s run that follows.
        shown.Find("Later").GetComponent<GameCommonIdButtonView>().OnPointerClick(null);
        Assert.Equal(1, closes());
        Harness.Run(0.5f);
        Assert.Null(Harness.Popup("RateusPrefab"));

        Harness.Get<GameShowRateUsSignal>().Dispatch();
        RateUsEventListener buttons = Harness.Popup("RateusPrefab").GetComponent<RateUsEventListener>();
        // Each of the three listener methods fires the close signal once, which takes the count
        // from 1 to 4.
        buttons.RateUsClose();
        buttons.RateUsLater();
        buttons.RateUsNow();
        Assert.Equal(4, closes());

        // With NeverShow set, a show request adds no child to DialogCanvas but still fires the
        // close signal, taking the count to 5. The run first lets the previous popup leave, so the
        // child count is stable.
        Harness.Get<RateUsStateModel>().NeverShow = true;
        Harness.Run(0.5f);
        int open = GameObject.Find("DialogCanvas").transform.childCount;
        Harness.Get<GameShowRateUsSignal>().Dispatch();
        Assert.Equal(open, GameObject.Find("DialogCanvas").transform.childCount);
        Assert.Equal(5, closes());
    }

    [Fact]
    public void TheRateUsServiceCountsPointsWaitsItsCoolDownAndStartsOverOnANewVersion()
    {
        using Harness game = new Harness();
        game.Start();
        GeneralParameterConfigModel config = Harness.Get<GeneralParameterConfigModel>();
        config.SetInt("RateUsSatisfactionPointsThreshold", 3);
        config.SetInt("RateUsCoolDown", 60);
        RateUsService service = (RateUsService)Harness.Get<IRateUsService>();
        RateUsStateModel state = Harness.Get<RateUsStateModel>();

        // With the threshold at 3, the third small point is the first to report true, and the
        // stored points go back to 0.
        Assert.False(service.SmallSatisfactionPointReached());
        Assert.False(service.SmallSatisfactionPointReached());
        Assert.True(service.SmallSatisfactionPointReached());
        Assert.True(service.ShouldShowRateUs());
        Assert.Equal(0, state.SatisfactionPoints);

        // A display time of now is still inside the cool-down of 60. Two hours back is past it.
        state.LastDisplayed = DateTime.Now;
        Assert.False(service.LargeSatisfactionPointReached());
        state.LastDisplayed = DateTime.Now.AddHours(-2);
        Assert.True(service.ShouldShowRateUs());

        // After the bundle version changes, the stored 2 points no longer count. This point leaves
        // 1, short of the threshold of 3.
        state.SatisfactionPoints = 2;
        ((AppInfo)Harness.Get<IAppInfo>()).BundleVersion = "1.1";
        Assert.False(service.SmallSatisfactionPointReached());
        Assert.Equal(1, state.SatisfactionPoints);

        // Choosing to rate opens the store URL and sets NeverShow. After that, large points report
        // false.
        service.DialogResultEvent(RateUsDialogResult.RATE_ALWAYS, true);
        Assert.Equal("market://details?id=com.zenmenia.babyboss", Application.lastOpenedURL);
        Assert.True(service.NeverShow);
        Assert.False(service.LargeSatisfactionPointReached());
    }

    [Fact]
    public void TheInvitationSlidesInAndGoNowSlidesItOutAndSendsThePlayer()
    {
        using Harness game = new Harness();
        Harness.Prefab("Commons/Invitation", typeof(InvitationPopView));
        game.Start();
        Func<int> goNow = Harness.Count(Harness.Get<InvitationGoNowSigin>());
        Transform shown = Harness.Get<IModalityManager>().Add(new AppModalHandle("Commons/Invitation", IModalMaskType.NonMasked), true).Parent.transform;
        Assert.Equal(1000f, shown.localPosition.y);
        Harness.Run(0.6f);
        Assert.Equal(0f, shown.localPosition.y, 2);

        Harness.Get<GameCommonIdButtonSignal>().Dispatch(GameButtonID.Invitation_GoNow);
        Harness.Run(0.45f);
        Assert.InRange(shown.localPosition.y, 1f, 999f);
        Assert.Equal(0, goNow());
        Harness.Run(0.2f);
        Assert.Equal(1, goNow());
        Assert.True(shown == null);
    }

    [Fact]
    public void ThePrivacyPageOpensAsThePlatformCanAndTheTapIsLogged()
    {
        using Harness game = new Harness();
        game.Start();
        GameForParentButtonSignal forParent = Harness.Get<GameForParentButtonSignal>();
        const string page = "http://studio.example/PrivacyPolicy.html";

        Application.platform = RuntimePlatform.Android;
        forParent.Dispatch();
        Assert.Equal(page, EtceteraAndroid.lastWebViewUrl);
        Application.platform = RuntimePlatform.OSXEditor;
        forParent.Dispatch();
        Assert.Equal(page, Application.lastOpenedURL);
        AnalyticsService.Entry logged = ((AnalyticsService)Harness.Get<IAnalyticsService>()).Events.Last();
        Assert.Equal(("Cover_Page", "Privacy_Policy"), (logged.Name, logged.Parameters["Clicks"]));
    }
}
