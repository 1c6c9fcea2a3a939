/*
 * One pacifier slot button inside the pacifier panel, with a lock state kept apart from the other
 * slots. InitStatus unlocks it through neverLocked or an owned product and otherwise shows a lock
 * badge or a free-with-video badge. A click on a locked slot requests a video or opens the mini
 * store, and a click on an unlocked slot moves the highlight and broadcasts the slot index to
 * BedRoomPacifierTool.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TabTale.Zenmenia;
using TabTale;
using Zenject;
using TabTale.Publishing;

public class BedRoomPacifierToolButton : CUIBaseButton {

	[SerializeField]
	protected BedRoomPacifierSelect selectImg = null;
	public int index;
	[SerializeField]
	private GameObject getfreeUI;
	[SerializeField]
	private GameObject lockUI;
	[SerializeField]
	private GameObject getFreeEffect;
	[SerializeField]
	private bool neverLocked;
	[SerializeField]
	private GameProductId targetProductId = GameProductId.AllItems;

	private bool isUnLocked;
	private bool rvIsReady;
	[Inject]
	public SoundManager soundManager { get; set; }

	[Inject]
	public GameData gameData {get; set;}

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
	protected override void OnButtonDown (PointerEventData eventData)
	{
		base.OnButtonDown (eventData);
		// The sound plays on press; the lock and select logic waits for the click.
		soundManager.PlaySound (CustomSoundMapping.Map.itemUIClick, SoundLayer.Main, false);
	}

	protected override void OnButtonClick (PointerEventData eventData)
	{
		base.OnButtonClick (eventData);
		if (!isUnLocked) {
			if (rvIsReady) {
				rewardAdResultSignal.AddListener (RewardResultEvent);
				// The key joins the tool name and the slot index, so index 2 gives "Pacifier_2"
				// and a video unlocks only this slot.
				requestRvSignal.Dispatch (new GameElementData (GameElementType.State, BedRoomToolType.Pacifier.ToString () + "_" + index, 0));
				// Dragging is stopped in both locked branches.
				stopDrag (true, true);
			} else {
				showMiniStoreSignal.Dispatch (false);
				stopDrag (true, true);
			}
		
		} else {
			if (selectImg != null) {
				selectImg.setSelect (rect.anchoredPosition, index);
				BedRoomData.Instance.bedRoomSelectToolIndex.Dispatch (BedRoomToolType.Pacifier, index);
			}
		}
	}

	/// <summary>
	/// Does the same as an unlocked click but without the lock check or the sound;
	/// BedRoomPacifierTool.show calls it to preselect a slot.
	/// </summary>
	public  void selectThis(){
		if (selectImg != null) {
			selectImg.setSelect (rect.anchoredPosition, index);
			BedRoomData.Instance.bedRoomSelectToolIndex.Dispatch (BedRoomToolType.Pacifier, index);
		}
	}

	protected override void OnRegister ()
	{
		base.OnRegister ();
		refreshRvSignal.AddListener (InitStatus);
	}

	protected override void OnUnRegister ()
	{
		base.OnUnRegister ();
		refreshRvSignal.RemoveListener (InitStatus);
		rewardAdResultSignal.RemoveListener (RewardResultEvent);
	}

	void Start(){
		InitStatus ();
	}



	/// <summary>
	/// Unlike the drag button, the lock state here never changes canDrag.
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
		} else {
			string productBundle = gameData.GetProductBundleIdentifier (targetProductId);
			isUnLocked = inventoryStateModel.HasItem (productBundle);
			if (!isUnLocked) {
				rvIsReady = pluginManager.IsRvReady;
				if (lockUI != null) {
					lockUI.SetActive (!rvIsReady);
				}
				if (getfreeUI != null) {
					getfreeUI.SetActive(rvIsReady);
				}



			} else {
				if (lockUI != null) {
					lockUI.SetActive (false);
				}
				if (getfreeUI != null) {
					getfreeUI.SetActive (false);
				}
			}
		}
	}

	void RewardResultEvent(bool pResult,GameElementData pData){
		if (pData.key != BedRoomToolType.Pacifier.ToString () + "_" + index) {
			return;
		}
		if (pResult) {
			if (getFreeEffect != null) {
				GameObject effect = Instantiate (getFreeEffect);
				// The effect is parented to the button itself, at its origin.
				effect.transform.SetParent (transform);
				effect.transform.localPosition = Vector3.zero;
				effect.transform.localEulerAngles = Vector3.zero;
				effect.transform.localScale = new Vector3 (160f, 130f,1f);
			}
			neverLocked = true;
		}
		// Refreshes every listening button; this one then reads neverLocked and hides its badges.
		refreshRvSignal.Dispatch ();
		rewardAdResultSignal.RemoveListener (RewardResultEvent);
	}
}
