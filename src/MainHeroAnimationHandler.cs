using UnityEngine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Animation states tracked in heroStatus; Update, AnimationCompleted and the tap and jump entry
/// points branch on the current value to decide what may start next.
/// </summary>
public enum HeroAnimation
{
    Idle,
    Attack,
    Skill,
    JumpAttack,
    Ready,
    HitPoint,
    Dead,
    DeadIdle,
    UniqueSkill,
}

/// <summary>
/// Drives the hero's Spine skeleton: tap-driven general attacks whose playback speeds up with tap
/// rate, skill and jump attacks, and a long-distance weapon mode that prefixes animation names,
/// moves the hero and fires pooled projectile effects from a skeleton bone.
/// </summary>
public class MainHeroAnimationHandler : MonoBehaviour
{
    // Refactoring : All animation handler from inspector to code
    protected SkeletonAnimation animationController;

    protected SpineCustomizationSetter customizationSetter;

    /// <summary>
    /// One entry is picked at random each time a general attack starts.
    /// </summary>
    protected string[] generalAttack = { "attack_01", "attack_04" };
    /// <summary>
    /// Jump phases played in order; each is timed by the entry with the same index in
    /// jumpAnimationTime.
    /// </summary>
    protected string[] jumpAnimation = { "jumpstart", "jumpattack", "jumpend" };
    protected string idle = "idle";

    protected HeroAnimation heroStatus;
    
    protected PointToPointAnimator jumpAnimator;


    protected bool isLongDistanceMode;
    protected int shortSortingOrder;
    protected int heroSortingOrder;

    /// <summary>
    /// Serves both as the idle countdown after an attack starts and as the reference interval in
    /// the tap-speed formula.
    /// </summary>
    private const float attackDuration = 0.3f;
    private const float jumpDuration = 1f;

    /// <summary>
    /// Set to attackDuration whenever a general attack starts; Update lowers it by frame time and
    /// returns to idle when it reaches zero.
    /// </summary>
    private float countDown;

    /// <summary>
    /// The middle value is split in half: one half for the rise toward the target, one for the fall
    /// back to ground height.
    /// </summary>
    protected float[] jumpAnimationTime = { 0.167f, 0.567f, 0.167f };

    protected bool isJumpReady;

    /// <summary>
    /// Ground height saved when a jump starts, so the fall lands at the same height the jump began
    /// from.
    /// </summary>
    protected float positionY;

    /// <summary>
    /// Both the jump distance in short mode and the half-width of the x range a short-mode jump
    /// target must stay inside.
    /// </summary>
    protected const float jumpRadius = 1.2f;

    public SkeletonAnimation AnimationController
    {
        get
        {
            return animationController;
        }
    }

    public bool IsJumping
    {
        get
        {
            return heroStatus == HeroAnimation.JumpAttack;
        }
    }

    // 원거리 UI를 위한 추가 작업
    public bool IsLongDistanceMode
    {
        get
        {
            return isLongDistanceMode;
        }
        set
        {
            isLongDistanceMode = value;
        }
    }

    public int HeroSortingOrder
    {
        get
        {
            return heroSortingOrder;
        }
    }

    private float tapSpeed = 1f;
    /// <summary>
    /// -1 marks that no tap has been recorded in the current attack chain, so the next tap computes
    /// no speed.
    /// </summary>
    private float lastAttackTime = -1f;
    private float preferTimeScale = 1f;

    /// <summary>
    /// Must run before any other animation call, since it supplies the skeleton every other method
    /// uses. The setter is prepared before RefreshCustomization because that method does nothing
    /// while the setter is null.
    /// </summary>
    public void Activate(SkeletonAnimation animation)
    {
        heroStatus = HeroAnimation.Idle;
        animationController = animation;

        if (customizationSetter == null)
        {
            customizationSetter = gameObject.GetComponent<SpineCustomizationSetter>();
            if (customizationSetter == null)
            {
                customizationSetter = gameObject.AddComponent<SpineCustomizationSetter>();
            }

            customizationSetter.SetSkeletonRenderer(animation);
        }

        transform.position = GameController.GetHeroPosition(0);

        // 코스튬과 데이터 설정은 Refresh Customization에서 함께 처리함.
        RefreshCustomization();

        // Completion events drive attack looping and skill ending through AnimationCompleted.
        animationController.state.Complete += AnimationCompleted;

        animationController.skeleton.FlipX = GameController.IsLeft(0);

    }

