/*
 * Drives one draggable feeder item in the feed mini game. InitStatus marks the item usable from
 * neverLocked or an owned product bundle. Otherwise it shows a get-free badge when a rewarded
 * video is ready and a lock badge when not, and pressing a locked item requests the video or opens
 * the mini store. Dragging shows the 3D feeder and a fill bar and tilts the feeder toward
 * checkTrans; in range, Update grows the bar. A full bar sets curMilkAddPowderTime to 3,
 * dispatches drag status 2 and forces a pointer-up.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using TabTale;
using TabTale.Zenmenia;

public class FeedMiniGameDragFeederView : TallenorUIDragView
{
   

	[SerializeField]
	private GameObject getfreeUI;
	[SerializeField]
	private GameObject lockUI;
	[SerializeField]
	private GameObject getFreeEffect;
	/// <summary>
	/// When set, InitStatus treats the item as unlocked without checking inventory; a successful
	/// rewarded video also sets it.
	/// </summary>
	[SerializeField]
	private bool neverLocked;
	[SerializeField]
	private TabTale.Zenmenia.GameProductId targetProductId = TabTale.Zenmenia.GameProductId.AllItems;
	private bool isUnLocked;
	private bool rvIsReady;
	private int recordSiblingIndex;
	[SerializeField]
	public int itemIndex;
	[SerializeField]
	public FeedFoodType foodType;
	private string itemName;
	private string useItemFirstFlow;
	[SerializeField]
	private GameObject feederModel;
	[SerializeField]
	private GameObject rotateTipUI;
	[SerializeField]
	private Transform checkTrans;
	[SerializeField]
	public UnityEngine.UI.Image fillAmountImage;
	private Transform recordFillParent;

	private ParticleSystem effectParticle;

	/// <summary>
	/// Ends the wait loop in ShowTipAfterUnhandleTime; a press sets it, and so does the loop itself
	/// once the tip is shown.
	/// </summary>
	private bool handledTool;
	public float unhandleTime = 5;
	/// <summary>
	/// True while the feeder was last seen within range of checkTrans; each OnDrag clears it before
	/// testing the distance again, and Update grows the bar only while it holds.
	/// </summary>
	private bool fillImageWorked;
	/// <summary>
	/// Keeps the pour sound to one start per show/stop pair of the particle effect.
	/// </summary>
	private bool isAudioPlayed = false;






	#region signal

	[Inject]
	public TabTale.Zenmenia.RequestRefreshButtonRvSignal refreshRvSignal
	{
		get;
		set;
	}
	[Inject]
	public TabTale.Publishing.IRewardedAds rewardedAds
	{
		get;
		set;
	}
	[Inject]
	public RequestRewardedAdsSignal requestRvSignal
	{
		get;
		set;
	}
	[Inject]
	public RewardedAdResultSignal rewardAdResultSignal
	{
		get;
		set;
	}
	[Inject]
	public TabTale.Zenmenia.GameRecordStateModel recordStateModel
	{
		get;
		set;
	}

    [Inject]
    public TabTale.InventoryStateModel inventoryStateModel {
        get;
        set;
    }

	[Inject]
	public TabTale.Zenmenia.GamePluginManager pluginManager
	{
		get;
		set;
	}

    [Inject]
    public TabTale.Zenmenia.GameShowMiniStoreSignal showMiniStoreSignal
    {
        get;
        set;
    }


	#endregion


	#region implemented abstract members of GameView

	protected override void OnRegister ()
	{
		base.OnRegister ();
		// Scaled to twice its size; it is disabled again at the end of this method and only shown
		// while a drag is active.
		this.feederModel.transform.localScale = Vector3.one * 2;
		this.feederModel.SetActive (true);

		this.effectParticle = this.GetComponentInChildren<ParticleSystem> ();
		if (this.effectParticle != null) {
			this.effectParticle.playOnAwake = false;
		}
		this.StopEffectParticle ();
		this.lockUI.SetActive (false);
		this.getfreeUI.SetActive (false);
		// E.g. foodType Milk with itemIndex 0 gives "Milk_0", the key used for ad requests,
		// analytics labels and matching ad results.
		itemName = foodType.ToString () + "_" + itemIndex.ToString ();
		// Saved to the record state the first time the feeder reaches checkTrans; once it exists,
		// the first-use hand tip is replaced by a delayed one.
		useItemFirstFlow = "useItem_" + this.foodType.ToString () + "_firtFlow";
		// Scale, angle and parent are recorded so OnPointerUp can put the icon back where it
		// started.
		recordScale = transform.localScale;
		recordAngle = transform.localEulerAngles;
		recordParent = transform.parent;
		recordSiblingIndex = transform.GetSiblingIndex ();
		this.refreshRvSignal.AddListener (this.InitStatus);
		this.checkTrans.localScale = Vector3.zero;
		this.gameData.feedStartUseItemSignal.AddListener (ProcessStartUseItemEvent);
		this.gameData.feedTipHandFinishedSignal.AddListener (ProcessHandTipFinishedEvent);
		this.feederModel.SetActive (false);
		// The bar's parent is hidden by zero scale and its original parent is kept, so
		// HideFillProcessBar can return it after ShowFillProcessBar has moved it onto this icon.
		this.fillAmountImage.transform.parent.localScale = Vector3.zero;
		this.recordFillParent = this.fillAmountImage.transform.parent.parent;
	}

	protected override void OnUnRegister ()
	{
		if (this.feederModel != null) {
			Destroy (this.feederModel);
			this.feederModel = null;
		}
		this.gameData.feedStartUseItemSignal.RemoveListener (ProcessStartUseItemEvent);
		this.gameData.feedTipHandFinishedSignal.RemoveListener(ProcessHandTipFinishedEvent);
		this.refreshRvSignal.RemoveListener (this.InitStatus);
		this.rewardAdResultSignal.RemoveListener (RewardResultEvent);
		base.OnUnRegister ();
	}
	#endregion
	private void Start()
	{
		// Resets the shared pour count when this view starts; the milk popup checks this count
		// before it closes.
		this.gameData.curMilkAddPowderTime = 0;
		this.uiCamera = GetComponentInParent<Camera> ();
		this.InitStatus ();
	}

	private void Update()
	{
		if (this.fillImageWorked) {
			// Fills at 0.25 per second, so an empty bar is full after 4 seconds in range; the
			// clamp keeps it at 1 or below.
			if (this.fillAmountImage.fillAmount < 1) {
				this.fillAmountImage.fillAmount = Mathf.Clamp (this.fillAmountImage.fillAmount + Time.deltaTime * 0.25f, 0 , 1);
				if (this.fillAmountImage.fillAmount >= 1) {
					this.fillImageWorked = false;
					this.gameData.curMilkAddPowderTime = 3;
					// Status 2 with a count of 3 is what the milk popup waits for before playing
					// its closing clip.
					this.gameData.dragUISignal.Dispatch (2 , Vector3.zero);
					this.curEventSystem.enabled = false;
					// Forces the drop, so the icon, model and bar reset just as if the player had
					// let go.
					OnPointerUp (this.curPointEventData);
					this.curEventSystem.enabled = true;
				}
			}
		}
	}

	private void ProcessStartUseItemEvent()
	{
		// Only the item at index 0 drives the hand tip, so its siblings don't dispatch it as well.
		if (this.itemIndex != 0) {
			return;
		}
		if (this.recordStateModel.HasStringKey (this.useItemFirstFlow)) {
			StartCoroutine(ShowTipAfterUnhandleTime());
			return;
		}
		// First use: tip hand 3 is shown at once, pointing from the first child of this item's
		// grandparent to checkTrans.
		gameData.showFeedTipHandSignal.Dispatch(3 , false , new Vector3[]{this.transform.parent.parent.GetChild(0).position , this.checkTrans.position});
	}

	private void ProcessHandTipFinishedEvent(int pIndex)
	{
		if (pIndex != 3 || this.itemIndex != 0) {
			return;
		}
		this.StartCoroutine (this.ShowTipAfterUnhandleTime ());
	}

	private IEnumerator ShowTipAfterUnhandleTime()
	{
		var curUnHandleTime = Time.time + this.unhandleTime;
		this.handledTool = false;
		bool pWork = false;
		while (!this.handledTool) {
			// Once the deadline passes, the tip is shown a single time; setting handledTool then
			// ends the loop, as does any press in the meantime.
			if (curUnHandleTime < Time.time && !pWork) {
				gameData.showFeedTipHandSignal.Dispatch(3 , false , new Vector3[]{this.transform.parent.parent.GetChild(0).position , this.checkTrans.position});
				this.handledTool = true;
				pWork = true;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	public override void OnPointerDown (PointerEventData eventData)
	{
		base.OnPointerDown (eventData);
		this.transform.localScale = this.toScale;
		this.handledTool = true;
		this.gameData.hideFeedTipHandSignal.Dispatch(3);

		// A locked item never drags: both branches cancel the press through StopDragItem, after
		// either requesting a video or opening the mini store.
		if (!isUnLocked) {
			this.gameData.hideFeedTipHandSignal.Dispatch(2);
			if (this.rvIsReady) {
				this.pluginManager.LogEvent ("Rewarded_Videos_Available_Clicked", "Video", "Kitchen_" + this.itemName);
				// The listener is removed in RewardResultEvent only for the matching item key, or
				// when the view unregisters.
				rewardAdResultSignal.AddListener (RewardResultEvent);
				requestRvSignal.Dispatch (new GameElementData (GameElementType.State, this.itemName, 0));
				StopDragItem ();
			} else {

			    this.showMiniStoreSignal.Dispatch(false);

			    StopDragItem ();
			}
		}
	}

	public override void OnPointerUp (PointerEventData eventData)
	{
		base.OnPointerUp (eventData);
		this.fillImageWorked = false;
		transform.SetParent (recordParent);
		transform.localScale = recordScale;
		transform.localPosition = Vector3.zero;
		transform.localEulerAngles = recordAngle;
		this.feederModel.SetActive(false);
		this.GetComponent<UnityEngine.UI.Image> ().color = Color.white;
		this.gameData.hideFeedTipHandSignal.Dispatch (2);
		this.HideFillProcessBar ();
		this.StopEffectParticle ();
	}
	public override void OnBeginDrag (PointerEventData eventData)
	{
		base.OnBeginDrag (eventData);
		transform.SetParent (moveParent);
		if (this.rotateTipUI != null) {
			this.rotateTipUI.SetActive (false);
		}
		this.GetComponent<UnityEngine.UI.Image> ().color = Color.clear;
		this.feederModel.SetActive (true);
		this.ShowFillProcessBar ();
	}

	public override void OnDrag (PointerEventData eventData)
	{
		base.OnDrag (eventData);
		// Once the bar is full, the icon stops following the pointer until the forced pointer-up
		// resets it.
		if (this.fillAmountImage.fillAmount >= 1) {
			return;
		}
		transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
		transform.position = transform.TransformPoint (offsetPos);
		var checkPos = transform.TransformPoint (rayPos);

		this.fillImageWorked = false;
		// Squared distance. The tilt is (1 - dis/6) * 70 degrees, clamped to 0..70: dis 0 gives
		// 70, dis 3 gives 35, and dis 6 or more gives 0. Pouring only counts below dis 2, where
		// the target tilt is above about 46.7.
		var dis = Vector3.SqrMagnitude(this.checkTrans.position - checkPos);
		var eulerAngle = Vector3.forward * Mathf.Clamp((1 - dis / 6.0f) * 70 , 0 , 70);

		if (dis < 2) {
			this.gameData.hideFeedTipHandSignal.Dispatch(2);
			this.fillImageWorked = true;
			this.ShowEffectParticle ();
			if (!this.recordStateModel.HasStringKey (this.useItemFirstFlow)) {
				this.recordStateModel.SetString (this.useItemFirstFlow, "firstFlow");
			}
		} else {
			this.StopEffectParticle ();
		}

		// Eases the model toward the target tilt instead of snapping to it; Vector3.Lerp clamps 45
		// × deltaTime to 1, so any frame longer than about 22 ms jumps straight to the target.
		feederModel.transform.localEulerAngles = Vector3.Lerp(this.feederModel.transform.localEulerAngles, eulerAngle, Time.deltaTime * 45);
	}

	public override void OnEndDrag (PointerEventData eventData)
	{
		base.OnEndDrag (eventData);
		// Every release restarts the idle countdown for the tip hand.
		this.StartCoroutine (this.ShowTipAfterUnhandleTime ());
	}

	private void RewardResultEvent (bool pResult, GameElementData pData)
	{
		if (pData.key != itemName) {
			return;
		}
		if (pResult) {
			if (this.getFreeEffect != null) {
				var parObj = Instantiate (this.getFreeEffect);
				parObj.transform.SetParent (this.transform.parent);
				parObj.transform.localPosition = Vector3.zero;
				parObj.transform.localEulerAngles = Vector3.zero;
				parObj.transform.localScale = new Vector3 (160, 130, 1);
			}
			// The refresh dispatch below re-runs InitStatus, which is subscribed in OnRegister;
			// with this flag set, it unlocks the item and hides both badges.
			neverLocked = true;
		}
		
		this.refreshRvSignal.Dispatch ();
		this.rewardAdResultSignal.RemoveListener (RewardResultEvent);
	}


	private void ShowEffectParticle()
	{
		if (this.effectParticle == null) {
			return;
		}
		// Returning while the effect plays keeps the sound from restarting on every drag event.
		if (this.effectParticle.isPlaying) {
			return;
		}
		if(!this.isAudioPlayed){
			this.soundManager.PlaySound (new System.Collections.Generic.List<string>(){"5.05"} , TabTale.SoundLayer.Main , true);
			this.isAudioPlayed = true;
		}
		this.effectParticle.Play ();
	}

	private void StopEffectParticle()
	{
		if (this.effectParticle == null) {
			return;
		}
		if(this.isAudioPlayed){
			this.isAudioPlayed = false;
			this.soundManager.StopSound (new System.Collections.Generic.List<string>(){"5.05"} , TabTale.SoundLayer.Main);
		}
		this.effectParticle.Stop ();
	}

	private void ShowFillProcessBar()
	{
		this.fillAmountImage.transform.parent.localScale = Vector3.one;
		// Moved onto the dragged icon, so the bar follows it at a fixed offset.
		this.fillAmountImage.transform.parent.SetParent (transform);
		this.fillAmountImage.transform.parent.localPosition = new Vector3(-110 , 120 , 0);
	}

	private void HideFillProcessBar()
	{
		this.fillAmountImage.transform.parent.SetParent (recordFillParent);
		this.fillAmountImage.transform.parent.localScale = Vector3.zero;
	}

	private void StopDragItem()
	{
		// Ends the press early through OnPointerUp, which resets the icon, model, bar and
		// particles.
		curEventSystem.enabled = false;
		OnPointerUp(curPointEventData);
		curEventSystem.enabled = true;
	}

    
  
    private void InitStatus()
    {
	    if (neverLocked) {
		    this.isUnLocked = true;
		    lockUI.SetActive (false);
		    getfreeUI.SetActive (false);
		    return;
	    }
	    var bundleId = gameData.GetProductBundleIdentifier (targetProductId);
	    // Owning the target product's bundle unlocks the item; targetProductId defaults to
	    // AllItems.
	    this.isUnLocked = this.inventoryStateModel.HasItem (bundleId);
		if (!this.isUnLocked) {
			this.rvIsReady = this.pluginManager.IsRvReady;
			if (this.rvIsReady) {
				this.pluginManager.LogEvent("Rewarded_Videos_Available_Impression" , "Video" , "Kitchen_" + this.itemName);
			}
			// A locked item shows exactly one badge: get-free when a video is ready, the lock
			// otherwise.
			lockUI.SetActive (!rvIsReady);
			getfreeUI.SetActive (rvIsReady);
		
		} else {
			
			lockUI.SetActive (false);
			getfreeUI.SetActive (false);
		}
    }

}
