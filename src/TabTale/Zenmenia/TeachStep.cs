/*
 * Five steps, numbered 0 to 4 in the order listed; MapPartyFirstTip is 0.
 */
namespace TabTale.Zenmenia
{
    public enum TeachStep
    {
        MapPartyFirstTip,
        MapPartySecondTip,
        DressupTip,
        MapSelectCharacter,
        MapPartyInvitation,
    }
}
