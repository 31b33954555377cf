/*
 * Holds a log entry's severity and message; deserialization fails if either is missing.
 */
using System.Text.Json.Serialization;

namespace GalvaRia.UI.AxCenter
{
    class LogArgs
    {
        [JsonRequired]
        public string Severity { get; set; }

        [JsonRequired]
        public string Message { get; set; }
    }
}
