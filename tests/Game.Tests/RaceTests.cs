/*
 * Drives the race scene through a Harness to check rider control, obstacles, boosts, the
 * first-race guides, opponents, pausing, results and replay. Enter registers a builder that
 * creates the track with its row models, a bicycle asset, a camera rig, and a UI whose serialized
 * fields are filled by reflection. It then starts the game, sets the first-entry flag, runs an
 * optional ready hook and loads Race; Run adds the easy choice and waits out the countdown. Input
 * reaches the scene as broadcast drag and tap gestures, SendMessage contacts and button ids on
 * GameCommonIdButtonSignal. Speed measures progress by running 0.2 seconds, so each call also
 * advances time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RaceTests
{
    /// <summary>The parts of the Race scene that a test looks at, once the scene has loaded.</summary>
    sealed class Race
    {
        public GameRoot root;
        public GameRaceSceneManager manager;
        public GameRaceSceneUIControl ui;
        public GameObject finish;
        /// <summary>
        /// Read by the builder each time the scene loads, so a change takes effect at the next load
        /// and moves the finish to z = length.
        /// </summary>
        public float length = 100;

        /// <summary>
        /// Looked up through the dress controller on every access, so it follows the rider of the
        /// current scene.
        /// </summary>
        public GameCharacterController rider { get { return Harness.Get<GamePlayerDressController>().mCharacterController; } }
        /// <summary>
        /// Found anew on every access; tests pick opponents by name or sort them rather than rely
        /// on the order returned.
        /// </summary>
        public GameRaceAIPlayerController[] ais { get { return UnityEngine.Object.FindObjectsOfType<GameRaceAIPlayerController>(); } }
        public Transform guide { get { return Ui<Transform>("mGuidePanel"); } }

        /// <summary>
        /// Reads any instance field of the UI by name, private ones included; a wrong name makes
        /// GetField return null and the call throw.
        /// </summary>
        public T Ui<T>(string field) { return (T)ui.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(ui); }
        /// <summary>
        /// The barrier grounds are looked for among the manager's siblings under the scene root.
        /// </summary>
        public GameObject Ground(string name) { return manager.transform.parent.Find(name).gameObject; }
    }

    /// <summary>
    /// Registered through EngineLoop.MakeAsset before its components are added; the scene clones
    /// such templates, as the rider's "race@car(Clone)" child shows.
    /// </summary>
    static GameObject Asset(string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        EngineLoop.MakeAsset(go);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    static GameRaceObstacle Obstacle(string name, Transform parent, GameObstacleId id)
    {
        GameRaceObstacle obstacle = Harness.Make(name, parent, typeof(BoxCollider), typeof(GameRaceObstacle)).GetComponent<GameRaceObstacle>();
        obstacle.mObstacleId = id;
        // Only the handrail gets an Animation, with a clip named "fall" that the barrier test
        // expects to be played.
        if (id == GameObstacleId.Handrail) obstacle.gameObject.AddComponent<Animation>().clip = new AnimationClip { name = "fall" };
        return obstacle;
    }

    /// <summary>The models of a kind of row: one row whose lanes hold these obstacles.</summary>
    static List<GameRaceTrackBarrierCollierControl> Row(params GameObstacleId[] lanes)
    {
        // Each lane obstacle is a child of the row and is named after its id and lane, for example
        // "Banana0".
        var row = Asset("Row", typeof(GameRaceTrackBarrierCollierControl)).GetComponent<GameRaceTrackBarrierCollierControl>();
        row.mLineObjs = lanes.Select((id, i) => Obstacle(id.ToString() + i, row.transform, id).gameObject).ToArray();
        return new List<GameRaceTrackBarrierCollierControl> { row };
    }

    /// <summary>
    /// Builds the Race scene when it loads (its track from start to finish race.length long, the rows, the
    /// bicycle, the camera rig and the UI), starts the game, marks the race as entered before
    /// unless firstRace, runs ready and enters the scene.
    /// </summary>
    static Race Enter(Harness game, bool firstRace = false, Action ready = null)
    {
        // Static callbacks outlive a harness, so they are cleared before each scene build.
        GameRaceObstacle.onTriggerPuppy = null;
        GameRaceSceneUIControl.OnChangeAerated = null;
        Race race = new Race();
        GameObject bicycle = Asset("race@car", typeof(Animator), typeof(AudioSource), typeof(GameRaceCarView));
        Harness.Make("race_bicycle_001", bicycle.transform, typeof(AudioSource));
        // The true argument includes inactive children; each source gets a one-sample looping clip
        // so the rolling sounds can report isPlaying.
        foreach (AudioSource rolling in bicycle.GetComponentsInChildren<AudioSource>(true))
            (rolling.clip, rolling.loop) = (AudioClip.Create("rolling", 1, 1, 44100, false, false), true);
        ParticleSystem sparkle = Harness.Make("candy_effect", bicycle.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        // Off on awake, so a playing effect later shows that a candy started it.
        sparkle.playOnAwake = false;
        Harness.Set(bicycle.GetComponent<GameRaceCarView>(), "mCandyEffect", sparkle);
        Harness.Make("Speed_line_001", bicycle.transform, typeof(MeshRenderer), typeof(GameRaceSpeedLineController)).GetComponent<GameRaceSpeedLineController>().mStoredColrs = new[] { Color.white };
        // The guide row keeps its four guide obstacles as children but lists no lanes.
        var guide = Row(GameObstacleId.Guide_left, GameObstacleId.Guide_right, GameObstacleId.Guide_up, GameObstacleId.Guide_finish)[0];
        guide.mLineObjs = new GameObject[0];
        var rows = Row(GameObstacleId.Banana, GameObstacleId.Handrail, GameObstacleId.Candy);
        var hardRows = Row(GameObstacleId.Banana, GameObstacleId.Banana, GameObstacleId.Banana);
        var rockets = Row(GameObstacleId.Rocket, GameObstacleId.Candy, GameObstacleId.Candy);

        Harness.Scene("Race", () =>
        {
            // The root stays inactive while everything is wired, so no component wakes until
            // SetActive(true) at the end, when all references are set.
            GameObject root = new GameObject("Race");
            root.SetActive(false);
            Transform scene = root.transform;
            Harness.Make("Main Camera", scene, typeof(Camera)).tag = "MainCamera";
            Harness.Make("race_waystart_001", scene);
            race.finish = Obstacle("race_wayfinal_001", scene, GameObstacleId.Finish).gameObject;
            // The finish sits race.length ahead of the start along z.
            race.finish.transform.localPosition = new Vector3(0, 0, race.length);
            Transform rig = Harness.Make("race@camera", scene, typeof(Animation)).transform;
            Harness.Make("Dummy001", rig).transform.localPosition = new Vector3(0, 1.5f, -3);
            Harness.Make("Dummy002", rig).transform.localPosition = new Vector3(0, 0.5f, 2);

            GameRaceSceneTrackControl track = Harness.Make("Track", scene, typeof(GameRaceSceneTrackControl)).GetComponent<GameRaceSceneTrackControl>();
            foreach ((string field, object value) in new (string, object)[] { ("barrieModels", rows), ("hardBarrieModels", hardRows), ("specialRocketBarrieModels", rockets), ("guideGameobjectPrefabs", guide) })
                Harness.Set(track, field, value);

            race.ui = Harness.Make("Canvas_UI", scene, typeof(RectTransform), typeof(GameRaceSceneUIControl)).GetComponent<GameRaceSceneUIControl>();
            Transform canvas = race.ui.transform;
            // Every serialized field the UI declares gets an object named after it: GameObject
            // fields get an Image-backed rect, Graphic fields get an object carrying that exact
            // type, and fields of other types are left unset. Ui<T> and transform.Find depend on
            // these names.
            foreach (FieldInfo f in typeof(GameRaceSceneUIControl).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                if (f.FieldType == typeof(GameObject)) f.SetValue(race.ui, Harness.Make(f.Name, canvas, typeof(RectTransform), typeof(Image)));
                else if (typeof(Graphic).IsAssignableFrom(f.FieldType)) f.SetValue(race.ui, Harness.Make(f.Name, canvas, typeof(RectTransform), f.FieldType).GetComponent(f.FieldType));
            }
            // Four blank 8 by 8 textures fill the countdown frame list.
            Harness.Set(race.ui, "mReadyTextureList", Enumerable.Range(0, 4).Select(i => new Texture2D(8, 8, TextureFormat.ARGB32, false)).ToArray());
            Transform panel = Harness.Make("mGuidePanel", canvas).transform;
            Harness.Set(race.ui, "mGuidePanel", panel);
            // Names starting with "../" go on the canvas with the prefix trimmed, and the rest go
            // on the guide panel: "../effect" becomes "effect" under Canvas_UI.
            foreach (string name in new[] { "Guide_Left", "Guide_Right", "Guide_Top", "Guide_Gift", "../effect", "../bottom_effectpanel", "../Anchor_TopLeft" })
                Harness.Make(name.TrimStart('.', '/'), name.StartsWith("..") ? canvas : panel);
            // Anchor_TopLeft is made by the loop above, so these buttons have to be made after it.
            foreach ((string name, GameButtonID id) in new[] { ("Image_PauseButton", GameButtonID.Race_Pause), ("Image_HomeButton", GameButtonID.Race_ResultHome) })
                Harness.Make(name, canvas.Find("Anchor_TopLeft"), typeof(GameCommonIdButtonView)).GetComponent<GameCommonIdButtonView>().buttonId = id;

            // The manager is created last and given the track, UI, sky and bicycle template, and
            // ui.gi points back to it.
            race.manager = Harness.Make("RaceSceneManager", scene, typeof(GameRaceSceneManager)).GetComponent<GameRaceSceneManager>();
            (race.manager.mRaceControl, race.manager.mUIManager, race.manager.mSky) = (track, race.ui, Harness.Make("Sky", scene));
            (race.manager.mBicyclePrefab, race.manager.animatorController, race.ui.gi) = (bicycle, new RuntimeAnimatorController(), race.manager);
            root.SetActive(true);
        });
        // Start returns the GameRoot, which is kept as the target for broadcast gestures.
        race.root = game.Start();
        Harness.Get<GameRecordStateModel>().SetFirstEnteredScene(GameSceneID.Race, firstRace);
        // The hook runs after Start and before the load, so any records and listeners it sets are
        // in place when the scene builds.
        ready?.Invoke();
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Race);
        Harness.Run(2f);
        return race;
    }

    /// <summary>The race after the easy choice and the countdown.</summary>
    static Race Run(Harness game, bool firstRace = false, Action ready = null)
    {
        Race race = Enter(game, firstRace, ready);
        // 4.5 seconds outlast the countdown; as the countdown test shows, the rider still stands
        // at about 3.2 seconds.
        Click(GameButtonID.Race_ChooseEasy);
        Harness.Run(4.5f);
        return race;
    }

    static void Click(GameButtonID id) { Harness.Get<GameCommonIdButtonSignal>().Dispatch(id); }

    /// <summary>A drag of the finger by (dx, dy) pixels, then its end.</summary>
    static void Drag(Race race, float dx, float dy)
    {
        // Both phases carry the same start and end, so each call is one finished swipe from (300,
        // 300).
        foreach (ContinuousGesturePhase phase in new[] { ContinuousGesturePhase.Updated, ContinuousGesturePhase.Finished })
            race.root.gameObject.BroadcastMessage("OnDrag", new DragGesture { Phase = phase, StartPosition = new Vector2(300, 300), Position = new Vector2(300 + dx, 300 + dy) }, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>The rider meets that thing, as the engine reports the contact.</summary>
    static void Meet(Race race, Component thing) { thing.SendMessage("OnTriggerEnter", race.rider.GetComponent<Collider>()); }

    /// <summary>
    /// Only active obstacles are searched, and First throws if none has the id.
    /// </summary>
    static GameRaceObstacle Find(GameObstacleId id) { return UnityEngine.Object.FindObjectsOfType<GameRaceObstacle>().First(o => o.mObstacleId == id); }

    /// <summary>The rider's speed over the next 0.2 seconds.</summary>
    static float Speed(Race race)
    {
        float z = race.rider.transform.localPosition.z;
        Harness.Run(0.2f);
        return (race.rider.transform.localPosition.z - z) / 0.2f;
    }

    [Fact]
    public void TheSceneMakesTheRiderTwoDressedOpponentsBothTracksAndTheChoosePanelWithTheRecords()
    {
        using Harness game = new Harness();
        // Set in ready, before the load, so the panel shows these records and the recorder catches
        // every cloth request.
        List<TallenorAssetData> asked = null;
        Race race = Enter(game, ready: () =>
        {
            (Harness.Get<GameRecordStateModel>().easyRecord, Harness.Get<GameRecordStateModel>().hardRecord) = (1234, 567);
            asked = Harness.Record(Harness.Get<RequestClothAssetBundleSignal>());
        });
        GameData data = Harness.Get<GameData>();

        Assert.True(race.rider.tag == "Player" && race.rider.GetComponent<Rigidbody>() != null);
        Assert.NotNull(race.rider.transform.Find("race@car(Clone)"));
        Assert.Equal(new[] { "molly", "tallenor" }, race.ais.Select(a => a.AIPlayer.name).OrderBy(n => n));
        foreach (GameRaceAIPlayerController ai in race.ais)
        {
            // tallenor rides the left lane at x -0.6, and the other opponent rides the right lane
            // at 0.6.
            Assert.Equal(ai.AIPlayer.name == "tallenor" ? -0.6f : 0.6f, ai.AIPlayer.transform.position.x, 3);
            Assert.True(ai.AIPlayer.GetComponent<GameCharacterController>().IsAllClothReady);
            Assert.NotNull(ai.AIPlayer.transform.Find("race@car(Clone)"));
        }
        // After the rider's own, each opponent wears one of the roles' cloths in each of the seven categories.
        Assert.Equal(7 + 14, asked.Count);
        // Request 7 + i must be the category i % 7 cloth of some role, so each opponent covers
        // categories 0 to 6 in order.
        for (int i = 0; i < 14; i++)
            Assert.Contains(asked[7 + i].targetAssetId, Enum.GetValues(typeof(GameCharacterTypes)).Cast<GameCharacterTypes>().Select(r => data.GameDesignDressInfos(r)[i % 7]));

        GameObject easy = race.Ground("BarriersGround"), hard = race.Ground("HardBarriersGround");
        // On a track of length 100, the easy ground holds 7 rows and the hard one 6; both stay
        // inactive until a difficulty is chosen.
        Assert.Equal(new[] { 7, 6 }, new[] { easy.transform.childCount, hard.transform.childCount });
        Assert.False(easy.activeSelf || hard.activeSelf);
        // The easy ground includes a rocket row, inactive children counted.
        Assert.Contains(easy.GetComponentsInChildren<GameRaceObstacle>(true), o => o.mObstacleId == GameObstacleId.Rocket);

        Assert.True(race.Ui<GameObject>("mChoosePanel").activeSelf);
        Assert.Equal("1234", race.Ui<Text>("mEasyNum").text);
        Assert.Equal("567", race.Ui<Text>("mHardNum").text);
        Assert.True(race.Ui<GameObject>("mEasyTipHand").activeSelf);

        // A short track has four rows or fewer of each kind, no room for a second rocket row: the scene still loads.
        race.length = 60;
        // A fixed seed makes the four reloads repeat the same layouts, and the loop's increment
        // runs two seconds after each dispatch so every load completes.
        UnityEngine.Random.InitState(1);
        for (int i = 0; i < 4; i++, Harness.Run(2f)) Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Race);
        // At length 60 the counts drop to 4 and 3.
        Assert.Equal(new[] { 4, 3 }, new[] { race.Ground("BarriersGround").transform.childCount, race.Ground("HardBarriersGround").transform.childCount });
    }

    [Fact]
    public void HardIsRefusedBeforeAWinEasyBuildsItsTrackAndTheRaceStartsAfterTheCountdown()
    {
        using Harness game = new Harness();
        Race race = Enter(game);
        GameObject choose = race.Ui<GameObject>("mChoosePanel");
        RawImage countdown = race.Ui<RawImage>("mReadyImage");

        // Before any win, hard is refused: the choose panel stays and no countdown starts.
        Click(GameButtonID.Race_ChooseHard);
        Harness.Run(0.5f);
        Assert.True(choose.activeSelf && !countdown.gameObject.activeSelf);

        // Easy activates only the easy ground and starts the countdown.
        Click(GameButtonID.Race_ChooseEasy);
        Harness.Run(0.1f);
        Assert.False(choose.activeSelf);
        Assert.True(race.Ground("BarriersGround").activeSelf && !race.Ground("HardBarriersGround").activeSelf);
        Assert.True(countdown.gameObject.activeSelf);
        // About 3.2 seconds in, neither the rider nor the opponents have moved.
        Harness.Run(3f);
        Assert.Equal(0f, Speed(race));
        Assert.All(race.ais, ai => Assert.Equal(0f, ai.transform.localPosition.z));

        // By about 4.8 seconds the countdown is gone, everyone moves and the rolling sound plays.
        Harness.Run(1.5f);
        Assert.False(countdown.gameObject.activeSelf);
        Assert.True(Speed(race) > 1f);
        Assert.All(race.ais, ai => Assert.True(ai.transform.localPosition.z > 0.5f));
        Assert.True(race.manager.CarRolling.isPlaying);
    }

    [Fact]
    public void ASidewaysDragChangesToAFreeLaneAndAnUpwardDragJumps()
    {
        using Harness game = new Harness();
        Race race = Run(game);
        Transform rider = race.rider.transform;

        // A mostly sideways drag moves the rider one lane right, to x 0.6; another right drag
        // leaves it there, since that is the rightmost lane.
        Drag(race, 80, 10);
        Harness.Run(0.5f);
        Assert.Equal(0.6f, rider.localPosition.x, 2);
        Drag(race, 80, 0);
        Harness.Run(0.5f);
        Assert.Equal(0.6f, rider.localPosition.x, 2);

        // A bridge stands in the middle lane: a rider on the ground only bounces off it.
        GameRaceObstacle bridge = Obstacle("Bridge", null, GameObstacleId.Bridge);
        // Made at the origin with a collider 0.5 wide, 0.4 tall and 1000 long, the bridge covers
        // the middle lane along the whole track.
        bridge.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.4f, 1000);
        Harness.Run(0.1f);
        // The bridge blocks the move left, so the rider stays at 0.6.
        Drag(race, -80, 0);
        Harness.Run(0.5f);
        Assert.Equal(0.6f, rider.localPosition.x, 2);

        // A mostly upward drag jumps above the bridge's 0.4 height, and the rider lands within 0.8
        // seconds without losing speed.
        Drag(race, 10, 80);
        Harness.Run(0.3f);
        Assert.True(rider.localPosition.y > 0.4f);
        Harness.Run(0.5f);
        Assert.Equal(0f, rider.localPosition.y);
        Assert.True(Speed(race) > 1f);
    }

    static bool Playing(Component thing, string state) { return Harness.Plays(thing.GetComponent<Animator>(), state); }

    [Fact]
    public void ACandyCountsAndFillsTheMeterABananaOrABarrierSlowsTheRiderDownForAWhile()
    {
        using Harness game = new Harness();
        Race race = Run(game);
        Transform bicycle = race.rider.transform.Find("race@car(Clone)");

        GameRaceObstacle candy = Find(GameObstacleId.Candy);
        // The candy is destroyed, the counter shows 1 and the meter fills by a thirtieth, so
        // thirty candies fill it.
        Meet(race, candy);
        Harness.Run(0.1f);
        Assert.True(candy == null);
        Assert.Equal("1", race.Ui<Text>("mGetcoinNumber").text);
        Assert.Equal(1 / 30f, race.Ui<Image>("AeratedImage").fillAmount, 5);
        Assert.True(bicycle.Find("candy_effect").GetComponent<ParticleSystem>().isPlaying);

        // A banana plays the crash state on both rider and bicycle; the rider is nearly stopped at
        // about 1.7 seconds and moving again by about 2.9.
        Meet(race, Find(GameObstacleId.Banana));
        Assert.True(Playing(race.rider, "race_crash_banana_skin") && Playing(bicycle, "race_crash_banana_skin"));
        Harness.Run(1.5f);
        Assert.True(Speed(race) < 0.1f);
        Harness.Run(1f);
        Assert.True(Speed(race) > 1f);

        GameRaceObstacle barrier = Find(GameObstacleId.Handrail);
        // A handrail plays the rider's barricade state and the barrier's own "fall" clip, and it
        // also brings the rider almost to a stop.
        Meet(race, barrier);
        Assert.True(Playing(race.rider, "race_barricade"));
        Assert.Equal("fall", barrier.GetComponent<Animation>().lastPlayedClip.name);
        Harness.Run(1.5f);
        Assert.True(Speed(race) < 0.1f);
    }

    [Fact]
    public void ARocketFillsTheMeterAndTheFullMeterRaisesTheTopSpeedUntilItDrains()
    {
        using Harness game = new Harness();
        Race race = Run(game);
        Image meter = race.Ui<Image>("AeratedImage");
        GameRaceSpeedLineController lines = race.rider.GetComponentInChildren<GameRaceSpeedLineController>();
        // The cruising speed after the countdown lies between 5 and about 6.
        Harness.Run(2f);
        Assert.InRange(Speed(race), 5f, 6.01f);

        // A rocket fills the meter within 0.6 seconds and turns on the boost effect and the moving
        // speed lines.
        Meet(race, Find(GameObstacleId.Rocket));
        Harness.Run(0.6f);
        Assert.InRange(meter.fillAmount, 0.95f, 1f);
        Assert.True(race.ui.mAeratedEffect.gameObject.activeSelf && lines.mIsUvShouldChange);
        Harness.Run(1.5f);
        // The boosted top speed exceeds 7.5, with the max rolling sound playing instead of the
        // normal one.
        Assert.True(Speed(race) > 7.5f);
        Assert.True(race.manager.CarRollingMax.isPlaying && !race.manager.CarRolling.isPlaying);

        // About 5.8 seconds after the rocket the meter is empty and the effects are off; two
        // seconds later speed is back to cruising.
        Harness.Run(3.5f);
        Assert.Equal(0f, meter.fillAmount);
        Assert.False(race.ui.mAeratedEffect.gameObject.activeSelf || lines.mIsUvShouldChange);
        Harness.Run(2f);
        Assert.InRange(Speed(race), 5f, 6.01f);
        Assert.True(race.manager.CarRolling.isPlaying);
    }

    [Fact]
    public void InTheFirstRaceEachGuideStopsTheRiderUntilItsSwipeAndATapClosesTheGiftForGood()
    {
        using Harness game = new Harness();
        Race race = Run(game, firstRace: true);
        // For each guide, meeting it shows its hint and stops the rider, and neither the reverse
        // swipe nor the swapped one releases it. Only the matching swipe hides the hint: for
        // Guide_left, (80, 0) and (0, -80) fail and (-80, 0) releases.
        foreach (var (id, shown, dx, dy) in new[] { (GameObstacleId.Guide_left, "Guide_Left", -80f, 0f), (GameObstacleId.Guide_right, "Guide_Right", 80f, 0f), (GameObstacleId.Guide_up, "Guide_Top", 0f, 80f) })
        {
            Meet(race, Find(id));
            Harness.Run(0.2f);
            Assert.True(race.guide.Find(shown).gameObject.activeSelf);
            Drag(race, -dx, -dy);
            Drag(race, dy, dx);
            Assert.Equal(0f, Speed(race));
            Drag(race, dx, dy);
            Assert.False(race.guide.Find(shown).gameObject.activeSelf);
            Assert.True(Speed(race) > 0.1f);
        }
        // Left then right brings the rider back to the middle lane, and the opponents waited
        // throughout the guides.
        Assert.Equal(0f, race.rider.transform.localPosition.x, 2);
        Assert.All(race.ais, ai => Assert.Equal(0f, ai.transform.localPosition.z));

        // The finish guide shows the gift, which a swipe does not release; a tap closes the whole
        // guide panel and clears the first-entry mark for Race.
        Meet(race, Find(GameObstacleId.Guide_finish));
        Harness.Run(0.2f);
        Assert.True(race.guide.Find("Guide_Gift").gameObject.activeSelf);
        Drag(race, 80, 0);
        Assert.Equal(0f, Speed(race));
        race.root.gameObject.BroadcastMessage("OnTap", new TapGesture(), SendMessageOptions.DontRequireReceiver);
        Harness.Run(0.5f);
        Assert.False(race.guide.gameObject.activeSelf);
        Assert.False(Harness.Get<GameRecordStateModel>().firstEnterScene(GameSceneID.Race));
        Harness.Run(1f);
        Assert.True(Speed(race) > 1f);
        Assert.All(race.ais, ai => Assert.True(ai.transform.localPosition.z > 1f));
    }

    [Fact]
    public void OpponentsRunHopObstaclesBumpTheRiderAndStopAfterTheFinish()
    {
        using Harness game = new Harness();
        Race race = Enter(game);
        // The left opponent is the one named tallenor, and the right is the other one.
        GameRaceAIPlayerController left = race.ais.First(a => a.AIPlayer.name == "tallenor"), right = race.ais.First(a => a != left);
        // A banana is placed in the left lane at z 1.5 before the race starts, for that opponent
        // to hop over.
        Obstacle("Banana", null, GameObstacleId.Banana).transform.position = new Vector3(-0.6f, 0, 1.5f);
        Click(GameButtonID.Race_ChooseEasy);
        Harness.Run(4f);
        float top = 0;
        // Fifteen samples taken 0.03 seconds apart catch the peak of the hop, which must rise
        // above 0.3.
        for (int i = 0; i < 15; i++, Harness.Run(0.03f)) top = Mathf.Max(top, left.AIPlayer.transform.localPosition.y);
        Assert.True(top > 0.3f);

        // Boosted, the rider gets ahead of both; an opponent that runs into it from behind stops.
        Meet(race, Find(GameObstacleId.Rocket));
        Harness.Run(2.5f);
        Assert.All(race.ais, ai => Assert.True(ai.transform.position.z < race.rider.transform.position.z));
        Assert.All(race.ais, ai => Assert.True(ai.transform.position.z > 6f));
        // The rider's collider sent to an opponent makes it stop for a moment: it is still after
        // 0.2 seconds and moving again by 0.7.
        Meet(race, left);
        float z = left.transform.position.z;
        Harness.Run(0.2f);
        Assert.Equal(z, left.transform.position.z);
        Harness.Run(0.5f);
        Assert.True(left.transform.position.z > z);
        // Each opponent's progress marker follows its own lane's runner.
        Assert.Equal(-242 + 4.92 * left.transform.position.z, race.Ui<GameObject>("mProgress_player1").transform.localPosition.y, 2.0);
        Assert.Equal(-242 + 4.92 * right.transform.position.z, race.Ui<GameObject>("mProgress_player2").transform.localPosition.y, 2.0);

        // An opponent ahead that the rider runs into stops the rider.
        right.transform.position = race.rider.transform.position + Vector3.forward;
        // With the opponent one unit ahead in the rider's path, the rider is still running
        // boosted, above 6.
        Harness.Run(0.1f);
        Assert.True(Speed(race) > 6f);
        Meet(race, right);
        Assert.True(Speed(race) < 2f);

        // The finish collider reaching an opponent ends its race: after 2 seconds it holds still,
        // while the other opponent keeps moving.
        right.SendMessage("OnTriggerEnter", race.finish.GetComponent<Collider>());
        Harness.Run(2f);
        z = right.transform.position.z;
        Harness.Run(0.5f);
        Assert.Equal(z, right.transform.position.z);
        Assert.True(left.RealSpeed > 1f);
    }

    [Fact]
    public void ThePauseButtonTheBackKeyAndComingBackToTheAppStopTimeUntilTheCountdownAfterContinue()
    {
        using Harness game = new Harness();
        Race race = Run(game);
        GameObject panel = race.Ui<GameObject>("mPausePanel");
        BackButtonService back = (BackButtonService)Harness.Get<IBackButtonService>();

        // The pause button opens the panel and stops the rider; Continue hides the panel but
        // restarts the countdown, so the rider moves only after it ends.
        race.ui.transform.Find("Anchor_TopLeft/Image_PauseButton").GetComponent<GameCommonIdButtonView>().OnPointerClick(null);
        Harness.Run(0.5f);
        Assert.True(panel.activeSelf);
        Assert.Equal(0f, Speed(race));
        Click(GameButtonID.Race_PauseContinue);
        Harness.Run(0.5f);
        Assert.False(panel.activeSelf);
        Assert.True(race.Ui<RawImage>("mReadyImage").gameObject.activeSelf);
        Assert.Equal(0f, Speed(race));
        Harness.Run(4f);
        Assert.True(Speed(race) > 1f);

        // Press returns true when the back key is handled; the first press pauses, and the second
        // continues through the same countdown.
        Assert.True(back.Press());
        Harness.Run(0.5f);
        Assert.True(panel.activeSelf);
        Assert.Equal(0f, Speed(race));
        back.Press();
        Harness.Run(4.5f);
        Assert.False(panel.activeSelf);
        Assert.True(Speed(race) > 1f);

        // Pausing and resuming the application also opens the pause panel.
        EngineLoop.SendToAll("OnApplicationPause", true);
        EngineLoop.SendToAll("OnApplicationPause", false);
        Harness.Run(0.5f);
        Assert.True(panel.activeSelf);
        Assert.Equal(0f, Speed(race));
        // Home from the pause panel loads Map, with the time scale back at 1.
        Click(GameButtonID.Race_PauseHome);
        Harness.Run(2f);
        Assert.Equal("Map", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void AWinUnlocksHardAndCountsTheScoreThatBeatsTheRecordHomeLeavesAndAHardLossRanksLastAndKeepsAHigherRecord()
    {
        using Harness game = new Harness();
        // The easy record starts at 100, set before the load.
        Race race = Run(game, ready: () => Harness.Get<GameRecordStateModel>().easyRecord = 100);
        GameRecordStateModel record = Harness.Get<GameRecordStateModel>();
        Meet(race, Find(GameObstacleId.Candy));
        Meet(race, Find(GameObstacleId.Rocket));
        Harness.Run(3f);

        // Meet sends the rider's collider to the finish object.
        Meet(race, race.finish.transform);
        Harness.Run(4.5f);
        Assert.True(record.CanShowHard);
        Assert.True(Playing(race.rider, "race_finish"));
        Assert.True(race.rider.GetComponent<Animator>().GetBool("Win"));
        Assert.NotNull(race.ui.transform.Find("effect/CongratulationParticleParent(Clone)"));
        // The award panel appears after the finish effects, somewhere between 4.5 and 5.5 seconds
        // after the finish.
        Assert.False(race.Ui<GameObject>("mGetAwardPanel").activeSelf);
        Harness.Run(1f);
        Assert.True(race.Ui<GameObject>("mGetAwardPanel").activeSelf);
        Assert.Equal("youwin_titlebar", race.Ui<GameObject>("mFinishTitleBG").GetComponent<Image>().sprite.name);
        Assert.Equal("tips_no_01", race.Ui<GameObject>("mFinishGold").GetComponent<Image>().sprite.name);
        Assert.True(race.ui.transform.Find("Anchor_TopLeft/Image_HomeButton").gameObject.activeSelf);

        // Nine seconds later the result shows one candy, a time of 00:03 in minutes and seconds,
        // and a new easy record above 100 with the new-record mark.
        Harness.Run(9f);
        Assert.Equal("1", race.Ui<Text>("mFinishCondyText").text);
        Assert.Equal("00:03", race.Ui<Text>("mFinishTimeText").text);
        Assert.Equal(record.easyRecord.ToString(), race.Ui<Text>("mFinishRecordNum").text);
        Assert.True(record.easyRecord > 100);
        Assert.True(race.Ui<GameObject>("mNewRecord").activeSelf);

        Click(GameButtonID.Race_ResultHome);
        Harness.Run(2f);
        Assert.Equal("Map", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // Leaving for the map strips the rider of its Rigidbody and bicycle.
        Assert.True(race.rider.GetComponent<Rigidbody>() == null && race.rider.transform.Find("race@car(Clone)") == null);

        // Back in the race after the win, hard can be chosen; a loss there keeps the higher record.
        (record.hardRecord, record.easyRecord) = (1000000, 0);
        // The hard record is set high and the easy one to 0, so a hard loss cannot beat them.
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Race);
        Harness.Run(2f);
        // After a win, the hint hand on easy is hidden and hard is accepted.
        Assert.False(race.Ui<GameObject>("mEasyTipHand").activeSelf);
        Click(GameButtonID.Race_ChooseHard);
        Harness.Run(4.5f);
        Assert.True(race.Ground("HardBarriersGround").activeSelf && !race.Ground("BarriersGround").activeSelf);

        // The banana slows the rider, so reaching the finish counts as a loss: the nicetry title,
        // the tips_no_03 sprite, no Win flag, and both records unchanged, easy staying 0 because
        // this was a hard race.
        Meet(race, Find(GameObstacleId.Banana));
        Harness.Run(2.5f);
        Meet(race, race.finish.transform);
        Harness.Run(15f);
        Assert.Equal("nicetry_titlebar", race.Ui<GameObject>("mFinishTitleBG").GetComponent<Image>().sprite.name);
        Assert.Equal("tips_no_03", race.Ui<GameObject>("mFinishGold").GetComponent<Image>().sprite.name);
        Assert.False(race.rider.GetComponent<Animator>().GetBool("Win"));
        Assert.Equal(new[] { 1000000, 0 }, new[] { record.hardRecord, record.easyRecord });
        Assert.False(race.Ui<GameObject>("mNewRecord").activeSelf);
    }

    /// <summary>The award panel of the running race, finished after two seconds.</summary>
    static void Finish(Race race)
    {
        // The 5.5 seconds after the finish cover the award panel's delay seen in the win test.
        Harness.Run(1.5f);
        Meet(race, race.finish.transform);
        Harness.Run(5.5f);
    }

    [Fact]
    public void WithoutAPurchaseReplayWaitsForARewardedAdAndIsRefusedWhenNoneIsReadyWithNoAdsOwnedItStartsAtOnce()
    {
        using Harness game = new Harness();
        Race race = Run(game);
        Finish(race);
        GameRaceSceneManager first = race.manager;
        // Without a purchase or a ready ad, the replay button is tinted, and clicking it keeps the
        // same manager, so the scene did not reload.
        Assert.NotEqual(Color.white, race.Ui<Image>("mRePlayBtn").color);
        Click(GameButtonID.Race_ResultReplay);
        Harness.Run(2f);
        Assert.True(first != null);

        ((RewardedAds)Harness.Get<TabTale.Publishing.IRewardedAds>()).MakeReady(true);
        // With an ad ready the button turns white, and replay reloads the scene: the old manager
        // is destroyed and the choose panel shows.
        Assert.Equal(Color.white, race.Ui<Image>("mRePlayBtn").color);
        Click(GameButtonID.Race_ResultReplay);
        Harness.Run(2f);
        Assert.True(first == null && race.Ui<GameObject>("mChoosePanel").activeSelf);

        // The ad is used up: NoAds owned, the next race's replay needs none.
        Harness.Own(GameProductId.NoAds);
        first = race.manager;
        Click(GameButtonID.Race_ChooseEasy);
        Harness.Run(4.5f);
        Finish(race);
        Assert.Equal(Color.white, race.Ui<Image>("mRePlayBtn").color);
        Click(GameButtonID.Race_ResultReplay);
        Harness.Run(2f);
        Assert.True(first == null && race.Ui<GameObject>("mChoosePanel").activeSelf);
        Assert.NotNull(race.rider.transform.Find("race@car(Clone)"));
    }
}
