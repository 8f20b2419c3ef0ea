/*
 * Fills one day cell of a daily reward list from DataCenter's reward table. SetIndex looks up that
 * day's reward, sets the day label and icon, and formats the quantity according to the reward
 * kind. It also locks the cell when its day comes before the handler's current reward index.
 */
using UnityEngine;
using UnityEngine.UI;
using CalviNor;
using TMPro;

public class DailyRewardCell : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI dayText;

    [SerializeField]
    private TextMeshProUGUI quantityText;

    [SerializeField]
    private Image lockBG;

    [SerializeField]
    private Image rewardIcon;

    [SerializeField]
    private Text status;

    /// <summary>
    /// Day index, -1 until SetIndex is called.
    /// </summary>
    private int index = -1;
    
    public void SetIndex(int index)
    {
        this.index = index;
        DailyRewardData rewardData;
        // An index missing from the reward table leaves every text and image as it was.
        if (!DataCenter.DailyRewardDataDic.TryGetValue(index, out rewardData))
        {
            return;
        }
        int currentIndex = SceneInstance<DailyRewardHandler>.Instance.GetCurrentDailyRewardIndex();
        // Labels are 1-based: index 0 shows day 1 and uses sprite day_1.
        dayText.GetComponent<TMProLocalize>().Set("txt_daily_bonus_reward_day", index + 1);
        rewardIcon.sprite = DailyRewardHandler.Sprites.GetSpriteByName($"day_{index + 1}");

        DailyRewardData dailyReward = DataCenter.DailyRewardDataDic[index];
        if (rewardData.VariableFormat == "Percentage")
        {
            // A percentage value is scaled for display, e.g. 0.25 becomes "25%".
            quantityText.GetComponent<TMProLocalize>().Set(rewardData.ShortDesc, dailyReward.Value[0] * 100f + "%");
        }
        else if (rewardData.DailyRewardEffect == DailyRewardEffectType.Gold)
        {
            // A gold reward is a multiplier of the current stage's total monster gold.
            quantityText.GetComponent<TMProLocalize>().Set(rewardData.ShortDesc, SystemExtensions.ToDecimalDisplay(dailyReward.Value[0] * DataCenter.Instance.CurrentStage.TotalStageMonsterGold));
        }
        else if (rewardData.DailyRewardEffect == DailyRewardEffectType.Bundle)
        {
            // A bundle has four values: [0] and [2] are shown as they are, [1] is multiplied by
            // the prestige bonus and [3] by the stage's monster gold, each after the first on its
            // own line.
            float relics = dailyReward.Value[1] * DataCenter.Instance.GetPrestigeBonus(false);

            double gold = dailyReward.Value[3] * DataCenter.Instance.CurrentStage.TotalStageMonsterGold;
            quantityText.GetComponent<TMProLocalize>().Set(rewardData.ShortDesc, dailyReward.Value[0], "\n" + relics, "\n" + dailyReward.Value[2], "\n" + SystemExtensions.ToDecimalDisplay(gold));
        }
        else
        {
            quantityText.GetComponent<TMProLocalize>().Set(rewardData.ShortDesc, dailyReward.Value[0]);
        }
        int tmpIndex = currentIndex - (SceneInstance<DailyRewardHandler>.Instance.IsDailyRewardReady ? 0 : 1);
        // Cells before the current reward index get the lock background, e.g. current index 3
        // locks cells 0 to 2.
        lockBG.gameObject.SetActive(index < currentIndex);
    }
}
