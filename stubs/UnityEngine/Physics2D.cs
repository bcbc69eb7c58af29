// Stand-in for Unity's 2D physics: box, circle and polygon colliders placed by their transforms,
// the queries the scripts make over them, and rigidbodies moved by their forces each frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only collider, point and distance are kept: there is no normal or fraction, and no implicit
    /// conversion to bool as Unity's struct has, so a miss is told by a null collider.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal abstract bool contains(Vector2 point);
        internal abstract float distanceTo(Vector2 point);
        // Distance along a unit direction to where the ray enters the shape; 0 from inside, -1 for a miss.
        internal abstract float raycast(Vector2 origin, Vector2 direction, float distance);
        internal abstract bool overlapsBox(Vector2 min, Vector2 max);

        protected Vector2 worldPoint(Vector2 local) { return transform.localToWorldMatrix.MultiplyPoint(local); }
    }

    // A shape made of closed outlines; a point is inside when it is inside an odd number of them.
    public abstract class PolygonShape2D : Collider2D
    {
        internal abstract IEnumerable<Vector2[]> outlines();

        IEnumerable<(Vector2, Vector2)> edges() {
            return outlines().SelectMany(o => o.Select((p, i) => (p, o[(i + 1) % o.Length])));
        }

        internal override bool contains(Vector2 point) {
            bool inside = false;
            foreach (var (a, b) in edges()) {
                if ((a.y > point.y) != (b.y > point.y) && point.x < a.x + (point.y - a.y) / (b.y - a.y) * (b.x - a.x)) {
                    inside = !inside;
                }
            }
            return inside;
        }

        internal override float distanceTo(Vector2 point) {
            if (contains(point)) { return 0; }
            return edges().Min(e => {
                Vector2 edge = e.Item2 - e.Item1;
                float t = Mathf.Clamp01(Vector2.Dot(point - e.Item1, edge) / Mathf.Max(edge.sqrMagnitude, 1e-12f));
                return Vector2.Distance(point, e.Item1 + edge * t);
            });
        }

        internal override float raycast(Vector2 origin, Vector2 direction, float distance) {
            if (contains(origin)) { return 0; }
            float nearest = -1;
            foreach (var (a, b) in edges()) {
                float t = crossing(origin, direction, a, b);
                if (t >= 0 && t <= distance && (nearest < 0 || t < nearest)) { nearest = t; }
            }
            return nearest;
        }

        // Where the ray origin + t * direction crosses the segment ab, or -1.
        static float crossing(Vector2 origin, Vector2 direction, Vector2 a, Vector2 b) {
            Vector2 edge = b - a, toA = a - origin;
            float denominator = direction.x * edge.y - direction.y * edge.x;
            if (Mathf.Abs(denominator) < 1e-9f) { return -1; }
            float t = (toA.x * edge.y - toA.y * edge.x) / denominator;
            float s = (toA.x * direction.y - toA.y * direction.x) / denominator;
            return t >= 0 && s >= 0 && s <= 1 ? t : -1;
        }

        internal override bool overlapsBox(Vector2 min, Vector2 max) {
            Vector2[] box = { min, new Vector2(max.x, min.y), max, new Vector2(min.x, max.y) };
            if (outlines().Any(o => o.Any(p => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y)) || box.Any(contains)) {
                return true;
            }
            return edges().Any(e => Enumerable.Range(0, 4).Any(i => {
                float t = crossing(box[i], box[(i + 1) % 4] - box[i], e.Item1, e.Item2);
                return t >= 0 && t <= 1;
            }));
        }

        public Bounds bounds {
            get {
                Vector2[] points = outlines().SelectMany(o => o).ToArray();
                var min = new Vector2(points.Min(p => p.x), points.Min(p => p.y));
                var max = new Vector2(points.Max(p => p.x), points.Max(p => p.y));
                return new Bounds((min + max) / 2, max - min);
            }
        }
    }

    public class BoxCollider2D : PolygonShape2D
    {
        public Vector2 size = Vector2.one;

        internal override IEnumerable<Vector2[]> outlines() {
            Vector2 half = size / 2;
            yield return new[] {
                worldPoint(offset + half), worldPoint(offset + new Vector2(-half.x, half.y)),
                worldPoint(offset - half), worldPoint(offset + new Vector2(half.x, -half.y))
            };
        }
    }

    public class PolygonCollider2D : PolygonShape2D
    {
        [SerializeField] List<Vector2[]> paths = new List<Vector2[]>();

        /// <summary>
        /// Unity's pathCount can also be set; here it is read-only and grows only through SetPath.
        /// </summary>
        public int pathCount { get { return paths.Count; } }
        public Vector2[] GetPath(int index) { return (Vector2[])paths[index].Clone(); }
        public void SetPath(int index, Vector2[] points) {
            while (paths.Count <= index) { paths.Add(new Vector2[0]); }
            paths[index] = (Vector2[])points.Clone();
        }

        internal override IEnumerable<Vector2[]> outlines() {
            return paths.Where(p => p.Length > 0).Select(p => p.Select(q => worldPoint(offset + q)).ToArray());
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        Vector2 centre { get { return worldPoint(offset); } }
        // Unity scales the radius by the larger of the x and y scales.
        float worldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        public Bounds bounds { get { return new Bounds(centre, Vector3.one * 2 * worldRadius); } }

        internal override bool contains(Vector2 point) { return Vector2.Distance(point, centre) <= worldRadius; }
        internal override float distanceTo(Vector2 point) { return Mathf.Max(0, Vector2.Distance(point, centre) - worldRadius); }

        internal override float raycast(Vector2 origin, Vector2 direction, float distance) {
            if (contains(origin)) { return 0; }
            Vector2 toOrigin = origin - centre;
            float b = Vector2.Dot(toOrigin, direction), c = toOrigin.sqrMagnitude - worldRadius * worldRadius;
            float discriminant = b * b - c;
            if (discriminant < 0) { return -1; }
            float t = -b - Mathf.Sqrt(discriminant);
            return t >= 0 && t <= distance ? t : -1;
        }

        internal override bool overlapsBox(Vector2 min, Vector2 max) {
            Vector2 c = centre;
            var nearest = new Vector2(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y));
            return Vector2.Distance(nearest, c) <= worldRadius;
        }
    }

    public static class Physics2D
    {
        static IEnumerable<Collider2D> colliders(int layerMask) {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        // The nearest collider along the ray.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) {
            var hit = new RaycastHit2D();
            Vector2 unit = direction.normalized;
            foreach (Collider2D c in colliders(layerMask)) {
                float t = c.raycast(origin, unit, distance);
                if (t >= 0 && (hit.collider == null || t < hit.distance)) {
                    hit = new RaycastHit2D { collider = c, point = origin + unit * t, distance = t };
                }
            }
            return hit;
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) {
            return Raycast(start, end - start, Vector2.Distance(start, end), layerMask);
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) {
            return colliders(layerMask).FirstOrDefault(c => c.distanceTo(point) <= radius);
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask) {
            return colliders(layerMask).FirstOrDefault(c => c.contains(point));
        }

        // As the scripts cast it, unturned and over distance 0: every collider overlapping the box.
        public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask) {
            Vector2 min = origin - size / 2, max = origin + size / 2;
            return colliders(layerMask).Where(c => c.overlapsBox(min, max))
                .Select(c => new RaycastHit2D { collider = c, point = origin }).ToArray();
        }
    }

    public class Rigidbody2D : Component
    {
        public float mass = 1;
        public float drag = 0;
        public Vector2 velocity;
        public float angularVelocity;
        Vector2 force;
        float rotationValue;

        // Position and rotation are the transform's.
        public Vector2 position {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }
        // Degrees about z, read back as they were set while the transform still holds them.
        public float rotation {
            get {
                float z = transform.rotation.eulerAngles.z;
                return Mathf.Abs(Mathf.DeltaAngle(z, rotationValue)) < 0.01f ? rotationValue : z;
            }
            set {
                rotationValue = value;
                transform.rotation = Quaternion.Euler(0, 0, value);
            }
        }

        public void AddForce(Vector2 f) { force += f; }
        /// <summary>
        /// The body is moved at once; Unity applies MovePosition during the next physics step.
        /// </summary>
        public void MovePosition(Vector2 target) { position = target; }

        // One frame: the forces change the velocity by force / mass, drag slows it, the body moves.
        internal void step(float deltaTime) {
            // No gravity is added and no collision is resolved here, so bodies pass through
            // colliders; a Unity dynamic body falls under its default gravityScale of 1 and
            // collides.
            velocity += force / mass * deltaTime;
            force = Vector2.zero;
            velocity *= 1 / (1 + drag * deltaTime);
            position += velocity * deltaTime;
            if (angularVelocity != 0) { rotation += angularVelocity * deltaTime; }
        }
    }
}
