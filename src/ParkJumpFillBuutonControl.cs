/*
 * Drag button that connects the pump. While dragging, a ray from the mouse is tested against the
 * collider of the object named jumpHitArea, which is looked up on each enable. A hit sets
 * hasGiveFill, stops the drag and plays the pump enter animation. A drag that ends without a hit
 * shows the hand prompt again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ParkJumpFillBuutonControl : CUIBaseButton
{
	private BoxCollider bc;
	
	protected override void OnEnable(){
		base.OnEnable();
		canDrag = true;
		bc = GameObject.Find("jumpHitArea").GetComponent<BoxCollider>();
	}

    protected override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        ParkData.Instance.parkShowJumpHand.Dispatch(false);

        ParkData.Instance.hideGuideHandImage.Dispatch();
    }

    protected override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
		//检测是否碰撞
        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (bc.Raycast(ray, out hit, Mathf.Infinity))
        {
			ParkData.Instance.hasGiveFill = true;
			stopDrag(false);
            ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.InflatableFill, ParkData.PARK_JUMP_PUMP_ENTER);
            ParkData.Instance.parkShowJumpHand.Dispatch(false);
            ParkData.Instance.parkShowGuide.Dispatch(false, new[] {Vector2.one, Vector2.one}, false, false);
		}
    }

    protected override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);

        if (!ParkData.Instance.hasGiveFill)
        {
            ParkData.Instance.parkShowJumpHand.Dispatch(true);
        }
    }
}
