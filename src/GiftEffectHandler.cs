/*
 * Drives one falling gift or rain effect. Play sets the animator to move from a start point to the
 * same x and z at targetY, and Explosion, after one second, swaps the falling visual for the
 * explosion, runs Callback once with the current position, and deactivates the object 1.5 seconds
 * later. OnDisable hides both visuals so that a reused object starts clean.
 */
using UnityEngine;
using CalviNor;
using System.Collections;

public class GiftEffectHandler : MonoBehaviour
{
    [SerializeField]
    private FloatingAnimator giftAnimator;

    [SerializeField]
    private GameObject giftEffect;

    [SerializeField]
    private GameObject giftExplosion;

    [SerializeField]
    private float targetY = -0.4f;

    public MethodVector Callback
    {
        get; set;
    }

    public void Play(Vector3 position)
    {
        giftAnimator.Set(position, new Vector3(position.x, targetY, position.z));
        giftEffect.SetActive(true);

        giftAnimator.Play();
    }

    void OnDisable()
    {
        giftEffect.SetActive(false);
        giftExplosion.SetActive(false);
    }

    public void Explosion()
    {
        StartCoroutine(DelayExplosion());
    }

    private IEnumerator DelayExplosion()
    {
        yield return new WaitForSeconds(1f);

        giftExplosion.SetActive(true);
        giftEffect.SetActive(false);

        if (Callback != null)
        {
            Callback(transform.position);
            // Cleared so that a reused handler never repeats the previous caller's effect.
            Callback = null;
        }

        yield return new WaitForSeconds(1.5f);
        gameObject.SetActive(false);
    }
}
