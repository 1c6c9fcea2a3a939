// Stand-in for Unity's UnityEngine.RectTransform and RectTransformUtility: anchors, pivot and size
// in the parent's rect, with anchoredPosition kept in step with localPosition. A root under a
// CanvasScaler is as large as the scaled screen.
using UnityEngine.UI;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        protected internal RectTransform() { }

        Rect ParentRect
        {
            get { return m_Parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f); }
        }

        /// <summary>Where the pivot sits, in the parent's space, when anchoredPosition is zero.</summary>
        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 min = pr.position + Vector2.Scale(pr.size, m_AnchorMin);
                Vector2 max = pr.position + Vector2.Scale(pr.size, m_AnchorMax);
                return min + Vector2.Scale(max - min, m_Pivot);
            }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)m_LocalPosition - AnchorReference; }
            set
            {
                Vector2 p = AnchorReference + value;
                m_LocalPosition = new Vector3(p.x, p.y, m_LocalPosition.z);
            }
        }

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { Vector2 a = anchoredPosition; m_AnchorMin = value; anchoredPosition = a; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { Vector2 a = anchoredPosition; m_AnchorMax = value; anchoredPosition = a; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { Vector2 a = anchoredPosition; m_Pivot = value; anchoredPosition = a; }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        /// <summary>The rect in local space, the pivot at the origin.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size;
                // Only a root that has a CanvasScaler gets the screen size. Any other root has no
                // parent rect, so its rect is just sizeDelta. In Unity, a screen-space Canvas root
                // matches the screen even without a scaler.
                CanvasScaler scaler = m_Parent is RectTransform ? null : gameObject.GetComponent<CanvasScaler>();
                if (scaler != null) size = scaler.CanvasSize;
                else size = Vector2.Scale(ParentRect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-Vector2.Scale(m_Pivot, size), size);
            }
        }

        /// <summary>True when the screen point falls inside the rect, seen through the camera (null: screen space).</summary>
        internal bool ContainsScreenPoint(Vector2 screenPoint, Camera cam)
        {
            Ray ray = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward) : cam.ScreenPointToRay(screenPoint);
            Vector3 normal = rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            float t = Vector3.Dot(position - ray.origin, normal) / denom;
            return rect.Contains(InverseTransformPoint(ray.GetPoint(t)));
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }
    }
}
