/*
 * Three-tier level-up button for the main hero, where tier i buys 10^i levels. The affordable
 * count stops at the first tier the data center rejects. Price tags from index 1 show the level
 * step and price, up to one tier past the affordable count.
 */
using UnityEngine;
using TMPro;

public class MainHeroUpgradeButton : MultiButton
{
    [SerializeField]
    protected TextMeshProUGUI[] priceTags;

    protected double[] price = new double[3];

    protected override int GetActiveButtonCount()
    {
        int i;
        for (i = 0; i < 3; ++i)
        {
            // For example, affording 1 and 10 levels but not 100 returns 2.
            if (!DataCenter.Instance.CheckMainHeroPrice((int)Mathf.Pow(10, i), out price[i]))
            {
                return i;
            }
        }
        return i;
    }

    protected override void UpdateActiveButton(int activeButton)
    {
        base.UpdateActiveButton(activeButton);

        for (int i = 1; i < activeButton + 1 && i < buttons.Length; ++i)
        {
            priceTags[i].text = "+" + ((int)Mathf.Pow(10, i)).ToString() + "\n" + price[i].ToDecimalDisplay();
        }
    }

    protected override void HideExtraButtons()
    {
        base.HideExtraButtons();
    }
}
