namespace GalvaRia
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Wrapper to call the posture check library.
    /// </summary>
    internal static class DeviceTrust
    {
        /// <summary>
        /// Path of the posture check library.
        /// </summary>
        private const string PostureCheckDLLPath = "..\\PostureCheck.dll";

        /// <summary>
        /// Log levels of the posture check library.
        /// </summary>
        private enum PostureLoglevel { ERROR, WARNING, DEBUG, TRACE }

        /// <summary>
        /// Logger callback.
        /// </summary>
        /// <param name="logLevel">Log level.</param>
        /// <param name="message">Log message.</param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate void LogCallback(int logLevel, IntPtr message);

        /// <summary>
        /// Perform checks to get posture string.
        /// </summary>
        /// <param name="policyParameters">Policy parameters (JSON).</param>
        /// <returns>Posture (JSON).</returns>
        internal static string Check(string policyParameters)
        {
            try
            {
                // The policy is copied into a native UTF-8 buffer that stays allocated until the
                // native call has returned and its result is converted.
                using (var policy = new PostureCheckParams(policyParameters))
                {
                    // The Log method group becomes a delegate kept alive only for this call; the
                    // library must not invoke it after Check returns.
                    var posture = NativeMethods.Check(policy.Parameters, Log);
                    return Shared.UTF8.ConvertFromUTF8(posture);
                }
            }
            catch (Exception e)
            {
                // Any failure, including a missing library, is logged and reported as an empty
                // string, so callers cannot tell a failure from an empty posture.
                Shared.Logger.LogException(Shared.Logger.LogLevel.Error, e, $"Posture check failed - policy: {policyParameters}");
            }

            return string.Empty;
        }

        /// <summary>
        /// Get identity parameters used to authenticate with the service.
        /// </summary>
        /// <param name="identityParameters">Identity parameters.</param>
        /// <returns>Parameters for trusted identity string (JSON).</returns>
        internal static string GetIdentityParameters(string identityParameters)
        {
            try
            {
                using (var parameters = new PostureCheckParams(identityParameters))
                {
                    // Same buffer, callback and failure rules as Check.
                    var identityParametersResult = NativeMethods.GetIdentityParameters(parameters.Parameters, Log);
                    return Shared.UTF8.ConvertFromUTF8(identityParametersResult);
                }
            }
            catch (Exception e)
            {
                Shared.Logger.LogException(Shared.Logger.LogLevel.Error, e, $"Getting identity parameters failed - parameters: {identityParameters}");
            }

            return string.Empty;
        }

        /// <summary>
        /// Convert posture levels as passed from the posture DLL to the logger.
        /// </summary>
        /// <param name="logLevel">Posture log level</param>
        /// <returns>Logger level</returns>
        private static Shared.Logger.LogLevel ConvertLoggerLevel(int logLevel)
        {
            // Values outside the enum fall through to Warning, so unknown native levels are still
            // logged.
            PostureLoglevel level = (PostureLoglevel)logLevel;
            switch (level)
            {
                case PostureLoglevel.ERROR:
                    return Shared.Logger.LogLevel.Error;
                case PostureLoglevel.WARNING:
                    return Shared.Logger.LogLevel.Warning;
                case PostureLoglevel.DEBUG:
                    return Shared.Logger.LogLevel.Debug;
                case PostureLoglevel.TRACE:
                    // TRACE output is routed to the lowest level, Trace.
                    return Shared.Logger.LogLevel.Trace;
                default:
                    return Shared.Logger.LogLevel.Warning;
            }
        }

        /// <summary>
        /// Logs a message using the GalvaRia Logger.
        /// </summary>
        /// <param name="logLevel">Posture log level.</param>
        /// <param name="message">Log message.</param>
        private static void Log(int logLevel, IntPtr message)
        {
            // The message pointer is decoded from UTF-8 before logging.
            Shared.Logger.LogWithLevel(ConvertLoggerLevel(logLevel), Shared.UTF8.ConvertFromUTF8(message));
        }

        /// <summary>
        /// Structure to assist in allocating and freeing memory.
        /// </summary>
        private sealed class PostureCheckParams : IDisposable
        {
            /// <summary>
            /// Policy parameters.
            /// </summary>
            [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Can't pass properties as ref")]
            internal IntPtr Parameters = IntPtr.Zero;

            internal PostureCheckParams(string parameters)
            {
                this.Parameters = Shared.UTF8.ConvertToUTF8(parameters);
            }

            /// <summary>
            /// Explicit implementation, so Dispose is reachable only through IDisposable, as the
            /// using blocks do.
            /// </summary>
            void IDisposable.Dispose()
            {
                // FreeUTF8 takes the field by reference, which is why Parameters is a field rather
                // than a property.
                Shared.UTF8.FreeUTF8(ref this.Parameters);
            }
        }

        /// <summary>
        /// PInvoke imports for the posture check library.
        /// </summary>
        private static class NativeMethods
        {
            /// <summary>
            /// Perform checks to get posture string.
            /// </summary>
            /// <param name="policy">Pointer to the policy (JSON).</param>
            /// <param name="logCallback">Logger callback.</param>
            /// <returns>Posture (JSON).</returns>
            [DllImport(PostureCheckDLLPath, EntryPoint = "Check")]
            [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory)]
            internal static extern IntPtr Check(IntPtr policy, LogCallback logCallback);

            /// <summary>
            /// Get identity parameters used to authenticate with the service.
            /// </summary>
            /// <param name="parameters">Pointer to the identity parameters.</param>
            /// <param name="logCallback">Logger callback.</param>
            /// <returns>Parameters for trusted identity string (JSON).</returns>
            [DllImport(PostureCheckDLLPath, EntryPoint = "GetIdentityParameters")]
            [DefaultDllImportSearchPaths(DllImportSearchPath.AssemblyDirectory)]
            internal static extern IntPtr GetIdentityParameters(IntPtr parameters, LogCallback logCallback);
        }
    }
}
