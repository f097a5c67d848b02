// Stand-in for Unity's API: the frame loop that drives lifecycle messages, coroutines, scene loads and destroys.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static EngineSynchronizationContext Context { get; } = new EngineSynchronizationContext();

        /// <summary>
        /// Only these seven messages are ever looked up and called. Other messages Unity sends to
        /// behaviours, such as FixedUpdate, OnGUI or OnApplicationQuit, are never called by this
        /// loop.
        /// </summary>
        internal sealed class Messages
        {
            public MethodInfo Awake;
            public MethodInfo OnEnable;
            public MethodInfo Start;
            public MethodInfo Update;
            public MethodInfo LateUpdate;
            public MethodInfo OnDisable;
            public MethodInfo OnDestroy;
        }

        private readonly struct PendingDestroy
        {
            public readonly Object Target;
            public readonly double Due;

            public PendingDestroy(Object target, double due)
            {
                Target = target;
                Due = due;
            }
        }

        private static readonly Dictionary<Type, Messages> _messageCache = new Dictionary<Type, Messages>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<PendingDestroy> _pendingDestroys = new List<PendingDestroy>();
        private static readonly List<SceneData> _loadedScenes = new List<SceneData>();
        internal static readonly List<SceneLoadRequest> PendingSceneLoads = new List<SceneLoadRequest>();
        private static SceneData _dontDestroyScene;
        private static int _loopThreadId = -1;

        internal static SceneData ActiveSceneData { get; private set; }

        internal static int LoopThreadId => _loopThreadId;

        static Engine()
        {
            ResetScenes();
        }

        // ---- public entry points ----

        public static void Reset()
        {
            InstallContext();
            Context.Settle();
            foreach (GameObject root in AllRoots())
            {
                DestroyGameObjectNow(root);
            }
            _behaviours.Clear();
            CoroutineScheduler.Clear();
            _pendingDestroys.Clear();
            PendingSceneLoads.Clear();
            ResetScenes();
            SceneManager.ClearHandlers();
            Time.ResetTime();
            Context.Clear();
            PlayerPrefs.DropCache();
            Resources.ClearCache();
            lock (Exceptions)
            {
                Exceptions.Clear();
            }
        }

        public static void Step(float deltaTime = 1f / 30f)
        {
            InstallContext();
            Time.Advance(deltaTime);
            Context.Drain();
            ProcessSceneLoads();
            RunStart();
            RunMessage(m => m.Update);
            CoroutineScheduler.RunPass(false);
            RunMessage(m => m.LateUpdate);
            // As in Unity, objects are destroyed after the frame's updates and before its end.
            ProcessDestroys();
            CoroutineScheduler.RunPass(true);
        }

        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            double elapsed = 0;
            while (elapsed < seconds - 1e-6)
            {
                Step(deltaTime);
                elapsed += deltaTime;
            }
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds, float deltaTime = 1f / 30f)
        {
            double elapsed = 0;
            while (elapsed < maxSeconds - 1e-6)
            {
                if (condition())
                {
                    return true;
                }
                Step(deltaTime);
                elapsed += deltaTime;
            }
            return condition();
        }

        public static void FlushDestroyed() => ProcessDestroys();

        // ---- frame phases ----

        private static void InstallContext()
        {
            _loopThreadId = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(Context);
        }

        private static void CompactBehaviours()
        {
            _behaviours.RemoveAll(b => b._isDestroyed || b._destroying);
        }

        private static void RunStart()
        {
            CompactBehaviours();
            foreach (MonoBehaviour b in _behaviours.ToArray())
            {
                if (b._started || b._isDestroyed || b._destroying || !b.isActiveAndEnabled)
                {
                    continue;
                }
                b._started = true;
                if (b._messages.Start != null)
                {
                    object result = Invoke(b, b._messages.Start);
                    if (result is IEnumerator routine && b.isActiveAndEnabled)
                    {
                        b.StartCoroutine(routine);
                    }
                }
            }
        }

        private static void RunMessage(Func<Messages, MethodInfo> select)
        {
            foreach (MonoBehaviour b in _behaviours.ToArray())
            {
                MethodInfo m = select(b._messages);
                if (m != null && b._started && !b._isDestroyed && !b._destroying && b.isActiveAndEnabled)
                {
                    Invoke(b, m);
                }
            }
        }

        private static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<Object> due = new List<Object>();
                double now = Time.timeAsDouble;
                for (int i = _pendingDestroys.Count - 1; i >= 0; i--)
                {
                    PendingDestroy p = _pendingDestroys[i];
                    if (p.Due < 0 || p.Due <= now + 1e-6)
                    {
                        due.Add(p.Target);
                        _pendingDestroys.RemoveAt(i);
                    }
                }
                if (due.Count == 0)
                {
                    return;
                }
                due.Reverse();
                foreach (Object o in due)
                {
                    DestroyNow(o);
                }
            }
        }

        private static void ProcessSceneLoads()
        {
            while (PendingSceneLoads.Count > 0)
            {
                SceneLoadRequest request = PendingSceneLoads[0];
                if (!request.Operation.allowSceneActivation)
                {
                    request.Operation.SetProgress(0.9f);
                    return;
                }
                PendingSceneLoads.RemoveAt(0);
                LoadScene(request);
            }
        }

        private static void LoadScene(SceneLoadRequest request)
        {
            // The new scene starts with no objects, so the sceneLoaded handlers here see an empty
            // scene. Unity would first create the objects saved in the scene.
            SceneData scene = new SceneData(request.SceneName);
            if (request.Mode == LoadSceneMode.Single)
            {
                List<SceneData> old = new List<SceneData>(_loadedScenes);
                foreach (SceneData s in old)
                {
                    foreach (GameObject root in s.Roots.ToArray())
                    {
                        DestroyGameObjectNow(root);
                    }
                }
                _loadedScenes.Clear();
                _loadedScenes.Add(scene);
                ActiveSceneData = scene;
            }
            else
            {
                _loadedScenes.Add(scene);
            }
            SceneManager.RaiseSceneLoaded(new Scene(scene), request.Mode);
            request.Operation.Complete();
        }

        // ---- scenes ----

        private static void ResetScenes()
        {
            _loadedScenes.Clear();
            ActiveSceneData = new SceneData("Main");
            _loadedScenes.Add(ActiveSceneData);
            _dontDestroyScene = new SceneData("DontDestroyOnLoad");
        }

        internal static void AddRoot(GameObject go, SceneData scene)
        {
            go._scene = scene;
            scene.Roots.Add(go);
        }

        internal static List<GameObject> AllRoots()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (SceneData s in _loadedScenes)
            {
                roots.AddRange(s.Roots);
            }
            roots.AddRange(_dontDestroyScene.Roots);
            return roots;
        }

        internal static void MarkDontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null || go._isDestroyed || go._isAsset)
            {
                return;
            }
            if (go.transform.parent is not null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            if (go._scene == _dontDestroyScene)
            {
                return;
            }
            go.transform.DetachRaw();
            AddRoot(go, _dontDestroyScene);
        }

        internal static List<T> FindObjects<T>(bool includeInactive, bool firstOnly) where T : class
        {
            List<T> result = new List<T>();
            foreach (GameObject root in AllRoots())
            {
                if (CollectObjects(root, includeInactive, firstOnly, result))
                {
                    break;
                }
            }
            return result;
        }

        private static bool CollectObjects<T>(GameObject go, bool includeInactive, bool firstOnly, List<T> result) where T : class
        {
            if (go._isDestroyed || (!includeInactive && !go._activeSelf))
            {
                return false;
            }
            if (go is T tg)
            {
                result.Add(tg);
                if (firstOnly)
                {
                    return true;
                }
            }
            foreach (Component c in go._components)
            {
                if (c is T tc)
                {
                    result.Add(tc);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                if (CollectObjects(child._gameObject, includeInactive, firstOnly, result))
                {
                    return true;
                }
            }
            return false;
        }

        // ---- lifecycle ----

        internal static Messages GetMessages(Type type)
        {
            lock (_messageCache)
            {
                if (!_messageCache.TryGetValue(type, out Messages m))
                {
                    m = new Messages
                    {
                        Awake = FindMessage(type, "Awake"),
                        OnEnable = FindMessage(type, "OnEnable"),
                        Start = FindMessage(type, "Start"),
                        Update = FindMessage(type, "Update"),
                        LateUpdate = FindMessage(type, "LateUpdate"),
                        OnDisable = FindMessage(type, "OnDisable"),
                        OnDestroy = FindMessage(type, "OnDestroy"),
                    };
                    _messageCache[type] = m;
                }
                return m;
            }
        }

        private static MethodInfo FindMessage(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                if (m != null && !m.IsGenericMethodDefinition)
                {
                    return m;
                }
            }
            return null;
        }

        private static object Invoke(Object target, MethodInfo method)
        {
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                ReportException(e, target);
                return null;
            }
        }

        internal static void ReportException(Exception e, Object context)
        {
            lock (Exceptions)
            {
                Exceptions.Add(e);
            }
            Debug.LogException(e, context);
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's activation and enabled flag.
        internal static void UpdateBehaviourState(MonoBehaviour b)
        {
            GameObject go = b._gameObject;
            if (go is null || b._isDestroyed)
            {
                return;
            }
            if (!b._awakened)
            {
                if (b._destroying || !go.activeInHierarchy)
                {
                    return;
                }
                b._awakened = true;
                b._messages = GetMessages(b.GetType());
                _behaviours.Add(b);
                if (b._messages.Awake != null)
                {
                    Invoke(b, b._messages.Awake);
                }
            }
            bool active = !b._destroying && !b._isDestroyed && go.activeInHierarchy;
            bool shouldBeEnabled = active && b._enabled;
            if (shouldBeEnabled && !b._enableCalled)
            {
                b._enableCalled = true;
                if (b._messages.OnEnable != null)
                {
                    Invoke(b, b._messages.OnEnable);
                }
            }
            else if (!shouldBeEnabled && b._enableCalled)
            {
                b._enableCalled = false;
                if (b._messages.OnDisable != null)
                {
                    Invoke(b, b._messages.OnDisable);
                }
            }
            if (!active && b._coroutines.Count > 0)
            {
                b.StopAllCoroutines();
            }
        }

        internal static void RefreshHierarchy(GameObject root)
        {
            if (root._isAsset || root._isDestroyed)
            {
                return;
            }
            List<GameObject> objects = new List<GameObject>();
            CollectHierarchy(root, objects);
            foreach (GameObject go in objects)
            {
                if (go._isDestroyed)
                {
                    continue;
                }
                foreach (Component c in go._components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        UpdateBehaviourState(mb);
                    }
                }
            }
        }

        private static void CollectHierarchy(GameObject go, List<GameObject> result)
        {
            result.Add(go);
            foreach (Transform child in go.transform._children)
            {
                CollectHierarchy(child._gameObject, result);
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj is null || obj._isDestroyed)
            {
                return;
            }
            _pendingDestroys.Add(new PendingDestroy(obj, t > 0f ? Time.timeAsDouble + t : -1));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj._isDestroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go._isAsset)
                {
                    Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                    return;
                }
                DestroyGameObjectNow(go);
            }
            else if (obj is Component c)
            {
                DestroyComponentNow(c);
            }
            else
            {
                // Any other Object is only flagged as destroyed here, with no OnDestroy call.
                // Unity calls OnDestroy when a ScriptableObject is destroyed.
                obj._isDestroyed = true;
            }
        }

        private static void DestroyGameObjectNow(GameObject go)
        {
            if (go._isDestroyed || go._destroying)
            {
                return;
            }
            List<GameObject> objects = new List<GameObject>();
            CollectHierarchy(go, objects);
            foreach (GameObject g in objects)
            {
                g._destroying = true;
            }
            foreach (GameObject g in objects)
            {
                foreach (Component c in g._components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        UpdateBehaviourState(mb);
                    }
                }
            }
            foreach (GameObject g in objects)
            {
                foreach (Component c in g._components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb._awakened && !mb._destroying && !mb._isDestroyed)
                    {
                        mb._destroying = true;
                        if (mb._messages.OnDestroy != null)
                        {
                            Invoke(mb, mb._messages.OnDestroy);
                        }
                    }
                }
            }
            go.transform.DetachRaw();
            foreach (GameObject g in objects)
            {
                foreach (Component c in g._components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        mb._destroying = true;
                        if (mb._coroutines.Count > 0)
                        {
                            mb.StopAllCoroutines();
                        }
                    }
                    c._isDestroyed = true;
                }
                g._isDestroyed = true;
            }
        }

        private static void DestroyComponentNow(Component c)
        {
            if (c is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            if (c is MonoBehaviour mb)
            {
                if (mb._destroying)
                {
                    return;
                }
                mb._destroying = true;
                UpdateBehaviourState(mb);
                if (mb._awakened && mb._messages.OnDestroy != null)
                {
                    Invoke(mb, mb._messages.OnDestroy);
                }
                if (mb._coroutines.Count > 0)
                {
                    mb.StopAllCoroutines();
                }
            }
            c._gameObject?._components.Remove(c);
            c._isDestroyed = true;
        }
    }

    // Runs posted callbacks (task continuations, BackgroundWorker events) on the frame-loop thread.
    public sealed class EngineSynchronizationContext : SynchronizationContext
    {
        private sealed class WorkItem
        {
            public SendOrPostCallback Callback;
            public object State;
            public ManualResetEventSlim Done;
            public Exception Error;
        }

        private readonly ConcurrentQueue<WorkItem> _queue = new ConcurrentQueue<WorkItem>();
        private int _operations;

        // BackgroundWorker and other async operations announce themselves here.
        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        public override void Post(SendOrPostCallback d, object state)
        {
            _queue.Enqueue(new WorkItem { Callback = d, State = state });
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread.ManagedThreadId == Engine.LoopThreadId)
            {
                d(state);
                return;
            }
            WorkItem item = new WorkItem { Callback = d, State = state, Done = new ManualResetEventSlim(false) };
            _queue.Enqueue(item);
            item.Done.Wait();
            if (item.Error != null)
            {
                throw new TargetInvocationException(item.Error);
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        internal void Drain()
        {
            int count = _queue.Count;
            for (int i = 0; i < count && _queue.TryDequeue(out WorkItem item); i++)
            {
                try
                {
                    item.Callback(item.State);
                }
                catch (Exception e)
                {
                    if (item.Done != null)
                    {
                        item.Error = e;
                    }
                    else
                    {
                        Engine.ReportException(e, null);
                    }
                }
                finally
                {
                    item.Done?.Set();
                }
            }
        }

        /// <summary>
        /// Lets running async operations finish and runs their completions (at most ten seconds),
        /// so no work of one run reaches the next.
        /// </summary>
        internal void Settle()
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            do
            {
                Drain();
                Thread.Sleep(Volatile.Read(ref _operations) > 0 ? 1 : 0);
            }
            while ((Volatile.Read(ref _operations) > 0 || !_queue.IsEmpty) && DateTime.UtcNow < deadline);
        }

        internal void Clear()
        {
            while (_queue.TryDequeue(out WorkItem item))
            {
                item.Done?.Set();
            }
        }
    }
}
