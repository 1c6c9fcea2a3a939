/*
 * Lets a burst piece be tapped once while jumpPiecesCanGetup is set, then carries it in two 0.5 s
 * hops, first to a fixed world point and then to taraget. After the second hop it raises
 * parkDragJumpPieces, which ParkJumpControl counts.
 */
using UnityEngine;

public class ParkJumpPiecesControl : MonoBehaviour
{

    public int index;
    public GameObject taraget;

    // Set by the first tap, so the piece is sent to the bin once; cleared when the pieces show again.
    private bool picked;

    void OnEnable()
    {
        picked = false;
    }
    
    void OnMouseDown()
    {
        if (!ParkData.Instance.jumpPiecesCanGetup || picked)
        {
            return;
        }
        picked = true;
        ParkData.Instance.parkPlaySound.Dispatch("8.13");
        //播放镜头拉近镜头效果

        ParkData.Instance.parkShowGuide.Dispatch(false, new[] {Vector2.zero, Vector2.zero},false,false);
        var nextV3 = new Vector3(0.464f, 0.536f, 0.7f);
		LeanTween.move(gameObject, nextV3, 0.5f).setOnComplete( onMoveEnd );

        var scal = gameObject.transform.localScale;
        scal *= 0.5f;
		LeanTween.scale(gameObject, scal, 0.5f);
    }

    private void onMoveEnd()
    {
        LeanTween.move(gameObject, taraget.transform.position, 0.5f).setOnComplete(onMoveFinish);

        // The scale is read after the first hop has halved it, so the piece ends at a quarter of
        // its starting scale.
        var scal = gameObject.transform.localScale;
        scal *= 0.5f;
        LeanTween.scale(gameObject, scal, 0.5f);
        ParkData.Instance.parkPlaySound.Dispatch("8.14");
    }

    private void onMoveFinish()
    {
        ParkData.Instance.parkDragJumpPieces.Dispatch();
    }

}
