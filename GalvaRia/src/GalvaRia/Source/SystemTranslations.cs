/*
 * Supplies the "always keep on this device" text in the current UI language from a fixed table. It
 * tries the full culture name first, then the two-letter language code, then falls back to
 * English.
 */
namespace GalvaRia.Source
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.CompilerServices;

    internal class SystemTranslations
    {
        /// <summary>
        /// Keys are either full culture names or two-letter codes, so zh-CN and zh-TW can differ
        /// from the plain zh entry.
        /// </summary>
        internal static readonly Dictionary<string, string> alwaysKeepOnThisDevice = new Dictionary<string, string>()
        {
            ["bn"] = "এই ডিভাইসে সর্বদা রাখুন",
            ["da"] = "Bevar altid på denne enhed",
            ["de"] = "Immer auf diesem Gerät behalten",
            ["en"] = "Always keep on this device",
            ["es"] = "Mantener siempre en este dispositivo",
            ["fi"] = "Säilytä aina tässä laitteessa",
            ["fr"] = "Toujours conserver sur cet appareil",
            ["hi"] = "हमेशा इस डिवाइस पर रखें",
            ["it"] = "Conserva sempre su questo dispositivo",
            ["ja"] = "このデバイス上に常に保持する",
            ["ko"] = "항상 이 장치에 유지",
            ["nb"] = "Behold alltid på denne enheten",
            ["nl"] = "Altijd op dit apparaat houden",
            ["pl"] = "Zawsze przechowuj na tym urządzeniu",
            ["pt"] = "Manter sempre neste dispositivo",
            ["ru"] = "Всегда хранить на этом устройстве",
            ["sv"] = "Behåll alltid på den här enheten",
            ["tr"] = "Her zaman bu cihazda tut",
            ["zh"] = "始终保留在此设备上",
            ["zh-CN"] = "始终保留在此设备上",
            ["zh-TW"] = "永遠保留在此裝置上"
        };

        private static string GetCurrentLanguageTranslation(Dictionary<string, string> languageMap)
        {
            // 'UI' in 'CurrentUICulture' stands for UserInterface, not interface of the class
            var name = CultureInfo.CurrentUICulture.Name;  // e.g. zh-CN | zh-TW | en-US
            // An exact culture-name match wins: zh-TW gets its own text, while zh-HK has no entry
            // and moves on to the two-letter check.
            if (alwaysKeepOnThisDevice.ContainsKey(name))
            {
                return languageMap[name];
            }

            var code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;   // e.g. zh | en
            // zh-HK and en-US resolve here through zh and en.
            if (languageMap.ContainsKey(code))
            {
                return languageMap[code];
            }

            // A culture with no entry under either form, such as ar-SA, gets the English text.
            return languageMap["en"];
        }

        public static string AlwaysKeepOnThisDevice()
        {
            // Public entry point that resolves the text against the table above.
            return GetCurrentLanguageTranslation(alwaysKeepOnThisDevice);
        }
    }
}
