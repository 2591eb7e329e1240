/*
 * Builds a BPSequenceFlow between two already imported nodes, or logs a warning for connections
 * the model rejects. CreateFlow resolves sourceRef and targetRef through the factory. It turns
 * away flows at lanes, across subprocess or process boundaries, at event-triggered subprocesses
 * and out of end events, returning the cached _ohElem in those cases. Otherwise it creates, names
 * and configures the flow. SetElemProperties runs on the stored _ohElem afterwards, so it changes
 * nothing if no flow was created.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2dm;
using SOLNONEX.Innovator.Nls;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

// ReSharper disable once CheckNamespace
namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    class BPMESequenceFlow : BPMNModelElement
    {
        /// <summary>
        /// Flow created by CreateFlow and read by SetElemProperties and UseNameAsCondition; it
        /// stays null when creation was skipped.
        /// </summary>
        private BPSequenceFlow _ohElem;

        public BPMESequenceFlow(List<XmlProperty> lProperties)
            : base(lProperties)
        {
            LProperties = lProperties;
        }

        /// <summary>
        /// The flow is built in CreateFlow instead, which looks up both end nodes by reference.
        /// </summary>
        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            //there is no child member!
            return null;
        }

        internal override ELElement CreateFlow(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // The source is typed as a container because BPSequenceFlowHelper.Create takes it as
            // the owning container; either lookup yields null when the id was not registered.
            ELContainerAble sourceReference = bpmeFactory.LookupRef(LookupAttribute("sourceRef"));
            ELElement targetReference = bpmeFactory.LookupRef(LookupAttribute("targetRef"));
            var template = bpmeFactory.GetTemplate(typeof(BPSequenceFlow), 0, Profilename, Stereotypename);
            
            if (sourceReference != null && targetReference != null)
            {
                if ((sourceReference is BPLane) || (targetReference is BPLane))
                {
                    //for conditional sequence between pools, at the moment no handling taken
                    return null;
                }
                // Both ends are split into their top-level process and their direct container; an
                // end that is not a BPFlowElement leaves both null.
                BPProcess sourceProcess = null;
                BPSubProcess sourceSubProcess = null;
                var ohFlowElement = sourceReference as BPFlowElement;
                if (ohFlowElement != null)
                {
                    sourceProcess = ohFlowElement.TopFlowElementContainer as BPProcess;
                    sourceSubProcess = ohFlowElement.FlowElementContainer as BPSubProcess;
                }
                BPProcess targetProcess = null;
                BPSubProcess targetSubProcess = null;
                var targetFlowEle = targetReference as BPFlowElement;
                if (targetFlowEle != null)
                {
                    targetProcess = targetFlowEle.TopFlowElementContainer as BPProcess;
                    targetSubProcess = targetFlowEle.FlowElementContainer as BPSubProcess;
                }
                // Crossing a subprocess border is refused: both ends must share the same direct
                // subprocess. For example, a source inside subprocess S and a target at process
                // level compare S with null, so a warning is logged.
                if (sourceSubProcess != null || targetSubProcess != null)
                {
                    if (!Equals(sourceSubProcess, targetSubProcess))
                    {
                        bpmeFactory.LogWarning(sourceReference as ADClientAble, string.Format(NlsBPMNImport.BPMNSequenceBetweenSubProcess, sourceReference.MetaName, ((ELElement) sourceReference).DisplayNSName, targetReference.MetaName, ((ELElement) targetReference).DisplayNSName));
                        return _ohElem;
                    }
                }
                // Ends under different top-level processes are refused; a source with no process
                // skips this check.
                if (sourceProcess != null && !sourceProcess.Equals(targetProcess))
                {
                    bpmeFactory.LogWarning(sourceReference as ADClientAble, string.Format(NlsBPMNImport.BPMNSequenceBetweenProcess, ((ELElement) sourceReference).DisplayNSName, ((ELElement) targetReference).DisplayNSName));
                    return _ohElem;
                }
                // A subprocess triggered by an event may take neither an incoming nor an outgoing
                // sequence flow, so either end being one ends here.
                var ohSourceRef = sourceReference as BPSubProcess;
                if (ohSourceRef != null && ohSourceRef.IsTriggeredByEvent)
                {
                    bpmeFactory.LogWarning(ohSourceRef, string.Format(NlsBPMNImport.BPMNSequenceAtTriggeredSubProcess, ((ELElement) ohSourceRef).DisplayNSName));
                    return _ohElem;
                }
                var ohTargetRef = targetReference as BPSubProcess;
                if (ohTargetRef != null && ohTargetRef.IsTriggeredByEvent)
                {
                    // The warning is attached to the source element, although the target is the
                    // subprocess named in the message.
                    bpmeFactory.LogWarning(sourceReference as ADClientAble, string.Format(NlsBPMNImport.BPMNSequenceAtTriggeredSubProcess, ((ELElement) ohTargetRef).DisplayNSName));
                    return _ohElem;
                }

                // An end event cannot have outgoing flows, so a flow starting at one is not
                // created.
                var ohEvent = sourceReference as BPEventNode;
                if (ohEvent != null && K_BP_EVENT_TYPE.end.Equals(ohEvent.EventType))
                {
                    bpmeFactory.LogWarning(ohEvent, string.Format(NlsBPMNImport.BPMNEndEventOutgoing, ((ELElement) ohEvent).DisplayNSName));
                    return _ohElem;
                }
                _ohElem = BPSequenceFlowHelper.Create(sourceReference.Context, template, (ELContainerAble) sourceReference, targetReference);
                SetName(_ohElem, bpmeFactory);
                // The new flow starts as non-default, which UseNameAsCondition relies on later.
                _ohElem.IsDefault = false;
                bool containerIsImmediate = false;
                // An explicit isImmediate attribute wins; otherwise the value follows from the
                // process type that owns the flow's ends.
                if (LookupBooleanAttribute("isImmediate", ref containerIsImmediate))
                {
                    _ohElem.IsImmediate = containerIsImmediate;
                }
                else
                {
                    //calulate in interplay with suppplied stereotype
                    ELContAsgnAble ohTransitiveOwnerBase = null;
                    // When both ends can be assigned to containers, the target overrides the
                    // source, so the target's owners decide.
                    if (sourceReference is ELContAsgnAble)
                    {
                        ohTransitiveOwnerBase = sourceReference as ELContAsgnAble;
                    }
                    if (targetReference is ELContAsgnAble)
                    {
                        ohTransitiveOwnerBase = targetReference as ELContAsgnAble;
                    }
                    if (ohTransitiveOwnerBase != null)
                    {
                        List<BPProcess> ohTransitiveOwner = ohTransitiveOwnerBase.GetOwnerTransitive<BPProcess>();
                        // Only the first owner found is used. Process types other than the three
                        // tested leave IsImmediate unchanged.
                        if (ohTransitiveOwner.Count > 0)
                        {
                            BPProcess ohProcessOfSequenceFlow = ohTransitiveOwner[0];
                            if (ohProcessOfSequenceFlow.ProcessType == K_BP_PROCESS_TYPE.bp_pool || ohProcessOfSequenceFlow.ProcessType == K_BP_PROCESS_TYPE.bp_public)
                            {
                                //not applicable for Process and Collaboration
                                _ohElem.IsImmediate = false;
                            }
                            else if (ohProcessOfSequenceFlow.ProcessType == K_BP_PROCESS_TYPE.bp_orchestration)
                            {
                                //applicable for Orchestration
                                _ohElem.IsImmediate = true;
                            }
                        }
                    }
                }
            }
            else if (sourceReference == null)
            {
                // A missing source is reported only if the parent element was itself imported;
                // otherwise the flow is dropped silently.
                if (bpmeFactory.LookupRef(Parent.Identifier) != null)
                {
                    bpmeFactory.LogWarning(ohContainer as ADClientAble, string.Format(NlsBPMNImport.BPMNSequenceFromNowhere, LookupAttribute("sourceRef")));
                }
            }
            else
            {
                // Reached when the source exists but the target does not.
                bpmeFactory.LogWarning(ohContainer as ADClientAble, string.Format(NlsBPMNImport.BPMNSequenceToNowhere, LookupAttribute("targetRef")));
            }

            // A decision referenced by the BPMN element is linked as the flow's used decision,
            // which SetElemProperties needs before it stores a decision output value.
            if (_ohElem != null && Reference != null)
            {
                var ohdmDecision = Reference as DRDecision;
                if (ohdmDecision != null && _ohElem != null)
                {
                    ((DRDecisionOutputAble) _ohElem).UsedDecision = ohdmDecision;
                }
            }
            return _ohElem;
        }

        internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            base.SetElemProperties(bpmeFactory);

            // A qualifying flow takes its name as its condition only when the choice is real. For
            // example, a gateway with outgoing flows "yes" and "no" gets those two conditions,
            // while a task with a single outgoing flow gets none.
            if (bpmeFactory.Model.UseFlowNameAsCondition && UseNameAsCondition())
            {
                bool setCondition = false;
                // _ohElem is not null here, because UseNameAsCondition returns false for a missing
                // flow.
                if (_ohElem.SourceNode.GetOutgoingSequenceFlow().Count > 1)
                {
                    setCondition = true;
                }
                var ohGateway = _ohElem.SourceNode as BPGateway;
                // A split_join gateway gets conditions even when it has a single outgoing flow.
                if (ohGateway != null && K_BP_GATEWAY_DIRECTION.split_join.Equals(ohGateway.GatewayDirection))
                {
                    setCondition = true;
                }
                if (setCondition)
                {
                    _ohElem.ConditionExpression = _ohElem.Name;
                }
            }
            else if (_ohElem != null && !string.IsNullOrEmpty(LookupAttribute("useNameAsCondition")))
            {
                // Reached when the model option is off or the flow does not qualify; any non-empty
                // useNameAsCondition attribute still copies the name.
                _ohElem.ConditionExpression = _ohElem.Name;
            }

            if (_ohElem != null)
            {
                // The probability is copied as text, unchecked.
                string propVal = LookupAttribute("BPSequenceFlow_Probability");
                _ohElem.Probability = propVal;
                propVal = LookupAttribute("BPSequenceFlow_ConditionExpression");
                // The decision output value is stored only when CreateFlow linked a decision.
                if (!string.IsNullOrEmpty(propVal) && ((DRDecisionOutputAble) _ohElem).UsedDecision != null)
                {
                    ((DRDecisionOutputAble) _ohElem).DecisionOutputValue = propVal;
                }
            }
        }

        /// <summary>
        /// A flow qualifies only if it exists, starts at a gateway or an activity, is not the
        /// default flow and has no condition of either kind yet.
        /// </summary>
        private bool UseNameAsCondition()
        {
            if (_ohElem == null)
            {
                return false;
            }
            if (!(_ohElem.SourceNode is BPGateway) && !(_ohElem.SourceNode is BPActivityNode))
            {
                return false;
            }
            if (_ohElem.IsDefault || !string.IsNullOrEmpty(_ohElem.ConditionExpression) || _ohElem.ConditionalExpression != null)
            {
                return false;
            }
            return true;
        }
    }
}
