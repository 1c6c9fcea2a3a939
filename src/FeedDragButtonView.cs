/*
 * Implements a food button that is dragged onto a hidden target (checkTrans) to start the feeding
 * mini-game. When the button is locked, a press either requests a rewarded video or opens the
 * mini-store. InitStatus decides the state from neverLocked, ownership of targetProductId in
 * inventoryStateModel, and pluginManager.IsRvReady, and shows lockUI or getfreeUI to match. It
 * runs at Start and on every refreshRvSignal. A drag that comes close enough to the target
 * consumes one food and dispatches startFeedGameSignal. A successful ad result for this food type
 * grants one food and unlocks the button permanently.
 */
using System.Collections;
using System.Collections.Generic;
using TabTale;
using TabTale.Zenmenia;
using TabTale.Plugins.MoPub;
using TabTale.Publishing;
using UnityEngine;
using UnityEngine.UI;

public class FeedDragButtonView : TallenorUIDragView
{
	//=================SerilizeField参数声明区域AddSerilizeField region begin==================
	#region SerilizeField参数声明区域AddSerilizeField
	[SerializeField] FeedFoodType foodType;
    [SerializeField] Transform checkTrans;
    /// <summary>
    /// Shown only while the button is locked and a rewarded video is ready; lockUI is shown while
    /// it is locked and no video is ready.
    /// </summary>
    [SerializeField] GameObject getfreeUI;
    [SerializeField] GameObject lockUI;
    [SerializeField] GameObject getFreeEffect;
    /// <summary>
    /// Once true, either from the inspector or after a successful reward, InitStatus skips the
    /// inventory and ad checks.
    /// </summary>
    [SerializeField] bool neverLocked;
    bool isUnLocked = false;
    /// <summary>
    /// Only refreshed while the button is locked; OnPointerDown reads it to choose between the ad
    /// and the store.
    /// </summary>
    private bool  rvIsReady = false;
    [SerializeField] Text numText;
    [SerializeField] GameProductId targetProductId = GameProductId.AllItems;
    /// <summary>
    /// Moving the button under moveParent changes its place in the hierarchy, so OnPointerUp
    /// restores this child order.
    /// </summary>
    int recordSiblingIndex;
	#endregion
	//=================SerilizeField参数声明区域AddSerilizeField region end==================
	
	//=================信号提示声明区域Inject region begin==================
	#region 信号提示声明区域Inject

