namespace TabTale.Zenmenia
{
    using strange.extensions.signal.impl;

    /// <summary>
    /// A button was pressed; the payload is the button object's name.
    /// </summary>
    public class GameCommonNameButtonSignal : Signal<string>
    {
    }
}
