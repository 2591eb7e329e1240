/*
 * Exports a BPProcess as a BPMN "process" element and decides which model objects travel with it.
 * GetChildren gathers what nests inside the element: filtered child connections, data-object
 * connections, flow elements with the sequence flows touching each flow node, lanes and the owned
 * resource assignment. GetAdditionalElements gathers referenced objects that are exported
 * alongside it, such as data states, event definitions, object types, performers, interfaces,
 * called and loop processes, and page proxies. The BPMNIOSpecification built in the constructor is
 * shared by ToXml and GetAdditionalElements.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using SOLNONEX.Innovator.Util.Server;
using System.Linq;
using SOLNONEX.Innovator.API.icw2pres;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    internal class BPMNProcess : BPMNModelElement
    {
        private readonly BPMNIOSpecification _ioSpecification;

        public BPMNProcess(ELElement ohElem) : base(ohElem)
        {
            // The IO specification is created once from the source object and reused for both XML
            // output and the additional-element list.
            _ioSpecification = new BPMNIOSpecification(MOh);
        }

        internal override string ElementTag => "process";

        protected override int SortLevel => 40;

        #region [Methods]

        internal override void AddElement(XmlDocument document, XmlElement elemSelf)
        {
            base.AddElement(document, elemSelf);

            var process = MOh as BPProcess;
            if (process == null)
            {
                return;
            }

            // One supportedInterfaceRef child is written per supported interface, holding that
            // interface's cached unique id.
            foreach (var supInter in process.SupportedInterfaceRef)
            {
                var eSupInter = document.CreateElement(Namespace.BPMN.Prefix, "supportedInterfaceRef", Namespace.BPMN.URI);
                eSupInter.AppendChild(document.CreateTextNode(Cache.Instance.GetUniqueId(supInter)));
                elemSelf.AppendChild(eSupInter);
            }
        }

        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            var process = MOh as BPProcess;

            if (process == null)
            {
                return;
            }

            // The cached process type integer is cast to the enum. Values not listed write neither
            // attribute, and Public sets processType but leaves isExecutable unset.
            switch ((K_BP_PROCESS_TYPE)Cache.Instance.GetInt(process, K_CW2.BPProcessType))
            {
                case K_BP_PROCESS_TYPE.Abstract:
                    elemSelf.SetAttribute("isExecutable", "true");
                    elemSelf.SetAttribute("processType", "Private");
                    break;
                case K_BP_PROCESS_TYPE.Internal:
                    elemSelf.SetAttribute("isExecutable", "false");
                    break;
                case K_BP_PROCESS_TYPE.NonExecutable:
                    elemSelf.SetAttribute("isExecutable", "false");
                    elemSelf.SetAttribute("processType", "Private");
                    break;
                case K_BP_PROCESS_TYPE.Public:
                    elemSelf.SetAttribute("processType", "Public");
                    break;
            }

            // The process uses GetDisplayName, not GetName, before the base attributes are added.
            GetDisplayName(elemSelf);

            base.AddAttributes(document, elemSelf);
        }

        internal override void ToXml(XmlDocument document, XmlElement root, ExtensionHandler handler)
        {
            var ret = document.CreateElement(Namespace.BPMN.Prefix, ElementTag, Namespace.BPMN.URI);
            root.AppendChild(ret);
            AddAttributes(document, ret);
            AddDescription(ret);
            AddExtension(document, ret, handler);
            AddElement(document, ret);

            // The ioSpecification output sits after the process's own nested elements and before
            // every child element.
            _ioSpecification.ToXml(document, ret, handler);

            if (LChildren != null)
            {
                foreach (BPMNModelElement child in LChildren)
                {
                    child.ToXml(document, ret, handler);
                }
            }
        }

        internal override IEnumerable<ELElement> GetChildren()
        {
            var process = MOh as BPProcess;
            var ret = new List<ELElement>();
            if (process == null)
            {
                return ret;
            }

            var lChildren
                =
                    Cache
                        .Instance
                            .GetList(process, K_VW2.BpBpdObjectToObjectChildrenRefConnection);
            // The filtered list replaces ret. Data-object connections are then added without a
            // duplicate check.
            ret = ListUtil.Filter<ELElement>(lChildren);

            Cache
                .Instance
                    .GetList(process, K_VW2.BpBpdObjectToObjectChildrenDataObjectRefConnection)
                            .ForEach(x => ret.Add(x));

            // lflowElement keeps each sequence flow once. Example: task A linked to task B by flow
            // F reaches F from A's target list and from B's source list, but F is stored once.
            var lflowElement = new List<BPFlowElement>();
            foreach (ELElement child in Cache.Instance.GetList(process, K_VW2.BpFlowElementContainerFlowElementRef))
            {
                if (child is BPFlowElement element)
                {
                    lflowElement.Add(element);
                    if (child is BPSequenceFlowNode node)
                    {
                        foreach (ELElement eachCon in Cache.Instance.GetList(node, K_VW2.BPSequenceFlowToTargetRefConnection))
                        {
                            if (eachCon is BPSequenceFlow flow && !lflowElement.Contains(flow))
                            {
                                lflowElement.Add(flow);
                            }
                        }

                        foreach (ELElement eachCon in Cache.Instance.GetList(node, K_VW2.BPSequenceFlowFromSourceRefConnection))
                        {
                            if (eachCon is BPSequenceFlow flow && !lflowElement.Contains(flow))
                            {
                                lflowElement.Add(flow);
                            }
                        }
                    }
                }
            }
            // Data objects are kept only when their privacy id is Input or Output. Every other
            // flow element is kept. For event nodes, association artifacts in their dia-note list
            // are added once each.
            foreach (BPFlowElement element in lflowElement)
            {
                // datobjekt
                if (element is BPDataObject dataObject)
                {
                    var iId = Cache.Instance.GetInt(dataObject, K_CW2.BPElementPrivacyId);
                    if ((int)K_BP_DATA_OBJECT_TYPE.Input == iId || (int)K_BP_DATA_OBJECT_TYPE.Output == iId)
                    {
                        ret.Add(dataObject);
                    }
                }
                else
                {
                    ret.Add(element);
                }

                if (element is BPEventNode node)
                {
                    foreach (var child in Cache.Instance.GetList(element, K_VW2.PRPresContentDiaNote))
                    {
                        if (child is BPAssociationArtifact association && !ret.Contains(association))
                        {
                            ret.Add(association);
                        }
                    }
                }
            }

            // Lanes and the owned resource assignment are appended last, without duplicate checks.
            ret.AddRange(Cache.Instance.GetList(process, K_VW2.BpBpdProcessObjectToLaneChildrenRefConnection));

            if (process.OwnedResourceAssignment != null)
            {
                ret.Add(process.OwnedResourceAssignment);
            }
            return ret;
        }

        /// <summary>
        /// Most lookups add an object only if lRet does not already hold it. The final presContent,
        /// page proxy and process loop additions skip that check.
        /// </summary>
        internal override IEnumerable<ELElement> GetAdditionalElements()
        {
            var process = MOh as BPProcess;
            var lRet = new List<ELElement>();

            if (process == null) { return lRet; }

            // lElements is iterated twice: first for item-aware elements and their data states,
            // later for task nodes.
            var lElements = Cache.Instance.GetList(process, K_VW2.PRPresContentDiaNoteEdge);

            foreach (var element in lElements)
            {
                if (element is BPItemAwareElement dataObject)
                {
                    var eDataState = Cache.Instance.Get(dataObject, K_VW2.BPItemAwareElementToDataStateRef);

                    if (eDataState != null && !lRet.Contains(eDataState))
                    {
                        lRet.Add(eDataState);
                    }
                }
            }

            var lFlowElements = Cache.Instance.GetList(process, K_VW2.BpFlowElementContainerFlowElementRef);

            // The flow elements are read once and walked twice: first for event definitions, then
            // for data object types.
            foreach (var flowElement in lFlowElements)
            {
                if (flowElement is BPEventNode eventNode)
                {
                    foreach (var eventDefinition in Cache.Instance.GetList(eventNode, K_VW2.BPEventNodeEventDefinitionRef))
                    {
                        if (!lRet.Contains(eventDefinition))
                        {
                            lRet.Add(eventDefinition);
                        }
                    }
                }
            }

            foreach (var flowElement in lFlowElements)
            {
                if (flowElement is BPDataObject dataObject)
                {
                    var eObjectType = Cache.Instance.Get(dataObject, K_VW2.BPDataObjectToObjectTypeRef);
                    if (eObjectType != null && !lRet.Contains(eObjectType))
                    {
                        lRet.Add(eObjectType);
                    }
                }
            }

            foreach (var element in lElements)
            {
                if (element is BPTaskNode taskNode)
                {
                    // For each task node, this adds its performer, the interface owning its
                    // operation, the called process (only in AlsoCalledProcesses mode) and its
                    // loop process, each once.
                    var ePerformerRef = Cache.Instance.Get(taskNode, K_VW2.BPTaskNodeToPerformerRef);
                    if (ePerformerRef != null && !lRet.Contains(ePerformerRef))
                    {
                        lRet.Add(ePerformerRef);
                    }

                    // The `as` cast gives null for an implementation that is not a BPOperation,
                    // and the `?.` then skips the interface.
                    var eOperationRef = Cache.Instance.Get(taskNode, K_VW2.BPTaskNodeToImplementationRef) as BPOperation;

                    if (eOperationRef?.OwningBPInterface != null && !lRet.Contains(eOperationRef.OwningBPInterface))
                    {
                        lRet.Add(eOperationRef.OwningBPInterface);
                    }

                    var eBeginProcessElementRef = Cache.Instance.Get(taskNode, K_VW2.BPTaskNodeToFormalAssignmentElementRef);
                    if (eBeginProcessElementRef != null && !lRet.Contains(eBeginProcessElementRef) && BPMNDefinitions.Mode.AlsoCalledProcesses)
                    {
                        if (eBeginProcessElementRef != null)
                        {
                            lRet.Add(eBeginProcessElementRef);
                        }
                    }

                    var loopProcess = Cache.Instance.Get(taskNode, K_VW2.BPTaskNodeToOwnedLoopProcessRef);
                    if (loopProcess != null && !lRet.Contains(loopProcess))
                    {
                        lRet.Add(loopProcess);
                    }

                    // For each event node reached through the task's artifact dependency
                    // connections, its event definitions are added too.
                    var lOutgoingCon = Cache.Instance.GetList(taskNode, K_VW2.BpBaseElementToArtifactDependencyRefConnection);
                    foreach (var outCon in lOutgoingCon)
                    {
                        if (outCon is BPEventNode eEventNode)
                        {
                            foreach (var child in Cache.Instance.GetList(eEventNode, K_VW2.BPEventNodeEventDefinitionRef))
                            {
                                if (!lRet.Contains(child))
                                {
                                    lRet.Add(child);
                                }
                            }
                        }
                    }
                }
            }

            // Extra elements from the IO specification are appended unless lRet already contains
            // them.
            _ioSpecification.GetAdditionalElements().FindAll(x => !lRet.Contains(x)).ForEach(lRet.Add);

            if (!BPMNDefinitions.Mode.OneFilePerDiagram)
            {
                // The presentation content is exported here only when not writing one file per
                // diagram. The owner falls back to MasterProcessViewNode when the cached
                // connection is null.
                var owner = Cache.Instance.Get(process, K_VW2.BpMasterProcessToMasterProcessViewNodeRefConnection) ?? process.MasterProcessViewNode;
                var presContent = Cache.Instance.Get(owner, K_VW2.PresContentToBaseViewNodeRefConnection);
                if (presContent != null)
                {
                    lRet.Add(presContent);
                }
            }

            var pageProxies = Cache.Instance.GetList(process, K_VW2.BpBaseElementPageProxyRefConnection);
            lRet.AddRange(pageProxies);

            var processLoop = Cache.Instance.GetList(process, K_VW2.BPProcessProcessLoopRef);
            lRet.AddRange(processLoop);

            return lRet;
        }

        #endregion [Methods]
    }
}
