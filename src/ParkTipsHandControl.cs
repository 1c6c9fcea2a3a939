/*
 * Plays a flip-book hand hint from sps, showing one frame every 0.2 s. With isMove off the frames
 * loop; with it on, the last frame holds while the hand tweens from fromP to toP over 1 s, after
 * which move restarts the cycle from fromP. The hide signal makes the image transparent and stops
 * frame updates until move is called again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParkTipsHandControl : MonoBehaviour
{
    public RectTransform rect;
    public Image img;
    public Sprite[] sps;

    private int currentIndex;
    private int total;
    private float times;
    private float frameInterval = 0.2F;
    public bool isMove;

    private Vector2 fromP;
    private Vector2 toP;

    private bool inMove;

    public bool showHandMove = true;

    private void Awake()
    {
        // run and Update index sps, so at least one sprite is needed.
        total = sps.Length;
    }

    void OnEnable()
    {
        run();

        ParkData.Instance.hideGuideHandImage.AddListener(onHideGuideHandImageHandler);
    }

    void OnDisable()
    {
        currentIndex = 0;
        times = 0;

        LeanTween.cancel(this.gameObject);
        LeanTween.cancel(rect.gameObject);

        inMove = false;

        ParkData.Instance.hideGuideHandImage.RemoveListener(onHideGuideHandImageHandler);
    }

    private void onHideGuideHandImageHandler()
    {
        Color c = Color.white;
        c.a = 0;
        img.color = c;

        showHandMove = false;

        // The tween on rect is cancelled, as OnDisable also does; hiding also stops Update from
        // advancing frames until move is called again.
        LeanTween.cancel(rect.gameObject);
    }

    private void run()
    {
        times = 0;
        currentIndex = 0;
        img.sprite = sps[currentIndex];
    }

    void Update()
    {
        if (!showHandMove)
        {
            return;
        }

        times += Time.deltaTime;

        if (times > frameInterval)
        {
            // times is reset to 0 rather than reduced, so each frame lasts at least 0.2 s.
            times = 0;

            currentIndex = currentIndex + 1;

            if (currentIndex >= total)
            {
                if (!isMove)
                {
                    currentIndex = 0;
                }
                else
                {
                    currentIndex = total - 1;
                    
                    // Update keeps reaching the last frame every 0.2 s while the tween runs;
                    // inMove stops a second tween from starting.
                    if (!inMove)
                    {
                        moveHandler();
                    }
                }
            }

            img.sprite = sps[currentIndex];
        }
    }

    public void move(Vector2 fromP, Vector2 toP)
    {
        inMove = false;

        showHandMove = true;

        this.fromP = fromP;
        this.toP = toP;

        rect.anchoredPosition = fromP;

        run();
    }

    private void moveHandler()
    {
        inMove = true;

        LeanTween.move(rect, toP, 1F).setOnComplete(onCompleteHandler);
    }

    private void onCompleteHandler()
    {
        inMove = false;
        // Restarting from fromP repeats the motion for as long as the object stays enabled.
        move(fromP, toP);
    }
}
