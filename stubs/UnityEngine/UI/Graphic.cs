// Stand-in for Unity's UI graphics (UnityEngine.UI): Graphic with its colour and raycast target,
// Image, RawImage and Text. Nothing is drawn; SetNativeSize sizes the rect from the sprite or texture.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        static Material s_DefaultMaterial;

        static Graphic()
        {
            EngineLoop.Resetting += () => s_DefaultMaterial = null;
        }

        [SerializeField] Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        /// <summary>The material set, else the UI default shared by every graphic.</summary>
        public virtual Material material
        {
            get { return m_Material ?? (s_DefaultMaterial ?? (s_DefaultMaterial = new Material(Shader.Find("UI/Default")))); }
            set { m_Material = value; }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public virtual Texture mainTexture { get { return null; } }

        public virtual void SetNativeSize() { }

        internal void SetSize(Vector2 size)
        {
            if (rectTransform != null) rectTransform.sizeDelta = size;
        }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public override Texture mainTexture { get { return m_Sprite == null ? null : m_Sprite.texture; } }

        public override void SetNativeSize()
        {
            // Uses the rect size as is. Unity divides it by the sprite's pixels per unit over the
            // canvas reference pixels per unit, so the two agree only when those values match.
            if (m_Sprite != null) SetSize(m_Sprite.rect.size);
        }
    }

    public class RawImage : Graphic
    {
        [SerializeField] Texture m_Texture;
        [SerializeField] Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Rect uvRect { get { return m_UVRect; } set { m_UVRect = value; } }
        public override Texture mainTexture { get { return m_Texture; } }

        public override void SetNativeSize()
        {
            // The sizes are not rounded here, while Unity rounds each side to a whole number.
            if (m_Texture != null) SetSize(new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height));
        }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = string.Empty;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
    }
}
