#define UNITY_PURCHASING
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Evmevan;
using Facebook.Unity;
using GameAnalyticsSDK;
using Newtonsoft.Json.Linq;
using Parse;
using CalviNor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

#if UNITY_PURCHASING
using UnityEngine.Purchasing;
#endif

public class ActionController : SceneInstance<ActionController>
{
	private bool isRequestEnd;

	protected int timeCount;

	private string fairyEffectDescription;

	private string fairyEffectName;

	public static bool TournamentOnline;

    private List<int> physicalHero = new List<int>
    {
            1,
            2,
            3,
            5,
            7,
            8,
            11,
            12,
            15,
            16,
            18,
            19,
            20
    };


    private List<int> magicHero = new List<int>
    {
            4,
            6,
            9,
            10,
            13,
            14,
            17
    };

    private bool isWaitingForNextMonster;

	private IEnumerator nextMonsterRoutine;

	private int currentHeroId;

	private bool instantRevive;

	private int activeSkillID;

	private double cachedCurrencyIncrease;

	public static GameModeType GameMode = GameModeType.Normal;

	public static event CalviNor.MethodVoid OnTap;

	public static event MethodAttackType OnAttacked;

	public static event MethodType OnMonsterBeKilled;

	public static event MethodEnemy OnMonsterBeKilledMethodEnemy;

	public static event MethodType OnMonsterGenerated;

	public static event MethodEnemy OnMonsterGeneratedMethodEnemy;

	public static event CalviNor.MethodVoid OnMonsterReadyForFight;

	public static event CalviNor.MethodInt OnActiveSkillUsed;

	public static event CalviNor.MethodVoid OnBossFightFail;

	public static event MethodType OnLeaveBossBattle;

	public static event CalviNor.MethodInt OnHeroDead;
	
	public static event CalviNor.MethodLong OnPremiumCurrencyIncreased;

	public static event CalviNor.MethodDouble OnMainCurrencyIncreased;

	public static event CalviNor.MethodLong OnRelicsIncreased;

	public static event CalviNor.MethodLong OnTournamentPointsIncreased;

	public static event CalviNor.MethodInt OnWeaponPointsIncreased;

	public static event CalviNor.MethodInt OnTimeTravelPotionIncreased;

	public static event CalviNor.MethodIntInt OnHeroUpgraded;

	public static event CalviNor.MethodInt OnHeroPurchased;

	public static event CalviNor.MethodInt OnHeroRevived;

	public static event CalviNor.MethodInt OnActiveSkillUpgraded;
	
	public static event CalviNor.MethodInt OnPassiveSkillUpgraded;

	public static event CalviNor.MethodInt OnArtifactUpgraded;

	public static event CalviNor.MethodInt OnArtifactPurchased;

	public static event CalviNor.MethodInt OnArtifactSold;

	public static event CalviNor.MethodInt OnStorePurchased;

	public static event CalviNor.MethodInt OnStageCompleted;

	public static event CalviNor.MethodVoid OnRegionCompleted;

	public static event CalviNor.MethodLong OnGamePrestiged;

    public static event CalviNor.MethodVoid OnFairyPresentCollected;

    public static event CalviNor.MethodInt OnAchievementRewardCollected;

	public static event CalviNor.MethodVoid OnForceUpdate;

	public static event MethodUnlockCustomization OnCustomizationUnlocked;

	public static event CalviNor.MethodInt OnSpecialEventCurrencyIncrease;

	public string FairyEffectDescription
	{
		get
		{
			return this.fairyEffectDescription;
		}
	}

	public string FairyEffectName
	{
		get
		{
			return this.fairyEffectName;
		}
	}

	public static bool HoldTapInput { get; set; }

	public static bool IsCheater
	{
		get
		{
			return GameSave.ObscuredCheatCount > 0 || GameSave.InjectionCount > 0 || GameSave.SpeedHackCount > 0;
		}
	}

	public static void SetGameMode(GameModeType gamemode)
	{
		ActionController.GameMode = gamemode;
	}

	public static void SetOnline(bool isOnline)
	{
		if (ActionController.GameMode == GameModeType.Tournament)
		{
			if (!GameSave.IsOnProgress)
			{
				if (!isOnline)
				{
					ActionController.TournamentOnline = false;
					SceneInstance<MainUIController>.Instance.CheckProgress();
				}
				else
				{
					if (!GameSave.BossPaused)
					{
						GameSave.IsOnProgress = true;
					}
					ActionController.TournamentOnline = true;
					SceneInstance<MainUIController>.Instance.CheckProgress();
				}
			}
			else if (!isOnline)
			{
				GameSave.IsOnProgress = false;
				ActionController.TournamentOnline = false;
				SceneInstance<MainUIController>.Instance.CheckProgress();
			}
			else
			{
				ActionController.TournamentOnline = true;
			}
		}
	}

	private void Awake()
	{
		ActionController.instance = this;
	}

	private void OnEnable()
	{
		InGameTimer.ReactionTimeUpdate += new TimeUpdateVoid(this.GainMainCurrencyFromCache);
		InGameTimer.TimeLowUpdateEvent += new TimeUpdateVoid(this.TimeLowUpdateEvent);
		InGameTimer.TimeUpdateEvent += new TimeUpdateVoid(this.TimeUpdateEvent);
	}

	private void TimeUpdateEvent()
	{
	}

	private void TimeLowUpdateEvent()
	{
	}

	public void CollectRemoteCredits()
	{
		if (PluginWrapper.Instance.CachedRemoteCredits != null && PluginWrapper.Instance.CachedRemoteCredits.RemoteCreditList.Count > 0)
		{
			foreach (RemoteCredit current in PluginWrapper.Instance.CachedRemoteCredits.RemoteCreditList)
			{
				this.GainConsolePoints(current.Quantity, current.ProductType, current.Message);
			}
			PluginWrapper.Instance.CachedRemoteCredits.RemoteCreditList.Clear();
			GameSave.CachedRemoteCredits = string.Empty;
		}
	}

