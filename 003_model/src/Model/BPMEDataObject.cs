/*
 * Imports a BPMN dataObject as a BPDataObject of kind DATA_OBJECT, then fills in collection,
 * item-definition and state-reuse settings. CreateChild builds the object, and
 * PreSetElemProperties resolves itemSubjectRef again. When the model asks for business objects and
 * no item definition is referenced, PreSetElemProperties creates one and may move the name onto
 * it. A BPMEDataObjectReference can later call Replace, which swaps in its own object and deletes
 * this element's children.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    class BPMEDataObject : BPMNModelElement
    {
        /// <summary>
        /// Set only by Replace. It stops PreSetElemProperties from renaming the object that
        /// replaced this one.
        /// </summary>
        internal bool IsDeleted = false;
        internal BPDataObject OhDataObject { get; private set; }
        // Constructor
        public BPMEDataObject(List<XmlProperty> lProperties) : base(lProperties)
        {
            LProperties = lProperties;
        }
        // Methods
        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // Cleared first, so a failed creation leaves null rather than an object from an
            // earlier call.
            OhDataObject = null;
            MMCreateTemplate ohTemplate = bpmeFactory.GetTemplate(typeof(BPDataObject), (int)K_BP_DATA_OBJECT_TYPE.DATA_OBJECT, Profilename, Stereotypename);
            OhDataObject = BPDataObjectHelper.Create(ohContainer.Context, ohTemplate, ohContainer);
            if (OhDataObject == null)
            {
                return null;
            }
            bool tmpIsCollection = false;
            if (LookupBooleanAttribute("isCollection", ref tmpIsCollection))
            {
                OhDataObject.IsCollection = tmpIsCollection;
            }
            // Defaults to false. It becomes true only when an item definition resolves and the
            // state-reuse attribute says so.
            OhDataObject.IsStateReused = false;
            OhDataObject.ItemSubjectRef = bpmeFactory.LookupRef(LookupAttribute("itemSubjectRef")) as BPItemDefinition;
            if (OhDataObject.ItemSubjectRef != null)
            {
                bool isStateReused = false;
                // The attribute name is built from the two names, giving
                // "BPItemAwareElement_IsStateReused".
                if (LookupBooleanAttribute(nameof(BPItemAwareElement) + "_" + nameof(OhDataObject.IsStateReused), ref isStateReused))
                {
                    OhDataObject.IsStateReused = isStateReused;
                }
            }
            SetName(OhDataObject, bpmeFactory);
            return OhDataObject;
        }

        internal override void PreSetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            base.PreSetElemProperties(bpmeFactory);
            if (OhDataObject != null)
            {
                OhDataObject.ItemSubjectRef = bpmeFactory.LookupRef(LookupAttribute("itemSubjectRef")) as BPItemDefinition;
                if (OhDataObject.ItemSubjectRef != null)
                {
                    bool isStateReused = false;
                    if (LookupBooleanAttribute(nameof(BPItemAwareElement) + "_" + nameof(OhDataObject.IsStateReused), ref isStateReused))
                    {
                        OhDataObject.IsStateReused = isStateReused;
                    }
                }
            }
            // The name is applied at the end unless Replace marked this element as deleted, or the
            // name is moved onto a generated item definition below.
            bool setNameExplicitly = IsDeleted == false;
            if (OhDataObject != null)
            {
                if (OhDataObject.ItemSubjectRef == null)
                {
                    OhDataObject.ItemSubjectRef = bpmeFactory.LookupRef(LookupAttribute("itemSubjectRef")) as BPItemDefinition;
                }
                // With CreateBusinessObject on and no referenced item definition, a
                // BPMEItemDefinition is generated with id Identifier + "_itemSubject". For
                // example, "do_1" becomes "do_1_itemSubject".
                if (bpmeFactory.Model.CreateBusinessObject && OhDataObject.ItemSubjectRef == null)
                {
                    BPMEItemDefinition bpmeItemAware = new BPMEItemDefinition(new List<XmlProperty> {
                        new XmlProperty("id", Namespace.BPMN.URI, Namespace.BPMN.Prefix, Identifier + "_itemSubject")
                    });
                    // A non-empty name is moved to the item definition and cleared here, so the
                    // name appears on the business object rather than on the data object.
                    if (!string.IsNullOrEmpty(Name))
                    {
                        bpmeItemAware.Name = Name;
                        Name = "";
                        setNameExplicitly = false;
                    }
                    BPItemDefinition ohItemAware = bpmeItemAware.CreateChild(bpmeFactory, OhDataObject) as BPItemDefinition;
                    OhDataObject.ItemSubjectRef = ohItemAware;
                    // Registers the generated item definition as a new element created by this
                    // import element.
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
            }
            else
            {
                // Logged without a model element because there is nothing to attach the error to.
                bpmeFactory.LogError(null, "No data object set for " + Name);
            }
            if (setNameExplicitly)
            {
                SetName(OhDataObject, bpmeFactory);
            }
        }
        internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            base.SetElemProperties(bpmeFactory);
        }
        public void Replace(BPMNImportModelElementFactory bpmeFactory, BPDataObject ohDataObject)
        {
            // Marks the element as replaced, deletes the model elements of all its imported
            // children by their ids, and then points OhDataObject at the reference's object.
            IsDeleted = true;
            LChildren.ForEach(x => bpmeFactory.Delete(bpmeFactory.LookupRef(x.Identifier)));
            OhDataObject = ohDataObject;
        }

    }
}
