namespace GalvaRia.Util
{
    using Microsoft.Win32;
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Threading;
    using Utilities;

    /// <summary>
    /// Maps Language values to culture code strings and back, reads two per-user registry values,
    /// and applies the chosen culture to the calling thread.
    /// </summary>
    public static class L10N
    {
        /// <summary>Registry value name for the LocalizationEnabled value</summary>
        public const string LocalizationEnabledValueName = "LocalizationEnabled";

        /// <summary>Registry value name for the LocalizationLocale value</summary>
        public const string LocalizationLocaleValueName = "LocalizationLocale";

        /// <summary>
        /// All of the currently supported languages
        /// </summary>
        public enum Language
        {
            /// <summary>English</summary>
            English,

            /// <summary>Danish</summary>
            Danish,

            /// <summary>German</summary>
            German,

            /// <summary>Spanish</summary>
            Spanish,

            /// <summary>Finnish</summary>
            Finnish,

            /// <summary>French</summary>
            French,

            /// <summary>Italian</summary>
            Italian,

            /// <summary>Japanese</summary>
            Japanese,

            /// <summary>Korean</summary>
            Korean,

            /// <summary>Norwegian</summary>
            Norwegian,

            /// <summary>Dutch</summary>
            Dutch,

            /// <summary>Polish</summary>
            Polish,

            /// <summary>Portuguese</summary>
            Portuguese,

            /// <summary>Russian</summary>
            Russian,

            /// <summary>Swedish</summary>
            Swedish,

            /// <summary>Turkish</summary>
            Turkish,

            /// <summary>Chinese (Simplified)</summary>
            ChineseSimplified,

            /// <summary>Chinese (Traditional)</summary>
            ChineseTraditional,
        }

        #region Language Codes

        /// <summary>
        /// English
        /// </summary>
        public const string EnglishCode = "en-US";

        /// <summary>
        /// Danish
        /// </summary>
        public const string DanishCode = "da-DK";

        /// <summary>
        /// German
        /// </summary>
        public const string GermanCode = "de-DE";

        /// <summary>
        /// Spanish
        /// </summary>
        public const string SpanishCode = "es-ES";

        /// <summary>
        /// Finnish
        /// </summary>
        public const string FinnishCode = "fi-FI";

        /// <summary>
        /// French
        /// </summary>
        public const string FrenchCode = "fr-FR";

        /// <summary>
        /// Italian
        /// </summary>
        public const string ItalianCode = "it-IT";

        /// <summary>
        /// Japanese
        /// </summary>
        public const string JapaneseCode = "ja-JP";

        /// <summary>
        /// Korean
        /// </summary>
        public const string KoreanCode = "ko-KR";

        /// <summary>
        /// Norwegian
        /// </summary>
        public const string NorwegianCode = "nb-NO";

        /// <summary>
        /// Dutch
        /// </summary>
        public const string DutchCode = "nl-NL";

        /// <summary>
        /// Polish
        /// </summary>
        public const string PolishCode = "pl-PL";

        /// <summary>
        /// Portuguese
        /// </summary>
        public const string PortugueseCode = "pt-BR";

        /// <summary>
        /// Russian
        /// </summary>
        public const string RussianCode = "ru-RU";

        /// <summary>
        /// Swedish
        /// </summary>
        public const string SwedishCode = "sv-SE";

        /// <summary>
        /// Turkish
        /// </summary>
        public const string TurkishCode = "tr-TR";

        /// <summary>
        /// Chinese (Simplified)
        /// </summary>
        public const string ChineseSimplifiedCode = "zh-CH";

        /// <summary>
        /// Chinese (Traditional)
        /// </summary>
        public const string ChineseTraditionalCode = "zh-TW";

        #endregion Language Codes

        /// <summary>
        /// Gets whether or not localization is enabled.
        /// </summary>
        public static bool LocalizationEnabled
        {
            get
            {
                bool result = Utilities.GetRegistryBool(RegistryHive.CurrentUser, L10N.LocalizationEnabledValueName, false);
                return result;
            }
        }

        /// <summary>
        /// Gets the localization locale for the channel.
        /// Not to be confused with culture.
        /// </summary>
        public static string LocalizationLocale
        {
            get
            {
                // The result can be null when the value is absent; UpdateLocale passes it to
                // IsSupportedLocale before using it, so null never reaches the CultureInfo
                // constructor.
                return Utilities.GetRegistryString(RegistryHive.CurrentUser, L10N.LocalizationLocaleValueName);
            }
        }

