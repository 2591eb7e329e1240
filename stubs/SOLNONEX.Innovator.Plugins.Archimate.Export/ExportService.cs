// Stand-in for the host's ArchiMate export plug-in (SOLNONEX.Innovator.Plugins.Archimate.Export): writes an ArchiMate
// exchange file (Open Group format 3.0) of the given concepts and of the connections among them, read from the model.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.Archimate.Export.Model;
using SOLNONEX.Innovator.Util.Public;

namespace SOLNONEX.Innovator.Plugins.Archimate.Export
{
    public class ExportService
    {
        private static readonly XNamespace ArchiNs = "http://www.opengroup.org/xsd/archimate/3.0/";
        private static readonly XNamespace XsiNs = "http://www.w3.org/2001/XMLSchema-instance";

        public static ExportService Instance { get; } = new ExportService();

        public void BatchExport(string fileName, API.srv.Model model, ExportConfigurationArgs configuration, ElementSet elementSet)
        {
            var listElement = elementSet.OfType<ELElement>().ToList();
            var listConnection = new List<ELElement>();
            foreach (var element in listElement)
            {
                // a connection of the set, or a connection from a concept of the set to another one
                var connections = element.GetView(K_VW2.GC_ConceptDestinationConnection).Any()
                    ? new List<ELElement> { element }
                    : element.GetView(K_VW2.BP_ProcessSourceConnection);
                foreach (var connection in connections)
                {
                    var source = connection.GetView(K_VW2.GC_ConceptSourceConnection).FirstOrDefault();
                    var target = connection.GetView(K_VW2.GC_ConceptDestinationConnection).FirstOrDefault();
                    if (listElement.Contains(source) && listElement.Contains(target) && !listConnection.Contains(connection))
                    {
                        listConnection.Add(connection);
                    }
                }
            }

            var elements = new XElement(ArchiNs + "elements",
                listElement.Where(x => !listConnection.Contains(x) && !x.GetView(K_VW2.GC_ConceptDestinationConnection).Any())
                    .Select(x => new XElement(ArchiNs + "element",
                        new XAttribute("identifier", GetId(x)),
                        new XAttribute(XsiNs + "type", GetType(x, "BusinessObject")),
                        new XElement(ArchiNs + "name", x.DisplayName))));
            var relationships = new XElement(ArchiNs + "relationships",
                listConnection.Select(x => new XElement(ArchiNs + "relationship",
                    new XAttribute("identifier", GetId(x)),
                    new XAttribute("source", GetId(x.GetView(K_VW2.GC_ConceptSourceConnection).First())),
                    new XAttribute("target", GetId(x.GetView(K_VW2.GC_ConceptDestinationConnection).First())),
                    new XAttribute(XsiNs + "type", GetType(x, "Association")))));
            new XDocument(new XElement(ArchiNs + "model",
                new XAttribute(XNamespace.Xmlns + "xsi", XsiNs),
                new XAttribute("identifier", "id-model"),
                new XElement(ArchiNs + "name", model.AsExcellenceModel?.ModelRoot?.DisplayName ?? string.Empty),
                elements,
                relationships)).Save(fileName);
        }

        private static string GetId(ELElement element) => "id-" + element.GetValue<string>(K_CW2.UUID);

        /// <summary>The ArchiMate type: the stereotype name in Pascal case ("business actor" -> BusinessActor).</summary>
        private static string GetType(ELElement element, string defaultType)
        {
            var name = element.GetView(K_VW2.MMStereotype).FirstOrDefault()?.DisplayName;
            return string.IsNullOrEmpty(name)
                ? defaultType
                : string.Concat(name.Split(' ').Where(x => x.Length > 0).Select(x => char.ToUpperInvariant(x[0]) + x.Substring(1)));
        }
    }
}

namespace SOLNONEX.Innovator.Plugins.Archimate.Export.Model
{
    public class ExportConfigurationArgs
    {
        public enum SelectionScope
        {
            Selection,
            SelectionAndRelated
        }

        public SelectionScope ScopeMode { get; set; }
    }
}
