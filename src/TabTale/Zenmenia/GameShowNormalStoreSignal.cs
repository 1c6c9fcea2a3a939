/*
 * A signal without data; GameStoreController opens the main store popup on it.
 */
namespace TabTale.Zenmenia
{
    using strange.extensions.signal.impl;

    public class GameShowNormalStoreSignal : Signal
    {
    }
}
