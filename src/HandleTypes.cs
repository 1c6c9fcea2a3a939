/// <summary>
/// The tip hands' indexes, as the tip hand signals carry them: the clinic's tools show and hide
/// hand 0.
/// </summary>
public static class HandleTypes
{
    public const int ClickAndStay = 0;
}
