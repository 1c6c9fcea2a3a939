/*
 * Moves a computer-controlled racer forward along its local z axis each frame. It keeps the racer
 * on the ground or on a bridge, hops it over bananas and handrails, and eases its speed toward a
 * maximum. init must run first to set the maximum and fetch the rider and bicycle animators.
 * startRace then switches to the play state, so Update calls SetAITransform, which moves, grounds,
 * looks ahead and finally calls setSpeed. Trigger contacts report Player hits through
 * onTriggerPuppy and switch to the finished state at the finish object, where a tween brakes the
 * racer to a stop.
 */
using System;
using System.Collections;
using UnityEngine;
using TabTale;

public class GameRaceAIPlayerController : GameView
{
    /// <summary>
    /// Height above the ground, or above a bridge hit point, at which SetAITransform keeps the
    /// racer.
    /// </summary>
    private const float Init_PosY = 0.01f;
    /// <summary>
    /// Starting value of mRealSpeed, and the value mCurSpeed drops to in AITriggerPuppy.
    /// </summary>
    private const float Min_Speed = 0.1f;
    /// <summary>
    /// Starting value of mCurSpeed, the target that mRealSpeed eases toward.
    /// </summary>
    private const float Init_Speed = 1.5f;
    /// <summary>
    /// Raised with this controller when a collider tagged Player enters this trigger; nothing
    /// happens if no handler is subscribed.
    /// </summary>
    public Action<GameRaceAIPlayerController> onTriggerPuppy;

    private GameObject mAIPlayer;
    private float mMaxSpeed;
    /// <summary>
    /// Set for the 0.5 s of Jump so the look-ahead check cannot start an overlapping jump.
    /// </summary>
    private bool isJump;
    private enum AiAnimType
    {
        Idle,Run,TurnRight,TurnLeft,CrashBanana,Accelerate,Barricade,Finish
    }
    /// <summary>
    /// Starts at AIStatus_None, the enum default, so Update does nothing until startRace.
    /// </summary>
    private AIStatus mCurStatus;
    private enum AIStatus
    {
        AIStatus_None,
        AIStatus_Play,
        AIStatus_Finished,
    }

    public Animator mAiPlayerAnimator;
    private Animator mAiBicycleAnimator;
    private float mCurSpeed = Init_Speed;
    private float mRealSpeed = Min_Speed;
    /// <summary>
    /// While WaitBunny holds this set, setSpeed skips its easing, so the speeds stay where
    /// AITriggerPuppy put them.
    /// </summary>
    private bool mLimitSpeed;

    public float RealSpeed
    {
        get { return mRealSpeed; }
    }

    public float CurSpeed
    {
        get { return mCurSpeed; }
    }

    [Inject]
    public TabTale.Zenmenia.GameData m_GameData { get; set; }

    void Update()
    {
        // While the guide is showing, all movement is paused, including the coast after the
        // finish.
        if (m_GameData.needGuide) {
            return;
        }
        switch (mCurStatus)
        {
            case AIStatus.AIStatus_Play:

                SetAITransform();

                break;
            case AIStatus.AIStatus_Finished:

                // After the finish only forward motion remains, with no grounding, jumps or
                // easing, so the braking tween alone decides the speed.
                this.transform.localPosition += new Vector3(0, 0, mRealSpeed * Time.deltaTime);

                break;
        }
    }

    public void onPlayerTrigger()
    {
        if (mCurStatus == AIStatus.AIStatus_Finished)
        {
            // The speed jumps to 3 and is tweened to 0 over 0.5 s; this only applies once the
            // racer has finished.
            mRealSpeed = 3;
            LeanTween.value(gameObject, (pValue) => CollideSpeedDown(pValue), mRealSpeed, 0f, 0.5f);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            if (onTriggerPuppy != null)
            {
                onTriggerPuppy(this);
            }
        }
        else if (other.name == "race_wayfinal_001")
        {
            // Reaching the object named race_wayfinal_001 makes Update switch to coasting, and
            // GameOverEffect brakes the racer.
            mCurStatus = AIStatus.AIStatus_Finished;
            StartCoroutine(GameOverEffect());
        }
    }

    IEnumerator GameOverEffect()
    {
        // Random.Range with floats includes both ends, so braking lasts from 1.2 to 1.5 s.
        var time = UnityEngine.Random.Range(1.2f, 1.5f);
        LeanTween.value(gameObject, (pValue) => CollideSpeedDown(pValue), mRealSpeed, 0f, time);
        yield return new WaitForSeconds(time);
    }

