/*
 * One bone piece of a splice-bone mini game: when dragged onto its hidden check target, it snaps
 * there, reveals the target image, vanishes and adds one to gameData.spliceBoneFinishedNum. The
 * third piece to finish invokes unityEvent; that counter is also reset and read by ClinicXrayView.
 * Unlike the other tools, pointer up restores the recorded local position rather than zero.
 */
using System.Collections;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class ClinicXrayBoneView : TallenorUIDragView
{
    [SerializeField]
    private Sprite toSprite;
    private Sprite recordSprite;
    [SerializeField]
    private Transform checkTrans;
    public UnityEvent unityEvent;

    private Vector3 recordCheckTransScale;
    private Vector3 recordPos;

    protected override void OnRegister()
    {
        base.OnRegister();
        recordPos = transform.localPosition;
        recordScale = transform.localScale;
        recordAngle = transform.localEulerAngles;
        recordParent = transform.parent;
        // The target's scale is stored before hiding it so that completion can restore it.
        recordCheckTransScale = checkTrans.localScale;
        // The target starts transparent and zero-sized, leaving only its position for the range
        // check.
        checkTrans.GetComponent<Image>().color = Color.clear;
        checkTrans.localScale = Vector3.zero;
        recordSprite = GetComponent<Image>().sprite;
    }

    private void Start()
    {
        base.OnRegister();
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);

        transform.localScale = toScale;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

        ChangeImageSprite(recordSprite);

        transform.SetParent(recordParent);
        transform.localScale = recordScale;
        transform.localPosition = recordPos;
        transform.localEulerAngles = recordAngle;
        gameData.clinicToolInUseSignal.Dispatch(false);
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);

        transform.SetParent(moveParent);
        gameData.clinicToolInUseSignal.Dispatch(true);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);

        transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
        transform.position = transform.TransformPoint(offsetPos);

        if (isFinished)
        {
            return;
        }
        Vector3 pRayPointPos = transform.TransformPoint(rayPos);

        float pDis = Vector3.SqrMagnitude(pRayPointPos - checkTrans.position);
        if (pDis < checkLimitLenght)
        {
            StartCoroutine(ProcessCompleteEvent());
        }
    }

    private IEnumerator ProcessCompleteEvent()
    {
        curEventSystem.enabled = false;

        float pTweenTime = 0.1f;
        // Slides the piece onto the target over 0.1 s; the wait below matches the tween length.
        LeanTween.move(gameObject, checkTrans.position, pTweenTime);

        yield return new WaitForSeconds(pTweenTime);

        soundManager.PlaySound(CustomSoundMapping.Map.ClinicSpliceBone, TabTale.SoundLayer.Main, false);
        checkTrans.GetComponent<Image>().color = Color.white;
        checkTrans.localScale = recordCheckTransScale;
        // Sends the piece back to its slot through the pointer-up path, then hides it with zero
        // scale.
        OnPointerUp(curPointEventData);

        transform.localScale = Vector3.zero;

        // With raycasts off, the hidden piece no longer receives pointer events, so it cannot be
        // dragged again.
        GetComponent<Image>().raycastTarget = false;

        if (finishedParticle != null)
        {
            GameObject pFinishedParticle = Instantiate(finishedParticle);
            pFinishedParticle.transform.SetParent(checkTrans);
            // The effect is put on the UI layer and parented to the target at zero local position,
            // so it plays on the target.
            pFinishedParticle.layer = LayerMask.NameToLayer("UI");
            pFinishedParticle.transform.localPosition = Vector3.zero;
            pFinishedParticle.transform.localScale = Vector3.one;

            pFinishedParticle.GetComponent<ParticleSystem>().Play();
            soundManager.PlaySound(CustomSoundMapping.Map.ClinicScarOverParticle, TabTale.SoundLayer.Main, false);
        }

        gameData.spliceBoneFinishedNum++;

        // Only the exact count of 3 fires the event, so a fourth completion would not fire it
        // again.
        if (gameData.spliceBoneFinishedNum == 3 && unityEvent != null)
        {
            unityEvent.Invoke();
        }
    }

    private void ChangeImageSprite(Sprite pSprite)
    {
        GetComponent<Image>().sprite = pSprite;
        GetComponent<Image>().SetNativeSize();
    }
}
