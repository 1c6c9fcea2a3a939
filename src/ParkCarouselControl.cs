/*
 * Runs the carousel mini-game, in which rightward swipes add spin. Each accepted swipe, up to
 * five, lowers a negative target speed. Update turns rotationTarget and orbits the character
 * around centerTrs at the current speed. After the fifth swipe the speed decays until it is slow,
 * and the spin continues until the character faces about 180 degrees. A five-second tween then
 * unwinds the yaw, restores the character's saved pose and reports the end through
 * gameEndCallBack. gameStart must run first, because it captures the center and the original pose,
 * and only it sets inGame.
 */
using System.Collections.Generic;
using UnityEngine;
using TabTale;
using TabTale.Zenmenia;

public class ParkCarouselControl : ParkToolBaseControl
{
    public Transform centerTrs;
    public Transform rotationTarget;
    public Animator ani;

    private Vector3 parkCarouselCenter;
    /// <summary>
    /// Degrees per second passed to Rotate; negative while spinning, 0 when idle.
    /// </summary>
    private float speed;
    private bool canDrag = true;
    private bool inGame;
    /// <summary>
    /// Speed added per accepted swipe: targetSpeed is dragTimes * -100, so -100 after one swipe and
    /// -500 after five.
    /// </summary>
    private float stepSpeed = -100;

    /// <summary>
    /// Set once the decayed speed is slow enough; Update then spins at a fixed speed until the
    /// character faces about 180 degrees.
    /// </summary>
    private bool lastC;
    /// <summary>
    /// Set while the closing tween runs; Update returns early so the tween alone moves the
    /// character.
    /// </summary>
    private bool lastHalfC;
    /// <summary>
    /// Previous tween value, so each tween callback applies only the change since the last call.
    /// </summary>
    private float half_r_y;
    private Vector2 startPos = Vector2.zero;

    /// <summary>
    /// Accepted swipes so far; gestures are ignored from five on, and reaching five starts the
    /// slowdown.
    /// </summary>
    private int dragTimes;
    private float targetSpeed;

    /// <summary>
    /// Seconds without a swipe before the want bubble and the hint are shown again.
    /// </summary>
    private float showPopNeedDelayTime = 5;
    private float currentCountDelayTime;
    private float delayTime;

    /// <summary>
    /// The dragTimes value at which dragging was last re-enabled, so one swipe is accepted per lap.
    /// </summary>
    private int lastTimes;

    private Vector3 oldRotation;

    private Vector3 oldPosition;

    #region engine inject

    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public GameMainController mainController { get; set; }

    [Inject]
    public DragGestureSignal dragGestureSignal { get; set; }

    [Inject]
    public GamePlayerDressController dressController { get; set; }
    #endregion

    /// <summary>
    /// Captures the orbit center and the character's local pose, which onLastHalfEnd restores. The
    /// Animator stays off while this script rotates things by hand, and reset turns it back on.
    /// targetSpeed is 0 after reset, so the first swipe starts the spin from a standstill.
    /// </summary>
    public override void gameStart()
    {
        base.gameStart();
        parkCarouselCenter = centerTrs.position;
        oldRotation = dressController.mCurCharacterTrans.localEulerAngles;
        oldPosition = dressController.mCurCharacterTrans.localPosition;
        inGame = true;
        ani.enabled = false;
        speed = targetSpeed;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        dragGestureSignal.AddListener(ProcessDragGesture);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        dragGestureSignal.RemoveListener(ProcessDragGesture);

        // Stops Update, so disabling the object freezes the ride mid-spin.
        inGame = false;
    }

    private void ProcessDragGesture(DragGesture pDragGesture)
    {
        if (inGame == false)
        {
            return;
        }

        if (dragTimes >= 5)
        {
            return;
        }

        if (canDrag == false)
        {
            return;
        }

        // Drags that begin over UI are not counted as swipes.
        if (mainController.IsUGUITouched == true)
        {
            return;
        }

        switch (pDragGesture.Phase)
        {
            case ContinuousGesturePhase.Started:
                startPos = pDragGesture.StartPosition;
                break;
            case ContinuousGesturePhase.Ended:
                // The swipe is measured from the Started position to the Ended position, so only
                // the net movement counts.
                checkDrag(pDragGesture.Position.x - startPos.x, pDragGesture.Position.y - startPos.y);
                break;
        }
    }

