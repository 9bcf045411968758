// Stand-in for Unity's 2D physics: not the real engine. Layers, colliders, a downward circle cast
// against edge colliders, enter callbacks for overlapping colliders, and the contact that keeps a
// solid body on a solid edge.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>
        /// Only Default is named, at layer 0. Unity also names built-in layers such as
        /// TransparentFX, Ignore Raycast, Water and UI, for which NameToLayer gives -1 here.
        /// </summary>
        internal static string[] names = { "Default" };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < names.Length ? names[layer] : "";
        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | 1 << l);
    }

    /// <summary>
    /// No body is simulated: there is no velocity, mass or gravity, unlike Unity. Here a
    /// Rigidbody2D only marks which capsules are lifted onto edges and which pairs may raise enter
    /// callbacks.
    /// </summary>
    public class Rigidbody2D : Component { }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        internal bool live => enabled && gameObject.activeInHierarchy;
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public Vector2 offset { get; set; }
        internal Vector2 center => (Vector2)transform.position + Vector2.Scale(offset, transform.localScale);
        internal Vector2 half => Vector2.Scale(size, transform.localScale) * 0.5f;
    }

    public class EdgeCollider2D : Collider2D
    {
        Vector2[] localPoints = new Vector2[0];
        /// <summary>Copied on get and on set, as Unity does.</summary>
        public Vector2[] points { get => (Vector2[])localPoints.Clone(); set => localPoints = (Vector2[])value.Clone(); }

        internal IEnumerable<(Vector2 a, Vector2 b)> Segments()
        {
            for (int i = 1; i < localPoints.Length; i++)
                yield return (transform.TransformPoint(localPoints[i - 1]), transform.TransformPoint(localPoints[i]));
        }

        /// <summary>The edge's height at x, or null where it does not reach.</summary>
        internal float? HeightAt(float x)
        {
            float? best = null;
            foreach (var (a, b) in Segments())
            {
                if (x < Math.Min(a.x, b.x) || x > Math.Max(a.x, b.x)) continue;
                float y = a.x == b.x ? Math.Max(a.y, b.y) : a.y + (b.y - a.y) * (x - a.x) / (b.x - a.x);
                if (best == null || y > best) best = y;
            }
            return best;
        }
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; internal set; }
        public Collider2D collider { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) ignored.Add(key); else ignored.Remove(key);
        }

        static bool Collide(Collider2D a, Collider2D b) =>
            !ignored.Contains((Math.Min(a.gameObject.layer, b.gameObject.layer), Math.Max(a.gameObject.layer, b.gameObject.layer)));

        /// <summary>Only downward casts: the first edge in the mask that the circle meets; one already inside it is met at once.</summary>
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            float nearest = float.MaxValue;
            foreach (var edge in Colliders().OfType<EdgeCollider2D>())
            {
                // The direction is never read, and only edge colliders are tested. Unity casts
                // along any direction against every kind of collider.
                if ((layerMask & 1 << edge.gameObject.layer) == 0 || !(edge.HeightAt(origin.x) is float y) || y > origin.y + radius) continue;
                float travel = Math.Max(0, origin.y - radius - y);
                if (travel <= distance && travel < nearest)
                {
                    nearest = travel;
                    hit = new RaycastHit2D { point = new Vector2(origin.x, y), collider = edge };
                }
            }
            return hit;
        }

        static List<Collider2D> Colliders() => Host.Live<Collider2D>().Where(c => c.enabled).ToList();

        /// <summary>Lifts sunk bodies back onto edges, then reports each pair's first overlap.</summary>
        internal static void Step()
        {
            var colliders = Colliders();
            var edges = colliders.OfType<EdgeCollider2D>().Where(e => !e.isTrigger).ToList();
            foreach (var body in colliders.OfType<CapsuleCollider2D>())
            {
                if (body.isTrigger || body.GetComponent<Rigidbody2D>() == null) continue;
                foreach (var edge in edges)
                {
                    float bottom = body.center.y - body.half.y;
                    if (Collide(body, edge) && edge.HeightAt(body.center.x) is float y && y > bottom && y - bottom < body.half.y * 2)
                        body.transform.position += Vector3.up * (y - bottom);
                }
            }
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || !a.live || !b.live || !Collide(a, b) || !Overlap(a, b)) continue;
                    if (a.GetComponent<Rigidbody2D>() == null && b.GetComponent<Rigidbody2D>() == null) continue;
                    now.Add((a, b));
                    // Only the first frame of an overlap raises a callback. Unity also sends Stay
                    // messages while the overlap lasts and Exit messages when it ends.
                    if (touching.Contains((a, b))) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    foreach (var (self, other) in new[] { (a, b), (b, a) })
                        foreach (var m in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
                            if (trigger) Host.Message(m, "OnTriggerEnter2D", other);
                            else Host.Message(m, "OnCollisionEnter2D", new Collision2D { collider = other });
                }
            touching = now;
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is EdgeCollider2D && b is EdgeCollider2D) return false;
            if (a is EdgeCollider2D) (a, b) = (b, a);
            // Capsules are treated as boxes of their size, without Unity's rounded ends.
            var box = (CapsuleCollider2D)a;
            Vector2 c = box.center, h = box.half;
            if (b is CapsuleCollider2D other)
                return Math.Abs(c.x - other.center.x) <= h.x + other.half.x && Math.Abs(c.y - other.center.y) <= h.y + other.half.y;
            foreach (var (p, q) in ((EdgeCollider2D)b).Segments())
            {
                if (Math.Max(p.x, q.x) < c.x - h.x || Math.Min(p.x, q.x) > c.x + h.x) continue;
                float x0 = Math.Max(Math.Min(p.x, q.x), c.x - h.x), x1 = Math.Min(Math.Max(p.x, q.x), c.x + h.x);
                float y0 = p.x == q.x ? Math.Min(p.y, q.y) : p.y + (q.y - p.y) * (x0 - p.x) / (q.x - p.x);
                float y1 = p.x == q.x ? Math.Max(p.y, q.y) : p.y + (q.y - p.y) * (x1 - p.x) / (q.x - p.x);
                if (Math.Max(y0, y1) >= c.y - h.y && Math.Min(y0, y1) <= c.y + h.y) return true;
            }
            return false;
        }
    }
}
