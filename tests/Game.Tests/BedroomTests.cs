/*
 * Runs the Bedroom scene end to end: each test builds the scene's objects and prefabs through
 * Enter, starts the game, then drives tools, taps and timers through the same event triggers and
 * animator state behaviours the scene uses, and asserts on animations, mood, sounds and popups.
 * Drop seeds UnityEngine.Random so the baby's reaction comes out as asked, while Ended, Standby
 * and RadioSet call state behaviours directly in place of real animator transitions. BedRoomData
 * is static and is cleared both before and after each test. Each test owns a Harness disposed by
 * its using declaration, and the tests end a tool's turn with Standby and a short Run before the
 * next Drop.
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

/// <summary>
/// xUnit makes a new instance for every test and calls Dispose after it, so the constructor and
/// Dispose bracket each test.
/// </summary>
public class BedroomTests : IDisposable
{
    /// <summary>BedRoomData outlives scenes: each test starts with a new one and leaves none behind.</summary>
    public BedroomTests() { Dispose(); }

    /// <summary>
    /// Sets the private static field _this to null through reflection. If that field is renamed or
    /// stops being static, GetField returns null and SetValue throws a NullReferenceException, so
    /// every test fails at construction.
    /// </summary>
    public void Dispose() { typeof(BedRoomData).GetField("_this", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null); }

    /// <summary>What the Bedroom scene holds, as the test builds it.</summary>
    class Room
    {
        public GameBedroomScenceManager manager;
        public BedRoomTools tools;
        /// <summary>
        /// One drag button per tool type, filled in Enter. The Book entry is a
        /// BedRoomreadBookDragButton, and its AudioSource is what the reading test checks for
        /// playback.
        /// </summary>
        public Dictionary<BedRoomToolType, BedRoomDragButton> drag = new Dictionary<BedRoomToolType, BedRoomDragButton>();
        public Animator pillow;
        public RectTransform rightBar;
        public CUIBaseButton head;
        public BedroomTipsHandControl hand;
        public Image circle;
        public GameLoadLevelButtonView next;

        /// <summary>
        /// Looked up through the dress controller on every access rather than stored, so it follows
        /// whichever character is current when it is read.
        /// </summary>
        public Animator baby { get { return Harness.Get<GamePlayerDressController>().mCurCharacterController.GetComponent<Animator>(); } }

        /// <summary>A toy prop the manager placed, by its field name.</summary>
        public GameObject Toy(string field) { return (GameObject)typeof(GameBedroomScenceManager).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager); }
    }

    /// <summary>
    /// A scene object whose component has its serialized fields set before it wakes; a Type value
    /// is a component of the object itself, a null field name only adds that component.
    /// </summary>
    static T Add<T>(string name, Transform parent, bool active, params (string, object)[] fields) where T : Component
    {
        // Every object gets a RectTransform up front, so a ("rect", typeof(RectTransform)) field
        // reuses that one instead of adding a second.
        GameObject go = Harness.Make(name, parent, typeof(RectTransform));
        // Deactivated before the component is added, because Unity runs Awake and OnEnable only
        // when the object is active; the fields are therefore in place before the component wakes.
        go.SetActive(false);
        T view = go.AddComponent<T>();
        // A Type value means this object's own component: GetComponent reuses one already present,
        // otherwise it is added. For example, ("img", typeof(Image)) sets the view's img to an
        // Image on the same object.
        foreach ((string field, object value) in fields)
        {
            // With a null field name the value must be a Type and is only added, as with the book
            // button's AudioSource and MicrophoneController.
            if (field == null) go.AddComponent((Type)value);
            else Harness.Set(view, field, value is Type t ? go.GetComponent(t) ?? go.AddComponent(t) : value);
        }
        // Passing active false leaves a panel hidden and not yet woken until the game itself shows
        // it.
        go.SetActive(active);
        return view;
    }

    /// <summary>A hidden pacifier or teddy panel: five variant buttons, the fifth locked, and a close button.</summary>
    static TTool Panel<TTool, TButton>(Transform parent, BedRoomToolType type) where TTool : MonoBehaviour where TButton : CUIBaseButton
    {
        // The tool is hidden, so it wakes only when the game opens the panel. All of its children
        // are created under it before that happens.
        TTool tool = Add<TTool>(type + "Tool", parent, false, ("rect", typeof(RectTransform)), ("toolType", type));
        BedRoomPacifierSelect select = Add<BedRoomPacifierSelect>("Select", tool.transform, true, ("rect", typeof(RectTransform)), ("img", typeof(Image)));
        // Buttons are numbered 1 to 5, and neverLocked is i < 5, so only the fifth can be locked.
        // All of them share one Select marker, and each has its own Lock and Free objects named by
        // index, which the variant test finds through panel.Find.
        for (int i = 1; i <= 5; i++) Add<TButton>(type + "_" + i, tool.transform, true, ("selectImg", select), ("index", i), ("neverLocked", i < 5),
            ("lockUI", Harness.Make("Lock" + i, tool.transform)), ("getfreeUI", Harness.Make("Free" + i, tool.transform)));
        // Set after the five buttons, so the close button is the panel's last child.
        Harness.Set(tool, "closeBtn", Add<CUIBaseButton>("Close", tool.transform, true));
        return tool;
    }

    /// <summary>Children of a hidden component, each set to its field of the same name.</summary>
    static T Parts<T, TPart>(T owner, params string[] fields) where T : Component where TPart : Component
    {
        // Each part is an active child named after its field, which lets tests reach parts such as
        // nextBtn or playBtn by name.
        foreach (string field in fields) Harness.Set(owner, field, Add<TPart>(field, owner.transform, true, (null, typeof(Image))));
        return owner;
    }

    /// <summary>
    /// Builds the Bedroom scene and its prefabs, starts the game with the main character made and
    /// enters the scene through GameLoadLevelSignal.
    /// </summary>
    static Room Enter(Harness game, Action started = null)
    {
        // Each toy prefab carries the components the tests read later: Animators for Plays checks,
        // Mesh and SkinnedMeshRenderer for the pacifier and teddy textures, ParticleSystem for the
        // radio, and Animation for the bottle's last clip.
        Harness.Prefab("BedRoomPacifier", typeof(Animator), typeof(MeshRenderer));
        Harness.Prefab("BedRoomBear", typeof(Animator), typeof(SkinnedMeshRenderer));
        Harness.Prefab("BedRoomRadio", typeof(Animator), typeof(ParticleSystem));
        Harness.Prefab("BedRoomBook", typeof(Animator));
        Harness.Prefab("BedRoomBottle", typeof(Animation));
        // The reading popup is built outside the scene and kept hidden while its four Image parts
        // and progress ring are set.
        BedRoomReadPopTool book = Parts<BedRoomReadPopTool, Image>(Add<BedRoomReadPopTool>("BedRoomReadBook", null, false), "book1", "book2", "book3", "voice");
        // The ring's img fill is what the reading test measures as the voice is recorded.
        Harness.Set(book, "progress", Add<BedRoomReadProgress>("Progress", book.transform, true, ("img", typeof(Image)), ("head", typeof(RectTransform))));
        // Registered under the name the reading test later opens as a popup.
        EngineLoop.RegisterResource("BedRoomReadBook", book.gameObject);
        // Activated only after every part and the ring are set, so its Awake sees them all.
        book.gameObject.SetActive(true);
        Room room = new Room();
        // The lambda captures room, so the room's fields are filled only when the harness builds
        // the scene.
        Harness.Scene("Bedroom", () =>
        {
            // The MainCamera tag lets Camera.main find it; Drop projects the baby's position
            // through this camera to get the screen point of every drag.
            Harness.Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";
            Camera.main.transform.position = new Vector3(0f, 0.5f, -4f);
            // The guide-hand test finds this camera by the name Camera_UI to turn a button's world
            // position into a UI point.
            GameObject uiCamera = Harness.Make("Camera_UI", null, typeof(Camera));
            uiCamera.GetComponent<Camera>().orthographic = true;
            Transform canvas = Harness.Make("Canvas_UI", uiCamera.transform, typeof(RectTransform), typeof(CanvasScaler)).transform;
            // The lollipop test reads this bar's localPosition.x: 146 while the tools are sent
            // away and 4 once they are back.
            room.rightBar = Harness.Make("RightBar", canvas, typeof(RectTransform)).GetComponent<RectTransform>();
            // The four plain tools get BedRoomDragButton, and neverLocked keeps them usable from
            // the start.
            foreach (BedRoomToolType type in new[] { BedRoomToolType.Pacifier, BedRoomToolType.BabyBear, BedRoomToolType.Radio, BedRoomToolType.FeedingBottle })
                room.drag[type] = Add<BedRoomDragButton>(type.ToString(), room.rightBar, true, ("toolType", type), ("neverLocked", true));
            // The book needs its own button type, plus an AudioSource and MicrophoneController
            // added as bare components.
            room.drag[BedRoomToolType.Book] = Add<BedRoomreadBookDragButton>("Book", room.rightBar, true, ("toolType", BedRoomToolType.Book), ("neverLocked", true),
                (null, typeof(AudioSource)), (null, typeof(MicrophoneController)));
            room.head = Add<CUIBaseButton>("HeadHitArea", canvas, true);
            // The hand gets two sprites and a RectTransform, whose anchoredPosition the guide-hand
            // test compares with the tool's position.
            room.hand = Add<BedroomTipsHandControl>("TipsHand", canvas, false, ("rect", typeof(RectTransform)), ("img", typeof(Image)), ("sps", new[] { new Sprite(), new Sprite() }));
            room.circle = Add<Image>("CircleTips", canvas, false);
            room.next = Add<GameLoadLevelButtonView>("Next", canvas, true);
            room.pillow = Harness.Make("Pillow", null, typeof(Animator)).GetComponent<Animator>();
            // The manager wakes first, so it hears a tool's end before the tools panel clears it.
            room.manager = Add<GameBedroomScenceManager>("SceneManager", null, true, ("rightBarRect", room.rightBar), ("nextButton", room.next),
                ("headHitArea", room.head), ("tipsHandControl", room.hand), ("circle_tips", room.circle), ("pillowAnimator", room.pillow));
            // The radio panel is made separately so Parts can give it three screens and four
            // buttons before it is handed to the tools panel.
            BedRoomRadioTool radio = Add<BedRoomRadioTool>("RadioTool", canvas, false, ("rect", typeof(RectTransform)), ("toolType", BedRoomToolType.Radio), ("playSp", new Sprite()));
            // One Dialogs object serves as both dialog parents, so the milk game test sees both
            // prefabs under it, in order.
            GameObject dialogs = Harness.Make("Dialogs", canvas, typeof(RectTransform));
            // Built last because its fields take the panels made in the lines below. It is active,
            // so it wakes once everything is set.
            room.tools = Add<BedRoomTools>("BedRoomTools", canvas, true,
                ("pacifierTool", Panel<BedRoomPacifierTool, BedRoomPacifierToolButton>(canvas, BedRoomToolType.Pacifier)),
                ("babyBearTool", Panel<BedRoomBabyBearTool, BedRoomBabyBearToolButton>(canvas, BedRoomToolType.BabyBear)),
                ("radioTool", Parts<BedRoomRadioTool, CUIBaseButton>(Parts<BedRoomRadioTool, Image>(radio, "screen1", "screen2", "screen3"), "closeBtn", "playBtn", "preBtn", "nextBtn")),
                ("want", Add<BedRoomWantSomethingController>("Want", canvas, true, ("rect", typeof(RectTransform)), ("icon", typeof(Image)))),
                ("dialogUIParent", dialogs), ("dialogTopUIParent", dialogs), ("milkParticle", Add<ParticleSystem>("MilkParticle", canvas, true)));
        });
        // The game starts before the character is made and the scene is entered, so the dress
        // controller exists for CreateMainCharacter.
        game.Start();
        Harness.Get<GamePlayerDressController>().CreateMainCharacter(false);
        // Runs after the character is made but before the signal, which lets a test record what
        // entering the scene asks for.
        started?.Invoke();
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Bedroom);
        // Three seconds of frames let the scene load and settle before the test acts.
        Harness.Run(3f);
        return room;
    }

    /// <summary>
    /// Calls the click handler directly. GetComponent returns null, and the call throws, if the
    /// button has no EventTrigger.
    /// </summary>
    static void Click(Component button) { button.GetComponent<EventTrigger>().OnPointerClick(Harness.Pointer(Vector3.zero)); }

    /// <summary>Drags a tool over the baby and lets go, with UnityEngine.Random seeded so that the baby's draw comes out as asked.</summary>
    static void Drop(Room room, BedRoomToolType type, BedRoomBabyIsLike draw = BedRoomBabyIsLike.None)
    {
        // Only the five tools registered in Enter are keys, so any other type throws
        // KeyNotFoundException.
        BedRoomDragButton button = room.drag[type];
        EventTrigger trigger = button.GetComponent<EventTrigger>();
        Vector3 baby = Camera.main.WorldToScreenPoint(room.baby.transform.position);
        // Input.mousePosition is set as well as each event's position, so code reading either one
        // sees the baby's screen point.
        Input.mousePosition = baby;
        trigger.OnPointerDown(Harness.Pointer(baby));
        trigger.OnBeginDrag(Harness.Pointer(baby));
        // Tries seeds from 0 upward. For each seed it reseeds, replays the draws in order (the
        // look for a pacifier or teddy, then the like) and stops at the first seed whose like
        // matches. With draw None the loop never runs, and Random is left as it was.
        for (int seed = 0; draw != BedRoomBabyIsLike.None; seed++)
        {
            UnityEngine.Random.InitState(seed);
            // A pacifier or teddy draws its look before the like.
            if (type == BedRoomToolType.Pacifier || type == BedRoomToolType.BabyBear)
                typeof(BedRoomDragButton).GetMethod("getRandom", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { type });
            if (BedRoomData.Instance.getIsLike() != draw) continue;
            // Reseeding with the matching seed rewinds Random, so the real drop draws the same
            // values the loop just checked.
            UnityEngine.Random.InitState(seed);
            break;
        }
        // Drag, pointer up and end drag all happen at the baby, so the release counts as over the
        // baby.
        trigger.OnDrag(Harness.Pointer(baby));
        trigger.OnPointerUp(Harness.Pointer(baby));
        trigger.OnEndDrag(Harness.Pointer(baby));
        // Half a second of frames lets the drop's reaction start before the caller asserts on it.
        Harness.Run(0.5f);
    }

    /// <summary>The baby's state of that name plays to its end and is left.</summary>
    static void Ended(Room room, string state)
    {
        // Builds the behaviour for that state name and calls OnStateExit at normalized time 1, as
        // if the clip had played out. The names are passed exactly as the scene's states spell
        // them.
        new BedRoomAnimationEndController { animationName = state }.OnStateExit(room.baby, Harness.StateAt(room.baby, state, 1f), 0);
        Harness.Run(0.5f);
    }

    /// <summary>The baby's clip is over and the animator is back in standby, whose behaviour ends the tool's turn.</summary>
    static void Standby(Room room)
    {
        // OnStateEnter on the standby state at time 0 is what ends the turn; the tests assert on
        // mood, sounds and the Next button right after it.
        new BedRoomStandbyAnimationController().OnStateEnter(room.baby, Harness.StateAt(room.baby, BedRoomData.COMMON_STANDBY, 0f), 0);
    }

    /// <summary>The baby's radio-set clip reaches its end, so the radio is ready to be listened to.</summary>
    static void RadioSet(Room room)
    {
        // Asserts the radio-set clip is really playing first, so the end callback is never made
        // for a state the baby isn't in.
        Assert.True(Harness.Plays(room.baby, BedRoomData.BED_RADIOSET));
        // OnStateUpdate at normalized time 1 marks the clip's end, which runs this controller's
        // once-only end step.
        new BedRoomAnimationOnceEndController { animationName = BedRoomData.BED_RADIOSET }.OnStateUpdate(room.baby, Harness.StateAt(room.baby, BedRoomData.BED_RADIOSET, 1f), 0);
        Harness.Run(0.5f);
    }

    /// <summary>On an Android phone whose user allows the microphone, the book is read to the baby and its popup opens.</summary>
    static BedRoomReadProgress OpenBook(Room room)
    {
        // Set on every call: the reading test changes UserAllows inside its loop, and each new
        // opening starts from an allowed Android phone.
        Application.platform = RuntimePlatform.Android;
        AndroidPermissionsWrapper.Instance.UserAllows = true;
        Drop(room, BedRoomToolType.Book, BedRoomBabyIsLike.Like);
        // Reaching normalized time 0.9 of the read-book clip is what opens the popup.
        new BedRoomListenBookStartController().OnStateUpdate(room.baby, Harness.StateAt(room.baby, BedRoomData.BED_READBOOK, 0.9f), 0);
        // GetComponentInChildren throws if the popup did not open, because Popup then returns
        // null.
        return Harness.Popup("BedRoomReadBook").GetComponentInChildren<BedRoomReadProgress>();
    }

    /// <summary>The microphone hears a steady voice of that loudness for those seconds.</summary>
    static void Speak(float loudness, float seconds)
    {
        // Loops in frame steps until the seconds are used up; for example, 2 seconds gives about 2
        // / FrameTime frames. Each frame feeds the microphone 1470 samples of that one loudness
        // and then advances the engine.
        for (float t = 0f; t < seconds; t += EngineLoop.FrameTime)
        {
            Microphone.Feed(Enumerable.Repeat(loudness, 1470).ToArray());
            EngineLoop.Frame(EngineLoop.FrameTime);
        }
    }

    [Fact]
    public void TheBedroomDressesItsOwnBabyInPyjamasPlacesTheToysAndStartsTheMoodDrain()
    {
        using Harness game = new Harness();
        List<TallenorAssetData> asked = null;
        // The record is installed from the started callback, before the signal, so it catches
        // every cloth request made while entering.
        Room room = Enter(game, () => asked = Harness.Record(Harness.Get<RequestClothAssetBundleSignal>()));
        GamePlayerDressController dress = Harness.Get<GamePlayerDressController>();
        GameData data = Harness.Get<GameData>();

        GameCharacterController baby = dress.mCurCharacterController;
        // The Bedroom uses its own character, and the main character's object stays hidden while
        // it is in use.
        Assert.Equal("bathCharacter", baby.selfCharacterName);
        Assert.False(dress.mCharacterTrans.gameObject.activeSelf);
        // The asked assets are the role's design outfit followed by Bedgown_001_1, which is the
        // only Bedgown request and comes last.
        Assert.Equal(data.GameDesignDressInfos(data.curRole).Append("Bedgown_001_1"), asked.Select(c => c.targetAssetId));
        Assert.Equal(AssetCategoryType.DU_Bedgown, asked.Last().targetCategoryType);
        Assert.True(baby.IsAllClothReady);
        // Every toy sits at the baby's local position; only the book is shown from the start.
        foreach (string toy in new[] { "bedRoomPacifier", "bedRoomBear", "bedRoomRadio", "bedRoomBook", "bedRoomBottle" })
        {
            Assert.Equal(baby.transform.localPosition, room.Toy(toy).transform.localPosition);
            Assert.Equal(toy == "bedRoomBook", room.Toy(toy).activeSelf);
        }
        Assert.True(data.isProcessingAutoReduce);
        Assert.True(Harness.Plays(room.pillow, BedRoomData.BED_PILLOW_GET_UP));
        Assert.False(room.next.gameObject.activeSelf);

        // Leaving for the Map gives back the main character, shows it again and stops the mood
        // drain.
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Map);
        Harness.Run(2f);
        Assert.Same(dress.mCharacterController, dress.mCurCharacterController);
        Assert.True(dress.mCharacterTrans.gameObject.activeSelf);
        Assert.False(data.isProcessingAutoReduce);
    }

    [Fact]
    public void ALikedPacifierPlaysAndRaisesTheMoodWhenItEndsAndAThrownTeddyLowersIt()
    {
        using Harness game = new Harness();
        Room room = Enter(game);
        GameData data = Harness.Get<GameData>();
        GameObject pacifier = room.Toy("bedRoomPacifier");

        // A liked pacifier stops the mood drain while it plays, which is checked below.
        Drop(room, BedRoomToolType.Pacifier, BedRoomBabyIsLike.Like);
        Assert.True(Harness.Plays(room.baby, BedRoomData.BED_SUCK_PACIFIER));
        Assert.True(Harness.Plays(pacifier.GetComponent<Animator>(), BedRoomData.PACIFIER));
        Assert.Same(Resources.Load<Texture>("bedroomItemsTextures/nipple/bedroom_nipple_003"), pacifier.GetComponent<MeshRenderer>().material.mainTexture);
        Assert.False(data.isProcessingAutoReduce);
        // The mood is read just before Standby, so the check isolates the change made when the
        // turn ends: +0.2 here, -0.1 for the thrown teddy, compared to 3 decimals.
        float mood = data.curMoodValue;
        Standby(room);
        Assert.Equal(mood + 0.2f, data.curMoodValue, 3);
        Assert.False(pacifier.activeSelf);
        Assert.True(data.isProcessingAutoReduce);
        // Lets the turn's end settle before the next drop.
        Harness.Run(0.5f);

        Drop(room, BedRoomToolType.BabyBear, BedRoomBabyIsLike.Throw);
        Assert.True(Harness.Plays(room.baby, BedRoomData.BED_BABY_THROW_Bear));
        Assert.True(Harness.Plays(room.Toy("bedRoomBear").GetComponent<Animator>(), BedRoomData.BED_THROW_BEAR));
        mood = data.curMoodValue;
        Standby(room);
        Assert.Equal(mood - 0.1f, data.curMoodValue, 3);
    }

    [Theory]
    [InlineData(BedRoomToolType.Pacifier)]
    [InlineData(BedRoomToolType.BabyBear)]
    public void AnUnlikedPacifierOrTeddyIsWantedInAnotherLookThenItsVariantPanelOpensAndTheChosenOneIsUsedInItsLook(BedRoomToolType type)
    {
        using Harness game = new Harness();
        Room room = Enter(game);
        bool pacifier = type == BedRoomToolType.Pacifier;
        Transform panel = pacifier ? room.tools.pacifierTool.transform : room.tools.babyBearTool.transform;

        // Unlike makes the baby refuse and set a want of the same tool type.
        Drop(room, type, BedRoomBabyIsLike.Unlike);
        Assert.True(Harness.Plays(room.baby, BedRoomData.COMMON_REFUSED_THINGS));
        Assert.Equal(type, BedRoomData.Instance.currentWant.type);
        // Ending the refusal shows the want bubble at full scale, but the panel stays hidden until
        // the want state ends too.
        Ended(room, "common_refused_things");
        Assert.Equal(Vector3.one, room.tools.want.transform.localScale);
        Assert.False(panel.gameObject.activeSelf);
        Ended(room, "common_want _things");
        Assert.True(panel.gameObject.activeSelf);
        // The locked look offers a ready ad, and is locked again when the ad brings nothing.
        ((RewardedAds)Harness.Get<TabTale.Publishing.IRewardedAds>()).MakeReady(false);
        // With a ready ad, the locked fifth variant shows its Free marker instead of the Lock one.
        Assert.True(panel.Find("Free5").gameObject.activeSelf && !panel.Find("Lock5").gameObject.activeSelf);
        Click(panel.Find(type + "_5"));
        Assert.True(panel.Find("Lock5").gameObject.activeSelf && !panel.Find("Free5").gameObject.activeSelf);
        // The fourth variant is free; choosing it and closing the panel makes the baby use the
        // tool in that look.
        Click(panel.Find(type + "_4"));
        Click(panel.Find("Close"));
        Harness.Run(0.5f);
        Assert.True(Harness.Plays(room.baby, pacifier ? BedRoomData.BED_SUCK_PACIFIER : BedRoomData.BED_PLAYTEDDYBEAR));
        Renderer toy = pacifier ? room.Toy("bedRoomPacifier").GetComponent<MeshRenderer>() : room.Toy("bedRoomBear").GetComponent<SkinnedMeshRenderer>();
        // The texture name ends in 004 for the chosen fourth button, for both the nipple and the
        // teddy.
        Assert.Same(Resources.Load<Texture>(pacifier ? "bedroomItemsTextures/nipple/bedroom_nipple_004" : "bedroomItemsTextures/bear/bedroom_teddy_bear_004"), toy.material.mainTexture);
        Assert.False(panel.gameObject.activeSelf);
    }

    [Fact]
    public void ALikedRadioLullsTheBabyToSleepAndAThrownOneBreaksTheScreen()
    {
        using Harness game = new Harness();
        Room room = Enter(game);
        SoundManager sound = Harness.Get<SoundManager>();
        GameObject radio = room.Toy("bedRoomRadio");

        Drop(room, BedRoomToolType.Radio, BedRoomBabyIsLike.Like);
        // The radio rises first; the baby lies down only once RadioSet ends the radio-set clip.
        Assert.True(Harness.Plays(radio.GetComponent<Animator>(), BedRoomData.BED_RADIO_RISING));
        RadioSet(room);
        Assert.True(Harness.Plays(room.baby, BedRoomData.BED_LAYDOWN_0));
        Assert.True(radio.GetComponent<ParticleSystem>().isPlaying);
        // The lullaby plays on the Main layer, and Music is silent until Standby brings back
        // activities_music.
        Assert.StartsWith("sleep_music_0", Assert.Single(sound.Playing(SoundLayer.Main)));
        Assert.Empty(sound.Playing(SoundLayer.Music));
        // At normalized time 2 of sleep_0 the sleep controller moves the baby on to sleep_2.
        new BedRoomSleepAnimationController { aniName = BedRoomData.BED_SLEEP_0 }.OnStateUpdate(room.baby, Harness.StateAt(room.baby, BedRoomData.BED_SLEEP_0, 2f), 0);
        Assert.True(Harness.Plays(room.baby, BedRoomData.BED_SLEEP_2));
        Standby(room);
        Assert.Equal(new List<string> { "activities_music" }, sound.Playing(SoundLayer.Music));
        Harness.Run(0.5f);

        Drop(room, BedRoomToolType.Radio, BedRoomBabyIsLike.Throw);
        RadioSet(room);
        // hitTime 0.4 is already past at both updates, 0.5 and 0.6; Assert.Single checks the
        // break-screen popup opens only once, not once per update.
        BedroomThrowSomthingAnimationController hit = new BedroomThrowSomthingAnimationController { animationName = BedRoomData.BED_BABY_THROW_RADIO, hitTime = 0.4f };
        hit.OnStateUpdate(room.baby, Harness.StateAt(room.baby, BedRoomData.BED_BABY_THROW_RADIO, 0.5f), 0);
        hit.OnStateUpdate(room.baby, Harness.StateAt(room.baby, BedRoomData.BED_BABY_THROW_RADIO, 0.6f), 0);
        Assert.Single(GameObject.Find("DialogCanvas").transform.Cast<Transform>(), t => t.name == "Feed_BreakScreen_Popup(Clone)");
    }

    [Fact]
    public void AnUnlikedRadioOffersItsPanelWhoseStationTheBabyThenListensTo()
    {
        using Harness game = new Harness();
        Room room = Enter(game);
        SoundManager sound = Harness.Get<SoundManager>();
        Transform panel = room.tools.radioTool.transform;

        Drop(room, BedRoomToolType.Radio, BedRoomBabyIsLike.Unlike);
        RadioSet(room);
        Assert.True(Harness.Plays(room.baby, BedRoomData.COMMON_REFUSED_RADIO));
        // The panel's station plays on the Main layer; nextBtn switches to a different one right
        // away.
        string first = Assert.Single(sound.Playing(SoundLayer.Main));
        Click(panel.Find("nextBtn"));
        string second = Assert.Single(sound.Playing(SoundLayer.Main));
        Assert.NotEqual(first, second);
        // A switch waits a moment and a second one in that time is dropped.
        Click(panel.Find("preBtn"));
        Assert.Equal(second, Assert.Single(sound.Playing(SoundLayer.Main)));
        // Two seconds let the switch wait pass. playBtn then stops the station, and a second press
        // resumes the same one.
        Harness.Run(2f);
        Click(panel.Find("playBtn"));
        Assert.Empty(sound.Playing(SoundLayer.Main));
        Click(panel.Find("playBtn"));
        Assert.Equal(second, Assert.Single(sound.Playing(SoundLayer.Main)));

        // Closing the panel makes the baby lie down and listen, keeps the chosen station playing
        // and hides the panel.
        Click(panel.Find("closeBtn"));
        Harness.Run(0.5f);
        Assert.True(Harness.Plays(room.baby, BedRoomData.BED_LAYDOWN_0));
        Assert.Equal(second, Assert.Single(sound.Playing(SoundLayer.Main)));
        Assert.False(panel.gameObject.activeSelf);
    }

    [Fact]
    public void ReadingAloudShowsTheSingPromptOnceRecordsTheVoiceForTenSecondsOrUntilClosedThenPlaysItBack()
    {
        using Harness game = new Harness();
        // The sing prompt and alert prefabs must exist before Enter, because reading opens them.
        Harness.Prefab("Bedroom/SingPrompt", typeof(SingPromptControl));
        Harness.AlertPrefab();
        Room room = Enter(game);
        // Read with the microphone denied, then allowed through the alert's settings only after the book
        // is closed, then allowed but read quietly: each leaves nothing recording once the book is closed.
        for (int i = 0; i < 3; i++)
        {
            OpenBook(room);
            // Set after OpenBook, so on the first pass the microphone stays denied, while later
            // passes allow it.
            AndroidPermissionsWrapper.Instance.UserAllows = i > 0;
            Harness.Popup("SingPrompt").GetComponent<SingPromptControl>().onCloseClick();
            Speak(0.05f, 2f);
            Harness.Popup("BedRoomReadBook").GetComponent<BedRoomReadPopTool>().closeBtnClick();
            // Only on the second pass is the alert's first button pressed, after the book is
            // closed.
            if (i == 1) Harness.Popup("ShowAlertViewUIPrefab").Find("ShowAlertViewOne").GetComponent<GameCommonNameButtonView>().OnPointerClick(null);
            Speak(0.05f, 1f);
            // A position of 0 means the microphone is not recording.
            Assert.Equal(0, Microphone.GetPosition(null));
            Standby(room);
            Harness.Run(0.5f);
        }
        OpenBook(room);
        AudioSource playback = room.drag[BedRoomToolType.Book].GetComponent<AudioSource>();

        Harness.Popup("SingPrompt").GetComponent<SingPromptControl>().onCloseClick();
        // Four seconds at 0.3 are loud enough to mark the prompt as known and close it.
        Speak(0.3f, 4f);
        Assert.True(BedRoomData.Instance.hasKnowSingPrompt);
        Assert.Null(Harness.Popup("SingPrompt"));
        Harness.Popup("BedRoomReadBook").GetComponent<BedRoomReadPopTool>().closeBtnClick();
        Speak(0.3f, 1f);
        Assert.Null(Harness.Popup("BedRoomReadBook"));
        Assert.Null(Harness.Popup("SingPrompt"));
        Assert.True(playback.isPlaying);
        // The asserted range is about 1.43 to 2.86 seconds.
        Assert.InRange(BedRoomData.Instance.recordClipPlayTime, 2f / 1.4f, 4f / 1.4f);
        Assert.True(Harness.Plays(room.baby, BedRoomData.BED_LISTENTOBOOK));
        // The baby listens until the playback is over.
        Harness.Run(2f);
        Standby(room);
        Harness.Run(0.5f);

        // Another reading opens the prompt again. A quiet voice at 0.05 still records (position
        // above 0) but leaves the ring empty.
        BedRoomReadProgress ring = OpenBook(room);
        Assert.NotNull(Harness.Popup("SingPrompt"));
        Speak(0.05f, 2f);
        Assert.True(Microphone.GetPosition(null) > 0);
        Assert.Equal(0f, ring.img.fillAmount);
        Speak(0.3f, 5f);
        // After five loud seconds the ring is about half full, between 0.4 and 0.6.
        Assert.InRange(ring.img.fillAmount, 0.4f, 0.6f);
        Speak(0.3f, 6f);
        // Six more loud seconds pass the ten-second limit, so the popup closes by itself and
        // playback starts. The asserted play time is about 6.79 to 7.5 seconds.
        Assert.Null(Harness.Popup("BedRoomReadBook"));
        Assert.True(playback.isPlaying);
        Assert.InRange(BedRoomData.Instance.recordClipPlayTime, 9.5f / 1.4f, 10.5f / 1.4f);
        Assert.True(Harness.Plays(room.baby, BedRoomData.BED_LISTENTOBOOK));
        Assert.True(Harness.Plays(room.Toy("bedRoomBook").GetComponent<Animator>(), BedRoomData.BED_BOOK_LISTEN));
    }

    [Fact]
    public void ALikedBottleIsDrunkAndAThrownOneMustBeCleanedOffTheScreenToEndTheTurn()
    {
        using Harness game = new Harness();
        Room room = Enter(game);
        GameData data = Harness.Get<GameData>();
        // Records each food sent to the clean-screen game, so the thrown bottle's single Milk
        // splat can be checked.
        List<FeedFoodType> splats = Harness.Record(data.initCleanScreenFoodSignal);

        Drop(room, BedRoomToolType.FeedingBottle, BedRoomBabyIsLike.Like);
        Assert.True(Harness.Plays(room.baby, BedRoomData.BED_FEED_MILK));
        Assert.Equal(BedRoomData.MILK, room.Toy("bedRoomBottle").GetComponent<Animation>().lastPlayedClip.name);
        Standby(room);
        Harness.Run(0.5f);

        Drop(room, BedRoomToolType.FeedingBottle, BedRoomBabyIsLike.Throw);
        Assert.True(Harness.Plays(room.baby, BedRoomData.BED_BABY_THROW_MILK));
        Assert.True(room.tools.milkParticle.isPlaying);
        // At normalized time 0.5, with hitTime 0.5, the hit fires once and sends one Milk.
        new BedroomThrowSomthingAnimationController { animationName = BedRoomData.BED_BABY_THROW_MILK, hitTime = 0.5f }.OnStateUpdate(room.baby, Harness.StateAt(room.baby, BedRoomData.BED_BABY_THROW_MILK, 0.5f), 0);
        Assert.Equal(new[] { FeedFoodType.Milk }, splats);
        float mood = data.curMoodValue;
        // A thrown bottle's turn doesn't end at Standby: mood stays unchanged until the
        // clean-screen popup is closed, which lowers it by 0.1 and lets the bottle be dragged
        // again.
        Standby(room);
        Assert.Equal(mood, data.curMoodValue);
        Harness.Popup("Feed_CleanScreen_Popup").GetComponent<AppModalView>().Close();
        Assert.Equal(mood - 0.1f, data.curMoodValue, 3);
        Assert.True(room.drag[BedRoomToolType.FeedingBottle].canDrag);
    }

    [Fact]
    public void AnUnlikedBottleAsksForMilkPowderOpensTheMilkGameAndFinishingItFeedsTheBaby()
    {
        using Harness game = new Harness();
        // The milk game prefabs are the ones an unliked bottle opens, so they must exist before
        // Enter.
        Harness.Prefab("Kitchen/Feed_Game_Milk", typeof(RectTransform));
        Harness.Prefab("Kitchen/Feed_Game_Milk_TopUI", typeof(RectTransform));
        Room room = Enter(game);
        Transform dialogs = room.tools.dialogUIParent.transform;

        Drop(room, BedRoomToolType.FeedingBottle, BedRoomBabyIsLike.Unlike);
        Assert.True(Harness.Plays(room.baby, BedRoomData.COMMON_REFUSED_THINGS));
        Ended(room, "common_refused_things");
        Assert.StartsWith("kitchen_milk_powder_00", room.tools.want.icon.sprite.name);
        // The milk game waits: nothing is under Dialogs at first, and both parts appear within 2.5
        // seconds, in this order.
        Assert.Empty(dialogs.Cast<Transform>());
        Harness.Run(2.5f);
        Assert.Equal(new[] { "Feed_Game_Milk", "Feed_Game_Milk_TopUI" }, dialogs.Cast<Transform>().Select(t => t.name));

        // Finishing the milk game with Milk feeds the baby and hides the want bubble.
        Harness.Get<GameData>().FeedMiniGameOverSignal.Dispatch(FeedFoodType.Milk);
        Harness.Run(0.5f);
        Assert.True(Harness.Plays(room.baby, BedRoomData.BED_FEED_MILK));
        Assert.False(room.tools.want.gameObject.activeSelf);
    }

    [Fact]
    public void AnIdleBabyWantsSomethingEveryTwelveSecondsForFive()
    {
        using Harness game = new Harness();
        Room room = Enter(game);

        // Polls in 0.1-second steps; failing at 120 bounds the first want to 12 seconds.
        for (int i = 0; BedRoomData.Instance.currentWant == null; i++)
        {
            Assert.True(i < 120);
            Harness.Run(0.1f);
        }
        Harness.Run(0.5f);
        Assert.StartsWith("icon_b", room.tools.want.icon.sprite.name);
        // A want lasts five seconds, then clears and hides its bubble.
        Harness.Run(5f);
        Assert.Null(BedRoomData.Instance.currentWant);
        Assert.False(room.tools.want.gameObject.activeSelf);
        // No new want comes within 11 seconds of clearing, but one comes by 12.5 seconds.
        Harness.Run(11f);
        Assert.Null(BedRoomData.Instance.currentWant);
        Harness.Run(1.5f);
        Assert.NotNull(BedRoomData.Instance.currentWant);
    }

    [Fact]
    public void HeadTapsPlayATapAndTheFourthQuickOneMakesTheBabyFallDown()
    {
        using Harness game = new Harness();
        Room room = Enter(game);

        // Three taps 0.2 seconds apart each play the single head tap.
        for (int i = 0; i < 3; i++)
        {
            Click(room.head);
            Assert.True(Harness.Plays(room.baby, ParkData.COMMON_TAP_HEAD_1));
            Harness.Run(0.2f);
        }
        // The fourth quick tap makes the baby fall and hides the head hit area.
        Click(room.head);
        Assert.True(Harness.Plays(room.baby, ParkData.COMMON_TAP_FALL_DOWN_1));
        Assert.False(room.head.gameObject.activeSelf);
    }

    [Fact]
    public void PressingAToolShowsTheGuideHandFromTheToolToTheBabyUntilItIsLetGo()
    {
        using Harness game = new Harness();
        Room room = Enter(game);
        EventTrigger bear = room.drag[BedRoomToolType.BabyBear].GetComponent<EventTrigger>();
        // The hand starts at the tool's UI point offset by (50, -25), and the circle marks the
        // baby's screen point raised by 100.
        Vector2 from = ParkData.WorldToScenePointForUI(GameObject.Find("Camera_UI").GetComponent<Camera>(), bear.transform.position) + new Vector2(50f, -25f);
        Vector2 to = ParkData.WorldToScenePoint(room.baby.transform.position) + new Vector2(0f, 100f);

        bear.OnPointerDown(Harness.Pointer(Vector3.zero));
        Assert.Equal(from, room.hand.rect.anchoredPosition);
        Assert.Equal(to, room.circle.GetComponent<RectTransform>().anchoredPosition);
        Harness.Run(1f);
        // After one second the hand lies strictly between start and target, at least 0.01 away
        // from each end.
        Assert.InRange(Vector2.Distance(room.hand.rect.anchoredPosition, to), 0.01f, Vector2.Distance(from, to) - 0.01f);
        bear.OnPointerUp(Harness.Pointer(Vector3.zero));
        Assert.False(room.hand.gameObject.activeSelf || room.circle.gameObject.activeSelf);
    }

    [Fact]
    public void AnEmptyMoodSendsToolsBackAndStartsTheLollipopGameEachGoodLollipopAddsAHalfAndFullShowsTheNextButton()
    {
        using Harness game = new Harness();
        Room room = Enter(game);
        GameData data = Harness.Get<GameData>();
        int used = 0;
        // Counts every tool use, so the test can show that a drop during the lollipop game uses
        // nothing.
        BedRoomData.Instance.bedRoomUseTool.AddListener((type, success, index) => used++);
        RectTransform pacifier = room.drag[BedRoomToolType.Pacifier].GetComponent<RectTransform>();
        Vector2 home = pacifier.anchoredPosition;

        // Dispatching a mood of 0 opens the lollipop game and sends the tools back.
        data.SetMoodValueSignal.Dispatch(0f);
        Assert.NotNull(Harness.Popup("Game_Lollipop_Popup"));
        // No draw is rigged, because the drop must fail: the tool is not used and the button
        // returns to its home position.
        Drop(room, BedRoomToolType.Pacifier);
        Assert.Equal(0, used);
        Assert.Equal(home, pacifier.anchoredPosition);
        Assert.Equal(146f, room.rightBar.localPosition.x, 1);

        data.playAnimSignal.Dispatch("EatLolipop");
        Assert.True(Harness.Plays(room.baby, BedRoomData.COMMON_EAT_LOLLIPOP));
        // Each good lollipop adds 0.5, so two fill the mood, and only the second one shows Next.
        data.lollipopDragSuccessSignal.Dispatch();
        Assert.Equal(0.5f, data.curMoodValue);
        Assert.False(room.next.gameObject.activeSelf);
        data.lollipopDragSuccessSignal.Dispatch();
        Assert.True(room.next.gameObject.activeSelf);

        // Closing the game and ending the smile brings the bar back to x 4 and restarts the mood
        // drain.
        Harness.Popup("Game_Lollipop_Popup").GetComponent<AppModalView>().Close();
        Ended(room, "common_smile01");
        Assert.Equal(4f, room.rightBar.localPosition.x, 1);
        Assert.True(data.isProcessingAutoReduce);
    }
}
