/*
 * Converts between the Language enum and IETF language tags, and applies a per-user language
 * override to the calling thread. GetLanguageCode and GetLanguage are exact inverses over the
 * eighteen listed languages and throw for anything else. IsSupportedLocale turns that exception
 * into a bool. UpdateLocale reads the override from the current user's registry and, when it is
 * supported, sets both thread cultures from it.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Globalization;
using Shared;

namespace Utilities
{
    public static class L10N
    {
        /// <summary>
        /// Name of the current-user registry value that LanguageCodeOverride reads.
        /// </summary>
        public const string LanguageCodeOverrideValueName = "LanguageCodeOverride";

        /// <summary>
        /// Every member has a matching case in both switches below. A new member also needs a code
        /// constant and both cases, or GetLanguageCode throws for it.
        /// </summary>
        public enum Language
        {
            English,
            Danish,
            German,
            Spanish,
            Finnish,
            French,
            Italian,
            Japanese,
            Korean,
            Norwegian,
            Dutch,
            Polish,
            Portuguese,
            Russian,
            Swedish,
            Turkish,
            ChineseSimplified,
            ChineseTraditional,
        }

        /// <summary>
        /// Read from the registry on every access, not cached.
        /// </summary>
        public static string LanguageCodeOverride => RegistryUtils.GetCurrentUserString(LanguageCodeOverrideValueName);

        /// <summary>
        /// The UI culture's name, such as "en-US". It can be a tag outside the list below, which
        /// GetLanguage would reject.
        /// </summary>
        public static string CurrentLanguageCode => Thread.CurrentThread.CurrentUICulture.Name;

        // IETF language tag. See: http://en.wikipedia.org/wiki/IETF_language_tag
        public const string EnglishCode = "en-US";
        /// <summary>
        /// GetLanguage compares these by exact, case-sensitive match, so only these region forms
        /// count: "pt-PT", "nb" or "en-us" are not supported.
        /// </summary>
        public const string DanishCode = "da-DK";
        public const string GermanCode = "de-DE";
        public const string SpanishCode = "es-ES";
        public const string FinnishCode = "fi-FI";
        public const string FrenchCode = "fr-FR";
        public const string ItalianCode = "it-IT";
        public const string JapaneseCode = "ja-JP";
        public const string KoreanCode = "ko-KR";
        public const string NorwegianCode = "nb-NO";
        public const string DutchCode = "nl-NL";
        public const string PolishCode = "pl-PL";
        public const string PortugueseCode = "pt-BR";
        public const string RussianCode = "ru-RU";
        public const string SwedishCode = "sv-SE";
        public const string TurkishCode = "tr-TR";
        public const string ChineseSimplifiedCode = "zh-CN";
        public const string ChineseTraditionalCode = "zh-TW";

        /// <summary>
        /// Values cast from integers outside the enum reach the default case and throw
        /// InvalidEnumArgumentException.
        /// </summary>
        public static string GetLanguageCode(Language language)
        {
            switch (language)
            {
                case Language.English:
                    return EnglishCode;
                case Language.Danish:
                    return DanishCode;
                case Language.German:
                    return GermanCode;
                case Language.Spanish:
                    return SpanishCode;
                case Language.Finnish:
                    return FinnishCode;
                case Language.French:
                    return FrenchCode;
                case Language.Italian:
                    return ItalianCode;
                case Language.Japanese:
                    return JapaneseCode;
                case Language.Korean:
                    return KoreanCode;
                case Language.Norwegian:
                    return NorwegianCode;
                case Language.Dutch:
                    return DutchCode;
                case Language.Polish:
                    return PolishCode;
                case Language.Portuguese:
                    return PortugueseCode;
                case Language.Russian:
                    return RussianCode;
                case Language.Swedish:
                    return SwedishCode;
                case Language.Turkish:
                    return TurkishCode;
                case Language.ChineseSimplified:
                    return ChineseSimplifiedCode;
                case Language.ChineseTraditional:
                    return ChineseTraditionalCode;
                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// A null or unlisted code reaches the default case and throws ArgumentException.
        /// </summary>
        public static Language GetLanguage(string languageCode)
        {
            switch (languageCode)
            {
                case EnglishCode:
                    return Language.English;
                case DanishCode:
                    return Language.Danish;
                case GermanCode:
                    return Language.German;
                case SpanishCode:
                    return Language.Spanish;
                case FinnishCode:
                    return Language.Finnish;
                case FrenchCode:
                    return Language.French;
                case ItalianCode:
                    return Language.Italian;
                case JapaneseCode:
                    return Language.Japanese;
                case KoreanCode:
                    return Language.Korean;
                case NorwegianCode:
                    return Language.Norwegian;
                case DutchCode:
                    return Language.Dutch;
                case PolishCode:
                    return Language.Polish;
                case PortugueseCode:
                    return Language.Portuguese;
                case RussianCode:
                    return Language.Russian;
                case SwedishCode:
                    return Language.Swedish;
                case TurkishCode:
                    return Language.Turkish;
                case ChineseSimplifiedCode:
                    return Language.ChineseSimplified;
                case ChineseTraditionalCode:
                    return Language.ChineseTraditional;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Only the calling thread changes; other threads keep their cultures. When the override is
        /// missing or unsupported, nothing is changed. Both cultures are set so that formatting and
        /// resource lookup use the same locale.
        /// </summary>
        public static void UpdateLocale()
        {
            var localeOverride = LanguageCodeOverride;
            if (IsSupportedLocale(localeOverride))
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo(localeOverride);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(localeOverride);
            }
        }

        /// <summary>
        /// Returns false instead of throwing for null or unlisted codes by catching the exception
        /// from GetLanguage.
        /// </summary>
        public static bool IsSupportedLocale(string locale)
        {
            try
            {
                GetLanguage(locale);
                return true;
            }
            catch { /* fallthrough */ }
            return false;
        }
    }

}
