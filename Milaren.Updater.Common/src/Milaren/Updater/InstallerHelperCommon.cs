/*
 * Shared contract for the installer helper's command line and exit codes. Argument names are
 * turned into "--name=" prefixes, and exit codes from 8000 upward are mapped back to ErrorCode
 * values by Convert.
 */
using System;
using System.ComponentModel;

namespace Milaren.Updater.Common
{
    public static class InstallerHelperCommon
    {
        public const string InstallerArgName = "installer";
        public const string ApplicationArgName = "application";

        public static string MakePrefix(string argName)
        {
            // For example, MakePrefix(InstallerArgName) gives "--installer=", and the value is
            // appended after it.
            return "--" + argName + "=";
        }

        public enum ErrorCode
        {
            First = 8000,

            BadArgs = First,
            InstallerDoesNotExist,
            ApplicationDoesNotExist,
            InstallerInvalidCert,
            ExceptionRaised,

            /// <summary>
            /// Last is 8005, one past the final code, and Convert has no case for it.
            /// </summary>
            Last
        }

        /// <summary>
        /// Maps a numeric exit code back to an ErrorCode; any code without a case throws.
        /// </summary>
        public static ErrorCode Convert(int errorCode)
        {
            switch (errorCode)
            {
                // BadArgs shares the value 8000 with First, so this case covers both names.
                case 8000:
                    return ErrorCode.First;
                case 8001:
                    return ErrorCode.InstallerDoesNotExist;
                case 8002:
                    return ErrorCode.ApplicationDoesNotExist;
                case 8003:
                    return ErrorCode.InstallerInvalidCert;
                case 8004:
                    return ErrorCode.ExceptionRaised;
                default:
                    {
                        throw new InvalidEnumArgumentException();
                    }
            }
        }
    }
}