    /// <summary>
    /// Tapping during an attack raises playback speed to attackDuration divided by the tap
    /// interval, clamped between 1 and 3, or 2 in long mode. Example: taps 0.15 s apart give 0.3 /
    /// 0.15 = 2; 0.05 s apart gives 6, clamped to 3; 0.5 s apart gives 0.6, raised to 1.
    /// </summary>
    public void SetGeneralAttackAnimation()
    {
        if (lastAttackTime != -1f)
        {
            tapSpeed = Time.realtimeSinceStartup - lastAttackTime;

            if (heroStatus == HeroAnimation.Attack)
            {
                int maxSpeedValue = IsLongDistanceMode ? 2 : 3;
                preferTimeScale = Mathf.Max(1, Mathf.Min(maxSpeedValue, attackDuration / tapSpeed));

                animationController.timeScale = preferTimeScale;
            }
        }

        // A new attack starts only from Idle or an unhandled state; taps during an attack only
        // change speed and do not reset countDown.
        if (heroStatus != HeroAnimation.Attack
                && heroStatus != HeroAnimation.JumpAttack
                && heroStatus != HeroAnimation.Skill)
        {
            SetGeneralAttack();
        }

        lastAttackTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Attack completions chain straight into another random attack, which also restarts countDown.
    /// A skill ends only when the completed entry's name contains "skill", so completions of other
    /// entries are ignored. Jumps return to idle from their coroutine instead.
    /// </summary>
    protected void AnimationCompleted(Spine.TrackEntry trackEntry)
    {
        switch (heroStatus)
        {
                case HeroAnimation.Idle :
                break;

                case HeroAnimation.Attack :
                SetGeneralAttack();
                break;

                case HeroAnimation.Skill :
                if (trackEntry.Animation.Name.Contains("skill"))
                {
                    SetIdle();
                }
                break;

                case HeroAnimation.JumpAttack:

                break;
        }
    }

    private void SetGeneralAttack()
    {
        countDown = attackDuration;
        string attackName = generalAttack[UnityEngine.Random.Range(0, generalAttack.Length)];
        SetAnimation(0, attackName, false);
        heroStatus = HeroAnimation.Attack;
    }

    private void SetIdle()
    {
        SetAnimation(0, idle, true);
        
        // Clears any tap speed-up so it does not carry into the next animation.
        animationController.timeScale = 1;
        heroStatus = HeroAnimation.Idle;
    }

    /// <summary>
    /// While in Skill, taps cannot start attacks until the skill animation completes.
    /// </summary>
    public void SetActiveSkillAnimation(string animationName)
    {
        SetAnimation(0, animationName, false);
        heroStatus = HeroAnimation.Skill;
    }

    /// <summary>
    /// Ignored while a jump is running. The mover component is added on first use only. If the
    /// target fails validation, the state stays unchanged and no jump starts.
    /// </summary>
    public void SetJumpAttack(float angle)
    {
        if (heroStatus != HeroAnimation.JumpAttack)
        {
            if (!isJumpReady)
            {
                if (jumpAnimator == null)
                {
                    jumpAnimator = gameObject.AddComponent<PointToPointAnimator>();
                }

                isJumpReady = true;
            }

            if ( ValidateJumpPosition(angle, out Vector3 fixedTarget) )
            {
                heroStatus = HeroAnimation.JumpAttack;
                positionY = transform.position.y;
                StartCoroutine(JumpAttack(fixedTarget));
            }
        }
    }

    private void Update()
    {
        if (heroStatus == HeroAnimation.Attack)
        {
            countDown -= Time.deltaTime;
            if (countDown <= 0)
            {
                GeneralAttackCompleted();
            }
        }
    }

    /// <summary>
    /// Clearing lastAttackTime keeps the next tap from measuring its interval against the previous
    /// attack chain.
    /// </summary>
    protected void GeneralAttackCompleted()
    {
        lastAttackTime = -1f;
        SetIdle();
    }

    /// <summary>
    /// Timeline: 0.167 s start, then 0.567 / 2 = 0.2835 s rising to the target and 0.2835 s falling
    /// straight down, then 0.167 s landing, about 0.9 s total.
    /// </summary>
    protected IEnumerator JumpAttack(Vector3 targetPosition)
    {
        animationController.timeScale = 1f;
        // FlipX is true when the target lies to the right, so the hero faces the jump direction.
        animationController.Skeleton.FlipX = transform.position.x < targetPosition.x;
        SetAnimation(0, jumpAnimation[0], false);

        yield return new WaitForSeconds(jumpAnimationTime[0]);
        
        float time = jumpAnimationTime[1] / 2;
        SetAnimation(0, jumpAnimation[1], false);

        jumpAnimator.Play(transform.position, targetPosition, time, PointToPointAnimator.PathType.Gravity);
        yield return new WaitForSeconds(time);

        // The fall keeps the x reached at the top and only restores the saved ground height.
        Vector3 fixedTarget = transform.position;
        fixedTarget.y = positionY;
        jumpAnimator.Play(transform.position, fixedTarget, time, PointToPointAnimator.PathType.Gravity);
        yield return new WaitForSeconds(time);

        SetAnimation(0, jumpAnimation[2], false);

        yield return new WaitForSeconds(jumpAnimationTime[2]);

        // After landing, the hero faces the center point along x.
        AnimationController.Skeleton.FlipX = transform.position.x < centerPoint.x;

        SetIdle();
    }

    /// <summary>
    /// In long mode, a hero left of x = 0 may jump only with angle &gt;= 0 and lands at the right
    /// stand position raised one unit and scaled by 0.7812; the right side mirrors this with angle
    /// &lt;= 0. Angle 0 passes on both sides.
    /// </summary>
    protected bool ValidateJumpPosition(float angle, out Vector3 fixedTarget)
    {
        Vector3 position = transform.position;
        if (IsLongDistanceMode)
        {
            bool isLeft = position.x < 0;
            if (angle >= 0 && isLeft)
            {
                fixedTarget = (GameController.MainHeroLongDistanceStandPositionR + Vector3.up) * 0.7812f;
                return true;
            }

            if (angle <= 0 && !isLeft)
            {
                fixedTarget = (GameController.MainHeroLongDistanceStandPositionL + Vector3.up) * 0.7812f;
                return true;
            }
            
            fixedTarget = position;
            return false;
        }
        else
        {
            // The angle is in radians: sine offsets x from the current position and cosine sets
            // height above world y = 0. Example: x = 0.5 and angle π/6 give x = 0.5 + 0.5 × 1.2 =
            // 1.1, which is accepted; angle π/2 gives 1.7, which is rejected.
            fixedTarget = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle)) * jumpRadius + new Vector3(position.x, 0);

            if (fixedTarget.x < jumpRadius && fixedTarget.x > -jumpRadius)
            {
                return true;
            }
        }

