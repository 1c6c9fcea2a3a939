/*
 * After enableTime seconds (60 by default), records an enable event through the plugin manager and
 * pops this object's parent in from zero scale with an elastic ease. Setting useEnable to false
 * skips both the delay and the pop.
 */
using System.Collections;
using System.Collections.Generic;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;

public class AutoEnableUIController : GameView
{
    [Inject]
    public GamePluginManager pluginManager { get; set; }

    public GameObject enableEffectObj;
    public float enableTime = 60;
    public bool useEnable = true;

    void Start()
    {
        if (useEnable)
        {
            StartCoroutine(EnableUIProcess());
        }
    }

    public void RecordClickFlurry()
    {
        pluginManager.RecordVButtonClickedFlurry();
    }

    private IEnumerator EnableUIProcess()
    {
        yield return new WaitForSeconds(enableTime);
        pluginManager.RecordVButtonEnableFlurry();
        // This object is shown at full size while its parent pops in from zero.
        transform.localScale = Vector3.one;
        transform.parent.localScale = Vector3.zero;
        // Clears any tween already running on the parent so it cannot fight the pop-in scale.
        LeanTween.cancel(transform.parent.gameObject);
        LeanTween.scale(transform.parent.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutElastic);
    }

    private void PingpongAnim()
    {
        LeanTween.scale(transform.parent.gameObject, Vector3.one * 1.0f, 1.0f).setLoopPingPong();
    }
}
