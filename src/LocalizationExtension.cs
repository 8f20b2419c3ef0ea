/*
 * Extension methods that bind a Text or TextMeshProUGUI to a localization key. They reuse any
 * Localize component already on the object or add the matching subclass, then call Set, which
 * applies the text at once and keeps it refreshed on language changes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CalviNor;

public static class LocalizationExtension
{
	public static void SetLocalization(this Text text, string key)
    {
		Localize localize = text.GetComponent<Localize>();

        if (!localize)
        {
            localize = text.gameObject.AddComponent<UILocalize>();
        }

        localize.Set(key);
	}

	/// <summary>
	/// The string array is passed to Set as its object[] parameters, so {0} is filled from
	/// parameters[0].
	/// </summary>
	public static void SetLocalization(this Text text, string key, params string[] parameters)
    {
		Localize localize = text.GetComponent<Localize>();

		if (!localize)
        {
			localize = text.gameObject.AddComponent<UILocalize>();
        }

		localize.Set(key, parameters);
	}

	public static void SetLocalization(this TextMeshProUGUI text, string key)
    {
		Localize localize = text.GetComponent<Localize>();

		if (!localize)
        {
			localize = text.gameObject.AddComponent<TMProLocalize>();
        }

		localize.Set(key);
	}

	public static void SetLocalization(this TextMeshProUGUI text, string key, params string[] parameters)
    {
		Localize localize = text.GetComponent<Localize>();

		if (!localize)
        {
			localize = text.gameObject.AddComponent<TMProLocalize>();
        }

		localize.Set(key, parameters);
	}
}
