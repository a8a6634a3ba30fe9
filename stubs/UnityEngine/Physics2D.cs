// Stand-in for the Unity engine, written for this project so that the game's scripts build and
// run without Unity: 2D colliders, overlap and ray queries, trigger enter/exit messages, and one
// collision response: each physics step pushes a Rigidbody2D's solid circle out of the solid
// colliders of objects without a Rigidbody2D, the shortest way out. Bodies do not push each other.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Tilemaps;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        /// <summary>
        /// The centre adds the offset to the position and ignores the transform's rotation and
        /// scale, and the radius and size below are used unscaled; in Unity, colliders turn and
        /// scale with their object.
        /// </summary>
        internal Vector2 Center => (Vector2)transform.position + offset;
        internal abstract bool Contains(Vector2 p);
        internal abstract bool Touches(Vector2 center, float radius);
        internal abstract bool TouchesBox(Vector2 min, Vector2 max);
        internal abstract (Vector2 min, Vector2 max) Bounds { get; }

        internal bool Overlaps(Collider2D other)
        {
            if (other is CircleCollider2D c) return Touches(c.Center, c.radius);
            if (other is TilemapCollider2D) return this is TilemapCollider2D ? false : other.Overlaps(this);
            var (min, max) = other.Bounds;
            return TouchesBox(min, max);
        }

        /// <summary>The distance along a ray to where it first meets this collider, or -1.</summary>
        internal virtual float Entry(Vector2 origin, Vector2 direction, float distance)
        {
            var (min, max) = Bounds;
            float near = 0, far = distance;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? direction.x : direction.y;
                float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                if (Math.Abs(d) < 1e-6f) { if (o < lo || o > hi) return -1; continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far ? near : -1;
        }

        /// <summary>The shortest move that takes a circle out of this collider, zero when they do not meet.</summary>
        internal virtual Vector2 PushOut(Vector2 center, float r, Func<Vector2, bool> solid)
        {
            var (min, max) = Bounds;
            return BoxCollider2D.PushOutOfBox(center, r, min, max, solid);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override bool Contains(Vector2 p) => Vector2.Distance(p, Center) <= radius;
        internal override bool Touches(Vector2 center, float r) => Vector2.Distance(center, Center) <= r + radius;
        internal override bool TouchesBox(Vector2 min, Vector2 max) => BoxCollider2D.CircleMeetsBox(Center, radius, min, max);
        internal override (Vector2, Vector2) Bounds => (Center - Vector2.one * radius, Center + Vector2.one * radius);
        internal override float Entry(Vector2 origin, Vector2 direction, float distance)
        {
            Vector2 toCenter = Center - origin;
            if (toCenter.magnitude <= radius) return 0;
            float along = toCenter.x * direction.x + toCenter.y * direction.y;
            float miss = toCenter.magnitude * toCenter.magnitude - along * along;
            if (along < 0 || miss > radius * radius) return -1;
            float d = along - (float)Math.Sqrt(radius * radius - miss);
            return d <= distance ? d : -1;
        }
        internal override Vector2 PushOut(Vector2 center, float r, Func<Vector2, bool> solid)
        {
            Vector2 away = center - Center;
            float depth = radius + r - away.magnitude;
            return depth <= 0 ? Vector2.zero : (away == Vector2.zero ? Vector2.up : away.normalized) * depth;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override (Vector2, Vector2) Bounds => (Center - size / 2, Center + size / 2);
        internal override bool Contains(Vector2 p)
        {
            var (min, max) = Bounds;
            return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;
        }
        internal override bool Touches(Vector2 center, float r)
        {
            var (min, max) = Bounds;
            return CircleMeetsBox(center, r, min, max);
        }
        internal override bool TouchesBox(Vector2 min, Vector2 max)
        {
            var (a, b) = Bounds;
            return a.x <= max.x && b.x >= min.x && a.y <= max.y && b.y >= min.y;
        }
        internal static bool CircleMeetsBox(Vector2 c, float r, Vector2 min, Vector2 max)
        {
            Vector2 nearest = new Vector2(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y));
            return Vector2.Distance(nearest, c) <= r;
        }
        /// <summary>
        /// A circle whose centre is outside the box leaves it away from the nearest point; one whose
        /// centre is inside leaves by the nearest side that does not open onto another solid point.
        /// </summary>
        internal static Vector2 PushOutOfBox(Vector2 c, float r, Vector2 min, Vector2 max, Func<Vector2, bool> solid)
        {
            Vector2 away = c - new Vector2(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y));
            if (away != Vector2.zero) return away.magnitude < r ? away.normalized * (r - away.magnitude) : Vector2.zero;
            var exits = new[]
            {
                (move: new Vector2(min.x - r - c.x, 0), beyond: new Vector2(min.x - 0.5f, c.y)),
                (move: new Vector2(max.x + r - c.x, 0), beyond: new Vector2(max.x + 0.5f, c.y)),
                (move: new Vector2(0, min.y - r - c.y), beyond: new Vector2(c.x, min.y - 0.5f)),
                (move: new Vector2(0, max.y + r - c.y), beyond: new Vector2(c.x, max.y + 0.5f)),
            }.OrderBy(e => e.move.magnitude).ToList();
            foreach (var exit in exits)
                if (!solid(exit.beyond)) return exit.move;
            return exits[0].move;
        }
    }

    /// <summary>Every tile of the Tilemap on the same object is a unit box.</summary>
    public class TilemapCollider2D : Collider2D
    {
        private Tilemap Map => GetComponent<Tilemap>();
        internal override (Vector2, Vector2) Bounds => (Vector2.zero, Vector2.zero);
        internal override bool Contains(Vector2 p) => Map != null && Map.HasTile(Map.WorldToCell(p));
        internal override bool Touches(Vector2 center, float r) =>
            TouchesBox(center - Vector2.one * r, center + Vector2.one * r, cell => CircleMeetsCell(center, r, cell));
        internal override bool TouchesBox(Vector2 min, Vector2 max) => TouchesBox(min, max, cell => true);
        internal override Vector2 PushOut(Vector2 center, float r, Func<Vector2, bool> solid)
        {
            Vector2 moved = center;
            TouchesBox(center - Vector2.one * r, center + Vector2.one * r, cell =>
            {
                Vector2 min = (Vector2)Map.CellToWorld(cell);
                moved += BoxCollider2D.PushOutOfBox(moved, r, min, min + Vector2.one, solid);
                return false;
            });
            return moved - center;
        }
        /// <summary>
        /// Walks the ray in steps of 0.05, so the distance it gives is a multiple of 0.05 and a
        /// tile corner thinner than one step can be missed; Unity computes the exact entry point.
        /// </summary>
        internal override float Entry(Vector2 origin, Vector2 direction, float distance)
        {
            for (float d = 0; d <= distance; d += 0.05f)
                if (Contains(origin + direction * d)) return d;
            return -1;
        }
        private bool TouchesBox(Vector2 min, Vector2 max, Func<Vector3Int, bool> test)
        {
            Tilemap map = Map;
            if (map == null || map.Count == 0) return false;
            Vector3 origin = map.transform.position;
            int x0 = Mathf.FloorToInt(min.x - origin.x), x1 = Mathf.FloorToInt(max.x - origin.x);
            int y0 = Mathf.FloorToInt(min.y - origin.y), y1 = Mathf.FloorToInt(max.y - origin.y);
            if ((long)(x1 - x0 + 1) * (y1 - y0 + 1) > map.Count)
                return map.Cells.Any(c => c.x >= x0 && c.x <= x1 && c.y >= y0 && c.y <= y1 && test(c));
            for (int x = x0; x <= x1; x++)
                for (int y = y0; y <= y1; y++)
                {
                    Vector3Int cell = new Vector3Int(x, y, 0);
                    if (map.HasTile(cell) && test(cell)) return true;
                }
            return false;
        }
        private bool CircleMeetsCell(Vector2 c, float r, Vector3Int cell)
        {
            Vector2 min = (Vector2)Map.CellToWorld(cell);
            return BoxCollider2D.CircleMeetsBox(c, r, min, min + Vector2.one);
        }
    }



    /// <summary>
    /// Has no members in this stub, so nothing here gives a body velocity, gravity or forces; it
    /// only marks which objects Separate pushes and which count as walls. In Unity, Rigidbody2D
    /// moves the object.
    /// </summary>
    public class Rigidbody2D : Component { }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Forget() => touching.Clear();

        private static IEnumerable<Collider2D> Query(int layerMask) =>
            Engine.LiveColliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0);

        /// <summary>
        /// The default mask of -1 takes in every layer; Unity's overlap and ray queries default to
        /// DefaultRaycastLayers, which leaves out the Ignore Raycast layer.
        /// </summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1) =>
            Query(layerMask).Where(c => c.Touches(point, radius)).ToArray();
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -1) =>
            OverlapCircleAll(point, radius, layerMask).FirstOrDefault();
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = -1) =>
            Query(layerMask).Where(c => c.Contains(point)).ToArray();
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = -1) =>
            OverlapPointAll(point, layerMask).FirstOrDefault();

        /// <summary>
        /// A ray given no distance stops after 100 units here; in Unity the default distance is
        /// infinite.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = 100f, int layerMask = -1)
        {
            RaycastHit2D best = default;
            float nearest = float.MaxValue;
            foreach (Collider2D c in Query(layerMask).OrderBy(c => c is TilemapCollider2D))
            {
                float d = c.Entry(origin, direction.normalized, Math.Min(distance, nearest));
                if (d >= 0 && d < nearest)
                {
                    nearest = d;
                    best = new RaycastHit2D { collider = c, distance = d, point = origin + direction.normalized * d };
                }
            }
            return best;
        }

        /// <summary>After FixedUpdate: pairs with a trigger that start or stop overlapping get their messages.</summary>
        internal static void Step()
        {
            List<Collider2D> live = Engine.LiveColliders().ToList();
            Separate(live);
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    // A pair with a trigger gets messages here whether or not either object has a
                    // Rigidbody2D, while Unity sends trigger messages only when one of them has
                    // one. Step sends only enter and exit messages, never OnTriggerStay2D or
                    // collision messages.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.Overlaps(b)) now.Add((a, b));
                }
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToList())
            {
                Engine.SendTrigger(a.gameObject, "OnTriggerEnter2D", b);
                Engine.SendTrigger(b.gameObject, "OnTriggerEnter2D", a);
            }
            foreach (var (a, b) in touching.Where(p => !now.Contains(p)).ToList())
            {
                if (Object.Dead(a) || Object.Dead(b) || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) continue;
                Engine.SendTrigger(a.gameObject, "OnTriggerExit2D", b);
                Engine.SendTrigger(b.gameObject, "OnTriggerExit2D", a);
            }
            touching = now;
        }

        /// <summary>Pushes each body's solid circle out of the solid colliders of objects without a Rigidbody2D.</summary>
        private static void Separate(List<Collider2D> live)
        {
            List<Collider2D> walls = live.Where(c => !c.isTrigger && c.GetComponent<Rigidbody2D>() == null).ToList();
            Func<Vector2, bool> solid = p => walls.Any(w => w.Contains(p));
            // Only bodies with a solid CircleCollider2D are moved, so a box on a Rigidbody2D
            // passes through walls, whereas Unity resolves contacts for every collider shape.
            foreach (CircleCollider2D body in live.OfType<CircleCollider2D>().Where(c => !c.isTrigger && c.GetComponent<Rigidbody2D>() != null))
                for (int pass = 0; pass < 4; pass++)
                {
                    Vector2 push = Vector2.zero;
                    foreach (Collider2D wall in walls) push += wall.PushOut(body.Center + push, body.radius, solid);
                    if (push == Vector2.zero) break;
                    body.transform.position += (Vector3)push;
                }
        }
    }
}
