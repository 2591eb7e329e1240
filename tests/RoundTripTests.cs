/*
 * Checks that a BPMN file brought in by the import can be written out again by the export's model
 * layer. The import fills a BPMNImportModel. The export's Cache and BPMNDefinitions are then
 * primed with the imported package. The wrappers that BPMNModelElementFactory finds are then asked
 * for their tags, parents, attributes, child elements and DI shapes. The cache is cleared before
 * it is filled, because static state from earlier tests could otherwise mix in. Every wrapper
 * lookup comes after the import, the cache fill and FillElements.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Model;
using SOLNONEX.Innovator.Plugins.BPMNExport.Public;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using SOLNONEX.Innovator.Util.Public;
using Xunit;

namespace SOLNONEX.Innovator.Plugins.Tests
{
    /// <summary>
    /// The parts as one whole: a BPMN file that the import (003) brought into the model is exported again by the export
    /// (002), below its WPF layer. It runs in the collection of the import tests (both keep static state).
    /// </summary>
    [Collection("BPMNImport")]
    public class RoundTripTests
    {
        /// <summary>
        /// Finds the one imported element of a type by its name; Single throws if none or several
        /// match, which fails the test.
        /// </summary>
        private static T Single<T>(BPMNImportModel model, string name) where T : ELNamedElement =>
            model.Model.Elements.OfType<T>().Single(x => x.Name == name);

        // What the import writes through the host's typed members and create helpers, the export reads by its keys.
        [Fact]
        public void ImportedCollaborationIsExportedWithItsFlowsAndShapes()
        {
            var model = new BPMNImportModel();
            model.Import("Collaboration.bpmn");
            // The whole imported package is the one selection handed to both the cache and the
            // definitions.
            var selection = new ElementSet { model.Package };
            Cache.Instance.Clear();
            Cache.Instance.Fill(new List<ElementSet> { selection });
            // Prepares the export's elements for that selection with the UTF8 export mode before
            // any wrapper is asked for.
            new BPMNDefinitions().FillElements(selection, ExportMode.GetExportMode("UTF8"));
            var document = new XmlDocument();
            BPMNModelElement Wrapper(ELElement element) => BPMNModelElementFactory.FindElement(element);
            XmlElement Write(ELElement element)
            {
                // Writes one element the way the export does: a bpmn-prefixed node named by the
                // wrapper's tag, then its attributes, then its child content.
                var xml = document.CreateElement("bpmn", Wrapper(element).ElementTag, Namespace.BPMN.URI);
                Wrapper(element).AddAttributes(document, xml);
                Wrapper(element).AddElement(document, xml);
                return xml;
            }
            var process = Single<BPProcess>(model, "Handle order");
            var sales = Single<BPLane>(model, "Sales");
            var start = Single<BPEventNode>(model, "Order received");
            var task = Single<BPTaskNode>(model, "Check order");
            var gateway = Single<BPGateway>(model, "Order ok?");
            var shipped = Single<BPEventNode>(model, "Order shipped");
            var yes = Single<BPSequenceFlow>(model, "yes");

            // The tag each element must export as. The first two entries are the process and the
            // lane; the rest are flow content whose wrapper parent must be the process wrapper.
            var tags = new Dictionary<ELElement, string>
            {
                [process] = "process", [sales] = "lane", [start] = "startEvent", [task] = "userTask",
                [gateway] = "exclusiveGateway", [shipped] = "endEvent", [yes] = "sequenceFlow",
            };
            Assert.All(tags, x => Assert.Equal(x.Value, Wrapper(x.Key).ElementTag));
            Assert.All(tags.Keys.Skip(2), x => Assert.Same(Wrapper(process), Wrapper(x).Parent));
            var flow = Write(yes);
            // The flow named yes runs from the gateway to the end event, using the ids from the
            // BPMN file rather than new ones.
            Assert.Equal(new[] { "Gateway_1", "End_Shipped" }, new[] { flow.GetAttribute("sourceRef"), flow.GetAttribute("targetRef") });
            Assert.Equal("ok == true", flow["conditionExpression", Namespace.BPMN.URI].InnerText);
            // The gateway lists both of its outgoing flows, yes before no.
            Assert.Equal(new[] { "Flow_Yes", "Flow_No" }, Write(gateway).GetElementsByTagName("outgoing", Namespace.BPMN.URI).Cast<XmlNode>().Select(x => x.InnerText));
            var refs = Write(sales).GetElementsByTagName("flowNodeRef", Namespace.BPMN.URI).Cast<XmlNode>().Select(x => x.InnerText).ToList();
            // Only the first three node refs of the lane are checked.
            Assert.Equal(new[] { "Start_1", "Task_Check", "Gateway_1" }, refs.Take(3));
            // the task writes the data object
            var association = Write(model.Model.Elements.OfType<BPDataIOAssociation>().Single());
            Assert.Equal("dataOutputAssociation", association.LocalName);
            Assert.Equal(new[] { Wrapper(task).GetId(), Wrapper(Single<BPDataObject>(model, "Order")).GetId() },
                new[] { association["sourceRef", Namespace.BPMN.URI].InnerText, association["targetRef", Namespace.BPMN.URI].InnerText });

            // the shapes keep the DI places and sizes, less the place of the collaboration (the pool at 100,80), which the
            // import puts at the diagram's origin; the horizontal pool and its lanes stay horizontal
            var dia = model.Model.Elements.OfType<BPDia>().Single();
            var plane = document.CreateElement("bpmndi", "BPMNPlane", "http://www.omg.org/spec/BPMN/20100524/DI");
            // The plane is only a parent for the shapes, and the handler's lists are empty, so no
            // extension adds anything to them.
            var handler = new ExtensionHandler { Extensions = new List<IBpmnExtension>(), ExtensionsV2 = new List<IBpmnExtensionV2>() };
            XmlElement Shape(ELElement logic) => Wrapper(dia.GetPresentationOfLogic<PRDiaNode>(logic).Single()).ToDiaXml(document, plane, handler);
            double[] Bounds(ELElement logic)
            {
                // Reads a shape's DC Bounds and adds the pool's place back to x and y, so the
                // expected numbers are those of the file. For example, the pool exported at 0,0
                // becomes 100,80, while widths and heights stay unchanged.
                var bounds = Shape(logic)["Bounds", "http://www.omg.org/spec/DD/20100524/DC"];
                return new[] { "x", "y", "width", "height" }.Select(x => double.Parse(bounds.GetAttribute(x), System.Globalization.CultureInfo.InvariantCulture))
                    .Select((v, i) => i == 0 ? v + 100 : i == 1 ? v + 80 : v).ToArray();
            }
            var pool = Single<BPParticipant>(model, "Order handling");
            Assert.Equal(new double[] { 100, 80, 700, 300 }, Bounds(pool));
            Assert.Equal("true", Shape(pool).GetAttribute("isHorizontal"));
            // The lane exported at 30,0 becomes 130,80, and its width of 670 is the pool's 700
            // less that 30.
            Assert.Equal(new double[] { 130, 80, 670, 150 }, Bounds(sales));
            Assert.Equal("true", Shape(sales).GetAttribute("isHorizontal"));
            Assert.Equal(new double[] { 180, 135, 40, 40 }, Bounds(start));
            Assert.Equal(new double[] { 270, 115, 100, 80 }, Bounds(task));
            Assert.Equal(new double[] { 425, 130, 50, 50 }, Bounds(gateway));
            Assert.Equal(new double[] { 560, 260, 40, 40 }, Bounds(shipped));
        }
    }
}
