/*
 * Maps between the Language enum and culture-name strings, and picks the UI culture for the
 * current thread. UpdateLocale uses the language code override from the current user's registry
 * value when GetLanguage recognises it. Otherwise it keeps the thread's UI culture name. It then
 * passes that choice through SubstituteLocale before applying it. IsSupportedLocale relies on
 * GetLanguage throwing for unknown codes, so GetLanguageCode, GetLanguage and the constants must
 * stay in step whenever a language is added.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Shared.UI
{
    internal static class L10N
    {
        /// <summary>
        /// Name of the per-user registry value whose string replaces the thread's culture in
        /// UpdateLocale, but only when it exactly matches one of the codes below.
        /// </summary>
        internal const string LanguageCodeOverrideValueName = "LanguageCodeOverride";

        internal const string EnglishCode = "en-US";
        internal const string EnglishAUCode = "en-AU";
        internal const string EnglishCACode = "en-CA";
        internal const string EnglishGBCode = "en-GB";
        internal const string BengaliCode = "bn-IN";
        internal const string ChineseSimplifiedCode = "zh-CN";
        internal const string ChineseTraditionalCode = "zh-TW";
        internal const string DanishCode = "da-DK";
        internal const string DutchCode = "nl-NL";
        internal const string FinnishCode = "fi-FI";
        internal const string FrenchCode = "fr-FR";
        internal const string FrenchCACode = "fr-CA";
        internal const string GermanCode = "de-DE";
        internal const string HindiCode = "hi-IN";
        internal const string ItalianCode = "it-IT";
        internal const string JapaneseCode = "ja-JP";
        internal const string KoreanCode = "ko-KR";
        internal const string NorwegianCode = "nb-NO";
        internal const string PolishCode = "pl-PL";
        internal const string PortugueseCode = "pt-BR";
        internal const string RussianCode = "ru-RU";
        internal const string SpanishCode = "es-ES";
        internal const string SpanishLACode = "es-419";
        internal const string SwedishCode = "sv-SE";
        internal const string TurkishCode = "tr-TR";

        /// <summary>
        /// Read anew on each access, so a changed registry value is seen by the next UpdateLocale
        /// call.
        /// </summary>
        internal static string LanguageCodeOverride => RegistryUtils.GetCurrentUserString(LanguageCodeOverrideValueName, null);
        /// <summary>
        /// Name of the current thread's UI culture, e.g. "en-AU"; other threads keep their own
        /// cultures.
        /// </summary>
        internal static string CurrentLanguageCode => Thread.CurrentThread.CurrentUICulture.Name;

        /// <summary>
        /// Inverse of GetLanguage; a value outside the enum, such as (Language)99, throws
        /// InvalidEnumArgumentException.
        /// </summary>
        internal static string GetLanguageCode(Language language)
        {
            switch (language)
            {
                case Language.English: return EnglishCode;
                case Language.EnglishAU: return EnglishAUCode;
                case Language.EnglishCA: return EnglishCACode;
                case Language.EnglishGB: return EnglishGBCode;
                case Language.Bengali: return BengaliCode;
                case Language.ChineseSimplified: return ChineseSimplifiedCode;
                case Language.ChineseTraditional: return ChineseTraditionalCode;
                case Language.Danish: return DanishCode;
                case Language.Dutch: return DutchCode;
                case Language.Finnish: return FinnishCode;
                case Language.French: return FrenchCode;
                case Language.FrenchCA: return FrenchCACode;
                case Language.German: return GermanCode;
                case Language.Hindi: return HindiCode;
                case Language.Italian: return ItalianCode;
                case Language.Japanese: return JapaneseCode;
                case Language.Korean: return KoreanCode;
                case Language.Norwegian: return NorwegianCode;
                case Language.Polish: return PolishCode;
                case Language.Portuguese: return PortugueseCode;
                case Language.Russian: return RussianCode;
                case Language.Spanish: return SpanishCode;
                case Language.SpanishLA: return SpanishLACode;
                case Language.Swedish: return SwedishCode;
                case Language.Turkish: return TurkishCode;
                default: throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// With installedOnly false, every enum value's code is returned in enum order. With it
        /// true, the codes for English, EnglishAU, EnglishCA, FrenchCA and SpanishLA are left out,
        /// giving 20 of the 25 codes.
        /// </summary>
        internal static List<string> GetLanguageCodes(bool installedOnly)
        {
            List<string> codes = new List<string>();
            foreach (Language language in Enum.GetValues(typeof(Language)))
            {
                // Relies on enum order: the integer test covers English, EnglishAU and EnglishCA
                // (0 to 2) but not EnglishGB (3), so inserting or moving members changes which
                // codes are filtered.
                if ((int)language <= (int)Language.EnglishCA ||
                    language == Language.FrenchCA ||
                    language == Language.SpanishLA)
                {
                    if (!installedOnly) { codes.Add(GetLanguageCode(language)); }
                }
                else { codes.Add(GetLanguageCode(language)); }
            }

            return codes;
        }

        /// <summary>
        /// Matching is exact and case-sensitive: "en-us" or a bare "en" throws ArgumentException,
        /// and so does null, since a null string matches no case.
        /// </summary>
        internal static Language GetLanguage(string languageCode)
        {
            switch (languageCode)
            {
                case EnglishCode: return Language.English;
                case EnglishAUCode: return Language.EnglishAU;
                case EnglishCACode: return Language.EnglishCA;
                case EnglishGBCode: return Language.EnglishGB;
                case BengaliCode: return Language.Bengali;
                case ChineseSimplifiedCode: return Language.ChineseSimplified;
                case ChineseTraditionalCode: return Language.ChineseTraditional;
                case DanishCode: return Language.Danish;
                case DutchCode: return Language.Dutch;
                case FinnishCode: return Language.Finnish;
                case FrenchCode: return Language.French;
                case FrenchCACode: return Language.FrenchCA;
                case GermanCode: return Language.German;
                case HindiCode: return Language.Hindi;
                case ItalianCode: return Language.Italian;
                case JapaneseCode: return Language.Japanese;
                case KoreanCode: return Language.Korean;
                case NorwegianCode: return Language.Norwegian;
                case PolishCode: return Language.Polish;
                case PortugueseCode: return Language.Portuguese;
                case RussianCode: return Language.Russian;
                case SpanishCode: return Language.Spanish;
                case SpanishLACode: return Language.SpanishLA;
                case SwedishCode: return Language.Swedish;
                case TurkishCode: return Language.Turkish;
                default: throw new ArgumentException();
            }
        }

        /// <summary>
        /// Applies only to the calling thread and sets both CurrentCulture and CurrentUICulture to
        /// the same culture. Example: UI culture "en-CA" with no valid override gives "en-CA",
        /// which is substituted to "en-US". That differs from the current name, so both cultures
        /// become en-US.
        /// </summary>
        internal static void UpdateLocale(Action<string> logger = null)
        {
            string currentLocale = CurrentLanguageCode;

            string locale = LanguageCodeOverride;
            // An override that is missing or is not an exact supported code is ignored. The
            // current name is then kept even if it is itself unsupported, e.g. "en-NZ" passes
            // through unchanged and nothing is set.
            if (!IsSupportedLocale(locale))
            {
                locale = currentLocale;
            }
            locale = SubstituteLocale(locale);

            // Compared against the UI culture name only; when they already match, neither culture
            // is replaced and the logger is not called.
            if (locale != currentLocale)
            {
                logger?.Invoke("Setting locale - current: " + currentLocale + ", locale: " + locale);

                Thread.CurrentThread.CurrentCulture = new CultureInfo(locale);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(locale);
            }
        }

        /// <summary>
        /// Uses GetLanguage's exception as the test, so every code GetLanguage maps counts as
        /// supported, including the regional variants that SubstituteLocale later replaces.
        /// </summary>
        internal static bool IsSupportedLocale(string locale)
        {
            try
            {
                GetLanguage(locale);
                return true;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Folds four regional variants into a base language: en-AU to en-GB, en-CA to en-US, fr-CA
        /// to fr-FR and es-419 to es-ES.
        /// </summary>
        internal static string SubstituteLocale(string locale)
        {
            switch (locale)
            {
                // Substitute languages frequently confused with English

                case L10N.EnglishAUCode: return L10N.EnglishGBCode;
                case L10N.EnglishCACode: return L10N.EnglishCode;

                // Substitute dialects frequently confused with Canadian French

                case L10N.FrenchCACode: return L10N.FrenchCode;

                // Substitute dialects frequently confused with Latin American Spanish

                case L10N.SpanishLACode: return L10N.SpanishCode;

                // Every other value, null included, comes back unchanged.
                default: return locale;
            }
        }

        internal enum Language
        {
            English,
            EnglishAU,
            EnglishCA,
            EnglishGB,
            Bengali,
            ChineseSimplified,
            ChineseTraditional,
            Danish,
            Dutch,
            Finnish,
            French,
            FrenchCA,
            German,
            Hindi,
            Italian,
            Japanese,
            Korean,
            Norwegian,
            Polish,
            Portuguese,
            Russian,
            Spanish,
            SpanishLA,
            Swedish,
            Turkish,
        }
    }
}
