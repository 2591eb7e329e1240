/*
 * Exports a BPGlobalTask from the model as a BPMN global task element. The task type is read once
 * in the constructor, and ElementTag maps it to the XML tag. GetChildren supplies the task's
 * resources, which ToXml then writes as nested elements. ToXml fills the element in a fixed order:
 * attributes, description, extension, supportedInterfaceRef entries, then each child wrapper.
 * Business rule tasks also get an implementation attribute. Each supported interface is written as
 * a reference holding that interface's unique id from the Cache.
 */
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    /// <summary>
    /// Description of BPMNGlobalTask.
    /// </summary>
    class BPMNGlobalTask : BPMNModelElement
    {
        /// <summary>
        /// Assigned only in the constructor, and only when the wrapped element is a BPGlobalTask.
        /// For any other element it keeps the enum's default value, and ElementTag's switch
        /// resolves that value like any other.
        /// </summary>
        readonly K_BP_GLOBAL_TASK_TYPE _taskType;


    #region C'tor

        public BPMNGlobalTask(ELElement ohElem) : base(ohElem)
        {
            BPGlobalTask globalTask = ohElem as BPGlobalTask;


            // A wrapped element of another type is accepted without error. The override methods
            // below test for it again and then write nothing type-specific.
            if (globalTask != null)
            {
                _taskType = globalTask.GlobalTaskType;
            }
        }

    #endregion

        /// <summary>
        /// The task's resources are returned as child model elements, and ToXml writes them as
        /// nested elements. A wrapped element that is not a BPGlobalTask yields an empty list,
        /// never null.
        /// </summary>
        internal override IEnumerable<ELElement> GetChildren()
        {
            BPGlobalTask globalTask = MOh as BPGlobalTask;
            List<ELElement> lElems = new List<ELElement>();


            if (globalTask == null)
            {
                return lElems;
            }

            var lGTResource = globalTask.GetResource();
            // The Any check only skips the AddRange call. An empty resource sequence gives the
            // same empty list either way.
            if (lGTResource.Any())
            {
                 lElems.AddRange(lGTResource);
            }

            return lElems;
        }

        internal override string ElementTag
        {
            get
            {
                // Each known global task type maps to its BPMN tag name. Any other value falls
                // through to a literal placeholder text, which is then used as the tag.
                switch (_taskType)
                {
                    case K_BP_GLOBAL_TASK_TYPE.kBP_BPMN_GLOBAL_MANUAL_TASK:
                        return "globalManualTask";
                    case K_BP_GLOBAL_TASK_TYPE.kBP_BPMN_GLOBAL_BUSINESS_RULE_TASK:
                        return "globalBusinessRuleTask";
                    case K_BP_GLOBAL_TASK_TYPE.kBP_BPMN_GLOBAL_SCRIPT_TASK:
                        return "globalScriptTask";
                    case K_BP_GLOBAL_TASK_TYPE.kBP_BPMN_GLOBAL_USER_TASK:
                        return "globalUserTask";
                    case K_BP_GLOBAL_TASK_TYPE.kBP_BPMN_GLOBAL_TASK:
                        return "globalTask";
                    default:
                        return "unknown global task type";
                }
            }
        }
        
        internal override void ToXml(System.Xml.XmlDocument document, System.Xml.XmlElement root, ExtensionHandler handler)
        {
            System.Xml.XmlElement elemSelf = document.CreateElement(Namespace.BPMN.Prefix,
                                    ElementTag,
                                    Namespace.BPMN.URI);
            
            // The calls after this line append to elemSelf in order, which fixes the output order.
            // The supportedInterfaceRef nodes from AddElement follow whatever the description and
            // extension steps add, and child model elements come last.
            root.AppendChild(elemSelf);
            AddAttributes(document, elemSelf);
            AddDescription(elemSelf);
            AddExtension(document, elemSelf, handler);
            AddElement(document, elemSelf);
            
            // LChildren is checked for null before iterating. A null list simply writes no nested
            // children.
            if (LChildren != null)
            {
                foreach (BPMNModelElement child in LChildren)
                {
                    child.ToXml(document, elemSelf, handler);
                }
            }
        }
        
        internal override void AddAttributes(System.Xml.XmlDocument document, System.Xml.XmlElement elemSelf)
        {
            // Base attributes are set before the name, so XmlElement.SetAttribute places them
            // first in the attribute list.
            base.AddAttributes(document, elemSelf);

            BPGlobalTask globalTask = MOh as BPGlobalTask;
            
            
            if (globalTask == null)
            {
                return;
            }

            GetNameIfSet(elemSelf);

            // Only business rule tasks receive an implementation attribute. A web-service
            // implementation maps to "##WebService". Every other implementation value, including
            // ones not listed, maps to "##unspecified".
            if (_taskType == K_BP_GLOBAL_TASK_TYPE.kBP_BPMN_GLOBAL_BUSINESS_RULE_TASK)
            {
                
                string implementation;
                if (globalTask.TaskImplementation == K_BP_TASK_IMPLEMENTATION.kBP_BPMN_WEB_SERVICE)
                {
                    implementation = "##WebService";
                }
                else
                {
                    implementation = "##unspecified";
                }

                if (!string.IsNullOrEmpty(implementation))
                {
                    elemSelf.SetAttribute("implementation", implementation);
                }
            }
        }
        
        internal override void AddElement(System.Xml.XmlDocument document, System.Xml.XmlElement elemSelf)
        {
            base.AddElement(document, elemSelf);

            BPGlobalTask globalTask = MOh as BPGlobalTask;
            
            
            if (globalTask == null)
            {
                return;
            }

            
            // Each interface in SupportedInterfaceRef becomes its own supportedInterfaceRef
            // element. Its text content is the interface's unique id taken from the Cache.
            foreach (BPInterface iface in globalTask.SupportedInterfaceRef)
            {
				System.Xml.XmlElement elemIface = document.CreateElement(Namespace.BPMN.Prefix,
                                  "supportedInterfaceRef",
                                  Namespace.BPMN.URI);

                var lfNode = document.CreateTextNode(Cache.Instance.GetUniqueId(iface));
				elemIface.AppendChild(lfNode);

				elemSelf.AppendChild(elemIface);
			
            }
        }
    }
}
