// Stand-in for the host's plug-in framework: the site (model, login, selection), requests, component registration.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.Util;
using SOLNONEX.Innovator.Util.Public;

namespace SOLNONEX.Innovator.ApplicationFramework.Public
{
    public partial class Ino
    {
        /// <summary>The site of the open model; the host (or a test, or the example) sets it.</summary>
        public static ModelDockSite Site { get; set; }

        public static Model Model => Site?.Model;
    }

    public partial class ModelDockSite
    {
        public Model Model { get; set; }
        public ModelLogin Login { get; set; } = new ModelLogin();
        public ElementSet Selection { get; set; } = new ElementSet();
    }

    public partial class Request
    {
        public Request(RequestType type)
        {
            Type = type;
        }

        public RequestType Type { get; set; }
        public string Error { get; set; }
    }

    public partial class ComponentDescription
    {
        public ComponentDescription(string description, bool a, bool b)
        {
            Description = description;
        }

        public string Description { get; }
    }

    public partial interface IApplicationComponent
    {
        ComponentDescription Description { get; }
        string Identifier { get; }
        void RequestHandler(ModelDockSite site, Request req);
    }

    public partial interface ICommandDispatchable
    {
        bool CanExeCmd(object sender, CanExecuteRoutedEventArgs e);
        bool ExecuteCmd(object sender, ExecutedRoutedEventArgs e);
    }

    public partial class GUIRegistration
    {
        /// <summary>The commands registered so far (the host puts them on its ribbon).</summary>
        public static List<ExtCommand> Commands { get; } = new List<ExtCommand>();

        public static void AddCommands(List<ExtCommand> commands) => Commands.AddRange(commands);
    }

    public partial class FrameworkManager
    {
        public static string GetIdentifier(Type type) => type.Assembly.GetName().Name;
    }
}

namespace SOLNONEX.Innovator.Util
{
    public partial class ModelLogin
    {
        public bool HasEditApplConfMode { get; set; }

        public bool IsReadOnly(ApplicationFramework.Public.ROMode mode, bool b = false) => false;
    }
}
