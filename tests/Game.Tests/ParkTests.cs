using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ParkTests : IDisposable
{
    readonly Dictionary<ParkToolType, ParkDragButton> buttons = new Dictionary<ParkToolType, ParkDragButton>();
    GameParkScenceManager manager;
    GameRoot root;

    // ParkData lives for the whole process, as in the game: each test starts with a new one.
    public ParkTests() { Dispose(); }

    public void Dispose() { typeof(ParkData).GetField("_this", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null); }

    static T Ui<T>(string name, Transform parent, bool active = true, params (string, object)[] fields) where T : Component
    {
        GameObject go = Harness.Make(name, parent, typeof(RectTransform), typeof(Image));
        go.SetActive(false);
        T c = go.GetComponent<T>() ?? go.AddComponent<T>();
        Fill(c, fields);
        go.SetActive(active);
        return c;
    }

    static void Fill(object target, params (string, object)[] fields)
    {
        foreach ((string field, object value) in fields) Harness.Set(target, field, value);
    }

    static Animator Anim(string name, Transform parent) { return Harness.Make(name, parent, typeof(Animator)).GetComponent<Animator>(); }

    /// <summary>What the Park scene holds: the cameras, the tool bar, the hands, the guides and the scene manager.</summary>
    void Build()
    {
        GameObject camera = Harness.Make("Main Camera", null, typeof(Camera));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 0.5f, 3f);
        camera.transform.eulerAngles = new Vector3(0f, 180f, 0f);
        Transform canvas = Harness.Make("Canvas_UI", Harness.Make("Camera_UI", null, typeof(Camera)).transform, typeof(RectTransform), typeof(CanvasScaler)).transform;
        RectTransform bar = Ui<RectTransform>("RightBar", canvas);
        foreach (ParkToolType type in Enum.GetValues(typeof(ParkToolType)).Cast<ParkToolType>().Skip(1))
            buttons[type] = Ui<ParkDragButton>(type.ToString(), bar, true, ("toolType", type), ("lockUI", Harness.Make("Lock" + type, bar)), ("getfreeUI", Harness.Make("Free" + type, bar)));
        Transform want = Ui<RectTransform>("Want", canvas, false);
        ParkTools tools = Ui<ParkTools>("Area", null, true, ("rightBarRect", bar), ("want", Ui<ParkWantSomethingController>("Bubble", want, false,
            ("rect", want), ("icon", Ui<Image>("Icon", want)), ("ico_1", Ui<RectTransform>("Ice", want)), ("ico_2", Ui<RectTransform>("Balloon", want)),
            ("ico_3", Ui<RectTransform>("Carousel", want)), ("ico_4", Ui<RectTransform>("Swing", want)), ("ico_5", Ui<RectTransform>("Bouncer", want)))));
        RectTransform iceHand = Ui<RectTransform>("IceHand", canvas, false), balloonHand = Ui<RectTransform>("BalloonHand", canvas, false), pumpHand = Ui<RectTransform>("PumpHand", canvas, false);
        Ui<ParkIcecreamBuControl>("Towel", iceHand, true, ("img", iceHand.GetComponent<Image>()), ("oldSp", new Sprite()), ("changeSp", new Sprite()));
        Ui<ParkBallBoonQiQiuControl>("Balloon", balloonHand);
        Ui<ParkJumpFillBuutonControl>("Pump", pumpHand);
        RectTransform notice = Ui<RectTransform>("Notice", canvas, false);
        manager = Ui<GameParkScenceManager>("SceneManager", null, true, ("rightBarRect", bar), ("nextButton", Ui<GameLoadLevelButtonView>("Next", canvas)), ("area", tools),
            ("icecreamHandRect", iceHand), ("ballboonHandRect", balloonHand), ("jumpFillHandRect", pumpHand), ("circle_tips", Ui<Image>("Circle", canvas, false)),
            ("dirNoticControl", Ui<ParkDirNoticeControl>("Dir", notice, true, ("rect", notice), ("handRect", Ui<RectTransform>("Hand", notice)))),
            ("tipsHandControl", Ui<ParkTipsHandControl>("Guide", canvas, false, ("sps", new[] { new Sprite(), new Sprite() }))), ("headHitArea", Ui<CUIBaseButton>("Head", canvas)));
        Fill(manager.tipsHandControl, ("rect", manager.tipsHandControl.GetComponent<RectTransform>()), ("img", manager.tipsHandControl.GetComponent<Image>()));
    }

    /// <summary>Starts the game and enters the Park through GameLoadLevelSignal; the park is bought unless locked.</summary>
    void Enter(bool locked = false)
    {
        Harness.Scene("Park", Build);
        root = new GameObject("GameRoot").AddComponent<GameRoot>();
        Harness.Run(2f);
        Harness.Get<GameRecordStateModel>().nextDailyTime = DateTime.Now.AddHours(1);
        if (!locked) Harness.Get<InventoryStateModel>().SetQuantity(Harness.Get<GameData>().GetProductBundleIdentifier(GameProductId.Park), 1);
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Park);
        Harness.Run(3f);
    }

    [Fact]
    public void TheBabyComesInTheLockHoldsTheStartAndADailyInvitationLetsItInAndIsUsedUpOnLeaving()
    {
        using Harness game = new Harness();
        Enter(locked: true);
        GameData data = Harness.Get<GameData>();
        GameRecordStateModel record = Harness.Get<GameRecordStateModel>();
        GameCharacterController baby = Harness.Get<GamePlayerDressController>().mCharacterController;
        Assert.Equal(0.9f, baby.transform.localScale.x, 3);
        Assert.Equal(GameSceneID.Park, data.currentSceneId);
        Assert.False(data.isProcessingAutoReduce);

        record.dailyInvitationCount = 1;
        Harness.Run(1f);
        Assert.True(data.isProcessingAutoReduce);
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Map);
        Harness.Run(2f);
        Assert.Equal(0, record.dailyInvitationCount);
        Assert.InRange(Harness.Get<GameMainController>().dailyRemaining.TotalHours, 5.9, 6);
        Assert.Equal(1f, baby.transform.localScale.x);

        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Park);
        Harness.Run(3f);
        Assert.False(data.isProcessingAutoReduce);
    }
}
