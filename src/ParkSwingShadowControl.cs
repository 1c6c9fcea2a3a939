/*
 * Shows or hides a shadow by scaling it. It starts at zero scale each time it is enabled, and the
 * toggle signal tweens it to maxScale or back to zero over 0.2 s.
 */
using UnityEngine;

public class ParkSwingShadowControl : MonoBehaviour {

    private Vector3 maxScale = new Vector3(0.025f, 0.025f, 0.025f);
	
	void OnEnable () {
        this.transform.localScale = Vector3.zero;
        ParkData.Instance.parkSwingToggleShadow.AddListener(onParkSwingToggleShadow);
	}

    void OnDisable()
    {
        ParkData.Instance.parkSwingToggleShadow.RemoveListener(onParkSwingToggleShadow);
    }

    private void onParkSwingToggleShadow(bool b)
    {
        if (b)
        {
            show();
        }
        else
        {
            hide();
        }
    }
	
    private void show()
    {
        LeanTween.scale(this.gameObject,maxScale,0.2F);
    }

    private void hide()
    {
        LeanTween.scale(this.gameObject, Vector3.zero, 0.2F);
    }
}
