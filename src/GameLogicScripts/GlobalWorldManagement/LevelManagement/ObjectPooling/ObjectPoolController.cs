/*
 * Keeps inactive reusable objects in per-key lists and hands them back out last in, first out.
 * Push calls the object's OnObjectPulled hook, deactivates it and, by default, parents it under a
 * root object created in the constructor. Pop calls OnObjectGetFromPull on the most recently
 * pushed object for a key and reactivates it. It returns null when nothing is stored under that
 * key.
 */
using System.Collections.Generic;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.ObjectPooling
    {
    public class ObjectPoolController
        {
        private GameObject _poolRoot;
        private readonly Dictionary<string, List<IPoolObject>> _pool = new Dictionary<string, List<IPoolObject>>();
        
        public ObjectPoolController()
            {
            _poolRoot = AssetResourcesManager.CreateEmptyGameObject("ObjectsPoolRoot", null);
            }
        
        public void Push(string key, IPoolObject obj, bool changeTransformParent = true)
            {
            // The first push for a key creates its list, and only ClearAll removes keys.
            if(!_pool.ContainsKey(key))
                _pool.Add(key, new List<IPoolObject>());
            
            _pool[key].Add(obj);
            if(changeTransformParent)
                obj.GetCachedTransform().SetParent(_poolRoot.transform);
            obj.OnObjectPulled();
            obj.GetCachedTransform().gameObject.SetActive(false);
            }
        
        public IPoolObject Pop(string key)
            {
            if (_pool.ContainsKey(key))
                {
                List<IPoolObject> objInPool = _pool[key];
                if (objInPool != null && objInPool.Count > 0)
                    {
                    IPoolObject obj = objInPool[objInPool.Count - 1];
                    objInPool.RemoveAt(objInPool.Count - 1);
                    obj.OnObjectGetFromPull();
                    obj.GetCachedTransform().gameObject.SetActive(true);
                    return obj;
                    }
                }
            return null;
            }
        
        public void ClearAll()
            {
            // Destroys only objects parented under the pool root. Objects pushed with
            // changeTransformParent false are merely dropped from the dictionary.
            if(_poolRoot != null)
                {
                Transform rootTransform = _poolRoot.transform;
                for (int i = rootTransform.childCount - 1; i >= 0; i--)
                    {
                    Object.Destroy(rootTransform.GetChild(i).gameObject);
                    }
                }
            
            _pool.Clear();
            }
        }
}
