/*
 * Runs the feeding mini-game's top-bar popup. On Start it scales in. On showFeedGameTopUISignal it
 * slides the bar in and then dispatches feedStartUseItemSignal. It destroys itself when the
 * "Feed_Game_OK" button name arrives. FeedMiniGameCompleteSignal swaps the close button to
 * toSprite, spawns finishedEffect and starts a looping pulse. enableUIShieldSignal toggles
 * uiShield. OnRegister adds all listeners and OnUnRegister removes them.
 */
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

public class FeedFoodTopUIPopupView : GameView
{

	//=================SerilizeField参数声明区域AddSerilizeField region begin==================
	#region SerilizeField参数声明区域AddSerilizeField
    public GameObject scaleParent;
    public GameObject topUIParent;
    /// <summary>
    /// Toggled by enableUIShieldSignal; the handler does nothing if it is unassigned.
    /// </summary>
    public GameObject uiShield;
    public Image closeButton;
    /// <summary>
    /// fromSprite is the close button's sprite at registration, and toSprite replaces it after the
    /// mini-game completes.
    /// </summary>
    public Sprite fromSprite;
    public Sprite toSprite;
    public GameObject finishedEffect;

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
	    gameData.showFeedGameTopUISignal.AddListener(ProcessShowTopUIEvent);
	    gameData.enableUIShieldSignal.AddListener(ProcessUIShieldEnableEvent);
	    gameData.FeedMiniGameCompleteSignal.AddListener(ProcessFoodCompleteEvent);
        // The bar starts at local x 300 and is slid to 15 by ProcessShowTopUIEvent; y and z are
        // kept.
        topUIParent.transform.localPosition = new Vector3(300, topUIParent.transform.localPosition.y, topUIParent.transform.localPosition.z);
        // Stops the bar's parent image from catching raycasts, so touches pass through the empty
        // area around it.
        topUIParent.transform.parent.GetComponent<Image>().raycastTarget = false;
	    ChangeCloseButtonSprite(fromSprite);
    }
	
	protected override void OnUnRegister()
	{
        gameData.enableUIShieldSignal.RemoveListener(ProcessUIShieldEnableEvent);
        nameButtonSignal.RemoveListener(ProcessNameButtonClick);
	    gameData.showFeedGameTopUISignal.RemoveListener(ProcessShowTopUIEvent);
	    gameData.FeedMiniGameCompleteSignal.RemoveListener(ProcessFoodCompleteEvent);
	    // Tip hand 3 is hidden on teardown so it does not outlive the popup.
	    gameData.hideFeedTipHandSignal.Dispatch(3);
	    scaleParent = null;
        topUIParent = null;
        // References are cleared before unloading unused assets.
        Resources.UnloadUnusedAssets();
		base.OnUnRegister();
	}
	#endregion
	private void Start ()
	{
	    AppearPopupView();
	}

    private void ProcessUIShieldEnableEvent(bool pEnable)
    {
        if (uiShield != null)
        {
            uiShield.SetActive(pEnable);
        }
    }

    private void ProcessFoodCompleteEvent()
    {
        ChangeCloseButtonSprite(toSprite);
        ShowCompleteEffect();
    }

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
                // FeedIcecreamPopupView listens for the same button name, so one press closes both
                // popups.
                DispearPopupView();
                break;
            }
        }
    }
    #endregion

    /// <summary>
    /// 背景弹出
    /// </summary>
    private void AppearPopupView()
    {
        scaleParent.transform.localScale = Vector3.zero;
        LeanTween.scale(scaleParent, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack);
    }

    /// <summary>
    /// 弹出面板收回
    /// </summary>
    public void DispearPopupView()
    {
        ClosePopup();
    }

    private void ClosePopup()
    {
        Destroy(gameObject);
    }

    private void ProcessShowTopUIEvent()
    {
        // StartUseItem runs only when the 0.4 s slide ends, so item use begins once the bar is in
        // place.
        LeanTween.moveLocalX(topUIParent, 15, 0.4f).setEase(LeanTweenType.easeOutBack).setOnComplete(StartUseItem);
    }

    private void StartUseItem()
    {
        gameData.feedStartUseItemSignal.Dispatch();
    }

    private void ChangeCloseButtonSprite(Sprite pSprite)
    {
        if (closeButton == null)
        {
            return;
        }
        closeButton.sprite = pSprite;
        // Two sprites may differ in size, so the image is resized to match the new one.
        closeButton.SetNativeSize();
    }

    private void ShowCompleteEffect()
    {
        if (closeButton == null || finishedEffect == null)
        {
            return;
        }
        // The button grows from zero with an elastic ease over 1 s, then PingpongAnim pulses it
        // between 1 and 1.1 until the popup is destroyed.
        closeButton.transform.localScale = Vector3.zero;
        GameObject effect = Instantiate(finishedEffect);
        effect.transform.SetParent(closeButton.transform.parent);
        // The effect is given the button's layer and world position, so layer-based camera culling
        // treats it like the button.
        effect.layer = closeButton.gameObject.layer;
        effect.transform.localScale = Vector3.one;
        effect.transform.position = closeButton.transform.position;
        LeanTween.scale(closeButton.gameObject, Vector3.one, 1f).setEase(LeanTweenType.easeOutElastic).setOnComplete(PingpongAnim);
    }

    private void PingpongAnim()
    {
        LeanTween.scale(closeButton.gameObject, Vector3.one * 1.1f, 1f).setLoopPingPong();
    }
}
