/*
 * Collects info, warning and error messages in three lists and turns them into result dialogs or
 * message boxes. Callers log through the shared lazily created Instance, and messages pile up
 * until a Print or ClearAll. CollectErrors builds one report with sections for errors, warnings
 * and infos. Both Print overloads merge this logger's report with the shared instance's, clear
 * both loggers, and pick the dialog by severity: errors first, then warnings, then infos.
 */
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.Nls;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using SOLNONEX.Innovator.Windows.StandardDialog;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector;

/// <summary>
/// Utility class used to log and display messages on the UI.
/// Used as a singleton.
/// </summary>
public class BpandaConnectorLogger
{
    internal static BpandaConnectorLogger Instance => INSTANCE.Value;

    /// <summary>
    /// Lazy&lt;T&gt; creates the single instance on first access of Instance.
    /// </summary>
    private static readonly System.Lazy<BpandaConnectorLogger> INSTANCE = new(() => new BpandaConnectorLogger());

    private System.Collections.Generic.List<string> _allInfos = new();
    private System.Collections.Generic.List<string> _allWarnings = new();
    private System.Collections.Generic.List<string> _allErrors = new();

    internal void LogInfo(string message)
    {
            _allInfos.Add(message);
    }

    /// <summary>
    /// Warnings and errors also go to the tracer, while infos are only stored.
    /// </summary>
    internal void LogWarning(string message)
    {
            _allWarnings.Add(message);
            Utils.TracerOut(message);
    }

    internal void LogError(string error)
    {
            _allErrors.Add(error);
            Utils.TracerOut(error);
    }

    /// <summary>
    /// Joins messages with a blank line between them, so ["a","b"] gives "a\n\nb" and an empty list
    /// gives an empty string.
    /// </summary>
    public string GetAllInfos()
    {
        string allInfos = string.Empty;

        foreach (var info in _allInfos)
        {
            if (!string.IsNullOrEmpty(allInfos))
                allInfos += "\n\n";
            allInfos += info;
        }

        return allInfos;
    }

    public string GetAllWarnings()
    {
        string allWarnings = string.Empty;

        foreach (var warnings in _allWarnings)
        {
            if (!string.IsNullOrEmpty(allWarnings))
                allWarnings += "\n\n";
            allWarnings += warnings;
        }

        return allWarnings;
    }

    private string CollectErrors()
    {
        var sb = new System.Text.StringBuilder();

        if (_allErrors.Count > 0)
        {
            if (_allWarnings.Any() || _allInfos.Any())
                sb.AppendLine(NlsBpandaConnector.LoggerError);

            sb.AppendLine(GetAllErrors());

            if (_allWarnings.Any() || _allInfos.Any())
                sb.AppendLine();
        }

        if (_allWarnings.Count > 0)
        {
            sb.AppendLine(NlsBpandaConnector.LoggerWarning);
            sb.AppendLine(GetAllWarnings());
            sb.AppendLine();
        }

        if (_allInfos.Count > 0)
        {
            sb.AppendLine(NlsBpandaConnector.LoggerInfo);
            sb.AppendLine(GetAllInfos());
        }

        return sb.ToString().Trim();
    }

    private string GetAllErrors()
    {
        string allErrors = string.Empty;

        foreach (var error in _allErrors)
        {
            if (!string.IsNullOrEmpty(allErrors))
                allErrors += "\n\n";
            allErrors += error;
        }

        return allErrors;
    }

    /// <summary>
    /// Replaces the lists rather than clearing them.
    /// </summary>
    public void ClearAll()
    {
        _allInfos = new System.Collections.Generic.List<string>();
        _allWarnings = new System.Collections.Generic.List<string>();
        _allErrors = new System.Collections.Generic.List<string>();
    }

