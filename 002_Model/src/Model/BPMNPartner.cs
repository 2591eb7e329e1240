/*
 * Writes a partner as a BPMN "partnerEntity" when the source is a BPParticipantEntity, and as a
 * "partnerRole" otherwise. It can add a participantRef child that points at the linked
 * participant. The constructor fixes both the tag choice and the referenced participant, so later
 * calls do not read the cache for them again. ToXml appends the element, then adds attributes,
 * description, extension and nested elements before recursing into children.
 */
using System.Xml;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    internal class BPMNPartner : BPMNModelElement
    {
        private readonly bool _isEntity;
        private readonly BPParticipant _bpParticipant;

        public BPMNPartner(ELElement ohElem)
            : base(ohElem)
        {
            _isEntity = ohElem is BPParticipantEntity;
            // The `as` cast yields null when the cached value is not a BPParticipant, and
            // AddElement then writes no participantRef.
            _bpParticipant = Cache.Instance.Get(ohElem, K_VW2.vParticipantConstraint) as BPParticipant;
        }

        internal override string ElementTag
        {
            get
            {
                if (!_isEntity)
                {
                    return "partnerRole";
                }

                return "partnerEntity";
            }
        }

        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            // The name is written through GetNameIfSet, before the base attributes.
            GetNameIfSet(elemSelf);

            base.AddAttributes(document, elemSelf);
        }

        protected override int SortLevel { get { return 18; } }

        internal override void AddElement(XmlDocument document, XmlElement elemSelf)
        {
            // Base elements are written first, so participantRef follows them. Its text is the
            // participant's cached unique id.
            base.AddElement(document, elemSelf);

            if (_bpParticipant != null)
            {
                XmlElement ePartnerRef = document.CreateElement(Namespace.BPMN.Prefix, "participantRef", Namespace.BPMN.URI);
                XmlText tPartnerRef = document.CreateTextNode(Cache.Instance.GetUniqueId(_bpParticipant));
                ePartnerRef.AppendChild(tPartnerRef);
                elemSelf.AppendChild(ePartnerRef);
            }
        }

        internal override void ToXml(XmlDocument document, XmlElement root, ExtensionHandler handler)
        {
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
    }
}
