/*
 * Applies a BPMN standard loop to the enclosing activity instead of creating an element. It sets
 * the loop type to Standard, copies testBefore only when that attribute parses as a boolean, and
 * copies loopMaximum as text.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

// ReSharper disable once CheckNamespace
namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    class BPMEStandardLoopCharacteristics : BPMNModelElement
    {
        public BPMEStandardLoopCharacteristics(List<XmlProperty> lProperties)
            : base(lProperties)
        {
            LProperties = lProperties;
        }

        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            var ohActivityNode = ohContainer as BPActivityNode;
            if (ohActivityNode != null)
            {
                ohActivityNode.LoopCharxType = K_BP_ACTIVITY_LOOPCHARX_TYPE.Standard;
                bool testBefore = false;
                if (LookupBooleanAttribute("testBefore", ref testBefore))
                {
                    ohActivityNode.StdLoopTestBefore = testBefore;
                }
                ohActivityNode.StdLoopMaximum = LookupAttribute("loopMaximum");
                // Returns the activity's existing loop characteristics; any other container yields
                // null and nothing is changed.
                return ohActivityNode.LoopCharacteristics;
            }
            return null;
        }
    }
}
