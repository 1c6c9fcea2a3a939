/*
 * A medicine drag tool whose press scale is applied to scaleTrans rather than the tool itself.
 * Dragging shows the full medicine sprite. When the ray point reaches the hidden target, input is
 * disabled and the spoon animation and EatMedicine animation start. The tool is put back at once,
 * and shiedlTrans is shown until the spoon animation stops. It is then hidden, the spoon is moved
 * away, and the tool is marked finished and reports Medicine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;
using TabTale.Zenmenia;

public class ClinicMedicineView : TallenorUIDragView {
	
	[SerializeField]
	Transform scaleTrans;
	[SerializeField]
	Transform checkTrans;

	[SerializeField]
	Sprite medicineFullSprite;
	[SerializeField]
	Sprite medicineEmptySprite;

	Sprite recordSprite;

	[SerializeField]
	Animation spoonAnim;

	[SerializeField]
	GameObject tipImage;

	#region implemented abstract members of GameView

	[Inject]
	public GamePlayerDressController dressController { get; set;}

	protected override void OnRegister ()
	{
		base.OnRegister ();

		// recordScale here is scaleTrans's scale, matching OnPointerDown and OnPointerUp, which
		// scale scaleTrans.
		recordScale = scaleTrans.localScale;
		recordAngle = transform.localEulerAngles;
		recordParent = transform.parent;

		recordSprite = GetComponent<Image>().sprite;

		checkTrans.localScale = Vector3.zero;

		tipImage.SetActive (false);
	}

	#endregion

	public override void OnPointerDown (PointerEventData eventData)
	{
		base.OnPointerDown (eventData);

		scaleTrans.localScale = toScale;

		soundManager.PlaySound (new List<string>(){"1.02"}, SoundLayer.Main, false);

		tipImage.SetActive (true);

		if (!isFinished) {
			gameData.showFeedTipHandSignal.Dispatch (HandleTypes.ClickAndStay, false, new Vector3[2]{ transform.parent.position, tipImage.transform.position });
		}
	}

	public override void OnPointerUp (PointerEventData eventData)
	{
		base.OnPointerUp (eventData);

		scaleTrans.localScale = recordScale;
		this.transform.SetParent (recordParent);
		// The tool goes back as the second child of recordParent, not the first.
		this.transform.SetSiblingIndex (1);
		this.transform.localEulerAngles = recordAngle;
		this.transform.localPosition = Vector3.zero;

		ChangeImageSprite (recordSprite);

		tipImage.SetActive (false);
		gameData.hideFeedTipHandSignal.Dispatch (HandleTypes.ClickAndStay);

		gameData.clinicToolInUseSignal.Dispatch (false);
	}
		
	public override void OnBeginDrag (PointerEventData eventData)
	{
		base.OnBeginDrag (eventData);

		this.transform.SetParent (moveParent);

		// The full sprite shows only during a drag; OnPointerUp swaps back to recordSprite.
		ChangeImageSprite (medicineFullSprite);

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

		///check药匙位置
		Vector3 rayCastPos = transform.TransformPoint (rayPos);

		// The squared distance from the ray point to checkTrans is tested against
		// checkLimitLenght.
		float rayLength = Vector3.SqrMagnitude (rayCastPos - checkTrans.position);
		if (rayLength < checkLimitLenght) {
			tipImage.transform.localScale = Vector3.zero;
			tipImage.SetActive (false);
			gameData.hideFeedTipHandSignal.Dispatch (HandleTypes.ClickAndStay);

			StartCoroutine (ProcessCompleteEvent ());
		}
	}

	IEnumerator ProcessCompleteEvent(){
		curEventSystem.enabled = false;

		//Play spoon anim
		spoonAnim.transform.position = Vector3.up * 0.05f;
		spoonAnim.Play ();

		gameData.playAnimSignal.Dispatch ("EatMedicine");

		// The tool returns to its slot before the spoon animation finishes; isFinished is only set
		// once the wait loop ends.
		OnPointerUp (curPointEventData);

		// shiedlTrans is shown while the spoon animation plays and hidden once it stops.
		shiedlTrans.localScale = Vector3.one;

		while (spoonAnim.isPlaying) {
			yield return new WaitForEndOfFrame ();
		}

		shiedlTrans.localScale = Vector3.zero;
		// The spoon is moved 100 units down in local space to put it out of view.
		spoonAnim.transform.localPosition = Vector3.down * 100;

		isFinished = true;
		ShowFinishedEffect ();

		gameData.clinicToolFinishedSignal.Dispatch (ClinicToolType.Medicine);
	}

	/// <summary>
	/// SetNativeSize is applied because the full and resting sprites can differ in size.
	/// </summary>
	private void ChangeImageSprite (Sprite pSprite){
		GetComponent<Image> ().sprite = pSprite;
		GetComponent<Image> ().SetNativeSize ();
	}
}
