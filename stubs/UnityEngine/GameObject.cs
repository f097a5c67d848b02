// Stand-in for Unity's API: GameObject (components, activation, tags, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _isAsset;
        internal bool _destroying;
        internal SceneData _scene;
        private Transform _transform;
        private string _tag = "Untagged";

        public GameObject(string name)
        {
            Init(name);
            Engine.AddRoot(this, Engine.ActiveSceneData);
        }

        private GameObject(string name, bool isAsset, bool detached)
        {
            _isAsset = isAsset;
            Init(name);
        }

        // A GameObject that is in no scene yet (clone under construction, or a prefab asset).
        internal static GameObject CreateDetached(string name, bool isAsset) => new GameObject(name, isAsset, true);

        private void Init(string name)
        {
            this.name = name;
            _transform = new Transform();
            AttachComponentRaw(_transform);
        }

        public Transform transform => _transform;

        public GameObject gameObject => this;

        /// <summary>
        /// Any int is accepted as a layer here. Unity rejects values outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get => _tag;
            // Any string is accepted as a tag here. Unity throws for a tag that is not defined in
            // its tag list.
            set => _tag = value ?? "Untagged";
        }

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => !_isAsset && !_destroying && !_isDestroyed && ActiveChain;

        // activeSelf of this object and all its parents (used for searches, also on prefab assets).
        internal bool ActiveChain
        {
            get
            {
                for (Transform t = _transform; t is not null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            Engine.RefreshHierarchy(this);
        }

        internal SceneData RootScene
        {
            get
            {
                Transform t = _transform;
                while (t._parent is not null)
                {
                    t = t._parent;
                }
                return t._gameObject._scene;
            }
        }

        internal void AttachComponentRaw(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
        }

        // Adds a component without lifecycle calls and without RequireComponent handling.
        internal Component AddComponentRaw(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            AttachComponentRaw(c);
            return c;
        }

        internal void AddRequiredComponents(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first type of each RequireComponent is added here. Unity also adds the
                // second and third types the attribute can name.
                foreach (Type required in new[] { req.m_Type0 })
                {
                    if (required != null && !required.IsAbstract && typeof(Component).IsAssignableFrom(required)
                        && required != typeof(Transform) && GetComponent(required) is null)
                    {
                        AddComponent(required);
                    }
                }
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                Debug.LogError("Can't add component 'Transform' to " + name + " because it already has one.");
                return null;
            }
            // No DisallowMultipleComponent check is made, so a second copy of such a component is
            // added here. Unity refuses it, logs an error and returns null.
            AddRequiredComponents(componentType);
            Component c = AddComponentRaw(componentType);
            if (c is MonoBehaviour mb)
            {
                Engine.UpdateBehaviourState(mb);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !ActiveChain)
            {
                return default;
            }
            return FindInChildren<T>(this, includeInactive);
        }

        private static T FindInChildren<T>(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go._activeSelf)
            {
                return default;
            }
            foreach (Component c in go._components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            foreach (Transform child in go._transform._children)
            {
                T found = FindInChildren<T>(child._gameObject, includeInactive);
                if (found is not null)
                {
                    return found;
                }
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            if (includeInactive || ActiveChain)
            {
                CollectInChildren(this, includeInactive, result);
            }
            return result.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go._activeSelf)
            {
                return;
            }
            foreach (Component c in go._components)
            {
                if (c is T t)
                {
                    result.Add(t);
                }
            }
            foreach (Transform child in go._transform._children)
            {
                CollectInChildren(child._gameObject, includeInactive, result);
            }
        }
    }
}
