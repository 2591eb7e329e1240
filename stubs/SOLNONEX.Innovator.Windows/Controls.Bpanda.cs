// Stand-in for the host's dialog controls (modal dialog, header, button bar) and ribbon group that the Bpanda connector's XAML names.
using System.Windows;
using System.Windows.Controls;

namespace SOLNONEX.Innovator.Windows.Controls
{
    public partial class ModalDialog : Window
    {
    }

    public partial class DialogHeader : Control
    {
    }

    public partial class ButtonBar : ItemsControl
    {
    }
}

namespace SOLNONEX.Innovator.Windows.Public.Controls
{
    public partial class RibbonGroup : ItemsControl
    {
    }
}
