/*
 * A strange signal whose listeners each get one TallenorAssetData.
 */
namespace TabTale.Zenmenia
{
    using strange.extensions.signal.impl;

    public class InitUICategoryItemButtonSignal : Signal<TallenorAssetData>
    {
    }
}
