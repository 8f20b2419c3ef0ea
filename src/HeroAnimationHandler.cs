/*
 * Drives a hero's Spine skeleton through a repeating attack cycle and through death, revival and a
 * unique skill. ExecuteAnimation turns a HeroAnimation step into a clip, a countDown and the
 * nextStep, so the normal loop runs Ready → Attack → HitPoint → Idle → Attack. Dying starts
 * deadTimer, and when it expires Revival brings the hero back to Ready. A static flag lets only
 * one unique skill run at a time across all heroes. Spine events raised by the clips spawn the
 * skill and reserve effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CalviNor;

public class HeroAnimationHandler : AutoAnimationHandler {

	public static event MethodInt OnUniqueSkillUsed;
	/// <summary>
	/// Static, so it is shared by every hero; UniqueSkill sets it, and the blocker's callback
	/// clears it.
	/// </summary>
	public static bool UniqueSkillExecuting = false;

	protected enum AnimationsName	{ attack = 0, attack2 = 1, attack3 = 2, idle = 3, emit = 4, die1 = 5, die2 = 6 };
	protected int animationCount = 2;
	protected int currentAnimation;
	/// <summary>
	/// Only two attack clips are listed, and currentAnimation indexes into this array.
	/// </summary>
	protected AnimationsName[] attackAnimation = new AnimationsName[] { AnimationsName.attack, AnimationsName.attack2 };
	protected float attackPeroidOffset;
	protected float[] attackCircleTime;
	protected float[] attackDuration;
	protected float[] attackHitTime;
	protected bool[] isDistanceEffect;
	protected float[] attackRemainTime;
	protected float[] idleTime;
	protected float dieTime;
	protected HeroData animationData;
	protected Dictionary<int, LongDistanceEffect> LongDistanceAttackDic = new Dictionary<int, LongDistanceEffect>();
	protected Spine.Unity.SkeletonAnimation animationController;
	protected Timer deadTimer = new Timer(0);
	protected int origLayerOrder;
	protected String origLayer="Heroes";
    protected Transform uniqueSkillEmitter;

    /// <summary>
    /// The per-clip arrays from data must hold at least AnimationCount entries, because the loop
    /// reads that many.
    /// </summary>
    public HeroAnimationHandler(HeroData data, Spine.Unity.SkeletonAnimation controller) : base(data.Id, data.AttackFrequency[0]) {
		animationData = data;
		animationCount = data.AnimationCount;
		attackPeroidOffset = data.AttackPeroidOffset;
		attackCircleTime = data.AttackFrequency;
		attackDuration = data.AttackDuration;
		attackHitTime = data.AttackHitTime;

		attackRemainTime = new float[animationCount];
		idleTime = new float[animationCount];
		for (int idx = 0; idx < animationCount; idx += 1) {
			// Remain time covers the part of the clip after the hit and idle time fills the rest
			// of the cycle. For example, frequency 2, duration 0.8 and hit 0.3 give remain 0.5 and
			// idle 1.2, so Attack 0.3 + HitPoint 0.5 + Idle 1.2 = 2.
			attackRemainTime[idx] = data.AttackDuration[idx] - data.AttackHitTime[idx];
			idleTime[idx] = data.AttackFrequency[idx] - data.AttackDuration[idx];
		}
		dieTime = data.DieTime;
		isDistanceEffect = data.IsLongDistanceAttack;
		animationController = controller;
		animationController.skeleton.FlipX = true;
		deadTimer.OnTimeIsUp += Revival;
		// The AnimationController property reads the field assigned above, so this must stay after
		// that assignment.
		Renderer rend = AnimationController.GetComponent<Renderer>();
		if (rend != null) {
			origLayer = rend.sortingLayerName;
			origLayerOrder = rend.sortingOrder;
		}
	}

	public Spine.Unity.SkeletonAnimation AnimationController { get { return animationController; } }
	public Timer DeadTimer { get { return deadTimer; } }
	public bool IsAlive { get; private set; }

	public void AddLongDistanceAttack(int attackIndex, Transform emitPoint, GameObject pathEffect, GameObject explosionEffect, float explosionTime) {
		// A later call with the same index replaces the earlier effect.
		LongDistanceAttackDic[attackIndex] = new LongDistanceEffect(attackIndex, emitPoint, pathEffect, explosionEffect, explosionTime, Attack);
	}

	public void UniqueSkill(int heroId) {
		if (UniqueSkillExecuting) {
			return;
		}
		UniqueSkillExecuting = true;
		// Raise the hero into the Effect layer while the blocker is shown; the blocker's callback
		// restores the saved layer and order and frees the flag.
		ExecuteAnimation(HeroAnimation.UniqueSkill);
		if (OnUniqueSkillUsed != null) {
			OnUniqueSkillUsed.SafeInvoke(heroId);
		}
		AnimationController.gameObject.SetSortingLayerWithOrder("Effect", 1000);
		UniqueSkillBlocker.Instance.Show(() => {
			AnimationController.gameObject.SetSortingLayerWithOrder(origLayer, origLayerOrder);
			UniqueSkillExecuting = false;
		}, 2);
	}

	public virtual void Activate() {
        SetAlive();
		// A positive saved remaining death time makes the hero resume dead, and the timer finishes
		// the wait.
		float remainDie = GameSave.GetHeroDeadTime(id);
		if (remainDie > 0) {
			deadTimer.Reset(remainDie);
			deadTimer.StartTimer();
			SetDie();
		}
		AnimationController.state.Event += HandleEvent;
	}
    public override void SetAlive() {
        base.SetAlive();
        IsAlive = true;
        ExecuteAnimation(HeroAnimation.Ready);
    }

    /// <summary>
    /// Only plays the first death clip here; base.SetDie runs later, in the DeadIdle step, after
    /// dieTime.
    /// </summary>
    public override void SetDie() {
        IsAlive = false;
        ExecuteAnimation(HeroAnimation.Dead);
        SoundManager.Instance.Play("HeroWounded");
    }

	public void Die(float deadTime) {
		// A zero or negative time leaves the hero alive.
		if (deadTime > 0) {
			deadTimer.Reset(deadTime);
			deadTimer.StartTimer();
			SetDie();
		}
	}

	public void Revive() {
		if (!IsAlive) {
			DeadTimer.StopTimer();
			// The timer id argument is not used by Revival.
			Revival(0);
		}
	}

	public void Revival(int timeId) {
		SetAlive();
		SoundManager.Instance.Play("HeroRevive");
		SceneInstance<ActionController>.Instance.HeroRevived(id);
	}


	protected override void Attack() {
		Debug.LogError("Dont use this");
	}

	protected virtual void Attack(int animation) {
		// The attack reports the full cycle time of the clip that hit.
		SceneInstance<ActionController>.Instance.HeroAttack(id, attackCircleTime[animation]);
	}


    protected virtual void UniqueSkillAttack() {

    }

	protected override void ExecuteAnimation(HeroAnimation animation) {
		switch (animation) {
			case HeroAnimation.Ready:
				currentAnimation = UnityEngine.Random.Range(0, animationCount);
				SetAnimation(AnimationsName.idle, true);
				// The first attack after Ready waits attackPeroidOffset instead of the idle time.
				countDown = attackPeroidOffset;
				nextStep = HeroAnimation.Attack;
				break;
			case HeroAnimation.Idle:
				currentAnimation = UnityEngine.Random.Range(0, animationCount);
				SetAnimation(AnimationsName.idle, true);
				countDown = idleTime[currentAnimation];
				nextStep = HeroAnimation.Attack;
				break;
			case HeroAnimation.Attack:
				SetAnimation(attackAnimation[currentAnimation], false);
				countDown = attackHitTime[currentAnimation];
				nextStep = HeroAnimation.HitPoint;
				break;
			case HeroAnimation.HitPoint:
				countDown = attackRemainTime[currentAnimation];
				nextStep = HeroAnimation.Idle;

				// A long-distance clip with no registered effect reports no attack at all.
				if (isDistanceEffect[currentAnimation]) {
					LongDistanceEffect effect;
					LongDistanceAttackDic.TryGetValue(currentAnimation, out effect);
					if (effect != null) {
						effect.Attack();
					}
			        
				} else {
					Attack(currentAnimation);
				}
				break;
            case HeroAnimation.Dead:
				countDown = dieTime;
				nextStep = HeroAnimation.DeadIdle;
				SetAnimation(AnimationsName.die1);
				break;
			// No countDown or nextStep is set, so the looping die2 clip is the final state.
			case HeroAnimation.DeadIdle:
				base.SetDie();
				SetAnimation(AnimationsName.die2, true);
				break;
			case HeroAnimation.UniqueSkill:
				var attack3Clip = AnimationController.Skeleton.Data.FindAnimation(AnimationsName.attack3.ToString());
				if (attack3Clip != null) {
					this.countDown = attack3Clip.Duration;
				}
				// Without an attack3 clip, the skill step lasts 5 seconds before returning to
				// Idle.
				this.countDown = attack3Clip != null ? attack3Clip.Duration : 5;
				this.nextStep = HeroAnimation.Idle;
				SetAnimation(AnimationsName.attack3, false);
				break;
		}
	}

	protected virtual void SetAnimation(AnimationsName animationName, bool isLoop = false) {
        animationController.state.SetAnimation(0, animationName.ToString(), isLoop);
	}

	public void HandleEvent(Spine.TrackEntry trackEntry, Spine.Event e) {
		Debug.LogError(e.Data.Name);
		switch (e.Data.Name) {
			case "hit3":
				UniqueSkillEffect();
				break;
            case "reserve":
                ReserveEffect();
                break;
		}
	}

    /// <summary>
    /// Spawns the reserve prefab as a child of the skeleton, offset by -0.1 on z, and gives it
    /// order 1100 in Effect, above the 1000 used during a unique skill.
    /// </summary>
    protected void ReserveEffect() {
        var effectObj = ReuseableObjectManager.Instantiate("Prefab/Effect/PassiveSkills/weapon_upgrade/" + animationData.ReservePrefab, (AnimationController.transform));
        effectObj.transform.localScale = Vector3.one;
        effectObj.transform.position = AnimationController.transform.position + new Vector3(0f, 0f, -0.1f);

        effectObj.SetSortingLayerWithOrder("Effect", 1100, true);
    }

	/// <summary>
	/// Called from the hit3 event. It first pushes back the blocker's timeout. With EmitFrom "na",
	/// it skips the travelling effect and fires the hit at a random point near (0, 2). Otherwise it
	/// spawns the skill prefab at the chosen point and queues the hit and its cleanup on a
	/// SequenceAction.
	/// </summary>
	protected void UniqueSkillEffect() {
        UniqueSkillBlocker.Instance.ResetTimeout();
		if (animationData.EmitFrom != "na") {
			Vector3 pointPos = Vector3.zero;
			switch (animationData.EmitFrom) {
				case "EmitPoint":
					// The bone follower is built only once and cached, so it keeps tracking
					// EmitPointName on later casts.
					if (uniqueSkillEmitter == null) {
						var emitter = new GameObject();
						emitter.name = "UniqueSkill";
						emitter.transform.SetParent(AnimationController.transform);
						emitter.transform.localScale = Vector3.one;
						Spine.Unity.BoneFollower boneFollower = emitter.AddComponent<Spine.Unity.BoneFollower>();
						boneFollower.SkeletonRenderer = AnimationController;
						boneFollower.boneName = animationData.EmitPointName;
						uniqueSkillEmitter = emitter.transform;
					}
					pointPos = uniqueSkillEmitter.position;
					break;
				case "GlobalPoint":
					pointPos = animationData.GlobalEmitPoint;
					// Any other EmitFrom value leaves pointPos at the origin.
					break;
			}

			var effectObj = ReuseableObjectManager.Instantiate("Prefab/Effect/PassiveSkills/weapon_upgrade/" + animationData.UniqueSkillPrefab, SceneInstance<BattleEffect>.Instance.transform);
			// The object is disabled while it is moved, so it is only enabled once it sits at
			// pointPos.
			effectObj.SetActive(false);
			effectObj.transform.position = pointPos;
            effectObj.SetActive(true);
            var seqAct = effectObj.GetComponent<SequenceAction>();
			if (seqAct == null) {
				seqAct = effectObj.AddComponent<SequenceAction>();
			}
			if (animationData.HitPrefab != "na") {
				// The first action spawns the hit effect where the skill object is at that moment
				// and reports the unique attack after HitTime; the second action hides the skill
				// object using HitDuration.
				seqAct.Play(
					new TimeAction(() => {
						var hitEffect = ReuseableObjectManager.Instantiate("Prefab/Effect/PassiveSkills/weapon_upgrade/" + animationData.HitPrefab, SceneInstance<BattleEffect>.Instance.transform);
						hitEffect.transform.position = seqAct.transform.position;
						SceneInstance<ActionController>.Instance.HeroUniqueAttack(animationData.Id);
					}, animationData.HitTime),
					new TimeAction(() => {
						seqAct.gameObject.SetActive(false);
					}, animationData.HitDuration)
				);
			} else {
				seqAct.Play(
					new TimeAction(() => {
						SceneInstance<ActionController>.Instance.HeroUniqueAttack(animationData.Id);
					}, animationData.HitTime),
					new TimeAction(() => {
						seqAct.gameObject.SetActive(false);
					}, animationData.HitDuration)
				);
			}

			if (animationData.ChaseMonster) {
				Debug.Log(animationData.UniqueSkillPrefab + " chase monster = true!");
				var chaser = effectObj.GetComponent<PointToPointAnimator>();
				if (chaser == null) {
					chaser = effectObj.AddComponent<PointToPointAnimator>();
				}
				// Moves the effect in a straight line from pointPos to a randomised point around
				// (0, 2) over HitTime, the same delay used for the hit.
				chaser.Play(pointPos,
					UnityEngine.Random.insideUnitCircle.ToVector3() + Calculation.GetPointFromCircle(new Vector3(0f, 2f, pointPos.z), 0.2f),
					animationData.HitTime, PointToPointAnimator.PathType.StraightLine);
				}
		} else {
			if (animationData.HitPrefab != "na") {
				var hitEffect = ReuseableObjectManager.Instantiate("Prefab/Effect/PassiveSkills/weapon_upgrade/" + animationData.HitPrefab, SceneInstance<BattleEffect>.Instance.transform);
				hitEffect.transform.position = UnityEngine.Random.insideUnitCircle.ToVector3() + Calculation.GetPointFromCircle(new Vector3(0f, 2f, 0f), 0.2f);
			}
			SceneInstance<ActionController>.Instance.HeroUniqueAttack(animationData.Id);
		}
	}
}