    public void Print(object cmd, string filename, bool isModeExport, string header = null)
    {
        // Both values hold the shared instance's full report. They are blanked when this logger is
        // the shared instance, so its messages are not appended twice.
        var allInfosStatic = Instance.CollectErrors();
        var allWarningsStatic = Instance.CollectErrors();
        if (Equals(Instance))
        {
            allInfosStatic = string.Empty;
            allWarningsStatic = string.Empty;
        }

        // allErrors and allWarnings are built the same way, so both hold this logger's report
        // followed by the shared one.
        var allErrors = CollectErrors() + (string.IsNullOrEmpty(allInfosStatic) ? string.Empty : System.Environment.NewLine + allInfosStatic);
        var allWarnings = CollectErrors() + (string.IsNullOrEmpty(allWarningsStatic) ? string.Empty : System.Environment.NewLine + allWarningsStatic);

        // isok is true when either logger holds an error. firsterror prefers this logger's first
        // error over the shared one's.
        bool isok = _allErrors.Count > 0 || Instance._allErrors.Count > 0;
        bool iswarn = _allWarnings.Count > 0 || Instance._allWarnings.Count > 0;
        var firsterror = _allErrors.Any() ? _allErrors[0] : Instance._allErrors.Any() ? Instance._allErrors[0] : null;

        // Both loggers are cleared before any dialog opens, so each message is shown only once.
        ClearAll();
        Instance.ClearAll();

        cmd ??= NlsBpandaConnector.BpandaToolWinHeader;

        // Without a header, the export or import result dialogs are used. With a header, the
        // generic dialog below is used.
        if (string.IsNullOrEmpty(header))
        {
            if (isModeExport)
            {
                if (isok)
                {
                    // An empty first error is replaced by the report when that report is under 250
                    // characters, with the detail then dropped. Otherwise it is replaced by a
                    // generic failure text. A main text of 250 or more characters is dropped, and
                    // the detail is dropped when it equals the main text.
                    var main = firsterror;
                    if (string.IsNullOrEmpty(main))
                    {
                        if (allErrors.Length < 250)
                        {
                            main = allWarnings;
                            allErrors = null;
                        }
                        else
                            main = Innovator.Nls.NlsDlg.ExportFailed;
                    }

                    if (main.Length >= 250)
                        main = null;

                    if (string.Equals(main?.Trim(), allErrors?.Trim()))
                        allErrors = null;

                    ResultDlg.ShowExportError(cmd, main, null, allErrors);
                }
                else
                {
                    if (iswarn)
                        ResultDlg.ShowExportSuccess(
                            cmd,
                            ResultType.Warning,
                            NlsBpandaConnector.FinishedExportWithWarnings,
                            filename,
                            allErrors);
                    else
                        ResultDlg.ShowExportSuccess(
                            cmd,
                            ResultType.Info,
                            NlsBpandaConnector.FinishedExport,
                            filename,
                            allErrors);
                }
            }
            else
            {
                if (isok)
                {
                    var main = firsterror;
                    ResultDlg.ShowImportError(cmd, main, null, allErrors);
                }
                else
                {
                    if (iswarn)
                        ResultDlg.ShowImportSuccess(
                            cmd,
                            ResultType.Warning,
                            NlsBpandaConnector.FinishedImportWithWarnings,
                            null,
                            null,
                            allErrors);
                    else
                        ResultDlg.ShowImportSuccess(
                            cmd,
                            ResultType.Info,
                            NlsBpandaConnector.FinishedImport,
                            null,
                            null,
                            allErrors);
                }
            }

            return;
        }

        // With a header, a report under 250 characters becomes the message with no detail: a
        // 100-character report is shown directly, while a 300-character one moves to the detail
        // part.
        if (allWarnings.Length < 250)
            allErrors = null;
        else
            allWarnings = null;

        if (isok)
            ResultDlg.Show(cmd, ResultType.Error, header, allWarnings, allErrors);
        else
        {
            if (iswarn)
                ResultDlg.Show(cmd, ResultType.Warning, header, allWarnings, allErrors);
            else
                ResultDlg.Show(cmd, ResultType.Info, header, allWarnings, allErrors);
        }
    }

    /// <summary>
    /// Checks both this logger and the shared instance. Infos are ignored.
    /// </summary>
    public bool HasErrorsOrWarnings()
    {
        var isok = _allErrors.Any() || Instance._allErrors.Any();
        var iswarn = _allWarnings.Any() || Instance._allWarnings.Any();

        return isok || iswarn;
    }

    /// <summary>
    /// Shows one message box whose severity is the highest present among errors, warnings and
    /// infos. With nothing logged, it shows the header as an info only when a header is given.
    /// </summary>
    public void Print(string header = null)
    {
        var isok = _allErrors.Any() || Instance._allErrors.Any();
        var iswarn = _allWarnings.Any() || Instance._allWarnings.Any();
        var isinfos = _allInfos.Any() || Instance._allInfos.Any();

        var allInfosStatic = Instance.CollectErrors();
        if (Equals(Instance))
            allInfosStatic = string.Empty;

        var allInfos = CollectErrors() + (string.IsNullOrEmpty(allInfosStatic) ? string.Empty : System.Environment.NewLine + allInfosStatic);

        ClearAll();
        Instance.ClearAll();

        if (isok)
        {
            if (!string.IsNullOrEmpty(header))
                Msg.Error(header, allInfos);
            else
                Msg.Error(allInfos);

            return;
        }
        
        if (iswarn)
        {
            if (!string.IsNullOrEmpty(header))
                Msg.Warning(header, allInfos);
            else
                Msg.Warning(allInfos);

            return;
        }
        
        if (isinfos)
        {
            if (!string.IsNullOrEmpty(header))
                Msg.Info(header, allInfos);
            else
                Msg.Info(allInfos);

            return;
        }
        
        if (!string.IsNullOrEmpty(header))
            Msg.Info(header);
    }
}
