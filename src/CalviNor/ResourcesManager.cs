/*
 * Keeps Unity objects in a singleton registry indexed by object name, with an optional tag that
 * groups objects for bulk removal. Objects arrive one at a time, as a tagged collection, or from a
 * ResourcesBundle prefab loaded from Resources either directly or in a coroutine. Three
 * dictionaries stay in step: name to object, tag to object list, and object to tag. Removal goes
 * through RemoveResource so that all three dictionaries are updated together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Evmevan;
using System.Linq;
using System;
using CalviNor;
using Object = UnityEngine.Object;

namespace CalviNor
{

    public class ResourcesBundle : MonoBehaviour
    {
        public string resTag = "common";
        public List<Object> res = new List<Object>();
    }

    public class ResourcesManager : Singleton<ResourcesManager>
    {
        protected string commonKey = "common";
        Dictionary<string, Object> resourcesDict = new Dictionary<string, Object>();
        Dictionary<string, List<Object>> tagDict = new Dictionary<string, List<Object>>();
        Dictionary<Object, string> objectToTagDict = new Dictionary<Object, string>();

        #region Add & Remove
        public void AddResource(Object obj, string tag = "")
        {
            // A later object with the same name replaces the earlier one in the name index. Adding
            // the same object twice with a tag puts it in the tag list twice.
            resourcesDict[obj.name] = obj;
            if (!string.IsNullOrEmpty(tag))
            {
                List<Object> objTagList;
                if (!tagDict.TryGetValue(tag, out objTagList))
                {
                    objTagList = new List<Object>();
                    tagDict[tag] = objTagList;
                }
                objTagList.Add(obj);
                objectToTagDict[obj] = tag;
            }
        }

        public void AddResources(string resourcesBundlePath)
        {
            GameObject go = Resources.Load(resourcesBundlePath) as GameObject;
            AddResources(go.GetComponent<ResourcesBundle>());
        }

        public IEnumerator AddResourcesAsync(string resourcesBundlePath)
        {
            ResourceRequest request = Resources.LoadAsync(resourcesBundlePath);
            yield return request;

            // This only runs when the coroutine is driven, for example by StartCoroutine, and the
            // bundle is registered only after the load request finishes.
            AddResources((request.asset as GameObject).GetComponent<ResourcesBundle>());
        }

        public void AddResources(ResourcesBundle bundle)
        {
            AddResources(bundle.res, bundle.resTag);
        }
        public void AddResources(IEnumerable<Object> collections, string tag)
        {
            foreach (Object obj in collections)
            {
                AddResource(obj, tag);
            }
        }

        public bool RemoveResource(Object obj)
        {
            string tag;
            if (objectToTagDict.TryGetValue(obj, out tag))
            {
                // List.Remove drops only the first occurrence of the object from its tag list.
                tagDict[tag].Remove(obj);
                objectToTagDict.Remove(obj);
            }
            return resourcesDict.Remove(obj.name);
        }

        public bool RemoveResourceByName(string name)
        {
            // The dictionary indexer throws KeyNotFoundException for an unknown name, whereas
            // RemoveResource returns false.
            return RemoveResource(resourcesDict[name]);
        }

        public bool RemoveResourcesByTag(string tag)
        {
            List<Object> objectList;
            if (tagDict.TryGetValue(tag, out objectList))
            {
                // Loops over a copy because RemoveResource removes items from this same list while
                // the loop runs.
                foreach (var obj in objectList.ToList())
                {
                    RemoveResource(obj);
                }
                // The return value reports removal of the tag entry, not of the individual
                // objects.
                return tagDict.Remove(tag);
            }
            return false;
        }

        public void RemoveResources(IEnumerable<Object> collections)
        {
            foreach (Object obj in collections)
            {
                RemoveResource(obj);
            }
        }

        public void RemoveAllResources()
        {
            resourcesDict.Clear();
            tagDict.Clear();
            objectToTagDict.Clear();
        }
        #endregion

    }
}
