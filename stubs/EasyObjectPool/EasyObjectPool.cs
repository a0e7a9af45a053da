// Replacement for EasyObjectPool (MarchingBytes): named pools of inactive prefab clones kept under this object, handed out and taken back.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MarchingBytes
{
    [Serializable]
    public class PoolInfo
    {
        public string poolName;
        public GameObject prefab;
        public int poolSize;
    }

    public class EasyObjectPool : MonoBehaviour
    {
        public static EasyObjectPool instance;

        public List<PoolInfo> poolInfo = new List<PoolInfo>();

        // Free objects of each pool, and the pool each object was made for.
        private Dictionary<string, List<GameObject>> free = new Dictionary<string, List<GameObject>>();
        private Dictionary<GameObject, PoolInfo> owner = new Dictionary<GameObject, PoolInfo>();

        void Awake()
        {
            instance = this;
            foreach (var info in poolInfo)
            {
                free[info.poolName] = new List<GameObject>();
                for (int i = 0; i < info.poolSize; i++)
                    free[info.poolName].Add(Make(info));
            }
        }

        GameObject Make(PoolInfo info)
        {
            var go = Instantiate(info.prefab, transform);
            go.SetActive(false);
            owner[go] = info;
            return go;
        }

        /// <summary>
        /// Takes a free object of the pool, or makes another when none is left, places it and
        /// activates it. An unknown pool name gives null.
        /// </summary>
        public GameObject GetObjectFromPool(string poolName, Vector3 position, Quaternion rotation)
        {
            PoolInfo info = poolInfo.Find(x => x.poolName == poolName);
            if (info == null)
            {
                Debug.LogError("EasyObjectPool: no pool named " + poolName);
                return null;
            }

            List<GameObject> list = free[poolName];
            GameObject go;
            if (list.Count > 0)
            {
                go = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
            }
            else
            {
                go = Make(info);
            }

            go.transform.position = position;
            go.transform.rotation = rotation;
            go.SetActive(true);
            return go;
        }

        /// <summary>
        /// Deactivates the object, puts it back under the pool and keeps it for the next call.
        /// </summary>
        public void ReturnObjectToPool(GameObject go)
        {
            PoolInfo info;
            if (!owner.TryGetValue(go, out info))
            {
                Debug.LogWarning("EasyObjectPool: " + go.name + " is not from a pool");
                return;
            }

            go.SetActive(false);
            go.transform.SetParent(transform);
            // An object returned twice is still kept once.
            if (!free[info.poolName].Contains(go))
                free[info.poolName].Add(go);
        }
    }
}
