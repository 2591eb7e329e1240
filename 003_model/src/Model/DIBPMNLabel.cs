using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SOLNONEX.Innovator.API.icw2elem;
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
    /// Represents a DI BPMN label.
    /// </summary>
    class DIBPMNLabel : BPMNModelElement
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
        /// Initializes a new instance of the <see cref="DIBPMNLabel" /> class.
        /// </summary>
        /// <param name="lProperties">The properties.</param>
        public DIBPMNLabel(List<XmlProperty> lProperties)
            : base(lProperties)
        {
            LProperties = lProperties;

        }


        /// <summary>
        /// Creates the controls.
        /// </summary>
        /// <param name="bpmeFactory">The BPME factory.</param>
        /// <param name="ohContainer">The Innovator container.</param>
        /// <returns></returns>
        internal override ELElement CreateFlow(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {

            // Labels create no Innovator flow of their own; this always returns null.
            return null;
        }

        /// <summary>
        /// Sets the position and size.
        /// </summary>
        /// <param name="properties">The properties.</param>
        internal void SetBounds(IEnumerable<XmlProperty> properties)
        {
            // Without properties the bounds keep their current values.
            if (properties == null)
            {
                return;
            }
            foreach (var prop in properties)
            {
                var value = prop.Value;
                double number;
                int numberInt;
                // Values are read with the invariant culture, so "12.5" is 12.5 in any locale. If
                // neither parse succeeds, TryParse leaves number at 0, so an unreadable value sets
                // that coordinate to 0.
                if (!double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture,
                        out number))
                {
                    if (int.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture,
                        out numberInt))
                    {
                        number = numberInt;
                    }
                }
                // Names are matched case-sensitively and other names are ignored. Each branch
                // replaces one coordinate and keeps the other, so attribute order does not matter;
                // a repeated name keeps its last value.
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
                    Size = new Size(number, Size.Height);
                }
                else if (prop.Name.Equals("height"))
                {
                    Size = new Size(Size.Width, number);

                }

            }
        }
        /// <summary>
        /// Gets the ohLogic controls.
        /// </summary>
        /// <param name="bpmeFactory">The BPME factory.</param>
        /// <returns>ELElement.</returns>
        internal ELElement GetLogic(BPMNImportModelElementFactory bpmeFactory)
        {
            // The bpmnElement reference is read from the parent element, not from the label, so a
            // label without a parent fails here.
            ELElement result = bpmeFactory.LookupRef(this.Parent.LookupAttribute("bpmnElement", null));
            return result;
        }
    }
}
