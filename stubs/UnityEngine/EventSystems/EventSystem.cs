// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the last enabled one is current; it
// keeps the drag threshold and tells whether the pointer is over a UI graphic that takes raycasts
// (seen through the camera the canvas sits under, else in screen space).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> s_Enabled = new List<EventSystem>();

        static EventSystem()
        {
            EngineLoop.Resetting += s_Enabled.Clear;
        }

        [SerializeField] int m_DragThreshold = 10;

        public static EventSystem current { get { return s_Enabled.Count > 0 ? s_Enabled[s_Enabled.Count - 1] : null; } }

        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }

        void OnEnable()
        {
            s_Enabled.Remove(this);
            s_Enabled.Add(this);
        }

        void OnDisable() { s_Enabled.Remove(this); }

        /// <summary>Over a graphic for the mouse (pointerId -1) or for the touch with that finger id.</summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            Vector2 point = Input.mousePosition;
            if (pointerId >= 0)
            {
                bool found = false;
                for (int i = 0; i < Input.touchCount && !found; i++)
                {
                    Touch t = Input.GetTouch(i);
                    if (t.fingerId == pointerId) { point = t.position; found = true; }
                }
                if (!found) return false;
            }
            foreach (Graphic g in FindObjectsOfType<Graphic>())
            {
                RectTransform rt = g.rectTransform;
                if (g.raycastTarget && rt != null && rt.ContainsScreenPoint(point, g.GetComponentInParent<Camera>())) return true;
            }
            return false;
        }

        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }
    }
}
