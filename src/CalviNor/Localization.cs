/*
 * Keeps the shared localization state in statics: the active language name, a table of
 * LanguageName entries keyed by language name, a single-language key/text table and a multi-column
 * CSV table read through a column index. A persistent singleton component fills the language table
 * in Awake and picks a starting language from PlayerPrefs or the system language. Setting the
 * language property saves the name to PlayerPrefs and GameSave, switches Evmevan.Language and
 * raises LocalizeUpdate so subscribed Localize components re-apply their text. Static Get tries
 * the key with a " Mobile" suffix first and then the plain key, and returns the key itself when
 * neither is found. The text and font helpers read from Evmevan.Language.Find and from the
 * per-language font entries instead.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace CalviNor
{
    /// <summary>
    /// Parameterless callback type used by LocalizeUpdate subscribers.
    /// </summary>
    public delegate void UpdateHandler();
    public class Localization : MonoBehaviour
    {
        /// <summary>
        /// Forwards to the static language property, so assigning it has the same saving and event
        /// side effects.
        /// </summary>
        [System.Obsolete("Use Localization.language instead")]
        public string currentLanguage
        {
            get { return language; }
            set { language = value; }
        }

        /// <summary>
        /// Only acts when the value changes. A non-empty name is saved to PlayerPrefs and GameSave,
        /// switches the Evmevan language and raises LocalizeUpdate. An empty or null name clears
        /// the single-language table and deletes the saved key, without raising the event.
        /// </summary>
        public static string language
        {
            get { return mLanguage; }
            set
            {
                // Assigning the name that is already current does nothing, so no event fires and
                // nothing is saved; Reset clears mLanguage first to force a full reapply.
                if (mLanguage != value)
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        mLanguage = value;
                        PlayerPrefs.SetString("Language", mLanguage);
                        GameSave.GameLanguage = mLanguage;
                        // GetLanguageCode may overwrite mLanguage with English when the name is
                        // not in Languages, so the event raised next then runs with English
                        // active.
                        Evmevan.Language.SwitchLanguage((Evmevan.LanguageCode)GetLanguageCode(mLanguage));
                        LocalizeUpdate();
                    }
                    else
                    {
                        // mLanguage keeps its previous value here, so the getter still reports the
                        // old name after clearing.
                        mOldDictionary.Clear();
                        PlayerPrefs.DeleteKey("Language");
                    }
                }
            }
        }

        /// <summary>
        /// Maps a name to its Evmevan code through the table built in Awake; a name missing from
        /// that table falls back to English and also overwrites the stored language, e.g. an
        /// unlisted name returns ENGLISH and PlayerPrefs "Language" becomes "English".
        /// </summary>
        private static int GetLanguageCode(string lang)
        {
            if (Languages.ContainsKey(lang))
            {
                return (int)Languages[lang].code;
            }
            mLanguage = "English";
            PlayerPrefs.SetString("Language", mLanguage);
            GameSave.GameLanguage = mLanguage;
            return (int)Evmevan.LanguageCode.ENGLISH;
        }

        /// <summary>
        /// Emptying mLanguage makes the setter treat a non-empty lang as a change even if it is
        /// already current, so the switch and LocalizeUpdate always run; the two saves afterwards
        /// leave PlayerPrefs and GameSave holding lang as passed, even when GetLanguageCode
        /// replaced it with English. Returns the cached instance without creating one, so the
        /// result can be null.
        /// </summary>
        public static Localization Reset(string lang = "English")
        {
            mLanguage = string.Empty;
            language = lang;
            GameSave.GameLanguage = lang;
            PlayerPrefs.SetString("Language", lang);
            return mInstance;
        }

        /// <summary>
        /// Starts with an empty lambda, so raising the event with no subscribers never hits a null
        /// delegate.
        /// </summary>
        public static event UpdateHandler LocalizeUpdate = () => { };

        /// <summary>
        /// Stays "English" until GetDeviceLocaleAndSwitchLanguage stores the Android locale string,
        /// and keeps its old value if that lookup fails.
        /// </summary>
        private static string locale = "English";
        public static string Locale => locale;

        /// <summary>
        /// This class only ever clears the flag; while it is false, the dictionary getter and Get
        /// reassign the saved language on each call, which does nothing when the name is unchanged.
        /// </summary>
        public static bool localizationHasBeenSet = false;
        /// <summary>
        /// Rebuilt from LanguageNames in Awake; before that it is empty, so lookups by name take
        /// their fallback paths.
        /// </summary>
        private static Dictionary<string, LanguageName> Languages = new Dictionary<string, LanguageName>();
        public Dictionary<string, LanguageName> LanguageList
        {
            get { return Languages; }
        }

        /// <summary>
        /// Key-to-text table for one language, filled by Set and Load; Get and Exists read it while
        /// mLanguageIndex is -1.
        /// </summary>
        private static Dictionary<string, string> mOldDictionary = new Dictionary<string, string>();
        /// <summary>
        /// Key-to-translations table from a CSV; each array holds one entry per language column,
        /// and the "KEY" row holds the column names.
        /// </summary>
        private static Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();

        public static Dictionary<string, string[]> dictionary
        {
            get
            {
                /* We dont actually set language when we call new Localization();*/
                if (!localizationHasBeenSet)
                {
                    Debug.Log("OIIIIIIII");
                    // Reading the table can therefore change the language and raise LocalizeUpdate
                    // as a side effect.
                    language = PlayerPrefs.GetString("Language", "English");
                }
                return mDictionary;
            }
        }

        /// <summary>
        /// Column index into the mDictionary arrays; -1 means no CSV column is chosen and lookups
        /// use mOldDictionary. SelectLanguage resets it before searching, so a failed search leaves
        /// it at -1.
        /// </summary>
        private static int mLanguageIndex = -1;

        private static Localization mInstance;
        public static bool isActive => mInstance != null;
        /// <summary>
        /// Resolves the singleton in order: cached reference, an instance already in the scene, the
        /// "Prefab/Localization" resource, and finally a new bare object; any created object
        /// survives scene loads.
        /// </summary>
        public static Localization instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = FindObjectOfType(typeof(Localization)) as Localization;
                    if (mInstance == null)
                    {
                        GameObject go = Resources.Load("Prefab/Localization") as GameObject;
                        if (go != null) go = Instantiate(go, Vector3.zero, Quaternion.identity);
                        if (go == null)
                        {
                            go = new GameObject("_Localization");
                            mInstance = go.AddComponent<Localization>();
                        }
                        else
                        {
                            mInstance = go.GetComponent<Localization>();
                        }
                        DontDestroyOnLoad(go);
                    }
                }
                return mInstance;
            }
        }

        /// <summary>
        /// Index into pivotOffsetList, persisted in PlayerPrefs with a default of 0.
        /// </summary>
        private static int currentFont
        {
            get => PlayerPrefs.GetInt("LOCALIZATION_FONT", 0);
            set => PlayerPrefs.SetInt("LOCALIZATION_FONT", value);
        }

        [HideInInspector]
        public string startingLanguage = "English";
        public List<LanguageName> LanguageNames;
        public TextAsset[] languages;
        private static string mLanguage;
        public Font[] normalFontList;
        public TMP_FontAsset[] tmpFontList;
        public Vector2[] pivotOffsetList;
        public int[] FontSizeOffsetList;

        /// <summary>
        /// The first instance becomes the singleton, survives scene loads and builds Languages from
        /// LanguageNames; ToDictionary throws if two entries share a language name. Later instances
        /// destroy their whole GameObject.
        /// </summary>
        private void Awake()
        {
            if(mInstance == null)
            {
                mInstance = this;
                DontDestroyOnLoad(this.gameObject);
                /*We set it to a default value, before a value has been set, to fix deleting the PlayerPrefs string in other languages*/
                /*We pass the PlayerPrefs value if the language is compatible,*/

                Languages = LanguageNames.ToDictionary(x => x.language, x => x);

                // Picks a starting language only when neither table holds data yet.
                if (mOldDictionary.Count == 0 && mDictionary.Count == 0)
                {
                    language = GetDefaultLanguage();
                }

                // A second attempt covers a still-empty mLanguage when the first check was skipped
                // because a table was already loaded.
                if (string.IsNullOrEmpty(mLanguage) && LanguageNames != null && LanguageNames.Count > 0)
                {
                    language = GetDefaultLanguage();
                }
            }
            else
            {
                Destroy(this.gameObject);
            }
        }

        /* Returns a lang even if locale is none of the games' langs */
        private static string GetDefaultLanguage()
        {
            // A non-empty "M2H_lastLanguage" only skips the system-language check; the result then
            // still comes from the saved "Language" key.
            string lang = PlayerPrefs.GetString("M2H_lastLanguage", string.Empty);

            if (lang.Equals(string.Empty) && Evmevan.LocalizationSettings.UseDefaultSystemLang)
            {
                if (Evmevan.Language.IsLanguageAvailable(Application.systemLanguage))
                {
                    // Returns the SystemLanguage enum name, e.g. "French"; if Languages has no
                    // entry under that name, GetLanguageCode later falls back to English.
                    return Application.systemLanguage.ToString();
                }
                else if (Application.systemLanguage == SystemLanguage.Chinese)
                {
                    // Plain Chinese is tried as ChineseSimplified and then ChineseTraditional; if
                    // neither is available it falls through to the saved language.
                    if (Evmevan.Language.IsLanguageAvailable(SystemLanguage.ChineseSimplified))
                    {
                        return SystemLanguage.ChineseSimplified.ToString();
                    }
                    else if (Evmevan.Language.IsLanguageAvailable(SystemLanguage.ChineseTraditional))
                    {
                        return SystemLanguage.ChineseTraditional.ToString();
                    }
                }
            }

            return PlayerPrefs.GetString("Language", "English");
        }

        /// <summary>
        /// Reads the Android default locale through java.util.Locale and maps its two-letter prefix
        /// to a language name, e.g. "pt_BR" gives prefix "pt", contains "br", and selects
        /// "BrazilianPortuguese". When the Java call fails, locale keeps its previous value, which
        /// starts as "English" and so maps to English.
        /// </summary>
        private void GetDeviceLocaleAndSwitchLanguage()
        {
            try
            {
                AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale");
                AndroidJavaObject defaultLocale = localeClass.CallStatic<AndroidJavaObject>("getDefault");
                locale = defaultLocale.Call<string>("toString");
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("failed to get locale for android!" + e.Message);
            }

            Debug.Log("locale: " + locale.Substring(0, 2).ToLower());
            switch (locale.Substring(0, 2).ToLower())
            {
                case ("en"):
                    language = "English";
                    break;
                case ("fr"):
                    language = "French";
                    break;
                case ("de"):
                    language = "German";
                    break;
                case ("it"):
                    language = "Italian";
                    break;
                case ("pt"):
                    // Checked on the lowercased locale, so "pt_BR" and "pt_br" both match.
                    if (locale.ToLower().Contains("br"))
                        language = "BrazilianPortuguese";
                    else
                        language = "Portuguese";
                    break;
                case ("ja"):
                    language = "Japanese";
                    break;
                case ("es"):
                    // Both "es_419" and "es_MX" select LatinSpanish; other Spanish locales such as
                    // "es_ES" select Spanish.
                    if (locale.ToLower().Contains("419") || locale.ToLower().Contains("mx"))
                        language = "LatinSpanish";
                    else
                        language = "Spanish";
                    break;
                case ("ko"):
                    language = "Korean";
                    break;
                case ("zh"):
                    // "zh_CN" or any script tag containing "hans" selects Simplified; "zh_TW" or
                    // "zh_HK" selects Traditional.
                    if (locale.ToLower().Contains("hans") || locale.Contains("zh_CN"))
                        language = "SimplifiedChinese";
                    else
                        language = "TraditionalChinese";
                    break;
                case ("tr"):
                    language = "Turkish";
                    break;
                case ("ru"):
                    language = "Russian";
                    break;
            }
            // The setter only saves on a change, so these lines also store the name when the
            // prefix matched no case or the name was already current.
            PlayerPrefs.SetString("Language", language);
            GameSave.GameLanguage = language;
        }

        /// <summary>
        /// Claims the singleton slot when it is empty, for example after the previous instance was
        /// destroyed.
        /// </summary>
        private void OnEnable()
        {
            if (mInstance == null)
            {
               mInstance = this;
            }
        }

        /// <summary>
        /// Only the cached instance clears the shared static tables and index, so a duplicate
        /// removed in Awake keeps the live one's.
        /// </summary>
        private void OnDisable()
        {
            if (mInstance != this)
            {
                return;
            }
            localizationHasBeenSet = false;
            mLanguageIndex = -1;
            mDictionary.Clear();
            mOldDictionary.Clear();
        }

        /// <summary>
        /// Only the cached instance clears the reference, so the instance getter will search for or
        /// create a new one afterwards.
        /// </summary>
        private void OnDestroy()
        {
            if (mInstance == this)
            {
                mInstance = null;
            }
        }

        /// <summary>
        /// The persisted currentFont must be a valid index into pivotOffsetList.
        /// </summary>
        public Vector2 currentFontPivotOffset => pivotOffsetList[currentFont];

        /// <summary>
        /// Falls back to the startingLanguage entry, which must itself be a key in Languages or the
        /// lookup throws.
        /// </summary>
        public int CurrentFontSizeOffset
        {
            get {
                if (Languages.ContainsKey(language))
                {
                    return Languages[language].fontSizeOffset;
                }
                return Languages[startingLanguage].fontSizeOffset;
            }
        }

        /// <summary>
        /// Reads from Evmevan.Language.Find, so this class's own tables do not affect the result.
        /// </summary>
        public static void SetText(string key, ref Text text)
        {
            text.text = Evmevan.Language.Find(key);
        }

        /// <summary>
        /// Fills {0}, {1} and so on from parameters, e.g. "Level {0}" with {3} gives "Level 3"; a
        /// placeholder with no matching parameter throws FormatException.
        /// </summary>
        public static void SetTextWithParameters(string key, ref Text text, object[] parameters)
        {
            string val = Evmevan.Language.Find(key);
            text.text = string.Format(val, parameters);
        }

        /// <summary>
        /// Uses mInstance directly rather than the lazy getter, so an instance must already exist,
        /// and the current language must be a key in Languages.
        /// </summary>
        public static void SetFont(Text text)
        {
            if (mInstance.LanguageNames != null && mInstance.LanguageNames.Count > 0)
            {
                Font normalFont = Languages[language].font;
                text.font = normalFont;
            }
        }

        public static void SetText(string key, ref TMPro.TextMeshProUGUI text)
        {
            text.text = Evmevan.Language.Find(key);
        }

        public static void SetTextWithParameters(string key, ref TMPro.TextMeshProUGUI text, object[] parameters)
        {
            string val = Evmevan.Language.Find(key);
            text.text = string.Format(val, parameters);
        }

        public static void SetFont(TMPro.TextMeshProUGUI text)
        {
            if (mInstance.LanguageNames != null && mInstance.LanguageNames.Count > 0)
            {
                TMP_FontAsset tmpFont = Languages[language].TMPFont;
                if(tmpFont != text.font)
                    text.font = tmpFont;
            }
        }

        /// <summary>
        /// Parses the TextAsset at languageIndex on every call with no caching; a missing key
        /// returns the key itself, e.g. "Play" absent yields "Play".
        /// </summary>
        public string Get(string key, int languageIndex)
        {
            TextAsset asset = languages[languageIndex];

            ByteReader reader = new ByteReader(asset);
            Dictionary<string, string> currentLanguageDict = reader.ReadDictionary();

            string ret;
            if (currentLanguageDict.TryGetValue(key, out ret) == false)
            {
                ret = key;
            }

            return ConvertTextToUTF8(ret);
        }

        [System.Obsolete("Use Localization.Get instead")]
        public static string Localize(string key) => Get(key);

        public static string[] knownLanguages;

        /// <summary>
        /// An empty key or "-" yields an empty string. Otherwise the " Mobile" variant wins over
        /// the plain key, e.g. with both "Play" and "Play Mobile" present, the mobile text is
        /// returned. Because of the else-if, mOldDictionary is also consulted when a column is
        /// selected but the key is missing from mDictionary. A row too short for the selected
        /// column falls through to the next lookup, and finally the key itself is returned.
        /// </summary>
        public static string Get(string key)
        {
            if ( string.IsNullOrEmpty(key) || key.Equals("-") )
            {
                return string.Empty;
            }

            if (!localizationHasBeenSet)
            {
                language = PlayerPrefs.GetString("Language", "English");
            }

            string ret;
            string[] got;
            string keyMobile = key + " Mobile";

            if (mLanguageIndex != -1 && mDictionary.TryGetValue(keyMobile, out got))
            {
                if (mLanguageIndex < got.Length)
                {
                    return ConvertTextToUTF8(got[mLanguageIndex]);
                }
            }
            else if (mOldDictionary.TryGetValue(keyMobile, out ret))
            {
                return ConvertTextToUTF8(ret);
            }

            if (mLanguageIndex != -1 && mDictionary.TryGetValue(key, out got))
            {
                if (mLanguageIndex < got.Length)
                {
                    return ConvertTextToUTF8(got[mLanguageIndex]);
                }
            }
            else if (mOldDictionary.TryGetValue(key, out ret))
            {
                return ConvertTextToUTF8(ret);
            }

            return ConvertTextToUTF8(key);
        }

        /// <summary>
        /// Encodes to UTF-8, converts those bytes to UTF-16 and decodes again, so ordinary text
        /// comes back with the same characters.
        /// </summary>
        public static string ConvertTextToUTF8(string text)
        {
            string utf8Value = Encoding.Unicode.GetString(
                    Encoding.Convert(Encoding.UTF8, Encoding.Unicode, Encoding.UTF8.GetBytes(text)));

            return utf8Value;
        }

        /* Load Text File Method*/
        public static void Load(TextAsset asset)
        {
            ByteReader reader = new ByteReader(asset);
            Set(asset.name, reader.ReadDictionary());
        }

        /* Load CSV file*/
        public static bool LoadCSV(TextAsset asset)
        {
            ByteReader reader = new ByteReader(asset);
            BetterList<string> values = reader.ReadCSV();

            if (values.size < 2)
            {
                return false;
            }

            values[0] = "KEY";

            if (!string.Equals(values[0], "KEY"))
            {
                Debug.LogError("Invalid localization CSV file. The first value is expected to be 'KEY', followed by language columns.\nInstead found '" +
                                values[0] + "'", asset);
                return false;
            }

            knownLanguages = new string[values.size - 1];

            for (int i = 0; i < knownLanguages.Length; ++i)
            {
                knownLanguages[i] = values[i + 1];
            }

            // The loop starts with the header still in values, so the "KEY" row that
            // SelectLanguage searches is stored too. Reading continues until ReadCSV yields null,
            // and a repeated key makes Dictionary.Add throw.
            mDictionary.Clear();

            while (values != null)
            {
                AddCSV(values);
                values = reader.ReadCSV();
            }
            return true;
        }

        /// <summary>
        /// The parameter hides the static language property inside this method. With a "KEY" row of
        /// ["English","French"], "French" selects column 1, clears the single-language table, saves
        /// the name and raises LocalizeUpdate; no match or an empty table returns false.
        /// </summary>
        private static bool SelectLanguage(string language)
        {
            mLanguageIndex = -1;

            if (mDictionary.Count == 0)
            {
                return false;
            }
            string[] langs;

            if (mDictionary.TryGetValue("KEY", out langs))
            {
                for (int i = 0, imax = langs.Length; i < imax; ++i)
                {
                    if (langs[i] != language) continue;

                    mOldDictionary.Clear();
                    mLanguageIndex = i;
                    mLanguage = language;
                    PlayerPrefs.SetString("Language", mLanguage);
                    GameSave.GameLanguage = mLanguage;
                    LocalizeUpdate();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rows with fewer than two values are skipped. Translations are shifted down by one so
        /// their order matches knownLanguages, e.g. "Play,Play,Jouer" stores "Play" -&gt;
        /// ["Play","Jouer"].
        /// </summary>
        private static void AddCSV(BetterList<string> values)
        {
            if (values.size < 2)
            {
                return;
            }

            string[] translations = new string[values.size - 1];
            for (int i = 1; i < values.size; ++i)
            {
                translations[i - 1] = values[i];
            }

            mDictionary.Add(values[0], translations);
        }

        /// <summary>
        /// Stores the given dictionary object itself as the active table and resets the column
        /// index so Get reads it; Evmevan.Language and GameSave are not touched here.
        /// </summary>
        public static void Set(string languageName, Dictionary<string, string> dictionary)
        {
            mLanguage = languageName;
            PlayerPrefs.SetString("Language", mLanguage);

            mOldDictionary = dictionary;

            localizationHasBeenSet = false;
            mLanguageIndex = -1;
            knownLanguages = new string[] { languageName };

            LocalizeUpdate();
        }

        /// <summary>
        /// Checks to see if the specified translation appears to be contained within the dictionaries.
        /// </summary>
        /// <param name="key">Translations key</param>
        /// <returns>True if is contained within the dictionaries</returns>
        public static bool Exists(string key)
        {
            // Checks only the table Get would read first, and only the exact key, not its "
            // Mobile" variant.
            if (mLanguageIndex != -1)
            {
                return mDictionary.ContainsKey(key);
            }
            return mOldDictionary.ContainsKey(key);
        }
    }
}
