/*
 * On each OnLocalize, applies the current language's font size offset and TMP font to a
 * TextMeshProUGUI.
 */
using TMPro;
using UnityEngine;
using CalviNor;

[DisallowMultipleComponent]
public class TMProFontSetter : FontSetter
{
    public TextMeshProUGUI TextField
    {
        get
        {
            if (textField == null)
            {
                textField = GetComponent<TextMeshProUGUI>();
            }

            return textField;
        }
    }

    [SerializeField]
    protected TextMeshProUGUI textField;

    public override void OnLocalize()
    {
        SetFontSize();
        Localization.SetFont(TextField);
    }

    public override void SetFontSize()
    {
        // A baseFontSize of -1 means not yet captured; the first call records fontSizeMax under
        // auto sizing or fontSize otherwise. Offsets are then always added to that original size
        // instead of stacking, e.g. base 36 with offset -4 gives 32 on every call.
        if (baseFontSize == -1)
        {
            isBestFit = TextField.enableAutoSizing;

            if (isBestFit)
                baseFontSize = TextField.fontSizeMax;
            else
                baseFontSize = TextField.fontSize;
        }

        if (isBestFit)
            TextField.fontSizeMax = baseFontSize + Localization.instance.CurrentFontSizeOffset;
        else
            TextField.fontSize = baseFontSize + Localization.instance.CurrentFontSizeOffset;
    }
}
