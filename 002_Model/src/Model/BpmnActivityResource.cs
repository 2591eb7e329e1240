/*
 * Writes an activity's resource assignment as a BPMN element whose tag depends on the resource
 * type, with a resourceRef child holding a unique id. It also reports the assigned resource so
 * that the exporter includes it.
 */
using System.Collections.Generic;
using System.Xml;

using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    internal class BpmnActivityResource : BPMNModelElement
    {
        /// <summary>
        /// Maps each resource type to its BPMN tag; a wrapped object that is not a
        /// BPActivityResource, or an unlisted type, falls back to "resourceRole".
        /// </summary>
        internal override string ElementTag
        {
            get
            {
                if (!(MOh is BPActivityResource actResource))
                {
                    return "resourceRole";
                }

                switch (actResource.ResourceType)
                {
                    case K_BP_ACTIVITYRESOURCE_TYPE.resourceRole:
                        {
                            return "resourceRole";
                        }
                    case K_BP_ACTIVITYRESOURCE_TYPE.performer:
                        {
                            return "performer";
                        }
                    case K_BP_ACTIVITYRESOURCE_TYPE.humanperformer:
                        {
                            return "humanPerformer";
                        }
                    case K_BP_ACTIVITYRESOURCE_TYPE.potentialOwner:
                        {
                            return "potentialOwner";
                        }
                    default:
                        {
                            return "resourceRole";
                        }
                }
            }
        }

        protected override int SortLevel
        {
            get { return 54; }
        }
        public BpmnActivityResource(ELElement ohElem)
            : base(ohElem)
        {
        }

        /// <summary>
        /// Returns the assigned resource as the only additional element, or an empty list when
        /// there is none or the object is not an activity resource.
        /// </summary>
        internal override IEnumerable<ELElement> GetAdditionalElements()
        {
            List<ELElement> returnList = new List<ELElement>();
            if (!(MOh is BPActivityResource actResource))
            {
                return returnList;
            }
            var resource = actResource.Resource;
            if (resource != null)
            {
                returnList.Add(resource);
            }
            return returnList;
        }

        /// <summary>
        /// The name attribute is handled by GetNameIfSet before the base attributes, and only for
        /// activity resources.
        /// </summary>
        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            if (MOh is BPActivityResource)
            {
                GetNameIfSet(elemSelf);
            }

            base.AddAttributes(document, elemSelf);
        }

        internal override void AddElement(XmlDocument document, XmlElement elemSelf)
        {
            base.AddElement(document, elemSelf);

            if (MOh is BPActivityResource actResource)
            {
                // The element whose unique id fills resourceRef is read from the cache under the
                // outgoing-association-artifact-source key.
                ELElement activityRole = Cache.Instance.Get(actResource, K_VW2.BP_ACTIVITYNODE_OUTGOING_ASSOCIATIONARTIFACT_SOURCE);
                XmlElement resourceRef = document.CreateElement(Namespace.BPMN.Prefix, "resourceRef", Namespace.BPMN.URI);
                resourceRef.AppendChild(document.CreateTextNode(Cache.Instance.GetUniqueId(activityRole)));
                // resourceRef is appended after the children written by the base AddElement.
                elemSelf.AppendChild(resourceRef);
            }
        }
    }
}
