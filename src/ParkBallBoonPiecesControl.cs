using UnityEngine;

public class ParkBallBoonPiecesControl : MonoBehaviour {

	//当前碎片自身的下标
public	int index;

//拖拽的目的地
public	GameObject taraget;

	// Set by the first tap, so the piece is sent to the bin once; cleared when the pieces show again.
	bool picked;

	void OnEnable(){
		picked = false;
	}

	/// <summary>
	/// Taps are ignored until ballboonCanGetup allows pickup, and once the piece is on its way.
	/// </summary>
	void OnMouseDown(){
		//主角在拿啊不能动
		if(!ParkData.Instance.ballboonCanGetup || picked)return;
		picked = true;
		ParkData.Instance.parkPlaySound.Dispatch ("8.13");
		//本工具的提示在公园退到滤镜之前消失
		ParkData.Instance.parkShowGuide.Dispatch(false,new Vector2[]{Vector2.zero,Vector2.zero},false,false);
		
		
		// Fixed world point the piece passes through before heading to its target.
		Vector3 target = new Vector3 (0.508f,0.536f,0.7825f);
		LeanTween.move (this.gameObject, target, 0.5f).setOnComplete (onMoveEnd);
		Vector3 scal = (this.gameObject).transform.localScale;
		// Halves the scale on each of the two legs, so the piece arrives at a quarter of its
		// starting size.
		scal *= 0.5f;
		LeanTween.scale (this.gameObject, scal, 0.5f);
	}

	void onMoveEnd(){
		// Reads the scale at the moment the first leg completes, which by then is already half
		// size.
		LeanTween.move (this.gameObject, taraget.transform.position, 0.5f).setOnComplete (onMoveFinish);
		Vector3 scal = (this.gameObject).transform.localScale;
		scal *= 0.5f;
		LeanTween.scale (this.gameObject, scal, 0.5f);
		ParkData.Instance.parkPlaySound.Dispatch ("8.14");
	}

	void onMoveFinish(){
		//告诉场景，我送到了，宝宝可以你激动起来了
		ParkData.Instance.parkDragBallboonPieces.Dispatch ();
	}
}
