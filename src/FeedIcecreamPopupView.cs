/*
 * Shows a 3D ice-cream model through its own camera inside a popup. The player can spin it by
 * dragging in the UI, drop toppings onto it and tap toppings off. Start fits modelCamera's
 * viewport to a fixed on-screen rect and plays an appear animation whose end dispatches
 * showFeedGameTopUISignal. On dragUISignal phase 1 the model rotates. On feedDragModelItemSignal
 * phase 2, gameData.curFeedDragModelItem is placed if the drop lands high enough on the cone, and
 * a copy is listed in gameData's first-part or second-part list. Closing hides the tip hands,
 * dispatches FeedMiniGameOverSignal and destroys the view, and OnUnRegister resets both shared
 * lists.
 */
using System.Collections.Generic;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

public class FeedIcecreamPopupView : GameView
{
	//=================SerilizeField参数声明区域AddSerilizeField region begin==================
	#region SerilizeField参数声明区域AddSerilizeField
    public GameObject scaleParent;
    public GameObject modelParent;

    Camera modelCamera;
    public GameObject icecreamModel;
    public GameObject viewRectPointTrans;
    /// <summary>
    /// The size of the on-screen area the model camera renders into, in the same units as the
    /// canvas root's rect.
    /// </summary>
    Vector2 viewRectSize = new Vector2(742, 538);
    public GameObject bottomLeftAnchor;

    public float limitZ = 1;
	#endregion
	//=================SerilizeField参数声明区域AddSerilizeField region end==================
	
	//=================信号提示声明区域Inject region begin==================
	#region 信号提示声明区域Inject



    /// <summary>
    /// UI通用的button点击指令
    /// </summary>
    [Inject]
    public GameCommonNameButtonSignal nameButtonSignal
    {
        get;
        set;
    }


    /// <summary>
    /// 游戏数据
    /// </summary>
    [Inject]
    public GameData gameData
    {
        get;
        set;
    }

    /// <summary>
    /// 单击手势
    /// </summary>
    [Inject]
    public TabTale.Zenmenia.TapGestureSignal tapGestureSignal
    {
        get;
        set;
    }

    /// <summary>
    /// 播放声音信号
    /// </summary>
    [Inject]
    public TabTale.SoundManager soundManager
    {
        get;
        set;
    }

    #endregion
    //=================信号提示声明区域Inject region end==================
    
    //=================非SerilizeField参数声明区域 region begin==================
    #region 非SerilizeField参数声明区域

    #endregion
    //=================非SerilizeField参数声明区域 region end==================


    #region TallenorUI方法
    /// <summary>UI的初始化方法</summary>
    protected override void OnRegister()
	{
		base.OnRegister();
	    nameButtonSignal.AddListener(ProcessNameButtonClick);
	    gameData.dragUISignal.AddListener(ProcessUiItemDrag);
	    gameData.feedDragModelItemSignal.AddListener(ProcessModelItemDrag);
	    tapGestureSignal.AddListener(ProcessTapGesture);
        modelCamera = modelParent.GetComponentInChildren<Camera>();
        // The camera is placed at a fixed local position with zero rotation, whatever the prefab
        // has set.
        modelCamera.transform.localPosition = new Vector3(14.0f, 50.3f, -96);
        modelCamera.transform.localEulerAngles = new Vector3(0, 0, 0);
	}


    protected override void OnUnRegister()
	{
        icecreamModel = null;
        viewRectPointTrans = null;
        bottomLeftAnchor = null;
        scaleParent = null;
        modelParent = null;
        gameData.feedDragModelItemSignal.RemoveListener(ProcessModelItemDrag);
        gameData.dragUISignal.RemoveListener(ProcessUiItemDrag);
        nameButtonSignal.RemoveListener(ProcessNameButtonClick);
        tapGestureSignal.RemoveListener(ProcessTapGesture);
        // The shared topping lists are replaced with empty ones so the next session starts without
        // stale entries.
        gameData.icecreamFirstPartFoods = new List<GameObject>();
        gameData.icecreamSecondPartFoods = new List<GameObject>();
        Resources.UnloadUnusedAssets();
        base.OnUnRegister();
	}
    #endregion

    /// <summary>
    /// 开始的时候调整model摄像机的视口大小
    /// </summary>
    private void Start()
    {
        InitModelCameraViewportRect();
        AppearPopupView();
    }

