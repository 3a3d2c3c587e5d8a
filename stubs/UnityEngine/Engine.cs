// Stand-in for the Unity player loop, which the engine runs and the game never sees: scene
// loading, the life-cycle messages, coroutines, Invoke, deferred Destroy and the frame's task
// scheduler. Not part of Unity's API: the host (example/) drives the frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<(Object target, double time)> destroys = new List<(Object, double)>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour target, string method, double time)> invokes = new List<(MonoBehaviour, string, double)>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly FrameScheduler scheduler = new FrameScheduler();
        private static string pendingScene;

        // While above zero (a scene or a copy being built) nothing wakes.
        internal static int loading;

        /// <summary>Every GameObject that is not destroyed, in the order it was made.</summary>
        public static IReadOnlyList<GameObject> Live
        {
            get { return objects; }
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>Loads a scene at once, as the player does with the first scene.</summary>
        public static void LoadScene(string name)
        {
            scheduler.Run(() => Load(name));
        }

        /// <summary>
        /// Runs one frame; events, such as a click the event system reads, run after the Starts
        /// and before the Updates.
        /// </summary>
        public static void Frame(Action events = null)
        {
            scheduler.Run(() => RunFrame(events));
        }

        public static void Run(float seconds)
        {
            // Frames have a fixed length here, unlike Unity's varying frame time, so 0.5 seconds
            // is always 30 frames and less than half a frame rounds to none.
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++)
                Frame();
        }

        /// <summary>Destroys every object and starts the clock again, as a new run of the player.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToArray())
                DestroyNow(go);
            objects.Clear();
            destroys.Clear();
            coroutines.Clear();
            invokes.Clear();
            scenes.Clear();
            pendingScene = null;
            scheduler.Clear();
            Time.Reset();
            Input.Reset();
        }

        internal static void RequestScene(string name)
        {
            pendingScene = name;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        private static void Load(string name)
        {
            foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.keptOnLoad).ToArray())
                DestroyNow(go);

            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }

            loading++;
            try
            {
                build();
            }
            finally
            {
                loading--;
            }

            foreach (GameObject go in objects.ToArray())
            {
                if (go.activeInHierarchy)
                    WakeComponents(go);
            }
        }

        private static void RunFrame(Action events)
        {
            Time.Advance();
            scheduler.RunPending();

            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (!behaviour.started && behaviour.awoken && IsRunning(behaviour))
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }

            events?.Invoke();

            SendToStarted("Update");

            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!IsRunning(coroutine.Owner))
                    coroutines.Remove(coroutine);
                else if (Time.frameCount >= coroutine.ResumeFrame && Time.time >= coroutine.ResumeTime)
                    Step(coroutine);
            }

            foreach (var invoke in invokes.Where(i => i.time <= Time.time).ToArray())
            {
                invokes.Remove(invoke);
                if (!invoke.target.destroyed)
                    Send(invoke.target, invoke.method);
            }

            SendToStarted("LateUpdate");

            var due = destroys.Where(d => d.time <= Time.time).ToArray();
            while (due.Length > 0)
            {
                foreach (var destroy in due)
                {
                    destroys.Remove(destroy);
                    DestroyNow(destroy.target);
                }
                due = destroys.Where(d => d.time <= Time.time).ToArray();
            }

            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                Load(scene);
            }

            Input.EndFrame();
        }

        private static MonoBehaviour[] Behaviours()
        {
            return objects.ToArray().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray();
        }

        private static bool IsRunning(MonoBehaviour behaviour)
        {
            return !behaviour.destroyed && behaviour.gameObject.activeInHierarchy;
        }

        private static void SendToStarted(string message)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.started && IsRunning(behaviour))
                    Send(behaviour, message);
            }
        }

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo method))
                return method;
            for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                // Only parameterless methods match, so a message Unity would call with an
                // argument, such as OnCollisionEnter with its collision, is never found here.
                method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                                     null, Type.EmptyTypes, null);
            }
            messages[(type, name)] = method;
            return method;
        }

        // As in Unity, an exception thrown by a message is logged and the frame goes on.
        private static void Send(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = FindMessage(behaviour.GetType(), message);
            if (method == null)
                return;
            try
            {
                // A message declared to return IEnumerator, such as an IEnumerator Start, is only
                // called and its result dropped, so its body never runs; Unity would run it as a
                // coroutine.
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        internal static void WakeBehaviour(MonoBehaviour behaviour)
        {
            if (loading > 0)
                return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (IsRunning(behaviour) && !behaviour.enabledState)
            {
                behaviour.enabledState = true;
                Send(behaviour, "OnEnable");
            }
        }

        internal static void Wake(GameObject go)
        {
            if (loading > 0 || !go.activeInHierarchy)
                return;
            WakeComponents(go);
            foreach (Transform child in Children(go))
                Wake(child.gameObject);
        }

        private static void WakeComponents(GameObject go)
        {
            foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToArray())
                WakeBehaviour(behaviour);
        }

        private static void Disable(GameObject go)
        {
            foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToArray())
                DisableBehaviour(behaviour);
            foreach (Transform child in Children(go))
            {
                if (child.gameObject.activeSelf)
                    Disable(child.gameObject);
            }
        }

        private static void DisableBehaviour(MonoBehaviour behaviour)
        {
            if (behaviour.enabledState)
            {
                behaviour.enabledState = false;
                Send(behaviour, "OnDisable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool active = go.activeInHierarchy;
            if (!wasActive && active)
                Wake(go);
            else if (wasActive && !active)
                Disable(go);
        }

        private static Transform[] Children(GameObject go)
        {
            Transform transform = go.transform;
            return Enumerable.Range(0, transform.childCount).Select(transform.GetChild).ToArray();
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            destroys.Add((target, Time.time + delay));
        }

        internal static void DestroyNow(Object target)
        {
            if ((object)target == null || target.destroyed)
                return;
            if (target is GameObject go)
            {
                if (go.activeInHierarchy)
                    Disable(go);
                DestroyTree(go);
                go.transform.Detach();
            }
            else if (target is Component component)
            {
                if (component is MonoBehaviour behaviour)
                {
                    DisableBehaviour(behaviour);
                    if (behaviour.awoken)
                        Send(behaviour, "OnDestroy");
                }
                component.gameObject.components.Remove(component);
                component.destroyed = true;
            }
            else
            {
                target.destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in Children(go))
                DestroyTree(child.gameObject);
            foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (behaviour.awoken)
                    Send(behaviour, "OnDestroy");
            }
            foreach (Component component in go.components)
                component.destroyed = true;
            go.destroyed = true;
            objects.Remove(go);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            coroutines.RemoveAll(c => c.Owner == owner && c.MethodName == methodName);
        }

        private static void Step(Coroutine coroutine)
        {
            bool more;
            try
            {
                more = coroutine.Routine.MoveNext();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                more = false;
            }
            if (!more)
            {
                coroutines.Remove(coroutine);
                return;
            }
            coroutine.ResumeFrame = Time.frameCount + 1;
            // Any yield other than WaitForSeconds waits exactly one frame here, including
            // WaitForEndOfFrame and a nested Coroutine, which Unity would wait on until it
            // finishes.
            coroutine.ResumeTime = coroutine.Routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
        }

        internal static void ScheduleInvoke(MonoBehaviour target, string method, float delay)
        {
            invokes.Add((target, method, Time.time + delay));
        }

        /// <summary>
        /// Work a frame hands on with Task.ContinueWith runs at the start of the next frame, as a
        /// worker on a phone would finish it within milliseconds.
        /// </summary>
        private sealed class FrameScheduler : TaskScheduler
        {
            private readonly Queue<Task> queue = new Queue<Task>();

            protected override void QueueTask(Task task)
            {
                lock (queue)
                    queue.Enqueue(task);
            }

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                return !taskWasPreviouslyQueued && TryExecuteTask(task);
            }

            protected override IEnumerable<Task> GetScheduledTasks()
            {
                lock (queue)
                    return queue.ToArray();
            }

            internal void Run(Action action)
            {
                var task = new Task(action);
                task.RunSynchronously(this);
                task.GetAwaiter().GetResult();
            }

            internal void RunPending()
            {
                Task[] pending;
                lock (queue)
                {
                    pending = queue.ToArray();
                    queue.Clear();
                }
                foreach (Task task in pending)
                    TryExecuteTask(task);
            }

            internal void Clear()
            {
                lock (queue)
                    queue.Clear();
            }
        }
    }
}
