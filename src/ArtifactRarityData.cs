using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 神器稀有度Data
/// </summary>
public class ArtifactRarityData
{
    /// <summary>
    /// 稀有度碼
    /// </summary>
    public int Rarity { get; set; }

    /// <summary>
    /// 英文顯示
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 神器框SpinUI
    /// </summary>
    public string SpinFrame { get; set; }

    /// <summary>
    /// 神器框ShopUI
    /// </summary>
    public string UIFrame { get; set; }

    /// <summary>
    /// SpinBG特效
    /// </summary>
    public string BgEffect { get; set; }

    /// <summary>
    /// Spin結束後的不重要特效
    /// </summary>
    public string ItemEffect { get; set; }

    /// <summary>
    /// Spin結束後的不重要特效
    /// </summary>
    public string ItemBgEffect { get; set; }

    /// <summary>
    /// Spin結束後的神器UI的閃光特效
    /// </summary>
    public string LightingEffect { get; set; }

    /// <summary>
    /// 購買神器時的Orko特效
    /// </summary>
    public string OrkoEffect { get; set; }

    /// <summary>
    /// 顯示中文
    /// </summary>
    public string Text { get; set; }

    /// <summary>
    /// 顏色陣列
    /// </summary>
    public List<byte> ColorArray
    {
        set
        {
            try
            {
                // Three bytes give an opaque colour and four include alpha. Any other count, or a
                // null list, gives white.
                if (value.Count == 3)
                {
                    RarityColor = new Color32(value[0], value[1], value[2], 255);
                }
                else if (value.Count == 4)
                {
                    RarityColor = new Color32(value[0], value[1], value[2], value[3]);
                }
                else
                {
                    RarityColor = Color.white;
                }
            }
            catch
            {
                RarityColor = Color.white;
            }
        }
    }

    /// <summary>
    /// 稀有度的顏色
    /// </summary>
    public Color32 RarityColor { get; set; }
}
