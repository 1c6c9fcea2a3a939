/*
 * Shows an icon bubble that pops in with a scale tween when given a new Resources sprite path, and
 * shrinks away on popHide, deactivating when done. updateWant ignores a path equal to the current
 * one, so repeated calls don't restart the pop. popHide clears the stored path so the same icon
 * can pop again.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale.Plugins;
using TabTale;
using TabTale.Zenmenia;
using P31RestKit;

public class WantSomethingController : MonoBehaviour {
	
	public RectTransform rect;
	public Image icon;

	protected Vector3 toScale = Vector3.one;

    private string iconPath = string.Empty;

	private void Awake () {
		rect.localScale = Vector3.zero;
	}

    public void updateWant(string path = "") {

        if (path == iconPath)
            return;

        iconPath = path;
        icon.sprite = (Resources.Load(iconPath, typeof(Sprite)) as Sprite);
        icon.SetNativeSize();
		
		if (!gameObject.activeSelf) {
			gameObject.SetActive (true);
		}
		popShow ();
    }

	protected virtual void popShow () {
		LeanTween.cancel (gameObject);
		LeanTween.scale (rect, toScale, 0.3f).setEase (LeanTweenType.easeOutBack).setOnComplete (onShowOnCompleteHandler);
	}

	protected virtual void onShowOnCompleteHandler () {
		//Here Need Over Write
	}

	public virtual void popHide () {
        iconPath = string.Empty;
		LeanTween.scale (rect, Vector3.zero, 0.3f).setOnComplete (popHideEnd).setEase (LeanTweenType.easeInBack);
	}

	protected virtual void popHideEnd () {
		gameObject.SetActive (false);	
	}
}
