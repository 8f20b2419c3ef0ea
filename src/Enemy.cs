/*
 * Holds the state of the enemy currently being fought: hit points, type, gold reward and, for
 * bosses, a countdown. SetEnemy reuses the same object for each new enemy, stopping any running
 * timer. For a boss it restarts the timer and may schedule a hero death partway through the fight.
 * GotAttacked lowers hit points and, on the killing blow, stops the timer, plays the death
 * animation and drops either relics or gold. The timer's events route a timeout to FailToKill and
 * each tick to KillHero.
 */
using System;
using CalviNor;
using UnityEngine;

public class Enemy
{
    public int Id { get; private set; }
    public string Name { get; private set; }
    public double Hp { get; private set; }
    public double TotalHp { get; private set; }

    public float HpPercentage
    {
        get { return (float)(Hp / TotalHp); }
    }

    public EnemyType Type { get; private set; }
    public EnemyStatus Status { get; set; }
    public double GoldDropAmount { get; private set; }
    private float killTime = -1f;
    private bool isKillHero;

    public EnemyAnimationHandler EnemyAnimation { get; set; }
    /// <summary>
    /// One timer is created per Enemy and reused across every boss assigned to it.
    /// </summary>
    private Timer bossTimer;
    public Timer BossTimer
    { 
        get { return bossTimer; }
    }

    /// <summary>
    /// The 30-second start value is replaced by Reset each time a boss is set. The two handlers are
    /// attached only once, here.
    /// </summary>
    public Enemy()
    {
        bossTimer = new Timer(30f);
        bossTimer.OnTimeIsUp += FailToKill;
        bossTimer.OnCounting += KillHero;
    }

    public void SetEnemy(int id, string name, double hp, EnemyType type, double gold)
    {
        Id = id;
        Name = name;
        Hp = hp;
        TotalHp = hp;
        Type = type;
        GoldDropAmount = Math.Round(gold);
        // Stops a boss timer left over from the previous enemy before any new one starts.
        StopTimer();
        
        if(type == EnemyType.Boss)
        {
            SceneInstance<TransitionHandler>.Instance.PlayBossTransition();
            Singleton<SoundManager>.Instance.Play("BossEnter", false);
            isKillHero = false;
            if(GameSave.IsGuardianShield == false)
            {
                // The kill chance is min(0.2, 0.02 × floor(round / 100)) × (1 +
                // HeroDeathChanceModifier); round 350 gives 0.06 before the modifier, and round
                // 1200 reaches the 0.2 cap. Below round 100 the chance is 0, so the check passes
                // only when the random value is exactly 0.
                isKillHero = UnityEngine.Random.Range(0f, 1f) <= Mathf.Min(0.2f, 0.02f * Mathf.FloorToInt(DataCenter.Instance.CurrentStage.CurrentRound / 100)) * (1f + DataCenter.Instance.ArtifactEffect.HeroDeathChanceModifier);
                // Compared against the timer's remaining time in KillHero, so a hero dies once the
                // countdown drops to this value.
                killTime = UnityEngine.Random.Range(5f, 25f);
                if(isKillHero)
                    Debug.Log("Kill Hero at : " + killTime);
            }
            // The base 30 seconds is scaled by the artifact bonus, e.g. a BossTimeModifier of 0.5
            // gives 45 seconds.
            bossTimer.Reset(30f * (1f + DataCenter.Instance.ArtifactEffect.BossTimeModifier));
            bossTimer.StartTimer();
        }
        
        Status = EnemyStatus.Alive;
    }

    private void StopTimer()
    {
        if (bossTimer.IsCounting)
        {
            bossTimer.StopTimer();
        }
    }

    /// <summary>
    /// Returns true only for the hit that kills. Hits are ignored while the animation disallows
    /// attacks or the enemy is not Alive, and any exception is logged and treated as no kill.
    /// </summary>
    public bool GotAttacked(double damage, AttackType type)
    {
        try
        {      
            if (EnemyAnimation.IsAllowAttack && Status == EnemyStatus.Alive)
            {
                // Clamped so hit points never go below 0.
                Hp = Math.Max(Hp - damage, 0);
                EnemyAnimation.Hurt(type);
                if (Hp > 0)
                    return false;

                Status = EnemyStatus.Dead;
                StopTimer();
                EnemyAnimation.Die();
                if(Type == EnemyType.Boss)
                {
                    Singleton<SoundManager>.Instance.Play("BossDefeated", false);
                }
                // Relics drop only from a boss on round 10 or later where (round − 10) is a
                // multiple of 10, i.e. rounds 10, 20, 30 and so on. Every other kill drops gold.
                if(Type == EnemyType.Boss && DataCenter.Instance.CurrentStage.CurrentRound >= 10 && (DataCenter.Instance.CurrentStage.CurrentRound - 10) % 10 == 0)
                {
                    DropRelics();
                }
                else
                {
                    DropGold();
                }
                return true;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }

        return false;
    }

    /// <summary>
    /// Only sets hit points; Status is untouched. The next accepted hit then leaves Hp at 0 and
    /// takes the death path.
    /// </summary>
    public void InstantlyKill()
    {
        Hp = 0;
    }

    /// <summary>
    /// Idle makes GotAttacked ignore further hits, and stopping the timer ends the countdown.
    /// </summary>
    public void StopBossChallenge()
    {
        Status = EnemyStatus.Idle;
        StopTimer();
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so bosses drop 5–7 pieces, chest monsters
    /// 8–13 and normal monsters 2–4. Any other type drops 1.
    /// </summary>
    private void DropGold()
    {
        int drop = 1;
        switch (Type)
        {
            case EnemyType.Boss:
                drop = UnityEngine.Random.Range(5, 8);
                break;
            case EnemyType.ChestMonster:
                drop = UnityEngine.Random.Range(8, 14);
                break;
            case EnemyType.NormalMonster:
                drop = UnityEngine.Random.Range(2, 5);
                break;
        }

        // Never splits the gold into more pieces than its amount, e.g. 3 gold with 6 pieces
        // becomes 3 pieces.
        if(GoldDropAmount < drop)
            drop = (int)Math.Round(GoldDropAmount);
        
        SceneInstance<ActionController>.Instance.DropGold(GoldDropAmount, drop, true);
    }

    private void DropRelics()
    {
        long relics = 0;
        // Up to round 500 the reward is a flat 3 times the permanent multiplier. Later rounds take
        // the stage completion bonus for round / 100 + 1 hundreds, divided by 100.
        if(DataCenter.Instance.CurrentStage.CurrentRound <= 500)
            relics = (long)(3 * GameSave.StoreRelicsPermanentMultiplier);
        else
        {
            relics = (long)(GameSetting.GetPrestigeStageCompletionBonus((DataCenter.Instance.CurrentStage.CurrentRound / 100 + 1) * 100) / 100);
            relics = (long)(relics * GameSave.StoreRelicsPermanentMultiplier);
        }

        SceneInstance<ActionController>.Instance.DropRelics(relics);
    }

    private void FailToKill(int id)
    {
        SceneInstance<ActionController>.Instance.FailToKillBoss();
    }

    private void KillHero(float remainTime, float totalTime)
    {
        // The shield is checked again at each tick because it may be turned on after the boss
        // appeared. Clearing isKillHero limits this to one death per boss.
        if(isKillHero && killTime >= remainTime && !GameSave.IsGuardianShield)
        {
            SceneInstance<ActionController>.Instance.KillRandomHero(0, 0);
            isKillHero = false;
        }
    }

    public bool IsSkeletor
    {
        get { return Type == EnemyType.Boss && Id == 1; }
    }
}
