/*
 * Runs the game's timed effects: active hero skills with their effect and cooldown timers, fairy
 * rewards, store purchases, currency rain and stage gesture bonuses. A skill starts in
 * ExecuteActiveSkill, which starts an effect timer, creates a cooldown timer without starting it,
 * and applies the skill's modifier or animation. When the effect timer ends, ActiveSkillEnd undoes
 * the modifier and starts the cooldown, and CoolDownCompleted then re-enables the skill button.
 * The two timer dictionaries, keyed by skill id, are the shared state read by the verify methods,
 * Save and Load. Store and fairy handlers mostly write multipliers into GameSave or DataCenter, or
 * pass amounts to the rain methods, which split them into drops.
 */
using GameAnalyticsSDK;

using Newtonsoft.Json;

using CalviNor;

using Spine.Unity;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

public class ActiveEffectController : GameSaveObject {
    /// <summary>
    /// Singleton reference, set in Awake and cleared in Reset; other code reaches this component
    /// through it.
    /// </summary>
    public static ActiveEffectController Instance;

    public static event MethodVoid BundlePurchaseSuccess;

    /// <summary>
    /// Set by the Energize skill. The next skill started through ExecuteActiveSkill(int) or
    /// ExecuteActiveSkillBySpeech scales its power by 1 plus energizeModifier and clears this flag.
    /// </summary>
    private bool isEnergizeNextEffect;
    private float energizeModifier;
    /// <summary>
    /// Maps skill id to cooldown timer. An entry is created but not started when a skill starts, is
    /// started by ActiveSkillEnd and is removed by CoolDownCompleted. A key here therefore means
    /// the skill is either still running or waiting out its cooldown.
    /// </summary>
    protected Dictionary<int, Timer> coolDownTimer = new Dictionary<int, Timer>();
    /// <summary>
    /// Maps skill id to the timer of its running effect. A key is present from the start of a skill
    /// until ActiveSkillEnd removes it.
    /// </summary>
    protected Dictionary<int, Timer> activeEffectTimer = new Dictionary<int, Timer>();
    /// <summary>
    /// Effect objects are instantiated once per skill id and then reused. Later activations only
    /// move and re-enable them, and ActiveSkillEnd hides them.
    /// </summary>
    protected Dictionary<int, GameObject> activeSkillEffect = new Dictionary<int, GameObject>();
    /// <summary>
    /// Set through CurrentStageSymbol and reset to None by EndGestureEffect when a region
    /// completes.
    /// </summary>
    protected GestureShape currentStageSymbol = GestureShape.None;
    private int id = 23;

    /// <summary>
    /// Shared with HoldForTap: the auto-tap coroutine keeps tapping only while this timer is
    /// counting.
    /// </summary>
    public Timer HoldForTapTimer;
    /// <summary>
    /// Counts down the store shield. It is created on purchase or in Load, and its end handler
    /// clears GameSave.IsGuardianShield.
    /// </summary>
    public Timer GuardianShieldTimer;
    public static Vector3 cachedShopCellPosition;

    protected override void Awake() {
        base.Awake();
        Instance = this;
        // Has the same length as the store auto-tap period; each purchase resets the timer to that
        // length and restarts it.
        HoldForTapTimer = new Timer(180.0f);
    }

    public override void Reset() {
        // Destroys only this component. Clearing Instance means code that uses the singleton sees
        // null instead of the destroyed component.
        Destroy(this);
        Instance = null;
    }

    protected virtual void OnEnable() {
        // The static events are subscribed here and removed in OnDisable, so a disabled or
        // destroyed controller no longer receives gestures or region completions.
        GestureDetector.OnGestureRecognizeEnd += OnGestureRecognizeEnd;
        ActionController.OnRegionCompleted += OnRegionCompleted;
    }

    protected virtual void OnDisable() {
        GestureDetector.OnGestureRecognizeEnd -= OnGestureRecognizeEnd;
        ActionController.OnRegionCompleted -= OnRegionCompleted;
    }

    //Active Skill
    private const int offlineOffset = 30;
    /// <summary>
    /// Id of the last skill started with record set; -1 means none. ExecuteActiveSkill(int) and
    /// ExecuteActiveSkillBySpeech record neither TimeHop nor Energize, so TimeHop targets the last
    /// other skill.
    /// </summary>
    private int lastEffectId = -1;
    private float holdTimeCount;
    /// <summary>
    /// Skill ids, filled from DataCenter.ActiveSkillDataDic on the first Save or Load and reused
    /// after that.
    /// </summary>
    private List<int> skillList;
    /// <summary>
    /// Skill starts deferred until the power-up intro finishes; OnPowerUpIntroComplete runs them in
    /// the order they were queued.
    /// </summary>
    Queue<Action> powerUpIntroCallbacks = new Queue<Action>();

