using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evmevan
{
    /// <summary>
    /// Texts of the current language, by sheet ("Game", "Shop", "Master", ...). Each sheet is a
    /// TextAsset at Resources/Localization/&lt;LanguageCode&gt;/&lt;Sheet&gt; of "key = value" lines, read with
    /// ByteReader.ReadDictionary as Localization reads its language files. A sheet the language lacks
    /// falls back to English, and a key found in no sheet comes back as the key itself.
    /// </summary>
    public static class Language
    {
        public const string DefaultSheet = "Game";
        public static readonly string[] Sheets = { "Game", "Master", "Shop", "Skills", "Fairy", "Artifact" };

        private static LanguageCode current = LanguageCode.ENGLISH;
        private static readonly Dictionary<string, Dictionary<string, string>> loadedSheets = new Dictionary<string, Dictionary<string, string>>();

        public static LanguageCode CurrentLanguage()
        {
            return current;
        }

        /// <summary>
        /// Later lookups answer from this language's sheets; sheets are read on first use. The
        /// choice is kept under "M2H_lastLanguage", so a restart keeps it rather than the device's.
        /// </summary>
        public static void SwitchLanguage(LanguageCode code)
        {
            current = code;
            PlayerPrefs.SetString("M2H_lastLanguage", code.ToString());
        }

        /// <summary>
        /// True when the language has texts shipped, at least its default sheet.
        /// </summary>
        public static bool IsLanguageAvailable(SystemLanguage language)
        {
            LanguageCode code;
            return Enum.TryParse(language.ToString(), true, out code) && GetSheet(code, DefaultSheet) != null;
        }

        /// <summary>
        /// Looks in all sheets, the default sheet first.
        /// </summary>
        public static string Get(string key)
        {
            return Find(key);
        }

        /// <summary>
        /// Looks in the named sheet first, then in the others.
        /// </summary>
        public static string Get(string key, string sheet)
        {
            string text;
            if (TryGet(current, sheet, key, out text) || (current != LanguageCode.ENGLISH && TryGet(LanguageCode.ENGLISH, sheet, key, out text)))
            {
                return text;
            }
            return Find(key);
        }

        public static string Find(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            string text;
            foreach (string sheet in Sheets)
            {
                if (TryGet(current, sheet, key, out text) || (current != LanguageCode.ENGLISH && TryGet(LanguageCode.ENGLISH, sheet, key, out text)))
                {
                    return text;
                }
            }
            return key;
        }

        private static bool TryGet(LanguageCode code, string sheet, string key, out string text)
        {
            text = null;
            Dictionary<string, string> texts = GetSheet(code, sheet);
            return key != null && texts != null && texts.TryGetValue(key, out text);
        }

        private static Dictionary<string, string> GetSheet(LanguageCode code, string sheet)
        {
            string path = "Localization/" + code + "/" + sheet;
            Dictionary<string, string> texts;
            if (!loadedSheets.TryGetValue(path, out texts))
            {
                TextAsset asset = Resources.Load(path) as TextAsset;
                texts = asset == null || string.IsNullOrEmpty(asset.text) ? null : new ByteReader(asset).ReadDictionary();
                loadedSheets[path] = texts;
            }
            return texts;
        }
    }
}
