// Not part of Unity: the host side of the engine stand-in, for the start and the tests only.
// It keeps every GameObject, runs the frame loop (Start, FixedUpdate, Update, Invoke, coroutines,
// LateUpdate, end of frame, deferred Destroy, scene loads) with a given delta time, gives the frames
// their input (keys, pointer, touches), registers assets for Resources.Load, holds the per-scene
// hooks that play the part of scene files, and resets all state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal class Invocation
        {
            public string method;
            public float due;
            public float rate;
        }

        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        internal static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>();

        /// <summary>Every line written through Debug.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>Also write each log line to the console.</summary>
        public static bool EchoLog;
        /// <summary>What each scene holds: run when a scene of that name loads, as its scene file would.</summary>
        public static readonly Dictionary<string, Action> SceneHooks = new Dictionary<string, Action>();
        /// <summary>The build settings' scene list: build index to scene name.</summary>
        public static readonly List<string> BuildScenes = new List<string>();
        /// <summary>Raised by Reset, so the other stand-ins clear their state too.</summary>
        public static event Action Resetting;

        public static void Reset()
        {
            foreach (GameObject go in s_Objects.ToList())
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components)
                    c.m_Destroyed = true;
            }
            s_Objects.Clear();
            s_PendingDestroy.Clear();
            s_Resources.Clear();
            Log.Clear();
            SceneHooks.Clear();
            BuildScenes.Clear();
            Time.ResetClock();
            Input.EndFrame();
            Input.s_Mouse = Vector3.zero;
            PlayerPrefs.Unload();
            SceneManagement.SceneManager.ResetScenes();
            if (Resetting != null)
                Resetting();
        }

        public static void RegisterResource(string path, Object asset)
        {
            s_Resources[path] = asset;
        }

        /// <summary>Loads a scene at once, as the player does for its first scene.</summary>
        public static void LoadScene(string name)
        {
            SceneManagement.SceneManager.Load(name);
        }

        /// <summary>A key or mouse button pressed in the next frame run, as a player presses it.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.s_Down.Add(key);
        }

        /// <summary>The mouse pointer's screen position, kept until moved again.</summary>
        public static void SetPointer(Vector3 position)
        {
            Input.s_Mouse = position;
        }

        /// <summary>The fingers on the screen in the next frame run.</summary>
        public static void SetTouches(params Touch[] touches)
        {
            Input.s_Touches = touches;
        }

        public static void RunFrames(int count, float deltaTime = 0.02f)
        {
            for (int i = 0; i < count; i++)
                RunFrame(deltaTime);
        }

        private static void RunFrame(float dt)
        {
            Time.Advance(dt);
            List<MonoBehaviour> live = Behaviours();
            foreach (MonoBehaviour mb in live)
                if (!mb.m_Started && !mb.m_Destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    mb.m_Started = true;
                    Call(mb, "Start");
                }
            // FixedUpdate runs exactly once per RunFrame, whatever the delta time, whereas Unity's
            // fixed timestep can call it zero or several times in one frame; the
            // WaitForFixedUpdate coroutines that follow also resume only after this single pass.
            foreach (MonoBehaviour mb in live)
                if (Alive(mb))
                    Call(mb, "FixedUpdate");
            StepCoroutines(c => c.m_Wait is WaitForFixedUpdate);
            foreach (MonoBehaviour mb in live)
                if (Alive(mb))
                    Call(mb, "Update");
            RunInvokes();
            StepCoroutines(c => !(c.m_Wait is WaitForFixedUpdate) && !(c.m_Wait is WaitForEndOfFrame));
            foreach (MonoBehaviour mb in live)
                if (Alive(mb))
                    Call(mb, "LateUpdate");
            // End-of-frame coroutines resume straight after LateUpdate, since nothing is rendered
            // here; Unity resumes them only after the frame has been rendered.
            StepCoroutines(c => c.m_Wait is WaitForEndOfFrame);
            foreach (KeyValuePair<Object, float> d in s_PendingDestroy.ToList())
                if (d.Value <= Time.time)
                {
                    s_PendingDestroy.Remove(d);
                    DestroyNow(d.Key);
                }
            SceneManagement.SceneManager.FinishPendingLoad();
            Input.EndFrame();
        }

        private static bool Alive(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.m_Started && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in s_Objects.ToList())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_Components.ToList())
                        if (c is MonoBehaviour && ((MonoBehaviour)c).enabled && !c.m_Destroyed)
                            list.Add((MonoBehaviour)c);
            return list;
        }

        private static void RunInvokes()
        {
            foreach (GameObject go in s_Objects.ToList())
                foreach (Component c in go.m_Components.ToList())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.m_Destroyed || mb.m_Invokes.Count == 0)
                        continue;
                    foreach (Invocation inv in mb.m_Invokes.ToList())
                    {
                        if (inv.due > Time.time || !mb.m_Invokes.Contains(inv) || mb.m_Destroyed)
                            continue;
                        if (inv.rate > 0f)
                            inv.due += inv.rate;
                        else
                            mb.m_Invokes.Remove(inv);
                        Call(mb, inv.method);
                    }
                }
        }

        private static void StepCoroutines(Func<Coroutine, bool> phase)
        {
            foreach (GameObject go in s_Objects.ToList())
                foreach (Component c in go.m_Components.ToList())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.m_Coroutines.Count == 0)
                        continue;
                    foreach (Coroutine co in mb.m_Coroutines.ToList())
                        if (!co.m_Done && phase(co) && co.Ready())
                            co.Step();
                }
        }

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            return s_Objects.Where(g => !g.m_Destroyed).ToList();
        }

        internal static void ScheduleDestroy(Object obj, float when)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, when));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed)
                return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                bool active = go.activeInHierarchy;
                foreach (Transform child in go.transform.m_Children.ToList())
                    DestroyNow(child.gameObject);
                foreach (Component c in go.m_Components.ToList())
                    DestroyComponent(c, active);
                if (go.transform.m_Parent != null)
                    go.transform.m_Parent.m_Children.Remove(go.transform);
                go.m_Destroyed = true;
                s_Objects.Remove(go);
                return;
            }
            Component comp = obj as Component;
            if (comp != null && !(comp is Transform))
            {
                DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                comp.gameObject.m_Components.Remove(comp);
                return;
            }
            obj.m_Destroyed = true;
        }

        private static void DestroyComponent(Component c, bool active)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.m_Awake)
            {
                if (active && mb.enabled)
                    Call(mb, "OnDisable");
                Call(mb, "OnDestroy");
            }
            if (mb != null)
            {
                mb.m_Invokes.Clear();
                foreach (Coroutine co in mb.m_Coroutines.ToList())
                    co.Stop();
            }
            c.m_Destroyed = true;
        }

        /// <summary>Awake and OnEnable for a component added to an active object.</summary>
        internal static void Awaken(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.m_Awake || mb.m_Destroyed)
                return;
            mb.m_Awake = true;
            Call(mb, "Awake");
            if (mb.enabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
                Call(mb, "OnEnable");
        }

        /// <summary>Runs Awake/OnEnable for a new tree (Instantiate) once it is in place.</summary>
        internal static void Activate(GameObject root)
        {
            if (root.activeInHierarchy)
                Propagate(root, true);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now != wasActive)
                Propagate(go, now, true);
        }

        // The object whose SetActive changed is visited even when it has just turned itself off.
        private static void Propagate(GameObject go, bool active, bool changed = false)
        {
            if ((!changed && !go.m_ActiveSelf) || go.m_Destroyed)
                return;
            foreach (Component c in go.m_Components.ToList())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed)
                    continue;
                if (active)
                {
                    if (!mb.m_Awake)
                        Awaken(mb);
                    else if (mb.enabled)
                        Call(mb, "OnEnable");
                }
                else
                {
                    if (mb.m_Awake && mb.enabled)
                        Call(mb, "OnDisable");
                    foreach (Coroutine co in mb.m_Coroutines.ToList())
                        co.Stop();
                }
            }
            foreach (Transform child in go.transform.m_Children.ToList())
                Propagate(child.gameObject, active);
        }

        private static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + ":" + name + ":" + argCount;
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && (argCount < 0 || m.GetParameters().Length == argCount))
                    {
                        found = m;
                        break;
                    }
            s_Methods[key] = found;
            return found;
        }

        /// <summary>Calls a script's method by name, as the engine calls its messages; an exception is logged.</summary>
        internal static object Call(MonoBehaviour mb, string method, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), method, args.Length);
            if (m == null && args.Length == 0)
                return null;
            if (m == null)
                m = FindMethod(mb.GetType(), method, 0);
            if (m == null)
                return null;
            return Invoke(mb, m, m.GetParameters().Length == 0 ? new object[0] : args);
        }

        /// <summary>SendMessage: the method with no parameter or with one; true when the script has it.</summary>
        internal static bool CallMessage(MonoBehaviour mb, string method, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), method, 1) ?? FindMethod(mb.GetType(), method, 0);
            if (m == null)
                return false;
            object result = Invoke(mb, m, m.GetParameters().Length == 0 ? new object[0] : new[] { value });
            if (result is System.Collections.IEnumerator && !IsMessage(method))
                mb.StartCoroutine((System.Collections.IEnumerator)result);
            return true;
        }

        private static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(mb, args);
                if (result is System.Collections.IEnumerator && m.ReturnType == typeof(System.Collections.IEnumerator) && IsMessage(m.Name))
                    mb.StartCoroutine((System.Collections.IEnumerator)result);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        private static bool IsMessage(string name)
        {
            return name == "Start" || name.StartsWith("OnTrigger") || name.StartsWith("OnCollision");
        }
    }
}
