/*
 * Egg visuals. Init picks a skin from a seed and the button passes clicks on. Collect disables the
 * button, plays the particle and raises OnParticleEnd once the particles are gone.
 */
using UnityEngine;
using Spine.Unity;
using static Spine.AnimationState;
using UnityEngine.UI;
using CalviNor;
using DG.Tweening;
using static UnityEngine.Events.UnityEvent;

public class UIEasterEggGraphics : MonoBehaviour
{
    [SerializeField] SkeletonGraphic skeletonGraphic;
    [SerializeField] ParticleSystem particle;

    public delegate void ParticleEndDelegate();
    public event ParticleEndDelegate OnParticleEnd = null;

    int skinIndex = 0;
    public int SkinIndex => skinIndex;

    public void Init(int seed)
    {
        // The same seed always gives the same skin index.
        skinIndex = Calculation.UnityRandomWithSeed(seed, 0, skeletonGraphic.SkeletonData.skins.Count);
        skeletonGraphic.Skeleton.SetSkin(skeletonGraphic.SkeletonData.skins.ToArray()[skinIndex]);
    }

    public void AddListener(UnityEngine.Events.UnityAction action)
    {
        Button button = GetComponent<Button>();
        button.onClick.AddListener(() => { action.Invoke(); });
    }

    public void RegisterOnSpineAnimationEnd(TrackEntryDelegate action)
    {
        skeletonGraphic.AnimationState.End += action;
    }

    public void RegisterOnParticleEnd(ParticleEndDelegate action)
    {
        OnParticleEnd += action;
    }

    public void Collect()
    {
        Button button = GetComponent<Button>();
        button.interactable = false;

        particle.Play();
        // Duration plus start lifetime covers the emission and the life of the last particle
        // before the event fires.
        Invoke("ParticleEnd", particle.duration + particle.startLifetime);
    }

    private void ParticleEnd()
    {
        if (OnParticleEnd!=null) OnParticleEnd.Invoke();
    }
}
