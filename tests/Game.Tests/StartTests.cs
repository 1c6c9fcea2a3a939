/*
 * Boot and scene-flow tests. Each test builds a Harness and registers any scene builders or stored
 * records before calling Start. It then drives signals, button clicks and Run time, and asserts on
 * GameData, GameMainController, the record model, analytics events and the scene history. The
 * Harness is disposed by the using statement when the test ends. Boot reads state prepared before
 * Start, which is why setup always comes first.
 */
using System.Collections.Generic;
using System.Linq;
using TabTale;
using TabTale.Analytics;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    /// <summary>
    /// A fresh install holds interstitials back, saves Ada as the chosen role with four character
    /// records, and builds and activates CoverPage. After Run(180f), interstitials are allowed.
    /// </summary>
    [Fact]
    public void BootSavesTheDefaultRoleHoldsInterstitialsAndEntersTheCoverPage()
    {
        using Harness game = new Harness();
        bool coverBuilt = false;
        // The builder runs only when CoverPage actually loads, so coverBuilt shows the scene was
        // built, not just named active.
        Harness.Scene("CoverPage", () => coverBuilt = true);
        game.Start();

        GameRecordStateModel record = Harness.Get<GameRecordStateModel>();
        GameMainController main = Harness.Get<GameMainController>();
        Assert.True(Harness.Get<GameData>().AppIsNewInstalled);
        Assert.False(main.shouldShowInterstitial);
        // The record stores the role as the enum's int value, so the comparison casts.
        Assert.Equal((int)GameCharacterTypes.Ada, record.GetCharacterRecordIndex);
        // Four records are written on a fresh install. The restore test expects the same count
        // after its merge.
        Assert.Equal(4, record.GetCharacterRecordDataList.Count);
        Assert.True(coverBuilt);
        Assert.Equal("CoverPage", SceneManager.GetActiveScene().name);
        Assert.True(main.SceneTransitionFinished);

        // The test pins only that the hold lifts by 180 of Run time, not the exact moment.
        Harness.Run(180f);
        Assert.True(main.shouldShowInterstitial);
    }

    [Fact]
    public void BootRestoresTheStoredRoleAndMergesOnlyKnownCharacterRecords()
    {
        using Harness game = new Harness();
        // A record built before Start is what boot reads back, as the Kelly assertions below show.
        GameRecordStateModel stored = new GameRecordStateModel();
        stored.GetCharacterRecordIndex = (int)GameCharacterTypes.Kelly;
        stored.GetCharacterRecordDataList = new List<string>
        {
            new TallenorCharacterRecordData { selfCharacterType = GameCharacterTypes.Kelly, clothRecordList = new List<string> { "Hat_009_1" } }.ToJsonString(),
            new TallenorCharacterRecordData { selfCharacterType = (GameCharacterTypes)9, clothRecordList = new List<string> { "Lost" } }.ToJsonString(),
        };
        game.Start();

        GameData data = Harness.Get<GameData>();
        Assert.False(data.AppIsNewInstalled);
        // A stored record means the app is not a new install, so interstitials are allowed
        // straight away.
        Assert.True(Harness.Get<GameMainController>().shouldShowInterstitial);
        Assert.Equal(GameCharacterTypes.Kelly, data.curRole);
        Assert.Equal(new List<string> { "Hat_009_1" }, data.GetCharacterDressRecord(GameCharacterTypes.Kelly));
        List<string> written = Harness.Get<GameRecordStateModel>().GetCharacterRecordDataList;
        // Still four records: the unknown one is dropped and the known set is filled out around
        // Kelly's.
        Assert.Equal(4, written.Count);
        Assert.DoesNotContain(written, r => r.Contains("Lost"));
    }

    /// <summary>
    /// Clicking Play starts a Map load. A Bath request sent while that transition runs is dropped,
    /// so only Map is ended and entered.
    /// </summary>
    [Fact]
    public void LoadLevelGoesThroughEmptyToTheTargetAndDropsARequestWhileItRuns()
    {
        using Harness game = new Harness();
        List<string> loaded = new List<string>();
        // Subscribed before Start so the boot loads are captured too, which is why the expected
        // list starts with Empty and CoverPage.
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
        bool mapBuilt = false;
        Harness.Scene("Map", () => mapBuilt = true);
        // CoverPage builds a Play button aimed at Map, so the load is started through the button
        // view rather than the signal.
        Harness.Scene("CoverPage", () => Harness.Make("Play", null, typeof(GameLoadLevelButtonView)).GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.Map);
        game.Start();
        // Recording begins after Start, so only lock-mask values sent during this load are
        // captured.
        List<bool> lockMask = Harness.Record(Harness.Get<GameSceneLockMaskSignal>());
        List<GameSceneID> ended = Harness.Record(Harness.Get<GameData>().endSceneSignal);

        GameObject.Find("Play").GetComponent<GameLoadLevelButtonView>().OnPointerClick(null);
        // Sent while the Map transition is under way. The assertions show Bath never loads.
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Bath);
        Harness.Run(0.1f);
        // The transition overlay exists mid-load and is destroyed once the load ends.
        Assert.NotNull(GameObject.Find("UI Scene Transition(Clone)"));
        Harness.Run(2f);

        // Every switch passes through the Empty scene before the target.
        Assert.Equal(new[] { "Empty", "CoverPage", "Empty", "Map" }, loaded);
        Assert.True(mapBuilt);
        Assert.Equal(new[] { GameSceneID.Map }, ended);
        Assert.Equal(new[] { true }, lockMask);
        Assert.Null(GameObject.Find("UI Scene Transition(Clone)"));
        GameData data = Harness.Get<GameData>();
        Assert.Equal(GameSceneID.Map, data.currentSceneId);
        // lastSceneId holds the scene that was left.
        Assert.Equal(GameSceneID.CoverPage, data.lastSceneId);
        Assert.True(Harness.Get<GameMainController>().SceneTransitionFinished);
    }

    /// <summary>
    /// Store is not a scene: the request raises the store signal and leaves the current scene as it
    /// was. With an ad made ready, the next scene change shows exactly one interstitial.
    /// </summary>
    [Fact]
    public void StoreOpensTheStoreInsteadOfASceneAndAnInterstitialPlaysWhenReady()
    {
        using Harness game = new Harness();
        // As in the restore test, a record made before Start keeps the app from counting as newly
        // installed, so interstitials are not held back.
        new GameRecordStateModel();
        game.Start();
        int stores = 0;
        Harness.Get<GameShowNormalStoreSignal>().AddListener(() => stores++);

        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Store);
        Assert.Equal(1, stores);
        Assert.Equal(GameSceneID.CoverPage, Harness.Get<GameData>().currentSceneId);

        // The harness ad location can be forced ready and counts how often it is shown.
        LocationManager ads = (LocationManager)Harness.Get<ILocationManager>();
        ads.MakeReady();
        SoundManager sound = Harness.Get<SoundManager>();
        // This mute sets the player state that the ad must hand back.
        sound.MuteLayer(SoundLayer.Music);
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Map);
        Harness.Run(2f);
        Assert.Equal(1, ads.Shown);
        // Music off, sounds on: after the ad only the music stays muted.
        Assert.Equal(new[] { false, true }, new[] { sound.IsLayerMuted(SoundLayer.Main), sound.IsLayerMuted(SoundLayer.Music) });
        Assert.Equal("Map", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// A GameSceneManagerBase in Bath plays activities_music and logs one Scene_Entry plus locked
    /// entry and duration events. It allows one lollipop popup at a time, and the duration event is
    /// ended when the player leaves.
    /// </summary>
    [Fact]
    public void ASceneManagerPlaysItsMusicRecordsEntryAndOpensOneLollipopPopup()
    {
        using Harness game = new Harness();
        Harness.Scene("Bath", () => Harness.Make("SceneManager", null, typeof(GameSceneManagerBase)));
        game.Start();
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Bath);
        Harness.Run(2f);

        Assert.Equal(new List<string> { "activities_music" }, Harness.Get<SoundManager>().Playing(SoundLayer.Music));
        List<string> events = ((AnalyticsService)Harness.Get<IAnalyticsService>()).Events.Select(e => e.Name).ToList();
        // Assert.Single with a value checks that Scene_Entry occurs exactly once among all logged
        // names.
        Assert.Single(events, "Scene_Entry");
        Assert.Contains("Bath room_entry_locked", events);
        Assert.Contains("Bath room_duration_locked", events);

        GameData data = Harness.Get<GameData>();
        data.startLollipopGameSignal.Dispatch();
        // A second dispatch while the popup is open adds no second popup.
        data.startLollipopGameSignal.Dispatch();
        Transform canvas = GameObject.Find("DialogCanvas").transform;
        System.Func<Transform[]> popups = () => canvas.Cast<Transform>().Where(t => t.name == "Game_Lollipop_Popup(Clone)").ToArray();
        Assert.Single(popups());
        popups()[0].GetComponent<AppModalView>().Close();
        // After the close and a short Run the popup is gone, so the next dispatch opens a new one,
        // again only one.
        Harness.Run(0.1f);
        data.startLollipopGameSignal.Dispatch();
        Assert.Single(popups());

        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Map);
        Harness.Run(2f);
        // Only ended events are searched, so this shows that leaving Bath closed the duration
        // event.
        Assert.Contains("Bath room_duration_locked", ((AnalyticsService)Harness.Get<IAnalyticsService>()).Events.Where(e => e.Ended).Select(e => e.Name));
    }
}
