using System.Collections.Generic;
using UnityEngine.Scripting;

/// <summary>
/// 成就資料
/// </summary>
public class AchievementData
{
    /// <summary>
    /// 成就ID
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// 說明
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Icon名稱
    /// </summary>
    public string IconName { get; set; }

    /// <summary>
    /// 條件
    /// </summary>
    public List<double> Condition { get; set; }

    /// <summary>
    /// iOS ID
    /// </summary>
    public List<string> iOSID { get; set; }

    /// <summary>
    /// Android ID
    /// </summary>
    public List<string> AndroidID { get; set; }
}
