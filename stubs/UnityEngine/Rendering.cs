// Stand-in for Unity's API: renderers, mesh filter, camera, light, particle system and animator as plain components that keep their values.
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

    public class MeshFilter : Component
    {
    }

    public class Camera : Behaviour
    {
        private float _fieldOfView = 60f;
        private float _aspect = -1f;

        public float aspect
        {
            get => _aspect > 0f ? _aspect : (float)Screen.width / Screen.height;
            set => _aspect = value;
        }

        /// <summary>
        /// The field of view stays at 60 degrees, as nothing in this stub can change it. The
        /// position's z is ignored, and the ray starts at the camera's own position; in Unity, it
        /// starts on the near clip plane.
        /// </summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            float tanHalf = Mathf.Tan(_fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 local = new Vector3((2f * position.x - 1f) * tanHalf * aspect, (2f * position.y - 1f) * tanHalf, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public class Light : Behaviour
    {
    }

    /// <summary>
    /// Emits nothing: it keeps whether it is playing.
    /// </summary>
    public class ParticleSystem : Component
    {
        public bool isStopped { get; private set; } = true;

        public void Play()
        {
            isStopped = false;
        }

        public void Stop()
        {
            isStopped = true;
        }
    }

    /// <summary>
    /// Plays no animation: it keeps which triggers are set.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly HashSet<string> _triggers = new HashSet<string>();

        public void SetTrigger(string name)
        {
            _triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            _triggers.Remove(name);
        }
    }
}
