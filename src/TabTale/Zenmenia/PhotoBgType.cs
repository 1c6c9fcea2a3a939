/*
 * Three backgrounds, numbered 0 to 2: an image, then two cameras.
 */
namespace TabTale.Zenmenia
{
    public enum PhotoBgType
    {
        ImageBg,
        RealBg_FrontCamera,
        RealBg_BackCamera,
    }
}
