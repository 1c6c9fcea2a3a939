/*
 * Runs a banana-feeding mini game as a popup over a 3D model that its own camera renders into a
 * sub-rectangle of the UI. Downward swipes, or clicks during peeling, step through four peel
 * clips. A coroutine then swaps to a second model part, moves the camera and enables six slice
 * clips on a third part. After that, shape items arrive as signals through the shared game data
 * and swap in shape models. foodStatus decides which input counts, and the swipe listener is off
 * during each scripted transition. Closing reports Banana only after a shape animation has
 * finished.
 */
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using System.Collections;
using System.Collections.Generic;

public class FeedBananaPopupView : GameView
{
    #region globle var

    /// <summary>
    /// Size of the model viewport in canvas units; InitModelCameraViewportRect divides it by the
    /// canvas size to get the camera's normalized rect.
    /// </summary>
    private Vector2 viewRectSize = new Vector2(742, 538);

    /// <summary>
    /// Current stage: swipes are accepted only in Peel or UseKnife, and the idle hint picks its
    /// path from this value.
    /// </summary>
    private FoodStatus foodStatus = FoodStatus.None;

    public GameObject scaleParent;

    public GameObject modelParent;

    public GameObject clickModelButton;

    /// <summary>
    /// Seconds without an accepted swipe before the idle hint hand appears.
    /// </summary>
    public float unhandleTime = 5f;

    [Inject]
    public GameCommonNameButtonSignal nameButtonSignal { get; set; }

    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public SwipeGestureSignal swipeGestureSignal { get; set; }

    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    private Camera modelCamera;

    public Animation firstPartModelAnim;
    public Animation secondPartModelAnim;
    public Animation thirdPartModelAnim;

    /// <summary>
    /// Indexed by the shape item index carried by the use-shape signals; StartMakeShapeModel leaves
    /// exactly one of them active.
    /// </summary>
    public Animation[] shapeModelAnims;

    public Animation flyIntoAnim;
    /// <summary>
    /// Same indexing as shapeModelAnims, so curShapeIndex picks the matching fly-away animation for
    /// the shape being replaced.
    /// </summary>
    public Animation[] shapeFlyAwayAnims;

    /// <summary>
    /// The first BeginUseShapeModel call skips the fly-away branch, whatever curShapeIndex holds.
    /// </summary>
    private bool firstUseShapeItem = true;

    /// <summary>
    /// Its position, expressed in bottomLeftAnchor's local space, is taken as the centre of the
    /// model viewport.
    /// </summary>
    public GameObject viewRectPointTrans;

    public GameObject bottomLeftAnchor;

    /// <summary>
    /// Set once a shape animation completes; it picks the food type reported on close and keeps the
    /// complete signal to a single dispatch.
    /// </summary>
    private bool miniGameFinished = false;
    /// <summary>
    /// True ends every running hint wait at its next frame; it is set on close, when a hint shows
    /// and at the start and end of each stage transition.
    /// </summary>
    private bool handledTool = false;
    // When the idle hint is due; each start of the wait moves it for every running copy.
    private float tipTimeCount;
    /// <summary>
    /// Selects peel clip A01 to A04; reaching 4 ends peeling.
    /// </summary>
    private int curPeelStepIndex = 0;
    /// <summary>
    /// Selects slice clip B01 to B06; reaching 6 ends slicing.
    /// </summary>
    private int curSliceStepIndex = 0;

    /// <summary>
    /// -1 means no shape model is showing, so BeginUseShapeModel has nothing to fly away.
    /// </summary>
    private int curShapeIndex = -1;

    #endregion

