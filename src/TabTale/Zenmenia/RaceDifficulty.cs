/*
 * Two levels; Easy is 0, the value of an unset field.
 */
namespace TabTale.Zenmenia
{
    public enum RaceDifficulty
    {
        Easy,
        Hard,
    }
}
