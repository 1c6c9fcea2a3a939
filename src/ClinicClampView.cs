/*
 * A drag tool that pulls thorns out one at a time and drops each onto a plate. Pressing enlarges
 * the tool and shows the tips, and dragging reparents it to moveParent. OnDrag then runs a
 * two-state machine. In None it looks for a thorn near the tool's ray point, hides it, swaps the
 * sprite and slides the plate in. In GetThorn it waits for the ray point to enter the plate box,
 * then drops the thorn, removes that thorn's entries from the four parallel lists and slides the
 * plate away. When checkTrans is empty, the completion coroutine returns the tool and dispatches
 * the Clip finished signal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;
using TabTale.Plugins.TPDB;
using TabTale.Zenmenia;
using DeltaDNALunar;

public class ClinicClampView : TallenorUIDragView {

	/// <summary>
	/// None means no thorn is held and OnDrag searches for one. GetThorn means a thorn is held and
	/// must reach the plate.
	/// </summary>
	enum ClipStatus
	{
		None,
		GetThorn,
		Finished
	};

	[SerializeField]
	List<Sprite> toSprites;
	Sprite recordSprite;

	[SerializeField]
	GameObject plateUI;

	/// <summary>
	/// This is the half-width (x) and half-height (y) of the box around the plate centre, in world
	/// units, inside which a held thorn counts as dropped. z is not checked.
	/// </summary>
	[SerializeField]
	Vector3 checkPlateLimitVec = new Vector3(1,0.8f,0);

	/// <summary>
	/// checkTrans, thornTrans, toSprites and tipImages are parallel lists: index i in each belongs
	/// to the same thorn. Keeping them aligned is why all four lose an entry together when that
	/// thorn is dropped.
	/// </summary>
	[SerializeField]
	List<Transform> checkTrans = new List<Transform>();
	[SerializeField]
	List<Transform> thornTrans = new List<Transform>();
	[SerializeField]
	List<GameObject> tipImages = new List<GameObject>();

	ClipStatus clipStatus;

	Transform curThornUI;
	Transform curThornImage;
	Sprite curClipSprite;
	GameObject curTip;

	Vector3 playAnimPos;
	Vector3 playAnimAngle;

	#region implemented abstract members of GameView

	protected override void OnRegister ()
	{
		base.OnRegister ();

		// These values are what OnPointerUp restores when the tool goes back to its slot.
		recordScale = transform.localScale;
		recordAngle = transform.localEulerAngles;
		recordParent = transform.parent;

		recordSprite = GetComponent<Image>().sprite;

        for (int i = 0; i < tipImages.Count; i++)
        {
            tipImages[i].SetActive(false);
        }
    }

    protected override void OnUnRegister ()
	{
		// Thorns that were never removed are detached from their parents and their list entries
		// cleared before the base unregister runs.
		for (int i = 0; i < checkTrans.Count; i++) {
			if (checkTrans [i] != null) {
				checkTrans [i].SetParent (null);
			}
			checkTrans [i] = null;
		}

		base.OnUnRegister ();
	}

	#endregion

	public override void OnPointerDown (PointerEventData eventData)
	{
		base.OnPointerDown (eventData);

		this.transform.localScale = toScale;

		soundManager.PlaySound (new List<string>(){"1.02"}, SoundLayer.Main, false);

		ShowTips ();
	}

	public override void OnPointerUp (PointerEventData eventData)
	{
		base.OnPointerUp (eventData);
		// The tool returns under recordParent as the first sibling, with its recorded scale and
		// angle, at zero local position.
		this.transform.SetParent (recordParent);

		ChangeImageSprite (recordSprite);

		this.transform.SetAsFirstSibling ();
		this.transform.localScale = recordScale;
		this.transform.localEulerAngles = recordAngle;
		this.transform.localPosition = Vector3.zero;

		HideTips ();

		gameData.clinicToolInUseSignal.Dispatch (false);
	}

	public override void OnBeginDrag (PointerEventData eventData)
	{
		base.OnBeginDrag (eventData);

		this.transform.SetParent (moveParent);
		this.transform.localEulerAngles = toAngle;
		clipStatus = ClipStatus.None;

		gameData.clinicToolInUseSignal.Dispatch (true);
	}
		
	public override void OnDrag (PointerEventData eventData)
	{
		base.OnDrag (eventData);

		// The pointer is mapped into UI camera world space, then moved by offsetPos measured along
		// the tool's own local axes.
		this.transform.position = uiCamera.ScreenToWorldPoint (eventData.position);
		this.transform.position = transform.TransformPoint (offsetPos);

		if (isFinished) {
			return;
		}

		// rayPos is a local point on the tool. All hit tests use its world position.
		Vector3 rayCastPos = transform.TransformPoint (rayPos);

		switch (clipStatus) {
		case ClipStatus.None:
			for (int i = 0; i < checkTrans.Count; i++) {
				// Each thorn sits in the main camera's world, so its position is projected to the
				// screen and back into UI camera space, with z zeroed, before the squared distance
				// is compared against checkLimitLenght.
				Vector3 screenPos = mainCamera.WorldToScreenPoint (checkTrans [i].position);
				screenPos = uiCamera.ScreenToWorldPoint (screenPos);
				screenPos.z = 0;

				float length = Vector3.SqrMagnitude (rayCastPos - screenPos);

				if (length < checkLimitLenght) {
					HideTips ();
					curThornImage = checkTrans [i];
					// The thorn image is hidden while held. OnEndDrag shows it again if the drag
					// ends before the plate is reached.
					checkTrans [i].localScale = Vector3.zero;
					curThornUI = thornTrans [i];
					curClipSprite = toSprites [i];
					curTip = tipImages [i];

					ChangeImageSprite (curClipSprite);
					gameData.playAnimSignal.Dispatch ("Pain");

					// The plate slides in to local x 165 and slides back to -200 when a thorn is
					// dropped or the drag ends.
					LeanTween.moveLocalX (plateUI, 165, 0.2f).setEase (LeanTweenType.easeOutBack);
					soundManager.PlaySound (CustomSoundMapping.Map.ClinicClipOn, SoundLayer.Main, false);

					clipStatus = ClipStatus.GetThorn;
				}
			}
			break;
		case ClipStatus.GetThorn:
			//Check drag to some place
			Vector3 disPos = rayCastPos - plateUI.transform.position;

			// With the default box (1, 0.8), a ray point 0.5 right of and 0.9 above the plate
			// centre is not a drop, because 0.9 is not below 0.8.
			if (Mathf.Abs (disPos.x) < checkPlateLimitVec.x && Mathf.Abs (disPos.y) < checkPlateLimitVec.y) {
				///************* WHEN THE SPRITE IS FINALLY PLACED ON THE PLATE, ALL DATA IS REMOVED **************///

				checkTrans.Remove (curThornImage);
				// After this removal and the checkTrans removal above, index i again refers to the
				// same thorn in every list.
				thornTrans.Remove (curThornUI);
                toSprites.Remove(curClipSprite);
                tipImages.Remove (curTip);

				curThornImage.localScale = Vector3.zero;

				// The thorn's UI image is reparented beside the plate, placed on it and tweened
				// out with it.
				GameObject tempObj = curThornUI.gameObject;
				tempObj.transform.SetParent (plateUI.transform.parent);
				tempObj.transform.position = plateUI.transform.position;
				LeanTween.moveLocalX (tempObj, -200, 0.2f).setEase (LeanTweenType.easeInBack);
				
				ChangeImageSprite (recordSprite);

				LeanTween.moveLocalX (plateUI, -200, 0.2f).setEase (LeanTweenType.easeInBack);

				soundManager.PlaySound (CustomSoundMapping.Map.ClinicClipDrop, SoundLayer.Main, false);
				clipStatus = ClipStatus.None;
			}

			break;
		}
			
		// Completion starts once no thorn remains in checkTrans.
		if (checkTrans.Count == 0) {
			StartCoroutine (ProcessCompleteEvent ());
		}
	}

	public override void OnEndDrag (PointerEventData eventData)
	{
		base.OnEndDrag (eventData);

		switch (clipStatus) {
		case ClipStatus.None:
			break;
		case ClipStatus.GetThorn:
			// The held thorn reappears at three times unit scale. clipStatus stays GetThorn until
			// OnBeginDrag resets it to None.
			curThornImage.localScale = Vector3.one * 3;
			//Move off the plate
			LeanTween.moveLocalX (plateUI, -200, 0.2f).setEase (LeanTweenType.easeInBack);
			break;
		}
	}

	IEnumerator ProcessCompleteEvent(){
		// Input is switched off first. After 0.1 seconds the tool is put back through OnPointerUp
		// with the last pointer data, then marked finished and reported as Clip.
		curEventSystem.enabled = false;

		yield return new WaitForSeconds (0.1f);

		OnPointerUp (curPointEventData);

		isFinished = true;
		ShowFinishedEffect ();

		gameData.clinicToolFinishedSignal.Dispatch (ClinicToolType.Clip);
	}

	/// <summary>
	/// SetNativeSize is applied because the held-thorn sprites and the resting sprite can differ in
	/// size.
	/// </summary>
	private void ChangeImageSprite (Sprite pSprite){
		GetComponent<Image> ().sprite = pSprite;
		GetComponent<Image> ().SetNativeSize ();
	}

	//显示提示
	void ShowTips (){
		for (int i = 0; i < tipImages.Count; i++) {
			tipImages [i].SetActive (true);
		}

		// The hand hint points from the tool's slot to the first remaining tip. When no tips
		// remain, no hand is shown.
		if (tipImages.Count > 0) {
			gameData.showFeedTipHandSignal.Dispatch (HandleTypes.ClickAndStay, false, new Vector3[2]{transform.parent.position,tipImages[0].transform.position});
		}
	}

	void HideTips (){
		for (int i = 0; i < tipImages.Count; i++) {
			tipImages [i].SetActive (false);
		}

		gameData.hideFeedTipHandSignal.Dispatch (HandleTypes.ClickAndStay);
	}
}
