/*
 * A strange signal whose listeners get one TallenorAssetData each dispatch.
 */
namespace TabTale.Zenmenia
{
    using strange.extensions.signal.impl;

    public class UICategoryItemButtonSelectSignal : Signal<TallenorAssetData>
    {
    }
}
