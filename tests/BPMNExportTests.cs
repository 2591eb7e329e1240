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
    }
}
