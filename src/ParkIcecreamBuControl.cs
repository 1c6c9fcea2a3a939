/*
 * Drag tool that scrapes the face scoops. OnBeginDrag caches the active ParkIceOnFaceControl
 * objects and hides the hand prompt. OnDrag fades any scoop under the pointer. Once all three face
 * flags are set, it marks the face clear, stops dragging and spawns a particle on the UI canvas.
 * If dragging is off when OnMoveBackEnd runs, it sends parkShowIcecreamHand(false), which lets
 * ParkIceCreamControl reset.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ParkIcecreamBuControl : CUIBaseButton
{

    private ParkIceOnFaceControl[] faceScoops;

    public Image img;

    public Sprite oldSp;
    public Sprite changeSp;

    public GameObject finishedParticle;
    public AudioSource aso;

    protected override void OnEnable()
    {
        base.OnEnable();
        canDrag = true;
    }

    protected override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        faceScoops = FindObjectsOfType<ParkIceOnFaceControl>();
        img.sprite = changeSp;
        img.SetNativeSize();
        ParkData.Instance.parkShowIcecreamHand.Dispatch(false);
        ParkData.Instance.hideGuideHandImage.Dispatch();
    }

    protected override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);


        // This is checked before this event's raycasts, so the hit that sets the last flag is only
        // noticed on the following drag event.
        if (ParkData.Instance.ice1OnFaceDisappear && ParkData.Instance.ice2OnFaceDisappear && ParkData.Instance.ice3OnFaceDisappear)
        {
            ParkData.Instance.hasClearFace = true;
            stopDrag(true);
            ParkData.Instance.inClearFace = false;
            ParkData.Instance.parkPlayAnimation.Dispatch(ParkAnimationAvatar.Body, ParkData.COMMON_HAPPY);

            // The copy is parented to the canvas found by path, placed at its centre and destroyed
            // after 10 s.
            if (finishedParticle != null)
            {
                var newp = Instantiate(finishedParticle);
                newp.transform.SetParent(GameObject.Find("Camera_UI/Canvas_UI").transform);
                newp.layer = LayerMask.NameToLayer("UI");
                newp.transform.localScale = new Vector3(800f, 600f, 2f);
                newp.transform.localPosition = Vector3.zero;
                Destroy(newp, 10f);
            }
        }
        // Stays null until a drag has begun, because only OnBeginDrag fills it.
        if (faceScoops == null)
        {
            return;
        }

        var len = faceScoops.Length;

        var ray = Camera.main.ScreenPointToRay(eventData.position);
        for (var i = 0; i < len; i++)
        {
            RaycastHit hit;
            // Each scoop's own collider is tested, so one pointer position can fade several
            // overlapping scoops in the same event.
            if (faceScoops[i].bc.Raycast(ray, out hit, Mathf.Infinity))
            {
                if (aso != null && !aso.isPlaying)
                {
                    aso.Play();
                }
                faceScoops[i].changeAlpha();
            }

        }
    }

    protected override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        // If the drag ends with scoops left, the hand prompt comes back.
        if (!ParkData.Instance.hasClearFace)
        {
            ParkData.Instance.parkShowIcecreamHand.Dispatch(true);
        }
    }

    protected override void OnMoveBackEnd()
    {
        base.OnMoveBackEnd();
        img.sprite = oldSp;
        img.SetNativeSize();
        if (!canDrag)
        {
            ParkData.Instance.parkShowIcecreamHand.Dispatch(false);
            ParkData.Instance.parkToolsEnableDrag.Dispatch(true);
        }
    }
}
