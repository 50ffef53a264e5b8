// Stands in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, coroutine yields, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal string nm = "";
        internal bool destroyed, dying;

        public string name
        {
            get => this is Component c && c.gameObject != null ? c.gameObject.nm : nm;
            set { if (this is Component c && c.gameObject != null) c.gameObject.nm = value; else nm = value; }
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object x ? this == x : o == null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static Object Instantiate(Object original) => Engine.Instantiate(original, false, Vector3.zero, Quaternion.identity);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Instantiate(original, true, position, rotation);
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // The root of the object's tree is kept even when target is a child, whereas Unity
            // applies DontDestroyOnLoad only to root objects.
            if (go != null) go.transform.root.gameObject.keep = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal bool self = true, prefab, keep;
        public int layer;
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] components)
        {
            nm = name;
            transform = new Transform { gameObject = this };
            comps.Add(transform);
            Engine.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        public GameObject gameObject => this;
        public bool activeSelf => self;
        public bool activeInHierarchy
        {
            get { for (Transform t = transform; t != null; t = t.parent) if (!t.gameObject.self) return false; return true; }
        }
        internal bool InPrefab
        {
            get { for (Transform t = transform; t != null; t = t.parent) if (t.gameObject.prefab) return true; return false; }
        }

        public void SetActive(bool value)
        {
            if (self == value) return;
            self = value;
            Engine.Sync(this, true);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transform is RectTransform)) return ToRect();
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            comps.Add(c);
            // While a scene is being built, Sync returns at once, so Awake and OnEnable wait until
            // the build ends; in Unity, AddComponent calls Awake immediately.
            Engine.Sync(this, false);
            return c;
        }

        RectTransform ToRect()
        {
            Transform old = transform;
            var r = new RectTransform { gameObject = this, lp = old.lp, lr = old.lr, ls = old.ls, par = old.par, children = old.children };
            if (old.par != null) old.par.children[old.par.children.IndexOf(old)] = r;
            foreach (Transform ch in r.children) ch.par = r;
            comps[0] = transform = r;
            old.destroyed = true;
            return r;
        }

        public T GetComponent<T>() { foreach (Component c in comps) if (c is T t && !c.dying) return t; return default; }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject g, List<T> list, bool inactive)
        {
            if (!inactive && !g.activeInHierarchy) return;
            foreach (Component c in g.comps) if (c is T t && !c.dying) list.Add(t);
            foreach (Transform ch in g.transform.children) Collect(ch.gameObject, list, inactive);
        }
    }

    public class Component : Object
    {
        internal bool awoken, on, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        internal virtual bool EnabledFlag => true;
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineDestroy() { }
    }

    public class Behaviour : Component
    {
        internal bool en = true;
        internal override bool EnabledFlag => en;
        public bool enabled
        {
            get => en;
            set { if (en == value) return; en = value; if (gameObject != null) Engine.Sync(gameObject, false); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// A method name that no class in the chain declares is skipped with no message, where
        /// Unity logs an error.
        /// </summary>
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.mb == this);
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mb;
        internal IEnumerator it;
        internal double until;
        internal int frame;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
}
