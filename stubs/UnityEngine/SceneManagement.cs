// Stand-in for Unity's API: scenes, SceneManager, AsyncOperation and UnityAction delegates.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine
{
    internal sealed class SceneData
    {
        private static int _nextHandle;
        internal readonly string Name;
        internal readonly int BuildIndex;
        internal readonly int Handle;
        internal readonly List<GameObject> Roots = new List<GameObject>();
        internal bool IsLoaded = true;

        internal SceneData(string name, int buildIndex)
        {
            Name = name;
            BuildIndex = buildIndex;
            Handle = ++_nextHandle;
        }
    }

    internal sealed class SceneLoadRequest
    {
        internal string SceneName;
        internal LoadSceneMode Mode;
        internal AsyncOperation Operation;
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> _completed;
        private bool _isDone;
        private float _progress;

        public bool isDone => _isDone;

        public float progress => _progress;

        public bool allowSceneActivation { get; set; } = true;

        public int priority { get; set; }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (_isDone)
                {
                    value?.Invoke(this);
                }
                else
                {
                    _completed += value;
                }
            }
            remove => _completed -= value;
        }

        internal void SetProgress(float value) => _progress = value;

        internal void Complete()
        {
            _isDone = true;
            _progress = 1f;
            Action<AsyncOperation> handler = _completed;
            _completed = null;
            if (handler == null)
            {
                return;
            }
            foreach (Action<AsyncOperation> h in handler.GetInvocationList())
            {
                try
                {
                    h(this);
                }
                catch (Exception e)
                {
                    Engine.ReportException(e, null);
                }
            }
        }

        internal static AsyncOperation CreateDone()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene : IEquatable<Scene>
    {
        private readonly SceneData _data;

        internal Scene(SceneData data)
        {
            _data = data;
        }

        public string name => _data?.Name;

        public int buildIndex => _data?.BuildIndex ?? -1;

        public int handle => _data?.Handle ?? 0;

        public bool isLoaded => _data != null && _data.IsLoaded;

        public int rootCount => _data?.Roots.Count ?? 0;

        public bool IsValid() => _data != null;

        public GameObject[] GetRootGameObjects() => _data?.Roots.ToArray() ?? new GameObject[0];

        public static bool operator ==(Scene a, Scene b) => a._data == b._data;

        public static bool operator !=(Scene a, Scene b) => a._data != b._data;

        public bool Equals(Scene other) => _data == other._data;

        public override bool Equals(object other) => other is Scene s && Equals(s);

        public override int GetHashCode() => _data?.Handle ?? 0;
    }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static event Events.UnityAction<Scene> sceneUnloaded;

        public static Scene GetActiveScene() => new Scene(Engine.ActiveSceneData);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.PendingSceneLoads.Add(new SceneLoadRequest { SceneName = sceneName, Mode = mode, Operation = op });
            return op;
        }

        internal static void RaiseSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            Events.UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
            if (handler == null)
            {
                return;
            }
            foreach (Events.UnityAction<Scene, LoadSceneMode> h in handler.GetInvocationList())
            {
                try
                {
                    h(scene, mode);
                }
                catch (Exception e)
                {
                    Engine.ReportException(e, null);
                }
            }
        }

        internal static void RaiseSceneUnloaded(Scene scene)
        {
            Events.UnityAction<Scene> handler = sceneUnloaded;
            if (handler == null)
            {
                return;
            }
            foreach (Events.UnityAction<Scene> h in handler.GetInvocationList())
            {
                try
                {
                    h(scene);
                }
                catch (Exception e)
                {
                    Engine.ReportException(e, null);
                }
            }
        }
    }
}
