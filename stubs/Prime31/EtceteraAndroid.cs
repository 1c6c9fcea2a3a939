// Stand-in for Prime31's EtceteraAndroid plugin: showWebView is a device call, so it only records
// the last URL shown.
using UnityEngine;

public static class EtceteraAndroid
{
    static EtceteraAndroid()
    {
        EngineLoop.Resetting += () => lastWebViewUrl = null;
    }

    public static string lastWebViewUrl { get; private set; }

    public static void showWebView(string url)
    {
        lastWebViewUrl = url;
    }
}
