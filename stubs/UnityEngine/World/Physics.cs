// Stand-in for the engine's 3D physics queries (Collider, BoxCollider, Physics.Raycast against bounds) and the OnMouseDown message.
using System;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Behaviour
    {
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>The world-space box enclosing the eight transformed corners.</summary>
        public override Bounds bounds
        {
            // Computed even while the collider is disabled or its object inactive, whereas Unity
            // returns an empty box in that case.
            get
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                    Vector3 w = transform.TransformPoint(center + Vector3.Scale(corner, size));
                    min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
                    max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
                }
                return new Bounds((min + max) / 2, max - min);
            }
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        /// <summary>The nearest active, enabled collider whose bounds the ray enters within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = new RaycastHit();
            // Unlike Unity, each collider is tested against its axis-aligned world bounds and not
            // its shape, so a rotated box is hit anywhere in its larger enclosing box. A collider
            // holding the origin is hit at 0, which Unity does not report, and no layer filter is
            // applied.
            foreach (Collider c in Object.FindObjectsOfType<Collider>().Where(c => c.isActiveAndEnabled))
            {
                float t = Enter(ray, c.bounds);
                if (t >= 0 && t <= maxDistance && (hitInfo.collider == null || t < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { collider = c, distance = t, point = ray.GetPoint(t) };
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>Slab test: distance at which the ray enters the box (0 from inside), or -1.</summary>
        internal static float Enter(Ray ray, Bounds b)
        {
            float near = 0f, far = float.PositiveInfinity;
            Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-9f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i]) return -1f;
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return -1f;
            }
            return near;
        }
    }

    /// <summary>Sends OnMouseDown to the scripts of the nearest collider under the pointer, seen through Camera.main.</summary>
    internal static class MouseMessages
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Host.PreUpdate(10, Dispatch);

        private static void Dispatch()
        {
            if (!Input.GetMouseButtonDown(0)) return;
            Camera camera = Camera.main;
            if (camera == null) return;
            Ray ray = camera.ScreenPointToRay(Input.mousePosition);
            Component target = null;
            float best = float.PositiveInfinity;
            foreach (Collider2D c in Physics2D.Live())
            {
                // A 2D collider lies in the plane of its transform's z.
                float t = Math.Abs(ray.direction.z) < 1e-9f ? -1f : (c.transform.position.z - ray.origin.z) / ray.direction.z;
                if (t >= 0 && t < best && c.OverlapPoint(ray.GetPoint(t)))
                {
                    best = t;
                    target = c;
                }
            }
            Physics.Raycast(ray, out RaycastHit hit);
            if (hit.collider != null && hit.distance < best) target = hit.collider;
            if (target == null) return;
            foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
            {
                Host.Send(script, "OnMouseDown");
            }
        }
    }
}
