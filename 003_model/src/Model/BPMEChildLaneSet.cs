/*
 * Handles a nested lane set without creating any model element. CreateChild hands back the
 * container it was given, so whatever is created beneath it lands in the enclosing container.
 */
using System.Collections.Generic;

using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;


namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMEChildLaneSet : BPMNModelElement
    {
        public BPMEChildLaneSet(List<XmlProperty> lProperties) : base(lProperties)
        {
            LProperties = lProperties;
        }

        /// <summary>
        /// Container 에 생성되었으므로 상위 Container 를 리턴한다.
        /// </summary>
        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory
            , ELContainerAble ohContainer)
        {
            return ohContainer;
        }
    }
}
