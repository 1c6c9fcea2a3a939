namespace TabTale.Zenmenia
{
    /// <summary>
    /// Parts of a character that take a morph or a skin texture.
    /// </summary>
    public enum RoleMegaTypes
    {
        Body,
        Head,
        Eye,
        Eyebrow,
        Eyelash,
    }
}
