/*
 * Exports a BPInterface as a BPMN interface element at sort level 17, writing the name when one is
 * set. GetChildren returns the interface's owned BPOperations, and ToXml writes each of them as a
 * nested child. GetAdditionalElements collects what those operations refer to: their error
 * references and their in and out messages. A wrapped element that is not a BPInterface yields
 * empty lists from both methods.
 */
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using SOLNONEX.Innovator.Util.Server;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    /// <summary>
    /// Description of BPMNInterface.
    /// </summary>
    class BPMNInterface : BPMNModelElement
    {
        #region C'tor

        public BPMNInterface(ELElement ohElem) : base(ohElem)
        {}
        #endregion

        internal override string ElementTag
        {
            get
            {
                return "interface";
            }
        }
        protected override int SortLevel
        {
            get
            {
                return 17;
            }
        }
        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            // The name is set before the base attributes, so here it comes first in the attribute
            // list.
            GetNameIfSet(elemSelf);
            base.AddAttributes(document, elemSelf);
        }

        internal override void ToXml(System.Xml.XmlDocument document, System.Xml.XmlElement root, ExtensionHandler handler)
        {
            System.Xml.XmlElement elemSelf = document.CreateElement(Namespace.BPMN.Prefix,
                                    ElementTag,
                                    Namespace.BPMN.URI);
            
            root.AppendChild(elemSelf);
            AddAttributes(document, elemSelf);
            AddDescription(elemSelf);
            AddExtension(document, elemSelf, handler);
            AddElement(document, elemSelf);

            foreach (BPMNModelElement child in LChildren)
            {
                child.ToXml(document, elemSelf, handler);
            }
        }

        internal override IEnumerable<ELElement> GetChildren()
        {
            BPInterface iface = MOh as BPInterface;
            List<ELElement> lChildren = new List<ELElement>();


            if (iface == null)
            {
                return lChildren;
            }

            var lOps = iface.GetOwnedBPOperation();
            lChildren.AddRange(lOps);

            return lChildren;
        }

        internal override IEnumerable<ELElement> GetAdditionalElements()
        {
            BPInterface iface = MOh as BPInterface;
            List<ELElement> lAdditional = new List<ELElement>();


            if (iface == null)
            {
                return lAdditional;
            }

            var all = iface.GetOwnedBPOperation();

            foreach (var op in all)
            {
                var lErrorRef = op.ErrorRef;
                // Error references are added without a duplicate check. Messages are checked
                // against the whole list so far. For example, a message used as the in message of
                // one operation and the out message of another appears only once.
                lAdditional.AddRange(lErrorRef.Filter<ELElement>());
                var msg = op.InMessageRef;
                if (msg != null && !lAdditional.Contains(msg))
                {
                    lAdditional.Add(msg);
                }
                msg = op.OutMessageRef;
                if (msg != null && !lAdditional.Contains(msg))
                {
                    lAdditional.Add(msg);
                }
            }

            return lAdditional;
        }
    }
}
