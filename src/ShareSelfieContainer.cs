/*
 * Lazily creates and holds the selfie-share UI under this object, and exposes it through a scene
 * singleton.
 */
using UnityEngine;

public class ShareSelfieContainer : MonoBehaviour
{
    public static ShareSelfieContainer Instance;
    private ShareSelfieController controller;

    public ShareSelfieController Controller
    {
        get
        {
            // Unity's null check is also true after HideFrame destroys the controller. The next
            // access then loads the ShareSelfie prefab again, parents it here and resets its
            // scale, position and size delta.
            if (controller == null)
            {
                GameObject controllerObject = Instantiate(Resources.Load("Prefab/ShareSelfie"), Vector3.zero, Quaternion.identity) as GameObject;
                controller = controllerObject.GetComponent<ShareSelfieController>();

                RectTransform _root = controllerObject.GetComponent<RectTransform>();

                _root.SetParent(transform);
                _root.localScale = Vector3.one;
                _root.anchoredPosition3D = Vector3.zero;
                _root.sizeDelta = new Vector2(0, 0);
            }
            return controller;
        }
    }

    void Awake()
    {
        Instance = this;
    }

    // Update is called once per frame
    void Update()
    {
    
    }
}
