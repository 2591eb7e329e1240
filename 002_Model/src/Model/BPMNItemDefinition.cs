/*
 * Writes the BPMN itemDefinition attributes from Cache properties. It sets isCollection to "true"
 * when the collection flag is set, and itemKind to "Physical" for physical items. Sort level is
 * 16, one below the interface's 17.
 */
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    /// <summary>
    /// Description of BPMNItemDefinition.
    /// </summary>
    class BPMNItemDefinition : BPMNModelElement
    {
        #region C'tor

        public BPMNItemDefinition(ELElement ohElem) : base(ohElem)
        {}
        #endregion

        internal override string ElementTag
        {
            get
            {
                return "itemDefinition";
            }
        }
        protected override int SortLevel
        {
            get
            {
                return 16;
            }
        }
        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            BPItemDefinition itemDef = MOh as BPItemDefinition;
            // A wrapped element that is not a BPItemDefinition returns here before
            // base.AddAttributes, so it gets no attributes at all.
            if (itemDef == null) { return; }

            if (Cache.Instance.Is(itemDef, K_CW2.kCW2_IS_COLLECTION))
            {
                // bool.TrueString.ToLower() gives "true", the lowercase form used for XML Schema
                // booleans.
                elemSelf.SetAttribute("isCollection", bool.TrueString.ToLower());
            }

            // Every kind other than physical writes no itemKind attribute, which leaves the BPMN
            // default of Information in effect.
            switch ((K_BP_ITEM_KIND)Cache.Instance.GetInt(itemDef, K_CW2.kCW2_ITEM_KIND))
            {
                case K_BP_ITEM_KIND.kBP_PHYSICAL:
                    elemSelf.SetAttribute("itemKind", "Physical");
                    break;
                default:
                    break;
                    }

            base.AddAttributes(document, elemSelf);
        }
    }
}
