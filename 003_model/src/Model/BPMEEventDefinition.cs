/*
 * Maps one imported BPMN event definition element onto a model event definition and ties it to the
 * event node that owns it. CreateChild either reuses a definition found by FindChild or creates
 * one of the subtype and type chosen from the element name. CreateFlow only acts when CreateChild
 * left no definition for a link element, and resolves the link from its source and target
 * children. SetElemProperties attaches the definition to the parent node and resolves escalation,
 * signal, activity, error and message references; UpdateLayout swaps a link definition for the
 * pair produced by splitting a new sequence flow. Link definitions are shared per process and
 * cleaned name through a static map that is emptied whenever the importer raises PostImport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2class;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    /// <summary>
    /// Maps a XmlNode of a EventDefinition element to a ohObject(Attribute - EventDefinition)
    /// </summary>
    internal class BPMEEventDefinition : BpmeReusableElement
    {
        /// <summary>
        /// Element name of the definition (such as "timerEventDefinition"); it picks the event type
        /// and model subtype in CreateChild and gates the link-only logic in CreateFlow and
        /// UpdateLayout.
        /// </summary>
        private readonly string _identifier;
        /// <summary>
        /// Per process, maps a cleaned link name to the one link definition shared by every link
        /// event of that name in the process; static, so it spans all instances during an import
        /// until PostImportClear empties it.
        /// </summary>
        private static readonly Dictionary<BPProcess, Dictionary<string, BPEventDefinition>> MAP_LINK;
        /// <summary>
        /// The model definition created, reused or shared for this element; stays null until
        /// CreateChild or CreateLinkInProcess assigns it, and UpdateLayout may replace it with the
        /// definition from a split pair.
        /// </summary>
        private BPEventDefinition _ohEventDefinition;

        #region Constructors

        /// <summary>
        /// Runs once per type load, so the clearing handler is registered once for all imports
        /// handled by this loaded type.
        /// </summary>
        static BPMEEventDefinition()
        {
            MAP_LINK = new Dictionary<BPProcess, Dictionary<string, BPEventDefinition>>();
            BPMNImporter.PostImport += PostImportClear;
        }

        public BPMEEventDefinition(string identifier, List<XmlProperty> lProperties) : base(lProperties)
        {
            _identifier = identifier;
        }

        #endregion

        /// <summary>
        /// Resolves the target container and event type, tries FindChild, and creates a definition
        /// only when nothing was reused; naming and node-renaming happen only on that creation
        /// path, while type correction and attaching to the event node happen for both created and
        /// reused definitions.
        /// </summary>
        internal override ELElement CreateChild(
            BPMNImportModelElementFactory bpmeFactory, 
            ELContainerAble ohContainer)
        {
            bool noName = false;
            ELContainerAble container = ohContainer;
            BPEventNode eventNode = container as BPEventNode;

            // When created under an event node, the definition is placed in the first package or
            // component among the node's transitive owners; if none exists it stays under the node
            // itself.
            if (eventNode != null)
            {
                // noName records that the element had no name, so the later SetName call gets a
                // null factory instead of bpmeFactory; the node name is borrowed only for the
                // search and link naming.
                if (string.IsNullOrEmpty(Name))
                {
                    noName = true;
                    if (!string.IsNullOrEmpty(eventNode.Name))
                    {
                        Name = eventNode.Name;
                    }
                }
                foreach (ELContainerAble ownerPackage in eventNode.GetOwnerTransitive<ELContainerAble>())
                {
                    if (ownerPackage is MEPackage || ownerPackage is CLComponent)
                    {
                        container = ownerPackage;
                        break;
                    }
                }
            }


            // An identifier not listed below keeps type None and the base definition type, and
            // falls through to the generic creation branch further down.
            var eventType = K_BP_EVENTDEFINITION_TYPE.None;
            Type typeEventDef = typeof(BPEventDefinition);


            switch (_identifier)
            {
                case "messageEventDefinition":
                    eventType = K_BP_EVENTDEFINITION_TYPE.Message;
                    break;
                case "cancelEventDefinition":
                    eventType = K_BP_EVENTDEFINITION_TYPE.Cancel;
                    break;
                case "compensateEventDefinition":
                    eventType = K_BP_EVENTDEFINITION_TYPE.Compensate;
                    break;
                case "errorEventDefinition":
                    eventType = K_BP_EVENTDEFINITION_TYPE.Error;
                    break;
                case "escalationEventDefinition":
                    eventType = K_BP_EVENTDEFINITION_TYPE.Escalation;
                    break;
                case "linkEventDefinition":
                    eventType = K_BP_EVENTDEFINITION_TYPE.Link;
                    break;
                case "signalEventDefinition":
                    eventType = K_BP_EVENTDEFINITION_TYPE.Signal;
                    break;
                case "terminateEventDefinition":
                    eventType = K_BP_EVENTDEFINITION_TYPE.Terminate;
                    break;
                case "timerEventDefinition":
                    eventType = K_BP_EVENTDEFINITION_TYPE.Timer;
                    // Timer and conditional definitions have their own subtypes, so FindChild
                    // searches for those types and creation uses their helpers.
                    typeEventDef = typeof(BPTimerEventDefinition);
                    break;
                case "conditionalEventDefinition":
                    eventType = K_BP_EVENTDEFINITION_TYPE.Conditional;
                    typeEventDef = typeof(BPConditionalEventDefinition);
                    break;
            }


            // FindChild returns null unless global-element reuse is enabled, so by default every
            // non-link definition is created new.
            _ohEventDefinition = FindChild(bpmeFactory, container, typeEventDef, eventType) as BPEventDefinition;


            if (_ohEventDefinition == null)
            {
                if (_identifier.Equals("timerEventDefinition"))
                {
                    MMCreateTemplate template = bpmeFactory.GetTemplate(
                        typeof(BPTimerEventDefinition), 0, Profilename, Stereotypename);

                    _ohEventDefinition = BPTimerEventDefinitionHelper.Create(container.Context, template, container);
                }

                else if (_identifier.Equals("conditionalEventDefinition"))
                {
                    MMCreateTemplate template = bpmeFactory.GetTemplate(
                        typeof(BPConditionalEventDefinition), 0, Profilename, Stereotypename);

                    _ohEventDefinition = BPConditionalEventDefinitionHelper.Create(ohContainer.Context, template, container);
                    AddNewElement(_ohEventDefinition);
                }

                else if (_identifier.Equals("linkEventDefinition"))
                {
                    // Link definitions are not created per element: CreateLinkInProcess reuses or
                    // creates the one shared by name in the node's process. Without an event node
                    // nothing is created here, leaving the definition null so CreateFlow can
                    // resolve the link later.
                    if (eventNode != null)
                    {
                        BPProcess bpProcess = eventNode.GetOwnerTransitive<BPProcess>().FirstOrDefault();
                        CreateLinkInProcess(bpProcess, eventNode, container, bpmeFactory);
                    }
                }
                else
                {
                    MMCreateTemplate template = bpmeFactory.GetTemplate(typeof(BPEventDefinition), (int)eventType, Profilename,
                        Stereotypename);
                    _ohEventDefinition = BPEventDefinitionHelper.Create(ohContainer.Context, template, container);
                    AddNewElement(_ohEventDefinition);
                }


                // Reached also when a link branch produced no definition, in which case SetName
                // receives null.
                SetName(_ohEventDefinition, noName ? null : bpmeFactory);

                // With RenameEventDefinition enabled, a node whose own name or parent element name
                // equals the new definition's name is cleared, so the name shows only on the
                // definition.
                if (Parent is BPMEEvent && eventNode != null && _ohEventDefinition != null)
                {
                    if (bpmeFactory.Model.RenameEventDefinition)
                    {
                        if (string.Equals(Parent.Name, _ohEventDefinition.Name)
                            || string.Equals(eventNode.Name, _ohEventDefinition.Name))
                        {
                            eventNode.Name = "";
                        }
                    }
                }

            }

            if (_ohEventDefinition != null)
            {
                // Link is skipped because a shared link definition is created with type None in
                // CreateLinkInProcess; any other reused definition gets its type corrected to the
                // one derived from the identifier.
                if (!_ohEventDefinition.EventDefinitionType.Equals(eventType))
                {
                    if (!K_BP_EVENTDEFINITION_TYPE.Link.Equals(eventType))
                    {
                        _ohEventDefinition.EventDefinitionType = eventType;
                    }
                }


                // The definition is appended to the node's existing definitions rather than
                // replacing them; with no event node a throwaway list is built and
                // SetEventDefinition is skipped by the null-conditional call.
                List<BPEventDefinition> lBPEventDefinitions = eventNode != null ? eventNode.GetEventDefinition<BPEventDefinition>() : null;
                if (lBPEventDefinitions == null)
                {
                    lBPEventDefinitions = new List<BPEventDefinition>();
                }
                lBPEventDefinitions.Add(_ohEventDefinition);

                eventNode?.SetEventDefinition(lBPEventDefinitions);
            }

            return _ohEventDefinition;
        }



        /// <summary>
        /// Returns null at once when CreateChild already produced a definition or the element is
        /// not a link. If several source or target children resolve, the last one of each kind
        /// wins, and references that do not resolve to an event node are ignored.
        /// </summary>
        internal override ELElement CreateFlow(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohParent)
        {
            if (_ohEventDefinition != null)
            {
                return null;
            }
            if (!_identifier.Equals("linkEventDefinition"))
            {
                return null;
            }

            BPEventNode sourceNode = null;
            BPEventNode targetNode = null;

            foreach (BPMESourceOrTarget sourceOrTarget in LChildren.OfType<BPMESourceOrTarget>())
            {
                if (bpmeFactory.LookupRef(sourceOrTarget.SourceOrTarget) is BPEventNode bpEventNode)
                {
                    if (sourceOrTarget.IsSource)
                    {
                        sourceNode = bpEventNode;
                    }
                    else
                    {
                        targetNode = bpEventNode;
                    }
                }
            }

            // Both ends are required; a missing one is logged as a warning and no definition is
            // made.
            if (sourceNode == null || targetNode == null)
            {
                bpmeFactory.LogWarning(null, string.Format(NlsBPMNImport.BpmnLinkWithoutSourceOrTarget, _identifier, Name ));
                return null;
            }

            BPProcess ownerSource = sourceNode.GetOwnerTransitive<BPProcess>().FirstOrDefault();
            BPProcess ownerTarget = targetNode.GetOwnerTransitive<BPProcess>().FirstOrDefault();
            // Equals(null, null) is true, so the separate null check is what rejects the case
            // where neither node lies in a process; ends in different processes are rejected with
            // a warning too.
            if (!Equals(ownerSource, ownerTarget) || ownerSource == null)
            {
                bpmeFactory.LogWarning(null, string.Format(NlsBPMNImport.BpmnLinkBetweenProcesses, _identifier, Name, ownerSource?.DisplayName, ownerTarget?.DisplayName));
                return null;
            }

            // ohParent may be null, in which case CreateLinkInProcess searches the source node's
            // owners for a package or component.
            CreateLinkInProcess(ownerSource, sourceNode, ohParent, bpmeFactory);

            if (_ohEventDefinition != null)
            {
                // The target node gets the same shared definition as its only one, so both ends of
                // the link point to a single definition.
                targetNode.SetEventDefinition(new List<BPEventDefinition> { _ohEventDefinition });
            }

            return _ohEventDefinition;
        }

        /// <summary>
        /// Runs the base handling first, then makes sure the node built for the parent element
        /// lists this definition, then resolves the type-specific reference attributes.
        /// </summary>
        internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            base.SetElemProperties(bpmeFactory);
            if (_ohEventDefinition == null)
            {
                return;
            }

            if (bpmeFactory.LookupRef(Parent.Identifier) is BPEventNode bpEventNode)
            {
                List<BPEventDefinition> list = bpEventNode.GetEventDefinition<BPEventDefinition>();

                // Nothing is added or renamed when the node already holds this definition, for
                // example after CreateChild or CreateLinkInProcess attached it.
                if (!list.Contains(_ohEventDefinition))
                {
                    list.Add(_ohEventDefinition);
                    try
                    {
                        // If setting the list throws and the node's first definition is of type
                        // Cancel, the failure becomes a warning and the import continues; in every
                        // other case the exception is rethrown.
                        bpEventNode.SetEventDefinition(list);
                    }
                    catch (Exception)
                    {
                        if (list.Any())
                        {
                            K_BP_EVENTDEFINITION_TYPE typeEvDef = list[0].EventDefinitionType;
                            if (typeEvDef.Equals(K_BP_EVENTDEFINITION_TYPE.Cancel))
                            {
                                bpmeFactory.LogWarning(
                                    bpEventNode,
                                    string.Format(NlsBPMNImport.BPMNNoCancelDefinition, bpEventNode.DisplayName));
                            }
                            else
                            {
                                throw;
                            }
                        }
                        else
                        {
                            throw;
                        }
                    }

                    // A node named exactly like its newly added definition loses its name, so the
                    // name is not shown twice.
                    if (bpEventNode.Name != null && bpEventNode.Name.Equals(_ohEventDefinition.Name))
                    {
                        bpEventNode.Name = "";
                    }
                }
                
            }

            // For each supported type the reference attribute is read; an empty attribute is
            // skipped, and a reference that does not resolve to the expected model type is logged
            // and left unset. Types without a case here get no reference.
            switch (_ohEventDefinition.EventDefinitionType)
            {
                case K_BP_EVENTDEFINITION_TYPE.Escalation:
                    string escRef = LookupAttribute("escalationRef");
                    if (!string.IsNullOrEmpty(escRef))
                    {
                        if (bpmeFactory.LookupRef(escRef) is BPEscalation escalation)
                        {
                            _ohEventDefinition.Escalation = escalation;
                        }
                        else
                        {
                            bpmeFactory.LogWarning(
                                _ohEventDefinition, 
                                string.Format(NlsBPMNImport.BPMNReferenceNotFound, escRef));
                        }
                    }
                    break;
                case K_BP_EVENTDEFINITION_TYPE.Signal:
                    string sigRef = LookupAttribute("signalRef");

                    if (!string.IsNullOrEmpty(sigRef))
                    {
                        if (bpmeFactory.LookupRef(sigRef) is BPSignal signal)
                        {
                            _ohEventDefinition.Signal = signal;
                        }
                        else
                        {
                            bpmeFactory.LogWarning(
                                _ohEventDefinition, 
                                string.Format(NlsBPMNImport.BPMNReferenceNotFound, sigRef));
                        }
                    }
                    break;
                case K_BP_EVENTDEFINITION_TYPE.Compensate:
                    string acRef = LookupAttribute("activityRef");

                    if (!string.IsNullOrEmpty(acRef))
                    {
                        if (bpmeFactory.LookupRef(acRef) is BPActivityNode activityNode)
                        {
                            _ohEventDefinition.ActivityNode = activityNode;
                        }
                        else
                        {
                            bpmeFactory.LogWarning(
                                _ohEventDefinition,
                                string.Format(NlsBPMNImport.BPMNReferenceNotFound, acRef));
                        }
                    }
                    break;

                case K_BP_EVENTDEFINITION_TYPE.Error:
                    string errorRef = LookupAttribute("errorRef");

                    if (!string.IsNullOrEmpty(errorRef))
                    {
                        if (bpmeFactory.LookupRef(errorRef) is BPError error)
                        {
                            _ohEventDefinition.ErrorRef = error;
                        }
                        else
                        {
                            bpmeFactory.LogWarning(
                                _ohEventDefinition,
                                string.Format(NlsBPMNImport.BPMNReferenceNotFound, errorRef));
                        }
                    }
                    break;

                case K_BP_EVENTDEFINITION_TYPE.Message:
                    string mesRef = LookupAttribute("messageRef");

                    if (!string.IsNullOrEmpty(mesRef))
                    {
                        if (bpmeFactory.LookupRef(mesRef) is BPMessage mes)
                        {
                            _ohEventDefinition.Message = mes;
                        }
                        else
                        {
                            bpmeFactory.LogWarning(
                                _ohEventDefinition,
                                string.Format(NlsBPMNImport.BPMNReferenceNotFound, mesRef));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies only to link definitions that still have a definition. Using the first catch and
        /// first throw event sharing it, it joins the catch event's first incoming source to the
        /// throw event's first outgoing target with a new flow, splits it into a link pair, moves
        /// names and references to the new pieces and deletes the originals.
        /// </summary>
        internal override void UpdateLayout(BPMNImportModelElementFactory bpmeFactory)
        {
            if (!_identifier.Equals("linkEventDefinition"))
            {
                return;
            }

            if (_ohEventDefinition == null)
            {
                return;
            }

            string linkName = "Link";
            // If reading the name raises SrvErrorException the method returns, leaving the
            // definition as it is.
            try
            {
                linkName = _ohEventDefinition.Name;
            }
            catch (SrvErrorException)
            {
                return;
            }
            

            List<BPEventNode> links = _ohEventDefinition.EventNode;
            BPEventNode catchEvent = links.Find(x => x.EventType.Equals(K_BP_EVENT_TYPE.Intermediate_CatchEvent));
            BPEventNode throwEvent = links.Find(x => x.EventType.Equals(K_BP_EVENT_TYPE.Intermediate_ThrowEvent));

            if (catchEvent == null || throwEvent == null)
            {
                return;
            }

            List<BPSequenceFlow> incomingSequenceFlows = catchEvent.GetIncomingSequenceFlow();
            List<BPSequenceFlow> outgoingSequenceFlows = throwEvent.GetOutgoingSequenceFlow();
            // Both the catch event's incoming and the throw event's outgoing flows must exist,
            // since they give the nodes before and after the link.
            if (!incomingSequenceFlows.Any() || !outgoingSequenceFlows.Any())
            {
                return;
            }

            BPSequenceFlow inputFlow = incomingSequenceFlows[0];
            BPSequenceFlow outputFlow = outgoingSequenceFlows[0];
            if (inputFlow == null || outputFlow == null)
            {
                return;
            }

            BPSequenceFlowNode preLink = inputFlow.SourceNode;
            BPSequenceFlowNode postLink = outputFlow.TargetNode;
            if (preLink == null || postLink == null)
            {
                return;
            }


            BPSequenceFlow newLinkSeqFlow = null;
            try
            {
                var createTemplate = bpmeFactory.GetTemplate(typeof(BPSequenceFlow), 0, null, null);
                // A failed creation is logged as an error and ends the method through the null
                // check below.
                newLinkSeqFlow = BPSequenceFlowHelper.Create(_ohEventDefinition.Context, createTemplate, preLink, postLink);
                }
            catch (SrvErrorException se)
            {
                bpmeFactory.LogError(_ohEventDefinition, se.Message);
            }

            if (newLinkSeqFlow == null)
            {
                return;
            }

            try
            {
                // A failed split is only logged; the searches below return early when no catch and
                // throw events with link definitions are found around the nodes.
                newLinkSeqFlow.SplitWithPairedLinkEvent();
            }
            catch (SrvErrorException se)
            {
                bpmeFactory.LogError(newLinkSeqFlow, se.Message);
            }

            List<BPSequenceFlow> flowsIn = postLink.GetIncomingSequenceFlow();
            List<BPSequenceFlow> flowsOut = preLink.GetOutgoingSequenceFlow();

            BPEventNode catchSecondEvent = null;
            BPSequenceFlow newCatchFlow = null;
            BPEventDefinition newEventDefinition = null;

            // Takes the first outgoing flow of preLink that reaches an intermediate catch event
            // with a link definition; that event's first link definition becomes the replacement.
            foreach (BPSequenceFlow flowOut in flowsOut)
            {
                catchSecondEvent = flowOut.TargetNode as BPEventNode;

                if (catchSecondEvent != null)
                {
                    if (catchSecondEvent.EventType.Equals(K_BP_EVENT_TYPE.Intermediate_CatchEvent))
                    {
                        List<BPLinkEventDefinition> def = catchSecondEvent.GetEventDefinition<BPLinkEventDefinition>();
                        if (def.Any())
                        {
                            newCatchFlow = flowOut;
                            newEventDefinition = def[0];
                            break;
                        }
                    }
                }
            }

            if (newCatchFlow == null)
            {
                return;
            }

            BPEventNode throwSecondEvent = null;
            BPSequenceFlow newThrowFlow = null;
            // Matching search on postLink's incoming flows for an intermediate throw event that
            // holds a link definition.
            foreach (BPSequenceFlow flowIn in flowsIn)
            {
                throwSecondEvent = flowIn.SourceNode as BPEventNode;
                if (throwSecondEvent != null)
                {
                    if (throwSecondEvent.EventType.Equals(K_BP_EVENT_TYPE.Intermediate_ThrowEvent))
                    {

                        if (throwSecondEvent.GetEventDefinition<BPLinkEventDefinition>().Any())
                        {
                            newThrowFlow = flowIn;
                            break;
                        }
                    }
                }
            }
            if (newThrowFlow == null)
            {
                return;
            }

            // From here the new pieces take over names and identities: each ReplaceRef maps the
            // XML identifier of the old element to its replacement, so later lookups of, say, the
            // old catch event's identifier resolve to catchSecondEvent.
            newEventDefinition.Name = linkName;

            if (!string.IsNullOrEmpty(Identifier))
            {
                bpmeFactory.ReplaceRef(Identifier, newEventDefinition);
            }

            catchSecondEvent.Name = catchEvent.Name;
            BPMNModelElement catchEvMEl = bpmeFactory.LookupElement(catchEvent);
            if (catchEvMEl != null)
            {
                bpmeFactory.ReplaceRef(catchEvMEl.Identifier, catchSecondEvent);
            }

            throwSecondEvent.Name = throwEvent.Name;
            BPMNModelElement throwEvMEl = bpmeFactory.LookupElement(throwEvent);
            if (throwEvMEl != null)
            {
                bpmeFactory.ReplaceRef(throwEvMEl.Identifier, throwSecondEvent);
            }

            newThrowFlow.Name = inputFlow.Name;
            BPMNModelElement inputFlowEl = bpmeFactory.LookupElement(inputFlow);
            if (inputFlowEl != null)
            {
                bpmeFactory.ReplaceRef(inputFlowEl.Identifier, newThrowFlow);
            }

            newCatchFlow.Name = outputFlow.Name;
            BPMNModelElement outputFlowEl = bpmeFactory.LookupElement(outputFlow);
            if (outputFlowEl != null)
            {
                bpmeFactory.ReplaceRef(outputFlowEl.Identifier, newCatchFlow);
            }

            // One try covers all three deletions, so after a failure the later ones are skipped
            // and a single warning is logged.
            try
            {
                bpmeFactory.Delete(_ohEventDefinition);
                bpmeFactory.Delete(catchEvent);
                bpmeFactory.Delete(throwEvent);
            }
            catch (Exception)
            {
                bpmeFactory.LogWarning(_ohEventDefinition, NlsBPMNImport.ErrCannotDelete);
            }

            // Later GetElement calls then fall back to the definition that replaced the deleted
            // one.
            _ohEventDefinition = newEventDefinition;


        }

        /// <summary>
        /// Falls back to this element's definition when the base lookup finds nothing.
        /// </summary>
        protected override ELElement GetElement(BPMNImportModelElementFactory bpmeFactory)
        {
            ELElement elemParent = base.GetElement(bpmeFactory);
            if (elemParent == null)
            {
                elemParent = _ohEventDefinition;
            }
            return elemParent;
        }

        /// <summary>
        /// Does nothing without a process, an event node or a container found from the node's
        /// package or component owners. The link name comes from this element's Name, else the
        /// node's name, else "link".
        /// </summary>
        private void CreateLinkInProcess(
            BPProcess bpProcess,
            BPEventNode bpEventNode,
            ELContainerAble ohParent,
            BPMNImportModelElementFactory bpmeFactory)
        {
            if (bpProcess == null)
            {
                return;
            }

            if (bpEventNode == null)
            {
                return;
            }

            if (ohParent == null)
            {
                foreach (var ct in bpEventNode.GetOwnerTransitive<ELContainerAble>())
                {
                    if (ct is MEPackage || ct is CLComponent)
                    {
                        ohParent = ct;
                        break;
                    }
                }
            }

            if (ohParent == null)
            {
                return;
            }

            string linkName = "link";

            if (string.IsNullOrEmpty(Name))
            {
                if (!string.IsNullOrEmpty(bpEventNode.Name))
                {
                    linkName = bpEventNode.Name;
                }
            }
            else
            {
                linkName = Name;
            }

            if (string.IsNullOrEmpty(linkName))
            {
                linkName = string.Empty;
            }

            // The replacements run in this order so a line break next to a space becomes one
            // space, e.g. "Go\r\n to" turns into "Go to" and "A \nB" into "A B"; with the trim,
            // names that differ only in line breaks share a key.
            linkName = linkName.Replace("\r\n ", " ");
            linkName = linkName.Replace(" \r\n ", " ");
            linkName = linkName.Replace(" \n", " ");
            linkName = linkName.Replace("\n ", " ");
            linkName = linkName.Replace("\r\n", " ");
            linkName = linkName.Replace("\n", " ");

            linkName = linkName.Trim();

            // The first link of a name in a process creates the definition from the Link template,
            // sets its type to None, gives it a unique name, copies the name into this element and
            // records it; later links of the same name in that process reuse the stored
            // definition.
            if (!MAP_LINK.ContainsKey(bpProcess))
            {
                MAP_LINK[bpProcess] = new Dictionary<string, BPEventDefinition>();
            }

            if (!MAP_LINK[bpProcess].ContainsKey(linkName))
            {
                MMCreateTemplate template = bpmeFactory
                    .GetTemplate(
                        typeof(BPEventDefinition),
                        (int) K_BP_EVENTDEFINITION_TYPE.Link,
                        Profilename,
                        Stereotypename);

                _ohEventDefinition = BPEventDefinitionHelper.Create(ohParent.Context, template, ohParent);
                _ohEventDefinition.EventDefinitionType = K_BP_EVENTDEFINITION_TYPE.None;
                _ohEventDefinition.SetUniqueName(linkName);
                Name = linkName;
                SetName(null, bpmeFactory);

                MAP_LINK[bpProcess][linkName] = _ohEventDefinition;
            }

            else
            {
                _ohEventDefinition = MAP_LINK[bpProcess][linkName];
            }

            if (_ohEventDefinition != null)
            {
                // The node's definitions are replaced by a one-item list holding the shared
                // definition.
                bpEventNode.SetEventDefinition(new List<BPEventDefinition> { _ohEventDefinition });
            }
        }

        /// <summary>
        /// Clearing after each import stops a later import from reusing link definitions, and
        /// holding on to processes, from an earlier one.
        /// </summary>
        private static void PostImportClear()
        {
            MAP_LINK.Clear();
        }

        /// <summary>
        /// Returns null unless reuse is enabled. Otherwise queries the context for elements of
        /// typeChild named like this element, keeps those of the given event type, and returns a
        /// single match directly; several matches are ranked by ownership distance.
        /// </summary>
        protected ELElement FindChild(
            BPMNImportModelElementFactory bpmnImportModelElementFactory,
            ELContainerAble ohContainerAble, 
            Type typeChild,
            K_BP_EVENTDEFINITION_TYPE eventType)
        {
            if (!bpmnImportModelElementFactory.Model.ReuseGlobalElements)
            {
                return null;
            }

            var argProperty = new ARG_XFindPropertyTerm(false, K_VATTR.Name, K_OPERATOR.EqualTo, true, Name);
	        var args = new ARG_XFindVOCLTerm(false, typeChild, true);
	        var ands = new List<ARG_XFindTerm> {args, argProperty};

	        var andTerm = new ARG_XFindAndTerm(false, ands);
	        List<ELElement> xfind = ELElementHelper.GetXFind(ohContainerAble.Context, null, true, false, false, andTerm);

            if (!xfind.Any())
            {
                return null;
            }
            
	        List<BPEventDefinition> lFound = xfind.OfType<BPEventDefinition>().Where(x => eventType.Equals(x.EventDefinitionType)).ToList();

            if (!lFound.Any())
            {
                return null;
            }

            if (lFound.Count() == 1)
            {
                return lFound.First();
            }

            // The container and, when it can be assigned, its transitive owners form the chain
            // that candidates are measured against; its length is the starting bound, so a
            // candidate must be strictly closer to win.
            List<ELContainerAble> ownerPackUnder = new List<ELContainerAble> { ohContainerAble };
            if (ohContainerAble is ELContAsgnAble eleContain)
            {
                ownerPackUnder.AddRange(eleContain.GetOwnerTransitive<ELContainerAble>());
            }
            int distOwnerPackUnder = ownerPackUnder.Count;
            ELContAsgnAble returnEvent = null;
            bool elemSame = false;
            foreach (ELContAsgnAble item in lFound)
            {
                if (item == null)
                {
                    continue;
                }
                var tempOwnerPack = item.GetOwnerTransitive<ELContainerAble>();
                // A candidate's distance is its index of the first owner also in the chain plus
                // that owner's index in the chain, or both chain lengths summed when none is
                // shared. Example: chain [C, P1, P2] gives bound 3; a candidate owned by [P1, P2]
                // scores 0 + 1 = 1 and wins.
                int temp = tempOwnerPack.Count + ownerPackUnder.Count;
                foreach (var packUn in tempOwnerPack)
                {
                    var index = ownerPackUnder.IndexOf(packUn);
                    if (index > -1)
                    {
                        temp = tempOwnerPack.IndexOf(packUn) + index;
                        break;
                    }
                }
                // A tie with the best distance so far marks the result as ambiguous; a later
                // strictly closer candidate clears the mark.
                if (temp == distOwnerPackUnder)
                {
                    elemSame = true;
                }
                if (temp < distOwnerPackUnder)
                {
                    distOwnerPackUnder = temp;
                    returnEvent = item;
                    elemSame = false;
                }
            }

            // Null is returned when the best distance is tied, e.g. two candidates both owned
            // directly by P1, or when no candidate beat the starting bound.
            if (!elemSame)
            {
                return returnEvent;
            }
            return null;
        }
    }
}
