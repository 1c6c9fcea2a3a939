namespace TabTale.Zenmenia
{
    using UnityEngine.EventSystems;

    /// <summary>
    /// A button that loads its scene: a click dispatches GameLoadLevelSignal with targetSceneId.
    /// </summary>
    public class GameLoadLevelButtonView : GameView, IPointerClickHandler
    {
        public GameSceneID targetSceneId;

        [Inject]
        public GameLoadLevelSignal loadLevelSignal { get; set; }

        public void OnPointerClick(PointerEventData eventData)
        {
            loadLevelSignal.Dispatch(targetSceneId);
        }
    }
}
