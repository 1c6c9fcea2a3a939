namespace TabTale.Zenmenia
{
    using UnityEngine.EventSystems;

    /// <summary>
    /// A button that tells its name: a click dispatches GameCommonNameButtonSignal with the
    /// button object's name.
    /// </summary>
    public class GameCommonNameButtonView : GameView, IPointerClickHandler
    {
        [Inject]
        public GameCommonNameButtonSignal nameButtonSignal { get; set; }

        public void OnPointerClick(PointerEventData eventData)
        {
            nameButtonSignal.Dispatch(gameObject.name);
        }
    }
}
