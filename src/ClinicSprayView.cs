/*
 * Drag-to-spray clinic tool: while it is dragged, its spray point fades the material alpha of each
 * check object within range, and removes a check once that check is fully transparent. When no
 * checks are left, it returns itself to its slot, marks itself finished and reports
 * ClinicToolType.Spray. checkTrans and tipImages are paired by index and must stay that way,
 * because a finished check removes the entry at the same index from both lists. Pointer down shows
 * the tips and the tip hand; pointer up hides them and puts the tool back where OnRegister
 * recorded it.
 */
using System.Collections;
using System.Collections.Generic;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClinicSprayView : TallenorUIDragView
{
    [SerializeField]
    private Sprite toSprite;
    private Sprite recordSprite;
    [SerializeField]
    private ParticleSystem sprayParticle;
    [SerializeField]
    private List<Transform> checkTrans = new List<Transform>();
    [SerializeField]
    private List<GameObject> tipImages = new List<GameObject>();
    [SerializeField]
    private GameObject scarFinishedParticle;
    private AudioSource audioSource;
    /// <summary>
    /// Next game time at which the "Pain" animation may be dispatched again; it is reset to 0 at
    /// each drag start.
    /// </summary>
    float timeCount;

    protected override void OnRegister()
    {
        base.OnRegister();
        recordScale = transform.localScale;
        recordAngle = transform.localEulerAngles;
        recordParent = transform.parent;
        recordSprite = GetComponent<Image>().sprite;
        audioSource = GetComponent<AudioSource>();
        sprayParticle.gameObject.SetActive(false);

        for(int i = 0; i < tipImages.Count; i++)
        {
            tipImages[i].SetActive(false);
        }
    }

    protected override void OnUnRegister()
    {
        // Each remaining check object is moved to the scene root and its list slot set to null.
        for (int i = 0; i < checkTrans.Count; i++)
        {
            if (checkTrans[i] != null)
            {
                checkTrans[i].SetParent(null);
            }

            checkTrans[i] = null;
        }
        base.OnUnRegister();
    }

    void Start()
    {
        for (int i = 0; i < checkTrans.Count; i++)
        {
            // Every check starts at full alpha. ChangeCheckImageColor removes Time.deltaTime per
            // in-range drag event, so about one second of in-range dragging fades one check out.
            checkTrans[i].GetComponent<Renderer>().material.color = Color.white;
        }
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

        HideTips();
        sprayParticle.gameObject.SetActive(false);

        transform.SetParent(recordParent);

        ChangeImageSprite(recordSprite);
        transform.SetAsFirstSibling();
        transform.localScale = recordScale;
        transform.localEulerAngles = recordAngle;
        transform.localPosition = Vector3.zero;
        gameData.clinicToolInUseSignal.Dispatch(false);
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        timeCount = 0;

        transform.SetParent(moveParent);

        ChangeImageSprite(toSprite);

        gameData.clinicToolInUseSignal.Dispatch(true);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);

        // The pointer is mapped into the UI camera's world space, then shifted by offsetPos in
        // this object's local space.
        transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
        transform.position = transform.TransformPoint(offsetPos);

        if (isFinished)
        {
            return;
        }

        Vector3 pRayPointPos = transform.TransformPoint(rayPos);
        bool pIsCheck = false;

        for (int i = 0; i < checkTrans.Count; i++)
        {
            // Checks are placed through mainCamera, so each is projected to the screen and back
            // through uiCamera, with z zeroed, to compare it with the spray point in the same
            // space.
            Vector3 pScreenPos = mainCamera.WorldToScreenPoint(checkTrans[i].position);
            pScreenPos = uiCamera.ScreenToWorldPoint(pScreenPos);
            pScreenPos.z = 0;

            // The squared distance is compared directly with checkLimitLenght, so that limit is in
            // squared units.
            float pDis = Vector3.SqrMagnitude(pRayPointPos - pScreenPos);
            if(pDis < checkLimitLenght)
            {
                if (!sprayParticle.gameObject.activeSelf)
                {
                    sprayParticle.gameObject.SetActive(true);

                    PlayAudioSound();
                }
                pIsCheck = true;
                HideTips();
                
                if (ChangeCheckImageColor(i))
                {
                    CreateScarFinishedParticle(checkTrans[i]);
                    // Both lists drop the same index, and i-- keeps the loop from skipping the
                    // entry that shifts into this slot.
                    checkTrans.RemoveAt(i);
                    tipImages.RemoveAt(i);
                    i--;
                }
            }
        }

        // Spray and sound are turned off only when no check was in range on this drag event.
        if(!pIsCheck && sprayParticle.gameObject.activeSelf)
        {
            sprayParticle.gameObject.SetActive(false);
            StopAudioSound();
        }

        if (checkTrans.Count == 0)
        {
            // Runs once the last check is removed; ProcessCompleteEvent disables the event system
            // so further pointer input stops.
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

        yield return new WaitForSeconds(0.1f);

        // Replays the pointer-up path with the stored event data to send the tool back to its slot
        // before it is marked finished.
        OnPointerUp(curPointEventData);

        isFinished = true;

        ShowFinishedEffect();

        gameData.clinicToolFinishedSignal.Dispatch(ClinicToolType.Spray);
    }

    private bool ChangeCheckImageColor(int pIndex)
    {
        // Throttles the pain animation so it is dispatched at most once every 3.8 seconds of game
        // time while spraying.
        if(timeCount < Time.time)
        {
            timeCount = Time.time + 3.8f;
            gameData.playAnimSignal.Dispatch("Pain");
        }

        Color pColor = checkTrans[pIndex].GetComponent<Renderer>().material.color;
        // Alpha clamps at 0, and exactly 0 is what marks the check as done.
        pColor.a = Mathf.Clamp(pColor.a - Time.deltaTime, 0, 1);
        checkTrans[pIndex].GetComponent<Renderer>().material.color = pColor;

        return pColor.a == 0;
    }

    private void ChangeImageSprite(Sprite pSprite)
    {
        GetComponent<Image>().sprite = pSprite;
        GetComponent<Image>().SetNativeSize();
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

    private void CreateScarFinishedParticle(Transform pTrans)
    {
        if(scarFinishedParticle == null)
        {
            return;
        }

        GameObject pScarFinishedParticle = Instantiate(scarFinishedParticle);
        pScarFinishedParticle.GetComponent<ParticleSystem>().Play();
        pScarFinishedParticle.transform.SetParent(moveParent);
        pScarFinishedParticle.transform.localScale = Vector3.one;
        Vector3 pScreenPos = mainCamera.WorldToScreenPoint(pTrans.position);
        pScreenPos= uiCamera.ScreenToWorldPoint(pScreenPos);
        pScreenPos.z = 0;
        pScarFinishedParticle.transform.position = pScreenPos;

        soundManager.PlaySound(CustomSoundMapping.Map.ClinicScarOverParticle, SoundLayer.Main, false);
    }

    private void ShowTips()
    {
        for(int i = 0; i < tipImages.Count; i++)
        {
            tipImages[i].SetActive(true);
        }

        if (tipImages.Count > 0)
        {
            // The tip hand runs from the tool's home slot to the first tip image.
            gameData.showFeedTipHandSignal.Dispatch(HandleTypes.ClickAndStay, false, new Vector3[] { transform.parent.position, tipImages[0].transform.position });
        }
    }

    private void HideTips()
    {
        for (int i = 0; i < tipImages.Count; i++)
        {
            tipImages[i].SetActive(false);
        }

        gameData.hideFeedTipHandSignal.Dispatch(HandleTypes.ClickAndStay);
    }
}
