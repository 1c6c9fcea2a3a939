/*
 * Exercises the startup and lifecycle bookkeeping of the plugin layer, using a fresh Harness per
 * test. It covers counting sessions and play time, requesting local notifications when focus is
 * lost, choosing the text language, and handling a permission request with its follow-up alert.
 * Platform, system language and Android locale are set before Start, because these tests show
 * Start reads them and later changes leave the chosen language alone. Results are read back from
 * GameRecordStateModel, GamePluginManager, GameLocalization and the analytics service's recorded
 * events.
 */
using System.Collections;
using System.Linq;
using TabTale;
using TabTale.Analytics;
using TabTale.Zenmenia;
using UnityEngine;
using Xunit;

public class PluginManagerTests
{
    /// <summary>
    /// Names of the recorded analytics events, in the order the service keeps them.
    /// </summary>
    static string[] Events() { return ((AnalyticsService)Harness.Get<IAnalyticsService>()).Events.Select(e => e.Name).ToArray(); }

    [Fact]
    public void SessionsAndMinutesAreCountedAndNotificationsRequestedAtStartAndOnFocusLoss()
    {
        using Harness game = new Harness();
        Harness.Scene("Clinic", () => Harness.Make("SceneManager", null, typeof(GameSceneManagerBase)));
        game.Start();
        GameRecordStateModel record = Harness.Get<GameRecordStateModel>();
        // A single Start counts as one session and as the first flow.
        Assert.Equal(1, record.totalSessionNum);
        Assert.True(record.FirstFlow);

        // 150 seconds are recorded as 2, so play time counts whole minutes only.
        Harness.Run(150f);
        Assert.Equal(2, record.totalTime);

        int notifications = 0;
        Harness.Get<RequestGeneralLocalNotificationSignal>().AddListener(() => notifications++);
        Harness.Get<GameLoadLevelSignal>().Dispatch(GameSceneID.Clinic);
        Harness.Run(2f);
        // Gaining focus requests nothing; losing it requests exactly one notification.
        EngineLoop.SendToAll("OnApplicationFocus", true);
        Assert.Equal(0, notifications);
        EngineLoop.SendToAll("OnApplicationFocus", false);
        Assert.Equal(1, notifications);
        // The App_Closed event sent by then carries "Doctor" in From_Other while the Clinic scene
        // is loaded.
        AnalyticsService.Entry closed = ((AnalyticsService)Harness.Get<IAnalyticsService>()).Events.Last(e => e.Name == "App_Closed");
        Assert.Equal("Doctor", closed.Parameters["From_Other"]);
    }

    [Fact]
    public void TheSystemLanguageChoosesTheTextsAndOnAndroidTheDeviceLocaleDoes()
    {
        using (Harness game = new Harness())
        {
            // Set before Start, the system language decides both Language and the texts returned.
            Application.systemLanguage = SystemLanguage.ChineseSimplified;
            game.Start();
            Assert.Equal(GameLanguage.ChineseSimplified, Harness.Get<GamePluginManager>().Language);
            Assert.Equal("确定", GameLocalization.Get("txt_prompt_button_ok"));
        }
        using (Harness game = new Harness())
        {
            Application.platform = RuntimePlatform.Android;
            // On Android the device locale decides: ja_JP read at Start gives Japanese, and
            // switching to en_US afterwards does not change it.
            TallenorCommonAndroid.CurrentLanguage = "ja_JP";
            game.Start();
            TallenorCommonAndroid.CurrentLanguage = "en_US";
            Assert.Equal(GameLanguage.Japanese, Harness.Get<GamePluginManager>().Language);
            Assert.Equal("OK", GameLocalization.Get("txt_prompt_button_ok"));
            // An unknown key comes back as itself.
            Assert.Equal("txt_unknown", GameLocalization.Get("txt_unknown"));
        }
    }

    [Fact]
    public void APermissionIsAskedOnceAndThenTheAlertOffersTheSettings()
    {
        using Harness game = new Harness();
        Application.platform = RuntimePlatform.Android;
        // The alert prefab is registered before Start so the permission flow has a dialog to show.
        Harness.AlertPrefab();
        game.Start();
        GamePluginManager plugins = Harness.Get<GamePluginManager>();
        AndroidPermissionsWrapper device = AndroidPermissionsWrapper.Instance;

        bool? granted = null;
        // On the first request the device refuses, the callback receives false and
        // PermissionRequestFlag becomes 1.
        plugins.StartCoroutine(plugins.RequestPermission(GamePluginManager.PERMISSION_CAMERA, "why", ok => granted = ok));
        Harness.Run(0.1f);
        Assert.False(granted);
        Assert.Equal(1, Harness.Get<GameRecordStateModel>().PermissionRequestFlag);

        granted = null;
        // Asked again for the same permission, the manager shows an alert with the reason text
        // instead; its second button, "No", answers false.
        plugins.StartCoroutine(plugins.RequestPermission(GamePluginManager.PERMISSION_CAMERA, "why", ok => granted = ok));
        Harness.Run(0.1f);
        GameObject shown = GameObject.Find("DialogCanvas").transform.GetChild(0).gameObject;
        Assert.Equal("why", shown.GetComponent<GameUIAlertViewContentAdjuster>().messageText.text);
        Assert.Equal("No", shown.GetComponent<GameUIAlertViewContentAdjuster>().buttonTwoText.text);
        shown.transform.Find("ShowAlertViewTwo").GetComponent<GameCommonNameButtonView>().OnPointerClick(null);
        Harness.Run(1f);
        Assert.False(granted);

        // Once the device allows it, a different permission is granted within the same short run.
        device.UserAllows = true;
        plugins.StartCoroutine(plugins.RequestPermission(GamePluginManager.PERMISSION_RECORD_AUDIO, "why", ok => granted = ok));
        Harness.Run(0.1f);
        Assert.True(granted);
        Assert.Equal(5, Harness.Get<GameRecordStateModel>().PermissionRequestFlag);
    }
}
