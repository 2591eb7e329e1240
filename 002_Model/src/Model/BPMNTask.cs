/*
 * Exports a process task node as a BPMN task element whose tag and attributes depend on the task
 * type, which the constructor reads once. ToXml creates the element under root and fills it
 * through attributes, description, extension, element content, IO specification, child elements
 * and loop characteristics, in that order. AddAttributes writes type-specific attributes before
 * the base attributes, such as message, operation, script format or called process, referenced by
 * Cache unique ids. AddElement appends a script body for script tasks, and GetOwnedFlows gathers
 * the sequence flows and event nodes the task owns.
 */
using System.Xml;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using SOLNONEX.Innovator.Util.Server;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    internal class BPMNTask : BPMNActivity
    {
        /// <summary>
        /// Set only for BPTaskNode elements; any other element keeps the enum's default value,
        /// which then drives the tag and attribute choices below.
        /// </summary>
        private readonly K_BP_TASKNODE_TYPE _taskType;
        public BPMNTask(ELElement ohElem) : base(ohElem)
        {
            if (ohElem is BPTaskNode task)
            {
                _taskType = (K_BP_TASKNODE_TYPE) Cache.Instance.GetInt(task, K_CW2.CA_P_BP_TASK_TYPE);
            }
        }
        #region Implementation of BPMNModelElement
        protected override int SortLevel => 4;
        /// <summary>
        /// Maps the task type to the BPMN element name; a type not listed falls to the default text
        /// rather than throwing.
        /// </summary>
        internal override string ElementTag
        {
            get
            {
                switch (_taskType)
                {
                    case K_BP_TASKNODE_TYPE.K_BP_TASK_TYPE_MANUAL: return "manualTask";
                    case K_BP_TASKNODE_TYPE.K_BP_TASK_TYPE_RULE: return "businessRuleTask";
                    case K_BP_TASKNODE_TYPE.K_BP_TASK_TYPE_CALL: return "callActivity";
                    case K_BP_TASKNODE_TYPE.K_BP_TASK_TYPE_RECEIVE: return "receiveTask";
                    case K_BP_TASKNODE_TYPE.K_BP_TASK_TYPE_SCRIPTTASK: return "scriptTask";
                    case K_BP_TASKNODE_TYPE.K_BP_TASK_TYPE_SEND: return "sendTask";
                    case K_BP_TASKNODE_TYPE.K_BP_TASK_TYPE_SERVICE: return "serviceTask";
                    case K_BP_TASKNODE_TYPE.K_BP_TASK_TYPE_USER: return "userTask";
                    case K_BP_TASKNODE_TYPE.K_BP_TASK_TYPE_TASK: return "task";
                    default: return "unknown task type";
                }
            }
        }
        /// <summary>
        /// Output is appended in call order, so moving a call changes where its content sits inside
        /// the task element. Loop characteristics come last, after the child elements.
        /// </summary>
        internal override void ToXml(XmlDocument document, XmlElement root, ExtensionHandler handler)
        {
            XmlElement elemSelf = document.CreateElement(Namespace.BPMN.Prefix, ElementTag, Namespace.BPMN.URI);
            root.AppendChild(elemSelf);
            AddAttributes(document, elemSelf);
            AddDescription(elemSelf);
            AddExtension(document, elemSelf, handler);
            AddElement(document, elemSelf);
            IOSpecification.ToXml(document, elemSelf, handler);
            // Add ChildNodes
            foreach (var child in LChildren)
            {
                child.ToXml(document, elemSelf, handler);
            }
            AddLoopCharacteristics(document, elemSelf, handler);
        }
        /// <summary>
        /// Returns early for elements that are not BPTaskNode, which also skips base.AddAttributes,
        /// so such elements get no attributes from this method.
        /// </summary>
        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            if (!(MOh is BPTaskNode task))
            {
                return;
            }
            // Receive and send tasks share this branch, so a send task also writes instantiate
            // when the flag is set.
            if (_taskType == K_BP_TASKNODE_TYPE.K_BP_TASK_TYPE_RECEIVE
                || _taskType == K_BP_TASKNODE_TYPE.K_BP_TASK_TYPE_SEND)
            {
                // Any implementation other than WS is exported as ##unspecified; a WS task gets no
                // implementation attribute here.
                if (task.TaskImplementation != K_BP_TASK_IMPLEMENTATION.K_BP_TASK_IMPLEMENTATION_WS)
                {
                    elemSelf.SetAttribute("implementation", "##unspecified");
                }
                // instantiate is written only when true, as the lower-cased text "true"; false is
                // expressed by leaving the attribute out.
                if (task.IsInstantiateReceiveTask)
                {
                    elemSelf.SetAttribute("instantiate", task.IsInstantiateReceiveTask.ToString().ToLower());
                }
                BPMessage message = task.Message;
                if (message != null)
                {
                    elemSelf.SetAttribute("messageRef", Cache.Instance.GetUniqueId(message));
                }
                BPOperation operation = task.Operation;
                if (operation != null)
                {
                    elemSelf.SetAttribute("operationRef", Cache.Instance.GetUniqueId(operation));
                }
            }
            else if (_taskType == K_BP_TASKNODE_TYPE.K_BP_TASK_TYPE_SCRIPTTASK)
            {
                string scriptFormat = task.ScriptLanguage;
                if (!string.IsNullOrEmpty(scriptFormat))
                {
                    elemSelf.SetAttribute("scriptFormat", scriptFormat);
                }
            }
            else if (_taskType == K_BP_TASKNODE_TYPE.K_BP_TASK_TYPE_SERVICE)
            {
                BPOperation operation = task.Operation;
                if (operation != null)
                {
                    elemSelf.SetAttribute("operationRef", Cache.Instance.GetUniqueId(operation));
                }
                if (task.TaskImplementation != K_BP_TASK_IMPLEMENTATION.K_BP_TASK_IMPLEMENTATION_WS)
                {
                    elemSelf.SetAttribute("implementation", "##unspecified");
                }
            }
            else if (_taskType == K_BP_TASKNODE_TYPE.K_BP_TASK_TYPE_USER)
            {
                // User tasks get an implementation attribute only for the WEBSERVICE
                // implementation; every other value writes nothing.
                if (task.TaskImplementation == K_BP_TASK_IMPLEMENTATION.K_BP_TASK_IMPLEMENTATION_WEBSERVICE)
                {
                    elemSelf.SetAttribute("implementation", "##WebService");
                }
            }
            else if (_taskType == K_BP_TASKNODE_TYPE.K_BP_TASK_TYPE_CALL)
            {
                // calledElement names the referenced process by its Cache unique id; without a
                // referenced process the attribute is omitted.
                var process = Cache.Instance.Get(task, K_VW2.REFERENCEDPROCESS);
                if (process != null)
                {
                    string processId = Cache.Instance.GetUniqueId(process);
                    elemSelf.SetAttribute("calledElement", processId);
                }
            }
            // Base attributes are set after the type-specific ones, and SetAttribute replaces
            // same-named values, so a base attribute with a name used above would win.
            base.AddAttributes(document, elemSelf);
        }
        internal override void AddElement(XmlDocument document, XmlElement elemSelf)
        {
            // Base content goes first, so the script element follows whatever the base appends; a
            // null or empty script writes no element.
            base.AddElement(document, elemSelf);
            if (!(MOh is BPTaskNode task))
            {
                return;
            }
            if (_taskType == K_BP_TASKNODE_TYPE.K_BP_TASK_TYPE_SCRIPTTASK)
            {
                string script = task.Script;
                if (!string.IsNullOrEmpty(script))
                {
                    var elemScript = document.CreateElement(Namespace.BPMN.Prefix, "script", Namespace.BPMN.URI);
                    elemSelf.AppendChild(elemScript);
                    elemScript.AppendChild(document.CreateTextNode(script));
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns a new list holding the base children, so callers can change the result without
        /// touching the base's collection.
        /// </summary>
        internal override System.Collections.Generic.IEnumerable<ELElement> GetChildren()
        {
            var result = new System.Collections.Generic.List<ELElement>();
            result.AddRange(base.GetChildren());
            return result;
        }

        /// <summary>
        /// Non-task elements give an empty list. Otherwise the result holds the owned sequence
        /// flows passed through ListUtil.Filter, followed by the owned event nodes.
        /// </summary>
        internal override System.Collections.Generic.List<ELElement> GetOwnedFlows()
        {
            var result = new System.Collections.Generic.List<ELElement>();
            if (!(MOh is BPTaskNode taskNode))
            {
                return result;
            }
            result = ListUtil.Filter<ELElement>(taskNode.GetOwnedElement<BPSequenceFlow>());

            var eventNodes = taskNode.GetOwnedElement<BPEventNode>(null);
            result.AddRange(eventNodes);
            return result;
        }
    }
}
