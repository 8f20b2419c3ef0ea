/*
 * Fills a skill info popup from its parameters. Name, description, icon and skill text are set for
 * every skill. Level, duration and cooldown are shown and read for every skill except Midas Touch,
 * which hides them, so its caller need not pass those keys.
 */
using UnityEngine;
using UnityEngine.UI;
using CalviNor;
using TMPro;

public class SkillInfoPopup : SimplePopup
{
    [SerializeField]
    private Text nameText;
    [SerializeField]
    private TextMeshProUGUI lvText;
    [SerializeField]
    private Text descriptionText;
    [SerializeField]
    private Text skillDescText;

    [SerializeField]
    private TextMeshProUGUI duration;
    [SerializeField]
    private TextMeshProUGUI coolDown;

    [SerializeField]
    private Image icon;

    protected override void InitPopup()
    {
        base.InitPopup();

        // "id" must be a boxed int matching a SkillCode value.
        int skillType = (int)parameters["id"];

        nameText.text = parameters["name"].ToString();
        descriptionText.text = parameters["description"].ToString();
        // "icon" must hold a Sprite, or the cast throws.
        icon.sprite = (Sprite)parameters["icon"];
        skillDescText.text = parameters["skillDesc"].ToString();

        if (skillType != (int)SkillCode.MidasTouch)
        {
            SetExtraInfo(true);

            lvText.text = parameters["lv"].ToString();
            duration.text = parameters["duration"].ToString();
            coolDown.text = parameters["coolDown"].ToString();
        }
        else
        {
            SetExtraInfo(false);
        }
    }

    /// <summary>
    /// Shows or hides the level, duration and cooldown fields together.
    /// </summary>
    private void SetExtraInfo(bool isActive)
    {
        lvText.gameObject.SetActive(isActive);
        duration.gameObject.SetActive(isActive);
        coolDown.gameObject.SetActive(isActive);
    }
}
