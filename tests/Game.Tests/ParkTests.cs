/*
 * Drives the Park scene through its player flows under xUnit, each test opening a Harness and
 * calling Enter. Enter runs Build for the scene's UI, then Prefabs for the tool prefabs, creates a
 * GameRoot and dispatches GameLoadLevelSignal to reach the Park. The tests then act as the player
 * through EventTrigger pointer calls, BroadcastMessage drag gestures and SendMessage mouse downs.
 * They play the animator's part by calling state machine behaviours' enter, update and exit hooks
 * through Ended and Update. ParkData's static instance outlives a test, so the constructor and
 * Dispose clear it.
 */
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
using Object = UnityEngine.Object;

public class ParkTests : IDisposable
{
    /// <summary>
    /// Set by Build; the guide and head tests read its wired fields afterwards.
    /// </summary>
    GameParkScenceManager manager;
    GameRoot root;
    /// <summary>
    /// Tool type whose button Build marks neverLocked; Enter must assign it before Build runs.
    /// </summary>
    ParkToolType free;

    // ParkData lives for the whole process, as in the game: each test starts with a new one.
    public ParkTests() { Dispose(); }

    /// <summary>
    /// Runs from both the constructor and xUnit's Dispose, so the static is null before and after
    /// every test; if the field were renamed, GetField would return null and SetValue would throw
    /// here.
    /// </summary>
    public void Dispose() { typeof(ParkData).GetField("_this", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null); }

    /// <summary>A UI object with an image and that component, filled before it wakes, shown or not.</summary>
    static T Ui<T>(string name, Component parent, bool active = true, params (string, object)[] fields) where T : Component
    {
        // Every UI part carries a RectTransform and an Image, so Ui<RectTransform> and Ui<Image>
        // just return what Make added.
        GameObject go = Harness.Make(name, parent.transform, typeof(RectTransform), typeof(Image));
        // Components added to an inactive object do not wake until it is activated, so the fields
        // set on the next line are already in place when Awake runs.
        go.SetActive(false);
        T c = Harness.Set(go.GetComponent<T>() ?? go.AddComponent<T>(), fields);
        // Passing active false leaves the part unwoken until the game itself shows it, as with
        // Want, Notice and the hands.
        go.SetActive(active);
        return c;
    }

    static Transform Part(string name, Component parent, params Type[] components) { return Harness.Make(name, parent.transform, components).transform; }

    /// <summary>What the Park scene holds: the cameras, the tool bar, the hands, the guides and the scene manager.</summary>
    void Build()
    {
        // The main camera sits at (0, 0.5, 3) turned 180 degrees about y, so it looks back along
        // -z towards the origin where the baby stands; the tag lets Camera.main find it.
        Transform camera = Harness.Make("Main Camera", null, typeof(Camera)).transform, ui = Harness.Make("Camera_UI", null, typeof(Camera)).transform;
        camera.tag = "MainCamera";
        camera.position = new Vector3(0f, 0.5f, 3f);
        camera.eulerAngles = new Vector3(0f, 180f, 0f);
        Transform canvas = Part("Canvas_UI", ui, typeof(RectTransform), typeof(CanvasScaler));
        // Want and Notice start hidden; only the right bar is shown.
        RectTransform bar = Ui<RectTransform>("RightBar", canvas), want = Ui<RectTransform>("Want", canvas, false), notice = Ui<RectTransform>("Notice", canvas, false);
        // Skips the enum's first value. Each button is named after its tool type so Trigger and
        // Free can find it, with children named Lock+type and Free+type that Shown checks.
        foreach (ParkToolType type in Enum.GetValues(typeof(ParkToolType)).Cast<ParkToolType>().Skip(1))
            Ui<ParkDragButton>(type.ToString(), bar, true, ("toolType", type), ("neverLocked", type == free), ("lockUI", Part("Lock" + type, bar).gameObject), ("getfreeUI", Part("Free" + type, bar).gameObject));
        // The wish bubble and the hint wake when the game first shows them.
        ParkWantSomethingController bubble = Harness.Set(want.gameObject.AddComponent<ParkWantSomethingController>(), ("rect", want), ("icon", Ui<Image>("Icon", want)));
        // Fills ico_1 to ico_5 on the bubble; the guide test expects ico_4 for the swing and ico_3
        // for the carousel.
        for (int i = 1; i <= 5; i++) Harness.Set(bubble, ("ico_" + i, Ui<RectTransform>("Wish" + i, want)));
        // The three hands start hidden; tests reach their children by paths such as
        // "IceHand/Towel", so these names must stay in step.
        RectTransform iceHand = Ui<RectTransform>("IceHand", canvas, false), balloonHand = Ui<RectTransform>("BalloonHand", canvas, false), pumpHand = Ui<RectTransform>("PumpHand", canvas, false);
        // The towel reuses its hand's Image and gets two distinct sprites to swap between.
        Ui<ParkIcecreamBuControl>("Towel", iceHand, true, ("img", iceHand.GetComponent<Image>()), ("oldSp", new Sprite()), ("changeSp", new Sprite()));
        Ui<ParkBallBoonQiQiuControl>("Balloon", balloonHand);
        Ui<ParkJumpFillBuutonControl>("Pump", pumpHand);
        ParkTipsHandControl guide = Ui<ParkTipsHandControl>("Guide", canvas, false, ("sps", new[] { new Sprite(), new Sprite() }));
        // Every reference the manager needs is set before it wakes, because Ui activates it last;
        // its ParkTools area shares the same right bar and wish bubble.
        manager = Ui<GameParkScenceManager>("SceneManager", ui, true, ("rightBarRect", bar), ("nextButton", Ui<GameLoadLevelButtonView>("Next", canvas)),
            ("area", Ui<ParkTools>("Area", ui, true, ("rightBarRect", bar), ("want", bubble))), ("icecreamHandRect", iceHand), ("ballboonHandRect", balloonHand),
            ("jumpFillHandRect", pumpHand), ("circle_tips", Ui<Image>("Circle", canvas, false)), ("headHitArea", Ui<CUIBaseButton>("Head", canvas)),
            ("dirNoticControl", Harness.Set(notice.gameObject.AddComponent<ParkDirNoticeControl>(), ("rect", notice), ("handRect", Ui<RectTransform>("Hand", notice)))),
            ("tipsHandControl", Harness.Set(guide, ("rect", guide.GetComponent<RectTransform>()), ("img", guide.GetComponent<Image>()))));
    }

