using UnityEngine;

/// <summary>
/// While enabled, keeps its arrow on the target object (a tutorial step's button), just above it.
/// </summary>
public class HighlightWithArrow : MonoBehaviour
{
    public GameObject TargetGameObject;

    [SerializeField]
    protected RectTransform arrow;
    [SerializeField]
    protected Vector3 offset = new Vector3(0f, 60f, 0f);

    void OnEnable()
    {
        arrow.gameObject.SetActive(true);
        Follow();
    }

    void OnDisable()
    {
        arrow.gameObject.SetActive(false);
    }

    void LateUpdate()
    {
        Follow();
    }

    void Follow()
    {
        if (TargetGameObject == null)
        {
            return;
        }
        arrow.position = TargetGameObject.transform.position;
        arrow.localPosition += offset;
    }
}