    /// <summary>
    /// 初始化model摄像机的视口大小
    /// </summary>
    private void InitModelCameraViewportRect()
    {
        // The canvas root's rect size is the reference for turning canvas units into the 0 to 1
        // fractions that Camera.rect expects.
        RectTransform parentRect = GetComponentInParent<CanvasScaler>().GetComponent<RectTransform>();
        if (parentRect == null)
        {
            Debug.LogError("Parent Size Not Get !");
            return;
        }
        float parentSizeW = parentRect.rect.width;
        float parentSizeH = parentRect.rect.height;

        // The rect's centre is expressed in bottomLeftAnchor's local space, so its coordinates are
        // distances from that corner.
        Vector3 vRectAnchorLocalPos = bottomLeftAnchor.transform.InverseTransformPoint(viewRectPointTrans.transform.position);
        float w = viewRectSize.x / parentSizeW;
        float h = viewRectSize.y / parentSizeH;
        // Example: with a 1334x750 canvas and the centre at local (700,400), w = 742/1334 ≈ 0.556,
        // h = 538/750 ≈ 0.717, x = (700-371)/1334 ≈ 0.247 and y = (400-269)/750 ≈ 0.175. The clamp
        // stops the left and bottom edges going below zero.
        float x = Mathf.Clamp((vRectAnchorLocalPos.x - (viewRectSize.x / 2)), 0, float.MaxValue) / parentSizeW;
        float y = Mathf.Clamp((vRectAnchorLocalPos.y - (viewRectSize.y / 2)), 0, float.MaxValue) / parentSizeH;
        modelCamera.rect = new Rect(x, y, w, h);
    }

    #region 弹出和弹回动画

    /// <summary>
    /// 弹出面板显示
    /// </summary>
    private void AppearPopupView()
    {
        scaleParent.transform.localScale = Vector3.zero;
        // The model's own scale is saved so it can grow back from zero to exactly that value.
        Vector3 modelScale = icecreamModel.transform.parent.localScale;
        icecreamModel.transform.parent.localScale = Vector3.zero;
        // OpenPopup runs after the 0.4 s scale, and its signal is what makes the top bar slide in.
        LeanTween.scale(scaleParent, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack).setOnComplete(OpenPopup);
        LeanTween.scale(icecreamModel.transform.parent.gameObject, modelScale, 0.4f).setEase(LeanTweenType.easeOutBack);
    }


    /// <summary>
    /// 弹出面板收回
    /// </summary>
    public void DispearPopupView()
    {
        gameData.hideFeedTipHandSignal.Dispatch(1);
        gameData.hideFeedTipHandSignal.Dispatch(2);
        gameData.hideFeedTipHandSignal.Dispatch(3);
        // The model is hidden immediately, before the view is destroyed.
        icecreamModel.transform.parent.localScale = Vector3.zero;

        ClosePopup();
    }


    /// <summary>
    /// 打开弹出窗口后的逻辑
    /// </summary>
    private void OpenPopup()
    {
        gameData.showFeedGameTopUISignal.Dispatch();
    }
    private void ClosePopup()
    {
        gameData.FeedMiniGameOverSignal.Dispatch(FeedFoodType.Icecream);
        Destroy(gameObject);
    }
    #endregion

    #region 消息回调

    /// <summary>
    /// 按钮点击
    /// </summary>
    /// <param name="pName"></param>
    private void ProcessNameButtonClick(string pName)
    {
        switch (pName)
        {
            case "Feed_Game_OK":
                {
                    DispearPopupView();
                    break;
                }
        }
    }

