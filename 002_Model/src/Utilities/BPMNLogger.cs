/*
 * Writes export messages to the trace and keeps warnings in memory until they are cleared. One
 * shared instance serves all callers, and every access to the warning list is locked.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Utilities
{
    /// <summary>
    ///     Logger of the BPMN export: traces the infos and collects the warnings of one export.
    /// </summary>
    public class BPMNLogger : IBPMNLoggerInterface
    {
        #region Lazy Singleton (thread-safe)
        /// <summary>
        /// Lazy creates the single instance on first access and is thread-safe by default.
        /// </summary>
        private static readonly Lazy<BPMNLogger> LAZY = new Lazy<BPMNLogger>(() => new BPMNLogger());
        public static BPMNLogger Instance => LAZY.Value;
        #endregion Lazy Singleton (thread-safe)

        private readonly List<string> _warnings = new List<string>();

        private BPMNLogger()
        {
        }

        public void LogInfo(string message)
        {
            Trace.WriteLine(message, "BPMNExport");
        }

        public void LogWarning(string message)
        {
            Trace.WriteLine(message, "BPMNExport warning");
            // Only warnings are stored; infos go to the trace alone.
            lock (_warnings)
            {
                _warnings.Add(message);
            }
        }

        public string GetAllWarnings()
        {
            lock (_warnings)
            {
                // With no warnings this returns an empty string.
                return string.Join(Environment.NewLine, _warnings);
            }
        }

        public void ClearAll()
        {
            lock (_warnings)
            {
                _warnings.Clear();
            }
        }
    }
}