    /// <summary>
    /// True only when the skill is learned (level above zero) and is neither in its effect period
    /// nor in cooldown, that is, when it is ready to use.
    /// </summary>
    public bool VerifyActiveSkill(int id) {
        if (GameSave.GetActiveSkillLevel(id) > 0 &&
            !coolDownTimer.ContainsKey(id) &&
            !activeEffectTimer.ContainsKey(id)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A cooldown entry is created when the skill starts, so during the effect both dictionaries
    /// hold the id. Requiring no effect timer makes this true only in the cooldown phase after the
    /// effect has ended.
    /// </summary>
    public bool VerifyCoolingDownSkill(int id) {
        if (GameSave.GetActiveSkillLevel(id) > 0 &&
            coolDownTimer.ContainsKey(id) &&
            !activeEffectTimer.ContainsKey(id)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the live dictionary, so callers see and change the same timers this controller uses.
    /// </summary>
    public Dictionary<int, Timer> CoolDownTimer {
        get {
            return coolDownTimer;
        }
    }

    public Dictionary<int, Timer> ActiveEffectTimer {
        get {
            return activeEffectTimer;
        }
    }

    /// <summary>
    /// Starts a skill at its current level, using the dynamic data for power, period and cooldown.
    /// Nothing happens if the id has no dynamic data or if the skill is running or cooling down. A
    /// pending Energize bonus is applied here and then cleared: power 2 with modifier 0.5 gives 2 ×
    /// 1.5 = 3.
    /// </summary>
    public void ExecuteActiveSkill(int id) {
        ActiveSkill skill;
        if (DataCenter.Instance.ActiveSkillDynamicData.TryGetValue(id, out skill)) {
            if (!coolDownTimer.ContainsKey(id) && !activeEffectTimer.ContainsKey(id)) {
                var effectValue = skill.Power;
                if (isEnergizeNextEffect) {
                    effectValue *= 1 + energizeModifier;
                    isEnergizeNextEffect = false;
                }
                // TimeHop and Energize are not recorded as lastEffectId, so TimeHop keeps pointing
                // at the last other skill.
                var record = id != ActiveSkillData.TimeHop && id != ActiveSkillData.EnergizeId;
                ExecuteActiveSkill(DataCenter.ActiveSkillDataDic[id], skill.Peroid, skill.CoolDown, effectValue, record);
            }
        }
    }

    /// <summary>
    /// Chooses between starting the skill at once and waiting for the power-up intro. It starts
    /// immediately if there is no intro, or if an intro is already playing and this skill does not
    /// wait for it. If no intro is playing, it starts or queues the skill and then plays this
    /// skill's intro. If an intro is playing and the skill waits, it only queues the start, and the
    /// running intro's completion will run it.
    /// </summary>
    void ProcessActiveSkill(int id, ActiveSkill skill, float effectValue, bool isRecord) {
        var skillData = DataCenter.ActiveSkillDataDic[id];
        if (skillData.PowerUpIntro.Equals(string.Empty) ||
            (PowerUpIntroController.Instance.IsPlayingIntro && !skillData.TriggerEffectAfterPowerUpIntro)) {
            ExecuteActiveSkill(skillData, skill.Peroid, skill.CoolDown, effectValue, isRecord);
        }
        else {
            if (!PowerUpIntroController.Instance.IsPlayingIntro) {
                //play power up intro
                if (skillData.TriggerEffectAfterPowerUpIntro) {
                    // The lambda captures id, skill, effectValue and isRecord, so the deferred
                    // start uses this call's values when the intro completes.
                    powerUpIntroCallbacks.Enqueue(()=> {
                        ExecuteActiveSkill(DataCenter.ActiveSkillDataDic[id], skill.Peroid, skill.CoolDown, effectValue, isRecord);
                    });
                    
                }
                else {
                    ExecuteActiveSkill(skillData, skill.Peroid, skill.CoolDown, effectValue, isRecord);
                }
                PowerUpIntroController.Instance.PlayPowerUpIntro(skillData, OnPowerUpIntroComplete);
            }
            else if (PowerUpIntroController.Instance.IsPlayingIntro && skillData.TriggerEffectAfterPowerUpIntro) {
                //queue active skill 
                powerUpIntroCallbacks.Enqueue(() => {
                    ExecuteActiveSkill(DataCenter.ActiveSkillDataDic[id], skill.Peroid, skill.CoolDown, effectValue, isRecord);
                });
                
            }
        }
        
    }

    /// <summary>
    /// Drains the whole queue, so every skill queued during one intro starts together when the
    /// intro ends.
    /// </summary>
    void OnPowerUpIntroComplete() {
        while(powerUpIntroCallbacks.Count > 0) {
            var callback = powerUpIntroCallbacks.Dequeue();
            callback();
        }
    }

    /// <summary>
    /// Works like ExecuteActiveSkill(int), but also scales the final value by effectModifier after
    /// any Energize bonus. Power 2 with modifier 1.5 gives 3.
    /// </summary>
    public void ExecuteActiveSkillBySpeech(int id, float effectModifier) {
        ActiveSkill skill;
        if (DataCenter.Instance.ActiveSkillDynamicData.TryGetValue(id, out skill)) {
            if (!coolDownTimer.ContainsKey(id) && !activeEffectTimer.ContainsKey(id)) {
                var effectValue = skill.Power;
                if (isEnergizeNextEffect) {
                    effectValue *= 1 + energizeModifier;
                    isEnergizeNextEffect = false;
                }
                var record = id != ActiveSkillData.TimeHop && id != ActiveSkillData.EnergizeId;
                ExecuteActiveSkill(DataCenter.ActiveSkillDataDic[id], skill.Peroid, skill.CoolDown, effectValue * effectModifier, record);
            }
        }
    }

    /// <summary>
    /// Used by Miracle Draw. It starts the chosen skill even if that skill is cooling down, using
    /// the skill's power times modifier. The time left on the old cooldown is passed in as the new
    /// cooldown, so it carries over. The start is not recorded as lastEffectId.
    /// </summary>
    public void ExecuteActiveSkillByMiracle(int id, float lastCoolDownTime, float modifier) {
        ActiveSkill skill;
        if (DataCenter.Instance.ActiveSkillDynamicData.TryGetValue(id, out skill)) {
            if (!activeEffectTimer.ContainsKey(id)) {
                var effectValue = skill.Power * modifier;
                ExecuteActiveSkill(DataCenter.ActiveSkillDataDic[id], skill.Peroid, lastCoolDownTime, effectValue);
            }
        }
    }

    /// <summary>
    /// Runs the skill with the stats of the next level (current level + 1). The time left on its
    /// cooldown becomes the new cooldown, or zero when it has none. The cooldown check is skipped,
    /// and the timer shows on the fairy timer widget instead of the skill button.
    /// </summary>
    public void ExecuteActiveSkillByFairy(int id) {
        var activeSkill = DataCenter.Instance.GetActiveSkillAtLevel(id, GameSave.GetActiveSkillLevel(id) + 1);
        var data = DataCenter.ActiveSkillDataDic[id];
        float currentCoolDownTime = 0.0f;
        if (coolDownTimer.ContainsKey(id)) {
            currentCoolDownTime = coolDownTimer[id].RemainTime;
        }
        ExecuteActiveSkill(data, activeSkill.Peroid, currentCoolDownTime, activeSkill.Power, isFairyEffect: true);
    }

    /// <summary>
    /// Common start for every path, and the order of steps matters. Any existing effect and
    /// cooldown timers for the id are stopped and their events cleared before they are replaced, so
    /// an old timer cannot later fire ActiveSkillEnd or CoolDownCompleted for the new run. The
    /// effect timer starts now. The cooldown timer is only created here and is started by
    /// ActiveSkillEnd, so the cooldown runs after the effect, not during it.
    /// </summary>
    public void ExecuteActiveSkill(ActiveSkillData data, float effectPeroid, float coolDownTime, float effectValue, bool isRecordId = false, bool isFairyEffect = false) {
        var id = data.Id;
        if (isRecordId) {
            lastEffectId = id;
        }

        if (activeEffectTimer.ContainsKey(id)) {
            activeEffectTimer[id].StopTimer();
            activeEffectTimer[id].ClearEvent();
        }
        // The timer is built with the id so that OnTimeIsUp handlers receive the id of the skill
        // that ended.
        activeEffectTimer[id] = new Timer(id, effectPeroid);
        // Fairy runs report to the fairy timer widget, showing the effect as a percentage and the
        // rounded period. Otherwise the skill button shows the progress, if a button is registered
        // for the id.
        if (isFairyEffect) {
            var timer = SceneInstance<FairyEffectTimerHandler>.Instance.GetTimerById(id);
            timer.SetTimer(FairyEffectTimerHandler.Sprites.GetSpriteByName(data.MiniIcon), "+" + effectValue.ToPercentage(), Mathf.RoundToInt(effectPeroid).ToTimeFormat());
            activeEffectTimer[id].OnCounting += timer.OnCounting;
            activeEffectTimer[id].OnTimeIsUp += timer.OnTimeIsUp;
        }
        else if (ActiveSkillButtonManager.Instance.ActiveSkillTimerDic.ContainsKey(id)) {
            ActiveSkillButtonManager.Instance.ActiveSkillTimerDic[id].StartSkill();
            activeEffectTimer[id].OnCounting += ActiveSkillButtonManager.Instance.ActiveSkillTimerDic[id].OnTimerCounting;
        }

        // ActiveSkillEnd runs when the period ends; it undoes the effect and starts the cooldown.
        activeEffectTimer[id].OnTimeIsUp += ActiveSkillEnd;
        activeEffectTimer[id].StartTimer();

        if (coolDownTimer.ContainsKey(id)) {
            coolDownTimer[id].StopTimer();
            coolDownTimer[id].ClearEvent();
        }

        coolDownTimer[id] = new Timer(id, coolDownTime);
        // Its OnTimeIsUp removes the entry and reactivates the button; ActiveSkillEnd is what
        // starts this timer.
        coolDownTimer[id].OnTimeIsUp += CoolDownCompleted;

        //Effect
        switch (id) {
            case ActiveSkillData.FrogId: {
                // The clone receives the reciprocal of the effect value, so an effect value of 4
                // passes 0.25.
                SceneInstance<BattleEffect>.Instance.ShadowClone.SetAlive(1 / effectValue);
                SoundManager.Instance.Play("BattleCat");
                SoundManager.Instance.Play("Skill2");
                DataCenter.Instance.Vellafen.MainHeroAnimation.SetActiveSkillAnimation(data.HeroSkillName);
            }
                break;

            case ActiveSkillData.HeavenlyStrike: {
                SoundManager.Instance.Play("Skill1");
                DataCenter.Instance.Vellafen.MainHeroAnimation.SetActiveSkillAnimation(data.HeroSkillName);
                // Tap input is held for the whole effect period, and ActiveSkillEnd releases it.
                ActionController.HoldTapInput = true;
                // The click effect, strike damage and sound wait HitTime seconds after the hero
                // animation starts.
                StartCoroutine(DelayExecute(data.HitTime,
                    () => {
                        SceneInstance<MainUIController>.Instance.PlayClickEffect(new Vector3(0.0f, 0.33f), AttackType.ActiveSkill);
                        SceneInstance<ActionController>.Instance.HeavenlyStrike(effectValue);
                        SoundManager.Instance.Play("PowerSlam");
                    }));
            }
                break;

            case ActiveSkillData.MagicWeapon: {
                // These DataCenter modifiers stay set until ActiveSkillEnd resets them to false
                // and zero. The same holds for the gold, tap damage and soul-gold cases below.
                DataCenter.Instance.ActiveForceWeakPoint = true;
                DataCenter.Instance.ActiveWeakPointDamageModifier = effectValue;
                DataCenter.Instance.Vellafen.MainHeroAnimation.SetActiveSkillAnimation(data.HeroSkillName);

                SoundManager.Instance.Play("OtherSkills");
                SoundManager.Instance.Play("Skill2");
            }
                break;

            case ActiveSkillData.LegendaryFortune: {
                DataCenter.Instance.ActiveGoldDropModifier = effectValue;
                DataCenter.Instance.Vellafen.MainHeroAnimation.SetActiveSkillAnimation(data.HeroSkillName);
                SoundManager.Instance.Play("Skill2");
                SoundManager.Instance.Play("OtherSkills");
            }
                break;

            case ActiveSkillData.Fanaticism: {
                DataCenter.Instance.ActiveTapDamageModifier = effectValue;
                //Effect 
                DataCenter.Instance.Vellafen.MainHeroAnimation.SetActiveSkillAnimation(data.HeroSkillName);
                SoundManager.Instance.Play("Skill2");
                SoundManager.Instance.Play("OtherSkills");
            }
                break;

            // Candidates are learned skills with no running effect, excluding Miracle Draw itself;
            // a skill in cooldown still qualifies. With no candidates nothing more happens, though
            // this skill's own timers are already set.
            case ActiveSkillData.MiracleDrawId: {
                var skillIdList = new List<int>();
                var dict = DataCenter.Instance.ActiveSkillDynamicData;
                foreach (var keyVal in dict) {
                    if (keyVal.Value.Level > 0 && !activeEffectTimer.ContainsKey(keyVal.Key) && keyVal.Key != id) {
                        skillIdList.Add(keyVal.Key);
                    }
                }

                var lastCoolDownTime = 0.0f;
                if (skillIdList.Count > 0) {
                    // Random.Range with int bounds excludes the upper bound, so any index from 0
                    // to Count-1 can be picked.
                    var executeId = skillIdList[UnityEngine.Random.Range(0, skillIdList.Count)];
                    // The picked skill's remaining cooldown is read now, before ExecuteActiveSkill
                    // replaces its cooldown timer, and is passed on as that skill's new cooldown.
                    if (coolDownTimer.ContainsKey(executeId)) {
                        lastCoolDownTime = coolDownTimer[executeId].RemainTime;
                    }

                    if (!activeSkillEffect.ContainsKey(id)) {
                        // On first use the effect is created under the button manager, gets a
                        // PointToPointAnimator and is cached in activeSkillEffect.
                        GameObject newEffect = (Resources.Load("Prefab/Effect/ActiveSkills/" + data.EffectName) as GameObject).ToInstantiate(ActiveSkillButtonManager.Instance.transform);
                        newEffect.AddComponent<PointToPointAnimator>();
                        activeSkillEffect.Add(id, newEffect);
                    }
                    var fromPosition = ActiveSkillButtonManager.Instance.ActiveSkillTimerDic[id].transform.position;
                    activeSkillEffect[id].transform.position = fromPosition;
                    activeSkillEffect[id].SetActive(true);

                    var targetPosition = ActiveSkillButtonManager.Instance.ActiveSkillTimerDic[executeId].transform.position;
                    var effectAnimator = activeSkillEffect[id].GetComponent<PointToPointAnimator>();
                    effectAnimator.SetCallback(()=> {
                        SceneInstance<BattleEffect>.Instance.PointToEffect(data.ExtraEffect, targetPosition);
                    });
                    // Random.Range with ints excludes the maximum, so this plays either Skill4 or
                    // Skill5.
                    var soundName = "Skill" + UnityEngine.Random.Range(4, 6);
                    SoundManager.Instance.Play(soundName);

                    // After HitTime the orb flies from this button to the picked skill's button,
                    // and the picked skill starts with its power scaled by this skill's effect
                    // value.
                    StartCoroutine(DelayExecute(data.HitTime, () => {
                        effectAnimator.Play(fromPosition, targetPosition, 0.9f, PointToPointAnimator.PathType.RandomCurve);
                        ExecuteActiveSkillByMiracle(executeId, lastCoolDownTime, effectValue);
                        SoundManager.Instance.Play("FloatingOrb");
                    }));
                }
            }
                break;

            case ActiveSkillData.TimeHop: {
                // Acts only when a skill has been recorded and it still has a cooldown entry; the
                // cooldown count of that skill is reduced by effectValue, and the orb flies from
                // the TimeHop button to its button.
                if (lastEffectId != -1 && CoolDownTimer.ContainsKey(lastEffectId)) {
                    CoolDownTimer[lastEffectId].ReduceCountTime(effectValue);
                    if (!activeSkillEffect.ContainsKey(id)) {
                        GameObject newEffect = (Resources.Load("Prefab/Effect/ActiveSkills/" + data.EffectName) as GameObject).ToInstantiate(ActiveSkillButtonManager.Instance.transform);
                        newEffect.AddComponent<PointToPointAnimator>();
                        activeSkillEffect.Add(id, newEffect);
                    }

                    var fromPosition = ActiveSkillButtonManager.Instance.ActiveSkillTimerDic[id].transform.position;
                    activeSkillEffect[id].transform.position = fromPosition;
                    activeSkillEffect[id].SetActive(true);
                    activeSkillEffect[id].GetComponent<PointToPointAnimator>().Play(fromPosition, ActiveSkillButtonManager.Instance.ActiveSkillTimerDic[lastEffectId].transform.position, 0.9f, PointToPointAnimator.PathType.RandomCurve);

                    var targetPosition = ActiveSkillButtonManager.Instance.ActiveSkillTimerDic[lastEffectId].transform.position;
                    var effectAnimator = activeSkillEffect[id].GetComponent<PointToPointAnimator>();
                    effectAnimator.SetCallback(() => {
                        SceneInstance<BattleEffect>.Instance.PointToEffect(data.ExtraEffect, targetPosition);
                    });
                    effectAnimator.Play(fromPosition, targetPosition, 0.9f, PointToPointAnimator.PathType.RandomCurve);

                    DataCenter.Instance.Vellafen.MainHeroAnimation.SetActiveSkillAnimation(data.HeroSkillName);

                    SoundManager.Instance.Play("Skill2");
                    SoundManager.Instance.Play("FloatingOrb");
                }
            }
                break;

            case ActiveSkillData.Soulstealer: {
                DataCenter.Instance.ActiveForceMonsterGoldPerTap = true;
                DataCenter.Instance.ActiveForceMonsterGoldPrecentage = effectValue;
                //Effect 
                DataCenter.Instance.Vellafen.MainHeroAnimation.SetActiveSkillAnimation(data.HeroSkillName);
                SoundManager.Instance.Play("Skill2");
                SoundManager.Instance.Play("OtherSkills");
            }
                break;

            // Tap input is held until the effect ends. Unless the store shield is active, a random
            // hero is sacrificed after 0.6 s. The hit effect and lightning sound follow at 1.0 s,
            // and the monster is killed at 1.2 s.
            case ActiveSkillData.Guardian: {
                ActionController.HoldTapInput = true;

                DataCenter.Instance.Vellafen.MainHeroAnimation.SetActiveSkillAnimation(data.HeroSkillName);
                SoundManager.Instance.Play("Skill2");

                if (!GameSave.IsGuardianShield) {
                    StartCoroutine(DelayExecute(0.6f,
                        () => {
                            SceneInstance<ActionController>.Instance.KillRandomHero(effectValue, 2.3f);
                        }));
                }

                StartCoroutine(DelayExecute(1.0f, SceneInstance<BattleEffect>.Instance.InstantlyKillHitEffect));
                StartCoroutine(DelayExecute(1.0f, () => {
                    SoundManager.Instance.Play("Lightning");
                }));
                StartCoroutine(DelayExecute(1.2f, SceneInstance<ActionController>.Instance.InstantlyKillMonster));

                SoundManager.Instance.Play("SacrificeSkill");
            }
                break;

            case ActiveSkillData.EnergizeId: {
                // Only stores the bonus for the next skill start; the stored modifier is capped at
                // 1e10 before it is used as 1 + energizeModifier.
                isEnergizeNextEffect = true;
                energizeModifier = Mathf.Min(effectValue, 10000000000.0f);

                if (!activeSkillEffect.ContainsKey(id)) {
                    GameObject newEffect = (Resources.Load("Prefab/Effect/ActiveSkills/" + data.EffectName) as GameObject).ToInstantiate(ActiveSkillButtonManager.Instance.transform);
                    activeSkillEffect.Add(id, newEffect);
                }

                var activeSkillTimerPosition = ActiveSkillButtonManager.Instance.ActiveSkillTimerDic[id].transform.position;
                activeSkillEffect[id].transform.position = activeSkillTimerPosition;
                activeSkillEffect[id].SetActive(true);

                DataCenter.Instance.Vellafen.MainHeroAnimation.SetActiveSkillAnimation(data.HeroSkillName);

                SoundManager.Instance.Play("Skill2");
                SoundManager.Instance.Play("OtherSkills");
            }
                break;
        }

        // Hero effects attach to a Spine bone. On first use, an empty parent with a BoneFollower
        // is placed under the hero; it tracks the bone named by EffectContainer, with its rotation
        // if IsFollowRotation is set, and the prefab is instantiated under it. Later runs only
        // re-enable the effect and set its sorting order to the hero's.
        if (data.IsHeroEffect) {
            if (!activeSkillEffect.ContainsKey(id)) {
                GameObject parent = new GameObject();
                parent.name = "effect" + id;
                parent.transform.SetParent(DataCenter.Instance.Vellafen.HeroTransform);
                parent.transform.localScale = Vector3.one;
                var boneFollower = parent.AddComponent<BoneFollower>();
                boneFollower.SkeletonRenderer = DataCenter.Instance.Vellafen.MainHeroAnimation.AnimationController;
                boneFollower.boneName = data.EffectContainer;
                boneFollower.followBoneRotation = data.IsFollowRotation;
                boneFollower.followZPosition = true;

                activeSkillEffect[id] = InitEffectToMainHero(data.EffectName, boneFollower.transform);
            }
            activeSkillEffect[id].SetActive(true);
            activeSkillEffect[id].SetSortingOrderRecursively(DataCenter.Instance.Vellafen.MainHeroAnimation.HeroSortingOrder);
        }
    }

    /// <summary>
    /// Waits the given seconds of scaled game time and then runs the callback. It runs as a
    /// coroutine of this component, so it stops if this object is deactivated or destroyed.
    /// </summary>
    private IEnumerator DelayExecute(float time, MethodVoid callback) {
        yield return new WaitForSeconds(time);
        callback();
    }

    /// <summary>
    /// Called by an effect timer's OnTimeIsUp with the skill id. It undoes that skill's global
    /// modifier or input hold, tells ActionController the skill ended, hides the cached effect and
    /// drops the effect timer. It then starts the pending cooldown with button progress, or calls
    /// CoolDownCompleted at once if no cooldown exists, so the button becomes usable again.
    /// </summary>
    private void ActiveSkillEnd(int id) {
        Debug.Log("End Effect : " + id);
        switch (id) {
            case ActiveSkillData.FrogId: {
                // shadow clone
                SceneInstance<BattleEffect>.Instance.ShadowClone.SetDie();
            }
                break;
            case ActiveSkillData.HeavenlyStrike: {
                ActionController.HoldTapInput = false;
            }
                break;
            case ActiveSkillData.MagicWeapon: {
                DataCenter.Instance.ActiveForceWeakPoint = false;
                DataCenter.Instance.ActiveWeakPointDamageModifier = 0.0f;
            }
                break;
            case ActiveSkillData.LegendaryFortune: {
                DataCenter.Instance.ActiveGoldDropModifier = 0.0f;
            }
                break;
            case ActiveSkillData.Fanaticism: {
                DataCenter.Instance.ActiveTapDamageModifier = 0.0f;
            }
                break;
            case ActiveSkillData.Soulstealer: {
                DataCenter.Instance.ActiveForceMonsterGoldPerTap = false;
            }
                break;
            case ActiveSkillData.Guardian: {
                ActionController.HoldTapInput = false;
            }
                break;
        }
        SceneInstance<ActionController>.Instance.EndActiveSkill(id);
        if (activeSkillEffect.ContainsKey(id)) {
            activeSkillEffect[id].SetActive(false);
        }

        // The effect timer is removed before the cooldown starts, so CoolDownCompleted, which
        // checks for an effect timer, can reactivate the button.
        if (activeEffectTimer.ContainsKey(id)) {
            activeEffectTimer[id] = null;
            activeEffectTimer.Remove(id);
        }

        if (coolDownTimer.ContainsKey(id)) {
            if (ActiveSkillButtonManager.Instance.ActiveSkillTimerDic.ContainsKey(id)) {
                coolDownTimer[id].OnCounting += ActiveSkillButtonManager.Instance.ActiveSkillTimerDic[id].OnCoolDownCounting;
                coolDownTimer[id].StartTimer();
                ActiveSkillButtonManager.Instance.ActiveSkillTimerDic[id].StartCoolDown();

                // An analytics design event is logged each time a cooldown starts on a skill
                // button.
                GameAnalyticsManager.Instance.LogDesignEvent("Ads:ActiveSkill:Shown");
            }
        }
        else {
            CoolDownCompleted(id);
        }

    }

    private GameObject InitEffectToMainHero(string prefabName, Transform container) {
        string prefabPath = "Prefab/Effect/ActiveSkills/" + prefabName;
        return (Resources.Load(prefabPath) as GameObject).ToInstantiate(container);
    }

    /// <summary>
    /// Called when a cooldown timer ends, or directly from ActiveSkillEnd. It removes the cooldown
    /// entry, then reactivates the button only if no new effect has started for the id in the
    /// meantime.
    /// </summary>
    private void CoolDownCompleted(int id) {
        Debug.Log("Skill " + id + " Cool Down Completed");
        if (coolDownTimer.ContainsKey(id)) {
            coolDownTimer[id] = null;
            coolDownTimer.Remove(id);
        }

        if (!activeEffectTimer.ContainsKey(id) && ActiveSkillButtonManager.Instance.ActiveSkillTimerDic.ContainsKey(id)) {
            Debug.Log("Activate Skill " + id);
            ActiveSkillButtonManager.Instance.ActiveSkillTimerDic[id].ActivateSkill();
        }
    }

    /// <summary>
    /// Takes the seconds spent offline and ignores the first offlineOffset (30) of them. An input
    /// of 100 reduces every cooldown by 70, while 20 changes nothing.
    /// </summary>
    public void OfflineCoolDown(int duration) {
        duration -= offlineOffset;
        if (duration > 0) {
            ReduceCoolDown(duration);
        }
    }

    /// <summary>
    /// Applies the same reduction to every cooldown, including cooldowns still waiting for their
    /// skill's effect to end.
    /// </summary>
    public void ReduceCoolDown(float duration) {
        foreach (var timer in coolDownTimer) {
            timer.Value.ReduceCountTime(duration);
        }
    }

    public void ExecuteFairyEffect(FairyEffectData data) {
        ExecuteFairyEffect(data, Vector3.zero);
    }

    //Fairy Pet
    public void ExecuteFairyEffect(FairyEffectData data, Vector3 position) {
        // Applies a fairy reward by id. Gold rewards scale Value by the current stage's total
        // monster gold. Gem-like rewards round Value up (2.1 gives 3) and rain that many gems. The
        // two timer effects run ExecuteActiveSkillByFairy on ExecuteEffectId. Whatever the id,
        // CollectFairyPresent is called afterwards.
        switch (data.Id) {
            case FairyEffectData.CoinRainId:
            case FairyEffectData.CollectKeyId: {
                var coinAmount = data.Value * DataCenter.Instance.CurrentStage.TotalStageMonsterGold;
                CoinRain(coinAmount);
            }
                break;

            case FairyEffectData.GemDropId: {
                GemRain(Mathf.CeilToInt(data.Value));
                GameAnalyticsManager.Instance.LogResourceEvent(GAResourceFlowType.Source, "Gem", Mathf.CeilToInt(data.Value), "Effect", "Fairy");
            }
                break;

            case FairyEffectData.ActiveSkillTimerReduce:
            case FairyEffectData.ActiveSkillEffectTimerUp: {
                ExecuteActiveSkillByFairy(data.ExecuteEffectId);
            }
                break;

            case FairyEffectData.KeyDropId: {
                // Use Gem Rain animate Instead for MVP
                GemRain(Mathf.CeilToInt(data.Value));
                GameAnalyticsManager.Instance.LogResourceEvent(GAResourceFlowType.Source, "Gem", Mathf.CeilToInt(data.Value), "Effect", "Fairy");
            }
                break;

            case FairyEffectData.DPSIncreaseId: {
                // Fairy DPS bonuses stack, but the multiplier is capped at 10: 9.8 plus 0.5 gives
                // 10. TotalDPS is then recalculated, and the float text shows Value × 100, so 0.25
                // reads +25% DPS.
                GameSave.FairyDPSMultiplier = Mathf.Min(GameSave.FairyDPSMultiplier + data.Value, 10.0f);
                DataCenter.Instance.UpdateData(GameProperty.TotalDPS);
                var colorText = string.Format("+{0}% DPS", data.Value * 100);
                SceneInstance<BattleEffect>.Instance.GenerateFloatText(colorText, new Color32(233, 128, 110, 255), SceneInstance<InGameCoordinate>.Instance.BattleCenter
                    , new Vector3(0.0f,1.0f), 50, 1);
            }
                break;

            case FairyEffectData.FreeGemId: {
                GemRain(Mathf.CeilToInt(data.Value));
                GameAnalyticsManager.Instance.LogResourceEvent(GAResourceFlowType.Source, "Gem", Mathf.CeilToInt(data.Value), "Effect", "Fairy");
            }
                break;

            case FairyEffectData.RelicsRainId: {
                GemRain(Mathf.CeilToInt(data.Value));
                GameAnalyticsManager.Instance.LogResourceEvent(GAResourceFlowType.Source, "Gem", Mathf.CeilToInt(data.Value), "Effect", "Fairy");
            }
                break;
        }
        SceneInstance<ActionController>.Instance.CollectFairyPresent();
    }

    //Store
    public void ExecuteStoreEffect(int id, bool restore = false) {
        // Applies a purchased or restored store item; unknown ids do nothing. Every known id first
        // has its purchase count raised by one. With restore set, gem amounts in most cases are
        // credited directly instead of through the rain animation. Permanent upgrade cases
        // multiply the stored multiplier by the item value, so repeated applications compound.
        ShopItemData data;
        if (DataCenter.ShopItemDic.TryGetValue(id, out data)) {
            
            GameSave.SetPurchaseRecord(id, GameSave.GetPurchaseRecord(id) + 1);
            var effectValue = data.Value;
            switch (id) {
                case ShopItemData.Id_CoinRain: {
                        var coinAmount = effectValue * DataCenter.Instance.CurrentStage.TotalStageMonsterGold;
                        CoinRain(coinAmount);
                    }
                    break;

                case ShopItemData.Id_KillAllMonster: {
                        SceneInstance<BattleEffect>.Instance.InstantlyKillHitEffect();
                        // The monster is killed 0.2 s after the hit effect starts.
                        StartCoroutine(DelayExecute(0.2f, SceneInstance<ActionController>.Instance.InstantlyKillMonster));
                    }
                    break;

                case ShopItemData.Id_AutoTap: {
                        // The flag keeps a second coroutine from starting: while auto tap runs,
                        // another purchase only raises the record. The timer and the coroutine are
                        // given the same 180 period.
                        if (!InputHandler.IsAutoTap) {
                            InputHandler.IsAutoTap = true;
                            HoldForTapTimer.Reset(180.0f);
                            HoldForTapTimer.StartTimer();
                            StartCoroutine(HoldForTap(180.0f, 0.06666667f));
                        }
                    }
                    break;

                case ShopItemData.Id_GuardianShield: {
                        // Only one shield runs at a time. The duration is the rounded value times
                        // 3600, so a value of 2 gives 7200; it is saved in GameSave so Load can
                        // restore it.
                        if (!GameSave.IsGuardianShield) {
                            GameSave.IsGuardianShield = true;
                            var endTime = Mathf.RoundToInt(effectValue) * 3600;
                            GameSave.GuardianShieldTime = endTime;

                            GuardianShieldTimer = new Timer(endTime);
                            GuardianShieldTimer.OnTimeIsUp += EndOfGuardianShield;
                            GuardianShieldTimer.StartTimer();
                        }
                    }
                    break;

                case ShopItemData.Id_ReduceActiveSkillCD: {
                        // Each cooldown is reduced by its own remaining time, that is, by the full
                        // amount left.
                        foreach (var timer in coolDownTimer) {
                            timer.Value.ReduceCountTime(timer.Value.RemainTime);
                        }
                    }
                    break;

                case ShopItemData.Id_UpActiveSkillEffect: {
                        // Each running effect is passed the negative of its own remaining time as
                        // the reduction.
                        foreach (var timer in activeEffectTimer) {
                            timer.Value.ReduceCountTime(-timer.Value.RemainTime);
                        }
                    }
                    break;
                case ShopItemData.Id_RuneSpot: {
                        // Rains the prestige bonus as keys; KeyRain also adds the amount to
                        // GameSave.RainCachedRelics.
                        var relics = DataCenter.Instance.GetPrestigeBonus(false);
                        KeyRain(relics);
                        GameAnalyticsManager.Instance.LogResourceEvent(GAResourceFlowType.Source, "Runes", relics, "Item", "Store_" + id);
                        break;
                    }
                case ShopItemData.Id_Tablet: {
                        // Each purchase lowers the stored monster count modifier by one and
                        // refreshes the stage monster data.
                        GameSave.StoreMonsterCountModifier -= 1;
                        DataCenter.Instance.UpdateData(GameProperty.StageMonster);
                        break;
                    }
                case ShopItemData.Id_DPS_Leaderboard: {
                        GameSave.StoreDPSMultiplier += effectValue;
                        GameSave.StoreBattlecryPurchasedCount += 1;
                        DataCenter.Instance.UpdateData(GameProperty.TotalDPS);
                        var colorText = string.Format("+{0}% DPS", effectValue * 100);
                        SceneInstance<BattleEffect>.Instance.GenerateFloatText(colorText,new Color32(233, 128, 110,255), SceneInstance<InGameCoordinate>.Instance.BattleCenter
                            , new Vector3(0.0f,1.0f), 50, 1);
                        break;
                    }
                case ShopItemData.Id_GoldPermanentUpgrade: {
                    // Marks the upgrade and both of its parts as bought, so the whole set reads as
                    // owned after one purchase; the gold amounts are then recalculated.
                    GameSave.SetPurchaseRecord(ShopItemData.Id_GoldPermanentUpgrade_Part1, 1);
                    GameSave.SetPurchaseRecord(ShopItemData.Id_GoldPermanentUpgrade_Part2, 1);
                    GameSave.SetPurchaseRecord(ShopItemData.Id_GoldPermanentUpgrade, 1);
                    GameSave.StoreGoldPermanentMultiplier *= effectValue;
                    DataCenter.Instance.UpdateData(GameProperty.GoldAmount);
                    DataCenter.Instance.UpdateData(GameProperty.BossGoldAmount);
                    DataCenter.Instance.UpdateData(GameProperty.ChestGoldAmount);
                    break;
                    }
                case ShopItemData.Id_DPSPermanentUpgrade: {
                    GameSave.SetPurchaseRecord(ShopItemData.Id_DPSPermanentUpgrade_Part1, 1);
                    GameSave.SetPurchaseRecord(ShopItemData.Id_DPSPermanentUpgrade_Part2, 1);
                    GameSave.SetPurchaseRecord(ShopItemData.Id_DPSPermanentUpgrade, 1);
                    GameSave.StoreDPSPermanentMultiplier *= effectValue;
                    DataCenter.Instance.UpdateData(GameProperty.TotalDPS);

                    break;
                    }
                case ShopItemData.Id_RelicsPermanentUpgrade: {
                    GameSave.SetPurchaseRecord(ShopItemData.Id_RelicsPermanentUpgrade_Part1, 1);
                    GameSave.SetPurchaseRecord(ShopItemData.Id_RelicsPermanentUpgrade_Part2, 1);
                    GameSave.SetPurchaseRecord(ShopItemData.Id_RelicsPermanentUpgrade, 1);
                    GameSave.StoreRelicsPermanentMultiplier *= effectValue;

                    break;
                    }
                case ShopItemData.Id_GemPack1:
                case ShopItemData.Id_GemPack2:
                case ShopItemData.Id_GemPack3:
                case ShopItemData.Id_GemPack4:
                case ShopItemData.Id_GemPack5:
                case ShopItemData.Id_GemPack6:
                case ShopItemData.Id_GemPack7: {
                        // Restore credits the gems directly; a live purchase plays the gem rain,
                        // which adds the amount to the GameSave rain cache before dropping it.
                        if (restore) {
                            SceneInstance<ActionController>.Instance.GainPremiumCurrency(Mathf.RoundToInt(effectValue));
                        }
                        else {
                            GemRain(Mathf.RoundToInt(effectValue));
                        }
                        GameAnalyticsManager.Instance.LogResourceEvent(GAResourceFlowType.Source, "Gem", Mathf.RoundToInt(effectValue), "Item", "Store_" + id);
                    }
                    break;

                case ShopItemData.Id_InstantlyCollectGold: {
                    var coinAmount = effectValue * DataCenter.Instance.CurrentStage.TotalStageMonsterGold;
                    CoinRain(coinAmount);
                    Debug.LogError("CoinRain");
                    break;
                    }

                case ShopItemData.Id_VideoId: {
                        GemRain((int)effectValue);
                        GameAnalyticsManager.Instance.LogResourceEvent(GAResourceFlowType.Source, "Gem", Mathf.RoundToInt(effectValue), "Effect", "Video");
                    }
                    break;
                case ShopItemData.Id_Nakoruru:
                case ShopItemData.Id_NakoruruB: {
                    // Each variant also records the other, so buying either marks both as owned
                    // before the hero is granted.
                    GameSave.SetPurchaseRecord(ShopItemData.Id_Nakoruru, 1);
                    GameSave.SetPurchaseRecord(ShopItemData.Id_NakoruruB, 1);
                    PurchasePremiumCharacter(ShopItemData.Id_Nakoruru);
                break;
                }
            // Part 3 items add the permanent multiplier and also give ExtraValue gems, credited
            // directly or rained depending on restore; the gold Part 3 case below follows the same
            // pattern.
            case ShopItemData.Id_DPSPermanentUpgradePart3:
            case ShopItemData.Id_DPSPermanentUpgradePart3B: {
                    GameSave.SetPurchaseRecord(ShopItemData.Id_DPSPermanentUpgradePart3, 1);
                    GameSave.SetPurchaseRecord(ShopItemData.Id_DPSPermanentUpgradePart3B, 1);
                    GameSave.SetPurchaseRecord(ShopItemData.Id_DPSPermanentUpgrade, 1);
                    GameSave.StoreDPSPermanentMultiplier *= effectValue;
                    DataCenter.Instance.UpdateData(GameProperty.TotalDPS);
                    if (restore) {
                        SceneInstance<ActionController>.Instance.GainPremiumCurrency(Mathf.RoundToInt(data.ExtraValue));
                    }
                    else {
                        GemRain(Mathf.RoundToInt(data.ExtraValue));
                    }
                    GameAnalyticsManager.Instance.LogResourceEvent(GAResourceFlowType.Source, "Gem", Mathf.RoundToInt(data.ExtraValue), "Item", "Store_" + id);

                    break;
                }
            case ShopItemData.Id_GoldPermanentUpgradePart3:
            case ShopItemData.Id_GoldPermanentUpgradePart3B: {
                    GameSave.SetPurchaseRecord(ShopItemData.Id_GoldPermanentUpgradePart3, 1);
                    GameSave.SetPurchaseRecord(ShopItemData.Id_GoldPermanentUpgradePart3B, 1);
                    GameSave.SetPurchaseRecord(ShopItemData.Id_GoldPermanentUpgrade, 1);
                    GameSave.StoreGoldPermanentMultiplier *= effectValue;
                    DataCenter.Instance.UpdateData(GameProperty.GoldAmount);
                    DataCenter.Instance.UpdateData(GameProperty.BossGoldAmount);
                    DataCenter.Instance.UpdateData(GameProperty.ChestGoldAmount);
                    if (restore) {
                        SceneInstance<ActionController>.Instance.GainPremiumCurrency(Mathf.RoundToInt(data.ExtraValue));
                    }
                    else {
                        GemRain(Mathf.RoundToInt(data.ExtraValue));
                    }
                    GameAnalyticsManager.Instance.LogResourceEvent(GAResourceFlowType.Source, "Gem", Mathf.RoundToInt(data.ExtraValue), "Item", "Store_" + id);
                    break;
                }
            case ShopItemData.Id_RelicsPermanentUpgradePart3:
            case ShopItemData.Id_RelicsPermanentUpgradePart3B: {
                    GameSave.SetPurchaseRecord(ShopItemData.Id_RelicsPermanentUpgradePart3, 1);
                    GameSave.SetPurchaseRecord(ShopItemData.Id_RelicsPermanentUpgradePart3B, 1);
                    GameSave.SetPurchaseRecord(ShopItemData.Id_RelicsPermanentUpgrade, 1);
                    GameSave.StoreRelicsPermanentMultiplier *= effectValue;
                    // This case credits the ExtraValue gems directly, whether or not restore is
                    // set.
                    SceneInstance<ActionController>.Instance.GainPremiumCurrency(Mathf.RoundToInt(data.ExtraValue));
                    break;
                }
                case ShopItemData.Id_WeaponBoxWood: {
                        WeaponListHandler.Instance.OpenWeaponChest((int)data.Value, 0, ChestType.wood.ToString());
                        break;
                    }
                case ShopItemData.Id_WeaponBoxIron: {
                        WeaponListHandler.Instance.OpenWeaponChest((int)data.Value, 0, ChestType.iron.ToString());
                        break;
                    }
                case ShopItemData.Id_WeaponBoxGold: {
                        WeaponListHandler.Instance.OpenWeaponChest((int)data.Value, 0, ChestType.gold.ToString());
                        break;
                    }
                case ShopItemData.Id_WeaponBoxSpecialOffer: {
                        WeaponListHandler.Instance.OpenWeaponChest((int)data.Value, 0, ChestType.gold.ToString());

                        if (restore) {
                            SceneInstance<ActionController>.Instance.GainPremiumCurrency(Mathf.RoundToInt(data.ExtraValue));
                        }
                        else {
                            GemRain(Mathf.RoundToInt(data.ExtraValue));
                        }
                        break;
                    }

                case ShopItemData.Id_SkinSpecialOffer: {
                        // Unlocks and equips skin 5 of hero 0, then applies that skin's name to
                        // the live Spine skeleton so the change shows at once.
                        GameSave.SetHeroSkinUnlock(0, 5);
                        DataCenter.Instance.ChangeSkin(0, 5);
                        DataCenter.Instance.Vellafen.MainHeroAnimation.AnimationController.skeleton.SetSkin(DataCenter.SkinDic[GameSave.GetHeroSkinIndex(0)].SkinName);
                        SceneInstance<MainUIController>.Instance.UpgradeEffect(0);
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Auto-tap loop: every frequency seconds it plays the attack animation and a tap attack, until
    /// the auto-tap flag is cleared or HoldForTapTimer stops counting. Clearing the flag on exit
    /// lets a later purchase start a new loop.
    /// </summary>
    public IEnumerator HoldForTap(float duration, float frequency) {
        holdTimeCount = 0.0f;
        var newDuration = duration - frequency * duration * 2;
        while (InputHandler.IsAutoTap && HoldForTapTimer.IsCounting) {
            yield return new WaitForSeconds(frequency);
            holdTimeCount += frequency;
            DataCenter.Instance.Vellafen.MainHeroAnimation.SetGeneralAttackAnimation();
            SceneInstance<MainUIController>.Instance.TapAttack();
        }
        InputHandler.IsAutoTap = false;
    }

    /// <summary>
    /// Splits a gold amount evenly into 15 waves of 5 coins, each worth coin / 75, so 1500 gold
    /// gives coins of 20. Double division leaves no remainder, so no extra drop is made.
    /// </summary>
    public void CoinRain(double coin) {
        var rainAmount = 15;
        var divideToRound = 5;
        var coinInRain = 5;
        var coinValue = coin / rainAmount / coinInRain;
        MakeItRain(rainAmount, divideToRound, coinInRain, coinValue, 0, Currency.Coin);
    }

    /// <summary>
    /// Adds the keys to the GameSave rain cache, then uses integer division to split them into at
    /// most 15 waves of at most 3 drops each, dropping what is left as one extra coin. For 40: 15
    /// waves, 40/15 = 2 drops each worth 2/2 = 1, and 40 - 30 = 10 as the remainder. For 4: 4 waves
    /// of one drop worth 1, and no remainder.
    /// </summary>
    public void KeyRain(long collectedRelics) {
        GameSave.RainCachedRelics += collectedRelics;
        var rainAmount = (int)Math.Min(15L, collectedRelics);
        var divideToRound = Mathf.Min(5, rainAmount);
        var coinInRain = (int)Mathf.Min(3, collectedRelics / rainAmount);
        var coinValue = collectedRelics / rainAmount / coinInRain;
        var remainder = collectedRelics - coinValue * rainAmount * coinInRain;
        MakeItRain(rainAmount, divideToRound, coinInRain, coinValue, remainder, Currency.Key);
    }

    /// <summary>
    /// Uses the same split as KeyRain for gems, cached in GameSave.RainCachedPremiumCurrency. For
    /// 100: 15 waves of min(3, 6) = 3 drops each, worth 6/3 = 2, so 90 falls in the waves and a
    /// final drop carries 10.
    /// </summary>
    public void GemRain(long collectedGem) {
        GameSave.RainCachedPremiumCurrency += collectedGem;
        var rainAmount = (int)Math.Min(15L, collectedGem);
        var divideToRound = Mathf.Min(5, rainAmount);
        var coinInRain = (int)Mathf.Min(3, collectedGem / rainAmount);
        var coinValue = collectedGem / rainAmount / coinInRain;
        var remainder = collectedGem - coinValue * rainAmount * coinInRain;
        MakeItRain(rainAmount, divideToRound, coinInRain, coinValue, remainder, Currency.Gem);
    }

    /// <summary>
    /// Starts FairyController's rain coroutine on this component; at each of rainAmount points it
    /// drops coinInRain coins worth coinValue. A positive remainder gets a second rain with one
    /// point and a single coin carrying that value.
    /// </summary>
    public void MakeItRain(int rainAmount, int divideToRound, int coinInRain, double coinValue, double remainder, Currency type) {
        StartCoroutine(SceneInstance<FairyController>.Instance.MakeItRain((position) => {
            SceneInstance<CoinController>.Instance.DropCoin(coinInRain, coinValue, position, type, false);
        }, rainAmount, divideToRound));
        if (remainder > 0.0f) {
            StartCoroutine(SceneInstance<FairyController>.Instance.MakeItRain((position) => {
                SceneInstance<CoinController>.Instance.DropCoin(1, remainder, position, type, false);
            }, 1, 1));
        }
    }


    public GestureShape CurrentStageSymbol {
        get {
            return currentStageSymbol;
        }
        set {
            currentStageSymbol = value;
        }
    }

    /// <summary>
    /// Ignores unrecognized gestures; isHit tells the UI whether the shape matches the current
    /// stage's effect symbol.
    /// </summary>
    private void OnGestureRecognizeEnd(GestureShape result) {
        if (result != GestureShape.None) {

            var isMiss = !(currentStageSymbol == result);
            var isHit = result == DataCenter.Instance.CurrentStage.EffectSymbol;
            isMiss = false;
            SceneInstance<MainUIController>.Instance.GestureEffect(result, isMiss, isHit);
        }
    }

    /// <summary>
    /// A shape that matches the stage symbol sets the gesture DPS modifier to 0.5 and shows the
    /// power-up. Any other shape sets 0.2 and ends the power-up display. Either way,
    /// GestureEffectUpdate listeners receive Execute.
    /// </summary>
    public void ExecuteGestureEffect(GestureShape result) {
        if (result == DataCenter.Instance.CurrentStage.EffectSymbol) {
            SceneInstance<MainUIController>.Instance.PowerUpEffect();
            DataCenter.Instance.GestureDPSModifier = 0.5f;

        }
        else {
            SceneInstance<MainUIController>.Instance.PowerUpEnd();
            DataCenter.Instance.GestureDPSModifier = 0.2f;
        }
        EventManager.TriggerEvent("GestureEffectUpdate", "Execute");
    }

    /// <summary>
    /// When a region is completed, the gesture bonus is cleared and the UI gesture effect ends.
    /// </summary>
    private void OnRegionCompleted() {
        EndGestureEffect();
        SceneInstance<MainUIController>.Instance.EndGestureEffect();
    }

    /// <summary>
    /// Resets the symbol to None and the DPS modifier to 0, then raises GestureEffectUpdate with
    /// End.
    /// </summary>
    public void EndGestureEffect() {
        currentStageSymbol = GestureShape.None;
        DataCenter.Instance.GestureDPSModifier = 0.0f;
        SceneInstance<MainUIController>.Instance.PowerUpEnd();
        EventManager.TriggerEvent("GestureEffectUpdate", "End");
    }

    /// <summary>
    /// Writes each skill's remaining cooldown as whole seconds truncated toward zero, or 0 when
    /// there is none, so Load knows which timers to rebuild. The shield's rounded remaining time is
    /// saved only while the shield flag is set.
    /// </summary>
    public override void Save() {
        if (skillList == null) {
            skillList = new List<int>(DataCenter.ActiveSkillDataDic.Keys);
        }
        for (int i = 0; i < skillList.Count; i++) {
            if (coolDownTimer.ContainsKey(skillList[i])) {
                GameSave.SetActiveSkillCoolDownTime(skillList[i], (int)coolDownTimer[skillList[i]].RemainTime);
            }
            else {
                GameSave.SetActiveSkillCoolDownTime(skillList[i], 0);
            }
        }
        GameSave.LastActiveEffect = lastEffectId;

        if (GameSave.IsGuardianShield) {
            GameSave.GuardianShieldTime = Mathf.RoundToInt(GuardianShieldTimer.RemainTime);
        }
    }

    /// <summary>
    /// Rebuilds and starts a cooldown timer for each skill saved with more than zero time. Effect
    /// timers are not restored, so a skill that was running when saved comes back only in cooldown.
    /// </summary>
    public override void Load() {
        if (skillList == null) {
            skillList = new List<int>(DataCenter.ActiveSkillDataDic.Keys);
        }
        for (int i = 0; i < skillList.Count; i++) {
            var coolDownTime = GameSave.GetActiveSkillCoolDownTime(skillList[i]);
            if (coolDownTime > 0) {
                var id = skillList[i];
                Timer newTimer = new Timer(id, coolDownTime);
                coolDownTimer[id] =newTimer;
                newTimer.OnTimeIsUp += CoolDownCompleted;
                newTimer.StartTimer();
            }
        }
        lastEffectId = GameSave.LastActiveEffect;

        // Check guardian shield
        if (GameSave.IsGuardianShield) {
            // Subtracts the time since the last save from the shield, clamped at zero: 7200 left
            // with 3000 elapsed leaves 4200. If nothing is left, the flag is cleared instead of
            // starting a timer.
            var time = InGameTimer.CurrentSystemTime - GameSave.LastSystemGameTime;
            if (time > 0 ) {
                GameSave.GuardianShieldTime = Mathf.Max(0, GameSave.GuardianShieldTime - time);
            }

            if (GameSave.GuardianShieldTime > 0) {
                GuardianShieldTimer = new Timer(GameSave.GuardianShieldTime);
                GuardianShieldTimer.OnTimeIsUp += EndOfGuardianShield;
                GuardianShieldTimer.StartTimer();
            }
            else {
                GameSave.IsGuardianShield = false;
            }
            
        }
    }

    float pauseAtTime;

    /// <summary>
    /// Unity calls this on pause and on resume. Pausing stores realtimeSinceStartup; resuming
    /// subtracts the rounded seconds elapsed from the shield timer, never a negative amount.
    /// </summary>
    void OnApplicationPause(bool isPause) {
        if (GameSave.IsGuardianShield) {
            if (!isPause) {
                GuardianShieldTimer.ReduceCountTime(Mathf.RoundToInt(Mathf.Max(0f, Time.realtimeSinceStartup - pauseAtTime)));
            }
            else {
                pauseAtTime = Time.realtimeSinceStartup;
            }
        }
    }

    public void EndOfGuardianShield(int timerId) {
        GameSave.IsGuardianShield = false;
    }


    /// <summary>
    /// Grants the hero only for the matching id. If the upgrade succeeds, the purchase effect plays
    /// at the cached shop cell position, or at the battle center when none was cached, and the
    /// cache is reset to zero for the next purchase.
    /// </summary>
    private void PurchasePremiumCharacter(int id) {
        if (id == 19) {
            if (SceneInstance<ActionController>.Instance.UpgradeHero(HeroData.NakoruruHeroId, 1)) {
                if( cachedShopCellPosition == Vector3.zero) {
                    cachedShopCellPosition = SceneInstance<InGameCoordinate>.Instance.BattleCenter;
                }
                SceneInstance<MainUIController>.Instance.HeroPurchasedEffect(HeroData.NakoruruHeroId, cachedShopCellPosition);
                cachedShopCellPosition = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Gems and keys are rained; the Coin and BlueCoin cases do nothing here.
    /// </summary>
    public void ExecuteCurrencyEffect(Currency currency, long amount)
    {
        switch (currency)
        {
            case Currency.Coin:
                break;
            case Currency.Gem:
                GemRain(amount);
                break;
            case Currency.Key:
                KeyRain(amount);
                break;
            case Currency.BlueCoin:
                break;
        }
    }

    /// <summary>
    /// In ParseController's debug mode, holding Space triggers the attack animation and a finger
    /// tap attack every frame.
    /// </summary>
    private void Update() {
        if (SceneInstance<ParseController>.Instance.debugMode) {
            if (Input.GetKey(KeyCode.Space)) {
                DataCenter.Instance.Vellafen.MainHeroAnimation.SetGeneralAttackAnimation();
                SceneInstance<MainUIController>.Instance.FingerTapAttack();
            }
        }
    }

}
