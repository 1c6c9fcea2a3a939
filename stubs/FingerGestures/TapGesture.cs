// Stand-in for FingerGestures' TapGesture: the data of a tap, filled by the host or a test and
// handed to the game's TapGestureSignal. The position is in screen pixels.
using UnityEngine;

public class TapGesture
{
    public Vector2 Position { get; set; }
}
