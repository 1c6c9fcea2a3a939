/*
 * Animates a store popup in and out with LeanTween scale tweens, and closes it when the exit tween
 * finishes. On the Map and CoverPage scenes the content is reparented under mAniStartPosObj, and
 * that object is the one scaled. On other scenes scaleParent itself is scaled, with time scale
 * ignored. A StorePopupCloseSignal dispatch starts the exit tween. When that tween ends, the modal
 * is closed, the signal is re-dispatched for other listeners and the lock mask is released.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using TabTale;
using TabTale.Zenmenia;

public class GameStorePopupView : GameView {
    [Inject] public StorePopupCloseSignal storePopupCloseSignal { get; set; }
    [Inject] public GameSceneLockMaskSignal lockMaskSignal { get; set; }
    [Inject] public SoundManager soundManager { get; set; }
    [Inject] public GameData gameData { get; set; }

    public GameObject mAniStartPosObj;
    public GameObject scaleParent;
    public GameObject grayBg;

    protected override void Start() {
        base.Start();
        popupViewAppear();
    }

    protected override void OnRegister() {
        base.OnRegister();
        storePopupCloseSignal.AddListener(popupViewDisappear);
    }

    protected override void OnUnRegister() {
        storePopupCloseSignal.RemoveListener(popupViewDisappear);
        base.OnUnRegister();
    }

    private void popupViewAppear() {
        if (gameData.currentSceneId == GameSceneID.Map
            || gameData.currentSceneId == GameSceneID.CoverPage) {
            // Reparenting makes scaleParent inherit mAniStartPosObj's scale, so the popup grows
            // out of that object's position.
            scaleParent.transform.SetParent(mAniStartPosObj.transform);
            mAniStartPosObj.transform.localScale = Vector3.zero;
            LeanTween.scale(mAniStartPosObj, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
        } else {
            scaleParent.transform.localScale = Vector3.zero;
            // setIgnoreTimeScale keeps the tween running even when Time.timeScale is 0.
            LeanTween.scale(scaleParent, Vector3.one, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
        }
    }

    public void popupViewDisappear() {
        // The scene check matches popupViewAppear, so the exit tween shrinks the same object the
        // entry tween grew.
        if (gameData.currentSceneId == GameSceneID.Map
            || gameData.currentSceneId == GameSceneID.CoverPage) {
            LeanTween.scale(mAniStartPosObj, Vector3.zero, 0.5f).setEase(LeanTweenType.easeInBack).setOnComplete(ClosePopupView);
        } else {
            LeanTween.scale(scaleParent, Vector3.zero, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack).setOnComplete(ClosePopupView);
        }
    }

    private void ClosePopupView() {
        GetComponent<AppModalView>().Close();
        // Removing the listener before dispatching keeps this dispatch from calling
        // popupViewDisappear again and restarting the exit tween.
        storePopupCloseSignal.RemoveListener(popupViewDisappear);
        storePopupCloseSignal.Dispatch();
        lockMaskSignal.Dispatch(false);
    }
}
