// Stand-in for the Unity engine's player loop (frame loop, coroutines, Time), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // The host's and tests' handle on the frame loop (not a Unity API).
    public static class EngineLoop
    {
        static readonly object gate = new object();
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static bool QuitRequested { get; internal set; }

        // One frame: Awake for new behaviours, a pending scene load (sceneLoaded), Start, FixedUpdate per elapsed fixed step, Update, coroutines, animation clips, LateUpdate, then due Destroys.
        public static void Frame()
        {
            Time.BeginFrame();
            // Awake waits for the next Frame here, and no OnEnable or OnDisable is ever sent;
            // Unity sends Awake and OnEnable as soon as an active object is created or activated.
            foreach (var b in Live())
                if (!b.awoken && b.gameObject.activeInHierarchy) { b.awoken = true; Send(b, "Awake"); }
            SceneManagement.SceneManager.FinishPendingLoad();
            foreach (var b in Live())
                if (b.awoken && !b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    if (Send(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
                }
            while (Time.BeginFixedStep())
            {
                foreach (var b in Running()) Send(b, "FixedUpdate");
                Time.EndFixedStep();
            }
            foreach (var b in Running()) Send(b, "Update");
            RunCoroutines();
            Animator.AdvanceAll();
            foreach (var b in Running()) Send(b, "LateUpdate");
            List<Object> due;
            lock (gate) { due = doomed.Where(d => d.at <= Time.time).Select(d => d.obj).ToList(); doomed.RemoveAll(d => d.at <= Time.time); }
            foreach (var o in due) DestroyNow(o);
        }

        public static void Quit()
        {
            foreach (var b in Live()) if (b.gameObject.activeInHierarchy) Send(b, "OnApplicationQuit");
        }

        public static void Reset()
        {
            lock (gate) { roots.Clear(); behaviours.Clear(); coroutines.Clear(); doomed.Clear(); }
            QuitRequested = false;
            Time.timeScale = 1f;
            SceneManagement.SceneManager.Reset();
        }

        static List<MonoBehaviour> Live()
        {
            lock (gate)
            {
                behaviours.RemoveAll(b => b.destroyed);
                return behaviours.Where(b => b.gameObject != null && !b.gameObject.isAsset).ToList();
            }
        }

        static IEnumerable<MonoBehaviour> Running() => Live().Where(b => b.started && !b.destroyed && b.isActiveAndEnabled);

        internal static object Send(MonoBehaviour b, string message, params object[] args)
        {
            var m = Message(b.GetType(), message, args.Length);
            if (m == null) return null;
            try { return m.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        static MethodInfo Message(Type type, string name, int argc)
        {
            lock (messages)
            {
                if (messages.TryGetValue((type, name), out var m)) return m;
                for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.ContainsGenericParameters);
                return messages[(type, name)] = m;
            }
        }

        // The engine's own components have no messages to receive.
        internal static void Register(MonoBehaviour b)
        {
            if (b.GetType().Assembly != typeof(EngineLoop).Assembly) lock (gate) behaviours.Add(b);
        }
        public static GameObject[] Roots() { lock (gate) return roots.Where(r => !r.destroyed).ToArray(); }
        internal static void UnloadScene() { foreach (var r in Roots()) if (!r.keptOnLoad) DestroyNow(r); }
        internal static void AddRoot(GameObject g) { lock (gate) if (!g.isAsset && !roots.Contains(g)) roots.Add(g); }
        internal static void RemoveRoot(GameObject g) { lock (gate) roots.Remove(g); }

        internal static List<GameObject> AllInScene()
        {
            var all = new List<GameObject>();
            List<GameObject> top;
            lock (gate) top = roots.ToList();
            void Walk(Transform t) { all.Add(t.gameObject); foreach (var c in t.children.ToList()) Walk(c); }
            foreach (var r in top) if (!r.destroyed) Walk(r.transform);
            return all;
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj is null) return;
            lock (gate) doomed.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            switch (obj)
            {
                case GameObject g:
                    var t = g.transform;
                    if (t.parent_ != null) { t.parent_.children.Remove(t); t.parent_ = null; } else RemoveRoot(g);
                    MarkDestroyed(g);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    break;
                case Component c:
                    c.destroyed = true;
                    c.gameObject?.components.Remove(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        /// <summary>
        /// Only flags are set here, and no OnDestroy is sent, unlike Unity, which calls OnDestroy
        /// on the destroyed object's behaviours.
        /// </summary>
        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (var c in g.components) c.destroyed = true;
            foreach (var child in g.transform.children.ToList()) MarkDestroyed(child.gameObject);
        }

        /// <summary>
        /// Starts and steps the routine even when the owner's object is inactive; Unity refuses to
        /// start a coroutine on an inactive object and logs an error.
        /// </summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            lock (gate) coroutines.Add(c);
            Step(c);
            return c;
        }

        static void RunCoroutines()
        {
            List<Coroutine> list;
            lock (gate) list = coroutines.ToList();
            foreach (var c in list)
            {
                if (c.done || c.lastFrame == Time.frameCount) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (Ready(c)) Step(c);
            }
        }

        static bool Ready(Coroutine c) => c.wait switch
        {
            float at => Time.time >= at,
            CustomYieldInstruction y => !y.keepWaiting,
            AsyncOperation op => op.isDone,
            Coroutine other => other.done,
            _ => true,
        };

        static void Step(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            while (c.stack.Count > 0 && !c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); break; }
                if (!more) { c.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y is WaitForSeconds w ? Time.time + w.seconds : y;
                return;
            }
            Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            lock (gate) coroutines.Remove(c);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal bool done;
        internal int lastFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame = -1;
        static float scaledTime, delta, fixedTime_;
        static bool inFixed;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// A constant here, while Unity's Time.maximumDeltaTime is settable, with a default of one
        /// third of a second.
        /// </summary>
        const float maximumDeltaTime = 1f / 3f;
        public static float deltaTime => inFixed ? fixedDeltaTime : delta;
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedUnscaledDeltaTime => timeScale > 0f ? fixedDeltaTime / timeScale : fixedDeltaTime;
        public static float time => inFixed ? fixedTime_ : scaledTime;
        /// <summary>
        /// Internal here, while Unity's Time.frameCount is public.
        /// </summary>
        internal static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            var now = clock.Elapsed.TotalSeconds;
            unscaledDeltaTime = lastFrame < 0 ? 0f : (float)(now - lastFrame);
            lastFrame = now;
            delta = Math.Min(unscaledDeltaTime, maximumDeltaTime) * timeScale;
            scaledTime += delta;
            frameCount++;
        }

        internal static bool BeginFixedStep()
        {
            if (fixedDeltaTime <= 0f || fixedTime_ + fixedDeltaTime > scaledTime) return false;
            fixedTime_ += fixedDeltaTime;
            inFixed = true;
            return true;
        }

        internal static void EndFixedStep() => inFixed = false;
    }
}
