// Stand-in only (no such class in Unity): runs the engine's frames with a simulated clock of 1/60 s
// a frame, and does the engine's part of the life cycle: Awake/OnEnable/Start/OnDisable/OnDestroy,
// FixedUpdate with the physics step, Update, coroutines, LateUpdate, end of frame, Instantiate and
// Destroy. An exception thrown from a message or coroutine is logged and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Steps a simulated world one frame at a time, keeping every registered object, component,
    /// script awaiting Start, coroutine and pending destroy in static lists that Reset clears, and
    /// writing the Time fields itself. Step first runs as many fixed steps as the scaled frame time
    /// owes. It then runs the per-frame phases and last the queued destroys. Message methods are
    /// looked up once per type and name by reflection and cached, misses included. Clone copies a
    /// whole subtree, copies serialized fields so that references inside it point at the copies,
    /// then wakes the copy if it is active.
    /// </summary>
    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static float fixedDeltaTime = 0.02f;
        public static float timeScale = 1;
        public static float realtimeSinceStartup;
        public static int frameCount;
    }

    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        static List<GameObject> sObjects = new List<GameObject>();
        static List<Component> sComponents = new List<Component>();
        static List<MonoBehaviour> sPendingStart = new List<MonoBehaviour>();
        static List<Coroutine> sCoroutines = new List<Coroutine>();
        static List<Object> sPendingDestroy = new List<Object>();
        static Dictionary<Type, Dictionary<string, MethodInfo>> sMethods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static float sFixedAccumulator;
        static int sPhase;
        static GameObject sPrefabs;

        /// <summary>Every log line since the last Reset, as printed.</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>An inactive holder: objects under it never wake, and Instantiate makes live copies.</summary>
        public static GameObject Prefabs
        {
            get
            {
                if (sPrefabs == null)
                {
                    sPrefabs = new GameObject("Prefabs");
                    sPrefabs.SetActive(false);
                }
                return sPrefabs;
            }
        }

        /// <summary>A new world: every object gone, the clock, random numbers, screen and input as at start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in sObjects) go.mDestroyed = true;
            foreach (Component c in sComponents) c.mDestroyed = true;
            sObjects.Clear();
            sComponents.Clear();
            sPendingStart.Clear();
            sCoroutines.Clear();
            sPendingDestroy.Clear();
            sPrefabs = null;
            sFixedAccumulator = 0;
            Time.time = 0;
            Time.deltaTime = 0;
            Time.timeScale = 1;
            Time.realtimeSinceStartup = 0;
            Time.frameCount = 0;
            Random.Seed(1);
            Screen.SetResolution(1280, 720, true);
            Input.touches = new Touch[0];
            Application.ResetEvents();
            Log.Clear();
        }

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>One frame: fixed steps with physics, Update, coroutines, LateUpdate, end of frame, destroys.</summary>
        public static void Step()
        {
            Time.frameCount++;
            // This stub advances realtimeSinceStartup by the simulated frame and ignores
            // timeScale, whereas Unity reads the real clock.
            Time.realtimeSinceStartup += FrameTime;
            float dt = FrameTime * Time.timeScale;

            sFixedAccumulator += dt;
            while (Time.timeScale > 0 && sFixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                sFixedAccumulator -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunStarts();
                Broadcast("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                ResumeCoroutines(typeof(WaitForFixedUpdate));
            }

            Time.time += dt;
            Time.deltaTime = dt;
            RunStarts();
            Broadcast("Update");
            ResumeCoroutines(null);
            foreach (Component c in sComponents.ToArray())
            {
                Animator a = c as Animator;
                if (a != null && a.isActiveAndEnabled) a.Advance(dt);
            }
            Broadcast("LateUpdate");
            ResumeCoroutines(typeof(WaitForEndOfFrame));
            DestroyPending();
        }

        internal static void Register(GameObject go) { sObjects.Add(go); }
        internal static void Register(Component c) { sComponents.Add(c); }

        internal static IEnumerable<Component> Components { get { return sComponents; } }

        internal static GameObject FindObject(string name) { return sObjects.Find(go => go.name == name && go.activeInHierarchy); }

        // ---- messages ----

        static MethodInfo FindMethod(Type t, string name)
        {
            Dictionary<string, MethodInfo> methods;
            if (!sMethods.TryGetValue(t, out methods))
            {
                methods = new Dictionary<string, MethodInfo>();
                sMethods[t] = methods;
            }
            MethodInfo m;
            if (!methods.TryGetValue(name, out m))
            {
                for (Type s = t; s != null && s != typeof(MonoBehaviour) && m == null; s = s.BaseType)
                {
                    foreach (MethodInfo candidate in s.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (candidate.Name == name && candidate.GetParameters().Length <= 1) { m = candidate; break; }
                    }
                }
                methods[name] = m;
            }
            return m;
        }

        /// <summary>Calls a message on a script if it has it; returns whether it had it.</summary>
        internal static bool Send(MonoBehaviour b, string name, object arg = null)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m == null) return false;
            Invoke(b, m, m.GetParameters().Length == 0 ? null : new object[] { arg });
            return true;
        }

        static void Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        /// <summary>Sends a message to every component on an object, as collisions and triggers do.</summary>
        internal static void SendToObject(GameObject go, string name, object arg)
        {
            foreach (Component c in go.mComponents.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b.mLive && !b.mDestroyed) Send(b, name, arg);
            }
        }

        static void Broadcast(string name)
        {
            foreach (Component c in sComponents.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && b.mLive && b.mStarted && b.enabled && !b.mDestroyed) Send(b, name);
            }
        }

        static void RunStarts()
        {
            bool started = true;
            while (started)
            {
                started = false;
                foreach (MonoBehaviour b in sPendingStart.ToArray())
                {
                    if (!b.mDestroyed && !b.mStarted && (!b.mLive || !b.enabled)) continue;
                    sPendingStart.Remove(b);
                    if (b.mDestroyed || b.mStarted) continue;
                    b.mStarted = true;
                    started = true;
                    Send(b, "Start");
                }
            }
        }

        // ---- life cycle ----

        /// <summary>A component added to an active object: Awake, then OnEnable.</summary>
        internal static void Wake(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null)
            {
                c.OnEngineEnable();
                return;
            }
            if (!b.mAwoken)
            {
                b.mAwoken = true;
                Send(b, "Awake");
            }
            if (!b.mLive && b.enabled && b.gameObject.activeInHierarchy && !b.mDestroyed)
            {
                b.mLive = true;
                if (!b.mStarted) sPendingStart.Add(b);
                Send(b, "OnEnable");
            }
        }

        static void Sleep(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null)
            {
                c.OnEngineDisable();
                return;
            }
            StopCoroutines(b);
            if (b.mLive)
            {
                b.mLive = false;
                Send(b, "OnDisable");
            }
        }

        /// <summary>After SetActive or a new parent: wakes or sleeps the subtree whose activity changed.</summary>
        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) WakeTree(go); else SleepTree(go);
        }

        static void WakeTree(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.mComponents.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.mDestroyed) Wake(c);
            }
            foreach (Transform child in go.mTransform.mChildren.ToArray()) WakeTree(child.gameObject);
        }

        static void SleepTree(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray()) Sleep(c);
            foreach (Transform child in go.mTransform.mChildren.ToArray())
            {
                if (child.gameObject.mActiveSelf) SleepTree(child.gameObject);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.gameObject.activeInHierarchy) return;
            MonoBehaviour m = b as MonoBehaviour;
            if (m == null)
            {
                if (b.enabled) b.OnEngineEnable(); else b.OnEngineDisable();
            }
            else if (b.enabled)
            {
                Wake(m);
            }
            else if (m.mLive)
            {
                m.mLive = false;
                Send(m, "OnDisable");
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { mRoutine = routine, mOwner = owner };
            sCoroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in sCoroutines)
            {
                if (co.mOwner == (object)owner) co.mDone = true;
            }
        }

        static void Advance(Coroutine co)
        {
            try
            {
                if (!co.mRoutine.MoveNext())
                {
                    co.mDone = true;
                    return;
                }
            }
            catch (Exception e)
            {
                co.mDone = true;
                Debug.LogException(e);
                return;
            }
            co.mWait = co.mRoutine.Current;
            co.mYieldFrame = Time.frameCount;
            co.mYieldPhase = sPhase;
            WaitForSeconds seconds = co.mWait as WaitForSeconds;
            if (seconds != null) co.mWakeTime = Time.time + seconds.mSeconds;
        }

        /// <summary>Resumes the coroutines waiting on a kind: WaitForFixedUpdate, WaitForEndOfFrame, or
        /// null for those after Update (null, WaitForSeconds or any other value).</summary>
        static void ResumeCoroutines(Type kind)
        {
            int phase = ++sPhase;
            foreach (Coroutine co in sCoroutines.ToArray())
            {
                if (co.mDone || co.mYieldPhase >= phase) continue;
                Type waiting = co.mWait is WaitForFixedUpdate || co.mWait is WaitForEndOfFrame ? co.mWait.GetType() : null;
                if (waiting != kind) continue;
                if (kind == null)
                {
                    if (co.mYieldFrame >= Time.frameCount) continue;
                    if (co.mWait is WaitForSeconds && Time.time < co.mWakeTime - 1e-5f) continue;
                }
                Advance(co);
            }
            sCoroutines.RemoveAll(c => c.mDone);
        }

        // ---- Instantiate and Destroy ----

        internal static Object Clone(Object original)
        {
            Component comp = original as Component;
            GameObject source = comp != null ? comp.gameObject : (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(source, null, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            }
            root.mActiveSelf = source.mActiveSelf;
            if (root.mActiveSelf) WakeTree(root);
            return comp != null ? map[comp] : root;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = src.mTransform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            go.mActiveSelf = parent != null && src.mActiveSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            go.mTransform.CopyLocal(src.mTransform);
            if (parent != null) go.mTransform.mParent = parent;
            if (parent != null) parent.mChildren.Add(go.mTransform);
            map[src] = go;
            map[src.mTransform] = go.mTransform;
            foreach (Component c in src.mComponents)
            {
                if (c is Transform || c.mDestroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.mGameObject = go;
                if (c is Behaviour) ((Behaviour)copy).mEnabled = ((Behaviour)c).mEnabled;
                go.mComponents.Add(copy);
                Register(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.mTransform.mChildren) CloneTree(child.gameObject, go.mTransform, map);
            return go;
        }

        static bool IsEngineType(Type t) { return t.Assembly == typeof(Engine).Assembly && t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace == "TMPro"); }

        /// <summary>Copies serialized fields: all fields of engine components; public and [SerializeField]
        /// fields of scripts. References into the copied subtree point at the copies.</summary>
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engine ? f.IsNotSerialized : !IsSerialized(f)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            Type t = f.FieldType;
            if (t.IsArray) t = t.GetElementType();
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || IsOwnSerializable(t);
        }

        static bool IsOwnSerializable(Type t) { return t.IsSerializable && t.Assembly == typeof(Engine).Assembly; }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            Object o = v as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v;
            Array array = v as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            IList list = v as IList;
            if (list != null && t.IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (t.IsValueType || IsOwnSerializable(t))
            {
                object copy = t.IsValueType ? v : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                for (Type s = t; s != null && s != typeof(object); s = s.BaseType)
                {
                    foreach (FieldInfo f in s.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(copy, CopyValue(f.GetValue(v), map));
                    }
                }
                return copy;
            }
            return v;
        }

        /// <summary>Destroys at the end of the frame: OnDisable, then OnDestroy.</summary>
        internal static void Destroy(Object o)
        {
            if (o != null && !sPendingDestroy.Contains(o)) sPendingDestroy.Add(o);
        }

        static void DestroyPending()
        {
            while (sPendingDestroy.Count > 0)
            {
                Object o = sPendingDestroy[0];
                sPendingDestroy.RemoveAt(0);
                if (o.mDestroyed) continue;
                GameObject go = o as GameObject;
                Component c = o as Component;
                if (go != null)
                {
                    if (go.activeInHierarchy) SleepTree(go);
                    DestroyTree(go);
                    go.mTransform.DetachFromParent();
                }
                else if (c != null)
                {
                    if (c.gameObject.activeInHierarchy) Sleep(c);
                    DestroyComponent(c);
                    c.gameObject.mComponents.Remove(c);
                }
                else
                {
                    o.mDestroyed = true;
                }
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.mTransform.mChildren.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.mComponents.ToArray()) DestroyComponent(c);
            go.mDestroyed = true;
            sObjects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null)
            {
                StopCoroutines(b);
                if (b.mAwoken) Send(b, "OnDestroy");
            }
            c.mDestroyed = true;
            sComponents.Remove(c);
        }
    }
}
