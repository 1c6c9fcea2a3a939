/*
 * A syringe drag tool. The barrel shows 0.75 full when idle, and dragging swaps the background UI
 * for the fill UI. When the needle's ray point comes within the squared limit of the hidden
 * target, input is disabled and the syringe moves so its needle point lands on the target. The
 * fill is then set to 0.6 and drains while the thumb slides down with it. Finally the full UI
 * gives way to the empty UI, the tool returns to its slot, is marked finished and reports
 * Injection.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;
using TabTale.Zenmenia;

public class ClinicInjectionView : TallenorUIDragView {

	[SerializeField]
	Image fillImage;
	[SerializeField]
	Transform thumbTrans;

	[SerializeField]
	float fillSpeed = 0.3f;

	[SerializeField]
	Transform checkTrans;

	[SerializeField]
	GameObject fillFullUI;
	[SerializeField]
	GameObject fillEmptyUI;

	[SerializeField]
	GameObject fillBgParent;
	[SerializeField]
	GameObject fillUIParent;

	[SerializeField]
	GameObject tipImage;

	#region implemented abstract members of GameView
		
	protected override void OnRegister ()
	{
		base.OnRegister ();

		recordScale = transform.localScale;
		recordAngle = transform.localEulerAngles;
		recordParent = transform.parent;

		// The idle fill is 0.75. ProcessCompleteEvent resets it to 0.6 before draining.
		fillImage.fillAmount = 0.75f;

		checkTrans.localScale = Vector3.zero;

		// While resting, the background group shows. OnBeginDrag swaps to the fill group and
		// OnPointerUp swaps back.
		fillBgParent.SetActive (true);
		fillUIParent.SetActive (false);
		fillFullUI.SetActive (true);
		fillEmptyUI.SetActive (false);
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

		this.transform.localScale = recordScale;
		this.transform.SetParent (recordParent);
		this.transform.SetAsFirstSibling ();
		this.transform.localPosition = Vector3.zero;
		this.transform.localEulerAngles = recordAngle;

		tipImage.SetActive (false);
		gameData.hideFeedTipHandSignal.Dispatch (HandleTypes.ClickAndStay);

		fillBgParent.SetActive (true);
		fillUIParent.SetActive (false);

		gameData.clinicToolInUseSignal.Dispatch (false);
	}

	public override void OnBeginDrag (PointerEventData eventData)
	{
		base.OnBeginDrag (eventData);

		this.transform.SetParent (moveParent);
		fillBgParent.SetActive (false);
		fillUIParent.SetActive (true);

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

		///check——针头对应点与CheckTrans距离——
		Vector3 rayCastPos = transform.TransformPoint (rayPos);



		// This is a squared distance, so checkLimitLenght is compared as a squared radius; for
		// example, 0.04 allows 0.2 world units.
		float distance = Vector3.SqrMagnitude (rayCastPos - checkTrans.position);
		
		if (distance < checkLimitLenght) {
			tipImage.transform.localScale = Vector3.zero;
			tipImage.SetActive (false);
			gameData.hideFeedTipHandSignal.Dispatch (HandleTypes.ClickAndStay);

			StartCoroutine (ProcessCompleteEvent ());
		}
	}

	IEnumerator ProcessCompleteEvent(){
		curEventSystem.enabled = false;

		// A temporary parent is placed at the needle point (rayPos) and the syringe is put under
		// it. Moving that parent therefore brings the needle point, not the syringe pivot, onto
		// checkTrans.
		GameObject tempObj = new GameObject ("TempInjectionParent");
		tempObj.transform.SetParent (this.transform.parent);
		tempObj.transform.localScale = Vector3.one;
		tempObj.transform.localEulerAngles = this.transform.localEulerAngles;
		tempObj.transform.position = this.transform.TransformPoint (rayPos);
		this.transform.SetParent (tempObj.transform);

		float tweenTime = 0.2f;
		LeanTween.move (tempObj, checkTrans.position, tweenTime);
		yield return new WaitForSeconds (tweenTime);

		fillImage.fillAmount = 0.6f;
		// fillValue keeps the starting fill of 0.6 as the reference for the thumb position.
		float fillValue = fillImage.fillAmount;
		soundManager.PlaySound (CustomSoundMapping.Map.ClinicInjectionOn, SoundLayer.Main, false);

		gameData.playAnimSignal.Dispatch ("Pain");

		while (fillImage.fillAmount > 0) {
			// With the default fillSpeed 0.3, the 0.6 fill drains in about two seconds.
			fillImage.fillAmount -= Time.deltaTime * fillSpeed;
			fillImage.fillAmount = Mathf.Clamp (fillImage.fillAmount, 0f, 1f);

			Vector3 pos = thumbTrans.localPosition;
			// The thumb's y follows the fill: at 0.6 it is 0.6/0.6*24-7 = 17, at 0.3 it is 5, and
			// at 0 it is -7.
			pos.y = fillImage.fillAmount / fillValue * 24 - 7;
			thumbTrans.localPosition = pos;

			yield return new WaitForEndOfFrame ();
		}

		fillFullUI.SetActive (false);
		fillEmptyUI.SetActive (true);

		// OnPointerUp reparents the syringe back to recordParent before the temporary parent is
		// destroyed. Destroying tempObj while the syringe was still its child would destroy the
		// syringe with it.
		OnPointerUp (curPointEventData);
		isFinished = true;
		Destroy (tempObj);
		ShowFinishedEffect ();
		gameData.clinicToolFinishedSignal.Dispatch (ClinicToolType.Injection);
	}
}
