/*
 * Moves one highlight image to the selected pacifier slot, snapping there on the first selection
 * after a reset and tweening on later ones.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class BedRoomPacifierSelect : MonoBehaviour {
	[SerializeField]
	private RectTransform rect;
	[SerializeField]
	private Image img;
	private bool _select;
	private int oldIndex;

	void Awake () {
		reset ();
	}

	void reset ()
	{
		Color c = Color.white;
		c.a = 0;
		img.color = c;
		_select = false;
	}

	public void setSelect (Vector2 v2,int index)
	{
		if (!_select) {
			_select = true;
			img.color = Color.white;
			rect.anchoredPosition = v2;
			oldIndex = index;
		} else {

			// Tween time grows with slot distance: from slot 1 to slot 4 it takes 0.45 seconds.
			int delta = Mathf.Abs (index - oldIndex);

			oldIndex = index;
			LeanTween.move(rect,v2,0.15f * delta).setEase(LeanTweenType.easeOutExpo);
		}

	}

	void OnDisable(){
		reset ();
	}

}
