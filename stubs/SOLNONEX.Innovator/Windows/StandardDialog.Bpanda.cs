// Stand-in for the host's message boxes, result dialog and abort dialog as the Bpanda connector uses them: each keeps
// what it was given to show, so a caller can read the result the dialog would have shown.
using System.Collections.Generic;

namespace SOLNONEX.Innovator.Windows.StandardDialog
{
    public partial class Msg
    {
        /// <summary>The messages shown, in order (type, header, text).</summary>
        public static List<(ResultType Type, string Header, string Text)> Shown { get; } = new List<(ResultType, string, string)>();

        public static void Error(string text) => Shown.Add((ResultType.Error, null, text));

        public static void Error(string header, string text) => Shown.Add((ResultType.Error, header, text));

        public static void Warning(string text) => Shown.Add((ResultType.Warning, null, text));

        public static void Warning(string header, string text) => Shown.Add((ResultType.Warning, header, text));

        public static void Info(string text) => Shown.Add((ResultType.Info, null, text));

        public static void Info(string header, string text) => Shown.Add((ResultType.Info, header, text));
    }

    public partial class ResultDlg
    {
        public static void Show(object cmd, ResultType type, string header, string warnings, string errors) => Last = (type, header, null, errors ?? warnings);

    }

    /// <summary>A dialog with a cancel button shown while work runs in the background.</summary>
    public partial class AbortDialog
    {
        public string Text { get; set; }

        public string Title { get; set; }

        /// <summary>The user pressed cancel.</summary>
        public bool IsAborted { get; set; }

        public bool IsOpen { get; private set; }

        public bool? ShowDialog()
        {
            IsOpen = true;
            return !IsAborted;
        }

        public void Close() => IsOpen = false;
    }
}
