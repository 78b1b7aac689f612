// Stand-in for the Unity engine's player loop: one frame loop with a clock. Tests step it with
// simulated time, the host steps it in real time. Also the coroutine scheduler, Time and the
// yield instructions.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class FrameLoop
    {
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(float time, Action action)> timers = new List<(float, Action)>();
        static readonly List<Action<float>> systems = new List<Action<float>>();
        static int external;

        /// <summary>Runs an action at the start of the next frame, on the loop's thread; callable from any thread.</summary>
        public static void Post(Action action) { posted.Enqueue(action); }

        /// <summary>Work done outside the loop (an HTTP request) that will Post its result.</summary>
        public static void BeginExternal() { Interlocked.Increment(ref external); }
        public static void EndExternal() { Interlocked.Decrement(ref external); }
        public static bool Idle => external == 0 && posted.IsEmpty;

        internal static void AddSystem(Action<float> update) { if (!systems.Contains(update)) systems.Add(update); }
        internal static void Register(Behaviour b) { behaviours.Add(b); }
        internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }

        internal static void After(float seconds, Action action) { timers.Add((Time.time + seconds, action)); }

        /// <summary>One frame: posted actions, timers, scene loads, Start, Update, coroutines, tweens, LateUpdate, end of frame, destruction.</summary>
        public static void Step(float deltaTime = 1f / 30f)
        {
            Time.Advance(deltaTime);
            while (posted.TryDequeue(out Action a)) Guard(a);
            foreach (var timer in timers.Where(t => t.time <= Time.time).ToList()) { timers.Remove(timer); Guard(timer.action); }
            SceneManager.ProcessRequests();
            Input.BeginFrame();
            foreach (Behaviour b in Live())
            {
                if (b.started || !b.enabled || !b.gameObject.activeInHierarchy) continue;
                b.started = true;
                Lifecycle.Send(b, "Start");
            }
            // FixedUpdate is sent exactly once per Step, after Start and before Update, and
            // fixedDeltaTime plays no part in it. Unity instead runs FixedUpdate zero or more
            // times per frame, in steps of Time.fixedDeltaTime. With a 1/30 s frame and the
            // default 0.02, Unity gives one call on some frames and two on others.
            foreach (Behaviour b in Live()) if (b.started && b.isActiveAndEnabled) Lifecycle.Send(b, "FixedUpdate");
            foreach (Behaviour b in Live()) if (b.started && b.isActiveAndEnabled) Lifecycle.Send(b, "Update");
            ResumeCoroutines(false);
            foreach (Action<float> system in systems.ToList()) Guard(() => system(Time.deltaTime));
            foreach (Behaviour b in Live()) if (b.started && b.isActiveAndEnabled) Lifecycle.Send(b, "LateUpdate");
            ResumeCoroutines(true);
            foreach (Object o in destroyQueue.ToList()) { destroyQueue.Remove(o); o.DestroyNow(); }
            behaviours.RemoveAll(b => !b);
            Input.EndFrame();
        }

        static IEnumerable<Behaviour> Live() { return behaviours.ToList().Where(b => b && b.gameObject != null); }

        static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>
        /// Steps frames until the condition holds. While outside work is pending and nothing has
        /// been posted yet, it waits in real time without stepping, so network time costs no
        /// simulated time. Returns false when the limits run out.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, float maxSimulatedSeconds = 120f, float deltaTime = 1f / 30f, double realTimeoutSeconds = 30)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            float end = Time.unscaledTime + maxSimulatedSeconds;
            while (!condition())
            {
                if (Time.unscaledTime > end || watch.Elapsed.TotalSeconds > realTimeoutSeconds) return false;
                if (external > 0 && posted.IsEmpty) { Thread.Sleep(1); continue; }
                Step(deltaTime);
            }
            return true;
        }

        /// <summary>Steps frames for the given (unscaled) simulated time, waiting for outside work as RunUntil does.</summary>
        public static void RunFor(float seconds, float deltaTime = 1f / 30f)
        {
            float end = Time.unscaledTime + seconds - deltaTime / 2;
            RunUntil(() => Time.unscaledTime >= end, seconds + 1f, deltaTime);
        }

        /// <summary>Destroys every object and scene, clears the clock and the queues: a fresh engine.</summary>
        public static void Reset()
        {
            foreach (GameObject go in SceneManager.AllGameObjects().ToList()) if (go.transform.parent == null) go.DestroyNow();
            while (posted.TryDequeue(out _)) { }
            behaviours.Clear(); coroutines.Clear(); destroyQueue.Clear(); timers.Clear();
            external = 0;
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            Application.Reset();
            foreach (Action<float> system in systems.ToList()) system(-1f);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine c) { if (c != null) c.Stop(); }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner && c.root == routine).ToList()) c.Stop();
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToList()) c.Stop();
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done) { coroutines.Remove(c); continue; }
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.Stop(); coroutines.Remove(c); continue; }
                if (c.ReadyToResume(endOfFrame)) c.Advance();
                if (c.done) coroutines.Remove(c);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
        public override bool keepWaiting => Time.unscaledTime < until;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// A coroutine that yields WaitForFixedUpdate is treated like a plain yield in this stub: it
    /// resumes with the other next-frame coroutines after Update, whereas Unity resumes it after
    /// the next physics step.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// progress is only ever 0 or 1 here, while Unity reports values in between as an operation
        /// runs.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waitingOn;
        float resumeAt;
        int lastFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal void Stop() { done = true; stack.Clear(); }

        internal bool ReadyToResume(bool endOfFrame)
        {
            if (done) return false;
            if (endOfFrame) return waitingOn is WaitForEndOfFrame;
            if (waitingOn is WaitForEndOfFrame) return false;
            if (lastFrame == Time.frameCount) return false;
            switch (waitingOn)
            {
                case WaitForSeconds _: return Time.time >= resumeAt;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                default: return true;
            }
        }

        internal void Advance()
        {
            lastFrame = Time.frameCount;
            waitingOn = null;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object current = top.Current;
                if (current is CustomYieldInstruction cy) { if (!cy.keepWaiting) continue; waitingOn = cy; return; }
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                if (current is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                waitingOn = current;
                return;
            }
            done = true;
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Both read the simulated clock in this stub. realtimeSinceStartup is the sum of unscaled
        /// frame deltas rather than Unity's wall-clock time since startup. timeSinceLevelLoad is
        /// the whole scaled time since the last Reset, where Unity restarts it at each scene load.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            unscaledTime += dt;
            time += deltaTime;
        }

        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; timeScale = 1f; }
    }
}
