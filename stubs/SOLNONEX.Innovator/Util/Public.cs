// Stand-in for the host's selection set and ribbon command.
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2meta;

namespace SOLNONEX.Innovator.Util.Public
{
    public partial class ElementSet : List<ADClientAble>
    {
    }

    /// <summary>A ribbon command; the host hands it to the component's ICommandDispatchable as the event's command.</summary>
    public partial class ExtCommand : System.Windows.Input.ICommand
    {
        public ExtCommand(string identifier, string text)
        {
            Identifier = identifier;
            Text = text;
        }

        public string Identifier { get; }
        public string Text { get; }
        public object LargeImageSource { get; set; }
        public object SmallImageSource { get; set; }
        public string ToolTipText { get; set; }
        public object Tag { get; set; }

        public event System.EventHandler CanExecuteChanged;

        /// <summary>The host asks the component (CanExeCmd); a command on its own is always available.</summary>
        public bool CanExecute(object parameter) => true;

        /// <summary>The host routes the command to the component (ExecuteCmd); the command itself does nothing.</summary>
        public void Execute(object parameter)
        {
        }
    }
}
