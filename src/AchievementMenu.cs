using System.Collections.Generic;
using System.Text;
using CalviNor;
using Evmevan;
using TMPro;
using UnityEngine;

/// <summary>
/// The achievement popup (PopupPrefab.AchievementPopup): a row per achievement with its goal,
/// the level reached, the progress towards the next level and, when a reached level's reward is
/// still to be taken, the gems Collect grants for it. It follows completions and collections while
/// open.
/// </summary>
public class AchievementMenu : SimplePopup
{
    [SerializeField]
    protected TextMeshProUGUI achievementList;

    protected void OnEnable()
    {
        AchievementHandler.OnAchievementCompleted += OnAchievementChanged;
        ActionController.OnAchievementRewardCollected += OnAchievementChanged;
    }

    protected override void OnDisable()
    {
        AchievementHandler.OnAchievementCompleted -= OnAchievementChanged;
        ActionController.OnAchievementRewardCollected -= OnAchievementChanged;
        base.OnDisable();
    }

    protected override void InitPopup()
    {
        base.InitPopup();
        UpdateList();
    }

    void OnAchievementChanged(int id)
    {
        UpdateList();
    }

    /// <summary>
    /// The gems the next Collect of this achievement grants, 0 when nothing is to be collected.
    /// </summary>
    public static int PendingReward(int id)
    {
        int rewardLevel = GameSave.GetAchievementRewardLevel(id);
        if (rewardLevel >= GameSave.GetAchievementLevel(id) || rewardLevel >= GameSetting.AchievementRewardList.Length)
        {
            return 0;
        }
        return GameSetting.AchievementRewardList[rewardLevel];
    }

    public void UpdateList()
    {
        StringBuilder rows = new StringBuilder();
        foreach (KeyValuePair<int, AchievementData> pair in DataCenter.AchievementsList)
        {
            AchievementData data = pair.Value;
            int level = GameSave.GetAchievementLevel(pair.Key);
            double goal = data.Condition[Mathf.Min(level, data.Condition.Count - 1)];
            rows.Append(pair.Key + ". " + string.Format(Language.Get(data.Description, "Game"), goal.ToDecimalDisplay()));
            rows.Append("  Lv." + level + "/" + data.Condition.Count);
            string progress = AchievementHandler.Instance != null ? AchievementHandler.Instance.ReportProgress(pair.Key) : string.Empty;
            if (progress.Length > 0)
            {
                rows.Append("  " + progress);
            }
            int reward = PendingReward(pair.Key);
            if (reward > 0)
            {
                rows.Append("  [" + Language.Get("txt_collect_reward", "Game") + " " + reward + "]");
            }
            rows.AppendLine();
        }
        achievementList.text = rows.ToString().TrimEnd();
    }

    /// <summary>
    /// The row's collect button: takes the reward of the next uncollected level.
    /// </summary>
    public void Collect(int id)
    {
        if (PendingReward(id) > 0)
        {
            SceneInstance<ActionController>.Instance.CollectAchievementReward(id);
            Singleton<SoundManager>.Instance.Play("UIButtonClick", false);
            UpdateList();
        }
    }

    public override void Close()
    {
        base.Close();
        if (SceneInstance<PopupManager>.Instance.OnPopupClosed != null)
        {
            SceneInstance<PopupManager>.Instance.OnPopupClosed(typeof(AchievementMenu).ToString());
        }
    }
}
