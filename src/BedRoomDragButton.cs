/*
 * Lets the player drag one bedroom tool from the side panel onto the baby character and starts
 * that tool's reaction. InitStatus decides whether the tool is unlocked, either through the
 * neverLocked flag or an owned product, and shows a lock badge or a free-with-video badge when it
 * is not. A tap on a locked tool requests a rewarded video or opens the mini store. On an unlocked
 * tool, pressing shows a guide from the button to the character, OnBeginDrag caches the
 * character's capsule collider, and OnDrag raycasts the pointer against it. A hit picks a
 * reaction, sends it through BedRoomData signals and broadcasts bedRoomToolsEnableDrag(false) so
 * every tool button stops dragging.
 */
using TabTale;
using TabTale.Publishing;
using Zenject;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.EventSystems;

public class BedRoomDragButton : CUIBaseButton {
	[SerializeField] BedRoomToolType toolType;
	/// <summary>
	/// Capsule collider of the current character, cached in OnBeginDrag; OnDrag does nothing while
	/// it is null.
	/// </summary>
	private CapsuleCollider cc = null;
	[SerializeField]
	private GameObject getfreeUI;
	[SerializeField]
	private GameObject lockUI;
	[SerializeField]
	private GameObject getFreeEffect;
	/// <summary>
	/// Set in the inspector and also set to true after a successful rewarded video, after which
	/// InitStatus treats the tool as unlocked without checking inventory.
	/// </summary>
	[SerializeField]
	private bool neverLocked;
	[SerializeField]
	private GameProductId targetProductId = GameProductId.AllItems;
	private bool isUnLocked;
	/// <summary>
	/// Cached from pluginManager.IsRvReady in InitStatus only while the tool is locked;
	/// OnButtonDown uses it to choose between requesting a video and opening the mini store.
	/// </summary>
	private bool rvIsReady;

	[Inject]
	public GameData gameData {get; set;}

	[Inject]
	public SoundManager soundManager { get; set; }

	[Inject]
	public GameMainController mainController{get;set;}

	[Inject]
	public GamePlayerDressController dressController{get;set;}
	[Inject]
	public RequestRefreshButtonRvSignal refreshRvSignal {get;set;}
	[Inject]
	public IRewardedAds rewardedAds {get;set;}
	[Inject]
	public  RequestRewardedAdsSignal requestRvSignal {get;set;}
	[Inject]
	public RewardedAdResultSignal rewardAdResultSignal {get;set;}
	[Inject]
	public InventoryStateModel inventoryStateModel {get;set;}
	[Inject]
	public GamePluginManager pluginManager{get;set;}
	[Inject]
	public GameShowMiniStoreSignal showMiniStoreSignal {get;set;}

	protected override void OnEnable ()
	{
		base.OnEnable ();
		// Drag offset scaled from a 1024-pixel-wide reference: at Screen.width 2048 it is (-80,
		// 80), at 512 it is (-20, 20).
		dragOff = new Vector2 (-40f * (Screen.width / 1024f), 40f * (Screen.width / 1024f));
		// Every drag button listens to this shared signal, so one button's successful drop
		// disables dragging on all of them.
		BedRoomData.Instance.bedRoomToolsEnableDrag.AddListener (bedRoomToolsEnableDragHandler);
	}

	protected override void OnDisable ()
	{
		base.OnDisable ();
		BedRoomData.Instance.bedRoomToolsEnableDrag.RemoveListener (bedRoomToolsEnableDragHandler);
	}

	protected override void OnRegister ()
	{
		base.OnRegister ();
		// Any refresh request re-evaluates the lock state, including the one RewardResultEvent
		// sends after a video.
		refreshRvSignal.AddListener (InitStatus);
	}

	protected override void OnUnRegister ()
	{
		base.OnUnRegister ();
		refreshRvSignal.RemoveListener (InitStatus);
		// Also drops a reward listener still pending from a tap whose video result never arrived.
		rewardAdResultSignal.RemoveListener (RewardResultEvent);
	}

	void Start(){
		InitStatus ();
	}

	/// <summary>
	/// False always stops dragging; true re-enables it only when the tool is currently unlocked,
	/// re-reading inventory through checkisCanDrag.
	/// </summary>
	void bedRoomToolsEnableDragHandler (bool b)
	{
		if (!b) {
			canDrag = false;
		} else {
			canDrag = checkisCanDrag ();
		}
		if (!b) {
			stopDrag (true, true);
		}
	}

