// Stand-in for Unity's API: scenes, SceneManager, AsyncOperation and UnityAction delegates.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine
{
    internal sealed class SceneData
    {
        private static int _nextHandle;
        internal readonly string Name;
        internal readonly int Handle;
        internal readonly List<GameObject> Roots = new List<GameObject>();

        internal SceneData(string name)
        {
            Name = name;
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
        private bool _isDone;
        private float _progress;

        public bool isDone => _isDone;

        public float progress => _progress;

        public bool allowSceneActivation { get; set; } = true;

        internal void SetProgress(float value) => _progress = value;

        internal void Complete()
        {
            _isDone = true;
            _progress = 1f;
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

        public bool Equals(Scene other) => _data == other._data;

        public override bool Equals(object other) => other is Scene s && Equals(s);

        public override int GetHashCode() => _data?.Handle ?? 0;
    }

    public static class SceneManager
    {
        /// <summary>
        /// Raised when a loaded scene becomes active; whoever runs the game puts level content
        /// into the scene here. Engine.Reset drops the handlers.
        /// </summary>
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene(Engine.ActiveSceneData);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        /// <summary>
        /// Any name is queued and gets an operation here, whereas Unity logs an error and returns
        /// null for a scene missing from the build settings.
        /// </summary>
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

        internal static void ClearHandlers() => sceneLoaded = null;
    }
}
