// Stand-in for Unity's UnityEngine.Camera: orthographic and perspective projection computed for
// real (screen, world and rays, honouring the viewport rect and a target texture); nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        Rect PixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                float x0 = Mathf.Clamp01(rect.x), y0 = Mathf.Clamp01(rect.y);
                float x1 = Mathf.Clamp01(rect.x + rect.width), y1 = Mathf.Clamp01(rect.y + rect.height);
                return new Rect(x0 * w, y0 * h, (x1 - x0) * w, (y1 - y0) * h);
            }
        }

        /// <summary>Half the view's height at the given depth.</summary>
        float HalfHeight(float depth)
        {
            return orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Rect pr = PixelRect;
            float aspect = pr.height == 0f ? 1f : pr.width / pr.height;
            float hh = HalfHeight(local.z);
            float nx = hh == 0f ? 0f : local.x / (hh * aspect);
            float ny = hh == 0f ? 0f : local.y / hh;
            return new Vector3(pr.x + (nx + 1f) * 0.5f * pr.width, pr.y + (ny + 1f) * 0.5f * pr.height, local.z);
        }

        /// <summary>The point at the screen position, position.z world units in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect pr = PixelRect;
            float aspect = pr.height == 0f ? 1f : pr.width / pr.height;
            float nx = pr.width == 0f ? 0f : (position.x - pr.x) / pr.width * 2f - 1f;
            float ny = pr.height == 0f ? 0f : (position.y - pr.y) / pr.height * 2f - 1f;
            float hh = HalfHeight(position.z);
            Vector3 local = new Vector3(nx * hh * aspect, ny * hh, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.forward : origin - transform.position;
            return new Ray(origin, direction);
        }

        /// <summary>
        /// The body is empty, so nothing is drawn. Unity's Render draws the camera's view into its
        /// target at once.
        /// </summary>
        public void Render() { }
    }
}
