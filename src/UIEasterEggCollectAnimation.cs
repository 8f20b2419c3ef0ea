/*
 * Plays a one-off egg-cracking scene. It shows a bingo number with its status, picks a Spine skin
 * by index, and runs the skeleton's "animation" track once with a particle and a sound. After a
 * short delay it triggers the hit or miss transition. Awake registers the scene instance and hides
 * the object until PlayAnimation reactivates it.
 */
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using CalviNor;

public class UIEasterEggCollectAnimation : SceneInstance<UIEasterEggCollectAnimation>
{
    [SerializeField] SkeletonGraphic skeletonGraphic;
    [SerializeField] BingoNumber bingoNumber;
    [SerializeField] ParticleSystem particle;

    private bool isHit;

    private void OnEnable()
    {
        Spine.Skeleton skeleton = skeletonGraphic.Skeleton;
    }

    private void OnDisable()
    {
    }

    void Awake()
    {
        instance = this;
        this.gameObject.SetActive(false);
    }

    public void PlayAnimation(int randomNumberChosen, BingoNumber.NumberBoardStatus status, bool hit, int skinIndex)
    {
        this.gameObject.SetActive(true);
        
        bingoNumber.SetNumber(randomNumberChosen);
        bingoNumber.SetNumberBoardStatus(status);
        particle.Play();

        // skinIndex must be below the skeleton data's skin count. The rebuild makes the new skin
        // visible before the animation starts.
        skeletonGraphic.Skeleton.SetSkin(skeletonGraphic.SkeletonData.skins.ToArray()[skinIndex]);
        skeletonGraphic.Rebuild(CanvasUpdate.PreRender);
        skeletonGraphic.AnimationState.SetAnimation(0, "animation", false);

        SoundManager.Instance.Play("CrackingEgg", false);

        isHit = hit;

        StartCoroutine(PlayHitMiss(hit));
    }

    /// <summary>
    /// Clears the cached atlas and skeleton data and re-initializes the component, so the assets
    /// are loaded again.
    /// </summary>
    void ResetSkeleton(SkeletonGraphic component)
    {
        if (component.skeletonDataAsset != null)
        {
            foreach (var atlasAsset in component.skeletonDataAsset.atlasAssets)
            {
                if (atlasAsset != null)
                {
                    atlasAsset.Clear();
                }
            }
            component.skeletonDataAsset.Clear();
        }
        component.Initialize(true);
    }

    /// <summary>
    /// A hit waits 0.2 s and a miss 0.5 s before its transition and sound.
    /// </summary>
    IEnumerator PlayHitMiss(bool hit)
    {
        if (hit)
        {
            yield return new WaitForSeconds(0.2f);
            SceneInstance<TopLayerTransitionHandler>.Instance.PlayHit();
            SoundManager.Instance.Play("HitSound", false);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            SceneInstance<TopLayerTransitionHandler>.Instance.PlayMiss();
            SoundManager.Instance.Play("MissSound", false);
        }
    }
}
