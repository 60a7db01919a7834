// Stand-in for the engine's player loop (what Unity runs natively): object registry, lifecycle
// calls by name, frames on simulated time, coroutines, delayed destroys, scene loads and the
// main-loop task scheduler. The player program and the tests drive it; the scripts never see it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 60f;
        public static TextWriter Out = Console.Out;
        public static readonly List<string> Printed = new List<string>();
        public static event Action Resetting;
        public static event Action Updating;
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static string ActiveScene = "";
        public static int Frames;
        public static double Now;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<double, Action>> Timers = new List<KeyValuePair<double, Action>>();
        /// <summary>Network requests in flight: a prompt answer comes between two frames, so a frame waits for a
        /// request until it has been out 2 s of real time; a slower one lets the frames (and its timeout) run on.</summary>
        internal static readonly List<KeyValuePair<Task, DateTime>> Pending = new List<KeyValuePair<Task, DateTime>>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static string pendingScene;
        static int building;
        static readonly MainLoopScheduler scheduler = new MainLoopScheduler();
        internal static TaskScheduler MainLoop { get { return scheduler; } }
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        public static void Print(string line)
        {
            lock (Printed) { Printed.Add(line); }
            Out.WriteLine(line);
        }

        /// <summary>Runs script code under the main-loop scheduler, so its ContinueWith calls come back to this loop.</summary>
        public static void Run(Action action)
        {
            scheduler.main = Thread.CurrentThread;
            var task = new Task(() => Guard(action));
            task.RunSynchronously(scheduler);
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
        }

        /// <summary>Objects made inside a build wake only when the outermost build ends.</summary>
        public static void Build(Action builder)
        {
            building++;
            try { Guard(builder); }
            finally { building--; }
            if (building == 0)
                foreach (var go in Objects.ToArray())
                    if (go.transform.parent == null) Activate(go);
        }

        /// <summary>Turns a built object into a prefab template: never awake, copied by Instantiate.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.transform.SetParent(null, false);
            foreach (var t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.m_IsTemplate = true;
                Objects.Remove(t.gameObject);
                foreach (var c in t.gameObject.m_Components) if (c is MonoBehaviour mb) Behaviours.Remove(mb);
            }
            return go;
        }

        public static void LoadScene(string name) { pendingScene = name; }

        public static void Frame()
        {
            foreach (var p in Pending.ToArray())
            {
                var left = p.Value - DateTime.UtcNow;
                if (left > TimeSpan.Zero) p.Key.Wait(left);
            }
            Pending.RemoveAll(p => p.Key.IsCompleted || p.Value <= DateTime.UtcNow);
            Frames++;
            // Time is simulated: each frame adds exactly FrameTime, however long it really took,
            // so waits and timers depend only on the frame count.
            Now = Frames * (double)FrameTime;
            Run(() =>
            {
                foreach (var mb in Behaviours.ToArray())
                {
                    if (!mb.m_Started && mb.m_Awoken && mb.isActiveAndEnabled)
                    {
                        mb.m_Started = true;
                        var r = Call(mb, "Start");
                        if (r is IEnumerator e) mb.StartCoroutine(e);
                    }
                }
                foreach (var mb in Behaviours.ToArray())
                    if (mb.m_Started && mb.isActiveAndEnabled) Call(mb, "Update");
                if (Updating != null) Guard(Updating);
                foreach (var c in Coroutines.ToArray()) c.Step();
                // Timers from After fire here, after Update and the coroutines, in order of due
                // time. A timer added while these run waits for a later frame.
                foreach (var t in Timers.Where(t => t.Key <= Now + 1e-6).OrderBy(t => t.Key).ToArray())
                {
                    Timers.Remove(t);
                    Guard(t.Value);
                }
                // Keys released this frame are forgotten only after every script and timer has had
                // this frame to see them.
                Input.keysUp.Clear();
                // Destroys requested during the frame take effect only here, after all updates,
                // coroutines and timers. This matches Unity, where Destroy finishes at the end of
                // the current update loop.
                foreach (var o in destroyQueue.ToArray()) DestroyNow(o);
                destroyQueue.Clear();
                // A scene load takes effect at the end of the frame that asked for it. Root
                // objects that are not kept get OnDisable and OnDestroy before the new scene's
                // builder runs.
                if (pendingScene != null)
                {
                    var name = pendingScene;
                    pendingScene = null;
                    foreach (var go in Objects.ToArray())
                        if (go.transform.parent == null && !go.m_Kept) DestroyNow(go);
                    ActiveScene = name;
                    Print("[scene] load " + name);
                    if (Scenes.TryGetValue(name, out var builder)) Build(builder);
                    else Debug.LogError("Scene '" + name + "' couldn't be loaded: no builder registered");
                }
            });
            scheduler.main = Thread.CurrentThread;
            scheduler.Drain();
        }

        public static void Wait(float seconds)
        {
            // Rounds up to whole frames, running at least one. For example, 0.5 s gives ceil(30 −
            // 0.0001) = 30 frames, and 0 s gives 1.
            int n = Mathf.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4));
            for (int i = 0; i < n; i++) Frame();
        }

        public static void After(float seconds, Action action)
        {
            Timers.Add(new KeyValuePair<double, Action>(Now + seconds, action));
        }

        public static void Reset(string persistentDataPath)
        {
            // Reset kills objects without calling OnDisable or OnDestroy; nothing in Unity clears
            // a scene this way.
            foreach (var go in Objects.ToArray()) Kill(go);
            Objects.Clear(); Behaviours.Clear(); Coroutines.Clear(); Timers.Clear(); destroyQueue.Clear(); Pending.Clear();
            pendingScene = null; ActiveScene = ""; Frames = 0; Now = 0; building = 0;
            lock (Printed) { Printed.Clear(); }
            Input.keysUp.Clear();
            Application.persistentDataPath = persistentDataPath;
            PlayerPrefs.Reload();
            if (Resetting != null) Resetting();
        }

        // ---- lifecycle ----

        internal static object Call(Component c, string name, params object[] args)
        {
            var m = Method(c.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(c, args); }
            catch (Exception e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal static MethodInfo Method(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            lock (methods)
            {
                if (methods.TryGetValue(key, out var found)) return found;
                MethodInfo m = null;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
                return methods[key] = m;
            }
        }

        internal static void Activate(GameObject go)
        {
            if (building > 0 || !go.activeInHierarchy) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is Behaviour mb) || mb.m_Destroyed) continue;
                if (!mb.m_Awoken) { mb.m_Awoken = true; Call(mb, "Awake"); }
                if (mb.enabled && !mb.m_EnableCalled && go.activeInHierarchy) { mb.m_EnableCalled = true; Call(mb, "OnEnable"); }
            }
            foreach (var child in go.transform.m_Children.ToArray())
                if (!child.m_Destroyed) Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is Behaviour mb && mb.m_EnableCalled) { mb.m_EnableCalled = false; Call(mb, "OnDisable"); }
            foreach (var child in go.transform.m_Children.ToArray()) Deactivate(child.gameObject);
        }

        internal static void Register(GameObject go) { if (!go.m_IsTemplate) Objects.Add(go); }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb && !c.gameObject.m_IsTemplate) Behaviours.Add(mb);
        }

        // ---- destroy ----

        internal static void Destroy(Object obj, float t)
        {
            if (Object.IsNull(obj)) return;
            if (t > 0) After(t, () => Destroy(obj, 0));
            else if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                // OnDestroy is called on every MonoBehaviour below the object, including ones that
                // were never awoken. Unity calls OnDestroy only on objects that were active
                // before.
                foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>(true)) Call(mb, "OnDestroy");
                go.transform.SetParent(null, false);
                Kill(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_EnableCalled) Call(mb, "OnDisable");
                    Call(mb, "OnDestroy");
                }
                c.gameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
                if (c is MonoBehaviour b) Behaviours.Remove(b);
            }
        }

        static void Kill(GameObject go)
        {
            foreach (var child in go.transform.m_Children.ToArray()) Kill(child.gameObject);
            foreach (var c in go.m_Components)
            {
                c.m_Destroyed = true;
                if (c is MonoBehaviour mb) Behaviours.Remove(mb);
            }
            go.m_Destroyed = true;
            Objects.Remove(go);
        }

        // ---- tasks ----

        sealed class MainLoopScheduler : TaskScheduler
        {
            readonly ConcurrentQueue<Task> queue = new ConcurrentQueue<Task>();
            public Thread main;

            protected override void QueueTask(Task task) { queue.Enqueue(task); }

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                return !taskWasPreviouslyQueued && Thread.CurrentThread == main && TryExecuteTask(task);
            }

            protected override IEnumerable<Task> GetScheduledTasks() { return queue.ToArray(); }

            public void Drain()
            {
                int n = queue.Count;
                for (int i = 0; i < n && queue.TryDequeue(out var t); i++)
                {
                    TryExecuteTask(t);
                    if (t.IsFaulted) Debug.LogException(t.Exception.InnerException);
                }
            }
        }
    }
}
