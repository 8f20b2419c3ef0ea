using System;
using CalviNor;
using UnityEngine;

/// <summary>
/// The daily reward strip. One reward can be claimed per server day: it is ready when the
/// server's date (InGameTimer.ServerTime, UTC) is past the date of the last claim. Each claim
/// grants the day's reward and moves to the next day, back to day 1 after the last.
/// </summary>
public class DailyRewardHandler : SceneInstance<DailyRewardHandler>
{
    public event MethodVoid OnDailyRewardAvaliable;
    public event MethodVoid OnDailyRewardClaim;

    private static SpriteReference sprites;

    /// <summary>
    /// The day icons "day_N" and "icon_day_N" (N from 1).
    /// </summary>
    public static SpriteReference Sprites
    {
        get
        {
            if (sprites == null)
            {
                sprites = Resources.Load<SpriteReference>("ImageDic/DailyRewardImage");
            }
            return sprites;
        }
    }

    /// <summary>
    /// True once the server time is known and no reward was claimed on its date.
    /// </summary>
    public bool IsDailyRewardReady
    {
        get
        {
            int serverTime = InGameTimer.ServerTime;
            if (serverTime == -1)
            {
                return false;
            }
            int lastClaim = GameSave.LastDailyRewardCollectTime;
            return lastClaim <= 0 || Tools.UnixTimeStampToDateTime(serverTime).Date > Tools.UnixTimeStampToDateTime(lastClaim).Date;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        InGameTimer.OnServerTimeUpdated += OnServerTimeUpdated;
    }

    void OnDisable()
    {
        InGameTimer.OnServerTimeUpdated -= OnServerTimeUpdated;
    }

    void Start()
    {
        OnServerTimeUpdated(InGameTimer.ServerTime);
    }

    void OnServerTimeUpdated(int serverTime)
    {
        if (IsDailyRewardReady && OnDailyRewardAvaliable != null)
        {
            OnDailyRewardAvaliable();
        }
    }

    /// <summary>
    /// The day to claim next, from 0; after today's claim it is already tomorrow's.
    /// </summary>
    public int GetCurrentDailyRewardIndex()
    {
        int count = DataCenter.DailyRewardDataDic.Count;
        return count == 0 ? 0 : GameSave.DailyRewardIndex % count;
    }

    /// <summary>
    /// Grants today's reward, times multiplier, when it is ready; false when it is not.
    /// </summary>
    public bool ClaimDailyReward(int multiplier = 1)
    {
        DailyRewardData data;
        int index = GetCurrentDailyRewardIndex();
        if (!IsDailyRewardReady || !DataCenter.DailyRewardDataDic.TryGetValue(index, out data))
        {
            return false;
        }
        ActionController action = SceneInstance<ActionController>.Instance;
        double stageGold = DataCenter.Instance.CurrentStage.TotalStageMonsterGold;
        switch (data.DailyRewardEffect)
        {
            case DailyRewardEffectType.Gold:
                action.GainMainCurrency(data.Value[0] * stageGold * multiplier);
                break;
            case DailyRewardEffectType.Bundle:
                action.GainPremiumCurrency((long)data.Value[0] * multiplier);
                action.GainRelics((long)(data.Value[1] * DataCenter.Instance.GetPrestigeBonus(false)) * multiplier);
                action.GainTimeTravelPotion((int)data.Value[2] * multiplier);
                action.GainMainCurrency(data.Value[3] * stageGold * multiplier);
                break;
            default:
                action.GainPremiumCurrency((long)data.Value[0] * multiplier);
                break;
        }
        GameSave.LastDailyRewardCollectTime = InGameTimer.ServerTime;
        GameSave.DailyRewardIndex = (index + 1) % DataCenter.DailyRewardDataDic.Count;
        GameSave.Save();
        if (OnDailyRewardClaim != null)
        {
            OnDailyRewardClaim();
        }
        return true;
    }
}
