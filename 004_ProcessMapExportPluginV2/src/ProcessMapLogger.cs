/*
 * Collects info, warning and error messages for an export in one process-wide instance and shows
 * them in a result dialog at the end. Messages build up in three lists until ClearAll replaces
 * them. Print groups them errors first, then warnings, then infos, each under a localized heading,
 * and picks the dialog by the most severe level present.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Windows.StandardDialog;

namespace SOLNONEX.Innovator.Plugins.ProcessMapExport
{
    internal class ProcessMapLogger
    {
        /// <summary>
        /// Lazy creates the single instance on the first read of Instance; its default mode makes
        /// that creation thread-safe.
        /// </summary>
        private static readonly Lazy<ProcessMapLogger> INSTANCE = new Lazy<ProcessMapLogger>(() => new ProcessMapLogger());
        private List<string> _allInfos = new List<string>();
        private List<string> _allWarnings = new List<string>();
        private List<string> _allErrors = new List<string>();

        private ProcessMapLogger()
        {
        }
        internal static ProcessMapLogger Instance => INSTANCE.Value;

        internal void LogInfo(string message)
        {
            _allInfos.Add(message);
        }

        internal void LogWarning(string message)
        {
            _allWarnings.Add(message);
        }

        internal void LogError(string error)
        {
            _allErrors.Add(error);
        }

        /// <summary>
        /// Joins entries with a blank line between them, so ["a","b"] gives "a\n\nb"; because the
        /// separator check looks at the text built so far, ["","b"] gives just "b", and an empty
        /// list gives an empty string.
        /// </summary>
        public string GetAllInfos()
        {
            var logEntry = string.Empty;
            foreach (var item in _allInfos)
            {
                if (!string.IsNullOrEmpty(logEntry))
                {
                    logEntry += "\n\n";
                }
                logEntry += item;
            }

            return logEntry;
        }

        public string GetAllWarnings()
        {
            var logEntry = string.Empty;
            foreach (var item in _allWarnings)
            {
                if (!string.IsNullOrEmpty(logEntry))
                {
                    logEntry += "\n\n";
                }
                logEntry += item;
            }

            return logEntry;
        }

        public string GetAllErrors()
        {
            var logEntry = string.Empty;
            foreach (var item in _allErrors)
            {
                if (!string.IsNullOrEmpty(logEntry))
                {
                    logEntry += "\n\n";
                }
                logEntry += item;
            }

            return logEntry;
        }

        /// <summary>
        /// Messages from earlier runs stay in the lists until this is called.
        /// </summary>
        public void ClearAll()
        {
            _allInfos = new List<string>();
            _allWarnings = new List<string>();
            _allErrors = new List<string>();
        }

        public void Print(object cmd, string filename)
        {
            var logEntry = new StringBuilder();
            if (_allErrors.Count > 0)
            {
                logEntry.AppendLine(NlsProcessMap.LoggerError);
                logEntry.AppendLine(GetAllErrors());
                logEntry.AppendLine();
            }

            if (_allWarnings.Count > 0)
            {
                logEntry.AppendLine(NlsProcessMap.LoggerWarning);
                logEntry.AppendLine(GetAllWarnings());
                logEntry.AppendLine();
            }

            if (_allInfos.Count > 0)
            {
                logEntry.AppendLine(NlsProcessMap.LoggerInfo);
                logEntry.AppendLine(GetAllInfos());
            }
            var log = logEntry.ToString();

            // Any error forces the failure dialog, which gets no file name; otherwise any warning
            // gives a warning dialog, and only a run with neither shows plain information.
            if (_allErrors.Count > 0)
            {
                ResultDlg.ShowExportError(cmd, NlsProcessMap.ErrExportFailed, null, log);
            }
            else if (_allWarnings.Count > 0)
            {
                ResultDlg.ShowExportSuccess(cmd, ResultType.Warning, NlsProcessMap.FinishedWithWarnings, filename, log);
            }
            else
            {
                ResultDlg.ShowExportSuccess(cmd, ResultType.Information, NlsProcessMap.Finished, filename, log);
            }
        }
    }
}
