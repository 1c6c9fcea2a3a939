// Stand-in for LeanTween's LeanTweenType: the eases the game uses.
public enum LeanTweenType
{
    linear = 1,
    easeOutQuad = 2,
    easeOutCubic = 6,
    easeInSine = 14,
    easeOutSine = 15,
    easeInOutSine = 16,
    easeOutExpo = 18,
    easeInBack = 26,
    easeOutBack = 27,
    easeOutElastic = 30
}
