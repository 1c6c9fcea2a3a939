/*
 * A drag tool that completes when its ray point reaches a hidden target. While dragging, its own
 * image turns transparent and toolTrans is shown in its place. On a hit it hides the tip, disables
 * input, tweens onto the target and plays the Echometer animation. It then opens the echometer
 * effect popup. When that popup finishes closing, the tool returns to its slot, is marked finished
 * and reports Echometer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;
using TabTale.Zenmenia;

public class ClinicEchometerView : TallenorUIDragView {

	[SerializeField]
	GameObject toolTrans;
	[SerializeField]
	Transform checkTrans;

	[SerializeField]
	GameObject tipImage;

	#region implemented abstract members of GameView

	IModalHandle uiEffectPopup;

	protected override void OnRegister ()
	{
		base.OnRegister ();

		recordScale = transform.localScale;
		recordAngle = transform.localEulerAngles;
		recordParent = transform.parent;
		// toolTrans is only visible between OnBeginDrag and OnPointerUp.
		toolTrans.transform.localScale = Vector3.zero;

		// checkTrans is scaled to zero, so it serves only as an invisible target position.
		checkTrans.localScale = Vector3.zero;

		tipImage.SetActive (false);
	}

	#endregion

	public override void OnPointerDown (PointerEventData eventData)
	{
		base.OnPointerDown (eventData);

		this.transform.localScale = toScale;

		soundManager.PlaySound (new List<string>(){"1.02"}, SoundLayer.Main, false);

		tipImage.SetActive (true);

		if (!isFinished) {
			gameData.showFeedTipHandSignal.Dispatch (HandleTypes.ClickAndStay, false, new Vector3[2]{ transform.parent.position, tipImage.transform.position });
		}
	}

	public override void OnPointerUp (PointerEventData eventData)
	{
		base.OnPointerUp (eventData);

		toolTrans.transform.localScale = Vector3.zero;
		this.transform.SetParent (recordParent);
		this.transform.SetAsFirstSibling ();
		this.transform.localScale = recordScale;
		this.transform.localEulerAngles = recordAngle;
		this.transform.localPosition = Vector3.zero;
		this.GetComponent<Image>().color = Color.white;

		tipImage.SetActive (false);
		gameData.hideFeedTipHandSignal.Dispatch (HandleTypes.ClickAndStay);

		gameData.clinicToolInUseSignal.Dispatch (false);
	}

	public override void OnBeginDrag (PointerEventData eventData)
	{
		base.OnBeginDrag (eventData);

		this.transform.SetParent (moveParent);
		// The tool's own image is made transparent while toolTrans shows in its place. OnPointerUp
		// restores white.
		this.transform.GetComponent<Image>().color = Color.clear;
		toolTrans.transform.localScale = Vector3.one;
		gameData.clinicToolInUseSignal.Dispatch (true);
	}

	public override void OnDrag (PointerEventData eventData)
	{
		base.OnDrag (eventData);

		this.transform.position = uiCamera.ScreenToWorldPoint (eventData.position);
		this.transform.position = transform.TransformPoint (offsetPos);

		if (isFinished) {
			return;
		}

		Vector3 rayCastPos = transform.TransformPoint (rayPos);

		// This compares the squared world distance with checkLimitLenght; no square root is taken.
		float length = Vector3.SqrMagnitude (rayCastPos - checkTrans.position);

		if (length < checkLimitLenght) {
			tipImage.transform.localScale = Vector3.zero;
			tipImage.SetActive (false);
			gameData.hideFeedTipHandSignal.Dispatch (HandleTypes.ClickAndStay);

			StartCoroutine (ProcessCompleteEvent ());
		}
	}

	IEnumerator ProcessCompleteEvent(){
		// Input is disabled before the 0.2 second move onto checkTrans.
		curEventSystem.enabled = false;

		float tweenTime = 0.2f;
		LeanTween.move(this.gameObject, checkTrans.position, tweenTime);
		yield return new WaitForSeconds (tweenTime);

		gameData.playAnimSignal.Dispatch ("Echometer");

		// Completion waits on this popup: its CloseCompleteEvent calls ProcessPopupFinishedEvent.
		uiEffectPopup = modalityManager.Add (new AppModalHandle("Clinic_Echometer_EffectPopup", IModalMaskType.NonMasked), true, false);
		uiEffectPopup.CloseCompleteEvent += ProcessPopupFinishedEvent;
	}
		
	void ProcessPopupFinishedEvent(IModalHandle pModalHandle){
		OnPointerUp (curPointEventData);
		isFinished = true;
		ShowFinishedEffect ();
		gameData.clinicToolFinishedSignal.Dispatch (ClinicToolType.Echometer);
		// The handler unsubscribes itself, so the popup's close triggers it only once.
		if (uiEffectPopup != null) {
			uiEffectPopup.CloseCompleteEvent -= ProcessPopupFinishedEvent;
		}
	}
}
