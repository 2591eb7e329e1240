/*
 * Exports a BPMN data store. AddAttributes writes the name, capacity, item subject reference and
 * isUnlimited before the base attributes. AddElement adds a dataState when an object state is set.
 */
using System.Xml;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    internal class BPMNDataStore : BPMNModelElement
    {
        public BPMNDataStore(ELElement ohElem) : base(ohElem) { }

        internal override string ElementTag => "dataStore";

        protected override int SortLevel => 35;

        /// <summary>
        /// For elements that are not a BPDataStore, the method returns before the base call, so no
        /// attributes are written at all.
        /// </summary>
        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            var mref = MOh as BPDataStore;
            if (mref == null)
            {
                return;
            }

            GetName(elemSelf);
            if (mref.Capacity != null)
            {
                elemSelf.SetAttribute("capacity", mref.Capacity);
            }

            if (mref.ItemSubjectRef != null)
            {
                elemSelf.SetAttribute("itemSubjectRef", Cache.Instance.GetUniqueId(mref.ItemSubjectRef));
            }
            // isUnlimited is written only when it is false, as "false"; an unlimited store omits
            // the attribute.
            if (!mref.IsUnlimited)
            {
                elemSelf.SetAttribute("isUnlimited", mref.IsUnlimited.ToString().ToLower());
            }

            base.AddAttributes(document, elemSelf);
        }

        internal override void AddElement(XmlDocument document, XmlElement elemSelf)
        {
            base.AddElement(document, elemSelf);
            var mref = MOh as BPDataStore;
            if (mref == null)
            {
                return;
            }

            // A dataState built from the object state name is added whenever Objectstate is
            // non-empty.
            if (!string.IsNullOrEmpty(mref.Objectstate))
            {
                var dataState = document.CreateElement(Namespace.BPMN.Prefix, "dataState", Namespace.BPMN.URI);
                GetAttribute(dataState, K_VATTR.K_VATTR_BP_ELM_OBJSTATE_NAME);
                elemSelf.AppendChild(dataState);
            }
        }
    }
}