    /// <summary>
    /// 碰到障碍物减速
    /// </summary>
    private void CollideSpeedDown(float pValue)
    {
        // Once mRealSpeed reaches 0, later tween values are ignored, so a tween that starts from 0
        // leaves the racer stopped.
        if (mRealSpeed > 0)
        {
            mRealSpeed = pValue;
        }
    }

    public void startRace()
    {
        playAni(AiAnimType.Run);
        mCurStatus = AIStatus.AIStatus_Play;
    }

    public void reset()
    {
        // Only local z is zeroed; x, y, status and speeds are kept.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
    }

    public void endRace()
    {
        // With status None, Update skips both movement branches.
        mCurStatus = AIStatus.AIStatus_None;
    }

    public GameObject AIPlayer
    {
        get { return mAIPlayer; }
    }

    public void init(
        GameObject pAIPlayer,
        GameObject pBicycle,
        float pInitMaxSpeed
        )
    {
        mMaxSpeed = pInitMaxSpeed;

        mAIPlayer = pAIPlayer;

        // GetComponentInChildren also searches this object itself and takes the first Animator it
        // finds.
        mAiPlayerAnimator = this.gameObject.GetComponentInChildren<Animator>();
        mAiBicycleAnimator = pBicycle.GetComponentInChildren<Animator>();

        // Idle has no case in playAni, so this call leaves both animators unchanged.
        playAni(AiAnimType.Idle);
        mCurStatus = AIStatus.AIStatus_None;

    }

    public void initDress(Vector4 pQOffset)
    {
        // Each renderer's materials are rebuilt on the curved shaders, keeping only the main
        // texture; renderers whose name contains Speed_line_00 keep their own.
        var lRenders = gameObject.GetComponentsInChildren<Renderer>();
        var lShaderCurved = Shader.Find("Custom/Curved");
        var lShaderCurvedOp = Shader.Find("Custom/Curved_Opaque");
        foreach (var item in lRenders)
        {
            if (item.name.Contains("Speed_line_00"))
            {
                continue;
            }
            Material[] newMaterials = new Material[item.materials.Length];
            for (int i = 0; i < item.materials.Length; ++i)
            {
                Material lNewMaterial = null;
                if (item.gameObject.name == "head")
                {
                    lNewMaterial = new Material(lShaderCurvedOp);
                }
                else
                {
                    lNewMaterial = new Material(lShaderCurved);
                }
                lNewMaterial.mainTexture = item.materials[i].mainTexture;
                if (item.gameObject.name == "doll_yinying(Clone)")
                {
                    lNewMaterial.SetFloat("_Brightness", 0.4f);
                    lNewMaterial.SetFloat("_Dist", 10f);
                }
                else
                {
                    lNewMaterial.SetFloat("_Brightness", 5f);
                    lNewMaterial.SetFloat("_Dist", 10f);
                }
                lNewMaterial.SetVector("_QOffset", pQOffset);
                newMaterials[i] = lNewMaterial;

                // Every new material is added to the shared list in m_GameData, so each call adds
                // more entries.
                m_GameData.needChangeWithTimeList.Add(lNewMaterial);
            }
            // The whole array is assigned because writing into an element of the materials array
            // does not change the renderer.
            item.materials = newMaterials;
        }
    }

    /// <summary>
    /// Clamps to mMaxSpeed, otherwise eases mCurSpeed toward max and mRealSpeed toward mCurSpeed at
    /// rate deltaTime*4; at 60 fps that closes about 6.7% of the gap per frame. Frozen while
    /// mLimitSpeed is set.
    /// </summary>
    private void setSpeed()
    {
        // Above the maximum the speed is clamped, and no easing happens that frame. For example,
        // with max 10, mCurSpeed 1.5 and dt 1/60, t is about 0.067, so mCurSpeed becomes about
        // 2.07.
        if (mRealSpeed > mMaxSpeed)
        {
            mRealSpeed = mMaxSpeed;
        }
        else
        {
            if (!mLimitSpeed)
            {
                mCurSpeed = Mathf.Lerp(mCurSpeed, mMaxSpeed, Time.deltaTime * 4f);
                mRealSpeed = Mathf.Lerp(mRealSpeed, mCurSpeed, Time.deltaTime * 4f);
            }
        }
    }
    
