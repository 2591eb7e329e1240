using System.Collections.Generic;
using System.IO;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2br;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2gc;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Dialog.Public.Find;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Public;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Innovator;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using SOLNONEX.Innovator.Plugins.BpandaConnector.View;
using SOLNONEX.Innovator.Plugins.BpandaConnector.ViewModel;
using SOLNONEX.Innovator.Util.Public;
using Xunit;

namespace SOLNONEX.Innovator.Plugins.Tests
{
    /// <summary>
    /// The Bpanda connector's jobs as the page drives them through the bridge (JavaScriptCommands), or one layer below where
    /// the path passes WPF (tool window, survey dialog, abort dialog, import wizard). The component and its licence check
    /// (InnovatorComponentMask) sit in WPF-bound classes; the tests start behind them.
    /// </summary>
    [Collection("Ino.Site")]
    public class BpandaConnectorTests
    {
        private static string Ids(params ELUUIDAble[] elements) =>
            "{\"ids\":[" + string.Join(",", elements.Select(x => "\"" + x.UUID + "\"")) + "]}";

        /// <summary>The JSON without white space, to compare with.</summary>
        private static string Compact(string json) => System.Text.Json.JsonSerializer.Serialize(System.Text.Json.JsonDocument.Parse(json).RootElement);

        [Fact]
        public void Selection_ListsSelectedProcessesAndOrgUnitsWithBpandaIds()
        {
            var m = new BpandaConnectorModel();
            var process = m.Add<BPProcess>(null, "Order handling");
            var unit = m.Add<BROrgUnit>(null, "Sales");
            Ino.Site.Selection.AddRange(new ADClientAble[] { process, unit });

            var json = Compact(m.Bridge().GetSelection());

            Assert.Contains("{\"id\":\"_" + process.UUID + "\",\"name\":\"Order handling\",\"type\":\"PROCESS\"}", json);
            Assert.Contains("{\"id\":\"_" + unit.UUID + "\",\"name\":\"Sales\",\"type\":\"ORG_UNIT\"}", json);
        }

        [Fact]
        public void Selection_Empty_GivesEmptyList()
        {
            var m = new BpandaConnectorModel();

            Assert.Equal("[]", Compact(m.Bridge().GetSelection()));
        }

        [Fact]
        public void SavedSearches_AreListedAndExecutedForTheAskedType()
        {
            var m = new BpandaConnectorModel();
            var process = m.Add<BPProcess>(null, "Order handling");
            m.Add<BROrgUnit>(null, "Sales");
            FindService.Instance.ModelSearches.Clear();
            FindService.Instance.ModelSearches.Add(new FindSearch { Name = "Everything", Term = new ARG_XFindVOCLTerm(false, typeof(ADClientAble), true) });
            var bridge = m.Bridge();

            Assert.Contains("{\"id\":\"modelEverything\",\"name\":\"Everything\"}", Compact(bridge.GetSavedSearches()));
            var json = Compact(bridge.ExecuteSavedSearch("{\"id\":\"modelEverything\",\"type\":\"PROCESS\"}"));

            Assert.Equal("[{\"id\":\"_" + process.UUID + "\",\"name\":\"Order handling\",\"type\":\"PROCESS\"}]", json);
        }

        [Theory]
        [InlineData("not json")]
        [InlineData("{\"id\":\"modelUnknown\",\"type\":\"PROCESS\"}")]
        public void SavedSearch_BadJsonOrUnknownSearch_GivesEmptyList(string json)
        {
            var m = new BpandaConnectorModel();
            FindService.Instance.ModelSearches.Clear();

            Assert.Equal("[]", Compact(m.Bridge().ExecuteSavedSearch(json)));
        }

        [Fact]
        public void SubProcesses_AreTheDecomposedProcessesNotAskedFor()
        {
            var m = new BpandaConnectorModel();
            var process = m.Add<BPProcess>(null, "Order handling");
            var sub = m.Add<BPProcess>(null, "Check credit");
            process.AddView(K_VW2.IDX_SUBPROCESS, sub);
            Ino.Site.Selection.Add(process);
            var bridge = m.Bridge();
            bridge.GetSelection();

            var json = Compact(bridge.GetSubProcesses("{\"ids\":[\"_" + process.UUID + "\"]}"));

            Assert.Equal("[{\"id\":\"_" + sub.UUID + "\",\"name\":\"Check credit\",\"type\":\"PROCESS\"}]", json);
        }
    }
}
