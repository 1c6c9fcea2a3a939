// 游戏通用按钮

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;
using System;

/// <summary>
/// Turns a UI object into a pressable and optionally draggable button by adding entries to an
/// EventTrigger on the same GameObject. Each pointer event goes through a private adapter into a
/// virtual handler that subclasses can override. Press and release tween the scale, and a click
/// invokes onClick. A drag follows the pointer, optionally under moveParent, then slides back to
/// the parent, position and scale recorded in Awake. canClick and canDrag add or remove the cached
/// entries at runtime, and stopDrag ends a drag at the end of the frame, with an optional re-enable
/// on the next pointer up.
/// </summary>
public class CUIBaseButton : GameView
{
	#region  ========================注入部分=========================
	[Inject]
	public SoundManager soundManager { get; set; }
	#endregion

	/// <summary>
	/// 监听点击事件
	/// </summary>
	public Action<CUIBaseButton> onClick = (CUIBaseButton t) => {};

	#region ========================配置部分=========================
	[SerializeField]
	private bool _canClick = true;
	/// <summary>
	/// Setting true re-adds the three cached pointer entries, or creates them if none exist yet;
	/// setting false removes them, so click, press scaling and release scaling stop together. The
	/// Contains check on the click entry keeps the three entries from being added or removed twice.
	/// </summary>
	public bool canClick { 
		get { 
			return _canClick; 
		} 
		set { 
			if (value == _canClick) {
				return;
			}

			_canClick = value;
			if (_canClick) {
				if (entry_PointerClick != null) {
					if (trigger.triggers.Contains (entry_PointerClick)) {
						return;
					}
					trigger.triggers.Add(entry_PointerClick);
					trigger.triggers.Add(entry_PointerDown);
					trigger.triggers.Add(entry_PointerUp);
				} else {
					createClickTrigger ();
				}
			} else {
				if (entry_PointerClick != null) {
					if (!trigger.triggers.Contains (entry_PointerClick)) {
						return;
					}
					trigger.triggers.Remove (entry_PointerClick);
					trigger.triggers.Remove (entry_PointerDown);
					trigger.triggers.Remove (entry_PointerUp);
				}
			}
		} 
	}

	[SerializeField]
	private bool _canDrag;
	/// <summary>
	/// While a delayed stop is pending, the requested value is only stored in backEndEnableDrag
	/// and is applied on the next pointer up.
	/// </summary>
	public bool canDrag { 
		get { 
			return _canDrag; 
		} 
		set { 
			if (_inStopDrag) {
				backEndEnableDrag = value;
				return;
			}

			backEndEnableDrag = false;
			if (value == _canDrag) {
				return;
			}
			
			_canDrag = value;
			if (_canDrag) {
				// Turning dragging on also turns clicking on; turning dragging off leaves clicking
				// as it is.
				canClick = true;
				if (entry_BeginDrag != null) {
					if (trigger.triggers.Contains (entry_BeginDrag)) {
						return;
					}
					trigger.triggers.Add(entry_BeginDrag);
					trigger.triggers.Add(entry_Drag);
					trigger.triggers.Add(entry_EndDrag);
				} else {
					createDragTrigger ();
				}
			} else {
				if (entry_BeginDrag != null) {
					if (!trigger.triggers.Contains (entry_BeginDrag)) {
						return;
					}
					if (trigger.triggers.Contains (entry_BeginDrag)) trigger.triggers.Remove (entry_BeginDrag);
					if (trigger.triggers.Contains (entry_Drag)) trigger.triggers.Remove (entry_Drag);
					if (trigger.triggers.Contains (entry_EndDrag)) trigger.triggers.Remove (entry_EndDrag);
				}
			}
		} 
	}

	/// <summary>
	/// When set, a press tweens the scale to handleScaleValue, and a release or move-back tweens it
	/// back to initRectScale.
	/// </summary>
	[SerializeField]
	private bool handleScale = true;
	[SerializeField]
	protected Vector3 handleScaleValue = new Vector3 (1.2f, 1.2f, 1.2f);

