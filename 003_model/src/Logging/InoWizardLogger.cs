/*
 * Collects import messages and exceptions, tagged with the file being processed, and shows them in
 * a result dialog at the end. SetCurrentFilename is expected before logging for each file: once a
 * second file name is set, messages and exceptions are prefixed with their file name. Print
 * decides the dialog from what was gathered, with exceptions taking precedence over errors, errors
 * over warnings and warnings over plain info. Clear returns the logger to its fresh state for the
 * next run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Controls.ADClientAbleName;
using SOLNONEX.Innovator.Util.Public;
using SOLNONEX.Innovator.Util.Server;
using SOLNONEX.Innovator.Windows.StandardDialog;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Logging
{
    internal class InoWizardLogger : IInoApiLogger
    {
        /// <summary>
        /// Every logged message in arrival order, with duplicates rejected by the list's equality
        /// check at insertion.
        /// </summary>
        public List<ResultItem> ResultItems { get; set; }
        /// <summary>
        /// Exceptions grouped by the file name that was current when they were logged; the set
        /// keeps the same exception instance from being stored twice.
        /// </summary>
        private Dictionary<string, HashSet<Exception>> Exceptions { get; }
        private string Filename { get; set; }
        /// <summary>
        /// Becomes true once a second file name is set and stays true until Clear.
        /// </summary>
        private bool IsMultipleFile { get; set; }

        public InoWizardLogger()
        {
            ResultItems = new List<ResultItem>();
            Exceptions = new Dictionary<string, HashSet<Exception>>();
            ((IInoApiLogger) this).MessageElements = new ElementSet();
            ((IInoApiLogger) this).AddedElements = new ElementSet();
        }

        ElementSet IInoApiLogger.MessageElements { get; set; }
        ElementSet IInoApiLogger.AddedElements { get; set; }

        /// <summary>
        /// With a single file group the exceptions are returned without touching their Source; with
        /// several groups the file name is written into each exception's Source when multiple files
        /// were imported.
        /// </summary>
        List<Exception> IInoApiLogger.GetExceptions()
        {
            if (!Exceptions.Keys.Any())
                return new List<Exception>();

            if (Exceptions.Keys.Count == 1)
                return Exceptions.FirstOrDefault().Value.ToList();

            List<Exception> exceptions = new List<Exception>();
            foreach ((string filename, HashSet<Exception> loggedExceptions) in Exceptions)
            {
                foreach (Exception exception in loggedExceptions)
                {
                    if (IsMultipleFile)
                        exception.Source = filename;

                    exceptions.Add(exception);
                }
            }

            return exceptions;
        }

        /// <summary>
        /// Unlike GetMessages, these return bare messages in first-seen order with no file prefix.
        /// </summary>
        List<string> IInoApiLogger.GetErrors()
        {
            return GetResultItems(ResultItemType.Error);
        }

        List<string> IInoApiLogger.GetWarnings()
        {
            return GetResultItems(ResultItemType.Warning);
        }

        List<string> IInoApiLogger.GetInfos()
        {
            return GetResultItems(ResultItemType.Info);
        }

        /// <summary>
        /// Resetting Filename to empty means the next SetCurrentFilename does not mark the run as
        /// multi-file.
        /// </summary>
        void IInoApiLogger.Clear()
        {
            ResultItems.Clear();
            ((IInoApiLogger) this).MessageElements.Clear();
            ((IInoApiLogger) this).AddedElements.Clear();
            Exceptions.Clear();
            Filename = string.Empty;
            IsMultipleFile = false;
        }

        /// <summary>
        /// Exceptions short-circuit the normal report: only they are shown, as an import failure,
        /// and nothing else is appended.
        /// </summary>
        void IInoApiLogger.Print(object cmd)
        {
            StringBuilder sb = new StringBuilder();
            var exceptions = ((IInoApiLogger) this).GetExceptions();
            if (exceptions.Any())
            {
                sb.AppendLine(NlsBPMNImport.BPMNLoggerException);
                exceptions.ForEach(
                    e =>
                    {
                        // A Source set by GetExceptions becomes a "file: " prefix on each
                        // exception line.
                        if (!string.IsNullOrEmpty(e.Source))
                        {
                            sb.Append(e.Source);
                            sb.Append(": ");
                        }

                        sb.AppendLine(e.Message);
                    }
                );
                sb.AppendLine();

                ResultDlg.ShowImportError(cmd, NlsBPMNImport.BPMNErrImportFailed, null, sb.ToString());
                return;
            }

            var errors = GetAllResults(ResultItemType.Error, true);
            if (!string.IsNullOrEmpty(errors))
            {
                sb.AppendLine(NlsBPMNImport.BPMNLoggerError);
                sb.AppendLine(errors);
                sb.AppendLine();
            }

            var warnings = GetAllResults(ResultItemType.Warning, true);
            if (!string.IsNullOrEmpty(warnings))
            {
                sb.AppendLine(NlsBPMNImport.BPMNLoggerWarning);
                sb.AppendLine(warnings);
                sb.AppendLine();
            }

            var infos = GetAllResults(ResultItemType.Info, true);
            if (!string.IsNullOrEmpty(infos))
            {
                sb.AppendLine(NlsBPMNImport.BPMNLoggerInfo);
                sb.AppendLine(infos);
            }

            // Added elements are expanded with their synchronized counterparts only when there are
            // no errors, so the imported count shown below includes them.
            if (string.IsNullOrEmpty(errors) && ((IInoApiLogger) this).AddedElements != null &&
                ((IInoApiLogger) this).AddedElements.Any())
            {
                ((IInoApiLogger) this).AddedElements =
                    SyncUtils.ExpandListWithSynchronizedElements(((IInoApiLogger) this).AddedElements);
            }

            // Only the error case reports failure; warnings still count as success, and the
            // result-region button is offered only when elements were added.
            if (!string.IsNullOrEmpty(errors))
            {
                ResultDlg.ShowImportError(cmd, NlsBPMNImport.BPMNErrImportFailed, null, sb.ToString());
            }
            else if (!string.IsNullOrEmpty(warnings))
            {
                if (((IInoApiLogger) this).AddedElements != null && ((IInoApiLogger) this).AddedElements.Any())
                {
                    // The message joins the imported count with the finished-with-warnings text,
                    // for example "5 elements imported" followed by the warning notice.
                    ResultDlg.ShowImportSuccess(cmd, ResultType.Warning,
                        string.Format(NlsBPMNImport.NumberImported, ((IInoApiLogger) this).AddedElements.Count) + " " +
                        NlsBPMNImport.BPMNFinishedWithWarnings, CbShowInResultRegion,
                        NlsBPMNImport.AddResultRegion, sb.ToString());
                }
                else
                {
                    ResultDlg.ShowImportSuccess(cmd, ResultType.Warning,
                        NlsBPMNImport.BPMNFinishedWithWarnings, null, null, sb.ToString());
                }
            }
            else
            {
                if (((IInoApiLogger) this).AddedElements != null && ((IInoApiLogger) this).AddedElements.Any())
                {
                    ResultDlg.ShowImportSuccess(cmd, ResultType.Info,
                        string.Format(NlsBPMNImport.NumberImported, ((IInoApiLogger) this).AddedElements.Count),
                        CbShowInResultRegion, NlsBPMNImport.AddResultRegion, sb.ToString());
                }
                else
                {
                    ResultDlg.ShowImportSuccess(cmd, ResultType.Info, NlsBPMNImport.BPMNFinished, null,
                        null, sb.ToString());
                }
            }
        }

        void IInoApiLogger.LogInfo(ADClientAble ohContext, string message)
        {
            CreateResultItem(ohContext, message, ResultItemType.Info);
        }

        void IInoApiLogger.LogWarning(ADClientAble ohContext, string message)
        {
            CreateResultItem(ohContext, message, ResultItemType.Warning);
        }

        void IInoApiLogger.LogError(ADClientAble ohContext, string message)
        {
            CreateResultItem(ohContext, message, ResultItemType.Error);
        }

        /// <summary>
        /// Exceptions are grouped under the current file name, so a file name should be set before
        /// any are logged.
        /// </summary>
        void IInoApiLogger.LogException(ADClientAble ohContext, Exception ex)
        {
            if (!Exceptions.ContainsKey(Filename))
                Exceptions[Filename] = new HashSet<Exception>();

            if (!Exceptions[Filename].Contains(ex))
                Exceptions[Filename].Add(ex);
        }

        /// <summary>
        /// Builds the same sections as Print but leaves out exceptions and shows no dialog.
        /// </summary>
        string IInoApiLogger.GetMessages()
        {
            StringBuilder sb = new StringBuilder();

            var errors = GetAllResults(ResultItemType.Error, true);
            if (!string.IsNullOrEmpty(errors))
            {
                sb.AppendLine(NlsBPMNImport.BPMNLoggerError);
                sb.AppendLine(errors);
                sb.AppendLine();
            }

            var warnings = GetAllResults(ResultItemType.Warning, true);
            if (!string.IsNullOrEmpty(warnings))
            {
                sb.AppendLine(NlsBPMNImport.BPMNLoggerWarning);
                sb.AppendLine(warnings);
                sb.AppendLine();
            }

            var infos = GetAllResults(ResultItemType.Info, true);
            if (!string.IsNullOrEmpty(infos))
            {
                sb.AppendLine(NlsBPMNImport.BPMNLoggerInfo);
                sb.AppendLine(infos);
            }

            return sb.ToString();
        }

        /// <summary>
        /// The first call only stores the name; any later call, while a name is already set,
        /// switches on file prefixes.
        /// </summary>
        void IInoApiLogger.SetCurrentFilename(string filename)
        {
            if (!string.IsNullOrEmpty(Filename))
                IsMultipleFile = true;

            Filename = filename;
        }

        /// <summary>
        /// Filters by type, adds a "file: " prefix in multi-file runs, removes identical lines,
        /// sorts them if asked and joins the non-empty ones with line breaks; for example "b: x",
        /// "a: y", "a: y" becomes "a: y" then "b: x".
        /// </summary>
        private string GetAllResults(ResultItemType resultItemType, bool sorted = true)
        {
            StringBuilder sb = new StringBuilder();
            var items = ResultItems.Where(x => x.MessageType.Equals(resultItemType))
                .Select(x => (IsMultipleFile && !string.IsNullOrEmpty(x.Filename) ? x.Filename + ": " : string.Empty) + x.Message).Distinct();

            if (sorted)
                items = items.OrderBy(x => x);

            foreach (string resultItem in items)
            {
                if (!string.IsNullOrEmpty(resultItem))
                {
                    if (sb.Length > 0)
                        sb.AppendLine();
                    sb.Append(resultItem);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Button callback that sends the added elements to the element table tool window.
        /// </summary>
        private void CbShowInResultRegion()
        {
            WorkArea.SendAddCommandMessage(
                Ino.Site.GetToolWorkArea("InoElementTableWindow"),
                ((IInoApiLogger) this).AddedElements);
        }

        /// <summary>
        /// Each item remembers the file that was current when it was logged; a null context adds no
        /// message element.
        /// </summary>
        private void CreateResultItem(ADClientAble ohContext, string message, ResultItemType resultItemType)
        {
            ResultItem item = new ResultItem(ohContext)
            {
                Message = message,
                MessageType = resultItemType,
                Filename = Filename
            };

            if (!ResultItems.Contains(item))
                ResultItems.Add(item);

            if (ohContext != null && !((IInoApiLogger) this).MessageElements.Contains(ohContext))
                ((IInoApiLogger) this).MessageElements.Add(ohContext);
        }


        /// <summary>
        /// Keeps the first occurrence of each message text, so equal texts from different files or
        /// contexts collapse to one.
        /// </summary>
        private List<string> GetResultItems(ResultItemType type)
        {
            List<string> messageItems = new List<string>();
            foreach (var item in ResultItems)
            {
                if (type == item.MessageType && !messageItems.Contains(item.Message))
                    messageItems.Add(item.Message);
            }

            return messageItems;
        }
    }
}
