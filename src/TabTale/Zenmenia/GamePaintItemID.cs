/*
 * Declares paint item ids as an enum that has no named members.
 */
namespace TabTale.Zenmenia
{
    public enum GamePaintItemID
    {
    }
}