	/// <summary>
	/// Optional parent the button sits under while dragged; recordParent holds the parent from
	/// Awake to return to.
	/// </summary>
	[SerializeField]
	protected RectTransform moveParent;
	protected RectTransform recordParent;
	#endregion

	private EventTrigger.Entry entry_PointerClick,entry_PointerDown,entry_PointerUp,entry_BeginDrag,entry_Drag,entry_EndDrag;

	private EventTrigger _trigger;
	/// <summary>
	/// Gets or adds the EventTrigger once, and on that first access replaces its triggers list with
	/// an empty one, so the list holds only entries added through this class.
	/// </summary>
	private EventTrigger trigger {
		get {
			if (_trigger == null) {
                _trigger = transform.gameObject.GetComponent<EventTrigger>();
				if (_trigger == null) {
					_trigger = transform.gameObject.AddComponent<EventTrigger> ();
				}
				_trigger.triggers = new List<EventTrigger.Entry> ();
				return _trigger;
			} else {
				return _trigger;
			}
		}
	}

	/// <summary>
	/// Caches the new entry in the field for its event type, so the canClick and canDrag setters
	/// later remove and re-add that same instance, then appends it to the trigger. Other event
	/// types are appended but not cached.
	/// </summary>
	private void addTrigger(EventTriggerType type, UnityEngine.Events.UnityAction <BaseEventData> action) {
		EventTrigger.Entry entry = new EventTrigger.Entry ();
		switch (type) {
		case EventTriggerType.PointerClick:
			entry_PointerClick = entry;
			break;
		case EventTriggerType.PointerDown:
			entry_PointerDown = entry;
			break;
		case EventTriggerType.PointerUp:
			entry_PointerUp = entry;
			break;
		case EventTriggerType.BeginDrag:
			entry_BeginDrag = entry;
			break;
		case EventTriggerType.Drag:
			entry_Drag = entry;
			break;
		case EventTriggerType.EndDrag:
			entry_EndDrag = entry;
			break;
		default:
			break;
		}
		
		entry.eventID = type;
		entry.callback = new EventTrigger.TriggerEvent();
		entry.callback.AddListener(action);
		trigger.triggers.Add (entry);
	}
	
	private void createClickTrigger () {
		addTrigger(EventTriggerType.PointerClick, _OnButtonClick);
		addTrigger(EventTriggerType.PointerDown, _OnButtonDown);
		addTrigger(EventTriggerType.PointerUp, _OnButtonUp);
	}
	
	private void createDragTrigger () {
		addTrigger(EventTriggerType.BeginDrag, _OnBeginDrag);
		addTrigger(EventTriggerType.Drag, _OnDrag);
		addTrigger(EventTriggerType.EndDrag, _OnEndDrag);
	}

	#region ========================基本运行方法============================

	protected Vector3 initRectPos;
	protected Vector3 initRectScale;
	protected Vector3 initRectRotation;
	
	protected Camera uiCamera;
	protected RectTransform rect;

	protected override void Awake () {
		base.Awake ();
		uiCamera = GetComponentInParent<Camera> ();
		rect = GetComponent<RectTransform> ();
		// Parent, anchored position, scale and rotation recorded here form the rest pose used by
		// OnDisable, OnButtonUp and moveBackHandler.
		recordParent = (RectTransform) transform.parent;
		initRectPos = rect.anchoredPosition;
		initRectScale = transform.localScale;
		initRectRotation = transform.localEulerAngles;

		// The serialized flags are set without the setters running, so the entries are built here;
		// the null checks stop a setter call made before Awake from adding a second set.
		if (canClick && entry_PointerClick == null) {
			createClickTrigger();
		}

		if (canDrag && entry_BeginDrag == null) {
			createDragTrigger();
		}
	}

	protected override void Start () {
		base.Start ();
	}

	protected bool isInStopDrag {
		get {
			return _inStopDrag;
		}
	}

