/*
 * Destroys its GameObject a serialized delay after Start, 0.5 seconds by default.
 */
using System.Collections;
using UnityEngine;

public class AutoDestroyer : MonoBehaviour
{
    [SerializeField]
    protected float time = 0.5f;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(time);

        Destroy(gameObject);
    }
}
