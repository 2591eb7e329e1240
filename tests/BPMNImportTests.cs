/*
 * Runs the BPMN import on fixture files and checks what it builds: the process and its elements,
 * the diagram, the logger and the result dialog. Each test builds a fresh BPMNImportModel. Some
 * tests let model.Import do the whole run. Others build a Configuration and call BPMNImporter
 * themselves, so they can set the lane rule or a create template. The last tests check the
 * template check, and how configurations are saved to a file and into the model and read back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.Plugins.BPMNImport;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNImport.Model;
using SOLNONEX.Innovator.Plugins.BPMNImport.Public;
using SOLNONEX.Innovator.Plugins.BPMNImport.ViewModel;
using SOLNONEX.Innovator.Util.ConfigurationFile;
using SOLNONEX.Innovator.Windows.StandardDialog;
using Xunit;
using Rect = SOLNONEX.Innovator.Plugins.BPMNImport.Utilities.Rect;

namespace SOLNONEX.Innovator.Plugins.Tests
{
    /// <summary>
    /// The BPMN 2.0 import (003). The wizard and the start component are WPF-bound (they cannot run on Linux): the tests
    /// start behind them, at the import driver (BPMNImporter, which the wizard's ImportProgressCommand runs) and the
    /// factory, with models built with the host stand-in.
    /// </summary>
    [CollectionDefinition("BPMNImport", DisableParallelization = true)]
    public class BPMNImportCollection
    {
    }

    /// <summary>
    /// The collection definition above turns off parallel runs. That matters because these tests
    /// read the static ResultDlg.Last and set the static ConfigFile.Folder.
    /// </summary>
    [Collection("BPMNImport")]
    public class BPMNImportTests
    {
        /// <summary>
        /// Single throws when no element or more than one element of type T has the name, so a
        /// missing or duplicated name fails the test.
        /// </summary>
        private static T Single<T>(BPMNImportModel model, string name) where T : ELNamedElement =>
            model.Model.Elements.OfType<T>().Single(x => x.Name == name);

        /// <summary>
        /// The one diagram node that presents the logic element; throws if the element has no node
        /// or several.
        /// </summary>
        private static PRDiaNode NodeOf(BPDia dia, ELElement logic) => dia.GetPresentationOfLogic<PRDiaNode>(logic).Single();

        [Fact]
        public void ImportCreatesProcessWithLanesNodesFlowsAndDiagram()
        {
            var model = new BPMNImportModel();
            // Import returns the factory it used, whose Logger holds the errors and the added
            // elements of that run.
            var factory = model.Import("Collaboration.bpmn");

            Assert.Empty(factory.Logger.GetErrors());
            var process = Single<BPProcess>(model, "Handle order");
            // The process is created in the import container, model.Package.
            Assert.Equal(model.Package, ((ELElement)process).Owner);
            Assert.Equal(process, model.Model.Elements.OfType<BPParticipant>().Single(x => x.Name == "Order handling").Process);
            var sales = Single<BPLane>(model, "Sales");
            var shipping = Single<BPLane>(model, "Shipping");
            // Lanes hang in a lane set, and the lane set points back to the process.
            Assert.Equal(process, sales.TopLaneSet.Process);
            var start = Single<BPEventNode>(model, "Order received");
            var task = Single<BPTaskNode>(model, "Check order");
            var gateway = Single<BPGateway>(model, "Order ok?");
            var shipped = Single<BPEventNode>(model, "Order shipped");
            var rejected = Single<BPEventNode>(model, "Order rejected");
            // Flow elements are owned by their lane, not by the process; the process is still
            // reached through TopFlowElementContainer.
            Assert.All(new BPFlowElement[] { start, task, gateway }, x => Assert.Equal(sales, ((ELElement)x).Owner));
            Assert.All(new BPFlowElement[] { shipped, rejected }, x => Assert.Equal(shipping, ((ELElement)x).Owner));
            Assert.Equal(K_BP_EVENT_TYPE.BP_EVENT_TYPE_START, start.EventType);
            Assert.Equal(K_BP_EVENT_TYPE.BP_EVENT_TYPE_END, shipped.EventType);
            Assert.Equal(K_BP_TASKNODE_TYPE.IcwTaskNodeTypeUser, task.TaskType);
            Assert.Equal(process, task.TopFlowElementContainer);

            var flows = model.Model.Elements.OfType<BPSequenceFlow>().ToList();
            // Exactly four sequence flows; a duplicate or a missing flow changes this count.
            Assert.Equal(4, flows.Count);
            var yes = flows.Single(x => x.Name == "yes");
            Assert.Equal(gateway, yes.Source);
            Assert.Equal(shipped, yes.Target);
            // The condition expression is kept as it stands in the file.
            Assert.Equal("ok == true", yes.ConditionExpression);
            Assert.Contains(flows, x => x.Source == start && x.Target == task);
            var order = Single<BPDataObject>(model, "Order");
            var association = model.Model.Elements.OfType<BPDataIOAssociation>().Single();
            Assert.Equal(order, association.TargetItemAwareElement);
            Assert.Equal(task, association.GetSourceItemAwareElement<ELElement>().Single());
            var message = model.Model.Elements.OfType<BPMessageFlow>().Single();
            // The message flow runs from the task "Send order" to the start event, in that order
            // of source and target.
            Assert.Equal(new ELElement[] { Single<BPTaskNode>(model, "Send order"), start }, new[] { message.Source, message.Target });
            var timer = Single<BPEventNode>(model, "Too long");
            // The timer becomes a boundary event attached to the task "Check order".
            Assert.Equal((task, K_BP_EVENT_TYPE.BOUNDARY), (timer.ActivityNode, timer.EventType));

            // the diagram: its nodes sit at the DI places, relative to their lane (DI lane Sales at 130,80, Shipping at 130,230)
            var dia = model.Model.Elements.OfType<BPDia>().Single();
            // Positions are relative to the lane node; for example, start at (50,55) in lane Sales
            // at (130,80) is at (180,135) in the DI, and shipped at (430,30) in Shipping at
            // (130,230) is at (560,260).
            Assert.Equal("Order diagram", dia.Name);
            Assert.Equal(NodeOf(dia, sales), ((ELElement)NodeOf(dia, start)).Owner);
            Assert.Equal(new Point(50, 55), NodeOf(dia, start).Position);
            Assert.Equal(new Point(40, 40), NodeOf(dia, start).Size);
            Assert.Equal(new Point(295, 50), NodeOf(dia, gateway).Position);
            Assert.Equal(new Point(430, 30), NodeOf(dia, shipped).Position);
            Assert.Equal(new Point(172, 20), NodeOf(dia, order).Position);
            var taskNode = NodeOf(dia, task);
            // The task is checked by its centre, position plus half the size, so the assertion
            // holds whatever size the task node is given.
            Assert.Equal(new Point(190, 75), new Point(taskNode.Position.X + taskNode.Size.X / 2, taskNode.Position.Y + taskNode.Size.Y / 2));
            // Only edges that carry waypoints are counted.
            Assert.Equal(6, dia.GetOwnedElementTransitiveDown<PRDiaEdge>().Count(x => x.Points.Any()));

            // A run without errors ends with an Info result dialog.
            Assert.Equal(ResultType.Info, ResultDlg.Last.Type);
            Assert.Contains(process, factory.Logger.AddedElements);
        }

        // "Order rejected" is listed in lane Sales but drawn in lane Shipping: by default the drawing decides its lane,
        // else the logic does and the diagram moves its node into the lane.
        [Theory]
        [InlineData(false, "Shipping")]
        [InlineData(true, "Sales")]
        public void GraphicOrLogicDecidesTheLaneOfANode(bool logicOverwritesGraphic, string lane)
        {
            var model = new BPMNImportModel();
            var factory = model.Factory();
            var configuration = new Configuration { Container = model.Package, LogicOverwritesGraphic = logicOverwritesGraphic };

            // Running BPMNImporter directly lets the test pass its own Configuration; Data gives
            // the path of the fixture file.
            new BPMNImporter(factory).Import(configuration, new List<string> { BPMNImportModel.Data("Collaboration.bpmn") });

            var rejected = Single<BPEventNode>(model, "Order rejected");
            var dia = model.Model.Elements.OfType<BPDia>().Single();
            var node = NodeOf(dia, rejected);
            // With false the node sits in the Shipping lane, where it is drawn; with true it sits
            // in Sales, where the logic lists it.
            Assert.Equal(NodeOf(dia, Single<BPLane>(model, lane)), ((ELElement)node).Owner);
            var laneNode = (PRDiaNode)((ELElement)node).Owner;
            // The node's bottom edge, Y plus height, must lie inside the lane's height, so a moved
            // node fits in its new lane.
            Assert.InRange(node.Position.Y + node.Size.Y, 0, laneNode.Size.Y);
        }

        [Fact]
        public void ImportKeepsUnknownExtensionXmlAsBpmnExtensionText()
        {
            var model = new BPMNImportModel();
            // With InoBpmn registered, its namespace is handled by that extension, and only other
            // extension XML is kept as text.
            model.Import(new List<IBpmnExtension> { new InoBpmn() }, "Collaboration.bpmn");

            var task = Single<BPTaskNode>(model, "Check order");
            var values = task.GetModifyTextValues();
            // SeqText and SeqValue are parallel lists; the index of the text named "BPMN
            // extension" picks its value.
            var text = values.SeqValue[values.SeqText.FindIndex(x => x.Name == "BPMN extension")];
            var xml = new XmlDocument();
            xml.LoadXml(text);
            var ns = new XmlNamespaceManager(xml.NameTable);
            ns.AddNamespace("bpmn", Namespace.BPMN.URI);
            ns.AddNamespace("acme", "http://acme.example/bpmn");
            // The kept text is the whole userTask element with its id and its extensionElements,
            // so the foreign element keeps its attribute and inner text.
            var rating = (XmlElement)xml.SelectSingleNode("/bpmn:userTask[@id='Task_Check']/bpmn:extensionElements/acme:rating", ns);
            Assert.NotNull(rating);
            Assert.Equal("high", rating.GetAttribute("level"));
            Assert.Equal("checked twice", rating.InnerText);
            Assert.DoesNotContain(Namespace.INO.URI, text); // handled by its extension
        }

        [Theory]
        [InlineData("NotBpmn.xml")]
        [InlineData("Missing.bpmn")]
        public void ImportOfAFileThatIsNotBpmnGivesAnError(string file)
        {
            var model = new BPMNImportModel();
            // One case is a file that is not BPMN, the other a file that does not exist; both must
            // fail the same way.
            var factory = model.Import(file);

            Assert.NotEmpty(factory.Logger.GetErrors());
            Assert.Equal(ResultType.Error, ResultDlg.Last.Type);
            // A failed import leaves no process behind.
            Assert.Empty(model.Model.Elements.OfType<BPProcess>());
        }

        [Fact]
        public void ImportUsesTheCreateTemplateChosenForAnAmbiguousType()
        {
            var model = new BPMNImportModel();
            // A second create template for BPTaskNode makes that type ambiguous, so each task
            // subtype offers two templates.
            var chosen = model.AddTemplate(model.Model.Elements.OfType<MEPackage>().First(), typeof(BPTaskNode), "Approval task");
            var factory = model.Factory();
            var configuration = new Configuration { Container = model.Package };
            foreach (var type in factory.GetBpmnTypes().Where(x => x.ElementType == typeof(BPTaskNode)))
            {
                Assert.Equal(2, type.ListCreateTemplate.Count);
                // The template is keyed by element type name and subtype string, and points to the
                // chosen template's UUID.
                configuration.SetConfigurationTemplate(type.ElementType.Name, type.SubType.ToString(), chosen.UUID, "Approval task");
            }

            new BPMNImporter(factory).Import(configuration, new List<string> { BPMNImportModel.Data("Collaboration.bpmn") });

            // The imported task carries the chosen template's stereotype.
            Assert.Equal("Approval task", Single<BPTaskNode>(model, "Check order").StereotypeName);
        }

        [Fact]
        public void TemplateCheckRefusesAModelThatCannotCreateProcesses()
        {
            // A model built with typeof(BPTaskNode) makes the check return the
            // cannot-create-process message; the default model returns an empty string.
            Assert.Equal(NlsBPMNImport.BPMNErrCannotCreateProcess, new BPMNImportModel(typeof(BPTaskNode)).Factory().TestTemplates());
            Assert.Equal("", new BPMNImportModel().Factory().TestTemplates());
        }

        [Fact]
        public void LastWizardSettingsAreSavedAndReadBack()
        {
            var model = new BPMNImportModel();
            // A new folder under the temp path for each run, so no settings file from an earlier
            // run is read back.
            ConfigFile.Folder = Path.Combine(Path.GetTempPath(), "BPMNImportTests", Guid.NewGuid().ToString());
            var taskTemplate = model.Templates[typeof(BPTaskNode)];
            var configuration = new Configuration
            {
                Container = model.Package,
                ScalingFactor = 150,
                ReuseGlobalElements = true,
                ContainerName = "Imported"
            };
            configuration.SetConfigurationTemplate(nameof(BPTaskNode), "0", taskTemplate.UUID, "BPTaskNode");

            new Serialization().SaveConfig(configuration, new List<string> { "a.bpmn", "b.bpmn" });
            // LoadConfig gets the factory so it can resolve the stored container back to the
            // package element.
            var (read, files) = new Serialization().LoadConfig(model.Factory());

            Assert.Equal(new[] { "a.bpmn", "b.bpmn" }, files);
            Assert.Equal(model.Package, read.Container);
            Assert.Equal(150, read.ScalingFactor);
            Assert.True(read.ReuseGlobalElements);
            // OpenDiagram was never set, so it reads back false.
            Assert.False(read.OpenDiagram);
            Assert.Equal("Imported", read.ContainerName);
            Assert.Equal(taskTemplate.UUID, read.ListTemplate.Single().UuidCreateTemplate);
        }

        [Fact]
        public void NamedConfigurationIsSavedInTheModelAndReadBack()
        {
            var model = new BPMNImportModel();
            var factory = model.Factory();
            var configuration = new Configuration { Name = "Signavio", Container = model.Package, ScalingFactor = 200, SubProcessAsTask = true };
            configuration.SetConfigurationTemplate(nameof(BPTaskNode), "0", "uuid-1", "Task");

            // The first call creates the stored configuration, the second call with the same name
            // modifies it, so there is still one entry afterwards.
            factory.CreateOrModifyConfiguration(configuration);
            Assert.Equal(200, Assert.Single(factory.GetConfigurations()).ScalingFactor);
            configuration.ScalingFactor = 250;
            factory.CreateOrModifyConfiguration(configuration);

            var read = Assert.Single(factory.GetConfigurations());
            Assert.Equal("Signavio", read.Name);
            Assert.Equal(250, read.ScalingFactor);
            Assert.True(read.SubProcessAsTask);
            Assert.Equal(model.Package, read.Container);
            Assert.Equal("uuid-1", read.GetConfigurationTemplate(typeof(BPTaskNode), 0).UuidCreateTemplate);
            // a stored configuration without the scaling factor keeps the default
            read.Server.ConfigValue = "{\"SubProcessAsTask\":true}";
            Assert.Equal(100, factory.GetConfiguration("Signavio").ScalingFactor);
        }
    }
}
