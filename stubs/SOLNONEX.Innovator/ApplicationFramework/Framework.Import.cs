// Stand-in for the host's framework and UI services that the BPMN import calls: main window, messages, result and ask
// dialogs, busy cursor, work areas, error handling, texts. Dialogs keep what they were given and answer as set.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.Util.Public;

namespace SOLNONEX.Innovator.ApplicationFramework.Public
{
    public partial class Ino
    {
        /// <summary>The host's main window.</summary>
        public static System.Windows.Window Window => System.Windows.Application.Current?.MainWindow;
    }

    public partial class Request
    {
        public static void SendShowTextInfoRequest(string title, string text, bool show, bool append) { }
    }

    public partial class FrameworkManager
    {
        public static void HandleException(Exception exception, string location) { }
    }

    public partial class ModelDockSite
    {
        /// <summary>The tool window of the given name.</summary>
        public string GetToolWorkArea(string name) => name;
    }

    public partial class WorkArea
    {
        public static void SendAddCommandMessage(object workArea, ElementSet elements) { }
    }
}

namespace SOLNONEX.Innovator.Util.Public
{
    public partial class ExtCommand
    {
        public string LabelTitle => Text;
    }

    public partial class ElementSet
    {
        public ElementSet()
        {
        }

        public ElementSet(ELElement element)
        {
            if (element is ADClientAble client)
            {
                Add(client);
            }
        }
    }

    public partial class SyncUtils
    {
        /// <summary>The elements with the diagrams synchronized with them (the stand-in has no synchronized views).</summary>
        public static ElementSet ExpandListWithSynchronizedElements(ElementSet elements)
        {
            var result = new ElementSet();
            result.AddRange(elements.Distinct());
            return result;
        }
    }
}

namespace SOLNONEX.Innovator.Util.Server
{
    public partial class ServerUtil
    {
        /// <summary>The display name of an enum value.</summary>
        public static string GetEnumName(K_ENUM kind, int value, SrvContext context)
        {
            var type = kind switch
            {
                K_ENUM.BP_EVENT_TYPE_LABEL => typeof(K_BP_EVENT_TYPE),
                K_ENUM.E_K_VATTR => typeof(K_VATTR),
                K_ENUM.ENUM_BC_EXPRESSION_TYPE => typeof(K_BC_EXPRESSION_TYPE),
                K_ENUM.ENUM_BP_DATA_OBJECT_TYPE => typeof(K_BP_DATA_OBJECT_TYPE),
                K_ENUM.ENUM_BP_EVENTDEFINITION_TYPE => typeof(K_BP_EVENTDEFINITION_TYPE),
                K_ENUM.ENUM_BP_GATEWAY_TYPE => typeof(K_BP_GATEWAY_TYPE),
                K_ENUM.ENUM_BP_TASKNODE_TYPE => typeof(K_BP_TASKNODE_TYPE),
                _ => null
            };
            return type != null && Enum.IsDefined(type, value) ? Enum.GetName(type, value) : value.ToString();
        }
    }
}

namespace SOLNONEX.Innovator.Util
{
    public partial class ModelLogin
    {
        /// <summary>Whether the model is open for translation only.</summary>
        public static bool InTranslation { get; set; }
    }
}

namespace SOLNONEX.Innovator.Util.ConfigurationFile
{
    /// <summary>The host's internal debug log.</summary>
    public partial class InternalDebug
    {
        public static InternalDebug Log { get; } = new InternalDebug();

        public void WritingIniFileErrorOut(string file, Exception exception) { }
    }
}

namespace SOLNONEX.Innovator.Util.Document
{
    public partial class FlowDocXML
    {
        /// <summary>Adds the presentation namespace that a stored flow document may lack.</summary>
        public static string Repair(string flowDocument, bool addNamespace)
        {
            const string ns = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
            return addNamespace && !flowDocument.Contains(ns) ? flowDocument.Replace("<FlowDocument", "<FlowDocument xmlns=\"" + ns + "\"") : flowDocument;
        }
    }

    public partial class RichTextPropertyGetter
    {
        private readonly System.Windows.Documents.FlowDocument _document;

        public RichTextPropertyGetter(System.Windows.Documents.FlowDocument document)
        {
            _document = document;
        }

        public string GetPlainText() => new System.Windows.Documents.TextRange(_document.ContentStart, _document.ContentEnd).Text;
    }
}

namespace SOLNONEX.Innovator.Windows.StandardDialog
{
    public enum AskBoxResult
    {
        Yes = 1,
        No = 2,
        Cancel = 3,
    }

    public partial class AskBox
    {
        /// <summary>The answer the box gives (the user's choice).</summary>
        public static AskBoxResult Answer { get; set; } = AskBoxResult.Yes;

        public static AskBoxResult Show(string title, string text, AskBoxButtons buttons) => Answer;
    }

    public partial class ResultDlg
    {
        public static void ShowImportError(object cmd, string message, string file, string log) => Last = (ResultType.Error, message, file, log);

        public static void ShowImportSuccess(object cmd, ResultType type, string message, Action showResult, string showResultText, string log) => Last = (type, message, null, log);
    }

    public partial class StdDialogs
    {
        public static void Error(string title, string header, string text, object owner) => ResultDlg.ShowImportError(null, header, null, text);
    }
}

namespace SOLNONEX.Innovator.Nls
{
    public partial class NlsText
    {
        public static string Get(string format, params object[] args) => string.Format(format, args);
    }

    public partial class NlsErr
    {
        public static string NoReadOnlyPlugin => "The plug-in cannot work with a read-only login.";
        public static string NoGuestPlugin => "The plug-in cannot work with a guest login.";
    }
}

namespace SOLNONEX.Innovator.API.icw2meta
{
    /// <summary>An element as the host's name lists show it: name, symbol, access.</summary>
    public partial class ADClientAbleNameItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string DisplayName { get; set; }
        public bool HasAccess { get; set; }
        public object NodeSymbol { get; set; }
        public List<string> SeqText { get; set; }
        public object TextColour { get; set; }
        public bool ShowIcon { get; set; }
        public ADM2AttrModifyAble RenameElement { get; set; }

        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
