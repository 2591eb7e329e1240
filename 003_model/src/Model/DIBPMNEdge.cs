using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2model.MERelationships;
using SOLNONEX.Innovator.Plugins.BPMNImport;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2reports;
using Point = SOLNONEX.Innovator.API.util.Point;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    /// <summary>
    /// Represents a DI BPMN edge
    /// </summary>
    class DIBPMNEdge : BPMNModelElement
    {

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        /// <value>The color.</value>
        public string Color { get; set; }

        /// <summary>
        /// Contains all points
        /// </summary>
        private readonly List<Point> _listPoint;

        /// <summary>
        /// Initializes a new instance of the <see cref="DIBPMNEdge" /> class.
        /// </summary>
        /// <param name="lProperties">The l properties.</param>
        public DIBPMNEdge(List<XmlProperty> lProperties)
            : base(lProperties)
        {
            LProperties = lProperties;
            _listPoint = new List<Point>();
            // Only attributes from the color namespace whose name contains "color" count, and the
            // first match wins.
            XmlProperty colorProperty = LProperties.Where(x => string.Equals(x.NamespaceUri, Namespace.COLOR.URI)).FirstOrDefault(x => x.Name.Contains("color"));
            // Substring(1, 6) needs at least seven characters. "#112233" becomes "#FF112233", with
            // "FF" inserted after the first character. Shorter or missing values leave Color null.
            if (colorProperty?.Value != null && colorProperty.Value.Length > 6)
            {
                Color = colorProperty.Value.Substring(0, 1 - 0) + "FF" + colorProperty.Value.Substring(1, 6);
            }

        }


        /// <summary>
        /// Creates the controls.
        /// </summary>
        /// <param name="bpmeFactory">The BPME factory.</param>
        /// <param name="ohContainer">The Innovator container.</param>
        /// <returns></returns>
        internal override ELElement CreateFlow(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {

            // An edge creates no flow element of its own here; callers receive null.
            return null;
        }


        /// <summary>
        /// Sets the waypoint.
        /// </summary>
        /// <param name="properties">The properties.</param>
        /// <returns>Point.</returns>
        internal void SetWaypoint(IEnumerable<XmlProperty> properties)
        {
            // A missing x or y stays empty, fails both parses, and yields 0 for that coordinate.
            var xString = "";
            var yString = "";
            foreach (var prop in properties)
            {
                if (prop.Name.Equals("x"))
                {
                    xString = prop.Value;
                }
                if (prop.Name.Equals("y"))
                {
                    yString = prop.Value;
                }
            }
            double x;
            int xInt;
            // Invariant culture makes "12.5" parse the same under any locale.
            if (!double.TryParse(xString, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out x))
            {
                if (int.TryParse(xString, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out xInt))
                {
                    x = xInt;
                }
            }
            double y;
            int yInt;
            if (!double.TryParse(yString, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out y))
            {
                if (int.TryParse(yString, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out yInt))
                {
                    y = yInt;
                }
            }
            // Waypoints are appended in arrival order, and that order defines the path.
            _listPoint.Add(new Point(x, y));
        }

        /// <summary> 
        /// Gets a new associated Innovator logic layer object
        /// </summary>
        /// <param name="bpmeFactory">The BPME factory.</param>
        /// <returns>ELElement.</returns>
        internal ELElement GetLogic(BPMNImportModelElementFactory bpmeFactory)
        {
            // Resolves the element referenced by this edge's bpmnElement attribute.
            ELElement result = bpmeFactory.LookupRef(this.LookupAttribute("bpmnElement", null));
            return result;
        }
        /// <summary>
        /// Gets the BPMN logic.
        /// </summary>
        /// <param name="bpmeFactory">The BPME factory.</param>
        /// <returns>BPMNModelElement.</returns>
        internal BPMNModelElement GetBPMNLogic(BPMNImportModelElementFactory bpmeFactory)
        {
            BPMNModelElement result = bpmeFactory.Lookup(this.LookupAttribute("bpmnElement", null));
            return result;
        }

        /// <summary>
        /// Gets the way.
        /// </summary>
        /// <returns>List&lt;Point&gt;.</returns>
        internal List<Point> GetWay()
        {
            // A copy is returned so callers cannot change the stored waypoints.
            return new List<Point>(_listPoint);
        }
    }
}
