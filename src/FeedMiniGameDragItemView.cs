/*
 * Drives one draggable food tool in the feed mini-game. On register it caches its rest pose and
 * listens for the start-of-use, hint-finished and rewarded-ad refresh signals, and Start works out
 * whether it is locked. Pressing a locked item snaps it back and then either requests a rewarded
 * ad or opens the mini store. An unlocked item follows the pointer on the UI camera. When its ray
 * point comes close enough to checkTrans, it dispatches useShapeItemSignal and snaps back. The
 * idle-hint coroutines all read the shared handledTool flag, and any press sets that flag to end
 * them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TabTale;
using TabTale.Zenmenia;
using TabTale.Publishing;
using System.Collections;
using System.Collections.Generic;

public class FeedMiniGameDragItemView : TallenorUIDragView
{
    /// <summary>
    /// The target the item must be dragged to. Its position is both the hint's end point and the
    /// centre of the drop test. It is shrunk to zero scale at register, so it is not drawn but its
    /// position still counts.
    /// </summary>
    [SerializeField] private Transform checkTrans;
    [SerializeField] private GameObject getfreeUI;
    [SerializeField] private GameObject lockUI;
    [SerializeField] private GameObject getFreeEffect;
    /// <summary>
    /// When true, InitStatus treats the item as unlocked whatever the inventory says. It is set
    /// from the inspector or after a successful rewarded ad.
    /// </summary>
    [SerializeField] private bool neverLocked = false;
    /// <summary>
    /// Recomputed by InitStatus, and checked by OnPointerDown to decide whether a press may turn
    /// into a drag.
    /// </summary>
    bool isUnLocked = false;
    /// <summary>
    /// Only refreshed while the item is locked. OnPointerDown uses it to choose between an ad
    /// request and the mini store.
    /// </summary>
    bool rvIsReady = false;

    /// <summary>
    /// The sibling index at register. OnPointerUp restores it so the item goes back to its original
    /// place among its siblings.
    /// </summary>
    int recordSiblingIndex;

    [SerializeField] public int itemIndex;
    [SerializeField] public FeedFoodType foodType;
    string itemName;

    /// <summary>
    /// A record key built from foodType alone, so every item of the same food type shares one
    /// first-use flag.
    /// </summary>
    string useItemFirstFlow;
    /// <summary>
    /// Seconds without a press before the idle hint is shown again.
    /// </summary>
    public float unhandleTime = 5f;
    [SerializeField] GameObject rotateTipUI;
    /// <summary>
    /// The product whose ownership unlocks this item. It is resolved to a bundle identifier in
    /// InitStatus.
    /// </summary>
    [SerializeField] TabTale.Zenmenia.GameProductId targetProductId = TabTale.Zenmenia.GameProductId.AllItems;

    // signal
    [Inject]
    public RequestRefreshButtonRvSignal refreshRvSignal { get; set; }
    [Inject]
    public IRewardedAds rewardedAds { get; set; }
    [Inject]
    public RequestRewardedAdsSignal requestRvSignal { get; set; }
    [Inject]
    public RewardedAdResultSignal rewardAdResultSignal { get; set; }
    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }
    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }
    [Inject]
    public GamePluginManager pluginManager { get; set; }

    [Inject]
    public GameShowMiniStoreSignal showMiniStoreSignal { get; set; }

    protected override void OnRegister()
    {
        base.OnRegister();

        lockUI.SetActive(false);
        getfreeUI.SetActive(false);
        checkTrans.localScale = Vector3.zero;
        // For example, foodType Porridge with itemIndex 2 gives "Porridge_2". This name keys the
        // ad request, the ad result filter and the analytics labels.
        itemName = foodType.ToString() + "_" + itemIndex;
        useItemFirstFlow = "useItem_" + foodType.ToString() + "_firtFlow";

        // The rest pose is captured once here and put back by OnPointerUp after every press or
        // drop.
        recordScale = transform.localScale;
        recordAngle = transform.localEulerAngles;
        recordParent = transform.parent;
        recordSiblingIndex = transform.GetSiblingIndex();

        // Any refresh request recomputes the lock state, including the one RewardResultEvent
        // dispatches.
        refreshRvSignal.AddListener(InitStatus);

        gameData.feedStartUseItemSignal.AddListener(ProcessStartUseItemEvent);
        gameData.feedTipHandFinishedSignal.AddListener(ProcessHandTipFinishedEvent);
    }

    protected override void OnUnRegister()
    {
        // Hint 3 is the one this item shows, so it is hidden before the listeners are dropped.
        gameData.hideFeedTipHandSignal.Dispatch(3);
        gameData.feedStartUseItemSignal.RemoveListener(ProcessStartUseItemEvent);
        gameData.feedTipHandFinishedSignal.RemoveListener(ProcessHandTipFinishedEvent);

        refreshRvSignal.RemoveListener(InitStatus);
        rewardAdResultSignal.RemoveListener(RewardResultEvent);

        base.OnUnRegister();
    }

    private void Start()
    {
        // The camera is taken from a parent because OnDrag converts between screen and world
        // points with it.
        uiCamera = GetComponentInParent<Camera>();
        InitStatus();
    }

    private void ProcessStartUseItemEvent()
    {
        // Only the item with index 0 drives hint 3, so items with other indexes never dispatch it.
        if (itemIndex != 0)
            return;

        // After the first press has been recorded, the hint waits for unhandleTime seconds of
        // idleness. Before that, it shows at once.
        if (recordStateModel.HasStringKey(useItemFirstFlow))
        {
            StartCoroutine(ShowTipAfterUnhandleTime());
            return;
        }

        // Hint 3 runs from the grandparent's first child to checkTrans, so this relies on the item
        // sitting two levels below that container.
        gameData.showFeedTipHandSignal.Dispatch(3, false, new Vector3[] {transform.parent.parent.GetChild(0).position, checkTrans.position});
    }

    private void ProcessHandTipFinishedEvent(int pIndex)
    {
        // Reacts only when hint 3 finishes, and only on item 0, by arming the idle timer again.
        if (pIndex != 3 || itemIndex != 0)
            return;

        StartCoroutine(ShowTipAfterUnhandleTime());
    }

    bool handledTool;
    /// <summary>
    /// Polls at each frame end. For example, if it starts at Time.time 10 with unhandleTime 5, hint
    /// 3 shows once Time.time passes 15 and the loop ends. A press that sets handledTool first ends
    /// the loop without a hint. Because handledTool is shared, every running copy stops on that
    /// press.
    /// </summary>
    IEnumerator ShowTipAfterUnhandleTime()
    {
        var pTimeCount = Time.time + unhandleTime;
        handledTool = false;
        bool pWork = false;
        while (!handledTool)
        {
            if (pTimeCount < Time.time && !pWork)
            {
                gameData.showFeedTipHandSignal.Dispatch(3, false, new Vector3[] {transform.parent.parent.GetChild(0).position, checkTrans.position});
                handledTool = true;
                pWork = true;
            }

            yield return new WaitForEndOfFrame();
        }
    }
    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        // The press enlarges the item to toScale, and OnPointerUp puts recordScale back.
        transform.localScale = toScale;
        soundManager.PlaySound(new List<string>(){"5.01"}, SoundLayer.Main, false);

        // Marks first use, so later start events wait for idleness before hinting.
        if (!recordStateModel.HasStringKey(useItemFirstFlow))
        {
            recordStateModel.SetString(useItemFirstFlow, "firstFlow");
        }
        handledTool = true;
        gameData.hideFeedTipHandSignal.Dispatch(3);

        if (!isUnLocked)
        {
            gameData.hideFeedTipHandSignal.Dispatch(2);

            // When an ad is ready, the item snaps back and an ad is requested under itemName.
            // Otherwise it snaps back and the mini store opens. Unlocked items skip this block and
            // stay draggable.
            if (rvIsReady)
            {
                StopDragItem();
                pluginManager.LogEvent("Rewarded_Videos_Available_Clicked", "Video", "Kitchen_" + itemName);
                // The listener is added for each request and removed in RewardResultEvent, or
                // when the view unregisters before the result arrives.
                rewardAdResultSignal.AddListener(RewardResultEvent);
                requestRvSignal.Dispatch(new GameElementData(GameElementType.State, itemName, 0));
            }
            else
            {
                StopDragItem();
                showMiniStoreSignal.Dispatch(false);
            }            
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

        // Puts back the cached parent, sibling order and pose. A zero localPosition means the rest
        // point is the parent's origin.
        transform.SetParent(recordParent);
        transform.SetSiblingIndex(recordSiblingIndex);
        transform.localScale = recordScale;
        transform.localEulerAngles = recordAngle;
        transform.localPosition = Vector3.zero;

        gameData.hideFeedTipHandSignal.Dispatch(2);
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);

        if (rotateTipUI != null)
            rotateTipUI.SetActive(false);

        // While dragging, the item moves under moveParent, and OnPointerUp reparents it.
        transform.SetParent(moveParent);

        gameData.beginUseShapeItemSignal.Dispatch(foodType, itemIndex);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        // Converts the screen point to world space on the UI camera, then shifts it by offsetPos
        // expressed in the item's own local space.
        transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
        transform.position = transform.TransformPoint(offsetPos);

        // While gameData reports a shape item in use, the item still follows the pointer but the
        // drop test is skipped.
        if (gameData.isUsingShapeItem)
            return;

        Vector3 pRayPos = transform.TransformPoint(rayPos);

        // The distance is squared, so checkLimitLenght holds a squared length. For example, a
        // limit of 4 accepts ray points within 2 units of checkTrans.
        float pSqrLength = Vector3.SqrMagnitude(pRayPos - checkTrans.position);
        if (pSqrLength < checkLimitLenght)
        {            
            gameData.hideFeedTipHandSignal.Dispatch(2);
            StartCoroutine(ProcessCompleteEvent());
        }       
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);

        StartCoroutine(ShowTipAfterUnhandleTime());
    }

    /// <summary>
    /// Disables the event system, waits for the frame end, announces the use of this tool, then
    /// calls OnPointerUp with the stored pointer data so the item snaps back.
    /// </summary>
    IEnumerator ProcessCompleteEvent()
    {
        curEventSystem.enabled = false;
        yield return new WaitForEndOfFrame();

        gameData.useShapeItemSignal.Dispatch(foodType, itemIndex);
        OnPointerUp(curPointEventData);
    }

    /// <summary>
    /// Results for other items' requests are ignored by name. A success spawns getFreeEffect as a
    /// sibling at the parent's origin and sets neverLocked. Either outcome refreshes every
    /// listening view and drops this listener.
    /// </summary>
    void RewardResultEvent(bool pResult, GameElementData pData)
    {
        if (pData.key != itemName)
            return;

        if (pResult)
        {
            if (getFreeEffect != null)
            {
                GameObject pEffect = Instantiate(getFreeEffect);
                pEffect.transform.SetParent(this.transform.parent);
                pEffect.transform.localPosition = Vector3.zero;
                pEffect.transform.localEulerAngles = Vector3.zero;
                pEffect.transform.localScale = new Vector3(160f, 130f, 1f);
            }

            neverLocked = true;
        }

        refreshRvSignal.Dispatch();
        rewardAdResultSignal.RemoveListener(RewardResultEvent);
    }

    /// <summary>
    /// Runs OnPointerUp with the stored pointer data while the event system is off, then turns it
    /// back on. This returns a locked item to rest right after the press.
    /// </summary>
    void StopDragItem()
    {
        curEventSystem.enabled = false;
        OnPointerUp(curPointEventData);
        curEventSystem.enabled = true;
    }

    /// <summary>
    /// The item is unlocked if neverLocked is set, if the inventory holds the target product, or if
    /// foodType is in rvUnlockedTypes. A locked item shows lockUI when no ad is ready and getfreeUI
    /// when one is, and logs an impression on each refresh that finds an ad ready.
    /// </summary>
    void InitStatus()
    {
        if (neverLocked)
        {
            isUnLocked = true;
            lockUI.SetActive(false);
            getfreeUI.SetActive(false);
            return;
        }

        var pProductId = gameData.GetProductBundleIdentifier(targetProductId);
        isUnLocked = inventoryStateModel.HasItem(pProductId) || gameData.rvUnlockedTypes.Contains(foodType);

        if (!isUnLocked)
        {
            rvIsReady = pluginManager.IsRvReady;

            if (rvIsReady)
                pluginManager.LogEvent("Rewarded_Videos_Available_Impression", "Video", "Kitchen_" + itemName);

            lockUI.SetActive(!rvIsReady);
            getfreeUI.SetActive(rvIsReady);
        }
        else
        {
            lockUI.SetActive(false);
            getfreeUI.SetActive(false);
        }
    }
}
