using UnityEngine;
using TMPro;
using CalviNor;

public class HeroUpgradeButton : MultiButton
{
    protected const int buttonSize = 3;
    [SerializeField]
    protected TextMeshProUGUI[] priceTags;

    protected double[] price = new double[buttonSize];
    protected int[] level = new int[buttonSize];

    public int id { get; set; }
    public int MaxUpgradeLevel { get; set; }

    /// <summary>
    /// Counts usable buttons for steps of 1, 10 and 100 levels, each capped at MaxUpgradeLevel, and
    /// stops at the first one the price check rejects. Example: MaxUpgradeLevel 7 gives steps 1 and
    /// 7, returns 2, and never offers a third button.
    /// </summary>
    protected override int GetActiveButtonCount()
    {
        int i;
        bool isEnd = false;

        for (i = 0; i < buttonSize; ++i)
        {
            level[i] = (int)Mathf.Pow(10, i);

            if (level[i] > MaxUpgradeLevel)
            {
                level[i] = MaxUpgradeLevel;
                isEnd = true;
            }

            if (!DataCenter.Instance.CheckHeroPrice(id, level[i], out price[i]))
            {
                return i;
            }

            if (isEnd)
            {
                // A step past the cap is the cap again, so the next tag gets this level and price.
                if (i + 1 < buttonSize)
                {
                    level[i + 1] = level[i];
                    price[i + 1] = price[i];
                }
                return i + 1;
            }
        }

        return i;
    }

    protected override void UpdateActiveButton(int activeButton)
    {
        for (int i = 1; i < activeButton; ++i)
        {
            buttons[i].SetApparenceActive(true);
        }

        for (int i = Mathf.Max(1, activeButton); i < showingButtonCount; ++i)
        {
            buttons[i].SetApparenceActive(false);
        }

        // Tags start at index 1 and also label the first rejected step (or the step past the cap),
        // whose level and price were already filled in.
        for (int i = 1; i < activeButton + 1 && i < buttons.Length; ++i)
        {
            priceTags[i].text = $"+{level[i]}\n{price[i].ToDecimalDisplay()}";
        }
    }
}
