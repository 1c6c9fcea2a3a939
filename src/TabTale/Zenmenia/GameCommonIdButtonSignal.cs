namespace TabTale.Zenmenia
{
    using strange.extensions.signal.impl;

    /// <summary>
    /// A button was pressed; the payload is the button's id.
    /// </summary>
    public class GameCommonIdButtonSignal : Signal<GameButtonID>
    {
    }
}
