using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// The result signal carries the same TallenorAssetData, filled with models and materials.
    /// </summary>
    public class RequestClothAssetBundleSignal : Signal<TallenorAssetData>
    {
    }

    public class ResultClothAssetBundleSignal : Signal<TallenorAssetData>
    {

    }
}
