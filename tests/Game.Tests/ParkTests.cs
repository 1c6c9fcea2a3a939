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
    ParkToolType free;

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

    /// <summary>A component added to an object that stays inactive until the game shows it.</summary>
    static T Add<T>(Component at, params (string, object)[] fields) where T : Component
    {
        T c = at.gameObject.AddComponent<T>();
        Fill(c, fields);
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
            buttons[type] = Ui<ParkDragButton>(type.ToString(), bar, true, ("toolType", type), ("neverLocked", type == free), ("lockUI", Harness.Make("Lock" + type, bar)), ("getfreeUI", Harness.Make("Free" + type, bar)));
        RectTransform want = Ui<RectTransform>("Want", canvas, false);
        ParkTools tools = Ui<ParkTools>("Area", null, true, ("rightBarRect", bar), ("want", Add<ParkWantSomethingController>(want, ("rect", want), ("icon", Ui<Image>("Icon", want)),
            ("ico_1", Ui<RectTransform>("Ice", want)), ("ico_2", Ui<RectTransform>("Balloon", want)), ("ico_3", Ui<RectTransform>("Carousel", want)),
            ("ico_4", Ui<RectTransform>("Swing", want)), ("ico_5", Ui<RectTransform>("Bouncer", want)))));
        RectTransform iceHand = Ui<RectTransform>("IceHand", canvas, false), balloonHand = Ui<RectTransform>("BalloonHand", canvas, false), pumpHand = Ui<RectTransform>("PumpHand", canvas, false);
        Ui<ParkIcecreamBuControl>("Towel", iceHand, true, ("img", iceHand.GetComponent<Image>()), ("oldSp", new Sprite()), ("changeSp", new Sprite()));
        Ui<ParkBallBoonQiQiuControl>("Balloon", balloonHand);
        Ui<ParkJumpFillBuutonControl>("Pump", pumpHand);
        RectTransform notice = Ui<RectTransform>("Notice", canvas, false);
        manager = Ui<GameParkScenceManager>("SceneManager", null, true, ("rightBarRect", bar), ("nextButton", Ui<GameLoadLevelButtonView>("Next", canvas)), ("area", tools),
            ("icecreamHandRect", iceHand), ("ballboonHandRect", balloonHand), ("jumpFillHandRect", pumpHand), ("circle_tips", Ui<Image>("Circle", canvas, false)),
            ("dirNoticControl", Add<ParkDirNoticeControl>(notice, ("rect", notice), ("handRect", Ui<RectTransform>("Hand", notice)))),
            ("tipsHandControl", Ui<ParkTipsHandControl>("Guide", canvas, false, ("sps", new[] { new Sprite(), new Sprite() }))), ("headHitArea", Ui<CUIBaseButton>("Head", canvas)));
        Fill(manager.tipsHandControl, ("rect", manager.tipsHandControl.GetComponent<RectTransform>()), ("img", manager.tipsHandControl.GetComponent<Image>()));
    }

    /// <summary>The tools' prefabs, as ParkTools loads them.</summary>
    static void Prefabs()
    {
        GameObject carousel = Harness.Prefab("ParkCarousel", typeof(ParkCarouselControl));
        Fill(carousel.GetComponent<ParkCarouselControl>(), ("toolType", ParkToolType.Carousel), ("centerTrs", Harness.Make("Center", carousel.transform).transform),
            ("rotationTarget", Harness.Make("Horses", carousel.transform).transform), ("ani", Anim("Carousel", carousel.transform)));
        GameObject swing = Harness.Prefab("ParkSwing", typeof(ParkSwingControl));
        Fill(swing.GetComponent<ParkSwingControl>(), ("toolType", ParkToolType.Swing), ("centerTrs", Harness.Make("Bar", swing.transform).transform),
            ("rotationTarget", Harness.Make("Seat", swing.transform).transform), ("ani", Anim("Swing", swing.transform)));
        GameObject ice = Harness.Prefab("ParkIceCream", typeof(ParkIceCreamControl));
        GameObject truck = Harness.Make("Truck", ice.transform, typeof(Animator), typeof(BoxCollider), typeof(ParkIceCreamTruckControl));
        Fill(truck.GetComponent<ParkIceCreamTruckControl>(), ("truckName", "Truck"));
        truck.GetComponent<BoxCollider>().size = Vector3.one * 0.2f;
        truck.transform.localPosition = new Vector3(0.8f, 0.3f, 0f);
        Transform cone = Harness.Make("Cone", ice.transform).transform;
        Fill(ice.GetComponent<ParkIceCreamControl>(), ("toolType", ParkToolType.Icecream), ("truckAni", truck.GetComponent<Animator>()));
        for (int i = 1; i <= 5; i++)
        {
            GameObject scoop = Harness.Make("Ice" + i, i == 1 ? cone : ice.transform, typeof(MeshRenderer), typeof(Animator));
            Fill(ice.GetComponent<ParkIceCreamControl>(), ("ice" + i, scoop), ("ice" + i + "Ani", scoop.GetComponent<Animator>()), ("iceFall" + i, Harness.Make("Fallen" + i, ice.transform, typeof(MeshRenderer))));
            if (i > 3) continue;
            GameObject face = Harness.Make("Face" + i, ice.transform, typeof(MeshRenderer), typeof(BoxCollider), typeof(ParkIceOnFaceControl));
            face.transform.localPosition = new Vector3(0f, 0.8f, 0.3f);
            face.GetComponent<BoxCollider>().size = Vector3.one * 0.1f;
            Fill(face.GetComponent<ParkIceOnFaceControl>(), ("index", i), ("bc", face.GetComponent<BoxCollider>()));
            Fill(ice.GetComponent<ParkIceCreamControl>(), ("iceFallFace" + i, face));
        }
        GameObject balloons = Harness.Prefab("ParkBallboon", typeof(ParkBallboonControl));
        ParkBallboonControl balloon = balloons.GetComponent<ParkBallboonControl>();
        Harness.Make("park@fill_balloon", balloons.transform);
        Harness.Make("park@balloon_Into_out", balloons.transform);
        GameObject tank = Harness.Make("Tank", balloons.transform, typeof(Animator), typeof(BoxCollider), typeof(ParkBalloonOnHydrogenControl));
        GameObject filled = Harness.Make("Filled", balloons.transform, typeof(Animator), typeof(SkinnedMeshRenderer), typeof(BoxCollider), typeof(ParkBalloonOnHydrogenControl));
        GameObject held = Harness.Make("Held", balloons.transform, typeof(MeshRenderer), typeof(ParkBallboonDragControl));
        GameObject bin = Harness.Make("Bin", balloons.transform), pieces = Harness.Make("Pieces", balloons.transform, typeof(Animator));
        Fill(tank.GetComponent<ParkBalloonOnHydrogenControl>(), ("type", 1), ("bc", tank.GetComponent<BoxCollider>()));
        Fill(filled.GetComponent<ParkBalloonOnHydrogenControl>(), ("type", 2), ("balloonSkinMR", filled.GetComponent<SkinnedMeshRenderer>()));
        Fill(held.GetComponent<ParkBallboonDragControl>(), ("mr", held.GetComponent<MeshRenderer>()));
        Fill(balloon, ("toolType", ParkToolType.Balloon), ("hydrogen", tank), ("hydrogenAni", tank.GetComponent<Animator>()), ("hydrogenCreat", filled),
            ("hydrogenCreatAni", filled.GetComponent<Animator>()), ("dragBall", held), ("dragControl", held.GetComponent<ParkBallboonDragControl>()),
            ("trush", bin), ("explosiveObj", pieces), ("piecesAni", pieces.GetComponent<Animator>()));
        string[] sets = { "A", "B", "C", "D", "E", "_End" };
        for (int set = 0; set < 6; set++)
        {
            string name = set < 5 ? "balloon" + (set + 1) : "balloonEnd";
            GameObject group = Harness.Make(name, balloons.transform, typeof(Animator));
            Fill(balloon, (name, group), (name + "Ani", group.GetComponent<Animator>()));
            for (int line = 1; line <= 5; line++)
            {
                GameObject rope = Harness.Make("Line" + line, group.transform, typeof(SkinnedMeshRenderer), typeof(ParkBalloonLineControl));
                if (line <= Math.Min(set + 1, 5)) Fill(balloon, ("smr" + sets[set] + line, rope.GetComponent<SkinnedMeshRenderer>()));
            }
            group.SetActive(false);
            if (set == 5) continue;
            GameObject piece = Harness.Make("Piece" + (set + 1), pieces.transform, typeof(MeshRenderer), typeof(ParkBallBoonPiecesControl));
            Fill(piece.GetComponent<ParkBallBoonPiecesControl>(), ("index", set + 1), ("taraget", bin));
        }
        GameObject jump = Harness.Prefab("ParkJump", typeof(ParkJumpControl));
        GameObject pump = Harness.Make("PumpHandle", jump.transform, typeof(Animator), typeof(BoxCollider), typeof(ParkJumpFillPressControl));
        GameObject area = Harness.Make("jumpHitArea", jump.transform, typeof(BoxCollider)), burst = Harness.Make("Burst", jump.transform, typeof(Animator));
        pump.transform.localPosition = new Vector3(-0.9f, 0.3f, 0f);
        area.transform.localPosition = new Vector3(0.8f, 0.2f, 0f);
        pump.GetComponent<BoxCollider>().size = area.GetComponent<BoxCollider>().size = Vector3.one * 0.2f;
        Fill(pump.GetComponent<ParkJumpFillPressControl>(), ("targetName", "PumpHandle"));
        Fill(jump.GetComponent<ParkJumpControl>(), ("toolType", ParkToolType.Inflatable), ("bed", Harness.Make("Bed", jump.transform)), ("explosive", burst),
            ("jumpAni", Anim("Bouncer", jump.transform)), ("fillAni", pump.GetComponent<Animator>()), ("piecesAni", burst.GetComponent<Animator>()),
            ("trush", Harness.Make("Bin", jump.transform)), ("shadow", Harness.Make("Shadow", jump.transform).transform));
        for (int i = 1; i <= 5; i++)
            Fill(Harness.Make("Piece" + i, burst.transform, typeof(ParkJumpPiecesControl)).GetComponent<ParkJumpPiecesControl>(), ("index", i), ("taraget", jump.GetComponent<ParkJumpControl>().trush));
        burst.SetActive(false);
        filled.SetActive(false);
        held.SetActive(false);
        bin.SetActive(false);
        pieces.SetActive(false);
    }

    /// <summary>Starts the game and enters the Park through GameLoadLevelSignal; the park is bought unless locked.</summary>
    void Enter(bool locked = false, ParkToolType free = ParkToolType.None)
    {
        this.free = free;
        Harness.Scene("Park", Build);
        Prefabs();
        root = new GameObject("GameRoot").AddComponent<GameRoot>();
        Harness.Run(2f);
        Harness.Get<GameRecordStateModel>().nextDailyTime = DateTime.Now.AddHours(1);
        if (!locked) Harness.Get<InventoryStateModel>().SetQuantity(Harness.Get<GameData>().GetProductBundleIdentifier(GameProductId.Park), 1);
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Park);
        Harness.Run(3f);
    }

    static PointerEventData Pointer(Vector3 screen) { return new PointerEventData(EventSystem.current) { position = screen }; }

    static void Press(CUIBaseButton button) { button.GetComponent<EventTrigger>().OnPointerDown(Pointer(Vector3.zero)); }

    /// <summary>Drags a button, the finger going to where the main camera sees that point.</summary>
    static void DragTo(CUIBaseButton button, Vector3 world)
    {
        EventTrigger trigger = button.GetComponent<EventTrigger>();
        Vector3 screen = Camera.main.WorldToScreenPoint(world);
        Input.mousePosition = screen;
        trigger.OnPointerDown(Pointer(screen));
        trigger.OnBeginDrag(Pointer(screen));
        trigger.OnDrag(Pointer(screen));
    }

    /// <summary>A finger drawn across the screen by dx, dy, as FingerGestures tells the root.</summary>
    void Swipe(float dx, float dy = 0f)
    {
        Vector2 from = new Vector2(600f, 300f);
        root.gameObject.BroadcastMessage("OnDrag", new DragGesture { Phase = ContinuousGesturePhase.Started, StartPosition = from, Position = from }, SendMessageOptions.DontRequireReceiver);
        root.gameObject.BroadcastMessage("OnDrag", new DragGesture { Phase = ContinuousGesturePhase.Ended, StartPosition = from, Position = from + new Vector2(dx, dy) }, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>The engine plays the state to its end and calls its behaviour (by default the one that tells the park a state ended).</summary>
    static void Ended(Animator animator, string state, StateMachineBehaviour behaviour = null)
    {
        (behaviour ?? new ParkAnimationEndController { animationName = state }).OnStateExit(animator, At(animator, state), 0);
    }

    /// <summary>The animator in that state, at that normalized time.</summary>
    static AnimatorStateInfo At(Animator animator, string state, float time = 1f)
    {
        animator.Play(state, 0, time);
        return animator.GetCurrentAnimatorStateInfo(0);
    }

    /// <summary>Frames of a phone's 60 per second: a carousel lap gives a swipe back within a few degrees.</summary>
    static void Frames(int count)
    {
        for (int i = 0; i < count; i++) EngineLoop.Frame(1f / 60f);
    }

    static bool Playing(Animator animator, string state) { return animator.GetCurrentAnimatorStateInfo(0).IsName(state); }

    static Animator Body { get { return Harness.Get<GamePlayerDressController>().mCharacterTrans.GetComponent<Animator>(); } }

    static bool Shown(string name) { return GameObject.Find(name) != null; }

    static Vector3 Baby { get { return Harness.Get<GamePlayerDressController>().mCharacterTrans.position; } }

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

    [Fact]
    public void AToolButtonIsLockedUntilBoughtOrFreedByAnAdAndDraggedOntoTheBabyStartsItsToolWhileTheOthersWait()
    {
        using Harness game = new Harness();
        Enter(locked: true, free: ParkToolType.Carousel);
        List<bool> miniStore = Harness.Record(Harness.Get<GameShowMiniStoreSignal>());
        ParkDragButton carousel = buttons[ParkToolType.Carousel], swing = buttons[ParkToolType.Swing];
        Assert.True(carousel.canDrag);
        Assert.False(swing.canDrag);
        Assert.True(Shown("LockSwing"));

        Press(swing);
        Assert.Equal(new[] { false }, miniStore);
        ((RewardedAds)Harness.Get<TabTale.Publishing.IRewardedAds>()).MakeReady(true);
        Harness.Get<RewardedAdReadySignal>().Dispatch(true);
        Assert.True(Shown("FreeSwing"));
        Press(swing);
        Assert.True(swing.canDrag);
        Assert.False(Shown("FreeSwing") || Shown("LockSwing"));
        Assert.False(buttons[ParkToolType.Icecream].canDrag);

        DragTo(carousel, Baby);
        Harness.Run(0.5f);
        Assert.Equal(ParkToolType.Carousel, ParkData.Instance.currentTool);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<ParkCarouselControl>());
        Assert.False(swing.canDrag || carousel.canDrag);
        ParkData.Instance.parkToolsEnableDrag.Dispatch(true);
        Assert.True(swing.canDrag && carousel.canDrag);
        Assert.Equal(ParkToolType.None, ParkData.Instance.currentTool);
    }

    [Fact]
    public void TheCarouselSpeedsUpWithUpToFiveRightSwipesThenSlowsDownAndGivesTheButtonsBack()
    {
        using Harness game = new Harness();
        Enter();
        int accepted = 0;
        ParkData.Instance.parkShowDirNotice.AddListener((show, dir) => accepted += show ? 0 : 1);
        DragTo(buttons[ParkToolType.Carousel], Baby);
        Harness.Run(1f);
        Assert.True(Playing(Body, "park_carousel01"));
        Ended(Body, "park_carousel01");
        Swipe(-300f);
        Swipe(200f, 300f);
        Assert.Equal(0, accepted);

        for (int i = 0; i < 300 && accepted < 5; i++)
        {
            Swipe(300f, 50f);
            Frames(6);
        }
        Assert.Equal(5, accepted);
        Swipe(300f);
        Assert.Equal(5, accepted);
        Transform baby = Harness.Get<GamePlayerDressController>().mCharacterTrans;
        Assert.NotEqual(0f, baby.localEulerAngles.y);

        Frames(1800);
        Assert.True(Playing(Body, "park_carousel08_03"));
        Assert.True(Playing(UnityEngine.Object.FindObjectOfType<ParkCarouselControl>().ani, "carousel07"));
        Assert.Equal(Vector3.zero, baby.localEulerAngles);
        Assert.False(buttons[ParkToolType.Swing].canDrag);
        Ended(Body, "park_carousel07");
        Assert.True(buttons[ParkToolType.Swing].canDrag);
    }

    [Fact]
    public void LeftSwipesPushTheSwingHigherAndThreeTimesAtTheTopSendTheBabyOffAndBack()
    {
        using Harness game = new Harness();
        Enter();
        DragTo(buttons[ParkToolType.Swing], Baby);
        Harness.Run(1f);
        ParkSwingControl swing = UnityEngine.Object.FindObjectOfType<ParkSwingControl>();
        Assert.True(Playing(swing.ani, "park_swing_02_Swing"));
        Ended(Body, "park_swing_02");
        Swipe(300f);
        Harness.Run(1f);
        Assert.Equal(0f, swing.rotationTarget.localEulerAngles.y);

        List<float> peaks = new List<float>();
        for (int push = 0; push < 20 && !Playing(swing.ani, "park_swing_away_swing"); push++)
        {
            Swipe(-300f, 20f);
            float peak = 0f;
            for (int i = 0; i < 60; i++)
            {
                Harness.Run(1f / 30f);
                peak = Mathf.Max(peak, 180f - Mathf.Abs(swing.rotationTarget.localEulerAngles.y - 180f));
            }
            peaks.Add(peak);
        }
        Assert.True(Playing(swing.ani, "park_swing_away_swing"));
        Assert.True(peaks[3] > peaks[2] && peaks[2] > peaks[1]);
        Assert.InRange(peaks.Max(), 170f, 180f);
        Assert.Equal(ParkToolType.Swing, ParkData.Instance.currentTool);

        new ParkAnimationEnterController { aniName = "park_swing_away_swing" }.OnStateEnter(swing.ani, swing.ani.GetCurrentAnimatorStateInfo(0), 0);
        Assert.True(Playing(Body, "park_swing_away_02"));
        Harness.Run(0.1f);
        Assert.Equal(new Vector3(-0.05f, 0.05f, 0.17f), Harness.Get<GamePlayerDressController>().mCharacterTrans.localPosition);
        Ended(Body, "park_swing_away_02");
        Assert.True(buttons[ParkToolType.Carousel].canDrag);
        Assert.Equal(ParkToolType.None, ParkData.Instance.currentTool);
    }

    [Fact]
    public void FiveTapsOnTheTruckStackTheScoopsUntilTheyFallOnTheFaceAndWipingTheThreeOffEndsIt()
    {
        using Harness game = new Harness();
        Enter();
        DragTo(buttons[ParkToolType.Icecream], Baby);
        Harness.Run(1f);
        ParkIceCreamControl ice = UnityEngine.Object.FindObjectOfType<ParkIceCreamControl>();
        Assert.True(Playing(ice.truckAni, "icecream_truck_chuxian"));
        Ended(ice.truckAni, "icecream_truck_chuxian");
        GameObject truck = ice.truckAni.gameObject;
        Input.mousePosition = Camera.main.WorldToScreenPoint(truck.transform.position);
        Animator[] scoops = { ice.ice1Ani, ice.ice2Ani, ice.ice3Ani, ice.ice4Ani };
        string[] ends = { "icecream01_catch02", "icecream02_catch03", "icecream03_catch04", "icecream04_catch05" };
        for (int i = 0; i < 4; i++)
        {
            truck.SendMessage("OnMouseDown");
            truck.SendMessage("OnMouseDown");
            Assert.Equal(i + 2, ParkData.Instance.getIceCount);
            Ended(scoops[i], ends[i]);
        }
        truck.SendMessage("OnMouseDown");
        Assert.True(Playing(Body, "park_fall_down") && ParkData.Instance.inClearFace);
        Ended(Body, "park_fall_down");
        new ParkAnimationUpdateController { animationName = "icecream_truck_xiaoshi" }.OnStateUpdate(ice.truckAni, At(ice.truckAni, "icecream_truck_xiaoshi"), 0);
        Harness.Run(1f);
        Assert.True(Shown("IceHand/Towel"));

        CUIBaseButton towel = GameObject.Find("IceHand/Towel").GetComponent<CUIBaseButton>();
        Vector3 face = Camera.main.WorldToScreenPoint(ice.iceFallFace1.transform.position);
        DragTo(towel, ice.iceFallFace1.transform.position);
        Assert.Equal(205, (int)Math.Round(ice.iceFallFace1.GetComponent<MeshRenderer>().material.color.a * 255));
        for (int i = 0; i < 7; i++) towel.GetComponent<EventTrigger>().OnDrag(Pointer(face));
        Assert.True(ParkData.Instance.hasClearFace);
        Assert.True(Playing(Body, "common_happy"));
        Harness.Run(1f);
        Assert.False(ice.gameObject.activeSelf);
        Assert.Equal(ParkToolType.None, ParkData.Instance.currentTool);
        Assert.True(buttons[ParkToolType.Swing].canDrag);
    }

    /// <summary>A balloon dragged to the tank, filled, picked up and held at that screen point, then let go.</summary>
    static void Balloon(ParkBallboonControl balloons, Vector3 screen)
    {
        DragTo(GameObject.Find("BalloonHand/Balloon").GetComponent<CUIBaseButton>(), balloons.hydrogen.transform.position);
        Assert.True(balloons.hydrogenCreat.activeSelf);
        Harness.Run(1f);
        Ended(balloons.hydrogenCreatAni, "fill_balloon");
        Input.mousePosition = screen;
        Input.SetMouseButton(0, true);
        balloons.hydrogenCreat.SendMessage("OnMouseDown");
        Harness.Run(0.5f);
        Input.SetMouseButton(0, false);
        Harness.Run(2f);
    }

    [Fact]
    public void ABalloonFilledAtTheTankIsHeldOnTheBabyOrFloatsAwayAndAtFiveTheBabyFliesUntilThePiecesAreBinned()
    {
        using Harness game = new Harness();
        Enter();
        DragTo(buttons[ParkToolType.Balloon], Baby);
        Harness.Run(1f);
        ParkBallboonControl balloons = UnityEngine.Object.FindObjectOfType<ParkBallboonControl>();
        Balloon(balloons, Vector3.zero);
        Assert.Equal(0, ParkData.Instance.getBalloonCount);
        Assert.Equal(1.7f, balloons.dragControl.transform.position.y, 3);
        for (int given = 1; given <= 5; given++)
        {
            Balloon(balloons, Camera.main.WorldToScreenPoint(Baby));
            Assert.Equal(given, ParkData.Instance.getBalloonCount);
            Assert.Equal(given == 1, balloons.balloon1.activeSelf);
        }
        Assert.True(balloons.balloon5.activeSelf);
        Assert.True(Playing(Body, "park_balloonE01"));
        Assert.True(Playing(balloons.hydrogenAni, "balloon_out"));
        new ParkAnimationUpdateController { animationName = "park_balloonE01" }.OnStateUpdate(Body, At(Body, "park_balloonE01"), 0);
        Assert.True(Playing(Body, "park_fly_up"));
        Ended(Body, "park_drop_down");
        ParkBallBoonPiecesControl[] pieces = balloons.explosiveObj.GetComponentsInChildren<ParkBallBoonPiecesControl>();
        foreach (ParkBallBoonPiecesControl piece in pieces)
        {
            Assert.True(buttons[ParkToolType.Swing].canDrag == false);
            piece.SendMessage("OnMouseDown");
            Harness.Run(1.2f);
        }
        Assert.False(balloons.gameObject.activeSelf);
        Assert.True(buttons[ParkToolType.Swing].canDrag);
        Assert.Equal(0, ParkData.Instance.getBalloonCount);
    }

    [Fact]
    public void ThePumpAtTheBouncerPressedThreeTimesAForThreeRoundsInflatesItUntilItBurstsAndFivePiecesBinnedEndIt()
    {
        using Harness game = new Harness();
        Enter();
        DragTo(buttons[ParkToolType.Inflatable], Baby);
        Harness.Run(1f);
        ParkJumpControl bouncer = UnityEngine.Object.FindObjectOfType<ParkJumpControl>();
        GameObject pump = bouncer.fillAni.gameObject;
        ParkAnimationPlayerJumpUpdateController jumping = new ParkAnimationPlayerJumpUpdateController();
        for (int round = 1; round <= 3; round++)
        {
            jumping.OnStateUpdate(Body, At(Body, "park_jump", 2f), 0);
            Assert.True(Playing(Body, "park_want_fill_bouncer"));
            Harness.Run(0.5f);
            if (round == 1)
            {
                DragTo(GameObject.Find("PumpHand/Pump").GetComponent<CUIBaseButton>(), GameObject.Find("jumpHitArea").transform.position);
                Ended(bouncer.fillAni, "jump_pump_enter");
            }
            Input.mousePosition = Camera.main.WorldToScreenPoint(pump.transform.position);
            for (int press = 1; press <= 3; press++)
            {
                pump.SendMessage("OnMouseDown");
                pump.SendMessage("OnMouseDown");
                Assert.Equal(press, ParkData.Instance.jumpFillOnceTimes);
                Harness.Run(1f);
                new ParkAnimationJumpPumpUpdateController().OnStateExit(bouncer.fillAni, At(bouncer.fillAni, "jump_pump_press"), 0);
            }
            Assert.Equal(1f + 0.15f * round, bouncer.bed.transform.localScale.x, 3);
            Assert.True(Playing(Body, "park_jump"));
            jumping.OnStateExit(Body, At(Body, "park_jump"), 0);
        }
        jumping.OnStateUpdate(Body, At(Body, "park_jump", 2f), 0);
        Assert.True(Playing(Body, "park_jump_fly") && bouncer.explosive.activeSelf);
        Assert.Equal(Vector3.one, bouncer.bed.transform.localScale);
        new ParkAnimationUpdateController { animationName = "bouncer_explosive" }.OnStateUpdate(bouncer.jumpAni, At(bouncer.jumpAni, "bouncer_explosive"), 0);
        foreach (ParkJumpPiecesControl piece in bouncer.explosive.GetComponentsInChildren<ParkJumpPiecesControl>())
        {
            Assert.False(buttons[ParkToolType.Swing].canDrag);
            piece.SendMessage("OnMouseDown");
            Harness.Run(1.2f);
        }
        Assert.False(bouncer.gameObject.activeSelf);
        Assert.True(buttons[ParkToolType.Swing].canDrag);
        Assert.True(Playing(Body, "common_standby"));
    }

    [Fact]
    public void TheGuideHandLeadsFromTheSwingOnTheFirstVisitAWishShowsAfterTwelveIdleSecondsForFiveAndTheHintPointsTheSwipe()
    {
        using Harness game = new Harness();
        Enter();
        ParkTipsHandControl hand = manager.tipsHandControl;
        Assert.True(hand.gameObject.activeSelf && hand.isMove && manager.circle_tips.gameObject.activeSelf);
        Assert.Equal(ParkData.WordToScenePoint(Baby) + new Vector2(0f, 100f), manager.circle_tips.rectTransform.anchoredPosition);
        Vector2 from = hand.rect.anchoredPosition;
        Harness.Run(0.8f);
        Assert.NotEqual(from, hand.rect.anchoredPosition);
        buttons[ParkToolType.Carousel].GetComponent<EventTrigger>().OnPointerUp(Pointer(Vector3.zero));
        Assert.False(hand.gameObject.activeSelf || manager.circle_tips.gameObject.activeSelf);

        ParkWantSomethingController want = manager.area.want;
        Harness.Run(7f);
        Assert.Null(ParkData.Instance.currentWant);
        Harness.Run(3f);
        Assert.Equal(ParkToolType.None, ParkData.Instance.currentWant.type);
        Assert.True(want.gameObject.activeSelf && want.icon.gameObject.activeSelf && want.icon.sprite != null);
        Assert.Equal(Vector3.one, want.rect.localScale);
        Harness.Run(5.5f);
        Assert.Null(ParkData.Instance.currentWant);
        Assert.False(want.gameObject.activeSelf);

        new ParkOnAnimationWantController { type = ParkToolType.Swing }.OnStateEnter(Body, At(Body, "park_want_swing", 0f), 0);
        Assert.True(manager.dirNoticControl.gameObject.activeSelf && want.ico_4.gameObject.activeSelf);
        Assert.Equal(Vector3.one, manager.dirNoticControl.rect.localScale);
        Harness.Run(1f);
        Assert.True(manager.dirNoticControl.handRect.anchoredPosition.x < -300f);
        new ParkOnAnimationWantController { type = ParkToolType.Carousel }.OnStateEnter(Body, At(Body, "park_carousel02", 0f), 0);
        Assert.Equal(new Vector3(-1f, 1f, 1f), manager.dirNoticControl.rect.localScale);
        Assert.True(want.ico_3.gameObject.activeSelf && !want.ico_4.gameObject.activeSelf);
    }

    [Fact]
    public void HeadTapsPlayByMoodQuickOnesKnockTheBabyDownTheStandbyFollowsTheMoodAndAnEmptyMoodOpensTheLollipopGame()
    {
        using Harness game = new Harness();
        Harness.Prefab("Commons/Game_Lollipop_Popup");
        Enter();
        GameData data = Harness.Get<GameData>();
        EventTrigger head = manager.headHitArea.GetComponent<EventTrigger>();
        data.SetMoodValueSignal.Dispatch(0.8f);
        for (int tap = 0; tap < 3; tap++)
        {
            head.OnPointerClick(Pointer(Vector3.zero));
            Assert.True(Playing(Body, "common_tap_head"));
        }
        head.OnPointerClick(Pointer(Vector3.zero));
        Assert.True(Playing(Body, "common_tap_fall_down02"));
        Assert.False(manager.headHitArea.gameObject.activeSelf);

        data.SetMoodValueSignal.Dispatch(0.3f);
        Assert.True(Playing(Body, "common_speak"));
        ParkStandby1AnimationController standby = new ParkStandby1AnimationController { isName = "common_standby" };
        standby.OnStateEnter(Body, At(Body, "common_standby", 0f), 0);
        Assert.True(manager.headHitArea.gameObject.activeSelf);
        head.OnPointerClick(Pointer(Vector3.zero));
        Assert.True(Playing(Body, "common_tap_head_1"));
        standby.OnStateUpdate(Body, At(Body, "common_standby"), 0);
        Assert.False(Playing(Body, "common_standby"));
        data.SetMoodValueSignal.Dispatch(0.8f);
        standby.OnStateUpdate(Body, At(Body, "common_standby"), 0);
        Assert.True(Playing(Body, "common_standby"));
        standby.OnStateExit(Body, At(Body, "common_standby"), 0);

        data.SetMoodValueSignal.Dispatch(0f);
        Harness.Run(0.5f);
        Assert.NotNull(Harness.Popup("Game_Lollipop_Popup"));
        Assert.Equal(146f, manager.rightBarRect.anchoredPosition.x, 1);
        Assert.False(manager.headHitArea.gameObject.activeSelf);
        data.endDragLollipopSignal.Dispatch();
        Assert.True(Playing(Body, "common_cry"));
        data.lollipopDragSuccessSignal.Dispatch();
        data.lollipopDragSuccessSignal.Dispatch();
        Assert.Equal(1f, data.curMoodValue);
        Assert.True(manager.nextButton.gameObject.activeSelf);
        data.EnableMoodAutoReduceSignal.Dispatch(false);
        Ended(Body, "common_smile02");
        Harness.Run(0.5f);
        Assert.True(data.isProcessingAutoReduce);
        Assert.Equal(4f, manager.rightBarRect.anchoredPosition.x, 1);
    }
}
