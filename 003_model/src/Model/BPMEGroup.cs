/*
 * Creates a group artifact. When the group has no name of its own, it is named after the category
 * value it references. SetElemProperties resolves categoryValueRef through the factory's Lookup,
 * which gives back a parsed element, and copies that element's value attribute into Name before
 * naming the group again.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMEGroup : BPMNModelElement
    {
        private BPGroupArtifact _ohGroupArtifact;

        public BPMEGroup(List<XmlProperty> lProperties) : base(lProperties)
        {
            LProperties = lProperties;
        }

        internal override ELElement CreateChild(
            BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            MMCreateTemplate template = bpmeFactory.GetTemplate(typeof(BPGroupArtifact),
                (int)K_BP_GROUP_ARTIFACT_TYPE.BP_GROUP_ARTIFACT_TYPE_COMMON, 
                Profilename, Stereotypename);
            _ohGroupArtifact = BPGroupArtifactHelper.Create(ohContainer.Context, template, ohContainer);

            return _ohGroupArtifact;
        }

        internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            base.SetElemProperties(bpmeFactory);
            // An explicit name wins, and the category value is used only as a fallback.
            if (!string.IsNullOrEmpty(Name)) return;
            if (_ohGroupArtifact == null) return;

            var confRef = LookupAttribute("categoryValueRef");
            var valueElem = bpmeFactory.Lookup(confRef);
            // An unresolved category value leaves the group unnamed.
            if (valueElem == null) return;
            Name = valueElem.LookupAttribute("value");
            SetName(_ohGroupArtifact, bpmeFactory);
        }
    }
}
