/*
 * Dispatched to open the mini store popup; GameStoreController listens for it.
 */
namespace TabTale.Zenmenia
{
    using strange.extensions.signal.impl;

    public class GameShowMiniStoreSignal : Signal<bool>
    {
    }
}
