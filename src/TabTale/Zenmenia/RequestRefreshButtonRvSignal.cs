namespace TabTale.Zenmenia
{
    using strange.extensions.signal.impl;

    /// <summary>
    /// Rewarded-ad buttons refresh their state.
    /// </summary>
    public class RequestRefreshButtonRvSignal : Signal
    {
    }
}