        return false;
    }

    // 원거리, 근거리 설정과 함께 코스튬과 데이터도 입혀주는 로직
    public void RefreshCustomization()
    {
        // Applies the selected attachment for every key of the first helper table. A weapon entry
        // switches the weapon mode by its WeaponSystem value. An effect entry may swap projectile
        // prefabs and sets the click effect name.
        if (customizationSetter != null)
        {
            Debug.Log("Refresh Customization");
            foreach (string custom in DataCenter.CustomizationContentHelperDic[0].Keys)
            {
                customizationSetter.SetAttachment(GameSave.GetSelectedCustomization(custom));
                if (custom == "weapon")
                {
                    // If weapon costume enabled, change long distance mode
                    if (DataCenter.CustomizationContentDic.TryGetValue(GameSave.GetSelectedCustomization(custom),out var data))
                    {
                        ChangeWeaponMode(data.WeaponSystem == "long");
                    }
                }
                else if (custom == "effect")
                {
                    // Effect set
                    if (DataCenter.CustomizationContentDic.TryGetValue(GameSave.GetSelectedCustomization(custom),out var data))
                    {
                        if (data.LongDistanceVersion)
                        {
                            // this function makes new effect object
                            ExchangeEffect(data.PathEffectName,data.ExplosionName);
                        }

                        if (data.Mark == "fx_06")
                        {
                            // "fx_06" == Easter egg costume
                            MainUIController.ClickEffectName = "Hit_easter_egg";
                        }
                        else
                        {
                            // Any other mark restores the default, so switching away from the
                            // special mark resets the click effect.
                            MainUIController.ClickEffectName = "Hit_Effect";
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// In long mode every name gets the prefix, for example "idle" becomes "gun_idle", so each
    /// animation, including skill names, needs a prefixed variant.
    /// </summary>
    public void SetAnimation(int trackIndex, string animationName, bool loop)
    {
        if ( IsLongDistanceMode )
        {
            animationName = LongDistanceModeString + animationName;
        }
        animationController.state.SetAnimation(trackIndex, animationName, loop);
    }

    // 원거리 UI를 위한 추가 작업
    public void ChangeWeaponMode(bool isLongDistance)
    {
        if (IsLongDistanceMode != isLongDistance)
        {
            IsLongDistanceMode = isLongDistance;

            bool isLeft = transform.position.x < centerPoint.x;

            heroSortingOrder = IsLongDistanceMode ? longSortingOrder : shortSortingOrder;
            gameObject.SetSortingOrderRecursively(heroSortingOrder);

            if (IsLongDistanceMode)
            {
                if (!isInitLongDistanceMode)
                {
                    SetupLongDistanceMode();

                    isInitLongDistanceMode = true;
                }

                transform.position = (isLeft ? GameController.MainHeroLongDistanceStandPositionL : 
                    GameController.MainHeroLongDistanceStandPositionR) * 0.7812f;
            }
            else
            {
                transform.position = (isLeft ? GameController.MainHeroPositionL : 
                    GameController.MainHeroPositionR) * 0.7812f;
            }

            AnimationController.Skeleton.FlipX = transform.position.x < centerPoint.x;
        }
    }

    /// <summary>
    /// Lets SetupLongDistanceMode run at most once through ChangeWeaponMode.
    /// </summary>
    protected bool isInitLongDistanceMode;

    // 원거리 UI를 위한 추가 작업
    public const string LongDistanceModeString = "gun_";

    protected GameObject emitPoint;

    protected List<TargetlessLongDistanceEffect> longDistanceEffectList = new List<TargetlessLongDistanceEffect>();
    
    // Vector(0,0.5,0) 으로 중앙값 설정
    protected Vector3 centerPoint = new Vector3(0,0.5f,0);
 
    /// <summary>
    /// Prefab names used for new pool entries; ExchangeEffect replaces them.
    /// </summary>
    protected string pathEffectName = "tier_16_lightball2";
    protected string explosionEffectName = "tier_16_hit2";

    protected int longSortingOrder = 40;
    
    /// <summary>
    /// Creates, once, a child object that follows the "empoint1" bone as the projectile origin. The
    /// event subscription sits inside the null check, so HandleEvent is attached only once.
    /// </summary>
    public void SetupLongDistanceMode()
    {
        if (emitPoint == null)
        {
            emitPoint = new GameObject();
            emitPoint.name = "EmitPointM";
            emitPoint.transform.SetParent(transform);
            emitPoint.transform.localScale = Vector3.one;

            BoneFollower neckBoneFollower = emitPoint.AddComponent<BoneFollower>();
            neckBoneFollower.SkeletonRenderer = AnimationController;
            neckBoneFollower.boneName = "empoint1";
            neckBoneFollower.followZPosition = true;

            AnimationController.state.Event += HandleEvent;
        }
    }
    /// <summary>
    /// Only "long_attack" skeleton events fire a shot; the animation's own timing decides when that
    /// happens.
    /// </summary>
    public void HandleEvent(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name == "long_attack")
        {
            LongDistanceAttack();
        }
    }

    public void LongDistanceAttack()
    {
        // The skeleton's facing picks the shot direction.
        GetLongDistanceEffect().Attack(AnimationController.Skeleton.FlipX);
    }

    /// <summary>
    /// Reuses the first pool entry that is not playing. Otherwise it instantiates both prefabs
    /// under the battle effect scene instance and adds a new entry. The pool grows by one whenever
    /// every entry is busy. Needs emitPoint, so SetupLongDistanceMode must have run first.
    /// </summary>
    public TargetlessLongDistanceEffect GetLongDistanceEffect()
    {
        foreach (TargetlessLongDistanceEffect longDistanceEffect in longDistanceEffectList)
        {
            if (!longDistanceEffect.IsPlaying)
            {
                return longDistanceEffect;
            }
        }

        GameObject pathEffect = (Resources.Load("Prefab/Effect/PassiveSkills/" + pathEffectName) as GameObject).ToInstantiate(SceneInstance<BattleEffect>.Instance.transform);
        GameObject explosionEffect = (Resources.Load("Prefab/Effect/PassiveSkills/" + explosionEffectName) as GameObject).ToInstantiate(SceneInstance<BattleEffect>.Instance.transform);

        TargetlessLongDistanceEffect pooledLongDistanceEffect = new TargetlessLongDistanceEffect(-1, emitPoint.transform, pathEffect, explosionEffect, 0.2f,null, 5f);
        longDistanceEffectList.Add(pooledLongDistanceEffect);

        return pooledLongDistanceEffect;
    }

    /// <summary>
    /// Stores the names for future pool entries and gives every existing entry freshly instantiated
    /// effects.
    /// </summary>
    public void ExchangeEffect(string pathEffectName, string explosionEffectName)
    {
        this.pathEffectName = pathEffectName;
        this.explosionEffectName = explosionEffectName;
        foreach (TargetlessLongDistanceEffect longDistanceEffect in longDistanceEffectList)
        {
            GameObject pathEffect = (Resources.Load("Prefab/Effect/PassiveSkills/" + pathEffectName) as GameObject).ToInstantiate(SceneInstance<BattleEffect>.Instance.transform);
            GameObject explosionEffect = (Resources.Load("Prefab/Effect/PassiveSkills/" + explosionEffectName) as GameObject).ToInstantiate(SceneInstance<BattleEffect>.Instance.transform);
            longDistanceEffect.EffectExchange(pathEffect, explosionEffect);
        }
    }

}