	[Inject]
	public RequestRefreshButtonRvSignal refreshRvSignal
	{
	    get;
	    set;
	}
    [Inject]
    public IRewardedAds rewardedAds { get; set; }
	#endregion
	//=================信号提示声明区域Inject region end==================
    [Inject]
    public RequestRewardedAdsSignal requestRvSignal { get; set; }
    [Inject]
    public RewardedAdResultSignal rewardAdResultSignal { get; set; }
    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }
    [Inject]
    public GamePluginManager pluginManager { get; set; }
    [Inject]
    public GameShowMiniStoreSignal showMiniStoreSignal { get; set; }
    //=================非SerilizeField参数声明区域 region begin==================
    #region 非SerilizeField参数声明区域

    #endregion
    //=================非SerilizeField参数声明区域 region end==================


    #region TallenorUI方法
    /// <summary>UI的初始化方法</summary>
    protected override void OnRegister()
	{
		base.OnRegister();
        lockUI.SetActive(false);
        getfreeUI.SetActive(false);
        // The target is hidden by zero scale, but its position is still used for the drop distance
        // and the tip hand.
        checkTrans.localScale = Vector3.zero;
        recordScale = this.transform.localScale;
        recordAngle = this.transform.localEulerAngles;
        recordParent = this.transform.parent;
	    recordSiblingIndex = transform.GetSiblingIndex();
        refreshRvSignal.AddListener(InitStatus);
    }
	
	protected override void OnUnRegister()
	{
	    refreshRvSignal.RemoveListener(InitStatus);
	    // Also drops a pending ad listener in case the view goes away before a result arrives.
	    rewardAdResultSignal.RemoveListener(RewardResultEvent);
		base.OnUnRegister();
	}
	#endregion
	private void Start()
	{
	    // The shared list is replaced with an empty one at every button's Start, so a
	    // later-starting button clears entries added before it.
	    gameData.rvUnlockedTypes = new List<FeedFoodType>();
	    InitStatus();
	}

	public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
	{
		base.OnPointerDown(eventData);
        this.transform.localScale = toScale;
	    gameData.hideThinkBubbleSignal.Dispatch();
	    if (!isUnLocked)
	    {
	        // A locked press never starts a drag: both branches end in StopDragItem, which forces
	        // the release at once.
	        gameData.hideFeedTipHandSignal.Dispatch(0);
	        if (rvIsReady)
	        {
	            pluginManager.LogEvent("Rewarded_Videos_Available_Clicked", "Video", "Kitchen_" + foodType);
	            // The listener is added on every press (the signal keeps it once) and removed when
	            // a result arrives or the view unregisters.
	            rewardAdResultSignal.AddListener(RewardResultEvent);
                requestRvSignal.Dispatch(new GameElementData(GameElementType.State, foodType.ToString()));
	            StopDragItem();
            }
            else
	        {
	            showMiniStoreSignal.Dispatch(false);
	            StopDragItem();
            }
            
	    }
	    else
	    {
	        // An unlocked press shows tip hand 0 with two positions: the button's slot and the
	        // target.
	        gameData.showFeedTipHandSignal.Dispatch(0, false, new []{transform.parent.position, checkTrans.position});
	    }
	}

    public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        this.transform.SetParent(recordParent);
        this.transform.SetSiblingIndex(recordSiblingIndex);
        this.transform.localScale = recordScale;
        this.transform.localEulerAngles = recordAngle;
        this.transform.localPosition = Vector3.zero;
        // Every release, including forced ones, hides the tip hand.
        gameData.hideFeedTipHandSignal.Dispatch(0);
    }

	public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
        base.OnBeginDrag(eventData);
        this.transform.SetParent(moveParent);
	}

    public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDrag(eventData);
        transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
        this.transform.position = this.transform.TransformPoint(offsetPos);
        // rayPos is a point in the button's local space, and the squared distance is compared with
        // checkLimitLenght. For example, a limit of 4 accepts drops within 2 world units.
        Vector3 foodPos = transform.TransformPoint(rayPos);
        float curDis = Vector3.SqrMagnitude(foodPos - checkTrans.position);
        if (curDis < checkLimitLenght)
        {

            gameData.hideFeedTipHandSignal.Dispatch(0);
            // StartCoroutine runs ProcessCompleteEvent up to its first yield immediately, so the
            // event system is disabled before this handler returns.
            StartCoroutine(ProcessCompleteEvent());
        }
    }

    IEnumerator ProcessCompleteEvent()
    {
        curEventSystem.enabled = false;
        yield return new WaitForEndOfFrame();
        // The food count drops by one only after the frame ends; the refresh then re-evaluates
        // every listening button's lock state.
        mainController.AddFeedFoodNumByType(foodType, -1);
        refreshRvSignal.Dispatch();
        gameData.startFeedGameSignal.Dispatch(foodType);
        
        OnPointerUp(curPointEventData);

    }

    private void RewardResultEvent(bool pResult, GameElementData pData)
    {

        // Results for other food types are ignored and keep this listener attached, since other
        // buttons listen to the same signal.
        if (pData.key != foodType.ToString())
        {
            return;
        }
        if (pResult)
        {
            if (getFreeEffect != null)
            {
                GameObject effect = Instantiate(getFreeEffect);
                effect.transform.SetParent(transform.parent);
                effect.transform.localPosition = Vector3.zero;
                effect.transform.localEulerAngles = Vector3.zero;
                effect.transform.localScale = new Vector3(160, 130, 1);
            }
            mainController.AddFeedFoodNumByType(foodType, 1);
            // Set before the refresh below, so InitStatus unlocks this button through its
            // neverLocked branch.
            neverLocked = true;
            gameData.rvUnlockedTypes.Add(foodType);
        }
        // The refresh runs on failure as well, so readiness and lock visuals are re-read either
        // way.
        refreshRvSignal.Dispatch();
        rewardAdResultSignal.RemoveListener(RewardResultEvent);
    }

    private void StopDragItem()
    {
        curEventSystem.enabled = false;
        OnPointerUp(curPointEventData);
        curEventSystem.enabled = true;
    }
    /// <summary>
    /// Evaluates unlock in priority order: neverLocked first, then product ownership, then video
    /// readiness, which only decides which locked overlay to show.
    /// </summary>
    private void InitStatus()
    {
        if (neverLocked) {
            isUnLocked = true;
            lockUI.SetActive(false);
            getfreeUI.SetActive(false);
            return;
        }

        string productId = gameData.GetProductBundleIdentifier(targetProductId);
        isUnLocked = inventoryStateModel.HasItem(productId);

        if (!isUnLocked) {
            rvIsReady = pluginManager.IsRvReady;     
            if (rvIsReady)  {
                // The impression is logged on every InitStatus that finds a video ready, so at
                // Start and on every refresh.
                pluginManager.LogEvent("Rewarded_Videos_Available_Impression", "Video", "Kitchen_" + foodType);
            }
            lockUI.SetActive(!rvIsReady);
            getfreeUI.SetActive(rvIsReady);
        }
        else
        {
            lockUI.SetActive(false);
            getfreeUI.SetActive(false);
        }
    }

    /// <summary>
    /// For example, a count of 150 shows "99+" and 5 shows "5"; any positive count also marks the
    /// button unlocked.
    /// </summary>
    private void InitNumLabel()
    {
        numText.text = (mainController.GetFeedFoodNumByType(foodType) > 99) ? "99+" : mainController.GetFeedFoodNumByType(foodType).ToString();
        if (mainController.GetFeedFoodNumByType(foodType) > 0)
        {
            isUnLocked = true;
        }
    }
}
