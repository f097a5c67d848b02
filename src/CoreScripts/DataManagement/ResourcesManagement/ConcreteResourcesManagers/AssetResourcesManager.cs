using UnityEngine;

namespace CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers
{
    /// <summary>
    /// Creates scene objects, empty or from the prefabs under Resources/Prefabs by reference name,
    /// and loads materials by their path under Resources.
    /// </summary>
    public static class AssetResourcesManager
    {
        private const string PrefabsFolder = "Prefabs/";

        public static GameObject CreateEmptyGameObject(string objectName, Transform parent)
        {
            var gameObject = new GameObject(objectName);
            gameObject.transform.SetParent(parent, false);
            return gameObject;
        }

        /// <summary>
        /// A copy of the prefab under the parent, or at the scene root when the parent is null.
        /// </summary>
        public static GameObject InstantiateFromReference(string referenceName, GameObject parent, bool worldPositionStays = true)
        {
            var prefab = Resources.Load<GameObject>(PrefabsFolder + referenceName);
            return Object.Instantiate(prefab, parent != null ? parent.transform : null, worldPositionStays);
        }

        /// <summary>
        /// A copy of the prefab under the parent, keeping the prefab's own local position,
        /// rotation and scale.
        /// </summary>
        public static GameObject InstantiateFromReferenceTransformSaving(string referenceName, Transform parent)
        {
            return Object.Instantiate(Resources.Load<GameObject>(PrefabsFolder + referenceName), parent, false);
        }

        /// <summary>
        /// As InstantiateFromReferenceTransformSaving, turned as the parent is.
        /// </summary>
        public static GameObject InstantiateFromReferenceScaleAndPositionSaving(string referenceName, Transform parent)
        {
            var instance = InstantiateFromReferenceTransformSaving(referenceName, parent);
            instance.transform.localRotation = Quaternion.identity;
            return instance;
        }

        /// <summary>
        /// A copy of the prefab keeping its own scale, at the origin of the parent (a Transform
        /// or a GameObject), or of the scene when there is none.
        /// </summary>
        public static GameObject InstantiateFromReferenceScaleSaving(string referenceName, Object parent = null)
        {
            var parentTransform = parent is GameObject parentGameObject ? parentGameObject.transform : parent as Transform;
            var instance = InstantiateFromReferenceTransformSaving(referenceName, parentTransform);
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
            return instance;
        }

        public static Material LoadMaterialFromReference(string referenceName)
        {
            return Resources.Load<Material>(referenceName);
        }

        public static GameObject AddChildFromReference(GameObject parent, string referenceName)
        {
            var prefab = Resources.Load<GameObject>(PrefabsFolder + referenceName);
            var child = Object.Instantiate(prefab, parent.transform, false);
            child.name = referenceName;
            return child;
        }
    }
}
