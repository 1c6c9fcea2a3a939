using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Publishing;

public class GameTestInsterial : GameView {
    [Inject] public ILocationManager locationManager { get; set; }
    [Inject] public LocationClosedSignal locationClosedSingal { get; set; }
    [Inject] public RequestInterstitialSignal requestInsterstitialSignal { get; set; }

    private Text targetText = null;
    private bool isReady = false;

    protected override void OnRegister() {
        base.OnRegister();
        targetText = transform.GetComponentInChildren<Text>();
        locationClosedSingal.AddListener(LocationClosedEvent);
    }

    protected override void OnUnRegister() {
        locationClosedSingal.RemoveListener(LocationClosedEvent);
        base.OnUnRegister();
    }

    /// <summary>
    /// Polls every frame only while not ready; once ready, the text stays "Loaded" until a close
    /// resets it.
    /// </summary>
    void Update() {
        if (!isReady)
            LoactionReadyEvent();
    }

    private void LoactionReadyEvent() {
        isReady = locationManager.IsReady(ApplicationLocation.SceneTransitions);
        targetText.text = isReady ? "Loaded" : "NotLoaded";
    }

    private void LocationClosedEvent(LocationResult pResult) {
        // Closes at any other location are ignored.
        if (pResult.location != ApplicationLocation.SceneTransitions)
            return;

        // Clearing the flag makes Update start polling again for the next interstitial.
        isReady = false;
        targetText.text = pResult.success ? "Closed" : "NotClosed";
    }

    public void OnButtonClick() {
        // Clicks before the ad is ready do nothing.
        if (isReady) {
            requestInsterstitialSignal.Dispatch();
        }
    }
}
