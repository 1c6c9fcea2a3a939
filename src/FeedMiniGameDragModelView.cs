/*
 * Drives a draggable topping button that places a 3D model instead of triggering a tool. Locking,
 * the ad or mini-store path on press, and the idle hint work as in the item view. When a drag
 * begins, the button shrinks to 0.4 scale and shows a random sprite from toSprites. On the first
 * drag frame it spawns the prefab at the same index into gameData.curFeedDragModelItem. Each drag
 * frame records the ray point's screen position, and OnEndDrag restores the button and sends
 * status 2 with that position on feedDragModelItemSignal, which the porridge popup uses to place
 * the model.
 */
using TabTale;
using TabTale.Zenmenia;
using TabTale.Publishing;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class FeedMiniGameDragModelView : TallenorUIDragView
{
    [SerializeField] private GameObject getfreeUI;
    [SerializeField] GameObject lockUI;
    [SerializeField] private GameObject getFreeEffect;
    /// <summary>
    /// When true, InitStatus skips the inventory check and leaves the button unlocked. A successful
    /// rewarded ad also sets it.
    /// </summary>
    [SerializeField] private bool neverLocked = false;
    bool isUnLocked = false;
    bool rvIsReady = false;

    int recordSiblingIndex;

    [SerializeField] public int itemIndex;
    [SerializeField] public FeedFoodType foodType;
    string itemName;

    /// <summary>
    /// Paired with toSprites by index: curItemIndex picks from both lists, so this list needs at
    /// least toSprites.Count entries.
    /// </summary>
    [SerializeField] List<GameObject> allDragItemPrefabs;

    string useItemFirstFlow;
    public float unhandleTime = 5f;

    [SerializeField] GameObject rotateTipUI;
    [SerializeField] List<Sprite> toSprites;
    /// <summary>
    /// The sprite read at register. It is restored on pointer up and at the end of a drag.
    /// </summary>
    private Sprite recordSprite;
    [SerializeField] private Transform checkTrans;
    [SerializeField] TabTale.Zenmenia.GameProductId targetProductId = TabTale.Zenmenia.GameProductId.AllItems;

    /// <summary>
    /// Shared by every running idle-hint coroutine. A press sets it, which ends them all.
    /// </summary>
    bool handledTool;
    
    /// <summary>
    /// Picked again at the start of each drag, and used by OnDrag to choose the prefab to spawn.
    /// </summary>
    int curItemIndex = 0;
    /// <summary>
    /// The latest screen position of the ray point. If OnDrag never ran during a drag, it keeps the
    /// previous drag's value.
    /// </summary>
    Vector3 curScreenPos;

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
        itemName = foodType.ToString() + "_" + itemIndex;
        useItemFirstFlow = "useItem_" + foodType.ToString() + "_firtFlow";

        // Reads the Image on this object, so the button must carry one.
        recordSprite = GetComponent<Image>().sprite;
        recordScale = transform.localScale;
        recordAngle = transform.localEulerAngles;
        recordParent = transform.parent;

        recordSiblingIndex = transform.GetSiblingIndex();        

        refreshRvSignal.AddListener(InitStatus);
        
        // The popup dispatches this signal with true whenever the bowl is rotated.
        gameData.stopTipRotateSignal.AddListener(ProcessStopTipRotateEvent);
        gameData.feedStartUseItemSignal.AddListener(ProcessStartUseItemEvent);
        gameData.feedTipHandFinishedSignal.AddListener(ProcessHandTipFinishedEvent);
    }

    protected override void OnUnRegister()
    {
        gameData.hideFeedTipHandSignal.Dispatch(3);
        gameData.feedStartUseItemSignal.RemoveListener(ProcessStartUseItemEvent);
        gameData.feedTipHandFinishedSignal.RemoveListener(ProcessHandTipFinishedEvent);
        gameData.stopTipRotateSignal.RemoveListener(ProcessStopTipRotateEvent);

        refreshRvSignal.RemoveListener(InitStatus);
        rewardAdResultSignal.RemoveListener(RewardResultEvent);

        base.OnUnRegister();
    }

    private void Start()
    {
        uiCamera = GetComponentInParent<Camera>();
        InitStatus();
    }

    private void ProcessStartUseItemEvent()
    {
        if (itemIndex != 0)
            return;

        // Once first use is recorded, the hint waits for idleness. Before that, hint 3 shows at
        // once from the grandparent's first child to checkTrans.
        if (recordStateModel.HasStringKey(useItemFirstFlow))
        {
            StartCoroutine(ShowTipAfterUnhandleTime());
            return;
        }

        gameData.showFeedTipHandSignal.Dispatch(3, false, new Vector3[] {transform.parent.parent.GetChild(0).position, checkTrans.position});
    }

    private void ProcessHandTipFinishedEvent(int pIndex)
    {
        if (pIndex != 3 || itemIndex != 0)
            return;

        StartCoroutine(ShowTipAfterUnhandleTime());
    }

    /// <summary>
    /// Polls at each frame end and shows hint 3 once after unhandleTime seconds without a press.
    /// For example, with a 5 second delay started at 20, it shows just after 25.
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

    /// <summary>
    /// Only true has any effect. It sets stopAfterADuration on rotateTipUI's UIAutoRotate, so that
    /// component must be present whenever rotateTipUI is assigned.
    /// </summary>
    private void ProcessStopTipRotateEvent(bool pStop)
    {
        if (!pStop)
            return;

        if (rotateTipUI != null)
        {
            rotateTipUI.GetComponent<UIAutoRotate>().stopAfterADuration = true;        
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        transform.localScale = toScale;
        soundManager.PlaySound(new List<string>(){"1.02"}, SoundLayer.Main, false);

        // Records first use per food type, which makes later start events wait for idleness.
        if (!recordStateModel.HasStringKey(useItemFirstFlow))
        {
            recordStateModel.SetString(useItemFirstFlow, "firstFlow");
        }

        handledTool = true;
        gameData.hideFeedTipHandSignal.Dispatch(3);

        // A locked button snaps back at once. It then asks for an ad for itemName when one is
        // ready, and otherwise opens the mini store.
        if (!isUnLocked)
        {
            gameData.hideFeedTipHandSignal.Dispatch(2);

            if (rvIsReady)
            {                
                StopDragItem();
                pluginManager.LogEvent("Rewarded_Videos_Available_Clicked", "Video", "Kitchen_" + itemName);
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

        // Restores the parent, origin position, sprite and scale. The sprite comes before the
        // scale because SetNativeSize resizes the rect.
        transform.SetParent(recordParent);
        transform.localPosition = Vector3.zero;

        ChangeImageSprite(recordSprite);
        transform.localScale = recordScale;

        gameData.hideFeedTipHandSignal.Dispatch(2);
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);

        if (rotateTipUI != null)
            rotateTipUI.SetActive(false);

        transform.SetParent(moveParent);

        // While dragging, the button is drawn at 0.4 of the random sprite's native size.
        transform.localScale = Vector3.one * 0.4f;
        // The integer Random.Range excludes its maximum, so with 3 sprites the index is 0, 1 or 2.
        // An empty toSprites list would make the next line throw.
        curItemIndex = Random.Range(0, toSprites.Count);
        ChangeImageSprite(toSprites[curItemIndex]);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        
        // A non-null value means this drag has already spawned its model. The popup sets the field
        // back to null after every drop.
        if (gameData.curFeedDragModelItem == null)
        {
            GameObject pItemPrefab = allDragItemPrefabs[curItemIndex];
            gameData.curFeedDragModelItem = Instantiate(pItemPrefab);
            // Instantiate adds "(Clone)" to the name. Resetting it keeps the prefab name, which
            // the popup later extends with an instance id.
            gameData.curFeedDragModelItem.name = pItemPrefab.name;
        }
        
        transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
        transform.position = transform.TransformPoint(offsetPos);

        Vector3 pRayPos = transform.TransformPoint(rayPos);
        // The popup casts this screen point through its model camera to find where the model
        // lands.
        curScreenPos = uiCamera.WorldToScreenPoint(pRayPos);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        // The button is restored before the signal, so the popup only deals with the spawned
        // model.
        transform.SetParent(recordParent);
        transform.localPosition = Vector3.zero;

        ChangeImageSprite(recordSprite);
        gameData.feedDragModelItemSignal.Dispatch(2, curScreenPos);
        
        base.OnEndDrag(eventData);
        StartCoroutine(ShowTipAfterUnhandleTime());
    }

    /// <summary>
    /// Ignores results keyed to other items. A success plays getFreeEffect and sets neverLocked,
    /// and every result triggers a refresh and removes this listener.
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
    /// Forces OnPointerUp with the stored pointer data while the event system is disabled, then
    /// enables it again.
    /// </summary>
    void StopDragItem()
    {
        curEventSystem.enabled = false;
        OnPointerUp(curPointEventData);
        curEventSystem.enabled = true;
    }

    /// <summary>
    /// SetNativeSize sizes the rect to the sprite's pixels, so each sprite appears at its own size
    /// before transform scale.
    /// </summary>
    void ChangeImageSprite(Sprite pSprite)
    {
        GetComponent<Image>().sprite = pSprite;
        GetComponent<Image>().SetNativeSize();
    }

    /// <summary>
    /// Unlocked when neverLocked is set, the target product is owned, or foodType is in
    /// rvUnlockedTypes. Otherwise rvIsReady selects getfreeUI or lockUI, and an impression is
    /// logged whenever an ad is ready.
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
