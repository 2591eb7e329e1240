using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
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
        private static BPMNDefinitions Fill(ElementSet selection, string mode)
        {
            Cache.Instance.Clear();
            var definitions = new BPMNDefinitions();
            definitions.FillElements(selection, ExportMode.GetExportMode(mode));
            return definitions;
        }

        private static ElementSet Select(params ADClientAble[] elements)
        {
            var set = new ElementSet();
            set.AddRange(elements);
            return set;
        }

        private static BPMNModelElement Wrapper(ELElement element) => BPMNModelElementFactory.FindElement(element);

        [Fact]
        public void UTF8_export_widens_the_selected_diagram_to_its_collaboration_and_process_and_builds_their_tree()
        {
            var m = new BPMNExportModel();

            Fill(Select(m.Dia), "UTF8");

            var topLevel = BPMNModelElementFactory.GetTopLevelElements();
            Assert.Contains(Wrapper(m.Dia), topLevel);
            Assert.Contains(Wrapper(m.Collaboration), topLevel);
            Assert.Contains(Wrapper(m.Process), topLevel);
            Assert.Same(Wrapper(m.Collaboration), Wrapper(m.Pool).Parent);
            foreach (ELElement element in new ELElement[] { m.Start, m.Check, m.Gateway, m.Ship, m.End, m.Yes, m.No, m.Order, m.LaneSet })
            {
                Assert.Same(Wrapper(m.Process), Wrapper(element).Parent);
            }
            Assert.Same(Wrapper(m.LaneSet), Wrapper(m.Sales).Parent);
            Assert.IsType<BPMNPlane>(Wrapper(m.CollaborationNode));
            Assert.Same(Wrapper(m.Dia), Wrapper(m.CollaborationNode).Parent);
            Assert.Same(Wrapper(m.CollaborationNode), Wrapper(m.CheckNode).Parent);
            Assert.Same(Wrapper(m.CollaborationNode), Wrapper(m.YesEdge).Parent);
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
            m.Process.SetValue(K_CW2.aBCBaseElementPhysicalModelName, m.Process.UUID + "|HandleOrder");

            Fill(Select(m.Process), "bpanda");

            var topLevel = BPMNModelElementFactory.GetTopLevelElements();
            Assert.Contains(Wrapper(m.Process), topLevel);
            Assert.Null(Wrapper(m.Collaboration));
            Assert.Null(Wrapper(m.Dia));
            Assert.Equal("_" + m.Process.UUID, Wrapper(m.Process).GetId());

            Fill(Select(m.Process), "UTF8");

            Assert.Equal("HandleOrder", Wrapper(m.Process).GetId());
        }

        [Fact]
        public void Wrappers_compute_the_bpmn_tags_of_the_collaboration()
        {
            var m = new BPMNExportModel();

            Fill(Select(m.Dia), "UTF8");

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
            Assert.Equal("order.ok", yes["conditionExpression", Namespace.BPMN.URI].InnerText);

            var gateway = Write(m.Gateway);
            Assert.Equal("Diverging", gateway.GetAttribute("gatewayDirection"));
            Assert.Equal(Id(m.No), gateway.GetAttribute("default"));
            Assert.Equal(new[] { Id(m.CheckToGateway) }, gateway.GetElementsByTagName("incoming", Namespace.BPMN.URI).Cast<XmlNode>().Select(x => x.InnerText));
            Assert.Equal(new[] { Id(m.Yes), Id(m.No) }, gateway.GetElementsByTagName("outgoing", Namespace.BPMN.URI).Cast<XmlNode>().Select(x => x.InnerText));

            var check = Write(m.Check);
            Assert.Equal("false", check.GetAttribute("isForCompensation"));
            Assert.Equal("1", check.GetAttribute("startQuantity"));
            Assert.False(check.HasAttribute("completionQuantity"));

            var sales = Write(m.Sales);
            Assert.Equal("Sales", sales.GetAttribute("name"));
            Assert.Equal(new[] { Id(m.Start), Id(m.Check), Id(m.Gateway) }, sales.GetElementsByTagName("flowNodeRef", Namespace.BPMN.URI).Cast<XmlNode>().Select(x => x.InnerText));
        }

        [Fact]
        public void Shapes_get_absolute_bounds_up_the_containers_and_the_pool_its_orientation()
        {
            var m = new BPMNExportModel();
            Fill(Select(m.Dia), "UTF8");
            var document = new XmlDocument();
            var plane = document.CreateElement("bpmndi", "BPMNPlane", "http://www.omg.org/spec/BPMN/20100524/DI");
            var handler = new ExtensionHandler { Extensions = new List<IBpmnExtension>(), ExtensionsV2 = new List<IBpmnExtensionV2>() };

            var check = Wrapper(m.CheckNode).ToDiaXml(document, plane, handler);
            var pool = Wrapper(m.PoolNode).ToDiaXml(document, plane, handler);

            Assert.Equal(Wrapper(m.Check).GetId(), check.GetAttribute("bpmnElement"));
            var bounds = (XmlElement)check.FirstChild;
            Assert.Equal(new[] { "170.0", "80.0", "100.0", "60.0" }, new[] { "x", "y", "width", "height" }.Select(bounds.GetAttribute));
            Assert.Equal("true", pool.GetAttribute("isHorizontal"));
        }
    }
}
