using System;
using UnityEngine;

/// <summary>
/// 主動技能Data
/// </summary>
public class ActiveSkillData
{
    /// <summary>
    /// Skill ids, the keys of ActiveSkillConfiguration.
    /// </summary>
    public const int HeavenlyStrike = 1, FrogId = 2, Fanaticism = 3, MagicWeapon = 4, LegendaryFortune = 5,
        Soulstealer = 6, Guardian = 7, TimeHop = 8, MiracleDrawId = 9, EnergizeId = 10;

    /// <summary>
    /// 技能冷卻時間
    /// </summary>
    public float CoolDownDuration { get; set; }

    /// <summary>
    /// 技能威力
    /// </summary>
    public float Power { get; set; }

    /// <summary>
    /// 技能ID
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// 顯示資訊的值
    /// </summary>
    public int DescriptionVariable { get; set; }

    /// <summary>
    /// 名稱
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 說明
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 資訊
    /// </summary>
    public string Info { get; set; }

    /// <summary>
    /// 升級說明
    /// </summary>
    public string UpgradeDescription { get; set; }

    /// <summary>
    /// 初始技能值
    /// </summary>
    public float InitValue { get; set; }

    /// <summary>
    /// 顯示用的數值倍率(GUI用)
    /// </summary>
    public int VariableDisplayMultiplier { get; set; }

    /// <summary>
    /// 初始技能費用
    /// </summary>
    public double InitCost { get; set; }

    /// <summary>
    /// 技能升級費用係數
    /// </summary>
    public float CostModifier { get; set; }

    /// <summary>
    /// 技能效果時間
    /// </summary>
    public float EffectPeroid { get; set; }

    /// <summary>
    /// 技能解鎖等級
    /// </summary>
    public int UnLockLevel { get; set; }

    /// <summary>
    /// 是否為角色特效
    /// </summary>
    public bool IsHeroEffect { get; set; }

    /// <summary>
    /// 特效是否隨著角色轉向
    /// </summary>
    public bool IsFollowRotation { get; set; }

    /// <summary>
    /// 技能特效名稱
    /// </summary>
    public string EffectName { get; set; }

    /// <summary>
    /// 額外技能特效名稱
    /// </summary>
    public string ExtraEffect { get; set; }

    /// <summary>
    /// 特效的所屬容器
    /// </summary>
    public string EffectContainer { get; set; }

    /// <summary>
    /// 技能名稱
    /// </summary>
    public string HeroSkillName { get; set; }

    /// <summary>
    /// 技能Hit時間
    /// </summary>
    public float HitTime { get; set; }

    /// <summary>
    /// 技能Icon名稱
    /// </summary>
    public string IconName { get; set; }

    /// <summary>
    /// MenuIconSprite
    /// </summary>
    public string MenuIcon { get; set; }

    /// <summary>
    /// MiniIconSprite
    /// </summary>
    public string MiniIcon { get; set; }

    /// <summary>
    /// 影響特性
    /// </summary>
    public string AffectedType
    {
        set
        {
            try
            {
                // Write-only setter, used when records are loaded. Matching ignores case. An
                // unknown or null name logs and falls back to RealTime. A numeric string parses
                // even if it is not a defined value.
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
    public GameProperty AffectedProperty { get; private set; }

    /// <summary>
    /// 語音辨識指令
    /// </summary>
    public string SpeechCommand { get; set; }

    /// <summary>
    /// 語音辨識音檔Ref
    /// </summary>
    public string SpeechAudioRef { get; set; }

    /// <summary>
    /// 語音辨識成功後的效果
    /// </summary>
    public string PowerUpIntro { get; set; }

    /// <summary>
    /// 主動技能語音辨識後的特效撥放時間要比指令快
    /// </summary>
    public bool TriggerEffectAfterPowerUpIntro { get; set; }
}
