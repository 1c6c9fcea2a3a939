/*
 * Animates a foam mesh in and out through a five-state machine stored in mFoamStatus. showFoam
 * grows hidden foam from zero to its recorded scale with the renderer turned on. When the foam is
 * already shown, showFoam plays a short bounce instead. hideFoam shrinks shown foam to zero and
 * then turns the renderer off. Each coroutine moves the state to a transitional value first, so
 * calls that arrive mid-animation are ignored by the state checks.
 */
using TabTale;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BathroomFoamControl : GameView {

    /// <summary>
    /// With 0.5 seconds, showing and hiding each take 0.5 s. The bounce phases take 0.2 s, 0.3 s
    /// and 0.1 s, which is 0.6 s in total.
    /// </summary>
    private const float TimeSpeed = 0.5f;

    private FoamStatus mFoamStatus;
    private Vector3 mDefaultScale;
    private float mEndTime;

	protected override void OnRegister() {
        base.OnRegister();
        mDefaultScale = transform.localScale;
        mFoamStatus = FoamStatus.Foam_Hide;
	}

	protected override void OnUnRegister() {
        base.OnUnRegister();
	}

    //show foam
    public void showFoam()
    {
        // While the state is Showing, Scale or Hiding, this call does nothing.
        if(mFoamStatus == FoamStatus.Foam_Hide)
        {
            StartCoroutine(show());
        }
        else if (mFoamStatus == FoamStatus.Foam_Show)
        {
            StartCoroutine(scale());
        }
    }
    //hide foam
    public void hideFoam()
    {
        // Foam that is growing or bouncing is not hidden, so a hide during those animations is
        // dropped.
        if (mFoamStatus == FoamStatus.Foam_Show)
        {
            StartCoroutine(hide());
        }
    }
    //is show
    public bool isShow()
    {
        // Counts a bounce as shown, but not the first grow, which is still Foam_Showing.
        return mFoamStatus == FoamStatus.Foam_Show || mFoamStatus == FoamStatus.Foam_Scale;
    }
    //is hide
    public bool isHide()
    {
        return mFoamStatus == FoamStatus.Foam_Hide;
    }

    //scale show
    private IEnumerator scale(){
        mFoamStatus = FoamStatus.Foam_Scale;

        // The foam bounces to 1.2 times its default scale, then to 0.9 times, then settles at 1.0.
        LeanTween.scale(gameObject, mDefaultScale * 1.2f, TimeSpeed * 0.4f);
        yield return new WaitForSeconds(TimeSpeed * 0.4f);
        LeanTween.scale(gameObject, mDefaultScale * 0.9f,TimeSpeed * 0.6f);
        yield return new WaitForSeconds(TimeSpeed * 0.6f);
        LeanTween.scale(gameObject, mDefaultScale, TimeSpeed * 0.2f);
        yield return new WaitForSeconds(TimeSpeed * 0.2f);
        
        mFoamStatus = FoamStatus.Foam_Show;

        mEndTime = Time.time + UnityEngine.Random.Range(3f, 5f);
    }
    //show
    private IEnumerator show()
    {
        mFoamStatus = FoamStatus.Foam_Showing;
        // Scale is forced to zero before the renderer is turned on, so the foam never appears at
        // full size for a frame.
        transform.localScale = Vector3.zero;
        GetComponent<MeshRenderer>().enabled = true;
        LeanTween.scale(gameObject, mDefaultScale, TimeSpeed);
        yield return new WaitForSeconds(TimeSpeed);
        mFoamStatus = FoamStatus.Foam_Show;
        mEndTime = Time.time + UnityEngine.Random.Range(8f, 12f);
    }
    //hide
    private IEnumerator hide()
    {
        mFoamStatus = FoamStatus.Foam_Hiding;
        LeanTween.scale(gameObject, Vector3.zero, TimeSpeed);
        yield return new WaitForSeconds(TimeSpeed);
        GetComponent<MeshRenderer>().enabled = false;
        // The default scale is restored while the mesh is hidden, so a later show or bounce starts
        // from the recorded size.
        transform.localScale = mDefaultScale;
        mFoamStatus = FoamStatus.Foam_Hide;
    }
    private IEnumerator autoHide()
    {
        while (true)
        {
            if (Time.time > mEndTime && mFoamStatus == FoamStatus.Foam_Show)
            {
                hideFoam();
                break;
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
