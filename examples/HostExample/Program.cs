// The host's part, and no more: opens a new, empty model of the host stand-in as the site's model, loads the
// four plug-in assemblies, finds their IApplicationComponent classes as the host does, sends each its start request
// and the licence check, and runs the commands of each plug-in that passes the check through its
// ICommandDispatchable. The stand-in's licence answer stays "not licensed", so here every plug-in is refused.
// It runs where WPF runs (the commands' event arguments are WPF types).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using SOLNONEX.Innovator.API.srv.excellence;
using SOLNONEX.Innovator.ApplicationFramework.ContentManager.Intern;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Util.Public;

namespace SOLNONEX.Innovator.Examples
{
    internal static class Program
    {
        private static readonly string[] PlugIns =
        {
            "SOLNONEX.Innovator.Plugins.BPMNExport",
            "SOLNONEX.Innovator.Plugins.BPMNImport",
            "SOLNONEX.Innovator.Plugins.ProcessMapExport",
            "SOLNONEX.Innovator.Plugins.BpandaConnector",
        };

        [STAThread]
        private static void Main()
        {
            var site = new InternalModelDockSite { Model = new ExcellenceModel() };
            Ino.Site = site;

            foreach (var name in PlugIns)
            {
                var assembly = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, name + ".dll"));
                foreach (var type in assembly.GetExportedTypes().Where(t => typeof(IApplicationComponent).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    var component = (IApplicationComponent)Activator.CreateInstance(type);
                    Console.WriteLine($"{component.Identifier}: {component.Description?.Description}");
                    int registered = GUIRegistration.Commands.Count;
                    component.RequestHandler(site, new Request(RequestType.INITIALIZE));

                    string refusal = Refusal(component, site);
                    if (refusal != null)
                    {
                        Console.WriteLine($"  refused: {refusal}");
                        continue;
                    }

                    foreach (var command in GUIRegistration.Commands.Skip(registered))
                    {
                        RunCommand(component as ICommandDispatchable, command);
                    }
                }
            }
        }

        /// <summary>The host's licence and login check before a plug-in may work.</summary>
        private static string Refusal(IApplicationComponent component, ModelDockSite site)
        {
            foreach (var type in new[] { RequestType.CONTEXT_VERIFY, RequestType.CanClose })
            {
                var request = new Request(type);
                component.RequestHandler(site, request);
                if (!string.IsNullOrEmpty(request.Error))
                {
                    return request.Error;
                }
            }
            return null;
        }

        /// <summary>What the ribbon does with a button: asks the component whether the command can run, then runs it.</summary>
        private static void RunCommand(ICommandDispatchable dispatcher, ExtCommand command)
        {
            var canExecute = (CanExecuteRoutedEventArgs)Create(typeof(CanExecuteRoutedEventArgs), command);
            dispatcher.CanExeCmd(command, canExecute);
            Console.WriteLine($"  {command.Identifier}: {(canExecute.CanExecute ? "runs" : "disabled for this selection")}");
            if (canExecute.CanExecute)
            {
                dispatcher.ExecuteCmd(command, (ExecutedRoutedEventArgs)Create(typeof(ExecutedRoutedEventArgs), command));
            }
        }

        /// <summary>The routed-event arguments as WPF's command routing makes them (their constructors are WPF's own).</summary>
        private static object Create(Type args, ICommand command) =>
            args.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(ICommand), typeof(object) }, null)
                .Invoke(new object[] { command, null });
    }
}
