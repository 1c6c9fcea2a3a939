/*
 * A park tool button that the player drags onto the character to start a tool. Lock state comes
 * from owning the product's bundle in the inventory, or from neverLocked, which the inspector or a
 * successful rewarded video sets. A locked button offers a rewarded video when one is ready and
 * otherwise opens the mini store. The refresh signal re-runs InitStatus after ad results. Dragging
 * casts rays against the character's capsule collider, and a hit calls useTool. useTool starts the
 * tool and broadcasts that every tool button stops accepting drags.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;
using TabTale.Publishing;
using System.Collections.Generic;

public class ParkDragButton : CUIBaseButton
{

    #region  engine inject

    [Inject]
    public GameMainController mainController { get; set; }

    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public RequestRefreshButtonRvSignal refreshRvSignal { get; set; }

    [Inject]
    public IRewardedAds rewardedAds { get; set; }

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

    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public GamePlayerDressController dressController { get; set; }
    #endregion

    [SerializeField]
    private GameObject getfreeUI;
    [SerializeField]
    private GameObject lockUI;
    [SerializeField]
    private GameObject getFreeEffect;

    /// <summary>
    /// When true, inventory ownership is ignored and the button counts as unlocked; it is set at
    /// runtime after a rewarded video pays out.
    /// </summary>
    [SerializeField]
    private bool neverLocked;

    private bool isUnLocked;

    private bool rvIsReady;

    [SerializeField]
    private ParkToolType toolType;

    private CapsuleCollider cc;

    [SerializeField]
    private GameProductId targetProductId = GameProductId.Park;
    protected override void Start()
    {
        base.Start();
        // A guide is shown only for the swing button, on the first park entry, and when the park
        // scene is unlocked. Setting firstEnterPark keeps it from repeating.
        if (toolType == ParkToolType.Swing && ParkData.Instance.firstEnterPark == false && !mainController.GetSceneIsLocked(GameSceneID.Park))
        {
            // 推手势和吧唧
            var camera = GameObject.Find("Camera_UI").GetComponent<Camera>();
            var characterPoint = ParkData.WorldToScenePoint(dressController.mCurCharacterTrans.position);
            // The guide runs from just right of and below the button to 100 units above the
            // character's screen point.
            characterPoint.y = characterPoint.y + 100;

            var buttonPoint = ParkData.WorldToScenePointForUI(camera, transform.position);
            buttonPoint.x = buttonPoint.x + 50;
            buttonPoint.y = buttonPoint.y - 25;

            ParkData.Instance.parkShowGuide.Dispatch(true, new Vector2[]{ buttonPoint,characterPoint }, true, true);
            ParkData.Instance.firstEnterPark = true;
        }


        InitStatus();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Scaled against a 1024-wide reference, so a 2048-wide screen gives (-80, 80).
        dragOff = new Vector2(-40 * (Screen.width / 1024f),  40 * (Screen.width / 1024f));
        ParkData.Instance.parkToolsEnableDrag.AddListener(onParkToolsEnableDragHandler);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ParkData.Instance.parkToolsEnableDrag.RemoveListener(onParkToolsEnableDragHandler);
    }

    protected override void OnRegister()
    {
        base.OnRegister();
        // Lets an ad result, or any other dispatch of the refresh signal, recompute the lock and
        // reward visuals.
        refreshRvSignal.AddListener(InitStatus);
    }

    protected override void OnUnRegister()
    {
        base.OnUnRegister();
        refreshRvSignal.RemoveListener(InitStatus);
    }

    /// <summary>
    /// Sets the lock UI, the get-free UI and canDrag from three cases: neverLocked, owned, or
    /// locked. When locked, the get-free UI appears only if a rewarded video is ready, and
    /// otherwise the lock UI does. An impression is logged on every call that finds a video ready.
    /// </summary>
    private void InitStatus()
    {
        string bundleId = gameData.GetProductBundleIdentifier(targetProductId);
        isUnLocked = inventoryStateModel.HasItem(bundleId);

        if (neverLocked == true)
        {
            isUnLocked = true;
            if (lockUI != null)
            {
                lockUI.SetActive(false);
            }
            if (getfreeUI != null)
            {
                getfreeUI.SetActive(false);
            }
            canDrag = true;
            return;
        }

        if (isUnLocked == false)
        {
            rvIsReady = pluginManager.IsRvReady;
            if (rvIsReady == true)
            {
                pluginManager.LogEvent("Rewarded_Videos", "Video_Available_Impression", "Park_" + toolType.ToString());
            }
            if (lockUI != null)
            {
                lockUI.SetActive(rvIsReady == false);
            }
            if (getfreeUI != null)
            {
                getfreeUI.SetActive(rvIsReady == true);
            }
            canDrag = false;
        }
        else
        {
            if (lockUI != null)
            {
                lockUI.SetActive(false);
            }
            if (getfreeUI != null)
            {
                getfreeUI.SetActive(false);
            }
            canDrag = true;
        }
    }

    private void RewardResultEvent(bool pResult, GameElementData pData)
    {
        // The ad result signal is shared by every tool button, so results for another tool's key
        // are ignored. In that case this listener also stays subscribed.
        if (pData.key != toolType.ToString())
        {
            return;
        }
        if (pResult)
        {
            if (getFreeEffect != null)
            {
                var o = GameObject.Instantiate(getFreeEffect);
                o.transform.SetParent(transform.parent);
                o.transform.localPosition = Vector3.zero;
                o.transform.localEulerAngles = Vector3.zero;
                // The effect is parented beside the button and scaled up, because the prefab is
                // sized in units that small.
                o.transform.localScale = new Vector3(160,130,1);
            }
            // Unlocks this button for the rest of its life, even without an inventory item; the
            // refresh below then shows it as unlocked.
            neverLocked = true;
        }
        refreshRvSignal.Dispatch();
        // The subscription is made in OnButtonDown just before each request, so it lasts for one
        // matching result.
        rewardAdResultSignal.RemoveListener(RewardResultEvent);
    }

    /// <summary>
    /// Re-queries the inventory, so a purchase made since InitStatus also unlocks dragging, and it
    /// updates isUnLocked as a side effect.
    /// </summary>
    private bool checkisCanDrag()
    {
        if (neverLocked)
        {
            return true;
        }
        string bundleId = gameData.GetProductBundleIdentifier(targetProductId);
        isUnLocked = inventoryStateModel.HasItem(bundleId);
        return isUnLocked;
    }

    /// <summary>
    /// Dispatched with false when any tool starts, so every button stops dragging. With true, each
    /// button checks its own lock again.
    /// </summary>
    private void onParkToolsEnableDragHandler(bool b)
    {
        if (!b)
        {
            canDrag = false;
        }
        else
        {
            canDrag = checkisCanDrag();
        }
    }

    protected override void OnButtonDown(PointerEventData eventData)
    {
        base.OnButtonDown(eventData);

        // Any press hides the want bubble for every tool.
        ParkData.Instance.toggleParkWant.Dispatch(ParkToolType.None, false);
        soundManager.PlaySound(CustomSoundMapping.Map.CategoryButtonClick, TabTale.SoundLayer.Main, false);
        if (isUnLocked == false)
        {
            if (rvIsReady)
            {
                pluginManager.LogEvent("Rewarded_Videos", "Video_Clicked", "Park_" + toolType.ToString());
                rewardAdResultSignal.AddListener(RewardResultEvent);
                requestRvSignal.Dispatch(new GameElementData(TabTale.GameElementType.State, toolType.ToString(), 0));
            }
            else
            {
                showMiniStoreSignal.Dispatch(false);
            }
        }
        else
        {
            if (canDrag == false)
            {
                return;
            }

            // Hides any running guide before showing the button-to-character guide again, using
            // the same offsets as Start.
            ParkData.Instance.parkShowGuide.Dispatch(false, new Vector2[] { Vector2.zero,Vector2.zero }, false, false);

            // 推手势和吧唧
            var camera = GameObject.Find("Camera_UI").GetComponent<Camera>();
            var characterPoint = ParkData.WorldToScenePoint(dressController.mCurCharacterTrans.position);
            characterPoint.y = characterPoint.y + 100;

            var buttonPoint = ParkData.WorldToScenePointForUI(camera, transform.position);
            buttonPoint.x = buttonPoint.x + 50;
            buttonPoint.y = buttonPoint.y - 25;

            ParkData.Instance.parkShowGuide.Dispatch(true, new Vector2[] { buttonPoint, characterPoint }, true, true);
            ParkData.Instance.firstEnterPark = true;
        }
    }

    protected override void OnButtonUp(PointerEventData eventData)
    {
        base.OnButtonUp(eventData);

        ParkData.Instance.parkShowGuide.Dispatch(false, new Vector2[] { Vector2.zero, Vector2.zero }, false, false);
    }

    protected override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        // Looks up the character's capsule once per drag so OnDrag does not search for it every
        // frame.
        cc = dressController.mCurCharacterController.gameObject.GetComponent<CapsuleCollider>();
    }
    protected override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        if (cc != null)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // The ray from the main camera through the pointer is tested against the character's
            // capsule only, so the tool starts when the pointer is over the character.
            if (cc.Raycast(ray, out hit, Mathf.Infinity))
            {
                useTool();
            }
        }
    }

    /// <summary>
    /// Records the tool as current, even for types outside the switch, which only clear the guide
    /// and hit-area signals. The five listed tools end the drag and broadcast the tool start. They
    /// also disable dragging on all buttons, pause automatic mood loss and set the mood change to
    /// 0.2.
    /// </summary>
    private void useTool()
    {
        ParkData.Instance.parkShowGuide.Dispatch(false, new Vector2[] { Vector2.zero, Vector2.zero }, false, false);
        ParkData.Instance.showParkHitHeadArea.Dispatch(false);
        ParkData.Instance.currentTool = toolType;
        switch (toolType)
        {
            case ParkToolType.Swing:
            case ParkToolType.Carousel:
            case ParkToolType.Icecream:
            case ParkToolType.Inflatable:
            case ParkToolType.Balloon:
                stopDrag(true, false);
                ParkData.Instance.parkUseTool.Dispatch(toolType);
                ParkData.Instance.parkToolsEnableDrag.Dispatch(false);
                gameData.EnableMoodAutoReduceSignal.Dispatch(false);
                ParkData.Instance.changeMoodValue = 0.2f;
                if (toolType == ParkToolType.Balloon)
                {
                    ParkData.Instance.firstBallEnter = true;
                    ParkData.Instance.toggleParkWant.Dispatch(ParkToolType.Balloon, true);
                }
                if(toolType == ParkToolType.Icecream)
                {
                    ParkData.Instance.hasClearFace = false;
                    // The ice cream tool replaces the current music layer with the looping park
                    // track.
                    soundManager.StopSoundLayer(SoundLayer.Music);
                    soundManager.PlaySound(new List<string>() { "park_music" }, SoundLayer.Music, true);
                }
                pluginManager.LogEvent("Park_" + toolType.ToString() + "_start");
                break;
        }
    }

}
