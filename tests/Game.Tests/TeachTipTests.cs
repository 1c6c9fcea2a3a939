/*
 * Map tutorial tests. A GameTeachTipController placed in Map reacts to processTeachStepSignal and
 * to named button signals by opening tip popups on DialogCanvas. Tip buttons either enter a scene,
 * recording how the player came in as ClickEnteySceneType, or leave the scene unchanged. Each test
 * prepares Map and any tip prefabs before Start, then loads Map and runs until the switch ends.
 */
using System.Collections.Generic;
using System.Linq;
using TabTale.Analytics;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TeachTipTests
{
    /// <summary>
    /// MapPartyFirstTip opens its prefab as the first DialogCanvas child and logs its analytics
    /// event. The prefab's button goes to Dressup, marked From_Invite_Click.
    /// </summary>
    [Fact]
    public void ATeachStepOpensItsPopupAndItsButtonTakesThePlayerToTheDressUp()
    {
        using Harness game = new Harness();
        GameObject tip = Harness.Prefab("UIPrefabs/TeachStep_MapPartyFirstTip");
        // The button carries the step's name, since GameCommonNameButtonSignal works with button
        // names, as the next test dispatches them.
        Harness.Make("TeachStep_MapPartyFirstTip", tip.transform, typeof(GameCommonNameButtonView));
        Harness.Scene("Map", () => Harness.Make("TeachTips", null, typeof(GameTeachTipController)));
        game.Start();
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Map);
        Harness.Run(2f);

        Harness.Get<GameData>().processTeachStepSignal.Dispatch(TeachStep.MapPartyFirstTip);
        Transform popup = GameObject.Find("DialogCanvas").transform.GetChild(0);
        Assert.Equal("TeachStep_MapPartyFirstTip(Clone)", popup.name);
        Assert.Contains("First_Party_Invite_Get_Ready_Open", ((AnalyticsService)Harness.Get<IAnalyticsService>()).Events.Select(e => e.Name));

        popup.Find("TeachStep_MapPartyFirstTip").GetComponent<GameCommonNameButtonView>().OnPointerClick(null);
        Harness.Run(2f);
        Assert.Equal(EnteySceneClickType.From_Invite_Click, Harness.Get<GameData>().ClickEnteySceneType);
        Assert.Equal("Dressup", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Button names are dispatched directly. Invitation opens the room-click tip, and
    /// InvitationLater keeps Map with From_Other.
    /// </summary>
    [Fact]
    public void TheInvitationStepsOpenTheRoomTipAndLaterSwitchesNoScene()
    {
        using Harness game = new Harness();
        Harness.Scene("Map", () => Harness.Make("TeachTips", null, typeof(GameTeachTipController)));
        game.Start();
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Map);
        Harness.Run(2f);
        GameCommonNameButtonSignal buttons = Harness.Get<GameCommonNameButtonSignal>();

        buttons.Dispatch("TeachStep_MapPartyInvitation");
        Assert.Equal("TeachStep_MapPartyRoomClick(Clone)", GameObject.Find("DialogCanvas").transform.GetChild(0).name);
        // The later choice still ends in Map after the run, so it starts no switch.
        buttons.Dispatch("TeachStep_MapPartyInvitationLater");
        Harness.Run(2f);
        Assert.Equal("Map", SceneManager.GetActiveScene().name);
        Assert.Equal(EnteySceneClickType.From_Other, Harness.Get<GameData>().ClickEnteySceneType);
    }

    /// <summary>
    /// Invitation, then its Go button, loads Party through Empty. A Home button made afterwards
    /// still returns to Map, so the tip flow leaves switching working.
    /// </summary>
    [Fact]
    public void TheInvitationsGoButtonEntersThePartySceneAndLaterSwitchesStillRun()
    {
        using Harness game = new Harness();
        List<string> loaded = new List<string>();
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
        // Each prefab holds one named button, reached later as the popup's first child.
        Harness.Make("TeachStep_MapPartyInvitation", Harness.Prefab("UIPrefabs/TeachStep_MapPartyInvitation").transform, typeof(GameCommonNameButtonView));
        Harness.Make("TeachStep_MapPartyInvitationGo", Harness.Prefab("UIPrefabs/TeachStep_MapPartyRoomClick").transform, typeof(GameCommonNameButtonView));
        Harness.Scene("Map", () => Harness.Make("TeachTips", null, typeof(GameTeachTipController)));
        game.Start();
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Map);
        Harness.Run(2f);

        Harness.Get<GameData>().processTeachStepSignal.Dispatch(TeachStep.MapPartyInvitation);
        Harness.Popup("TeachStep_MapPartyInvitation").GetChild(0).GetComponent<GameCommonNameButtonView>().OnPointerClick(null);
        Harness.Popup("TeachStep_MapPartyRoomClick").GetChild(0).GetComponent<GameCommonNameButtonView>().OnPointerClick(null);
        Harness.Run(2f);
        // The whole load history: boot to CoverPage, then Map, then Party, each through Empty.
        Assert.Equal(new[] { "Empty", "CoverPage", "Empty", "Map", "Empty", "Party" }, loaded);
        Assert.Equal(GameSceneID.Party, Harness.Get<GameData>().currentSceneId);

        Harness.Make("Home", null, typeof(GameLoadLevelButtonView)).GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.Map;
        GameObject.Find("Home").GetComponent<GameLoadLevelButtonView>().OnPointerClick(null);
        Harness.Run(2f);
        Assert.Equal("Map", SceneManager.GetActiveScene().name);
    }
}
