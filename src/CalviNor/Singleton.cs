using UnityEngine;

namespace CalviNor
{
    /// <summary>
    /// Base of the components that live once for the whole run and are kept across scene loads.
    /// The first one to wake is the instance; a later copy removes itself. Asking for
    /// <see cref="Instance"/> before any exists makes one on a new GameObject.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        // AddComponent runs Awake at once, which registers the new component.
                        instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (instance == null)
            {
                instance = this as T;
            }
            else if (instance != this)
            {
                Destroy(this);
                return;
            }
            // Only a root object can be kept across scene loads.
            if (transform.parent == null)
            {
                DontDestroyOnLoad(gameObject);
            }
        }
    }
}
