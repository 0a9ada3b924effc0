// Stand-in for Unity's engine core: the built-in components the game uses (Camera, Animator,
// ParticleSystem, renderers, sprites, materials, 2D colliders, Canvas). Nothing is drawn or
// animated: they keep their state for the game and the tests to read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;

        /// <summary>Screen.width / Screen.height.</summary>
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main => EngineHost._cameras.Find(cam =>
            !cam._destroyed && cam._enabled && cam.CompareTag("MainCamera") && cam.gameObject.activeInHierarchy);

        /// <summary>Orthographic: the viewport's 0..1 spans the camera position ± size * aspect in x
        /// and ± size in y.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (v.x * 2f - 1f) * orthographicSize * aspect,
                p.y + (v.y * 2f - 1f) * orthographicSize, p.z + v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) =>
            ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
    }

    /// <summary>Keeps its parameters (there is no state machine). A clip event (AddClipEvent) stands
    /// in for an animation event: setting its trigger sends the message after the delay.</summary>
    public class Animator : Behaviour
    {
        private Dictionary<int, int> _ints = new Dictionary<int, int>();
        private Dictionary<int, int> _triggerCounts = new Dictionary<int, int>();
        private HashSet<int> _bools = new HashSet<int>();
        private HashSet<int> _triggers = new HashSet<int>();
        private List<(int Trigger, string Method, float Delay)> _clipEvents = new List<(int, string, float)>();

        /// <summary>A stable hash of the name (FNV-1a).</summary>
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char ch in name)
            {
                hash = (hash ^ ch) * 16777619;
            }
            return (int)hash;
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id)
        {
            _triggers.Add(id);
            _triggerCounts[id] = TriggerCount(id) + 1;
            foreach ((int trigger, string method, float delay) in _clipEvents.FindAll(e => e.Trigger == id))
            {
                EngineHost.Schedule(this, delay, () =>
                {
                    if (gameObject.activeInHierarchy && !EngineHost.SendMessage(gameObject, method, null))
                    {
                        Debug.LogError("AnimationEvent '" + method + "' on " + name + " has no receiver.");
                    }
                });
            }
        }

        public void ResetTrigger(string name) => _triggers.Remove(StringToHash(name));

        public void SetBool(string name, bool value)
        {
            if (value)
            {
                _bools.Add(StringToHash(name));
            }
            else
            {
                _bools.Remove(StringToHash(name));
            }
        }

        public bool GetBool(string name) => _bools.Contains(StringToHash(name));
        public void SetInteger(string name, int value) => _ints[StringToHash(name)] = value;

        /// <summary>For tests: whether the trigger is set (and not reset since).</summary>
        public bool GetTrigger(string name) => _triggers.Contains(StringToHash(name));

        /// <summary>For tests: how many times the trigger was set.</summary>
        public int TriggerCount(string name) => TriggerCount(StringToHash(name));

        private int TriggerCount(int id) => _triggerCounts.TryGetValue(id, out int n) ? n : 0;

        /// <summary>Setting the trigger then calls the method (any access level) on this object's
        /// scripts after the delay in game time, if the object is still alive and active.</summary>
        public void AddClipEvent(string trigger, string method, float delay) =>
            _clipEvents.Add((StringToHash(trigger), method, delay));

        internal override void CopyEngineState(Component source)
        {
            base.CopyEngineState(source);
            _ints = new Dictionary<int, int>(_ints);
            _triggerCounts = new Dictionary<int, int>(_triggerCounts);
            _bools = new HashSet<int>(_bools);
            _triggers = new HashSet<int>(_triggers);
        }
    }

    /// <summary>The play state only; with playOnAwake it plays whenever its object becomes active.</summary>
    public class ParticleSystem : Component
    {
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        public bool isStopped => !isPlaying;

        /// <summary>Child particle systems too, unless withChildren is false.</summary>
        public void Play(bool withChildren = true) => SetPlaying(true, withChildren);

        public void Stop(bool withChildren = true) => SetPlaying(false, withChildren);

        private void SetPlaying(bool playing, bool withChildren)
        {
            foreach (ParticleSystem ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                ps.isPlaying = playing;
            }
        }

        internal override void OnEngineActivated(bool active) => isPlaying = active && playOnAwake;
    }

    public class Renderer : Component
    {
        private Material _material;
        private bool _ownMaterial;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        /// <summary>This renderer's own material: a copy of the assigned one, made on first use as in Unity.</summary>
        public Material material
        {
            get
            {
                if (!_ownMaterial)
                {
                    (_material, _ownMaterial) = (_material == null ? new Material() : new Material(_material), true);
                }
                return _material;
            }
            set => (_material, _ownMaterial) = (value, true);
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        internal override void CopyEngineState(Component source) => _ownMaterial = false;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        /// <summary>The sprite's size times the world scale, around the object's position.</summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 size = sprite == null ? Vector3.zero : sprite.bounds.size;
                return new Bounds(transform.position,
                    new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
            }
        }
    }

    /// <summary>A blank placeholder image. Its size is in world units (bounds) and, with the default
    /// pixelsPerUnit of 1, the same numbers in pixels (Image.SetNativeSize).</summary>
    public sealed class Sprite : Object
    {
        private readonly Vector2 _size;

        public Sprite(float width, float height, float pixelsPerUnit = 1f)
        {
            _size = new Vector2(width, height);
            this.pixelsPerUnit = pixelsPerUnit;
            name = "Sprite";
        }

        public float pixelsPerUnit { get; }

        /// <summary>Centred on the pivot; size (width, height, 0).</summary>
        public Bounds bounds => new Bounds(Vector3.zero, _size);
    }

    /// <summary>Named colour properties, kept as set; float properties are not kept (nothing reads them).</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Material(string name = "Material") => this.name = name;

        public Material(Material source) : this(source.name)
        {
            _colors = new Dictionary<string, Color>(source._colors);
        }

        public void SetColor(string property, Color value) => _colors[property] = value;

        /// <summary>The colour set under that name, else (0, 0, 0, 0).</summary>
        public Color GetColor(string property) => _colors.TryGetValue(property, out Color c) ? c : default;

        public void SetFloat(string property, float value)
        {
        }
    }

    /// <summary>Every enabled box counts as a trigger here (isTrigger is kept only).</summary>
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    /// <summary>A box in world space: around the position, size * scale (rotation ignored).</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position,
                    new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)));
            }
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
    }
}
