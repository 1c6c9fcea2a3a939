/*
 * Shows on a child Text whether the SceneTransitions interstitial location is loaded, and requests
 * an interstitial on button click. Update polls the location manager each frame until it reports
 * ready, then stops polling. A close result for that location clears isReady, which resumes
 * polling, and shows "Closed" or "NotClosed".
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Publishing;

public class GameTestInsterial : GameView {
    [Inject] public ILocationManager locationManager { get; set; }
    [Inject] public LocationClosedSignal locationClosedSignal { get; set; }
    [Inject] public RequestInterstitialSignal requestInterstitialSignal { get; set; }

    private Text targetText = null;
    private bool isReady = false;

    protected override void OnRegister() {
        base.OnRegister();
        targetText = transform.GetComponentInChildren<Text>();
        locationClosedSignal.AddListener(LocationClosedEvent);
    }

    protected override void OnUnRegister() {
        locationClosedSignal.RemoveListener(LocationClosedEvent);
        base.OnUnRegister();
    }

    void Update() {
        if (!isReady)
            LocationReadyEvent();
    }

    private void LocationReadyEvent() {
        isReady = locationManager.IsReady(ApplicationLocation.SceneTransitions);
        targetText.text = isReady ? "Loaded" : "NotLoaded";
    }

    private void LocationClosedEvent(LocationResult pResult) {
        // Close results for other locations return early, so they neither restart polling nor
        // change the text.
        if (pResult.location != ApplicationLocation.SceneTransitions)
            return;

        isReady = false;
        targetText.text = pResult.success ? "Closed" : "NotClosed";
    }

    public void OnButtonClick() {
        // Clicks made before the location reports ready are dropped.
        if (isReady) {
            requestInterstitialSignal.Dispatch();
        }
    }
}
