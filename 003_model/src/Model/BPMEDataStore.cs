/*
 * Imports a BPMN dataStore as a BPDataStore in the container. It reuses a matching existing store
 * through the base class's FindChild and otherwise creates and names a new one.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;
using SOLNONEX.Innovator.API.icw2elem;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    class BPMEDataStore : BpmeReusableElement
    {
        // Constructors
        public BPMEDataStore(List<XmlProperty> lProperties) : base(lProperties)
        {

        }

        // Methods
        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // A store found by FindChild is returned as is, without creating a new store or
            // renaming it.
            ELElement ohChild = FindChild(bpmeFactory, ohContainer, typeof(BPDataStore));

            if (ohChild != null)
            {
                return ohChild;
            }

            MMCreateTemplate ohTemplate = bpmeFactory.GetTemplate(typeof(BPDataStore), 0, Profilename, Stereotypename);
            // A new store is created from the type's template for this profile and stereotype and
            // then named from the import element.
            BPDataStore ohDataStore = (BPDataStore)BPDataStoreHelper.Create(ohContainer.Context, ohTemplate, ohContainer);
            SetName(ohDataStore, bpmeFactory);
            return ohDataStore;
        }
    }
}
