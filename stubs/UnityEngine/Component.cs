// Stand-in for Unity's API: Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;

        /// <summary>
        /// Without a game object this gives null; in Unity every component belongs to one, so
        /// transform is never null there.
        /// </summary>
        public Transform transform => _gameObject?.transform;

        public override string name
        {
            get => _gameObject is not null ? _gameObject.name : base.name;
            set
            {
                if (_gameObject is not null)
                {
                    _gameObject.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>(false);

        // Engine hooks for built-in components.
        internal virtual void OnClonedInternal()
        {
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (this is MonoBehaviour mb)
                {
                    Engine.UpdateBehaviourState(mb);
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && !_isDestroyed && _gameObject is not null && _gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awakened;
        internal bool _started;
        internal bool _enableCalled;
        internal bool _destroying;
        internal Engine.Messages _messages;
        internal readonly List<Coroutine> _coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) => CoroutineScheduler.Start(this, routine);

        public void StopCoroutine(Coroutine routine) => CoroutineScheduler.Stop(routine);

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                CoroutineScheduler.Stop(co);
            }
        }
    }
}
