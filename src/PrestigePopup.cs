/*
 * Fills a prestige summary with the time-travel potion count, the caller's values and the unlock
 * condition. The confirm action is allowed only once time travel is unlocked. The scroll handler
 * is enabled after the popup has shown and disabled when it closes. Confirming sets the
 * PluginWrapper prestige flag, closes this popup and opens the prestige bundle popup.
 */
using UnityEngine;
using UnityEngine.UI;
using CalviNor;
using Evmevan;
using TMPro;

public class PrestigePopup : SimplePopup
{
    [SerializeField]
    private TextMeshProUGUI[] dataTexts;
    [SerializeField]
    private Text conditionText;

    [SerializeField]
    private TextMeshProUGUI potionText;
    [SerializeField]
    private ScrollRectHandler scrollRectHandler;

    [SerializeField]
    private ImageSetter buttonImageSetter;

    protected override void InitPopup()
    {
        base.InitPopup();

        if (potionText != null)
        {
            potionText.text = string.Format(Language.Get("txt_time_travel_potion", "Game"),
            GameSetting.PotionIcon + DataCenter.Instance.TimeTravelPotion);
        }

        // Text i reads parameters["data" + i], so the caller must supply one entry per text
        // element. For example, three texts need data0, data1 and data2.
        for (int i = 0; i < dataTexts.Length; i++)
        {
            dataTexts[i].text = GameSetting.KeyUnit + parameters["data" + i].ToString();
        }

        if (conditionText != null)
        {
            conditionText.text = string.Format(Language.Get("txt_prestige_unlock_desc", "Skills"), GameSetting.PrestigeRequirementLevel, Language.Get(DataCenter.HeroDataDic[(int)HeroName.Lisa].Name));
        }

        if (buttonImageSetter != null)
        {
            // The button look follows the same unlock check that Comfirm uses to decide whether a
            // tap does anything.
            buttonImageSetter.SetUIActive(DataCenter.Instance.CheckIsTimeTravelUnlocked());
        }
    }

    public override void PopupDidShow()
    {
        base.PopupDidShow();
        if (scrollRectHandler != null)
        {
            scrollRectHandler.SetEnable(true);
        }
    }

    public override void Close()
    {
        base.Close();
        if (scrollRectHandler != null)
        {
            scrollRectHandler.SetEnable(false);
        }
    }

    public virtual void Comfirm()
    {
        // While time travel is locked, the tap is ignored.
        if (DataCenter.Instance.CheckIsTimeTravelUnlocked())
        {
            PluginWrapper.PrestigeClicked = true;
            Close();
            SceneInstance<ActionController>.Instance.PrestigeBundlePopup();
        }
    }
}