        /// <summary>
        /// Gets the language code for a language.
        /// </summary>
        public static string GetLanguageCode(Language language)
        {
            // This switch and the one in GetLanguage must stay in step: every Language needs a
            // code here and a matching case there. An enum member added without a case throws
            // InvalidEnumArgumentException. For example, German gives "de-DE", and "de-DE" gives
            // German.
            switch (language)
            {
                case Language.English:
                    return L10N.EnglishCode;
                case Language.Danish:
                    return L10N.DanishCode;
                case Language.German:
                    return L10N.GermanCode;
                case Language.Spanish:
                    return L10N.SpanishCode;
                case Language.Finnish:
                    return L10N.FinnishCode;
                case Language.French:
                    return L10N.FrenchCode;
                case Language.Italian:
                    return L10N.ItalianCode;
                case Language.Japanese:
                    return L10N.JapaneseCode;
                case Language.Korean:
                    return L10N.KoreanCode;
                case Language.Norwegian:
                    return L10N.NorwegianCode;
                case Language.Dutch:
                    return L10N.DutchCode;
                case Language.Polish:
                    return L10N.PolishCode;
                case Language.Portuguese:
                    return L10N.PortugueseCode;
                case Language.Russian:
                    return L10N.RussianCode;
                case Language.Swedish:
                    return L10N.SwedishCode;
                case Language.Turkish:
                    return L10N.TurkishCode;
                case Language.ChineseSimplified:
                    return L10N.ChineseSimplifiedCode;
                case Language.ChineseTraditional:
                    return L10N.ChineseTraditionalCode;
                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// Gets the language for a language code.
        /// </summary>
        public static Language GetLanguage(string languageCode)
        {
            if (languageCode == null)
            {
                throw new ArgumentNullException();
            }

            // Matching is exact and case-sensitive. "de-DE" matches, but "de-de" or "de" falls to
            // the default and throws ArgumentException.
            switch (languageCode)
            {
                case L10N.EnglishCode:
                    return Language.English;
                case L10N.DanishCode:
                    return Language.Danish;
                case L10N.GermanCode:
                    return Language.German;
                case L10N.SpanishCode:
                    return Language.Spanish;
                case L10N.FinnishCode:
                    return Language.Finnish;
                case L10N.FrenchCode:
                    return Language.French;
                case L10N.ItalianCode:
                    return Language.Italian;
                case L10N.JapaneseCode:
                    return Language.Japanese;
                case L10N.KoreanCode:
                    return Language.Korean;
                case L10N.NorwegianCode:
                    return Language.Norwegian;
                case L10N.DutchCode:
                    return Language.Dutch;
                case L10N.PolishCode:
                    return Language.Polish;
                case L10N.PortugueseCode:
                    return Language.Portuguese;
                case L10N.RussianCode:
                    return Language.Russian;
                case L10N.SwedishCode:
                    return Language.Swedish;
                case L10N.TurkishCode:
                    return Language.Turkish;
                case L10N.ChineseSimplifiedCode:
                    return Language.ChineseSimplified;
                case L10N.ChineseTraditionalCode:
                    return Language.ChineseTraditional;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Updates CurrentCulture and CurrentUICulture using LocalizationLocale.
        /// </summary>
        public static void UpdateLocale()
        {
            // There are three outcomes. Disabled gives en-US. Enabled with a supported locale
            // gives that locale. Enabled with a missing or unknown locale leaves the thread's
            // cultures unchanged.
            if (LocalizationEnabled)
            {
                // Check order is important as IsSupportedLocale null checks for us.
                string locale = LocalizationLocale;
                if (IsSupportedLocale(locale))
                {
                    // Only the calling thread is changed; threads that already exist keep their
                    // cultures. Formatting culture and UI culture are set together so number
                    // formats and resource lookup use the same language.
                    // The stored Chinese (Simplified) code is not a culture name, so map it to one.
                    string cultureName = locale == L10N.ChineseSimplifiedCode ? "zh-CN" : locale;
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(cultureName);
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(cultureName);
                }
            }
            else
            {
                // If Localization is disabled, default to English
                Thread.CurrentThread.CurrentCulture = new CultureInfo(GetLanguageCode(Language.English));
                // GetLanguageCode(Language.English) yields "en-US", the same code used for an
                // enabled English setting.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(GetLanguageCode(Language.English));
            }
        }

        /// <summary>
        /// Determines if a locale is supported.
        /// </summary>
        public static bool IsSupportedLocale(string locale)
        {
            // The exception is the test. Null raises ArgumentNullException and an unknown code
            // raises ArgumentException; both lead to false. Any other exception also leads to
            // false, because the catch is untyped.
            try
            {
                // GetLanguage will check null and throw an exception if not supported.
                GetLanguage(locale);
                return true;
            }
            catch
            {
            }

            return false;
        }
    }
}