	protected override void OnEnable () {
		base.OnEnable ();
		// A stop coroutine cut off by deactivation never clears _inStopDrag, so it is reset here
		// and canDrag changes apply directly again.
		_inStopDrag = false;
	}

	protected override void OnDisable () {
		base.OnDisable ();
		// Stops running tweens and restores the start parent and transform, so a button disabled
		// mid-drag or mid-scale comes back in its rest pose.
		LeanTween.cancel (gameObject);
		if (moveParent != null && transform.parent == moveParent) {
			transform.SetParent (recordParent);
		}
		transform.localScale = initRectScale;
		rect.anchoredPosition = initRectPos;
		transform.localEulerAngles = initRectRotation;
	}

	protected override void OnDestroy() {
		base.OnDestroy ();
		// Setting both flags false takes the entries out of the trigger before their listeners are
		// cleared and the references dropped.
		canClick = false;
		canDrag = false;

		if (entry_PointerClick != null) {
			entry_PointerClick.callback.RemoveAllListeners();
		}
		if (entry_PointerDown != null) {
			entry_PointerDown.callback.RemoveAllListeners();
		}
		if (entry_PointerUp != null) {
			entry_PointerUp.callback.RemoveAllListeners();
		}
		if (entry_BeginDrag != null) {
			entry_BeginDrag.callback.RemoveAllListeners();
		}
		if (entry_Drag != null) {
			entry_Drag.callback.RemoveAllListeners();
		}
		if (entry_EndDrag != null) {
			entry_EndDrag.callback.RemoveAllListeners();
		}
		entry_PointerClick = null;
		entry_PointerDown = null;
		entry_PointerUp = null;
		entry_BeginDrag = null;
		entry_Drag = null;
		entry_EndDrag = null;

		uiCamera = null;
		onClick = null;
	}

	/// <summary>
	/// 点击按钮开始事件
	/// </summary>
	/// <param name="eventData">Event data.</param>
	private void _OnButtonClick(BaseEventData eventData) {
		// Each adapter downcasts the BaseEventData so the virtual handlers receive
		// PointerEventData.
		OnButtonClick((PointerEventData) eventData);
	}
	private void _OnButtonDown(BaseEventData eventData) {
		OnButtonDown((PointerEventData) eventData);
	}
	private void _OnButtonUp(BaseEventData eventData) {
		OnButtonUp((PointerEventData) eventData);
	}

	private void _OnBeginDrag(BaseEventData eventData) {
		OnBeginDrag ((PointerEventData)eventData);
	}

	private void _OnDrag(BaseEventData eventData) {
		OnDrag ((PointerEventData)eventData);
	}

	private void _OnEndDrag(BaseEventData eventData) {
		OnEndDrag ((PointerEventData)eventData);
	}
	#endregion

	#region ========================可重写的事件回调============================
	protected virtual void OnButtonClick(PointerEventData eventData) {
		onClick(this);
	}

	protected virtual void OnButtonDown (PointerEventData eventData) {
		if (handleScale) {
			LeanTween.scale (gameObject, handleScaleValue, baseAniTime).setEase (LeanTweenType.easeOutBack);
		}
	}

	protected virtual void OnButtonUp (PointerEventData eventData) {
		if (handleScale) {
			LeanTween.scale (gameObject, initRectScale, baseAniTime).setEase (LeanTweenType.easeOutBack);
		}

		// Each release schedules an end-of-frame check that turns dragging back on if a re-enable
		// is pending from stopDrag, or from canDrag set during a stop.
		StartCoroutine (nextFrameReEnableDrag ());
	}

	private IEnumerator nextFrameReEnableDrag () {
		yield return new WaitForEndOfFrame ();
		if (backEndEnableDrag) {
			backEndEnableDrag = false;
            canDrag = true;
            
            StopCoroutine(nextFrameReEnableDrag());
        }
	}

