/*
 * Builds a user-agent string from the application version, the Windows version and the processor
 * identifier with the process bitness.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Milaren.Updater.Common
{
	public static class UserAgent
	{
		public static string GetUserAgent()
		{
			// The result has the form "Milaren/<three-part version>;Windows/<os
			// version>;<processor>/<bits>bit".
			return $"Milaren/{DriveVersion()};Windows/{OSVersion()};{Processor()}";
		}

		private static string DriveVersion()
		{
			return Shared.VersionInfo.Version.ToString(3);
		}

		private static string OSVersion()
		{
			// Versions before 6.1 leave the OS field empty, as does a system that is not Windows
			// and has no kernel32.dll.
			if (Environment.OSVersion.Platform != PlatformID.Win32NT || Environment.OSVersion.Version.Major < 6 || (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 0))
			{
				return string.Empty;
			}
			if (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1)
			{
				return "7";
			}
			// For version 6.2 and later, the product version of kernel32.dll in the system
			// directory is used, trimmed to three parts.
			Version version = new Version(FileVersionInfo.GetVersionInfo(Path.Combine(Environment.SystemDirectory, "kernel32.dll")).ProductVersion);
			return version.ToString(3);
		}

		private static string Processor()
		{
			// The first variable set wins, in this order; with none set, the name part is empty,
			// as in "/64bit".
			string environmentVariable = Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");
			if (environmentVariable == null)
			{
				environmentVariable = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432");
				if (environmentVariable == null)
				{
					environmentVariable = Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");
					if (environmentVariable == null)
					{
						environmentVariable = string.Empty;
					}
				}
			}
			// Process bitness from pointer size: 8 bytes gives 64, so a 32-bit process on a 64-bit
			// system reports 32bit.
			int bits = IntPtr.Size * 8;
			return string.Format("{0}/{1}bit", environmentVariable, bits);
		}
	}
}
