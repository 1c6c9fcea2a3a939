// Stand-in for Unity's physics queries: Ray, RaycastHit, Physics.Raycast/RaycastAll/Linecast
// computed for real against box, sphere and capsule colliders of active objects (enabled, in the
// layer mask), plus LayerMask names and Rigidbody. There is no simulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } }
        public Vector3 direction { get { return m_Direction; } }
        internal Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;

        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get { return m_Collider; } }
        /// <summary>
        /// Always the collider's own transform in this stub, while Unity gives the transform of the
        /// attached Rigidbody when the hit collider has one.
        /// </summary>
        public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
    }

    public static class Physics
    {
        internal const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = Cast(ray, maxDistance, layerMask).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.m_Collider != null;
        }

        public static RaycastHit[] RaycastAll(Ray ray)
        {
            return Cast(ray, Mathf.Infinity, DefaultRaycastLayers).OrderBy(h => h.distance).ToArray();
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            return Raycast(new Ray(start, end - start), out hitInfo, (end - start).magnitude, layerMask);
        }

        static IEnumerable<RaycastHit> Cast(Ray ray, float maxDistance, int layerMask)
        {
            foreach (GameObject go in EngineLoop.SceneObjects)
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (!c.enabled) continue;
                    RaycastHit hit;
                    if (c.Intersect(ray, out hit) && hit.distance <= maxDistance) yield return hit;
                }
            }
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>This collider alone (enabled, on an active object), whatever its layer.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            if (!enabled || !gameObject.activeInHierarchy || !Intersect(ray, out RaycastHit hit) || hit.distance > maxDistance) return false;
            hitInfo = hit;
            return true;
        }

        /// <summary>The nearest crossing of the ray (from its origin on) with the collider's surface.</summary>
        internal virtual bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            return false;
        }

        internal bool MakeHit(Ray ray, float distance, Vector3 normal, out RaycastHit hit)
        {
            hit = new RaycastHit { m_Collider = this, distance = distance, point = ray.GetPoint(distance), normal = normal.normalized };
            return true;
        }

        /// <summary>The smallest t >= 0 with |o + t d - c| = r (d normalized), or -1.</summary>
        internal static float SphereCast(Vector3 o, Vector3 d, Vector3 c, float r)
        {
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), q = Vector3.Dot(m, m) - r * r;
            float disc = b * b - q;
            if (disc < 0f || (q > 0f && b > 0f)) return -1f;
            float t = -b - Mathf.Sqrt(disc);
            // A ray whose origin is already inside the sphere is clamped to a hit at distance 0,
            // and the sphere and capsule colliders report it, while Unity's raycasts do not detect
            // a collider that the ray starts inside.
            return t < 0f ? 0f : t;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Transform t = transform;
            Vector3 o = t.InverseTransformPoint(ray.origin) - center;
            Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            float tMin = 0f, tMax = float.MaxValue;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float half = Mathf.Abs(size[i]) * 0.5f;
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < -half || o[i] > half) return false;
                    continue;
                }
                float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tMin) { tMin = t1; axis = i; }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            Vector3 n = Vector3.zero;
            // When the origin lies inside the box, no slab raises tMin, so axis stays -1 and the
            // box reports a hit at distance 0 with its normal against the ray, where Unity would
            // report no hit for this collider.
            if (axis >= 0) n[axis] = d[axis] > 0f ? -1f : 1f;
            else n = -d;
            Vector3 worldPoint = t.TransformPoint(o + d * tMin + center);
            Vector3 worldNormal = t.TransformPoint(o + d * tMin + center + n) - worldPoint;
            return MakeHit(ray, (worldPoint - ray.origin).magnitude, worldNormal, out hit);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Vector3 s = transform.lossyScale;
            Vector3 c = transform.TransformPoint(center);
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            float t = SphereCast(ray.origin, ray.direction, c, r);
            return t >= 0f && MakeHit(ray, t, ray.GetPoint(t) - c, out hit);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>The axis of the height: 0 = X, 1 = Y, 2 = Z.</summary>
        public int direction { get; set; } = 1;

        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Vector3 s = transform.lossyScale;
            Vector3 localAxis = Vector3.zero;
            localAxis[direction] = 1f;
            float r = 0f;
            for (int i = 0; i < 3; i++)
                if (i != direction) r = Mathf.Max(r, Mathf.Abs(s[i]));
            r *= radius;
            float half = Mathf.Max(Mathf.Abs(height * s[direction]) * 0.5f - r, 0f);
            Vector3 c = transform.TransformPoint(center);
            Vector3 axis = (transform.rotation * localAxis).normalized;
            Vector3 a = c - axis * half, b = c + axis * half;

            float best = -1f;
            Vector3 o = ray.origin, d = ray.direction;
            foreach (Vector3 end in new[] { a, b })
            {
                float t = SphereCast(o, d, end, r);
                if (t >= 0f && (best < 0f || t < best)) best = t;
            }
            // The side of the cylinder between the two caps.
            Vector3 m = o - a;
            Vector3 dp = d - axis * Vector3.Dot(d, axis), mp = m - axis * Vector3.Dot(m, axis);
            float qa = Vector3.Dot(dp, dp), qb = Vector3.Dot(dp, mp), qc = Vector3.Dot(mp, mp) - r * r;
            if (qc <= 0f)
            {
                float along = Vector3.Dot(m, axis);
                // An origin inside the cylinder part between the caps also gives a hit at distance
                // 0, where Unity would report no hit for this collider.
                if (along >= 0f && along <= 2f * half) best = 0f;
            }
            else if (qa > 1e-12f && qb * qb - qa * qc >= 0f)
            {
                float t = (-qb - Mathf.Sqrt(qb * qb - qa * qc)) / qa;
                float along = Vector3.Dot(m + d * t, axis);
                if (t >= 0f && along >= 0f && along <= 2f * half && (best < 0f || t < best)) best = t;
            }
            if (best < 0f) return false;
            Vector3 p = ray.GetPoint(best);
            float k = Mathf.Clamp(Vector3.Dot(p - a, axis), 0f, 2f * half);
            return MakeHit(ray, best, p - (a + axis * k), out hit);
        }
    }

    /// <summary>A mesh collider; there is no mesh data, so rays never hit it.</summary>
    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
    }

    public class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
    }

    public struct LayerMask
    {
        static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>The built-in layers keep Unity's numbers; a project layer gets the next free user layer (8 on).</summary>
        public static int NameToLayer(string layerName)
        {
            int index = s_Names.IndexOf(layerName);
            if (index >= 0 || string.IsNullOrEmpty(layerName)) return index;
            while (s_Names.Count < 8) s_Names.Add(string.Empty);
            // Unity returns -1 for any name not set up as a layer in the project settings, while
            // this stub registers an unknown name on its first lookup, until all 32 layers are
            // taken.
            if (s_Names.Count >= 32) return -1;
            s_Names.Add(layerName);
            return s_Names.Count - 1;
        }
    }
}
