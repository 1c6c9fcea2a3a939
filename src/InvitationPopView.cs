/*
 * Invitation popup that slides in from 1000 units above when registered. It slides out either to
 * close its modal or, on go now, to dispatch InvitationGoNowSigin and then close. The tweens
 * ignore time scale, so they move even while the game is paused.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using TabTale.Zenmenia;

public class InvitationPopView : GameView
{
    [Inject]
    public GameCommonIdButtonSignal idButtonSignal { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public InvitationGoNowSigin invitationGoNow { get; set; }

    protected override void OnRegister()
    {
        base.OnRegister();

        idButtonSignal.AddListener(processButtonClick);
        AppearSelfView();
    }

    protected override void OnUnRegister()
    {

        idButtonSignal.RemoveListener(processButtonClick);
        // Asks Unity to unload assets that are no longer referenced once the popup is gone.
        Resources.UnloadUnusedAssets();
        base.OnUnRegister();

    }

    public void DisappearPopupView()
    {
        DisappearSelfView();
    }

    private void AppearSelfView()
    {
        // Starts off screen at y 1000, then eases to 0 over 0.5 s with an overshoot.
        transform.localPosition = new Vector3(0, 1000, 0);
        LeanTween.moveLocalY(gameObject, 0, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
    }

    private void DisappearSelfView()
    {
        // Close is called only when the tween completes, once the view is off screen.
        LeanTween.moveLocalY(gameObject, 1000, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack).setOnComplete(GetComponent<AppModalView>().Close);
    }

    private IEnumerator DisappearViewGoPark()
    {
        LeanTween.moveLocalY(gameObject, 1000, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack);
        // The wait matches the 0.5 s tween, so the dispatch and close follow the slide-out.
        yield return new WaitForSeconds(0.5f);
        invitationGoNow.Dispatch();
        GetComponent<AppModalView>().Close();
    }


    private void processButtonClick(GameButtonID pButtonID)
    {
        switch (pButtonID)
        {
            case GameButtonID.Invitation_Close:
                {
                    // The close button only plays the click sound; this handler does not dismiss
                    // the popup.
                    soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);
                    break;
                }
            case GameButtonID.Invitation_GoNow:
                {
                    soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);
                    StartCoroutine(DisappearViewGoPark());
                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Public entry to the same go-now slide-out for callers outside the button signal.
    /// </summary>
    public void disappearViewGoPark()
    {
        StartCoroutine(DisappearViewGoPark());
    }
}
