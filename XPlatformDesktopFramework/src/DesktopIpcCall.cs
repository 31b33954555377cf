/*
 * Turns a JSON message posted by the page into an immutable call record holding the function name,
 * the raw args text and an optional message id. Parse deserializes with the shared JSON options
 * and logs under the caller's tag. It returns null on any failure, so callers only need a null
 * check.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace XPlatformDesktopFramework
{
    internal class DesktopIpcCall
    {
        public DesktopIpcCall(string functionName, string args, string messageId)
        {
            FunctionName = functionName;
            Args = args;
            MessageId = messageId;
        }

        public string FunctionName { get; }
        public string Args { get; }
        public string MessageId { get; }

        /// <summary>
        /// Reads a page message {functionName, args, id}; null when it is no JSON object or has no
        /// function name. Kept apart from the controller, so it runs without WebView2.
        /// </summary>
        internal static DesktopIpcCall Parse(string json, string logTag)
        {
            Dictionary<string, JsonElement> payload;
            try
            {
                // Each value stays a JsonElement so that its type can be checked field by field. A
                // top-level array or malformed text throws, and the exception is logged here.
                payload = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(json, JsonSerializerSettings.Options);
            }
            catch (Exception ex)
            {
                XPlatformDesktopLogger.Error($"Failed to parse IPC payload: {ex}", logTag);
                return null;
            }
            // The input text "null" deserializes without error to a null dictionary, so it needs
            // its own check.
            if (payload == null)
            {
                XPlatformDesktopLogger.Error("Failed to parse IPC payload", logTag);
                return null;
            }

            // A missing key, a non-string value such as 5, or an empty or blank string all reject
            // the whole message.
            if (!payload.TryGetValue("functionName", out JsonElement functionNameElement) ||
                functionNameElement.ValueKind != JsonValueKind.String ||
                string.IsNullOrWhiteSpace(functionNameElement.GetString()))
            {
                XPlatformDesktopLogger.Error("Failed to get function name from payload", logTag);
                return null;
            }

            string functionName = functionNameElement.GetString();

            // Args are only taken when they are a json object
            string argsJson = null;
            if (payload.TryGetValue("args", out JsonElement argsElement) &&
                argsElement.ValueKind == JsonValueKind.Object)
            {
                // GetRawText keeps the object's JSON text as sent, e.g. {"a":1}, and the handler
                // deserializes it itself.
                argsJson = argsElement.GetRawText();
            }

            string messageId = null;
            // A non-string id such as 7 is ignored and MessageId stays null, which the controller
            // treats as a call that needs no reply.
            if (payload.TryGetValue("id", out JsonElement idElement) &&
                idElement.ValueKind == JsonValueKind.String)
            {
                messageId = idElement.GetString();
            }

            return new DesktopIpcCall(functionName, argsJson, messageId);
        }
    }
}