    /// <summary>
    /// Subscribes to signals and puts the model in its start state: only the first banana part
    /// active and the camera in its peel pose. The swipe listener is added later, in
    /// AppearPopupView.
    /// </summary>
    protected override void OnRegister()
    {
        base.OnRegister();

        nameButtonSignal.AddListener(ProcessNameButtonClick);		
        gameData.useShapeItemSignal.AddListener(ProcessUseShapeItemEvent);
        gameData.beginUseShapeItemSignal.AddListener(ProcessBeginUseShapeItemEvent);
        gameData.feedTipHandFinishedSignal.AddListener(ProcessHandTipFinishedEvent);

        //init 3D model
        modelCamera = modelParent.GetComponentInChildren<Camera>();
        // Peel pose; the two transition coroutines tween the camera on from here.
        modelCamera.transform.localPosition = new Vector3(0, 119, -103);
        modelCamera.transform.localEulerAngles = new Vector3(10, 0,0);

        curPeelStepIndex = 0;
        firstPartModelAnim.gameObject.SetActive(true);
        secondPartModelAnim.gameObject.SetActive(false);
        thirdPartModelAnim.gameObject.SetActive(false);
        for (int i=0; i< shapeModelAnims.Length; i++) 
        {
            shapeModelAnims[i].gameObject.SetActive(false);
        }
        flyIntoAnim.gameObject.SetActive(false);
        for (int i = 0; i < shapeFlyAwayAnims.Length; i++)
        {
            shapeFlyAwayAnims[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A shape coroutine stopped by destruction would leave isUsingShapeItem true, so it is cleared
    /// here. The swipe listener is removed even though peeling and slicing may already have removed
    /// it.
    /// </summary>
    protected override void OnUnRegister()
    {
        gameData.isUsingShapeItem = false;

        firstPartModelAnim = null;
        secondPartModelAnim = null;
        thirdPartModelAnim = null;
        for (int i = 0; i < shapeModelAnims.Length; i++)
        {
            shapeModelAnims[i] = null;
        }

        viewRectPointTrans = null;
        bottomLeftAnchor = null;
        scaleParent = null;
        modelParent = null;
        clickModelButton = null;

        gameData.feedTipHandFinishedSignal.RemoveListener(ProcessHandTipFinishedEvent);
        gameData.beginUseShapeItemSignal.RemoveListener(ProcessBeginUseShapeItemEvent);
        gameData.useShapeItemSignal.RemoveListener(ProcessUseShapeItemEvent);
        nameButtonSignal.RemoveListener(ProcessNameButtonClick);
        swipeGestureSignal.RemoveListener(ProcessSwipeGesture);

        // Runs after the references above are cleared, so assets they held can be freed if nothing
        // else uses them.
        Resources.UnloadUnusedAssets();

        base.OnUnRegister();
    }

    // Use this for initialization
    void Start()
    {
        // The viewport is set before the appear tween so the model renders in the right place from
        // the first frame.
        InitModelCameraViewportRect();

        AppearPopupView();
    }

    /// <summary>
    /// Example: canvas 1334x750 with the point at (667, 375) gives x (667-371)/1334 ≈ 0.222, y
    /// (375-269)/750 ≈ 0.141, width 742/1334 ≈ 0.556 and height 538/750 ≈ 0.717. The clamps keep
    /// only the left and bottom edges from going below zero.
    /// </summary>
    void InitModelCameraViewportRect()
    {
        // The canvas root's RectTransform gives its size in the same units as viewRectSize.
        RectTransform parentRect = GetComponentInParent<CanvasScaler>().GetComponent<RectTransform>();
        if (parentRect == null)
        {
            Debug.LogError("Parent Size Not Get !");
            return;
        }
        float parentWidth = parentRect.rect.width;
        float parentHeight = parentRect.rect.height;

        Vector3 pointPos = bottomLeftAnchor.transform.InverseTransformPoint(viewRectPointTrans.transform.position);

        float rectWidth = viewRectSize.x / parentWidth;
        float rectHeight = viewRectSize.y / parentHeight;

        float rectX = Mathf.Clamp(pointPos.x - viewRectSize.x * 0.5f, 0, float.MaxValue) / parentWidth;
        float rectY = Mathf.Clamp(pointPos.y - viewRectSize.y * 0.5f, 0, float.MaxValue) / parentHeight;

        modelCamera.rect = new Rect(rectX, rectY, rectWidth, rectHeight);
    }

    /// <summary>
    /// The UI and the model's parent both grow from zero scale over 0.4 s; the model tween restores
    /// the parent's stored scale and starts the first hint when done. Peel status and the swipe
    /// listener are set at once, so swipes during the tween already count.
    /// </summary>
    void AppearPopupView()
    {
        scaleParent.transform.localScale = Vector3.zero;
        Vector3 oldScale = firstPartModelAnim.transform.parent.localScale;
        firstPartModelAnim.transform.parent.localScale = Vector3.zero;
        LeanTween.scale(scaleParent, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack);
        LeanTween.scale(firstPartModelAnim.transform.parent.gameObject, oldScale, 0.4f).setEase(LeanTweenType.easeOutBack).setOnComplete(ProcessShowTipHand);

        foodStatus = FoodStatus.Peel;
        // The shape coroutines dispatch true on this signal while busy and false when done; false
        // is sent here as the game opens.
        gameData.enableUIShieldSignal.Dispatch (false);
        swipeGestureSignal.AddListener(ProcessSwipeGesture);
    }

    /// <summary>
    /// Called for the OK button. Setting handledTool ends pending hint waits, and hint hands 1 to 3
    /// are hidden before the object is destroyed.
    /// </summary>
    public void DispearPopupView()
    {
        handledTool = true;
        gameData.hideFeedTipHandSignal.Dispatch(1);
        gameData.hideFeedTipHandSignal.Dispatch(2);
        gameData.hideFeedTipHandSignal.Dispatch(3);   
        ClosePopup();
    }

    private void ClosePopup()
    {
        FeedFoodType foodType = miniGameFinished ? FeedFoodType.Banana : FeedFoodType.None;
        gameData.FeedMiniGameOverSignal.Dispatch(foodType);

        Destroy(gameObject);
    }

    /// <summary>
    /// Restarts the idle wait after a hint hand finishes. Hand 1 always restarts it; other hands
    /// only in Peel or UseKnife. Example: hand 1 finishing during UseShape starts a wait, but
    /// ShowTipAfterUnhandleTime then shows nothing for that stage.
    /// </summary>
    void ProcessHandTipFinishedEvent(int pIndex)
    {
        if (pIndex != 1 && foodStatus != FoodStatus.Peel && foodStatus != FoodStatus.UseKnife)
        {
            return;
        }
        StartCoroutine(ShowTipAfterUnhandleTime());
    }

    /// <summary>
    /// Waits unhandleTime seconds with no input, then shows one hint hand for the current stage. A
    /// close sets handledTool, which stops the wait. Several copies can run at once, because every
    /// swipe starts a new one; they share the newest deadline, so a swipe restarts the wait and
    /// the first copy to reach it shows the hint and ends them all.
    /// </summary>
    IEnumerator ShowTipAfterUnhandleTime() 
    {
        tipTimeCount = Time.time + unhandleTime;
        // Starting a wait clears any earlier stop, so a transition that set handledTool is undone
        // by a later swipe or hint.
        handledTool = false;
        bool working = false;
        while (!handledTool)
        {           
            if (tipTimeCount < Time.time && !working)
            {
                // Stages other than Peel and UseKnife dispatch no hint, yet still end the wait
                // below.
                switch (foodStatus)
                {
                    case FoodStatus.Peel:
                        // The peel hint runs from y 130 down to -150; the slice hint below stops
                        // at -80.
                        gameData.showFeedTipHandSignal.Dispatch(1, true, new Vector3[2]{new Vector3 (0, 130, 0), new Vector3(0, -150, 0)});
                        break;
                    case FoodStatus.UseKnife:
                        gameData.showFeedTipHandSignal.Dispatch(1, true, new Vector3[2] { new Vector3(0, 130, 0), new Vector3(0, -80, 0) });
                        break;
                }
                handledTool = true;
                working = true;
            }
            yield return new WaitForEndOfFrame();
        }            
    }

    /// <summary>
    /// Without the saved key, the peel hint shows at once and the key is stored, so later openings
    /// wait unhandleTime first.
    /// </summary>
    void ProcessShowTipHand()
    {
        if (!recordStateModel.HasStringKey("Feed_SwipeToPeelBanana"))
        {
            gameData.showFeedTipHandSignal.Dispatch(1, true, new Vector3[2] { new Vector3(0, 130, 0), new Vector3(0, -150, 0) });
            recordStateModel.SetString("Feed_SwipeToPeelBanana", "firstFlow");
        }
        else
        {
            StartCoroutine(ShowTipAfterUnhandleTime());
        }
    }

    /// <summary>
    /// Only "Feed_Game_OK" acts; other names are ignored.
    /// </summary>
    void ProcessNameButtonClick (string pName)
    {
		switch (pName) 
		{
		case "Feed_Game_OK":
			DispearPopupView();
			break;
		case "Feed_Click_Food":
			
			break;
		default:
			break;
		}
    }

    /// <summary>
    /// Only straight-down and lower-diagonal swipes count. ScreenPointToRay accounts for the
    /// camera's viewport rect, so the swipe start maps onto the model area. Inactive parts have no
    /// active colliders, so the hit can only be the active part: the third part slices and the
    /// first part peels. Each accepted swipe restarts the idle wait.
    /// </summary>
    void ProcessSwipeGesture(SwipeGesture pGesture)
    {
        if (foodStatus != FoodStatus.UseKnife && foodStatus != FoodStatus.Peel)
        {
            return;
        }

        switch (pGesture.Direction)
        {
            case FingerGestures.SwipeDirection.Down:
            case FingerGestures.SwipeDirection.LowerRightDiagonal:
            case FingerGestures.SwipeDirection.LowerLeftDiagonal:                
                RaycastHit hit;
                Ray ray = modelCamera.ScreenPointToRay(pGesture.StartPosition);
                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.transform == thirdPartModelAnim.transform)
                    {
                        gameData.hideFeedTipHandSignal.Dispatch(1);
                        ProcessSliceBanana();
                        StartCoroutine(ShowTipAfterUnhandleTime());
                    }
                    else if (hit.transform == firstPartModelAnim.transform)
                    {
                        gameData.hideFeedTipHandSignal.Dispatch(1);
                        ProcessPeelBanana();
                        StartCoroutine(ShowTipAfterUnhandleTime());
                    }
                }
                break;
        } 
    }

    #region clip banana

    /// <summary>
    /// Click entry for peeling; in any other stage the click does nothing.
    /// </summary>
    public void ClickModelToPeel()
    {
        switch (foodStatus)
        {
            case FoodStatus.Peel:
                    ProcessPeelBanana();
                break;
        }
    }

    /// <summary>
    /// Input while a clip plays is dropped, so each accepted input plays exactly one clip. Example:
    /// the fourth accepted input plays A04, the index becomes 4, swipes are removed and PutOnBoard
    /// blocks further clicks.
    /// </summary>
    void ProcessPeelBanana()
    {
        if (firstPartModelAnim.isPlaying)
        {
            return;
        }
        soundManager.PlaySound(new List<string> { "5.03" }, SoundLayer.Main);
        switch (curPeelStepIndex)
        {
            case 0:
                firstPartModelAnim.clip = firstPartModelAnim.GetClip("slice_banana_part+A01");
                break;
            case 1:
                firstPartModelAnim.clip = firstPartModelAnim.GetClip("slice_banana_part+A02");
                break;
            case 2:
                firstPartModelAnim.clip = firstPartModelAnim.GetClip("slice_banana_part+A03");
                break;
            case 3:
                firstPartModelAnim.clip = firstPartModelAnim.GetClip("slice_banana_part+A04");
                break;
        }
        firstPartModelAnim.Play();
        curPeelStepIndex++;
        if (curPeelStepIndex == 4)
        {
            //finished !
            swipeGestureSignal.RemoveListener(ProcessSwipeGesture);
            foodStatus = FoodStatus.PutOnBoard;
            StartCoroutine(PlayBananaAfterPeelAnim());
        }
    }

    /// <summary>
    /// Sequence: wait for A04 to end, swap to the second part and play A05 while the camera tweens
    /// for 1 s, then swap to the third part and reopen swipes in UseKnife. handledTool stops hint
    /// waits during the transition. The slice hint follows the same first-time rule as the peel
    /// hint.
    /// </summary>
    IEnumerator PlayBananaAfterPeelAnim()
    {
        handledTool = true;
        gameData.hideFeedTipHandSignal.Dispatch(1);
        yield return new WaitForEndOfFrame();
        while (firstPartModelAnim.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }
        firstPartModelAnim.gameObject.SetActive(false);
        secondPartModelAnim.gameObject.SetActive(true);
        // These tweens run alongside A05; the loop below waits only for the clip.
        LeanTween.moveLocal(modelCamera.gameObject, new Vector3(0, 176, 119), 1f);
        LeanTween.rotateLocal(modelCamera.gameObject, new Vector3(60, 0,0), 1f);
        secondPartModelAnim.clip = secondPartModelAnim.GetClip("slice_banana_part+A05");
        secondPartModelAnim.Play();
        while (secondPartModelAnim.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
        secondPartModelAnim.gameObject.SetActive(false);
        thirdPartModelAnim.gameObject.SetActive(true);

        swipeGestureSignal.AddListener(ProcessSwipeGesture);
        foodStatus = FoodStatus.UseKnife;

        if (!recordStateModel.HasStringKey("Feed_SwipeToSliceBanana"))
        {
            gameData.showFeedTipHandSignal.Dispatch(1, true, new Vector3[2] { new Vector3(0, 130, 0), new Vector3(0, -80, 0) });
            recordStateModel.SetString("Feed_SwipeToSliceBanana", "firstFlow");
        }
        else
        {
            StartCoroutine(ShowTipAfterUnhandleTime());
        }
    }

    /// <summary>
    /// Mirrors ProcessPeelBanana with six clips; the sixth accepted input ends slicing and sets
    /// SaveOnePartBanana, so further swipes are ignored.
    /// </summary>
    void ProcessSliceBanana()
    {
        if (thirdPartModelAnim.isPlaying)
        {
            return;
        }
        soundManager.PlaySound(new List<string> { "5.04" }, SoundLayer.Main);
        switch (curSliceStepIndex)
        {
            case 0:
                thirdPartModelAnim.clip = thirdPartModelAnim.GetClip("slice_banana_part+B01");
                break;
            case 1:
                thirdPartModelAnim.clip = thirdPartModelAnim.GetClip("slice_banana_part+B02");
                break;
            case 2:
                thirdPartModelAnim.clip = thirdPartModelAnim.GetClip("slice_banana_part+B03");
                break;
            case 3:
                thirdPartModelAnim.clip = thirdPartModelAnim.GetClip("slice_banana_part+B04");
                break;
            case 4:
                thirdPartModelAnim.clip = thirdPartModelAnim.GetClip("slice_banana_part+B05");
                break;
            case 5:
                thirdPartModelAnim.clip = thirdPartModelAnim.GetClip("slice_banana_part+B06");
                break;
        }
        thirdPartModelAnim.Play();
        curSliceStepIndex++;
        if (curSliceStepIndex == 6)
        {
            //finished !
            swipeGestureSignal.RemoveListener(ProcessSwipeGesture);
            foodStatus = FoodStatus.SaveOnePartBanana;
            StartCoroutine(PlayBananaAfterSliceAnim());
        }
    }

    /// <summary>
    /// After B06 ends, B07 plays. The camera then tweens for 0.6 s, and the coroutine waits the
    /// same 0.6 s so the top UI appears once the camera has settled. UseShape is set last.
    /// </summary>
    IEnumerator PlayBananaAfterSliceAnim()
    {
        handledTool = true;
        gameData.hideFeedTipHandSignal.Dispatch(1);
        yield return new WaitForEndOfFrame();
        while (thirdPartModelAnim.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        thirdPartModelAnim.clip = thirdPartModelAnim.GetClip("slice_banana_part+B07");
        thirdPartModelAnim.Play();
        while (thirdPartModelAnim.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        LeanTween.moveLocal(modelCamera.gameObject, new Vector3(-13.8f, 125.4f, 194.7f), 0.6f);
        LeanTween.rotateLocal(modelCamera.gameObject, new Vector3(73.88015f, 27.84030f, 22.04707f), 0.6f);

        yield return new WaitForSeconds(0.6f);

        gameData.showFeedGameTopUISignal.Dispatch();
        foodStatus = FoodStatus.UseShape;
        handledTool = true;
    }

    /// <summary>
    /// Shape signals for other food types are ignored; the stage is not checked here.
    /// </summary>
    void ProcessBeginUseShapeItemEvent(FeedFoodType pType, int pIndex)
    {
        if (pType != FeedFoodType.Banana)
        {
            return;
        }
        StartCoroutine(BeginUseShapeModel(pIndex));
    }

    /// <summary>
    /// While busy, isUsingShapeItem and the shield are on. All shape models are hidden. If a shape
    /// was showing, its fly-away and the fly-into clip play, and after the fly-into clip's length
    /// the fly-away object is hidden. curShapeIndex then returns to -1.
    /// </summary>
    IEnumerator BeginUseShapeModel(int pIndex)
    {
        gameData.isUsingShapeItem = true;
        gameData.enableUIShieldSignal.Dispatch(true);
        for (int i = 0; i < shapeModelAnims.Length; i++)
        {
            shapeModelAnims[i].gameObject.SetActive(false);
        }

        if (firstUseShapeItem)
        {
            firstUseShapeItem = false;
        }
        else if (curShapeIndex >= 0)
        {            
            shapeFlyAwayAnims[curShapeIndex].gameObject.SetActive(true);
            shapeFlyAwayAnims[curShapeIndex].Play();

            flyIntoAnim.gameObject.SetActive(true);
            flyIntoAnim.Play();

            // The wait uses the fly-into clip's length. flyIntoAnim stays active until
            // StartMakeShapeModel hides it.
            yield return new WaitForSeconds(flyIntoAnim.clip.length);
            shapeFlyAwayAnims[curShapeIndex].gameObject.SetActive(false);
        }

        curShapeIndex = -1;

        yield return new WaitForEndOfFrame();
        gameData.isUsingShapeItem = false;
        gameData.enableUIShieldSignal.Dispatch(false);
    }

    void ProcessUseShapeItemEvent(FeedFoodType pType, int pIndex)
    {
        if (pType != FeedFoodType.Banana)
        {
            return;
        }
        StartCoroutine(StartMakeShapeModel(pIndex));
    }

    /// <summary>
    /// pIndex must be a valid index into shapeModelAnims. The third banana part is hidden for good,
    /// and the chosen shape plays. flyIntoAnim is hidden one frame later, and the coroutine waits
    /// the shape clip's length before clearing the busy flags.
    /// </summary>
    IEnumerator StartMakeShapeModel(int pIndex) 
    {
        gameData.isUsingShapeItem = true;
        gameData.enableUIShieldSignal.Dispatch (true);
        for (int i=0; i< shapeModelAnims.Length; i++)
        {
            shapeModelAnims[i].gameObject.SetActive(false);
        }

        curShapeIndex = pIndex;

        thirdPartModelAnim.gameObject.SetActive(false);
        shapeModelAnims[pIndex].gameObject.SetActive(true);
        shapeModelAnims[pIndex].Play();

        soundManager.PlaySound(new List<string> { "5.04" }, SoundLayer.Main);

        yield return new WaitForEndOfFrame();
        flyIntoAnim.gameObject.SetActive(false);
        yield return new WaitForSeconds(shapeModelAnims[pIndex].clip.length);

        // Only the first finished shape sends the complete signal; later shapes only swap models.
        if (!miniGameFinished)
        {
            gameData.FeedMiniGameCompleteSignal.Dispatch();
        }

        miniGameFinished = true;
        gameData.isUsingShapeItem = false;
        gameData.enableUIShieldSignal.Dispatch(false);
    }

    #endregion

    private enum FoodStatus
    {
        None = 0,
        Peel = 1,
        PutOnBoard = 2,
        UseKnife = 3,
        SaveOnePartBanana = 4,
        UseShape = 5,
    }
}
