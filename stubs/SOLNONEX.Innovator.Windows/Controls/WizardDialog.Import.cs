// Stand-in for the host's wizard dialog window (the frame of the BPMN import wizard) and its help-topic helper.
using System.Windows;

namespace SOLNONEX.Innovator.Windows.Controls
{
    public partial class WizardDialog : Window
    {
    }
}

namespace SOLNONEX.Innovator.Util.Help
{
    public static partial class HelpStarterExtension
    {
        /// <summary>Connects the window with its page of the host's help (F1); the stand-in keeps the topic.</summary>
        public static void CreateHelpStarter(this FrameworkElement element, string topic)
        {
            element.Tag ??= topic;
        }
    }
}
