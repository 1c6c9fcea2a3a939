/*
 * Runs the inflatable tool: pump presses grow the bed and lift the character, game over bursts it,
 * and five pieces carried to the bin end the tool. It listens on ParkData signals only while
 * enabled. parkJumpBedBigger comes from ParkJumpFillPressControl and parkDragJumpPieces from
 * ParkJumpPiecesControl. Positions are captured at set times: charBasePos on enable, oldPosition
 * on gameStart and the bin's start in Awake.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using TabTale.Zenmenia;

public class ParkJumpControl : ParkToolBaseControl
{

    //bed
    public GameObject bed;

    //explosive
    public GameObject explosive;

    public Animator jumpAni;
    public Animator fillAni;
    public Animator piecesAni;
    public GameObject trush;
    public Transform shadow;
    
    //mainChar
    [Inject]
    public GamePlayerDressController dressController { get; set; }
    
    /// <summary>
    /// The character's world position when the tool was enabled; the lift formula scales its y.
    /// </summary>
    private Vector3 charBasePos;

    private Vector3 oldPosition;
    /// <summary>
    /// Counts the pieces delivered so far. It reaches 5 to finish the tool, then goes back to 0.
    /// </summary>
    private int clearCount;


    private Vector3 oldTrushPos;
    private Vector3 toTrushPos;

    protected override void Awake()
    {
        base.Awake();
        // The bin later appears 0.6 units to the right of this point and slides back here.
        oldTrushPos = trush.transform.position;
        toTrushPos = oldTrushPos;
        toTrushPos.x += 0.6f;
    }

    public override void gameStart()
    {
        base.gameStart();

        oldPosition = dressController.mCurCharacterTrans.localPosition;
        shadow.localScale = Vector3.zero;
        // The shadow grows from nothing to 0.1 over 1.4 s each round.
        LeanTween.scale(shadow.gameObject, new Vector3(0.1f, 0.1f, 0.1f), 1.4f);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        ParkData.Instance.parkJumpBedBigger.AddListener(onParkJumpBedBiggerHandler);
        ParkData.Instance.parkJumpGameOver.AddListener(onParkJumpGameOverHandler);
        ParkData.Instance.parkCanDragJumpPieces.AddListener(onParkCanDragJumpPiecesHandler);
        ParkData.Instance.parkDragJumpPieces.AddListener(onParkDragJumpPiecesHandler);

        charBasePos = dressController.mCurCharacterTrans.position;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ParkData.Instance.parkJumpBedBigger.RemoveListener(onParkJumpBedBiggerHandler);
        ParkData.Instance.parkJumpGameOver.RemoveListener(onParkJumpGameOverHandler);
        ParkData.Instance.parkCanDragJumpPieces.RemoveListener(onParkCanDragJumpPiecesHandler);
        ParkData.Instance.parkDragJumpPieces.RemoveListener(onParkDragJumpPiecesHandler);
    }

    private void onParkJumpBedBiggerHandler()
    {
        // Each pump adds 0.05 to every axis, starting from the scale the bed has at this moment.
        float scaleStep = 0.05f;
        var bedScale = bed.transform.localScale;
        bedScale.x += scaleStep;
        bedScale.y += scaleStep;
        bedScale.z += scaleStep;

        LeanTween.scale(bed, bedScale, 1f).setOnComplete(onBiggerEndHandler);
        var characterPos = dressController.mCurCharacterTrans.position;
        // For example, charBasePos.y 0.5, new bed y 1.05 and jumpTotalFillTimes 0 give 0.5 × 1.05
        // + 0.02 = 0.545.
        characterPos.y = charBasePos.y * bedScale.y + 0.02f * (ParkData.Instance.jumpTotalFillTimes + 1);
        LeanTween.move(dressController.mCurCharacterTrans.gameObject, characterPos, 1f);
    }

    private void onBiggerEndHandler()
    {
        ParkData.Instance.toggleParkWant.Dispatch(ParkToolType.Inflatable,false);
    }

    private void onParkJumpGameOverHandler()
    {
        // Returns the character to the local position stored in gameStart.
        LeanTween.moveLocal(dressController.mCurCharacterTrans.gameObject, oldPosition, 0.1f);
        ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.InflatableFill, ParkData.PARK_JUMP_PUMP_EXIT);

        explosive.gameObject.SetActive(true);
        if (!piecesAni.enabled)
        {
            piecesAni.enabled = true;
        }
        // Puts the bed back to scale one and zeroes the pump state before the pieces appear.
        reset();
        trush.gameObject.SetActive(true);
        trush.transform.position = toTrushPos;
        LeanTween.move(trush, oldTrushPos, 0.2f);
        ParkData.Instance.parkPlaySound.Dispatch("8.15");
        
    }

    private void onParkCanDragJumpPiecesHandler()
    {
      
        // The pieces animator is off while pieces can be tapped; game over turns it back on.
        piecesAni.enabled = false;
        ParkData.Instance.jumpPiecesCanGetup = true;

        //show guide
        if (ParkData.Instance.jumpPiecesGuide)
        {
            return;
        }

        var controls = FindObjectsOfType<ParkJumpPiecesControl>();
        var leng = controls.Length;
        for (var i = 0; i < leng; i++)
        {
            if (controls[i].index == 3)
            {
                var newV2 = ParkData.WorldToScenePoint(controls[i].transform.position);
                newV2.x += 30f;
                newV2.y -= 30f;
                ParkData.Instance.parkShowGuide.Dispatch(true, new[] {newV2, newV2}, false, false);
                ParkData.Instance.jumpPiecesGuide = true;
                break;
            }
        }
    }

    private void onParkDragJumpPiecesHandler()
    {

        clearCount++;
        // Five deliveries end the tool. parkToolsEnableDrag is sent only when an end callback is
        // set.
        if (clearCount >= 5)
        {

            explosive.gameObject.SetActive(false);
            trush.gameObject.SetActive(false);

            if (gameEndCallBack != null)
            {
                gameEndCallBack(ParkToolType.Inflatable);
                ParkData.Instance.parkToolsEnableDrag.Dispatch(true);
            }
            this.gameObject.SetActive(false);
            clearCount = 0;
        }

    }

    //重置
    private void reset()
    {
        bed.transform.localScale = Vector3.one;

        ParkData.Instance.hasShowJumpFill = false;
        ParkData.Instance.jumpInWant = false;
        ParkData.Instance.jumpFillOnceTimes = 0;
        ParkData.Instance.jumpTotalFillTimes = 0;
        ParkData.Instance.jumpPumpInPress = false;
        ParkData.Instance.hasGiveFill = false;
    }

}
