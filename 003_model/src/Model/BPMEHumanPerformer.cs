/*
 * Handles human performers. After the base performer setup has run, the resource type of the
 * activity resource it produced is overwritten with HUMAN, and nothing happens if no resource was
 * produced.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BpmeHumanPerformer : BpmePerformer
    {
        public BpmeHumanPerformer(List<XmlProperty> lProperties) : base(lProperties)
        {
        }

        internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            base.SetElemProperties(bpmeFactory);
            if (BpActivityResource != null)
            {
                // Resource type HUMAN
                BpActivityResource.ResourceType = K_BP_ACTIVITYRESOURCE_TYPE.BP_ACTIVITYRESOURCE_TYPE_HUMAN;
            }
        }
    }
}
