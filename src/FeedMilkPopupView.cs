/*
 * Runs the milk-feeding popup. On Start it fits the model camera's viewport to a fixed 742×538 UI
 * region and scales the popup in. When that pop-in ends, it plays the pour clip, moves the camera
 * closer and shows the feed game's top UI. It listens on the shared drag signal: a status 2 with
 * curMilkAddPowderTime at 3 or more plays the closing clip. That clip then dispatches
 * "Feed_Game_OK" on the name-button signal back into this view, which hides tip hands 1 to 3,
 * reports the milk mini game as over and destroys the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TabTale;

public class FeedMilkPopupView : GameView {

	//------------------signal-------------
	[Inject]
	public TabTale.Zenmenia.GameCommonNameButtonSignal nameButtonSignal
	{
		get;
		set;
	}

	[Inject]
	public TabTale.Zenmenia.GameData gameData
	{
		get;
		set;
	}

	#region implemented abstract members of GameView
	protected override void OnRegister()
	{
		base.OnRegister();
        nameButtonSignal.AddListener(ProcessNameButtonClick);
		this.gameData.dragUISignal.AddListener (this.ProcessUiItemDrag);
		// The model camera is found under modelParent and given its starting pose here;
		// PlayOpenFeederAnim later tweens it from this pose to a closer one.
		this.modelCamera = this.modelParent.GetComponentInChildren<Camera> ();
		this.modelCamera.transform.localPosition = new Vector3 (-32, 132, 233);
		this.modelCamera.transform.localEulerAngles = new Vector3 (10, -180, 0);
	}

	protected override void OnUnRegister()
	{
		this.foodModel = null;
		this.viewRectPointTrans = null;
		this.bottomLeftAnchor = null;
		this.scaleParent = null;
		this.modelParent = null;
		this.gameData.dragUISignal.RemoveListener (ProcessUiItemDrag);
        nameButtonSignal.RemoveListener (ProcessNameButtonClick);
		// Unloads assets nothing references any more, after the model and anchor references above
		// have been cleared.
		Resources.UnloadUnusedAssets ();
		base.OnUnRegister ();
	}
	#endregion

	public GameObject scaleParent;
	public GameObject modelParent;
	private Camera modelCamera;
	public GameObject foodModel;
	public Animation feederAnim;
	public GameObject viewRectPointTrans;
	public GameObject bottomLeftAnchor;
	/// <summary>
	/// Size in UI units of the region the model camera renders into; InitModelCameraViewportRect
	/// divides it by the canvas size to get a normalized viewport.
	/// </summary>
	private Vector2 viewRectSize = new Vector2(742, 538);

	private void Start()
	{
		this.InitModelCameraViewportRect ();
		this.AppearPopupView ();
	}

	private void InitModelCameraViewportRect()
	{
		var uiRect = this.GetComponentInParent<UnityEngine.UI.CanvasScaler> ().GetComponent<RectTransform> ();
		if (uiRect == null) {
			Debug.LogError ("Parent Size Not Get !");
			return;
		}

		var uiWidth = uiRect.rect.width;
		var uiHeight = uiRect.rect.height;
		// The region's centre marker in the bottom-left anchor's local space, so x and y count
		// from that corner.
		var rectPointPos = this.bottomLeftAnchor.transform.InverseTransformPoint (this.viewRectPointTrans.transform.position);

		var viewRectWidth = this.viewRectSize.x / uiWidth;
		var viewRectHeight = this.viewRectSize.y / uiHeight;
		// Steps from the centre to the region's lower-left corner and normalizes, with negatives
		// clamped to 0. E.g. canvas width 1484 and marker x 1000 give (1000 - 371) / 1484 ≈ 0.42,
		// and a width of 742 / 1484 = 0.5.
		var viewRectX = Mathf.Clamp ((rectPointPos.x - this.viewRectSize.x * 0.5f), 0, float.MaxValue) / uiWidth;
		var viewRectY = Mathf.Clamp ((rectPointPos.y - this.viewRectSize.y * 0.5f), 0, float.MaxValue) / uiHeight;

		this.modelCamera.rect = new Rect (viewRectX, viewRectY, viewRectWidth, viewRectHeight);
	}

	private void AppearPopupView()
	{
        this.scaleParent.transform.localScale = Vector3.zero;
		// The food model parent's scale is saved before it is zeroed, so the tween below grows it
		// back to that same size.
		var scaleValue = this.foodModel.transform.parent.localScale;
		this.foodModel.transform.parent.localScale = Vector3.zero;
		// Only this 0.4 s tween calls OpenPopup, so the feeder animation starts after the popup
		// has fully grown.
		LeanTween.scale (this.scaleParent, Vector3.one, 0.4f).setEase (LeanTweenType.easeOutBack).setOnComplete (this.OpenPopup);
		LeanTween.scale (this.foodModel.transform.parent.gameObject, scaleValue, 0.3f);
	}

	public void DispearPopupView()
	{
		gameData.hideFeedTipHandSignal.Dispatch(1);
		gameData.hideFeedTipHandSignal.Dispatch(2);
		gameData.hideFeedTipHandSignal.Dispatch(3);
		foodModel.transform.parent.localScale = Vector3.zero;
		this.ClosePopup();
	}

	private void OpenPopup()
	{
		StartCoroutine (this.PlayOpenFeederAnim ());
        
        gameData.showFeedGameTopUISignal.Dispatch();
	}

	private void ClosePopup()
	{
		// Reports the milk round as finished before the popup object is destroyed.
		gameData.FeedMiniGameOverSignal.Dispatch (FeedFoodType.Milk);
		Destroy (this.gameObject);
	}

    private void ProcessNameButtonClick(string pName)
    {
        switch (pName)
        {
            case "Feed_Game_OK":
                this.DispearPopupView();
                break;
        }
    }

	#region 小动画

	private IEnumerator PlayOpenFeederAnim()
	{
		this.feederAnim.Play("milk_pour_milk");
		// Waits the clip's full length, then moves and rotates the camera together over 0.4 s.
		yield return new WaitForSeconds(this.feederAnim.GetClip("milk_pour_milk").length);
		LeanTween.moveLocal (this.modelCamera.gameObject, new Vector3(-15 , 87 , 103), 0.4f);
		LeanTween.rotateLocal (this.modelCamera.gameObject, new Vector3(-3 , -180 , 0), 0.4f);
		yield return new WaitForSeconds (0.4f);
	}

    private IEnumerator PlayCloseFeederAnim()
    {
        this.feederAnim.Play("milk_pour_milk0");
        yield return new WaitForSeconds(this.feederAnim.GetClip("milk_pour_milk0").length);
        // Closing goes through the name-button signal, so ProcessNameButtonClick runs
        // DispearPopupView just as a press of the OK button would.
        this.nameButtonSignal.Dispatch("Feed_Game_OK");
    }
	#endregion

	private void ProcessUiItemDrag(int pDragStatus , Vector3 pDeltaPos)
	{
		switch(pDragStatus)
		{
		    case 2:
			        // The drag feeder sends status 2 with a count of 3 when its fill bar
			        // completes; every other status is ignored.
			        if(this.gameData.curMilkAddPowderTime >= 3)
			        {
				        StartCoroutine(this.PlayCloseFeederAnim());
			        }
			    break;
		}
	}
}
