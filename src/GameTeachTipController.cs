/*
 * Drives the tutorial popups. ProcessTeachStepEvent maps each TeachStep from GameData to a prefab
 * opened as a non-masked modal, logging an open event for most steps. ProcessNameButtonClickEvent
 * reacts to buttons named after those prefabs: it logs the click, marks the scene entry as coming
 * from an invite, and switches to the Dress or Party scene. The invitation button instead chains
 * into a second popup. Steps or names without a case are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;

public class GameTeachTipController : GameView
{
    [Inject]
    public GameData gameData { get; set; }
    [Inject]
    public IModalityManager modalityManager { get; set; }
    [Inject]
    public GameCommonNameButtonSignal nameButtonSignal { get; set; }
    [Inject]
    public GameLoadLevelSignal loadLevelSignal { get; set; }
    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }
    [Inject]
    public GamePluginManager pluginManager { get; set; }

    protected override void OnRegister()
    {
        base.OnRegister();

        gameData.processTeachStepSignal.AddListener(ProcessTeachStepEvent);
        nameButtonSignal.AddListener(ProcessNameButtonClickEvent);
    }
    protected override void OnUnRegister()
    {
        nameButtonSignal.RemoveListener(ProcessNameButtonClickEvent);
        gameData.processTeachStepSignal.RemoveListener(ProcessTeachStepEvent);

        base.OnUnRegister();
    }

    /// <summary>
    /// Each case pairs an analytics open event with a prefab path under UIPrefabs.
    /// </summary>
    void ProcessTeachStepEvent(TeachStep pStep)
    {
        switch (pStep)
        {
            case TeachStep.MapPartyFirstTip:
                {
                    pluginManager.LogEvent("First_Party_Invite_Get_Ready_Open", "open", "open");
                    modalityManager.Add(new AppModalHandle("UIPrefabs/TeachStep_MapPartyFirstTip", IModalMaskType.NonMasked), true);
                }
                break;
            case TeachStep.MapPartySecondTip:
                {
                    pluginManager.LogEvent("First_Party_Invite_Go_Now_Open", "open", "open");
                    modalityManager.Add(new AppModalHandle("UIPrefabs/TeachStep_MapPartySecondTip", IModalMaskType.NonMasked), true);
                }
                break;
            case TeachStep.DressupTip:
                {
                    pluginManager.LogEvent("DU_Friends_PopUp_Open", "open", "open");
                    modalityManager.Add(new AppModalHandle("UIPrefabs/TeachStep_DressupTip", IModalMaskType.NonMasked), true);
                }
                break;
            // The only step that logs no analytics event.
            case TeachStep.MapSelectCharacter:
                {
                    modalityManager.Add(new AppModalHandle("UIPrefabs/TeachStep_MapSelectCharacter", IModalMaskType.NonMasked), true);
                }
                break;
            case TeachStep.MapPartyInvitation:
                {
                    pluginManager.LogEvent("After_First_Party_Invite_Open", "open", "open");
                    modalityManager.Add(new AppModalHandle("UIPrefabs/TeachStep_MapPartyInvitation", IModalMaskType.NonMasked),true);
                }
                break;
        }
    }

    /// <summary>
    /// Names match the prefab names opened above, with extra Go and Later suffixes for the
    /// invitation's two choices.
    /// </summary>
    void ProcessNameButtonClickEvent(string pName)
    {
        switch (pName)
        {
            case "TeachStep_MapPartyFirstTip":
                {
                    pluginManager.LogEvent("First_Party_Invite_Get_Ready_Click", "click_get_ready", "click_get_ready");
                    // The entry type is set before the switch is dispatched, so it is already in
                    // GameData when the scene switch starts.
                    gameData.ClickEnteySceneType = EnteySceneClickType.From_Invite_Click;
                    gameData.switchSceneByIdSignal.Dispatch(GameSceneID.Dress);
                }
                break;
            case "TeachStep_MapPartySecondTip":
                {
                    pluginManager.LogEvent("First_Party_Invite_Go_Now_Click", "click_go_now", "click_go_now");
                    gameData.ClickEnteySceneType = EnteySceneClickType.From_Invite_Click;
                    gameData.switchSceneByIdSignal.Dispatch(GameSceneID.Party);
                }
                break;
            case "TeachStep_MapPartyInvitation":
                {
                    // Opens a follow-up popup and leaves the scene unchanged.
                    modalityManager.Add(new AppModalHandle("UIPrefabs/TeachStep_MapPartyRoomClick", IModalMaskType.NonMasked),true);
                }
                break;
            case "TeachStep_MapPartyInvitationGo":
                {
                    // Same outcome as the second tip, but logged under the after-invite event with
                    // a Go_Now label.
                    pluginManager.LogEvent("After_First_Party_Invite_Clicks", "Click", "Go_Now");
                    gameData.ClickEnteySceneType = EnteySceneClickType.From_Invite_Click;
                    gameData.switchSceneByIdSignal.Dispatch(GameSceneID.Party);
                }
                break;
            case "TeachStep_MapPartyInvitationLater":
                {
                    // Only logs; no scene change or popup happens here.
                    pluginManager.LogEvent("After_First_Party_Invite_Clicks", "Click", "Later");
                }
                break;
        }
    }
}
