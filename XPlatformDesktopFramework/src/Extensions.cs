/*
 * Holds the reply shape posted back to the page and the single JSON options instance used both to
 * parse messages and to write replies.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace XPlatformDesktopFramework
{
    internal sealed class XPlatformCallResponse
    {
        public string Id { get; set; }
        public bool Success { get; set; }
        public string Data { get; set; }
        public string Error { get; set; }
    }

    public static class JsonSerializerSettings
    {
        /// <summary>
        /// Camel case writes Id as "id", and WhenWritingNull leaves out a reply's null Data or
        /// Error instead of writing null.
        /// </summary>
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            RespectRequiredConstructorParameters = true
        };
    }
}
