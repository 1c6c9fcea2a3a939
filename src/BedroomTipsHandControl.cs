/*
 * Plays a guide hand as a sprite frame loop, advancing one frame every 0.2 seconds. With isMove
 * set, it holds the last frame and tweens the hand from fromP to toP over one second. move then
 * restarts it from fromP, so the cycle repeats. hideGuideHandImage makes the hand transparent and
 * stops the loop.
 */
using UnityEngine;
using UnityEngine.UI;

public class BedroomTipsHandControl : MonoBehaviour
{
	public RectTransform rect;
	public Image img;
	public Sprite[] sps;
	private int currentIndex;
	private int total;
	private float times;

	public bool showHandMove = true;

	public bool isMove;

	private Vector2 fromP;
	private Vector2 toP;


	void Awake(){
		total = sps.Length;
	}

	void OnEnable(){
		run ();
		BedRoomData.Instance.hideGuideHandImage.AddListener(onHideGuideHandImageHandler);
	}

	void OnDisable(){
		currentIndex = 0;
		times = 0;
		LeanTween.cancel (gameObject);
		inMove = false;
		BedRoomData.Instance.hideGuideHandImage.RemoveListener(onHideGuideHandImageHandler);
	}

	/// <summary>
	/// Setting alpha to 0 and showHandMove to false stops the frames, and the running tween on rect
	/// is cancelled.
	/// </summary>
	void onHideGuideHandImageHandler ()
	{
		var c = Color.white;
		c.a = 0;
		img.color = c;
		showHandMove = false;
		LeanTween.cancel (rect.gameObject);
	}

	private void run(){
		times = 0;
		currentIndex = 0;
		img.sprite = sps [currentIndex];
	}

	private float frameInterval = 0.2f;

	void Update(){
		
		if (!showHandMove) {
			return;
		}

		times += Time.deltaTime;
		if (times > frameInterval) {
			times = 0;
			currentIndex++;
			// A still hand wraps to frame 0. A moving hand holds the last frame and starts a
			// single tween, and inMove keeps it from starting another each tick. With 4 sprites,
			// the tween begins about 0.8 s after a restart.
			if (currentIndex >= total) {
				if (!isMove) {
					currentIndex = 0;
				}else{
					currentIndex = total - 1;
					if (!inMove) {
						moveHandler ();
					}
				}
			}
			img.sprite = sps [currentIndex];
		}
	}

	private bool inMove;
	/// <summary>
	/// Puts the hand back at fromP and restarts the frames; onCompleteHandler calls it again to
	/// loop.
	/// </summary>
	public void move(Vector2 fromP,Vector2 toP){
		inMove = false;
		showHandMove = true;
		this.fromP = fromP;
		this.toP = toP;
		rect.anchoredPosition = fromP;
		run ();
	}

	private void moveHandler(){
		inMove = true;
		LeanTween.move (rect, toP, 1).setOnComplete(onCompleteHandler);
	}

	void onCompleteHandler ()
	{
		inMove = false;
		move (fromP, toP);
	}
}
