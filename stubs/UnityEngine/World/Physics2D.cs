// Stand-in for the engine's 2D physics queries: Box/Circle/Polygon colliders in world space, OverlapPoint, bounds, Physics2D.Raycast.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset = Vector2.zero;
        public bool isTrigger;

        /// <summary>The world-space outline (Box, Polygon); null for shapes that are not polygons.</summary>
        internal virtual Vector2[] WorldOutline() => null;

        public virtual Bounds bounds
        {
            get
            {
                return Physics2D.Enclose(WorldOutline(), transform.position.z);
            }
        }

        /// <summary>False while the collider is disabled or its object inactive: the engine's physics then holds no shape for it.</summary>
        public abstract bool OverlapPoint(Vector2 point);

        /// <summary>Distance along the ray to where it enters this collider (0 from inside), or -1 if it misses.</summary>
        internal virtual float Cast(Vector2 origin, Vector2 direction)
        {
            if (OverlapPoint(origin)) return 0f;
            Vector2[] p = WorldOutline();
            float best = -1f;
            for (int i = 0; i < p.Length; i++)
            {
                Vector2 a = p[i], e = p[(i + 1) % p.Length] - a;
                float denom = direction.x * e.y - direction.y * e.x;
                if (Math.Abs(denom) < 1e-9f) continue;
                Vector2 d = a - origin;
                float t = (d.x * e.y - d.y * e.x) / denom, u = (d.x * direction.y - d.y * direction.x) / denom;
                if (t >= 0 && u >= 0 && u <= 1 && (best < 0 || t < best)) best = t;
            }
            return best;
        }

        internal Vector2 World(Vector2 local) => transform.TransformPoint(local + offset);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2[] WorldOutline()
        {
            Vector2 h = size / 2;
            return new[] { World(new Vector2(-h.x, -h.y)), World(new Vector2(h.x, -h.y)), World(h), World(new Vector2(-h.x, h.y)) };
        }

        public override bool OverlapPoint(Vector2 point)
        {
            Vector2 local = (Vector2)transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z)) - offset;
            return isActiveAndEnabled && Math.Abs(local.x) <= size.x / 2 && Math.Abs(local.y) <= size.y / 2;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        private Vector2 Center => World(Vector2.zero);
        private float WorldRadius => radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));

        public override Bounds bounds => new Bounds(new Vector3(Center.x, Center.y, transform.position.z), new Vector3(WorldRadius * 2, WorldRadius * 2, 0));

        public override bool OverlapPoint(Vector2 point) => isActiveAndEnabled && (point - Center).sqrMagnitude <= WorldRadius * WorldRadius;

        internal override float Cast(Vector2 origin, Vector2 direction)
        {
            if (OverlapPoint(origin)) return 0f;
            Vector2 d = origin - Center;
            float b = d.x * direction.x + d.y * direction.y, c = d.sqrMagnitude - WorldRadius * WorldRadius, disc = b * b - c;
            if (disc < 0) return -1f;
            float t = -b - (float)Math.Sqrt(disc);
            return t >= 0 ? t : -1f;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        /// <summary>Local outline; a unit square until set.</summary>
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        internal override Vector2[] WorldOutline() => points.Select(World).ToArray();

        public override bool OverlapPoint(Vector2 point)
        {
            Vector2[] p = WorldOutline();
            bool inside = false;
            for (int i = 0, j = p.Length - 1; i < p.Length; j = i++)
            {
                if ((p[i].y > point.y) != (p[j].y > point.y) &&
                    point.x < (p[j].x - p[i].x) * (point.y - p[i].y) / (p[j].y - p[i].y) + p[i].x)
                {
                    inside = !inside;
                }
            }
            return inside && isActiveAndEnabled;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        /// <summary>Every active, enabled 2D collider of the live scenes.</summary>
        internal static IEnumerable<Collider2D> Live() => Object.FindObjectsOfType<Collider2D>().Where(c => c.isActiveAndEnabled);

        /// <summary>The nearest collider the ray meets within distance; one that holds the origin is met at 0.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            direction = direction.normalized;
            var hit = new RaycastHit2D();
            // No layer mask is applied: colliders on the Ignore Raycast layer count too, whereas
            // Unity's default mask for Physics2D.Raycast leaves them out.
            foreach (Collider2D c in Live())
            {
                float t = c.Cast(origin, direction);
                if (t >= 0 && t <= distance && (hit.collider == null || t < hit.distance))
                {
                    hit = new RaycastHit2D { collider = c, distance = t, point = origin + direction * t };
                }
            }
            return hit;
        }

        internal static Bounds Enclose(IEnumerable<Vector2> points, float z)
        {
            Vector2[] p = points.ToArray();
            float minX = p.Min(v => v.x), maxX = p.Max(v => v.x), minY = p.Min(v => v.y), maxY = p.Max(v => v.y);
            return new Bounds(new Vector3((minX + maxX) / 2, (minY + maxY) / 2, z), new Vector3(maxX - minX, maxY - minY, 0));
        }
    }
}
