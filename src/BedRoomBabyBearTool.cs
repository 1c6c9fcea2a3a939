/*
 * Slide-up picker panel for the baby bear tool that tracks the selected option and reports the
 * choice when closed. show activates the object, which runs OnEnable to snap the panel to the
 * closed position and subscribe to bedRoomSelectToolIndex, then preselects a button whose dispatch
 * feeds back into selectIndex. hide tweens the panel down and deactivates it, and OnDisable clears
 * the index and callback and unsubscribes.
 */
using UnityEngine;
using System;

public class BedRoomBabyBearTool : MonoBehaviour, IBedRoomTools {
	[SerializeField]
	private CUIBaseButton closeBtn;
	[SerializeField]
	private RectTransform rect;
	[SerializeField]
	private BedRoomToolType toolType;

	protected int selectIndex;
	private Action<BedRoomToolType> hideCallback;

	private float openPos = 21f;
	private float closePos = -123f;

	private float animationTime = 0.4f;

	void Awake (){
		closeBtn.onClick = onClickHandler;
	}
	void OnEnable (){
		rect.anchoredPosition = new Vector2(0, closePos);
		BedRoomData.Instance.bedRoomSelectToolIndex.AddListener(onSelectOneHandler);
	}
	void OnDisable (){
		hideCallback = null;
		selectIndex = 0;
		BedRoomData.Instance.bedRoomSelectToolIndex.RemoveListener(onSelectOneHandler);
	}
	private void onSelectOneHandler (BedRoomToolType type, int sIndex){
		if (type != this.toolType) {
			return;
		}
		selectIndex = sIndex;
	}
	private void onClickHandler(CUIBaseButton btn){
		if (btn == null) {
			return;
		}
		if (btn == this.closeBtn) {
			// An index of 0 means nothing was picked, so only the confirmation signal is sent.
			if(selectIndex > 0){
				BedRoomData.Instance.bedRoomUseTool.Dispatch(toolType, true, selectIndex);
			}
			BedRoomData.Instance.bedRoomToolSelectOk.Dispatch(toolType, selectIndex);
		}
	}

	public int currentSelectIndex{
		get{
			return selectIndex;
		}
	}

	public void show (){
		gameObject.SetActive (true);
		selectIndex = 2;
		// Preselects the second child button (array index 1); its selectThis dispatch reaches
		// onSelectOneHandler, which overwrites selectIndex with that button's own index. This
		// needs at least two such children.
		transform.GetComponentsInChildren<BedRoomBabyBearToolButton> () [selectIndex - 1].selectThis ();
		LeanTween.move (rect, new Vector3 (0, openPos, 0), animationTime).setEase (LeanTweenType.easeOutBack);
	}
	public void hide (Action<BedRoomToolType> callback = null){
		hideCallback = callback;
		LeanTween.move (rect, new Vector3 (0, closePos, 0), animationTime).setOnComplete (onHideEnd).setEase (LeanTweenType.easeInBack);
	}
	public BedRoomToolType getToolType (){
		return toolType;
	}
	private void onHideEnd (){
		if(hideCallback != null){
			hideCallback (this.toolType);
		}
		gameObject.SetActive (false);
	}
}
