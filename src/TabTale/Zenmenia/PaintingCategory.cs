/*
 * Four tool kinds, numbered 0 to 3 in the order listed.
 */
namespace TabTale.Zenmenia
{
    public enum PaintingCategory
    {
        PaintingCategory_Brush,
        PaintingCategory_Bucket,
        PaintingCategory_Eraser,
        PaintingCategory_Sticker,
    }
}
