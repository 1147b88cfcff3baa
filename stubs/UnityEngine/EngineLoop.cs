// Engine stand-in (stand-in only): the frame loop the host drives. Tick runs one frame in the order
// DESIGN.md gives; Reset clears the world between tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<GameObject> _objects = new();
        private static readonly List<Behaviour> _behaviours = new();
        private static readonly List<Object> _destroyQueue = new();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new();
        private static readonly Dictionary<Type, int> _orders = new();
        private static readonly FrameContext _context = new();

        /// <summary>Runs in each frame's input step, before anything else.</summary>
        public static event Action InputStep;
        /// <summary>Runs after the async continuations: the state machines.</summary>
        public static event Action StateMachineStep;
        /// <summary>Runs after the state machines: tweens.</summary>
        public static event Action<float> TweenStep;
        /// <summary>Runs last, after destroys: device clocks.</summary>
        public static event Action<float> DeviceStep;
        /// <summary>Frame-clock waiters (UniTask Delay/Yield), polled in the continuation step.</summary>
        public static event Action ContinuationStep;
        /// <summary>Cleared by Reset; modules clear their own static state here.</summary>
        public static event Action OnReset;

        public static bool InFrame { get; private set; }

        static EngineLoop()
        {
            SynchronizationContext.SetSynchronizationContext(_context);
        }

        public static void Reset()
        {
            _objects.Clear();
            _behaviours.Clear();
            _destroyQueue.Clear();
            _context.Clear();
            Time.ResetClock();
            SceneManager.ResetScenes();
            OnReset?.Invoke();
            SynchronizationContext.SetSynchronizationContext(_context);
        }

        public static void Tick(float deltaTime = 1f / 60)
        {
            SynchronizationContext.SetSynchronizationContext(_context);
            InFrame = true;
            try
            {
                Time.deltaTime = deltaTime;
                InputStep?.Invoke();
                RunPendingAwake();
                foreach (var b in Ordered().Where(b => b.Awoken && !b.Started && b.isActiveAndEnabled).ToArray())
                {
                    b.Started = true;
                    Send(b, "Start");
                }

                foreach (var b in Ordered().Where(b => b.Started && b.isActiveAndEnabled).ToArray())
                {
                    if (b.isActiveAndEnabled) Send(b, "Update");
                }

                RunContinuations();
                StateMachineStep?.Invoke();
                RunContinuations();
                TweenStep?.Invoke(deltaTime);
                foreach (var b in Ordered().Where(b => b.Started && b.isActiveAndEnabled).ToArray())
                {
                    if (b.isActiveAndEnabled) Send(b, "LateUpdate");
                }

                RunDestroys();
                SceneManager.FinishLoad();
                Time.Advance(deltaTime);
                DeviceStep?.Invoke(deltaTime);
            }
            finally
            {
                InFrame = false;
            }
        }

        /// <summary>
        /// Ticks until the condition holds, at most maxFrames frames, and no further once the application quit;
        /// true when it held.
        /// </summary>
        public static bool TickUntil(Func<bool> condition, int maxFrames = 100000, float deltaTime = 1f / 60)
        {
            for (var i = 0; i < maxFrames && !Application.QuitRequested; i++)
            {
                if (condition()) return true;
                Tick(deltaTime);
            }

            return condition();
        }

        /// <summary>Runs the posted continuations and frame waiters until none are left.</summary>
        public static void RunContinuations()
        {
            ContinuationStep?.Invoke();
            _context.Drain();
        }

        internal static IEnumerable<GameObject> Objects => _objects.Where(g => !g.IsDestroyed);

        private static IEnumerable<Behaviour> Ordered() =>
            _behaviours.Where(b => !b.IsDestroyed).OrderBy(ExecutionOrder);

        private static int ExecutionOrder(Behaviour b)
        {
            var type = b.GetType();
            if (!_orders.TryGetValue(type, out var order))
                _orders[type] = order = type.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
            return order;
        }

        internal static void Register(GameObject go) => _objects.Add(go);

        internal static void ComponentAdded(Component c)
        {
            if (c is not Behaviour b) return;
            _behaviours.Add(b);
            // Outside a frame, Awake and OnEnable wait for the next Tick's RunPendingAwake; Unity
            // calls them during AddComponent or Instantiate when the object is active.
            if (InFrame && b.gameObject.activeInHierarchy) Awake(b);
        }

        internal static void ActiveChanged(Behaviour b, bool active)
        {
            if (active)
            {
                if (!b.Awoken)
                {
                    // Activating a behaviour that never woke outside a frame also defers Awake to
                    // the next Tick here, where Unity runs Awake on activation.
                    if (InFrame) Awake(b);
                    return;
                }

                if (b.enabled && !b.EnabledCalled)
                {
                    b.EnabledCalled = true;
                    Send(b, "OnEnable");
                }
            }
            else if (b.EnabledCalled)
            {
                b.EnabledCalled = false;
                Send(b, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (!b.Awoken) return;
            if (enabled && !b.EnabledCalled)
            {
                b.EnabledCalled = true;
                Send(b, "OnEnable");
            }
            else if (!enabled && b.EnabledCalled)
            {
                b.EnabledCalled = false;
                Send(b, "OnDisable");
            }
        }

        private static void RunPendingAwake()
        {
            Behaviour[] pending;
            while ((pending = Ordered().Where(IsPending).ToArray()).Length > 0)
            {
                foreach (var b in pending)
                {
                    if (IsPending(b)) Awake(b);
                }
            }
        }

        private static bool IsPending(Behaviour b) => !b.Awoken && !b.IsDestroyed && b.gameObject.activeInHierarchy;

        private static void Awake(Behaviour b)
        {
            if (b.Awoken) return;
            b.Awoken = true;
            Send(b, "Awake");
            if (b.enabled && b.gameObject.activeInHierarchy && !b.EnabledCalled && !b.IsDestroyed)
            {
                b.EnabledCalled = true;
                Send(b, "OnEnable");
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj is null || obj.IsDestroyed) return;
            if (!_destroyQueue.Contains(obj)) _destroyQueue.Add(obj);
            // Outside a frame the destroy runs at once here; Unity always defers Object.Destroy
            // until after the current Update loop.
            if (!InFrame) RunDestroys();
        }

        private static void RunDestroys()
        {
            while (_destroyQueue.Count > 0)
            {
                var obj = _destroyQueue[0];
                _destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.IsDestroyed) return;
            switch (obj)
            {
                case GameObject go:
                    foreach (var g in go.CollectHierarchy().Reverse().ToArray())
                    {
                        foreach (var c in g.Components.ToArray()) DestroyComponent(c);
                        g.IsDestroyed = true;
                        _objects.Remove(g);
                    }

                    go.transform.SetParent(null, false);
                    break;
                case Component c:
                    DestroyComponent(c);
                    c.gameObject.Components.Remove(c);
                    break;
                default:
                    obj.IsDestroyed = true;
                    break;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.IsDestroyed) return;
            if (c is Behaviour b)
            {
                if (b.EnabledCalled)
                {
                    b.EnabledCalled = false;
                    Send(b, "OnDisable");
                }

                if (b.Awoken) Send(b, "OnDestroy");
                _behaviours.Remove(b);
            }

            if (c is MonoBehaviour m) m.CancelDestroyToken();
            c.IsDestroyed = true;
        }

        /// <summary>Calls a message method (Awake, Start, Update, ...) declared on the object's type or a base.</summary>
        public static void Send(object target, string method)
        {
            var type = target.GetType();
            if (!_methods.TryGetValue((type, method), out var mi))
            {
                for (var t = type; t != null && mi == null; t = t.BaseType)
                {
                    mi = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                        BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }

                _methods[(type, method)] = mi;
            }

            if (mi == null) return;
            try
            {
                mi.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        private sealed class FrameContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback, object)> _queue = new();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (_queue) _queue.Enqueue((d, state));
            }

            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;

            public void Clear()
            {
                lock (_queue) _queue.Clear();
            }

            public void Drain()
            {
                while (true)
                {
                    (SendOrPostCallback d, object state) item;
                    lock (_queue)
                    {
                        if (_queue.Count == 0) return;
                        item = _queue.Dequeue();
                    }

                    try
                    {
                        item.d(item.state);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
