// Stand-in for the studio's Android plug-in (device side): the device's locale, which the host or
// a test can set.
public static class TallenorCommonAndroid
{
    public static string CurrentLanguage { get; set; } = "en_US";

    public static string GetCurrentLanguage() { return CurrentLanguage; }
}
