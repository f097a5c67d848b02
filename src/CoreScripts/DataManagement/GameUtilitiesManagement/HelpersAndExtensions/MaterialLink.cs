using System;
using UnityEngine;

namespace CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions
{
    /// <summary>
    /// One material slot of a renderer that is tinted for a while: the shared material is kept so
    /// the tint, made on a per-renderer copy, can be dropped again.
    /// </summary>
    [Serializable]
    public class MaterialLink
    {
        public Renderer Renderer;
        public int MaterialIndex;

        private Material _sharedMaterial;

        public void SaveSharedMaterial()
        {
            _sharedMaterial = Renderer.sharedMaterials[MaterialIndex];
        }

        public void ResetToSharedMaterial()
        {
            var materials = Renderer.sharedMaterials;
            materials[MaterialIndex] = _sharedMaterial;
            Renderer.sharedMaterials = materials;
        }

        public Material GetSharedMaterial()
        {
            return Renderer.sharedMaterials[MaterialIndex];
        }

        public Material GetInstanceMaterial()
        {
            return Renderer.materials[MaterialIndex];
        }
    }
}
