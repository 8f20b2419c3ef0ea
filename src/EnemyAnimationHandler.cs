using System.Collections;
using CalviNor;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Plays the spawned enemy's Spine clips: idle while it stands, hurt on each hit, die on the
/// killing blow. A dying enemy takes no more hits and removes itself when its die clip ends.
/// </summary>
public class EnemyAnimationHandler : MonoBehaviour
{
    private const string IdleAnimation = "idle";
    private const string HurtAnimation = "hurt";
    private const string DieAnimation = "die";

    private SkeletonAnimation animationController;
    private bool isDying;

    /// <summary>False until the enemy is set up, and again once it starts dying.</summary>
    public bool IsAllowAttack { get; private set; }

    public void SetHandler(SkeletonAnimation controller)
    {
        animationController = controller;
        isDying = false;
        animationController.state.SetAnimation(0, IdleAnimation, true);
        IsAllowAttack = true;
        StartCoroutine(ReadyForFight());
    }

    private IEnumerator ReadyForFight()
    {
        // Listeners get the enemy once it has stood for a frame on the field.
        yield return null;
        if (!isDying)
            SceneInstance<ActionController>.Instance.MonsterReadyForFight();
    }

    public void Hurt(AttackType type)
    {
        if (isDying)
            return;
        // Hero hits land many times a second; only the player's blows make the enemy flinch.
        if (type == AttackType.Heroes)
            return;
        animationController.state.SetAnimation(0, HurtAnimation, false);
        animationController.state.AddAnimation(0, IdleAnimation, true, 0f);
    }

    public void Die()
    {
        if (isDying)
            return;
        isDying = true;
        IsAllowAttack = false;
        GameObject effect = ReuseableObjectManager.Instantiate("Prefab/Effect/Die_Effect", transform.parent);
        effect.transform.position = transform.position;
        animationController.state.Complete += OnAnimationComplete;
        animationController.state.SetAnimation(0, DieAnimation, false);
    }

    private void OnAnimationComplete(Spine.TrackEntry trackEntry)
    {
        if (trackEntry.Animation.Name == DieAnimation)
        {
            animationController.state.Complete -= OnAnimationComplete;
            DestroyObject();
        }
    }

    public void DestroyObject()
    {
        IsAllowAttack = false;
        // Both the die clip and a replacing spawn may ask; the second finds it already gone.
        if (this != null)
            Destroy(gameObject);
    }
}
