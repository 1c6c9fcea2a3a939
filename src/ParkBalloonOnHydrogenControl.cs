/*
 * Lets the inflated balloon on the hydrogen tank be picked up and handed to
 * ParkBallboonDragControl. Only an instance with type 2 listens for parkBallCanDrag and responds
 * to clicks; that signal sets canDrag and disabling clears it. A click configures the parent's
 * drag control and swaps the inflating model back to the idle tank.
 */
using UnityEngine;
using TabTale.Zenmenia;

public class ParkBalloonOnHydrogenControl : MonoBehaviour
{
	public BoxCollider bc;
	/// <summary>
	/// 显示颜色的物体。
	/// </summary>
	public MeshRenderer balloonMR;
	/// <summary>
	/// 皮肤颜色。
	/// </summary>
	public SkinnedMeshRenderer balloonSkinMR;
	public int type;
	/// <summary>
	/// 段时间内只能是氢气球是可以被拖动，其他气球不能被拖动
	/// </summary>
	private bool canDrag;
	void OnEnable(){
		if (type == 2) {
			ParkData.Instance.parkBallCanDrag.AddListener (onCanDragHandler);
			balloonSkinMR.material.SetColor("_Discolor",ParkData.Instance.currentBalloonColor);
		}
	}

	void OnDisable(){
		if (type == 2) {
			canDrag = false;
			ParkData.Instance.parkBallCanDrag.RemoveListener (onCanDragHandler);
		}
	}

	/// <summary>
	/// 当球可以被拖动时候。
	/// </summary>
	void onCanDragHandler(){
		//显示拖动气球的引导
		canDrag = true;
		//获取拖动点x位置
		Vector3 pos= GameObject.Find ("ParkBallboon(Clone)/park@fill_balloon").transform.position;
		// The guide starts just right of the named fill object at height 0.5 and ends at the
		// character.
		pos.y = 0.5f;
		pos.x+=0.1f;
		Vector2 pos2 =ParkData.WorldToScenePoint (pos);
		GameCharacterController characterController = FindObjectOfType<GameCharacterController>();
		Vector2 pos3 =ParkData.WorldToScenePoint (characterController.transform.position);
		ParkData.Instance.parkShowGuide.Dispatch (true, new Vector2[]{pos2,pos3}, true,true);
	}

	/// <summary>
	/// 被鼠标按到，拖动球.
	/// </summary>
	void OnMouseDown(){
		if (type != 2) {
			return;
		}

		if (!canDrag) {
			return;
		}

		// This balloon's screen depth becomes the drag depth, so the dragged copy follows the
		// pointer in that plane.
		Vector3 worldPosition = Camera.main.WorldToScreenPoint(this.transform.position);
		Vector3 dragOffset = this.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, worldPosition.z));
		ParkBallboonControl balloonControl = GetComponentInParent<ParkBallboonControl>();
		if (balloonControl != null) {
			balloonControl.dragControl.screenSpaceZ = worldPosition.z;
			balloonControl.dragControl.offset = dragOffset;
			balloonControl.dragControl.inDrag = true;
			balloonControl.dragControl.gameObject.SetActive (true);
			balloonControl.hydrogenCreat.gameObject.SetActive (false);
			balloonControl.hydrogen.gameObject.SetActive (true);
		}
	}
}
