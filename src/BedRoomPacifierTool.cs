/*
 * Slide-up panel for choosing a pacifier variant: show activates it, preselects a slot and tweens
 * it open, the slot buttons report their index through bedRoomSelectToolIndex, and the close
 * button confirms the choice.
 */
using UnityEngine;
using TabTale;
using System;

public class BedRoomPacifierTool : MonoBehaviour,IBedRoomTools {
	[SerializeField]
	private CUIBaseButton closeBtn ;
	[SerializeField]
	private RectTransform rect;
	[SerializeField]
	private BedRoomToolType toolType;
	protected int selectIndex = 0;
	private Action<BedRoomToolType> hideCallback;
	private float openPos = 21;
	private float closePos = -123;
	private float animationTime = 0.4f;
	public int currentSelectIndex {
		get {
			return selectIndex;
		}
	}

	void Awake () {
		closeBtn.onClick = onClickHandler;
	}

	void OnEnable(){
		rect.anchoredPosition = new Vector2 (0f, closePos);
		BedRoomData.Instance.bedRoomSelectToolIndex.AddListener (onSelectOneHandler);
	}

	void OnDisable(){
		// Clears the pending callback and the index so each opening starts fresh.
		hideCallback = null;
		selectIndex = 0;
		BedRoomData.Instance.bedRoomSelectToolIndex.RemoveListener (onSelectOneHandler);
	}

	void onSelectOneHandler (BedRoomToolType type,int sIndex)
	{
		if (type != toolType) {
			return;
		}
		selectIndex = sIndex;
	}

	void onClickHandler (CUIBaseButton btn)
	{
		if (btn == null) {
			return;
		}
		if (btn == closeBtn) {
			// A positive index also applies the pacifier; the confirm signal is sent even when the
			// index is 0.
			if (selectIndex > 0)
				BedRoomData.Instance.bedRoomUseTool.Dispatch(toolType,true ,selectIndex);
			BedRoomData.Instance.bedRoomToolSelectOk.Dispatch (toolType, selectIndex);
		}
	}

	public  void show(){
		gameObject.SetActive (true);
		// SetActive above runs OnEnable first, so the listener is subscribed before selectThis
		// dispatches; the second child button (array slot 1) then sets selectIndex to its own
		// index. At least two child buttons are needed.
		selectIndex = 2;
		transform.GetComponentsInChildren<BedRoomPacifierToolButton> () [selectIndex - 1].selectThis ();
		LeanTween.move (rect, new Vector3 (0, openPos, 0), animationTime).setEase (LeanTweenType.easeOutBack);
	}

	public void hide(Action<BedRoomToolType> callback = null){
		hideCallback = callback;
		LeanTween.move (rect, new Vector3 (0, closePos, 0), animationTime).setOnComplete (onHideEnd).setEase(LeanTweenType.easeInBack);
	}

	public BedRoomToolType getToolType ()
	{
		return toolType;
	}

	void onHideEnd(){
		if (hideCallback != null) {
			hideCallback (toolType);
		}
		gameObject.SetActive (false);
	}

}
