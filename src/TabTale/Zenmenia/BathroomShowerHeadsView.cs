/*
 * While it is dragged, the head moves under moveParent. On release it goes back to the parent,
 * scale and angle that OnRegister recorded. OnRegister also finds the water control that the drag
 * fills.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// The shower head: each drag frame with its tip over the target adds water to the character,
	/// and the step is finished once the water is full. The diving equipment wipes only after it.
	/// </summary>
	public class BathroomShowerHeadsView : TallenorUIDragView
	{
		public Transform m_TriggerPoint;
		public GameItemID m_ItemID;
		private BathroomWaterTracesControl m_WaterTracesCtrl;

		protected override void OnRegister()
		{
			base.OnRegister();
			recordScale = transform.localScale;
			recordAngle = transform.localEulerAngles;
			recordParent = transform.parent;
			m_WaterTracesCtrl = FindObjectOfType<BathroomWaterTracesControl>();
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);
			transform.localScale = toScale;
		}

		public override void OnPointerUp(PointerEventData eventData)
		{
			base.OnPointerUp(eventData);
			transform.SetParent(recordParent);
			// As first sibling at local zero, the head sits at its slot's origin and is drawn
			// before its siblings.
			transform.SetAsFirstSibling();
			transform.localPosition = Vector3.zero;
			transform.localScale = recordScale;
			transform.localEulerAngles = recordAngle;
		}

		public override void OnBeginDrag(PointerEventData eventData)
		{
			base.OnBeginDrag(eventData);
			transform.SetParent(moveParent);
		}

		public override void OnDrag(PointerEventData eventData)
		{
			base.OnDrag(eventData);
			transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
			// The second assignment adds offsetPos in the head's own local space, so the offset
			// turns and scales with the head.
			transform.position = transform.TransformPoint(offsetPos);
			if (isFinished)
			{
				return;
			}
			foreach (GameItemIDColliderObject item in CCCollider.GetComponents<GameItemIDColliderObject>(Camera.main, CCTool.GetUIToScreenPos(m_TriggerPoint.position)))
			{
				if (item.m_GameItemID == m_ItemID)
				{
					// Each drag frame over the target adds 0.01, so about a hundred such frames
					// fill the water from zero.
					m_WaterTracesCtrl.setWaterAlpha(m_WaterTracesCtrl.getWaterAlpha() + 0.01f);
					if (m_WaterTracesCtrl.getWaterAlpha() >= 1f)
					{
						isFinished = true;
						// isFinished is set first so that later drags skip the check; releasing
						// through the stored pointer data puts the head back at rest.
						OnPointerUp(curPointEventData);
						ShowFinishedEffect();
					}
					return;
				}
			}
		}

		public bool Finished()
		{
			return isFinished;
		}
	}
}
