/*
 * Runs the park scene. It places the main character and waits for the scene transition to finish,
 * then for the park lock or the daily countdown to clear, and then turns on automatic mood
 * reduction. Game and park signals are wired up in OnRegister, removed in OnUnRegister, and turned
 * into character animations, lollipop-game control and UI hints. Three hint hands slide in and out
 * with LeanTween; when the balloon or jump-fill hand finishes arriving, a guide hand and target
 * circle are shown through parkShowGuide. PlayEnd restores the character, resets the ParkData
 * singleton's per-visit fields and, once initialisation got past the lock wait, resets daily
 * invitations.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TabTale.Zenmenia;
using strange.extensions.signal.impl;
using TabTale.Foundation;
using TabTale.Services;
using Spine.Unity;
using Spine;

public class GameParkScenceManager : GameSceneManagerBase
{
    /// <summary>
    /// Multi-touch setting from before the scene: OnRegister saves it and turns multi-touch off,
    /// and OnUnRegister puts the saved value back.
    /// </summary>
    private bool allMultiTouch;
    /// <summary>
    /// Character's local scale before InitCharacter shrinks it to 0.9; PlayEnd restores it, but
    /// only if a character controller still exists.
    /// </summary>
    private Vector3 recordScale = Vector3.zero;

    private GameCharacterController mainCharacterController;

    public RuntimeAnimatorController animatorController;

    private Animator characterAnimator;

    public RectTransform rightBarRect;

    public GameLoadLevelButtonView  nextButton;

    public ParkTools area;

    public RectTransform icecreamHandRect;

    public RectTransform ballboonHandRect;

    public RectTransform jumpFillHandRect;

    public ParkDirNoticeControl dirNoticControl;

    public ParkTipsHandControl tipsHandControl;

    public Image circle_tips;

    public CUIBaseButton headHitArea;

    /// <summary>
    /// Time.time of the last head tap, reset to 0 after a fall-down so the next tap starts a fresh
    /// count.
    /// </summary>
    private float lastHitHeadTime = 0;
    private int hasHitHeadCount = 0;
    /// <summary>
    /// Main camera position captured in Awake; showRightUiBar tweens the camera back to it over 1
    /// second after the lollipop game.
    /// </summary>
    private Vector3 cameraOldPos = Vector3.zero;
    /// <summary>
    /// Becomes true only once InitCharacter has passed the lock wait; PlayEnd then clears the daily
    /// invitation count and schedules the next daily time.
    /// </summary>
    private bool needReduceInvitation = false;
    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }
    protected override void Awake()
    {
        base.Awake();
        this.cameraOldPos = Camera.main.transform.position;
    }

    /// <summary>
    /// Every listener added here has a matching RemoveListener in OnUnRegister, so a new signal
    /// must be added in both places to avoid a handler outliving the scene.
    /// </summary>
    protected override void OnRegister()
    {
        base.OnRegister();  
        this.gameData.playAnimSignal.AddListener( this.ProcessPlayAnimEvent );
        this.gameData.MoodBadSignal.AddListener(this.onMoodBadHandler);
        this.gameData.MoodGoodSignal.AddListener(this.onMoodGoodHandler);
        this.gameData.lollipopDragSuccessSignal.AddListener(this.onLollipopDragSuccessHandler);
        this.gameData.moodValueBelowHalfSignal.AddListener(this.onMoodValueBelowHalfSignalHandler);
        this.gameData.startDragLollipopSignal.AddListener(this.onStartDragLollipopSignalHandler);
        this.gameData.endDragLollipopSignal.AddListener(this.onEndDragLollipopSignalHandler);
        ParkData.Instance.parkShowIcecreamHand.AddListener(this.onParkShowIcecreamHandHandler);
        ParkData.Instance.parkShowBalloonHand.AddListener(this.onParkShowBalloonHandHandler);
        ParkData.Instance.parkShowJumpHand.AddListener(this.onParkShowJumpHandHandler);
        ParkData.Instance.parkRequestMoodValue.AddListener(this.onParkRequestMoodValueHandler);
        ParkData.Instance.parkLollipopEnd.AddListener(this.onParkLollipopEndHandler);
        ParkData.Instance.parkShowDirNotice.AddListener(this.onParkShowDirNoticeHandler);
        ParkData.Instance.parkShowGuide.AddListener(this.onParkShowGuideHandler);
        ParkData.Instance.showParkHitHeadArea.AddListener(this.onShowParkHitHeadAreaHandler);
        // Assigning onClick replaces any earlier handler; OnUnRegister sets it back to null.
        this.headHitArea.onClick = this.onHeadHitAreaHandler;
        this.gameData.currentSceneId = GameSceneID.Park;
        this.allMultiTouch = Input.multiTouchEnabled;
        Input.multiTouchEnabled = false;
        // Character setup runs as a coroutine because it has to wait across frames for the
        // transition and the lock state.
        this.StartCoroutine(this.InitCharacter());
        // The next button stays hidden until MoodGoodSignal fires.
        this.nextButton.gameObject.SetActive(false);
       
    }

    protected override void OnUnRegister()
    {
        // Input is restored first and base.OnUnRegister runs last, after all scene listeners are
        // gone.
        Input.multiTouchEnabled = this.allMultiTouch;
        this.gameData.playAnimSignal.RemoveListener(ProcessPlayAnimEvent);
        this.gameData.MoodBadSignal.RemoveListener(this.onMoodBadHandler);
        this.gameData.MoodGoodSignal.RemoveListener(this.onMoodGoodHandler);
        this.gameData.lollipopDragSuccessSignal.RemoveListener(this.onLollipopDragSuccessHandler);
        this.gameData.moodValueBelowHalfSignal.RemoveListener(this.onMoodValueBelowHalfSignalHandler);
        this.gameData.startDragLollipopSignal.RemoveListener(this.onStartDragLollipopSignalHandler);
        this.gameData.endDragLollipopSignal.RemoveListener(this.onEndDragLollipopSignalHandler);
        ParkData.Instance.parkShowIcecreamHand.RemoveListener(this.onParkShowIcecreamHandHandler);
        ParkData.Instance.parkShowBalloonHand.RemoveListener(this.onParkShowBalloonHandHandler);
        ParkData.Instance.parkShowJumpHand.RemoveListener(this.onParkShowJumpHandHandler);
        ParkData.Instance.parkRequestMoodValue.RemoveListener(this.onParkRequestMoodValueHandler);
        ParkData.Instance.parkLollipopEnd.RemoveListener(this.onParkLollipopEndHandler);
        ParkData.Instance.parkShowDirNotice.RemoveListener(this.onParkShowDirNoticeHandler);
        ParkData.Instance.parkShowGuide.RemoveListener(this.onParkShowGuideHandler);
        ParkData.Instance.showParkHitHeadArea.RemoveListener(this.onShowParkHitHeadAreaHandler);
        this.headHitArea.onClick = null;
        base.OnUnRegister();
        
    }

    /// <summary>
    /// Sets up the character straight away, then waits in stages: transition finished, 0.2 seconds,
    /// park unlocked or daily countdown at zero, then 0.5 seconds before mood starts to drop.
    /// </summary>
    IEnumerator InitCharacter()
    {

        this.mainCharacterController = this.dressController.CreateMainCharacter(true);
        this.recordScale = this.mainCharacterController.mCharacterTrans.localScale;
        // The character is shown at 0.9 of unit scale with a fixed pose and offset for this scene.
        this.mainCharacterController.mCharacterTrans.localScale = Vector3.one * 0.9f;
        this.mainCharacterController.mCharacterTrans.localEulerAngles =  Vector3.zero;
        this.mainCharacterController.mCharacterTrans.localPosition = new Vector3(-0.05f,0.05f,0.17f);
        this.characterAnimator = this.mainCharacterController.GetComponent<Animator>();
        // The Animator gets no controller until the transition wait below has finished, and then
        // receives animatorController.
        this.characterAnimator.runtimeAnimatorController = null;
        // The ParkTools area copies the character's scale, rotation and position so the two stay
        // aligned.
        this.area.transform.localScale = this.mainCharacterController.mCharacterTrans.localScale;
        this.area.transform.localEulerAngles =  this.mainCharacterController.mCharacterTrans.localEulerAngles;
        this.area.transform.localPosition =  this.mainCharacterController.mCharacterTrans.localPosition;
        // Shadow is turned on here and turned off again in PlayEnd.
        ParkData.Instance.playerShadowToggle.Dispatch(true);
        while (!this.mainController.SceneTransitionFinished)
        {
            yield return new WaitForEndOfFrame();
        }
        this.characterAnimator.runtimeAnimatorController = this.animatorController;
        yield return new WaitForSeconds(.2f);
        // Polls every frame; the loop ends as soon as the park is unlocked or the daily remaining
        // time is no longer positive.
        while (this.mainController.GetSceneIsLocked(GameSceneID.Park) &&  this.mainController.dailyRemaining.TotalSeconds>0)
        {
            yield return new WaitForEndOfFrame();
        }
        this.needReduceInvitation = true;
        yield return new WaitForSeconds(.5f);
        this.gameData.EnableMoodAutoReduceSignal.Dispatch(true);
    }
    /// <summary>
    /// If the park is locked it waits one frame and ends without dispatching; otherwise it enables
    /// mood auto-reduction at once.
    /// </summary>
    IEnumerator checkScenceUnLock()
    {
        if (this.mainController.GetSceneIsLocked(GameSceneID.Park))
        {
            yield return new WaitForEndOfFrame();
        }
        else
        {
            this.gameData.EnableMoodAutoReduceSignal.Dispatch(true);
        }
    }
    protected override void PlayEnd(GameSceneID pSceneId)
    {
        // The scale and animator are restored only when a character was created; the reference is
        // cleared either way.
        if (this.mainCharacterController!= null)
        {
            this.mainCharacterController.mCharacterTrans.localScale = this.recordScale;
            this.characterAnimator.runtimeAnimatorController = null;
        }
        this.mainCharacterController = null;
        // Resets the per-visit tool, ice cream, balloon, jump-fill and guide flags on the shared
        // singletons so the next park visit starts fresh; note that getIceCount resets to 1 while
        // the other counters reset to 0.
        BedRoomData.Instance.currentUseToolType = BedRoomToolType.None;
        ParkData.Instance.currentTool = ParkToolType.None;
        ParkData.Instance.getIceCount = 1;
        ParkData.Instance.ice1OnFaceDisappear = false;
        ParkData.Instance.ice2OnFaceDisappear = false;
        ParkData.Instance.ice3OnFaceDisappear = false;
        ParkData.Instance.iceTruckCanClick = false;
        ParkData.Instance.inClearFace = false;
        ParkData.Instance.getBalloonCount = 0;
        ParkData.Instance.hasShowJumpFill = false;
        ParkData.Instance.jumpInWant = false;
        ParkData.Instance.jumpFillOnceTimes = 0;
        ParkData.Instance.jumpTotalFillTimes = 0;
        ParkData.Instance.jumpPumpInPress = false;
        ParkData.Instance.changeMoodValue = 0f;
        ParkData.Instance.carouselCanYun = false;
        ParkData.Instance.ballboonCanGetup = false;
        ParkData.Instance.jumpPiecesCanGetup = false;
        ParkData.Instance.jumpPiecesGuide = false;
        ParkData.Instance.ballboonPiecesGuide = false;
        ParkData.Instance.hasGiveFill = false;
        ParkData.Instance.hasGiveBall = false;
        ParkData.Instance.hasClearFace = false;
        ParkData.Instance.firstBallEnter = false;
        ParkData.Instance.playerShadowToggle.Dispatch(false);
        // base.PlayEnd runs after the ParkData reset and before the invitation handling.
        base.PlayEnd (pSceneId);
        if (this.needReduceInvitation)
        {
            // The count is only zeroed when positive, but SetNextDailyTime is called whenever
            // needReduceInvitation is set.
            if (this.recordStateModel.dailyInvitationCount > 0)
            {
                this.recordStateModel.dailyInvitationCount = 0;
            }
            this.mainController.SetNextDailyTime();
        }
    }

    /// <summary>
    /// Only the "EatLolipop" state is mapped to an animation; any other state string is ignored.
    /// </summary>
    private void ProcessPlayAnimEvent( string pAnimState )
    {
        switch (pAnimState)
        {
            case "EatLolipop":
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, BedRoomData.COMMON_EAT_LOLLIPOP);
                break;
        } 
    }

    /// <summary>
    /// On bad mood it hides any guide, slides the right bar out, starts the lollipop game and hides
    /// the head tap area; both parkShowGuide calls pass two-element arrays because the guide
    /// handler reads ps[0] and ps[1] even when hiding.
    /// </summary>
    private void onMoodBadHandler()
    {
        ParkData.Instance.parkShowGuide.Dispatch(false, new Vector2[]{Vector2.one,Vector2.one}, false,false);
        this.hideRightUIBar ();
        this.gameData.startLollipopGameSignal.Dispatch();
        ParkData.Instance.showParkHitHeadArea.Dispatch(false);
        ParkData.Instance.parkShowGuide.Dispatch(false, new Vector2[]{Vector2.zero,Vector2.zero}, false,false);
    }

    private void onMoodGoodHandler()
    {
        this.nextButton.gameObject.SetActive(true);
    }

    private void onLollipopDragSuccessHandler()
    {
        // Each successful lollipop drag requests a mood increase of 0.5.
        this.gameData.StartMoodAddSignal.Dispatch(0.5f);
    }

    private void onMoodValueBelowHalfSignalHandler()
    {
        ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, BedRoomData.COMMON_SPEAK);
    }

    private void onStartDragLollipopSignalHandler()
    {
        ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, BedRoomData.COMMON_STANDBY_2);
    }

    /// <summary>
    /// Chooses an animation by mood band: exactly 0 cries, above 0 and below 0.25 screams, 0.25 up
    /// to below 0.5 speaks, and anything else (0.5 or more, or negative) plays standby; for example
    /// 0.3 fails the first two checks and plays speak.
    /// </summary>
    private void onEndDragLollipopSignalHandler()
    {
        if (this.gameData.curMoodValue == 0f)
        {
            ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, ParkData.COMMON_CRY);
        }
        else if (this.gameData.curMoodValue > 0f && this.gameData.curMoodValue < 0.25f)
        {
            ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, BedRoomData.COMMON_SCREAM);
        }
        else if (this.gameData.curMoodValue >= 0.25f && this.gameData.curMoodValue < 0.5f)
        {
            ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, BedRoomData.COMMON_SPEAK);
        }
        else
        {
            ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, BedRoomData.COMMON_STANDBY);
        }
    }

    /// <summary>
    /// Hands slide in to x = -200 and out to x = -500 over 0.3 seconds; cancelling first stops an
    /// earlier show or hide tween from fighting the new one.
    /// </summary>
    private void onParkShowIcecreamHandHandler(bool b)
    {
        if (b)
        {
            this.icecreamHandRect.gameObject.SetActive(true);
            LeanTween.cancel(this.icecreamHandRect.gameObject);
            LeanTween.move(this.icecreamHandRect, new Vector3(-200f, 100f, 0), .3f);
        }
        else
        {
            LeanTween.cancel(this.icecreamHandRect.gameObject);
            // onHandHideEnd deactivates all three hand objects, not only this one.
            LeanTween.move(this.icecreamHandRect, new Vector3(-500f, 100f, 0), .3f).setOnComplete(this.onHandHideEnd);
        }
    }

    private void onParkShowBalloonHandHandler(bool b)
    {
        if (b)
        {
            // Once five balloons have been taken, the balloon hand is no longer shown; hiding
            // still works.
            if (ParkData.Instance.getBalloonCount >= 5)
            {
                return;
            }
            this.ballboonHandRect.gameObject.SetActive(true);
            LeanTween.cancel(this.ballboonHandRect.gameObject);
            // Arrival triggers onBalloonShowEnd, which raises the balloon want and may show a drag
            // guide.
            LeanTween.move(this.ballboonHandRect, new Vector3(-200f, 100f, 0), .3f).setOnComplete(this.onBalloonShowEnd);
        }
        else
        {
            LeanTween.cancel(this.ballboonHandRect.gameObject);
            LeanTween.move(this.ballboonHandRect, new Vector3(-500f, 100f, 0), .3f).setOnComplete(this.onHandHideEnd);
        }
    }

    private void onParkShowJumpHandHandler(bool b)
    {
        if (b)
        {
            this.jumpFillHandRect.gameObject.SetActive(true);
            LeanTween.cancel(this.jumpFillHandRect.gameObject);
            LeanTween.move(this.jumpFillHandRect, new Vector3(-200f, 100f, 0), .3f).setOnComplete(this.onJumpHandShowEnd);
        }
        else
        {
            LeanTween.cancel(this.jumpFillHandRect.gameObject);
            LeanTween.move(this.jumpFillHandRect, new Vector3(-500f, 100f, 0), .3f).setOnComplete(this.onHandHideEnd);
        }
    }

    /// <summary>
    /// Always raises the balloon want. The first time the balloon enters, it only clears
    /// firstBallEnter and shows no guide; later arrivals build a guide from the balloon control to
    /// a point above the rope.
    /// </summary>
    private void onBalloonShowEnd()
    {
        ParkData.Instance.toggleParkWant.Dispatch(ParkToolType.Balloon, true);
        if (ParkData.Instance.firstBallEnter)
        {
            ParkData.Instance.firstBallEnter = false;
            return;
        }

        // Objects are found by name, so renaming the balloon prefab, its rope child or the UI
        // camera breaks this lookup.
        Vector3 ballRopePos = GameObject.Find("ParkBallboon(Clone)/park@balloon_Into_out").transform.position;
        Camera camera = GameObject.Find("Camera_UI").GetComponent<Camera>();
        // The target is lifted 0.5 world units above the rope before it is converted to a scene
        // point.
        ballRopePos.y += 0.5f;
        Vector3 targetPos =  ParkData.WorldToScenePoint(ballRopePos);
        Vector3 pos =  ParkData.WorldToScenePointForUI(camera,FindObjectOfType<ParkBallBoonQiQiuControl>().transform.position);
        // The start point is shifted 50 units right and up from the balloon control's UI position,
        // so the hand sits beside the control rather than on it.
        pos.x += 50;
        pos.y += 50;
        ParkData.Instance.parkShowGuide.Dispatch(true, new Vector2[]{pos,targetPos}, true,true);
    }

    private void onJumpHandShowEnd()
    {
        Camera camera = GameObject.Find("Camera_UI").GetComponent<Camera>();
        // The jump-fill guide targets a fixed world point instead of a found object.
        Vector3 targetPos =  ParkData.WorldToScenePoint(new Vector3(-0.639f, 0.131f, 0.52f));
        Vector3 pos =  ParkData.WorldToScenePointForUI(camera,FindObjectOfType<ParkJumpFillBuutonControl>().transform.position);
        pos.x += 50;
        pos.y += 50;
        ParkData.Instance.parkShowGuide.Dispatch(true, new Vector2[]{pos,targetPos}, true,true);
    }

    /// <summary>
    /// Answers a mood request from park code by dispatching the current mood value on
    /// parkResponseMoodValue.
    /// </summary>
    private void onParkRequestMoodValueHandler()
    {
        ParkData.Instance.parkResponseMoodValue.Dispatch(this.gameData.curMoodValue);
    }

    private void onParkLollipopEndHandler()
    {
        // When the lollipop game ends, automatic mood reduction is turned back on and the bar and
        // camera return.
        this.gameData.EnableMoodAutoReduceSignal.Dispatch(true);
        this.showRightUiBar();
    }

    private void onParkShowDirNoticeHandler(bool b, int dir)
    {
        if (b)
        {
            if (!this.dirNoticControl.gameObject.activeSelf)
            {
                this.dirNoticControl.gameObject.SetActive(true);
            }
            // Any positive dir becomes true; 0 or a negative dir becomes false.
            this.dirNoticControl.dir(dir > 0);
        }
        else
        {
            this.dirNoticControl.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ps must hold at least two points, because both are read before isShow is checked, so even
    /// hide requests need a two-element array.
    /// </summary>
    private void onParkShowGuideHandler(bool isShow, Vector2[] ps, bool isMove, bool showTarget)
    {
        Vector2 start = ps[0];
        Vector2 end = ps[1];
        if (!isShow)
        {
            this.tipsHandControl.gameObject.SetActive(false);
            this.circle_tips.gameObject.SetActive(false);
            return;
        }
        this.tipsHandControl.gameObject.SetActive(true);
        this.tipsHandControl.isMove = isMove;
        Color c = Color.white;
        // Both branches reset the hand to white. Without movement it is placed at start with
        // showHandMove set; with movement, move animates it from start to end.
        if (!isMove)
        {
            this.tipsHandControl.img.color = c;
            this.tipsHandControl.showHandMove = true;
            this.tipsHandControl.rect.anchoredPosition = start;
        }
        else
        {
            this.tipsHandControl.img.color = c;
            this.tipsHandControl.move(start, end);
        }
        // When showTarget is false the circle is left in whatever state it was, so only a hide
        // request turns it off.
        if (showTarget)
        {
            this.circle_tips.gameObject.SetActive(true);
            this.circle_tips.GetComponent<RectTransform>().anchoredPosition = end;
        }
    }

    private void onHandHideEnd()
    {
        this.ballboonHandRect.gameObject.SetActive(false);
        this.icecreamHandRect.gameObject.SetActive(false);
        this.jumpFillHandRect.gameObject.SetActive(false);
    }

    private void hideRightUIBar()
    {
        // The right bar slides to x = 146 to hide and back to x = 4 to show, each over 0.3
        // seconds.
        LeanTween.move(this.rightBarRect, new Vector3(146f, 0f, 0f), 0.3f).setEase(LeanTweenType.easeOutBack);
    }

    private void showRightUiBar()
    {
        LeanTween.move(this.rightBarRect, new Vector3(4, 0f, 0f), 0.3f).setEase(LeanTweenType.easeInBack);
        // The camera takes 1 second to return, longer than the bar's 0.3 seconds.
        LeanTween.move(Camera.main.gameObject, this.cameraOldPos, 1f).setEase(LeanTweenType.easeOutCubic);
    }

    private void onHeadHitAreaHandler(CUIBaseButton btn)
    {
        // Taps count toward the fall-down only when each lands within 1 second of the previous
        // one. Three quick taps trigger it, because the count is compared after incrementing and
        // the first tap leaves it at 0. A slow tap starts the count again.
        if (Time.time - this.lastHitHeadTime < 1f)
        {
            this.hasHitHeadCount++;
        }
        else
        {
            this.hasHitHeadCount = 0;
        }
        this.lastHitHeadTime = Time.time;
        if (this.hasHitHeadCount >= 3)
        {
            this.hasHitHeadCount = 0;
            this.lastHitHeadTime = 0f;
            // Mood below 0.5 picks the _1 variants of both the fall-down and the head-tap
            // animations.
            if (this.gameData.curMoodValue < 0.5f)
            {
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, ParkData.COMMON_TAP_FALL_DOWN_1);
            }
            else
            {
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, ParkData.COMMON_TAP_FALL_DOWN);
            }
            // After a fall-down the tap area hides itself until showParkHitHeadArea shows it
            // again.
            this.headHitArea.gameObject.SetActive(false);
        }
        else if (this.gameData.curMoodValue < 0.5f)
        {
            ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, ParkData.COMMON_TAP_HEAD_1);
        }
        else
        {
            ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, ParkData.COMMON_TAP_HEAD);
        }
    }

    private void onShowParkHitHeadAreaHandler(bool b)
    {
        // Directly shows or hides the head tap area, which onMoodBadHandler hides and the
        // fall-down also hides.
        this.headHitArea.gameObject.SetActive(b);
    }
}
