/*
 * Finds this product's processes by executable name. The GetOne methods return the id of the first
 * match in the active console session, trying names in list order. GetSylaRioProcesses lazily
 * yields a snapshot of every match in any session. Every lookup goes through the two private
 * helpers, and both paths share the four names in sylaRioProcessNames. Callers get plain ints or
 * ProcessInfo copies, never Process objects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using Shared.Native.Kernel32;

namespace Shared
{
    public static class ProcessHelper
    {
        const string EngineName = "milaren";
        const string StreemName = "streem";
        const string UIName = "galvaria";
        const string NorreToName = "norreto";
        /// <summary>
        /// Order matters for the single-id lookups: an engine process in the console session is
        /// reported before a streem, galvaria or norreto one.
        /// </summary>
        static readonly string[] sylaRioProcessNames = { EngineName, StreemName, UIName, NorreToName };

        // This is used to pass in the process ID in the SetCtrHandler event
        // ProcessRaised is used in case the file was opened by the default program which will use 0 as the process ID in SetCtrlHandler event
        public const int ProcessRaisedId = 0;

        /// <summary>
        /// A supplied list is extended in place with the four shared names, so its own entries are
        /// searched first; passing ["rallelin"] tries rallelin, then milaren, streem, galvaria and
        /// norreto. Returns null when none of them runs in the console session.
        /// </summary>
        public static int? GetOneSylaRioProcessId(Action<string> logger, List<string> processNames = null)
        {
            processNames = processNames ?? new List<string> { };

            processNames.AddRange(sylaRioProcessNames);
            return GetOneMilarenProcessId(processNames, logger);
        }

        public static int? GetMilarenEngineProcessId(Action<string> logger)
        {
            return GetOneMilarenProcessId(new List<string> { EngineName }, logger);
        }

        public static int? GetOneRalleLinProcessId(Action<string> logger)
        {
            return GetOneMilarenProcessId(new List<string> { "rallelin" }, logger);
        }

        public static IEnumerable<ProcessInfo> GetSylaRioProcesses()
        {
            return GetProcessesByName(sylaRioProcessNames);
        }

        static int? GetOneMilarenProcessId(List<string> processNames, Action<string> logger)
        {
            logger($"Getting one process");

            // uint.MaxValue (0xFFFFFFFF) is what WTSGetActiveConsoleSessionId reports when no
            // session is attached to the physical console.
            var activeConsoleSessionId = NativeMethods.WTSGetActiveConsoleSessionId();
            if (activeConsoleSessionId == uint.MaxValue)
            {
                logger("Failed to get interactive session id to enumerate instances");
                return null;
            }
            logger($"Found interactive session to enumerate instances - id: {activeConsoleSessionId}");
            logger($"Looking for processes called: {string.Join(", ", processNames)}");
            foreach (var processName in processNames)
            {
                foreach (var process in Process.GetProcessesByName(processName))
                {
                    try
                    {
                        // Only the active console session counts; copies of the same program in
                        // other sessions are passed over.
                        if (process.SessionId == activeConsoleSessionId)
                        {
                            logger($"Found process - id: {process.Id}, name: {processName}");
                            return process.Id;
                        }
                    }
                    catch (Exception exception)
                    {
                        logger($"Failed getting information about a process - exception: {exception}");
                        // A failure reading any process ends the whole search with ProcessRaisedId
                        // (0), not null, so the remaining processes and names are not tried.
                        return ProcessRaisedId;
                    }
                }
            }

            logger($"No processes found");
            return null;
        }

        /// <summary>
        /// Iterator: Process.GetProcesses runs on the first MoveNext, not at the call. The finally
        /// block disposes every Process in the snapshot when enumeration ends or the enumerator is
        /// disposed, which foreach does even on break.
        /// </summary>
        static IEnumerable<ProcessInfo> GetProcessesByName(string[] processNames)
        {
            // Case-insensitive set, so "Milaren" and "milaren" both match; ProcessName carries no ".exe"
            // suffix.
            var names = new HashSet<string>(processNames, StringComparer.OrdinalIgnoreCase);
            var processes = Process.GetProcesses();
            try
            {
                foreach (var p in processes)
                {
                    if (names.Contains(p.ProcessName))
                    {
                        // Id, name and session are copied out so the result stays usable after the
                        // Process objects are disposed.
                        yield return new ProcessInfo(p.Id, p.ProcessName, p.SessionId);
                    }
                }
            }
            finally
            {
                foreach (var p in processes)
                {
                    p.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Read-only snapshot of one process as seen during enumeration; it does not follow the process
    /// afterwards.
    /// </summary>
    public class ProcessInfo
    {
        public int ProcessId { get; private set; }

        public string ProcessName { get; private set; }

        public int SessionId { get; private set; }

        public ProcessInfo(int processId, string processName, int sessionId)
        {
            ProcessId = processId;
            ProcessName = processName;
            SessionId = sessionId;
        }
    }
}
