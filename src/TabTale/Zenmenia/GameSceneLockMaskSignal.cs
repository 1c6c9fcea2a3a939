/*
 * Its flag: true shows GameStoreController's scene lock mask, false takes it away.
 */
namespace TabTale.Zenmenia
{
    using strange.extensions.signal.impl;

    public class GameSceneLockMaskSignal : Signal<bool>
    {
    }
}
