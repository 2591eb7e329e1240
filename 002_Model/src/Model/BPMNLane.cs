/*
 * Exports a BPLane as a BPMN lane element at sort level 30. GetChildren takes the lane's child
 * lanes from the Cache. ToXml places every child lane inside a single childLaneSet and any other
 * child directly under the lane. AddElement lists the lane's grouped elements as flowNodeRef
 * entries by unique id. GetAdditionalElements returns the resources assigned to the lane.
 */
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.Nls;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    /// <summary>
    /// Description of BPMNLane.
    /// </summary>
    class BPMNLane : BPMNModelElement
    {
        internal override IEnumerable<ELElement> GetChildren()
        {
            var lane = MOh as BPLane;

            if (lane == null)
            {
                return new List<ELElement>();
            }

            // The Cache list under kVW2_CHILD_LANE becomes the children, which ToXml writes later.
            return Cache.Instance.GetList(lane, K_VW2.kVW2_CHILD_LANE);
        }


        internal override string ElementTag
        {
            get
            {
                return "lane";
            }
        }
        protected override int SortLevel
        {
            get
            {
                return 30;
            }
        }
        public BPMNLane(ELElement ohElem) : base(ohElem)
        {
        }

        internal override void ToXml(System.Xml.XmlDocument document, System.Xml.XmlElement root, ExtensionHandler handler)
        {
            XmlElement elemSelf = document.CreateElement(Namespace.BPMN.Prefix,
                                    ElementTag,
                                    Namespace.BPMN.URI);
            
            root.AppendChild(elemSelf);
            AddAttributes(document, elemSelf);
            AddDescription(elemSelf);
            AddExtension(document, elemSelf, handler);
            AddElement(document, elemSelf);

            XmlElement childLaneSet = null;
            // The childLaneSet is created only when at least one child is a BPMNLane, and only
            // once, so all child lanes share it. Non-lane children are written to the lane element
            // itself.
            if (LChildren.OfType<BPMNLane>().Any())
            {
                childLaneSet = document.CreateElement(Namespace.BPMN.Prefix,
                                      "childLaneSet",
                                      Namespace.BPMN.URI);
                elemSelf.AppendChild(childLaneSet);
            }

			 foreach (BPMNModelElement child in LChildren)
            {
                child.ToXml(document, child is BPMNLane ? childLaneSet : elemSelf, handler);
            }
        }
        /// <summary>
        /// The name attribute is always written for a named element, even when it ends up empty.
        /// </summary>
        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            if (MOh is ELNamedElement)
            {
                string name = Cache.Instance.Get(MOh, K_CW2.kCW2_NAME);

                // Only one leading colon is removed: ":Sales" becomes "Sales", and "::Sales"
                // becomes ":Sales".
                if (name.StartsWith(':'))
                {
                    name = name.Substring(1, name.Length - 1);
                }

                // A dummy-named lane with an empty label is exported with an empty name.
                if (string.Equals(name, NlsName.DummyElementName) && string.IsNullOrEmpty(Cache.Instance.Get(MOh, K_CW2.kCW2_LABEL)))
                {
                    name = "";
                }

                elemSelf.SetAttribute("name", name);
            }

            base.AddAttributes(document, elemSelf);
        }

        internal override void AddElement(XmlDocument document, XmlElement elemSelf)
        {
            base.AddElement(document, elemSelf);
            BPLane lane = MOh as BPLane;
            

            if (lane == null)
            {
                return;
            }

            // Each element grouped into this lane gets one flowNodeRef, with its unique id as
            // text; data objects are written the same way as other elements.
            var lRefAbles = Cache.Instance.GetList(lane, K_VW2.kVW2_ITERATE_GROUPING_ELEMENT_RES_LANE);
            foreach (var obj in lRefAbles)
            {
                var elemFlowNodeRef = document.CreateElement(Namespace.BPMN.Prefix, "flowNodeRef", Namespace.BPMN.URI);
                elemSelf.AppendChild(elemFlowNodeRef);

                if (obj is BPDataObject)
                {
                    elemFlowNodeRef.AppendChild(document.CreateTextNode(Cache.Instance.GetUniqueId(obj)));
                }
                else
                {
                    elemFlowNodeRef.AppendChild(document .CreateTextNode(Cache.Instance.GetUniqueId(obj)));
                }
            }
        }

        internal override IEnumerable<ELElement> GetAdditionalElements()
        {
            var rRet = new List<ELElement>();
            BPLane lane = MOh as BPLane;

            if (lane == null)
            {
                return rRet;
            }

            // Only assigned resources of type MERefAbleAsResource are returned as additional
            // elements.
            var lResourceRefs = lane.GetResourceAssigned<MERefAbleAsResource>();
            rRet.AddRange(lResourceRefs);

            return rRet;
        }
    }
}
