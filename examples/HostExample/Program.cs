// The host's part, and no more: builds a small model in the host stand-in, opens it as the site's model, loads the
// four plug-in assemblies, finds their IApplicationComponent classes as the host does, sends each its start request
// and the licence check, and runs the commands of each plug-in that passes the check through its
// ICommandDispatchable. The stand-in's licence answer stays "not licensed", so here every plug-in is refused.
// It runs where WPF runs (the commands' event arguments are WPF types).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2gc;
using SOLNONEX.Innovator.API.icw2gcdia;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.srv.excellence;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.ApplicationFramework.ContentManager.Intern;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Plugins.Tests;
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
            var selection = BuildModel(out var model);
            var site = new InternalModelDockSite { Model = model };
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

                    site.Selection = selection;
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

        /// <summary>
        /// A package with a collaboration of one pool, two lanes, a start event, two tasks, an exclusive gateway, an end
        /// event, the sequence flows, a data object and the collaboration diagram (the model of the export tests); and a
        /// process map with a concept leading to the process. Returns the selection: the diagram, the process, the map.
        /// </summary>
        private static ElementSet BuildModel(out ExcellenceModel model)
        {
            var bpmn = new BPMNExportModel();
            model = bpmn.Model;
            var map = bpmn.Create<GCDia>(bpmn.Package, "Process landscape");
            var concept = bpmn.Create<GCConcept>(bpmn.Package, "Order handling");
            map.AddView(K_VW2.SLANGUAGETOCONCEPT, concept);
            concept.AddView(K_VW2.BPPROCESSS, bpmn.Process);
            var node = model.CreateElement<PRDiaNode>(map);
            node.SetValue(K_CW2.POSITION, new Point(40, 40));
            node.SetValue(K_CW2.SIZE, new Point(160, 80));
            node.AddView(K_VW2.AD_CLIENTS, concept);
            return new ElementSet { bpmn.Dia, bpmn.Process, map };
        }
    }
}