	protected virtual void OnBeginDrag (PointerEventData eventData) {
		if (moveParent != null) {
			// Passing false keeps the local position, rotation and scale values under the new
			// parent; OnDrag sets the world position on the next drag event.
			transform.SetParent (moveParent,false);
		}
	}

	protected virtual void OnDrag (PointerEventData eventData) {
		// Sets the pivot to the world point of the pointer's screen position plus dragOff,
		// converted through uiCamera, the first Camera found on this object or a parent in Awake.
		transform.position = uiCamera.ScreenToWorldPoint (eventData.position+dragOff);
	}

	protected virtual void OnEndDrag (PointerEventData eventData) {
		// Skips snap-back once dragging has been turned off or is being stopped; the forced stop
		// moves the button back itself.
		if (!canDrag || _inStopDrag) {
			return;
		}
		
		moveBackHandler (true);
	}
	#endregion

	#region ========================公开控制方法============================
	/// <summary>
	/// 禁用当前对象自身的拖拽行为
	/// </summary>
	/// <param name="withAnimation">If set to <c>true</c> with animation.</param>
	private bool _inStopDrag;
	/// <summary>
	/// Stops dragging at the end of the frame; backEndEnableDrag, or a canDrag set before then,
	/// decides whether the next pointer up turns dragging back on.
	/// </summary>
	protected virtual void stopDrag (bool withAnimation = true, bool backEndEnableDrag = true) {
		// Does nothing when dragging is already off, so no coroutine starts and backEndEnableDrag
		// keeps its value.
		if (!canDrag) {
			return;
		}

		_inStopDrag = true;
		this.backEndEnableDrag = backEndEnableDrag;
		StartCoroutine (nextFrameStopDrag (withAnimation));
	}

	private IEnumerator nextFrameStopDrag (bool withAnimation) {
		yield return new WaitForEndOfFrame ();
		if (!gameObject.activeSelf) {
			yield break;
		}

		// Called with null event data; while _inStopDrag is still set the base handler returns at
		// once, but overrides receive the null.
		OnEndDrag(null);
		_inStopDrag = false;
		// Clears _inStopDrag first so the setter really disables dragging, then restores the
		// pending re-enable flag, as a canDrag set during the wait has left it.
		bool backEndEnableDrag = this.backEndEnableDrag;
		canDrag = false;
		this.backEndEnableDrag = backEndEnableDrag;
		moveBackHandler (withAnimation);
	}
	#endregion


	private bool backEndEnableDrag;
	private void moveBackHandler (bool withAnimation = true) {
		// Reparents with the world position kept, so the slide back starts from where the drag
		// left the button.
		if (transform.parent != recordParent) {
			transform.SetParent (recordParent);
		}

		if (withAnimation) {
			// Duration grows with distance relative to screen width: 540 units on a
			// 1080-pixel-wide screen gives 540 / 1080 × 0.25 = 0.125 s, and zero distance gives a
			// zero-length tween.
			float aniTime = Vector2.Distance (initRectPos, rect.anchoredPosition) / Screen.width * baseAniTime;

			LeanTween.move (rect, initRectPos, aniTime).setOnComplete (OnMoveBackEnd);
		} else {
			rect.anchoredPosition = initRectPos;
			OnMoveBackEnd ();
		}

		if (handleScale) {
			LeanTween.scale (gameObject, initRectScale, baseAniTime).setEase (LeanTweenType.easeInBack);
		}
	}

	/// <summary>
	/// Hook for subclasses, run when the move-back tween completes or at once when it is not
	/// animated.
	/// </summary>
	protected virtual void OnMoveBackEnd () {

	}

	#region ========================================================
	/// <summary>
	/// 处理按下时候的动画时间
	/// </summary>
	protected float baseAniTime = 0.25f;

	/// <summary>
	/// Screen-space offset added to the pointer position in OnDrag; at zero the pivot follows the
	/// pointer exactly.
	/// </summary>
	protected Vector2 dragOff = Vector2.zero;
	#endregion
}
