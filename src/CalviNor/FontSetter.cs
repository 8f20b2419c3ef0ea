/*
 * Declares the per-language font data and a base component that re-runs its abstract OnLocalize
 * each time Localization raises LocalizeUpdate and each time the component is enabled.
 */
using UnityEngine;
using CalviNor;
using UnityEngine.Serialization;
using TMPro;
using CalviNor.Extensions.Linq;

namespace CalviNor
{
    [System.Serializable]
    public class LanguageName
    {
        public string language;
        public Evmevan.LanguageCode code;
        public Font font;
        public TMP_FontAsset TMPFont;
        public int fontSizeOffset;
    }
}

public abstract class FontSetter : MonoBehaviour
{
    protected bool isBestFit;
    protected float baseFontSize = -1;

    private void Awake()
    {
        // The handler is added in Awake and removed only in OnDestroy, so a disabled setter still
        // receives language updates.
        Localization.LocalizeUpdate += OnLocalize;
    }

    protected virtual void OnEnable()
    {
        OnLocalize();
    }

    private void OnDestroy()
    {
        Localization.LocalizeUpdate -= OnLocalize;
    }

    public abstract void OnLocalize();
    public abstract void SetFontSize();
}
