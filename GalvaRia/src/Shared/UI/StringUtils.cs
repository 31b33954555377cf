/*
 * Formats a string and pads missing arguments with empty strings, so "{0}-{1}".SafeFormat("a")
 * gives "a-".
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace Shared.UI
{
    public static class StringUtils
    {
        private static Regex stringParamPlaceholder = new Regex("\\{(.+?)\\}");

        public static string SafeFormat(this string formatString, params object[] args)
        {
            // Counts every brace match, repeats included: "{0}{0}" with no arguments counts 2, so
            // two empty strings are added.
            int paramsPlaceholdersCount = stringParamPlaceholder.Matches(formatString).Count;
            int diff = paramsPlaceholdersCount - args.Length;
            if (diff <= 0)
            {
                return string.Format(formatString, args);
            }

            // Add padding to args

            args = args.Concat(Enumerable.Range(0, diff).Select(a => string.Empty)).ToArray();
            return string.Format(formatString, args);
        }
    }
}