    /// <summary>
    /// 检测落地
    /// </summary>
    void SetAITransform()
    {
        this.transform.localPosition += new Vector3(0, 0, mRealSpeed * Time.deltaTime);

        RaycastHit lHit;
        // A vertical segment runs from y 80 down to -80 at the player's x and z, and the first
        // Obstacle-layer hit from above is used.
        var lRaycastFromPos = new Vector3(mAIPlayer.transform.position.x, 80, mAIPlayer.transform.position.z);
        var lRaycastToPos = new Vector3(mAIPlayer.transform.position.x, -80, mAIPlayer.transform.position.z);
        if (Physics.Linecast(lRaycastFromPos, lRaycastToPos, out lHit, 1 << LayerMask.NameToLayer("Obstacle")))
        {
            // Assumes the collider hit on the Obstacle layer carries GameRaceObstacle.
            var lId = lHit.transform.GetComponent<GameRaceObstacle>().mObstacleId;

            if (lId == GameObstacleId.Bridge)
            {
                // Only a bridge lifts the racer to its surface; any other obstacle, or none,
                // leaves it at Init_PosY.
                transform.localPosition = new Vector3(transform.localPosition.x, lHit.point.y + Init_PosY, transform.localPosition.z);
            }
            else
            {
                transform.localPosition = new Vector3(transform.localPosition.x, Init_PosY, transform.localPosition.z);
            }
        }
        else
        {
            transform.localPosition = new Vector3(transform.localPosition.x, Init_PosY, transform.localPosition.z);
        }


        //ai自动跳过banana
        lRaycastFromPos = new Vector3(mAIPlayer.transform.position.x, mAIPlayer.transform.position.y, mAIPlayer.transform.position.z);
        // Looks 3 units ahead along world z at the player's current height.
        lRaycastToPos = new Vector3(mAIPlayer.transform.position.x, 
            mAIPlayer.transform.position.y, mAIPlayer.transform.position.z + 3);
        if (!isJump && Physics.Linecast(lRaycastFromPos, lRaycastToPos, out lHit, 1 << LayerMask.NameToLayer("Obstacle")))
        {          
                var lId = lHit.transform.GetComponent<GameRaceObstacle>().mObstacleId;
                if (lId == GameObstacleId.Banana||lId==GameObstacleId.Handrail)
                {
                    StartCoroutine(Jump());
                }           
        }

        // Speed is updated after moving, so this frame's move used last frame's speed.
        setSpeed();
    }

    IEnumerator Jump()
    {
        isJump = true;
        // Rises 0.6 in 0.25 s and lands in another 0.25 s; the waits match the tween lengths, so
        // isJump clears as the hop ends.
        LeanTween.moveLocalY(AIPlayer.gameObject, 0.6f, 0.25f).setEase(LeanTweenType.easeOutSine);
        yield return new WaitForSeconds(0.25f);
        LeanTween.moveLocalY(AIPlayer.gameObject, 0f, 0.25f).setEase(LeanTweenType.easeInSine);
        yield return new WaitForSeconds(0.25f);
        isJump = false;
    }

    IEnumerator WaitBunny()
    {
        mLimitSpeed = true;
        yield return new WaitForSeconds(0.3f);
        mLimitSpeed = false;
    }

    public void AITriggerPuppy(float pSpeed)
    {
        // Halts the racer. WaitBunny then freezes easing for 0.3 s, after which mCurSpeed climbs
        // from 0.1 and mRealSpeed from 0 toward the maximum.
        mCurSpeed = Min_Speed;
        mRealSpeed = 0;
        StartCoroutine(WaitBunny());
    }

    private void playAni(AiAnimType pAnimType)
    {
        switch (pAnimType)
        {
            case AiAnimType.Run:
                // Both animators restart the named state on layer 0 from time 0, since the rider
                // and bicycle clips share names.
                mAiPlayerAnimator.Play("race_startrun", 0, 0);
                mAiBicycleAnimator.Play("race_startrun", 0, 0);
                break;
            case AiAnimType.TurnLeft:
                mAiPlayerAnimator.Play("race_turnleft", 0, 0);
                mAiBicycleAnimator.Play("race_turnleft", 0, 0);
                break;
            case AiAnimType.TurnRight:
                mAiPlayerAnimator.Play("race_turnright", 0, 0);
                mAiBicycleAnimator.Play("race_turnright", 0, 0);
                break;
            case AiAnimType.CrashBanana:
                mAiPlayerAnimator.Play("race_crash_banana_skin", 0, 0);
                mAiBicycleAnimator.Play("race_crash_banana_skin", 0, 0);
                break;
            case AiAnimType.Barricade:
                mAiPlayerAnimator.Play("race_barricade", 0, 0);
                mAiBicycleAnimator.Play("race_barricade", 0, 0);
                break;
            case AiAnimType.Accelerate:
                mAiPlayerAnimator.Play("race_accelerate", 0, 0);
                mAiBicycleAnimator.Play("race_accelerate", 0, 0);
                break;
            case AiAnimType.Finish:
                mAiPlayerAnimator.Play("race_finish", 0, 0);
                mAiBicycleAnimator.Play("race_finish", 0, 0);
                break;
        }
    }
}
