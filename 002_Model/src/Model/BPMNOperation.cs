/*
 * Exports an operation item as a BPMN operation element with a name, an id, and references to its
 * messages and errors. AddElement writes each reference as a text child holding the Cache's unique
 * id, so it matches the id written for the exported message or error.
 */
using System.Xml;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    internal class BPMNOperation : BPMNModelElement
    {
        public BPMNOperation(ELElement ohElem)
            : base(ohElem)
        {

        }

        internal override string ElementTag { get { return "operation"; } }

        /// <summary>
        /// Level 4 sorts operations ahead of sibling elements that keep the default of 10.
        /// </summary>
        protected override int SortLevel
        {
            get
            {
                return 4;
            }
        }

        /// <summary>
        /// The name is set before the base adds the id, so in the output the name attribute comes
        /// before id; an empty name writes no name attribute.
        /// </summary>
        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            GetNameIfSet(elemSelf);

            base.AddAttributes(document, elemSelf);
        }

        /// <summary>
        /// Writes at most one inMessageRef and one outMessageRef, each only when that reference is
        /// set, then one errorRef for each referenced error, in that order.
        /// </summary>
        internal override void AddElement(XmlDocument document, XmlElement elemSelf)
        {
            base.AddElement(document, elemSelf);

            var ohOperation = MOh as BPOperation;
            if (ohOperation == null)
            {
                return;
            }
            var ohMessage = ohOperation.InMessageRef;
            if (ohMessage != null)
            {
                var inMessageRef = document.CreateElement(Namespace.BPMN.Prefix, "inMessageRef", Namespace.BPMN.URI);
                elemSelf.AppendChild(inMessageRef);
                inMessageRef.AppendChild(document.CreateTextNode(Cache.Instance.GetUniqueId(ohMessage)));
            }

            ohMessage = ohOperation.OutMessageRef;
            if (ohMessage != null)
            {
                var outMessageRef = document.CreateElement(Namespace.BPMN.Prefix, "outMessageRef", Namespace.BPMN.URI);
                elemSelf.AppendChild(outMessageRef);
                outMessageRef.AppendChild(document.CreateTextNode(Cache.Instance.GetUniqueId(ohMessage)));
            }

            foreach (var ohError in ohOperation.ErrorRef)
            {
                var errorRef = document.CreateElement(Namespace.BPMN.Prefix, "errorRef", Namespace.BPMN.URI);
                elemSelf.AppendChild(errorRef);
                errorRef.AppendChild(document.CreateTextNode(Cache.Instance.GetUniqueId(ohError)));
            }
        }

    }
}