	private void OnDisable()
	{
		InGameTimer.ReactionTimeUpdate -= new TimeUpdateVoid(this.GainMainCurrencyFromCache);
		InGameTimer.TimeLowUpdateEvent -= new TimeUpdateVoid(this.TimeLowUpdateEvent);
		InGameTimer.TimeUpdateEvent -= new TimeUpdateVoid(this.TimeUpdateEvent);
	}

	private void Start()
	{
		Application.targetFrameRate = 60;
		GameAnalyticsManager.Instance.LogDesignEvent("Loading:LoadTime", Time.realtimeSinceStartup - Time.timeSinceLevelLoad);
		GameAnalyticsManager.Instance.LogDesignEvent("Loading:LoadComplete", -1f);
		GameSave.SetHeroSkinUnlock(0, 0);
		this.GenerateMonster(false);
		if (GameSave.CachedRelics > 0L)
		{
			ActiveEffectController.Instance.KeyRain(GameSave.CachedRelics);
			GameSave.CachedRelics = 0L;
		}
		BundleController.Instance.Initialize();
		BRIDATECController.Instance.Initialize();
		Singleton<SoundManager>.Instance.GameStart();
		if (SceneInstance<ParseController>.Instance.IsCurrentUserAvailable && GameAgent.Instance.isLogined())
		{
			Debug.Log("Restoring Purchases");
			IAPController.Instance.RestorePurchases();
		}
	}

	public void RefreshCurrency()
	{
		this.GainMainCurrency(0.0);
		this.GainPremiumCurrency(0L);
		this.GainRelics(0L);
	}

	public void TapAttack(AttackType type, bool attackEffect = true)
	{
		if (ActionController.OnTap != null)
		{
			ActionController.OnTap();
		}
		if (attackEffect)
		{
			SceneInstance<MainUIController>.Instance.PlayClickEffect(type);
		}
		this.AttackedMonster(DataCenter.Instance.TapAttackEnemy(ref type, -1), type);
	}

	public void ShadowCloneAttack(float multiplier)
	{
		this.AttackedMonster(DataCenter.Instance.ShadowCloneAttack(multiplier), AttackType.ActiveSkill);
	}

    public void HeroUniqueAttack(int heroId)
    {
        SceneInstance<CameraShaker>.Instance.Shake(CameraShaker.IntensityLevel.High);
        if (heroId <= GameSetting.NormalHeroCount)
        {
            this.AttackedMonster(DataCenter.Instance.HeroUniqueAttackEnemy(heroId), AttackType.Heroes);
        }
        else
        {
            AttackType type = AttackType.Normal;
            this.AttackedMonster(DataCenter.Instance.TapAttackEnemy(ref type, -1), type);
        }
    }

	public void HeroAttack(int id, float frequency)
	{
		if (id <= GameSetting.NormalHeroCount)
		{
			this.AttackedMonster(DataCenter.Instance.HeroAttackEnemy(id, frequency), AttackType.Heroes);
		}
		else
		{
			AttackType type = AttackType.Special;
			this.AttackedMonster(DataCenter.Instance.TapAttackEnemy(ref type, id), type);
			SceneInstance<MainUIController>.Instance.PlayClickEffect(SceneInstance<InGameCoordinate>.Instance.BattleCenter + Vector3.up, AttackType.Normal);
		}
        if (physicalHero.Contains(id))
        {
            SceneInstance<MainUIController>.Instance.PlayRandomSound(2, "HeroAttackPhysical");
        }
        else if (magicHero.Contains(id))
        {
            SceneInstance<MainUIController>.Instance.PlayRandomSound(2, "HeroAttackMagic");
        }
    }

	public void HeavenlyStrike(float multiplier)
	{
		this.AttackedMonster(DataCenter.Instance.HeavenlyStrike(multiplier), AttackType.ActiveSkill);
	}

	public void InstantlyKillMonster()
	{
		this.AttackedMonster(DataCenter.Instance.InstantlyKillMonster(), AttackType.ActiveSkill);
	}

	private void AttackedMonster(bool isKilled, AttackType type)
	{
		if (ActionController.OnAttacked != null)
		{
			ActionController.OnAttacked(type);
		}
		if (isKilled)
		{
			EnemyType currentType = DataCenter.Instance.CurrentEnemy.Type;
			if (ActionController.OnMonsterBeKilled != null)
			{
				ActionController.OnMonsterBeKilled(currentType);
			}
			if (ActionController.OnMonsterBeKilledMethodEnemy != null)
			{
				ActionController.OnMonsterBeKilledMethodEnemy(DataCenter.Instance.CurrentEnemy);
			}
			bool isRegionCompleted = false;
			if (currentType == EnemyType.Monster)
			{
				int currentRound = DataCenter.Instance.CurrentStage.CurrentRound;
				isRegionCompleted = DataCenter.Instance.CurrentStage.NextRound();
				if (ActionController.OnStageCompleted != null)
				{
					ActionController.OnStageCompleted(currentRound);
				}
			}
			GameSave.EnemyIndex = DataCenter.Instance.CurrentStage.CurrentIndexOfEnemy;
			if (isRegionCompleted)
			{
				SceneInstance<TransitionHandler>.Instance.StartStageTransitionFadeIn(false, new CalviNor.MethodVoid(this.NextStage));
				if (ActionController.OnRegionCompleted != null)
				{
					ActionController.OnRegionCompleted();
				}
			}
			else
			{
				if (this.isWaitingForNextMonster)
				{
					Debug.Log("Error at kill monster cause duplicate monster.");
					base.StopCoroutine(this.nextMonsterRoutine);
				}
				this.nextMonsterRoutine = this.NextMonster(0.33f);
				this.isWaitingForNextMonster = true;
				base.StartCoroutine(this.nextMonsterRoutine);
			}
		}
	}

	private IEnumerator NextMonster(float time)
	{
		yield return new WaitForSeconds(time);
		this.GenerateMonster(false);
		this.isWaitingForNextMonster = false;
		yield break;
	}

	private void NextStage()
	{
		DataCenter.Instance.CurrentStage.Preload();
		SceneInstance<GameController>.Instance.SetStage(DataCenter.Instance.CurrentStage.BackgroundIndex);
		this.GenerateMonster(false);
		SceneInstance<TransitionHandler>.Instance.StartStageTransitionFadeOut(true, null);
	}

