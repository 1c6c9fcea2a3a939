// Stand-in for FingerGestures' FingerGestures class: only its SwipeDirection enum, which the game
// names as FingerGestures.SwipeDirection.
public static class FingerGestures
{
    public enum SwipeDirection
    {
        Down = 1,
        LowerRightDiagonal = 2,
        LowerLeftDiagonal = 3,
    }
}
