/*
 * Keeps a page flag, an interval and this GameObject's Image, looked up in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComicComponent : MonoBehaviour
{
    public bool isNextPage = false;
    [HideInInspector]
    public Image image;

    public float interval = 3f;
    private void Awake()
    {
        // Awake runs before any Start, so other scripts can read image there; it is null when no
        // Image is attached.
        image = GetComponent<Image>();
    }
}
