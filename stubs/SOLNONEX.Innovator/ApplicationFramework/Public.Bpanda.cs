// Stand-in for the host's main window, docking site, ribbon and work areas as the Bpanda connector uses them: tool windows
// keep their content, the site keeps its tool work areas, the ribbon keeps its contextual tab groups.
using System.Collections.Generic;
using ActiproSoftware.Windows.Controls.Docking;

namespace SOLNONEX.Innovator.ApplicationFramework.Public
{
    public enum WindowPosition
    {
        Left,
        Top,
        Right,
        Bottom,
    }

    public partial class Ino
    {
        public static DockingManager DockingManager { get; } = new DockingManager();

        public static Ribbon Ribbon { get; } = new Ribbon();

        /// <summary>The host runs in debug mode.</summary>
        public static bool Debug { get; set; }
    }

    public partial class Ribbon
    {
        public List<object> ContextualTabGroups { get; } = new List<object>();
    }

    public partial class DockingManager
    {
        public event System.EventHandler<DockingWindowEventArgs> WindowActivated;

        public void OnWindowActivated(object window) => WindowActivated?.Invoke(window, new DockingWindowEventArgs());
    }

    public partial class ModelDockSite
    {
        /// <summary>The work areas shown in tool windows.</summary>
        public List<object> ToolWorkAreas { get; } = new List<object>();

        public ToolWindow CreateToolWindow(string header, object image, string toolTip, object workArea)
        {
            ToolWorkAreas.Add(workArea);
            return new ToolWindow { Content = workArea, ToolTip = toolTip };
        }

        public void Dock(ToolWindow toolWindow, WindowPosition position, bool open)
        {
        }
    }

    public partial class WorkArea
    {
        public static void Activate(object workArea) { }
    }
}
