using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.ObjectPooling
{
    /// <summary>
    /// An object the ObjectPoolController can keep: OnObjectPulled runs when it goes into the
    /// pool, OnObjectGetFromPull when it comes out.
    /// </summary>
    public interface IPoolObject
    {
        Transform GetCachedTransform();
        void OnObjectPulled();
        void OnObjectGetFromPull();
    }
}
