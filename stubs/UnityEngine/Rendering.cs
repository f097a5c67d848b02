// Stand-in for Unity's API: renderers, mesh filter, camera and light as plain components that keep their values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool _enabled = true;
        private Material[] _sharedMaterials = new Material[0];
        private bool[] _instanced = new bool[0];

        public bool enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        public bool isVisible => true;

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        public Material sharedMaterial
        {
            get => _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null;
            set
            {
                EnsureSlots(1);
                _sharedMaterials[0] = value;
                _instanced[0] = false;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])_sharedMaterials.Clone();
            set
            {
                _sharedMaterials = value == null ? new Material[0] : (Material[])value.Clone();
                _instanced = new bool[_sharedMaterials.Length];
            }
        }

        public Material material
        {
            get
            {
                EnsureSlots(1);
                return Instance(0);
            }
            set
            {
                EnsureSlots(1);
                _sharedMaterials[0] = value;
                _instanced[0] = true;
            }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < _sharedMaterials.Length; i++)
                {
                    Instance(i);
                }
                return (Material[])_sharedMaterials.Clone();
            }
            set
            {
                sharedMaterials = value;
                for (int i = 0; i < _instanced.Length; i++)
                {
                    _instanced[i] = true;
                }
            }
        }

        private void EnsureSlots(int count)
        {
            if (_sharedMaterials.Length < count)
            {
                Array.Resize(ref _sharedMaterials, count);
                Array.Resize(ref _instanced, count);
            }
        }

        private Material Instance(int index)
        {
            if (!_instanced[index])
            {
                Material source = _sharedMaterials[index];
                Material copy = source is not null ? new Material(source) : new Material();
                copy.name = (source is not null ? source.name : "Default-Material") + " (Instance)";
                _sharedMaterials[index] = copy;
                _instanced[index] = true;
            }
            return _sharedMaterials[index];
        }

        internal override void OnClonedInternal()
        {
            _instanced = new bool[_sharedMaterials.Length];
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }

    public class MeshFilter : Component
    {
        private Mesh _mesh;

        public Mesh sharedMesh
        {
            get => _mesh;
            set => _mesh = value;
        }

        public Mesh mesh
        {
            get
            {
                if (_mesh is null)
                {
                    _mesh = new Mesh();
                }
                return _mesh;
            }
            set => _mesh = value;
        }
    }

    public class Camera : Behaviour
    {
        private static readonly List<Camera> _cameras = new List<Camera>();
        private float _fieldOfView = 60f;
        private float _nearClipPlane = 0.3f;
        private float _farClipPlane = 1000f;
        private float _aspect = -1f;
        private int _cullingMask = -1;
        private float _depth;

        public static Camera main
        {
            get
            {
                foreach (Camera c in _cameras)
                {
                    if (!c._isDestroyed && c._enabled && c._gameObject is not null && c._gameObject.activeInHierarchy && c._gameObject.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        internal static void ClearRegistry() => _cameras.Clear();

        internal override void OnAttachedInternal() => _cameras.Add(this);

        internal override void OnDestroyedInternal() => _cameras.Remove(this);

        public float fieldOfView
        {
            get => _fieldOfView;
            set => _fieldOfView = value;
        }

        public float nearClipPlane
        {
            get => _nearClipPlane;
            set => _nearClipPlane = value;
        }

        public float farClipPlane
        {
            get => _farClipPlane;
            set => _farClipPlane = value;
        }

        public float aspect
        {
            get => _aspect > 0f ? _aspect : (float)Screen.width / Screen.height;
            set => _aspect = value;
        }

        public int cullingMask
        {
            get => _cullingMask;
            set => _cullingMask = value;
        }

        public float depth
        {
            get => _depth;
            set => _depth = value;
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            float tanHalf = Mathf.Tan(_fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 local = new Vector3((2f * position.x - 1f) * tanHalf * aspect, (2f * position.y - 1f) * tanHalf, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tanHalf = Mathf.Tan(_fieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = local.z;
            if (Math.Abs(z) < 1E-06f)
            {
                z = 1E-06f;
            }
            float vx = (local.x / (z * tanHalf * aspect) + 1f) * 0.5f;
            float vy = (local.y / (z * tanHalf) + 1f) * 0.5f;
            return new Vector3(vx, vy, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    public class Light : Behaviour
    {
        private float _intensity = 1f;
        private Color _color = Color.white;
        private float _range = 10f;

        public float intensity
        {
            get => _intensity;
            set => _intensity = value;
        }

        public Color color
        {
            get => _color;
            set => _color = value;
        }

        public float range
        {
            get => _range;
            set => _range = value;
        }
    }
}
