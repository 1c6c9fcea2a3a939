/*
 * Runs the main store popup. Close, restore and two test buttons all go through one click handler:
 * godButton marks every configured product owned, and reSetButton wipes saved data. The popup
 * shows and hides with LeanTween. When purchases are restored, each configured product that
 * billing reports as purchased gets quantity 1 in the inventory. If the full version was bought,
 * every product gets it. The game controller then rechecks the full-version state and a price
 * refresh is dispatched. Listeners are attached in AddListeners and cleared in RemoveListeners.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using TabTale;
using TabTale.Zenmenia;
using TabTale.Publishing;

public class MainStoreManager : CCPopupView {
    [Inject] public GameData gameData { get; set; }

    [Inject] public RequestUpdatePriceSignal m_RequestUpdatePriceSignal { get; set; }

    [Inject] public InventoryStateModel m_Inventory { get; set; }

    [Inject] public ProducteItemClickSingle m_ProductClickSignal { get; set; }
    [Inject] public PurchasesRestoredSignal m_RestoredSignal { get; set; }

    [Inject] public IAPConfigModel m_IAPConfigModel { get; set; }

    [Inject] public IBillingService m_BillingService { get; set; }

    [Inject] public GameMainController m_MainControl { get; set; }

    [SerializeField] private Image modelBg;
    [SerializeField] private RectTransform centerPanel;
    [SerializeField] private GameObject m_RemoveAdsBtn;
    [SerializeField] private GameObject m_PosLeftBottom;

    [SerializeField] private CUIBaseButton restoreButton;
    [SerializeField] private CUIBaseButton godButton;
    [SerializeField] private CUIBaseButton reSetButton;
    [SerializeField] private CUIBaseButton closeButton;

    private Vector3 StartPos;

    protected override void AddListeners() {
        m_ProductClickSignal.AddListener(OnProductClick);
        m_RestoredSignal.AddListener(OnRestoreEvent);
        closeButton.onClick = OnButtonClick;
        restoreButton.onClick = OnButtonClick;
        godButton.onClick = OnButtonClick;
        reSetButton.onClick = OnButtonClick;
        base.AddListeners();
    }
    protected override void RemoveListeners() {
        m_ProductClickSignal.RemoveListener(OnProductClick);
        m_RestoredSignal.RemoveListener(OnRestoreEvent);
        closeButton.onClick = null;
        restoreButton.onClick = null;
        godButton.onClick = null;
        reSetButton.onClick = null;
        base.RemoveListeners();
    }

    protected override void Start() {
        // Scale is set to one before reading m_PosLeftBottom's world position, because a child's
        // world position depends on its parent's scale. It is then zeroed so the popup stays
        // invisible until Show.
        transform.localScale = Vector3.one;
        StartPos = m_PosLeftBottom.transform.position;
        transform.localScale = Vector3.zero;
        base.Start();

        // The restore button starts hidden, so its branch in OnButtonClick only runs once
        // something else activates it.
        if (restoreButton != null)
            restoreButton.gameObject.SetActive(false);

        if (m_RemoveAdsBtn != null)
            m_RemoveAdsBtn.transform.localPosition = new Vector3(0, -330f, 0);

        StoreItemButton[] itemBtns = GetComponentsInChildren<StoreItemButton>();
        foreach (StoreItemButton item in itemBtns) {
            // Every StoreItemButton child gets the same callback, so a purchase through any of
            // them ends in SendPurchasedFlurry.
            item.afterPurchased = () => AfterPurchased();
        }
    }

    protected void OnButtonClick(CUIBaseButton button) {
        // Buttons are matched by reference against the serialized fields; a button matching none
        // of them does nothing.
        if (button == closeButton)
            ClosePopup();
        else if (button == godButton)
            GodPurchase();
        else if (button == reSetButton)
            StoreReset();
        else if (button == restoreButton) {
            // A click on the restore button is ignored unless it carries a GameRestoreButtonView.
            GameRestoreButtonView restore = button.GetComponent<GameRestoreButtonView>();
            if (restore != null) {
                restore.OnClick();
            }
        }
    }

    private void AfterPurchased() {
        SendPurchasedFlurry();
    }

    private void GodPurchase() {
        foreach (KeyValuePair<GameProductId, StoreConfigData> pair in StoreData.Instance.m_ConfigData) {
            // Sets each configured product id to quantity 1 without going through billing. The
            // price refresh then lets price displays show the owned state.
            m_Inventory.SetQuantity(pair.Value.id, 1);
        }
        m_RequestUpdatePriceSignal.Dispatch();
    }

    private void StoreReset() {
        // Clears all PlayerPrefs, Unity's asset cache and the game.db file under
        // persistentDataPath/DB. The Exists check skips the delete when there is no database file.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        Caching.CleanCache();
        string path = Application.persistentDataPath + "/DB/" + "game.db";
        if (File.Exists(path))
            File.Delete(path);
    }

    public override void OnDelayClose() {
        base.OnDelayClose();
        if (m_MainControl.IsSceneLocked(gameData.currentSceneId)) {

        }
    }

    private void SendPurchasedFlurry() {

    }

    private void OnProductClick(string pItem) {
        if (string.IsNullOrEmpty(pItem))
            return;
    }

    protected override float Show() {
        Vector3 pos = transform.position;
        // The popup is centred on its parent and the panel starts at zero scale. Then the
        // background fades to 0.67 alpha, the panel overshoots to full scale with easeOutBack, and
        // it slides to the origin. The returned 0.5 equals the tween length.
        transform.localPosition = Vector2.zero;
        centerPanel.localScale = Vector3.zero;
        transform.localScale = Vector3.one;
        gameObject.SetActive(true);

        LeanTween.alpha(modelBg.GetComponent<RectTransform>(), 0.67f, 0.5f);
        LeanTween.scale(centerPanel, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
        LeanTween.move(centerPanel, Vector2.zero, 0.5f).setEase(LeanTweenType.easeInOutSine);

        return 0.5f;
    }

    protected override float Hide() {
        // Only the Map scene gets this fade-and-shrink exit; every other scene uses the base Hide.
        if (gameData.currentSceneId == GameSceneID.Map) {
            LeanTween.alpha(modelBg.GetComponent<RectTransform>(), 0f, 0.5f);
            LeanTween.scale(centerPanel, Vector3.zero, 0.5f).setEase(LeanTweenType.easeInBack);
            return 0.5f;
        }

        return base.Hide();
    }

    /// <summary>
    /// A failed restore changes nothing.
    /// </summary>
    private void OnRestoreEvent(bool success) {
        if (success) {
            // The full-version product key is mapped to its IAP id through the config model before
            // billing is asked, because billing is queried by IAP id, not by store key.
            string fullKey = StoreData.Instance.GetProductKey(GameProductId.FullVersion);
            bool isFullVersion = false;

            string fullId = m_IAPConfigModel.GetIAPId(fullKey);
            if (m_BillingService.IsPurchased(fullId))
                isFullVersion = true;

            foreach (KeyValuePair<GameProductId, StoreConfigData> pair in StoreData.Instance.m_ConfigData) {
                string key = pair.Value.id;
                string id = m_IAPConfigModel.GetIAPId(key);

                // For example, if the full version was purchased but another product was not, both
                // still get quantity 1. Without the full version, only products billing lists as
                // purchased are set.
                if (isFullVersion || m_BillingService.IsPurchased(id)) {
                    m_Inventory.SetQuantity(key, 1);
                }
            }
            m_MainControl.CheckFullversion();
            m_RequestUpdatePriceSignal.Dispatch();
        }
    }
}
