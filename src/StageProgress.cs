using CalviNor;
using TMPro;
using UnityEngine;

/// <summary>
/// The stage numbers at the top of the battle: the one before, the current one (with the boss
/// mark during a boss fight) and the next.
/// </summary>
public class StageProgress : SceneInstance<StageProgress>
{
    [SerializeField]
    protected TextMeshProUGUI previousStage;
    [SerializeField]
    protected TextMeshProUGUI currentStage;
    [SerializeField]
    protected TextMeshProUGUI nextStage;
    [SerializeField]
    protected GameObject bossMark;

    void Awake()
    {
        instance = this;
    }

    public void UpdateStageIcons(int stage)
    {
        previousStage.gameObject.SetActive(stage > 1);
        previousStage.text = (stage - 1).ToString();
        currentStage.text = stage.ToString();
        nextStage.text = (stage + 1).ToString();
    }

    public void SetStageStatus(bool isBossFight)
    {
        bossMark.SetActive(isBossFight);
    }

    /// <summary>
    /// Moves on to the given stage once the one before is completed.
    /// </summary>
    public void ShiftStage(int stage)
    {
        SetStageStatus(false);
        UpdateStageIcons(stage);
    }
}