	public void DropRelics(long amount)
	{
		GameSave.RainCachedRelics += amount;
		int coinCount = 10;
		SceneInstance<CoinController>.Instance.DropCoin((int)Math.Min(amount, coinCount), Math.Max(1f, Mathf.Round(amount / coinCount)), CoinController.MonsterGoldDropPosition, Currency.Key, false);
	}

	public void DropGold(double dropGold, int amount, bool isContainSpecial)
	{
		if (dropGold > 0.0)
		{
			dropGold *= (1f + DataCenter.Instance.ActiveGoldDropModifier) * (1f + DataCenter.Instance.DailyBoostGoldDropModifier);
			SceneInstance<CoinController>.Instance.DropCoin(amount, dropGold / amount, isContainSpecial);
		}
	}

	public void DropEventCurrency()
	{
		if (UnityEngine.Random.Range(0f, 1f) <= GameSetting.EventCurrencyChance)
		{
			EventCurrencyController.Instance.CreateEgg();
		}
	}

	public void GenerateMonster(bool isReplace = false)
	{
		Enemy enemy = DataCenter.Instance.GenerateEnemy(isReplace);
		EnemyType enemyType = enemy.Type;
		SystemExtensions.SafeInvoke(ActionController.OnMonsterGenerated, new object[]
		{
			enemyType
		});
		SystemExtensions.SafeInvoke(ActionController.OnMonsterGeneratedMethodEnemy, new object[]
		{
			enemy
		});
	}

	public void MonsterReadyForFight()
	{
		SystemExtensions.SafeInvoke(ActionController.OnMonsterReadyForFight, new object[0]);
	}

	public void PauseBossChallenge()
	{
		if (DataCenter.Instance.CurrentEnemy.Status == EnemyStatus.Alive)
		{
			DataCenter.Instance.CurrentEnemy.StopBossChallenge();
			this.BackToGeneralChallenge();
			SystemExtensions.SafeInvoke(ActionController.OnLeaveBossBattle, new object[]
			{
				EnemyType.Boss
			});
		}
		SceneInstance<MainUIController>.Instance.CheckProgress();
	}

	public void FailToKillBoss()
	{
		SceneInstance<TransitionHandler>.Instance.PlayBossFailTransition();
		this.PauseBossChallenge();
		DataCenter.Instance.FailToKillBoss();
		SystemExtensions.SafeInvoke(ActionController.OnBossFightFail, new object[0]);
	}

	public void BackToProgress()
	{
		if (this.isWaitingForNextMonster)
		{
			base.StopCoroutine(this.nextMonsterRoutine);
			this.isWaitingForNextMonster = false;
		}
		GameSave.IsOnProgress = true;
		this.GenerateMonster(true);
	}

	public void BackToGeneralChallenge()
	{
		if (this.isWaitingForNextMonster)
		{
			base.StopCoroutine(this.nextMonsterRoutine);
			this.isWaitingForNextMonster = false;
		}
		DataCenter.Instance.QuitBoss();
		this.GenerateMonster(true);
	}

	public void KillRandomHero(float modifier = 0f, float delay = 0f)
	{
		int heroId = this.RandomHeroDie(modifier);
		if (heroId != -1)
		{
			if (delay > 0f)
			{
				base.StartCoroutine(this.WaitForCallback(delegate
				{
					this.ShowRevivePopup(heroId);
				}, delay));
			}
			else
			{
				this.ShowRevivePopup(heroId);
			}
		}
	}

	private IEnumerator WaitForCallback(CalviNor.MethodVoid callback, float delay)
	{
		yield return new WaitForSeconds(delay);
		callback();
		yield break;
	}

