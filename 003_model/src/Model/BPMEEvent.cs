/*
 * Builds one BPEventNode from a BPMN event element and fixes its event type, interrupting and
 * parallel flags, and event definitions over several passes. CreateChild creates the node from a
 * template, keeps it in Oh and sets the type chosen by the element name. PreSetElemProperties
 * attaches boundary events to their activity and retries the start and intermediate catch types.
 * SetElemProperties copies numeric attributes and can add a default event definition. For start
 * events that still reject the start type, it tries fallbacks that depend on the owning subprocess
 * or process. Every later pass returns early while Oh is null, so CreateChild must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;
using SOLNONEX.Innovator.Util.Public;
using SOLNONEX.Innovator.Util.Server;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model {
    internal class BPMEEvent : BPMNModelElement {
        /// <summary>
        /// The BPMN element name, compared with the BPMNSchema names to decide which event type and
        /// which branches apply.
        /// </summary>
        private readonly string _identifier;
        /// <summary>
        /// The node built by CreateChild; PreSetElemProperties and SetElemProperties return at once
        /// while it is null.
        /// </summary>
        public BPEventNode Oh;

        public override int SortLevel => 11;

        private void SetNode(BPEventNode node) {
            Oh = node;
        }

        public List<Tuple<string, string>> ListInput = new List<Tuple<string, string>>();
        public List<Tuple<string, string>> ListOutput = new List<Tuple<string, string>>();

        public BPMEEvent(string identifier, List<XmlProperty> lProperties) : base(lProperties) {
            _identifier = identifier;
            //Init member vars from the collection.
            LProperties = lProperties;
        }

        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer) {
            var ohTemplate =
                bpmeFactory.GetTemplate(typeof(BPEventNode), 0, Profilename,
                                    Stereotypename);
            BPEventNode node = BPEventNodeHelper.Create(ohContainer.Context, ohTemplate, ohContainer);
            SetNode(node);

            SetName(Oh, bpmeFactory);

            if (Oh == null) {
                return Oh;
            }

            // For start events, the type and isInterrupting are set inside try blocks that swallow
            // failures. A type that is rejected here is tried again in PreSetElemProperties and
            // SetElemProperties.
            if (_identifier.Equals(BPMNSchema.BPMNStartEvent.Name)) {
                try {
                    if (Oh.EventType != K_BP_EVENT_TYPE.BP_EVENT_TYPE_START) {
                        Oh.EventType = K_BP_EVENT_TYPE.BP_EVENT_TYPE_START;
                    }
                }
                catch (Exception) {
                }

                try {
                    var bIsInterrupting = false;
                    // IsInterrupting is written only when the attribute is present and differs
                    // from the node's current value.
                    if (LookupBooleanAttribute("isInterrupting", ref bIsInterrupting)) {
                        if (Oh.IsInterrupting != bIsInterrupting) {
                            Oh.IsInterrupting = bIsInterrupting;
                        }
                    }
                }
                catch (Exception) {
                }
            }
            else if (_identifier.Equals(BPMNSchema.BPMNEndEvent.Name)) {
                // End and intermediate types are set without a try, so a failure here reaches the
                // caller. Boundary events get no type here and keep the template's type.
                Oh.EventType = K_BP_EVENT_TYPE.BP_EVENT_TYPE_END;
            }
            else if (_identifier.Equals(BPMNSchema.BPMNIntermediateCatchEvent.Name)) {
                Oh.EventType = K_BP_EVENT_TYPE.BP_EVENT_TYPE_INTERMEDIATE_CATCH;
            }
            else if (_identifier.Equals(BPMNSchema.BPMNIntermediateThrowEvent.Name)) {
                Oh.EventType = K_BP_EVENT_TYPE.BP_EVENT_TYPE_INTERMEDIATE_THROW;
            }

            var parallelMultiple = false;
            // This applies to every kind of event; a rejected value is ignored.
            if (LookupBooleanAttribute("parallelMultiple", ref parallelMultiple)) {
                if (parallelMultiple != Oh.IsParallelMultiple) {
                    try {
                        Oh.IsParallelMultiple = parallelMultiple;
                    }
                    catch (Exception) {
                    }
                }
            }

            return Oh;
        }

        internal override void PreSetElemProperties(BPMNImportModelElementFactory bpmeFactory) {
            if (Oh == null) {
                return;
            }

            #region boundary event

            // The boundary branch resolves attachedToRef and takes one of three paths. An activity
            // node gets the event attached. A missing reference logs a warning naming the
            // reference text. Any other element logs a warning with the event name and the found
            // element's meta name and display name. Both warning paths return without setting any
            // flags.
            if (_identifier.Equals(BPMNSchema.BPMNBoundaryEvent.Name)) {
                /*
                 * The attachedToRef attribute identifies the Activity that the BoundaryEvent is attached to
                 */
                var attachedToRef = LookupAttribute("attachedToRef");
                ELContainerAble activity = bpmeFactory.LookupRef(attachedToRef);

                if (activity is BPActivityNode node) {
                    // The modify argument carries the BP_ACTIVITYNODE_BOUNDARYEVENT attribute with
                    // the activity node as its value, applied to a selection that holds only this
                    // event. It is sent as a single-entry list.
                    var attr = new ARG_ModifyByM2Attr {
                        Vattr = K_VATTR.BP_ACTIVITYNODE_BOUNDARYEVENT
                    };
                    attr.SeqOhVal.Add(node);
                    var argM2AttrOcl = new ARG_ModifyByM2AttrOcl {
                        SeqAttrVal = {
                            attr
                        },
                        SeqSel = {
                            Oh
                        }
                    };
                    var parameterList = new List<ARG_ModifyByM2AttrOcl> {
                        argM2AttrOcl
                    };
                    ADM2AttrModifyAbleHelper.ModifyManyByM2AttrDlg(node.Context, parameterList);

                    var template =
                        bpmeFactory.GetTemplate(typeof(BPSequenceFlow), 0, null, null);

                    var input = BPSequenceFlowHelper.Create(Oh.Context, template, node, node);
                    input.Delete();

                    var parallelMultiple = false;
                    if (LookupBooleanAttribute("parallelMultiple", ref parallelMultiple)) {
                        if (parallelMultiple != Oh.IsParallelMultiple) {
                            try {
                                Oh.IsParallelMultiple = parallelMultiple;
                            }
                            catch (Exception) {
                            }
                        }
                    }

                    try {
                        // isInterrupting takes precedence, and cancelActivity is read only when
                        // isInterrupting is absent. For example, cancelActivity="false" with no
                        // isInterrupting makes the event non-interrupting. Failures are swallowed.
                        bool bIsInterrupting = false;
                        if (LookupBooleanAttribute("isInterrupting", ref bIsInterrupting)) {
                            if (Oh.IsInterrupting != bIsInterrupting) {
                                Oh.IsInterrupting = bIsInterrupting;
                            }
                        }
                        else if (LookupBooleanAttribute("cancelActivity", ref bIsInterrupting)) {
                            if (Oh.IsInterrupting != bIsInterrupting) {
                                Oh.IsInterrupting = bIsInterrupting;
                            }
                        }
                    }
                    catch (Exception) {
                    }
                }
                else if (activity == null) {
                    bpmeFactory.LogWarning(Oh, string.Format(NlsBPMNImport.BPMNReferenceNotFound, attachedToRef));
                    return;
                }
                else {
                    bpmeFactory.LogWarning(Oh,
                                         string.Format(NlsBPMNImport.BPMNNoActivityNode, Oh.DisplayNSName,
                                                       activity.MetaName,
                                                       activity.DisplayNSName));
                    return;
                }
            }

            #endregion

            #region start event

            else if (_identifier.Equals(BPMNSchema.BPMNStartEvent.Name)) {
                // The start type is retried. If it is rejected, the catch handles one case: an
                // event-triggered subprocess owns the node and its definition type is NONE.
                try {
                    if (Oh.EventType != K_BP_EVENT_TYPE.BP_EVENT_TYPE_START) {
                        Oh.EventType = K_BP_EVENT_TYPE.BP_EVENT_TYPE_START;
                    }
                }
                catch (Exception) {
                    //Trigger Start プロセス? : 事象トリガ拡張サブプロセス用 開始イベント定義 未定義
                    try {
                        if (Oh.Owner is BPSubProcess proc
                            && proc.IsTriggeredByEvent
                            && K_BP_EVENTDEFINITION_TYPE.BP_EVENTDEFINITION_TYPE_NONE ==
                               Oh.EventDefinitionType) {
                            var modelItems = Oh.GetEventDefinition<BPEventDefinition>();
                            // With no event definition yet, a message event definition is added as
                            // a child and created under this node, and then the start type is set
                            // again. Its id is Identifier plus "_definition": Identifier
                            // "StartEvent_1" gives "StartEvent_1_definition". When definitions
                            // already exist, the first one is switched to the message type
                            // instead.
                            if (!modelItems.Any()) {
                                var tmpModelEvent =
                                    new BPMEEventDefinition("messageEventDefinition", new List<XmlProperty> {
                                        new XmlProperty("id", Namespace.BPMN.URI, Namespace.BPMN.Prefix,
                                                        Identifier + "_definition")
                                    });
                                AddChild(tmpModelEvent);
                                tmpModelEvent.CreateChild(bpmeFactory, Oh);
                                Oh.EventType = K_BP_EVENT_TYPE.BP_EVENT_TYPE_START;
                            }
                            else {
                                modelItems.First().EventDefinitionType =
                                    K_BP_EVENTDEFINITION_TYPE.BP_EVENTDEFINITION_TYPE_MESSAGE;
                                Oh.EventType = K_BP_EVENT_TYPE.BP_EVENT_TYPE_START;
                            }
                        }
                    }
                    catch (Exception) {
                    }
                }
            }

            #endregion

            #region intermediate catch event

            else if (_identifier.Equals(BPMNSchema.BPMNIntermediateCatchEvent.Name)) {
                // The intermediate catch type is set only if it is not already in place. If
                // setting it fails, the node's event definitions are cleared and the type is set
                // again. A warning then names the node and the localized type label. A failure on
                // that retry is logged as an error.
                if (!K_BP_EVENT_TYPE.BP_EVENT_TYPE_INTERMEDIATE_CATCH.Equals(Oh.EventType)) {
                    try {
                        Oh.EventType = K_BP_EVENT_TYPE.BP_EVENT_TYPE_INTERMEDIATE_CATCH;
                    }
                    catch (Exception) {
                        try {
                            Oh.SetEventDefinition(new List<BPEventDefinition>());
                            Oh.EventType = K_BP_EVENT_TYPE.BP_EVENT_TYPE_INTERMEDIATE_CATCH;
                            var typeName = ServerUtil.GetEnumName(K_ENUM.BP_EVENT_TYPE_LABEL,
                                                                  (int)
                                                                  K_BP_EVENT_TYPE.
                                                                      BP_EVENT_TYPE_INTERMEDIATE_CATCH,
                                                                  Oh.Context);
                            bpmeFactory.LogWarning(Oh, string.Format(NlsBPMNImport.BPMNNoEventDefinition,
                                                                   Oh.DisplayName, typeName));
                        }
                        catch (Exception ee) {
                            bpmeFactory.LogError(Oh, ee.Message);
                        }
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Runs the base properties first, then the node-specific attributes, an optional default
        /// event definition, parallelMultiple, and the start-event fallbacks.
        /// </summary>
        internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory) {
            base.SetElemProperties(bpmeFactory);
            if (Oh == null) {
                return;
            }

            // One variable serves all three lookups. Each property is written only when its own
            // lookup succeeds, so a value left over from an earlier lookup is never assigned.
            int val = 0;
            if (LookupIntegerAttribute("BPEventNode_ExecutionTime", ref val)) {
                Oh.ExecutionTime = val;
            }

            if (LookupIntegerAttribute("BPEventNode_FrequencyPerYear", ref val)) {
                Oh.FrequencyPerYear = val;
            }

            if (LookupIntegerAttribute("BPEventNode_CostsPerExecution", ref val)) {
                Oh.CostsPerExecution = val;
            }

            // When the model's CreateEventDefinition option is on and the node has no event
            // definition, a definition with an empty element name and id Identifier +
            // "_definition" is added as a child and created under the node.
            if (bpmeFactory.Model.CreateEventDefinition &&
                !Oh.GetEventDefinition<BPEventDefinition>().Any()) {
                var tmpModelEvent =
                    new BPMEEventDefinition("", new List<XmlProperty> {
                        new XmlProperty("id", Namespace.BPMN.URI, Namespace.BPMN.Prefix,
                                        Identifier + "_definition")
                    });
                AddChild(tmpModelEvent);
                tmpModelEvent.CreateChild(bpmeFactory, Oh);
            }

            var isParallel = false;
            // parallelMultiple is applied again; unlike in the earlier passes, a rejection here is
            // logged as a warning.
            if (LookupBooleanAttribute("parallelMultiple", ref isParallel)) {
                if (isParallel != Oh.IsParallelMultiple) {
                    try {
                        Oh.IsParallelMultiple = isParallel;
                    }
                    catch (Exception e) {
                        bpmeFactory.LogWarning(Oh, e.Message);
                    }
                }
            }

            if (_identifier.Equals(BPMNSchema.BPMNStartEvent.Name)) {
                try {
                    // If the node is not yet a start event, every child that is an event
                    // definition reference gets its properties set first, and only then is the
                    // start type set.
                    if (Oh.EventType != K_BP_EVENT_TYPE.BP_EVENT_TYPE_START &&
                        LChildren != null) {
                        foreach (var t in LChildren) {
                            if (t is BPMEEventDefinitionRef) {
                                t.SetProps(bpmeFactory);
                            }
                        }

                        Oh.EventType = K_BP_EVENT_TYPE.BP_EVENT_TYPE_START;
                    }
                }
                catch (Exception) {
                    //Trigger Start プロセス? : 事象トリガ拡張サブプロセス用 開始イベント定義 未定義
                    try {
                        // When the owner is a subprocess that is triggered by an event and the
                        // definition type is NONE, the same message-definition fallback as in
                        // PreSetElemProperties is used. For any other definition type, the
                        // warning's second part depends on whether the subprocess already has a
                        // start event node.
                        if (Oh.Owner is BPSubProcess subProc) {
                            if (subProc.IsTriggeredByEvent) {
                                if (K_BP_EVENTDEFINITION_TYPE.BP_EVENTDEFINITION_TYPE_NONE ==
                                    Oh.EventDefinitionType) {
                                    var modelItems = Oh.GetEventDefinition<BPEventDefinition>();
                                    if (!modelItems.Any()) {
                                        var tmpModelEvent =
                                            new BPMEEventDefinition(
                                                "messageEventDefinition",
                                                new List<XmlProperty> {
                                                    new XmlProperty("id", Namespace.BPMN.URI,
                                                                    Namespace.BPMN.Prefix,
                                                                    Identifier + "_definition")
                                                });
                                        AddChild(tmpModelEvent);
                                        tmpModelEvent.CreateChild(bpmeFactory, Oh);
                                        Oh.EventType = K_BP_EVENT_TYPE.BP_EVENT_TYPE_START;
                                    }
                                    else {
                                        modelItems.First().EventDefinitionType =
                                            K_BP_EVENTDEFINITION_TYPE
                                                .BP_EVENTDEFINITION_TYPE_MESSAGE;
                                        Oh.EventType = K_BP_EVENT_TYPE.BP_EVENT_TYPE_START;
                                    }
                                }
                                else {
                                    // If another start event exists, the warning adds the
                                    // subprocess name after a space. Otherwise it adds the event
                                    // definition type text built from the node's translated name.
                                    if (subProc.GetSequenceFlowElement<BPEventNode>().Any(x =>
                                        K_BP_EVENT_TYPE.BP_EVENT_TYPE_START.Equals(x.EventType))) {
                                        bpmeFactory.LogWarning(Oh,
                                                             string.Format(
                                                                 NlsBPMNImport.BPMNNoStartEvent,
                                                                 Oh.DisplayName) + " " +
                                                             string.Format(
                                                                 NlsBPMNImport.BPMNStartEvent,
                                                                 subProc.DisplayName));
                                    }
                                    else {
                                        bpmeFactory.LogWarning(Oh,
                                                             string.Format(
                                                                 NlsBPMNImport.BPMNNoStartEvent,
                                                                 Oh.DisplayName) +
                                                             string.Format(
                                                                 NlsBPMNImport
                                                                     .BPMNEventDefinitionType,
                                                                 Oh.GetTranslatedName(
                                                                     K_CW2.K_CW_Elem)));
                                    }
                                }
                            }
                            else {
                                // A subprocess that is not triggered by an event only gets the
                                // no-start-event warning.
                                bpmeFactory.LogWarning(Oh,
                                                     string.Format(NlsBPMNImport.BPMNNoStartEvent,
                                                                   Oh.DisplayName));
                            }
                        }
                        else {
                            //Trigger Start プロセス
                            if (Oh.Owner is BPProcess) {
                                // For a process owner, the existing definitions are saved,
                                // cleared, the start type is set, and the saved list is put back.
                                // A server error logs the warning, and any other exception reaches
                                // the outer catch, which logs the same warning.
                                try {
                                    var modelItems =
                                        Oh.GetEventDefinition<BPEventDefinition>();
                                    Oh.SetEventDefinition(new List<BPEventDefinition>());
                                    if (Oh.EventType != K_BP_EVENT_TYPE.BP_EVENT_TYPE_START) {
                                        Oh.EventType = K_BP_EVENT_TYPE.BP_EVENT_TYPE_START;
                                    }

                                    Oh.SetEventDefinition(modelItems);
                                }
                                catch (SrvErrorException) {
                                    bpmeFactory.LogWarning(Oh,
                                                         string.Format(
                                                             NlsBPMNImport.BPMNNoStartEvent,
                                                             Oh.DisplayName));
                                }
                            }
                            else {
                                // Any other kind of owner only gets the warning.
                                bpmeFactory.LogWarning(Oh,
                                                     string.Format(NlsBPMNImport.BPMNNoStartEvent,
                                                                   Oh.DisplayName));
                            }
                        }
                    }
                    catch (Exception) {
                        // Any exception raised inside the fallbacks ends as this same warning, so
                        // the import goes on.
                        bpmeFactory.LogWarning(Oh,
                                             string.Format(NlsBPMNImport.BPMNNoStartEvent,
                                                           Oh.DisplayName));
                    }
                }

                // isInterrupting is applied to start events whatever the fallbacks did. Server
                // errors are ignored, and other exceptions reach the caller.
                bool bIsInterrupting = false;
                if (LookupBooleanAttribute("isInterrupting", ref bIsInterrupting)) {
                    try {
                        if (Oh.IsInterrupting != bIsInterrupting) {
                            Oh.IsInterrupting = bIsInterrupting;
                        }
                    }
                    catch (SrvErrorException) {
                    }
                }
            }
        }

        /// <summary>
        /// The node has no layout step of its own here; layout is only passed on to each element in
        /// LChildren, and nothing happens when the list is null.
        /// </summary>
        internal override void UpdateLayout(BPMNImportModelElementFactory bpmeFactory) {
            if (LChildren == null) {
                return;
            }

            foreach (var modelElement in LChildren) {
                modelElement.UpdateLayout(bpmeFactory);
            }
        }
    }
}
