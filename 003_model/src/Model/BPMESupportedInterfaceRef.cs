using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    /// <summary>
    /// This class traslates an interfaceRef into an instance of the related class.
    /// </summary>
    internal class BPMESupportedInterfaceRef : BPMNModelElement
    {
        /// <summary>
        /// Interface id taken from the element text.
        /// </summary>
        private string _reference;
        private BPCallAbleProcessElement _ohCallAbleProcessElement;

        public BPMESupportedInterfaceRef(List<XmlProperty> lProperties) : base(lProperties)
        {
            LProperties = lProperties;
        }

        /// <summary>
        /// Stores the ohCallableProcessElement for later use.
        /// </summary>
        /// <param name="bpmeFactory"></param>
        /// <param name="ohContainer"></param>
        /// <returns></returns>
        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory,
            ELContainerAble ohContainer)
        {
            // Null when the container is not a BPCallAbleProcessElement; CreateFlow then does
            // nothing.
            _ohCallAbleProcessElement = ohContainer as BPCallAbleProcessElement;
            return null;
        }

        /// <summary>
        /// Because of the fact that we need the relation of a callable process element an
        /// process element, we can only create them after building them. (flow method)
        /// </summary>
        /// <param name="bpmeFactory"></param>
        /// <param name="ohContainer"></param>
        /// <returns></returns>
        internal override ELElement CreateFlow(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // Resolved in the flow phase, after all elements exist, so the interface can be looked
            // up.
            if (_ohCallAbleProcessElement != null && !string.IsNullOrEmpty(_reference))
            {
                var lInterface = _ohCallAbleProcessElement.SupportedInterfaceRef;
                var ohInterface = bpmeFactory.LookupRef(_reference) as BPInterface;
                // An interface already in the list is not added twice.
                if (ohInterface != null && !lInterface.Contains(ohInterface))
                {
                    lInterface.Add(ohInterface);
                    // The extended list is assigned back so the change goes through the property
                    // setter.
                    _ohCallAbleProcessElement.SupportedInterfaceRef = lInterface;
                }
                else if (ohInterface == null)
                    bpmeFactory.LogWarning(_ohCallAbleProcessElement,
                        string.Format(NlsBPMNImport.BPMNReferenceNotFound, _reference));
            }

            return null;
        }

        /// <summary>
        /// Stores the reference for later use.
        /// </summary>
        /// <param name="txt"></param>
        internal override void SetText(string txt)
        {
            _reference = txt;
        }
    }
}
