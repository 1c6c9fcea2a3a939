namespace TabTale.Zenmenia
{
    using UnityEngine.EventSystems;

    /// <summary>
    /// A button that tells its id: a click dispatches GameCommonIdButtonSignal with buttonId.
    /// </summary>
    public class GameCommonIdButtonView : GameView, IPointerClickHandler
    {
        public GameButtonID buttonId;

        [Inject]
        public GameCommonIdButtonSignal idButtonSignal { get; set; }

        public void OnPointerClick(PointerEventData eventData)
        {
            idButtonSignal.Dispatch(buttonId);
        }
    }
}
