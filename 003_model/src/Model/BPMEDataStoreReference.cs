/*
 * Turns a BPMN data store reference into a data object of the data-store-reference kind, in two
 * passes. CreateChild builds the object from a factory template and keeps it in OhDataObject.
 * CreateFlow needs that object: it resolves the itemSubjectRef and dataStoreRef attributes through
 * the factory's reference lookup and links the object to its data store, or gives it the item
 * subject directly. CreateFlow adds no element of its own, so it always returns null.
 */
using System;
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model {
    internal class BPMEDataStoreReference : BPMNModelElement {
        /// <summary>
        /// Set only by CreateChild; CreateFlow does nothing while this is still null.
        /// </summary>
        internal BPDataObject OhDataObject { get; private set; }

        public BPMEDataStoreReference(List<XmlProperty> lProperties) : base(lProperties) {
            //Init member vars from the collection.
            LProperties = lProperties;
        }

        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer) {
            var ohTemplate =
                bpmeFactory.GetTemplate(typeof(BPDataObject),
                                    (int) K_BP_DATA_OBJECT_TYPE.BP_DATA_OBJECT_TYPE_DATASTORE_REF, Profilename,
                                    Stereotypename);
            OhDataObject = BPDataObjectHelper.Create(ohContainer.Context, ohTemplate, ohContainer);
            // The kind is forced after creation in case the template produced a data object of
            // some other type.
            if (OhDataObject.DataObjectType != K_BP_DATA_OBJECT_TYPE.BP_DATA_OBJECT_TYPE_DATASTORE_REF) {
                OhDataObject.DataObjectType = K_BP_DATA_OBJECT_TYPE.BP_DATA_OBJECT_TYPE_DATASTORE_REF;
            }

            return OhDataObject;
        }

        internal override ELElement CreateFlow(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer) {
            if (OhDataObject == null) {
                return null;
            }

            var strItemSubjectRef = LookupAttribute("itemSubjectRef");
            // When itemSubjectRef is missing or does not resolve to an item definition, this is
            // null.
            var oldItemSubjectRef = bpmeFactory.LookupRef(strItemSubjectRef) as BPItemDefinition;
            //dataStoreRef see page 84 in specification - pdf page 122
            var dataStoreRef = LookupAttribute("dataStoreRef");
            // With a data store reference, the item subject goes on the data store, and only if
            // that store has none yet. Without one, it goes straight onto the data object,
            // possibly as null.
            if (!String.IsNullOrEmpty(dataStoreRef)) {
                var oldDataStoreRef = bpmeFactory.LookupRef(dataStoreRef) as BPDataStore;
                // An unresolved data store reference stops here, leaving the object's data store
                // and name unset.
                if (oldDataStoreRef == null) {
                    return null;
                }

                OhDataObject.DataStore = oldDataStoreRef;
                if (oldItemSubjectRef != null && oldDataStoreRef.ItemSubjectRef == null) {
                    //Avoid overriding by derived property.
                    var tmpName = oldDataStoreRef.Name;
                    oldDataStoreRef.ItemSubjectRef = oldItemSubjectRef;
                    oldDataStoreRef.Name = tmpName;
                }
            } else {
                OhDataObject.ItemSubjectRef = oldItemSubjectRef;
            }

            SetName(OhDataObject, bpmeFactory);

            return null;
        }
    }
}
