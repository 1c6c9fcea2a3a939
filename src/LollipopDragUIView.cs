/*
 * Lets the player drag a UI lollipop along an ordered chain of checkpoints toward a character.
 * While the drag lasts, a 3D lollipop model follows the pointer at a fixed depth in the main
 * camera, and in LateUpdate the character's head and eyes turn toward it. Start records where the
 * piece lives so it can be put back, slides its panel in, resets the checkpoints, finds the bones
 * and applies per-scene placement and eye limits. OnDrag consumes checkpoints in order. Drifting
 * too far from the next one fails the drag and resets it, and emptying the list runs the eating
 * animation and closes the modal. Guide hands 1000 and 1001 are shown only until record keys mark
 * each step as learned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using TabTale;
using TabTale.Zenmenia;

public class LollipopDragUIView : GameView, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	#region reference
	[Inject]
	public GameData gameData{ get; set;}
	[Inject]
	public GamePlayerDressController dressController { get; set;}
	[Inject]
	public GameRecordStateModel recordStateModel { get; set;}
	[Inject]
	public SoundManager soundManager { get; set;}
	[Inject]
	public GamePluginManager pluginManager { get; set;}
	#endregion

	#region params
	[SerializeField]
	private Transform moveParent;

	/// <summary>
	/// Parent, sibling index and local position are recorded in Start, then restored on end of
	/// drag, failure and completion.
	/// </summary>
	private Transform recordParent;
	private int recordSiblingIndex;

	/// <summary>
	/// This is a working copy of gameData.lollipopPathPoints. Element 0 is always the next
	/// checkpoint to hit, and hit checkpoints are removed and scaled to zero. ResumeStatus refills
	/// it.
	/// </summary>
	private List<Transform> allCheckPoints;

	private EventSystem curEventSystem;
	private Camera uiCamera;
	private Camera mainCamera;
	private Vector3 recordPos;

	private Transform rightEyeTrans;
	private Transform leftEyeTrans;
	private Transform headTrans;
	private Transform mouthTrans;
	private Transform rightEyeFocus;
	private Transform leftEyeFocus;
	/// <summary>
	/// Created in Start. headFocus is parented under the lollipop model so the head follows the
	/// model.
	/// </summary>
	private Transform headFocus;

	[SerializeField]
	private Vector3 offsetPos = Vector3.zero;
	//first time
	public float firstMinDis = 0.1f;
	/// <summary>
	/// minDis and maxDis are compared with squared distances. So 0.1 means within about 0.316
	/// units, and 0.5 means beyond about 0.707 units.
	/// </summary>
	public float minDis = 0.1f;
	public float maxDis = 0.5f;
	/// <summary>
	/// This is the depth handed to mainCamera.ScreenToWorldPoint, which places the 3D model this
	/// far in front of the camera.
	/// </summary>
	public float posZ = 0.9f;

	[SerializeField]
	private Vector3 disLimit = new Vector3(0.08f, 0.08f, 0.08f);
	[SerializeField]
	private float limitZ = 0.5f;
	[SerializeField]
	private Vector3 leftEyeCenter = new Vector3(-0.078f, 0.287f, 0.237f);
	[SerializeField]
	private Vector3 rightEyeCenter = new Vector3(0.089f, 0.243f, 0.237f);
	[SerializeField]
	private float limitHeadZ= 2.0f;

	[SerializeField] 
	public Transform triggerPointTrans;
	private AudioSource triggerAudio;
	private AudioClip triggerAudioClip;

	[SerializeField]
	private bool canLookAt;
	/// <summary>
	/// Counts checkpoints hit since the last reset. The trigger sound plays only on multiples of
	/// four.
	/// </summary>
	private int curTriggerNum;
	/// <summary>
	/// Stays false until the first checkpoint has been hit with the looser firstMinDis.
	/// </summary>
	private bool startCheck;
	private Transform curCheckTrans;
	#endregion

	#region injection method
	protected override void OnUnRegister()
	{
		if (rightEyeFocus != null) {
			Destroy (rightEyeFocus.gameObject);
		}
		if (leftEyeFocus != null) {
			Destroy (leftEyeFocus.gameObject);
		}

		rightEyeTrans = null;
		leftEyeTrans = null;
		base.OnUnRegister();
	}
	#endregion

	#region MonoBehaviour callback
	void Start () {
		if (triggerAudio == null) {
			// A dedicated AudioSource is added for checkpoint sounds, separate from soundManager.
			triggerAudio = gameObject.AddComponent<AudioSource>();
		}
		triggerAudioClip = Resources.Load<AudioClip>("Sounds/1.16");
		recordParent = transform.parent;
		recordSiblingIndex = transform.GetSiblingIndex ();
		curEventSystem = EventSystem.current;
		uiCamera = GetComponentInParent<Camera>();
		mainCamera = Camera.main;

		gameData.lollipopModel.transform.localScale = Vector3.one;

		recordPos = transform.localPosition;

		// This slides the piece's panel into view. When the tween finishes,
		// ProcessLollipopAppeared may show the first tip.
		LeanTween.moveLocalX (transform.parent.gameObject, 60, 0.5f).setOnComplete (ProcessLollipopAppeared);

		// This fills allCheckPoints, which ProcessLollipopAppeared reads once the 0.5 s tween
		// ends.
		ResumeStatus ();

		Transform pCharacterTrans = dressController.mCurCharacterTrans;
		rightEyeTrans = pCharacterTrans.FindNode("Bone001");
		leftEyeTrans = pCharacterTrans.FindNode("Bone001(mirrored)");
		headTrans = pCharacterTrans.FindNode ("Bip001 Head");

		mouthTrans = pCharacterTrans.FindNode ("Dummy001");

		rightEyeFocus = new GameObject("rightEyeFocus").transform;
		leftEyeFocus = new GameObject("leftEyeFocus").transform;
		headFocus = new GameObject ("headFocus").transform;

		// The checkpoint group is the parent of the path points and is placed in UI-local units
		// per scene. Other scenes project the mouth from the main camera to the screen, then into
		// the UI camera's world at z 0.
		Transform pCheckTrans = gameData.lollipopPathPoints[0].parent;
		pCheckTrans.localScale = Vector3.one;
		switch (gameData.currentSceneId) {
		case GameSceneID.Feed:
			pCheckTrans.localPosition = new Vector3 (0, -110, 0);
			break;
		case GameSceneID.Bedroom:
			pCheckTrans.localPosition = new Vector3 (0, -70, 0);
			break;
		case GameSceneID.Clinic:
			pCheckTrans.localPosition = new Vector3 (0, -20, 0);
			break;
		case GameSceneID.Park:
			pCheckTrans.localPosition = new Vector3 (-50, -40, 0);
			break;
		default:
			Vector3 pTempMouthPos = mainCamera.WorldToScreenPoint (mouthTrans.position);
			pTempMouthPos.z = 0;
			pCheckTrans.position = uiCamera.ScreenToWorldPoint (pTempMouthPos);
			break;
		}
		// After parenting, only local y is forced to -6, so the head aims at a point that moves
		// with the model.
		headFocus.SetParent (gameData.lollipopModel.transform);
		Vector3 pCenterLocalPos = headFocus.localPosition;
		pCenterLocalPos.y = -6;
		headFocus.localPosition = pCenterLocalPos;

		// These are per-scene eye centres and limits. Scenes not listed keep the serialized
		// values.
		switch (gameData.currentSceneId) {
		case GameSceneID.Bedroom:
			disLimit = new Vector3(0.08f, 0.08f, 0.08f);
			limitZ = 1.0f;
			leftEyeCenter = new Vector3(-0.18f, 0.52f, 0.237f);
			rightEyeCenter = new Vector3(-0.03f, 0.52f, 0.237f);
			break;
		case GameSceneID.Clinic:
			disLimit = new Vector3(0.12f, 0.10f, 0.08f);
			limitZ = 0.5f;
			leftEyeCenter = new Vector3(-0.17f, 0.29f, 0.237f);
			rightEyeCenter = new Vector3(0.09f, 0.28f, 0.237f);
			break;
		case GameSceneID.Feed:
			disLimit = new Vector3(0.12f, 0.12f, 0.2f);
			limitZ = 0.5f;
			leftEyeCenter = new Vector3(-0.18f, 0.24f, 0.237f);
			rightEyeCenter = new Vector3(0.08f, 0.24f, 0.237f);
			break;
		case GameSceneID.Park:
			disLimit = new Vector3(0.09f, 0.09f, 0.08f);
			limitZ = 1.0f;
			leftEyeCenter = new Vector3(-0.13f, 0.28f, 0.237f);
			rightEyeCenter = new Vector3(0.01f, 0.28f, 0.237f);
			break;
		}

		RecordLollipopStartFlurry ();
	}
	void LateUpdate ()
	{
		if (!canLookAt) {
			return;
		}

		SetLookAtTarget ();
	}
	#endregion

	#region function
	private void SetLookAtTarget() {
		//set head look target
		Vector3 pRecordRotDir = headFocus.position - headTrans.position;
		Quaternion pParentRot = headTrans.parent.rotation;
		headTrans.parent.up = pRecordRotDir;
		headTrans.up = pRecordRotDir;
		headTrans.localEulerAngles -= Vector3.up*90;
		Quaternion pHeadRot = headTrans.rotation;
		headTrans.parent.rotation = pParentRot;
		headTrans.rotation = pHeadRot;

		//eyes lookat target
		Vector3 pRightEyeCenter = rightEyeCenter;
		// For example, with the lollipop at (0.5,0.24,0) and centre (0.08,0.24,0.237), the
		// direction is (0.42,0,0.5), with length 0.653. Clamped to 0.12 it becomes about
		// (0.077,0,0.092). The eye's right axis is set opposite the vector from the eye to
		// centre+direction.
		Vector3 pRightDir = gameData.lollipopModel.transform.position - pRightEyeCenter;
		pRightDir.z = limitZ;
		pRightDir = Vector3.ClampMagnitude(pRightDir, disLimit.y);
		rightEyeTrans.right = -(pRightEyeCenter + pRightDir - rightEyeTrans.position);

		Vector3 pLeftEyeCenter = leftEyeCenter;
		Vector3 pLeftDir = gameData.lollipopModel.transform.position - pLeftEyeCenter;
		pLeftDir.z = limitZ;
		pLeftDir = Vector3.ClampMagnitude(pLeftDir, disLimit.x);
		leftEyeTrans.right = -(pLeftEyeCenter + pLeftDir - leftEyeTrans.position);
	}

	private void ProcessLollipopAppeared() {
		if (!recordStateModel.HasStringKey ("Lollipop_DragTip_1")) {
			// This tip runs from the piece to the first checkpoint and is shown until
			// Lollipop_DragTip_1 is recorded.
			gameData.showFeedTipHandSignal.Dispatch (1000, false, new Vector3[]{transform.position, allCheckPoints [0].position});
		}
	}

	public void OnBeginDrag(PointerEventData eventData) {
		HideHandUI ();
		// Reparenting keeps the piece from moving with its panel, which HideHandUI slides away.
		transform.SetParent (moveParent);
		canLookAt = true;
		gameData.startDragLollipopSignal.Dispatch ();
		gameData.hideFeedTipHandSignal.Dispatch (1000);
		soundManager.PlaySound (new List<string>{"1.02"}, SoundLayer.Main, false);

		// The full-path tip is shown on every drag until Lollipop_DragTip_2 is recorded.
		if (!recordStateModel.HasStringKey ("Lollipop_DragTip_2")) {
			List<Vector3> pShowPoints = new List<Vector3> ();
			for (int i = 0; i < allCheckPoints.Count; i++) {
				pShowPoints.Add (allCheckPoints [i].position);
			}
			gameData.showFeedTipHandSignal.Dispatch (1001, false, pShowPoints.ToArray());
		}
	}

	public void OnDrag(PointerEventData eventData) {
		// The pointer is mapped into UI world space and then shifted by offsetPos in the piece's
		// own local space.
		transform.position = uiCamera.ScreenToWorldPoint (eventData.position);
		transform.position = transform.TransformPoint (offsetPos);

		// The piece is reprojected through the main camera at depth posZ, so the 3D model stays
		// under it.
		Vector3 pScreenPos = uiCamera.WorldToScreenPoint (transform.position);
		pScreenPos.z = posZ;
		pScreenPos = mainCamera.ScreenToWorldPoint (pScreenPos);
		gameData.lollipopModel.transform.position = pScreenPos;

		gameData.dragUISignal.Dispatch (1, transform.position);

		// The first checkpoint uses firstMinDis. Hitting it starts ordered checking and, on the
		// first run only, records tip 1.
		if (!startCheck) {
			curCheckTrans = allCheckPoints [0];
			float pTempDis = Vector3.SqrMagnitude (triggerPointTrans.position - curCheckTrans.position);
			Debug.LogWarning (curCheckTrans.name + " _ " + pTempDis);
			if (pTempDis < firstMinDis) {
				curCheckTrans.transform.localScale = Vector3.zero;
				allCheckPoints.Remove (curCheckTrans);
				startCheck = true;
				curTriggerNum++;
				PlayTriggerPointAudio ();
				if (!recordStateModel.HasStringKey ("Lollipop_DragTip_1")) {
					recordStateModel.SetString ("Lollipop_DragTip_1", "firstFlow");
				
					if (!recordStateModel.HasStringKey ("Lollipop_DragTip_2")) {
						List<Vector3> pShowPoints = new List<Vector3> ();
						for (int i = 0; i < allCheckPoints.Count; i++) {
							pShowPoints.Add (allCheckPoints [i].position);
						}
						gameData.showFeedTipHandSignal.Dispatch (1001, false, pShowPoints.ToArray());
					}
				}
			}
		} else {
			// After the first hit, checkpoints must be hit in order. A squared distance between
			// minDis and maxDis does nothing, and one above maxDis fails and resets.
			curCheckTrans = allCheckPoints [0];
			float pTempDis = Vector3.SqrMagnitude (triggerPointTrans.position - curCheckTrans.position);
			if (pTempDis < minDis) {
				curCheckTrans.transform.localScale = Vector3.zero;
				allCheckPoints.Remove (curCheckTrans);
				startCheck = true;
				curTriggerNum++;
				// The counter includes the first hit, so the sound plays on hits 4, 8, 12 and so
				// on.
				if (curTriggerNum % 4 == 0) {
					PlayTriggerPointAudio ();
				}

				// For example, with 12 points, the path tip hides after the 9th hit, since
				// 12-3=9>8.
				if (gameData.lollipopPathPoints.Count - allCheckPoints.Count > 8) {
					gameData.hideFeedTipHandSignal.Dispatch (1001);
				}
			} else if (pTempDis > maxDis) {
				ProcessFailedEvent ();
				return;
			}

			// Emptying the list completes the drag, and tip 2 is then recorded as learned.
			if (allCheckPoints.Count == 0) {
				if (!recordStateModel.HasStringKey ("Lollipop_DragTip_2"))
				{
					recordStateModel.SetString ("Lollipop_DragTip_2", "firstFlow");
				}
				ProcessCompletedEvent ();
			}
		}
	}

	public void OnEndDrag(PointerEventData eventData) {
		// Any unfinished drag loses its progress: position and model are restored, and
		// ResumeStatus resets the checkpoints.
		transform.SetParent (recordParent);
		transform.SetSiblingIndex (recordSiblingIndex);
		transform.localPosition = recordPos;

		Vector3 pScreenPos = uiCamera.WorldToScreenPoint (transform.position);
		pScreenPos.z = posZ;
		pScreenPos = mainCamera.ScreenToWorldPoint (pScreenPos);
		gameData.lollipopModel.transform.position = pScreenPos;

		canLookAt = false;

		ResumeStatus ();

		gameData.endDragLollipopSignal.Dispatch ();
		gameData.hideFeedTipHandSignal.Dispatch (1001);
		gameData.hideFeedTipHandSignal.Dispatch (1000);

		ShowHandUI ();
	}

	private void PlayTriggerPointAudio() {
		// This is gated on the Music layer's mute state, not on the Main layer used for other
		// sounds.
		if (soundManager.IsLayerMuted (SoundLayer.Music)) {
			return;
		}
		triggerAudio.PlayOneShot (triggerAudioClip);
	}

	private void ResumeStatus() {
		curTriggerNum = 0;
		allCheckPoints = new List<Transform> (gameData.lollipopPathPoints);
		startCheck = false;

		// Hit checkpoints were hidden at zero scale, so each one is shown again.
		for (int i = 0; i < allCheckPoints.Count; i++) {
			allCheckPoints [i].transform.localScale = Vector3.one;
		}
	}

	private void ProcessCompletedEvent() {
		canLookAt = false;
		curEventSystem.enabled = false;

		transform.localPosition = recordPos;
		// The piece hides at its recorded spot while the coroutine plays the eating sequence.
		transform.localScale = Vector3.zero;

		curEventSystem.enabled = true;

		StartCoroutine (StartEatLollipopProcess ());
	}

	private void HideHandUI() {
		// These slide the panel to x -300 to hide it, and back to x 60 to show it.
		LeanTween.moveLocalX (transform.parent.gameObject, -300, 0.3f);
	}

	private void ShowHandUI() {
		LeanTween.moveLocalX (transform.parent.gameObject, 60, 0.3f);
	}
		
	/// <summary>
	/// Mirrors OnEndDrag, triggered when the pointer strays beyond maxDis from the next checkpoint.
	/// </summary>
	private void ProcessFailedEvent() {
		transform.SetParent (recordParent);
		transform.SetSiblingIndex (recordSiblingIndex);
		
		canLookAt = false;
		curEventSystem.enabled = false;
		
		ResumeStatus ();

		transform.localPosition = recordPos;

		Vector3 pScreenPos = uiCamera.WorldToScreenPoint (transform.position);
		pScreenPos.z = posZ;
		pScreenPos = mainCamera.ScreenToWorldPoint (pScreenPos);
		gameData.lollipopModel.transform.position = pScreenPos;

		curEventSystem.enabled = true;

		gameData.endDragLollipopSignal.Dispatch ();
		gameData.hideFeedTipHandSignal.Dispatch (1001);
		gameData.hideFeedTipHandSignal.Dispatch (1000);

		ShowHandUI ();
	}

	private IEnumerator StartEatLollipopProcess() {
		gameData.playAnimSignal.Dispatch ("EatLolipop");

		// Moves the dragged model out of view while the eating prefab plays.
		gameData.lollipopModel.transform.localPosition = Vector3.down * 100;

		string pAnimName = gameData.currentSceneId == GameSceneID.Feed ? "kitchen@lollipop" : "com@lollipop";
		GameObject pLollipopModel = Resources.Load<GameObject> (pAnimName);
		// If there is no eating prefab, success is still reported and the modal closes at once.
		if (pLollipopModel == null) {
			gameData.lollipopDragSuccessSignal.Dispatch ();
			GetComponentInParent<AppModalView> ().Close ();
			Destroy (gameData.lollipopModel);
			yield break;
		}

		pLollipopModel = Instantiate (pLollipopModel);
		// The prefab copies the character's scale, position and angles so its animation lines up
		// with the character.
		pLollipopModel.transform.localScale = dressController.mCurCharacterController.transform.localScale;
		pLollipopModel.transform.position = dressController.mCurCharacterController.transform.position;
		pLollipopModel.transform.localEulerAngles = dressController.mCurCharacterController.transform.localEulerAngles;

		Animation pLollipopAnim = pLollipopModel.GetComponent<Animation> ();
		if (pLollipopAnim != null) {
			pLollipopAnim.Play ();

			// Waits one clip length. Without an Animation component, the sequence moves on after
			// the end of the frame.
			yield return new WaitForSeconds (pLollipopAnim.clip.length);
		} 

		yield return new WaitForEndOfFrame ();

		RecordLollipopCompleteFlurry ();

		gameData.lollipopDragSuccessSignal.Dispatch ();

		GetComponentInParent<AppModalView> ().Close ();
		Destroy (gameData.lollipopModel);
		Destroy (pLollipopModel);
	}

	private void RecordLollipopStartFlurry() {
		// Logs an analytics event tagged with the current scene's name.
		pluginManager.LogEvent ("Baby_Mood_Lollipop_start", "Scene", pluginManager.GetFlurryStringBySceneId (gameData.currentSceneId, false));
	}

	private void RecordLollipopCompleteFlurry() {
		pluginManager.LogEvent ("Baby_Mood_Lollipop_completed", "Scene", pluginManager.GetFlurryStringBySceneId (gameData.currentSceneId, false));
	}
	#endregion
}
