/*
 * Drag-to-measure clinic tool: once its ray point comes within range of the hidden check target,
 * it locks input, slides its tip onto the target, fills a gauge image, returns to its slot and
 * reports ClinicToolType.Thermometer. Pointer down shows the tip image and the tip hand. Begin
 * drag tilts the tool to toAngle and hides its shadow, and pointer up restores the recorded scale,
 * angle and parent. The shadow image switches to finishedSprite as soon as the target is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClinicThermometerView : TallenorUIDragView
{
    [SerializeField]
    private Image fillImage;
    [SerializeField]
    private Transform checkTrans;
    [SerializeField]
    private GameObject metalUI;
    [SerializeField]
    private GameObject shadowImage;
    [SerializeField]
    private GameObject tipImage;
    [SerializeField]
    private Sprite finishedSprite;
    [SerializeField]
    private Vector2 fillAmountRandom = new Vector2(0.5f, 0.7f);
    [SerializeField]
    private float fillSpeed = 0.3f;

    protected override void OnRegister()
    {
        base.OnRegister();
        recordScale = transform.localScale;
        recordAngle = transform.localEulerAngles;
        recordParent = transform.parent;
        fillImage.fillAmount = 0;
        // The target is shrunk out of sight; only its position is used for the distance check.
        checkTrans.localScale = Vector3.zero;
        tipImage.SetActive(false);

    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        soundManager.PlaySound(new List<string> { "1.02" }, TabTale.SoundLayer.Main, false);
        transform.localScale = toScale;

        tipImage.SetActive(true);

        // Once the tool is finished, pointer down still shows the tip image but no longer shows
        // the tip hand.
        if (!isFinished)
        {
            gameData.showFeedTipHandSignal.Dispatch(HandleTypes.ClickAndStay, false, new Vector3[] { transform.parent.position, tipImage.transform.position });
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        transform.localScale = recordScale;
        transform.SetParent(recordParent);
        transform.SetAsFirstSibling();
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = recordAngle;
        tipImage.SetActive(false);

        gameData.hideFeedTipHandSignal.Dispatch(HandleTypes.ClickAndStay);

        shadowImage.SetActive(true);
        gameData.clinicToolInUseSignal.Dispatch(false);
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);

        transform.localEulerAngles = toAngle;
        transform.SetParent(moveParent);
        shadowImage.SetActive(false);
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
            shadowImage.GetComponent<Image>().sprite = finishedSprite;
            shadowImage.GetComponent<Image>().SetNativeSize();
            tipImage.transform.localScale = Vector3.zero;
            tipImage.SetActive(false);
            gameData.hideFeedTipHandSignal.Dispatch(HandleTypes.ClickAndStay);
            StartCoroutine(ProcessCompleteEvent());
        }
    }

    private IEnumerator ProcessCompleteEvent()
    {
        curEventSystem.enabled = false;

        gameData.playAnimSignal.Dispatch("Thermometer");

        // A temporary pivot is placed at the tool's ray point, so tweening the pivot to checkTrans
        // lands the tip, not the tool's own pivot, on the target.
        GameObject pTempObj = new GameObject("TempThermometerParent");
        pTempObj.transform.SetParent(transform.parent);
        pTempObj.transform.localScale = Vector3.one;
        pTempObj.transform.localEulerAngles = transform.localEulerAngles;
        pTempObj.transform.position = transform.TransformPoint(rayPos);

        // SetParent keeps the world position, so the tool does not jump when it is moved under the
        // pivot.
        transform.SetParent(pTempObj.transform);
        float pTweenTime = 0.2f;

        soundManager.PlaySound(new List<string> { "4.06" }, TabTale.SoundLayer.Main, false);
        LeanTween.move(pTempObj, checkTrans.position, pTweenTime);

        yield return new WaitForSeconds(pTweenTime);
        metalUI.SetActive(false);

        float pRandomFillAmount = UnityEngine.Random.Range(fillAmountRandom.x, fillAmountRandom.y);
        pRandomFillAmount = 1;
        // With a target of 1, fillSpeed becomes 1/3 per second and the loop fills the gauge in
        // about three seconds.
        fillSpeed = pRandomFillAmount / 3.0f;

        while (fillImage.fillAmount < pRandomFillAmount)
        {
            // Advances by frame time and then clamps, so an overshoot on the last frame stays at
            // 1.
            fillImage.fillAmount += Time.deltaTime * fillSpeed;
            fillImage.fillAmount = Mathf.Clamp(fillImage.fillAmount, 0, 1);

            yield return new WaitForEndOfFrame();
        }

        metalUI.SetActive(true);

        yield return new WaitForSeconds(0.1f);

        // This must run before Destroy(pTempObj): OnPointerUp moves the tool back under
        // recordParent, and destroying the pivot first would destroy the tool with it.
        OnPointerUp(curPointEventData);

        Destroy(pTempObj);

        yield return new WaitForSeconds(0.9f);

        // Finishing and reporting wait another 0.9 s after the tool is back in its slot.
        isFinished = true;
        ShowFinishedEffect();

        gameData.clinicToolFinishedSignal.Dispatch(ClinicToolType.Thermometer);
    }
}
