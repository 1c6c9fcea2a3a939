/*
 * X-ray clinic tool: at registration, one check position is chosen at random. The same index picks
 * the shield bone to show and the splice-bone popup to open later. While dragged, the tool shows
 * toolTrans in place of its own image. When its ray point reaches the chosen target, it locks
 * input, snaps there, blinks a red marker three times, returns to its slot and opens the popup.
 * When the popup closes, the tool finishes only if gameData.spliceBoneFinishedNum reached 3;
 * otherwise the counter is cleared and the tool can be used again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClinicXrayView : TallenorUIDragView
{
    [SerializeField]
    private GameObject toolTrans;
    [SerializeField]
    private GameObject boneImageBg;
    [SerializeField]
    private GameObject redTipUI;

    [SerializeField]
    private List<Transform> checkTrans;
    [SerializeField]
    private List<Transform> shieldBoneTrans;

    private Transform randomCheckTrans;
    private string randomBoneGamePrefab;
    private Transform randomShieldBoneTrans;

    private AudioSource audioSource;

    private IModalHandle uiEffectPopup;

    protected override void OnRegister()
    {
        base.OnRegister();
        recordScale = transform.localScale;
        recordAngle = transform.localEulerAngles;
        recordParent = transform.parent;
        toolTrans.transform.localScale = Vector3.zero;
        redTipUI.SetActive(false);

        string[] pBoneGamePrefabArray = new string[] { "Clinic_SpliceBone_1", "Clinic_SpliceBone_2", "Clinic_SpliceBone_3" };

        // Random.Range with ints excludes the upper bound, so pIndex runs from 0 to
        // checkTrans.Count - 1. It also indexes the three-name array and shieldBoneTrans, so those
        // must have at least as many entries as checkTrans.
        int pIndex = UnityEngine.Random.Range(0, checkTrans.Count);
        randomCheckTrans = checkTrans[pIndex];
        randomBoneGamePrefab = pBoneGamePrefabArray[pIndex];
        randomShieldBoneTrans = shieldBoneTrans[pIndex];

        for (int i = 0; i < checkTrans.Count; i++)
        {
            checkTrans[i].localScale = Vector3.zero;
        }

        for (int i = 0; i < shieldBoneTrans.Count; i++)
        {
            shieldBoneTrans[i].localScale = Vector3.zero;
        }

        // After all shields are hidden, only the chosen one is shown.
        randomShieldBoneTrans.localScale = Vector3.one;
        audioSource = GetComponent<AudioSource>();
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        soundManager.PlaySound(new List<string> { "1.02" }, SoundLayer.Main, false);

        transform.localScale = toScale;

        ShowTips();
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

        toolTrans.transform.localScale = Vector3.zero;

        transform.SetParent(recordParent);

        transform.SetAsFirstSibling();
        transform.localScale = recordScale;
        transform.localEulerAngles = recordAngle;
        transform.localPosition = Vector3.zero;
        transform.GetComponent<Image>().color = Color.white;
        gameData.playAnimSignal.Dispatch("Idle");
        gameData.clinicToolInUseSignal.Dispatch(false);

        HideTips();
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        transform.localScale = recordScale;

        transform.SetParent(moveParent);
        // The tool's own image is cleared while dragging and toolTrans is shown in its place;
        // OnPointerUp reverses both.
        transform.GetComponent<Image>().color = Color.clear;

        toolTrans.transform.localScale = Vector3.one;

        gameData.clinicToolInUseSignal.Dispatch(true);
        gameData.playAnimSignal.Dispatch("Still");

        PlayAudioSound();
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);

        transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
        transform.position = transform.TransformPoint(offsetPos);

        // boneImageBg is put back at moveParent's position after every move of the tool; the tween
        // below does the same each frame through MoveToolToCheckTrans.
        boneImageBg.transform.position = moveParent.transform.position;

        if (isFinished)
        {
            return;
        }
        Vector3 pRayPointPos = transform.TransformPoint(rayPos);
        float pDis = Vector3.SqrMagnitude(pRayPointPos - randomCheckTrans.position);

        if (pDis < checkLimitLenght)
        {
            HideTips();
            StartCoroutine(ProcessCompleteEvent());
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);

        StopAudioSound();
    }

    private IEnumerator ProcessCompleteEvent()
    {
        curEventSystem.enabled = false;

        StopAudioSound();

        float pTweenTime = 0.2f;
        LeanTween.move(gameObject, randomCheckTrans.position, pTweenTime).setOnUpdate(MoveToolToCheckTrans);

        yield return new WaitForSeconds(pTweenTime);

        // Snaps exactly onto the target once the tween time has passed.
        transform.position = randomCheckTrans.position;
        boneImageBg.transform.position = moveParent.transform.position;

        yield return new WaitForEndOfFrame();

        // Three blinks of 0.13 s on and 0.13 s off, about 0.78 s in all, each with a tip sound.
        int pCount = 0;
        while(pCount < 3)
        {
            soundManager.PlaySound(CustomSoundMapping.Map.ClinicXrayTip, SoundLayer.Main, false);

            redTipUI.SetActive(true);
            yield return new WaitForSeconds(0.13f);
            redTipUI.SetActive(false);
            yield return new WaitForSeconds(0.13f);

            pCount++;
        }

        OnPointerUp(curPointEventData);

        // The counter is cleared before the popup opens, so pieces finished in it count from zero.
        gameData.spliceBoneFinishedNum = 0;

        uiEffectPopup = modalityManager.Add(new AppModalHandle(randomBoneGamePrefab, IModalMaskType.NonMasked), true, false);
        // A handler is subscribed at each completion; it removes itself only when all the bones
        // are done.
        uiEffectPopup.CloseCompleteEvent += ProcessPopupFinishedEvent;
    }

    private void MoveToolToCheckTrans(float pValue)
    {
        boneImageBg.transform.position = moveParent.transform.position;
    }

    private void ProcessPopupFinishedEvent(IModalHandle pModalHandle)
    {
        // Fewer than 3 finished pieces leaves isFinished false and clears the counter, so the tool
        // can be dragged to the target again.
        if (gameData.spliceBoneFinishedNum != 3)
        {
            gameData.spliceBoneFinishedNum = 0;
            return;
        }

        // Hides the chosen shield bone once the splicing is complete.
        randomShieldBoneTrans.localScale = Vector3.zero;

        isFinished = true;
        ShowFinishedEffect();
        gameData.clinicToolFinishedSignal.Dispatch(ClinicToolType.Xray);

        if(uiEffectPopup != null)
        {
            uiEffectPopup.CloseCompleteEvent -= ProcessPopupFinishedEvent;
        }
    }

    private void PlayAudioSound()
    {
        if (soundManager.IsLayerMuted(SoundLayer.Main))
        {
            return;
        }

        if (audioSource == null)
        {
            return;
        }

        audioSource.Play();
    }

    private void StopAudioSound()
    {
        if (audioSource == null)
        {
            return;
        }

        audioSource.Stop();
    }

    private void ShowTips()
    {
        if (isFinished)
        {
            return;
        }
    }

    private void HideTips()
    {
        gameData.hideFeedTipHandSignal.Dispatch(HandleTypes.ClickAndStay);
    }
}
