// Stand-in for the host's ribbon manager: the host's ribbon groups by name, and buttons created in them for a command.
using System.Collections.Generic;
using SOLNONEX.Innovator.Util.Public;
using SOLNONEX.Innovator.Windows.Public.Controls;

namespace SOLNONEX.Innovator.Util.Windows
{
    public partial class RibbonManager
    {
        private static readonly Dictionary<string, RibbonGroup> GROUPS = new Dictionary<string, RibbonGroup>();

        public static RibbonGroup GetRibbonGroup(string name)
        {
            if (!GROUPS.TryGetValue(name, out var group))
            {
                GROUPS[name] = group = new RibbonGroup { Name = name };
            }
            return group;
        }

        public static ActiproSoftware.Windows.Controls.Ribbon.Controls.Button CreateRibbonButton(RibbonGroup group, ExtCommand command)
        {
            var button = new ActiproSoftware.Windows.Controls.Ribbon.Controls.Button { Content = command.Text, Tag = command, ToolTip = command.ToolTipText };
            group.Items.Add(button);
            return button;
        }
    }
}
