/*
 * Creates a lane in the given container and later binds it to the resource named by
 * partitionElementRef. The lane is exposed through OhLane so that other importers can reach it.
 * SetElemProperties relies on CreateChild having run first, because it uses OhLane directly. It
 * throws when the reference does not resolve to something that can act as a resource.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMELane : BPMNModelElement
    {
        internal BPLane OhLane { get; private set; }

        public override int SortLevel => 9;

        public BPMELane(List<XmlProperty> lProperties) : base(lProperties)
        {
            LProperties = lProperties;
        }

        internal override ELElement CreateChild(
            BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // The lane is cleared first so that a failure during creation does not leave a lane
            // from an earlier call in OhLane.
            OhLane = null;

            MMCreateTemplate template = bpmeFactory.GetTemplate(typeof(BPLane),
                (int)K_BP_LANE_TYPE.BP_LANE_TYPE_COMMON, Profilename, Stereotypename);
            OhLane = BPLaneHelper.Create(ohContainer.Context, template, ohContainer);
            SetName(OhLane, bpmeFactory);

            return OhLane;
        }

        internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            base.SetElemProperties(bpmeFactory);

            string id = LookupAttribute("partitionElementRef");

            // A lane without partitionElementRef keeps no resource.
            if (string.IsNullOrEmpty(id)) return;

            if (bpmeFactory.LookupRef(id) is MERefAbleAsResource err)
            {
                OhLane.AssignResource(err);
            }
            else
            {
                throw new System.Exception(string.Format(NlsBPMNImport.BPMNErrCannotFindResource, id));
            }
        }
    }
}
