// Stand-ins for Unity's devices and media (UnityEngine): no renderer, sound card or phone is here. Colliders
// are plain boxes, cameras do plain projection math, audio sources remember what they played, animations and
// particle systems only advance their clocks, and the Android bridge answers the screen layout from a setting.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A box (center, size) at the object's world position, turned with it but not scaled.</summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal bool Overlaps(Collider o)
        {
            Vector3 a = transform.position + transform.rotation * center, b = o.transform.position + o.transform.rotation * o.center;
            Vector3 ea = Extent(), eb = o.Extent();
            return Math.Abs(a.x - b.x) * 2 < ea.x + eb.x && Math.Abs(a.y - b.y) * 2 < ea.y + eb.y && Math.Abs(a.z - b.z) * 2 < ea.z + eb.z;
        }

        Vector3 Extent()
        {
            var r = transform.rotation;
            Vector3 x = r * new Vector3(size.x, 0, 0), y = r * new Vector3(0, size.y, 0), z = r * new Vector3(0, 0, size.z);
            return new Vector3(Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x), Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y), Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
        }
    }

    public class BoxCollider : Collider { }

    public static class Screen
    {
        public static int width = Settings.Int("SCREEN_WIDTH", 720);
        public static int height = Settings.Int("SCREEN_HEIGHT", 1280);
    }

    /// <summary>Perspective (fieldOfView) or orthographic projection, looking along its transform's forward.</summary>
    public class Camera : Behaviour
    {
        internal static readonly List<Camera> all = new List<Camera>();
        public Rect rect = new Rect(0, 0, 1, 1);
        public float orthographicSize = 5;
        public bool orthographic;
        public float fieldOfView = 60;

        public Camera() { all.Add(this); }

        /// <summary>The first camera made on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in all) if (!c.destroyed && c.gameObject.activeInHierarchy) return c;
                return null;
            }
        }

        float HalfHeight(float depth)
        {
            return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
        }

        float Aspect { get { return Screen.width * rect.width / (Screen.height * rect.height); } }

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float h = HalfHeight(p.z), w = h * Aspect;
            var t = transform;
            return t.position + t.right * ((p.x - 0.5f) * 2 * w) + t.up * ((p.y - 0.5f) * 2 * h) + t.forward * p.z;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var t = transform;
            Vector3 d = p - t.position;
            Vector3 local = Quaternion.Inverse(t.rotation) * d;
            float h = HalfHeight(local.z), w = h * Aspect;
            float vx = local.x / (2 * w) + 0.5f, vy = local.y / (2 * h) + 0.5f;
            return new Vector3((rect.x + vx * rect.width) * Screen.width, (rect.y + vy * rect.height) * Screen.height, local.z);
        }
    }

    /// <summary>Immediate-mode buttons: a button is pressed when the host's click of this frame falls inside it.</summary>
    public static class GUI
    {
        static Vector2? click;

        public static bool Button(Rect position, string text)
        {
            return click.HasValue && position.Contains(click.Value);
        }

        /// <summary>Host: a click at (x, y), GUI coordinates from the top left, during the next frame.</summary>
        public static void Click(float x, float y) { click = new Vector2(x, y); }
        internal static void EndFrame() { click = null; }
        internal static void Reset() { click = null; }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
        public AudioClip(string name) { this.name = name; }
    }

    /// <summary>Makes no sound: it keeps what it was asked to play in the shared played log.</summary>
    public class AudioSource : Behaviour
    {
        public static readonly List<string> played = new List<string>();
        public AudioClip clip;
        public bool mute, loop;
        public float volume = 1;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Record(clip);
        }

        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip shot) { Record(shot); }

        void Record(AudioClip c)
        {
            played.Add((c == null ? "(none)" : c.name) + (mute ? " (muted)" : ""));
        }
    }

    public class Animator : Behaviour { }

    public class AnimationState
    {
        public string name;
        public float speed = 1, time;
        public float length = 1;
        internal bool playing;
    }

    /// <summary>Named states that advance their time with scaled time while playing, and stop at either end.</summary>
    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState { name = name };
                return s;
            }
        }

        public bool Play(string name) { this[name].playing = true; return true; }

        public void Stop()
        {
            foreach (var s in states.Values) { s.playing = false; s.time = 0; }
        }

        public bool IsPlaying(string name) { AnimationState s; return states.TryGetValue(name, out s) && s.playing; }

        public bool isPlaying { get { foreach (var s in states.Values) if (s.playing) return true; return false; } }

        void Update()
        {
            foreach (var s in states.Values)
            {
                if (!s.playing) continue;
                s.time += Time.deltaTime * s.speed;
                if (s.time >= s.length || s.time <= 0 && s.speed <= 0)
                {
                    s.playing = false;
                    s.time = Mathf.Clamp(s.time, 0, s.length);
                }
            }
        }
    }

    /// <summary>Alive for duration seconds of scaled time after its object is enabled.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 1f;
        float enabledAt;

        void OnEnable() { enabledAt = Time.time; }

        public bool IsAlive(bool withChildren)
        {
            return gameObject.activeInHierarchy && Time.time - enabledAt < duration;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Vector2 mainTextureOffset;

        public Material(string name) { this.name = name; color = Color.white; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string property, Color value) { colors[property] = value; }
        public Color GetColor(string property) { Color c; return colors.TryGetValue(property, out c) ? c : Color.white; }
    }

    /// <summary>No pixels are decoded: a texture keeps its size and, when downloaded, its raw bytes.</summary>
    public class Texture2D : Object
    {
        public int width, height;
        public byte[] rawData;
        public Texture2D(int width, int height) { this.width = width; this.height = height; name = "Texture2D"; }
        public override string ToString() { return string.Format("Texture2D({0}x{1})", width, height); }
    }

    /// <summary>The Android bridge: every object answers the screen layout from the SCREEN_LAYOUT setting.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public static int screenLayout = Settings.Int("SCREEN_LAYOUT", 2);
        protected readonly string className;
        public AndroidJavaObject(string className) { this.className = className; }

        public T Call<T>(string method, params object[] args) { return Answer<T>(method); }
        public T Get<T>(string field) { return Answer<T>(field); }
        public T GetStatic<T>(string field) { return Answer<T>(field); }
        public void Dispose() { }

        T Answer<T>(string member)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + member);
            if (member == "screenLayout") return (T)(object)screenLayout;
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
