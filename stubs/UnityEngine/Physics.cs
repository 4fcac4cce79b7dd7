// Stand-in for the Unity engine's colliders and 2D ray casts. Nothing is simulated: a collider is a shape
// at its Transform, and Physics2D.Raycast/RaycastAll find the enabled 2D colliders of active objects that
// the ray touches, so nothing is hit unless colliders are there.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 center { get; set; }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        /// <summary>Local half extents of the shape, before the Transform's scale.</summary>
        internal virtual Vector2 LocalExtents { get { return Vector2.zero; } }

        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector2 e = LocalExtents;
                Vector3 center = transform.TransformPoint(new Vector3(offset.x, offset.y, 0f));
                return new Bounds(center, new Vector3(Mathf.Abs(e.x * scale.x) * 2f, Mathf.Abs(e.y * scale.y) * 2f, 0f));
            }
        }

        /// <summary>Whether the world point lies inside the shape.</summary>
        public virtual bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 LocalExtents { get { return size * 0.5f; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override Vector2 LocalExtents { get { return new Vector2(radius, radius); } }
        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 center = transform.TransformPoint(new Vector3(offset.x, offset.y, 0f));
            float r = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            return (point - new Vector2(center.x, center.y)).sqrMagnitude <= r * r;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        const float k_Step = 0.01f;

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, Mathf.Infinity); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return RaycastAll(origin, direction, distance).FirstOrDefault(); }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) { return RaycastAll(origin, direction, Mathf.Infinity); }

        /// <summary>Every enabled 2D collider that the ray touches, nearest first. A zero direction tests the origin point alone.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
        {
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c.OverlapPoint(origin)) { hits.Add(new RaycastHit2D { collider = c, point = origin, distance = 0f }); continue; }
                if (direction == Vector2.zero) continue;
                Vector2 dir = direction.normalized;
                Bounds b = c.bounds;
                float reach = Mathf.Min(distance, (new Vector2(b.center.x, b.center.y) - origin).magnitude + b.extents.magnitude);
                for (float d = k_Step; d <= reach; d += k_Step)
                    if (c.OverlapPoint(origin + dir * d)) { hits.Add(new RaycastHit2D { collider = c, point = origin + dir * d, distance = d }); break; }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }
}
