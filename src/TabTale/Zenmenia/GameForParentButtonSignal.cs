namespace TabTale.Zenmenia
{
    using strange.extensions.signal.impl;

    /// <summary>
    /// The for-parents button was pressed: GameForParentButtonCommand opens the privacy page.
    /// </summary>
    public class GameForParentButtonSignal : Signal
    {
    }
}
