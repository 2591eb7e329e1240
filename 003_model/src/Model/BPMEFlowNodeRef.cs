/*
 * Assigns an already imported flow element to the lane that holds this reference. CreateChild only
 * keeps the container as the lane and SetText stores the referenced id. CreateFlow then resolves
 * the id through the factory and assigns the element to the lane unless it is already assigned
 * there. A missing id, an unresolved element or a container that is not a lane makes CreateFlow
 * return without any change.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMEFlowNodeRef : BPMNModelElement
    {
        internal string FlowElement;
        internal BPLane OhLane;

        public BPMEFlowNodeRef(List<XmlProperty> lProperties) : base(lProperties)
        {
            LProperties = lProperties;
        }

        internal override ELElement CreateChild(
            BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // This is null when the container is not a BPLane, and CreateFlow then does nothing.
            OhLane = ohContainer as BPLane;

            return null;
        }

        internal override ELElement CreateFlow(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            if (string.IsNullOrEmpty(FlowElement))
                return null;
            if (!(bpmeFactory.LookupRef(FlowElement) is BPFlowElement elem))
                return null;
            if (OhLane == null)
                return null;

            // check if the element was already moved to the desired lane,
            // if not, then move it...
            if (!elem.GetLaneAssigned().Contains(OhLane))
            {
                elem.AssignToLane(OhLane);
            }
            return null;
        }

        internal override void SetText(string txt)
        {
            // The text is the id of the flow element to place in the lane.
            FlowElement = txt;
        }
    }
}
