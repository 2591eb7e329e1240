/*
 * Supplies the lane set that lanes are created in. For a process, the first lane set it already
 * owns is reused, so several laneSet elements of one process map to the same lane set; one is
 * created only when the process owns none. A sub-process gets no lane set, an error is logged and
 * null is returned, while any other container gets a new lane set.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMELaneSet : BPMNModelElement
    {
        public override int SortLevel => 8;

        public BPMELaneSet(List<XmlProperty> lProperties) : base(lProperties)
        {
            LProperties = lProperties;
        }

        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            BPLaneSet ohLaneSet = null;
            // For example, a process that already owns lane sets A and B gets A back, and no lane
            // set is created.
            if (ohContainer is BPProcess)
            {
                var lOhLaneSets = (ohContainer as BPProcess).GetOwnedLaneSet();
                if (lOhLaneSets.Count > 0)
                {
                    ohLaneSet = lOhLaneSets[0];
                }
                else
                {
                    MMCreateTemplate template = bpmeFactory.GetTemplate(typeof(BPLaneSet),
                        (int)K_BP_LANESET_TYPE.BP_LANESET_TYPE_COMMON, Profilename, Stereotypename);
                    ohLaneSet = BPLaneSetHelper.Create(ohContainer.Context, template, ohContainer);
                }
            }
            else if (ohContainer is BPSubProcess)
            {
                bpmeFactory.LogError(ohContainer as ADClientAble,
                    string.Format(NlsBPMNImport.BPMNErrNoLanesInSubprocess, Name));
            }
            else
            {
                MMCreateTemplate template = bpmeFactory.GetTemplate(typeof(BPLaneSet),
                    (int)K_BP_LANESET_TYPE.BP_LANESET_TYPE_COMMON, Profilename, Stereotypename);
                ohLaneSet = BPLaneSetHelper.Create(ohContainer.Context, template, ohContainer);
            }

            // The lane set is null only in the sub-process case, and naming is skipped there.
            if (ohLaneSet != null)
                SetName(ohLaneSet, bpmeFactory);
            return ohLaneSet;
        }
    }
}
