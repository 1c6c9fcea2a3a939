using UnityEngine;
using TabTale.Zenmenia;

/// <summary>
/// The Feed scene's manager: it sets the current scene and, when a food is dropped on the baby,
/// opens that food's game and its top bar under the scene's dialog parents,
/// as the bedroom's tools open the milk game.
/// </summary>
public class GameFeedSceneManager : GameSceneManagerBase
{
    public GameObject dialogUIParent;
    public GameObject dialogTopUIParent;

    protected override void OnRegister()
    {
        base.OnRegister();
        gameData.startFeedGameSignal.AddListener(ProcessStartFeedGameEvent);
        gameData.currentSceneId = GameSceneID.Feed;
    }

    protected override void OnUnRegister()
    {
        gameData.startFeedGameSignal.RemoveListener(ProcessStartFeedGameEvent);
        base.OnUnRegister();
    }

    private void ProcessStartFeedGameEvent(FeedFoodType pFoodType)
    {
        BedRoomTools.CreateUIPopup("Kitchen/Feed_Game_" + pFoodType, dialogUIParent);
        BedRoomTools.CreateUIPopup("Kitchen/Feed_Game_" + pFoodType + "_TopUI", dialogTopUIParent);
    }
}
