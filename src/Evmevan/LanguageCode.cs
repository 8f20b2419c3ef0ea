namespace Evmevan
{
    /// <summary>
    /// The game's languages. Names match SystemLanguage names (ignoring case) where Unity has one,
    /// and name the folder under Resources/Localization that holds the language's sheets.
    /// </summary>
    public enum LanguageCode
    {
        ENGLISH,
        FRENCH,
        GERMAN,
        ITALIAN,
        PORTUGUESE,
        BRAZILIANPORTUGUESE,
        JAPANESE,
        SPANISH,
        LATINSPANISH,
        KOREAN,
        CHINESESIMPLIFIED,
        CHINESETRADITIONAL,
        TURKISH,
        RUSSIAN
    }
}
