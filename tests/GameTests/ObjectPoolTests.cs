/*
 * Checks the object pool by pushing two probe objects under one key and popping them back, with
 * the probe logging each callback the pool makes. The order of pops, the parent each object gets
 * and the order of callbacks together show how the pool stores objects per key.
 */
using System.Collections.Generic;
using GameLogicScripts.GlobalWorldManagement.LevelManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.ObjectPooling;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// A stand-in pooled object that records the pool's calls.
    /// </summary>
    public class PoolObjectProbe : MonoBehaviour, IPoolObject
    {
        public readonly List<string> Calls = new List<string>();

        public Transform GetCachedTransform()
        {
            return transform;
        }

        /// <summary>
        /// The pool calls this on push and the next method on pop; the recorded words give the call
        /// order.
        /// </summary>
        public void OnObjectPulled()
        {
            Calls.Add("pushed");
        }

        public void OnObjectGetFromPull()
        {
            Calls.Add("popped");
        }
    }

    public class ObjectPoolTests : GameTestBase
    {
        [Fact]
        public void PushAndPop_ByKey_LastInFirstOut_DeactivatingInThePool()
        {
            Boot();
            Engine.Run(4f);
            ObjectPoolController pool = LevelManager.Instance.ObjectPoolController;
            var first = new GameObject("First").AddComponent<PoolObjectProbe>();
            var second = new GameObject("Second").AddComponent<PoolObjectProbe>();
            var parent = new GameObject("Parent");
            second.transform.SetParent(parent.transform);

            pool.Push("garbage", first);
            // Passing false keeps this object under its own parent instead of moving it under the
            // pool root.
            pool.Push("garbage", second, false);

            Assert.Equal("ObjectsPoolRoot", first.transform.parent.name);
            Assert.Same(parent.transform, second.transform.parent);
            Assert.False(first.gameObject.activeSelf);
            Assert.Equal(new[] { "pushed" }, first.Calls);

            // Pops come back last-in first-out, and an emptied or unknown key gives null.
            Assert.Same(second, pool.Pop("garbage"));
            Assert.True(second.gameObject.activeSelf);
            Assert.Equal(new[] { "pushed", "popped" }, second.Calls);
            Assert.Same(first, pool.Pop("garbage"));
            Assert.Null(pool.Pop("garbage"));
            Assert.Null(pool.Pop("unknown"));
        }
    }
}
