// Stand-in for Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// coroutines): not the real engine, only what the game's scripts call, written from those calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The only comments are on points where these stubs behave differently from Unity. None of the
    /// files has a numbered first line of code, so none gets an overview.
    /// </summary>
    public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

    public class Object
    {
        public string name { get; set; }
        [NonSerialized] internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj != null) Host.toDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            go.transform.root.gameObject.keep = true;
        }

        /// <summary>Copies the hierarchy into the scene; references inside it point at the copy.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Only a GameObject original can be copied here. For a Component original, source is
            // null and the copy fails. Unity instead clones that component's whole GameObject and
            // returns the matching component of the clone.
            GameObject source = original as GameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, null, map);
            foreach (var pair in map)
            {
                if (!(pair.Key is Component from) || from is Transform) continue;
                for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Every instance field without [NonSerialized] is copied, including
                        // private fields without [SerializeField] and auto-property backing
                        // fields. Unity's Instantiate carries over only serialized fields, so
                        // those other values would be reset there.
                        if (f.IsNotSerialized) continue;
                        object v = f.GetValue(from);
                        if (v is Object o && !ReferenceEquals(o, null) && map.TryGetValue(o, out Object mapped)) v = mapped;
                        f.SetValue(pair.Value, v);
                    }
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.SetActive(source.activeSelf, true);
            return copy as T;
        }

        static GameObject CopyTree(GameObject from, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(parent == null ? from.name + "(Clone)" : from.name) { tag = from.tag, layer = from.layer, activeSelf = false };
            map[from] = go;
            map[from.transform] = go.transform;
            go.transform.localPosition = from.transform.localPosition;
            go.transform.localRotation = from.transform.localRotation;
            go.transform.localScale = from.transform.localScale;
            if (parent != null) go.transform.SetParentLocal(parent);
            foreach (var c in from.components)
                if (!(c is Transform)) map[c] = go.AddComponent(c.GetType());
            foreach (var child in from.transform.children)
                CopyTree(child.gameObject, go.transform, map).activeSelf = child.gameObject.activeSelf;
            return go;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool keep, prefab;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => !destroyed && activeSelf && !prefab && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this, name = name };
            components.Add(transform);
            all.Add(this);
        }

        public void SetActive(bool value) => SetActive(value, false);

        internal void SetActive(bool value, bool force)
        {
            if (activeSelf == value && !force) return;
            bool was = activeInHierarchy && !force;
            activeSelf = value;
            if (!was && activeInHierarchy) Host.Enable(this);
            // Deactivation here only stops the coroutines of the behaviours below. Unity also
            // sends OnDisable to each enabled MonoBehaviour that leaves the active hierarchy.
            if (was && !activeInHierarchy)
                foreach (var b in GetComponentsInChildren<MonoBehaviour>(true)) b.StopAllCoroutines();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            if (activeInHierarchy && c is MonoBehaviour m) Host.Wake(m);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(components.OfType<T>());
            foreach (var child in transform.children) child.gameObject.Collect(found, includeInactive);
        }

        public bool CompareTag(string value) => tag == value;
    }

    public class Component : Object
    {
        [NonSerialized] GameObject owner;
        public GameObject gameObject { get => owner; internal set => owner = value; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public bool CompareTag(string value) => gameObject.CompareTag(value);
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                bool was = isEnabled;
                isEnabled = value;
                // Only enabling sends a message. Setting enabled to false sends no OnDisable here,
                // unlike Unity, which calls it when an enabled behaviour on an active object is
                // disabled.
                if (!was && value && this is MonoBehaviour m && gameObject.activeInHierarchy) Host.Message(m, "OnEnable");
            }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double resumeAt;
        internal int frame;
        internal bool stopped;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
        [NonSerialized] internal List<Coroutine> routines = new List<Coroutine>();

        /// <summary>Runs the routine to its first yield at once, then once a frame as it asks.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { owner = this, routine = routine };
            routines.Add(co);
            Host.Step(co);
            return co;
        }

        /// <summary>A routine that is running finishes its step to the next yield.</summary>
        public void StopAllCoroutines()
        {
            foreach (var co in routines) co.stopped = true;
            routines.Clear();
        }
    }
}
