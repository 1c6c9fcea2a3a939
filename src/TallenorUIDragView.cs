using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TabTale;
using TabTale.Zenmenia;

/// <summary>
/// A tool the player presses and drags across the screen. It keeps what its subclasses move it
/// by: the grip offset, the tool's tip, the held and rest scale, angle and parent, the squared
/// length within which the tip counts as on target, the cameras, the current EventSystem and
/// the last pointer data. Each press starts a new accept-or-refuse draw, and pointer-up turns
/// the EventSystem back on after a finished step turned it off.
/// </summary>
public class TallenorUIDragView : GameView, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [Inject]
    public GameData gameData { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public IModalityManager modalityManager { get; set; }
    [Inject]
    public GameMainController mainController { get; set; }

    [SerializeField]
    protected Transform moveParent;
    [SerializeField]
    protected Vector3 offsetPos;
    [SerializeField]
    protected Vector3 rayPos;
    [SerializeField]
    protected Vector3 toScale = Vector3.one;
    [SerializeField]
    protected Vector3 toAngle;
    [SerializeField]
    protected float checkLimitLenght;
    [SerializeField]
    protected GameObject finishedParticle;
    [SerializeField]
    protected Transform shiedlTrans;
    // The accept (true) and refuse (false) results a press can draw, without repeats.
    [SerializeField]
    protected List<bool> randomArrayOld = new List<bool> { true, true, false };

    protected List<bool> randomArray;
    protected bool randomBool;
    protected bool onlyOne;
    protected bool justOne;

    protected Vector3 recordScale;
    protected Vector3 recordAngle;
    protected Transform recordParent;
    protected Camera uiCamera;
    protected Camera mainCamera;
    protected EventSystem curEventSystem;
    protected PointerEventData curPointEventData;
    protected bool isFinished;

    protected override void OnRegister()
    {
        base.OnRegister();
        uiCamera = GetComponentInParent<Camera>();
        mainCamera = Camera.main;
        randomArray = new List<bool>(randomArrayOld);
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        curPointEventData = eventData;
        curEventSystem = EventSystem.current;
        onlyOne = false;
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        if (curEventSystem != null)
        {
            curEventSystem.enabled = true;
        }
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        curPointEventData = eventData;
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        curPointEventData = eventData;
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Shows the tool's done tick ("Image_Done", which the bath's checklist and scene read) and
    /// plays the finished effect where the tool is; it goes after ten seconds.
    /// </summary>
    protected void ShowFinishedEffect()
    {
        Transform pDone = transform.Find("Image_Done");
        if (pDone != null)
        {
            pDone.localScale = Vector3.one;
        }
        if (finishedParticle == null)
        {
            return;
        }
        GameObject pEffect = Instantiate(finishedParticle);
        pEffect.transform.SetParent(transform.parent);
        pEffect.layer = gameObject.layer;
        pEffect.transform.position = transform.position;
        pEffect.transform.localScale = Vector3.one;
        Destroy(pEffect, 10f);
    }
}
