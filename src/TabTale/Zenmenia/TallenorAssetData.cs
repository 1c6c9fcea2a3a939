namespace TabTale.Zenmenia
{
    /// <summary>
    /// An asset of the dress-up and photo menus.
    /// </summary>
    public class TallenorAssetData
    {
    }
}
