/*
 * Exports a data input/output association as a BPMN dataInputAssociation or dataOutputAssociation.
 * The constructor reads the direction once from the Cache, and that direction fixes the tag.
 * AddAttributes writes only the id. AddElement appends sourceRef, targetRef and an optional
 * transformation as child elements. FindParent attaches the association to its owner's wrapper.
 */
using System.Xml;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    internal class BPMNDataAssociation : BPMNFlowElement
    {
        /// <summary>
        /// The default is source-to-target; only a BPDataIOAssociation overrides it, using an
        /// integer read through the Cache.
        /// </summary>
        private readonly K_BP_DATA_IOASSOC_DIRECTION _direction = K_BP_DATA_IOASSOC_DIRECTION.K_BP_DATA_IOA_SOURCE2TARGET;

        public BPMNDataAssociation(ELElement ohElem) : base(ohElem)
        {
            if (ohElem is BPDataIOAssociation)
            {
                _direction =
                    (K_BP_DATA_IOASSOC_DIRECTION)Cache.Instance.GetInt(ohElem, K_CW2.K_CW2_GUIDEACTION_QTY);
            }
        }

        /// <summary>
        /// Only INPUT gives dataInputAssociation; every other value, including the default, gives
        /// dataOutputAssociation.
        /// </summary>
        internal override string ElementTag =>
            _direction == K_BP_DATA_IOASSOC_DIRECTION.INPUT ? "dataInputAssociation" : "dataOutputAssociation";

        /// <summary>
        /// The base implementation is not called here, so the id is the only attribute written.
        /// Nothing at all is written for other element types.
        /// </summary>
        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            var mIoAssoc = MOh as BPDataIOAssociation;
            if (mIoAssoc == null)
            {
                return;
            }

            elemSelf.SetAttribute("id", Cache.Instance.GetUniqueId(mIoAssoc));
        }

        internal override void AddElement(XmlDocument document, XmlElement elemSelf)
        {
            base.AddElement(document, elemSelf);
            var mioAssoc = MOh as BPDataIOAssociation;
            if (mioAssoc == null)
            {
                return;
            }

            {
                // The sourceRef text is the unique id of the element reached through the
                // K_VW2_TARGET relation.
                var mefrom = Cache.Instance.Get(mioAssoc, K_VW2.K_VW2_TARGET);

                var src = document.CreateElement(Namespace.BPMN.Prefix, "sourceRef", Namespace.BPMN.URI);
                src.AppendChild(document.CreateTextNode(Cache.Instance.GetUniqueId(mefrom)));
                elemSelf.AppendChild(src);
            }

            {
                // The targetRef text is the unique id of the element reached through the
                // K_VW2_TARGET_IO_SPECIF_WARROLE relation.
                var meto = Cache.Instance.Get(mioAssoc, K_VW2.K_VW2_TARGET_IO_SPECIF_WARROLE);

                var target = document.CreateElement(Namespace.BPMN.Prefix, "targetRef", Namespace.BPMN.URI);
                target.AppendChild(document.CreateTextNode(Cache.Instance.GetUniqueId(meto)));
                elemSelf.AppendChild(target);
            }

            {
                var BSLTransformation = Cache.Instance.Get(mioAssoc, K_CW2.K_CW2_ELM_LTRANS_ACTION);
                // A transformation element is emitted only when the looked-up string is non-empty;
                // its text is that string.
                if (!string.IsNullOrEmpty(BSLTransformation))
                {
                    var transformation = document.CreateElement(Namespace.BPMN.Prefix,
                        "transformation",
                        Namespace.BPMN.URI);
                    elemSelf.AppendChild(transformation);
                    transformation.AppendChild(document.CreateTextNode(BSLTransformation));
                }
            }
        }

        internal override bool FindParent()
        {
            if (!base.FindParent())
            {
                return false;
            }

            if (MOh is BPDataIOAssociation)
            {
                var mioAssoc = MOh as BPDataIOAssociation;
                // The association becomes a child of whatever wrapper the factory returns for its
                // owner.
                BPMNModelElementFactory.FindElement(Cache.Instance.Get(mioAssoc, K_VW2.K_VW2_OWNER)).AppendChild(this);
            }
            return true;
        }
    }
}
