/*
 * Shrinks the checklist to nothing in half a second, then closes its modal.
 */
using TabTale;
using UnityEngine;

public class BathroomChecklistManager : GameView
{     
    public void closeChecklist()
    {
        LeanTween.scale(gameObject, Vector3.zero, 0.5f).setIgnoreTimeScale(true).setOnComplete(GetComponent<AppModalView>().Close);
    }
}
