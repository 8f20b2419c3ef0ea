using UnityEngine;
using UnityEngine.UI;

namespace CalviNor.Extensions
{
    /// <summary>
    /// Helpers for GameObjects, Transforms and RectTransforms: making and copying objects under a
    /// parent, sizes, sorting and layers.
    /// </summary>
    public static class UnityExtensions
    {
        /// <summary>
        /// A copy of the prefab under the parent, placed in world space as the prefab is (the
        /// parent does not move it); callers set the position they want afterwards.
        /// </summary>
        public static GameObject ToInstantiate(this GameObject prefab, Transform parent)
        {
            GameObject copy = Object.Instantiate(prefab);
            copy.transform.SetParent(parent, true);
            return copy;
        }

        /// <summary>A copy of the UI prefab under the parent, keeping its layout relative to the parent.</summary>
        public static GameObject ToInstantiateForUI(this GameObject prefab, Transform parent)
        {
            return Object.Instantiate(prefab, parent, false);
        }

        /// <summary>A copy of a live object under the parent, on top of the original on screen.</summary>
        public static GameObject CopyObject(this GameObject original, Transform parent)
        {
            GameObject copy = Object.Instantiate(original, original.transform.position, original.transform.rotation);
            copy.transform.SetParent(parent, true);
            return copy;
        }

        /// <summary>
        /// A copy of a live button under the parent, on top of the original. As in Unity, the copy
        /// keeps the listeners its prefab wires, not those added in code; when
        /// <paramref name="clickOriginal"/> is true a click on the copy also clicks the original.
        /// </summary>
        public static Button CopyButton(this GameObject original, Transform parent, bool clickOriginal = true)
        {
            Button button = original.CopyObject(parent).GetComponent<Button>();
            if (clickOriginal)
            {
                Button source = original.GetComponent<Button>();
                button.onClick.AddListener(() => source.onClick.Invoke());
            }
            return button;
        }

        public static Vector2 GetSize(this RectTransform rectTransform)
        {
            return rectTransform.rect.size;
        }

        public static void SetSize(this RectTransform rectTransform, Vector2 size)
        {
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        }

        public static float GetWidth(this RectTransform rectTransform)
        {
            return rectTransform.rect.width;
        }

        public static float GetHeight(this RectTransform rectTransform)
        {
            return rectTransform.rect.height;
        }

        /// <summary>Gives every renderer on the object and its children the sorting order.</summary>
        public static void SetSortingOrderRecursively(this GameObject gameObject, int order)
        {
            foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
            {
                renderer.sortingOrder = order;
            }
        }

        /// <summary>Moves the object's renderers (with its children's when asked) to the sorting layer and order.</summary>
        public static void SetSortingLayerWithOrder(this GameObject gameObject, string layerName, int order, bool includeChildren = false)
        {
            Renderer[] renderers = includeChildren ? gameObject.GetComponentsInChildren<Renderer>(true) : gameObject.GetComponents<Renderer>();
            foreach (Renderer renderer in renderers)
            {
                renderer.sortingLayerName = layerName;
                renderer.sortingOrder = order;
            }
        }

        /// <summary>Puts the object and all its children on the named layer.</summary>
        public static void SetGameObjectLayer(this GameObject gameObject, string layerName)
        {
            int layer = LayerMask.NameToLayer(layerName);
            foreach (Transform t in gameObject.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = layer;
            }
        }

        public static void SetActive(this GameObject[] gameObjects, bool active)
        {
            foreach (GameObject go in gameObjects)
            {
                if (go != null)
                {
                    go.SetActive(active);
                }
            }
        }

        /// <summary>The first descendant with the name, searched depth first; null when none.</summary>
        public static Transform FindRecursively(this Transform transform, string name)
        {
            foreach (Transform child in transform)
            {
                if (child.name == name)
                {
                    return child;
                }
                Transform found = child.FindRecursively(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>Parents the transform, keeping its world position and its local scale.</summary>
        public static void SetParentAndKeepScale(this Transform transform, Transform parent)
        {
            Vector3 scale = transform.localScale;
            transform.SetParent(parent, true);
            transform.localScale = scale;
        }

        /// <summary>The world point under this screen point, seen by the main camera.</summary>
        public static Vector3 ScreenToWorldPoint(this Vector3 screenPoint)
        {
            return Camera.main.ScreenToWorldPoint(screenPoint);
        }
    }
}
