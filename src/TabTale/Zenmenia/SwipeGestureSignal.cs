/*
 * Passes a SwipeGesture, its direction and start position, to its listeners.
 */
namespace TabTale.Zenmenia
{
    using strange.extensions.signal.impl;

    public class SwipeGestureSignal : Signal<SwipeGesture>
    {
    }
}
