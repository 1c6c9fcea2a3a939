// Stand-in for FingerGestures' DragGesture: the data of a drag, filled by the host or a test and
// handed to the game's DragGestureSignal. Positions are in screen pixels.
using UnityEngine;

public class DragGesture
{
    public ContinuousGesturePhase Phase { get; set; }
    public Vector2 StartPosition { get; set; }
    public Vector2 Position { get; set; }
}
