namespace Evmevan
{
    /// <summary>
    /// Localization options read when the first language is chosen.
    /// </summary>
    public static class LocalizationSettings
    {
        /// <summary>
        /// With no language saved yet, start in the device's language when its texts exist.
        /// </summary>
        public static bool UseDefaultSystemLang = true;
    }
}
