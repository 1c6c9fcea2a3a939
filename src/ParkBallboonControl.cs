/*
 * Drives the park balloon game's visuals from ParkData signals: inflating the balloon on the
 * hydrogen tank, showing the baby holding one to five balloons, the fly-up and burst, and sweeping
 * the pieces into the trush object. Handlers are added in OnEnable and removed in OnDisable, so
 * they stop once this object is deactivated at round end. ParkBallboonDragControl raises
 * getBalloonCount and fills balloonColors at that index before dispatching parkBabyGetBalloon, and
 * the handlers here read both. Five dragged pieces end a round, which dispatches game over, resets
 * the shared counters and hides this object.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using strange.extensions.context.api;
using TabTale;
using TabTale.Zenmenia;
using strange.extensions.context.impl;
using DG.Tweening.Plugins.Core.PathCore;
using TabTale.Plugins.Ads;
using strange.extensions.implicitBind.api;
using strange.extensions.implicitBind.impl;
using strange.extensions.signal.impl;
using strange.extensions.command.impl;

/// <summary>
/// 公园气球控制器.
/// </summary>
public class ParkBallboonControl : ParkToolBaseControl
{
	
	public Animator hydrogenAni,hydrogenCreatAni,balloon1Ani,balloon2Ani,balloon3Ani,balloon4Ani,balloon5Ani,balloonEndAni;
	/// <summary>
	/// balloon1 to balloon5 are the models for the baby holding one to five balloons, and
	/// balloonEnd is the model used once they fly off.
	/// </summary>
	public GameObject hydrogen,hydrogenCreat,dragBall,balloon1,balloon2,balloon3,balloon4,balloon5,balloonEnd;
	/// <summary>
	/// Each group is recoloured in the stage that shows its balloon: smrA1 with balloon1, smrB1 and
	/// smrB2 with balloon2, up to smr_End1 to smr_End5 with balloonEnd; the trailing digit is the
	/// balloonColors index it takes.
	/// </summary>
	public SkinnedMeshRenderer smrA1,smrB1,smrB2,smrC1,smrC2,smrC3,smrD1,smrD2,smrD3,smrD4,smrE1,smrE2,smrE3,smrE4,smrE5,
								smr_End1,smr_End2,smr_End3,smr_End4,smr_End5;
	public GameObject explosiveObj; //爆炸的零件
	public Animator piecesAni;
	public ParkBallboonDragControl dragControl;

	public GameObject trush;//气球碎片垃圾桶
	/// <summary>
	/// Counts pieces dragged away in the current round; reaching 5 ends the round and resets it to
	/// 0.
	/// </summary>
	private int clearCount=0; //记录气球碎片拖过的个数
	private Vector3 oldTrushPos,toTrushPos;//垃圾桶的旧位置和新位置

	[Inject]
	public GameMainController mainController { get; set; } 

	[Inject]
	public DragGestureSignal dragGestureSignal { get; set; } 

	[Inject]
	public GamePlayerDressController dressController { get; set; } 

	protected override void Awake(){
		base.Awake();
		//获取垃圾桶的初始和目标位置
		oldTrushPos=trush.transform.position;
		toTrushPos = oldTrushPos;
		toTrushPos.x += 0.6f;

	}

	protected override void OnEnable(){
		base.OnEnable();
		// Every listener added here is removed in OnDisable, so deactivating this object at round
		// end detaches all six.
		ParkData.Instance.parkCreateBall.AddListener(onParkCreateBallHandler);
		ParkData.Instance.parkBabyGetBalloon.AddListener (onParkBabyGetBalloonHandler);
		ParkData.Instance.parkBabyAndBalloonStartFly.AddListener (onParkBabyAndBalloonStartFlyHandler);
		ParkData.Instance.parkBabyBalloonGameOver.AddListener (onParkBabyBalloonGameOverHandler);
		ParkData.Instance.parkDragBallboonPieces.AddListener (onParkDragBallboonPiecesHandler);
		ParkData.Instance.parkCanDragBallboonPieces.AddListener (onParkCanDragBallboonPiecesHandler);
	
	}

	protected override void OnDisable(){
		base.OnDisable();
		ParkData.Instance.parkCreateBall.RemoveListener (onParkCreateBallHandler);
		ParkData.Instance.parkBabyGetBalloon.RemoveListener (onParkBabyGetBalloonHandler);
		ParkData.Instance.parkBabyAndBalloonStartFly.RemoveListener (onParkBabyAndBalloonStartFlyHandler);
		ParkData.Instance.parkBabyBalloonGameOver.RemoveListener (onParkBabyBalloonGameOverHandler);
		ParkData.Instance.parkDragBallboonPieces.RemoveListener (onParkDragBallboonPiecesHandler);
		ParkData.Instance.parkCanDragBallboonPieces.RemoveListener (onParkCanDragBallboonPiecesHandler);
	
	}

	/// <summary>
	/// 氢气球被膨胀时.
	/// </summary>
	void onParkCreateBallHandler(){
		//赋值模型
		hydrogen.gameObject.SetActive(false);
		// The idle tank is hidden with its animator stopped, and the inflating model takes its
		// place at the same local position.
		hydrogenAni.enabled=false;
		hydrogenCreat.gameObject.SetActive (true);
	
		hydrogenCreat.transform.localPosition = hydrogen.transform.localPosition;

		//气球没飞出之前显示的手
		ParkData.Instance.parkShowBalloonHand.Dispatch (false);
		ParkData.Instance.parkPlaySound.Dispatch ("2.86");
	}




	//当宝宝获得气球
	void onParkBabyGetBalloonHandler(){
		//判断第几次
		ParkData.Instance.toggleParkWant.Dispatch (ParkToolType.Balloon,false);
		// The drag control has already incremented getBalloonCount and filled that balloonColors
		// slot, so index is 1 to 5; any other value matches no case and changes nothing.
		int index = ParkData.Instance.getBalloonCount;

	
		// Each case hides the lower stages, shows balloonN and colours its N meshes from
		// balloonColors[1..N]; for the third balloon, balloon1 and balloon2 are hidden, balloon3
		// shown, and smrC1 to smrC3 take colours 1, 2 and 3.
		switch (index) {
		case 1:
			balloon1.gameObject.SetActive(true);
			smrA1.material.SetColor("_Discolor",ParkData.Instance.balloonColors[1]);
			ParkData.Instance.parkPlayAnimation.Dispatch (ParkAnimationAvatar.Body, ParkData.PARK_BALLOON_A01);
			// setLineMat runs after SetColor so the strings receive the already recoloured
			// materials.
			setLineMat(balloon1,1);
			break;
		case 2:
			balloon1.gameObject.SetActive(false);
			balloon2.gameObject.SetActive(true);
			smrB1.material.SetColor("_Discolor",ParkData.Instance.balloonColors [1]);
			smrB2.material.SetColor("_Discolor",ParkData.Instance.balloonColors [2]);
			ParkData.Instance.parkPlayAnimation.Dispatch (ParkAnimationAvatar.Body, ParkData.PARK_BALLOON_B01);
			setLineMat(balloon2,2);
			break;
		case 3:
			balloon1.gameObject.SetActive(false);
			balloon2.gameObject.SetActive(false);
			balloon3.gameObject.SetActive(true);
			smrC1.material.SetColor("_Discolor",ParkData.Instance.balloonColors [1]);
			smrC2.material.SetColor("_Discolor",ParkData.Instance.balloonColors [2]);
			smrC3.material.SetColor("_Discolor",ParkData.Instance.balloonColors [3]);
			ParkData.Instance.parkPlayAnimation.Dispatch (ParkAnimationAvatar.Body, ParkData.PARK_BALLOON_C01);
			setLineMat(balloon3,3);
			break;
		case 4:
			balloon1.gameObject.SetActive(false);
			balloon2.gameObject.SetActive(false);
			balloon3.gameObject.SetActive(false);
			balloon4.gameObject.SetActive(true);
			smrD1.material.SetColor("_Discolor",ParkData.Instance.balloonColors [1]);
			smrD2.material.SetColor("_Discolor",ParkData.Instance.balloonColors [2]);
			smrD3.material.SetColor("_Discolor",ParkData.Instance.balloonColors [3]);
			smrD4.material.SetColor("_Discolor",ParkData.Instance.balloonColors [4]);
			ParkData.Instance.parkPlayAnimation.Dispatch (ParkAnimationAvatar.Body, ParkData.PARK_BALLOON_D01);
			setLineMat(balloon4,4);
			break;
		case 5:
			balloon1.gameObject.SetActive(false);
			balloon2.gameObject.SetActive(false);
			balloon3.gameObject.SetActive(false);
			balloon4.gameObject.SetActive(false);
			balloon5.gameObject.SetActive(true);
			smrE1.material.SetColor("_Discolor",ParkData.Instance.balloonColors [1]);
			smrE2.material.SetColor("_Discolor",ParkData.Instance.balloonColors [2]);
			smrE3.material.SetColor("_Discolor",ParkData.Instance.balloonColors [3]);
			smrE4.material.SetColor("_Discolor",ParkData.Instance.balloonColors [4]);
			smrE5.material.SetColor("_Discolor",ParkData.Instance.balloonColors [5]);
			ParkData.Instance.parkPlayAnimation.Dispatch (ParkAnimationAvatar.Body, ParkData.PARK_BALLOON_E01);
			setLineMat(balloon5,5);
			break;
		}

	}

	/// <summary>
	/// 当宝宝和气球一起飞起来的时候.
	/// </summary>
	void onParkBabyAndBalloonStartFlyHandler(){
		balloon5.gameObject.SetActive (false);
		balloonEnd.gameObject.SetActive (true);
		ParkData.Instance.parkPlaySound.Dispatch ("2.68");
		ParkData.Instance.parkPlayAnimation.Dispatch (ParkAnimationAvatar.Body, ParkData.PARK_BALLOON_BABY_FLY_UP);
		ParkData.Instance.parkPlayAnimation.Dispatch (ParkAnimationAvatar.BalloonEnd, ParkData.PARK_BALLOON_FLY_UP);
		smr_End1.material.SetColor("_Discolor",ParkData.Instance.balloonColors [1]);
		smr_End2.material.SetColor("_Discolor",ParkData.Instance.balloonColors [2]);
		smr_End3.material.SetColor("_Discolor",ParkData.Instance.balloonColors [3]);
		smr_End4.material.SetColor("_Discolor",ParkData.Instance.balloonColors [4]);
		smr_End5.material.SetColor("_Discolor",ParkData.Instance.balloonColors [5]);
		setLineMat(balloonEnd,5);

		explosiveObj.gameObject.SetActive (true);
		// Turns back on the pieces animator that onParkCanDragBallboonPiecesHandler switches off.
		if (!piecesAni.enabled) {
			piecesAni.enabled = true;
		}

		// Piece i takes balloonColors[i+1], so the first piece matches the first balloon;
		// balloonColors needs more entries than there are active mesh renderers under
		// explosiveObj.
		MeshRenderer[] mrs = explosiveObj.GetComponentsInChildren<MeshRenderer> ();
		for (int i = 0, len = mrs.Length; i < len; i++) {
			mrs [i].material.SetColor("_Discolor",ParkData.Instance.balloonColors [i+1]);
		}

		ParkData.Instance.hasGiveBall = false;
	}

	void onParkBabyBalloonGameOverHandler(){
		// The drag unlock and count reset happen only when the inherited gameEndCallBack is set;
		// getBalloonCount back at 0 makes the next round start from balloon1.
		if (gameEndCallBack != null) {
			gameEndCallBack (this.getToolType ());
			ParkData.Instance.parkToolsEnableDrag.Dispatch (true);
			ParkData.Instance.getBalloonCount = 0;
		}

	}

	void onParkDragBallboonPiecesHandler(){
		clearCount++;
		if (clearCount >= 5) {
			ParkData.Instance.ballboonCanGetup=false;
			explosiveObj.gameObject.SetActive (false);
			trush.gameObject.SetActive(false);
			balloonEnd.gameObject.SetActive (false);
			// Game over is dispatched before this object is deactivated, while its own listener
			// for it is still registered.
			ParkData.Instance.parkBabyBalloonGameOver.Dispatch ();
			gameObject.SetActive (false);
			clearCount = 0;
			ParkData.Instance.parkPlayAnimation.Dispatch (ParkAnimationAvatar.Body, BedRoomData.COMMON_STANDBY);
		}
	}

	void onParkCanDragBallboonPiecesHandler(){
		trush.gameObject.SetActive (true);
		// The trush object jumps to the offset position from Awake and moves back to its placed
		// position over 0.2 seconds.
		trush.transform.position=toTrushPos;
		LeanTween.move (trush, oldTrushPos, 0.2f);
		ParkData.Instance.parkPlaySound.Dispatch ("8.15");
		// Stopping the pieces animator leaves the pieces where the burst put them so they can be
		// dragged.
		piecesAni.enabled= false;
		//设置可以拖碎片的标识。
		ParkData.Instance.ballboonCanGetup=true;

		//碎片的引导
		if (ParkData.Instance.ballboonPiecesGuide) {
			// The piece guide is shown at most once, since ballboonPiecesGuide stays true after
			// the loop below sets it.
			return;
		}

		// Points the guide 30 units right of and below the piece whose index is 3; if none exists,
		// no guide appears and the flag stays false.
		ParkBallBoonPiecesControl[] pieces = FindObjectsOfType<ParkBallBoonPiecesControl> ();
		for (int i = 0, len = pieces.Length; i < len; i++) {
			if (pieces [i].index == 3) {
				Vector2 pos= ParkData.WorldToScenePoint (pieces [i].transform.position);
				pos.x+=30;
				pos.y-=30;
				ParkData.Instance.parkShowGuide.Dispatch (true, new Vector2[]{pos,pos}, false, false);
				ParkData.Instance.ballboonPiecesGuide=true;
				break;
			}
		}
	}

	/// <summary>
	/// 设置气球线条的材质
	/// </summary>
	void setLineMat(GameObject target,int index){
		// Copies each balloon's material onto its string. Balloons 1 to 5 map to lineControls[4],
		// [3], [1], [2] and [0], so target needs at least five ParkBalloonLineControl children,
		// and since GetComponentsInChildren skips inactive objects, callers activate target first.
		if (index == 1) {
			ParkBalloonLineControl[] lineControls = target.GetComponentsInChildren<ParkBalloonLineControl>();
			lineControls[4].gameObject.GetComponent<SkinnedMeshRenderer>().material=smrA1.material;
		}else if (index == 2) {
			ParkBalloonLineControl[] lineControls = target.GetComponentsInChildren<ParkBalloonLineControl>();
			lineControls[4].gameObject.GetComponent<SkinnedMeshRenderer>().material=smrB1.material;
			lineControls[3].gameObject.GetComponent<SkinnedMeshRenderer>().material=smrB2.material;
		}else if (index == 3) {
			ParkBalloonLineControl[] lineControls = target.GetComponentsInChildren<ParkBalloonLineControl>();
			lineControls[4].gameObject.GetComponent<SkinnedMeshRenderer>().material=smrC1.material;
			lineControls[3].gameObject.GetComponent<SkinnedMeshRenderer>().material=smrC2.material;
			lineControls[1].gameObject.GetComponent<SkinnedMeshRenderer>().material=smrC3.material;
		}else if (index == 4) {
			ParkBalloonLineControl[] lineControls = target.GetComponentsInChildren<ParkBalloonLineControl>();
			lineControls[4].gameObject.GetComponent<SkinnedMeshRenderer>().material=smrD1.material;
			lineControls[3].gameObject.GetComponent<SkinnedMeshRenderer>().material=smrD2.material;
			lineControls[1].gameObject.GetComponent<SkinnedMeshRenderer>().material=smrD3.material;
			lineControls[2].gameObject.GetComponent<SkinnedMeshRenderer>().material=smrD4.material;
		}else if (index == 5) {
			ParkBalloonLineControl[] lineControls = target.GetComponentsInChildren<ParkBalloonLineControl>();
			lineControls[4].gameObject.GetComponent<SkinnedMeshRenderer>().material=smrE1.material;
			lineControls[3].gameObject.GetComponent<SkinnedMeshRenderer>().material=smrE2.material;
			lineControls[1].gameObject.GetComponent<SkinnedMeshRenderer>().material=smrE3.material;
			lineControls[2].gameObject.GetComponent<SkinnedMeshRenderer>().material=smrE4.material;
			lineControls[0].gameObject.GetComponent<SkinnedMeshRenderer>().material=smrE5.material;
		}

	}

}
