/*
 * Maps one BPMN task element onto a BPTaskNode in two phases. CreateChild builds the node under
 * its container, sets its task type from the element identifier, and applies implementation,
 * instantiate, activity settings and any DRDecision references already collected by SetReference.
 * SetElemProperties runs later, once referenced elements can be looked up, to resolve messageRef,
 * calledElement, operationRef, the default flow and the script format. When a called process is
 * found, the data inputs and outputs the node gains are matched by name against ListInput and
 * ListOutput and take the place of the old unconnected ones. SetNode collects raw node attributes
 * in DictNode keyed by their id.
 */
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2class;
using SOLNONEX.Innovator.API.icw2dm;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNImport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMETask : BPMNModelElement
    {
        /// <summary>
        /// Element kind from the source document; CreateChild switches on it to pick the task type.
        /// </summary>
        private readonly string _identifier;

        /// <summary>
        /// Null until CreateChild succeeds; SetElemProperties returns early while it is null.
        /// </summary>
        internal BPTaskNode OhTask { get; private set; }

        /// <summary>
        /// Attribute maps filled by SetNode, keyed by the node's "bpmnid" or "id" value.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> DictNode { get; }
        /// <summary>
        /// Filled by SetReference; CreateChild reads only the DRDecision entries, so references
        /// must be added before CreateChild to reach UsedDecision.
        /// </summary>
        protected List<ELUUIDAble> ListReference { get; set; }

        public override int SortLevel => 11;

        /// <summary>
        /// Pairs of (old data input name, suffix); when an old input with a matching name is
        /// replaced, Item2 is appended after "|" to the new input's BusinessIdentifier.
        /// </summary>
        public List<System.Tuple<string, string>> ListInput = new List<System.Tuple<string, string>>();
        /// <summary>
        /// Same pairing as ListInput, applied to data outputs.
        /// </summary>
        public List<System.Tuple<string, string>> ListOutput = new List<System.Tuple<string, string>>();
        
        public BPMETask(string identifier, List<XmlProperty> lProperties) : base(lProperties)
        {
            this.DictNode = new Dictionary<string, Dictionary<string, string>>();
            this._identifier = identifier;
            this.LProperties = lProperties;
            this.ListReference = new List<ELUUIDAble>();
        }

        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            var template = bpmeFactory.GetTemplate(typeof(BPTaskNode), 0, this.Profilename, this.Stereotypename);
            // A collaboration may not own a task, so the error is logged and no node is created.
            if(ohContainer is BPCollaboration bpmnInvalidTaskOwner)
            {
                bpmeFactory.LogError(null, string.Format(NlsBPMNImport.BPMNInvalidTaskOwner, this.Name, bpmnInvalidTaskOwner.MetaName, bpmnInvalidTaskOwner.DisplayName));
                return null;
            }
            this.OhTask = BPTaskNodeHelper.Create(ohContainer.Context, template, ohContainer);
            if(this.OhTask != null)
            {
                // Any identifier not listed, such as "task", gives a generic task node.
                switch (this._identifier)
                {
                    case "callActivity":
                        this.OhTask.TaskType = K_BP_TASKNODE_TYPE.IcwTaskNodeTypeCallable;
                        break;
                    case "businessRuleTask":
                        this.OhTask.TaskType = K_BP_TASKNODE_TYPE.IcwTaskNodeTypeBusinessRule;
                        break;
                    case "manualTask":
                        this.OhTask.TaskType = K_BP_TASKNODE_TYPE.IcwTaskNodeTypeManual;
                        break;
                    case "scriptTask":
                        this.OhTask.TaskType = K_BP_TASKNODE_TYPE.IcwTaskNodeTypeScript;
                        break;
                    case "serviceTask":
                        this.OhTask.TaskType = K_BP_TASKNODE_TYPE.IcwTaskNodeTypeService;
                        break;
                    case "sendTask":
                        this.OhTask.TaskType = K_BP_TASKNODE_TYPE.IcwTaskNodeTypeSend;
                        break;
                    case "receiveTask":
                        this.OhTask.TaskType = K_BP_TASKNODE_TYPE.IcwTaskNodeTypeReceive;
                        break;
                    case "userTask":
                        this.OhTask.TaskType = K_BP_TASKNODE_TYPE.IcwTaskNodeTypeUser;
                        break;
                    default:
                        this.OhTask.TaskType = K_BP_TASKNODE_TYPE.IcwTaskNodeTypeGeneric;
                        break;
                }

                this.SetName(this.OhTask, bpmeFactory);
                var implementation = this.LookupAttribute("implementation");
                if(!string.IsNullOrEmpty(implementation))
                {
                    // Only the exact value "##WebService" changes the implementation; any other
                    // value leaves the template's default.
                    if(implementation.Equals("##WebService"))
                    {
                        this.OhTask.TaskImplementation = K_BP_TASK_IMPLEMENTATION.IcwTaskImplementationWebService;
                    }
                }
                bool instantiate = false;
                // The flag is copied only when the lookup reports success, so a missing attribute
                // leaves the node's default untouched.
                if(this.LookupBooleanAttribute("instantiate", ref instantiate))
                {
                    this.OhTask.IsInstantiateReceiveTask = instantiate;
                }
                this.SetBpActivityProperties((BPActivity) this.OhTask, bpmeFactory);
            }
            if(this.OhTask != null)
            {
                // Distinct keeps a decision that was referenced more than once from appearing
                // twice in UsedDecision.
                List<DRDecision> list = this.ListReference.OfType<DRDecision>().Distinct().ToList();
                if(list.Any() && this.OhTask != null)
                {
                    this.OhTask.UsedDecision = list;
                }
            }
            return this.OhTask;
        }

        internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            base.SetElemProperties(bpmeFactory);
            if(this.OhTask == null)
            {
                return;
            }
            // A messageRef that resolves to something other than a BPMessage is treated as not
            // found and only logged.
            string messageRef = this.LookupAttribute("messageRef");
            if(!string.IsNullOrEmpty(messageRef))
            {
                BPMessage ohRef = bpmeFactory.LookupRef(messageRef) as BPMessage;
                if(ohRef != null)
                {
                    this.OhTask.Message = ohRef;
                }
                else
                {
                    bpmeFactory.LogWarning(this.OhTask, string.Format(NlsBPMNImport.BPMNReferenceNotFound, messageRef));
                }
            }
            string calledElement = this.LookupAttribute("calledElement");
            if(!string.IsNullOrEmpty(calledElement))
            {
                BPCallAbleProcessElement callAbleProcessElement = bpmeFactory.LookupRef(calledElement) as BPCallAbleProcessElement;
                // If the direct lookup fails, an id starting with "_" is tried as a process id.
                if(callAbleProcessElement == null && calledElement.StartsWith("_"))
                {
                    callAbleProcessElement = bpmeFactory.GetProcess(calledElement);
                }
                if(callAbleProcessElement == null)
                {
                    // As a last resort, every process in the owning model is searched, with the
                    // required cached values loaded together by Fill before they are read.
                    MEModel meModel = this.OhTask.GetOwnerTransitive<MEModel>().FirstOrDefault();
                    if(meModel != null)
                    {
                        List<BPProcess> lOhProcess = meModel.GetOwnedElementTransitiveDown<BPProcess>();
                        lOhProcess.ForEach(process => Cache.Instance.Add(process, K_CW2.IcwProcessInternalUUID));
                        lOhProcess.ForEach(process => Cache.Instance.Add(process, K_CW2.IcwProcessQualifiedName));
                        lOhProcess.ForEach(process => Cache.Instance.Add(process, K_CW2.IcwProcessId));
                        Cache.Instance.Add(OhTask, K_CW2.IcwProcessId);
                        Cache.Instance.Fill();
                        List<BPProcess> source = new List<BPProcess>();
                        foreach(BPProcess item in lOhProcess)
                        {
                            string qualifiedName = Cache.Instance.Get(item, K_CW2.IcwProcessQualifiedName);
                            // A process matches when calledElement ends with its qualified name or
                            // its internal UUID ends with calledElement; one process can match
                            // both ways and be added twice.
                            if(calledElement.EndsWith(qualifiedName))
                            {
                                source.Add(item);
                            }
                            string internalUuid = Cache.Instance.Get(item, K_CW2.IcwProcessInternalUUID);
                            if(!string.IsNullOrEmpty(internalUuid) && internalUuid.EndsWith(calledElement))
                            {
                                source.Add(item);
                            }
                        }
                        // Among the matches, the one whose process id shares the longest prefix
                        // with the task's own process id wins. For example, with task id "A.B.C",
                        // the candidates "A.B.X" (4 equal chars) and "A.Y" (2) give "A.B.X". Ties
                        // keep the earlier match because only a strictly greater count replaces
                        // it.
                        if(source.Any())
                        {
                            callAbleProcessElement = source.FirstOrDefault();
                            string taskProcessId = Cache.Instance.Get(OhTask, K_CW2.IcwProcessId);
                            int equal = NumberOfEqualChars(taskProcessId, Cache.Instance.Get(callAbleProcessElement, K_CW2.IcwProcessId));
                            foreach (BPProcess current in source.Skip<BPProcess>(1))
                            {
                                int i = NumberOfEqualChars(taskProcessId, Cache.Instance.Get(current, K_CW2.IcwProcessId));
                                if (i > equal)
                                {
                                    callAbleProcessElement = current;
                                    equal = i;
                                }
                            }
                        }
                    }
                }
                if(callAbleProcessElement == null)
                {
                    bpmeFactory.LogWarning(this.OhTask, string.Format(NlsBPMNImport.BPMNReferenceNotFound, calledElement));
                }
                else
                {
                    // Inputs and outputs are captured before the call target is set, so that the
                    // ones it adds can be told apart from the old ones afterwards.
                    List<BPDataObject> listInputOld = this.OhTask.GetDataInput();
                    List<BPDataObject> listOutputOld = this.OhTask.GetDataOutput();
                    this.OhTask.TaskType = K_BP_TASKNODE_TYPE.IcwTaskNodeTypeCallable;
                    this.OhTask.CallAbleProcessElement = callAbleProcessElement;
                    var listInput = this.OhTask.GetDataInput();
                    // After this RemoveAll, listInput holds only the inputs created for the called
                    // process.
                    listInput.RemoveAll(x => listInputOld.Contains(x));
                    foreach (var input in listInput)
                    {
                        foreach (var inputOld in listInputOld)
                        {
                            // Only old inputs without an incoming data association are replaced;
                            // connected ones are kept.
                            if (!inputOld.GetDataIOAssocAtTrg().Any())
                            {
                                var tuple = ListInput.FirstOrDefault(x => string.Equals(x.Item1, inputOld.Name));
                                if (tuple != null)
                                {
                                    input.BusinessIdentifier = input.UUID + "|" + tuple.Item2;
                                    input.Name = inputOld.Name;
                                    bpmeFactory.Delete(inputOld);
                                    listInputOld.Remove(inputOld);
                                    // Leaving the inner loop right after removing from
                                    // listInputOld is required, because continuing to enumerate a
                                    // list that was just modified would throw. It also means each
                                    // new input takes over at most one old one.
                                    break;
                                }
                            }
                        }
                    }
                    var listOutput = this.OhTask.GetDataOutput();
                    listOutput.RemoveAll(x => listOutputOld.Contains(x));
                    foreach (var output in listOutput)
                    {
                        foreach (var outputOld in listOutputOld)
                        {
                            // Mirrors the input pass: only old outputs without an outgoing data
                            // association are replaced.
                            if (!outputOld.GetDataIOAssocAtSrc().Any())
                            {
                                var tuple = ListOutput.FirstOrDefault(x => string.Equals(x.Item1, outputOld.Name));
                                if (tuple != null)
                                {
                                    output.BusinessIdentifier = output.UUID + "|" + tuple.Item2;
                                    output.Name = outputOld.Name;
                                    bpmeFactory.Delete(outputOld);
                                    listOutputOld.Remove(outputOld);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            if(bpmeFactory.LookupRef(this.LookupAttribute("operationRef")) is BPOperation operation)
            {
                this.OhTask.Operation = operation;
            }
            if(bpmeFactory.LookupRef(this.LookupAttribute("default")) is BPSequenceFlow defaultFlow)
            {
                defaultFlow.IsDefault = true;
            }
            // The calledElement branch can change TaskType to callable, so a script task with a
            // calledElement skips the script format.
            if(this.OhTask.TaskType != K_BP_TASKNODE_TYPE.IcwTaskNodeTypeScript)
            {
                return;
            }
            string scriptFormat = this.LookupAttribute("scriptFormat");
            if(string.IsNullOrEmpty(scriptFormat))
            {
                return;
            }
            this.OhTask.ScriptLanguage = scriptFormat;
        }

        internal void SetNode(IEnumerable<XmlProperty> properties)
        {
            // The first property named "bpmnid" or "id" supplies the key; without one, nothing is
            // stored.
            string index = "";
            var xmlProperties = properties as XmlProperty[] ?? properties.ToArray();
            foreach(var x in xmlProperties)
            {
                if(x.Name.Equals("bpmnid") || x.Name.Equals("id"))
                {
                    index = x.Value;
                    break;
                }
            }
            if (string.IsNullOrEmpty(index))
            {
                return;
            }
            // ToDictionary throws if two properties share a name.
            Dictionary<string, string> dict = xmlProperties.ToDictionary<XmlProperty, string, string>(property => property.Name, property => property.Value);
            if(!this.DictNode.ContainsKey(index))
            {
                this.DictNode[index] = new Dictionary<string, string>();
            }
            // Repeated calls for the same key merge maps, and later values overwrite earlier ones.
            foreach(KeyValuePair<string, string> keyValuePair in dict)
            {
                this.DictNode[index][keyValuePair.Key] = keyValuePair.Value;
            }
        }

        internal override void SetReference(BPMNImportModelElementFactory bpmeFactory, IEnumerable<XmlProperty> lProperties)
        {
            // Only "id" is used here, not "bpmnid" as in SetNode.
            string id = null;
            foreach(var x in lProperties)
            {
                if(x.Name.Equals("id"))
                {
                    id = x.Value;
                    break;
                }
            }
            if(string.IsNullOrEmpty(id))
            {
                return;
            }
            // The first character of the id is dropped before lookup, so "_abc" is looked up as
            // "abc". Ids that are missing or unresolved are silently ignored.
            ELUUIDAble element = bpmeFactory.GetElement(id.Substring(1));
            if(element == null)
            {
                return;
            }
            this.ListReference.Add(element);
        }

        /// <summary>
        /// Returns the length of the common prefix, such as 2 for "abcx" and "abdy", or 0 when
        /// either string is empty or the first characters differ.
        /// </summary>
        private static int NumberOfEqualChars(string first, string second)
        {
            int num = 0;
            for(int index = 0; index < first.Length && index < second.Length; ++index)
            {
                var ch1 = first[index];
                var ch2 = second[index];
                if(ch1 != ch2)
                {
                    break;
                }
                ++num;
            }
            return num;
        }
    }
}
