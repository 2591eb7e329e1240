/*
 * Reads the position, size and background color of a BPMN-DI plane from data held by the process
 * or collaboration it refers to, instead of from its own XML properties. CreateChild resolves the
 * element named by the plane's "bpmnElement" attribute through the factory, takes that element's
 * DictNode entry stored under this plane's Identifier, and parses its entries into Position, Size
 * and Color. It creates no Innovator element and returns null, so it is called only for these side
 * effects. GetLogic and GetBPMNLogic resolve the same "bpmnElement" key, one through LookupRef and
 * one through Lookup.
 */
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
    /// Represents a DI BPMN plane.
    /// </summary>
    class DIBPMNPlane : BPMNModelElement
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
        /// Initializes a new instance of the <see cref="DIBPMNPlane" /> class.
        /// </summary>
        /// <param name="lProperties">The properties.</param>
        public DIBPMNPlane(List<XmlProperty> lProperties)
            : base(lProperties)
        {
            LProperties = lProperties;

        }

        public string Color { get; set; }
        /// <summary>
        /// Creates the child.
        /// </summary>
        /// <param name="bpmeFactory">The BPME factory.</param>
        /// <param name="ohContainer">The Innovator container.</param>
        /// <returns>ELElement.</returns>
        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // Any referenced type other than a process or collaboration leaves Position, Size and
            // Color unchanged.
            BPMNModelElement bpmeRef = bpmeFactory.Lookup(LookupAttribute("bpmnElement"));
            if (bpmeRef is BPMEProcess || bpmeRef is BPMECollaboration)
            {
                BPMEProcess processElem = bpmeRef as BPMEProcess;
                BPMECollaboration collabElem = bpmeRef as BPMECollaboration;
                Dictionary<string, string> dictNode = null;
                if (processElem != null)
                {
                    // The ContainsKey check avoids a KeyNotFoundException when the owner holds no
                    // entry for this plane; dictNode then stays null and nothing is set.
                    if (processElem.DictNode.ContainsKey(Identifier))
                    {
                        dictNode = processElem.DictNode[Identifier];
                    }
                }
                if (collabElem != null)
                {
                    if (collabElem.DictNode.ContainsKey(Identifier))
                    {
                        dictNode = collabElem.DictNode[Identifier];
                    }
                }

                if (dictNode != null)
                {
                    foreach (var node in dictNode)
                    {
                        double number;
                        int numberInt;
                        // If both parses fail, number stays 0, because a failed TryParse sets its
                        // out argument to 0. For example, "x" = "abc" moves Position.X to 0 rather
                        // than keeping its old value.
                        if (!double.TryParse(node.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture,
                                out number))
                        {
                            if (int.TryParse(node.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture,
                                out numberInt))
                            {
                                number = numberInt;
                            }
                        }
                        if (node.Key.Equals("x"))
                        {
                            // Each key replaces only one coordinate and carries the other over, so
                            // x and y can arrive in any order. For example, {"x":"12.5","y":"40"}
                            // gives Position (12.5, 40).
                            Position = new Point(number, Position.Y);
                        }
                        else if (node.Key.Equals("y"))
                        {
                            Position = new Point(Position.X, number);
                        }
                        else if (node.Key.Equals("width"))
                        {
                            // Width and height are taken as parsed, with no clamping, so "-3"
                            // gives a width of -3.
                            Size = new Size(number, Size.Height);
                        }
                        else if (node.Key.Equals("height"))
                        {
                            Size = new Size(Size.Width, number);
                        }
                        else if (node.Key.Equals("background-color"))
                        {
                            // The color is kept as the raw string. The number parsed from it above
                            // is not used.
                            Color = node.Value;
                        }
                    }
                }
            }


            return null;
        }
        /// <summary>
        /// Gets the ohLogic controls that are associated with this object.
        /// </summary>
        /// <param name="bpmeFactory">The BPME factory.</param>
        /// <returns>ELElement.</returns>
        internal ELElement GetLogic(BPMNImportModelElementFactory bpmeFactory)
        {
            // This resolves the same key as GetBPMNLogic but through LookupRef, so it yields the
            // Innovator-side element rather than the imported BPMN model element.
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
