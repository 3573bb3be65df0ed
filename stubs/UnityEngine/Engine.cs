// Stand-in for the Unity engine (UnityEngine): the frame loop and life cycle. Engine is a
// stand-in-only class that tests and the example drive; Time, coroutines (Coroutine,
// WaitForSeconds, AsyncOperation) and scene loading also live here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Stand-in only. One Step is one frame: scene load progress, pending Start calls, FixedUpdate,
    /// Update, coroutines, Animation events, LateUpdate, OnGUI, then the frame's Destroy requests.
    /// Methods are found by name with any visibility, as Unity does. Exceptions thrown by a script
    /// call are logged (Debug.LogException) and the frame goes on.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Simulates Unity's player loop in static state. s_Scene holds every registered
        /// GameObject. GameObject, Component and Behaviour code calls back into Register,
        /// AddComponent, ActiveChanged, EnabledChanged, QueueDestroy and StartCoroutine. Those
        /// calls turn state changes into Awake, OnEnable, Start, OnDisable and OnDestroy calls,
        /// which are found by reflection and cached per type and name. Step turns the wall clock
        /// into the values Time reads. The loops walk over snapshots, so scripts may add or remove
        /// objects while a frame runs. Only the destroy queue and the method cache take locks.
        /// </summary>
        static readonly List<GameObject> s_Scene = new List<GameObject>();
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<AsyncOperation> s_Loads = new List<AsyncOperation>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static double s_LastFrame;
        static bool s_InStep;

        internal static float s_Time;
        internal static float s_DeltaTime;
        internal static float s_TimeScale = 1;
        internal static int s_FrameCount;

        internal static double RealTime => s_Clock.Elapsed.TotalSeconds;

        static Engine()
        {
            // Learns the finalizer thread, so Destroy calls from finalizers can be refused.
            Probe();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void Probe() => new FinalizerProbe();

        sealed class FinalizerProbe
        {
            internal static int s_Thread = -1;

            ~FinalizerProbe()
            {
                s_Thread = Environment.CurrentManagedThreadId;
            }
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            if (s_InStep) throw new InvalidOperationException("Engine.Step can't be called from inside a frame.");
            s_InStep = true;
            try
            {
                double now = RealTime;
                // Real elapsed time goes in uncapped, so a long pause between steps gives one
                // large deltaTime, whereas Unity caps it at Time.maximumDeltaTime.
                s_DeltaTime = (float)(now - s_LastFrame) * s_TimeScale;
                s_LastFrame = now;
                s_Time += s_DeltaTime;
                s_FrameCount++;
                ProcessLoads();
                RunPendingStarts();
                // Unity runs FixedUpdate on a fixed timestep, zero or several times per frame;
                // here each script gets exactly one call per frame, whatever the frame's length.
                CallAll("FixedUpdate");
                CallAll("Update");
                RunCoroutines();
                foreach (GameObject go in SceneSnapshot())
                {
                    if (go.m_Destroyed || !go.activeInHierarchy) continue;
                    foreach (Component c in go.m_Components.ToArray())
                    {
                        if (c is Animation a && a.isActiveAndEnabled) a.Tick();
                    }
                }
                CallAll("LateUpdate");
                GUI.BeginPass();
                // Unity may call OnGUI several times a frame, once per GUI event such as layout
                // and repaint; here each script gets a single call per frame.
                CallAll("OnGUI");
                GUI.EndPass();
                ProcessDestroys();
                Input.EndFrame();
            }
            finally
            {
                s_InStep = false;
            }
        }

        /// <summary>Steps frames until seconds of real time have passed, at most Application.targetFrameRate (else 60) per second.</summary>
        public static void Run(float seconds)
        {
            var sw = Stopwatch.StartNew();
            do
            {
                Frame(sw);
            }
            while (sw.Elapsed.TotalSeconds < seconds);
        }

        /// <summary>Steps frames until condition holds (true) or timeoutSeconds of real time pass (false).</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
        {
            var sw = Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.Elapsed.TotalSeconds >= timeoutSeconds) return false;
                Frame(sw);
            }
            return true;
        }

        static void Frame(Stopwatch sw)
        {
            double start = sw.Elapsed.TotalSeconds;
            Step();
            int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
            double wait = start + 1.0 / fps - sw.Elapsed.TotalSeconds;
            Thread.Sleep(wait > 0 ? (int)Math.Ceiling(wait * 1000) : 1);
        }

        /// <summary>
        /// Destroys every scene object now (OnDisable/OnDestroy run), drops coroutines, pending
        /// destroys and scene loads, Input state, GUI and Handheld records and loaded bundles, and
        /// restarts game time at 0 with timeScale 1. PlayerPrefs and platform/language overrides stay.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in SceneSnapshot())
            {
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
            }
            s_Scene.Clear();
            s_PendingStart.Clear();
            foreach (Coroutine co in s_Coroutines) co.m_Done = true;
            s_Coroutines.Clear();
            lock (s_PendingDestroy) s_PendingDestroy.Clear();
            s_Loads.Clear();
            Input.Clear();
            GUI.Clear();
            Handheld.PlayedMovies.Clear();
            AssetBundle.ForgetAll();
            s_Time = 0;
            s_DeltaTime = 0;
            s_TimeScale = 1;
            s_FrameCount = 0;
            s_LastFrame = RealTime;
        }

        internal static void Register(GameObject go) => s_Scene.Add(go);
        internal static GameObject[] SceneSnapshot() => s_Scene.ToArray();

        // ---------------------------------------------------------------- life cycle

        static MethodInfo FindMethod(Type type, string name)
        {
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue((type, name), out MethodInfo found)) return found;
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                    if (found != null) break;
                }
                s_Methods[(type, name)] = found;
                return found;
            }
        }

        /// <summary>Calls a life-cycle message; script exceptions are logged, not thrown.</summary>
        static void Call(Component c, string message)
        {
            try
            {
                if (!(c is MonoBehaviour))
                {
                    c.OnEngine(message);
                    return;
                }
                MethodInfo m = FindMethod(c.GetType(), message);
                if (m == null) return;
                object result = m.Invoke(c, null);
                if (message == "Start" && result is IEnumerator routine) StartCoroutine((MonoBehaviour)c, routine);
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        static void CallAll(string message)
        {
            foreach (GameObject go in SceneSnapshot())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.m_Started && mb.m_Enabled && !mb.m_Destroyed && go.activeInHierarchy) Call(mb, message);
                }
            }
        }

        static void RunPendingStarts()
        {
            for (int guard = 0; s_PendingStart.Count > 0 && guard < 100; guard++)
            {
                MonoBehaviour[] pending = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (MonoBehaviour mb in pending)
                {
                    if (mb.m_Started || mb.m_Destroyed || !mb.m_Enabled || !mb.m_GameObject.activeInHierarchy) continue;
                    mb.m_Started = true;
                    Call(mb, "Start");
                }
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
            {
                throw new ArgumentException("AddComponent: " + type + " is not a component type that can be added.");
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
                }
            }
            var c = (Component)Serializer.Create(type);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            Serializer.FillDefaults(c, 0);
            if (go.m_InScene && go.activeInHierarchy)
            {
                c.m_Awoken = true;
                Call(c, "Awake");
                Enable(c);
            }
            return c;
        }

        static void Enable(Component c)
        {
            if (c.m_Destroyed || c.m_EnableCalled || !c.m_GameObject.activeInHierarchy) return;
            if (c is Behaviour b && !b.m_Enabled) return;
            c.m_EnableCalled = true;
            Call(c, "OnEnable");
            if (c is MonoBehaviour mb && !mb.m_Started && !s_PendingStart.Contains(mb)) s_PendingStart.Add(mb);
        }

        static void Disable(Component c)
        {
            if (!c.m_EnableCalled) return;
            c.m_EnableCalled = false;
            Call(c, "OnDisable");
        }

        /// <summary>go has just become active in the hierarchy: Awake and OnEnable down the tree.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) return;
                if (c.m_Destroyed) continue;
                if (!c.m_Awoken)
                {
                    c.m_Awoken = true;
                    Call(c, "Awake");
                }
                Enable(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.activeInHierarchy) Activate(child.m_GameObject);
            }
        }

        /// <summary>go has just become inactive in the hierarchy: OnDisable down the tree, coroutines stop.</summary>
        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour mb) StopCoroutines(mb, null);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
            }
        }

        internal static void ActiveChanged(GameObject go, bool before)
        {
            if (!go.m_InScene || go.m_Destroyed) return;
            bool after = go.activeInHierarchy;
            if (before == after) return;
            if (after) Activate(go);
            else Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_GameObject == null || !b.m_GameObject.m_InScene || !b.m_Awoken) return;
            if (b.m_Enabled) Enable(b);
            else Disable(b);
        }

        // ---------------------------------------------------------------- destroy

        /// <summary>Unity refuses Destroy off the main thread; here a call from a finalizer is ignored.</summary>
        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj is null || Environment.CurrentManagedThreadId == FinalizerProbe.s_Thread) return;
            lock (s_PendingDestroy) s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, s_Time + delay));
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 10; guard++)
            {
                var due = new List<Object>();
                lock (s_PendingDestroy)
                {
                    s_PendingDestroy.RemoveAll(p =>
                    {
                        if (p.Value > s_Time) return false;
                        due.Add(p.Key);
                        return true;
                    });
                }
                if (due.Count == 0) return;
                foreach (Object obj in due) DestroyNow(obj);
            }
        }

        /// <summary>Destroys now; a loaded template (not in the scene) only with allowAssets, as Unity refuses.</summary>
        internal static void DestroyNow(Object obj, bool allowAssets = false)
        {
            if (obj is null || obj.m_Destroyed) return;
            GameObject owner = obj as GameObject ?? (obj as Component)?.m_GameObject;
            if (owner != null && !owner.m_InScene && !allowAssets)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            if (obj is GameObject go)
            {
                if (go.m_InScene && go.activeInHierarchy) Deactivate(go);
                CallOnDestroy(go);
                if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
                MarkDestroyed(go);
                s_Scene.RemoveAll(g => g.m_Destroyed);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                Disable(c);
                if (c.m_Awoken) Call(c, "OnDestroy");
                if (c is MonoBehaviour mb) StopCoroutines(mb, null);
                c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Awoken && !c.m_Destroyed) Call(c, "OnDestroy");
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) CallOnDestroy(child.m_GameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components)
            {
                c.m_Destroyed = true;
                if (c is MonoBehaviour mb) StopCoroutines(mb, null);
            }
            foreach (Transform child in go.m_Transform.m_Children) MarkDestroyed(child.m_GameObject);
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (go == null) return;
            if (go.m_Transform.m_Parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_KeepOnLoad = true;
        }

        // ---------------------------------------------------------------- messages

        /// <summary>Methods named methodName with 0 parameters, or 1 parameter that takes value.</summary>
        static List<MethodInfo> FindReceivers(Type type, string name, object value)
        {
            var result = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != name) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 || (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))))
                    {
                        result.Add(m);
                    }
                }
                if (result.Count > 0) break;
            }
            result.Sort((a, b) => b.GetParameters().Length - a.GetParameters().Length);
            return result;
        }

        internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            if (go.activeInHierarchy)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                    List<MethodInfo> ms = FindReceivers(c.GetType(), name, value);
                    if (ms.Count == 0) continue;
                    received = true;
                    Invoke(c, ms[0], ms[0].GetParameters().Length == 1 ? new[] { value } : null);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }

        /// <summary>Animation event: the method gets the event's parameter matching its parameter type.</summary>
        internal static void SendAnimationEvent(GameObject go, AnimationEvent evt, string clipName)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && !received; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        ParameterInfo[] ps = m.GetParameters();
                        if (m.Name != evt.functionName || ps.Length > 1) continue;
                        object arg = null;
                        if (ps.Length == 1)
                        {
                            Type pt = ps[0].ParameterType;
                            arg = pt == typeof(string) ? evt.stringParameter : pt == typeof(float) ? evt.floatParameter
                                : pt == typeof(int) ? evt.intParameter : pt == typeof(AnimationEvent) ? evt : (object)evt.objectReferenceParameter;
                        }
                        received = true;
                        try
                        {
                            Invoke(c, m, ps.Length == 1 ? new[] { arg } : null);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                        break;
                    }
                }
            }
            if (!received)
            {
                Debug.LogError("AnimationEvent '" + evt.functionName + "' on animation '" + clipName + "' has no receiver! Are you missing a component?");
            }
        }

        static void Invoke(Component c, MethodInfo m, object[] args)
        {
            try
            {
                m.Invoke(c, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            GameObject go = owner.m_GameObject;
            if (owner.m_Destroyed || !go.m_InScene || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + go.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, object which)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Owner == owner && (which == null || which == co || which == co.m_Routine)) Finish(co);
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Coroutines.Remove(co);
        }

        static void Advance(Coroutine co)
        {
            co.m_LastFrame = s_FrameCount;
            bool more;
            try
            {
                more = co.m_Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || co.m_Done)
            {
                Finish(co);
                return;
            }
            object y = co.m_Routine.Current;
            co.m_Wait = y;
            if (y is WaitForSeconds w) co.m_WaitUntil = s_Time + w.m_Seconds;
            else if (y is IEnumerator nested) co.m_Wait = StartCoroutine(co.m_Owner, nested);
        }

        static bool Ready(Coroutine co)
        {
            if (co.m_LastFrame == s_FrameCount) return false;
            switch (co.m_Wait)
            {
                case WaitForSeconds _: return s_Time >= co.m_WaitUntil;
                case WWW www: return www.isDone;
                case AsyncOperation op: return op.isDone;
                case Coroutine nested: return nested.m_Done;
                default: return true;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.activeInHierarchy) Finish(co);
                else if (Ready(co)) Advance(co);
            }
        }

        // ---------------------------------------------------------------- scene loading

        internal static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation { m_SceneName = name };
            s_Loads.Add(op);
            return op;
        }

        /// <summary>Progress climbs 0.3 a frame to 0.9; then, once activation is allowed, the next frame activates.</summary>
        static void ProcessLoads()
        {
            foreach (AsyncOperation op in s_Loads.ToArray())
            {
                if (op.m_Progress < 0.9f)
                {
                    op.m_Progress = Math.Min(0.9f, op.m_Progress + 0.3f);
                }
                else if (op.allowSceneActivation)
                {
                    s_Loads.Remove(op);
                    foreach (GameObject go in SceneSnapshot())
                    {
                        if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_KeepOnLoad) DestroyNow(go);
                    }
                    op.m_Progress = 1;
                    op.m_IsDone = true;
                }
            }
        }
    }

    public static class Time
    {
        /// <summary>Game time at the start of this frame (scaled), 0 after Engine.Reset.</summary>
        public static float time => Engine.s_Time;
        /// <summary>Real seconds since the previous frame, times timeScale.</summary>
        public static float deltaTime => Engine.s_DeltaTime;
        /// <summary>
        /// The stopwatch starts when the Engine type is first used, so this counts from then rather
        /// than from application start as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)Engine.RealTime;
        public static int frameCount => Engine.s_FrameCount;

        public static float timeScale
        {
            get { return Engine.s_TimeScale; }
            set { Engine.s_TimeScale = value; }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal object m_Wait;
        internal float m_WaitUntil;
        internal int m_LastFrame;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
        }
    }

    /// <summary>A level load (Application.LoadLevelAsync) or an already finished operation.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal string m_SceneName;
        internal float m_Progress;
        internal bool m_IsDone;

        public bool isDone => m_IsDone;
        public float progress => m_Progress;
        public bool allowSceneActivation { get; set; } = true;
    }
}
