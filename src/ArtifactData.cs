using Parse;
using CalviNor;
using System;
using UnityEngine;

/// <summary>
/// 神器資料
/// </summary>
public class ArtifactData : ProbabilitySet
{
    /// <summary>
    /// 神器ID
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// 名稱
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 說明
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 數值格式
    /// </summary>
    public string VariableFormat { get; set; }

    /// <summary>
    /// 影響基本數值
    /// </summary>
    public float InitValue { get; set; }

    /// <summary>
    /// 影響特性
    /// </summary>
    public string AffectedType
    {
        set
        {
            try
            {
                // Same rule as the other records: names match without case, and unknown or null
                // names fall back to RealTime.
                AffectedProperty = (GameProperty)Enum.Parse(typeof(GameProperty), value, true);
            }
            catch (ArgumentException)
            {
                Debug.Log(value + "is not member of GameProperty");
                AffectedProperty = GameProperty.RealTime;
            }   
        }
    }

    /// <summary>
    /// 影響特性
    /// </summary>
    public GameProperty AffectedProperty
    {
        // Set only through AffectedType. A record without that field keeps the enum default.
        get;
        private set;
    }

    /// <summary>
    /// 影響ID
    /// </summary>
    public int AffectedId { get; set; }

    /// <summary>
    /// 最大等級
    /// </summary>
    public int MaxLv { get; set; }

    /// <summary>
    /// 出現機率
    /// </summary>
    public float Probability { get; set; }

    /// <summary>
    /// 副作用數值
    /// </summary>
    public float SideEffectValue { get; set; }

    /// <summary>
    /// 副作用修正量
    /// </summary>
    public float SideEffectModifier { get; set; }

    /// <summary>
    /// 費用直線的斜率
    /// </summary>
    public float CostCoX { get; set; }

    /// <summary>
    /// 費用直線的Y軸截距
    /// </summary>
    public float CostCoY { get; set; }

    /// <summary>
    /// 神器圖片名稱
    /// </summary>
    public string IconName { get; set; }

    /// <summary>
    /// 神器圖片名稱
    /// </summary>
    public string SpinIconName { get; set; }

    /// <summary>
    /// 神器背景故事
    /// </summary>
    public string Story { get; set; }

    /// <summary>
    /// 神器稀有度
    /// </summary>
    public int Rarity { get; set; }

    /// <summary>
    /// 購買順序
    /// </summary>
    public int PurchaseOrder { get; set; }
}
