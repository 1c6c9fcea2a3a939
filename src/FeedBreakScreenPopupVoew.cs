/*
 * Plays a one-shot effect popup. On start it plays the effect clip and a sound, waits the clip
 * length plus delayDispearTime, and fades every child Image to transparent over dispearSpeed
 * seconds. It then closes through the AppModalView on the same object.
 */
using UnityEngine;
using TabTale;
using System.Collections;
using TabTale.Zenmenia;
using UnityEngine.UI;
using System.Collections.Generic;

public class FeedBreakScreenPopupVoew : GameView {

	public Animation effectAnim;
    public float delayDispearTime = 1f;
    public float dispearSpeed = 1f;

    [Inject]
    public SoundManager soundManager { get; set; }

    protected override void OnRegister()
    {
        base.OnRegister();

        // Keeps the clip from starting on its own, so PlayEffectAnim alone starts it.
        effectAnim.playAutomatically = false;
    }

    // Use this for initialization
    void Start () {
        StartCoroutine(PlayEffectAnim());
        soundManager.PlaySound(new List<string> { "5.06" }, SoundLayer.Main);
	}

    IEnumerator PlayEffectAnim()
    {
        effectAnim.Play();

        yield return new WaitForSeconds(effectAnim.clip.length + delayDispearTime);

        Image[] childImages = effectAnim.GetComponentsInChildren<Image>();

        float timeCount = Time.time + dispearSpeed;
        while (timeCount > Time.time)
        {
            for (int i=0; i< childImages.Length; i++)
            {
                Color oldColor = childImages[i].color;
                // Alpha drops by deltaTime/dispearSpeed each frame, so an opaque image reaches
                // zero in about dispearSpeed seconds; at 60 fps with dispearSpeed 1 that is about
                // 0.017 per frame.
                oldColor.a = Mathf.Clamp(oldColor.a - Time.deltaTime / dispearSpeed, 0, 1);
                childImages[i].color = oldColor;
            }
            yield return new WaitForEndOfFrame();
        }

        ClosePopup();
    }

    void ClosePopup()
    {
        // Closing goes through the AppModalView on the same object.
        GetComponent<AppModalView>().Close();
    }
}