    /// <summary>
    /// Accepts only rightward swipes (_X &gt; 0) that are more horizontal than vertical. Atan2(_X,
    /// _y) measures from the vertical axis. For example, (100, 50) gives about 63 degrees and is
    /// accepted, and (50, 100) gives about 27 degrees and is rejected. Exactly horizontal swipes
    /// skip the Atan2 call and are accepted.
    /// </summary>
    private void checkDrag(float _X, float _y)
    {
        if (_X > 0)
        {
            bool isLegal = false;
            if (_y != 0)
            {
                // 在45度到135度之间算合法; 也就是会判定x大于y 
                var angle = Mathf.Atan2(_X, _y) * Mathf.Rad2Deg;
                if (angle > 45 && angle < 135)
                {
                    isLegal = true;
                }

            }
            else
            {
                isLegal = true;
            }
            if (isLegal)
            {
                // 转盘工具开始加速条件
                ParkData.Instance.toggleParkWant.Dispatch(ParkToolType.Carousel, false);
                ParkData.Instance.parkShowDirNotice.Dispatch(false, 1);
                // Further swipes are blocked until Update sees the character pass the start of its
                // lap.
                canDrag = false;
                // Restarts the five-second idle timer that shows the hint.
                currentCountDelayTime = 0;
                dragTimes++;

                targetSpeed = dragTimes * stepSpeed;
                //play aniamtion or sound
                if (dragTimes == 1)
                {
                    ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, ParkData.PARK_CAROUSEL_4_1);
                    // The looping sound starts on the first swipe and is stopped in onLastHalfEnd.
                    soundManager.PlaySound(new List<string>() { "8.05" }, TabTale.SoundLayer.Main, true);
                }
                // Update grows speed by multiplying it, which cannot move it away from zero, so a
                // small negative seed is needed. At 1.08 per frame it takes about 60 frames to
                // reach -100.
                if(speed == 0)
                {
                    speed = -1;
                }
            }
        }
    }

    #region 回归转向

    /// <summary>
    /// Rotates the target and orbits the character by the change in the tween value. Over the whole
    /// tween this totals minus the starting yaw, so the character swings back toward yaw 0.
    /// </summary>
    private void lastHalfUpdateHandler(float value)
    {
        var temp = value - half_r_y;
        // 调整角色朝向，关联性旋转摄像机
        rotationTarget.Rotate(Vector3.left, temp);
        dressController.mCurCharacterTrans.RotateAround(parkCarouselCenter, Vector3.up, temp);
        half_r_y = value;
    }

    private void onLastHalfEnd()
    {
        soundManager.StopSound(new List<string>() { "8.05" }, TabTale.SoundLayer.Main);
        // reset clears inGame and re-enables the Animator before the pose is restored and the
        // rising and body animations are dispatched.
        reset();
        dressController.mCurCharacterTrans.localEulerAngles = oldRotation;
        dressController.mCurCharacterTrans.localPosition = oldPosition;
        ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Carousel, ParkData.PARK_CAROUSEL_RISING);
        ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, ParkData.PARK_CAROUSEL_8_3);

        if (gameEndCallBack != null)
        {
            gameEndCallBack(getToolType());
        }
    }
    #endregion

    private void Update()
    {
        if (inGame == true)
        {
            if (lastHalfC == true)
            {
                return;
            }
            if (lastC == true)
            {
                // 能量已经耗尽了
                rotationTarget.Rotate(Vector3.left, Time.deltaTime * speed);
                dressController.mCurCharacterTrans.RotateAround(parkCarouselCenter, Vector3.up, Time.deltaTime * speed);
                var y_value = dressController.mCurCharacterTrans.rotation.eulerAngles.y;
                // Tests the character's world yaw, which lies in 0 to 360. The closing tween
                // starts only within 10 degrees of 180, so the ride always ends from the same
                // side.
                if (Mathf.Abs(y_value - 180) <= 10)
                {
                    lastHalfC = true;
                    half_r_y = y_value;
                    // The tween runs from the current yaw down to 0 over 5 seconds with ease-out,
                    // so the carousel slows to a stop.
                    LeanTween.value(gameObject, lastHalfUpdateHandler, y_value, 0, 5.0f).setEase(LeanTweenType.easeOutQuad).setOnComplete(onLastHalfEnd);
                }
                return;
            }
            rotationTarget.Rotate(Vector3.left, Time.deltaTime * speed);
            var y_current = dressController.mCurCharacterTrans.rotation.eulerAngles.y;
            // eulerAngles.y is never negative, so this opens dragging again only when the yaw is
            // between 0 and 10 degrees, and only once per new swipe count.
            if (canDrag == false && lastTimes != dragTimes && Mathf.Abs(y_current) <= 10)
            {
                lastTimes = dragTimes;
                canDrag = true;
            }

            dressController.mCurCharacterTrans.RotateAround(parkCarouselCenter, Vector3.up, Time.deltaTime * speed);
            // While under five swipes, speed is multiplied each frame (faster after the first
            // swipe) and clamped to targetSpeed. Both values are negative, so the "<=" test caps
            // the magnitude.
            if (dragTimes < 5)
            {
                // 能量还没有消耗完, 不断加速
                if (dragTimes == 1)
                {
                    speed *= 1.08f;
                }
                else
                {
                    speed *= 1.05f;
                }
                if (speed <= targetSpeed)
                {
                    speed = targetSpeed;
                }

                currentCountDelayTime += Time.deltaTime;
                // Every five seconds without an accepted swipe, the want bubble is shown again.
                // The direction hint is shown only while carouselNoticeTimes, which
                // ParkDirNoticeControl raises each time it appears, is below 2.
                if (currentCountDelayTime >= showPopNeedDelayTime)
                {
                    currentCountDelayTime = 0;
                    ParkData.Instance.toggleParkWant.Dispatch(ParkToolType.Carousel, true);
                    if (speed != 0)
                    {
                        ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, ParkData.PARK_CAROUSEL_4_3);
                    }
                    if (ParkData.Instance.carouselNoticeTimes < 2)
                    {
                        ParkData.Instance.parkShowDirNotice.Dispatch(true, 0);
                    }
                }
            }
            else
            {
                // 能量消耗光了, 减速回转
                delayTime += Time.deltaTime;
                if (delayTime >= 1)
                {
                    ParkData.Instance.carouselCanYun = true;
                    // A 1% decay per frame. At about 60 fps the step drops below 1.5 degrees near
                    // a speed of -90, which from -500 takes about 170 frames.
                    speed *= 0.99f;
                    if (Time.deltaTime * speed > -1.5f)
                    {
                        lastC = true;
                    }
                }

            }
        }
    }

    /// <summary>
    /// Returns every ride field to its idle value and stops Update, ready for another gameStart.
    /// </summary>
    private void reset()
    {
        dragTimes = 0;
        lastTimes = 0;
        speed = 0;
        inGame = false;
        ani.enabled = true;
        this.canDrag = true;
        this.lastC = false;
        lastHalfC = false;
        targetSpeed = 0;
        delayTime = 0;
        speed = targetSpeed;
    }
}
