/*
 * Imports a BPMN dataObjectReference as its own BPDataObject and then makes it take the place of
 * the referenced dataObject. CreateChild creates the object. CreateFlow resolves dataObjectRef,
 * copies the collection, item-definition, state-reuse and name settings, and may generate an item
 * definition. SetElemProperties hands the object to the referenced BPMEDataObject through Replace
 * and deletes the referenced model object. This relies on CreateFlow running before
 * SetElemProperties, because CreateFlow fills _ohDataObjectToDelete.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    class BPMEDataObjectReference : BPMNModelElement
    {
        internal BPDataObject OhDataObject { get; private set; }
        /// <summary>
        /// The referenced dataObject's model object, resolved in CreateFlow and deleted in
        /// SetElemProperties.
        /// </summary>
        private BPDataObject _ohDataObjectToDelete;

        // Constructor
        public BPMEDataObjectReference(List<XmlProperty> lProperties) : base(lProperties)
        {
            LProperties = lProperties;
        }
        // Methods
        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // Always created as DATA_OBJECT, with state reuse off until CreateFlow copies the
            // referenced setting.
            MMCreateTemplate ohTemplate = bpmeFactory.GetTemplate(typeof(BPDataObject), (int)K_BP_DATA_OBJECT_TYPE.DATA_OBJECT, Profilename, Stereotypename);
            OhDataObject = BPDataObjectHelper.Create(ohContainer.Context, ohTemplate, ohContainer);
            if (OhDataObject != null)
            {
                OhDataObject.IsStateReused = false;
            }
            return OhDataObject;
        }

        internal override void PreSetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            base.PreSetElemProperties(bpmeFactory);
            SetName(OhDataObject, bpmeFactory);
        }

        internal override ELElement CreateFlow(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            string dataObjectRef = LookupAttribute("dataObjectRef");
            _ohDataObjectToDelete = bpmeFactory.LookupRef(dataObjectRef) as BPDataObject;
            var referencedElement = bpmeFactory.Lookup(dataObjectRef);
            // Translations from the referenced import element are merged before the null checks,
            // so they are merged even when no model object was created.
            MergeTranslations(referencedElement);
            if (OhDataObject == null)
            {
                return null;
            }
            // If the reference cannot be resolved, only this element's own name is applied and
            // nothing is copied.
            if (_ohDataObjectToDelete == null)
            {
                SetName(OhDataObject, bpmeFactory);
                return null;
            }
            OhDataObject.IsCollection = _ohDataObjectToDelete.IsCollection;
            OhDataObject.ItemSubjectRef = _ohDataObjectToDelete.ItemSubjectRef;
            OhDataObject.IsStateReused = _ohDataObjectToDelete.IsStateReused;

            // The referenced name is copied only when it exists and its NameKind is not NAME_NONE.
            if (_ohDataObjectToDelete.Name != null && !_ohDataObjectToDelete.NameKind.Equals(K_NAME.NAME_NONE))
            {
                if (!_ohDataObjectToDelete.Name.Equals(OhDataObject.Name))
                {
                    OhDataObject.Name = _ohDataObjectToDelete.Name;
                }
            }
            // This works like BPMEDataObject: a missing item definition is generated as Identifier
            // + "_itemSubject" and takes over the data object's name. Here the import element's
            // Name is cleared, not the model object's name.
            if (OhDataObject.ItemSubjectRef == null && bpmeFactory.Model.CreateBusinessObject)
            {
                BPMEItemDefinition bpmeItemAware = new BPMEItemDefinition(new List<XmlProperty> {
                    new XmlProperty("id", Namespace.BPMN.URI, Namespace.BPMN.Prefix, Identifier + "_itemSubject")
                });
                if (!string.IsNullOrEmpty(OhDataObject.Name))
                {
                    bpmeItemAware.Name = OhDataObject.Name;
                    Name = "";
                }
                BPItemDefinition ohItemAware = bpmeItemAware.CreateChild(bpmeFactory, OhDataObject) as BPItemDefinition;
                OhDataObject.ItemSubjectRef = ohItemAware;
                AddNewElement(ohItemAware);
            }
            if (OhDataObject.ItemSubjectRef != null)
            {
                bool isStateReused = false;
                if (LookupBooleanAttribute(nameof(BPItemAwareElement) + "_" + nameof(OhDataObject.IsStateReused), ref isStateReused))
                {
                    OhDataObject.IsStateReused = isStateReused;
                }
            }
            // Always returns null because the results of this pass are side effects on
            // OhDataObject.
            return null;
        }
        internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            base.SetElemProperties(bpmeFactory);
            // Replace makes the BPMEDataObject point at this object and deletes its children, and
            // then the original referenced model object is deleted.
            string dataObjectRef = LookupAttribute("dataObjectRef");
            (bpmeFactory.Lookup(dataObjectRef) as BPMEDataObject)?.Replace(bpmeFactory, OhDataObject);
            bpmeFactory.Delete(_ohDataObjectToDelete);
        }
    }
}
