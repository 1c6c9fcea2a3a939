/*
 * Drives a radio panel that slides in horizontally, lets the player cycle three station screens
 * and toggle play or pause, and reports the chosen station through BedRoomData signals. All button
 * clicks go through one handler. A station change crossfades the screens, restarts music on the
 * Main sound layer and sets a 1.5-second lock that Update releases; while it holds, play, previous
 * and next are ignored. show and hide tween the panel between closePos and openPos, and hide
 * deactivates the object when its tween ends, after which OnEnable resets screen, position and
 * play state.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TabTale;
using System.Collections.Generic;

/// <summary>
/// Slide-in radio panel with three station screens; only one screen is opaque at a time and
/// screenIndex (1..3) tracks which.
/// </summary>
public class BedRoomRadioTool : GameView, IBedRoomTools
{
    [SerializeField]
    private CUIBaseButton closeBtn;

    [SerializeField]
    private CUIBaseButton playBtn;

    [SerializeField]
    private CUIBaseButton preBtn;

    [SerializeField]
    private CUIBaseButton nextBtn;

    [SerializeField]
    private RectTransform rect;

    [SerializeField]
    private Image screen1;

    [SerializeField]
    private Image screen2;

    [SerializeField]
    private Image screen3;

    [SerializeField]
    private BedRoomToolType toolType;

    [SerializeField]
    private Sprite playSp;

	[SerializeField]
	private Sprite pauseSp;

    private Action<BedRoomToolType> hideCallback;

    /// <summary>
    /// Anchored y shared by the open and closed positions, so the panel only moves along x, from
    /// closePos -250 to openPos 30.
    /// </summary>
    private float _y = 30;

    private float openPos = 30;

    private float closePos = -250;

    private float animationTime = 0.4f;

    /// <summary>
    /// Station shown, kept in 1..3. nextScreen and preScreen wrap it, and it is the value sent when
    /// the panel is closed.
    /// </summary>
    private int screenIndex = 1;

    /// <summary>
    /// Mirrors the play button sprite: true shows pauseSp and false shows playSp.
    /// </summary>
    private bool isPlaying = true;

	/// <summary>
	/// Set by playRadio and cleared by Update after more than 1.5 seconds, giving a cooldown that
	/// blocks rapid station or play presses.
	/// </summary>
	private bool waiting;
	private float waitingTime;

    #region Injects
    
    [Inject]
    public SoundManager soundManager
    {
        get;
        set;
    }

    #endregion


    private void Awake()
    {
        // The four buttons share one handler, which tells them apart by reference.
        closeBtn.onClick = onClickHandler;
        playBtn.onClick = onClickHandler;
        preBtn.onClick = onClickHandler;
        nextBtn.onClick = onClickHandler;
    }
    
    private void OnEnable()
    {
        // Every activation starts in the closed position with station 1 fully opaque and stations
        // 2 and 3 at alpha 0, so the fades in nextScreen and preScreen begin from a single visible
        // screen.
        closeBtn.canClick = true;
        rect.anchoredPosition = new Vector2(closePos, _y);
        screenIndex = 1;
        Color c = Color.white;
        screen1.color = c;
        c.a = 0f;
        screen2.color = c;
        screen3.color = c;
        isPlaying = true;
        playBtn.GetComponent<Image>().sprite = pauseSp;
    }

    private void OnDisable()
    {
        // Drops a pending hide callback and clears the cooldown so a later activation starts
        // unlocked.
        hideCallback = null;
		waiting = false;
		waitingTime = 0f;
    }
    
    private void onClickHandler(CUIBaseButton btn)
    {
        if (btn == null)
            return;
        if (btn == closeBtn)
        {
            // Closing records the radio as liked, dispatches bedRoomUseTool with the station, then
            // sends bedRoomToolSelectOk twice, first with screenIndex and then with 0. It does not
            // slide the panel out itself.
            BedRoomData.Instance.listenToTheRadioResult = BedRoomBabyIsLike.Like;
            BedRoomData.Instance.bedRoomUseTool.Dispatch(toolType, true, screenIndex);
            BedRoomData.Instance.bedRoomToolSelectOk.Dispatch(toolType, screenIndex);
            BedRoomData.Instance.bedRoomToolSelectOk.Dispatch(toolType, 0);
        }
        else if (btn == playBtn)
        {
			if (waiting)
				return;
            // Pausing stops the Main layer and clears inPlayRadioMusic without setting the
            // cooldown, so a resume press is accepted at once.
            if (isPlaying)
            {
                isPlaying = false;
                playBtn.GetComponent<Image>().sprite = playSp;
                BedRoomData.Instance.bedroomStopSoundLayer.Dispatch(SoundLayer.Main);
                BedRoomData.Instance.inPlayRadioMusic = false;
                BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Radio, "bedroom_radio_standby");
            }
            else
            {
                isPlaying = true;
                playBtn.GetComponent<Image>().sprite = pauseSp;
                // Resuming replays the stored radioPlayIndex rather than picking a new track.
                playRadio(false);
                BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Radio, BedRoomData.BED_RADIO_PLAY_LOOP);
            }
        }
        else if (btn == preBtn)
        {
			if (waiting)
				return;
            // A station change moves the screen first, then starts a random track.
            preScreen();
            playRadio();
        }
        else if (btn == nextBtn)
        {
			if (waiting)
				return;
            nextScreen();
            playRadio();
        }
    }

    /// <summary>
    /// Stops the Main layer before starting a looping track, so only one radio track plays. The
    /// track name is "sleep_music_0" plus an index; for example, index 2 gives "sleep_music_02".
    /// </summary>
    private void playRadio(bool random = true)
    {
		waiting = true;
		BedRoomData.Instance.bedroomStopSoundLayer.Dispatch(SoundLayer.Main);
        if (random)
        {
            soundManager.PlaySound(new List<string>() { "sleep_music_0" + BedRoomData.getRandomRadioPlayIndex() }, SoundLayer.Main, true);
        }
        else
        {
            // An unset index of 0 is replaced by 1 and written back, so resuming before any random
            // pick plays track 1.
            if (BedRoomData.Instance.radioPlayIndex == 0)
            {
                BedRoomData.Instance.radioPlayIndex = 1;
            }
            soundManager.PlaySound(new List<string>() { "sleep_music_0" + BedRoomData.Instance.radioPlayIndex }, SoundLayer.Main, true);
        }
        // The play-loop animation is dispatched only on the change from not playing, so switching
        // stations while music runs does not restart it.
        if (!BedRoomData.Instance.inPlayRadioMusic)
        {
            BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Radio, BedRoomData.BED_RADIO_PLAY_LOOP);
        }
        BedRoomData.Instance.inPlayRadioMusic = true;
    }

	void Update() {
		if (!waiting)
			return;
		
		// Accumulates frame time only while locked; at 60 frames per second, for example, the lock
		// clears after about 90 frames.
		waitingTime += Time.deltaTime;
		if (waitingTime > 1.5f) {
			waiting = false;
			waitingTime = 0;
		}
	}

    private void nextScreen()
    {
        // Cycles forward: 3 to 1, 2 to 3, 1 to 2. Each step fades the new screen to alpha 1 and
        // the old one to 0 over 0.3 seconds, leaving the new screen opaque.
        if (screenIndex == 3)
        {
            screenIndex = 1; 
            LeanTween.alpha(screen1.GetComponent<RectTransform>(), 1, 0.3f);
            LeanTween.alpha(screen3.GetComponent<RectTransform>(), 0, 0.3f);
        }
        else if (screenIndex == 2)
        {
            screenIndex = 3;
            LeanTween.alpha(screen3.GetComponent<RectTransform>(), 1, 0.3f);
            LeanTween.alpha(screen2.GetComponent<RectTransform>(), 0, 0.3f);
        }
        else if (screenIndex == 1)
        {
            screenIndex = 2;
            LeanTween.alpha(screen2.GetComponent<RectTransform>(), 1, 0.3f);
            LeanTween.alpha(screen1.GetComponent<RectTransform>(), 0, 0.3f);
        }
    }

    private void preScreen()
    {
        // Mirror of nextScreen, cycling backward (3 to 2, 2 to 1, 1 to 3) with the same 0.3-second
        // crossfade.
        if (screenIndex == 3)
        {
            screenIndex = 2;
            LeanTween.alpha(screen2.GetComponent<RectTransform>(), 1, 0.3f);
            LeanTween.alpha(screen3.GetComponent<RectTransform>(), 0, 0.3f);
        }
        else if (screenIndex == 2)
        {
            screenIndex = 1;
            LeanTween.alpha(screen1.GetComponent<RectTransform>(), 1, 0.3f);
            LeanTween.alpha(screen2.GetComponent<RectTransform>(), 0, 0.3f);
        }
        else if (screenIndex == 1)
        {
            screenIndex = 3;
            LeanTween.alpha(screen3.GetComponent<RectTransform>(), 1, 0.3f);
            LeanTween.alpha(screen1.GetComponent<RectTransform>(), 0, 0.3f);
        }
    }

    public void show()
    {
        gameObject.SetActive(true);
        // Activation first runs OnEnable, which places the panel at closePos. The slide to openPos
        // then waits 2 seconds and takes animationTime with an overshooting ease.
        LeanTween.move(rect, new Vector3(openPos, _y, 0), animationTime).setEase(LeanTweenType.easeOutBack).setDelay(2f);
    }

    public void hide(Action<BedRoomToolType> callback = null)
    {
        // The callback is stored, not called, until onHideEnd runs at the end of the slide back to
        // closePos.
        hideCallback = callback;
        LeanTween.move(rect, new Vector3(closePos, _y, 0), animationTime).setOnComplete(onHideEnd).setEase(LeanTweenType.easeInBack);
    }

    public BedRoomToolType getToolType()
    {
        return toolType;
    }

    private void onHideEnd()
    {
        // The callback receives this panel's toolType before the object is deactivated, and
        // OnDisable then clears it.
        if (hideCallback != null)
        {
            hideCallback(toolType);
        }
        gameObject.SetActive(false);
    }
}
