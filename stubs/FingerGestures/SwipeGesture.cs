// Stand-in for FingerGestures' SwipeGesture: the data of a swipe, filled by the host or a test and
// handed to the game's SwipeGestureSignal. The position is in screen pixels.
using UnityEngine;

public class SwipeGesture
{
    public FingerGestures.SwipeDirection Direction { get; set; }
    public Vector2 StartPosition { get; set; }
}
