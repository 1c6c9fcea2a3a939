/*
 * Runs the swing mini-game. Leftward drags pump a swing whose yaw angle is kept in speed, and a
 * chain of tweens moves that angle from side to side. A drag either starts a resting swing or
 * marks dragAgain, and the next right-bound half swing then adds 20 degrees of amplitude, capped
 * at 179; without drags the amplitude shrinks slightly. A half swing ending exactly at 179 counts
 * as reaching the top, and on the third time the fly-away animation plays. Update applies speed to
 * the seat, the character and the shadow each frame and shows prompts after 5 idle seconds, and
 * the back signal resets everything and reports the tool's end.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using TabTale.Zenmenia;

public class ParkSwingControl : ParkToolBaseControl
{
    [Inject]
    public GameMainController mainController { get; set; }

    [Inject]
    public DragGestureSignal dragGestureSignal { get; set; }

    [Inject]
    public GamePlayerDressController dressController { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    public Transform centerTrs;
    public Transform rotationTarget;
    public Animator ani;

    private Vector3 swingCenter;
    /// <summary>
    /// Current swing angle in degrees, positive on one side and negative on the other; Update, the
    /// tweens and the drag logic all read or write it.
    /// </summary>
    private float speed;

    private Vector2 startPos = Vector2.zero;
    private bool inGame;
    /// <summary>
    /// Direction of the half swing in progress, flipped at the start of each onceRunCompleteHandler
    /// call: 1 swings toward positive angles, -1 toward negative ones.
    /// </summary>
    private int dir = 1;
    /// <summary>
    /// Set on the third top reach; it stops drags, half-swing chaining and the character's
    /// rotation.
    /// </summary>
    private bool hasFly;

    private float targetSpeed;
    /// <summary>
    /// Degrees added to the amplitude by one pumped half swing.
    /// </summary>
    private int addSpeed = 20;

    private Vector3 oldPosition;
    /// <summary>
    /// The angle as of the previous frame, so Update can turn the character by the change alone.
    /// </summary>
    private float oldSpeed;

    /// <summary>
    /// Set by an accepted drag and consumed by the next right-bound half swing, which then adds
    /// addSpeed.
    /// </summary>
    private bool dragAgain;

    /// <summary>
    /// True from the first top reach until reset; after that, drags are ignored and the amplitude
    /// no longer changes.
    /// </summary>
    private bool reachedTop;
    private int reachedTopTimes;


    /// <summary>
    /// Idle time after the last accepted drag before the want bubble and notices show.
    /// </summary>
    private float showPopNeedDelayTime = 5f;
    private float currentCountDelayTime;
    /// <summary>
    /// Extra degrees, eased from 0 to moreToSpeed, that callOnUpdateHandler adds to the half swing
    /// in progress.
    /// </summary>
    private float moreSpeed;
    /// <summary>
    /// Length of one half swing in seconds; it drops to 0.8 once the top is reached.
    /// </summary>
    private float onceRunTime = 1f;

    private Vector3 offV3 = new Vector3(0f, 40f, 0f);

    /// <summary>
    /// Limits the moreSpeed boost to once per right-bound half swing; it is cleared when a
    /// left-bound one starts.
    /// </summary>
    private bool dir_once;

    private float moreToSpeed = 10f;//用于缓动的效果

    private TabTale.Zenmenia.GamePlayerShadowController shadow;

    /// <summary>
    /// Sets both the swing and the character to the same fixed local rotation, offV3.
    /// </summary>
    public void rotationOff()
    {
        this.transform.localEulerAngles = offV3;
        dressController.mCurCharacterTrans.localEulerAngles = offV3;
    }

    public override void gameStart()
    {
        base.gameStart();

        swingCenter = centerTrs.position;
        // Saved so nextFrame can put the character back after the ride.
        oldPosition = dressController.mCurCharacterTrans.localPosition;
        inGame = true;
        speed = targetSpeed;

        shadow = GameObject.FindObjectOfType<TabTale.Zenmenia.GamePlayerShadowController>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        dragGestureSignal.AddListener(ProcessDragGesture);
        ParkData.Instance.parkSwingBabyBack.AddListener(onParkSwingBabyBackHandler);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        dragGestureSignal.RemoveListener(ProcessDragGesture);
        ParkData.Instance.parkSwingBabyBack.RemoveListener(onParkSwingBabyBackHandler);

        if (shadow != null)
        {
            shadow.getShadowTrans().localScale = shadow.scale;
        }

        inGame = false;
    }

    private void ProcessDragGesture(DragGesture pDragGesture)
    {
        if (!inGame)
        {
            return;
        }

        // Once the top is reached or the rider has flown, the swing runs on its own, so drags are
        // dropped.
        if (reachedTop)
        {
            return;
        }

        if (hasFly)
        {
            return;
        }

        if (mainController.IsUGUITouched)
        {
            return;
        }

        switch (pDragGesture.Phase)
        {
            case ContinuousGesturePhase.Started:
            {
                startPos = pDragGesture.StartPosition;

                break;
            }
            case ContinuousGesturePhase.Ended:
            {
                // Only the start-to-end offset of a finished drag matters.
                checkDrag(pDragGesture.Position.x - startPos.x, pDragGesture.Position.y - startPos.y);
                break;
            }
        }
    }

    private void checkDrag(float _X, float _y)
    {
        if (_X < 0)//drag left
        {
            bool drag = false;
            if (_y != 0)
            {
                // Atan2(x, y) measures from the +y axis, so with x < 0 the angle lies in (-180,
                // 0), and (-135, -45) keeps drags within 45 degrees of horizontal. Example: x =
                // -100, y = 20 gives about -79 degrees and counts; x = -20, y = 100 gives about
                // -11 and is rejected.
                float a = Mathf.Atan2(_X, _y) * Mathf.Rad2Deg;
                if (a < -45f && a > -135f)
                {
                    drag = true;
                }
            }
            else
            {
                drag = true;
            }

            if (drag)
            {

                ParkData.Instance.toggleParkWant.Dispatch(ParkToolType.Swing, false);
                ParkData.Instance.parkShowDirNotice.Dispatch(false, 1);

                // The Animator is off while the script drives the swing; it is turned back on for
                // the fly-away and rest animations.
                if (ani.enabled)
                {
                    ani.enabled = false;
                }

                dragAgain = true;

                // An accepted drag restarts the idle countdown kept in Update.
                currentCountDelayTime = 0;

                // During a right-bound half swing the boost runs once: moreSpeed eases from 0 to
                // 10 over 0.2 s, keyed on rotationTarget's GameObject so it is separate from the
                // swing tween keyed on this object.
                if (dir > 0 && !dir_once && !reachedTop)
                {
                    LeanTween.cancel(rotationTarget.gameObject);

                    moreSpeed = 0f;
                    LeanTween.value(rotationTarget.gameObject, callOnMoreSpeedUpdateHandler, 0f, moreToSpeed, 0.2f).setEase(LeanTweenType.easeInOutSine);
                    dir_once = true;
                }

                // A swing at rest is started with a 0.6 s half swing from 1 to 15 degrees;
                // dragAgain is cleared so this drag does not also pump the following half swing.
                if (speed == 0)
                {
                    dragAgain = false;

                    speed = 1;
                    ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, ParkData.PARK_BABY_SWING_IDLE_2_1);

                    LeanTween.value(this.gameObject, callOnUpdateHandler, 1, 15f, 0.6f).setEase(LeanTweenType.easeInOutSine).setOnComplete(onceRunCompleteHandler).setOnCompleteParam(dir);
                }
            }
        }
    }

    private void callOnMoreSpeedUpdateHandler(float value)
    {
        moreSpeed = value;
    }

    private void callOnUpdateHandler(float value)
    {
        // Tween values get the boost added, except exactly 179, so a half swing that ends at the
        // top lands on 179 and the exact test below can match.
        if (value != 179)
        {
            speed = value + moreSpeed;
        }
        else
        {
            speed = value;
        }

        // Exact equality: only a tween whose end value is 179, from the clamp in
        // onceRunCompleteHandler or a swing after the top, gets here.
        if (speed == 179)
        {

            reachedTopTimes++;

            // The first top sets reachedTop; the swing then runs from -179 to 179 twice more on
            // its own, and the third arrival at 179 triggers the fly-away.
            if (reachedTopTimes == 3)
            {
                hasFly = true;

                ParkData.Instance.parkPlaySound.Dispatch("2.74");

                LeanTween.cancel(this.gameObject);

                if (!ani.enabled)
                {
                    ani.enabled = true;
                }
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Swing, ParkData.PARK_SWING_AWAY);//away
            }
            else
            {
                // The running tween is cancelled and the next half swing is chained directly from
                // -179, with the shorter 0.8 s duration.
                reachedTop = true;

                speed = speed * -1f;

                LeanTween.cancel(this.gameObject);

                onceRunTime = 0.8f;

                onceRunCompleteHandler(-1);
            }
        }
    }

    /// <summary>
    /// Runs at the end of each half swing to start the next one: it flips dir and tweens speed to
    /// the mirrored angle, adjusted on right-bound swings.
    /// </summary>
    private void onceRunCompleteHandler(object dirParam)
    {
        if (hasFly)
        {
            return;
        }


        // Creak sound by amplitude: none under 30 degrees, one clip from 30 to under 60, and
        // another from 60 up.
        if (Mathf.Abs(speed) < 30f)
        {

        }
        else if (Mathf.Abs(speed) < 60f)
        {
            ParkData.Instance.parkPlaySound.Dispatch("8.02_1");
        }
        else
        {
            ParkData.Instance.parkPlaySound.Dispatch("8.02");
        }

        dir = dir * -1;

        // Left-bound half swings never change the amplitude and drop any boost left over.
        if (dir == -1)//move to left
        {
            dir_once = false;

            LeanTween.cancel(rotationTarget.gameObject);

            moreSpeed = 0f;

            LeanTween.value(this.gameObject, callOnUpdateHandler, speed, speed * -1, onceRunTime).setEase(LeanTweenType.easeInOutSine).setOnComplete(onceRunCompleteHandler).setOnCompleteParam(dir);
        }

        if (dir == 1)//move to right
        {

            // An angle of exactly 0 here means the swing has died down: the Animator is turned
            // back on, the want animations play, and no further half swing is chained.
            if (speed == 0)
            {

                if (!ani.enabled)
                {
                    ani.enabled = true;
                }
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, ParkData.PARK_WANT_SWING);
                ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Swing, ParkData.PARK_WANT_SWING_SWING);
            }
            else//shake
            {
                float valueAdd = 0;
                if (!reachedTop)
                {
                    // valueAdd changes the amplitude: a pending drag adds 20, otherwise it shrinks
                    // by 0.5. Example: speed -40 gives a target of 60 with a drag and 39.5
                    // without.
                    if (dragAgain)
                    {
                        valueAdd = addSpeed;

                        LeanTween.cancel(rotationTarget.gameObject);

                        moreSpeed = 0f;

                        // Cap at 179: from speed -170 the target would be 190, so valueAdd becomes
                        // 9 and the target is exactly 179.
                        if (speed * -1f + valueAdd > 179f)
                        {
                            valueAdd = 179f - speed * -1f;
                        }


                        dragAgain = false;
                    }
                    else
                    {
                        valueAdd = -0.5f;
                    }
                }

                // At the top valueAdd stays 0, so the swing keeps running between -179 and 179.
                LeanTween.value(this.gameObject, callOnUpdateHandler, speed, speed * -1f + valueAdd, onceRunTime).setEase(LeanTweenType.easeInOutSine).setOnComplete(onceRunCompleteHandler).setOnCompleteParam(dir);
            }
        }
    }

    void Update()
    {
        if (inGame)
        {
            //刷新影子
            Vector3 temp = shadow.scale;
            // The shadow shrinks as the angle grows: full size at 0, half at 90, and 1/180 at 179.
            // This needs shadow, found in gameStart.
            temp = temp * (180f - Mathf.Abs(speed)) / 180f;
            shadow.getShadowTrans().localScale = temp;

            //刷新角色
            float deltaAngle = speed - oldSpeed;
            // The seat is set to the absolute angle, while the character turns by the per-frame
            // change around the swing's centre and up axis, so the two move together.
            rotationTarget.localEulerAngles = new Vector3(0f, speed, 0f);
            oldSpeed = speed;
            if (!hasFly)
            {
                dressController.mCurCharacterTrans.RotateAround(swingCenter, centerTrs.up, deltaAngle);

                currentCountDelayTime += Time.deltaTime;
                // Every 5 seconds without an accepted drag the want bubble shows. The body
                // animation plays only while speed is positive, and the direction hint shows only
                // while swingNoticeTimes is below 2.
                if (!reachedTop && currentCountDelayTime >= showPopNeedDelayTime)
                {
                    currentCountDelayTime = 0;
                    ParkData.Instance.toggleParkWant.Dispatch(ParkToolType.Swing, true);
                    if (speed > 0)
                    {
                        ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, ParkData.PARK_SWING_3);
                    }

                    if (ParkData.Instance.swingNoticeTimes < 2)
                    {
                        ParkData.Instance.parkShowDirNotice.Dispatch(true, 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Restores the fields a fresh ride starts from and turns the Animator back on.
    /// </summary>
    private void reset()
    {
        inGame = false;
        ani.enabled = true;
        hasFly = false;
        dragAgain = false;
        reachedTop = false;
        dir_once = false;

        speed = 0f;
        oldSpeed = 0f;

        currentCountDelayTime = 0;
        reachedTopTimes = 0;

        onceRunTime = 1f;
    }

    private void onParkSwingBabyBackHandler()
    {
        reset();

        if (gameEndCallBack != null)
        {
            gameEndCallBack(getToolType());
        }

        // The character's position and the shadow are restored at the end of the frame, after the
        // callback has run.
        StartCoroutine(nextFrame());
    }

    IEnumerator nextFrame()
    {
        yield return new WaitForEndOfFrame();

        dressController.mCurCharacterTrans.localPosition = oldPosition;
        dressController.mCurCharacterTrans.localEulerAngles = Vector3.zero;

        shadow.getShadowTrans().localScale = shadow.scale;
    }
}