	public void ShowRevivePopup(int heroId)
	{
		this.currentHeroId = heroId;
		Hashtable hashtable = new Hashtable();
		hashtable["id"] = heroId;
		hashtable[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab(PopupPrefab.RevivePopup);
		SceneInstance<PopupManager>.Instance.AddPopupToQueueAndShow(hashtable);
	}

	public int RandomHeroDie(float modifier)
	{
		int heroId = DataCenter.Instance.RandomHeroDie(modifier);
		DataCenter.Instance.SetDeadData(heroId);
		SceneInstance<BattleEffect>.Instance.HeroDieEffect(heroId);
		if (heroId != -1)
		{
			DataCenter.Instance.UpdateHeroRelatedData(heroId);
			SystemExtensions.SafeInvoke(ActionController.OnHeroDead, new object[]
			{
				heroId
			});
		}
		return heroId;
	}

	public void ReviveAllHero()
	{
		foreach (Hero current in DataCenter.Instance.HeroDic.Values)
		{
			if (current.IsAvaliable && !current.IsAlive)
			{
				this.ReviveHero(current.Id, 0f);
			}
		}
	}

	public bool InstantRevive
	{
		get
		{
			return this.instantRevive;
		}
		set
		{
			this.instantRevive = value;
		}
	}

	public bool ReviveHero(int heroId, float discount)
	{
		long cost;
		if (DataCenter.Instance.CheckReviveCost(heroId, out cost, discount))
		{
			this.GainPremiumCurrency(-cost);
			DataCenter.Instance.ReviveHero(heroId);
			GameAnalyticsManager.Instance.LogResourceEvent(GAResourceFlowType.Sink, "Gem", cost, "Effect", "ReviveHero");
			return true;
		}
		return false;
	}

	public void HeroRevived(int heroId)
	{
		DataCenter.Instance.UpdateHeroRelatedData(heroId);
		SystemExtensions.SafeInvoke(ActionController.OnHeroRevived, new object[]
		{
			heroId
		});
	}

	public bool UpgradeMainHero(int amount)
	{
		double price;
		if (DataCenter.Instance.CheckMainHeroPrice(amount, out price))
		{
			this.GainMainCurrency(-price);
			DataCenter.Instance.UpgradeMainHero(amount);
			SystemExtensions.SafeInvoke(ActionController.OnHeroUpgraded, new object[]
			{
				0,
				amount
			});
            int i = 21;
            while (i < GameSetting.MaxHeroCount + 1)
			{
				int heroLevel = GameSave.GetHeroLevel(i);
				if (heroLevel == -2)
				{
					DataCenter.Instance.UpdateData(GameProperty.HeroesDamage);
				}
				i++;
			}
			return true;
		}
		return false;
	}

	public bool UpgradeHero(int id, int amount)
	{
		double price;
		if (amount > 0 && DataCenter.Instance.CheckHeroPrice(id, amount, out price))
		{
			bool isUpgrade = GameSave.GetHeroLevel(id) > 0 || GameSave.GetHeroLevel(id) == -2;
			this.GainMainCurrency(-price);
			DataCenter.Instance.UpgradeHero(id, amount);
			DataCenter.Instance.UpdateData(GameProperty.HeroesDamage);
			if (isUpgrade)
			{
				SystemExtensions.SafeInvoke(ActionController.OnHeroUpgraded, new object[]
				{
					id,
					amount
				});
			}
			else
			{
				SystemExtensions.SafeInvoke(ActionController.OnHeroPurchased, new object[]
				{
					id
				});
			}
			return true;
		}
		return false;
	}


	public bool EvolveHero(int id)
	{
		double price;
		if (DataCenter.Instance.CheckHeroEvolvePrice(id, out price))
		{
			this.GainMainCurrency(-price);
			DataCenter.Instance.EvolveHero(id);
			SystemExtensions.SafeInvoke(ActionController.OnHeroUpgraded, new object[]
			{
				id,
				0
			});
			return true;
		}
		return false;
	}

	public bool UpgradeActiveSkill(int id)
	{
		double price;
		if (DataCenter.Instance.CheckActiveSkillPrice(id, out price))
		{
			this.GainMainCurrency(-price);
			DataCenter.Instance.UpgradeActiveSkill(id);
			SystemExtensions.SafeInvoke(ActionController.OnActiveSkillUpgraded, new object[]
			{
				id
			});
			return true;
		}
		return false;
	}

	public bool PurchasePassiveSkill(int heroID,int id,int index)
	{
		double price;
		if (DataCenter.Instance.CheckPassiveSkillPrice(heroID,id, out price))
		{
			this.GainMainCurrency(-price);
			DataCenter.Instance.PurchasePassiveSkill(heroID, id, index);
			ActionController.OnPassiveSkillUpgraded(heroID);
			return true;
		}
		return false;
	}

	public void UseActiveSkill(int id)
	{
		if (ActiveEffectController.Instance.VerifyActiveSkill(id))
		{
			ActiveEffectController.Instance.ExecuteActiveSkill(id);
			DataCenter.Instance.UpdateData(DataCenter.ActiveSkillDataDic[id].AffectedProperty);
			SystemExtensions.SafeInvoke(ActionController.OnActiveSkillUsed, new object[]
			{
				id
			});
			GameAnalyticsManager.Instance.LogDesignEvent("Skills:Used:" + id, -1f);
		}
		else if (PluginWrapper.Instance.CheckVideoAvailability())
		{
			if (ActiveEffectController.Instance.VerifyCoolingDownSkill(id))
			{
				this.activeSkillID = id;
				PluginWrapper.CachedVideoReward = new VideoReward(VideoRewardType.ActiveSkill, id, DataCenter.ActiveSkillDataDic[id].Name);
				PluginWrapper.Instance.ShowVideoAd(VideoRewardType.ActiveSkill);
			}
		}
		else
		{
			Debug.Log("Skill Not Available");
		}
	}

	public void EndActiveSkill(int id)
	{
		DataCenter.Instance.UpdateData(DataCenter.ActiveSkillDataDic[id].AffectedProperty);
	}
	
	public void ExecuteFairyEffect(FairyEffectData data, Vector3 position)
	{
		if (data.Price.Equals("Free"))
		{
			this.GetFairyBonus(data, position);
		}
		else
		{
			this.AskForWatchVideo(data, position);
		}
	}

	private void AskForWatchVideo(FairyEffectData data, Vector3 position)
	{
		string description;
		string effectName;
		Hashtable hashtable = new Hashtable();
		hashtable[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab(PopupPrefab.FairyPopup);
		if (!data.VariableFormat.Equals("na"))
		{
			string arg;
			int id = data.Id;
			if (id != FairyEffectData.CoinRainId)
			{
                arg = (data.Value * ((!data.VariableFormat.Equals("Percentage")) ? 1 : 100)).ToString();

			}
			else
			{
				arg = (DataCenter.Instance.CurrentStage.TotalStageMonsterGold * data.Value).ToDecimalDisplay();
			}
			description = string.Format(Language.Get(data.Description, "Fairy"), arg);
			description = description.Replace(Language.Get("txt_normal_currency_name", "Game"), "<sprite=0> ");
			description = description.Replace(Language.Get("txt_premium_currency_name", "Game"), "<sprite=1> ");
			effectName = string.Format(Language.Get(data.Name, "Fairy"), arg);
			this.fairyEffectDescription = description;
		}
		else
		{
			description = data.Description;
			effectName = data.Name;
		}
		hashtable["Name"] = effectName;
		hashtable["isReward"] = false;
		hashtable[PopupProperty.Description] = description;
		hashtable[PopupProperty.Image] = FairyController.Sprites.GetSpriteByName(data.IconName);
		PluginWrapper.CachedVideoReward = new VideoReward(VideoRewardType.Fairy, data.Id, description);
		hashtable[PopupProperty.ConfirmButton] = new ButtonFormat("txt_watch", delegate
		{
			PluginWrapper.Instance.ShowVideoAd(VideoRewardType.Fairy);
		}, SpriteAlignment.Custom, false);
		SceneInstance<PopupManager>.Instance.AddPopupToQueueAndShow(hashtable);
		GameAnalyticsManager.Instance.LogDesignEvent("Ads:Fairy:Shown", -1f);
	}

	private void GetFairyBonus(FairyEffectData data, Vector3 position)
	{
        ActiveEffectController.Instance.ExecuteFairyEffect(data, position);
        DataCenter.Instance.UpdateData(data.AffectedProperty);
    }

    public void GetSocialReward(int value)
    {
        ActiveEffectController.Instance.GemRain(Mathf.CeilToInt(value));
        GameAnalyticsManager.Instance.LogResourceEvent(GAResourceFlowType.Source, "Gem", Mathf.CeilToInt(value), "Effect", "Fairy");
    }

    public void GetVideoReward(VideoReward data, Vector3 position)
	{
		try
		{
            switch (data.RewardType)
			{
			    case VideoRewardType.Fairy:
				    this.GetFairyBonus(DataCenter.FairyDataDic[data.Id], position);
				    break;
			    case VideoRewardType.Shop:
				    ActiveEffectController.Instance.ExecuteStoreEffect(data.Id, false);
				    break;
			    case VideoRewardType.ActiveSkill:
				    if (ActiveEffectController.Instance.CoolDownTimer.ContainsKey(this.activeSkillID))
				    {
					    Timer timer = null;
					    if (ActiveEffectController.Instance.CoolDownTimer.TryGetValue(this.activeSkillID, out timer))
					    {
						    timer.ReduceCountTime(timer.RemainTime);
					    }
				    }
				    else
				    {
					    Debug.Log(this.activeSkillID + "Skill isn't on cooldown");
				    }
				    break;
			    case VideoRewardType.OfflineGold:
				    SceneInstance<MainUIController>.Instance.CollectOfflineBonus(true);
				    break;
			}
		}
		catch (KeyNotFoundException)
		{
			Debug.Log("KeyNotFoundException: " + data.RewardType.ToString() + data.Id);
			throw new KeyNotFoundException(string.Format("Reward type {0} with id {1} is not found.", data.RewardType.ToString(), data.Id));
		}
	}

	public ArtifactData PurchaseArtifact()
	{
		long price;
		if (DataCenter.Instance.CheckArtifactPrice(out price) && DataCenter.Instance.AvailableArtifactCount > 0)
		{
			this.GainRelics(-price);
			ArtifactData artifactData = DataCenter.Instance.PurchaseArtifact();
			SystemExtensions.SafeInvoke(ActionController.OnArtifactPurchased, new object[]
			{
				artifactData.Id
			});
			return artifactData;
		}
		return null;
	}

	public void SellArtifact(int id)
	{
		long gemCost;
		long amount;
		if (DataCenter.Instance.CheckSellArtifactPrice(id, out gemCost, out amount))
		{
			this.GainPremiumCurrency(-gemCost);
			this.GainRelics(amount);
			DataCenter.Instance.SellArtifact(id);
			SystemExtensions.SafeInvoke(ActionController.OnArtifactSold, new object[]
			{
				id
			});
			GameAnalyticsManager.Instance.LogResourceEvent(GAResourceFlowType.Sink, "Gem", gemCost, "Item", "SellArtifact");
			GameAnalyticsManager.Instance.LogResourceEvent(GAResourceFlowType.Source, "Runes", amount, "Item", "SellArtifact");
		}
	}

	public bool UpgradeArtifact(int id, bool free = false)
	{
		long price = 0L;
		if (free || DataCenter.Instance.CheckArtifactUpgradePrice(id, out price))
		{
			this.GainRelics(-price);
			DataCenter.Instance.UpgradeArtifact(id);
			if (free)
			{
				GameSave.FreeUpgradeTime = -1;
				ArtifactTableView.IsFreeUpgrade = false;
			}
			SystemExtensions.SafeInvoke(ActionController.OnArtifactUpgraded, new object[]
			{
				id
			});
			return true;
		}
		return false;
	}

	public bool CheckIsPackageIAP(int id)
	{
		ShopItemData shopItemData;
		return DataCenter.ShopItemDic.TryGetValue(id, out shopItemData) && shopItemData.CurrencyType == ShopCurrency.Real;
	}

	public bool PurchasePackage(int id)
	{
		ShopItemData shopItemData;
		if (DataCenter.ShopItemDic.TryGetValue(id, out shopItemData))
		{
			switch (shopItemData.CurrencyType)
			{

			case ShopCurrency.Gem:
				int amount;
				if (DataCenter.Instance.CheckShopItemPrice(id, out amount))
				{
					this.GainPremiumCurrency(-amount);
					this.OnPurchasePackageSuccess(id, false);
					GameAnalyticsManager.Instance.LogResourceEvent(GAResourceFlowType.Sink, "Gem", (float)amount, "Item", "Store_" + id);
				}
				return true;
			case ShopCurrency.Real:
				if (!PluginWrapper.Instance.IsNetworkAvailable)
				{
					return false;
				}
				if (!IAPController.Instance.IsInitialized)
				{
					SceneInstance<PopupManager>.Instance.ShowAdvanceLoadingPopup(new ConditionResult(delegate
					{
						return IAPController.Instance.IsInitialized;
					}), 20f);
					IAPController.Instance.Initialize(true);
					return false;
				}
				string transitionId = string.Empty;
				if (id == 11 && GameSave.GetPurchaseRecord(26) <= 0)
				{
					return false;
				}
				if (PluginWrapper.Instance.HolidayActive)
				{
					transitionId = DataCenter.ShopItemDic[id].PromotionId;
					if (string.IsNullOrEmpty(transitionId))
					{
						transitionId = DataCenter.ShopItemDic[id].ProductId;
						PluginWrapper.Instance.PurchaseProduct(id, DataCenter.ShopItemDic[id].ProductId);
					}
					else
					{
						transitionId = DataCenter.ShopItemDic[id].PromotionId;
						PluginWrapper.Instance.PurchaseProduct(id, DataCenter.ShopItemDic[id].PromotionId);
					}
				}
				else if ((id >= 23 && id <= 26) || id == 33)
				{
					transitionId = DataCenter.ShopItemDic[id].PromotionId;
					PluginWrapper.Instance.PurchaseProduct(id, DataCenter.ShopItemDic[id].PromotionId);
				}
				else
				{
					transitionId = DataCenter.ShopItemDic[id].ProductId;
					PluginWrapper.Instance.PurchaseProduct(id, DataCenter.ShopItemDic[id].ProductId);
				}
					break;
			case ShopCurrency.Video:
				PluginWrapper.CachedVideoReward = new VideoReward(VideoRewardType.Shop, shopItemData.Id, shopItemData.Name);
				PluginWrapper.Instance.ShowVideoAd(VideoRewardType.Shop);
				break;
			}
		}
		return false;
	}

	public void OnPurchasePackageSuccess(int id, bool isRestore = false)
	{
		ActiveEffectController.Instance.ExecuteStoreEffect(id, isRestore);
		if (!isRestore)
		{
			ShopItemData shopItemData;
			StoreBonus storeBonus;
			if (DataCenter.ShopItemDic.TryGetValue(id, out shopItemData) && PluginWrapper.Instance.IAPPromotion.TryGetValue(shopItemData.ProductId, out storeBonus))
			{
				this.GainCurrency(storeBonus.BonusCurrency, storeBonus.Credits);
			}
		}
		SystemExtensions.SafeInvoke(ActionController.OnStorePurchased, new object[]
		{
			id
		});
		ShopItemData shopItemData2 = DataCenter.ShopItemDic[id];
		if (SceneInstance<ParseController>.Instance.IsCurrentUserAvailable && GameSave.AutoSaveEnabled && !isRestore && shopItemData2.CurrencyType == ShopCurrency.Real)
		{
			Singleton<PGCloudSavedGameManager>.Instance.UploadToCloud();
		}
	}

	public void ShowConsoleRewardPopup(int id, string productName, string message)
	{
		Hashtable hashtable = new Hashtable();
		hashtable[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab(PopupPrefab.SimplePopup);
		hashtable[PopupProperty.Title] = "txt_reward";
		hashtable[PopupProperty.Description] = string.Format(Language.Get("txt_reward_from", "Game"), id, productName) + "\n" + message;
		hashtable[PopupProperty.ConfirmButton] = new ButtonFormat("txt_ok", null, SpriteAlignment.BottomCenter, false, new Vector3(0f, 100f, 0f));
		SceneInstance<PopupManager>.Instance.AddPopupToQueueAndShow(hashtable);
	}

	private void GainConsolePoints(int credit, string productName, string message)
	{
		Debug.Log("Console Product: " + productName + " : " + credit);
		Dictionary<string, CustomizationContentData> customizationContentDic = DataCenter.CustomizationContentDic;
		string product;
		if ((product = productName) != null)
		{
			if (product == "Gems")
			{
				this.GainPremiumCurrency(credit);
				this.ShowConsoleRewardPopup(credit, productName, message);
				GameAnalyticsManager.Instance.LogResourceEvent(GAResourceFlowType.Source, "Gem", credit, "Effect", "Console");
				return;
			}
			if (product == "DEBUG_STAGE")
			{
				int round = Math.Max(1, Math.Min(GameSetting.MaxStage, credit));
				GameSave.TotalRound = round;
				Application.Quit();
				return;
			}
			if (product == "DEBUG_GOLD")
			{
				try
				{
                    double gold = 1.7 * Math.Pow(10.0, credit);
					if (gold > 0.0)
					{
						this.GainMainCurrency(gold);
					}
					return;
				}
				catch (Exception ex)
				{
					Debug.Log("DEBUG_GOLD: " + ex.Message);
					return;
				}
			}
			if (product == "DEBUG_KEY")
			{
				this.GainRelics(credit);
				this.ShowConsoleRewardPopup(credit, "Key", message);
				GameAnalyticsManager.Instance.LogResourceEvent(GAResourceFlowType.Source, "Runes", credit, "Effect", "Console");
				return;
			}
			if (product == "DEBUG_TP")
			{
				this.GainTournamentPoints(credit);
				this.ShowConsoleRewardPopup(credit, "Medal(s)", message);
				return;
			}
			if (product == "DEBUG_WP")
			{
				this.GainWeaponPoints(credit);
				this.ShowConsoleRewardPopup(credit, "Weapon Upgrade(s)", message);
				return;
			}
			if (product == "DEBUG_TTP")
			{
				this.GainTimeTravelPotion(credit);
				this.ShowConsoleRewardPopup(credit, "Time Travel Potion", message);
				return;
			}
			if (product == "Customization")
			{
				using (Dictionary<string, CustomizationContentData>.Enumerator enumerator = customizationContentDic.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						KeyValuePair<string, CustomizationContentData> current = enumerator.Current;
						if (current.Value.SaveCode == credit)
						{
							this.UnlockCustomizationFree(current.Value);
							this.ShowConsoleRewardPopup(1, current.Value.Name, message);
						}
					}
					return;
				}
			}
			if (product == "Customization_Set")
			{
				string name = "default";
				using (Dictionary<string, CustomizationContentData>.Enumerator enumerator = customizationContentDic.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						KeyValuePair<string, CustomizationContentData> current = enumerator.Current;
						if (current.Value.SetID == credit)
						{
							this.UnlockCustomizationFree(current.Value);
							name = current.Value.Name;
						}
					}
				}
				this.ShowConsoleRewardPopup(1, name + " set", message);
				return;
			}
		}
		Debug.Log("Should not be giving anything other than Gems");
	}

	public void CollectTournamentReward()
	{
		if (GameSave.CachedGemReward > 0L)
		{
			this.GainPremiumCurrency(GameSave.CachedGemReward);
			GameSave.CachedGemReward = 0L;
		}
		if (GameSave.CachedKeyReward > 0L)
		{
			this.GainRelics(GameSave.CachedKeyReward);
			GameSave.CachedKeyReward = 0L;
		}
		if (GameSave.CachedWeaponPointReward > 0)
		{
			this.GainWeaponPoints(GameSave.CachedWeaponPointReward);
			GameSave.CachedWeaponPointReward = 0;
		}
		if (GameSave.CachedTimeTravelPotionReward > 0)
		{
			this.GainTimeTravelPotion(GameSave.CachedTimeTravelPotionReward);
			GameSave.CachedTimeTravelPotionReward = 0;
		}
		if (GameSave.CachedTournamentPointReward > 0L)
		{
			this.GainTournamentPoints(GameSave.CachedTournamentPointReward);
			GameSave.CachedTournamentPointReward = 0L;
		}
	}

	public void ClaimBingoReward(int id)
	{
	}

	public void GainSpecialCurrency(string curreny, int amount)
	{
		GameSave.BingoPoint += Mathf.Max(0, amount);
		if (ActionController.OnSpecialEventCurrencyIncrease != null)
		{
			SystemExtensions.SafeInvoke(ActionController.OnSpecialEventCurrencyIncrease, new object[]
			{
				amount
			});
		}
	}

	public void GainRainPremiumCurrency(long amount)
	{
		if (GameSave.RainCachedPremiumCurrency > 0L)
		{
			GameSave.RainCachedPremiumCurrency = Math.Max(GameSave.RainCachedPremiumCurrency - amount, 0L);
		}
		this.GainPremiumCurrency(amount);
	}

	public void GainPremiumCurrency(long amount)
	{
		DataCenter.Instance.GainPremiumCurrency(amount);
		SystemExtensions.SafeInvoke(ActionController.OnPremiumCurrencyIncreased, new object[]
		{
			amount
		});
	}

	public void GainRainRelics(long amount)
	{
		if (GameSave.RainCachedRelics > 0L)
		{
			GameSave.RainCachedRelics = Math.Max(GameSave.RainCachedRelics - amount, 0L);
		}
		this.GainRelics(amount);
	}

	public void GainRelics(long amount)
	{
		DataCenter.Instance.GainRelics(amount);
		SystemExtensions.SafeInvoke(ActionController.OnRelicsIncreased, new object[]
		{
			amount
		});
	}

	public void GainMainCurrency(double amount)
	{
		if (amount > 0.0)
		{
			this.cachedCurrencyIncrease += amount;
		}
		else
		{
			this.GainMainCurrencyImmediate(amount);
		}
	}

	private void GainMainCurrencyFromCache()
	{
		if (this.cachedCurrencyIncrease > 0.0)
		{
			this.GainMainCurrencyImmediate(this.cachedCurrencyIncrease);
			this.cachedCurrencyIncrease = 0.0;
		}
	}

	private void GainMainCurrencyImmediate(double amount)
	{
		DataCenter.Instance.GainMainCurrency(amount);
		SystemExtensions.SafeInvoke(ActionController.OnMainCurrencyIncreased, new object[]
		{
			amount
		});
		Singleton<SoundManager>.Instance.Play("Coin", false);
	}

	public void GainTournamentPoints(long amount)
	{
		DataCenter.Instance.GainTournamentPoint(amount);
		SystemExtensions.SafeInvoke(ActionController.OnTournamentPointsIncreased, new object[]
		{
			amount
		});
	}

	public void GainWeaponPoints(int amount)
	{
		DataCenter.Instance.GainWeaponPoint(amount);
		SystemExtensions.SafeInvoke(ActionController.OnWeaponPointsIncreased, new object[]
		{
			amount
		});
	}

	public void GainTimeTravelPotion(int amount)
	{
		DataCenter.Instance.GainTimeTravelPotion(amount);
		SystemExtensions.SafeInvoke(ActionController.OnTimeTravelPotionIncreased, new object[]
		{
			amount
		});
	}

	public void CollectAchievementReward(int id)
	{
		int achievementLevel = GameSave.GetAchievementLevel(id);
		int achievementRewardLevel = GameSave.GetAchievementRewardLevel(id);
		if (achievementLevel > 0 && achievementRewardLevel < achievementLevel)
		{
			int gemReward = GameSetting.AchievementRewardList[achievementRewardLevel];
			GameSave.SetAchievementRewardLevel(id, achievementRewardLevel + 1);
			this.GainPremiumCurrency(gemReward);
			SystemExtensions.SafeInvoke(ActionController.OnAchievementRewardCollected, new object[]
			{
				id
			});
			GameAnalyticsManager.Instance.LogResourceEvent(GAResourceFlowType.Source, "Gem", gemReward, "Achievement", "Achievement_" + id + "_" + achievementLevel);
		}
	}

	public void CollectFairyPresent()
	{
		SystemExtensions.SafeInvoke(ActionController.OnFairyPresentCollected, new object[0]);
	}

	public void CollectOfflineBonus(Vector3 position, bool doubleAmount = false)
	{
		if (GameSave.OfflineBonus > 0.0)
		{
			int amount = 20;
			if (doubleAmount)
			{
				SceneInstance<CoinController>.Instance.OfflineClaimCoinExplsion(amount, Math.Round(GameSave.OfflineBonus * 2.0, 0) / amount, position);
			}
			else
			{
				SceneInstance<CoinController>.Instance.OfflineClaimCoinExplsion(amount, Math.Round(GameSave.OfflineBonus, 0) / amount, position);
			}
			Singleton<SoundManager>.Instance.Play("OfflineCollect", false);
			GameSave.OfflineBonus = 0.0;
		}
	}

	public void OfflineRevive(int duration)
	{
		DataCenter.Instance.OfflineRevive(duration);
	}

	public void ShowPrestige()
	{
		long heroLevelBonus;
		long stageCompletionBonus;
		long fullTeamBonus;
		long potionBonus;
		long prestigeBonus = DataCenter.Instance.GetPrestigeBonus(out heroLevelBonus, out stageCompletionBonus, out fullTeamBonus, out potionBonus, true);
		Hashtable hashtable = new Hashtable();
		hashtable[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab(PopupPrefab.PrestigePopup);
		hashtable["data0"] = heroLevelBonus.ToDecimalDisplay();
		hashtable["data1"] = stageCompletionBonus.ToDecimalDisplay();
		hashtable["data2"] = fullTeamBonus.ToDecimalDisplay();
		hashtable["data3"] = potionBonus.ToDecimalDisplay();
		hashtable["data4"] = prestigeBonus.ToDecimalDisplay();
		SceneInstance<PopupManager>.Instance.AddPopupToQueueAndShow(hashtable);
	}

	public void PrestigeBundlePopup()
	{
		if (GameSave.GetPurchaseRecord(26) > 0)
		{
			this.Prestige();
		}
		else
		{
			SceneInstance<MainUIController>.Instance.BundleId = 26;
			SceneInstance<MainUIController>.Instance.ShowBundlePopup();
		}
	}

	public void Prestige()
	{
		long prestigeBonus = DataCenter.Instance.GetPrestigeBonus(true);
		if (prestigeBonus > 0L)
		{
			GameSave.IsTimeTravelling = true;
			if (SceneInstance<ParseController>.Instance.IsCurrentUserAvailable)
			{
				this.isRequestEnd = false;
				SceneInstance<PopupManager>.Instance.ShowAdvanceLoadingPopup(new ConditionResult(delegate
				{
					return this.isRequestEnd;
				}), 10f);
				Singleton<PGCloudSavedGameManager>.Instance.UploadToCloud();
				PGCloudSavedGameManager.SaveGameDataDidSuccessEvent += new PGCloudSavedGameManager.msgCallback(this.InitiatePrestige);
				PGCloudSavedGameManager.SaveGameDataDidFailEvent += new PGCloudSavedGameManager.msgCallback(this.InitiatePrestige);
			}
			else
			{
				this.ExecutePrestige();
			}
		}
	}

	private void InitiatePrestige(string msg)
	{
		Dispatcher.Instance.Enqueue(delegate
		{
			this.ExecutePrestige();
		});
	}

	private void ExecutePrestige()
	{
		PGCloudSavedGameManager.SaveGameDataDidSuccessEvent -= new PGCloudSavedGameManager.msgCallback(this.InitiatePrestige);
		PGCloudSavedGameManager.SaveGameDataDidFailEvent -= new PGCloudSavedGameManager.msgCallback(this.InitiatePrestige);
		this.isRequestEnd = true;
		long prestigeBonus = DataCenter.Instance.GetPrestigeBonus(true);
		if (prestigeBonus > 0L)
		{
			GameSave.CachedRelics = prestigeBonus;
			GameSave.PrestigeTimes++;
			PluginWrapper.Instance.LogPrestigeGameAnalytics();
			if (DataCenter.Instance.TimeTravelPotion > 0)
			{
				SceneInstance<ActionController>.Instance.GainTimeTravelPotion(-1);
			}
			SystemExtensions.SafeInvoke(ActionController.OnGamePrestiged, new object[]
			{
				prestigeBonus
			});
			GameSave.Save();
			BundleController.Instance.AddEvent(25);
			PluginWrapper.PrestigeClicked = false;
			UnityEngine.SceneManagement.SceneManager.LoadScene("PrestigeScene");
		}
	}

	public bool CheckCustomizationPrice(CustomizationContentData data)
	{
		return DataCenter.Instance.CheckEnoughCurrency(data.PriceCurrency, data.Cost);
	}

	public bool UnlockCustomization(CustomizationContentData data)
	{
		if (this.CheckCustomizationPrice(data))
		{
			this.GainCurrency(data.PriceCurrency, -data.Cost);
			DataCenter.Instance.PurchaseCustomizationPart(data);
			DataCenter.Instance.VellafenCustomization[data.SaveCode] = true;
			SystemExtensions.SafeInvoke(ActionController.OnCustomizationUnlocked, new object[]
			{
				data
			});
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("Unlocked_Customization_ID: ", data.SaveCode.ToString());
			dictionary.Add("Highest_Stage: ", PluginWrapper.Instance.FlurryParamRounding(GameSave.HighestRound, 100));
			dictionary.Add("Limited_Time: ", data.LimitedTime.ToString());
			dictionary.Add("Gifted_Free: ", "false");
			PluginWrapper.Instance.LogFlurryEvent("Customization", dictionary);
			Debug.Log("Unlocked_Customization_ID: " + data.SaveCode.ToString());
			return true;
		}
		return false;
	}

	public bool UnlockCustomizationFree(CustomizationContentData data)
	{
		DataCenter.Instance.PurchaseCustomizationPart(data);
		DataCenter.Instance.VellafenCustomization[data.SaveCode] = true;
		SystemExtensions.SafeInvoke(ActionController.OnCustomizationUnlocked, new object[]
		{
			data
		});
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("Unlocked_Customization_ID: ", data.SaveCode.ToString());
		dictionary.Add("Highest_Stage: ", PluginWrapper.Instance.FlurryParamRounding(GameSave.HighestRound, 100));
		dictionary.Add("Limited_Time: ", data.LimitedTime.ToString());
		dictionary.Add("Gifted_Free: ", "true");
		PluginWrapper.Instance.LogFlurryEvent("Customization", dictionary);
		Debug.Log("Unlocked_Customization_ID: " + data.SaveCode.ToString());
		return true;
	}

	public void GainCurrency(Currency type, long amount)
	{
		switch (type)
		{

		case Currency.Coin:
			this.GainMainCurrency(amount);
			break;
		case Currency.Gem:
			this.GainPremiumCurrency(amount);
			break;
		case Currency.Key:
			this.GainRelics(amount);
			break;
		case Currency.TournamentPoint:
			this.GainTournamentPoints(amount);
			break;
		default:
			Debug.Log("No such currency!");
			break;
		}
	}

	public void ShowRestoreInfoPopup(bool success)
	{
		string text = string.Empty;
		text = text + Language.Get("txt_purchase_restored", "Game") + ": \n\n";
		List<int> restoreItemListId = PluginWrapper.Instance.RestoreItemListId;
		for (int i = 0; i < restoreItemListId.Count; i++)
		{
			text = text + Language.Get(DataCenter.ShopItemDic[restoreItemListId[i]].Name, "Shop") + "\n";
		}
		Hashtable hashtable = new Hashtable();
		hashtable[PopupProperty.Prefab] = SceneInstance<PopupManager>.Instance.GetPopupPrefab(PopupPrefab.SimplePopup);
		hashtable[PopupProperty.Title] = "txt_restore_purchase";
		if (success)
		{
			hashtable[PopupProperty.Description] = text;
		}
		else
		{
			hashtable[PopupProperty.Description] = "txt_nothing_to_restore";
		}
		hashtable[PopupProperty.ConfirmButton] = new ButtonFormat("txt_ok", null, SpriteAlignment.BottomCenter, false, new Vector3(0f, 100f, 0f));
		SceneInstance<PopupManager>.Instance.ShowPopup(hashtable);
	}

	public void ForceUpdate()
	{
		SystemExtensions.SafeInvoke(ActionController.OnForceUpdate, new object[0]);
	}
}
