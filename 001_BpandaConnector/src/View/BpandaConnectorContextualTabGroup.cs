/*
 * Defines a ribbon contextual tab group whose content and layout come from its paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.View
{
    /// <summary>
    /// Interaction logic for BpandaConnectorContextualTabGroup.xaml
    /// </summary>
    public partial class BpandaConnectorContextualTabGroup : ContextualTabGroup
    {
        public BpandaConnectorContextualTabGroup()
        {
            // Loads the XAML-declared content; without this call the tab group would stay empty.
            InitializeComponent();
        }
    }
}
