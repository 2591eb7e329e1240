/*
 * Builds a catalogue of qualified element names. Each BPMNSchema pairs a local name string with a
 * Namespace member, and the class holds one shared static instance per name, grouped by namespace:
 * BPMN, DI, DC, BPMNDI, INO, BPANDA and I18N. The BPMN, DI, DC and BPMNDI groups use names spelled
 * as in the BPMN 2.0 interchange vocabulary, such as "definitions", "BPMNShape", "Bounds" and
 * "waypoint". Object initializers create every instance during static initialization, when the
 * class is first touched, so callers need not call anything before reading a field. Several names
 * appear in more than one namespace, so both Name and NS are needed to tell those instances apart.
 */
namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    /// <summary>
    /// A plain two-property holder with no constructor, no equality override and no hashing
    /// override, so == and Equals compare references. A new BPMNSchema { Name = "task", NS =
    /// Namespace.BPMN } is therefore not equal to the shared BPMNTask field, even though both
    /// properties match. Code that wants value matching has to compare Name and NS itself. The
    /// static fields below are readonly only as references. Name and NS keep public setters, so a
    /// change made through any holder of a shared instance is seen by every reader of that field.
    /// </summary>
    public class BPMNSchema
    {
        /// <summary>
        /// The namespace half of the qualified name. In this class it takes only the values BPMN,
        /// DI, DC, BPMNDI, INO, BPANDA and I18N of the Namespace type. It is the only thing that
        /// separates entries that share a Name, such as the "text" entries at the end of the BPMN,
        /// INO and BPANDA groups.
        /// </summary>
        public Namespace NS { get; set; }
        /// <summary>
        /// The local name, stored with its exact letter case. Most BPMN names start lowercase
        /// ("startEvent"), while the BPMNDI and DC names start uppercase ("BPMNDiagram", "Bounds").
        /// Any ordinal string comparison against this value must match that case.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// BPMN Schema 资源类型
        /// </summary>
        internal static readonly BPMNSchema BPMNAdHocSubProcess = new BPMNSchema {Name = "adHocSubProcess", NS = Namespace.BPMN};

        /// <summary>
        /// Every field from BPMNAdHocSubProcess through BPMNUserTask uses Namespace.BPMN, including
        /// BpmnOperationRef despite its different prefix casing. The fields run in alphabetical
        /// order of their Name.
        /// </summary>
        internal static readonly BPMNSchema BPMNAssociation = new BPMNSchema
            {Name = "association", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNBoundaryEvent = new BPMNSchema
            {Name = "boundaryEvent", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNBusinessRuleTask = new BPMNSchema
            {Name = "businessRuleTask", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNCallActivity = new BPMNSchema
            {Name = "callActivity", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNCancelEventDefinition = new BPMNSchema
            {Name = "cancelEventDefinition", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNCategory = new BPMNSchema
            {Name = "category", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNCategoryValue = new BPMNSchema
            {Name = "categoryValue", NS = Namespace.BPMN};

        /// <summary>
        /// "categoryValueRef" is a separate name string from "categoryValue" above. The Ref suffix
        /// makes it a different entry, not a link to that instance.
        /// </summary>
        internal static readonly BPMNSchema BPMNCategoryValueRef = new BPMNSchema
            {Name = "categoryValueRef", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNChildLaneSet = new BPMNSchema
            {Name = "childLaneSet", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNCollaboration = new BPMNSchema
            {Name = "collaboration", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNCompensateEventDefinition = new BPMNSchema
            {Name = "compensateEventDefinition", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNComplexGateway = new BPMNSchema
            {Name = "complexGateway", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNCompletionCondition = new BPMNSchema
            {Name = "completionCondition", NS = Namespace.BPMN};

        /// <summary>
        /// "condition" and "conditionExpression" further down are distinct names. A lookup for one
        /// will not match the other.
        /// </summary>
        internal static readonly BPMNSchema BPMNCondition = new BPMNSchema {Name = "condition", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNConditionalEventDefinition = new BPMNSchema
            {Name = "conditionalEventDefinition", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNConditionExpression = new BPMNSchema
            {Name = "conditionExpression", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNDataInput = new BPMNSchema {Name = "dataInput", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNDataInputAssociation = new BPMNSchema
            {Name = "dataInputAssociation", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNDataInputRefs = new BPMNSchema
            {Name = "dataInputRefs", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNDataObject = new BPMNSchema
            {Name = "dataObject", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNDataObjectReference = new BPMNSchema
            {Name = "dataObjectReference", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNDataOutput = new BPMNSchema
            {Name = "dataOutput", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNDataOutputAssociation = new BPMNSchema
            {Name = "dataOutputAssociation", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNDataOutputRefs = new BPMNSchema
            {Name = "dataOutputRefs", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNDataState = new BPMNSchema {Name = "dataState", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNDataStore = new BPMNSchema {Name = "dataStore", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNDataStoreReference = new BPMNSchema
            {Name = "dataStoreReference", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNDefinitions = new BPMNSchema
            {Name = "definitions", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNDocumentation = new BPMNSchema
            {Name = "documentation", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNEndEvent = new BPMNSchema {Name = "endEvent", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNError = new BPMNSchema {Name = "error", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNErrorEventDefinition = new BPMNSchema
            {Name = "errorEventDefinition", NS = Namespace.BPMN};

        /// <summary>
        /// "errorRef" is its own entry, separate from BPMNError's "error". Matching one does not
        /// match the other.
        /// </summary>
        internal static readonly BPMNSchema BPMNErrorRef = new BPMNSchema {Name = "errorRef", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNEscalation = new BPMNSchema {Name = "escalation", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNEscalationEventDefinition = new BPMNSchema
            {Name = "escalationEventDefinition", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNEventBasedGateway = new BPMNSchema
            {Name = "eventBasedGateway", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNEventDefinitionRef = new BPMNSchema
            {Name = "eventDefinitionRef", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNExclusiveGateway = new BPMNSchema
            {Name = "exclusiveGateway", NS = Namespace.BPMN};

        /// <summary>
        /// BPMNExtension maps to "extension", and the DI group below has another "extension" entry
        /// under Namespace.DI. The two can only be told apart by NS.
        /// </summary>
        internal static readonly BPMNSchema BPMNExtension = new BPMNSchema
            {Name = "extension", NS = Namespace.BPMN};

        /// <summary>
        /// The field name does not match its Name. BPMNExtensions holds "extensionElements", not
        /// "extensions", so a search by the string "extensions" finds nothing here.
        /// </summary>
        internal static readonly BPMNSchema BPMNExtensions = new BPMNSchema
            {Name = "extensionElements", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNFlowNodeRef = new BPMNSchema
            {Name = "flowNodeRef", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNGlobalBusinessRuleTask = new BPMNSchema
            {Name = "globalBusinessRuleTask", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNGlobalManualTask = new BPMNSchema
            {Name = "globalManualTask", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNGlobalScriptTask = new BPMNSchema
            {Name = "globalScriptTask", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNGlobalTask = new BPMNSchema
            {Name = "globalTask", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNGlobalUserTask = new BPMNSchema
            {Name = "globalUserTask", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNGroup = new BPMNSchema {Name = "group", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNHumanPerformer = new BPMNSchema
            {Name = "humanPerformer", NS = Namespace.BPMN};

        /// <summary>
        /// "ImportContainer" is the only name in the BPMN group that starts with an uppercase
        /// letter. That case is stored exactly as written.
        /// </summary>
        internal static readonly BPMNSchema BPMNImportContainer = new BPMNSchema
            {Name = "ImportContainer", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNInclusiveGateway = new BPMNSchema
            {Name = "inclusiveGateway", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNIncoming = new BPMNSchema {Name = "incoming", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNInMessageRef = new BPMNSchema
            {Name = "inMessageRef", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNInputSet = new BPMNSchema {Name = "inputSet", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNInterface = new BPMNSchema {Name = "interface", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNInterfaceRef = new BPMNSchema
            {Name = "interfaceRef", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNIntermediateCatchEvent = new BPMNSchema
            {Name = "intermediateCatchEvent", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNIntermediateThrowEvent = new BPMNSchema
            {Name = "intermediateThrowEvent", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNIoSpecification = new BPMNSchema
            {Name = "ioSpecification", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNItemDefinition = new BPMNSchema
            {Name = "itemDefinition", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNLane = new BPMNSchema {Name = "lane", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNLaneSet = new BPMNSchema {Name = "laneSet", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNLinkEventDefinition = new BPMNSchema
            {Name = "linkEventDefinition", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNLoopCardinality = new BPMNSchema
            {Name = "loopCardinality", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNLoopCondition = new BPMNSchema
            {Name = "loopCondition", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNManualTask = new BPMNSchema
            {Name = "manualTask", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNMessage = new BPMNSchema {Name = "message", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNMessageEventDefinition = new BPMNSchema
            {Name = "messageEventDefinition", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNMessageFlow = new BPMNSchema
            {Name = "messageFlow", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNMultiInstanceLoopCharacteristics = new BPMNSchema
            {Name = "multiInstanceLoopCharacteristics", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNOperation = new BPMNSchema {Name = "operation", NS = Namespace.BPMN};

        /// <summary>
        /// The field uses the prefix Bpmn rather than BPMN, unlike its neighbours. Callers must use
        /// that exact identifier. Its Name is "operationRef" under Namespace.BPMN like the rest of
        /// the group.
        /// </summary>
        internal static readonly BPMNSchema BpmnOperationRef = new BPMNSchema
            {Name = "operationRef", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNOutgoing = new BPMNSchema {Name = "outgoing", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNOutMessageRef = new BPMNSchema
            {Name = "outMessageRef", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNOutputSet = new BPMNSchema {Name = "outputSet", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNParallelGateway = new BPMNSchema
            {Name = "parallelGateway", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNParticipant = new BPMNSchema
            {Name = "participant", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNParticipantMultiplicity = new BPMNSchema
            {Name = "participantMultiplicity", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNParticipantRef = new BPMNSchema
            {Name = "participantRef", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNPartnerEntity = new BPMNSchema
            {Name = "partnerEntity", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNPartnerRole = new BPMNSchema
            {Name = "partnerRole", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNPerformer = new BPMNSchema {Name = "performer", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNPotentialOwner = new BPMNSchema
            {Name = "potentialOwner", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNProcess = new BPMNSchema {Name = "process", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNReceiveTask = new BPMNSchema
            {Name = "receiveTask", NS = Namespace.BPMN};

        /// <summary>
        /// "resource" is the base name for BPMNResourceParameter, BPMNResourceRef and
        /// BPMNResourceRole. Those are four separate entries with four distinct strings.
        /// </summary>
        internal static readonly BPMNSchema BPMNResource = new BPMNSchema {Name = "resource", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNResourceParameter = new BPMNSchema
            {Name = "resourceParameter", NS = Namespace.BPMN};

        /// <summary>
        /// "resourceRef" also appears as INOResourceRef under Namespace.INO. A match on Name alone
        /// is ambiguous between the two.
        /// </summary>
        internal static readonly BPMNSchema BPMNResourceRef = new BPMNSchema
            {Name = "resourceRef", NS = Namespace.BPMN};

        /// <summary>
        /// "resourceRole" also appears as INOResourceRole under Namespace.INO. Only NS separates
        /// them.
        /// </summary>
        internal static readonly BPMNSchema BPMNResourceRole = new BPMNSchema
            {Name = "resourceRole", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNScript = new BPMNSchema {Name = "script", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNScriptTask = new BPMNSchema
            {Name = "scriptTask", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNSendTask = new BPMNSchema {Name = "sendTask", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNSequenceFlow = new BPMNSchema
            {Name = "sequenceFlow", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNServiceTask = new BPMNSchema
            {Name = "serviceTask", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNSignal = new BPMNSchema {Name = "signal", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNSignalEventDefinition = new BPMNSchema
            {Name = "signalEventDefinition", NS = Namespace.BPMN};

        /// <summary>
        /// "source" and "sourceRef" (next entry) are different strings. The same holds for "target"
        /// and "targetRef" further down.
        /// </summary>
        internal static readonly BPMNSchema BPMNSource = new BPMNSchema {Name = "source", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNSourceRef = new BPMNSchema {Name = "sourceRef", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNStandardLoopCharacteristics = new BPMNSchema
            {Name = "standardLoopCharacteristics", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNStartEvent = new BPMNSchema {Name = "startEvent", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNSubProcess = new BPMNSchema
            {Name = "subProcess", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNSupportedInterfaceRef = new BPMNSchema
            {Name = "supportedInterfaceRef", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNSupports = new BPMNSchema {Name = "supports", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNTarget = new BPMNSchema {Name = "target", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNTargetRef = new BPMNSchema {Name = "targetRef", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNTask = new BPMNSchema {Name = "task", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNTerminateEventDefinition = new BPMNSchema
            {Name = "terminateEventDefinition", NS = Namespace.BPMN};

        /// <summary>
        /// Three instances carry the Name "text": this one, INOText and BpandaText, under BPMN, INO
        /// and BPANDA respectively.
        /// </summary>
        internal static readonly BPMNSchema BPMNText = new BPMNSchema {Name = "text", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNTextAnnotation = new BPMNSchema
            {Name = "textAnnotation", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNTimeCycle = new BPMNSchema
            {Name = "timeCycle", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNTimeDate = new BPMNSchema
            {Name = "timeDate", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNTimeDuration = new BPMNSchema
            {Name = "timeDuration", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNTimerEventDefinition = new BPMNSchema
            {Name = "timerEventDefinition", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNTransaction = new BPMNSchema
            {Name = "transaction", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNTransformation = new BPMNSchema
            {Name = "transformation", NS = Namespace.BPMN};

        internal static readonly BPMNSchema BPMNUserTask = new BPMNSchema {Name = "userTask", NS = Namespace.BPMN};

        /// <summary>
        /// DI Schema 资源类型
        /// </summary>
        internal static readonly BPMNSchema DIExtension = new BPMNSchema {Name = "extension", NS = Namespace.DI};

        /// <summary>
        /// DIWaypoint and DIExtension use Namespace.DI. The DI-prefixed fields in the BPMNDI group
        /// below use Namespace.BPMNDI, so a field's prefix does not tell its namespace.
        /// </summary>
        internal static readonly BPMNSchema DIWaypoint = new BPMNSchema {Name = "waypoint", NS = Namespace.DI};

        /// <summary>
        /// DC Schema 资源类型
        /// </summary>
        internal static readonly BPMNSchema DCBounds = new BPMNSchema {Name = "Bounds", NS = Namespace.DC};

        /// <summary>
        /// BPMNDI Schema 资源类型
        /// </summary>
        internal static readonly BPMNSchema DIDiagram = new BPMNSchema {Name = "BPMNDiagram", NS = Namespace.BPMNDI};

        /// <summary>
        /// Like DIDiagram, the BPMNDI names keep a capitalized BPMN prefix in the string itself,
        /// "BPMNEdge" here. The field name drops it.
        /// </summary>
        internal static readonly BPMNSchema DIEdge = new BPMNSchema {Name = "BPMNEdge", NS = Namespace.BPMNDI};

        /// <summary>
        /// "BPMNPlane" under Namespace.BPMNDI.
        /// </summary>
        internal static readonly BPMNSchema DIPlane = new BPMNSchema {Name = "BPMNPlane", NS = Namespace.BPMNDI};

        /// <summary>
        /// "BPMNLabel" differs from INOLabel's "label" in both case and namespace.
        /// </summary>
        internal static readonly BPMNSchema DILabel = new BPMNSchema {Name = "BPMNLabel", NS = Namespace.BPMNDI};

        /// <summary>
        /// "BPMNShape" under Namespace.BPMNDI, stored with the same capitalized prefix as the rest
        /// of this group.
        /// </summary>
        internal static readonly BPMNSchema DIShape = new BPMNSchema {Name = "BPMNShape", NS = Namespace.BPMNDI};

        /// <summary>
        /// INO Schema 资源类型
        /// </summary>
        internal static readonly BPMNSchema INOReference = new BPMNSchema {Name = "reference", NS = Namespace.INO};

        /// <summary>
        /// Same Name as BPMNResourceRole, but under Namespace.INO.
        /// </summary>
        internal static readonly BPMNSchema INOResourceRole = new BPMNSchema {Name = "resourceRole", NS = Namespace.INO};

        /// <summary>
        /// Same Name as BPMNResourceRef, but under Namespace.INO.
        /// </summary>
        internal static readonly BPMNSchema INOResourceRef = new BPMNSchema {Name = "resourceRef", NS = Namespace.INO};

        /// <summary>
        /// Second of the three "text" entries, this one under Namespace.INO.
        /// </summary>
        internal static readonly BPMNSchema INOText = new BPMNSchema {Name = "text", NS = Namespace.INO};

        /// <summary>
        /// "node" occurs only in the INO group.
        /// </summary>
        internal static readonly BPMNSchema INONode = new BPMNSchema {Name = "node", NS = Namespace.INO};

        /// <summary>
        /// "stereotypename", "profilename" and "typename" are stored all lowercase, with no
        /// camel-case break. An exact match must use that spelling.
        /// </summary>
        internal static readonly BPMNSchema INOStereotypename = new BPMNSchema
            {Name = "stereotypename", NS = Namespace.INO};

        /// <summary>
        /// Lowercase throughout, like INOStereotypename above.
        /// </summary>
        internal static readonly BPMNSchema INOProfilename = new BPMNSchema {Name = "profilename", NS = Namespace.INO};

        /// <summary>
        /// Lowercase throughout, like INOStereotypename above.
        /// </summary>
        internal static readonly BPMNSchema INOTypename = new BPMNSchema {Name = "typename", NS = Namespace.INO};

        /// <summary>
        /// "stereotype" is a separate entry from "stereotypename" above. Neither string is a match
        /// for the other.
        /// </summary>
        internal static readonly BPMNSchema INOStereotype = new BPMNSchema {Name = "stereotype", NS = Namespace.INO};

        /// <summary>
        /// "label" is lowercase under Namespace.INO, which sets it apart from the BPMNDI
        /// "BPMNLabel".
        /// </summary>
        internal static readonly BPMNSchema INOLabel = new BPMNSchema {Name = "label", NS = Namespace.INO};

        /// <summary>
        /// "property" also appears as BpandaProperty under Namespace.BPANDA. Only NS separates
        /// them.
        /// </summary>
        internal static readonly BPMNSchema INOProperty = new BPMNSchema {Name = "property", NS = Namespace.INO};

        /// <summary>
        /// BPANDA Resource Schema Name
        /// </summary>
        internal static readonly BPMNSchema BpandaProperty = new BPMNSchema
            {Name = "property", NS = Namespace.BPANDA};

        /// <summary>
        /// Third "text" entry, under Namespace.BPANDA.
        /// </summary>
        internal static readonly BPMNSchema BpandaText = new BPMNSchema
            {Name = "text", NS = Namespace.BPANDA};

        /// <summary>
        /// The next five BPANDA names, ending in "Translation" or "localization", are each a
        /// separate entry. They sit alongside the single I18N "translation" entry that closes the
        /// class.
        /// </summary>
        internal static readonly BPMNSchema BpandaExtensionPropertyTranslation = new BPMNSchema
            {Name = "extensionPropertyTranslation", NS = Namespace.BPANDA};

        /// <summary>
        /// "extensionTextTranslation" and "extensionPropertyTranslation" differ only in their
        /// middle word.
        /// </summary>
        internal static readonly BPMNSchema BpandaExtensionTextTranslation = new BPMNSchema
            {Name = "extensionTextTranslation", NS = Namespace.BPANDA};

        /// <summary>
        /// "localization" under Namespace.BPANDA.
        /// </summary>
        internal static readonly BPMNSchema BpandaLocalization = new BPMNSchema
            {Name = "localization", NS = Namespace.BPANDA};

        /// <summary>
        /// "elementTranslation" and "attributeTranslation" (next) are distinct BPANDA names.
        /// </summary>
        internal static readonly BPMNSchema BpandaElementTranslation = new BPMNSchema
            {Name = "elementTranslation", NS = Namespace.BPANDA};

        /// <summary>
        /// Last BPANDA entry. The I18N "translation" that follows has a different string and a
        /// different namespace.
        /// </summary>
        internal static readonly BPMNSchema BpandaAttributeTranslation = new BPMNSchema
            {Name = "attributeTranslation", NS = Namespace.BPANDA};

        /// <summary>
        /// I18N Schema 翻译资源类型
        /// </summary>
        internal static readonly BPMNSchema I18NTranslation = new BPMNSchema
            {Name = "translation", NS = Namespace.I18N};
    }
}
