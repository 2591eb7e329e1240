/*
 * Models the process-map node of the export tree for a diagram. When the wrapped object is a
 * diagram, its children are the base children plus one element entry per item in the diagram's
 * cached SLANGUAGETOCONCEPT list. Its attributes add a reference to an SVG file named after the
 * node's id. Tag name and sort level come from the shared schema.
 */
using System.Collections.Generic;
using System.Xml;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2gc;
using SOLNONEX.Innovator.API.icw2gcdia;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Extensions;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Model;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Services;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Utilities;

namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.BPanda.Model
{
    internal class ProcessMap : ProcessMapModelElement
    {
        public ProcessMap(ELElement ohElem, ProcessMapModelElement parent) : base(ohElem, parent)
        {
        }

        #region ProcessMapModelElement Members

        internal override string ElementTag
        {
            get { return Innovator.Plugins.ProcessMapExport.Model.Schema.ProcessMap.Name; }
        }

        public override int SortLevel
        {
            get
            {
                return Innovator.Plugins.ProcessMapExport.Model.Schema.ProcessMap.SortLevel;
            }
        }
        /// <summary>
        /// Starts from the base list, or from an empty one when the base returns null, so the
        /// result is never null. Only a diagram object gets extra entries, and each gets the
        /// process-map-element tag, so these nodes are built as ProcessMapElement later.
        /// </summary>
        internal override List<Innovator.Plugins.ProcessMapExport.Model.PossibleElement> GetChildren()
        {
            List<Innovator.Plugins.ProcessMapExport.Model.PossibleElement> children = base.GetChildren() ??
                                                 new List<Innovator.Plugins.ProcessMapExport.Model.PossibleElement>();
            var diaParent = MOh as GCDia;
            if (diaParent == null)
                return children;
            var childList = Cache.Instance.GetList(diaParent, K_VW2.SLANGUAGETOCONCEPT);
            foreach (var child in childList)
            {
                children.Add(new Innovator.Plugins.ProcessMapExport.Model.PossibleElement(child, Innovator.Plugins.ProcessMapExport.Model.Schema.ProcessMapElement.Name));
            }
            return children;

        }
        /// <summary>
        /// Base attributes are written first. A non-diagram object gets nothing further. For a
        /// diagram, GetId() returning "abc" gives diagram="abc.svg".
        /// </summary>
        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf,
            List<IProcessMapExtension> lExtensions)
        {
            base.AddAttributes(document, elemSelf, lExtensions);
            var dia = MOh as GCDia;
            if (dia == null)
                return;
            elemSelf.SetAttribute("diagram", GetId() + ".svg");

        }
        #endregion
    }
}
