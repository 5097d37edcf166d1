// Stand-in for the Unity engine's player loop (UnityEngine): EngineHost runs the lifecycle calls, coroutines,
// fixed steps with trigger contacts, and the frame loop that a host program (example/) drives one frame at a
// time. Also Time, Input, KeyCode and the coroutine yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal float wakeTime;
        internal int lastFrame;
        internal int lastPhase;
        internal bool done;

        internal void Stop() { done = true; }
    }

    public static class Time
    {
        public const float step = 1f / 60f;
        public static float timeScale = 1f;
        /// <summary>
        /// A constant 1/60 s times timeScale; Unity measures each frame's real length instead.
        /// </summary>
        public static float deltaTime { get { return step * timeScale; } }
        public static float unscaledDeltaTime { get { return step; } }
        /// <summary>
        /// Unity's fixedDeltaTime is settable and 0.02 s by default; here it is always 1/60 s.
        /// </summary>
        public static float fixedDeltaTime { get { return step; } }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// A subset of keys numbered from zero; Unity's KeyCode has more keys and other values
    /// (Backspace is 8, A is 97), so casts from int differ.
    /// </summary>
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow
    }

    /// <summary>What the host feeds for the frame: keys pressed this frame, and the mouse ("Fire1").</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool buttonDown, buttonHeld;
        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        /// <summary>
        /// Names other than Fire1 give false here; Unity reads the buttons set up in its Input
        /// Manager and throws for names it does not know.
        /// </summary>
        public static bool GetButtonDown(string name) { return name == "Fire1" && buttonDown; }
        public static bool GetButton(string name) { return name == "Fire1" && buttonHeld; }

        /// <summary>Host: a key pressed during the next frame.</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        /// <summary>Host: the mouse for the next frame; pressed is true on the frame the button goes down.</summary>
        public static void SetMouse(Vector3 position, bool held, bool pressed)
        {
            mousePosition = position;
            buttonHeld = held;
            buttonDown = pressed;
        }

        internal static void EndFrame() { keysDown.Clear(); buttonDown = false; }
        internal static void Reset() { EndFrame(); buttonHeld = false; mousePosition = Vector3.zero; }
    }

    /// <summary>
    /// The player loop. Per frame: time advances by Time.step (scaled by timeScale); fixed steps run the
    /// trigger contacts and WaitForFixedUpdate; then Start, Update, coroutines, LateUpdate, OnGUI, and
    /// WaitForEndOfFrame. Exceptions in game code are logged, as Unity does, and kept in errors.
    /// </summary>
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<Tuple<Type, string>, MethodInfo> methodCache = new Dictionary<Tuple<Type, string>, MethodInfo>();
        static readonly HashSet<long> contacts = new HashSet<long>();
        static readonly Dictionary<Collider, int> colliderIds = new Dictionary<Collider, int>();
        static double fixedTime;
        const int FixedPhase = 0, UpdatePhase = 1, EndPhase = 2;
        static int phase = UpdatePhase;

        public static readonly List<string> errors = new List<string>();

        /// <summary>Forgets every object, coroutine, tween and input, and restarts time: a new scene.</summary>
        public static void Reset()
        {
            // Unloading the old scene: its behaviours get OnDisable, so they drop their static event handlers.
            foreach (var go in objects.ToArray())
                if (go.transform.parent == null && go.activeSelf) go.SetActive(false);
            // Objects are dropped with no OnDestroy, which Unity calls for each behaviour of an
            // unloaded scene.
            objects.Clear();
            coroutines.Clear();
            contacts.Clear();
            colliderIds.Clear();
            errors.Clear();
            fixedTime = 0;
            // Unity keeps Time.time, realtimeSinceStartup, frameCount and timeScale across scene
            // loads; here they restart.
            Time.time = 0;
            Time.realtimeSinceStartup = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Input.Reset();
            GUI.Reset();
            Camera.all.Clear();
            PlayerPrefs.Reload();
        }

        public static IEnumerable<GameObject> allObjects { get { return objects.ToArray(); } }

        /// <summary>Runs frames for the given span of unscaled time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.step);
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void Frame()
        {
            Time.frameCount++;
            Time.realtimeSinceStartup += Time.step;
            Time.time += Time.deltaTime;
            fixedTime += Time.deltaTime;
            while (fixedTime >= Time.step - 1e-6)
            {
                fixedTime -= Time.step;
                phase = FixedPhase;
                // No FixedUpdate message is sent here, unlike Unity, which calls FixedUpdate on
                // every enabled behaviour each fixed step; only triggers and WaitForFixedUpdate
                // coroutines run.
                Physics();
                ResumeCoroutines(c => c.waitingOn is WaitForFixedUpdate);
            }
            phase = UpdatePhase;
            foreach (var c in LiveComponents())
            {
                if (c.started || !c.enabledState || !c.gameObject.activeInHierarchy) continue;
                c.started = true;
                var routine = Call(c, "Start") as IEnumerator;
                if (routine != null) StartCoroutine((MonoBehaviour)c, routine, null);
            }
            Broadcast("Update");
            ResumeCoroutines(c => c.waitingOn == null || Ready(c));
            Broadcast("LateUpdate");
            Broadcast("OnGUI");
            phase = EndPhase;
            ResumeCoroutines(c => c.waitingOn is WaitForEndOfFrame);
            phase = UpdatePhase;
            coroutines.RemoveAll(c => c.done);
            Input.EndFrame();
            GUI.EndFrame();
        }

        static bool Ready(Coroutine c)
        {
            if (c.waitingOn is WaitForSeconds) return Time.time >= c.wakeTime - 1e-5f;
            if (c.waitingOn is WWW) return ((WWW)c.waitingOn).isDone;
            if (c.waitingOn is Coroutine) return ((Coroutine)c.waitingOn).done;
            // Values of other types, such as the number from yield return 0, never count as ready,
            // so that coroutine stops advancing; Unity resumes it on the next frame, as for null.
            return false;
        }

        static List<Component> LiveComponents()
        {
            var list = new List<Component>();
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy) list.AddRange(go.components);
            return list;
        }

        static void Broadcast(string method)
        {
            foreach (var c in LiveComponents())
                if (c.started && c.enabledState && c.gameObject.activeInHierarchy && !c.destroyed) Call(c, method);
        }

        // ---- lifecycle ----

        internal static void Awaken(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (c.gameObject.activeInHierarchy && c.isEnabled && !c.enabledState && !c.destroyed)
            {
                c.enabledState = true;
                Call(c, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (nowActive)
            {
                foreach (var c in go.components.ToArray())
                {
                    if (!go.activeInHierarchy) return;
                    Awaken(c);
                }
            }
            else
            {
                foreach (var c in go.components.ToArray()) Disable(c);
                StopObjectCoroutines(go);
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && go.activeInHierarchy == nowActive) ActiveChanged(child.gameObject, nowActive);
        }

        static void Disable(Component c)
        {
            if (!c.enabledState) return;
            c.enabledState = false;
            Call(c, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.gameObject.activeInHierarchy) return;
            if (b.enabled) Awaken(b); else Disable(b);
        }

        /// <summary>
        /// Takes effect at once, and OnDestroy is never called; Unity defers destruction until
        /// after the current Update loop and then calls OnDestroy.
        /// </summary>
        internal static void Destroy(Object o)
        {
            var go = o as GameObject;
            if (go != null)
            {
                if (go.destroyed) return;
                foreach (var child in go.transform.children.ToArray()) Destroy(child.gameObject);
                if (go.activeInHierarchy) ActiveChanged(go, false);
                foreach (var c in go.components) c.destroyed = true;
                go.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                objects.Remove(go);
                return;
            }
            var comp = o as Component;
            if (comp != null && !comp.destroyed)
            {
                Disable(comp);
                foreach (var co in coroutines) if (co.owner == comp) co.Stop();
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            }
        }

        // ---- reflection ----

        static MethodInfo Find(Type type, string name)
        {
            var key = Tuple.Create(type, name);
            MethodInfo m;
            if (methodCache.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                foreach (var candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (candidate.Name == name && candidate.GetParameters().Length <= 1) { m = candidate; break; }
            methodCache[key] = m;
            return m;
        }

        /// <summary>Calls a method by name, with the argument if it takes one, and returns its result.</summary>
        internal static object Call(Component c, string name, object value = null)
        {
            var m = Find(c.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Report(c, name, e.InnerException);
                return null;
            }
        }

        static void Report(Component c, string where, Exception e)
        {
            string text = e.GetType().Name + " in " + c.GetType().Name + "." + where + " (" + c.name + "): " + e.Message;
            errors.Add(text);
            Debug.LogError(text + "\n" + e.StackTrace);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static IEnumerator InvokeLater(MonoBehaviour b, string method, float time)
        {
            yield return new WaitForSeconds(time);
            Call(b, method);
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (var c in coroutines)
                if (c.owner == owner && (methodName == null || c.methodName == methodName)) c.Stop();
        }

        static void StopObjectCoroutines(GameObject go)
        {
            foreach (var c in coroutines) if (c.owner.gameObject == go) c.Stop();
        }

        static void ResumeCoroutines(Predicate<Coroutine> due)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.lastFrame == Time.frameCount && c.lastPhase >= phase) continue;
                if (due(c)) Step(c);
            }
        }

        static void Step(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            c.lastPhase = phase;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    c.Stop();
                    Report(c.owner, c.methodName ?? "coroutine", e);
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator)
                {
                    c.stack.Push((IEnumerator)y);
                    continue;
                }
                c.waitingOn = y;
                if (y is WaitForSeconds) c.wakeTime = Time.time + ((WaitForSeconds)y).seconds;
                return;
            }
        }

        // ---- physics ----

        internal static void Physics()
        {
            var live = new List<Collider>();
            foreach (var go in objects)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var comp in go.components)
                    {
                        var col = comp as Collider;
                        if (col != null && col.enabled) live.Add(col);
                    }
            var now = new HashSet<long>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (a.gameObject == b.gameObject || !a.Overlaps(b)) continue;
                    long key = Pair(a, b);
                    now.Add(key);
                    string message = contacts.Contains(key) ? "OnTriggerStay" : "OnTriggerEnter";
                    Trigger(a.gameObject, message, b);
                    Trigger(b.gameObject, message, a);
                }
            // Pairs that stop overlapping are dropped with no OnTriggerExit, unlike Unity; Unity
            // also sends trigger messages only when one collider is a trigger and a Rigidbody is
            // involved, where here any overlapping pair of enabled colliders gets them.
            contacts.Clear();
            contacts.UnionWith(now);
        }

        static long Pair(Collider a, Collider b)
        {
            int ia = Id(a), ib = Id(b);
            return ia < ib ? ((long)ia << 32) | (uint)ib : ((long)ib << 32) | (uint)ia;
        }

        static int Id(Collider c)
        {
            int id;
            if (!colliderIds.TryGetValue(c, out id)) colliderIds[c] = id = colliderIds.Count + 1;
            return id;
        }

        static void Trigger(GameObject go, string message, Collider other)
        {
            // Disabled behaviours are skipped; Unity also sends trigger messages to disabled
            // MonoBehaviours.
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour && c.enabledState && go.activeInHierarchy) Call(c, message, other);
        }
    }
}
