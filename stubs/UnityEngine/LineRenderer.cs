// Stand-in for Unity's LineRenderer, a renderer part: nothing is drawn, but it keeps its points,
// widths and colours as they are set.
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[0];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { System.Array.Resize(ref m_Positions, value); }
        }

        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }
    }
}
