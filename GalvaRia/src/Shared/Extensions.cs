/*
 * String helpers for logging dictionaries and for extracting a lower-cased file extension from any
 * text without throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Shared
{
  public static class Extensions
  {
    public static string ToDebugString<TKey, TValue>(this IDictionary<TKey, TValue> dictionary) => "{" + string.Join(", ", dictionary.Select(kv => kv.Key + "=" + kv.Value).ToArray()) + "}";

    /// <summary>
    /// Values under the keys password and token are replaced with a mask. All other entries print
    /// as key=value.
    /// </summary>
    public static string ToSanitizedDebugString(this Dictionary<string, string> data) => "{" + string.Join(", ", data.Select(kv => kv.Key + "=" + (kv.Key == "password" || kv.Key == "token" ? "***[hidden]***" : kv.Value)).ToArray()) + "}";

    /// <summary>
    /// Trims, lower-cases and removes every character invalid in file names, so "Dir/File.TXT"
    /// becomes "dirfile.txt" and yields ".txt". Returns empty when nothing is left or there is no
    /// extension. Also returns empty when anything throws, such as a null path, and logs a warning
    /// in that case.
    /// </summary>
    public static string SafeGetExtension(this string path)
    {
      try
      {
        var fileName = path.Trim().ToLower();

        // clean up invalid characters
        var invalidChars = Path.GetInvalidFileNameChars();
        fileName = string.Join(string.Empty, fileName.Split(invalidChars, StringSplitOptions.RemoveEmptyEntries));

        if(!string.IsNullOrWhiteSpace(fileName))
        {
          try
          {
            var extension = Path.GetExtension(fileName);
            if(!string.IsNullOrWhiteSpace(extension))
              return extension;
          }
          catch
          {
            // fallback to simply the last components separated by '.'
            var lastIndex = fileName.LastIndexOf('.');
            if(lastIndex != -1)
            {
              var extension = fileName.Substring(lastIndex);
              if(!string.IsNullOrWhiteSpace(extension))
                return extension;
            }
          }
        }
      }
      catch
      {
        Logger.Warning($"Failed - path: '{path}'");
      }

      return string.Empty;
    }

  }
}
