/*
 * Runs an apple-feeding mini-game popup in which the player drags a knife model onto the apple,
 * swipes down across it, and then picks shape items that each play a shape animation. OnRegister
 * wires the signals and hides every model except the first apple part. Start fits the model
 * camera's viewport to the popup and scales the popup in. foodStatus moves from Slice to
 * SwipeSlice to UseShape, and each stage's animation starts only in its own status. Hand tips show
 * immediately the first time a recorded key is missing, otherwise after unhandleTime seconds
 * without input, through the shared handledTool flag.
 */
using System.Collections;
using System.Collections.Generic;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

public class FeedApplePopupView : GameView
{

    //Injections
    [Inject] public GameCommonNameButtonSignal nameButtonSignal { get; set; }
    [Inject] public GameData gameData { get; set; }
    [Inject] public DragGestureSignal dragGestureSignal { get; set; }
    [Inject] public SwipeGestureSignal swipeGestureSignal { get; set; }
    [Inject] public GameRecordStateModel recordStateModel { get; set; }
    [Inject] public SoundManager soundManager { get; set; }
    // Public Fields
    public GameObject scaleParent;
    public GameObject modelParent;
    public GameObject clickModelButton;

    private Camera modelCamera;
    /// <summary>
    /// Size of the 3D view area in canvas units; InitModelCameraViewportRect divides it by the
    /// canvas size to get the camera's normalized viewport rect.
    /// </summary>
    private Vector2 viewRectSize = new Vector2(742, 538);

    public Animation firstPartModelAnim;
    public GameObject knifeModel;
    public Animation secondPartModelAnim;
    public Transform checkPointTrans;
    public Animation[] shapeModelAnims;
    public Animation flyIntoAnim;
    public Animation[] shapeFlyAwayAnims;
    public GameObject viewRectPointTrans;
    public GameObject bottomLeftAnchor;

    /// <summary>
    /// Seconds without interaction before ShowTipAfterUnhandleTime shows the tip hand again.
    /// </summary>
    public float unhandleTime = 5f;
    /// <summary>
    /// Set once the first shape animation has finished; it keeps FeedMiniGameCompleteSignal to a
    /// single dispatch and makes ClosePopup report Apple.
    /// </summary>
    private bool miniGameFinished;
    /// <summary>
    /// Shared stop flag for every running ShowTipAfterUnhandleTime loop, so any handler that sets
    /// it true ends all waiting loops on their next frame.
    /// </summary>
    private bool handledTool;
    /// <summary>
    /// Knife position at drag start, restored when a drag ends before reaching checkPointTrans.
    /// </summary>
    private Vector3 recordKnifePos = Vector3.zero;

    private enum FoodStatus
    {
        None = 0,
        Slice = 1,
        SwipeSlice = 2,
        UseShape = 3
    }
    private FoodStatus foodStatus;

    /// <summary>
    /// Distance from the model camera at which the dragged screen point becomes a world point, so
    /// the knife moves on a plane at that depth.
    /// </summary>
    public float pLimitZ;
    /// <summary>
    /// True only while the current drag began with a raycast hit on the knife.
    /// </summary>
    private bool startDragKnife = false;

    /// <summary>
    /// Lets the first BeginUseShapeModel skip the fly-away animation.
    /// </summary>
    private bool firstUseShapeItem = true;

    /// <summary>
    /// Index of the shape model currently shown, or -1 when none is; set by StartMakeShapeModel and
    /// reset by BeginUseShapeModel.
    /// </summary>
    private int curShapeIndex = -1;

