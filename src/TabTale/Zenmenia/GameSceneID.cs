namespace TabTale.Zenmenia
{
    /// <summary>
    /// The game's scenes. None (0) means no scene; GamePluginManager reads 0 as "the current scene".
    /// </summary>
    public enum GameSceneID
    {
        None = 0,
        Animation,
        CoverPage,
        Home,
        Map,
        Store,
        Bath,
        Bedroom,
        Clinic,
        Dress,
        Feed,
        Park,
        Race,
        PhotoStudio,
        PaintPage,
        Party,
    }
}
