using System.Collections.Generic;
using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Made by the factory that owns a pool.
    /// </summary>
    public interface IPoolObjectsFactory
    {
    }

    /// <summary>
    /// Reuses objects made from the same prefab: an object given back (ObjectInPool.SetNoUse) is
    /// handed out again instead of a new clone. Objects are kept by prefab name.
    /// </summary>
    public class ObjectsPool
    {
        private readonly Dictionary<string, List<ObjectInPool>> m_pool = new Dictionary<string, List<ObjectInPool>>();

        /// <summary>Where new objects without a parent of their own are put.</summary>
        public Transform ParentObj { get; set; }

        public Dictionary<string, List<ObjectInPool>> Pool
        {
            get { return m_pool; }
        }

        public int ObjectsUsed
        {
            get
            {
                int count = 0;
                foreach (List<ObjectInPool> list in m_pool.Values)
                {
                    foreach (ObjectInPool oip in list)
                    {
                        if (oip != null && oip.InUse)
                        {
                            count++;
                        }
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Makes count unused objects of the prefab ahead of need.
        /// </summary>
        public void ReservePool(ObjectInPool prefab, int count)
        {
            for (int i = 0; i < count; i++)
            {
                ObjectInPool oip = Object.Instantiate(prefab, ParentObj);
                oip.gameObject.SetActive(false);
                List(prefab.name).Add(oip);
            }
        }

        public ObjectInPool Instantiate(ObjectInPool prefab)
        {
            return Take(prefab, prefab.name, ParentObj, prefab.transform.position, prefab.transform.rotation);
        }

        public ObjectInPool Instantiate(ObjectInPool prefab, Vector3 vPos, Quaternion qRot)
        {
            return Take(prefab, prefab.name, ParentObj, vPos, qRot);
        }

        public ObjectInPool Instantiate(ObjectInPool prefab, Transform where)
        {
            return Take(prefab, prefab.name, where, where.position, where.rotation);
        }

        /// <summary>
        /// By the name of a prefab the pool has made objects of before; null for an unknown name.
        /// </summary>
        public ObjectInPool Instantiate(string strPrefabName, Transform where)
        {
            List<ObjectInPool> list = List(strPrefabName);
            list.RemoveAll(o => o == null);
            if (list.Count == 0)
            {
                Debug.LogError("No pooled object named " + strPrefabName);
                return null;
            }
            return Take(list[0], strPrefabName, where, where.position, where.rotation);
        }

        /// <summary>
        /// Destroys every object of the pool.
        /// </summary>
        public void Cleanup()
        {
            foreach (List<ObjectInPool> list in m_pool.Values)
            {
                foreach (ObjectInPool oip in list)
                {
                    if (oip != null)
                    {
                        Object.Destroy(oip.gameObject);
                    }
                }
            }
            m_pool.Clear();
        }

        private List<ObjectInPool> List(string name)
        {
            List<ObjectInPool> list;
            if (!m_pool.TryGetValue(name, out list))
            {
                list = new List<ObjectInPool>();
                m_pool[name] = list;
            }
            return list;
        }

        private ObjectInPool Take(ObjectInPool prefab, string name, Transform parent, Vector3 vPos, Quaternion qRot)
        {
            List<ObjectInPool> list = List(name);
            list.RemoveAll(o => o == null);
            ObjectInPool oip = list.Find(o => !o.InUse && !o.gameObject.activeSelf);
            if (oip == null)
            {
                oip = Object.Instantiate(prefab, parent);
                oip.name = name;
                list.Add(oip);
            }
            else
            {
                oip.transform.SetParent(parent, false);
            }
            oip.transform.position = vPos;
            oip.transform.rotation = qRot;
            oip.Wake();
            return oip;
        }
    }
}