	protected override void OnButtonDown (PointerEventData eventData)
	{
		base.OnButtonDown (eventData);
		soundManager.PlaySound (CustomSoundMapping.Map.CategoryButtonClick, SoundLayer.Main, false);
		// A locked tool never starts the guide; the tap goes to a video or to the store depending
		// on rvIsReady as last cached by InitStatus.
		if (!isUnLocked) {
			if (rvIsReady) {
				pluginManager.LogEvent ("Rewarded_Videos_Available_Clicked", "Video", "Bedroom_" + toolType.ToString ());
				// The listener is added per request and removed in RewardResultEvent or when the
				// button goes, so each tap waiting on a video holds one subscription.
				rewardAdResultSignal.AddListener (RewardResultEvent);
				// The request key is the tool name, which RewardResultEvent compares so it can
				// ignore results meant for other buttons.
				requestRvSignal.Dispatch (new GameElementData (GameElementType.State, toolType.ToString (), 0));
			} else {
				showMiniStoreSignal.Dispatch (false);
			}
		} else {
			if (!canDrag) {
				return;
			}
			// The guide is hidden first and then shown again with fresh points, so an earlier
			// guide does not stay on screen.
			BedRoomData.Instance.bedroomShowGuide.Dispatch (false, new Vector2[] { Vector2.zero, Vector2.zero }, false, false);
			// The guide ends 100 units above the character's screen point, and it starts offset
			// from the button by (+50, -25) in UI camera space.
			Vector3 guideEnd = ParkData.WorldToScenePoint (dressController.mCurCharacterTrans.position);
			guideEnd.y += 100;
			Vector3 guideStart = ParkData.WorldToScenePointForUI (GameObject.Find ("Camera_UI").GetComponent<Camera> (), transform.position);
			guideStart.x += 50;
			guideStart.y -= 25;
			BedRoomData.Instance.bedroomShowGuide.Dispatch (true, new Vector2[] { guideStart,guideEnd}, true, true);
		}
		 
	}

	protected override void OnButtonUp (PointerEventData eventData)
	{
		base.OnButtonUp (eventData);
		// Releasing the press always hides the guide, whether or not a drag happened.
		BedRoomData.Instance.bedroomShowGuide.Dispatch (false, new Vector2[] { Vector2.zero, Vector2.zero }, false, false);
	}

	protected override void OnBeginDrag (PointerEventData eventData)
	{
		base.OnBeginDrag (eventData);
		// Closes any open tool panel before the drag begins.
		BedRoomData.Instance.bedRoomShowTool.Dispatch (BedRoomToolType.None);
		// The character is looked up at each drag start, so a change of current character is
		// picked up.
		cc = dressController.mCurCharacterController.gameObject.GetComponent<CapsuleCollider> ();
	}

	/// <summary>
	/// Three outcomes: neverLocked or an owned product unlocks the tool and hides both badges;
	/// otherwise dragging is blocked and exactly one badge shows, the free badge when a video is
	/// ready and the lock when it is not.
	/// </summary>
	void InitStatus(){
		if (neverLocked) {
			isUnLocked = true;
			if (lockUI != null) {
				lockUI.SetActive (false);
			}
			if (getfreeUI != null) {
				getfreeUI.SetActive (false);
			}
			canDrag = true;

		} else {
			string productBundle = gameData.GetProductBundleIdentifier (targetProductId);
			isUnLocked = inventoryStateModel.HasItem (productBundle);
			if (!isUnLocked) {
				rvIsReady = pluginManager.IsRvReady;
				if (rvIsReady) {
					// The impression is logged on every pass that finds a video ready, including
					// each refresh.
					pluginManager.LogEvent ("Rewarded_Videos_Available_Impression", "Video", "Bedroom_" + toolType.ToString ());
				}
				if (lockUI != null) {
					lockUI.SetActive (!rvIsReady);
				}
				if (getfreeUI != null) {
					getfreeUI.SetActive (rvIsReady);
				}
				canDrag = false;
			} else {
				if (lockUI != null) {
					lockUI.SetActive (false);
				}
				if (getfreeUI != null) {
					getfreeUI.SetActive (false);
				}
				canDrag = true;
			}
		}
	}

	/// <summary>
	/// Besides returning the result, this overwrites isUnLocked from inventory when the tool is not
	/// neverLocked.
	/// </summary>
	bool checkisCanDrag(){
		if (neverLocked) {
			return true;
		}
		string productBundle = gameData.GetProductBundleIdentifier (targetProductId);
		isUnLocked = inventoryStateModel.HasItem (productBundle);
		return isUnLocked;
	}

