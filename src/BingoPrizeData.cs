using System.Collections.Generic;
using Parse;

/// <summary>
/// Bingo獎勵資料
/// </summary>
public class BingoPrizeData
{
    /// <summary>
    /// 獎勵ID
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// 說明
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 解鎖條件
    /// </summary>
    public string UnlockCondition { get; set; }

    /// <summary>
    /// 解鎖所需數量
    /// </summary>
    public int UnlockAmount { get; set; }

    /// <summary>
    /// 獎勵Flag名稱
    /// </summary>
    public List<string> Prizes { get; set; }

    /// <summary>
    /// 獎勵量
    /// </summary>
    public List<int> PrizesAmount { get; set; }

    /// <summary>
    /// 獎勵圖片
    /// </summary>
    public List<string> PrizeImage { get; set; }

    /// <summary>
    /// 圖片名稱
    /// </summary>
    public string FrameImage { get; set; }

    /// <summary>
    /// 條件法解鎖時需要隱藏目標
    /// </summary>
    public bool HiddenCondition { get; set; }

    /// <summary>
    /// 隨機獎勵的選擇優先級
    /// </summary>
    public int Order { get; set; }

    /// <summary>
    /// 存檔是否來自24小幫手的按鈕
    /// </summary>
    public string CustomizationMark { get; set; }

    /// <summary>
    /// 本地化獎勵資料
    /// </summary>
    public List<string> PrizeLocalization { get; set; }

    /// <summary>
    /// 本地化解鎖條件說明
    /// </summary>
    public string UnlockConditionLocalization { get; set; }
}
