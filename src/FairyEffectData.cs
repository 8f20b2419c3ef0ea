using Parse;
using CalviNor;
using UnityEngine;
using UnityEngine.Scripting;

/// <summary>
/// 花精靈技能資料
/// </summary>
public class FairyEffectData : ProbabilitySet
{
    /// <summary>
    /// Effect ids, the keys of FairyEffectConfiguration (5 and 6 have draw rules in DataCenter).
    /// </summary>
    public const int GemDropId = 1, ActiveSkillTimerReduce = 2, ActiveSkillEffectTimerUp = 3, KeyDropId = 4,
        DPSIncreaseId = 5, CoinRainId = 6, FreeGemId = 7, CollectKeyId = 8, RelicsRainId = 9;

    /// <summary>
    /// ID
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// 出現機率
    /// </summary>
    public float Probability { get; set; }

    /// <summary>
    /// 價格
    /// </summary>
    public string Price { get; set; }

    /// <summary>
    /// 說明
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 圖標
    /// </summary>
    public string IconName { get; set; }

    /// <summary>
    /// 名稱
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 數值格式
    /// </summary>
    public string VariableFormat { get; set; }

    /// <summary>
    /// 影響基本數值
    /// </summary>
    public float Value { get; set; }

    /// <summary>
    /// 影響ID
    /// </summary>
    public int ExecuteEffectId { get; set; }

    /// <summary>
    /// 影響特性
    /// </summary>
    public string AffectedType
    {
        set
        {
            try
            {
                // Same fallback as ArtifactData: case is ignored, and unknown or null names give
                // RealTime.
                AffectedProperty = (GameProperty)System.Enum.Parse(typeof(GameProperty), value, true);
            }
            catch (System.ArgumentException)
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
        get;
        private set;
    }
}
