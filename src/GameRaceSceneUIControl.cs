/*
 * Drives the race scene's on-screen interface: the start countdown, the pause, difficulty-choice
 * and result panels, the race clock, candy count, rank and progress markers, the boost meter and
 * the tutorial guides. Callers use its public Show, Hide and set methods, while injected signals
 * carry pause, resume and rewarded-ad traffic. Several one-shot Action fields run once when a
 * panel finishes hiding and are then cleared. The replay button relies on UpdateState having
 * refreshed the purchase and ad flags, which ShowGetAwardUI does before the result panel appears.
 * The boost meter cycles between filling from pickups, a locked timed drain and refilling.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AdvancedFPSCounter.Utils;
using CodeStage.AdvancedFPSCounter;
using TabTale.Zenmenia;
using TabTale;
using TabTale.Publishing;

public class GameRaceSceneUIControl : GameView {
    /// <summary>
    /// Number of AddAeratedValue calls that fill the boost meter from empty, since each call adds
    /// 1/CandyCount.
    /// </summary>
    private const int CandyCount = 30;
    /// <summary>
    /// Seconds the full meter takes to drain back to zero while the boost is on.
    /// </summary>
    private const float AeratedFullTime = 5f;

    [SerializeField]
    private GameObject mChoosePanel;
    [SerializeField]
    private GameObject mChooseUI;
    [SerializeField]
    private UnityEngine.UI.Text mEasyNum;
    [SerializeField]
    private UnityEngine.UI.Text mHardNum;
    [SerializeField]
    private GameObject mPausePanel;
    [SerializeField]
    private GameObject mPauseUI;
    [SerializeField]
    private GameObject mGetAwardPanel;
    [SerializeField]
    private GameObject mGetAwardUI;
    [SerializeField]
    private GameObject mProgress;
    [SerializeField]
    private GameObject mProgress_me;
    [SerializeField]
    private GameObject mProgress_player1;
    [SerializeField]
    private GameObject mProgress_player2;
    [SerializeField]
    private UnityEngine.UI.Text mGetcoinNumber;
    [SerializeField]
    private UnityEngine.UI.Text mRaceTotalTime;
    [SerializeField]
    private UnityEngine.UI.RawImage mReadyImage;
    [SerializeField]
    private Texture2D[] mReadyTextureList;
    [SerializeField]
    private UnityEngine.UI.Image mRePlayBtn;
    [SerializeField]
    private UnityEngine.UI.Image mAwardSureBtn;
    [SerializeField]
    private UnityEngine.UI.Text mFinishTimeText;
    [SerializeField]
    private UnityEngine.UI.Text mFinishCondyText;
    [SerializeField]
    private UnityEngine.UI.Text mFinishRecordNum;
    [SerializeField]
    private GameObject mNewRecord;
    [SerializeField]
    private GameObject mFinishTitleBG;
    [SerializeField]
    private GameObject mFinishTitle;
    [SerializeField]
    private GameObject mFinishGold;
    [SerializeField]
    private UnityEngine.UI.Image mRankNum;
    [SerializeField]
    private Transform mGuidePanel;
    [SerializeField]
    private UnityEngine.UI.Image AeratedImage;
    [SerializeField]
    private GameObject aureole;
    [SerializeField]
    private UnityEngine.UI.Image mHardImage;
    [SerializeField]
    private GameObject mEasyTipHand;

    private Transform mGuideLeft;
    private Transform mGuideRight;
    private Transform mGuideUp;
    private Transform mGuideTitle;

    //是否可以免費重玩
    [HideInInspector]
    public bool isReplayCanUse = false;

    /// <summary>
    /// Grey tint (126/255 on each channel) for the replay button while it is locked.
    /// </summary>
    private Color mDisableColor;
    private GameObject effectPanel;
    private GameObject effectPanelBottom;

    //教學引導畫面關閉後的Callback
    public Action CloseGuideCallBack;
    
    private GameObject mPauseBtn;
    private GameObject mBackBtn;

    public Action OnPropHideCallBackOnce;
    public Action OnReadyUIHideCallBackOnce;

    public Action mReplayBtnCallback;
    /// <summary>
    /// Replay lock state computed in UpdateState: locked only when neither NoAds nor AllItems is
    /// owned and no rewarded ad is ready.
    /// </summary>
    private bool IsLocked;
    private bool IsRvReady;
    private bool NoAdsOrAllItemPurchased;

    public GameRaceSceneManager gi;
    /// <summary>
    /// Handle of the running pause-hide animation, kept so ShowPauseUI can stop it before it
    /// deactivates a panel that has just been reopened.
    /// </summary>
    private Coroutine hidePauseCoro;
    /// <summary>
    /// Total score of the last finished race, compared with the stored record for the current
    /// difficulty.
    /// </summary>
    private int mScore;
    /// <summary>
    /// Static, so one listener list serves every instance; it receives canAerate, which is false
    /// when the boost starts and true when it ends.
    /// </summary>
    public static Action<bool> OnChangeAerated;
    public UnityEngine.UI.Image mAeratedEffect;
    public GameObject mAeratedImage;
    public UnityEngine.UI.Image mAeratedIconEffect;
    public GameObject mAeratedIcon;
    /// <summary>
    /// Duration in seconds of the panel scale-in and scale-out tweens.
    /// </summary>
    private float animTime = 0.4f;
    /// <summary>
    /// True while the meter accepts pickups; false for the whole boost and its drain.
    /// </summary>
    public bool canAerate = true;

    public enum GuideType {
        None = 0,
        Guide_Left = 1,
        Guide_Right = 2,
        Guide_Up = 3,
        Guide_Title = 4
    }

    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public IRewardedAds rewardedAds { get; set; }

    [Inject]
    public GamePaueseSignal gamePauseSignal { get; set; }

    [Inject]
    public GameResumeSignal gameResumeSignal { get; set; }

    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    protected override void Start ()
    {
        base.Start();
        InitUI();
    }

    protected void Update()
    {
        if (AeratedImage != null)
        {
            // Places the glow at the meter's tip: fill 0 gives x = -196, 0.5 gives 0 and 1 gives
            // 196, so the bar is treated as 392 units wide and centred on its parent.
            float temp = (AeratedImage.fillAmount * 392 - 196);
            aureole.transform.localPosition = new Vector3(temp, 0, 0);
        }
    }
	
    private void InitUI()
    {
        mChoosePanel.SetActive(false);
        mPausePanel.SetActive(false);
        mGetAwardPanel.SetActive(false);

        mRankNum.gameObject.SetActive(false);

        mGetcoinNumber.text = "0";
        mRaceTotalTime.text = "0";
        AeratedImage.fillAmount = 0f;
        mReadyImage.gameObject.SetActive(false);

        mDisableColor = new Color(126f / 255f, 126f / 255f, 126f / 255f);

        // -242 is the y that setProgress uses for zero progress, so every marker starts at the
        // bottom of the track.
        mProgress_me.transform.localPosition = new Vector3(0, -242, 0);
        mProgress_player1.transform.localPosition = new Vector3(mProgress_player1.transform.localPosition.x, -242, 0);
        mProgress_player2.transform.localPosition = new Vector3(mProgress_player2.transform.localPosition.x, -242, 0);

        isReplayCanUse = false;

        // The child names differ from the enum names: Guide_Up is found as "Guide_Top" and
        // Guide_Title as "Guide_Gift".
        mGuideLeft = mGuidePanel.FindChild("Guide_Left");
        mGuideRight = mGuidePanel.FindChild("Guide_Right");
        mGuideUp = mGuidePanel.FindChild("Guide_Top");
        mGuideTitle = mGuidePanel.FindChild("Guide_Gift");

        effectPanel = transform.FindChild("effect").gameObject;
        effectPanelBottom = transform.FindChild("bottom_effectpanel").gameObject;

        mPauseBtn = transform.FindChild("Anchor_TopLeft/Image_PauseButton").gameObject;
        mBackBtn = transform.FindChild("Anchor_TopLeft/Image_HomeButton").gameObject;

        // The home button stays hidden until ShowBackbtn swaps it in for the pause button on the
        // result screen.
        mBackBtn.gameObject.SetActive(false);
    }

    public void ShowReadyUI()
    {
        // Started by name so that CloseReady can stop it with StopCoroutine("showReady").
        StartCoroutine("showReady");
    }

    [Inject]
    public RewardedAdResultSignal rewardAdResultSignal { get; set; }

    [Inject]
    public RequestRewardedAdsSignal requestRvSignal { get; set; }

    [Inject]
    public RequestRefreshButtonRvSignal refreshRvSignal { get; set; }

    [Inject]
    public GameMainController mMainControl { get; set; }

    protected override void AddListeners()
    {
        base.AddListeners();
        refreshRvSignal.AddListener(UpdateState);
    }
    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        refreshRvSignal.RemoveListener(UpdateState);
    }

    /// <summary>
    /// Runs on the refresh signal and from ShowGetAwardUI; owning either purchase unlocks the
    /// button whatever the ad state, and without one the button follows ad readiness.
    /// </summary>
    private void UpdateState()
    {
        IsRvReady = rewardedAds.IsAdReady();
        NoAdsOrAllItemPurchased = mMainControl.IsPurchased(GameProductId.NoAds) || mMainControl.IsPurchased(GameProductId.AllItems);

        if (NoAdsOrAllItemPurchased == false)
        {
            if (IsRvReady == false)
            {
                IsLocked = true;
            }
            else
            {
                IsLocked = false;
            }
        }
        else
        {
            IsLocked = false;
        }

        mRePlayBtn.color = IsLocked == false ? Color.white : mDisableColor;
    }

    /// <summary>
    /// Runs btnEvent at once for buyers, otherwise defers it until a rewarded ad succeeds; with
    /// neither, the click is ignored, matching the greyed button.
    /// </summary>
    public void OnReplayBtnClick(Action btnEvent)
    {
        if (NoAdsOrAllItemPurchased)
        {
            btnEvent();
        }
        else if (IsRvReady)
        {
            // Stored because the ad result arrives later through RewardResultEvent.
            mReplayBtnCallback = btnEvent;
            ShowRv();
        }
        else
        { }
    }

    public void ShowRv()
    {
        // Subscribes before dispatching so the result cannot be missed; RewardResultEvent
        // unsubscribes itself after the first result it gets.
        rewardAdResultSignal.AddListener(RewardResultEvent);
        GameElementData temp = new GameElementData(GameElementType.State, "restart", 0);
        requestRvSignal.Dispatch(temp);
    }

    private void RewardResultEvent(bool pResult, TabTale.GameElementData pData)
    {
        // When pResult is false the stored callback is kept and not run; the refresh dispatched
        // next re-runs UpdateState through the listener added in AddListeners.
        if (pResult && mReplayBtnCallback != null)
        {
            mReplayBtnCallback();
            mReplayBtnCallback = null;
        }
        refreshRvSignal.Dispatch();
        rewardAdResultSignal.RemoveListener(RewardResultEvent);
    }

    public void ShowBackbtn()
    {
        mBackBtn.gameObject.SetActive(true);
        mPauseBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows each countdown texture for one real second, starting at 2.5x size and shrinking to
    /// normal in 0.3 s. Timing uses realtimeSinceStartup and the tween ignores time scale, so the
    /// count does not depend on Time.timeScale. With four textures, the first three play "7.01" and
    /// the fourth "7.08".
    /// </summary>
    private IEnumerator showReady()
    {
        mReadyImage.gameObject.SetActive(true);

        for (int i = 0; i < mReadyTextureList.Length; i++)
        {
            mReadyImage.texture = mReadyTextureList[i];
            mReadyImage.SetNativeSize();
            mReadyImage.transform.localScale = Vector3.one * 2.5f;

            if(i < 3)
            {
                soundManager.PlaySound(new List<string>{"7.01"},SoundLayer.Main,false);
            }

            if(i == 3)
            {
                soundManager.PlaySound(new List<string>{"7.08"},SoundLayer.Main,false);
            }

            LeanTween.scale(mReadyImage.gameObject,Vector3.one,0.3f).setIgnoreTimeScale(true);

            float pTimeDuration = Time.realtimeSinceStartup + 1f;
            while (Time.realtimeSinceStartup < pTimeDuration)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        mReadyImage.gameObject.SetActive(false);

        // Run once and cleared, so a later countdown does not repeat it.
        if (OnReadyUIHideCallBackOnce != null)
        {
            OnReadyUIHideCallBackOnce();
            OnReadyUIHideCallBackOnce = null;
        }

        // The rolling-car sound only starts when the Main sound layer is not muted.
        if(soundManager.IsLayerMuted(SoundLayer.Main) == false)
        {
            gi.CarRolling.Play();
        }

        // Resume is dispatched last, after the countdown image is hidden.
        gameResumeSignal.Dispatch();
    }

    public void ShowPauseUI()
    {
        if(gi.CarRolling.isPlaying)
        {
            gi.CarRolling.Stop();
        }

        if(gi.CarRollingMax.isPlaying)
        {
            gi.CarRollingMax.Stop();
        }

        // Stopping the countdown here keeps it from dispatching the resume signal while the pause
        // panel is open.
        CloseReady();
        gamePauseSignal.Dispatch();

        mPauseUI.transform.localScale = Vector3.zero;
        mPausePanel.SetActive(true);
        LeanTween.scale(mPauseUI,Vector3.one,animTime).setIgnoreTimeScale(true);

        // Stops any hide animation still running from an earlier HidePauseUI, so it cannot
        // deactivate the panel just shown or fire its callback.
        if(hidePauseCoro != null)
        {
            StopCoroutine(hidePauseCoro);
        }
    }

    public void ShowChooseUI()
    {
        mChooseUI.transform.localScale = Vector3.zero;

        mEasyNum.text = recordStateModel.easyRecord.ToString();
        mHardNum.text = recordStateModel.hardRecord.ToString();
        // While hard mode is not yet open, the hard button gets the disabled sprite and the
        // pointing hand is shown on easy.
        if(recordStateModel.CanShowHard)
        {
            mHardImage.sprite = Resources.Load(GameLocalization.Get("sprite_race_hard_enable"), typeof(Sprite)) as Sprite;
            mEasyTipHand.SetActive(false);
        }
        else
        {
            mHardImage.sprite = Resources.Load(GameLocalization.Get("sprite_race_hard_disable"), typeof(Sprite)) as Sprite;
            mEasyTipHand.SetActive(true);
        }
        mChoosePanel.SetActive(true);
        LeanTween.scale(mChooseUI,Vector3.one,animTime);
    }

    public void HideChooseUI()
    {
        mChoosePanel.SetActive(false);
    }

    public void CloseReady()
    {
        StopCoroutine("showReady");
        mReadyImage.gameObject.SetActive(false);
    }

    public void HidePauseUI()
    {
        hidePauseCoro = StartCoroutine(hidePauseUIAnim());
    }

    private IEnumerator hidePauseUIAnim()
    {
        LeanTween.scale(mPauseUI,Vector3.zero,animTime).setIgnoreTimeScale(true);
        // Waits animTime of real time, matching the tween's ignore-time-scale setting, before
        // deactivating the panel.
        float pTimeDuration = Time.realtimeSinceStartup + animTime;
        while (Time.realtimeSinceStartup < pTimeDuration)
        {
            yield return new WaitForEndOfFrame();
        }
        mPausePanel.SetActive(false);

        // OnPropHideCallBackOnce is shared with HideGetAwardUIAnim; whichever panel finishes
        // hiding first runs it and clears it.
        if (OnPropHideCallBackOnce != null)
        {
            OnPropHideCallBackOnce();
            OnPropHideCallBackOnce = null;
        }
    }

    public void ShowGetAwardUI(int time,int coinNum,int rank)
    {
        mGetAwardUI.transform.localScale = Vector3.zero;

        ShowBackbtn();
        // Refreshes the replay lock so OnReplayBtnClick sees current purchase and ad flags.
        UpdateState();
        mNewRecord.SetActive(false);
        mGetAwardPanel.SetActive(true);
        mFinishCondyText.text = "0";
        mFinishRecordNum.text = "0";
        mFinishTimeText.text = "00:00";

        if(rank == 1)
        {
            mFinishTitleBG.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load("youwin_titlebar", typeof(Sprite)) as Sprite;
            mFinishTitle.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load(GameLocalization.Get("sprite_race_win"), typeof(Sprite)) as Sprite;

        }
        else
        {
            mFinishTitleBG.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load("nicetry_titlebar", typeof(Sprite)) as Sprite;
            mFinishTitle.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load(GameLocalization.Get("sprite_race_lose"), typeof(Sprite)) as Sprite;
        }

        // The medal sprite name is "tips_no_0" plus rank, so rank 2 loads "tips_no_02"; it stays
        // hidden until the animation pops it in.
        mFinishGold.GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load("tips_no_0"+rank, typeof(Sprite)) as Sprite;

        mFinishGold.SetActive(false);

        StartCoroutine(getAwardUIAnim(time,coinNum));
    }

    private IEnumerator getAwardUIAnim(int time,int candyNum)
    {
        // Candy score is 100·c²/(140·r) with r random in 0.9–1.1; 100*c*c is integer math before
        // the float division. Example: c = 30 and r = 1 give 90000 / 140 = 642.86, truncated to
        // 642.
        int candyScore = (int)(100 * candyNum * candyNum / (140f * UnityEngine.Random.Range(0.9f,1.1f)));
        // Time bonus is 47·r/time·10000, so faster races score more: time = 60 and r = 1 give
        // 7833, and a total of 8475 with the candy example above.
        int totalScore = candyScore + (int)(47 * UnityEngine.Random.Range(0.9f,1.1f) / (float)time * 10000);
        mScore = totalScore;
        // The old record is kept in pCurRecordNum so the new-record badge can still be decided
        // after the model is updated below.
        int pCurRecordNum = recordStateModel.easyRecord;

        if(gameData.Difficulty == RaceDifficulty.Hard)
        {
            pCurRecordNum = recordStateModel.hardRecord;
        }

        // The record is saved at once, before any of the animation runs.
        if(pCurRecordNum < mScore)
        {
            if(gameData.Difficulty == RaceDifficulty.Hard)
            {
                recordStateModel.hardRecord = mScore;
            }
            else
            {
                recordStateModel.easyRecord = mScore;
            }
        }

        // The sequence uses scaled-time waits: the panel scales in, the medal pops, candies count
        // up over 2 s with a looping sound, then the candy score, then the time, each over 2 s.
        LeanTween.scale(mGetAwardUI,Vector3.one,animTime);
        yield return new WaitForSeconds(animTime);



        mFinishGold.gameObject.transform.localScale = Vector3.one * 1.5f;
        mFinishGold.SetActive(true);
        LeanTween.scale(mFinishGold,Vector3.one,0.3f).setEase(LeanTweenType.easeOutBack);

        yield return new WaitForSeconds(0.3f);

        List<string> tempAudioList = new List<string>{"7.09"};
        LeanTween.value(mFinishCondyText.gameObject,showFinishCondyText,0,candyNum,2);
        soundManager.PlaySound(tempAudioList, SoundLayer.Main, true);

        yield return new WaitForSeconds(2);

        LeanTween.value(mFinishRecordNum.gameObject,showFinishRecordText,0,candyScore,2);

        yield return new WaitForSeconds(2);

        LeanTween.value(mFinishTimeText.gameObject,showFinishTimeText,0,time,2);

        yield return new WaitForSeconds(2);



        // Reuses the score text, counting on from the candy score to the total over 2 s.
        LeanTween.value(mFinishRecordNum.gameObject,showFinishRecordText,candyScore,totalScore,2);

        yield return new WaitForSeconds(2);

        soundManager.StopSound(tempAudioList, SoundLayer.Main);

        // Same comparison as before the save, still against the old record.
        if(pCurRecordNum < mScore)
        {
            mNewRecord.transform.localScale = Vector3.one * 2.5f;
            mNewRecord.SetActive(true);
            LeanTween.scale(mNewRecord,Vector3.one,0.3f).setEase(LeanTweenType.easeOutBack);

            yield return new WaitForSeconds(0.3f);
        }
    }

    private void showFinishCondyText(float pValue)
    {
        mFinishCondyText.text = ((int)pValue).ToString();
    }

    private void showFinishTimeText(float pValue)
    {
        int tempValue = (int)pValue;
        // Shows whole seconds as minutes:seconds, so 125 becomes "02:05".
        mFinishTimeText.text = string.Format("{0:D2}:{1:D2}",tempValue / 60,tempValue % 60);
    }

    private void showFinishRecordText(float pValue)
    {
        mFinishRecordNum.text = ((int)pValue).ToString();
    }

    public void HideGetAwardUI()
    {
        StartCoroutine(HideGetAwardUIAnim());
    }

    private IEnumerator HideGetAwardUIAnim()
    {
        LeanTween.scale(mGetAwardUI,Vector3.zero,animTime);

        yield return new WaitForSeconds(animTime);
        mGetAwardPanel.SetActive(false);

        if (OnPropHideCallBackOnce != null)
        {
            OnPropHideCallBackOnce();
            OnPropHideCallBackOnce = null;
        }
    }

    public void showTimeText(float value)
    {
        int tempValue = (int)value;
        // Same minutes:seconds format for the running race clock.
        mRaceTotalTime.text = string.Format("{0:D2}:{1:D2}",tempValue / 60,tempValue % 60);
    }

    public void setProgress(BooProgressType type,float progress,GameRaceSceneManager.TrackType tracktype= GameRaceSceneManager.TrackType.CenterTrack)
    {
        // Maps progress 0..1 onto y from -242 to 250, clamping values outside that range; 0.5
        // gives -242 + 246 = 4.
        float posY = -242 + 492 * Mathf.Clamp(progress, 0f, 1f);
        GameObject marker = null;
        float posX = 0;

        switch (type)
        {
            case BooProgressType.Me:
                marker = mProgress_me;
                if (tracktype == GameRaceSceneManager.TrackType.CenterTrack)
                {
                    // Each call moves the player's x a deltaTime*10 share of the way toward the
                    // lane (-21, 0 or 21), so it slides only when called every frame; opponents
                    // snap to fixed lanes.
                    posX = Mathf.Lerp(marker.transform.localPosition.x, 0,Time.deltaTime*10f);
                }
                else if (tracktype == GameRaceSceneManager.TrackType.LeftTrack)
                {
                    posX = Mathf.Lerp(marker.transform.localPosition.x, -21,Time.deltaTime*10f);
                }
                else if (tracktype == GameRaceSceneManager.TrackType.RightTrack)
                {
                    posX = Mathf.Lerp(marker.transform.localPosition.x, 21,Time.deltaTime*10f);
                }
                break;
            case BooProgressType.LeftType:
                marker = mProgress_player1;
                posX = -21;
                break;
            case BooProgressType.RightType:
                marker = mProgress_player2;
                posX = 21;
                break;
        }

        // Any other type leaves marker null and no marker moves.
        if (marker != null)
        {
            marker.transform.localPosition = new Vector3(posX, posY, 0);
        }
    }

    public void SetCoinNum(int num)
    {
        mGetcoinNumber.text = num.ToString();
    }

    public void showornotRankNum( bool show)
    {
        mRankNum.gameObject.SetActive(show);
    }

    public void SetRankNum(int rank)
    {
        // Ranks outside 1..3 keep the current sprite; valid ranks load "tips_no_1" to "tips_no_3",
        // without the zero used for the result medal.
        if (rank < 1 || rank > 3)
        {
            return;
        }
        string spriteName = "tips_no_" + rank;

        mRankNum.sprite = Resources.Load(spriteName, typeof(Sprite)) as Sprite;
    }


    public void showCloseGuideTitle()
    {
        // Squashes the title hint vertically over 0.2 s; GuideCallBack then restores its scale and
        // closes the guide.
        LeanTween.scaleY(mGuideTitle.gameObject ,0f, 0.2f).onComplete = GuideCallBack;
    }

    public void AddFinishEffect()
    {
        CCTool.AddChild(effectPanel,Resources.Load("CongratulationParticleParent") as GameObject);

        CCTool.AddChild(effectPanelBottom,Resources.Load("fire_effect") as GameObject);
    }

    private void showAeratedEffect()
    {
        mAeratedIconEffect.gameObject.SetActive(true);
        mAeratedEffect.gameObject.SetActive(true);
    }

    private void hideAeratedEffect()
    {
        mAeratedIconEffect.gameObject.SetActive(false);
        mAeratedEffect.gameObject.SetActive(false);
    }

    public void AddAeratedValue()
    {
        if (canAerate == false)
        {
            return;
        }

        // Adds 1/30 per call and caps at 1, so 0.98 + 0.033 becomes 1.
        AeratedImage.fillAmount = AeratedImage.fillAmount + 1f / CandyCount > 1f ? 1f : AeratedImage.fillAmount + 1f / CandyCount;

        // Once full, the boost turns on (`canAerate` false) and the meter drains to 0 over
        // `AeratedFullTime` (5 s). `recordValue` turns it off at the end.
        if (AeratedImage.fillAmount >= 1)
        {
            canAerate = false;
            showAeratedEffect();

            if(OnChangeAerated != null)
            {
                OnChangeAerated(canAerate);
            }

            // The drain tween is bound to this gameObject so RocketAerated can cancel it.
            LeanTween.value(gameObject,recordValue,1,0,AeratedFullTime);
        }
    }

    /// <summary>
    /// Fills the meter to full over 0.5 s from its current level. If a boost is already draining,
    /// every tween on this gameObject, the drain included, is cancelled first, and reaching 1 in
    /// addValue starts a fresh drain.
    /// </summary>
    public void RocketAerated()
    {
        if(canAerate == false)
        {
            LeanTween.cancel(gameObject);
        }

        LeanTween.value(gameObject,addValue,AeratedImage.fillAmount,1,0.5f);
    }

    private void addValue(float pValue)
    {
        AeratedImage.fillAmount = pValue;

        // Reaching 1 here starts the boost just as AddAeratedValue does.
        if(AeratedImage.fillAmount >= 1)
        {
            canAerate = false;
            showAeratedEffect();

            if(OnChangeAerated != null)
            {
                OnChangeAerated(canAerate);
            }

            LeanTween.value(gameObject,recordValue,1,0,AeratedFullTime);
        }
    }

    private void recordValue(float pValue)
    {
        AeratedImage.fillAmount = pValue;

        // The boost ends only when the fill is exactly 0, the drain tween's end value.
        if(AeratedImage.fillAmount == 0)
        {
            canAerate = true;
            hideAeratedEffect();

            if(OnChangeAerated != null)
            {
                OnChangeAerated(canAerate);
            }
        }
    }

    /// <summary>
    /// Hides the whole guide panel, makes the collapsed title hint whole again and fires the
    /// one-shot close callback.
    /// </summary>
    private void GuideCallBack()
    {
        mGuidePanel.gameObject.SetActive(false);
        mGuideTitle.localScale = Vector3.one;

        if (CloseGuideCallBack != null)
        {
            CloseGuideCallBack();
            CloseGuideCallBack = null;
        }
    }

    public void ShowGuid(GuideType type)
    {
        mGuidePanel.gameObject.SetActive(true);

        // All four hints are hidden first so only the requested one shows; None leaves the panel
        // up with no hint.
        mGuideLeft.gameObject.SetActive(false);
        mGuideRight.gameObject.SetActive(false);
        mGuideUp.gameObject.SetActive(false);
        mGuideTitle.gameObject.SetActive(false);

        switch(type)
        {
            case GuideType.Guide_Left:
                mGuideLeft.gameObject.SetActive(true);
                break;
            case GuideType.Guide_Right:
                mGuideRight.gameObject.SetActive(true);
                break;
            case GuideType.Guide_Up:
                mGuideUp.gameObject.SetActive(true);
                break;
            case GuideType.Guide_Title:
                mGuideTitle.gameObject.SetActive(true);
                break;
        }
    }
}
