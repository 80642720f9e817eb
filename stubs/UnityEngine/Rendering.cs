// Stand-in for Unity: renderers, sprites, materials, cameras, lights and particle systems. They hold state only:
// nothing is drawn. A renderer is visible while its bounds meet a camera's view (OnBecameVisible/Invisible follow).
// A particle system whose collision module sends collision messages flies its particles for real (see ParticleSystem).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public int width { get; }
        public int height { get; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
        /// <summary>
        /// The pivot argument is ignored here and the bounds above are always centred on the
        /// origin, unlike Unity, where the pivot sets the sprite's bounds centre.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    public class Material : Object
    {
        [NonSerialized] readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material(Material source) { if (source != null) foreach (var c in source.colors) colors[c.Key] = c.Value; }
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void SetColor(string name, Color value) => values[name] = value;
        public void SetFloat(string name, float value) => values[name] = value;
        internal void CopyTo(MaterialPropertyBlock other) { other.values.Clear(); foreach (var p in values) other.values[p.Key] = p.Value; }
    }

    public class Renderer : Component
    {
        static readonly List<Renderer> active = new List<Renderer>();
        static Renderer()
        {
            EngineHost.AddFrameHook(UpdateVisibility);
            EngineHost.ResetHooks += active.Clear;
        }

        bool isEnabled = true;
        [NonSerialized] Material instance;
        [NonSerialized] readonly MaterialPropertyBlock block = new MaterialPropertyBlock();
        [NonSerialized] bool visible;
        public string sortingLayerName = "Default";
        public int sortingOrder;

        public bool enabled { get => isEnabled; set => isEnabled = value; }
        public bool isVisible => visible;
        /// <summary>
        /// On first read this stub makes a new material with no colours set, unlike Unity, which
        /// copies the renderer's shared material.
        /// </summary>
        public Material material { get => instance ??= new Material(null) { name = name + " (Instance)" }; set => instance = value; }
        public void GetPropertyBlock(MaterialPropertyBlock properties) => block.CopyTo(properties);
        public void SetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyTo(block);
        public Bounds bounds
        {
            get
            {
                // Here the bounds are centred on the transform's position, use size one (or the
                // sprite's size) scaled, have zero depth and ignore rotation, unlike Unity, which
                // takes them from the mesh or sprite geometry.
                Vector3 s = transform.lossyScale, size = LocalSize;
                return new Bounds(transform.position, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0f));
            }
        }
        internal virtual Vector3 LocalSize => Vector3.one;

        internal override void Activate() { base.Activate(); active.Add(this); }
        internal override void Deactivate() { active.Remove(this); SetVisible(false); }
        internal override void Destroyed() => active.Remove(this);

        static void UpdateVisibility()
        {
            var cameras = Camera.allCameras;
            foreach (var r in active.ToArray())
            {
                Bounds b = r.bounds;
                r.SetVisible(r.isEnabled && cameras.Any(c => c.ViewBounds.Intersects(b)));
            }
        }
        void SetVisible(bool value)
        {
            if (visible == value) return;
            visible = value;
            foreach (var mb in gameObject.GetComponents<MonoBehaviour>())
                if (mb.awoken) mb.CallMessage(value ? "OnBecameVisible" : "OnBecameInvisible");
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        internal override Vector3 LocalSize => sprite ? sprite.bounds.size : Vector3.one;
    }

    public class MeshRenderer : Renderer { }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();
        static Camera() => EngineHost.ResetHooks += cameras.Clear;

        public float orthographicSize = 5f;
        float? aspectOverride;

        public static Camera main => cameras.FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
        public static Camera[] allCameras => cameras.Where(c => c.isActiveAndEnabled).ToArray();
        public float aspect { get => aspectOverride ?? (float)Screen.width / Screen.height; set => aspectOverride = value; }
        public int pixelHeight => Screen.height;

        internal Bounds ViewBounds =>
            new Bounds(transform.position, new Vector3(orthographicSize * 2f * aspect, orthographicSize * 2f, float.MaxValue));

        /// <summary>
        /// This stub treats every camera as orthographic and facing along z, ignoring its rotation
        /// and projection, unlike Unity, which uses both for these conversions.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect,
                c.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width,
                ((p.y - c.y) / (2f * orthographicSize) + 0.5f) * Screen.height, p.z - c.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z));

        internal override void OnEngineEnable() => cameras.Add(this);
        internal override void OnEngineDisable() => cameras.Remove(this);
        internal override void Destroyed() => cameras.Remove(this);
    }

    /// <summary>
    /// Plays and stops. With its collision module enabled and sending collision messages, it emits emissionRate particles
    /// a second while playing, from its position along its forward axis (the default cone's axis) at startSpeed; each lives
    /// startLifetime seconds and ends at the first collider on the collidesWith layers that it meets, and
    /// OnParticleCollision goes to this object (with the one hit) and to the one hit (with this object).
    /// </summary>
    public class ParticleSystem : Component
    {
        static readonly List<ParticleSystem> active = new List<ParticleSystem>();
        static ParticleSystem()
        {
            EngineHost.AddFrameHook(() => { foreach (var ps in active.ToArray()) ps.Simulate(Time.deltaTime); });
            EngineHost.ResetHooks += active.Clear;
        }

        public float duration = 5f;
        public bool loop = true;
        public bool playOnAwake = true;
        public Color startColor = Color.white;
        public float startSpeed = 5f;
        public float startLifetime = 5f;
        public float emissionRate = 10f;
        bool collides, sendsMessages;
        int collisionMask = -1;
        [NonSerialized] bool playing;
        [NonSerialized] float startTime, toEmit;
        [NonSerialized] readonly List<(Vector3 position, float age)> particles = new List<(Vector3, float)>();

        public bool isPlaying => playing && (loop || Time.time - startTime < duration);
        public CollisionModule collision => new CollisionModule(this);
        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            playing = true;
            startTime = Time.time;
            if (withChildren) foreach (var ps in Children()) ps.Play(false);
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            playing = false;
            if (withChildren) foreach (var ps in Children()) ps.Stop(false);
        }
        IEnumerable<ParticleSystem> Children() => gameObject.GetComponentsInChildren<ParticleSystem>(true).Where(p => p != this);

        internal override void Activate()
        {
            base.Activate();
            active.Add(this);
            if (playOnAwake) Play(false);
        }
        internal override void Deactivate()
        {
            playing = false;
            particles.Clear();
            active.Remove(this);
        }
        internal override void Destroyed() => active.Remove(this);

        void Simulate(float dt)
        {
            // In this stub particles are emitted and moved only while collision and collision
            // messages are both on, unlike Unity, which simulates every playing system; here they
            // also fly straight along forward, with no cone spread or gravity.
            if (!collides || !sendsMessages) return;
            toEmit = isPlaying ? toEmit + emissionRate * dt : 0f;
            for (; toEmit >= 1f; toEmit -= 1f) particles.Add((transform.position, 0f));
            Vector3 step = transform.forward * (startSpeed * dt);
            var flying = particles.ToArray();
            particles.Clear();
            foreach (var p in flying)
            {
                RaycastHit2D hit = Physics2D.Linecast(p.position, p.position + step, collisionMask);
                if (hit.collider != null)
                {
                    GameObject other = hit.collider.gameObject;
                    SendCollision(gameObject, other);
                    SendCollision(other, gameObject);
                }
                else if (p.age + dt < startLifetime && gameObject.activeInHierarchy) particles.Add((p.position + step, p.age + dt));
            }
        }

        static void SendCollision(GameObject go, GameObject other)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (var mb in go.GetComponents<MonoBehaviour>())
                if (!mb.destroyed) mb.CallMessage("OnParticleCollision", other);
        }

        public struct CollisionModule
        {
            readonly ParticleSystem system;
            internal CollisionModule(ParticleSystem system) => this.system = system;
            public bool enabled { get => system.collides; set => system.collides = value; }
            public bool sendCollisionMessages { get => system.sendsMessages; set => system.sendsMessages = value; }
            public LayerMask collidesWith { get => system.collisionMask; set => system.collisionMask = value; }
        }
    }
}
