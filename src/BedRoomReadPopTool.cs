/*
 * Shows a read-aloud popup that picks one of three book images at random and dispatches the start
 * of reading one second after it opens. While recording is on, it mirrors the microphone level in
 * a wave image. It listens for the record-status signal, which starts the BedRoomReadProgress
 * timer and the wave, and for the read-end signal, which, like the close button, stops reading and
 * dismisses the popup. A first-time sing prompt is queued through the modality manager, and the
 * prompt flags are cleared when the popup is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using TabTale;

public class BedRoomReadPopTool : TabTale.Zenmenia.TallenorUIPopupView, IBedRoomTools
{
    [Inject]
    public IModalityManager modalityManager { get; set; }

    [SerializeField]
    private BedRoomReadProgress progress;

    [SerializeField]
    private Image book1;

    [SerializeField]
    private Image book2;

    [SerializeField]
    private Image book3;

    [SerializeField]
    private BedRoomToolType toolType;

    [SerializeField]
    private Image voice;

    /// <summary>
    /// True between a record-status true signal and a false one; Update drives the wave image only
    /// while it is set.
    /// </summary>
    private bool showWave;

    private bool hasClosed;
    
    protected override void OnDisable()
    {
        base.OnDisable();
        // Listeners added in OnEnable are removed here so signals stop reaching a disabled popup.
        BedRoomData.Instance.bedRoomBookRecordSoundStatus.RemoveListener(onBedRoomBookRecordSoundStatusHandler);
        BedRoomData.Instance.bedRoomReadBookEnd.RemoveListener(onBedRoomReadBookEndHandler);
        // When the android prompt flag is set, the body and book return to their listening
        // animations before both prompt flags are cleared.
        if (BedRoomData.Instance.androidHasKnowSingPrompt)
        {
            BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Body, BedRoomData.BED_LISTENTOBOOK);
            BedRoomData.Instance.bedRoomPlayAnimation.Dispatch(BedRoomAnimationAvatar.Book, BedRoomData.BED_BOOK_LISTEN);

        }

        BedRoomData.Instance.hasKnowSingPrompt = false;
        BedRoomData.Instance.androidHasKnowSingPrompt = false;
    }

    private void onBedRoomBookRecordSoundStatusHandler(bool b)
    {
        if (b)
        {
            // A true status restarts the progress ring from 0 before the wave is shown.
            progress.startRecording();
            showWave = true;
        }
        else
        {
            showWave = false;
        }
    }

    private void Update()
    {
        if (showWave)
        {
            // MaxLevel is scaled by 2.5, so an input of 0.4 already fills the wave image completely.
            voice.fillAmount = MicrophoneController.MaxLevel * 2.5f;
        }
    }

    /// <summary>
    /// hasClosed makes this run only once, whether it comes from the close button or the
    /// end-of-reading event.
    /// </summary>
    private void onBedRoomReadBookEndHandler()
    {
        if (hasClosed)
            return;
        hasClosed = true;
        BedRoomData.Instance.bedRoomReadBookState.Dispatch(false);
        DisappearPopupView();
    }
    
    public void closeBtnClick()
    {
        this.onBedRoomReadBookEndHandler();
    }
    
    protected override void OnEnable()
    {
        base.OnEnable();
        BedRoomData.Instance.bedRoomBookRecordSoundStatus.AddListener(onBedRoomBookRecordSoundStatusHandler);
        BedRoomData.Instance.bedRoomReadBookEnd.AddListener(onBedRoomReadBookEndHandler);
        // Random.Range with int bounds excludes the upper bound, so index is 1, 2 or 3 and exactly
        // one book is made visible.
        int index = UnityEngine.Random.Range(1, 4);
        book1.gameObject.SetActive(false);
        book2.gameObject.SetActive(false);
        book3.gameObject.SetActive(false);
        if (index == 1)
        {
            book1.gameObject.SetActive(true);
        }
        else if (index == 2)
        {
            book2.gameObject.SetActive(true);
        }
        else
        {
            book3.gameObject.SetActive(true);
        }

        progress.setPer(0);
        // The prompt is queued only when it is neither acknowledged nor already shown. Setting
        // showKnowSingPrompt makes later openings skip it.
        if (!BedRoomData.Instance.hasKnowSingPrompt && !BedRoomData.Instance.showKnowSingPrompt)
        {
            modalityManager.Add(new AppModalHandle("Bedroom/SingPrompt", IModalMaskType.NonMasked), true);
            BedRoomData.Instance.showKnowSingPrompt = true;
        }
        StartCoroutine(beginListen());
    }

    private IEnumerator beginListen()
    {
        // Waits one second after enabling before dispatching the start of reading.
        yield return new WaitForSeconds(1);
        BedRoomData.Instance.bedRoomReadBookState.Dispatch(true);
    }

    public void show()
    {
    }

    public void hide(Action<BedRoomToolType> callback = null)
    {
    }

    public BedRoomToolType getToolType()
    {
        return toolType;
    }
}