    /// <summary>A part with a small box collider at (x, y) on its prefab.</summary>
    static Transform Box(string name, Component parent, float x, float y, params Type[] components)
    {
        // Appends a BoxCollider to the requested components so the part can be hit by clicks and
        // drags.
        Transform part = Part(name, parent, components.Append(typeof(BoxCollider)).ToArray());
        part.localPosition = new Vector3(x, y, 0f);
        // A 0.2 cube collider, small enough that neighbouring targets such as the truck and the
        // faces do not overlap.
        part.GetComponent<BoxCollider>().size = Vector3.one * 0.2f;
        return part;
    }

    static T Tool<T>(string path, ParkToolType type) where T : ParkToolBaseControl
    {
        // Registers the prefab under the path ParkTools loads and stamps its toolType.
        return Harness.Set(Harness.Prefab(path, typeof(T)).GetComponent<T>(), ("toolType", type));
    }

    /// <summary>The tools' prefabs, as ParkTools loads them.</summary>
    static void Prefabs()
    {
        // Carousel and swing share one set of ride fields: a centre, a rotating seat and an
        // Animator.
        foreach (ParkToolBaseControl ride in new ParkToolBaseControl[] { Tool<ParkCarouselControl>("ParkCarousel", ParkToolType.Carousel), Tool<ParkSwingControl>("ParkSwing", ParkToolType.Swing) })
            Harness.Set(ride, ("centerTrs", Part("Center", ride)), ("rotationTarget", Part("Seat", ride)), ("ani", Part("Ride", ride, typeof(Animator)).GetComponent<Animator>()));

        ParkIceCreamControl ice = Tool<ParkIceCreamControl>("ParkIceCream", ParkToolType.Icecream);
        // The truck box sits at local (0.8, 0.3) with its own Animator and control; truckName
        // matches the object's name "Truck".
        Transform truck = Box("Truck", ice, 0.8f, 0.3f, typeof(Animator), typeof(ParkIceCreamTruckControl)), cone = Part("Cone", ice);
        Harness.Set(truck.GetComponent<ParkIceCreamTruckControl>(), ("truckName", "Truck"));
        Harness.Set(ice, ("truckAni", truck.GetComponent<Animator>()));
        for (int i = 1; i <= 5; i++)
        {
            // Only the first scoop sits on the cone; scoops 2 to 5 are children of the ice cream
            // root.
            Transform scoop = Part("Ice" + i, i == 1 ? cone : ice, typeof(MeshRenderer), typeof(Animator));
            // Each scoop i fills iceI, iceIAni and iceFallI, the last being a separate fallen
            // copy.
            Harness.Set(ice, ("ice" + i, scoop.gameObject), ("ice" + i + "Ani", scoop.GetComponent<Animator>()), ("iceFall" + i, Part("Fallen" + i, ice, typeof(MeshRenderer)).gameObject));
            // Only scoops 1 to 3 get a face copy, which is why the test wipes three off the face.
            if (i > 3) continue;
            // Face boxes sit at local (0, 0.8), above the truck, each with an index and its own
            // collider.
            Transform face = Box("Face" + i, ice, 0f, 0.8f, typeof(MeshRenderer), typeof(ParkIceOnFaceControl));
            Harness.Set(face.GetComponent<ParkIceOnFaceControl>(), ("index", i), ("bc", face.GetComponent<BoxCollider>()));
            Harness.Set(ice, ("iceFallFace" + i, face.gameObject));
        }

        ParkBallboonControl balloon = Tool<ParkBallboonControl>("ParkBallboon", ParkToolType.Balloon);
        Part("park@fill_balloon", balloon);
        Part("park@balloon_Into_out", balloon);
        Transform tank = Box("Tank", balloon, 0f, 0f, typeof(Animator), typeof(ParkBalloonOnHydrogenControl));
        Transform filled = Part("Filled", balloon, typeof(Animator), typeof(SkinnedMeshRenderer), typeof(ParkBalloonOnHydrogenControl));
        Transform held = Part("Held", balloon, typeof(MeshRenderer), typeof(ParkBallboonDragControl)), bin = Part("Bin", balloon), pieces = Part("Pieces", balloon, typeof(Animator));
        // The tank is type 1 and needs its collider for the balloon drop; the filled balloon is
        // type 2 and needs its skinned renderer.
        Harness.Set(tank.GetComponent<ParkBalloonOnHydrogenControl>(), ("type", 1), ("bc", tank.GetComponent<BoxCollider>()));
        Harness.Set(filled.GetComponent<ParkBalloonOnHydrogenControl>(), ("type", 2), ("balloonSkinMR", filled.GetComponent<SkinnedMeshRenderer>()));
        Harness.Set(balloon, ("hydrogen", tank.gameObject), ("hydrogenAni", tank.GetComponent<Animator>()), ("hydrogenCreat", filled.gameObject), ("hydrogenCreatAni", filled.GetComponent<Animator>()),
            ("dragControl", Harness.Set(held.GetComponent<ParkBallboonDragControl>(), ("mr", held.GetComponent<MeshRenderer>()))), ("trush", bin.gameObject),
            ("explosiveObj", pieces.gameObject), ("piecesAni", pieces.GetComponent<Animator>()));
        // Letters used in the rope field names; set 0 to 4 map to groups balloon1 to balloon5, set
        // 5 to balloonEnd with "_End".
        string[] sets = { "A", "B", "C", "D", "E", "_End" };
        for (int set = 0; set < 6; set++)
        {
            string name = set < 5 ? "balloon" + (set + 1) : "balloonEnd";
            Transform group = Part(name, balloon, typeof(Animator));
            Harness.Set(balloon, (name, group.gameObject), (name + "Ani", group.GetComponent<Animator>()));
            for (int line = 1; line <= 5; line++)
            {
                Transform rope = Part("Line" + line, group, typeof(SkinnedMeshRenderer), typeof(ParkBalloonLineControl));
                // Only the first min(set + 1, 5) ropes get a field: set 0 fills smrA1, set 3 fills
                // smrD1 to smrD4, and sets 4 and 5 fill all five (smrE1..5, smr_End1..5). The
                // other ropes exist as children only.
                if (line <= Math.Min(set + 1, 5)) Harness.Set(balloon, ("smr" + sets[set] + line, rope.GetComponent<SkinnedMeshRenderer>()));
            }
            // Every group starts hidden; the balloon test expects balloon1 shown only after the
            // first balloon is given.
            group.gameObject.SetActive(false);
            // Five pieces, indexed 1 to 5, each aimed at the bin; the end set adds no piece.
            if (set < 5) Harness.Set(Part("Piece" + set, pieces, typeof(MeshRenderer), typeof(ParkBallBoonPiecesControl)).GetComponent<ParkBallBoonPiecesControl>(), ("index", set + 1), ("taraget", bin.gameObject));
        }

        ParkJumpControl jump = Tool<ParkJumpControl>("ParkJump", ParkToolType.Inflatable);
        // The pump handle box sits at local (-0.9, 0.3) with the animator the pump presses drive.
        Transform pump = Box("PumpHandle", jump, -0.9f, 0.3f, typeof(Animator), typeof(ParkJumpFillPressControl)), burst = Part("Burst", jump, typeof(Animator));
        // The pump hand is dragged onto this box in the bouncer test, found by its name.
        Box("jumpHitArea", jump, 0.8f, 0.2f);
        Harness.Set(pump.GetComponent<ParkJumpFillPressControl>(), ("targetName", "PumpHandle"));
        Harness.Set(jump, ("bed", Part("Bed", jump).gameObject), ("explosive", burst.gameObject), ("jumpAni", Part("Bouncer", jump, typeof(Animator)).GetComponent<Animator>()),
            ("fillAni", pump.GetComponent<Animator>()), ("piecesAni", burst.GetComponent<Animator>()), ("trush", Part("Bin", jump).gameObject), ("shadow", Part("Shadow", jump)));
        // Reads jump.trush, so it must follow the Set that assigns it on the line above.
        for (int i = 1; i <= 5; i++) Harness.Set(Part("Piece" + i, burst, typeof(ParkJumpPiecesControl)).GetComponent<ParkJumpPiecesControl>(), ("index", i), ("taraget", jump.trush));
        // Hides the burst, filled balloon, held balloon, bin and pieces once wired; the tank stays
        // visible.
        foreach (Transform hidden in new[] { burst, filled, held, bin, pieces }) hidden.gameObject.SetActive(false);
    }

