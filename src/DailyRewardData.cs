using System;
using Parse;
using CalviNor;
using UnityEngine.Scripting;
using UnityEngine;

/// <summary>
/// 每日獎勵相關設定
/// </summary>
public class DailyRewardData
{
    /// <summary>
    /// 獎勵編號
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// 基礎獎勵值
    /// </summary>
    public float[] Value { get; set; }

    /// <summary>
    /// 簡短說明
    /// </summary>
    public string ShortDesc { get; set; }

    /// <summary>
    /// 說明
    /// </summary>
    public string Desc { get; set; }

    /// <summary>
    /// 數值格式
    /// </summary>
    public string VariableFormat { get; set; }

    /// <summary>
    /// 影響特性
    /// </summary>
    public string AffectedType {
        set
        {
            try
            {
                // Unknown or null names become None, so callers can treat None as no effect.
                DailyRewardEffect = (DailyRewardEffectType)Enum.Parse(typeof(DailyRewardEffectType), value, true);
            }
            catch (ArgumentException)
            {
                Debug.Log(value + "is not member of DailyRewardEffectType");
                DailyRewardEffect = DailyRewardEffectType.None;
            }
        }
    }

    /// <summary>
    /// 影響特性
    /// </summary>
    public DailyRewardEffectType DailyRewardEffect
    {
        // Set only through AffectedType. A record without that field keeps the enum default.
        get;
        private set;
    }
}