	/// <summary>
	/// Runs for every rewarded result on the shared signal; only a result whose key equals this
	/// tool's name is handled, and only then is the listener removed.
	/// </summary>
	void RewardResultEvent(bool pResult,GameElementData pData){
		if (pData.key != toolType.ToString ()) {
			return;
		}
		if (pResult) {
			if (getFreeEffect != null) {
				// The effect is placed at the origin of the button's parent with a fixed (160,
				// 130, 1) scale.
				GameObject effect = Instantiate (getFreeEffect);
				effect.transform.SetParent (transform.parent);
				effect.transform.localPosition = Vector3.zero;
				effect.transform.localEulerAngles = Vector3.zero;
				effect.transform.localScale = new Vector3 (160f, 130f,1f);
			}
			neverLocked = true;
		}
		// Triggers InitStatus on every listening button, so this one unlocks now that neverLocked
		// is set, and locked buttons re-read video readiness.
		refreshRvSignal.Dispatch ();
		rewardAdResultSignal.RemoveListener (RewardResultEvent);
	}

	protected override void OnDrag (PointerEventData eventData)
	{
		base.OnDrag (eventData);
		// cc stays null until a drag has begun, so a drag without OnBeginDrag is ignored.
		if (cc != null) {
			Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
			RaycastHit hit;
			// Only a pointer ray that hits the character's capsule counts as a drop; otherwise the
			// drag goes on.
			if (cc.Raycast (ray, out hit, Mathf.Infinity)) {
				BedRoomData.Instance.showBedRoomHitHeadArea.Dispatch (false);
				BedRoomData.Instance.bedroomShowGuide.Dispatch (false, new Vector2[] { Vector2.zero, Vector2.zero }, false, false);
				switch (toolType) {
				case BedRoomToolType.Pacifier:
				case BedRoomToolType.BabyBear:
					// Dragging stops before the mood check; with mood at zero or below the tool is
					// released and the final disable broadcast is skipped.
					stopDrag (false, true);
					if (gameData.curMoodValue <= 0) {
						return;
					}
					BedRoomData.Instance.toggleBedroomWant.Dispatch (BedRoomToolType.None, false);
					// getRandom gives 2 to 5 for the bear and 1, 2, 4 or 5 for the pacifier.
					int result = getRandom (toolType);
					BedRoomBabyIsLike like = BedRoomData.Instance.getIsLike ();
					// When the baby currently wants this very tool, the reaction is forced to
					// Unlike and uses the wanted index instead of the random one.
					if (BedRoomData.Instance.currentWant != null && BedRoomData.Instance.currentWant.type == toolType) {
						like = BedRoomBabyIsLike.Unlike;
						result = BedRoomData.Instance.currentWant.index;
					}
					// Unlike opens the tool panel and uses the tool with false and the chosen
					// index; Like uses it at once with true and a fixed index, 3 for the pacifier
					// and 1 for the bear; any other result throws the tool with matching
					// animations.
					if (like == BedRoomBabyIsLike.Unlike) {
						BedRoomData.Instance.currentUseToolType = toolType;
						BedRoomData.Instance.bedRoomToggleRightPanel.Dispatch (false);
						BedRoomData.Instance.bedRoomShowTool.Dispatch (toolType);
						BedRoomData.Instance.bedRoomUseTool.Dispatch (toolType, false, result);
					} else if (like == BedRoomBabyIsLike.Like) {
						BedRoomData.Instance.bedRoomToggleRightPanel.Dispatch (false);
						BedRoomData.Instance.bedRoomUseTool.Dispatch (toolType, true, toolType == BedRoomToolType.Pacifier ? 3 : 1);
					} else {
						BedRoomData.Instance.unLikeToolChangeColor.Dispatch (toolType, toolType == BedRoomToolType.Pacifier ? 3 : 1);
						BedRoomData.Instance.bedRoomToggleRightPanel.Dispatch (false);
						gameData.EnableMoodAutoReduceSignal.Dispatch (false);
						BedRoomData.Instance.currentUseToolType = toolType;
						if (toolType == BedRoomToolType.BabyBear) {
							BedRoomData.Instance.bedRoomThrow.Dispatch (toolType);
							BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Body, BedRoomData.BED_BABY_THROW_Bear);
							BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Bear, BedRoomData.BED_THROW_BEAR);
						} else {
							BedRoomData.Instance.bedRoomThrow.Dispatch (toolType);
							BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Body, BedRoomData.BED_BABY_THROW_PACIFIER);
							BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Pacifier, BedRoomData.BED_THROW_PACIFIER);
						}
					}
					break;
				case BedRoomToolType.Radio:
					stopDrag (false, true);
					if (gameData.curMoodValue <= 0) {
						// The radio result is cleared to None when mood is out, so no earlier
						// result remains.
						BedRoomData.Instance.listenToTheRadioResult = BedRoomBabyIsLike.None;
						return;
					}
					BedRoomData.Instance.currentUseToolType = toolType;
					BedRoomData.Instance.toggleBedroomWant.Dispatch (BedRoomToolType.None, false);
					BedRoomData.Instance.inPlayRadioMusic = false;
					// The reaction is stored on BedRoomData; only a Throw dispatches bedRoomThrow
					// here, and the radio panel is shown in every case.
					BedRoomData.Instance.listenToTheRadioResult = BedRoomData.Instance.getIsLike ();
					BedRoomData.Instance.bedRoomToggleRightPanel.Dispatch (false);
					gameData.EnableMoodAutoReduceSignal.Dispatch (false);
					if (BedRoomData.Instance.listenToTheRadioResult == BedRoomBabyIsLike.Like || BedRoomData.Instance.listenToTheRadioResult == BedRoomBabyIsLike.Throw) {
						if (BedRoomData.Instance.listenToTheRadioResult == BedRoomBabyIsLike.Throw) {
							BedRoomData.Instance.bedRoomThrow.Dispatch (toolType);
							BedRoomData.Instance.currentUseToolType = toolType;
						}
					}
					BedRoomData.Instance.bedRoomShowTool.Dispatch (toolType);
					break;
				case BedRoomToolType.Book:
					// Book and bottle release the tool fully when mood is out, and otherwise stop
					// dragging with both flags false.
					if (gameData.curMoodValue <= 0) {
						stopDrag (true, true);
						return;
					}
					BedRoomData.Instance.toggleBedroomWant.Dispatch (BedRoomToolType.None, false);
					BedRoomData.Instance.inBookPlayBgMusic = true;
					stopDrag (false, false);
					gameData.EnableMoodAutoReduceSignal.Dispatch (false);
					BedRoomData.Instance.bedRoomToggleRightPanel.Dispatch (false);
					// A Throw plays the throw animations; any other reaction clears the sing
					// prompt flags and shows the book panel.
					if (BedRoomData.Instance.getIsLike () == BedRoomBabyIsLike.Throw) {
						BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Body, BedRoomData.BED_BABY_THROW_BOOK);
						BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Book, BedRoomData.BED_THROW_BOOK);
						BedRoomData.Instance.bedRoomThrow.Dispatch (toolType);
						BedRoomData.Instance.currentUseToolType = toolType;
					} else {
						BedRoomData.Instance.hasKnowSingPrompt = false;
						BedRoomData.Instance.showKnowSingPrompt = false;
						BedRoomData.Instance.androidHasKnowSingPrompt = false;
						BedRoomData.Instance.bedRoomShowTool.Dispatch (toolType);
					}
					break;
				case BedRoomToolType.FeedingBottle:
					if (gameData.curMoodValue <= 0) {
						stopDrag (true, true);
						return;
					}
					stopDrag (false, false);
					BedRoomData.Instance.toggleBedroomWant.Dispatch (BedRoomToolType.None, false);
					gameData.EnableMoodAutoReduceSignal.Dispatch (false);
					BedRoomData.Instance.bedRoomToggleRightPanel.Dispatch (false);
					BedRoomBabyIsLike bottleLike = BedRoomData.Instance.getIsLike ();
					// Throw plays the throw animations and sets inClearScreen, Like opens the
					// bottle panel, and any other reaction uses the bottle at once with false and
					// index 1.
					if (bottleLike == BedRoomBabyIsLike.Throw) {
						BedRoomData.Instance.inClearScreen = true;
						BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Body, BedRoomData.BED_BABY_THROW_MILK);
						BedRoomData.Instance.bedRoomPlayAnimation.Dispatch (BedRoomAnimationAvatar.Bottle, BedRoomData.BED_THROW_MILK);
						BedRoomData.Instance.bedRoomThrow.Dispatch (toolType);
						BedRoomData.Instance.currentUseToolType = toolType;
					} else if (bottleLike == BedRoomBabyIsLike.Like) {
						BedRoomData.Instance.bedRoomShowTool.Dispatch (toolType);
					} else {
						BedRoomData.Instance.currentUseToolType = toolType;
						BedRoomData.Instance.bedRoomUseTool.Dispatch (toolType, false, 1);
					}
					break;
				}
				// Reached only after a drop on the character that did not return early; it
				// disables dragging on every tool button.
				BedRoomData.Instance.bedRoomToolsEnableDrag.Dispatch (false);
			}
		}
	}

	/// <summary>
	/// Random.Range with ints excludes the upper bound, so the roll is 1 to 5; the bear rerolls on
	/// 1 and the pacifier on 3. Example: a pacifier rolls 3, calls itself, rolls 4 and returns 4.
	/// Other tool types keep the first roll.
	/// </summary>
	private int getRandom(BedRoomToolType type){
		int result = Random.Range (1, 6);
		switch (type) {
		case BedRoomToolType.BabyBear:
			if (result == 1) {
				result = getRandom (type);
			}
			break;
		case BedRoomToolType.Pacifier:
			if (result == 3) {
				result = getRandom (type);
			}
			break;
		}
		return result;
	}

	 
}
