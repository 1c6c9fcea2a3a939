namespace TabTale.Zenmenia
{
    public enum PhotoBgType
    {
        RealBg_FrontCamera,
        RealBg_BackCamera,
    }
}
