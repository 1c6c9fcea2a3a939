/*
 * A signal that carries one DragGesture, which the photo studio manager listens for.
 */
namespace TabTale.Zenmenia
{
    using strange.extensions.signal.impl;

    public class DragGestureSignal : Signal<DragGesture>
    {
    }
}
