/*
 * Moves a balloon with the pointer while inDrag is set and decides whether it reached the baby.
 * While active, it shrinks the character's capsule collider to a small target and restores its
 * centre and height on disable. A pointer ray hitting that collider hands the balloon over;
 * releasing elsewhere lets it float up. Either way flyEnd deactivates the object.
 */
using UnityEngine;
using TabTale.Zenmenia;

public class ParkBallboonDragControl : MonoBehaviour
{
	public bool inDrag;
	public float screenSpaceZ;
	public Vector3 offset;
	private Vector3 baseCenter=Vector3.zero;
	private CapsuleCollider cc;
	public MeshRenderer mr;
	void OnEnable(){
		//获取宝宝胶囊类，调整拖动气球的框架
		GameCharacterController characterController = FindObjectOfType<GameCharacterController>();
		cc=characterController.gameObject.GetComponent<CapsuleCollider>();
		//传入气球颜色
		mr.material.SetColor("_Discolor",ParkData.Instance.currentBalloonColor);
		//记录旧值
		baseCenter = cc.center;
		// The original values must be saved before being overwritten, since OnDisable writes them
		// back.
		oldHeight = cc.height;
		cc.center = new Vector3 (0, 0.1f, 0);
		cc.height=0.2f;
	}

	void OnDisable(){
		cc.center = baseCenter;
		cc.height = oldHeight;
	}

	private float oldHeight;
	void Update(){
		//拖动结束
		if (inDrag) {
			if (Input.GetMouseButtonUp (0)) {
				inDrag = false;
				Vector3 v = this.transform.position;
				v.y = 1.7f;
				LeanTween.move(this.gameObject,v,1.5f).setOnComplete(flyEnd).setEase(LeanTweenType.easeInSine);
				ParkData.Instance.parkShowGuide.Dispatch(false,new Vector2[]{Vector2.one,Vector2.one},false,false);
				ParkData.Instance.hasGiveBall=false;
			} else {
				// Depth is the screenSpaceZ set on mouse down; the result is pinned to z 0.3 and
				// kept at or above y 0.
				Vector3 mousePosition = new Vector3 (Input.mousePosition.x, Input.mousePosition.y, this.screenSpaceZ);
				Vector3 worldPosition = Camera.main.ScreenToWorldPoint (mousePosition);
				worldPosition.z = 0.3f;
				if (worldPosition.y < 0) {
					worldPosition.y=0;
				}
				this.transform.position = worldPosition;
				if (cc!=null) {
					Ray ray=Camera.main.ScreenPointToRay(Input.mousePosition);
					RaycastHit hit;
					if (cc.Raycast(ray,out hit,Mathf.Infinity)) {
						this.inDrag=false;
						ParkData.Instance.hasGiveBall=false;
						//拖动手的引导
						ParkData.Instance.parkShowGuide.Dispatch(false,new Vector2[]{Vector2.one,Vector2.one},false,false);
						//调整宝宝气球的个数
						ParkData.Instance.getBalloonCount++;
						// Up to 5, the colour is stored at the new count before
						// parkBabyGetBalloon, and the fifth also plays PARK_BALLOON_OUT; past 5
						// nothing is stored, yet the balloon still disappears.
						if (ParkData.Instance.getBalloonCount <= 5) {
							ParkData.Instance.balloonColors [ParkData.Instance.getBalloonCount] = ParkData.Instance.currentBalloonColor;
							ParkData.Instance.parkBabyGetBalloon.Dispatch ();
							if (ParkData.Instance.getBalloonCount == 5) {
								ParkData.Instance.parkPlayAnimation.Dispatch (ParkAnimationAvatar.BalloonHydrogen, ParkData.PARK_BALLOON_OUT);
							}
						}

						this.flyEnd();
					}
				}
			}
		}
	}

	/// <summary>
	/// 拖动结束时候的动画结束。
	/// </summary>
	void flyEnd(){
		gameObject.SetActive(false);
		//气球准备飞出的时候显示左右手
		ParkData.Instance.parkShowBalloonHand.Dispatch(true);
	}


}
