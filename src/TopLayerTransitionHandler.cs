/*
 * Gives scene code one place to trigger the hit and miss animations by activating the objects that
 * hold their Animators.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TopLayerTransitionHandler : SceneInstance<TopLayerTransitionHandler>
{
    [SerializeField] private Animator hitAnimation;
    [SerializeField] private Animator missAnimation;
    void Awake()
    {
        // Registers this component as the scene instance other code reaches through SceneInstance.
        instance = this;
    }

    public void PlayHit()
    {
        hitAnimation.gameObject.SetActive(true);
    }

    public void PlayMiss()
    {
        missAnimation.gameObject.SetActive(true);
    }
}
