/*
 * Fills a radial image and spins a head marker as recorded reading time passes. When the time
 * reaches BedRoomData.readBookTotalTime, it signals the end of recording and of reading.
 */
using UnityEngine;
using TabTale;
using UnityEngine.UI;

public class BedRoomReadProgress : MonoBehaviour
{
    public Image img;

    public RectTransform head;

    private float countTime;

    private bool recording;

    public void setPer(float per)
    {
        // Clamps to 0..1. The head turns by -360 times the fraction; for example, 0.25 gives -90
        // degrees.
        if (per < 0)
        {
            per = 0;
        }
        else if (per > 1)
        {
            per = 1;
        }
        img.fillAmount = per;
        head.localEulerAngles = new Vector3(0, 0, -360 * per);
        if (per == 1)
        {
            recording = false;
        }
    }

    void OnDisable()
    {
        recording = false;
        BedRoomData.Instance.bedRoomBookRecordSoundStatus.Dispatch(false);
    }

    public void startRecording()
    {
        setPer(0);
        countTime = 0;
        recording = true;
    }

    private void Update()
    {
        if (!recording)
            return;
        countTime += Time.deltaTime;
        // With a total of 10 seconds, for example, 5 seconds elapsed gives 0.5. At 1 the record
        // status goes false and the read-end signal fires once.
        float per = countTime / BedRoomData.readBookTotalTime;
        setPer(per);
        if (per >= 1)
        {
            recording = false;
            BedRoomData.Instance.bedRoomBookRecordSoundStatus.Dispatch(false);
            BedRoomData.Instance.bedRoomReadBookEnd.Dispatch();
        }
    }
}
