/*
 * Drives the main battle HUD by turning static game events from ActionController, the daily reward
 * handler and InGameTimer into UI changes: currency text, enemy and boss HP bars, the stage bar
 * and the state of the leave/boss-fight button. A boss spawn swaps in the boss bar and hooks the
 * boss timer. A normal spawn runs CheckProgress, which starts or ends limbo mode through
 * LimboController depending on GameSave.IsOnProgress. Tap input goes through TapAttack(bool),
 * which a flag reset in Update limits to one attack per frame. Monster hit sounds are gated to one
 * per second by a coroutine. The remaining methods spawn pooled effects, create reward buttons
 * lazily under rewardButtonGroup, and queue popups by filling a Hashtable keyed by PopupProperty
 * for PopupManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using CalviNor;

/// <summary>
/// Awake writes the inherited instance field, so SceneInstance&lt;MainUIController&gt; lookups
/// resolve to this component.
/// </summary>
public class MainUIController : SceneInstance<MainUIController>
{
    /// <summary>
    /// Refreshed from DataCenter.Instance.MainCurrency in Start, in UpdateMainCurrency and on every
    /// OnMainCurrencyIncreased event.
    /// </summary>
    [SerializeField] TMPro.TextMeshProUGUI mainCurrency;

    /// <summary>
    /// Only one of hpBar and bossHpBar is active at a time; OnMonsterGenerated picks one by enemy
    /// type and stores it in currentHPBar.
    /// </summary>
    [SerializeField] BarHandler hpBar;
    [SerializeField] BossBarHandler bossHpBar;
    [SerializeField] StageBar stageBar;
    /// <summary>
    /// One button serves several roles: its label key switches between leave-boss, boss-fight and
    /// offline text depending on the battle state.
    /// </summary>
    [SerializeField] Button leaveBattleButton;
    [SerializeField] CalviNor.Localize leaveBattleButtonDescription;

    /// <summary>
    /// Parent for the daily reward, offline gold, weapon upgrade and bundle floating buttons;
    /// CheckBundleFloatingButton scans its children to avoid duplicate bundle buttons.
    /// </summary>
    [SerializeField] VerticalLayoutGroup rewardButtonGroup;
    [SerializeField] ImageSetter leaveBattleButtonImage;

    /// <summary>
    /// Every subscription here has a matching removal in OnDisable, so re-enabling the object does
    /// not register a handler twice.
    /// </summary>
    void OnEnable()
    {
        ActionController.OnAttacked += OnAttacked;
        ActionController.OnMonsterBeKilled += OnMonsterBeKilled;
        ActionController.OnMonsterGenerated += OnMonsterGenerated;
        ActionController.OnLeaveBossBattle += OnLeaveBossBattle;
        ActionController.OnBossFightFail += OnBossFightFail;
        ActionController.OnMainCurrencyIncreased += OnMainCurrencyIncreased;
        // Both the upgrade and purchase events go to OnArtifactPurchased, which forwards to
        // OnArtifactUpdated.
        ActionController.OnArtifactUpgraded += OnArtifactPurchased;
        ActionController.OnArtifactPurchased += OnArtifactPurchased;
        ActionController.OnStageCompleted += OnStageCompleted;
        ActionController.OnWeaponPointsIncreased += OnWeaponPointsIncreased;
        // The daily reward handler instance is dereferenced without a null check here, so it must
        // exist before this component is enabled.
        SceneInstance<DailyRewardHandler>.Instance.OnDailyRewardAvaliable += OnDailyRewardAvaliable;
        SceneInstance<DailyRewardHandler>.Instance.OnDailyRewardClaim += OnDailyRewardClaim;
        InGameTimer.OnServerTimeUpdated += OnServerTimeUpdated;
    }

    void OnDisable()
    {
        ActionController.OnAttacked -= OnAttacked;
        ActionController.OnMonsterBeKilled -= OnMonsterBeKilled;
        ActionController.OnMonsterGenerated -= OnMonsterGenerated;
        ActionController.OnLeaveBossBattle -= OnLeaveBossBattle;
        ActionController.OnBossFightFail -= OnBossFightFail;
        ActionController.OnMainCurrencyIncreased -= OnMainCurrencyIncreased;
        ActionController.OnArtifactUpgraded -= OnArtifactPurchased;
        ActionController.OnArtifactPurchased -= OnArtifactPurchased;
        ActionController.OnStageCompleted -= OnStageCompleted;
        ActionController.OnWeaponPointsIncreased -= OnWeaponPointsIncreased;
        // Skips unsubscribing when no daily reward handler instance exists, so disabling does not
        // throw.
        if (SceneInstance<DailyRewardHandler>.Instance != null)
        {
            SceneInstance<DailyRewardHandler>.Instance.OnDailyRewardAvaliable -= OnDailyRewardAvaliable;
            SceneInstance<DailyRewardHandler>.Instance.OnDailyRewardClaim -= OnDailyRewardClaim;
        }
        InGameTimer.OnServerTimeUpdated -= OnServerTimeUpdated;
    }

    /// <summary>
    /// Runs before any Start in the scene, so other scripts reading the singleton in their Start
    /// already see this instance.
    /// </summary>
    void Awake()
    {
        instance = this;
    }

    void OnServerTimeUpdated(int currentTime)
    {
    }

    /// <summary>
    /// Initial sync: shows the stored currency and sets stage icons for the current round before
    /// any event has fired.
    /// </summary>
    void Start()
    {
        mainCurrency.text = DataCenter.Instance.MainCurrency.ToDecimalDisplay();
        SceneInstance<StageProgress>.Instance.UpdateStageIcons(DataCenter.Instance.CurrentStage.CurrentRound);
    }

    public void UpdateMainCurrency()
    {
        mainCurrency.text = DataCenter.Instance.MainCurrency.ToDecimalDisplay();
    }

    #region Battle
    /// <summary>
    /// Cleared when a monster sound starts in TapAttack(bool) and set again by PlayMonsterSound one
    /// second later, so hit sounds play at most once per second.
    /// </summary>
    bool canPlayMonsterSound = true;
    /// <summary>
    /// Compared with the current enemy's Name through Contains, so a repeated entry has no extra
    /// effect.
    /// </summary>
    List<string> femaleMonsterNames = new List<string>() { "txt_enemy_6", "txt_enemy_6"};
    string enemyName;

    /// <summary>
    /// Null until the first OnMonsterGenerated call, which is why OnAttacked checks it before
    /// updating.
    /// </summary>
    BarHandler currentHPBar;

    /// <summary>
    /// Ignores the attack type and redraws the active bar from the current enemy's name, HP text
    /// with an " HP" suffix, and HP percentage.
    /// </summary>
    void OnAttacked(AttackType type)
    {
        if (currentHPBar != null)
        {
            currentHPBar.UpdateContent(DataCenter.Instance.CurrentEnemy.Name, DataCenter.Instance.CurrentEnemy.Hp.ToDecimalDisplay() + " HP", DataCenter.Instance.CurrentEnemy.HpPercentage);
        }
    }

    /// <summary>
    /// Random.Range(0, 100) on ints returns 0 to 99, and the modulo maps it to 0..numSounds-1. For
    /// example, numSounds 3 and a roll of 47 give 47 % 3 = 2, so "SwordAttack2" plays. Because 100
    /// is not a multiple of 3, suffix 0 comes up 34 times in 100 and the others 33. A numSounds of
    /// 0 throws a DivideByZeroException.
    /// </summary>
    public void PlayRandomSound(int numSounds, string soundName)
    {
        var suffix = UnityEngine.Random.Range(0, 100)%numSounds;
        SoundManager.Instance.Play(soundName + suffix, false);
    }

    // play sound when monster is still with delay
    IEnumerator PlayMonsterSound(bool femaleMonster)
    {
        // The sound plays synchronously when StartCoroutine is called. Only the reset of
        // canPlayMonsterSound waits for the one-second delay.
        if (!femaleMonster)// male monster sound
        {
            PlayRandomSound(5, "MonsterHit");
        }
        else
        {
            PlayRandomSound(3, "MonsterFemaleCry");
        }

        yield return new WaitForSeconds(1f);
        canPlayMonsterSound = true;
    }

    /// <summary>
    /// A boss kill hides the leave button and the active bar, sets JustExitLimbo only when limbo is
    /// not running, and then calls CheckStageForRate. Any other kill always clears JustExitLimbo.
    /// </summary>
    void OnMonsterBeKilled(EnemyType type)
    {
        if (type == EnemyType.Boss)
        {
            leaveBattleButton.gameObject.SetActive(false);
            if (currentHPBar != null)
            {
                currentHPBar.gameObject.SetActive(false);
            }

            // notify plugin
            if (!LimboController.Instance.IsLimboStarted)
            {
                PluginWrapper.Instance.JustExitLimbo = true;
            }

            PluginWrapper.Instance.CheckStageForRate(type);
        }
        else
        {
            PluginWrapper.Instance.JustExitLimbo = false;
        }
    }

    /// <summary>
    /// Relabels the button for starting the boss fight again and sets its ButtonEffect status to
    /// true. This is the opposite of the boss-spawn state in OnMonsterGenerated.
    /// </summary>
    void OnLeaveBossBattle(EnemyType type)
    {
        leaveBattleButtonDescription.Key = "txt_boss_fight";
        leaveBattleButtonImage.SetUIActive(true);
        leaveBattleButton.GetComponent<ButtonEffect>().SetStatus(true);
    }

    /// <summary>
    /// The boss branch subscribes UpdateBossTime to the new boss's timer and configures the button
    /// as "leave boss". The normal branch delegates button and limbo state to CheckProgress. Both
    /// branches then refresh the chosen bar and the stage bar.
    /// </summary>
    void OnMonsterGenerated(EnemyType type)
    {
        if (type == EnemyType.Boss)
        {
            // The subscription is on this boss's own timer object, so each boss spawn hooks its
            // own timer.
            DataCenter.Instance.CurrentEnemy.BossTimer.OnCounting += UpdateBossTime;
            leaveBattleButtonDescription.Key = "txt_leave_boss";
            leaveBattleButtonImage.SetUIActive(true);
            leaveBattleButton.gameObject.SetActive(true);
            leaveBattleButton.GetComponent<ButtonEffect>().SetStatus(false);

            SceneInstance<StageProgress>.Instance.SetStageStatus(true);

            bossHpBar.gameObject.SetActive(true);
            hpBar.gameObject.SetActive(false);
            // Stored so that later OnAttacked calls update the boss bar instead of the normal bar.
            currentHPBar = bossHpBar;
        }
        else
        {
            CheckProgress();

            SceneInstance<StageProgress>.Instance.SetStageStatus(false);

            bossHpBar.gameObject.SetActive(false);
            hpBar.gameObject.SetActive(true);
            currentHPBar = hpBar;
        }

        // Runs for both enemy types after currentHPBar has been assigned, so it is never null
        // here.
        currentHPBar.UpdateContent(DataCenter.Instance.CurrentEnemy.Name, DataCenter.Instance.CurrentEnemy.Hp.ToDecimalDisplay() + " HP", DataCenter.Instance.CurrentEnemy.HpPercentage);
        UpdateStageBar();
    }

    /// <summary>
    /// When off progress, shows the button labelled "offline" (no image) if a tournament is
    /// offline, otherwise "boss fight", and starts black-and-white limbo. When on progress, hides
    /// the button, sets JustExitLimbo only if limbo had not started, and ends limbo.
    /// </summary>
    public void CheckProgress()
    {
        if (!GameSave.IsOnProgress)// off progress
        {
            if (!leaveBattleButton.gameObject.activeSelf)
            {
                leaveBattleButton.gameObject.SetActive(true);
            }

            if (ActionController.GameMode == GameModeType.Tournament && !ActionController.TournamentOnline)
            {
                leaveBattleButtonDescription.Key = "txt_offline";
                leaveBattleButtonImage.SetUIActive(false);
            }
            else
            {
                leaveBattleButtonDescription.Key = "txt_boss_fight";
                leaveBattleButtonImage.SetUIActive(true);
            }


            LimboController.Instance.StartLimbo(LimboController.Type.BlackWhite);
        }
        else
        {
            if (leaveBattleButton.gameObject.activeSelf)
            {
                leaveBattleButton.gameObject.SetActive(false);
            }

            if (!LimboController.Instance.IsLimboStarted)
            {
                PluginWrapper.Instance.JustExitLimbo = true;
            }

            LimboController.Instance.EndLimbo();
        }
    }

    /// <summary>
    /// The label is the remaining time rounded by Mathf.RoundToInt, and the fill is remain / total.
    /// For example, remain 12.6 and total 30 give "13" and 0.42. A total of 0 gives a non-finite
    /// float instead of an exception.
    /// </summary>
    void UpdateBossTime(float remain, float total)
    {
        bossHpBar.UpdateTime(Mathf.RoundToInt(remain).ToString(), remain / total);
    }

    /// <summary>
    /// Ignores amount and shows the full stored balance, so the text always matches DataCenter.
    /// </summary>
    void OnMainCurrencyIncreased(double amount)
    {
        mainCurrency.text = DataCenter.Instance.MainCurrency.ToDecimalDisplay();
    }

    /// <summary>
    /// Pauses the boss challenge and enters limbo. IsShownHintsFail is set before ShowFailHints
    /// runs, so the hint appears only on the first failure.
    /// </summary>
    void OnBossFightFail()
    {
        GameSave.BossPaused = true;

        if(!GameSave.IsShownHintsFail)
        {
            GameSave.IsShownHintsFail = true;
            ShowFailHints();
        }


        LimboController.Instance.StartLimbo(LimboController.Type.BlackWhite);
    }

    /// <summary>
    /// Exposes the reward button container so other scripts can parent their buttons into the same
    /// layout.
    /// </summary>
    public UnityEngine.Transform RewardGroup
    {
        get { return rewardButtonGroup.transform; }
    }

    #endregion

    #region Button(Userdefined) - RewardButton
    /// <summary>
    /// Public so other scripts can refer to the daily reward button by this name.
    /// </summary>
    public const string dailyRewardButtonName = "DailyRewardButton";
    const string offlineGoldButtonName = "OfflineGoldButton";
    const string weaponUpgradeButtonName = "WeaponUpgradeButton";

    /// <summary>
    /// Created on first need from Resources and then reused by toggling SetActive. A null field
    /// means the button was never created.
    /// </summary>
    GameObject dailyRewardButton;
    GameObject offlineGoldButton;
    GameObject weaponUpgradeButton;
    GameObject bingoButton;
    GameObject bundleButton;


    int bundleId;

    public GameObject WeaponUpgradeButton {
        get {
            return weaponUpgradeButton;
        }
        set {
            weaponUpgradeButton = value;
        }
    }

    /// <summary>
    /// Forwards to the same handler as a purchase. An upgrade and a purchase affect the stage bar
    /// in the same way.
    /// </summary>
    void OnArtifactUpgraded(int id)
    {
        OnArtifactUpdated(id);
    }

    void OnArtifactPurchased(int id)
    {
        OnArtifactUpdated(id);
    }

    // if artifact changes stage monster
    void OnArtifactUpdated(int id)
    {
        if(DataCenter.ArtifactDataDic[id].AffectedProperty == GameProperty.StageMonster)
        {
            UpdateStageBar();
        }
    }

    /// <summary>
    /// The stage progress display moves to the next level; for example, completing level 4 calls
    /// ShiftStage(5).
    /// </summary>
    void OnStageCompleted(int level)
    {
        UpdateStageBar();
        SceneInstance<StageProgress>.Instance.ShiftStage(level + 1);
    }

    /// <summary>
    /// Does nothing during the tutorial. Otherwise it creates the button once and re-shows it on
    /// later calls.
    /// </summary>
    void OnDailyRewardAvaliable()
    {
		if (TutorialController.IsTutorial) {
			return;
		}
        if (dailyRewardButton == null)
        {
            dailyRewardButton = (Resources.Load("Prefab/RewardButtons/DailyRewardButton") as GameObject).ToInstantiate(rewardButtonGroup.transform);
            // worldPositionStays false keeps the prefab's local layout values under the layout
            // group.
            dailyRewardButton.transform.SetParent(rewardButtonGroup.transform, false);
            Button button = dailyRewardButton.GetComponent<Button>();
            // RemoveAllListeners clears only listeners added by script, not ones set in the
            // Inspector, before ShowDailyReward is attached.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(ShowDailyReward);
        }
        else
        {
            dailyRewardButton.SetActive(true);
        }
    }

    /// <summary>
    /// Assumes OnDailyRewardAvaliable already created the button, because dailyRewardButton is used
    /// without a null check.
    /// </summary>
    void OnDailyRewardClaim()
    {
        dailyRewardButton.gameObject.SetActive(false);
    }

    public void UpdateStageBar()
    {
        stageBar.UpdateContent(DataCenter.Instance.CurrentStage.Description, DataCenter.Instance.CurrentStage.StageProgress);
    }

    #endregion

    #region Animation
    /// <summary>
    /// Hides the hero's mesh, flies a pooled birth effect from position to the hero along a random
    /// curve in 0.8 seconds, then plays the level-up effect (and the power-up effect when the
    /// modifier condition holds). After another 0.45 seconds it shows the hero again and
    /// deactivates the effect.
    /// </summary>
    public void HeroPurchasedEffect(int id, Vector3 position)
    {
		MeshRenderer heroRenderer = DataCenter.Instance.HeroDic[id].HeroAnimation.AnimationController.GetComponent<MeshRenderer>();
		heroRenderer.enabled = false;
		GameObject bornEffect = ReuseableObjectManager.Instantiate("Prefab/Effect/hero_born", Vector3.zero, Quaternion.identity);
		bornEffect.transform.SetParent(transform);
        bornEffect.transform.position = position;
		PointToPointAnimator pointToPointAnimator = bornEffect.GetComponent<PointToPointAnimator>();
		pointToPointAnimator.SetCallback(() => {
			UpgradeEffect(id);
			// Exact float comparison: the power-up effect plays only when GestureDPSModifier is
			// exactly 0.5.
			if(DataCenter.Instance.GestureDPSModifier == 0.5f)
			{
				PowerUpEffect(id);
			}
			StartCoroutine(DelayAnimation(0.45f, () => {
				heroRenderer.enabled = true;
				bornEffect.SetActive(false);
			}));
		});
		pointToPointAnimator.Play(position, heroRenderer.transform.position, 0.8f, PointToPointAnimator.PathType.RandomCurve);
    }

	/// <summary>
	/// Uses WaitForSeconds, so the delay follows scaled time. It runs on this MonoBehaviour, so
	/// disabling the object stops any pending callback.
	/// </summary>
	IEnumerator DelayAnimation(float time, CalviNor.MethodVoid callback) {
		yield return new WaitForSeconds(time);
		callback();
	}

    /// <summary>
    /// Spawns a pooled level-up effect under the BattleEffect transform at the hero's position.
    /// </summary>
    public void UpgradeEffect(int heroId)
    {
        GameObject effect = ReuseableObjectManager.Instantiate("Prefab/Effect/Lvup_Effect", Vector3.zero, Quaternion.identity);
        effect.transform.SetParent(SceneInstance<BattleEffect>.Instance.transform);
        // SetParent keeps world scale by default, which changes the local scale. Resetting it to
        // one makes the effect follow the parent's scale.
        effect.transform.localScale = Vector3.one;
        // Hero id 0 is the main hero, whose position comes from Vellafen rather than from HeroDic.
        if (heroId == 0)
        {
            effect.transform.position = DataCenter.Instance.Vellafen.Position;
        }
        else
        {
            effect.transform.position = DataCenter.Instance.HeroDic[heroId].Position;
        }
    }

    /// <summary>
    /// Holds every power-up effect spawned since the last PowerUpEnd, so they can all be switched
    /// off together.
    /// </summary>
    protected List<GameObject> powerupEffectList = new List<GameObject>();
    public void PowerUpEffect(int heroId)
    {
        GameObject effect = ReuseableObjectManager.Instantiate("Prefab/Effect/DPSup_Effect", Vector3.zero, Quaternion.identity);
        effect.transform.SetParent(SceneInstance<BattleEffect>.Instance.transform);
        effect.transform.localScale = Vector3.one;
        if (heroId == 0)
        {
            effect.transform.position = DataCenter.Instance.Vellafen.Position;
        }
        else
        {
            effect.transform.position = DataCenter.Instance.HeroDic[heroId].Position;
        }

        powerupEffectList.Add(effect);
    }

    /// <summary>
    /// Deactivates each tracked effect and then clears the list, so a second call does nothing.
    /// </summary>
    public void PowerUpEnd()
    {
        for (int i = 0; i < powerupEffectList.Count; i++)
        {
            powerupEffectList[i].SetActive(false);
        }
        powerupEffectList.Clear();
    }

    /// <summary>
    /// Plays both effects on every living hero except id 0, which this overload always skips.
    /// </summary>
    public void PowerUpEffect()
    {
        foreach (Hero hero in DataCenter.Instance.HeroDic.Values)
        {
            if (hero.Id != 0)
            {
                if (hero.IsAlive)
                {
                    UpgradeEffect(hero.Id);
                    PowerUpEffect(hero.Id);
                }
            }
        }
    }

    public const string DefaultClickEffectName = "Hit_Effect";
    public const string EasterClickEffectName = "Hit_easter_egg";
    /// <summary>
    /// Static and shared by every instance. The default branch of PlayClickEffect builds its prefab
    /// path from it, so setting EasterClickEffectName changes every normal click effect.
    /// </summary>
    public static string ClickEffectName = DefaultClickEffectName;

    /// <summary>
    /// The attack sound plays even when TapAttack(bool) skips the attack for this frame. Slash gets
    /// the "SlashAttack" set in melee mode and "GunAttack" in long-distance mode.
    /// </summary>
    public void Slash()
    {
        TapAttack(isSlash: true);

        if(!DataCenter.Instance.Vellafen.MainHeroAnimation.IsLongDistanceMode)
        {
            PlayRandomSound(3, "SlashAttack");
        }
        else
        {
            SoundManager.Instance.Play("GunAttack", false);
        }

    }
    /// <summary>
    /// Passes isSlash false, so ActionController.TapAttack receives true as its second argument.
    /// </summary>
    public void FingerTapAttack()
    {
        TapAttack(isSlash: false);

        if(!DataCenter.Instance.Vellafen.MainHeroAnimation.IsLongDistanceMode)
        {
            if(GameSave.GetSelectedCustomization("effect") == "fx_06")
            {
                // The roll is a float from 0 to 100, so a chance value of 0.1 squawks on about 0.1
                // percent of taps, roughly 1 in 1000.
                float chickenChance = 0.1f;
                if(chickenChance > UnityEngine.Random.Range(0f, 100f))
                {
                    SoundManager.Instance.Play("ChickenSquawk", false);
                }
            }

            PlayRandomSound(3, "SwordAttack");
        }
        else
        {
            SoundManager.Instance.Play("GunAttack", false);
        }

    }

    /// <summary>
    /// Same as FingerTapAttack, except it attacks with isSlash true.
    /// </summary>
    public void TapAttack()
    {
        TapAttack(isSlash: true);

        if(!DataCenter.Instance.Vellafen.MainHeroAnimation.IsLongDistanceMode)
        {
            if(GameSave.GetSelectedCustomization("effect") == "fx_06")
            {
                float chickenChance = 0.1f;
                if(chickenChance > UnityEngine.Random.Range(0f, 100f))
                {
                    SoundManager.Instance.Play("ChickenSquawk", false);
                }
            }

            PlayRandomSound(3, "SwordAttack");
        }
        else
        {
            SoundManager.Instance.Play("GunAttack", false);
        }

    }

    /// <summary>
    /// Reset in Update every frame, so all tap entry points together trigger at most one attack per
    /// frame.
    /// </summary>
    bool isAllowTap = true;

    /// <summary>
    /// Blocked when a tap has already attacked this frame or when ActionController.HoldTapInput is
    /// set. The enemy name is read after the attack call, and the sound coroutine starts only while
    /// canPlayMonsterSound is true.
    /// </summary>
    public void TapAttack(bool isSlash)
    {
        if (isAllowTap && !ActionController.HoldTapInput)
        {
            isAllowTap = false;
            SceneInstance<ActionController>.Instance.TapAttack(AttackType.Normal, !isSlash);

            // sound effect - MonsterHit
            enemyName = DataCenter.Instance.CurrentEnemy.Name;
            if (canPlayMonsterSound)
            {
                // Enemies named in femaleMonsterNames get the female cry set. All other enemies get the
                // male hit set.
                if (!femaleMonsterNames.Contains(enemyName))
                {
                    StartCoroutine(PlayMonsterSound(false));
                } 
                else
                {
                    StartCoroutine(PlayMonsterSound(true));
                }
                canPlayMonsterSound = false;
            }
        }
    }



    /// <summary>
    /// Reopens tap attacks once per frame.
    /// </summary>
    void Update()
    {
        isAllowTap = true;
    }

    /// <summary>
    /// Converts the mouse position with the main camera and adds a random offset inside a circle of
    /// radius 0.2. Camera.main must exist.
    /// </summary>
    public void PlayClickEffect(AttackType type)
    {
        PlayClickEffect(Camera.main.ScreenToWorldPoint(Input.mousePosition) + (Vector3)Random.insideUnitCircle * 0.2f, type);
    }

    /// <summary>
    /// Forces z to 0 so the effect sits on the 2D plane. ActiveSkill uses the skill prefab.
    /// WeakPoint and Advance share the weak-point prefab and sound. Every other type uses
    /// ClickEffectName.
    /// </summary>
    public void PlayClickEffect(Vector3 position, AttackType type)
    {
        position.z = 0;

        GameObject clickEffect;
        switch (type)
        {
            case AttackType.ActiveSkill:
                clickEffect = ReuseableObjectManager.Instantiate("Prefab/Effect/ActiveSkills/Skill_00", SceneInstance<GameController>.Instance.transform);
                break;
            case AttackType.WeakPoint:
            case AttackType.Advance:
                clickEffect = ReuseableObjectManager.Instantiate("Prefab/ClickEffect/Hit_Weakpoint_Effect", SceneInstance<GameController>.Instance.transform);
                SoundManager.Instance.Play("Weakpoint", false);
                break;
            default:
                clickEffect = ReuseableObjectManager.Instantiate("Prefab/ClickEffect/" + ClickEffectName, SceneInstance<GameController>.Instance.transform);
                break;
        }

        clickEffect.transform.position = position;
    }

    /// <summary>
    /// The most recently spawned gesture info, kept so that the next gesture or EndGestureEffect
    /// can fade it out.
    /// </summary>
    protected GestureInfo gestureEffectInfo;
    public Vector3 GestureTargetPosition = new Vector3(0, 1.54f, 0);
    /// <summary>
    /// Shapes missing from PatternDataMapDic are ignored. A match shakes the camera and plays
    /// "Drawing_Symbols"; a miss plays "Drawing_Symbols2". Either way the pattern's sprite and
    /// rotation are shown at GestureTargetPosition. With shift set, after 0.4 seconds an info badge
    /// flies to the gesture bar in 0.8 seconds.
    /// </summary>
    public void GestureEffect(GestureShape shape, bool shift, bool match)
    {
        if (DataCenter.PatternDataMapDic.ContainsKey(shape))
        {
            if (match)
            {
                SceneInstance<CameraShaker>.Instance.Shake(CameraShaker.IntensityLevel.High);
            }

            PatternData data = DataCenter.PatternDataMapDic[shape];
            GameObject effect = ReuseableObjectManager.Instantiate("Prefab/Effect/Drawing_Symbols", SceneInstance<BattleEffect>.Instance.transform);
            SpriteRenderer spriteRenderer = effect.GetComponentInChildren<SpriteRenderer>();
            string playEffect = match ? "Drawing_Symbols" : "Drawing_Symbols2";
            Animator effectAnimator = effect.GetComponentInChildren<Animator>();
            effectAnimator.CrossFade(playEffect, 0);

            // Only the sprite assignment is guarded. The two lines after this block also use
            // spriteRenderer, so the prefab must have one.
            if (spriteRenderer != null)
            {
                spriteRenderer.sprite = GestureDetector.Sprites.GetSpriteByName(data.EffectImage);
            }

            spriteRenderer.transform.eulerAngles = new Vector3(0, 0, data.RotateAngle);
            spriteRenderer.transform.position = GestureTargetPosition;

            AutoDeactivater autoDeactivater = effect.GetComponent<AutoDeactivater>();
            // Added when the pooled prefab lacks the component, so every spawned symbol receives
            // the same Set(null, 2f) and Play calls.
            if (autoDeactivater == null)
            {
                autoDeactivater = effect.AddComponent<AutoDeactivater>();
            }

            autoDeactivater.Set(null, 2f);
            autoDeactivater.Play();

            if (shift)
            {
                StartCoroutine(DelayAnimation(0.4f, () => {
                    // Fades out the previous badge before spawning a new one, so only the newest
                    // stays on screen.
                    if (gestureEffectInfo != null && gestureEffectInfo.gameObject.activeSelf)
                    {
                        gestureEffectInfo.FadeOut();
                    }

                    GameObject infoObject = ReuseableObjectManager.Instantiate("Prefab/GestureInfo", SceneInstance<FairyEffectTimerHandler>.Instance.GestureBarContainer);
                    infoObject.transform.position = GestureTargetPosition;
                    gestureEffectInfo = infoObject.GetComponent<GestureInfo>();
                    // The arrival callback acts on this info, even if a newer one is spawned meanwhile.
                    GestureInfo info = gestureEffectInfo;
                    gestureEffectInfo.Reset(shape);
                    gestureEffectInfo.SetEffectActive(true);
                    PointToPointAnimator pointToPointAnimator = infoObject.GetComponent<PointToPointAnimator>();
                    if (pointToPointAnimator == null)
                    {
                        pointToPointAnimator = infoObject.AddComponent<PointToPointAnimator>();
                    }
                    pointToPointAnimator.SetCallback(() => {
                        info.PlayAnimator();
                        // After the flight, snaps the badge to its anchor inside the container,
                        // then hides its effect 0.4 seconds later.
                        info.gameObject.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                        StartCoroutine(DelayAnimation(0.4f, () => {
                            info.SetEffectActive(false);
                        }));
                    });
                    pointToPointAnimator.Play(GestureTargetPosition, SceneInstance<FairyEffectTimerHandler>.Instance.GestureBarContainer.position, 0.8f, PointToPointAnimator.PathType.RandomCurve);
                }));
            }
        }
    }

    public void EndGestureEffect()
    {
        if(gestureEffectInfo != null && gestureEffectInfo.gameObject.activeSelf)
        {
            gestureEffectInfo.FadeOut();
        }
    }

    /// <summary>
    /// With a boss present, pauses the challenge and enters limbo. When off progress, returns to
    /// progress and ends limbo unless a tournament is offline. When on progress with a normal
    /// enemy, it does nothing.
    /// </summary>
    public void BossSwitch()
    {
        if (DataCenter.Instance.CurrentEnemy.Type == EnemyType.Boss)// boss Stage
        {
            GameSave.BossPaused = true;
            SceneInstance<ActionController>.Instance.PauseBossChallenge();

            LimboController.Instance.StartLimbo(LimboController.Type.BlackWhite);
        }
        else if (!GameSave.IsOnProgress) // Off Progress
        {
            if(!(ActionController.GameMode == GameModeType.Tournament && !ActionController.TournamentOnline))
            {
                GameSave.BossPaused = false;
                SceneInstance<ActionController>.Instance.BackToProgress();
                LimboController.Instance.EndLimbo();
            }
        }
    }
    #endregion

    /// <summary>
    /// The offline hint shows only once. The click listener is chosen when the button is first
    /// created, from video availability at that moment; later calls only reactivate the button and
    /// keep that listener.
    /// </summary>
    public void ShowOfflineCollectButton()
    {
        if(!GameSave.IsShownHintsOffline)
        {
            GameSave.IsShownHintsOffline = true;
            ShowOfflineHints();
        }

        if (offlineGoldButton == null)
        {
            offlineGoldButton = (Resources.Load("Prefab/RewardButtons/OfflineBonus") as GameObject).ToInstantiate(rewardButtonGroup.transform);
            offlineGoldButton.transform.SetParent(rewardButtonGroup.transform, false);
            Button button = offlineGoldButton.GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            if(PluginWrapper.Instance.CheckVideoAvailability())
            {
                button.onClick.AddListener(ShowOfflineCollectPopup);
            }
            else
            {
                button.onClick.AddListener(CollectOfflineBonus);
            }

        }
        else
        {
            offlineGoldButton.SetActive(true);
        }
    }

    /// <summary>
    /// The bonus is rounded to a whole number with Math.Round, which rounds halves to even (2.5
    /// gives 2, 3.5 gives 4). Dismissing collects the normal amount, and confirming starts the
    /// double-reward video through DoubleOfflineCollect.
    /// </summary>
    public void ShowOfflineCollectPopup()
    {
        Hashtable hashtable = new Hashtable();
        hashtable[PopupProperty.Prefab] = PopupManager.Instance.GetPopupPrefab(PopupPrefab.OfflinePopup);
        hashtable[PopupProperty.Image] = TutorialController.Sprites.GetSpriteByName("Banner_MessengersGift");
        hashtable[PopupProperty.Title] = "txt_offline_gold_title";
		hashtable["Name"] = System.Math.Round(GameSave.OfflineBonus, 0).ToDecimalDisplay();
		hashtable[PopupProperty.Description] = string.Format(Evmevan.Language.Get("txt_offline_gold_description", "Game"), System.Math.Round(GameSave.OfflineBonus, 0).ToDecimalDisplay());
        hashtable[PopupProperty.DismissButton] = new ButtonFormat("txt_collect_gold", CollectOfflineBonus, SpriteAlignment.BottomRight, false, new Vector3(-200, 90));
        hashtable[PopupProperty.ConfirmButton] = new ButtonFormat("txt_double_gold_free", DoubleOfflineCollect, SpriteAlignment.BottomLeft, false, new Vector3(200, 90));

        PopupManager.Instance.AddPopupToQueueAndShow(hashtable);
        
        GameAnalyticsManager.Instance.LogDesignEvent("Ads:OfflineGold:Shown");
    }

    public void CollectOfflineBonus()
    {
        CollectOfflineBonus(false);
    }

    /// <summary>
    /// Passes the button's world position to ActionController as the collect origin, then hides the
    /// button. The button must already exist.
    /// </summary>
    public void CollectOfflineBonus(bool doubleAmount)
    {
          SceneInstance<ActionController>.Instance.CollectOfflineBonus(offlineGoldButton.transform.position, doubleAmount);
        offlineGoldButton.gameObject.SetActive(false); 
    }

    public void ShowAchievement()
    {
        SoundManager.Instance.Play("UIButtonClick");
        Hashtable hashtable = new Hashtable();
        hashtable[PopupProperty.Prefab] = PopupManager.Instance.GetPopupPrefab(PopupPrefab.AchievementPopup);
        PopupManager.Instance.AddPopupToQueueAndShow(hashtable);
    }

    public void ShowGameServices()
    {
        SoundManager.Instance.Play("UIButtonClick");
        Hashtable hashtable = new Hashtable();
        hashtable[PopupProperty.Prefab] = PopupManager.Instance.GetPopupPrefab(PopupPrefab.GameServicesPopup);
        PopupManager.Instance.AddPopupToQueueAndShow(hashtable);
    }

    /// <summary>
    /// The statistics refresh runs only when a StatisticsUpdate instance exists.
    /// </summary>
    public void ShowSetting()
    {
        SoundManager.Instance.Play("UIButtonClick");
        Hashtable hashtable = new Hashtable();
        hashtable[PopupProperty.Prefab] = PopupManager.Instance.GetPopupPrefab(PopupPrefab.SettingPopup);
        PopupManager.Instance.AddPopupToQueueAndShow(hashtable);
        if (StatisticsUpdate.Instance != null)
        {
            StatisticsUpdate.Instance.setStatistics();
        }
    }



    public void ShowDailyReward()
    {
        Hashtable hashtable = new Hashtable();
        hashtable[PopupProperty.Prefab] = PopupManager.Instance.GetPopupPrefab(PopupPrefab.DailyRewardPopup);
        PopupManager.Instance.AddPopupToQueueAndShow(hashtable);
        SoundManager.Instance.Play("UIButtonClick");
        GameAnalyticsManager.Instance.LogDesignEvent("Ads:DailyReward:Shown");
    }

    public void ShowOfflineHints()
    {
        Hashtable hashtable = new Hashtable();
        hashtable[PopupProperty.Prefab] = PopupManager.Instance.GetPopupPrefab(PopupPrefab.TutorialHints);
        hashtable[PopupProperty.Image] = TutorialController.Sprites.GetSpriteByName("tut_icon_8");
        hashtable[PopupProperty.Title] = "txt_tutorial_text_9_title";
        hashtable[PopupProperty.Description] = "txt_tutorial_text_9";
        hashtable[PopupProperty.ConfirmButton] = new ButtonFormat("txt_ok", null, SpriteAlignment.BottomCenter, false, new Vector3(0, 100));

        PopupManager.Instance.AddPopupToQueueAndShow(hashtable);
    }

    /// <summary>
    /// The OK button calls IndicateBackButton, which points at the leave button after the hint
    /// closes.
    /// </summary>
    public void ShowFailHints()
    {
        Hashtable hashtable = new Hashtable();
        hashtable[PopupProperty.Prefab] = PopupManager.Instance.GetPopupPrefab(PopupPrefab.TutorialHints);
        hashtable[PopupProperty.Image] = TutorialController.Sprites.GetSpriteByName("tut_icon_7_a");
        hashtable[PopupProperty.Title] = "txt_tutorial_text_8_title";
        hashtable[PopupProperty.Description] = "txt_tutorial_text_8";
        hashtable[PopupProperty.ConfirmButton] = new ButtonFormat("txt_ok", IndicateBackButton, SpriteAlignment.BottomCenter, false, new Vector3(0, 100));

        PopupManager.Instance.AddPopupToQueueAndShow(hashtable);
    }


    public void IndicateBackButton()
    {
        StartCoroutine(PointToBackButton());
    }

    /// <summary>
    /// Waits 0.1 seconds, then, if the leave button is visible, places a rotated indicator on it.
    /// The indicator is destroyed after at most three one-second checks, or sooner once the button
    /// is hidden.
    /// </summary>
    IEnumerator PointToBackButton()
    {
        yield return new WaitForSeconds(0.1f);

        if(leaveBattleButton.gameObject.activeSelf)
        {
    
            GameObject indicator = (Resources.Load("Tutorial/Indicator") as GameObject).ToInstantiate(transform);
			indicator.transform.position = leaveBattleButton.transform.position;
			indicator.transform.localEulerAngles = new Vector3(0, 0, 90);


			int loop = 3;
			while(loop > 0 && leaveBattleButton.gameObject.activeSelf)
			{
				yield return new WaitForSeconds(1f);
				loop--;
			}

			Destroy(indicator);
        }
    }

    /// <summary>
    /// Stores the pending reward before the ad call, so the reward type is already set when
    /// ShowVideoAd runs.
    /// </summary>
    public void DoubleOfflineCollect()
    {
        PluginWrapper.CachedVideoReward = new VideoReward(VideoRewardType.OfflineGold, -1, "DoubleOfflineGold");
        PluginWrapper.Instance.ShowVideoAd(VideoRewardType.OfflineGold);
    }

    /// <summary>
    /// The click target is WeaponListHandler.Instance as resolved when the button is created. Later
    /// calls only reactivate the button.
    /// </summary>
    public void ShowWeaponButton()
    {
        
        if (weaponUpgradeButton == null)
        {
            weaponUpgradeButton = (Resources.Load("Prefab/RewardButtons/WeaponUpgrade") as GameObject).ToInstantiate(rewardButtonGroup.transform);
            weaponUpgradeButton.transform.SetParent(rewardButtonGroup.transform, false);
            Button button = weaponUpgradeButton.GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(WeaponListHandler.Instance.ShowSpinPopup);
        }
        else
        {
            weaponUpgradeButton.SetActive(true);
        }
    }

    /// <summary>
    /// Assumes ShowWeaponButton already created the button, because the field is used without a
    /// null check.
    /// </summary>
    public void HideWeaponButton()
    {
        weaponUpgradeButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the button only for positive amounts, and logs every call, including zero and negative
    /// amounts.
    /// </summary>
    public void OnWeaponPointsIncreased(int amount)
    {
        if(amount > 0)
        {
            ShowWeaponButton();
        }
        Debug.Log("Amount: " + amount);
    }

    public int BundleId {
        get {
            return bundleId;
        }
        set {
            bundleId = value;
        }
    }

    public void ShowBundlePopup()
    {
        Hashtable hashtable = new Hashtable();
        hashtable[PopupProperty.Prefab] = PopupManager.Instance.GetPopupPrefab(PopupPrefab.BundlePopup);

        PopupManager.Instance.AddPopupToQueueAndShow(hashtable);
    }

    /// <summary>
    /// Returns null without creating anything when a button with this bundle id is already under
    /// the group. Otherwise it returns the new initiated clone with its images visible.
    /// </summary>
    public GameObject ShowBundleFloatingButton(int bundleId)
    {
        GameObject clone = null;
        if(!CheckBundleFloatingButton(bundleId))
        {
            clone = (Resources.Load("Prefab/RewardButtons/BundleFloatingButton") as GameObject).ToInstantiate(rewardButtonGroup.transform);
            clone.GetComponent<BundleFloatingButton>().Initiate(bundleId);
        }
        return clone;
    }

    /// <summary>
    /// Same as ShowBundleFloatingButton, except HideImages runs after Initiate.
    /// </summary>
    public GameObject PlaceBundleFloatingButton(int bundleId)
    {
        GameObject clone = null;
        if(!CheckBundleFloatingButton(bundleId))
        {
            clone = (Resources.Load("Prefab/RewardButtons/BundleFloatingButton") as GameObject).ToInstantiate(rewardButtonGroup.transform);
            clone.GetComponent<BundleFloatingButton>().Initiate(bundleId);
            clone.GetComponent<BundleFloatingButton>().HideImages();
        }
        return clone;
    }

    /// <summary>
    /// Iterating a Transform visits only direct children, inactive ones included. The loop does not
    /// stop at the first match. For example, two children with ids 3 and 5 give true for 5 and
    /// false for 7.
    /// </summary>
    public bool CheckBundleFloatingButton(int bundleId)
    {
        bool returnStatus = false;
        foreach (Transform item in rewardButtonGroup.transform)
        {
            if (item.GetComponent<BundleFloatingButton>() != null)
            {
                if (item.GetComponent<BundleFloatingButton>().BundleId == bundleId)
                {
                    returnStatus = true;
                }
            }
        }
        return returnStatus;
    }

    /// <summary>
    /// Same duplicate check as the other bundle methods, but calls HideImages before Initiate.
    /// </summary>
    public GameObject TestShowBundleFloatingButton(int bundleId)
    {
        if(!CheckBundleFloatingButton(bundleId))
        {
            GameObject clone = (Resources.Load("Prefab/RewardButtons/BundleFloatingButton") as GameObject).ToInstantiate(rewardButtonGroup.transform);
            BundleFloatingButton button = clone.GetComponent<BundleFloatingButton>();
            button.HideImages();
            button.Initiate(bundleId);
            return clone;
        }
        return null;
    }
    
    /// <summary>
    /// After 0.4 seconds, fades out the previous multiplier badge, spawns a DPS badge at
    /// MultiplierTargetPosition, and flies it to the store bar in 0.8 seconds. On arrival it snaps
    /// the badge into place and hides its effect after another 0.4 seconds.
    /// </summary>
    public void StoreMultiplier()
    {
        StartCoroutine(DelayAnimation(0.4f, () => {
			if (multiplierEffectInfo != null && multiplierEffectInfo.gameObject.activeSelf)
			{
				multiplierEffectInfo.FadeOut();
			}

			GameObject infoObject = ReuseableObjectManager.Instantiate("Prefab/StoreMultiplierInfo", SceneInstance<FairyEffectTimerHandler>.Instance.StoreBarContainer);
			infoObject.transform.position = MultiplierTargetPosition;
			multiplierEffectInfo = infoObject.GetComponent<StoreMultiplierInfo>();
			multiplierEffectInfo.Reset(StoreMultiplierInfo.StoreMultiplierType.DPS);
			multiplierEffectInfo.SetEffectActive(true);
			PointToPointAnimator pointToPointAnimator = infoObject.GetComponent<PointToPointAnimator>();
			if (pointToPointAnimator == null)
			{
				pointToPointAnimator = infoObject.AddComponent<PointToPointAnimator>();
			}
			pointToPointAnimator.SetCallback(() => {
				multiplierEffectInfo.PlayAnimator();
				multiplierEffectInfo.gameObject.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
				StartCoroutine(DelayAnimation(0.4f, () => {
					multiplierEffectInfo.SetEffectActive(false);
				}));
			});
			pointToPointAnimator.Play(MultiplierTargetPosition, SceneInstance<FairyEffectTimerHandler>.Instance.StoreBarContainer.position, 0.8f, PointToPointAnimator.PathType.RandomCurve);
        }));
    }
    
    /// <summary>
    /// Start point of the multiplier badge flight. It has the same default as
    /// GestureTargetPosition.
    /// </summary>
    public Vector3 MultiplierTargetPosition = new Vector3(0, 1.54f, 0);
    protected StoreMultiplierInfo multiplierEffectInfo;

    /// <summary>
    /// Passes the shop id to the popup under the "ShopId" key alongside the prefab.
    /// </summary>
    public void ShowSkinIAPPopup(int shopId)
    {
        Hashtable hashtable = new Hashtable();
        hashtable[PopupProperty.Prefab] = PopupManager.Instance.GetPopupPrefab(PopupPrefab.SkinIAPPopup);
        hashtable["ShopId"] = shopId;

        PopupManager.Instance.AddPopupToQueueAndShow(hashtable);
    }

}
