using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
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
    /// Represents DI BPMn shape.
    /// </summary>
    class DIBPMNShape : BPMNModelElement
    {

        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        /// <value>The size.</value>
        public Size Size { get; set; }
        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>The position.</value>
        public Point Position { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is horizontal.
        /// </summary>
        /// <value><c>true</c> if this instance is horizontal; otherwise, <c>false</c>.</value>
        public bool IsHorizontal { get; set; }

        /// <summary>
        /// Determines if a BCDiagram shape is expanded
        /// </summary>
        /// <value><c>true</c> if this instance is expanded; otherwise, <c>false</c>.</value>
        public bool IsExpanded { get; set; }

        /// <summary>
        /// Gets or sets the background color
        /// </summary>
        /// <value>Expression for the color of the background.</value>
        public string Color { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DIBPMNShape" /> class.
        /// </summary>
        /// <param name="lProperties">All properties of type ILXmlProperty.</param>
        /// <remarks>
        /// It is assumed that the default value for 'IsHorizontal' is 'True'.
        /// </remarks>
        public DIBPMNShape(List<XmlProperty> lProperties)
            : base(lProperties)
        {
            LProperties = lProperties;

            // Absent or empty isHorizontal means true; otherwise only the exact string "true"
            // counts, so "True" or "1" yields false.
            var jProperty = LProperties.FirstOrDefault(x => x.Name.Equals("isHorizontal"));
            if (jProperty != null)
            {
                var isHorizontal = jProperty.Value;
                IsHorizontal = string.IsNullOrEmpty(isHorizontal) || isHorizontal.Equals("true");
            }
            else
            {
                IsHorizontal = true;
            }


            // Absent isExpanded keeps the default false; only the exact string "true" sets it.
            var isExpanded = LProperties.FirstOrDefault(x => x.Name.Equals("isExpanded"))?.Value;
            if (isExpanded != null)
            {
                IsExpanded = isExpanded.Equals("true");
            }

            // Takes the first property in the color namespace whose name contains "color", so when
            // several are present, their order decides which is used.
            XmlProperty colorProperty = LProperties.Where(x => string.Equals(x.NamespaceUri, Namespace.COLOR.URI)).FirstOrDefault(x => x.Name.Contains("color"));
            // At least seven characters are needed because Substring(1, 6) reads the characters at
            // indexes 1 to 6.
            if (colorProperty?.Value != null && colorProperty.Value.Length > 6)
            {
                // Keeps the first character, inserts "FF", then the next six: "#a1b2c3" becomes
                // "#FFa1b2c3". Anything past the seventh character is dropped.
                Color = colorProperty.Value.Substring(0, 1 - 0) + "FF" + colorProperty.Value.Substring(1, 6);
            }
        }

        /// <summary>
        /// Creates the child.
        /// </summary>
        /// <param name="bpmeFactory">The BPME factory.</param>
        /// <param name="ohContainer">The Innovator container as parent.</param>
        /// <returns>ELElement.</returns>
        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {

            // Shapes create no child here; this always returns null.
            return null;
        }
        /// <summary>
        /// Sets the position and size.
        /// </summary>
        /// <param name="properties">All properties of type ILXmlProperty.</param>
        internal void SetBounds(IEnumerable<XmlProperty> properties)
        {
            if (properties == null)
            {
                return;
            }
            foreach (var prop in properties)
            {
                // A null entry ends the loop, so properties after it are not applied.
                if (prop == null)
                {
                    break;
                }
                var value = prop.Value;
                double number;
                int numberInt;
                // Parsed as in DIBPMNLabel.SetBounds; an unreadable value gives 0.
                if (!double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture,
                        out number))
                {
                    if (int.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture,
                        out numberInt))
                    {
                        number = numberInt;
                    }
                }
                if (prop.Name.Equals("x"))
                {
                    Position = new Point(number, Position.Y);
                }
                else if (prop.Name.Equals("y"))
                {
                    Position = new Point(Position.X, number);
                }
                else if (prop.Name.Equals("width"))
                {
                    // Negative width and height are clamped to 0, e.g. -15 becomes 0; x and y keep
                    // negative values.
                    if (number < 0)
                    {
                        number = 0;
                    }
                    Size = new Size(number, Size.Height);
                }
                else if (prop.Name.Equals("height"))
                {
                    if (number < 0)
                    {
                        number = 0;
                    }
                    Size = new Size(Size.Width, number);
                }

            }
        }


        /// <summary>
        /// Gets the ohLogic controls.
        /// </summary>
        /// <param name="bpmeFactory">The BPME factory.</param>
        /// <returns>ELElement corresponding to the 'bpmnElement'.</returns>
        internal ELElement GetLogic(BPMNImportModelElementFactory bpmeFactory)
        {
            // Resolved from this shape's own bpmnElement attribute.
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
    }
}
