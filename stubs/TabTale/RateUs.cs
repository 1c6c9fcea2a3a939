// Stand-in for the SDK's rate-us parts: the state model (kept in PlayerPrefs), the dialog result,
// the app's info (its version the host or a test can set) and the general parameter config
// (empty unless the host or a test sets a value, so GetInt gives the default).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
    public interface IRateUsService
    {
    }

    public enum RateUsDialogResult
    {
        RATE_ALWAYS,
        NO_THANKS
    }

    public class RateUsStateModel
    {
        const string KeyPrefix = "RateUs.";

        public int SatisfactionPoints
        {
            get { return PlayerPrefs.GetInt(KeyPrefix + "SatisfactionPoints", 0); }
            set { PlayerPrefs.SetInt(KeyPrefix + "SatisfactionPoints", value); }
        }

        public bool NeverShow
        {
            get { return PlayerPrefs.GetInt(KeyPrefix + "NeverShow", 0) != 0; }
            set { PlayerPrefs.SetInt(KeyPrefix + "NeverShow", value ? 1 : 0); }
        }

        public string LastUpdateVersion
        {
            get { return PlayerPrefs.GetString(KeyPrefix + "LastUpdateVersion", string.Empty); }
            set { PlayerPrefs.SetString(KeyPrefix + "LastUpdateVersion", value); }
        }

        public DateTime LastDisplayed
        {
            get { return new DateTime(long.Parse(PlayerPrefs.GetString(KeyPrefix + "LastDisplayed", "0"))); }
            set { PlayerPrefs.SetString(KeyPrefix + "LastDisplayed", value.Ticks.ToString()); }
        }
    }

    public interface IAppInfo
    {
        string BundleVersion { get; }
        string ApplicationId { get; }
    }

    public class AppInfo : IAppInfo
    {
        public string BundleVersion { get; set; } = "1.0";
        public string ApplicationId { get; set; } = "com.zenmenia.babyboss";
    }

    public class GeneralParameterConfigModel
    {
        readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();

        public int GetInt(string key, int defaultValue) { return m_Ints.TryGetValue(key, out int value) ? value : defaultValue; }

        public void SetInt(string key, int value) { m_Ints[key] = value; }
    }
}
