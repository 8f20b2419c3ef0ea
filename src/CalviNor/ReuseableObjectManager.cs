using System.Collections.Generic;
using UnityEngine;
using System;
using CalviNor.Extensions.Linq;
using Facebook.Unity;
using Evmevan;
using CalviNor;

namespace CalviNor
{
    /// <summary>
    /// Pools are keyed by prefab name. An object counts as free when it is inactive, so callers
    /// release one by deactivating it.
    /// </summary>
    public static class ReuseableObjectManager
    {
        static Dictionary<string, List<GameObject>> _objectPool = new Dictionary<string, List<GameObject>>();
        /// <summary>
        /// Instantiate the specific prefab.
        /// </summary>
        /// <param name="prefab">Prefab.</param>
        /// <param name="position">Position.</param>
        /// <param name="rotation">Rotation.</param>
        public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            if (_objectPool.ContainsKey(prefab.name))
            {
                var objList = _objectPool[prefab.name];
                for (int i = 0; i < objList.Count; i++)
                {
                    // Unity's overloaded == reports destroyed objects as null, so they are dropped
                    // from the pool.
                    if (objList[i] == null)
                        //此物件已被銷毀
                        objList.RemoveAt(i);
                    else if (!objList[i].activeSelf)
                    {
                        objList[i].transform.localPosition = position;
                        objList[i].transform.localRotation = rotation;
                        objList[i].gameObject.SetActive(true);
                        return objList[i];
                    }
                }
                //物件都在使用中, 要再建立一個
                var instance = UnityEngine.Object.Instantiate(prefab, position, rotation);
                instance.name = prefab.name;
                objList.Add(instance);
                return instance;
            }
            else
            {
                //物件池建立
                var objList = new List<GameObject>();
                var instance = UnityEngine.Object.Instantiate(prefab, position, rotation);
                instance.name = prefab.name;
                objList.Add(instance);
                _objectPool.Add(prefab.name, objList);
                return instance;
            }
        }

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
        {
            if (_objectPool.ContainsKey(prefabName))
            {
                try
                {
                    // Uses the first pooled instance as the template to clone from. Clones keep the
                    // prefab's name, so the template's pool is this one.
                    return Instantiate(_objectPool[prefabName][0], position, rotation);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                    // An emptied pool or a destroyed template: logs the error and falls back to
                    // loading the prefab from Resources by name.
                    return Instantiate(Resources.Load(prefabName) as GameObject, position, rotation);
                }
            }
            else
            {
                return Instantiate(Resources.Load(prefabName) as GameObject, position, rotation);
            }
        }

        /// <summary>
        /// Instantiate the specific prefab to the given parent.
        /// The prefab will set its local position to (0,0,0).
        /// </summary>
        public static GameObject Instantiate(string prefabName, Transform parent)
        {
            var instance = Instantiate(prefabName, Vector3.zero, Quaternion.identity);
            // SetParent keeps the world transform by default, so scale and local position are
            // reset after parenting.
            instance.transform.SetParent(parent);
            instance.transform.localScale = Vector3.one;
            instance.transform.localPosition = Vector3.zero;
            return instance;
        }

        /// <summary>
        /// 清除指定物件池中unused的物件
        /// </summary>
        /// <param name="prefabName">物件名稱</param>
        public static bool Flush(string prefabName, uint remainingObjectsNumber = 0)
        {
            if (!_objectPool.ContainsKey(prefabName))
                return false;
            var objList = _objectPool[prefabName];
            // Iterates backwards so RemoveAt does not shift entries that have not been visited
            // yet.
            for (int i = objList.Count - 1; i >= 0; i--)
            {
                // Zero destroys every entry, active ones included. Any nonzero value only destroys
                // inactive entries; entries destroyed elsewhere are dropped.
                if (remainingObjectsNumber == 0 || objList[i] == null || !objList[i].activeSelf)
                {
                    UnityEngine.Object.Destroy(objList[i]);
                    objList.RemoveAt(i);
                }
            }
            return true;
        }

        /// <summary>
        /// 清除指定物件池的全部物件
        /// </summary>
        public static bool Clear(string prefabName)
        {
            if (!_objectPool.ContainsKey(prefabName))
                return false;
            // Only stops tracking the objects; the GameObjects are not destroyed and stay in the
            // scene.
            _objectPool[prefabName].Clear();
            return true;
        }

        /// <summary>
        /// 刪除指定物件池
        /// </summary>
        public static bool Delete(string prefabName)
        {
            // Returns false for an unknown name, leaving nothing removed.
            if (!Clear(prefabName))
                return false;
            _objectPool.Remove(prefabName);
            return true;
        }
    }
}
