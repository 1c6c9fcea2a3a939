namespace TabTale.Zenmenia
{
    /// <summary>
    /// Receives FingerGestures' recognizer messages and hands each gesture on to the game's
    /// gesture signals, which the feed games, the park and the race listen to.
    /// </summary>
    public class GameGestureView : GameView
    {
        [Inject]
        public TapGestureSignal tapGestureSignal { get; set; }

        [Inject]
        public DragGestureSignal dragGestureSignal { get; set; }

        [Inject]
        public SwipeGestureSignal swipeGestureSignal { get; set; }

        void OnTap(TapGesture pGesture)
        {
            tapGestureSignal.Dispatch(pGesture);
        }

        void OnDrag(DragGesture pGesture)
        {
            dragGestureSignal.Dispatch(pGesture);
        }

        void OnSwipe(SwipeGesture pGesture)
        {
            swipeGestureSignal.Dispatch(pGesture);
        }
    }
}
