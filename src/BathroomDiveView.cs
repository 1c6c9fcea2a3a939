/*
 * Runs the goggles drag in the bathroom scene and starts the dive when the item's trigger point
 * reaches the goggles target. A press enlarges the item, slides the hand guide aside, hides the
 * tip and pauses the automatic mood drop. A release puts the item back into its recorded parent,
 * pose and scale. While dragging, the item follows the pointer and probes the colliders under
 * m_TriggerPoint. A hit finishes the item and runs playAni, which blocks scene clicks while the
 * character and dive animations play.
 */
using HighlightingSystem;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BathroomDiveView : TallenorUIDragView
{
    public Transform m_TriggerPoint;
    public GameObject hand;
	public GameObject diving;
	public GameObject bg;
    public GameObject tip;
    public GameBathroomSceneManager click;
    
    private bool only = true; 
	protected override void OnRegister()
	{
		base.OnRegister();
		// The pose and parent are captured once at registration so that every release can restore
		// them.
		recordScale = transform.localScale;
		recordAngle = transform.localEulerAngles;
		recordParent = transform.parent;
            
	}

	protected override void OnUnRegister()
	{
		base.OnUnRegister();
	}

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        transform.localScale = toScale;
		// The hand guide slides to -444 while the item is held and goes back to -96 when it is
		// released.
		LeanTween.moveLocalX(hand,-444 , 0.1f);
        tip.transform.localScale = Vector3.zero;
        only = true;
        // Mood stops dropping on its own while the goggles are held, and drops again on release.
        gameData.EnableMoodAutoReduceSignal.Dispatch(false);
    }
    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        transform.localPosition = Vector3.zero;
        transform.localScale = recordScale;
        // The item is put back under its recorded parent before the angle is reset.
        // SetAsFirstSibling puts it first among its siblings.
        transform.SetParent(recordParent);
        transform.SetAsFirstSibling();
        transform.localEulerAngles = recordAngle;
		LeanTween.moveLocalX(hand,-96 , 0.1f);
        gameData.EnableMoodAutoReduceSignal.Dispatch(true);
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {   
        base.OnBeginDrag(eventData);
        // While dragging, the item sits under moveParent, and OnPointerUp moves it back.
        transform.SetParent(moveParent);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        // Once the item is finished, drags neither move it nor probe for the target.
        if (isFinished)
        {
            return;
        }

        base.OnDrag(eventData);

        transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
        // The item is placed at the pointer's world position and then moved by offsetPos in its
        // own local space.
        transform.position = transform.TransformPoint(offsetPos);

        //get gameobject on mouse position

        foreach (GameItemIDColliderObject item in CCCollider.GetComponents<GameItemIDColliderObject>(Camera.main, CCTool.GetUIToScreenPos(m_TriggerPoint.position)))
        {
            if (item.m_GameItemID == GameItemID.Bath_Goggle)
            {
                // The item is hidden, released and finished at once, so the next drag frame does
                // not find the target again and start a second dive.
                transform.GetComponent<Image>().enabled = false;
                hand.SetActive(false);
                isFinished = true;
                OnPointerUp(curPointEventData);
				StartCoroutine(playAni());
            }
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        transform.localPosition = Vector3.zero;
    }
	private IEnumerator playAni(){
		Animator aniC = GameObject.Find("bathCharacter").GetComponent<Animator> ();
		Animator diveAnimator = GameObject.Find("bathroom@dive").GetComponent<Animator>();
        // Scene clicks stay blocked for the whole sequence, about six seconds plus a frame, and
        // are released only after the background moves.
        click.noClick = false;
		yield return new WaitForEndOfFrame();
		aniC.Play ("bathroom_dive");
		diveAnimator.Play ("dive");
		aniC.SetBool("Three",true);
		LeanTween.moveLocalX(diving,-200 , 1);
		// The finished effect and the background slide wait six seconds after the dive animations
		// start.
		yield return new WaitForSeconds (6f);
		ShowFinishedEffect ();
		LeanTween.moveLocalX(bg, -65, 1);
        click.noClick = true;
	}
    
}
