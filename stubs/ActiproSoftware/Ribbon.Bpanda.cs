// Stand-in for the Actipro ribbon and docking controls that the Bpanda connector uses (contextual tab group, tab, ribbon button, tool window).
using System;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/ribbon", "ActiproSoftware.Windows.Controls.Ribbon.Controls")]

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
    public partial class ContextualTabGroup : ItemsControl
    {
        public bool IsActive { get; set; }
    }

    public partial class Tab : ItemsControl
    {
        public bool IsSelected { get; set; }
    }
}

namespace ActiproSoftware.Windows.Controls.Docking
{
    public partial class ToolWindow : ContentControl
    {
        public void Activate() { }
    }

    public partial class DockingWindowEventArgs : EventArgs
    {
    }
}

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
    public partial class Button : System.Windows.Controls.Button
    {
        public string KeyTipAccessText { get; set; }
    }
}
