/*
 * Polls rewarded-ad readiness each frame until an ad is ready, showing "Ready" or "NotReady" on a
 * child Text. A click then dispatches a rewarded-ad request carrying rewardType, key and amount
 * from the Inspector. Any RewardedAdClosedSignal clears isReady, whatever its status, so polling
 * starts again.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Publishing;

public class GameTestRV : GameView {
    [Inject] public RequestRewardedAdsSignal requestRVSignal { get; set; }
    [Inject] public IRewardedAds rewardedAds { get; set; }
    [Inject] public RewardedAdClosedSignal rvCloseSignal { get; set; }

    private Text targetText = null;
    public GameElementType rewardType;
    public string key;
    /// <summary>
    /// Defaults to one unit of the reward per request.
    /// </summary>
    public int amount = 1;
    private bool isReady = false;

    protected override void OnRegister() {
        base.OnRegister();
        targetText = transform.GetComponentInChildren<Text>();
        rvCloseSignal.AddListener(RVCloseEvent);
    }

    protected override void OnUnRegister() {
        rvCloseSignal.RemoveListener(RVCloseEvent);
        base.OnUnRegister();
    }

    void Update() {
        if (!isReady)
            RVReadyEvent();
    }

    private void RVReadyEvent() {
        isReady = rewardedAds.IsAdReady();
        targetText.text = isReady ? "Ready" : "NotReady";
    }

    private void RVCloseEvent(bool pStatus) {
        isReady = false;
    }

    public void OnButtonClick() {
        if (isReady) {
            // A new GameElementData is built on each click, so Inspector edits made at runtime
            // take effect.
            GameElementData data = new GameElementData(rewardType, key, amount);
            requestRVSignal.Dispatch(data);
        }
    }
}
