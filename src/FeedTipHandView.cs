/*
 * Shows a guide hand that slides along a path of points when a show signal carries this view's
 * index, and hides it when a hide signal with that index arrives. ProcessTipHandEvent stores the
 * points and the local-or-world mode in fields, places the arrow and circle markers at the path
 * ends and starts PlayTipHandAnim. PlayTipHandAnim reads those fields on every pass, resets the
 * hand to the first point, may flip through hand sprites, then tweens it with MoveTipHand. After
 * moveNum passes it reports completion and hides the hand again by scaling it to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;


public class FeedTipHandView : GameView
{
	/// <summary>
	/// Signals carry an index, and only those equal to this value are handled. The lollipop drag
	/// view uses 1000 and 1001.
	/// </summary>
	[SerializeField]
	private int selfIndex;
	/// <summary>
	/// This is the object that is tweened. OnRegister falls back to this GameObject when it is
	/// unset.
	/// </summary>
	public GameObject moveParentObj;
	private Vector3[] movePoints;
	public bool playHandAnimFirst;
	public Image targetHandImage;
	public List<Sprite> animSprites;
	public int moveNum = 3;
	public float timeDuration = 1;
	public float changeHandTipSpriteDuration = 0.2f;

	private Coroutine playAniCo;
	public Transform arrawTrans;
	public Transform circleTipTrans;

	private bool useLocalPos = false;

	[Inject]
	public GameData gameData { get; set; }

	protected override void OnRegister()
	{
		base.OnRegister();

		gameData.showFeedTipHandSignal.AddListener(ProcessTipHandEvent);
		gameData.hideFeedTipHandSignal.AddListener(ProcessHideTipHandEvent);

		// The hand stays hidden at zero scale until a matching show signal arrives.
		transform.localScale = Vector3.zero;
		if (moveParentObj == null) {
			moveParentObj = gameObject;
		}
	}

	protected override void OnUnRegister()
	{
		gameData.hideFeedTipHandSignal.RemoveListener(ProcessHideTipHandEvent);
		gameData.showFeedTipHandSignal.RemoveListener(ProcessTipHandEvent);

		base.OnUnRegister();
	}

	private void ProcessTipHandEvent(int pIndex, bool pIsLocalPos, Vector3[] pPoints) {
		if (pIndex != selfIndex || pPoints == null) {
			return;
		}
		useLocalPos = pIsLocalPos;

		transform.localScale = Vector3.one;

		movePoints = pPoints;

		if (useLocalPos) {
			if (arrawTrans != null) {
				arrawTrans.localPosition = movePoints [0];
				// The arrow points away from the path end. For example, points (0,0,0)…(0,100,0)
				// give up = (0,-100,0).
				arrawTrans.up = movePoints[0] - movePoints[movePoints.Length - 1];
			}

			moveParentObj.transform.localPosition = movePoints[0];
			if (circleTipTrans != null) {
				circleTipTrans.localPosition = movePoints [movePoints.Length - 1];
			}
		} else {
			if (arrawTrans != null) {
				arrawTrans.position = movePoints [0];
				arrawTrans.up = movePoints[0] - movePoints[movePoints.Length - 1];
			}

			moveParentObj.transform.position = movePoints[0];
			if (circleTipTrans != null) {
				circleTipTrans.position = movePoints [movePoints.Length - 1];
			}
		}

		playAniCo = StartCoroutine(PlayTipHandAnim());
	}

	private void ProcessHideTipHandEvent(int pIndex) {
		if (pIndex != selfIndex) {
			return;
		}

		// The running tween is cancelled as well as the coroutine, so the hidden hand does not
		// keep sliding.
		LeanTween.cancel (moveParentObj);

		transform.localScale = Vector3.zero;

		if (playAniCo != null) {
			StopCoroutine (playAniCo);
		}
	}

	/// <summary>
	/// For example, with moveNum 3, four sprites at 0.2 s each and timeDuration 1, each pass lasts
	/// 1.8 s and the whole animation about 5.4 s.
	/// </summary>
	private IEnumerator PlayTipHandAnim() {
		int pCurMoveNum = 0;
		while (pCurMoveNum < moveNum) {

			if (useLocalPos) {
				moveParentObj.transform.localPosition = movePoints[0];
			} else {
				moveParentObj.transform.position = movePoints[0];
			}

			if (playHandAnimFirst) {
				for (int i = 0; i < animSprites.Count; i++) {
					targetHandImage.sprite = animSprites[i];
					targetHandImage.SetNativeSize();
					yield return new WaitForSeconds(changeHandTipSpriteDuration);
				}
			}

			MoveTipHand();

			// The wait equals the tween length, so the next pass snaps back to the start only
			// after the slide ends.
			yield return new WaitForSeconds(timeDuration);
			pCurMoveNum++;
		}

		// Completion is reported only when at least one pass ran.
		if (moveNum > 0) {
			gameData.feedTipHandFinishedSignal.Dispatch (selfIndex);
		}

		transform.localScale = Vector3.zero;
	}

	/// <summary>
	/// A path of one to three points tweens straight to its last point. A path of four or more
	/// follows a spline through all of them.
	/// </summary>
	private void MoveTipHand() {
		switch (movePoints.Length) {
		// An empty path tweens toward the origin.
		case 0:
			if (useLocalPos) {
				LeanTween.moveLocal (moveParentObj, Vector3.zero, timeDuration);
			} else {
				LeanTween.move (moveParentObj, Vector3.zero, timeDuration);
			}
			break;
		case 1:
		case 2:
		case 3:
			if (useLocalPos) {
				LeanTween.moveLocal (moveParentObj, movePoints [movePoints.Length - 1], timeDuration);
			} else {
				LeanTween.move (moveParentObj, movePoints [movePoints.Length - 1], timeDuration);
			}
			break;
		default:
			if (useLocalPos) {
				LeanTween.moveSplineLocal (moveParentObj, movePoints, timeDuration);
			} else {
				LeanTween.moveSpline (moveParentObj, movePoints, timeDuration);
			}
			break;
		}
	}
}
