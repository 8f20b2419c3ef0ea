/*
 * Offers one public method that destroys the GameObject this component sits on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Destroyer : MonoBehaviour
{
    public void DestroyObject()
    {
        Destroy(gameObject);
    }
}
