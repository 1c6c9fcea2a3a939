/*
 * Lists the products by id; None is first, so it is the default value.
 */
namespace TabTale.Zenmenia
{
    public enum GameProductId
    {
        None,
        FullVersion,
        Park,
        Bath,
        Doctor,
        Photobooth,
        AllItems,
        NoAds,
    }
}
