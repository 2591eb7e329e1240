/*
 * Imports a BPMN resource role into one of four targets, depending on where the role sits. Under a
 * process, CreateChild only records the process. Under a global task it creates a global task
 * resource, and anywhere else an activity resource. CreateFlow records the lane when the role lies
 * in an extension of a lane element. SetElemProperties fills the first recorded target, reading
 * operating demand, operating time and the assignment type from attributes prefixed with that
 * target's type. For a process or lane it resolves the resource through the first BPMEResourceRef
 * child.
 */
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.common;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.Nls;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

// ReSharper disable once CheckNamespace
namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BpmeResourceRole : BPMNModelElement
    {
        /// <summary>
        /// At most one of the two resources is created, chosen in CreateChild by the parent's type.
        /// </summary>
        protected BPActivityResource BpActivityResource;
        protected BPGlobalTaskResource BpGlobalTaskResource;
        /// <summary>
        /// The lane and process are only remembered here; they receive the resource in
        /// SetElemProperties.
        /// </summary>
        private BPLane _bpLane;
        private BPProcess _bpProcess;

        public BpmeResourceRole(List<XmlProperty> lProperties)
            : base(lProperties)
        {
        }

        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // A role directly under a process later sets that process's responsible resource, so
            // no element is created.
            var process = ohContainer as BPProcess;
            if (process != null)
            {
                _bpProcess = process;
                return null;
            }

            if (Parent is BPMEGlobalTask)
            {
                BpGlobalTaskResource = BPGlobalTaskResourceHelper.Create(ohContainer.Context, bpmeFactory.GetTemplate(typeof(BPGlobalTaskResource), 0, Profilename, Stereotypename), ohContainer);
                SetName(BpGlobalTaskResource, bpmeFactory);
            }
            else
            {
                BpActivityResource = BPActivityResourceHelper.Create(ohContainer.Context, bpmeFactory.GetTemplate(typeof(BPActivityResource), 0, Profilename, Stereotypename), ohContainer);
                SetName(BpActivityResource, bpmeFactory);
            }

            // Whichever of the two resources was just created is returned.
            return BpActivityResource ?? (ELElement) BpGlobalTaskResource;
        }

        internal override ELElement CreateFlow(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // The lane's OhLane is read at call time, so the lane must already be imported for the
            // reference to be non-null.
            var extension = Parent as BpmnExtension;
            if (extension != null)
            {
                var lane = extension.Parent as BPMELane;
                if (lane != null)
                {
                    _bpLane = lane.OhLane;
                }
            }
            return null;
        }

        internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            base.SetElemProperties(bpmeFactory);
            // The checks run in a fixed order and only the first recorded target is filled.
            if (BpActivityResource != null)
            {
                // Activity resources are always marked as human.
                BpActivityResource.ResourceType = K_BP_ACTIVITYRESOURCE_TYPE.human;
                string operatingDemandString = LookupAttribute("BPActivityResource_OperatingDemand");
                if (operatingDemandString != null)
                {
                    BpActivityResource.OperatingDemand = operatingDemandString;
                }
                int operatingTimeInteger = 0;
                // The operating time is set only when the attribute parses as an integer.
                if (LookupIntegerAttribute("BPActivityResource_OperatingTime", ref operatingTimeInteger))
                {
                    BpActivityResource.OperatingTime = operatingTimeInteger;
                }
                string assignmentTypeString = LookupAttribute("BPActivityResource_AssignmentType");
                if (assignmentTypeString != null)
                {
                    K_BP_ACTIVITYRESOURCE_RACI_TYPE assignmentType;
                    // The TryParse result is not checked: text that names no member leaves the
                    // enum's default value, which is still assigned.
                    System.Enum.TryParse(assignmentTypeString, out assignmentType);
                    BpActivityResource.AssignmentType = assignmentType;
                }
            }
            else if (BpGlobalTaskResource != null)
            {
                string operatingDemandString = LookupAttribute("BPGlobalTaskResource_OperatingDemand");
                if (operatingDemandString != null)
                {
                    BpGlobalTaskResource.OperatingDemand = operatingDemandString;
                }
                int operatingTimeInteger = 0;
                if (LookupIntegerAttribute("BPGlobalTaskResource_OperatingTime", ref operatingTimeInteger))
                {
                    BpGlobalTaskResource.OperatingTime = operatingTimeInteger;
                }
                string assignmentTypeString = LookupAttribute("BPGlobalTaskResource_AssignmentType");
                if (assignmentTypeString != null)
                {
                    K_BP_ACTIVITYRESOURCE_RACI_TYPE assignmentType;
                    System.Enum.TryParse(assignmentTypeString, out assignmentType);
                    BpGlobalTaskResource.AssignmentType = assignmentType;
                }
            }
            else if (_bpProcess != null)
            {
                // Only the first resource reference child is used; without one, no responsible
                // resource is set.
                BPMEResourceRef resourceRef = LChildren.OfType<BPMEResourceRef>().FirstOrDefault();
                if (resourceRef != null)
                {
                    var resource = resourceRef.GetResource(bpmeFactory);
                    _bpProcess.ResponsibleResource = resource;
                }
            }
            else if (_bpLane != null)
            {
                BPMEResourceRef resourceRef = LChildren.OfType<BPMEResourceRef>().FirstOrDefault();
                if (resourceRef != null)
                {
                    var resource = resourceRef.GetResource(bpmeFactory);
                    // The link object returned for the lane carries the demand, time and
                    // assignment type set below.
                    BPResourceAtLane resourceAtLane = _bpLane.AssignResource(resource);

                    string operatingDemandString = LookupAttribute("BPResourceAtLane_OperatingDemand");
                    if (operatingDemandString != null)
                    {
                        resourceAtLane.OperatingDemand = operatingDemandString;
                    }
                    int operatingTimeInteger = 0;
                    if (LookupIntegerAttribute("BPResourceAtLane_OperatingTime", ref operatingTimeInteger))
                    {
                        resourceAtLane.OperatingTime = operatingTimeInteger;
                    }
                    string assignmentTypeString = LookupAttribute("BPResourceAtLane_AssignmentType");
                    if (assignmentTypeString != null)
                    {
                        K_BP_ACTIVITYRESOURCE_RACI_TYPE assignmentType;
                        System.Enum.TryParse(assignmentTypeString, out assignmentType);
                        resourceAtLane.AssignmentType = assignmentType;
                    }
                }
            }
        }
    }
}
