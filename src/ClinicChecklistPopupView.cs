/*
 * Shows the clinic checklist popup, with one image per clinic tool. On Start it shrinks every
 * image to zero and enlarges only those whose tool is in gameData.clinicToolFinishedList. It then
 * tweens the popup in from zero scale, and HidePopup tweens it back to zero before closing the
 * modal view on the same object.
 */
using UnityEngine;
using System.Collections.Generic;
using TabTale;
using TabTale.Zenmenia;

public class ClinicChecklistPopupView : GameView {

	public GameObject scaleParent;
	public GameObject uiParent;

	//Remember the image sequence is the clinicToolTypes sequence
	public List<GameObject> imageFinishedList;

	[Inject]
	public GameData gameData{ get; set;}

	private List<ClinicToolType> clinicToolTypes;
	private Dictionary<ClinicToolType, GameObject> finishedImageDic;

	void Start () {
		this.InitUI ();
		this.ShowPopup ();
	}

	void InitUI (){
		if (imageFinishedList == null) {
			Debug.LogError ("Check list images not set !!!");
			return;
		}

		clinicToolTypes = new List<ClinicToolType>{ ClinicToolType.Clip, ClinicToolType.Thermometer, ClinicToolType.Medicine, ClinicToolType.Spray,
			ClinicToolType.Echometer, ClinicToolType.Plast, ClinicToolType.Xray, ClinicToolType.Injection };

		finishedImageDic = new Dictionary<ClinicToolType, GameObject>();

		// The loop runs over all eight tool types by index, so imageFinishedList must hold at
		// least eight images in that same order, or indexing throws.
		for (int i = 0; i < clinicToolTypes.Count; i++) {
			imageFinishedList [i].transform.localScale = Vector3.zero;
			finishedImageDic.Add (clinicToolTypes [i], imageFinishedList [i]);
		}

		// Finished tools that are not among the eight types are skipped. Each one that is listed
		// shows at 1.4 times unit scale.
		for (int i = 0; i < gameData.clinicToolFinishedList.Count; i++) {
			if (finishedImageDic.ContainsKey (gameData.clinicToolFinishedList [i])) {
				finishedImageDic [gameData.clinicToolFinishedList[i]].transform.localScale = Vector3.one * 1.4f;
			}
		}
	}
	
	void ShowPopup (){
		// uiParent is moved under scaleParent so the scale tween below carries the whole UI.
		uiParent.transform.SetParent (scaleParent.transform);

		scaleParent.transform.localScale = Vector3.zero;
		LeanTween.scale(scaleParent, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack);
	}

	/// <summary>
	/// 点击关闭弹窗
	/// </summary>
	public void HidePopup (){
		LeanTween.scale(scaleParent, Vector3.zero, 0.4f).setEase(LeanTweenType.easeInBack).setOnComplete(CloseOnComplete);
	}

	/// <summary>
	/// This runs only from the shrink tween's completion callback, so the modal closes once the
	/// popup has reached zero scale.
	/// </summary>
	void CloseOnComplete(){
		this.GetComponent<AppModalView> ().Close ();
	}
}
