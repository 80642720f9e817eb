// Stand-in for Unity's 2D physics (Physics2D, Rigidbody2D, the Collider2D shapes, Collision2D, RaycastHit2D, LayerMask,
// the effectors). Shapes are axis-aligned boxes in world space (the offset follows the transform, the size only its
// lossy scale); bodies move in each fixed step; overlaps send the trigger and collision messages and push dynamic
// bodies out; a body pressed on a floor is slowed by friction (0.4); a surface effector drives the bodies on its collider
// along it (without friction, unless useFriction). No joints, bounciness or rotation of shapes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
            null, null, null, null, null, null, null, null };
        int mask;
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };

        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) m |= 1 << layer;
            }
            return m;
        }
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);

        internal static void Define(int layer, string name)
        {
            if (layer < 0 || layer > 31) throw new ArgumentOutOfRangeException(nameof(layer), "A layer is 0 to 31.");
            int old = NameToLayer(name);
            if (old >= 0) names[old] = null;
            names[layer] = string.IsNullOrEmpty(name) ? null : name;
        }
    }

    public static partial class EngineHost
    {
        /// <summary>Names a layer, as the project's tag manager does (for LayerMask.GetMask / NameToLayer).</summary>
        public static void DefineLayer(int layer, string name) => LayerMask.Define(layer, name);
    }

    /// <summary>An axis-aligned box in world space.</summary>
    struct Box2
    {
        public float x0, y0, x1, y1;
        public Box2(float x0, float y0, float x1, float y1) { this.x0 = x0; this.y0 = y0; this.x1 = x1; this.y1 = y1; }
        public Vector2 center => new Vector2((x0 + x1) * 0.5f, (y0 + y1) * 0.5f);
        public float OverlapX(Box2 o) => Math.Min(x1, o.x1) - Math.Max(x0, o.x0);
        public float OverlapY(Box2 o) => Math.Min(y1, o.y1) - Math.Max(y0, o.y0);
        public Vector2 Closest(Vector2 p) => new Vector2(Mathf.Clamp(p.x, x0, x1), Mathf.Clamp(p.y, y0, y1));
    }

    // ---- bodies ----
    public sealed class Rigidbody2D : Component
    {
        float massValue = 1f;
        float lastAngle;
        [NonSerialized] Vector2 force;
        [NonSerialized] float torque;
        [NonSerialized] Vector2? movePosition;
        [NonSerialized] float? moveRotation;
        [NonSerialized] internal Vector2 stepVelocity;
        [NonSerialized] internal bool registered;

        public Vector2 velocity { get; set; }
        /// <summary>Degrees per second.</summary>
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }
        public float mass { get => massValue; set => massValue = Mathf.Clamp(value, 0.0001f, 1000000f); }

        public Vector2 position
        {
            get => transform.position;
            set { Vector3 p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); }
        }
        /// <summary>The z angle in degrees, continuous (not wrapped to 0..360) as long as the body turns it.</summary>
        public float rotation
        {
            get
            {
                float z = transform.eulerAngles.z;
                return lastAngle = z + 360f * Mathf.Round((lastAngle - z) / 360f);
            }
            set
            {
                lastAngle = value;
                Vector3 e = transform.eulerAngles;
                transform.eulerAngles = new Vector3(e.x, e.y, value);
            }
        }

        public void MovePosition(Vector2 position) => movePosition = position;
        public void MoveRotation(float angle) => moveRotation = angle;
        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (isKinematic) return;
            if (mode == ForceMode2D.Force) this.force += force;
            else velocity += force / mass;
        }
        /// <summary>
        /// The position is ignored, so a force applied off the centre adds no torque here. Unity
        /// also turns the body by the torque that force has about its centre of mass.
        /// </summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force) => AddForce(force, mode);
        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic || freezeRotation) return;
            if (mode == ForceMode2D.Force) this.torque += torque;
            else angularVelocity += torque / Inertia() * Mathf.Rad2Deg;
        }

        /// <summary>The moment of inertia of a box that holds the body's colliders.</summary>
        float Inertia()
        {
            // Unity takes the inertia from the attached colliders' real shapes. Here the body
            // counts as one solid box of its mass spanning all its collider boxes. For example,
            // mass 1 over a 1 by 1 box gives (1 + 1) / 12 ≈ 0.167.
            var boxes = Physics2D.LiveColliders().Where(c => c.attachedRigidbody == this).Select(c => c.WorldBox()).ToArray();
            float w = boxes.Length == 0 ? 0f : boxes.Max(b => b.x1) - boxes.Min(b => b.x0);
            float h = boxes.Length == 0 ? 0f : boxes.Max(b => b.y1) - boxes.Min(b => b.y0);
            float i = mass * (w * w + h * h) / 12f;
            return i > 1e-6f ? i : mass / 6f;
        }

        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                // No drag is applied, so velocity and angularVelocity change only by gravity,
                // forces, contacts and effectors. Unity also damps them each step by the body's
                // linear and angular drag.
                velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
                if (!freezeRotation && torque != 0f) angularVelocity += torque / Inertia() * Mathf.Rad2Deg * dt;
            }
            force = Vector2.zero;
            torque = 0f;
            stepVelocity = movePosition.HasValue ? (movePosition.Value - position) / dt : velocity;
            if (movePosition.HasValue) position = movePosition.Value;
            else if (velocity.sqrMagnitude > 0f) position += velocity * dt;
            movePosition = null;
            if (moveRotation.HasValue) rotation = moveRotation.Value;
            else if (!freezeRotation && angularVelocity != 0f)
            {
                float before = rotation;
                transform.Rotate(Vector3.forward, angularVelocity * dt, Space.World);
                lastAngle = before + angularVelocity * dt;
            }
            moveRotation = null;
        }

        internal override void Activate() { base.Activate(); Physics2D.Add(this); }
        internal override void Deactivate() { base.Deactivate(); Physics2D.Remove(this); }
        internal override void Destroyed() { base.Destroyed(); Physics2D.Remove(this); }
    }

    // ---- colliders ----
    public class Collider2D : Behaviour
    {
        [NonSerialized] internal bool registered;
        [NonSerialized] internal Rigidbody2D stepBody;

        public bool isTrigger { get; set; }
        public bool usedByEffector { get; set; }
        public Vector2 offset { get; set; }

        /// <summary>The nearest Rigidbody2D on this object or its parents.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }
        public bool IsTouchingLayers(int layerMask = Physics2D.AllLayers) =>
            Physics2D.Touching(this, o => (layerMask & (1 << o.gameObject.layer)) != 0);

        // The shape: its centre in local space and its world size for the given absolute lossy scale.
        internal virtual Vector2 LocalCenter => offset;
        internal virtual Vector2 WorldSize(Vector2 scale) => Vector2.zero;
        internal static Vector2 PointsCenter(Vector2[] p) => p.Length == 0 ? Vector2.zero : (p.Aggregate(Vector2.Min) + p.Aggregate(Vector2.Max)) * 0.5f;
        internal static Vector2 PointsSize(Vector2[] p, Vector2 scale) =>
            p.Length == 0 ? Vector2.zero : Vector2.Scale(p.Aggregate(Vector2.Max) - p.Aggregate(Vector2.Min), scale);

        internal Box2 WorldBox()
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Vector2 c = t.TransformPoint(LocalCenter);
            Vector2 e = WorldSize(new Vector2(Math.Abs(s.x), Math.Abs(s.y))) * 0.5f;
            return new Box2(c.x - e.x, c.y - e.y, c.x + e.x, c.y + e.y);
        }

        internal override void OnEngineEnable() { base.OnEngineEnable(); Physics2D.Add(this); }
        internal override void OnEngineDisable() { base.OnEngineDisable(); Physics2D.Remove(this); }
        internal override void Destroyed() { base.Destroyed(); Physics2D.Remove(this, true); }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 WorldSize(Vector2 scale) => Vector2.Scale(size, scale);
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override Vector2 WorldSize(Vector2 scale) => Vector2.one * (2f * radius * Math.Max(scale.x, scale.y));
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        // Unity's default shape: a pentagon.
        Vector2[] pointList = Enumerable.Range(0, 5)
            .Select(i => new Vector2(-0.5f * Mathf.Sin(i * 72f * Mathf.Deg2Rad), 0.5f * Mathf.Cos(i * 72f * Mathf.Deg2Rad))).ToArray();
        public Vector2[] points { get => (Vector2[])pointList.Clone(); set => pointList = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        internal override Vector2 LocalCenter => offset + PointsCenter(pointList);
        internal override Vector2 WorldSize(Vector2 scale) => PointsSize(pointList, scale);
    }

    public sealed class EdgeCollider2D : Collider2D
    {
        /// <summary>
        /// No points property sets this list, so an edge is always the default unit segment here, a
        /// box of zero height. Unity lets the points be assigned.
        /// </summary>
        Vector2[] pointList = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
        internal override Vector2 LocalCenter => offset + PointsCenter(pointList);
        internal override Vector2 WorldSize(Vector2 scale) => PointsSize(pointList, scale);
    }

    // ---- effectors ----
    public sealed class AreaEffector2D : Behaviour { }
    /// <summary>Each fixed step, a dynamic body resting on (or under) a collider of this object that is usedByEffector has
    /// its velocity along the surface (x) moved toward speed by forceScale; the surface rubs only with useFriction.</summary>
    public sealed class SurfaceEffector2D : Behaviour
    {
        public float speed { get; set; }
        public float forceScale { get; set; } = 0.1f;
        public bool useFriction { get; set; }
    }

    // ---- results ----
    public struct ContactPoint2D
    {
        internal ContactPoint2D(Vector2 point, Vector2 normal, Collider2D collider, Collider2D otherCollider)
        {
            this.point = point; this.normal = normal; this.collider = collider; this.otherCollider = otherCollider;
        }
        public Vector2 point { get; }
        /// <summary>Points away from the other collider, toward the one receiving the message.</summary>
        public Vector2 normal { get; }
        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D collider, Collider2D otherCollider, Rigidbody2D rigidbody, Rigidbody2D otherRigidbody,
            ContactPoint2D[] contacts, Vector2 relativeVelocity)
        {
            this.collider = collider; this.otherCollider = otherCollider;
            this.rigidbody = rigidbody; this.otherRigidbody = otherRigidbody;
            this.contacts = contacts; this.relativeVelocity = relativeVelocity;
        }
        /// <summary>The other collider.</summary>
        public Collider2D collider { get; }
        /// <summary>The collider receiving the message.</summary>
        public Collider2D otherCollider { get; }
        public Rigidbody2D rigidbody { get; }
        public Rigidbody2D otherRigidbody { get; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
        public ContactPoint2D[] contacts { get; }
        public Vector2 relativeVelocity { get; }
    }

    public struct RaycastHit2D
    {
        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance, float fraction)
        {
            this.collider = collider; this.point = point; this.normal = normal; this.distance = distance; this.fraction = fraction;
        }
        public Collider2D collider { get; }
        public Vector2 point { get; }
        public Vector2 normal { get; }
        public float distance { get; }
        public float fraction { get; }
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform
        {
            get
            {
                Rigidbody2D body = rigidbody;
                return body != null ? body.transform : collider != null ? collider.transform : null;
            }
        }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    // ---- the world ----
    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;
        const float ContactSlop = 0.001f;   // boxes this close count as touching, so a body resting on another stays in contact
        const int Iterations = 4;
        static readonly Vector2 defaultGravity = new Vector2(0f, -9.81f);
        static readonly string[,] messages =
        {
            { "OnTriggerEnter2D", "OnTriggerStay2D", "OnTriggerExit2D" },
            { "OnCollisionEnter2D", "OnCollisionStay2D", "OnCollisionExit2D" },
        };

        sealed class Contact
        {
            public Collider2D a, b;
            public Rigidbody2D bodyA, bodyB;
            public bool trigger;
            public Vector2 point, normal;   // normal from b toward a
        }

        static readonly List<Collider2D> colliders = new List<Collider2D>();
        static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
        static readonly Dictionary<(Collider2D, Collider2D), Contact> contacts = new Dictionary<(Collider2D, Collider2D), Contact>();

        public static Vector2 gravity { get; set; } = defaultGravity;

        static Physics2D()
        {
            EngineHost.FixedStep += Step;
            EngineHost.ResetHooks += () =>
            {
                foreach (var c in colliders) c.registered = false;
                foreach (var b in bodies) b.registered = false;
                colliders.Clear(); bodies.Clear(); ignored.Clear(); contacts.Clear();
                gravity = defaultGravity;
            };
        }

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ignore) ignored.Add(Key(collider1, collider2));
            else ignored.Remove(Key(collider1, collider2));
        }

        // ---- registry ----
        internal static void Add(Collider2D c)
        {
            if (c.registered) return;
            c.registered = true;
            colliders.Add(c);
        }
        internal static void Remove(Collider2D c, bool destroyed = false)
        {
            if (destroyed) ignored.RemoveWhere(p => ReferenceEquals(p.Item1, c) || ReferenceEquals(p.Item2, c));
            if (!c.registered) return;
            c.registered = false;
            colliders.Remove(c);
            var gone = contacts.Where(p => ReferenceEquals(p.Value.a, c) || ReferenceEquals(p.Value.b, c)).ToArray();
            foreach (var p in gone) contacts.Remove(p.Key);
            foreach (var p in gone) Notify(p.Value, 2);
        }
        internal static void Add(Rigidbody2D b)
        {
            if (b.registered) return;
            b.registered = true;
            bodies.Add(b);
        }
        internal static void Remove(Rigidbody2D b)
        {
            if (!b.registered) return;
            b.registered = false;
            bodies.Remove(b);
        }

        static bool Live(Collider2D c) => c.registered && !c.destroyed && c.isActiveAndEnabled;
        internal static Collider2D[] LiveColliders() => colliders.Where(Live).ToArray();
        static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
        static bool Dynamic(Rigidbody2D b) => b != null && !b.isKinematic;

        internal static bool Touching(Collider2D c, Func<Collider2D, bool> other)
        {
            foreach (var k in contacts.Values)
                if (ReferenceEquals(k.a, c) && other(k.b) || ReferenceEquals(k.b, c) && other(k.a)) return true;
            return false;
        }

        // ---- the fixed step ----
        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (var body in bodies.ToArray())
                if (body.registered && !body.destroyed && body.gameObject.activeInHierarchy) body.Step(dt);

            Collider2D[] live = LiveColliders();
            foreach (var c in live) c.stepBody = c.attachedRigidbody;
            Resolve(live.Where(c => !c.isTrigger).ToArray());

            var found = new Dictionary<(Collider2D, Collider2D), Contact>();
            Box2[] boxes = live.Select(c => c.WorldBox()).ToArray();
            foreach (var (i, j) in Pairs(boxes, ContactSlop))
            {
                Collider2D a = live[i], b = live[j];
                Rigidbody2D ra = a.stepBody, rb = b.stepBody;
                // Layers play no part in which pairs are checked here. Unity also skips pairs
                // whose layers are unchecked in the project's layer collision matrix.
                if (ra == null && rb == null || ReferenceEquals(ra, rb) || ignored.Contains(Key(a, b))) continue;
                bool trigger = a.isTrigger || b.isTrigger;
                if (!trigger && !Dynamic(ra) && !Dynamic(rb)) continue;
                Box2 A = boxes[i], B = boxes[j];
                float ox = A.OverlapX(B), oy = A.OverlapY(B);
                Vector2 normal = ox < oy ? new Vector2(A.center.x < B.center.x ? -1f : 1f, 0f) : new Vector2(0f, A.center.y < B.center.y ? -1f : 1f);
                var point = new Vector2((Math.Max(A.x0, B.x0) + Math.Min(A.x1, B.x1)) * 0.5f, (Math.Max(A.y0, B.y0) + Math.Min(A.y1, B.y1)) * 0.5f);
                found[Key(a, b)] = new Contact { a = a, b = b, bodyA = ra, bodyB = rb, trigger = trigger, point = point, normal = normal };
            }

            foreach (var k in found.Values)
                if (!k.trigger && k.normal.x == 0f) { Drive(k.a, k.bodyB); Drive(k.b, k.bodyA); }

            var events = new List<(Contact contact, int phase)>();
            foreach (var p in contacts)
                if (!found.TryGetValue(p.Key, out var now) || now.trigger != p.Value.trigger) events.Add((p.Value, 2));
            foreach (var p in found)
                events.Add((p.Value, contacts.TryGetValue(p.Key, out var was) && was.trigger == p.Value.trigger ? 1 : 0));
            contacts.Clear();
            foreach (var p in found) contacts.Add(p.Key, p.Value);

            foreach (var (k, phase) in events)
            {
                // A contact that a message before this one ended (a collider disabled or destroyed) has had its exit.
                if (phase != 2 && !(contacts.TryGetValue(Key(k.a, k.b), out var current) && ReferenceEquals(current, k))) continue;
                Notify(k, phase);
            }
        }

        static void Drive(Collider2D surface, Rigidbody2D body)
        {
            if (!surface.usedByEffector || !Dynamic(body)) return;
            var effector = surface.GetComponent<SurfaceEffector2D>();
            if (effector == null || !effector.isActiveAndEnabled) return;
            Vector2 v = body.velocity;
            body.velocity = new Vector2(v.x + (effector.speed - v.x) * effector.forceScale, v.y);
        }

        /// <summary>Pushes dynamic bodies out of the solid colliders they overlap, along the axis of smaller overlap.</summary>
        static void Resolve(Collider2D[] solid)
        {
            for (int iteration = 0; iteration < Iterations; iteration++)
            {
                Box2[] boxes = solid.Select(c => c.WorldBox()).ToArray();
                var pairs = new List<(Collider2D a, Collider2D b, float support)>();
                foreach (var (i, j) in Pairs(boxes, 0f))
                {
                    Collider2D a = solid[i], b = solid[j];
                    if (!Dynamic(a.stepBody) && !Dynamic(b.stepBody) || ReferenceEquals(a.stepBody, b.stepBody) || ignored.Contains(Key(a, b))) continue;
                    float ox = boxes[i].OverlapX(boxes[j]), oy = boxes[i].OverlapY(boxes[j]);
                    if (ox > 0f && oy > 0f) pairs.Add((a, b, Math.Max(ox, oy)));
                }
                if (pairs.Count == 0) return;
                // The widest contacts first: a body sliding over the seam of two floor tiles rests on the one it mostly stands on.
                foreach (var (a, b, _) in pairs.OrderByDescending(p => p.support)) Separate(a, b);
            }
        }

        static void Separate(Collider2D a, Collider2D b)
        {
            Box2 A = a.WorldBox(), B = b.WorldBox();
            float ox = A.OverlapX(B), oy = A.OverlapY(B);
            if (ox <= 0f || oy <= 0f) return;
            Rigidbody2D ra = a.stepBody, rb = b.stepBody;
            Vector2 n = ox < oy ? new Vector2(A.center.x < B.center.x ? -1f : 1f, 0f) : new Vector2(0f, A.center.y < B.center.y ? -1f : 1f);
            float depth = Math.Min(ox, oy);
            bool da = Dynamic(ra), db = Dynamic(rb);
            float shareA = da && db ? rb.mass / (ra.mass + rb.mass) : da ? 1f : 0f;
            if (da) ra.position += n * (depth * shareA);
            if (db) rb.position -= n * (depth * (1f - shareA));

            // A kinematic body moves by its step (MovePosition's too), a dynamic one by the velocity it has now.
            Vector2 va = da ? ra.velocity : ra != null ? ra.stepVelocity : Vector2.zero, vb = db ? rb.velocity : rb != null ? rb.stepVelocity : Vector2.zero;
            float sa = Vector2.Dot(va, n), sb = Vector2.Dot(vb, n);
            if (sa - sb >= 0f) return;   // already moving apart
            if (da && db)
            {
                float common = (ra.mass * sa + rb.mass * sb) / (ra.mass + rb.mass);
                ra.velocity += n * (common - sa);
                rb.velocity += n * (common - sb);
            }
            else if (da) ra.velocity += n * (sb - sa);
            else rb.velocity += n * (sa - sb);
            if (n.y == 0f) return;
            // On a floor (or under a ceiling) the pressing slows the sliding: Coulomb friction of Unity's default material.
            if (da && Rubs(b)) Rub(ra, Math.Abs(Vector2.Dot(ra.velocity, n) - sa), vb.x);
            if (db && Rubs(a)) Rub(rb, Math.Abs(Vector2.Dot(rb.velocity, n) - sb), va.x);
        }

        /// <summary>Whether the floor rubs: not the surface of a working surface effector (its useFriction off, Unity's default).</summary>
        static bool Rubs(Collider2D floor)
        {
            var effector = floor.usedByEffector ? floor.GetComponent<SurfaceEffector2D>() : null;
            return effector == null || !effector.isActiveAndEnabled || effector.useFriction;
        }

        const float Friction = 0.4f;
        static void Rub(Rigidbody2D body, float pressed, float otherX)
        {
            float slide = body.velocity.x - otherX, grip = Friction * pressed;
            body.velocity = new Vector2(Math.Abs(slide) <= grip ? otherX : body.velocity.x - Math.Sign(slide) * grip, body.velocity.y);
        }

        /// <summary>The index pairs of boxes that overlap or are within the slop of each other (sweep along x).</summary>
        static IEnumerable<(int, int)> Pairs(Box2[] boxes, float slop)
        {
            int[] order = Enumerable.Range(0, boxes.Length).OrderBy(i => boxes[i].x0).ToArray();
            for (int m = 0; m < order.Length; m++)
            {
                Box2 a = boxes[order[m]];
                for (int k = m + 1; k < order.Length && boxes[order[k]].x0 <= a.x1 + slop; k++)
                    if (a.OverlapY(boxes[order[k]]) >= -slop && a.OverlapX(boxes[order[k]]) >= -slop) yield return (order[m], order[k]);
            }
        }

        // ---- messages ----
        static void Notify(Contact k, int phase)
        {
            string message = messages[k.trigger ? 0 : 1, phase];
            NotifySide(k.a, k.bodyA, message, k.trigger ? k.b : (object)MakeCollision(k, true, phase));
            NotifySide(k.b, k.bodyB, message, k.trigger ? k.a : (object)MakeCollision(k, false, phase));
        }

        static Collision2D MakeCollision(Contact k, bool forA, int phase)
        {
            Collider2D self = forA ? k.a : k.b, other = forA ? k.b : k.a;
            Rigidbody2D selfBody = forA ? k.bodyA : k.bodyB, otherBody = forA ? k.bodyB : k.bodyA;
            var points = phase == 2 ? new ContactPoint2D[0] : new[] { new ContactPoint2D(k.point, forA ? k.normal : Vector2.zero - k.normal, other, self) };
            Vector2 relative = (otherBody != null ? otherBody.stepVelocity : Vector2.zero) - (selfBody != null ? selfBody.stepVelocity : Vector2.zero);
            return new Collision2D(other, self, otherBody, selfBody, points, relative);
        }

        static void NotifySide(Collider2D self, Rigidbody2D body, string message, object arg)
        {
            GameObject go = self.gameObject;
            Send(go, message, arg);
            if (body != null && !ReferenceEquals(body.gameObject, go)) Send(body.gameObject, message, arg);
        }

        // Unity sends these to disabled MonoBehaviours too, but not to inactive objects, nor to objects being destroyed.
        static void Send(GameObject go, string message, object arg)
        {
            if (go == null || !go.activeInHierarchy || go.dying) return;
            foreach (var mb in go.GetComponents<MonoBehaviour>())
                if (!mb.destroyed) mb.CallMessage(message, arg);
        }

        // ---- queries ----
        static IEnumerable<Collider2D> Candidates(int layerMask)
        {
            foreach (var c in LiveColliders())
                if ((layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, 0f, direction, distance, layerMask).FirstOrDefault();
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers) =>
            Cast(start, 0f, end - start, (end - start).magnitude, layerMask).FirstOrDefault();
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, radius, direction, distance, layerMask).FirstOrDefault();
        public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results,
            float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Fill(Cast(origin, radius, direction, distance, layerMask), results);
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
            Candidates(layerMask).Where(c => WithinCircle(c.WorldBox(), point, radius)).ToArray();
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers) =>
            Fill(OverlapCircleAll(point, radius, layerMask), results);
        /// <summary>
        /// The angle is ignored and the query box stays axis-aligned. Unity rotates the box by
        /// angle degrees about point before testing.
        /// </summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            var q = new Box2(point.x - Math.Abs(size.x) / 2f, point.y - Math.Abs(size.y) / 2f, point.x + Math.Abs(size.x) / 2f, point.y + Math.Abs(size.y) / 2f);
            return Candidates(layerMask).Where(c => { Box2 b = c.WorldBox(); return b.OverlapX(q) >= 0f && b.OverlapY(q) >= 0f; }).ToArray();
        }

        static bool WithinCircle(Box2 b, Vector2 center, float radius) => (b.Closest(center) - center).sqrMagnitude <= radius * radius;

        static int Fill<T>(IEnumerable<T> found, T[] results)
        {
            int n = 0;
            foreach (var item in found)
            {
                if (n >= results.Length) break;
                results[n++] = item;
            }
            return n;
        }

        /// <summary>Every collider that a circle (radius 0: a ray) moved from origin along direction meets, nearest first.
        /// One that the cast starts in is hit at distance 0, with the normal against the direction.</summary>
        static IEnumerable<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            bool still = direction.sqrMagnitude < 1e-12f;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Candidates(layerMask))
            {
                Box2 b = c.WorldBox();
                float t;
                Vector2 normal;
                if (WithinCircle(b, origin, radius)) { t = 0f; normal = -dir; }
                else if (still || !Enter(origin, dir, b, radius, out t, out normal) || t > distance) continue;
                Vector2 center = origin + dir * t;
                Vector2 point = radius > 0f ? b.Closest(center) : center;
                hits.Add(new RaycastHit2D(c, point, normal, t, float.IsInfinity(distance) || distance <= 0f ? 0f : t / distance));
            }
            return hits.OrderBy(h => h.distance);
        }

        /// <summary>Where a ray from outside first enters the box grown by radius (rounded corners).</summary>
        static bool Enter(Vector2 o, Vector2 d, Box2 b, float r, out float t, out Vector2 normal)
        {
            t = float.PositiveInfinity;
            normal = Vector2.zero;
            if (RayBox(o, d, new Box2(b.x0 - r, b.y0, b.x1 + r, b.y1), out float tb, out Vector2 nb) && tb < t) { t = tb; normal = nb; }
            if (r > 0f)
            {
                if (RayBox(o, d, new Box2(b.x0, b.y0 - r, b.x1, b.y1 + r), out tb, out nb) && tb < t) { t = tb; normal = nb; }
                foreach (var corner in new[] { new Vector2(b.x0, b.y0), new Vector2(b.x1, b.y0), new Vector2(b.x0, b.y1), new Vector2(b.x1, b.y1) })
                {
                    Vector2 m = o - corner;
                    float p = Vector2.Dot(m, d), q = m.sqrMagnitude - r * r, disc = p * p - q;
                    if (disc < 0f) continue;
                    float tc = -p - Mathf.Sqrt(disc);
                    if (tc >= 0f && tc < t) { t = tc; normal = (o + d * tc - corner).normalized; }
                }
            }
            return !float.IsPositiveInfinity(t);
        }

        static bool RayBox(Vector2 o, Vector2 d, Box2 b, out float t, out Vector2 normal)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            normal = Vector2.zero;
            for (int axis = 0; axis < 2; axis++)
            {
                float lo = axis == 0 ? b.x0 : b.y0, hi = axis == 0 ? b.x1 : b.y1;
                if (Math.Abs(d[axis]) < 1e-9f)
                {
                    if (o[axis] < lo || o[axis] > hi) { t = 0f; return false; }
                    continue;
                }
                float t0 = (lo - o[axis]) / d[axis], t1 = (hi - o[axis]) / d[axis];
                if (t0 > t1) (t0, t1) = (t1, t0);
                if (t0 > tmin)
                {
                    tmin = t0;
                    normal = Vector2.zero;
                    normal[axis] = d[axis] > 0f ? -1f : 1f;
                }
                tmax = Math.Min(tmax, t1);
            }
            t = tmin;
            return tmin <= tmax && tmin >= 0f;
        }
    }
}
