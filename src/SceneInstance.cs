using UnityEngine;

/// <summary>
/// Base of the components that live once in a scene. A subclass usually sets <c>instance</c> in its
/// own Awake; until it does (or when the object that held it was destroyed with its scene),
/// <see cref="Instance"/> looks the live component up in the loaded scenes.
/// </summary>
public abstract class SceneInstance<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }
}
