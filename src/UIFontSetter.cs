/*
 * On each OnLocalize, applies the current language's font size offset and font to a legacy UI
 * Text.
 */
using UnityEngine;
using UnityEngine.UI;
using CalviNor;

[DisallowMultipleComponent]
[RequireComponent(typeof(Text))]
public class UIFontSetter : FontSetter
{
    public Text TextField
    {
        get
        {
            if (textField == null)
            {
                textField = GetComponent<Text>();
            }

            return textField;
        }
    }

    [SerializeField]
    protected Text textField;

    public override void OnLocalize()
    {
        SetFontSize();
        Localization.SetFont(TextField);
    }

    public override void SetFontSize()
    {
        // The size is captured once while baseFontSize is -1, so later calls add the offset to the
        // original size instead of stacking.
        if (baseFontSize == -1)
        {
            isBestFit = TextField.resizeTextForBestFit;

            if (isBestFit)
                baseFontSize = TextField.resizeTextMaxSize;
            else
                baseFontSize = TextField.fontSize;
        }

        if (isBestFit)
        {
            TextField.resizeTextMaxSize = (int)baseFontSize + Localization.instance.CurrentFontSizeOffset;
            // Under best fit, fontSize sits midway between the base and the new maximum: base 30
            // with offset 6 gives a maximum of 36 and fontSize 33, with integer division rounding
            // down.
            TextField.fontSize = (((int)baseFontSize) + TextField.resizeTextMaxSize)/2;
        } 
        else
            TextField.fontSize = (int)baseFontSize + Localization.instance.CurrentFontSizeOffset;
    }
}
