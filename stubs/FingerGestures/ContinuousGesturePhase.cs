// Stand-in for FingerGestures' ContinuousGesturePhase: where a drag is in its life.
public enum ContinuousGesturePhase
{
    Started = 1,
    Updated = 2,
    Ended = 3,

    // The race names the end of a drag this way.
    Finished = Ended,
}
