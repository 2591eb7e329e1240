/*
 * Exports a BPGlobalTaskResource as a BPMN resourceRole element at sort level 57.
 * GetAdditionalElements returns the assigned resource from the Resource property, if there is one.
 * AddElement appends a resourceRef naming the element found under kVW2_ASSIGN_TASK_TO_RESOURCES. A
 * wrapped element of any other type yields no additional elements and no resourceRef.
 */
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using System.Collections.Generic;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    /// <summary>
    /// Description of BpmnGlobalTaskResource.
    /// </summary>
    class BpmnGlobalTaskResource : BPMNModelElement
    {
        internal override string ElementTag
        {
            get
            {
                return "resourceRole";
            }
        }
        protected override int SortLevel
        {
            get
            {
                return 57;
            }
        }

        public BpmnGlobalTaskResource(ELElement ohElem) : base(ohElem)
        {
        }
        
        internal override IEnumerable<ELElement> GetAdditionalElements()
        {
            var elements = new List<ELElement>();
            BPGlobalTaskResource taskResource = MOh as BPGlobalTaskResource;


            if (taskResource == null)
            {
                return elements;
            }

            // A null Resource leaves the list empty rather than adding null.
            MERefAbleAsResource resource = taskResource.Resource;
            if (resource != null)
            {
                elements.Add(resource);
            }


            return elements;
        }

        /// <summary>
        /// Adds the resourceRef element for the assigned resource.
        /// </summary>
        /// <param name="document">The <see cref="XmlDocument"/> containing the element.</param>
        /// <param name="elemSelf">The <see cref="XmlElement"/> containing the element.</param>
        internal override void AddElement(XmlDocument document, XmlElement elemSelf)
        {
            // The resourceRef is appended after whatever base.AddElement added, so it follows
            // those nodes in the output.
            base.AddElement(document, elemSelf);
            BPGlobalTaskResource taskResource = MOh as BPGlobalTaskResource;


            if (taskResource == null)
            {
                return;
            }

            // The element is looked up through kVW2_ASSIGN_TASK_TO_RESOURCES, not through the
            // Resource property used above. Its unique id becomes the resourceRef text.
            ELElement role = Cache.Instance.Get(taskResource, K_VW2.kVW2_ASSIGN_TASK_TO_RESOURCES);

            XmlElement resRefElement = document.CreateElement(Namespace.BPMN.Prefix,
                                                              "resourceRef",
                                                              Namespace.BPMN.URI);
            resRefElement.AppendChild(document.CreateTextNode(Cache.Instance.GetUniqueId(role)));

            elemSelf.AppendChild(resRefElement);
        }
    }
}
