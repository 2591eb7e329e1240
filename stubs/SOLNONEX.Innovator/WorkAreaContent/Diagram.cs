// Stand-in for the host's diagram module and its SVG export (a renderer): it writes an SVG of each diagram's nodes
// (a rectangle and the name of the element shown, at the node's position and size); image maps of the nodes go into
// a group "imageMapGroup" when they were created before saving.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.ApplicationFramework.Public;

namespace SOLNONEX.Innovator.WorkAreaContent.Diagram
{
    public partial interface ISvgExporter
    {
        /// <summary>Exports each diagram: calls diagramExported(creator, [index, path, diagram]) per diagram, then finished(null).</summary>
        void Export(IList<PRPresContext> diagrams, string path, Action<object, IEnumerable<object>> diagramExported, Action<object> finished, object colourMode, string displayLanguage = null);
    }

    public partial interface IImageMapsCreator
    {
        IEnumerable<ImageMapEntry> CreateImageMaps();

        void SaveSvg(string fileName);
    }

    public partial class ImageMapEntry
    {
        public ELElement Element { get; set; }
        public bool IsPolyline { get; set; }
    }

    public partial class DiagramComponent : ISvgExporter
    {
        public void Export(IList<PRPresContext> diagrams, string path, Action<object, IEnumerable<object>> diagramExported, Action<object> finished, object colourMode, string displayLanguage = null)
        {
            for (int i = 0; i < diagrams.Count; i++)
            {
                diagramExported(new SvgRenderer(diagrams[i]), new object[] { i, path, diagrams[i] });
            }
            finished(null);
        }
    }

    internal sealed class SvgRenderer : IImageMapsCreator
    {
        private static readonly XNamespace Svg = "http://www.w3.org/2000/svg";
        private readonly PRPresContext _diagram;
        private List<ImageMapEntry> _imageMaps;

        internal SvgRenderer(PRPresContext diagram)
        {
            _diagram = diagram;
        }

        private IEnumerable<ELElement> Nodes => _diagram.GetView(K_VW2.OWNEDELEMENT).Where(n => n.GetValue(K_CW2.POSITION) is Point);

        public IEnumerable<ImageMapEntry> CreateImageMaps() =>
            _imageMaps = Nodes.Select(n => new ImageMapEntry { Element = n.GetView(K_VW2.AD_CLIENTS).FirstOrDefault() ?? n }).ToList();

        public void SaveSvg(string fileName)
        {
            var root = new XElement(Svg + "svg");
            var content = new XElement(Svg + "g", new XAttribute("id", "content"));
            root.Add(content);
            double width = 0, height = 0;
            foreach (var node in Nodes)
            {
                var pos = (Point)node.GetValue(K_CW2.POSITION);
                var size = node.GetValue(K_CW2.SIZE) is Point s ? s : new Point(100, 50);
                var name = (node.GetView(K_VW2.AD_CLIENTS).FirstOrDefault() as ELNamedElement)?.Name;
                content.Add(Rect(pos, size), new XElement(Svg + "text", new XAttribute("x", Num(pos.X + 4)), new XAttribute("y", Num(pos.Y + size.Y / 2)), name));
                width = Math.Max(width, pos.X + size.X);
                height = Math.Max(height, pos.Y + size.Y);
            }
            root.SetAttributeValue("width", Num(width));
            root.SetAttributeValue("height", Num(height));
            if (_imageMaps != null)
            {
                root.Add(new XElement(Svg + "g", new XAttribute("id", "imageMapGroup"),
                    Nodes.Select(n => new XElement(Svg + "a", new XAttribute("href", "#" + ((n.GetView(K_VW2.AD_CLIENTS).FirstOrDefault() ?? n) as ELUUIDAble)?.UUID),
                        Rect((Point)n.GetValue(K_CW2.POSITION), n.GetValue(K_CW2.SIZE) is Point s ? s : new Point(100, 50))))));
            }
            new XDocument(root).Save(fileName);
        }

        private static XElement Rect(Point pos, Point size) => new XElement(Svg + "rect", new XAttribute("x", Num(pos.X)), new XAttribute("y", Num(pos.Y)),
            new XAttribute("width", Num(size.X)), new XAttribute("height", Num(size.Y)));

        private static string Num(double value) => value.ToString(CultureInfo.InvariantCulture);
    }
}

namespace SOLNONEX.Innovator.ApplicationFramework.ContentManager.Intern
{
    public partial class InternalModelDockSite : ModelDockSite
    {
        /// <summary>The host's loaded components by name (the diagram module is always there).</summary>
        public Dictionary<string, object> Components { get; } = new Dictionary<string, object>
        {
            ["SOLNONEX.Innovator.WorkAreaContent.Diagram"] = new WorkAreaContent.Diagram.DiagramComponent()
        };

        public object GetComponent(string name) => Components.TryGetValue(name, out var component) ? component : null;
    }
}
