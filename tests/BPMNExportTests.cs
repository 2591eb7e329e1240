/*
 * Tests the BPMN export on the BPMNExportModel example. Each test builds a fresh model, selects
 * part of it and runs Fill. Fill reproduces the export's preparation: it clears and refills the
 * shared cache, then builds the wrapper tree for an export mode. The tests then read the wrappers
 * through BPMNModelElementFactory, or write single elements into a scratch XmlDocument and inspect
 * the tags, attributes, references and bounds. Further tests cover the extension hooks (InoBpmn,
 * SignavioBpmn), schema validation of a written file, the refusal of an empty selection and the
 * mapping of an event definition type. Cache and factory state is static, so all tests sit in one
 * xUnit collection and do not run in parallel with each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Model;
using SOLNONEX.Innovator.Plugins.BPMNExport.Public;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using SOLNONEX.Innovator.Util.Public;
using Xunit;

namespace SOLNONEX.Innovator.Plugins.Tests
{
    /// <summary>
    /// The BPMN export (002). BPMNDefinitions.Export (MessageBox), BPMNModelElement.GetDocumentation (FlowDocument), the
    /// edges (System.Windows.Point), bpandaBpmn.ExtendXml and the component (routed-event arguments) need WPF, so the tests
    /// start below them: selection widening and wrapper tree (FillElements and the factory), the tags, attributes and
    /// diagram bounds the wrappers write, the extension hooks, validation and the export modes.
    /// </summary>
    [Collection("BPMNExport")]
    public class BPMNExportTests
    {
        /// <summary>What BPMNDefinitions.Export does with a selection before it writes the XML.</summary>
        private static void Fill(ElementSet selection, string mode)
        {
            // Clearing first keeps wrappers and ids from an earlier test or an earlier Fill from
            // leaking in; the cache must be filled before FillElements reads it.
            Cache.Instance.Clear();
            Cache.Instance.Fill(new List<ElementSet> { selection });
            new BPMNDefinitions().FillElements(selection, ExportMode.GetExportMode(mode));
        }

        private static ElementSet Select(params ADClientAble[] elements)
        {
            // Builds the selection passed to Fill; the order of elements is kept as given.
            var set = new ElementSet();
            set.AddRange(elements);
            return set;
        }

        /// <summary>
        /// Looks up the wrapper built for an element by the last Fill; it is null for an element
        /// that Fill did not take in, as the bpanda test shows.
        /// </summary>
        private static BPMNModelElement Wrapper(ELElement element) => BPMNModelElementFactory.FindElement(element);

        private static ExtensionHandler Handler(params IBpmnExtensionV2[] extensions) =>
            new ExtensionHandler { Extensions = new List<IBpmnExtension>(), ExtensionsV2 = extensions.ToList() };

        [Fact]
        public void UTF8_export_widens_the_selected_diagram_to_its_collaboration_and_process_and_builds_their_tree()
        {
            var m = new BPMNExportModel();

            // Only the diagram is selected; the assertions show that UTF8 mode adds the diagram's
            // collaboration and process as top-level elements too.
            Fill(Select(m.Dia), "UTF8");

            var topLevel = BPMNModelElementFactory.GetTopLevelElements();
            Assert.Contains(Wrapper(m.Dia), topLevel);
            Assert.Contains(Wrapper(m.Collaboration), topLevel);
            Assert.Contains(Wrapper(m.Process), topLevel);
            Assert.Same(Wrapper(m.Collaboration), Wrapper(m.Pool).Parent);
            // Flow nodes, flows, the data object and the lane set all hang directly under the
            // process wrapper; lanes hang under the lane set.
            foreach (ELElement element in new ELElement[] { m.Start, m.Check, m.Gateway, m.Ship, m.End, m.Yes, m.No, m.Order, m.LaneSet })
            {
                Assert.Same(Wrapper(m.Process), Wrapper(element).Parent);
            }
            Assert.Same(Wrapper(m.LaneSet), Wrapper(m.Sales).Parent);
            Assert.IsType<BPMNPlane>(Wrapper(m.CollaborationNode));
            Assert.Same(Wrapper(m.Dia), Wrapper(m.CollaborationNode).Parent);
            // In the wrapper tree, shapes and edges sit directly under the plane, even though the
            // model nests them in lanes and in the process view node.
            Assert.Same(Wrapper(m.CollaborationNode), Wrapper(m.CheckNode).Parent);
            Assert.Same(Wrapper(m.CollaborationNode), Wrapper(m.YesEdge).Parent);

            // the document as Export starts it, in the language of a model that sets none, and the process with its name
            var document = (XmlDocument)typeof(BPMNDefinitions).GetMethod("CreateDocument", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(new BPMNDefinitions(), new object[] { Select(m.Dia) });
            Assert.Equal("en", document.DocumentElement.GetAttribute("lang", Namespace.XML.URI));
            var process = document.CreateElement("bpmn", "process", Namespace.BPMN.URI);
            Wrapper(m.Process).AddAttributes(document, process);
            Assert.Equal("Handle order", process.GetAttribute("name"));
        }

        [Fact]
        public void Package_selection_collects_the_collaborations_processes_and_diagrams_it_holds()
        {
            var m = new BPMNExportModel();

            Fill(Select(m.Package), "UTF8");

            var topLevel = BPMNModelElementFactory.GetTopLevelElements();
            Assert.Contains(Wrapper(m.Collaboration), topLevel);
            Assert.Contains(Wrapper(m.Process), topLevel);
            Assert.Contains(Wrapper(m.Dia), topLevel);
        }

        [Fact]
        public void Bpanda_mode_takes_the_selected_process_as_it_is_and_names_it_by_its_innovator_id()
        {
            var m = new BPMNExportModel();
            // The physical model name is the process's UUID, a bar and "HandleOrder"; the two
            // modes below derive different ids from the same element.
            m.Process.SetValue(K_CW2.aBCBaseElementPhysicalModelName, m.Process.UUID + "|HandleOrder");

            // In bpanda mode the process is taken as selected without widening, so its diagram
            // gets no wrapper, and its id is "_" plus its UUID.
            Fill(Select(m.Process), "bpanda");

            Assert.Contains(Wrapper(m.Process), BPMNModelElementFactory.GetTopLevelElements());
            Assert.Null(Wrapper(m.Dia));
            Assert.Equal("_" + m.Process.UUID, Wrapper(m.Process).GetId());

            // A second Fill rebuilds everything, since Fill clears the cache; in UTF8 mode the
            // diagram is wrapped again and the id becomes the part after the bar.
            Fill(Select(m.Process), "UTF8");

            Assert.NotNull(Wrapper(m.Dia));
            Assert.Equal("HandleOrder", Wrapper(m.Process).GetId());

            // a flow's translated name: the name translation of its expression, as the bpanda extension reads it (below its WPF part)
            var german = m.Model.CreateElement<ADTranslationAble>(m.Model.ModelRoot);
            var expression = m.Create<API.icw2bc.BCExpression>(m.Yes, "order.ok");
            m.Yes.AddView(K_VW2.End_to_Generic, expression);
            german.SetTranslation(german, new List<ARG_UpdateTranslationProperty>
            {
                new ARG_UpdateTranslationProperty { OhElem = expression, OhM2Attr = m.Create<MM2Attribute>(null, "BPArtifact_DocText"), StrTranslation = "Auftrag ok" },
            });
            // ConcatenateName is non-public; with the flow and the view to its expression it
            // yields the translation "Auftrag ok".
            Assert.Equal("Auftrag ok", typeof(bpandaBpmn).GetMethod("ConcatenateName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(new bpandaBpmn(), new object[] { german, m.Yes, K_VW2.End_to_Generic }));
            // and an attribute's property, under the attribute's name
            var properties = new List<PropertyDescription>();
            // Exporting an attribute's value as a property records it under the attribute's name,
            // here BPGateway_GatewayDirection.
            PropertyDescription.ExportProperty(m.Model, K_VATTR.BPGateway_GatewayDirection, "diverging", ref properties);
            Assert.Equal("BPGateway_GatewayDirection", properties.Single().ModelName);
        }

        [Fact]
        public void Wrappers_compute_the_bpmn_tags_of_the_collaboration()
        {
            var m = new BPMNExportModel();

            Fill(Select(m.Dia), "UTF8");

            // The tag depends on the element's settings: the user task type gives userTask, the
            // plain task type gives task, and an exclusive gateway gives exclusiveGateway.
            var expected = new Dictionary<ELElement, string>
            {
                [m.Collaboration] = "collaboration", [m.Pool] = "participant", [m.Process] = "process",
                [m.LaneSet] = "laneSet", [m.Sales] = "lane", [m.Start] = "startEvent", [m.Check] = "userTask",
                [m.Gateway] = "exclusiveGateway", [m.Ship] = "task", [m.End] = "endEvent", [m.Yes] = "sequenceFlow",
                [m.Order] = "dataObjectReference", [m.Dia] = "BPMNDiagram", [m.CollaborationNode] = "BPMNPlane",
                [m.CheckNode] = "BPMNShape", [m.YesEdge] = "BPMNEdge",
            };
            Assert.All(expected, x => Assert.Equal(x.Value, Wrapper(x.Key).ElementTag));
        }

        [Fact]
        public void Wrappers_write_the_attributes_and_references_of_flows_gateways_tasks_and_lanes()
        {
            var m = new BPMNExportModel();
            Fill(Select(m.Dia), "UTF8");
            var document = new XmlDocument();
            string Id(ELElement element) => Wrapper(element).GetId();
            // Writes one element the way the export does: a bpmn element with the wrapper's tag,
            // its attributes, then its child elements.
            XmlElement Write(ELElement element)
            {
                var xml = document.CreateElement("bpmn", Wrapper(element).ElementTag, Namespace.BPMN.URI);
                Wrapper(element).AddAttributes(document, xml);
                Wrapper(element).AddElement(document, xml);
                return xml;
            }

            var yes = Write(m.Yes);
            Assert.Equal(Id(m.Gateway), yes.GetAttribute("sourceRef"));
            Assert.Equal(Id(m.Ship), yes.GetAttribute("targetRef"));
            Assert.Equal("yes", yes.GetAttribute("name"));
            // The condition set on the yes flow is written as the text of a conditionExpression
            // child.
            Assert.Equal("order.ok", yes["conditionExpression", Namespace.BPMN.URI].InnerText);

            var gateway = Write(m.Gateway);
            Assert.Equal("Diverging", gateway.GetAttribute("gatewayDirection"));
            // The gateway's default attribute names the no flow, the one flagged as default.
            Assert.Equal(Id(m.No), gateway.GetAttribute("default"));
            Assert.Equal(new[] { Id(m.CheckToGateway) }, gateway.GetElementsByTagName("incoming", Namespace.BPMN.URI).Cast<XmlNode>().Select(x => x.InnerText));
            // The outgoing references follow the order in which the flows were linked: Yes, then
            // No.
            Assert.Equal(new[] { Id(m.Yes), Id(m.No) }, gateway.GetElementsByTagName("outgoing", Namespace.BPMN.URI).Cast<XmlNode>().Select(x => x.InnerText));

            var check = Write(m.Check);
            // The test expects startQuantity written as "1" and no completionQuantity attribute,
            // although the model sets both to 1; it also expects no implementation attribute.
            Assert.Equal("false", check.GetAttribute("isForCompensation"));
            Assert.Equal("1", check.GetAttribute("startQuantity"));
            Assert.False(check.HasAttribute("completionQuantity"));
            Assert.False(check.HasAttribute("implementation"));

            var sales = Write(m.Sales);
            Assert.Equal("Sales", sales.GetAttribute("name"));
            // The lane lists its flow nodes in the order they were put into it: start event, Check
            // order, gateway.
            Assert.Equal(new[] { Id(m.Start), Id(m.Check), Id(m.Gateway) }, sales.GetElementsByTagName("flowNodeRef", Namespace.BPMN.URI).Cast<XmlNode>().Select(x => x.InnerText));
        }

        [Fact]
        public void Shapes_get_absolute_bounds_up_the_containers_and_the_pool_its_orientation()
        {
            var m = new BPMNExportModel();
            Fill(Select(m.Dia), "UTF8");
            var document = new XmlDocument();
            // The plane element is only the parent each shape's XML is appended to, so it needs no
            // attributes.
            var plane = document.CreateElement("bpmndi", "BPMNPlane", "http://www.omg.org/spec/BPMN/20100524/DI");
            var handler = Handler();

            var check = Wrapper(m.CheckNode).ToDiaXml(document, plane, handler);
            var pool = Wrapper(m.PoolNode).ToDiaXml(document, plane, handler);

            Assert.Equal(Wrapper(m.Check).GetId(), check.GetAttribute("bpmnElement"));
            // The first child of the shape is its bounds; x and y are the offsets summed up
            // through Sales and the pool (120 + 30 + 20 = 170, 60 + 20 = 80).
            var bounds = (XmlElement)check.FirstChild;
            Assert.Equal(new[] { "170.0", "80.0", "100.0", "60.0" }, new[] { "x", "y", "width", "height" }.Select(bounds.GetAttribute));
            // The process view node is set horizontal, and the pool's shape reports that as
            // isHorizontal.
            Assert.Equal("true", pool.GetAttribute("isHorizontal"));
        }

        [Fact]
        public void E2E_export_writes_no_diagram()
        {
            var m = new BPMNExportModel();
            Fill(Select(m.Dia), "E2E");
            var document = new XmlDocument();
            var root = document.CreateElement("bpmn", "definitions", Namespace.BPMN.URI);
            var handler = Handler();

            // In E2E mode the diagram wrapper produces no diagram XML and appends nothing to the
            // root.
            Assert.Null(Wrapper(m.Dia).ToDiaXml(document, root, handler));
            Assert.Empty(root.ChildNodes);
        }

        /// <summary>
        /// Runs the given V2 extensions on one element inside a scratch definitions document. The
        /// root declares the ino prefix, and the element is attached under the root, so an
        /// extension can reach the document root through OwnerDocument and the ino prefix is
        /// declared there.
        /// </summary>
        private static XmlElement Extend(ELElement element, string tag, params IBpmnExtensionV2[] extensions)
        {
            var document = new XmlDocument();
            var root = document.CreateElement("bpmn", "definitions", Namespace.BPMN.URI);
            document.AppendChild(root);
            root.SetAttribute("xmlns:ino", Namespace.INO.URI);
            var xml = document.CreateElement("bpmn", tag, Namespace.BPMN.URI);
            root.AppendChild(xml);
            Handler(extensions).ExtendXml(document, xml, element);
            return xml;
        }

        /// <summary>
        /// Returns the ino child of the element's extensionElements, or null when the element has
        /// no extensionElements.
        /// </summary>
        private static XmlElement Ino(XmlElement xml, string name) =>
            xml["extensionElements", Namespace.BPMN.URI]?[name, Namespace.INO.URI];

        [Fact]
        public void InoBpmn_adds_stereotype_extension_text_geometry_and_lane_resources()
        {
            var m = new BPMNExportModel();
            // The stereotype is tied to a profile named "BPMN 2.0", which the extension reports as
            // profilename.
            var language = m.Create<MMProfile>(null, "BPMN 2.0");
            var stereotype = m.Create<MMStereotype>(null, "Approval");
            stereotype.AddView(K_VW2.REF_ABLE_AS_LANGUAGE, language);
            m.Check.AddView(K_VW2.PROFILE, stereotype);
            // An extension text holding a userTask with a camunda attribute; its attributes are
            // expected on the written userTask, with the camunda namespace declared on the
            // document root.
            m.Text(m.Check, "BPMN extension",
                "<bpmn:userTask xmlns:bpmn='" + Namespace.BPMN.URI + "' xmlns:camunda='http://camunda.org/schema/1.0/bpmn' camunda:assignee='clerk'/>");
            var assignment = m.Create<BPResourceAtLane>(m.Sales, "Clerk");
            var clerk = m.Create<API.icw2br.BRRole>(null, "Clerk");
            assignment.AddView(K_VW2.Resource, clerk);
            assignment.SetValue(K_CW2.CREATOR, "approver");
            // A fractional width checks how the process node's size is written under the German
            // culture set below.
            m.ProcessNode.SetValue(K_CW2.SIZE, new API.util.Point(900.5, 400));
            Fill(Select(m.Dia), "UTF8");

            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // The current culture is switched to de-DE while the extension writes, and restored
            // afterwards; the assertion expects "900.5" with a point in either case.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            var check = Extend(m.Check, "userTask", new InoBpmn());
            var sales = Extend(m.Sales, "lane", new InoBpmn());
            var process = Extend(m.Process, "process", new InoBpmn());
            System.Globalization.CultureInfo.CurrentCulture = culture;

            Assert.Equal("BPMN 2.0", Ino(check, "profilename").GetAttribute("value"));
            Assert.Equal("Check order", Ino(check, "stereotypename").GetAttribute("value"));
            Assert.Equal("BPTaskNode", Ino(check, "typename").GetAttribute("value"));
            Assert.Equal("clerk", check.GetAttribute("assignee", "http://camunda.org/schema/1.0/bpmn"));
            Assert.Equal("http://camunda.org/schema/1.0/bpmn", check.OwnerDocument.DocumentElement.GetAttribute("xmlns:camunda"));
            var role = Ino(sales, "resourceRole");
            // A lane's resource assignment becomes a resourceRole whose resourceRef is the cached
            // unique id of the assigned role and whose properties include the creator value.
            Assert.Equal(Cache.Instance.GetUniqueId(clerk), role["resourceRef", Namespace.INO.URI].InnerText);
            Assert.Contains(role.ChildNodes.OfType<XmlElement>(), x => x.LocalName == "property" && x.GetAttribute("value") == "approver");
            var node = Ino(process, "node");
            Assert.Equal(Wrapper(m.ProcessNode).GetId(), node.GetAttribute("bpmnid"));
            Assert.Equal(new[] { "900.5", "400", "true" }, new[] { "width", "height", "isMaster" }.Select(node.GetAttribute));
        }

        [Fact]
        public void InoBpmn_warns_of_an_extension_text_that_is_no_xml()
        {
            var m = new BPMNExportModel();
            m.Text(m.Check, "BPMN extension", "<bpmn:userTask");
            Fill(Select(m.Dia), "UTF8");
            // Old warnings are cleared so the warning check below sees only what this extension
            // logs.
            BPMNLogger.Instance.ClearAll();

            var check = Extend(m.Check, "userTask", new InoBpmn());

            Assert.StartsWith("The BPMN extension text of Check order is not valid XML: ", BPMNLogger.Instance.GetAllWarnings());
            // The broken text adds no attributes to the element, only the warning.
            Assert.Equal(0, check.Attributes.Count);
        }

        [Fact]
        public void SignavioBpmn_copies_the_texts_of_the_commented_process_onto_the_comment()
        {
            var m = new BPMNExportModel();
            m.Text(m.Process, "Goal", "Fast delivery");
            // The comment annotates the process; the process's texts are expected on the comment's
            // written XML.
            var comment = m.Create<MEComment>(m.Package, "Note");
            comment.AddView(K_VW2.ANNOTATEDELEMENT, m.Process);
            Fill(Select(m.Dia), "UTF8");

            var annotation = Extend(comment, "textAnnotation", new SignavioBpmn());
            var task = Extend(m.Check, "userTask", new SignavioBpmn());

            var text = Ino(annotation, "text");
            Assert.Equal(new[] { "Goal", "Fast delivery" }, new[] { "name", "value" }.Select(text.GetAttribute));
            // SignavioBpmn writes nothing for the task, which is no comment.
            Assert.Empty(task.ChildNodes);
        }

        /// <summary>
        /// A start event whose id begins with an underscore, which the validation expects to pass.
        /// </summary>
        private const string Valid = "<bpmn:startEvent id='_s'/>";

        [Theory]
        [InlineData(Valid, null)]
        [InlineData("<bpmn:startEvent id='1s'/>", "id")]
        [InlineData("<bpmn:extensionElements><ino:node x='1'/></bpmn:extensionElements>", "bpmnid")]
        [InlineData("<bpmn:extensionElements><bpanda:localization><bpanda:unknown/></bpanda:localization></bpmn:extensionElements>", "unknown")]
        public void Validate_reports_what_breaks_the_BPMN_and_extension_schemas(string content, string reported)
        {
            // Each case wraps its content in a definitions and process element that declare the
            // bpmn, ino and bpanda namespaces and writes them to a temporary file, which Validate
            // reads.
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "<?xml version='1.0' encoding='utf-8'?>"
                + "<bpmn:definitions xmlns:bpmn='" + Namespace.BPMN.URI + "' xmlns:ino='" + Namespace.INO.URI + "' xmlns:bpanda='" + Namespace.BPANDA.URI + "'"
                + " targetNamespace='http://sample.bpmn.vendor.example/'><bpmn:process id='_p'>" + content + "</bpmn:process></bpmn:definitions>");
            var messages = new List<string>();

            new BPMNDefinitions().Validate(file, (sender, e) => messages.Add(e.Message));

            // A null expected message means the file must validate without any message; otherwise
            // some message must contain the expected text, such as "id" for an id that starts with
            // a digit.
            if (reported == null)
            {
                Assert.Empty(messages);
            }
            else
            {
                Assert.Contains(messages, x => x.Contains(reported));
            }
        }

        [Fact]
        public void Public_export_refuses_an_empty_selection()
        {
            var m = new BPMNExportModel();

            // The selection argument is null, and the export returns the NothingSelected error
            // code.
            var result = new BpmnExport().Export(m.Model, new Util.ModelLogin(), null, Path.GetTempFileName(), ExportMode.GetExportMode("BPMN"));

            Assert.Equal(Nls.NlsErr.NothingSelected, result);
        }

        // the send type is the compensation event definition (it writes waitForCompletion and activityRef)
        [Fact]
        public void Event_definition_of_the_send_type_is_a_compensation()
        {
            var m = new BPMNExportModel();
            var definition = m.Create<API.icw2bp.BPEventDefinition>(m.Process, null);
            definition.SetValue(K_CW2.BP_EVENT_DEFINITION_TYPE, (int)K_BP_EVENTDEFINITION_TYPE.SEND);
            m.End.AddView(K_VW2.BP_EVENT_TRIGGERS_BP_EVENT_DEFINITION_RELATIONSHIP, definition);

            Fill(Select(m.Dia), "UTF8");

            // The mapping from the send type to compensateEventDefinition is read from the tag of
            // the definition's wrapper.
            Assert.Equal("compensateEventDefinition", Wrapper(definition).ElementTag);
        }
    }
}
