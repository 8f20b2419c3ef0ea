using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One active-skill button on the battle HUD. A tap uses the skill. While the skill runs the fill
/// shows the effect time left; then the cooldown counts down on the same fill, and when it ends the
/// button is ready again. A skill not learned yet stays locked.
/// </summary>
public class ActiveSkillBox : MonoBehaviour
{
    public enum SkillStatus
    {
        Locked,
        Ready,
        Running,
        CoolingDown,
    }

    [SerializeField]
    private Button button;
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Image timerFill;
    [SerializeField]
    private TextMeshProUGUI timeText;

    private int skillId = -1;
    private SkillStatus status = SkillStatus.Locked;

    public SkillStatus Status { get { return status; } }

    void Awake()
    {
        button.onClick.AddListener(OnClick);
    }

    public void SetSkill(ActiveSkillData data)
    {
        skillId = data.Id;
        icon.sprite = MainHeroTableView.Sprites.GetSpriteByName(data.IconName);
        RefreshLock();
    }

    /// <summary>Locks the button while the skill is unlearned, and readies it once learned.</summary>
    public void RefreshLock()
    {
        bool learned = GameSave.GetActiveSkillLevel(skillId) > 0;
        if (!learned)
            SetStatus(SkillStatus.Locked, 0f, string.Empty);
        else if (status == SkillStatus.Locked)
            ActivateSkill();
    }

    public void OnClick()
    {
        if (status != SkillStatus.Locked && status != SkillStatus.Running)
            SceneInstance<ActionController>.Instance.UseActiveSkill(skillId);
    }

    public void StartSkill()
    {
        SetStatus(SkillStatus.Running, 1f, string.Empty);
    }

    public void OnTimerCounting(float remainTime, float totalTime)
    {
        if (status == SkillStatus.Running)
            SetStatus(SkillStatus.Running, Fill(remainTime, totalTime), Mathf.CeilToInt(remainTime).ToTimeFormat());
    }

    public void StartCoolDown()
    {
        SetStatus(SkillStatus.CoolingDown, 1f, string.Empty);
    }

    public void OnCoolDownCounting(float remainTime, float totalTime)
    {
        if (status == SkillStatus.CoolingDown)
            SetStatus(SkillStatus.CoolingDown, Fill(remainTime, totalTime), Mathf.CeilToInt(remainTime).ToTimeFormat());
    }

    public void ActivateSkill()
    {
        if (GameSave.GetActiveSkillLevel(skillId) > 0)
            SetStatus(SkillStatus.Ready, 0f, string.Empty);
    }

    private static float Fill(float remainTime, float totalTime)
    {
        return totalTime > 0f ? Mathf.Clamp01(remainTime / totalTime) : 0f;
    }

    private void SetStatus(SkillStatus newStatus, float fill, string text)
    {
        status = newStatus;
        // A cooling skill stays pressable: the game then offers a video to clear the wait.
        button.interactable = newStatus == SkillStatus.Ready || newStatus == SkillStatus.CoolingDown;
        timerFill.fillAmount = fill;
        timeText.text = text;
    }
}
