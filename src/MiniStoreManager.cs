/*
 * Sets up the mini store on Start. Each child StoreItemButton for the full-version product pulses
 * endlessly between 0.95 and 1.0 scale. Then all seven category objects are hidden. MiniStoreType
 * is a static default store type, ItemMini, shared by every instance.
 */
using UnityEngine;
using TabTale;
using TabTale.Zenmenia;

public class MiniStoreManager : GameView {
    public static CCStoreType MiniStoreType = CCStoreType.ItemMini;
    [SerializeField] private GameObject m_ItemAllitems;
    [SerializeField] private GameObject m_HairSalon;
    [SerializeField] private GameObject m_Contest;
    [SerializeField] private GameObject m_Personal;
    [SerializeField] private GameObject m_Designer;
    [SerializeField] private GameObject m_Sport;
    [SerializeField] private GameObject m_Casual;
    private bool needCheckSceneLock;

    [Inject] public GameData gameData { get; set; }
    [Inject] public GameMainController m_MainControl { get; set; }
    [Inject] public ProducteItemClickSingle m_ProductClickSignal { get; set; }

    protected override void AddListeners() {
        base.AddListeners();
    }

    protected override void RemoveListeners() {
        base.RemoveListeners();
    }

    protected override void Start() {
        base.Start();

        StoreItemButton[] itemBtns = GetComponentsInChildren<StoreItemButton>();
        foreach (StoreItemButton item in itemBtns) {
            if (item.ProductID == GameProductId.FullVersion) {
                // Starting at 0.95 gives the tween a point below its 1.0 target, so the ping-pong
                // loop moves between these two sizes every 0.7 seconds.
                item.transform.localScale = Vector3.one * 0.95f;
                LeanTween.scale(item.gameObject, Vector3.one * 1.0f, 0.7f).setLoopPingPong();
            }
        }

        InitButton();
    }

    private void InitButton() {
        // All seven objects are hidden on each Start; nothing in this class shows them again.
        m_ItemAllitems.SetActive(false);
        m_HairSalon.SetActive(false);
        m_Contest.SetActive(false);
        m_Personal.SetActive(false);
        m_Designer.SetActive(false);
        m_Sport.SetActive(false);
        m_Casual.SetActive(false);
    }
}
