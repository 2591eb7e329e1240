/*
 * Exports a BPLaneSet as a BPMN laneSet element at sort level 2. Its children are the leaf lanes
 * visualized as resource lanes, as listed by the Cache under kVW2_VISUALIZED_RESOURCELANE_LEAF.
 * ToXml writes the element and then each child lane. When there are no children, nothing is
 * written, so an empty laneSet never appears. The name attribute comes from GetDisplayName rather
 * than GetNameIfSet.
 */
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using System.Collections.Generic;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    /// <summary>
    /// Description of BPMNLaneSet.
    /// </summary>
    class BPMNLaneSet : BPMNModelElement
    {
        internal override IEnumerable<ELElement> GetChildren() 
        {
            var laneSet = MOh as BPLaneSet ;
            

            if (laneSet == null)
            {
                return new List<ELElement>();
            }
            // Only leaf lanes are listed under the lane set; nested lanes are written through each
            // BPMNLane's own childLaneSet.
            return Cache.Instance.GetList(laneSet, K_VW2.kVW2_VISUALIZED_RESOURCELANE_LEAF);
							
        }
        internal override string ElementTag
        {
            get
            {
                return "laneSet";
            }
        }
        protected override int SortLevel
        {
            get
            {
                return 2;
            }
        }
        public BPMNLaneSet(ELElement ohElem) : base(ohElem)
        {
        }
        
        internal override void ToXml(System.Xml.XmlDocument document, System.Xml.XmlElement root, ExtensionHandler handler)
        {
            // This check runs before the element is created, so a set without lanes leaves root
            // unchanged, with no attributes, description or extension written.
            if (LChildren==null || LChildren.Count == 0)
            {
                // nothing to do here. Do not create lane set.
                return;
            }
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

        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            // The display name is set before the base attributes, so it comes first in the
            // attribute list.
            GetDisplayName(elemSelf);
            base.AddAttributes(document, elemSelf);
        }
    }
}