    private void ProcessTapGesture(TapGesture pGesture)
    {
        // Every tap anywhere is handled here and cast through modelCamera; only hits tagged "Tool"
        // remove anything.
        Ray ray = modelCamera.ScreenPointToRay(pGesture.Position);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            if (hit.transform.tag == "Tool")
            {
                for (int i = 0; i < gameData.icecreamFirstPartFoods.Count; i++)
                {
                    // Toppings carry a unique "_first_<id>" or "_second_<id>" suffix, so names
                    // match only their own entries. The i-- compensates for RemoveAt shifting the
                    // list, so the next element is not skipped.
                    if (gameData.icecreamFirstPartFoods[i].name == hit.transform.name)
                    {
                        Destroy(gameData.icecreamFirstPartFoods[i].transform.gameObject);
                        gameData.icecreamFirstPartFoods.RemoveAt(i);

                        i--;
                    }
                }
                for (int i = 0; i < gameData.icecreamSecondPartFoods.Count; i++)
                {
                    if (gameData.icecreamSecondPartFoods[i].name == hit.transform.name)
                    {
                        Destroy(gameData.icecreamSecondPartFoods[i].transform.gameObject);
                        gameData.icecreamSecondPartFoods.RemoveAt(i);
                        i--;
                    }
                }
                // The hit object itself is destroyed even when no list entry matched its name.
                Destroy(hit.transform.gameObject);
            }
        }
    }

    /// <summary>
    /// 来自model摄像机拖动物体时候的处理
    /// </summary>
    /// <param name="pDragStatus">拖动状态</param>
    /// <param name="pScreenPos">触摸点的屏幕坐标</param>
    private void ProcessModelItemDrag(int pDragStatus, Vector3 pScreenPos)
    {
        switch (pDragStatus)
        {
            // Only the drop (phase 2) matters here; begin and move phases are ignored.
            case 0:
            case 1:
                break;
            case 2:
                {
                    if (gameData.curFeedDragModelItem != null)
                    {
                        // The item is reparented and put on the model's layer before the raycast;
                        // if the drop misses, it is destroyed below anyway.
                        gameData.curFeedDragModelItem.transform.SetParent(icecreamModel.transform);
                        //拖动出生的食材设置图层
                        Transform[] tAllChilds = gameData.curFeedDragModelItem.GetComponentsInChildren<Transform>();
                        foreach (Transform child in tAllChilds)
                        {
                            child.gameObject.layer = icecreamModel.layer;
                        }
                        gameData.curFeedDragModelItem.transform.localScale = Vector3.one;
                        if (gameData.curFeedAddFoodParent == null)
                        {
                            // Created on the first drop and kept in gameData; a new GameObject
                            // gets the default layer, which the copies then take on.
                            gameData.curFeedAddFoodParent = new GameObject("AddFoodParent");
                        }
                        Ray ray = modelCamera.ScreenPointToRay(pScreenPos);
                        RaycastHit hit;
                        if (Physics.Raycast(ray, out hit))
                        {
                            // Only a hit on the collider named "kitchen_icecream_001" counts as
                            // landing on the cone.
                            if (hit.transform.name == "kitchen_icecream_001")
                            {
                                // Example: a hit at world y 0.5 is placed and goes to the second
                                // list, 0.6 goes to the first, and 0.4 is rejected and destroyed.
                                if (hit.point.y > 0.45f)
                                {
                                    GameObject dragItem = gameData.curFeedDragModelItem;
                                    dragItem.transform.position = hit.point;
                                    // The topping is set at the hit point with its forward axis
                                    // along the surface normal.
                                    dragItem.transform.forward = hit.normal;
                                    soundManager.PlaySound(new List<string> { "1.02" }, SoundLayer.Main);
                                    // Two objects result: the original stays under icecreamModel
                                    // and the listed copy goes under curFeedAddFoodParent. Both
                                    // get the same suffixed name, so tapping either one removes
                                    // the listed copy.
                                    GameObject addModelItem = Instantiate(dragItem);
                                    addModelItem.name = dragItem.name;
                                    addModelItem.transform.SetParent(gameData.curFeedAddFoodParent.transform);
                                    Transform[] allChild = addModelItem.GetComponentsInChildren<Transform>();
                                    for (int i = 0; i < allChild.Length; i++)
                                    {
                                        allChild[i].gameObject.layer = gameData.curFeedAddFoodParent.layer;
                                    }
                                    // Above 0.56 counts as the upper part and is listed first,
                                    // else second; the name suffix with the copy's instance id,
                                    // which no other topping has, ties taps back to the list.
                                    if (hit.point.y > 0.56f)
                                    {
                                        gameData.curFeedDragModelItem.name = gameData.curFeedDragModelItem.name + "_first_" + addModelItem.GetInstanceID();
                                        addModelItem.name = addModelItem.name + "_first_" + addModelItem.GetInstanceID();
                                        gameData.icecreamFirstPartFoods.Add(addModelItem);
                                    }
                                    else
                                    {
                                        gameData.curFeedDragModelItem.name = gameData.curFeedDragModelItem.name + "_second_" + addModelItem.GetInstanceID();
                                        addModelItem.name = addModelItem.name + "_second_" + addModelItem.GetInstanceID();
                                        gameData.icecreamSecondPartFoods.Add(addModelItem);
                                    }
                                    gameData.curFeedDragModelItem = null;
                                }
                            }
                        }
                        // Still set only when the drop missed, hit another object or landed too
                        // low; that item is then discarded.
                        if (gameData.curFeedDragModelItem != null)
                        {
                            Destroy(gameData.curFeedDragModelItem);
                            gameData.curFeedDragModelItem = null;
                        }
                    }
                    break;
                }
            default:
                break;
        }

    }

    /// <summary>
    /// 拖动model管理
    /// </summary>
    /// <param name="pDragStatus">拖动状态</param>
    /// <param name="pDeltaPos">触摸点移动的相对量</param>
    private void ProcessUiItemDrag(int pDragStatus, Vector3 pDeltaPos)
    {
        switch (pDragStatus)
        {
            case 0:break;
            case 1:
                {
                        Vector3 tLocalEulerAngles = icecreamModel.transform.localEulerAngles;
                            // Horizontal delta turns the model around y, one degree a pixel
                            // whatever the frame rate.
                            tLocalEulerAngles.y -= pDeltaPos.x;
                        icecreamModel.transform.localEulerAngles = tLocalEulerAngles;
                        // Dispatched on every drag frame that rotates the model.
                        gameData.stopTipRotateSignal.Dispatch(true);
                    break;
                }
            default:
                break;
        }

    }
    #endregion
}
