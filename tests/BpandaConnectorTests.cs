/*
 * Drives the connector's jobs the way the page does. Tests call the bridge (JavaScriptCommands)
 * with JSON strings and compare the JSON it returns, or the results it sends to the page's
 * showResult function. Where a job passes through WPF, the test calls the exporter, view model or
 * service behind it, and exporters write into fresh temp folders. Each test builds a
 * BpandaConnectorModel, which replaces Ino.Site with a new site. The tests also use the static
 * FindService.Instance, so they run in the "Ino.Site" collection. Several tests call GetSelection
 * on the bridge before the call under test.
 */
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
        /// <summary>
        /// Builds the id request the bridge takes, with plain UUIDs and no leading underscore; for
        /// two elements with UUIDs a and b it gives {"ids":["a","b"]}.
        /// </summary>
        private static string Ids(params ELUUIDAble[] elements) =>
            "{\"ids\":[" + string.Join(",", elements.Select(x => "\"" + x.UUID + "\"")) + "]}";

        /// <summary>The JSON without white space, to compare with.</summary>
        private static string Compact(string json) => System.Text.Json.JsonSerializer.Serialize(System.Text.Json.JsonDocument.Parse(json).RootElement);

        /// <summary>
        /// Selected elements are listed with id "_" plus UUID, their name and a type: PROCESS for a
        /// process, ORG_UNIT for an org unit.
        /// </summary>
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

            // No selection gives an empty JSON array, not null.
            Assert.Equal("[]", Compact(m.Bridge().GetSelection()));
        }

        [Fact]
        public void SavedSearches_AreListedAndExecutedForTheAskedType()
        {
            var m = new BpandaConnectorModel();
            var process = m.Add<BPProcess>(null, "Order handling");
            var unit = m.Add<BROrgUnit>(null, "Sales");
            var concept = m.Add<GCConcept>(null, "Logistics");
            // The search list is static and shared, so it is emptied first and then holds only
            // this search.
            FindService.Instance.ModelSearches.Clear();
            // The term finds every ADClientAble, so the search matches all three elements and only
            // the asked type filters them.
            FindService.Instance.ModelSearches.Add(new FindSearch { Name = "Everything", Term = new ARG_XFindVOCLTerm(false, typeof(ADClientAble), true) });
            var bridge = m.Bridge();

            // A model search is listed with id "model" followed by its name, the id that
            // ExecuteSavedSearch takes.
            Assert.Contains("{\"id\":\"modelEverything\",\"name\":\"Everything\"}", Compact(bridge.GetSavedSearches()));
            var json = Compact(bridge.ExecuteSavedSearch("{\"id\":\"modelEverything\",\"type\":\"PROCESS\"}"));

            // With type PROCESS, only the process comes back, not the org unit or the concept.
            Assert.Equal("[{\"id\":\"_" + process.UUID + "\",\"name\":\"Order handling\",\"type\":\"PROCESS\"}]", json);
            // a concept is listed as an org unit too, as in the selection
            var units = Compact(bridge.ExecuteSavedSearch("{\"id\":\"modelEverything\",\"type\":\"ORG_UNIT\"}"));
            Assert.Contains("\"id\":\"_" + unit.UUID + "\"", units);
            Assert.Contains("\"id\":\"_" + concept.UUID + "\"", units);
        }

        /// <summary>
        /// Input that is not JSON and a search id that does not exist both give "[]" rather than an
        /// exception.
        /// </summary>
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
            // Links the sub process to its parent through the IDX_SUBPROCESS view.
            process.AddView(K_VW2.IDX_SUBPROCESS, sub);
            Ino.Site.Selection.Add(process);
            var bridge = m.Bridge();
            bridge.GetSelection();

            var json = Compact(bridge.GetSubProcesses("{\"ids\":[\"_" + process.UUID + "\"]}"));

            // Only the decomposed process is returned; the process whose id was asked for is left
            // out.
            Assert.Equal("[{\"id\":\"_" + sub.UUID + "\",\"name\":\"Check credit\",\"type\":\"PROCESS\"}]", json);
        }
        [Fact]
        public void OrgStructure_ExportsUnitsWithTheirParent()
        {
            var m = new BpandaConnectorModel();
            var department = m.Stereotype<BROrgUnit>("department");
            // The stereotype's display type is set, so the exported units carry a type label.
            department.SetValue(K_CW2.DisplayTypeForIA, "Department");
            var sales = m.Add<BROrgUnit>(null, "Sales", department);
            var europe = m.Add<BROrgUnit>(null, "Sales Europe", department);
            // Europe's parent in the hierarchy is Sales, which the export writes as parentId with
            // "_" plus UUID.
            europe.AddView(K_VW2.DirectParentsInHierarchy, sales);

            var json = Compact(m.Bridge().ExportOrgStructure(Ids(sales, europe)));

            Assert.Contains("\"id\":\"_" + europe.UUID + "\"", json);
            Assert.Contains("\"parentId\":\"_" + sales.UUID + "\"", json);
            Assert.Contains("Sales Europe", json);
        }

        [Fact]
        public void ArchiMate_SendsTheExchangeFileOfTheSelectedConcepts()
        {
            var m = new BpandaConnectorModel();
            var actor = m.Add<GCConcept>(null, "Customer", m.Stereotype<GCConcept>("business actor"));
            Ino.Site.Selection.Add(actor);
            var bridge = m.Bridge();
            bridge.GetSelection();

            // The exchange file is not returned; it goes to the page as a showResult call.
            bridge.ExportArchiMate(Ids(actor));

            var result = System.Text.Json.JsonDocument.Parse(m.Results().Single()).RootElement;
            Assert.Equal("SUCCESS", result.GetProperty("status").GetString());
            Assert.Equal("text/xml", result.GetProperty("mimeType").GetString());
            // The file comes as a JSON array of byte values, decoded here as UTF-8 text.
            var xml = System.Text.Encoding.UTF8.GetString(result.GetProperty("file").EnumerateArray().Select(x => (byte)x.GetInt32()).ToArray());
            // Elements are identified as "id-" plus UUID, and the stereotype "business actor"
            // turns into the type BusinessActor.
            Assert.Contains("identifier=\"id-" + actor.UUID + "\"", xml);
            Assert.Contains("BusinessActor", xml);
        }

        [Fact]
        public void Risk_WritesRmiWithTheRisksOfTheTasks()
        {
            var m = new BpandaConnectorModel();
            var process = m.Add<BPProcess>(null, "Order handling", m.Stereotype<BPProcess>("process"));
            var task = m.Add<BPTaskNode>(process, "Ship goods", m.Stereotype<BPTaskNode>("task"));
            var realization = m.Add<GCConceptConnection>(null, "realizes", m.Stereotype<GCConceptConnection>("riskRealization"));
            var riskStereotype = m.Stereotype<GCConcept>("risk");
            var risk = m.Add<GCConcept>(null, "Goods damaged", riskStereotype);
            // The task reaches the risk through a realization connection whose Concept view is the
            // risk.
            task.AddView(K_VW2.OutgoingConceptRealization, realization);
            realization.AddView(K_VW2.Concept, risk);
            // the values as the host API writes them: a stereotype property value and a text
            risk.AddView(K_VW2.USED_STEREOTYPE_PROPERTY_MM2STEREOTYPEABLE, m.Add<MMStereotypeProperty>(riskStereotype, "Risk Category"));
            ((API.icw2model.MEStereotypeAble)risk).ModifyStereotypePropertyValuesByName(new List<string> { "Risk Category" }, new List<string> { "IT Risk" }, new List<bool> { false }, false);
            var description = m.Add<MMTextValue>(risk, "Description");
            description.SetValue(K_CW2.TRANSFORMED_TEXT, "Falls off the truck");
            risk.AddView(K_VW2.USED_TEXT_FORMAT, description);
            // a responsible org unit whose group name (ProjectGrpName) is not set
            var responsible = m.Add<GCConceptConnection>(null, "is responsible", m.Stereotype<GCConceptConnection>("isResponsible"));
            risk.AddView(K_VW2.IncomingConceptRealization, responsible);
            // The responsible org unit has no group name; the export must still succeed.
            responsible.AddView(K_VW2.RealizingElement, m.Add<BROrgUnit>(null, "Shipping"));
            // a control measure that meets the risk through a control objective, each connected towards the next
            var objective = m.Add<GCConcept>(null, "Careful loading", m.Stereotype<GCConcept>("control objective"));
            var measure = m.Add<GCConcept>(null, "Strap the goods", m.Stereotype<GCConcept>("control measure"));
            // Each connection names its source and is listed as incoming at its target, so measure
            // leads to objective and objective leads to risk, two steps from measure to risk.
            foreach (var (source, target) in new[] { (objective, risk), (measure, objective) })
            {
                var connection = m.Add<GCConceptConnection>(null, "");
                connection.AddView(K_VW2.SourceNode, source);
                target.AddView(K_VW2.IncomingConnection, connection);
            }
            var folder = Directory.CreateTempSubdirectory().FullName;

            // The exporter is called directly with the task and process sets and the folder, and
            // returns the paths it wrote.
            var files = new BpandaConnector.Services.Exchange.Export.RiskExporter(new ElementFactory(m.Model), m.Dep)
                .Export(new HashSet<BPTaskNode> { task }, new HashSet<BPProcess> { process }, folder);

            var json = Compact(File.ReadAllText(files.Single()));
            Assert.EndsWith(".rmi", files.Single());
            Assert.Contains("\"title\":{\"translations\":[],\"value\":\"Goods damaged\"}", json);
            Assert.Contains("\"type\":\"RISK\"", json);
            // importedBy is the login user name that BpandaConnectorModel sets to "modeller".
            Assert.Contains("\"importedBy\":\"modeller\"", json);
            Assert.Contains("\"category\":\"IT\"", json);
            Assert.Contains("Falls off the truck", json);
            // The measure's name shows that the two-step chain from measure to risk is followed.
            Assert.Contains("Strap the goods", json);
        }

        [Fact]
        public void Competence_WritesOwnerFileWithTheProcessOwner()
        {
            var m = new BpandaConnectorModel();
            m.Stereotype<BPProcess>("process");
            var process = m.Add<BPProcess>(null, "Order handling");
            var role = m.Add<BPProcessResource>(null, "Owner");
            var person = m.Add<BRPerson>(null, "Ada");
            person.SetValue(K_CW2.EAddress, "ada@example.org");
            // The process owner is reached through a resource role whose Resource view is the
            // person.
            process.AddView(K_VW2.ResourceRole, role);
            role.AddView(K_VW2.Resource, person);
            var folder = Directory.CreateTempSubdirectory().FullName;

            var files = new BpandaConnector.Model.Competence.CompetenceExporter(new ElementFactory(m.Model), m.Dep)
                .Export(new HashSet<BPProcess> { process }, folder, true, true);

            // The .rol file holds the person's e-mail address; a .zus file is written next to it.
            var owners = Compact(File.ReadAllText(files.Single(x => x.EndsWith(".rol"))));
            Assert.Contains("ada@example.org", owners);
            Assert.Contains(files, x => x.EndsWith(".zus"));
        }

        [Fact]
        public void ProcessMaps_ZipOfTheExportGoesToThePage()
        {
            var m = new BpandaConnectorModel();
            // Stores an application configuration for the process map export, so the export can
            // read its settings from the model.
            ADApplicationConfigurationHelper.Create(m.Model, "Default", "SOLNONEX.Innovator.ProcessMapExport", "{\"ExternUrlStereoProp\":\"Link\"}", 16384);
            var map = m.Add<API.icw2gcdia.GCDia>(null, "Order to cash");
            Ino.Site.Selection.Add(map);
            var bridge = m.Bridge();
            bridge.GetSelection();

            bridge.ExportProcessMaps(Ids(map));

            var result = System.Text.Json.JsonDocument.Parse(m.Results().Single()).RootElement;
            Assert.Equal("SUCCESS", result.GetProperty("status").GetString());
            // The result's file is a zip archive, sent as a byte array, that must contain
            // processMaps.xml.
            var zip = new System.IO.Compression.ZipArchive(new MemoryStream(result.GetProperty("file").EnumerateArray().Select(x => (byte)x.GetInt32()).ToArray()));
            Assert.Contains(zip.Entries, x => x.FullName == "processMaps.xml");
            // Once the result has been sent, the export no longer reports itself as busy.
            Assert.False(bridge.IsProcessMapExportBusy());
        }

        [Fact]
        public void ProcessInfos_AreReadFromThePagesAnswer()
        {
            var m = new BpandaConnectorModel();
            var bridge = m.Bridge();
            // The page function answers at once by calling SetProcessInfos on the bridge, as the
            // page would, so the callback of RequestProcessInfos gets that answer.
            m.Page.Functions[JavaScriptCommands.JS_REQUEST_PROCESS_INFOS] = args =>
            {
                bridge.SetProcessInfos("{\"processInfos\":[{\"name\":\"Order handling\",\"id\":\"_p1\",\"version\":\"3\"}]}");
                return null;
            };
            string answer = null;

            bridge.RequestProcessInfos(new[] { "_p1" }, x => answer = x);

            var infos = JsonHelper.Deserialize<ProcessInfos>(answer);
            Assert.Equal("Order handling", infos.ListProcessInfo.Single().Name);
            // The one call to the page carries the requested ids.
            Assert.Contains("_p1", (string)m.Page.Calls.Single().Value[0]);
        }

        [Fact]
        public void UpdateFromBpanda_AsksThePageForTheBpandaIdsOfTheProcesses()
        {
            var m = new BpandaConnectorModel();
            var process = m.Add<BPProcess>(null, "Order handling");
            var vm = new BpandaConnectorViewModel(m.Dep);
            // Sets the view model's State to Connected before the import is asked for.
            vm.State.Value = ToolWinStateEnum.Connected;

            // GetIdByProcess maps each process to "_" plus its UUID; these are the ids sent to the
            // page.
            var ids = vm.JavaScriptCommands.GetIdByProcess(new List<BPProcess> { process });
            Assert.True(vm.ImportFromBpanda(ids));

            Assert.Equal("_" + process.UUID, ids[process]);
            var call = vm.WebView.Calls.Single();
            // The import is one page call, with the ids as its JSON argument.
            Assert.Equal(BpandaConnectorViewModel.JS_IMPORT_PROCESSES, call.Key);
            Assert.Equal("{\"ids\":[\"_" + process.UUID + "\"]}", Compact((string)call.Value[0]));
        }

        [Fact]
        public void UpdateFromBpanda_NotConnected_IsRefused()
        {
            var m = new BpandaConnectorModel();
            var process = m.Add<BPProcess>(null, "Order handling");
            var vm = new BpandaConnectorViewModel(m.Dep);

            // Without the Connected state, the import returns false and nothing is sent to the
            // page.
            Assert.False(vm.ImportFromBpanda(vm.JavaScriptCommands.GetIdByProcess(new List<BPProcess> { process })));
            Assert.Empty(vm.WebView.Calls);
        }

        [Fact]
        public void Survey_AnswersGiveTheConfigurationThatIsStoredInTheModel()
        {
            var m = new BpandaConnectorModel();
            m.Stereotype<BPProcess>("process");
            Ino.Site.Login.HasEditApplConfMode = true;
            var survey = new Survey
            {
                Text = "{\"useUuid\":{uuid},\"ignoreRisk\":true}",
                ListQuestion = new List<Question>
                {
                    new Question
                    {
                        Name = "Ids",
                        ListAnswer = new List<Answer>
                        {
                            new Answer { Name = "Business ids", ListReplacement = new List<Replacement> { new Replacement { Tag = "{uuid}", Value = "false" } } },
                            new Answer { Name = "UUIDs", ListReplacement = new List<Replacement> { new Replacement { Tag = "{uuid}", Value = "true" } } }
                        }
                    }
                }
            };
            // Init runs before an answer is chosen and Apply is called.
            survey.Init();
            survey.ListQuestion[0].SelectedAnswer = survey.ListQuestion[0].ListAnswer[0];
            IInnovatorService innovator = new InnovatorService(m.Model);

            // Apply fills the chosen answer into Text; the first answer replaces {uuid} with
            // false, giving {"useUuid":false,"ignoreRisk":true}.
            var config = JsonHelper.Deserialize<ConfigService>(survey.Apply());
            config.Survey = survey;
            // The survey is stored with the configuration, so its questions are read back too.
            innovator.WriteConfiguration(JsonHelper.Serialize(config));

            // CreateConfigService reads the configuration from the model again, not from the
            // object written.
            var stored = ConfigService.CreateConfigService(innovator);
            Assert.False(stored.UseUuid);
            Assert.True(stored.IgnoreRisk);
            Assert.Equal("Ids", stored.Survey.ListQuestion.Single().Name);
        }

        [Fact]
        public void Lanes_AreListedWithTheOrgUnitsAssignedToThem()
        {
            var m = new BpandaConnectorModel();
            m.Stereotype<BPProcess>("process");
            var process = m.Add<BPProcess>(null, "Order handling");
            var laneSet = m.Add<BPLaneSet>(process, "Lanes");
            var lane = m.Add<BPLane>(laneSet, "Sales lane");
            var resource = m.Add<BPLaneResource>(lane, "Resource");
            var unit = m.Add<BROrgUnit>(null, "Sales");
            // The chain runs process, lane set, lane, lane resource, org unit, each joined by a
            // view.
            process.AddView(K_VW2.IDX_BP_LANESET, laneSet);
            laneSet.AddView(K_VW2.IDX_BP_LANE, lane);
            lane.AddView(K_VW2.IDX_LANE_RESOURCE, resource);
            resource.AddView(K_VW2.IDX_LANE_RESOURCE, unit);
            Ino.Site.Selection.Add(process);
            var bridge = m.Bridge();
            bridge.GetSelection();

            var json = Compact(bridge.GetOrgUnitsToProcessLanes("{\"ids\":[\"_" + process.UUID + "\"]}"));

            // Each lane lists the org units reached through its lane resources; with no org roles,
            // orgRoleIds is an empty array.
            Assert.Equal("{\"processes\":[{\"id\":\"_" + process.UUID + "\",\"lanes\":[{\"id\":\"_" + lane.UUID + "\",\"orgRoleIds\":[],\"unitIds\":[\"_" + unit.UUID + "\"]}]}]}", json);
        }

        [Fact]
        public void Lanes_ConfigurationUnreadable_GivesNoProcesses()
        {
            var m = new BpandaConnectorModel();
            m.Stereotype<BPProcess>("process");
            // Stores configuration text that is not valid JSON under the connector's purpose.
            ADApplicationConfigurationHelper.Create(m.Model, "Default", Values.ApplicationConfigurationPurpose, "{ not json", 16384);
            var process = m.Add<BPProcess>(null, "Order handling");

            // With that unreadable configuration, no process is listed, not even the one asked
            // for.
            Assert.Equal("{\"processes\":[]}", Compact(m.Bridge().GetOrgUnitsToProcessLanes(Ids(process))));
        }

        [Fact]
        public void ProcessExport_Cancel_SendsCancelToThePage()
        {
            var m = new BpandaConnectorModel();

            m.Bridge().CancelProcessExport();

            // Cancelling sends one showResult call with status CANCEL.
            Assert.Equal("CANCEL", System.Text.Json.JsonDocument.Parse(m.Results().Single()).RootElement.GetProperty("status").GetString());
        }

        [Fact]
        public void ProcessExport_CoversTheProcessesAndTasksOfTheSelection()
        {
            var m = new BpandaConnectorModel();
            var process = m.Add<BPProcess>(null, "Order handling");
            var task = m.Add<BPTaskNode>(process, "Ship goods");
            var collaboration = m.Add<BPCollaboration>(null, "Trade");
            var other = m.Add<BPProcess>(null, "Purchase");
            m.Add<BPParticipant>(collaboration, "Buyer").Process = other;
            var definitions = new BPMNExport.Model.BPMNDefinitions();
            var selection = new ElementSet { process, collaboration };

            // A selected collaboration adds the process of each of its participants, so both
            // processes are found.
            Assert.Equal(new[] { process, other }.ToHashSet(), definitions.GetProcess(selection));
            // Tasks are collected from the processes, so the task owned by the selected process is
            // found.
            Assert.Equal(new[] { task }.ToHashSet(), definitions.GetTask(selection));
        }
    }
}
