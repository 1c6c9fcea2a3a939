// Stand-in for Unity's UI layout and effects (UnityEngine.UI): CanvasScaler (scale with screen
// size, which sizes the canvas rect), GridLayoutGroup, ScrollRect, Mask and Shadow keep their
// settings; nothing is laid out or drawn.
namespace UnityEngine.UI
{
    public class CanvasScaler : MonoBehaviour
    {
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] float m_MatchWidthOrHeight;

        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }

        /// <summary>The screen in canvas units: Unity's match of width and height, blended in log space.</summary>
        internal Vector2 CanvasSize
        {
            get
            {
                if (!isActiveAndEnabled || m_ReferenceResolution.x <= 0f || m_ReferenceResolution.y <= 0f)
                    return new Vector2(Screen.width, Screen.height);
                float logW = Mathf.Log(Screen.width / m_ReferenceResolution.x) / Mathf.Log(2f);
                float logH = Mathf.Log(Screen.height / m_ReferenceResolution.y) / Mathf.Log(2f);
                float scale = Mathf.Pow(2f, Mathf.Lerp(logW, logH, m_MatchWidthOrHeight));
                return new Vector2(Screen.width / scale, Screen.height / scale);
            }
        }
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Spacing = Vector2.zero;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
    }

    public class ScrollRect : MonoBehaviour
    {
    }

    public class Mask : MonoBehaviour
    {
    }

    public class Shadow : MonoBehaviour
    {
    }
}
