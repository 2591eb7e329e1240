using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.srv.excellence;
using SOLNONEX.Innovator.ApplicationFramework.ContentManager.Intern;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Dialog.EssentialObjects;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Dependency;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Innovator;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using SOLNONEX.Innovator.Plugins.BpandaConnector.View;

namespace SOLNONEX.Innovator.Plugins.Tests
{
    /// <summary>
    /// Builds models for the Bpanda connector as the host holds them (a profile with stereotypes, elements with names,
    /// stereotypes and views), opens the model (Ino.Site) and plays the Bpanda page: a web view whose page functions the
    /// tests define, and the bridge the page calls.
    /// </summary>
    internal class BpandaConnectorModel
    {
        internal ExcellenceModel Model { get; } = new ExcellenceModel();

        internal MMProfile Profile { get; }

        internal DependencyService Dep { get; } = new DependencyService();

        internal WebView Page { get; } = EOService.Instance.CreateWebView();

        /// <summary>
        /// The bridge gets this same box, so setting State.Value in a test changes the state the
        /// bridge sees. It starts as Connected.
        /// </summary>
        internal System.Runtime.CompilerServices.StrongBox<ToolWinStateEnum> State { get; } = new(ToolWinStateEnum.Connected);

        internal BpandaConnectorModel()
        {
            Model.ModelRoot.ModelLocaleCode = K_LOCALE.de_DE;
            Add<MM2Locale>(Model.ModelRoot, "de_DE");
            // Ino.Site is static and shared by all tests. The test classes run in the "Ino.Site"
            // collection so xUnit does not run them in parallel.
            Ino.Site = new InternalModelDockSite { Model = Model };
            // The exporters can read this login name; the risk test expects it as "importedBy".
            Ino.Site.Login.UserName = "modeller";
            Converter.Instance.Clean();
            // Profile must exist before Stereotype is called, because every stereotype is added to
            // it.
            Profile = Add<MMProfile>(Model.ModelRoot, "Bpanda Connector Import");
            Dep.RegisterSingleton<IInnovatorService>(new InnovatorService(Model));
        }

        /// <summary>A stereotype of the profile for elements of the given type.</summary>
        internal MMStereotype Stereotype<T>(string name) where T : ELElement
        {
            var stereotype = Add<MMStereotype>(Profile, name);
            stereotype.M2Class = typeof(T);
            return stereotype;
        }

        internal T Add<T>(ELElement owner, string name, MMStereotype stereotype = null) where T : ELNamedElement
        {
            // A null owner puts the element under the model root.
            var element = Model.CreateElement<T>(owner ?? Model.ModelRoot);
            element.Name = name;
            if (stereotype != null)
            {
                element.AddView(K_VW2.MMStereotype, stereotype);
            }
            return element;
        }

        /// <summary>The bridge that the page calls (the tool window's DataContext).</summary>
        internal JavaScriptCommands Bridge() => new JavaScriptCommands(new ElementFactory(Model), Dep, Page, State);

        /// <summary>The JSON of the results the plug-in sent to the page (page function showResult), in order.</summary>
        internal System.Collections.Generic.List<string> Results()
        {
            var results = new System.Collections.Generic.List<string>();
            foreach (var call in Page.Calls)
            {
                if (call.Key == JavaScriptCommands.JS_SHOW_RESULT)
                {
                    // Only the first argument of each showResult call is kept; other page calls
                    // are skipped.
                    results.Add((string)call.Value[0]);
                }
            }
            return results;
        }
    }
}
