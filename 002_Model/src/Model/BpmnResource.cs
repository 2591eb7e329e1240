/*
 * Exports a resource as a BPMN "resource" element with sort level 56, writing its name through
 * GetNameIfSet before the base attributes.
 */
using SOLNONEX.Innovator.API.icw2elem;
using System.Xml;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    internal class BpmnResource : BPMNModelElement
    {
        internal override string ElementTag => "resource";

        protected override int SortLevel => 56;

        public BpmnResource(ELElement ohElem) : base(ohElem)
        {
        }

        #region [Methods]

        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            GetNameIfSet(elemSelf);
            base.AddAttributes(document, elemSelf);
        }
        #endregion [Methods]
    }
}
