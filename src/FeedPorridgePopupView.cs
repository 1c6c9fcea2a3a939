/*
 * Runs the porridge feed popup, a 3D bowl drawn by a model camera whose viewport is fitted to a UI
 * rectangle. Drag deltas from dragUISignal spin the bowl sideways and tilt its grandparent within
 * a clamp. A status 2 drop on feedDragModelItemSignal parents the dragged model to the bowl. If
 * the screen point hits the bowl mesh, the model stays on the bowl and a same-named copy is stored
 * in porridgeAddFoods. Otherwise the model is destroyed. Tapping a "Tool" object removes it along
 * with its recorded copy, and the OK button ends the game for Porridge and destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;
using System.Collections.Generic;

public class FeedPorridgePopupView : GameView
{
    public GameObject scaleParent;
    public GameObject modelParent;
    private Camera modelCamera;

    public GameObject foodModel;
    public GameObject viewRectPointTrans;
    public GameObject bottomLeftAnchor;
    /// <summary>
    /// Width and height of the on-screen area the model camera fills, in the units of the canvas
    /// root's rect. They become viewport fractions in InitModelCameraViewportRect.
    /// </summary>
    private Vector2 viewRectSize = new Vector2(742, 538);


    public float limitZ = 1f;

    [Inject]
    public GameCommonNameButtonSignal nameButtonSignal { get; set; }
    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public TapGestureSignal tapGestureSignal { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    protected override void OnRegister()
    {
        base.OnRegister();
        nameButtonSignal.AddListener(ProcessNameButtonClick);
        gameData.dragUISignal.AddListener(ProcessUiItemDrag);
        gameData.feedDragModelItemSignal.AddListener(ProcessModelItemDrag);
        tapGestureSignal.AddListener(ProcessTapGesture);

        // The model camera is the first camera under modelParent, and its pose is set in code
        // here.
        modelCamera = modelParent.GetComponentInChildren<Camera>();
        modelCamera.transform.localPosition = new Vector3(18f, 121f, -162f);
        modelCamera.transform.localEulerAngles = new Vector3(29.9027f, 2.5347f, 3.038198f);

    }

    protected override void OnUnRegister()
    {
        foodModel = null;
        viewRectPointTrans = null;
        bottomLeftAnchor = null;
        scaleParent = null;
        modelParent = null;

        gameData.feedDragModelItemSignal.RemoveListener(ProcessModelItemDrag);
        gameData.dragUISignal.RemoveListener(ProcessUiItemDrag);
        nameButtonSignal.RemoveListener(ProcessNameButtonClick);
        tapGestureSignal.RemoveListener(ProcessTapGesture);
        // A fresh empty list replaces porridgeAddFoods, so entries from this popup do not carry
        // into the next one.
        gameData.porridgeAddFoods = new List<GameObject>();

        Resources.UnloadUnusedAssets();
        base.OnUnRegister();
    }

    private void Start()
    {
        InitModelCameraViewportRect();
        AppearPopupView();
    }

    /// <summary>
    /// viewRectPointTrans marks the centre of the rectangle, measured in bottomLeftAnchor's local
    /// space. For example, on a 1480 by 1080 canvas with the centre at (500, 400), w = 742/1480 ≈
    /// 0.50, h = 538/1080 ≈ 0.50, x = (500 − 371)/1480 ≈ 0.087 and y = (400 − 269)/1080 ≈ 0.121.
    /// The clamp only stops the left and bottom edges from going below zero.
    /// </summary>
    void InitModelCameraViewportRect()
    {
        RectTransform parentRectTransform = GetComponentInParent<CanvasScaler>().GetComponent<RectTransform>();
        if (parentRectTransform == null)
        {
            Debug.LogError("Parent Size Not Get !");
            return;
        }
        float parentWidth = parentRectTransform.rect.width;
        float parentHeight = parentRectTransform.rect.height;

        Vector3 viewRectLocalPos = bottomLeftAnchor.transform.InverseTransformPoint(viewRectPointTrans.transform.position);

        float w = viewRectSize.x / parentWidth;
        float h = viewRectSize.y / parentHeight;

        float x = Mathf.Clamp(viewRectLocalPos.x - viewRectSize.x * 0.5f, 0, float.MaxValue) / parentWidth;
        float y = Mathf.Clamp(viewRectLocalPos.y - viewRectSize.y * 0.5f, 0, float.MaxValue) / parentHeight;

        modelCamera.rect = new Rect(x, y, w, h);
    }
    /// <summary>
    /// Both grow from zero over 0.4 s with easeOutBack. The bowl's parent returns to its recorded
    /// scale rather than to one. Only the scaleParent tween calls OpenPopup when it finishes.
    /// </summary>
    private void AppearPopupView()
    {
        scaleParent.transform.localScale = Vector3.zero;
        Vector3 pRecordScale = foodModel.transform.parent.localScale;
        foodModel.transform.parent.localScale = Vector3.zero;
        LeanTween.scale(scaleParent, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack).setOnComplete(OpenPopup);
        LeanTween.scale(foodModel.transform.parent.gameObject, pRecordScale, 0.4f).setEase(LeanTweenType.easeOutBack);
    }

    /// <summary>
    /// Hides hints 1 to 3, stops listening to taps and hides the bowl at once before ClosePopup
    /// ends the game.
    /// </summary>
    public void DispearPopupView()
    {
        gameData.hideFeedTipHandSignal.Dispatch(1);
        gameData.hideFeedTipHandSignal.Dispatch(2);
        gameData.hideFeedTipHandSignal.Dispatch(3);

        tapGestureSignal.RemoveListener(ProcessTapGesture);
        foodModel.transform.parent.localScale = Vector3.zero;

        ClosePopup();
    }
    private void OpenPopup()
    {
        gameData.showFeedGameTopUISignal.Dispatch();
    }
    private void ClosePopup()
    {
        gameData.FeedMiniGameOverSignal.Dispatch(FeedFoodType.Porridge);
        Destroy(gameObject);       
    }

    void ProcessNameButtonClick(string pName)
    {
        // Only "Feed_Game_OK" is handled, and every other button name is ignored.
        switch (pName)
        {
            case "Feed_Game_OK":
                {
                    DispearPopupView();
                } 
                break;
        }
    }

    void ProcessTapGesture(TapGesture pGesture)
    {
        // Raycasts through the model camera, and only colliders tagged "Tool" count.
        var pRay = modelCamera.ScreenPointToRay(pGesture.Position);
        RaycastHit pRayCastHit;
        if (Physics.Raycast(pRay, out pRayCastHit) && pRayCastHit.transform.tag == "Tool")
        {
            for (int i = 0; i < gameData.porridgeAddFoods.Count; i++)
            {
                if (gameData.porridgeAddFoods[i].name == pRayCastHit.transform.name)
                {
                    GameObject pObj = gameData.porridgeAddFoods[i];
                    gameData.porridgeAddFoods.RemoveAt(i);
                    Destroy(pObj);
                    // RemoveAt shifts the next entry down into index i, so stepping i back makes
                    // the loop check that slot again instead of skipping it.
                    i--;
                }
            }

            // The hit object itself, such as the model left on the bowl, is destroyed after its
            // recorded copies.
            Destroy(pRayCastHit.transform.gameObject);
        }
    }

    private void ProcessModelItemDrag(int pDragStatus, Vector3 pScreenPos)
    {
        // Only status 2, the drop from the model drag view, is handled.
        switch (pDragStatus)
        {
            case 2: 
                {
                    if (gameData.curFeedDragModelItem != null)
                    {
                        gameData.curFeedDragModelItem.transform.SetParent(foodModel.transform);
                        // Layers are not inherited, so every child is set to foodModel's layer one
                        // by one.
                        var pItemTrans = gameData.curFeedDragModelItem.GetComponentsInChildren<Transform>();
                        for (int i = 0; i < pItemTrans.Length; i++)
                        {
                            pItemTrans[i].gameObject.layer = foodModel.layer;
                        }

                        // SetParent keeps the world pose, so the local scale is reset to one
                        // afterwards.
                        gameData.curFeedDragModelItem.transform.localScale = Vector3.one;

                        // Created once as a scene root and shared through gameData by later drops.
                        if (gameData.curFeedAddFoodParent == null)
                        {
                            gameData.curFeedAddFoodParent = new GameObject("AddFoodParent");
                        }

                        var pRay = modelCamera.ScreenPointToRay(pScreenPos);
                        RaycastHit pRayHit;
                        // Only a hit on the object named "kitchen_oatmeal_002" places the topping.
                        if (Physics.Raycast(pRay, out pRayHit) && pRayHit.transform.name == "kitchen_oatmeal_002")
                        {
                            GameObject pItemObj = gameData.curFeedDragModelItem;
                            pItemObj.transform.localScale = Vector3.one * 1.5f;
                            pItemObj.transform.position = pRayHit.point;
                            // Placed at 1.5 scale at the hit point, with its forward axis along
                            // the surface normal.
                            pItemObj.transform.forward = pRayHit.normal;

                            soundManager.PlaySound(new List<string>(){"1.02"}, SoundLayer.Main, false);

                            GameObject pNewObj = Instantiate(pItemObj);
                            pNewObj.name = pItemObj.name;                            
                            pNewObj.transform.SetParent(gameData.curFeedAddFoodParent.transform);
                            var pAddItemTrans = pNewObj.GetComponentsInChildren<Transform>();
                            for (int i = 0; i < pAddItemTrans.Length; i++)
                            {
                                pAddItemTrans[i].gameObject.layer = gameData.curFeedAddFoodParent.layer;
                            }

                            // The copy's instance id as suffix makes every placed topping's name
                            // unique, which lets a tap find and remove exactly that one.
                            gameData.curFeedDragModelItem.name += "_" + pNewObj.GetInstanceID();
                            pNewObj.name += "_" + pNewObj.GetInstanceID();
                            gameData.porridgeAddFoods.Add(pNewObj);
                            // Clearing the field keeps the placed model alive, because the check
                            // below destroys only a model that is still held.
                            gameData.curFeedDragModelItem = null;
                        }

                        // A miss leaves the field set, so the model is destroyed and the next drag
                        // spawns a fresh one.
                        if (gameData.curFeedDragModelItem != null)
                        {
                            Destroy(gameData.curFeedDragModelItem);                            
                            gameData.curFeedDragModelItem = null;
                        }
                    }
                } 
                break;
        }
    }

    void ProcessUiItemDrag(int pDragStatus, Vector3 pDeltaPos)
    {
        switch (pDragStatus)
        {
            // Status 1 turns the bowl's parent and tilts its grandparent, and also tells the model
            // drag views to stop their rotate tip.
            case 1:
                {
                    var pEulerAngles = foodModel.transform.parent.localEulerAngles;
                    // Horizontal drag turns the bowl around y, one degree a pixel of delta,
                    // whatever the frame rate.
                    pEulerAngles.y -= pDeltaPos.x;
                    foodModel.transform.parent.localEulerAngles = pEulerAngles;

                    gameData.stopTipRotateSignal.Dispatch(true);

                    var pParentEulerAngles = foodModel.transform.parent.parent.localEulerAngles;
                    // Half a degree of tilt per unit of vertical delta, clamped to 325 to 359
                    // degrees. For example, x = 350 with delta y 10 gives 355, while delta y 40
                    // would give 370, which is held at 359.
                    pParentEulerAngles.x = Mathf.Clamp(pParentEulerAngles.x + pDeltaPos.y * 0.5f, 325, 359f);
                    foodModel.transform.parent.parent.localEulerAngles = pParentEulerAngles;
                }
                break;
        }
    }
}