    protected override void OnRegister()
	{
		base.OnRegister ();
        nameButtonSignal.AddListener(ProcessNameButtonClick);
        gameData.useShapeItemSignal.AddListener(ProcessUseShapeItemEvent);
        gameData.beginUseShapeItemSignal.AddListener(ProcessBeginUseShapeItemEvent);
        gameData.feedTipHandFinishedSignal.AddListener(ProcessHandTipFinishedEvent);
        // The starting camera pose differs from the slice pose only in x (30 instead of 0);
        // PlaySliceAppleAnim tweens it across.
        modelCamera = modelParent.GetComponentInChildren<Camera> ();
        modelCamera.transform.localPosition = new Vector3(30f, 172f, -124f);
        modelCamera.transform.localEulerAngles = new Vector3(50f, 0f, 0f);
        firstPartModelAnim.gameObject.SetActive(true);
        secondPartModelAnim.gameObject.SetActive(false);
        flyIntoAnim.gameObject.SetActive(false);
        for (int i = 0; i < shapeModelAnims.Length; i++)
        {
            shapeModelAnims[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < shapeFlyAwayAnims.Length; i++)
        {
            shapeFlyAwayAnims[i].gameObject.SetActive(false);
        }
        // Only dragging is listened to at first; the swipe listener is added once the slice
        // animation has finished.
        dragGestureSignal.AddListener(ProcessDragGesture);
    }

    protected override void OnUnRegister()
    {
        firstPartModelAnim = null;
        // Clears the shared flag so closing mid-animation does not leave it set.
        gameData.isUsingShapeItem = false;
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
        dragGestureSignal.RemoveListener(ProcessDragGesture);
        swipeGestureSignal.RemoveListener(ProcessSwipeGesture);
        Resources.UnloadUnusedAssets();
        base.OnUnRegister();
    }

    private void Start()
    {
        InitModelCameraViewportRect();
        AppearPopupView();
    }

    private void InitModelCameraViewportRect()
    {
        RectTransform pCanvasRect = GetComponentInParent<CanvasScaler>().GetComponent<RectTransform>();
        if (pCanvasRect == null)
        {
            Debug.LogError("Parent Size Not Get !");
            return;
        }
        float pParentWidth = pCanvasRect.rect.width;
        float pParentHeight = pCanvasRect.rect.height;
        // Position of the view-area point in the bottom-left anchor's local space, used as the
        // centre of the view area.
        Vector3 pViewRectPos = bottomLeftAnchor.transform.InverseTransformPoint(viewRectPointTrans.transform.position);
        float pViewWidth = viewRectSize.x / pParentWidth;
        float pViewHeight = viewRectSize.y / pParentHeight;
        // Example: canvas 1484x1076 with the centre at (742, 538) gives width 0.5, height 0.5 and
        // start (0.25, 0.25); the clamp stops the start from going below 0, while width and height
        // stay unchanged.
        float pViewStartX = Mathf.Clamp(pViewRectPos.x - viewRectSize.x * 0.5f, 0f, float.MaxValue) / pParentWidth;
        float pViewStartY = Mathf.Clamp(pViewRectPos.y - viewRectSize.y * 0.5f, 0f, float.MaxValue) / pParentHeight;
        modelCamera.rect = new Rect(pViewStartX, pViewStartY, pViewWidth, pViewHeight);
    }

    #region Popup Appear & Disappear

    private void AppearPopupView ()
	{
		// Popup and apple parent both start at zero scale; the popup grows over 0.4 s and the
		// apple over 0.6 s, then ProcessHandTip runs.
		scaleParent.transform.localScale = Vector3.zero;
		Vector3 pOldScale = firstPartModelAnim.transform.parent.localScale;
		firstPartModelAnim.transform.parent.localScale = Vector3.zero;
		LeanTween.scale (scaleParent, Vector3.one, 0.4f).setEase (LeanTweenType.easeOutBack);
        LeanTween.scale(firstPartModelAnim.transform.parent.gameObject, pOldScale, 0.6f).setOnComplete(ProcessHandTip);
        // Slice status enables DragModelToPeel.
        foodStatus = FoodStatus.Slice;
        gameData.enableUIShieldSignal.Dispatch(false);
	}

	public void DispearPopupView()
	{
        // Ends any waiting tip loop and hides all three tip hands before the popup is destroyed.
        handledTool = true;
        gameData.hideFeedTipHandSignal.Dispatch(1);
        gameData.hideFeedTipHandSignal.Dispatch(2);
        gameData.hideFeedTipHandSignal.Dispatch(3);
        ClosePopup();
    }

    private void ClosePopup()
    {
        // Apple is reported only after a shape animation has fully played.
        FeedFoodType pFoodType = miniGameFinished ? FeedFoodType.Apple : FeedFoodType.None;
        gameData.FeedMiniGameOverSignal.Dispatch (pFoodType);
		Destroy (gameObject);
	}

    #endregion

    #region Gesture Processor

    private void ProcessHandTipFinishedEvent(int pIndex)
    {
        // Returns only for a non-1 index while the status is None or UseShape; an index of 1
        // always restarts the idle timer.
        if (pIndex != 1 && foodStatus != FoodStatus.Slice && foodStatus != FoodStatus.SwipeSlice)
        {
            return;
        }
        StartCoroutine(ShowTipAfterUnhandleTime());
    }

    private void ProcessHandTip()
    {
        // First run shows the drag tip at once and records the key, so later runs wait
        // unhandleTime instead.
        if (!recordStateModel.HasStringKey("Feed_DragKnifeToApple"))
        {
            gameData.showFeedTipHandSignal.Dispatch(1, true, new Vector3[] {new Vector3(175f, 35f, 0f), new Vector3(-142f, 76f, 0f)});
            recordStateModel.SetString("Feed_DragKnifeToApple", "firstFlow");
        }
        else
        {
            StartCoroutine(ShowTipAfterUnhandleTime());
        }
    }

    private IEnumerator ShowTipAfterUnhandleTime()
    {
        // Deadline for the tip. Example: started at t=10 with unhandleTime 5, the first frame
        // after t=15 shows the hand for the current stage (nothing in UseShape) and ends the loop.
        float pTimeCount = Time.time + unhandleTime;
        // Resets the shared flag, so a handler setting it true afterwards cancels this loop.
        handledTool = false;
        bool pWork = false;
        while (!handledTool)
        {
            if (pTimeCount < Time.time && !pWork)
            {
                switch (foodStatus)
                {
                    case FoodStatus.Slice:
                        gameData.showFeedTipHandSignal.Dispatch(1, true, new Vector3[] { new Vector3(175f, 35f, 0f), new Vector3(-142f, 76f, 0f) });
                        break;
                    case FoodStatus.SwipeSlice:
                        gameData.showFeedTipHandSignal.Dispatch(1, true, new Vector3[] { new Vector3(0f, 82f, 0f), new Vector3(0f, -172f, 0f) });
                        break;
                }
                handledTool = true;
                pWork = true;
            }
            yield return new WaitForEndOfFrame();
        }
    }

	private void ProcessNameButtonClick(string pName)
	{
		switch (pName) {
		case "Feed_Game_OK":
			DispearPopupView ();
			break;
        // Clicks on the food are accepted but do nothing.
        case "Feed_Click_Food":
		    break;
		}
	}

	private void ProcessDragGesture(DragGesture pGesture)
	{
		switch (pGesture.Phase) {
		case ContinuousGesturePhase.Started:
			{
                gameData.hideFeedTipHandSignal.Dispatch(1);
                // Any drag start cancels the idle timer, even if it misses the knife.
                handledTool = true;
                recordKnifePos = knifeModel.transform.position;
				startDragKnife = false;
				Ray pRay = modelCamera.ScreenPointToRay(pGesture.Position);
				RaycastHit pHit;
				if(Physics.Raycast(pRay, out pHit))
				{
					// Dragging follows the finger only when the ray from the model camera first
					// hits the knife's own transform.
					startDragKnife = (pHit.transform == knifeModel.transform);
				}
			}
			break;
		case ContinuousGesturePhase.Updated:
			{
				if(startDragKnife)
				{
					Vector3 pScreenPos = new Vector3(pGesture.Position.x, pGesture.Position.y, pLimitZ);
					Vector3 pWorldPos = modelCamera.ScreenToWorldPoint(pScreenPos);
					knifeModel.transform.position = pWorldPos;
					// Squared distance, so 0.2 means within about 0.45 world units of the check
					// point.
					float pDistance = Vector3.SqrMagnitude(pWorldPos - checkPointTrans.position);
					if(pDistance < 0.2f)
					{
						knifeModel.SetActive(false);
						DragModelToPeel();
						startDragKnife = false;
						// Drag listener removed so later drags cannot restart the slice.
						dragGestureSignal.RemoveListener(ProcessDragGesture);
					}
				}
			}
			break;
		case ContinuousGesturePhase.Ended:
			{
                // After a successful slice startDragKnife is already false, so the knife is not
                // moved back.
                if (startDragKnife)
                {
                    knifeModel.transform.position = recordKnifePos;
                }
                gameData.hideFeedTipHandSignal.Dispatch(1);
                StartCoroutine(ShowTipAfterUnhandleTime());
            }
			break;
		}
	}

	private void ProcessSwipeGesture (SwipeGesture pGesture)
	{
		// Only downward swipes (straight down or either lower diagonal) starting on the first
		// apple part count, and the listener is then removed so only one swipe is handled.
		switch (pGesture.Direction) {
		case FingerGestures.SwipeDirection.Down:
		case FingerGestures.SwipeDirection.LowerRightDiagonal:
		case FingerGestures.SwipeDirection.LowerLeftDiagonal:
			{
				gameData.hideFeedTipHandSignal.Dispatch(1);
				Ray pRay = modelCamera.ScreenPointToRay(pGesture.StartPosition);
				RaycastHit pHit;
				if (Physics.Raycast (pRay, out pHit)) {
					if (pHit.transform == firstPartModelAnim.transform) {
						swipeGestureSignal.RemoveListener(ProcessSwipeGesture);
						SwipeModelToPeel ();
					    // PlaySwipeSliceAppleAnim has already set handledTool before its first
					    // yield, and this new loop resets it to false, so the swipe tip can still
					    // reappear if the status is still SwipeSlice at the deadline.
					    StartCoroutine(ShowTipAfterUnhandleTime());
                    }
				}
			}
			break;
		}
	}

	#endregion

	public void DragModelToPeel()
	{
		// Starts slicing only in Slice status and never while the first clip is already playing.
		if (foodStatus != FoodStatus.Slice) {
			return;
		}
		if (firstPartModelAnim.isPlaying) {
			return;
		}
		StartCoroutine (PlaySliceAppleAnim ());
	}

	private IEnumerator PlaySliceAppleAnim()
	{
        handledTool = true;
        gameData.hideFeedTipHandSignal.Dispatch(1);
        LeanTween.moveLocal (modelCamera.gameObject, new Vector3 (0f, 172f, -124f), 1f);
        LeanTween.rotateLocal (modelCamera.gameObject, new Vector3 (50f, 0f, 0f), 1f);
        // The clip starts 0.8 s into the 1 s camera tween.
        yield return new WaitForSeconds(0.8f);
		firstPartModelAnim.Play ((firstPartModelAnim.clip).name);
		// Waits one frame before polling isPlaying on the clip just started.
		yield return new WaitForEndOfFrame ();
		while (firstPartModelAnim.isPlaying) {
			yield return new WaitForEndOfFrame ();
		}
		// After slicing, swiping becomes the next step; its tip shows at once only the first time.
		foodStatus = FoodStatus.SwipeSlice;
        if (!recordStateModel.HasStringKey("Feed_SwipeKnifeToApple"))
        {
            gameData.showFeedTipHandSignal.Dispatch(1, true, new Vector3[] {new Vector3(0f, 82f, 0f), new Vector3(0f, -172f, 0f)});
            recordStateModel.SetString("Feed_SwipeKnifeToApple", "firstFlow");
        }
        else
        {
            StartCoroutine(ShowTipAfterUnhandleTime());
        }
        // Swipe listener added only now, so swipes before slicing finishes are ignored.
        swipeGestureSignal.AddListener(ProcessSwipeGesture);
	}

	public void SwipeModelToPeel()
	{
		// Swipe animation runs only in SwipeSlice status and only if it is not already playing.
		if (foodStatus != FoodStatus.SwipeSlice) {
			return;
		}
		if (secondPartModelAnim.isPlaying) {
			return;
		}
		StartCoroutine (PlaySwipeSliceAppleAnim ());
	}

	private IEnumerator PlaySwipeSliceAppleAnim()
	{
        gameData.hideFeedTipHandSignal.Dispatch(1);
        // The second part replaces the first part model for the swipe animation.
        firstPartModelAnim.gameObject.SetActive (false);
		secondPartModelAnim.gameObject.SetActive (true);
		secondPartModelAnim.Play((secondPartModelAnim.clip).name);
        handledTool = true;
		yield return new WaitForEndOfFrame ();
		while (secondPartModelAnim.isPlaying) {
			yield return new WaitForEndOfFrame ();
		}
		// After the swipe clip ends, the camera moves to the shape pose for 1 s before the top UI
		// is shown.
		foodStatus = FoodStatus.UseShape;
        gameData.hideFeedTipHandSignal.Dispatch(1);
        LeanTween.moveLocal (modelCamera.gameObject, new Vector3 (32f, 94f, -95f), 1f);
        LeanTween.rotateLocal (modelCamera.gameObject, new Vector3 (48.0f, 18.01f, 0.71f), 1f);
		yield return new WaitForSeconds (1f);
		gameData.showFeedGameTopUISignal.Dispatch ();
	}

    private void ProcessBeginUseShapeItemEvent(FeedFoodType pType, int pIndex)
    {
        // Events for other food types are ignored.
        if (pType != FeedFoodType.Apple)
        {
            return;
        }
        StartCoroutine(BeginUseShapeModel(pIndex));
    }

    private IEnumerator BeginUseShapeModel(int pIndex)
    {
        gameData.isUsingShapeItem = true;
        // isUsingShapeItem stays true and the UI shield stays on until the transition ends.
        gameData.enableUIShieldSignal.Dispatch(true);
        handledTool = true;
        for (int i = 0; i < shapeModelAnims.Length; i++)
        {
            shapeModelAnims[i].gameObject.SetActive(false);
        }
        // The first call has nothing to fly away; later calls play the current shape's fly-away
        // and flyIntoAnim, but only if a shape is shown.
        if (firstUseShapeItem)
        {
            firstUseShapeItem = false;
        }
        else if (curShapeIndex >= 0)
        {
            shapeFlyAwayAnims[curShapeIndex].gameObject.SetActive(true);
            shapeFlyAwayAnims[curShapeIndex].Play((shapeFlyAwayAnims[curShapeIndex].clip).name);
            flyIntoAnim.gameObject.SetActive(true);
            Vector3 pScale = flyIntoAnim.transform.localScale;
            // flyIntoAnim is held at 0.001 scale for the frame it is activated, then restored just
            // before its clip plays.
            flyIntoAnim.transform.localScale = Vector3.one * 0.001f;
            yield return new WaitForEndOfFrame();
            flyIntoAnim.transform.localScale = pScale;
            flyIntoAnim.Play((flyIntoAnim.clip).name);
            yield return new WaitForSeconds(flyIntoAnim.clip.length);
            shapeFlyAwayAnims[curShapeIndex].gameObject.SetActive(false);
        }
        // Reset so a repeated Begin call does not replay the fly-away until a new shape is made.
        curShapeIndex = -1;
        yield return new WaitForEndOfFrame();
        gameData.isUsingShapeItem = false;
        gameData.enableUIShieldSignal.Dispatch(false);
    }

    private void ProcessUseShapeItemEvent (FeedFoodType pType, int pIndex)
	{
		if (pType != FeedFoodType.Apple) {
			return;
		}
        StartCoroutine(StartMakeShapeModel(pIndex));
	}

	/// <summary>
	/// pIndex must be a valid index into shapeModelAnims; the chosen shape is shown alone,
	/// replacing the second apple part.
	/// </summary>
	private IEnumerator StartMakeShapeModel(int pIndex)
	{
        gameData.isUsingShapeItem = true;
        gameData.enableUIShieldSignal.Dispatch(true);
        for (int i = 0; i < shapeModelAnims.Length; i++)
		{
			shapeModelAnims[i].gameObject.SetActive(false);
		}
		secondPartModelAnim.gameObject.SetActive(false);
        curShapeIndex = pIndex;
		shapeModelAnims[pIndex].gameObject.SetActive (true);
		shapeModelAnims[pIndex].Play ((shapeModelAnims[pIndex].clip).name);
		soundManager.PlaySound (new List<string> () {"5.04"}, SoundLayer.Main, false);
		yield return new WaitForEndOfFrame ();
		// flyIntoAnim is hidden one frame after the shape clip starts.
		flyIntoAnim.gameObject.SetActive (false);
		yield return new WaitForSeconds (shapeModelAnims[pIndex].clip.length);
		// Only the first finished shape signals completion; later shapes just replay.
		if (!miniGameFinished) {
			gameData.FeedMiniGameCompleteSignal.Dispatch ();
		}
        miniGameFinished = true;
        gameData.isUsingShapeItem = false;
        gameData.enableUIShieldSignal.Dispatch(false);
    }
}
