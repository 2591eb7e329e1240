/*
 * Turns a BPParticipant model object into a BPMN "participant" XML element and decides which
 * related objects are exported with it. GetAdditionalElements collects message refs, message-flow
 * connections and interface refs. It also adds the partner element when the participant's object
 * type passes the BPParticipantOhType check. AddAttributes repeats that same check, so processRef
 * is written only for a partner that GetAdditionalElements also collected. ToXml builds the
 * element, fills it and then recurses into LChildren. FindParent drops the source object from
 * BPMNModelElementFactory once a parent has been found.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using SOLNONEX.Innovator.Util.Server;
using System.Linq;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    internal class BPMNParticipant : BPMNModelElement
    {
        public BPMNParticipant(ELElement ohElem)
            : base(ohElem)
        {
        }

        internal override string ElementTag { get { return "participant"; } }

        /// <summary>
        /// Any source that is not a BPParticipant yields an empty list, never null.
        /// </summary>
        internal override IEnumerable<ELElement> GetAdditionalElements()
        {
            var bpParticipant = MOh as BPParticipant;
            var lRet = new List<ELElement>();

            if (bpParticipant == null) { return lRet; }

            // The ToList result replaces lRet, so the empty list created above is returned only on
            // the early exit.
            lRet = ListUtil.Filter<ELElement>(Cache.Instance.GetList(bpParticipant, K_VW2.BPParticipantMessageRef)).ToList();

            var lParticipantMessageRef
                = Cache
                    .Instance
                        .GetList(bpParticipant, K_VW2.BPParticipantMessageFlowConnection);

            // Union drops entries that are already in lRet, so an element reached through both the
            // message-ref and message-flow lists appears only once.
            lRet = lRet.Union(ListUtil.Filter<ELElement>(lParticipantMessageRef)).ToList();

            var lInterfaceRefs
                = Cache
                    .Instance
                        .GetList(bpParticipant, K_VW2.BPParticipantInterfaceRef);

            lRet = lRet.Union(ListUtil.Filter<ELElement>(lInterfaceRefs)).ToList();

            // The partner is included only when both the partner ref and the object type exist,
            // and the object type passes the BPParticipantOhType check.
            var element = Cache.Instance.GetElement(bpParticipant, K_VW2.BPParticipantParticipantPartnerRef);

            if (element != null)
            {
                var eObjectType = Cache.Instance.GetElement(bpParticipant, K_VW2.BPParticipantToObjectTypeRef);

                if (eObjectType != null && Cache.Instance.Is(eObjectType, K_CW2.BPParticipantOhType))
                {
                    lRet.Add(element);
                }
            }

            return lRet;
        }

        internal override void ToXml(XmlDocument document, XmlElement root, ExtensionHandler handler)
        {
            // The element is appended to root before it is filled. Attributes, description,
            // extension and nested elements are then added in that order, and children follow
            // after all of them.
            var ret = document.CreateElement(Namespace.BPMN.Prefix, ElementTag, Namespace.BPMN.URI);
            root.AppendChild(ret);
            AddAttributes(document, ret);
            AddDescription(ret);
            AddExtension(document, ret, handler);
            AddElement(document, ret);

            foreach (BPMNModelElement child in LChildren)
            {
                child.ToXml(document, ret, handler);
            }
        }

        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            var bpParticipant = MOh as BPParticipant;

            if (bpParticipant == null) { return; }

            // The name is set before processRef and before the base attributes.
            GetName(elemSelf);

            var element = Cache.Instance.GetElement(bpParticipant, K_VW2.BPParticipantParticipantPartnerRef);

            if (element != null)
            {
                var eObjectType = Cache.Instance.GetElement(bpParticipant, K_VW2.BPParticipantToObjectTypeRef);

                if (eObjectType != null && Cache.Instance.Is(eObjectType, K_CW2.BPParticipantOhType))
                {
                    // The attribute value is the partner's cached unique id, the same id the
                    // partner's own exported element would be referenced by.
                    elemSelf.SetAttribute("processRef", Cache.Instance.GetUniqueId(element));
                }
            }

            base.AddAttributes(document, elemSelf);
        }

        internal override void AddElement(XmlDocument document, XmlElement elemSelf)
        {
            // The base elements are written first, so interfaceRef and participantMultiplicity
            // children come after them.
            base.AddElement(document, elemSelf);

            var bpParticipant = MOh as BPParticipant;

            if (bpParticipant == null) { return; }

            foreach (ELElement lInterfaceRef in Cache.Instance.GetList(bpParticipant, K_VW2.BPParticipantInterfaceRef))
            {
                var eInterfaceRef = document.CreateElement(Namespace.BPMN.Prefix, "interfaceRef", Namespace.BPMN.URI);
                eInterfaceRef.AppendChild(document.CreateTextNode(Cache.Instance.GetUniqueId(lInterfaceRef)));
                elemSelf.AppendChild(eInterfaceRef);
            }

            var min = Cache.Instance.Get(bpParticipant, K_CW2.BPParticipantMinimum);
            var max = Cache.Instance.Get(bpParticipant, K_CW2.BPParticipantMaximum);

            // participantMultiplicity is emitted only when min is not "0" or max is not "1", and
            // each attribute is set only when it differs from that value. Example: min "0", max
            // "3" gives a maximum="3" attribute only. min "" and max "1" give no element at all.
            // The check compares strings, so "00" counts as a non-default value.
            if ((!string.IsNullOrEmpty(min) && !min.Equals("0")) || (!string.IsNullOrEmpty(max) && !max.Equals("1")))
            {
                var eParticipantMultiplicity = document.CreateElement(Namespace.BPMN.Prefix, "participantMultiplicity", Namespace.BPMN.URI);

                if (!string.IsNullOrEmpty(min) && !min.Equals("0"))
                {
                    eParticipantMultiplicity.SetAttribute("minimum", min);
                }

                if (!string.IsNullOrEmpty(max) && !max.Equals("1"))
                {
                    eParticipantMultiplicity.SetAttribute("maximum", max);
                }
                elemSelf.AppendChild(eParticipantMultiplicity);
            }
        }

        /// <summary>
        /// This level is compared against the other elements' levels, such as 18 for partners, 40
        /// for processes and 56 for resources.
        /// </summary>
        protected override int SortLevel { get { return 25; } }

        internal override bool FindParent()
        {
            if (!base.FindParent())
            {
                return false;
            }

            // The source object is removed only after the base FindParent succeeds; on failure it
            // stays registered.
            BPMNModelElementFactory.RemoveElement(MOh);

            return true;
        }
    }
}
