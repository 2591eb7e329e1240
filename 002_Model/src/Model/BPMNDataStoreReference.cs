/*
 * Exports a data store reference whose wrapped element is handled as a BPDataObject. Its
 * attributes point to the data store and the item subject by unique id, and an optional dataState
 * carries the object state. FindParent attaches the reference to the nearest process or subprocess
 * above its owner.
 */
using System.Xml;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    internal class BPMNDataStoreReference : BPMNFlowElement
    {
        public BPMNDataStoreReference(ELElement ohElem) : base(ohElem) { }
        internal override string ElementTag => "dataStoreReference";

        protected override int SortLevel => 4;

        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            base.AddAttributes(document, elemSelf);
            // Base attributes are always written; the two references follow only when the wrapped
            // element is a BPDataObject.
            var mref = MOh as BPDataObject;
            if (mref == null)
            {
                return;
            }
            var dataStoreRef = mref.DataStore;
            if (dataStoreRef != null)
            {
                elemSelf.SetAttribute("dataStoreRef", Cache.Instance.GetUniqueId(dataStoreRef));
            }

            if (mref.ItemSubjectRef != null)
            {
                elemSelf.SetAttribute("itemSubjectRef", Cache.Instance.GetUniqueId(mref.ItemSubjectRef));
            }
        }

        internal override void AddElement(XmlDocument document, XmlElement elemSelf)
        {
            base.AddElement(document, elemSelf);
            var mref = MOh as BPDataObject;
            if (mref == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(mref.Objectstate))
            {
                var dataState = document.CreateElement(Namespace.BPMN.Prefix, "dataState", Namespace.BPMN.URI);
                GetAttribute(dataState, K_VATTR.K_VATTR_BP_ELM_OBJSTATE_NAME);
                elemSelf.AppendChild(dataState);
            }
        }

        internal override bool FindParent()
        {
            if (!base.FindParent())
            {
                return false;
            }

            var mref = MOh as BPDataObject;
            if (mref == null)
            {
                // A wrapped element that is not a BPDataObject is left unattached, but the method
                // still returns true.
                return true;
            }

            ELContAsgnAble resElem = mref.Owner as ELContAsgnAble;
            if (resElem != null)
            {
                BPSubProcess maSubProcess;
                BPProcess maProcess;
                // Climbs owner links while the current element is neither a BPProcess nor a
                // BPSubProcess. The loop ends on the first such container, or on null when an
                // owner is missing or is not an ELContAsgnAble. For example, an owner nested
                // inside a subprocess stops the walk at that subprocess.
                while ((maProcess = resElem as BPProcess) == null &&
                       (maSubProcess = resElem as BPSubProcess) == null && resElem != null)
                {
                    resElem = resElem.Owner as ELContAsgnAble;
                }
            }
            if (resElem != null)
            {
                // If the factory returns null for the container, the reference stays unattached.
                BPMNModelElementFactory.FindElement(resElem)?.AppendChild(this);
            }

            return true;
        }
    }
}