    /// <summary>Starts the game and enters the Park through GameLoadLevelSignal; the park is bought unless locked, the daily invitation due an hour on or past.</summary>
    void Enter(bool locked = false, ParkToolType free = ParkToolType.None, bool due = false)
    {
        // Stored before Harness.Scene calls Build, which reads it for the neverLocked flag.
        this.free = free;
        Harness.Scene("Park", Build);
        Prefabs();
        root = new GameObject("GameRoot").AddComponent<GameRoot>();
        // Two seconds for GameRoot to start up before the records are changed.
        Harness.Run(2f);
        // Due puts the next daily time an hour in the past, otherwise an hour ahead.
        Harness.Get<GameRecordStateModel>().nextDailyTime = DateTime.Now.AddHours(due ? -1 : 1);
        // Owning GameProductId.Park unlocks the scene; a locked entry skips this.
        if (!locked) Harness.Own(GameProductId.Park);
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Park);
        // Three seconds for the Park to load and its UI to settle before assertions.
        Harness.Run(3f);
    }

    static EventTrigger Trigger(string name) { return GameObject.Find(name).GetComponent<EventTrigger>(); }

    /// <summary>Drags a button, the finger going to where the main camera sees that point.</summary>
    static void DragTo(string button, Vector3 world)
    {
        EventTrigger trigger = Trigger(button);
        Vector3 screen = Camera.main.WorldToScreenPoint(world);
        // Input.mousePosition is set first so code that reads it during the pointer events sees
        // the drop point.
        Input.mousePosition = screen;
        // Down, begin drag and one drag all at the same point; no pointer up or end drag is sent,
        // leaving the release to the game.
        trigger.OnPointerDown(Harness.Pointer(screen));
        trigger.OnBeginDrag(Harness.Pointer(screen));
        trigger.OnDrag(Harness.Pointer(screen));
    }

    /// <summary>A finger drawn across the screen by dx, dy, as FingerGestures tells the root.</summary>
    void Swipe(float dx, float dy = 0f)
    {
        // The gesture starts at a fixed (600, 300); the end phase moves by (dx, dy), so positive
        // dx is a rightward swipe.
        Vector2 from = new Vector2(600f, 300f);
        // BroadcastMessage reaches every component under the root with an OnDrag method;
        // DontRequireReceiver keeps it quiet if none exists.
        root.gameObject.BroadcastMessage("OnDrag", new DragGesture { Phase = ContinuousGesturePhase.Started, StartPosition = from, Position = from }, SendMessageOptions.DontRequireReceiver);
        root.gameObject.BroadcastMessage("OnDrag", new DragGesture { Phase = ContinuousGesturePhase.Ended, StartPosition = from, Position = from + new Vector2(dx, dy) }, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>The engine plays the state to its end and calls the behaviour that tells the park so.</summary>
    static void Ended(Animator animator, string state)
    {
        // Exits the state on layer 0 at normalised time 1, as the engine would once the clip
        // finished.
        new ParkAnimationEndController { animationName = state }.OnStateExit(animator, Harness.StateAt(animator, state, 1f), 0);
    }

    /// <summary>Frames of a phone's 60 per second: a carousel lap gives a swipe back within a few degrees.</summary>
    static void Frames(int count)
    {
        // Each frame advances 1/60 second, so 1800 frames are 30 seconds of game time.
        for (int i = 0; i < count; i++) EngineLoop.Frame(1f / 60f);
    }

    static Animator Body { get { return Baby.GetComponent<Animator>(); } }

    static bool Shown(string name) { return GameObject.Find(name) != null; }

    /// <summary>
    /// A button counts as free when its canDrag flag is set, whatever its lock children show.
    /// </summary>
    static bool Free(ParkToolType type) { return GameObject.Find(type.ToString()).GetComponent<ParkDragButton>().canDrag; }

    static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

    /// <summary>The engine calls the behaviour of the animator's state as that state runs on (update) or is left.</summary>
    static void Update(StateMachineBehaviour behaviour, Animator animator, string state, float time = 1f) { behaviour.OnStateUpdate(animator, Harness.StateAt(animator, state, time), 0); }

    static Transform Baby { get { return Harness.Get<GamePlayerDressController>().mCharacterTrans; } }

    [Fact]
    public void TheBabyComesInTheLockHoldsTheStartAndADailyInvitationLetsItInAndIsUsedUpOnLeaving()
    {
        using Harness game = new Harness();
        // Entering locked with no invitation: the baby stands at scale 0.9 and the mood does not
        // drain.
        Enter(locked: true);
        GameData data = Harness.Get<GameData>();
        GameRecordStateModel record = Harness.Get<GameRecordStateModel>();
        Transform baby = Baby;
        Assert.Equal(0.9f, baby.localScale.x, 3);
        Assert.False(data.isProcessingAutoReduce);

        // Granting an invitation lets the baby in, and within a second mood auto reduce starts.
        record.dailyInvitationCount = 1;
        Harness.Run(1f);
        Assert.True(data.isProcessingAutoReduce);
        // Leaving for the Map uses the invitation up: the count falls to 0 and the next daily one
        // is between 5.9 and 6 hours away.
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Map);
        Harness.Run(2f);
        Assert.Equal(0, record.dailyInvitationCount);
        Assert.InRange(Harness.Get<GameMainController>().dailyRemaining.TotalHours, 5.9, 6);
        Assert.Equal(1f, baby.localScale.x);
        // Coming back with no invitation and no purchase leaves the park locked, so auto reduce
        // stays off.
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Park);
        Harness.Run(3f);
        Assert.False(data.isProcessingAutoReduce);
    }

    [Fact]
    public void AfterADueInvitationLetTheBabyInParkBoughtInTheMiniStoreFreesTheTools()
    {
        using Harness game = new Harness();
        // The mini store popup is registered with a Content child holding a Park buy button and
        // its price text.
        Harness.LockMaskPrefab();
        GameObject store = Harness.Prefab("Commons/Game_MiniStore_Popup", typeof(RectTransform), typeof(GameStorePopupView));
        Transform content = Part("Content", store.transform, typeof(RectTransform));
        Harness.Set(store.GetComponent<GameStorePopupView>(), "scaleParent", content.gameObject);
        Harness.Set(Part("Park", content, typeof(RectTransform), typeof(GameBuyButtonView)).GetComponent<GameBuyButtonView>(), ("targetProductId", GameProductId.Park), ("storeType", StoreType.Mini), ("price", Part("Price", content, typeof(Text)).GetComponent<Text>()));
        // Locked but with a due invitation: no lock popup appears and the invitation count is 1,
        // yet the tools remain locked.
        Enter(locked: true, due: true);
        Assert.Null(Harness.Popup("Game_SceneLock_Popup"));
        Assert.Equal(1, Harness.Get<GameRecordStateModel>().dailyInvitationCount);
        Assert.False(Free(ParkToolType.Swing));

        // Pressing a locked tool opens the mini store within 0.6 seconds.
        Trigger("Swing").OnPointerDown(Harness.Pointer(Vector3.zero));
        Harness.Run(0.6f);
        ((BillingService)Harness.Get<IBillingService>()).SucceedNextPurchase();
        Harness.Popup("Game_MiniStore_Popup").Find("Content/Park").GetComponent<GameBuyButtonView>().OnPointerClick(null);
        Harness.Run(0.6f);
        Assert.Null(Harness.Popup("Game_MiniStore_Popup"));
        // Buying the park closes the store and frees every tool, checked here on two.
        Assert.True(Free(ParkToolType.Swing) && Free(ParkToolType.Icecream));
    }

    [Fact]
    public void AToolIsLockedUntilBoughtOrFreedByAnAdAndDraggedOntoTheBabyStartsWhileTheOthersWait()
    {
        using Harness game = new Harness();
        // Locked, but the carousel is neverLocked, so only it is free at first.
        Enter(locked: true, free: ParkToolType.Carousel);
        List<bool> miniStore = Harness.Record(Harness.Get<GameShowMiniStoreSignal>());
        Assert.True(Free(ParkToolType.Carousel) && !Free(ParkToolType.Swing) && Shown("LockSwing"));
        // With no rewarded ad ready, pressing the locked swing dispatches the mini store signal
        // with false.
        Trigger("Swing").OnPointerDown(Harness.Pointer(Vector3.zero));
        Assert.Equal(new[] { false }, miniStore);
        ((RewardedAds)Harness.Get<TabTale.Publishing.IRewardedAds>()).MakeReady(true);
        Assert.True(Shown("FreeSwing"));
        Trigger("Swing").OnPointerDown(Harness.Pointer(Vector3.zero));
        Assert.True(Free(ParkToolType.Swing) && !Free(ParkToolType.Icecream));
        Assert.False(Shown("FreeSwing") || Shown("LockSwing"));

        // Dropping the carousel on the baby starts it and disables every button until
        // parkToolsEnableDrag dispatches true, which also clears currentTool.
        DragTo("Carousel", Baby.position);
        Harness.Run(0.5f);
        Assert.Equal(ParkToolType.Carousel, ParkData.Instance.currentTool);
        Assert.NotNull(Find<ParkCarouselControl>());
        Assert.False(Free(ParkToolType.Swing) || Free(ParkToolType.Carousel));
        ParkData.Instance.parkToolsEnableDrag.Dispatch(true);
        Assert.True(Free(ParkToolType.Swing) && Free(ParkToolType.Carousel));
        Assert.Equal(ParkToolType.None, ParkData.Instance.currentTool);
    }

    /// <summary>Drags the ride to the baby and plays the baby's opening to its end.</summary>
    static void Board(string ride, string opening)
    {
        DragTo(ride, Baby.position);
        Harness.Run(1f);
        Ended(Body, opening);
    }

    /// <summary>The ride's last state ends: only then is the other ride free again.</summary>
    static void Leave(string last, ParkToolType other)
    {
        Assert.False(Free(other));
        Ended(Body, last);
        Assert.True(Free(other));
    }

    [Fact]
    public void LeftSwipesPushTheSwingUntilItSendsTheBabyOffAndUpToFiveRightSwipesSpeedUpTheCarouselEachGivingTheOtherBack()
    {
        using Harness game = new Harness();
        Enter();
        Board("Swing", "park_swing_02");
        ParkSwingControl swing = Find<ParkSwingControl>();
        // A rightward swipe does not move the swing seat.
        Swipe(300f);
        Harness.Run(1f);
        Assert.Equal(0f, swing.rotationTarget.localEulerAngles.y);
        List<float> peaks = new List<float>();
        // Up to 20 leftward pushes, each followed by 60 steps of 1/30 second (two seconds), until
        // the away clip plays.
        while (peaks.Count < 20 && !Harness.Plays(swing.ani, "park_swing_away_swing"))
        {
            Swipe(-300f, 20f);
            peaks.Add(0f);
            for (int i = 0; i < 60; i++, Harness.Run(1f / 30f))
                peaks[peaks.Count - 1] = Mathf.Max(peaks.Last(), 180f - Mathf.Abs(swing.rotationTarget.localEulerAngles.y - 180f));
        }
        // The swing must rise over the first pushes and reach at least 170 degrees before it sends
        // the baby off.
        Assert.True(peaks[3] > peaks[2] && peaks[2] > peaks[1]);
        Assert.InRange(peaks.Max(), 170f, 180f);
        // Entering the away state makes the baby play its own away clip and settle at that local
        // position.
        new ParkAnimationEnterController { aniName = "park_swing_away_swing" }.OnStateEnter(swing.ani, Harness.StateAt(swing.ani, "park_swing_away_swing", 0f), 0);
        Assert.True(Harness.Plays(Body, "park_swing_away_02"));
        Harness.Run(0.1f);
        Assert.Equal(new Vector3(-0.05f, 0.05f, 0.17f), Baby.localPosition);
        Leave("park_swing_away_02", ParkToolType.Carousel);

        int accepted = 0;
        // Counts notice hides, each marking a swipe the carousel took.
        ParkData.Instance.parkShowDirNotice.AddListener((show, dir) => accepted += show ? 0 : 1);
        Board("Carousel", "park_carousel01");
        // A leftward swipe and a steep (200, 300) one are not taken.
        Swipe(-300f);
        Swipe(200f, 300f);
        Assert.Equal(0, accepted);
        // Rightward swipes a tenth of a second apart (six frames) until five are taken, capped at
        // 300 tries.
        for (int i = 0; i < 300 && accepted < 5; i++)
        {
            Swipe(300f, 50f);
            Frames(6);
        }
        // A sixth swipe is not taken: five is the limit.
        Swipe(300f);
        Assert.Equal(5, accepted);
        Assert.NotEqual(0f, Baby.localEulerAngles.y);
        // Thirty seconds later the carousel is in its end states and the baby's rotation is back
        // to zero.
        Frames(1800);
        Assert.True(Harness.Plays(Body, "park_carousel08_03") && Harness.Plays(Find<ParkCarouselControl>().ani, "carousel07"));
        Assert.Equal(Vector3.zero, Baby.localEulerAngles);
        Leave("park_carousel07", ParkToolType.Swing);
    }

    [Fact]
    public void FiveTapsOnTheTruckStackTheScoopsUntilTheyFallOnTheFaceAndWipingTheThreeOffEndsIt()
    {
        using Harness game = new Harness();
        Enter();
        DragTo("Icecream", Baby.position);
        Harness.Run(1f);
        ParkIceCreamControl ice = Find<ParkIceCreamControl>();
        // The truck's appearing clip must end before taps on it count.
        Ended(ice.truckAni, "icecream_truck_chuxian");
        Input.mousePosition = Camera.main.WorldToScreenPoint(ice.truckAni.transform.position);
        Animator[] scoops = { ice.ice1Ani, ice.ice2Ani, ice.ice3Ani, ice.ice4Ani };
        for (int i = 1; i <= 5; i++)
        {
            ice.truckAni.SendMessage("OnMouseDown");
            ice.truckAni.SendMessage("OnMouseDown");
            // After tap i the count is i + 1, so five taps leave it at 6.
            Assert.Equal(i + 1, ParkData.Instance.getIceCount);
            // Each of scoops 1 to 4 finishes its catch clip before the next tap; the fifth tap has
            // no clip to end.
            if (i < 5) Ended(scoops[i - 1], "icecream0" + i + "_catch0" + (i + 1));
        }
        Assert.True(ParkData.Instance.inClearFace);
        Ended(Body, "park_fall_down");
        // Updating the truck's leaving clip hands the face over to the towel.
        Update(new ParkAnimationUpdateController { animationName = "icecream_truck_xiaoshi" }, ice.truckAni, "icecream_truck_xiaoshi");
        Harness.Run(1f);

        Vector3 face = ice.iceFallFace1.transform.position;
        DragTo("IceHand/Towel", face);
        // On first touch the face scoop is at alpha 205 of 255.
        Assert.Equal(205, (int)Math.Round(ice.iceFallFace1.GetComponent<MeshRenderer>().material.color.a * 255));
        // Seven drags over the face clear it, and the baby plays common_happy.
        for (int i = 0; i < 7; i++) Trigger("IceHand/Towel").OnDrag(Harness.Pointer(Camera.main.WorldToScreenPoint(face)));
        Assert.True(ParkData.Instance.hasClearFace && Harness.Plays(Body, "common_happy"));
        Harness.Run(1f);
        // The ice cream tool is hidden a second later and the other tools are free again.
        Assert.False(ice.gameObject.activeSelf);
        Assert.True(Free(ParkToolType.Swing));
    }

    /// <summary>A balloon dragged to the tank, filled, picked up and held at that screen point, then let go.</summary>
    static void Balloon(ParkBallboonControl balloons, Vector3 screen)
    {
        // Drops the balloon hand on the tank, ends the fill clip, then presses at the given screen
        // point and releases after half a second.
        DragTo("BalloonHand/Balloon", balloons.hydrogen.transform.position);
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
        DragTo("Balloon", Baby.position);
        Harness.Run(1f);
        ParkBallboonControl balloons = Find<ParkBallboonControl>();
        // A balloon let go at the screen's origin misses the baby: none are counted and it rises
        // to y 1.7.
        Balloon(balloons, Vector3.zero);
        Assert.Equal(0, ParkData.Instance.getBalloonCount);
        Assert.Equal(1.7f, balloons.dragControl.transform.position.y, 3);
        for (int given = 1; given <= 5; given++)
        {
            // Each balloon let go over the baby counts, and only the first leaves group balloon1
            // shown.
            Balloon(balloons, Camera.main.WorldToScreenPoint(Baby.position));
            Assert.Equal(given, ParkData.Instance.getBalloonCount);
            Assert.Equal(given == 1, balloons.balloon1.activeSelf);
        }
        // At five the fifth group shows and the tank plays balloon_out.
        Assert.True(balloons.balloon5.activeSelf && Harness.Plays(balloons.hydrogenAni, "balloon_out"));
        // Updating park_balloonE01 sends the baby up; ending park_drop_down brings it down among
        // the pieces.
        Update(new ParkAnimationUpdateController { animationName = "park_balloonE01" }, Body, "park_balloonE01");
        Assert.True(Harness.Plays(Body, "park_fly_up"));
        Ended(Body, "park_drop_down");
        // Other tools stay locked until every piece is tapped and binned, 1.2 seconds apiece.
        foreach (ParkBallBoonPiecesControl piece in balloons.explosiveObj.GetComponentsInChildren<ParkBallBoonPiecesControl>())
        {
            Assert.False(Free(ParkToolType.Swing));
            piece.SendMessage("OnMouseDown");
            piece.SendMessage("OnMouseDown");
            Harness.Run(1.2f);
        }
        Assert.False(balloons.gameObject.activeSelf);
        Assert.True(Free(ParkToolType.Swing));
        // The finished balloon tool hides, the swing is free and the balloon count is back to 0.
        Assert.Equal(0, ParkData.Instance.getBalloonCount);
    }

    [Fact]
    public void ThePumpAtTheBouncerPressedThreeTimesForThreeRoundsInflatesItUntilItBurstsAndFivePiecesBinnedEndIt()
    {
        using Harness game = new Harness();
        Enter();
        // The character's root raised off the origin: the baby still comes back to its own start.
        Baby.parent.localPosition = Vector3.up * 0.05f;
        // Taken after raising the root, so the final check compares against the raised start.
        Vector3 start = Baby.localPosition;
        DragTo("Inflatable", Baby.position);
        Harness.Run(1f);
        ParkJumpControl bouncer = Find<ParkJumpControl>();
        GameObject pump = bouncer.fillAni.gameObject;
        // One behaviour serves every round, as one state's behaviour would on the animator.
        ParkAnimationPlayerJumpUpdateController jumping = new ParkAnimationPlayerJumpUpdateController();
        for (int round = 1; round <= 3; round++)
        {
            // The jump update at normalised time 2 makes the baby ask for the bouncer to be
            // filled.
            Update(jumping, Body, "park_jump", 2f);
            Assert.True(Harness.Plays(Body, "park_want_fill_bouncer"));
            Harness.Run(0.5f);
            // Only the first round needs the pump hand dropped on jumpHitArea and the pump's entry
            // clip ended.
            if (round == 1)
            {
                DragTo("PumpHand/Pump", GameObject.Find("jumpHitArea").transform.position);
                Ended(bouncer.fillAni, "jump_pump_enter");
            }
            Input.mousePosition = Camera.main.WorldToScreenPoint(pump.transform.position);
            for (int press = 1; press <= 3; press++)
            {
                pump.SendMessage("OnMouseDown");
                pump.SendMessage("OnMouseDown");
                // jumpFillOnceTimes counts the presses within the round; each press state is then
                // exited.
                Assert.Equal(press, ParkData.Instance.jumpFillOnceTimes);
                Harness.Run(1f);
                new ParkAnimationJumpPumpUpdateController().OnStateExit(bouncer.fillAni, Harness.StateAt(bouncer.fillAni, "jump_pump_press", 1f), 0);
            }
            // Each round of three presses grows the bed by 0.15: 1.15, 1.3, then 1.45.
            Assert.Equal(1f + 0.15f * round, bouncer.bed.transform.localScale.x, 3);
            Assert.True(Harness.Plays(Body, "park_jump"));
            jumping.OnStateExit(Body, Harness.StateAt(Body, "park_jump", 1f), 0);
        }
        // A fourth jump after the third round bursts the bouncer, shows the pieces and resets the
        // bed to scale 1.
        Update(jumping, Body, "park_jump", 2f);
        Assert.True(Harness.Plays(Body, "park_jump_fly") && bouncer.explosive.activeSelf);
        Assert.Equal(Vector3.one, bouncer.bed.transform.localScale);
        // The bouncer's explosive clip update starts the piece stage.
        Update(new ParkAnimationUpdateController { animationName = "bouncer_explosive" }, bouncer.jumpAni, "bouncer_explosive");
        foreach (ParkJumpPiecesControl piece in bouncer.explosive.GetComponentsInChildren<ParkJumpPiecesControl>())
        {
            Assert.False(Free(ParkToolType.Swing));
            piece.SendMessage("OnMouseDown");
            piece.SendMessage("OnMouseDown");
            Harness.Run(1.2f);
        }
        Assert.False(bouncer.gameObject.activeSelf);
        // Once all five pieces are binned the baby is back at its raised start, within 0.001.
        Assert.Equal(0f, Vector3.Distance(start, Baby.localPosition), 3);
        Assert.True(Free(ParkToolType.Swing) && Harness.Plays(Body, "common_standby"));
    }

    [Fact]
    public void TheGuideHandLeadsFromTheSwingOnTheFirstVisitAWishShowsAfterTwelveIdleSecondsForFiveAndTheHintPointsTheSwipe()
    {
        using Harness game = new Harness();
        Enter();
        ParkTipsHandControl hand = manager.tipsHandControl;
        // On the first visit the guide hand moves, and the circle sits 100 units above the baby's
        // scene point.
        Assert.True(hand.gameObject.activeSelf && hand.isMove && manager.circle_tips.gameObject.activeSelf);
        Assert.Equal(ParkData.WorldToScenePoint(Baby.position) + new Vector2(0f, 100f), manager.circle_tips.rectTransform.anchoredPosition);
        Vector2 from = hand.rect.anchoredPosition;
        Harness.Run(0.8f);
        Assert.NotEqual(from, hand.rect.anchoredPosition);
        // Releasing any tool button dismisses both hints.
        Trigger("Carousel").OnPointerUp(Harness.Pointer(Vector3.zero));
        Assert.False(hand.gameObject.activeSelf || manager.circle_tips.gameObject.activeSelf);

        ParkWantSomethingController want = manager.area.want;
        // No wish after 7 seconds; by 10 a wish with type None shows an icon at full scale.
        Harness.Run(7f);
        Assert.Null(ParkData.Instance.currentWant);
        Harness.Run(3f);
        Assert.Equal(ParkToolType.None, ParkData.Instance.currentWant.type);
        Assert.True(want.icon.gameObject.activeSelf && want.icon.sprite != null);
        Assert.Equal(Vector3.one, want.rect.localScale);
        // Five and a half seconds later the wish is gone and its bubble hidden.
        Harness.Run(5.5f);
        Assert.Null(ParkData.Instance.currentWant);
        Assert.False(want.gameObject.activeSelf);

        // The swing's want state shows the direction notice and wish icon 4; within a second its
        // hand slides left past -300.
        new ParkOnAnimationWantController { type = ParkToolType.Swing }.OnStateEnter(Body, Harness.StateAt(Body, "park_want_swing", 0f), 0);
        Assert.True(manager.dirNoticControl.gameObject.activeSelf && want.ico_4.gameObject.activeSelf);
        Assert.Equal(Vector3.one, manager.dirNoticControl.rect.localScale);
        Harness.Run(1f);
        Assert.True(manager.dirNoticControl.handRect.anchoredPosition.x < -300f);
        // The carousel's state mirrors the notice to x scale -1 and swaps to wish icon 3.
        new ParkOnAnimationWantController { type = ParkToolType.Carousel }.OnStateEnter(Body, Harness.StateAt(Body, "park_carousel02", 0f), 0);
        Assert.Equal(new Vector3(-1f, 1f, 1f), manager.dirNoticControl.rect.localScale);
        Assert.True(want.ico_3.gameObject.activeSelf && !want.ico_4.gameObject.activeSelf);
    }

    [Fact]
    public void HeadTapsPlayByMoodQuickOnesKnockTheBabyDownTheStandbyFollowsTheMoodAndAnEmptyMoodOpensTheLollipopGame()
    {
        using Harness game = new Harness();
        // The lollipop popup is registered before Enter so an empty mood can open it.
        Harness.Prefab("Commons/Game_Lollipop_Popup");
        Enter();
        GameData data = Harness.Get<GameData>();
        // At mood 0.8 three taps play common_tap_head and a fourth knocks the baby down, hiding
        // the head area.
        data.SetMoodValueSignal.Dispatch(0.8f);
        for (int tap = 0; tap < 3; tap++)
        {
            Trigger("Head").OnPointerClick(Harness.Pointer(Vector3.zero));
            Assert.True(Harness.Plays(Body, "common_tap_head"));
        }
        Trigger("Head").OnPointerClick(Harness.Pointer(Vector3.zero));
        Assert.True(Harness.Plays(Body, "common_tap_fall_down02") && !Shown("Head"));

        // At mood 0.3 the baby speaks, and a head tap plays common_tap_head_1.
        data.SetMoodValueSignal.Dispatch(0.3f);
        Assert.True(Harness.Plays(Body, "common_speak"));
        ParkStandby1AnimationController standby = new ParkStandby1AnimationController { isName = "common_standby" };
        standby.OnStateEnter(Body, Harness.StateAt(Body, "common_standby", 0f), 0);
        Trigger("Head").OnPointerClick(Harness.Pointer(Vector3.zero));
        Assert.True(Harness.Plays(Body, "common_tap_head_1"));
        // The standby behaviour leaves standby while the mood is low and keeps it once the mood is
        // 0.8.
        Update(standby, Body, "common_standby");
        Assert.False(Harness.Plays(Body, "common_standby"));
        data.SetMoodValueSignal.Dispatch(0.8f);
        Update(standby, Body, "common_standby");
        Assert.True(Harness.Plays(Body, "common_standby"));

        // An empty mood opens the lollipop popup within half a second, slides the right bar to x
        // 146 and hides the head area.
        data.SetMoodValueSignal.Dispatch(0f);
        Harness.Run(0.5f);
        Assert.NotNull(Harness.Popup("Game_Lollipop_Popup"));
        Assert.Equal(146f, manager.rightBarRect.anchoredPosition.x, 1);
        Assert.False(Shown("Head"));
        // Ending a lollipop drag without success makes the baby cry; two successes show the next
        // button.
        data.endDragLollipopSignal.Dispatch();
        Assert.True(Harness.Plays(Body, "common_cry"));
        data.lollipopDragSuccessSignal.Dispatch();
        data.lollipopDragSuccessSignal.Dispatch();
        Assert.True(manager.nextButton.gameObject.activeSelf);
        data.EnableMoodAutoReduceSignal.Dispatch(false);
        // Ending common_smile02 restarts auto reduce and returns the right bar to x 4.
        Ended(Body, "common_smile02");
        Harness.Run(0.5f);
        Assert.True(data.isProcessingAutoReduce);
        Assert.Equal(4f, manager.rightBarRect.anchoredPosition.x, 1);
    }
}
