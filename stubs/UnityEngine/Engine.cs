// Stands in for the Unity player loop: scenes, frames, messages, Instantiate/Destroy, Invoke and coroutines; plus Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        internal static double t, level, real;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time => (float)t;
        public static float timeSinceLevelLoad => (float)level;
        public static float realtimeSinceStartup => (float)real;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        internal static int frameCount;
    }

    public static class Engine
    {
        internal class Invocation { public MonoBehaviour mb; public string method; public double due; public int frame; }
        /// <summary>
        /// Every frame is exactly 1/60 s of game time, multiplied by timeScale; no real clock is
        /// read.
        /// </summary>
        const float FrameTime = 1f / 60f;
        const double Eps = 1e-6;
        static readonly List<GameObject> all = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static List<Object> doomed = new List<Object>();
        static readonly List<(Object obj, double due)> doomedLater = new List<(Object, double)>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static int building;
        static string nextScene;
        internal static string sceneName = "";

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static IEnumerable<GameObject> SceneObjects => all.Where(g => !g.destroyed && !g.InPrefab).ToList();

        public static GameObject Prefab(string name) => new GameObject(name) { prefab = true };

        public static void Reset()
        {
            foreach (GameObject g in all)
            {
                foreach (Component c in g.comps) { c.EngineDestroy(); c.destroyed = true; }
                g.destroyed = true;
            }
            all.Clear(); doomed.Clear(); doomedLater.Clear(); invokes.Clear(); coroutines.Clear();
            building = 0; nextScene = null; sceneName = "";
            Time.t = Time.level = Time.real = 0; Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f; Time.frameCount = 0;
            Input.Clear();
            QualitySettings.level = 2;
            Screen.SetResolution(1920, 1080, true);
            PlayerPrefs.Reload();
        }

        /// <summary>
        /// The whole load runs synchronously inside this call, whereas Unity's
        /// SceneManager.LoadScene completes the load on the next frame.
        /// </summary>
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered"); return; }
            foreach (GameObject g in all.ToArray())
                if (!g.destroyed && g.transform.parent == null && !g.prefab && !g.keep) Kill(g);
            all.RemoveAll(g => g.destroyed);
            sceneName = name;
            Time.level = 0;
            building++;
            try { build(); } finally { building--; }
            foreach (GameObject g in all.ToArray()) if (!g.destroyed) Sync(g, false);
        }
        internal static void RequestScene(string name) => nextScene = name;

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static void Frame()
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            // realtimeSinceStartup advances by the fixed frame time, not by elapsed wall-clock
            // time as in Unity.
            Time.t += Time.deltaTime; Time.level += Time.deltaTime; Time.real += FrameTime;
            Input.Update();
            Physics.Simulate(Time.deltaTime);
            List<MonoBehaviour> mbs = Active<MonoBehaviour>().ToList();
            foreach (MonoBehaviour mb in mbs) if (mb.on && !mb.started && !mb.destroyed) { mb.started = true; Msg(mb, "Start"); }
            foreach (MonoBehaviour mb in mbs) if (mb.on && mb.started && !mb.destroyed) Msg(mb, "Update");
            RunTimers();
            foreach (MonoBehaviour mb in Active<MonoBehaviour>()) if (mb.on && mb.started && !mb.destroyed) Msg(mb, "LateUpdate");
            ParticleSystem.Tick(Time.deltaTime);
            List<Object> now = doomed; doomed = new List<Object>();
            foreach (var d in doomedLater.ToArray()) if (d.due <= Time.t + Eps) { doomedLater.Remove(d); now.Add(d.obj); }
            foreach (Object o in now) Kill(o);
            all.RemoveAll(g => g.destroyed);
            if (nextScene != null) { string s = nextScene; nextScene = null; LoadScene(s); }
        }

        public static void Focus(bool hasFocus)
        {
            foreach (MonoBehaviour mb in Active<MonoBehaviour>()) if (mb.on) Msg(mb, "OnApplicationFocus", hasFocus);
        }

        internal static IEnumerable<T> Active<T>() where T : Component
        {
            var list = new List<T>();
            foreach (GameObject g in all)
                if (!g.destroyed && g.activeInHierarchy && !g.InPrefab)
                    foreach (Component c in g.comps) if (c is T t && !c.destroyed) list.Add(t);
            return list;
        }

        internal static void Send(GameObject go, string message, object arg)
        {
            if (go == null || go.InPrefab) return;
            foreach (Component c in go.comps.ToArray()) if (c is MonoBehaviour && !c.destroyed) Msg(c, message, arg);
        }

        internal static void Register(GameObject go) => all.Add(go);

        // Brings every component of go (and its children when deep) to the state its object and flags ask for.
        internal static void Sync(GameObject go, bool deep)
        {
            if (building > 0 || go.destroyed) return;
            foreach (Component c in go.comps.ToArray())
            {
                if (c.destroyed || c.gameObject != go) continue;
                if (!c.awoken && !c.dying && Live(go)) { c.awoken = true; if (c is MonoBehaviour) Msg(c, "Awake"); }
                bool want = Live(go) && !c.dying && c.EnabledFlag && c.awoken;
                if (want && !c.on) { c.on = true; c.EngineEnable(); if (c is MonoBehaviour) Msg(c, "OnEnable"); }
                else if (!want && c.on) { c.on = false; c.EngineDisable(); if (c is MonoBehaviour) Msg(c, "OnDisable"); }
                if (!Live(go) && c is MonoBehaviour mb) coroutines.RemoveAll(r => r.mb == mb);
            }
            if (deep) foreach (Transform ch in go.transform.children.ToArray()) Sync(ch.gameObject, true);
        }
        static bool Live(GameObject go) => !go.destroyed && !go.dying && go.activeInHierarchy && !go.InPrefab;

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            if (t > 0) doomedLater.Add((obj, Time.t + t)); else doomed.Add(obj);
        }

        static void Kill(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                var tree = g.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
                foreach (GameObject x in tree) x.dying = true;
                Sync(g, true);
                foreach (GameObject x in tree)
                {
                    foreach (Component c in x.comps.ToArray()) End(c);
                    x.destroyed = true;
                }
                g.transform.par?.children.Remove(g.transform);
                g.transform.par = null;
            }
            else if (o is Transform) Debug.LogError("Destroying the Transform component is not allowed.");
            else if (o is Component c && c.gameObject != null)
            {
                c.dying = true;
                Sync(c.gameObject, false);
                End(c);
                c.gameObject.comps.Remove(c);
            }
        }
        static void End(Component c)
        {
            if (c.awoken && c is MonoBehaviour) Msg(c, "OnDestroy");
            c.EngineDestroy();
            c.destroyed = true;
        }

        internal static Object Instantiate(Object original, bool placed, Vector3 pos, Quaternion rot)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(src, map);
            copy.transform.lp = placed ? pos : src.transform.position;
            copy.transform.lr = placed ? rot : src.transform.rotation;
            foreach (var kv in map)
                if (kv.Key is Component c && !(c is Transform)) CopyFields(c, (Component)kv.Value, map);
            copy.nm = src.nm + "(Clone)";
            Sync(copy, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = src.transform is RectTransform ? new GameObject(src.nm, typeof(RectTransform)) : new GameObject(src.nm);
            g.layer = src.layer; g.self = src.self;
            map[src] = g; map[src.transform] = g.transform;
            g.transform.lp = src.transform.lp; g.transform.lr = src.transform.lr; g.transform.ls = src.transform.ls;
            if (src.transform is RectTransform rs) ((RectTransform)g.transform).sizeDelta = rs.sizeDelta;
            foreach (Component c in src.comps)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = g; g.comps.Add(n); map[c] = n;
            }
            foreach (Transform ch in src.transform.children)
            {
                Transform t = CloneTree(ch.gameObject, map).transform;
                t.par = g.transform; g.transform.children.Add(t);
            }
            return g;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(F))
                    if (stub || (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        && (!f.FieldType.IsGenericType || f.FieldType.GetGenericTypeDefinition() == typeof(List<>))))
                        f.SetValue(dst, Remap(f.GetValue(src), map));
            }
            if (src is Behaviour b) ((Behaviour)dst).en = b.en;
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is Array a)
            {
                var r = (Array)a.Clone();
                if (a.Rank == 1 && !a.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < a.Length; i++) r.SetValue(Remap(a.GetValue(i), map), i);
                return r;
            }
            if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var r = (IList)Activator.CreateInstance(v.GetType());
                foreach (object x in l) r.Add(Remap(x, map));
                return r;
            }
            // Any other object, such as an instance of a plain serializable class, is shared by
            // the original and the copy; Unity's Instantiate gives the copy its own instance.
            return v;
        }

        internal static void Msg(Component c, string name, object arg = null)
        {
            Type type = c.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                methods[(type, name)] = m;
            }
            if (m == null) return;
            try
            {
                object r = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogError(type.Name + "." + name + ": " + e.InnerException); }
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time) =>
            invokes.Add(new Invocation { mb = mb, method = method, due = Time.t + time, frame = Time.frameCount });

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator it)
        {
            if (!mb.gameObject.activeInHierarchy || mb.gameObject.InPrefab)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { mb = mb, it = it };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            bool more;
            try { more = co.it.MoveNext(); }
            catch (Exception e) { Debug.LogError(co.mb.GetType().Name + " coroutine: " + e); more = false; }
            if (!more) { coroutines.Remove(co); return; }
            co.frame = Time.frameCount;
            // Only WaitForSeconds waits for time. Any other yielded value, including a Coroutine
            // or null, resumes on the next frame, whereas Unity waits for a yielded Coroutine to
            // finish.
            co.until = co.it.Current is WaitForSeconds w ? Time.t + w.seconds : 0;
        }

        static void RunTimers()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (!invokes.Contains(i)) continue;
                if (i.mb.destroyed) { invokes.Remove(i); continue; }
                if (i.frame >= Time.frameCount || i.due > Time.t + Eps) continue;
                invokes.Remove(i);
                Msg(i.mb, i.method);
            }
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!coroutines.Contains(co)) continue;
                if (co.mb.destroyed) { coroutines.Remove(co); continue; }
                if (co.frame < Time.frameCount && co.until <= Time.t + Eps) Step(co);
            }
        }
    }
}
