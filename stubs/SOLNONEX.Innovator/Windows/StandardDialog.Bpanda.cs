// Stand-in for the host's message boxes, result dialog and abort dialog as the Bpanda connector uses them: the result
// dialog keeps what it was given to show, so a caller can read the result it would have shown; message boxes show nothing.

namespace SOLNONEX.Innovator.Windows.StandardDialog
{
    public partial class Msg
    {
        public static void Error(string text) { }

        public static void Error(string header, string text) { }

        public static void Warning(string text) { }

        public static void Warning(string header, string text) { }

        public static void Info(string text) { }

        public static void Info(string header, string text) { }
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

        public bool? ShowDialog()
        {
            return !IsAborted;
        }

        public void Close() { }
    }
}
