// Stand-in for Unity's API: Transform (hierarchy and local/world TRS math).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1,
    }

    /// <summary>
    /// Unlike Unity's Transform, this class does not implement IEnumerable, so a foreach over a
    /// Transform's children does not compile; use childCount and GetChild instead.
    /// </summary>
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        protected internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value.normalized;
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 position
        {
            get => _parent is null ? _localPosition : _parent.TransformPoint(_localPosition);
            set => _localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent is null ? _localRotation : _parent.rotation * _localRotation;
            set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => _localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => _parent is null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.FromToRotation(Vector3.up, value);
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 v = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
            return _parent is null ? v : _parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 v = _parent is null ? point : _parent.InverseTransformPoint(point);
            return DivideScale(Quaternion.Inverse(_localRotation) * (v - _localPosition), _localScale);
        }

        internal static Vector3 DivideScale(Vector3 v, Vector3 scale)
        {
            return new Vector3(scale.x != 0f ? v.x / scale.x : 0f, scale.y != 0f ? v.y / scale.y : 0f, scale.z != 0f ? v.z / scale.z : 0f);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self)
            {
                localRotation = _localRotation * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public int childCount => _children.Count;

        public Transform GetChild(int index)
        {
            // This stub throws IndexOutOfRangeException, whereas Unity throws UnityException with
            // this same message for an index outside the children.
            if (index < 0 || index >= _children.Count)
            {
                throw new IndexOutOfRangeException("Transform child out of bounds");
            }
            return _children[index];
        }

        public Transform Find(string n)
        {
            if (n == null)
            {
                throw new ArgumentNullException(nameof(n));
            }
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in current._children)
                {
                    if (child._gameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next is null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t is not null; t = t._parent)
            {
                if (ReferenceEquals(t, parent))
                {
                    return true;
                }
            }
            return false;
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is not null && p._isDestroyed)
            {
                p = null;
            }
            if (ReferenceEquals(p, _parent))
            {
                return;
            }
            if (p is not null && p.IsChildOf(this))
            {
                Debug.LogError("Cannot set the parent of '" + name + "' to one of its own children.");
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            SceneData scene = _gameObject.RootScene;
            DetachRaw();
            if (p is not null)
            {
                AttachRaw(p);
            }
            else if (!_gameObject._isAsset)
            {
                Engine.AddRoot(_gameObject, scene ?? Engine.ActiveSceneData);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                _localScale = p is null ? worldScale : DivideScale(worldScale, p.lossyScale);
            }
            Engine.RefreshHierarchy(_gameObject);
        }

        // Hierarchy edits without pose changes or lifecycle calls.
        internal void DetachRaw()
        {
            if (_parent is not null)
            {
                _parent._children.Remove(this);
                _parent = null;
            }
            else if (_gameObject._scene != null)
            {
                _gameObject._scene.Roots.Remove(_gameObject);
                _gameObject._scene = null;
            }
        }

        internal void AttachRaw(Transform p)
        {
            _parent = p;
            p._children.Add(this);
            _gameObject._scene = null;
        }
    }
}
