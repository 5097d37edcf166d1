// Stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour
// and Transform. Lifecycle calls and coroutines are run by EngineHost (Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string _name;
        internal bool destroyed;
        public virtual string name { get { return _name; } set { _name = value; } }

        /// <summary>False for null and for a destroyed object, as in Unity.</summary>
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool aLive = a, bLive = b;
            if (!aLive || !bLive) return !aLive && !bLive;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        /// <summary>
        /// Compares references only, so a destroyed object is not Equal to null here, though ==
        /// says it is; Unity's Equals treats a destroyed object as equal to null.
        /// </summary>
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        /// <summary>
        /// Gives the bare name; Unity appends the type in brackets, as in "Cube
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name; }

        public static void Destroy(Object o) { EngineHost.Destroy(o); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        public int layer;
        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            EngineHost.objects.Add(this);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) EngineHost.ActiveChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy) EngineHost.Awaken(c);
            return c;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (var c in components) if (c is T && !c.destroyed) return c as T;
            return null;
        }

        public T[] GetComponents<T>() where T : class
        {
            var list = new List<T>();
            foreach (var c in components) if (c is T && !c.destroyed) list.Add(c as T);
            return list.ToArray();
        }

        /// <summary>Calls the named method on every behaviour of an active object; a coroutine method is started.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy) return;
            foreach (var c in components.ToArray())
            {
                var b = c as MonoBehaviour;
                if (b == null || b.destroyed) continue;
                var routine = EngineHost.Call(b, methodName, value) as IEnumerator;
                if (routine != null) b.StartCoroutine(routine);
            }
        }
    }

    public class Component : Object
    {
        internal bool awoken, enabledState, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() where T : class { return gameObject.GetComponents<T>(); }
        public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
        internal virtual bool isEnabled { get { return true; } }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                EngineHost.EnabledChanged(this);
            }
        }
        internal override bool isEnabled { get { return _enabled; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = EngineHost.Call(this, methodName, value) as IEnumerator;
            return routine == null ? null : EngineHost.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(string methodName) { EngineHost.StopCoroutines(this, methodName); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopAllCoroutines() { EngineHost.StopCoroutines(this, null); }
        public void Invoke(string methodName, float time) { EngineHost.StartCoroutine(this, EngineHost.InvokeLater(this, methodName, time), null); }
    }

    public enum Space { World, Self }

    public sealed class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 _localEuler;
        public Vector3 localPosition = Vector3.zero;
        public Vector3 localScale = Vector3.one;

        /// <summary>
        /// Keeps and returns exactly the angles that were set, so -10 reads back as -10 and 370 as
        /// 370; Unity reads them back from the rotation, in 0 to 360, so -10 would come back as
        /// 350.
        /// </summary>
        public Vector3 localEulerAngles { get { return _localEuler; } set { _localEuler = value; } }
        public Quaternion localRotation
        {
            get { return Quaternion.Euler(_localEuler); }
            set { _localEuler = value.eulerAngles; }
        }
        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Transform parent { get { return _parent; } set { SetParent(value, true); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>
        /// With worldPositionStays only the world position is kept; rotation and scale stay local,
        /// so the child takes on the new parent's rotation and scale, while Unity also keeps the
        /// world rotation and scale.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            bool was = gameObject.activeInHierarchy;
            if (_parent != null) _parent.children.Remove(this);
            _parent = newParent;
            if (_parent != null) _parent.children.Add(this);
            if (worldPositionStays) position = world;
            if (was != gameObject.activeInHierarchy) EngineHost.ActiveChanged(gameObject, !was);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localRotation * Vector3.Scale(localScale, p) + localPosition;
            return _parent == null ? local : _parent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (_parent != null) p = _parent.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(Divide(v.x, localScale.x), Divide(v.y, localScale.y), Divide(v.z, localScale.z));
        }

        static float Divide(float v, float scale)
        {
            return scale == 0 ? 0 : v / scale;
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.Euler(eulers);
            else rotation = Quaternion.Euler(eulers) * rotation;
        }
    }
}
