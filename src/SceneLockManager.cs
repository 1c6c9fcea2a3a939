/*
 * Hides the back button in Awake. On Start it runs a coroutine that hides the countdown object
 * when it has no Text child. The static ShowTime counter is shared by every instance and lets
 * ShowMiniStore continue only while the count is 0. ClearShowTime resets it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using strange.extensions.mediation.impl;
using System.Collections.Generic;
using TabTale;
using TabTale.Zenmenia;

public class SceneLockManager : GameView {
    [Inject] public GameData gameData { get; set; }
    [Inject] public RequestUpdatePriceSignal m_RequestUpdatePriceSignal { get; set; }

    [SerializeField] private CUIBaseButton m_BackButton;
    [SerializeField] private GameObject m_TimeCountDown;

    private static int ShowTime = 0;

    protected override void Awake() {
        base.Awake();
        m_BackButton.gameObject.SetActive(false);
    }

    protected override void Start() {
        base.Start();
        StartCoroutine(InitCountDown());
    }

    private IEnumerator InitCountDown() {
        // With no countdown object, the coroutine ends and nothing is changed.
        if (m_TimeCountDown == null)
            yield break;

        Text countDownText = m_TimeCountDown.GetComponentInChildren<Text>();
        if (countDownText == null) {
            m_TimeCountDown.SetActive(false);
            yield break;
        }
    }

    private IEnumerator ShowMiniStore() {
        // After the first run ShowTime is 1, so later runs exit at once until ClearShowTime sets
        // it back to 0. The cap of 100 bounds the counter.
        if (ShowTime != 0) yield break;
        ShowTime++;
        if (ShowTime > 100) ShowTime = 100;
        yield return new WaitForSeconds(1.0f);
    }

    public static void ClearShowTime() {
        ShowTime = 0;
    }
}
