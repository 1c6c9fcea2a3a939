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

        public GameCharacterController rider { get { return Harness.Get<GamePlayerDressController>().mCharacterController; } }
        public GameRaceAIPlayerController[] ais { get { return UnityEngine.Object.FindObjectsOfType<GameRaceAIPlayerController>(); } }
        public Transform guide { get { return Field<Transform>(ui, "mGuidePanel"); } }

        public T Ui<T>(string field) { return Field<T>(ui, field); }
    }

    static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
    }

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
        return obstacle;
    }

    /// <summary>A row of the track: its three lanes hold these obstacles.</summary>
    static GameRaceTrackBarrierCollierControl Row(string name, params GameObstacleId[] lanes)
    {
        GameRaceTrackBarrierCollierControl row = Asset(name, typeof(GameRaceTrackBarrierCollierControl)).GetComponent<GameRaceTrackBarrierCollierControl>();
        row.mLineObjs = lanes.Select((id, i) => Obstacle(id + "_" + i, row.transform, id).gameObject).ToArray();
        return row;
    }

    /// <summary>
    /// Builds the Race scene when it loads (its track from start to finish 100 long, the rows, the
    /// bicycle, the camera rig and the UI), starts the game, marks the race as entered before
    /// unless firstRace, runs ready and enters the scene.
    /// </summary>
    static Race Enter(Harness game, bool firstRace = false, Action ready = null)
    {
        GameRaceObstacle.onTriggerPuppy = null;
        GameRaceSceneUIControl.OnChangeAerated = null;
        Race race = new Race();
        GameObject bicycle = Asset("race@car", typeof(Animator), typeof(AudioSource), typeof(GameRaceCarView));
        Harness.Make("race_bicycle_001", bicycle.transform, typeof(AudioSource));
        foreach (AudioSource rolling in bicycle.GetComponentsInChildren<AudioSource>(true))
        {
            rolling.clip = AudioClip.Create("rolling", 1, 1, 44100, false, false);
            rolling.loop = true;
        }
        Harness.Set(bicycle.GetComponent<GameRaceCarView>(), "mCandyEffect", Harness.Make("candy_effect", bicycle.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>());
        Harness.Make("Speed_line_001", bicycle.transform, typeof(MeshRenderer), typeof(GameRaceSpeedLineController)).GetComponent<GameRaceSpeedLineController>().mStoredColrs = new[] { Color.white };
        GameRaceTrackBarrierCollierControl guide = Asset("Guide", typeof(GameRaceTrackBarrierCollierControl)).GetComponent<GameRaceTrackBarrierCollierControl>();
        guide.mLineObjs = new GameObject[0];
        foreach (GameObstacleId id in new[] { GameObstacleId.Guide_left, GameObstacleId.Guide_right, GameObstacleId.Guide_up, GameObstacleId.Guide_finish })
            Obstacle(id.ToString(), guide.transform, id);
        List<GameRaceTrackBarrierCollierControl> rows = new List<GameRaceTrackBarrierCollierControl> { Row("Hazards", GameObstacleId.Banana, GameObstacleId.Handrail, GameObstacleId.Candy) };
        List<GameRaceTrackBarrierCollierControl> hardRows = new List<GameRaceTrackBarrierCollierControl> { Row("Bananas", GameObstacleId.Banana, GameObstacleId.Banana, GameObstacleId.Banana) };
        List<GameRaceTrackBarrierCollierControl> rockets = new List<GameRaceTrackBarrierCollierControl> { Row("Rockets", GameObstacleId.Rocket, GameObstacleId.Candy, GameObstacleId.Candy) };

        Harness.Scene("Race", () =>
        {
            GameObject root = new GameObject("Race");
            root.SetActive(false);
            Transform scene = root.transform;
            Harness.Make("Main Camera", scene, typeof(Camera)).tag = "MainCamera";
            Harness.Make("race_waystart_001", scene);
            race.finish = Obstacle("race_wayfinal_001", scene, GameObstacleId.Finish).gameObject;
            race.finish.transform.localPosition = new Vector3(0, 0, 100);
            GameObject rig = Harness.Make("race@camera", scene, typeof(Animation));
            Harness.Make("Dummy001", rig.transform).transform.localPosition = new Vector3(0, 1.5f, -3);
            Harness.Make("Dummy002", rig.transform).transform.localPosition = new Vector3(0, 0.5f, 2);

            GameRaceSceneTrackControl track = Harness.Make("Track", scene, typeof(GameRaceSceneTrackControl)).GetComponent<GameRaceSceneTrackControl>();
            Harness.Set(track, "barrieModels", rows);
            Harness.Set(track, "hardBarrieModels", hardRows);
            Harness.Set(track, "specialRocketBarrieModels", rockets);
            Harness.Set(track, "specialMagnetBarrieModels", new List<GameRaceTrackBarrierCollierControl>());
            Harness.Set(track, "guideGameobjectPrefabs", guide);

            race.ui = Harness.Make("Canvas_UI", scene, typeof(RectTransform), typeof(GameRaceSceneUIControl)).GetComponent<GameRaceSceneUIControl>();
            Transform canvas = race.ui.transform;
            foreach (FieldInfo f in typeof(GameRaceSceneUIControl).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                if (f.FieldType == typeof(GameObject)) f.SetValue(race.ui, Harness.Make(f.Name, canvas, typeof(RectTransform)));
                else if (typeof(Graphic).IsAssignableFrom(f.FieldType)) f.SetValue(race.ui, Harness.Make(f.Name, canvas, typeof(RectTransform), f.FieldType).GetComponent(f.FieldType));
            }
            Harness.Set(race.ui, "mReadyTextureList", Enumerable.Range(0, 4).Select(i => new Texture2D(8, 8, TextureFormat.ARGB32, false)).ToArray());
            Transform panel = Harness.Make("mGuidePanel", canvas, typeof(RectTransform)).transform;
            Harness.Set(race.ui, "mGuidePanel", panel);
            foreach (string name in new[] { "Guide_Left", "Guide_Right", "Guide_Top", "Guide_Gift", "../effect", "../bottom_effectpanel", "../Anchor_TopLeft" })
                Harness.Make(name.TrimStart('.', '/'), name.StartsWith("..") ? canvas : panel, typeof(RectTransform));
            Harness.Make("Image_PauseButton", canvas.Find("Anchor_TopLeft"), typeof(RectTransform), typeof(GameCommonIdButtonView)).GetComponent<GameCommonIdButtonView>().buttonId = GameButtonID.Race_Pause;
            Harness.Make("Image_HomeButton", canvas.Find("Anchor_TopLeft"), typeof(RectTransform), typeof(GameCommonIdButtonView)).GetComponent<GameCommonIdButtonView>().buttonId = GameButtonID.Race_ResultHome;

            race.manager = Harness.Make("RaceSceneManager", scene, typeof(GameRaceSceneManager)).GetComponent<GameRaceSceneManager>();
            race.manager.mRaceControl = track;
            race.manager.mUIManager = race.ui;
            race.manager.mSky = Harness.Make("Sky", scene);
            race.manager.mBicyclePrefab = bicycle;
            race.manager.animatorController = new RuntimeAnimatorController();
            race.ui.gi = race.manager;
            root.SetActive(true);
        });
        race.root = game.Start();
        Harness.Get<GameRecordStateModel>().SetFirstEnteredScene(GameSceneID.Race, firstRace);
        ready?.Invoke();
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Race);
        Harness.Run(2f);
        return race;
    }

    /// <summary>The race after the easy choice and the countdown.</summary>
    static Race Run(Harness game, bool firstRace = false, Action ready = null)
    {
        Race race = Enter(game, firstRace, ready);
        Click(GameButtonID.Race_ChooseEasy);
        Harness.Run(4.5f);
        return race;
    }

    static void Click(GameButtonID id) { Harness.Get<GameCommonIdButtonSignal>().Dispatch(id); }

    /// <summary>A drag of the finger by (dx, dy) pixels, then its end.</summary>
    static void Drag(Race race, float dx, float dy)
    {
        foreach (ContinuousGesturePhase phase in new[] { ContinuousGesturePhase.Updated, ContinuousGesturePhase.Finished })
            race.root.gameObject.BroadcastMessage("OnDrag", new DragGesture { Phase = phase, StartPosition = new Vector2(300, 300), Position = new Vector2(300 + dx, 300 + dy) }, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>The rider meets that thing, as the engine reports the contact.</summary>
    static void Meet(Race race, Component thing) { thing.SendMessage("OnTriggerEnter", race.rider.GetComponent<Collider>()); }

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
        List<TallenorAssetData> asked = null;
        Race race = Enter(game, ready: () =>
        {
            Harness.Get<GameRecordStateModel>().easyRecord = 1234;
            Harness.Get<GameRecordStateModel>().hardRecord = 567;
            asked = Harness.Record(Harness.Get<RequestClothAssetBundleSignal>());
        });
        GameData data = Harness.Get<GameData>();

        Assert.Equal("Player", race.rider.tag);
        Assert.NotNull(race.rider.GetComponent<Rigidbody>());
        Assert.NotNull(race.rider.transform.Find("race@car(Clone)"));
        Assert.Equal(new[] { "molly", "tallenor" }, race.ais.Select(a => a.AIPlayer.name).OrderBy(n => n));
        foreach (GameRaceAIPlayerController ai in race.ais)
        {
            Assert.Equal(ai.AIPlayer.name == "tallenor" ? -0.6f : 0.6f, ai.AIPlayer.transform.position.x, 3);
            Assert.True(ai.AIPlayer.GetComponent<GameCharacterController>().IsAllClothReady);
            Assert.NotNull(ai.AIPlayer.transform.Find("race@car(Clone)"));
        }
        // Each opponent wears one of the roles' cloths in each of the seven categories.
        Assert.Equal(7 + 14, asked.Count);
        for (int i = 0; i < 14; i++)
            Assert.Contains(asked[7 + i].targetAssetId, Enum.GetValues(typeof(GameCharacterTypes)).Cast<GameCharacterTypes>().Select(r => data.GameDesignDressInfos(r)[i % 7]));

        Transform easy = race.manager.transform.parent.Find("BarriersGround"), hard = race.manager.transform.parent.Find("HardBarriersGround");
        Assert.Equal(7, easy.childCount);
        Assert.Equal(6, hard.childCount);
        Assert.False(easy.gameObject.activeSelf || hard.gameObject.activeSelf);
        Assert.Contains(easy.GetComponentsInChildren<GameRaceObstacle>(true), o => o.mObstacleId == GameObstacleId.Rocket);

        Assert.True(race.Ui<GameObject>("mChoosePanel").activeSelf);
        Assert.Equal("1234", race.Ui<Text>("mEasyNum").text);
        Assert.Equal("567", race.Ui<Text>("mHardNum").text);
        Assert.True(race.Ui<GameObject>("mEasyTipHand").activeSelf);
        Assert.True(Harness.Get<GameMainController>().SceneTranstionFinished);
    }

    [Fact]
    public void HardIsRefusedBeforeAWinEasyBuildsItsTrackAndTheRaceStartsAfterTheCountdown()
    {
        using Harness game = new Harness();
        Race race = Enter(game);
        GameObject choose = race.Ui<GameObject>("mChoosePanel");
        RawImage countdown = race.Ui<RawImage>("mReadyImage");

        Click(GameButtonID.Race_ChooseHard);
        Harness.Run(0.5f);
        Assert.True(choose.activeSelf);
        Assert.False(countdown.gameObject.activeSelf);

        Click(GameButtonID.Race_ChooseEasy);
        Harness.Run(0.1f);
        Assert.False(choose.activeSelf);
        Assert.True(race.manager.transform.parent.Find("BarriersGround").gameObject.activeSelf);
        Assert.False(race.manager.transform.parent.Find("HardBarriersGround").gameObject.activeSelf);
        Assert.True(countdown.gameObject.activeSelf);
        Harness.Run(3f);
        Assert.Equal(0f, Speed(race));
        Assert.All(race.ais, ai => Assert.Equal(0f, ai.transform.localPosition.z));

        Harness.Run(1.5f);
        Assert.False(countdown.gameObject.activeSelf);
        Assert.True(Speed(race) > 1f);
        Assert.All(race.ais, ai => Assert.True(ai.transform.localPosition.z > 0.5f));
        Assert.True(race.manager.CarRolling.isPlaying);
    }
}
