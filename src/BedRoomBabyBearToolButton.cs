/*
 * A selectable option in the baby bear picker that can be locked behind a purchase or unlocked by
 * watching a rewarded ad. InitStatus decides the lock state from neverLocked or inventory
 * ownership and toggles the lock and get-free overlays; it runs on Start and whenever
 * refreshRvSignal fires. Clicking a locked button either requests an ad or opens the mini store,
 * and clicking an unlocked one moves the selection highlight and broadcasts the index. An ad
 * result matching this button's key marks it unlocked and triggers a refresh of every registered
 * button.
 */
using UnityEngine;
using TabTale;
using UnityEngine.EventSystems;
using TabTale.Zenmenia;
using TabTale.Publishing;

public class BedRoomBabyBearToolButton : CUIBaseButton {
	
	[SerializeField]
	protected  BedRoomPacifierSelect selectImg;

	[InjectAttribute]
	public SoundManager soundManager {
		get;
		set;
	}
	
	[InjectAttribute]
	public GameData gameData {
		get;
		set;
	}

	[InjectAttribute]
	public RequestRefreshButtonRvSignal refreshRvSignal {
		get;
		set;
	}

	[InjectAttribute]
	public IRewardedAds rewardedAds {
		get;
		set;
	}
	
	[InjectAttribute]
	public RequestRewardedAdsSignal requestRvSignal {
		get;
		set;
	}
	
	[InjectAttribute]
	public RewardedAdResultSignal rewardAdResultSignal {
		get;
		set;
	}
	
	[InjectAttribute]
	public InventoryStateModel inventoryStateModel {
		get;
		set;
	}
	
	[InjectAttribute]
	public GamePluginManager pluginManager {
		get;
		set;
	}
	
	[InjectAttribute]
	public GameShowMiniStoreSignal showMiniStoreSignal {
		get;
		set;
	}

	[SerializeField]
	private GameObject getfreeUI;

	[SerializeField]
	private GameObject lockUI;

	[SerializeField]
	private GameObject getFreeEffect;

	[SerializeField]
	private GameProductId targetProductId = GameProductId.AllItems;
	
	[SerializeField]
	private bool neverLocked;

	/// <summary>
	/// isUnLocked and rvIsReady are set only by InitStatus.
	/// </summary>
	private bool isUnLocked = false;
	private bool rvIsReady = false;
	public int index = 0;

	protected override void OnButtonDown(PointerEventData eventData){
		base.OnButtonDown (eventData);
		this.soundManager.PlaySound (CustomSoundMapping.Map.itemUIClick, SoundLayer.Main, false);
	}
	
	protected override void OnButtonClick (PointerEventData eventData){
		base.OnButtonClick (eventData);
		if (!this.isUnLocked) {
			if (rvIsReady) {
				// Subscribed only while a request is pending; RewardResultEvent removes itself
				// once the matching result arrives.
				this.rewardAdResultSignal.AddListener (RewardResultEvent);
				// The key is the tool name plus the index, so index 3 gives "BabyBear_3";
				// RewardResultEvent builds the same string to ignore results meant for other
				// buttons.
				this.requestRvSignal.Dispatch (new GameElementData (GameElementType.State, BedRoomToolType.BabyBear.ToString() + "_" + this.index, 0));
				this.stopDrag (true, true);
			} else {
				this.showMiniStoreSignal.Dispatch (false);
				this.stopDrag (true, true);
			}
			return;
		}
		if (selectImg != null) {
			selectImg.setSelect (this.rect.anchoredPosition, this.index);
			BedRoomData.Instance.bedRoomSelectToolIndex.Dispatch (BedRoomToolType.BabyBear, this.index);	
		}
	}
	
	public void selectThis (){
		if (selectImg != null) {
			selectImg.setSelect (this.rect.anchoredPosition, this.index);
			BedRoomData.Instance.bedRoomSelectToolIndex.Dispatch (BedRoomToolType.BabyBear, this.index);	
		}
	}
	
	protected override void OnRegister (){
		base.OnRegister ();
		this.refreshRvSignal.AddListener (this.InitStatus);
	}
	
	protected override void OnUnRegister (){
		base.OnUnRegister ();
		this.refreshRvSignal.RemoveListener (this.InitStatus);
		this.rewardAdResultSignal.RemoveListener (RewardResultEvent);
	}
	
	void Start(){
		this.InitStatus ();
	}
	
	private void InitStatus(){
		if (this.neverLocked) {
			this.isUnLocked = true;
			if(this.lockUI != null){
				this.lockUI.SetActive (false);
			}
			if(this.getfreeUI != null){
				this.getfreeUI.SetActive (false);
			}
			return;
		}
		// Ownership is checked against the bundle identifier of targetProductId, which defaults to
		// AllItems.
		string bundleIdentifier = this.gameData.GetProductBundleIdentifier (this.targetProductId);
		this.isUnLocked = this.inventoryStateModel.HasItem (bundleIdentifier);
		// Locked: the get-free overlay shows only while an ad is ready, and the lock overlay only
		// while none is.
		if(!this.isUnLocked){
			this.rvIsReady = this.pluginManager.IsRvReady;
			if(this.lockUI != null){
				this.lockUI.SetActive (!this.rvIsReady);
			}
			if(this.getfreeUI != null){
				this.getfreeUI.SetActive (this.rvIsReady);
			}
		}else{
			if(this.lockUI != null){
				this.lockUI.SetActive (false);
			}
			if(this.getfreeUI != null){
				this.getfreeUI.SetActive (false);
			}
		}
	}
	
	/// <summary>
	/// Success and failure both refresh all buttons and unsubscribe; only success adds the effect
	/// and the unlock.
	/// </summary>
	private void RewardResultEvent(bool pResult, GameElementData pData){
		if(pData.key != BedRoomToolType.BabyBear.ToString() + "_" + this.index){
			return;
		}
		if (pResult) {
			if(this.getFreeEffect != null){
				GameObject effectObj = Instantiate(getFreeEffect);
				effectObj.transform.SetParent(this.transform);
				effectObj.transform.localPosition = Vector3.zero;
				effectObj.transform.localEulerAngles = Vector3.zero;
				effectObj.transform.localScale = new Vector3(160, 130, 1);
			}
			// Setting neverLocked makes the InitStatus run by the refresh below treat this button
			// as unlocked.
			this.neverLocked = true;
		}
		this.refreshRvSignal.Dispatch ();
		this.rewardAdResultSignal.RemoveListener (RewardResultEvent);
	}
}
