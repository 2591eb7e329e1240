/*
 * Turns parsed BPMN XML elements into an intermediate model and links that model to the repository
 * model it is imported into. BuildModelElement is called once per XML element with its tag,
 * namespace URI and attributes. It either creates a BPMNModelElement or folds the data into the
 * parent, then hands the result to the extension handler, registers it by identifier and attaches
 * it to its parent. Two identifier dictionaries map BPMN ids to intermediate elements and to
 * created repository elements; the lookup, reference and delete methods keep them in step, and
 * Init resets them. The remaining methods read and write stored import configurations, derive the
 * importable element types with their create templates, pick a template per type, and write text
 * values onto created elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml.Serialization;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2br;
using SOLNONEX.Innovator.API.icw2bs;
using SOLNONEX.Innovator.API.icw2bsdia;
using SOLNONEX.Innovator.API.icw2class;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2elemattr;
using SOLNONEX.Innovator.API.icw2gc;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.impl;
using SOLNONEX.Innovator.API.srv.excellence;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.Plugins.BPMNImport.Config;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNImport.Logging;
using SOLNONEX.Innovator.Plugins.BPMNImport.Public;
using SOLNONEX.Innovator.Plugins.BPMNImport.Utilities;
using SOLNONEX.Innovator.Util;
using SOLNONEX.Innovator.Util.Document;
using SOLNONEX.Innovator.Util.Extensions;
using SOLNONEX.Innovator.Util.Public;
using SOLNONEX.Innovator.Util.Server;
using BPProcess = SOLNONEX.Innovator.API.icw2bp.BPProcess;
using Task = SOLNONEX.Innovator.API.icw2bp.BPTaskNode;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    /// <summary>
    /// One instance serves one model. Its identifier maps, configuration caches and logger live as
    /// long as the instance, and Init clears the import state before a new run.
    /// </summary>
    public class BPMNImportModelElementFactory
    {
        public ExcellenceModel ExcellenceModel { get; }
        public ADModel AdModel { get; }
        public ELContainerAble Root { get; set; }
        /// <summary>
        /// Optional import configuration. The constructor leaves it unset when given null.
        /// </summary>
        public Configuration Model { get; set; }
        /// <summary>
        /// Read only by HasEditApplConfMode, to report whether the login may edit application
        /// configurations.
        /// </summary>
        private readonly ModelLogin _login;
        private IInoApiLogger _logger;
        private readonly ExtensionHandler _extensionHandler;
        private readonly ExtCommand _cmd;

        /// <summary>
        /// Created on first read as an InoLogger when none was assigned. Both the lazy path and the
        /// setter pass the logger on to the extension handler, so extensions log to the same logger
        /// as this factory.
        /// </summary>
        public IInoApiLogger Logger
        {
            get
            {
                if (_logger != null)
                    return _logger;
                _logger = new InoLogger();
                _extensionHandler.Logger = _logger;
                return _logger;
            }
            set
            {
                _logger = value;
                _extensionHandler.Logger = _logger;
            }
        }

        /// <summary>
        /// Write-only. It replaces the handler's extension list and then calls SetConfiguration on
        /// each extension with the handler. This works because the constructor creates the handler
        /// before any caller can reach this setter.
        /// </summary>
        public List<IBpmnExtension> Extensions
        {
            set
            {
                _extensionHandler.Extensions = value;
                _extensionHandler.Extensions.ForEach(x => x.SetConfiguration(_extensionHandler));
            }
        }

        /// <summary>
        /// Maps a BPMN identifier to the repository element created for it. AddRef fills it,
        /// ReplaceRef overwrites entries, Delete prunes it, and Init swaps in a fresh dictionary.
        /// </summary>
        private Dictionary<string, ELElement> _dictId2Elem = new Dictionary<string, ELElement>();
        /// <summary>
        /// Maps a BPMN identifier to the intermediate element built by BuildModelElement. Entries
        /// are added only through SetLookup, which refuses to overwrite an entry unless forced or
        /// unless the existing entry is a BpmnExtension.
        /// </summary>
        private Dictionary<string, BPMNModelElement> _dictId2BpmnElem = new Dictionary<string, BPMNModelElement>();
        /// <summary>
        /// Language cache keyed by the first two characters of a locale code. GetLanguage fills it
        /// once, and Init does not clear it.
        /// </summary>
        private readonly Dictionary<string, ADTranslationAble> _dictModelNameLanguage = new Dictionary<string, ADTranslationAble>();
        /// <summary>
        /// Translates an attribute name from the import into a repository attribute key. Only
        /// "name" is known; GetAttribute returns 0 for anything else.
        /// </summary>
        private readonly Dictionary<string, K_VATTR> _dictAttribute = new Dictionary<string, K_VATTR>
        {
            {"name", K_VATTR.VATTR_VN}
        };

        /// <summary>
        /// The configuration list returned by the last GetConfigurations call. It is kept so that
        /// callers get the same Configuration instances back while the stored configurations stay
        /// equivalent.
        /// </summary>
        private readonly List<Configuration> _listConfiguration = new List<Configuration>();
        /// <summary>
        /// Cached result of GetBpmnTypes. Init clears it, which forces the next call to rebuild it
        /// from the model.
        /// </summary>
        private readonly List<ConfigurationBpmnType> _listConfigurationBpmnType = new List<ConfigurationBpmnType>();

        /// <summary>
        /// Stores the model root as AdModel and creates the extension handler first, because the
        /// Logger and Extensions setters write into that handler. A null configuration leaves Model
        /// unset and skips the back-link. Otherwise the configuration's Factory is pointed at this
        /// instance only if it had none yet.
        /// </summary>
        public BPMNImportModelElementFactory(ExcellenceModel exModel, ExtCommand cmd, Configuration model, ModelLogin login)
        {
            _cmd = cmd;
            ExcellenceModel = exModel;
            AdModel = exModel.ModelRoot;
            _login = login;
            _extensionHandler = new ExtensionHandler(this);

            if (model == null)
                return;
            Model = model;
            if (Model.Factory == null)
            {
                Model.Factory = this;
            }
        }

        /// <summary>
        /// Called once per XML element. Tags are matched only within their namespace URI, so a
        /// local name from another namespace is never confused with a BPMN one. A match does one of
        /// three things: creates a new element, returns the parent unchanged (definitions,
        /// documentation, ioSpecification), or only updates the parent (bounds, waypoints, vendor
        /// values) and leaves the local result null. After that the extension handler gets its
        /// turn, and any resulting element is registered by identifier and added to the parent's
        /// children.
        /// </summary>
        internal BPMNModelElement BuildModelElement(string elementTag, string nsUri, string nsPrefix, object parent,
            List<XmlProperty> lProperties)
        {
            BPMNModelElement me = null;
            if (nsUri.Equals(Namespace.BPMN.URI))
            {
                // definitions has no element of its own. Its attributes are copied onto the
                // parent, which is returned at once. That skips extension handling, registration
                // and AddChild, so the parent is never added to its own children.
                if (elementTag.Equals(BPMNSchema.BPMNDefinitions.Name))
                {
                    me = parent as BPMNModelElement;
                    me?.SetProperty(lProperties);
                    return me;
                }

                // Only the container constructor also receives the parent object besides the
                // properties.
                if (elementTag.Equals(BPMNSchema.BPMNImportContainer.Name))
                {
                    me = new BPMEContainer(parent, lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNProcess.Name))
                {
                    me = new BPMEProcess(lProperties);
                }

                // documentation maps to no element. The parent is handed back untouched, without
                // being registered or added to its own children.
                if (elementTag.Equals(BPMNSchema.BPMNDocumentation.Name))
                {
                    return parent as BPMNModelElement;
                }

                if (elementTag.Equals(BPMNSchema.BPMNLaneSet.Name))
                {
                    me = new BPMELaneSet(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNChildLaneSet.Name))
                {
                    me = new BPMEChildLaneSet(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNLane.Name))
                {
                    me = new BPMELane(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNFlowNodeRef.Name))
                {
                    me = new BPMEFlowNodeRef(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNCollaboration.Name))
                {
                    me = new BPMECollaboration(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNParticipant.Name))
                {
                    me = new BPMEParticipant(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNParticipantMultiplicity.Name))
                {
                    me = new BPMEParticipantMultiplicity(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNEscalation.Name))
                {
                    me = new BPMEEscalation(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNError.Name))
                {
                    me = new BPMEError(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNMessage.Name))
                {
                    me = new BPMEMessage(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNSignal.Name))
                {
                    me = new BPMESignal(lProperties);
                }

                // Nine task tags, call activity included, are built as the same class; only the
                // tag argument passed to the constructor differs between them.
                if (elementTag.Equals(BPMNSchema.BPMNCallActivity.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNBusinessRuleTask.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNManualTask.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNScriptTask.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNServiceTask.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNSendTask.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNTask.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNReceiveTask.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNUserTask.Name))
                {
                    me = new BPMETask(elementTag, lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNGlobalScriptTask.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNGlobalBusinessRuleTask.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNGlobalUserTask.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNGlobalTask.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNGlobalManualTask.Name))
                {
                    me = new BPMEGlobalTask(elementTag, lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNSubProcess.Name) || elementTag.Equals(BPMNSchema.BPMNTransaction.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNAdHocSubProcess.Name))
                {
                    me = new BPMESubProcess(elementTag, lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNMultiInstanceLoopCharacteristics.Name))
                {
                    me = new BPMEMultiInstanceLoopCharacteristics(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNStandardLoopCharacteristics.Name))
                {
                    me = new BPMEStandardLoopCharacteristics(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNCompletionCondition.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNLoopCardinality.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNLoopCondition.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNTransformation.Name))
                {
                    me = new BPMEExpression(elementTag, lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNSequenceFlow.Name))
                {
                    me = new BPMESequenceFlow(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNMessageFlow.Name))
                {
                    me = new BPMEMessageFlow(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNAssociation.Name))
                {
                    me = new BPMEAssociation(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNSupports.Name))
                {
                    me = new BPMESupports(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNConditionExpression.Name))
                {
                    me = new BPMEConditionExpression(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNScript.Name))
                {
                    me = new BPMEScript(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNBoundaryEvent.Name) || elementTag.Equals(BPMNSchema.BPMNStartEvent.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNEndEvent.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNIntermediateCatchEvent.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNIntermediateThrowEvent.Name))
                {
                    me = new BPMEEvent(elementTag, lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNCancelEventDefinition.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNCompensateEventDefinition.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNConditionalEventDefinition.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNErrorEventDefinition.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNEscalationEventDefinition.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNLinkEventDefinition.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNMessageEventDefinition.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNSignalEventDefinition.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNTerminateEventDefinition.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNTimerEventDefinition.Name))
                {
                    me = new BPMEEventDefinition(elementTag, lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNEventDefinitionRef.Name))
                {
                    me = new BPMEEventDefinitionRef(lProperties);
                }

                // source and target share one class; the extra true argument is all that marks the
                // source variant. sourceRef and targetRef below follow the same pattern.
                if (elementTag.Equals(BPMNSchema.BPMNSource.Name))
                {
                    me = new BPMESourceOrTarget(lProperties, true);
                }

                if (elementTag.Equals(BPMNSchema.BPMNTarget.Name))
                {
                    me = new BPMESourceOrTarget(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNTimeDate.Name) || elementTag.Equals(BPMNSchema.BPMNTimeDuration.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNTimeCycle.Name))
                {
                    me = new BPMETimeSpec(elementTag, lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNComplexGateway.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNEventBasedGateway.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNExclusiveGateway.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNInclusiveGateway.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNParallelGateway.Name))
                {
                    me = new BPMEGateway(elementTag, lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNDataStore.Name))
                {
                    me = new BPMEDataStore(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNDataObject.Name))
                {
                    me = new BPMEDataObject(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNDataObjectReference.Name))
                {
                    me = new BPMEDataObjectReference(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNDataStoreReference.Name))
                {
                    me = new BPMEDataStoreReference(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNDataInputAssociation.Name) ||
                    elementTag.Equals(BPMNSchema.BPMNDataOutputAssociation.Name))
                {
                    me = new BPMEDataAssociation(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNDataState.Name))
                {
                    me = new BPMEDataState(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.BPMNSourceRef.Name))
                {
                    me = new BPMESourceOrTargetRef(lProperties, true);
                }

                if (elementTag.Equals(BPMNSchema.BPMNTargetRef.Name))
                {
                    me = new BPMESourceOrTargetRef(lProperties);
                }

                // ioSpecification creates nothing and returns the parent unchanged, skipping the
                // handler, registration and AddChild steps below.
                if (elementTag.Equals(BPMNSchema.BPMNIoSpecification.Name))
                {
                    return parent as BPMNModelElement;
                }

                if (elementTag.Equals(BPMNSchema.BPMNDataInput.Name) || elementTag.Equals(BPMNSchema.BPMNDataOutput.Name))
                {
                    me = new BPMEDataInputOutput(elementTag, lProperties);
                }

                // From here the tests form one else-if chain, so at most one of the following
                // branches runs. The tests above are independent ifs, and each of them can still
                // reassign me.
                if (elementTag.Equals(BPMNSchema.BPMNInterface.Name))
                {
                    me = new BPMEInterface(lProperties);
                }
                else if (elementTag.Equals(BPMNSchema.BPMNInterfaceRef.Name))
                {
                    me = new BPMEInterfaceRef(lProperties);
                }

                else if (elementTag.Equals(BPMNSchema.BPMNSupportedInterfaceRef.Name))
                {
                    me = new BPMESupportedInterfaceRef(lProperties);
                }
                else if (elementTag.Equals(BPMNSchema.BPMNOperation.Name))
                {
                    me = new BPMEOperation(lProperties);
                }

                else if (elementTag.Equals(BPMNSchema.BpmnOperationRef.Name))
                {
                    me = new BpmeOperationRef(lProperties);
                }
                else if (elementTag.Equals(BPMNSchema.BPMNInMessageRef.Name) ||
                         elementTag.Equals(BPMNSchema.BPMNOutMessageRef.Name) ||
                         elementTag.Equals(BPMNSchema.BPMNErrorRef.Name))
                {
                    me = new BPMEInOutMessageRef(elementTag, lProperties);
                }

                else if (elementTag.Equals(BPMNSchema.BPMNItemDefinition.Name))
                {
                    me = new BPMEItemDefinition(lProperties);
                }

                else if (elementTag.Equals(BPMNSchema.BPMNResource.Name))
                {
                    me = new BPMEResource(lProperties);
                }

                else if (elementTag.Equals(BPMNSchema.BPMNResourceParameter.Name))
                {
                    me = new BPMEResourceParameter(lProperties);
                }

                else if (elementTag.Equals(BPMNSchema.BPMNResourceRole.Name))
                {
                    me = new BpmeResourceRole(lProperties);
                }

                else if (elementTag.Equals(BPMNSchema.BPMNPerformer.Name))
                {
                    me = new BpmePerformer(lProperties);
                }

                else if (elementTag.Equals(BPMNSchema.BPMNHumanPerformer.Name))
                {
                    me = new BpmeHumanPerformer(lProperties);
                }

                else if (elementTag.Equals(BPMNSchema.BPMNPotentialOwner.Name))
                {
                    me = new BpmePotentialOwner(lProperties);
                }

                else if (elementTag.Equals(BPMNSchema.BPMNResourceRef.Name))
                {
                    me = new BPMEResourceRef(lProperties);
                }

                else if (elementTag.Equals(BPMNSchema.BPMNPartnerEntity.Name) ||
                         elementTag.Equals(BPMNSchema.BPMNPartnerRole.Name))
                {
                    me = new BPMEPartner(elementTag, lProperties);
                }

                else if (elementTag.Equals(BPMNSchema.BPMNParticipantRef.Name))
                {
                    me = new BPMEParticipantRef(lProperties);
                }

                else if (elementTag.Equals(BPMNSchema.BPMNTextAnnotation.Name))
                {
                    me = new BPMETextAnnotation(lProperties);
                }

                else if (elementTag.Equals(BPMNSchema.BPMNText.Name))
                {
                    me = new BPMEText(lProperties);
                }

                else if (elementTag.Equals(BPMNSchema.BPMNExtension.Name))
                {
                    // An extension element creates nothing here. Its definition attribute, looked
                    // up by name within the BPMN namespace, is only checked against four accepted
                    // vendor definitions. A missing definition logs a warning with an empty name,
                    // and an unknown one logs a warning naming it. In all cases me stays null, so
                    // the extension handler below decides whether to build anything.
                    var definition = lProperties.Find(x => x.Name.Equals("definition") && x.NamespaceUri.Equals(Namespace.BPMN.URI));
                    if (definition == null)
                        Logger.LogWarning(null, string.Format(NlsBPMNImport.BPMNElementNotImported, ""));
                    else if (!definition.Value.Equals("ino:tInnovator") && !definition.Value.Equals("signavio:tSignavio") && !definition.Value.Equals("smartfacts:tsmartfacts") && !definition.Value.Equals("bpanda:tbpanda"))
                        Logger.LogWarning(null, string.Format(NlsBPMNImport.BPMNElementNotImported, definition.Value));
                }
                else if (elementTag.Equals(BPMNSchema.BPMNCategory.Name))
                {
                    me = new BPMECategory(lProperties);
                }

                else if (elementTag.Equals(BPMNSchema.BPMNCategoryValue.Name))
                {
                    me = new BPMECategoryValue(lProperties);
                }

                else if (elementTag.Equals(BPMNSchema.BPMNCategoryValueRef.Name))
                {
                    me = new BPMECategoryValueRef(lProperties);
                }

                else if (elementTag.Equals(BPMNSchema.BPMNGroup.Name))
                {
                    me = new BPMEGroup(lProperties);
                }
            }

            // Diagram interchange elements: diagram, plane, shape, edge and label each become
            // their own element.
            if (nsUri.Equals(Namespace.BPMNDI.URI))
            {
                if (elementTag.Equals(BPMNSchema.DIDiagram.Name))
                {
                    me = new DIBPMNDiagram(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.DIPlane.Name))
                {
                    me = new DIBPMNPlane(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.DIShape.Name))
                {
                    me = new DIBPMNShape(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.DIEdge.Name))
                {
                    me = new DIBPMNEdge(lProperties);
                }

                if (elementTag.Equals(BPMNSchema.DILabel.Name))
                {
                    me = new DIBPMNLabel(lProperties);
                }
            }

            // Bounds never become an element. They are applied to the enclosing shape or label,
            // and under any other parent they are dropped. Because me stays null, the extension
            // handler is then asked about them with the parent.
            if (nsUri.Equals(Namespace.DC.URI))
            {
                if (elementTag.Equals(BPMNSchema.DCBounds.Name))
                {
                    if (parent is DIBPMNShape)
                    {
                        var shape = parent as DIBPMNShape;
                        shape.SetBounds(lProperties);
                    }
                    else if (parent is DIBPMNLabel)
                    {
                        var label = parent as DIBPMNLabel;
                        label.SetBounds(lProperties);
                    }
                }
            }

            // Waypoints are appended only to an enclosing edge; under any other parent they are
            // ignored before the extension handler's turn.
            if (nsUri.Equals(Namespace.DI.URI))
            {
                if (elementTag.Equals(BPMNSchema.DIWaypoint.Name))
                {
                    if (parent is DIBPMNEdge)
                    {
                        var edge = parent as DIBPMNEdge;
                        edge.SetWaypoint(lProperties);
                    }
                }
            }

            // Vendor values in any of four versions of this namespace are applied to the owner of
            // the extension block, which is the Parent of the parent extension. Most tags only
            // modify that owner. Only resource roles and resource references become new elements.
            if (nsUri.Equals(Namespace.INO.URI) ||
                nsUri.Equals(Namespace.INO142.URI) ||
                nsUri.Equals(Namespace.INO131.URI) ||
                nsUri.Equals(Namespace.INO115.URI))
            {
                var bpmnExtension = parent as BpmnExtension;
                var bpmeContainer = bpmnExtension?.Parent;
                if (bpmeContainer != null)
                {
                    if (elementTag.Equals(BPMNSchema.INOStereotypename.Name))
                    {
                        bpmeContainer.SetStereotype(lProperties);
                    }
                    else if (elementTag.Equals(BPMNSchema.INOTypename.Name))
                    {
                        bpmeContainer.SetType(lProperties);
                    }
                    else if (elementTag.Equals(BPMNSchema.INOProfilename.Name))
                    {
                        bpmeContainer.SetProfile(lProperties);
                    }
                    else if (elementTag.Equals(BPMNSchema.INOProperty.Name))
                    {
                        bpmeContainer.SetProperty(lProperties);
                    }
                    else if (elementTag.Equals(BPMNSchema.INOText.Name))
                    {
                        bpmeContainer.SetText(lProperties);
                    }
                    else if (elementTag.Equals(BPMNSchema.INOLabel.Name))
                    {
                        bpmeContainer.SetLabel(lProperties);
                    }
                    else if (elementTag.Equals(BPMNSchema.INOStereotype.Name))
                    {
                        bpmeContainer.SetStereotypeProperty(lProperties);
                    }
                    else if (elementTag.Equals(BPMNSchema.INOReference.Name))
                    {
                        // A reference is applied only when the owner is a text annotation, a
                        // sequence flow or a task. For any other owner it is ignored, and the
                        // factory is passed along with the properties.
                        if (bpmeContainer is BPMETextAnnotation)
                            bpmeContainer.SetReference(this, lProperties);
                        if (bpmeContainer is BPMESequenceFlow)
                            bpmeContainer.SetReference(this, lProperties);
                        if (bpmeContainer is BPMETask)
                            bpmeContainer.SetReference(this, lProperties);
                    }
                    else if (elementTag.Equals(BPMNSchema.INONode.Name))
                    {
                        // Pattern matching both tests and casts. Node data is handled only for
                        // processes, collaborations and tasks.
                        if (bpmeContainer is BPMEProcess process)
                            process.SetNode(lProperties);
                        else if (bpmeContainer is BPMECollaboration collaboration)
                            collaboration.SetNode(lProperties);
                        else if (bpmeContainer is BPMETask task)
                            task.SetNode(lProperties);
                    }
                    else if (elementTag.Equals(BPMNSchema.INOResourceRole.Name))
                    {
                        me = new BpmeResourceRole(lProperties);
                    }
                    else if (elementTag.Equals(BPMNSchema.INOResourceRef.Name))
                    {
                        me = new BPMEResourceRef(lProperties);
                    }
                }
                else if (parent is BpmeResourceRole)
                {
                    if (elementTag.Equals(BPMNSchema.INOResourceRef.Name))
                    {
                        me = new BPMEResourceRef(lProperties);
                    }
                }
            }

            // Here the owner is again the extension's Parent, except that an extension on a
            // diagram plane is redirected to the plane's own Parent.
            if (nsUri.Equals(Namespace.BPANDA.URI))
            {
                if (parent is BpmnExtension bpmnExtension)
                {
                    var bpmnModelElement = bpmnExtension.Parent;
                    if (bpmnModelElement is DIBPMNPlane plane)
                        bpmnModelElement = plane.Parent;
                    if (bpmnModelElement != null)
                    {
                        if (elementTag.Equals(BPMNSchema.BpandaProperty.Name))
                        {
                            // The kind of property is chosen by the prefix of its id attribute.
                            // For example, id "label_1" goes to SetLabel, "property_7" goes to
                            // SetProperty and "stereotype_2" goes to SetStereotypeProperty. Any
                            // other prefix is ignored, and the prefixes are tested in that order.
                            if (lProperties.Any(x => x.Name.Equals("id") && x.Value.StartsWith("label")))
                                bpmnModelElement.SetLabel(lProperties);
                            else if (lProperties.Any(x => x.Name.Equals("id") && x.Value.StartsWith("property")))
                                bpmnModelElement.SetProperty(lProperties);
                            else if (lProperties.Any(x => x.Name.Equals("id") && x.Value.StartsWith("stereotype")))
                                bpmnModelElement.SetStereotypeProperty(lProperties);
                        }
                        else if (elementTag.Equals(BPMNSchema.BpandaLocalization.Name))
                        {
                            // A localization becomes its own element, so that its children can
                            // reach its Language and, through its parent extension, the owner.
                            me = new BpmnLocalization(lProperties);
                        }
                        else if (elementTag.Equals(BPMNSchema.BpandaText.Name))
                        {
                            bpmnModelElement.SetBpandaText(lProperties);
                        }
                    }
                }
                else
                {
                    // Children of a localization climb two levels, from localization to extension
                    // to owner, with the same plane redirection, and apply translations in the
                    // localization's language. Only element translations become new elements.
                    if (parent is BpmnLocalization bpmnLocalization)
                    {
                        var bpmnModelElement = (bpmnLocalization.Parent as BpmnExtension).Parent;
                        if (bpmnModelElement is DIBPMNPlane diplane)
                            bpmnModelElement = diplane.Parent;
                        if (bpmnModelElement != null)
                        {
                            if (elementTag.Equals(BPMNSchema.BpandaAttributeTranslation.Name))
                            {
                                bpmnModelElement.SetTranslationAttribute(bpmnLocalization.Language, lProperties);
                            }
                            else if (elementTag.Equals(BPMNSchema.BpandaElementTranslation.Name))
                            {
                                me = new BpmnElementTranslation(lProperties);
                            }
                            else if (elementTag.Equals(BPMNSchema.BpandaExtensionPropertyTranslation.Name))
                            {
                                bpmnModelElement.SetTranslationProperty(bpmnLocalization.Language, lProperties);
                            }
                            else if (elementTag.Equals(BPMNSchema.BpandaExtensionTextTranslation.Name))
                            {
                                bpmnModelElement.SetTranslationText(bpmnLocalization.Language, lProperties);
                            }
                        }
                    }
                }
            }

            // In this namespace only a translation element under an extension is recognised, and
            // it is built as the same localization class used above.
            if (nsUri.Equals(Namespace.I18N.URI))
            {
                if (parent is BpmnExtension bpmnExtension)
                {
                    var bpmnModelElement = bpmnExtension.Parent;
                    if (bpmnModelElement is DIBPMNPlane diplane)
                        bpmnModelElement = diplane.Parent;
                    if (bpmnModelElement != null && elementTag.Equals(BPMNSchema.I18NTranslation.Name))
                    {
                        me = new BpmnLocalization(lProperties);
                    }
                }
            }

            // A built element is passed to the extension handler for further processing, and the
            // handler's return value is ignored. When no tag matched, the handler may build an
            // element itself for the parent, or return null.
            if (me != null)
            {
                _extensionHandler.Build(me, elementTag, nsUri, nsPrefix, lProperties);
            }
            else
                me = _extensionHandler.Build(parent as BPMNModelElement, elementTag, nsUri, nsPrefix, lProperties);

            // Elements with a non-empty identifier are registered. If SetLookup refuses because
            // the id is already held by a non-extension element, me becomes null, so the duplicate
            // is neither attached nor returned. Elements without an identifier skip registration
            // but are still attached.
            if (me != null)
            {
                var uuid = me.Identifier;
                if (!string.IsNullOrEmpty(uuid))
                    if (!SetLookup(uuid, me))
                        me = null;
            }

            // Attaches the new element to its parent's children. RepairChildren later reconciles
            // parent and child lists across all registered elements.
            if (me != null)
            {
                if (parent is BPMNModelElement pe)
                    pe.AddChild(me);
            }

            return me;
        }

        /// <summary>
        /// Returns three values for the five repository types that have kinds: the enum type of the
        /// subtype, its enum key and its value-name key. For example, BPGateway yields the gateway
        /// type enum with the matching gateway keys. Any other type yields (null, 0, 0), which
        /// GetBpmnTypes reads as no subtype split and no category matching.
        /// </summary>
        private static Tuple<Type, K_ENUM, K_CW2> GetSubType(Type type)
        {
            Type t = null;
            K_ENUM e = 0;
            K_CW2 s = 0;
            if (type == typeof(BCExpression))
            {
                t = typeof(K_BC_EXPRESSION_TYPE);
                e = K_ENUM.ENUM_BC_EXPRESSION_TYPE;
                s = K_CW2.VALN_BC_EXPRESSION_TYPE;
            }
            else if (type == typeof(BPDataObject))
            {
                t = typeof(K_BP_DATA_OBJECT_TYPE);
                e = K_ENUM.ENUM_BP_DATA_OBJECT_TYPE;
                s = K_CW2.VALN_BP_DATA_OBJECT_TYPE;
            }
            else if (type == typeof(BPGateway))
            {
                t = typeof(K_BP_GATEWAY_TYPE);
                e = K_ENUM.ENUM_BP_GATEWAY_TYPE;
                s = K_CW2.VALN_BP_GATEWAY_TYPE;
            }
            else if (type == typeof(Task))
            {
                t = typeof(K_BP_TASKNODE_TYPE);
                e = K_ENUM.ENUM_BP_TASKNODE_TYPE;
                s = K_CW2.VALN_BP_TASKNODE_TYPE;
            }
            else if (type == typeof(BPEventDefinition))
            {
                t = typeof(K_BP_EVENTDEFINITION_TYPE);
                e = K_ENUM.ENUM_BP_EVENTDEFINITION_TYPE;
                s = K_CW2.VALN_BP_EVENTDEFINITION_TYPE;
            }

            return new Tuple<Type, K_ENUM, K_CW2>(t, e, s);
        }

        /// <summary>
        /// Removes the element from both identifier maps before deleting it in the repository. Only
        /// the first id found for it is removed, together with the intermediate entry under that
        /// same id. Elements that are not deletable are left alone. A failing delete is swallowed,
        /// so callers cannot tell whether it succeeded.
        /// </summary>
        internal void Delete(ELElement ohElement)
        {
            if (ohElement == null)
                return;
            if (_dictId2Elem.ContainsValue(ohElement))
            {
                string uuid = "";
                foreach (var kv in _dictId2Elem)
                {
                    if (kv.Value.Equals(ohElement))
                    {
                        uuid = kv.Key;
                        break;
                    }
                }
                if (!string.IsNullOrEmpty(uuid))
                {
                    _dictId2Elem.Remove(uuid);
                    if (_dictId2BpmnElem.ContainsKey(uuid))
                    {
                        _dictId2BpmnElem.Remove(uuid);
                    }
                }
            }
            try
            {
                (ohElement as ELDeleteAble)?.Delete();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Registers the repository element created for an id. Registering the same element again
        /// does nothing. With a different element the first mapping is kept, and an error naming
        /// both elements and the id is logged. That message names the intermediate element when one
        /// is registered under the id, and otherwise the existing element's meta name.
        /// </summary>
        internal void AddRef(string id, ELElement ohElem)
        {
            if (!_dictId2Elem.ContainsKey(id))
                _dictId2Elem.Add(id, ohElem);
            else
            {
                var except = _dictId2Elem[id];
                var me = _dictId2BpmnElem[id];
                if (!ohElem.Equals(except))
                {
                    if (me != null)
                        LogError(except as ADClientAble, string.Format(NlsBPMNImport.BPMNDuplicateID, ohElem.MetaName,
                            ohElem.DisplayName, id, me, except.DisplayName));
                    else
                        LogError(except as ADClientAble, string.Format(NlsBPMNImport.BPMNDuplicateID, ohElem.MetaName,
                            ohElem.DisplayName, id, except.MetaName, except.DisplayName));
                }
            }
        }

        /// <summary>
        /// Unlike AddRef, the id must already exist. An unknown id logs an error and changes
        /// nothing; a known one is remapped to the new element.
        /// </summary>
        internal void ReplaceRef(string id, ELElement ohElem)
        {
            if (!_dictId2Elem.ContainsKey(id))
                LogError(ohElem as ADClientAble, string.Format(NlsBPMNImport.BPMNElementIDNotExists,
                    ohElem.MetaName, ohElem.DisplayName));
            else
                _dictId2Elem[id] = ohElem;
        }

        /// <summary>
        /// Finds a repository element by id, falling back to the part after the first colon, so a
        /// prefixed reference such as "ns:Task_1" matches an entry stored as "Task_1". Returns null
        /// for an empty key, for no match, or for an element that is not a container.
        /// </summary>
        internal ELContainerAble LookupRef(string key)
        {
            if (string.IsNullOrEmpty(key))
                return null;
            if (_dictId2Elem.ContainsKey(key))
                return _dictId2Elem[key] as ELContainerAble;
            var splitidx = key.IndexOf(':');
            if (splitidx != -1)
            {
                key = key.Substring(splitidx + 1);
                if (_dictId2Elem.ContainsKey(key))
                    return _dictId2Elem[key] as ELContainerAble;
            }
            return null;
        }

        /// <summary>
        /// Same two-step matching as LookupRef, but over the intermediate elements and without any
        /// type filter.
        /// </summary>
        internal BPMNModelElement Lookup(string key)
        {
            if (string.IsNullOrEmpty(key))
                return null;
            if (_dictId2BpmnElem.ContainsKey(key))
                return _dictId2BpmnElem[key];                     
            var splitidx = key.IndexOf(':');
            if (splitidx != -1)
            {
                key = key.Substring(splitidx + 1);
                if (_dictId2BpmnElem.ContainsKey(key))
                    return _dictId2BpmnElem[key];
            }
            return null;
        }

        /// <summary>
        /// Reverse lookup by a linear scan of the element map. If no entry matches, the default
        /// pair has a null key, and Lookup returns null for it.
        /// </summary>
        internal BPMNModelElement LookupElement(ELElement elElement)
        {
            if (elElement == null)
                return null;
            var kv = _dictId2Elem.FirstOrDefault(x => x.Value.Equals(elElement));
            return Lookup(kv.Key);
        }

        /// <summary>
        /// Returns the first id mapped to the element, or null when there is none, using the same
        /// scan as LookupElement.
        /// </summary>
        internal string LookupId(ELElement elElement)
        {
            if (elElement == null)
                return null;
            var kv = _dictId2Elem.FirstOrDefault(x => x.Value.Equals(elElement));
            return kv.Key;
        }

        /// <summary>
        /// Stores an intermediate element under an id unless the slot is taken. A BpmnExtension
        /// already in the slot can always be replaced, and force overwrites anything. Example: with
        /// "Task_1" holding a task, registering another element returns false and keeps the task.
        /// With "Task_1" holding an extension, it returns true and the new element replaces it.
        /// </summary>
        internal bool SetLookup(string key, BPMNModelElement me, bool force = false)
        {
            if (force || !_dictId2BpmnElem.ContainsKey(key) || _dictId2BpmnElem[key] is BpmnExtension)
            {
                _dictId2BpmnElem[key] = me;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes only the first id found for the element and reports whether there was one.
        /// </summary>
        internal bool DeleteLookup(BPMNModelElement me)
        {
            if (_dictId2BpmnElem.ContainsValue(me))
            {
                var kv = _dictId2BpmnElem.First(x => x.Value.Equals(me));
                _dictId2BpmnElem.Remove(kv.Key);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the repository element's name, or an empty string when the id is unknown or the
        /// element is not a named element.
        /// </summary>
        internal string GetName(string key)
        {
            var name = "";
            if (!_dictId2Elem.ContainsKey(key))
                return name;
            if (_dictId2Elem[key] is ELNamedElement ohNamedElem)
            {
                name = ohNamedElem.Name;
            }
            return name;
        }

        public void LogError(ADClientAble ohContext, string message)
        {
            Logger.LogError(ohContext, message);
        }

        internal void LogInfo(ADClientAble ohContext, string message)
        {
            Logger.LogInfo(ohContext, message);
        }

        internal void LogWarning(ADClientAble ohContext, string message)
        {
            Logger.LogWarning(ohContext, message);
        }

        internal void LogFatal(ADClientAble element, Exception e)
        {
            Logger.LogException(element, e);
        }

        /// <summary>
        /// Replaces, rather than extends, the logger's list of added elements. Entries that are not
        /// client elements are dropped by the type filter.
        /// </summary>
        internal void LogElements(List<ELElement> listElement)
        {
            Logger.AddedElements.Clear();
            Logger.AddedElements.AddRange(listElement.OfType<ADClientAble>());
        }

        internal void ClearLog()
        {
            Logger.Clear();
        }

        public void Print()
        {
            Logger.Print(_cmd);
        }

        /// <summary>
        /// Starts a fresh import state: new identifier maps, a cleared extension handler, and a
        /// cleared shared cache and type list. The cache and the type list are cleared together
        /// because GetBpmnTypes rebuilds only when its list is empty, and that rebuild refills the
        /// shared cache. Stored configurations and languages are kept.
        /// </summary>
        internal void Init()
        {
            _dictId2Elem = new Dictionary<string, ELElement>();
            _dictId2BpmnElem = new Dictionary<string, BPMNModelElement>();
            _extensionHandler.Clear();
            Cache.Instance.Clear();
            _listConfigurationBpmnType.Clear();
        }

        /// <summary>
        /// Writes text values onto a new element through the text attributes of its stereotype,
        /// including inherited ones. Nothing happens when there are neither values nor a
        /// description, or when the element lacks a stereotype or text support. Each value is
        /// matched to a text attribute by name. Values are then split by whether the attribute
        /// holds a flow document, because each kind has its own write call.
        /// </summary>
        internal void SetText(ELElement newElem, List<KeyValuePair<string, string>> listNameValue, string description)
        {
            if (listNameValue.Count == 0 && string.IsNullOrEmpty(description))
                return;
            var stereotypeable = newElem as MMStereotypeAble;
            var textAble = newElem as MMTextAble;
            if (stereotypeable == null || textAble == null)
                return;
            var stereo = stereotypeable.Stereotype;
            var lTextNameValue = new List<Tuple<MMText, string, string>>();
            // Determines which Text Element can be applied
            foreach (var createTemplateText in stereo.GetTextOfGeneralTransitive())
            {
                var name = createTemplateText.Name;
                // Find on a list of key-value pairs returns a default pair with null key and value
                // when nothing matches. The null-or-empty test below treats that as no value.
                var nameValue = listNameValue.Find(x => x.Key.Equals(name));
                // If no value was transferred but a general description and the element name is 'Beschreibung' or 'Description'
                // => then set the description to the name 'Beschreibung' or 'Description'
                if (string.IsNullOrEmpty(nameValue.Value) && !string.IsNullOrEmpty(description))
                    if (name.Equals("Beschreibung") || name.Equals("Description"))
                    {
                        // This also appends the description to the caller's list.
                        nameValue = new KeyValuePair<string, string>(name, description);
                        listNameValue.Add(nameValue);
                    }
                if (!string.IsNullOrEmpty(nameValue.Value))
                {
                    lTextNameValue.Add(new Tuple<MMText, string, string>(createTemplateText, name, nameValue.Value));
                }
            }
            // If more attributes should be transferred which are not defined in the create template.
            foreach (var nameValue in listNameValue)
            {
                // Any passed value whose name matched no text attribute, or whose value was empty,
                // is reported as not set.
                if (!lTextNameValue.Any(x => string.Equals(x.Item2, nameValue.Key)))
                {
                    var message = GetMessage(newElem);
                    LogWarning(newElem as ADClientAble,
                        string.Format(NlsBPMNImport.BPMNSetTextFailed, nameValue.Key, message, ""));
                }
            }
            // A description that found neither a "Description" nor a "Beschreibung" attribute is
            // reported once under each of the two names.
            if (!string.IsNullOrEmpty(description))
            {
                if (!lTextNameValue.Any(x => string.Equals(x.Item2, "Description")))
                {
                    if (!lTextNameValue.Any(x => string.Equals(x.Item2, "Beschreibung")))
                    {
                        var message = GetMessage(newElem);
                        LogWarning(newElem as ADClientAble,
                            string.Format(NlsBPMNImport.BPMNSetTextFailed, "Description", message, ""));
                        LogWarning(newElem as ADClientAble,
                            string.Format(NlsBPMNImport.BPMNSetTextFailed, "Beschreibung", message, ""));
                    }
                }
            }
            // FlowDocuments und TextValuesDlg have to be seperated -> if one is not defined both of the actions fail
            var lFD1M = new List<MMText>();
            var lFD2V = new List<string>();
            var lFD2MV = new List<string>();
            var lTV1M = new List<MMText>();
            var lTV2V = new List<string>();
            // Flow-document values carry both the original markup and its extracted plain text. If
            // extraction throws, the value is still written, with empty plain text and a warning.
            // If extraction yields empty text, the value is skipped.
            foreach (var tuple in lTextNameValue)
            {
                if (tuple.Item1.IsFlowDocument)
                {
                    try
                    {
                        string unreparedText = GetPlainText(tuple.Item3);
                        if (!string.IsNullOrEmpty(unreparedText))
                        {
                            lFD1M.Add(tuple.Item1);
                            lFD2V.Add(tuple.Item3);
                            lFD2MV.Add(unreparedText);
                        }
                    }
                    catch (Exception e)
                    {
                        var message = GetMessage(newElem);
                        LogWarning(newElem as ADClientAble,
                            string.Format(NlsBPMNImport.BPMNSetTextFailed, tuple.Item1.Name, message, e.Message));
                        lFD1M.Add(tuple.Item1);
                        lFD2V.Add(tuple.Item3);
                        lFD2MV.Add("");
                    }
                }
                else
                {
                    lTV1M.Add(tuple.Item1);
                    lTV2V.Add(tuple.Item3);
                }
            }
            // The batch is tried first. If it throws, each value is retried alone and only those
            // that still fail are logged, so one bad value does not block the others.
            if (lFD2V.Count > 0)
            {
                try
                {
                    textAble.ModifyFlowDocuments(lFD1M, lFD2V, lFD2MV);
                }
                catch (Exception)
                {
                    var message = GetMessage(newElem);
                    for (int i = 0; i < lFD2V.Count; i++)
                    {
                        var lFD1MTemp = new List<MMText>();
                        var lFD2VTemp = new List<string>();
                        var lFD2MVTemp = new List<string>();
                        lFD1MTemp.Add(lFD1M[i]);
                        lFD2VTemp.Add(lFD2V[i]);
                        lFD2MVTemp.Add(lFD2MV[i]);
                        try
                        {
                            textAble.ModifyFlowDocuments(lFD1MTemp, lFD2VTemp, lFD2MVTemp);
                        }
                        catch (Exception e)
                        {
                            LogWarning(newElem as ADClientAble,
                                string.Format(NlsBPMNImport.BPMNSetTextFailed, lFD1M[i], message, e.Message));
                        }
                    }
                }
            }
            // Plain text values use the same batch-then-single retry.
            if (lTV2V.Count > 0)
            {
                try
                {
                    textAble.ModifyTextValuesDlg(lTV1M, lTV2V);
                }
                catch (Exception)
                {
                    var message = GetMessage(newElem);
                    for (int i = 0; i < lTV2V.Count; i++)
                    {
                        var lTV1MTemp = new List<MMText>();
                        var lTV2VTemp = new List<string>();
                        lTV1MTemp.Add(lTV1M[i]);
                        lTV2VTemp.Add(lTV2V[i]);
                        try
                        {
                            textAble.ModifyTextValuesDlg(lTV1MTemp, lTV2VTemp);
                        }
                        catch (Exception e)
                        {
                            LogWarning(newElem as ADClientAble,
                                string.Format(NlsBPMNImport.BPMNSetTextFailed, lTV1M[i], message, e.Message));
                        }
                    }
                }
            }
            // Logged against the stereotype when nothing at all could be written.
            if (lFD2V.Count == 0 && lTV2V.Count == 0)
            {
                LogWarning(stereo, NlsBPMNImport.BPMNNoTextFound);
            }
        }

        /// <summary>
        /// Builds the element description used in warnings: meta name, name (display name for
        /// unnamed elements), qualified namespace, profile and stereotype. Profile and stereotype
        /// stay empty for elements without a stereotype.
        /// </summary>
        private string GetMessage(ELElement elElement)
        {
            var metaname = elElement.MetaName;
            var displayname = elElement.DisplayName;
            if (elElement is ELNamedElement ohNamedElem)
            {
                displayname = ohNamedElem.Name;
            }
            var stereoname = "";
            var profilename = "";
            if (elElement is MMStereotypeAble ohStereoAble)
            {
                stereoname = ohStereoAble.StereotypeName;
                profilename = ((ELElement)ohStereoAble.Stereotype.Owner).DisplayName;
            }
            string qualifiename = elElement.QualifiedNamespaceName;
            return string.Format(NlsBPMNImport.BPMNErrElement, metaname, displayname, qualifiename, profilename,
                stereoname);
        }

        /// <summary>
        /// Returns input that is not a flow document unchanged. Flow documents are repaired,
        /// checked for allowed object types, parsed as WPF XAML and reduced to plain text. A failed
        /// check or a parse error propagates to the caller; SetText catches it and logs it.
        /// </summary>
        public string GetPlainText(string flowDocument)
        {
            if (!FlowDocUtils.IsFlowDocument(flowDocument))
                return flowDocument;
            var repaired = FlowDocXML.Repair(flowDocument, true);
            CheckFlowDocumentTypes(repaired);
            return new RichTextPropertyGetter((FlowDocument)XamlReader.Parse(repaired)).GetPlainText();
        }

        /// <summary>
        /// Walks the XAML nodes without building objects. It throws XamlParseException at the first
        /// object start whose type is unresolved or is not a text element, flow document, table
        /// column, brush, text decoration or text decoration collection. Because GetPlainText calls
        /// it before XamlReader.Parse, any other object type stops the parse before it is
        /// instantiated.
        /// </summary>
        private static void CheckFlowDocumentTypes(string xaml)
        {
            using (var reader = new System.Xaml.XamlXmlReader(new StringReader(xaml), XamlReader.GetWpfSchemaContext()))
            {
                while (reader.Read())
                {
                    if (reader.NodeType != System.Xaml.XamlNodeType.StartObject)
                        continue;
                    var type = reader.Type?.UnderlyingType;
                    if (type == null || !(typeof(TextElement).IsAssignableFrom(type) || typeof(FlowDocument).IsAssignableFrom(type) ||
                        typeof(TableColumn).IsAssignableFrom(type) || typeof(System.Windows.Media.Brush).IsAssignableFrom(type) ||
                        typeof(System.Windows.TextDecoration).IsAssignableFrom(type) || typeof(System.Windows.TextDecorationCollection).IsAssignableFrom(type)))
                        throw new XamlParseException("Unsupported element in flow document: " + reader.Type?.Name);
                }
            }
        }

        /// <summary>
        /// Gets the diagram create template's menu items and evaluates only the first one against
        /// the model root, returning its target container tree. A missing template, reported by
        /// GetTemplate as BPMNImportException, or an empty menu gives null.
        /// </summary>
        internal ARG_TreeArgNameAbleSelectDlgNode GetTargetTree()
        {
            try
            {
                var lmi = GetTemplate(typeof(BPDia)).GetMenuItem();
                var lstClient = new List<ADClientAble> { AdModel };
                var pnt = new Point();
                foreach (var mi in lmi)
                {
                    return mi.GetEvaluateTemplateContainer(lstClient, null, pnt, pnt, pnt);
                }
            }
            catch (BPMNImportException)
            {
                return null;
            }

            return null;
        }

        /// <summary>
        /// Resets state with Init, then checks that a process create template exists. It returns an
        /// error text when none does and an empty string otherwise. TryGetTemplate is used so that
        /// a missing template comes back as a message rather than an exception.
        /// </summary>
        public string TestTemplates()
        {
            Init();
            var process = TryGetTemplate(typeof(BPProcess));
            if (process == null)
                return NlsBPMNImport.BPMNErrCannotCreateProcess;
            return (string.Empty);
        }

        /// <summary>
        /// Two passes over all registered intermediate elements. First, each element with a parent
        /// is added to that parent's child list if it is missing. Then children whose Parent is
        /// null are removed from every child list.
        /// </summary>
        internal void RepairChildren()
        {
            foreach (var child in _dictId2BpmnElem.Values)
            {
                if ((child.Parent != null) && (!child.Parent.LChildren.Contains(child)))
                {
                    child.Parent.LChildren.Add(child);
                }
            }
            foreach (var parent in _dictId2BpmnElem.Values)
            {
                if (parent.LChildren != null)
                {
                    var lstChildNull = parent.LChildren.Where(child => child.Parent == null).ToList();
                    if (lstChildNull.Any())
                    {
                        // The orphans are collected with ToList first, so the child list is not
                        // modified while the Where query is still enumerating it.
                        parent.LChildren.RemoveAll(lstChildNull.Contains);
                    }
                }
            }
        }

        /// <summary>
        /// Without a repository parent, the parent is resolved from the id of the intermediate
        /// parent's parent; if either step fails, nothing is created. The handler's third argument
        /// is true only on this resolved path.
        /// </summary>
        internal void SetExtension(BPMNModelElement parent, ELElement ohParent)
        {
            if (ohParent == null)
            {
                if (parent.Parent == null)
                    return;
                ohParent = LookupRef(parent.Parent.Identifier);
                if (ohParent == null)
                    return;
                _extensionHandler.Create(parent, (ELContainerAble)ohParent, true);
            }
            else
            {
                _extensionHandler.Create(parent, ohParent as ELContainerAble);
            }
        }

        /// <summary>
        /// The first character of calledElement is dropped and the rest is searched as a UUID.
        /// Returns the first match or null.
        /// </summary>
        public BPCallAbleProcessElement GetProcess(string calledElement)
        {
            var uuid = calledElement.Substring(1);
            var lst = AdModel.GetFindByUUID<BPCallAbleProcessElement>(uuid);
            if (lst.Any())
                return lst[0];
            return null;
        }

        /// <summary>
        /// Returns the first element with that UUID, or null.
        /// </summary>
        public ELUUIDAble GetElement(string uuid)
        {
            var lst = AdModel.GetFindByUUID<ELUUIDAble>(uuid);
            if (!lst.Any())
                return null;
            return lst[0];
        }

        /// <summary>
        /// The same intermediate element can be stored under more than one id, so duplicates are
        /// skipped. The result follows the dictionary's enumeration order.
        /// </summary>
        internal List<BPMNModelElement> GetElements()
        {
            var lstBpmeUuid = new List<BPMNModelElement>();
            foreach (var (_, bpmnModelElement) in _dictId2BpmnElem)
            {
                if (!lstBpmeUuid.Contains(bpmnModelElement))
                    lstBpmeUuid.Add(bpmnModelElement);
            }
            return lstBpmeUuid;
        }

        /// <summary>
        /// Locale details are loaded only on a call that finds the cache empty. Codes are cut to
        /// two characters, so "de-DE" is stored as "de", and a later detail with the same prefix
        /// overwrites the earlier one; one-character and empty codes are stored as they are. Once
        /// the cache holds anything, an unknown language returns null without reloading, and the
        /// requested language must equal a stored key exactly.
        /// </summary>
        public ADTranslationAble GetLanguage(string language)
        {
            if (_dictModelNameLanguage.ContainsKey(language))
                return _dictModelNameLanguage[language];
            if (_dictModelNameLanguage.Any())
                return null;
            if (AdModel == null)
                return null;
            foreach (var arg in AdModel.GetM2LocaleDetails())
            {
                if (arg.OhTrans != null)
                {
                    var lang = arg.Code ?? "";
                    if (lang.Length > 1)
                        lang = lang.Substring(0, 2);
                    _dictModelNameLanguage[lang] = arg.OhTrans;
                }
            }
            if (!_dictModelNameLanguage.ContainsKey(language))
                return null;
            return _dictModelNameLanguage[language];
        }

        public K_VATTR GetAttribute(string attribute)
        {
            K_VATTR attr = 0;
            if (_dictAttribute.ContainsKey(attribute))
                attr = _dictAttribute[attribute];
            return attr;
        }

        /// <summary>
        /// Deserializes every stored configuration with the matching purpose. Entries without a
        /// value are skipped, and entries that fail to parse are reported. If the result is
        /// equivalent to the last returned list, that older list is returned; otherwise the cache
        /// is replaced. Example: reading two unchanged configurations twice yields the same two
        /// Configuration objects both times.
        /// </summary>
        public List<Configuration> GetConfigurations()
        {
            var lstConfiguration = new List<Configuration>();
            foreach (var ac in AdModel.GetApplicationConfigurationByPurpose(Configuration.Purpose))
            {
                var configString = ac?.ConfigValue;
                if (configString != null)
                {
                    try
                    {
                        var config = JsonHelper.Deserialize<Configuration>(configString);
                        config.PostDeserialize(AdModel.Context);
                        config.Name = ac.Name;
                        config.Server = ac;
                        lstConfiguration.Add(config);
                    }
                    catch (Exception ex)
                    {
                        FrameworkManager.HandleException(ex, "BPMNImportModelElementFactory:1966");
                    }
                }
            }

            // The lists are compared position by position with IsEquivalent, so the same
            // configurations read in a different order count as changed.
            if (_listConfiguration.Any())
            {
                var equal = _listConfiguration.Count == lstConfiguration.Count;
                if (equal)
                {
                    // the counts are equal so a compare is needed and can be satisfied by simple elementwise comparisons
                    for (var i = 0; i < lstConfiguration.Count; i++)
                    {
                        var a = _listConfiguration[i];
                        var b = lstConfiguration[i];
                        equal = a.IsEquivalent(b);
                        if (!equal)
                            break;
                    }
                }
                if (equal)
                {
                    // use old list
                    lstConfiguration = _listConfiguration;
                }
                else
                {
                    // update old list
                    _listConfiguration.Clear();
                    _listConfiguration.AddRange(lstConfiguration);
                }
            }
            else
                _listConfiguration.AddRange(lstConfiguration);

            return lstConfiguration;
        }

        /// <summary>
        /// Returns the first configuration whose stored name matches exactly, freshly deserialized
        /// rather than taken from the cache. A matching entry with an empty value is passed over
        /// and the search continues. A parse failure is reported and ends the search with null.
        /// </summary>
        public Configuration GetConfiguration(string name)
        {
            Configuration result = null;
            foreach (var ac in AdModel.GetApplicationConfigurationByPurpose(Configuration.Purpose))
            {
                if (string.Equals(name, ac?.Name))
                {
                    var configString = ac?.ConfigValue;
                    if (!string.IsNullOrEmpty(configString))
                    {
                        try
                        {
                            var config = JsonHelper.Deserialize<Configuration>(configString);
                            config.PostDeserialize(AdModel.Context);
                            config.Server = ac;
                            config.Name = ac.Name;
                            result = config;
                            break;
                        }
                        catch (Exception ex)
                        {
                            FrameworkManager.HandleException(ex, "BPMNImportModelElementFactory:1966");
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs PreSerialize, serializes the configuration and writes it to the stored entry of the
        /// same name, creating that entry when none exists. Either way, the configuration's Server
        /// is pointed at the stored entry. Null input is ignored, and the GetConfigurations cache
        /// is not touched.
        /// </summary>
        public void CreateOrModifyConfiguration(Configuration configuration)
        {
            if (configuration == null)
                return;
            var adApplicationConfiguration = AdModel.GetApplicationConfigurationByPurpose(Configuration.Purpose)
                .FirstOrDefault(x => string.Equals(x?.Name, configuration.Name));
            configuration.PreSerialize();
            var config = JsonHelper.Serialize(configuration);
            if (adApplicationConfiguration == null)
            {
                adApplicationConfiguration = ADApplicationConfigurationHelper.Create(AdModel.Context,
                    configuration.Name,
                    Configuration.Purpose,
                    config,
                    0x4000);
            }
            else
            {
                adApplicationConfiguration.ConfigValue = config;
            }
            configuration.Server = adApplicationConfiguration;
        }

        public bool HasEditApplConfMode()
        {
            return _login.HasEditApplConfMode;
        }

        /// <summary>
        /// Builds the list of importable element types from the model's stereotypes, once; later
        /// calls return the cached list until Init clears it. The work runs in cache passes: each
        /// pass registers values with Add or AddValue and calls Fill before the next pass reads
        /// them with Get or GetList to register more. Then one entry is made per repository class,
        /// holding its create templates, and classes with subtypes are split into one entry per
        /// subtype.
        /// </summary>
        public List<ConfigurationBpmnType> GetBpmnTypes()
        {
            if (_listConfigurationBpmnType.Any())
                return _listConfigurationBpmnType;

            var lCConfigType = new List<ConfigurationBpmnType>();
            // Collect all Classifications with StereoCreateTemplates in AML
            var lTemplate = AdModel.GetAllStereotype();
            var dictMetaclass2StereotypeLVW2 = new Dictionary<Type, List<MMStereotype>>();
            foreach (var ast in lTemplate)
            {
                // Only stereotypes whose repository class is in TYPE_LIST take part, and each is
                // grouped under its class.
                if (!TYPE_LIST.Contains(ast.VoclM2Class))
                {
                    continue;
                }
                if (!dictMetaclass2StereotypeLVW2.ContainsKey(ast.VoclM2Class))
                    dictMetaclass2StereotypeLVW2[ast.VoclM2Class] = new List<MMStereotype>();
                dictMetaclass2StereotypeLVW2[ast.VoclM2Class].Add(ast.OhStereo);
                // The classification, element and profile names and the classification type are
                // stored as values. The three lists are queued for the next Fill.
                Cache.Instance.AddValue(ast.OhStereo, K_CW2.DN_M2CLASSIFICATION, ast.NameM2Class);
                Cache.Instance.AddValue(ast.OhStereo, K_CW2.DN_M2_ELEMENT, ast.NameStereo);
                Cache.Instance.AddValue(ast.OhStereo, K_CW2.DN_M2PROFILE, ast.NameProfile);
                Cache.Instance.AddValue(ast.OhStereo, K_CW2.M2CLASSIFICATION_TYPE_OF, ((int)M2TypeHelper.GetVOclOf(ast.VoclM2Class)).ToString());
                Cache.Instance.Add(ast.OhStereo, K_VW2.VLIST_VAPP_CREATE_TEMPLATE_CONTEXT);
                Cache.Instance.Add(ast.OhStereo, K_VW2.VLIST_VAPP_STEREO_PROPERTIES);
                Cache.Instance.Add(ast.OhStereo, K_VW2.VLIST_DETAIL);
                // Packages also need their allowed-child relations, which the later passes read to
                // find system packages.
                if (typeof(MEPackage) == ast.VoclM2Class)
                {
                    Cache.Instance.Add(ast.OhStereo, K_VW2.VLIST_VAPP_M2_STEREOTYPE);
                }
            }
            Cache.Instance.Fill();
            foreach (var (key, value) in dictMetaclass2StereotypeLVW2)
            {
                foreach (var stereo in value)
                {
                    foreach (var detail in Cache.Instance.GetList(stereo, K_VW2.VLIST_VAPP_CREATE_TEMPLATE_CONTEXT))
                    {
                        if (detail is MMCreateTemplate)
                        {
                            Cache.Instance.Add(detail, K_CW2.VAPP_CREATE_TEMPLATE_UUID); // Represents the UUID of the AML Element    
                            Cache.Instance.Add(detail, K_CW2.VAPP_CREATE_TEMPLATE_DISPLAY_NAME); // Represents the Display Name        
                            Cache.Instance.Add(detail, K_CW2.VAPP_CREATE_TEMPLATE_ICON_NAME); // Represents the Icon Name
                            Cache.Instance.Add(detail, K_VW2.VLIST_V2PP_CREATE_TEMPLATE_GENERIC_CATEGORY); // Indicates which Element(Template) is restricted to a specific Category=Value
                        }
                    }
                    foreach (var valueAssignment in Cache.Instance.GetList(stereo, K_VW2.VLIST_VAPP_STEREO_PROPERTIES))
                    {
                        Cache.Instance.Add(valueAssignment, K_CW2.VAPP_STEREO_PROPERTY_VALUE);
                    }
                    var property = Cache.Instance.Get(stereo, K_VW2.VLIST_DETAIL);
                    Cache.Instance.Add(property, K_CW2.DN_M2_ELEMENT);
                    if (typeof(MEPackage) == key)
                    {
                        foreach (var createTemplate in Cache.Instance.GetList(stereo, K_VW2.VLIST_VAPP_M2_STEREOTYPE))
                        {
                            Cache.Instance.Add(createTemplate, K_VW2.VREL_M2ALLOWABLECHILD_CHILD);
                            Cache.Instance.Add(createTemplate, K_VW2.VREL_M2ALLOWABLECHILD_PARENT);
                        }
                    }
                }
            }
            Cache.Instance.Fill();
            // Special case for M2Attributes Of Packages
            foreach (var (key, value) in dictMetaclass2StereotypeLVW2)
            {
                if (typeof(MEPackage) == key)
                {
                    foreach (var stereo in value)
                    {
                        foreach (var allowableChild in Cache.Instance.GetList(stereo, K_VW2.VLIST_VAPP_M2_STEREOTYPE))
                        {
                            // The child end of each allowed-child relation has its element name
                            // queued only when it is an attribute; the system package test reads
                            // that name next.
                            var property = Cache.Instance.Get(allowableChild, K_VW2.VREL_M2ALLOWABLECHILD_CHILD) as MM2Attribute;
                            if (property != null)
                                Cache.Instance.Add(property, K_CW2.DN_M2_ELEMENT);
                        }
                    }
                }
            }
            Cache.Instance.Fill();
            // Determines possible CreateTemplate => Necessary because of a case where a stereotype is stored with two create templates
            foreach (var (type, lMetaclass2Stereotype) in dictMetaclass2StereotypeLVW2)
            {
                // One entry per repository class. Its create templates are gathered from all
                // stereotypes grouped under that class.
                var configType = new ConfigurationBpmnType
                {
                    ElementType = type
                };
                lCConfigType.Add(configType);
                var (subType, enum0, c) = GetSubType(type);
                foreach (var stereo in lMetaclass2Stereotype)
                {
                    // case Package
                    if (typeof(MEPackage) == type)
                    {
                        bool isSystemPackage = false;
                        foreach (var listPurcel in Cache.Instance.GetList(stereo, K_VW2.VLIST_VAPP_M2_STEREOTYPE))
                        {
                            var c2 = Cache.Instance.Get(listPurcel, K_VW2.VREL_M2ALLOWABLECHILD_CHILD);
                            var dname = Cache.Instance.Get(c2, K_CW2.DN_M2_ELEMENT);
                            if ("Owner".Equals(dname))
                            {
                                var c1 = Cache.Instance.Get(listPurcel, K_VW2.VREL_M2ALLOWABLECHILD_PARENT);
                                if (c1 is MMStereotype stereotype)
                                {
                                    var isValueAssigned = Cache.Instance.IsInCache(stereotype, K_CW2.M2CLASSIFICATION_TYPE_OF);
                                    if (isValueAssigned)
                                    {
                                        var vocl = Cache.Instance.GetInt(stereotype, K_CW2.M2CLASSIFICATION_TYPE_OF);
                                        if ((int)K_METAATTR.METAATTR_M2ID_TERM_SYS == vocl)
                                        {
                                            isSystemPackage = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (!isSystemPackage)
                        {
                            continue;
                        }
                    }
                    // Set for each stereotype in turn, so the last stereotype processed supplies
                    // the entry's display name.
                    configType.DisplayName = Cache.Instance.Get(stereo, K_CW2.DN_M2CLASSIFICATION);

                    foreach (var detail in Cache.Instance.GetList(stereo, K_VW2.VLIST_VAPP_CREATE_TEMPLATE_CONTEXT))
                    {
                        if (detail is MMCreateTemplate realdetail)
                        {
                            // For classes with a subtype, the template's category detail is queued
                            // for the subtype value. It is read after the Fill below to match
                            // templates to subtypes.
                            if (c != 0)
                            {
                                var propertytype = Cache.Instance.Get(realdetail, K_VW2.VLIST_V2PP_CREATE_TEMPLATE_GENERIC_CATEGORY);
                                Cache.Instance.Add(propertytype, c);
                            }
                            ConfigurationCreateTemplate configurationCreateTemplate = new ConfigurationCreateTemplate
                            {
                                Server = realdetail,
                                Uuid = Cache.Instance.Get(detail, K_CW2.VAPP_CREATE_TEMPLATE_UUID),
                                DisplayName = Cache.Instance.Get(detail, K_CW2.VAPP_CREATE_TEMPLATE_DISPLAY_NAME),
                                IconName = Cache.Instance.Get(detail, K_CW2.VAPP_CREATE_TEMPLATE_ICON_NAME),
                                Stereotype = stereo
                            };
                            configType.ListCreateTemplate.Add(configurationCreateTemplate);
                        }
                    }
                }

                // Defaults to the first collected template, or null if the class has none.
                configType.CreateTemplate ??= configType.ListCreateTemplate.FirstOrDefault();

                ConfigurationCreateTemplate curTemplate = null;
                // Classes with subtypes are split into one entry per enum value. The first value
                // stays on the original entry, and each further value gets a copy built from it;
                // event definitions leave out cancel, compensate, escalation and error. Example:
                // for a class shown as "Gateway" with enum values A, B and C, the list holds
                // "Gateway / A" on the original entry plus copies "Gateway / B" and "Gateway / C".
                if (subType != null)
                {
                    curTemplate = null;
                    Cache.Instance.Fill();
                    var lSubType = Enum.GetValues(subType).Cast<int>().ToList();
                    if (subType == typeof(K_BP_EVENTDEFINITION_TYPE))
                    {
                        lSubType = lSubType.Except(new List<int> { (int)K_BP_EVENTDEFINITION_TYPE.CANCEL, (int)K_BP_EVENTDEFINITION_TYPE.COMPENSATE, (int)K_BP_EVENTDEFINITION_TYPE.ESCALATION, (int)K_BP_EVENTDEFINITION_TYPE.ERROR }).ToList();
                    }
                    var prefix = configType.DisplayName + " / ";
                    // The enum must have at least one value left after the exclusions.
                    int i = lSubType[0];
                    configType.SubType = i;
                    configType.DisplayName = prefix +
                        ServerUtil.GetEnumName(enum0, i, AdModel.Context);
                    // A template belongs to a subtype when its category detail holds that
                    // subtype's value. The first such template becomes the entry's template and is
                    // remembered as the fallback for the copies.
                    if (c != 0)
                    {
                        foreach (var createTemplate in configType.ListCreateTemplate)
                        {
                            if (createTemplate.Server != null)
                            {
                                var detail = Cache.Instance.Get(createTemplate.Server, K_VW2.VLIST_V2PP_CREATE_TEMPLATE_GENERIC_CATEGORY);
                                if (Cache.Instance.GetInt(detail, c) == configType.SubType)
                                {
                                    configType.CreateTemplate = createTemplate;
                                    curTemplate = createTemplate;
                                    break;
                                }
                            }
                        }
                    }
                    // Each later subtype gets its own entry, matched to a template the same way.
                    foreach (var j in lSubType.Skip(1))
                    {
                        var displayName = prefix + ServerUtil.GetEnumName(enum0, j, AdModel.Context);
                        var currentConfig = new ConfigurationBpmnType(configType)
                        {
                            SubType = j,
                            DisplayName = displayName
                        };
                        if (c != 0)
                        {
                            foreach (var createTemplate in currentConfig.ListCreateTemplate)
                            {
                                if (createTemplate.Server != null)
                                {
                                    var detail = Cache.Instance.Get(createTemplate.Server, K_VW2.VLIST_V2PP_CREATE_TEMPLATE_GENERIC_CATEGORY);
                                    if (Cache.Instance.GetInt(detail, c) == currentConfig.SubType)
                                    {
                                        currentConfig.CreateTemplate = createTemplate;
                                        break;
                                    }
                                }
                            }
                        }
                        // A copy without a matching template of its own takes the template matched
                        // for the first subtype, if there was one, and otherwise its own first
                        // template.
                        currentConfig.CreateTemplate ??= curTemplate ?? currentConfig.ListCreateTemplate.FirstOrDefault();
                        lCConfigType.Add(currentConfig);
                    }
                }
            }

            // Sorting alphabetically
            lCConfigType = lCConfigType.OrderBy(x => x.DisplayName).ToList();
            // The sorted list is copied into the cache that later calls and TryGetTemplate read.
            _listConfigurationBpmnType.Clear();
            _listConfigurationBpmnType.AddRange(lCConfigType);
            return lCConfigType;
        }

        /// <summary>
        /// Tries the requested profile and stereotype first, then any template for the type and
        /// subtype, and logs a warning when it had to fall back. When neither finds one, it throws
        /// BPMNImportException, with the hidden flag set only for processes and collaborations.
        /// </summary>
        internal MMCreateTemplate GetTemplate(Type type, int subtype = 0, string profilename = null,
            string stereotypename = null)
        {
            var v3log = TryGetTemplate(type, subtype, profilename, stereotypename);
            if (v3log == null)
            {
                v3log = TryGetTemplate(type, subtype);
                if (v3log == null)
                {
                    bool hiddenError = false;
                    if (type == typeof(BPProcess))
                    {
                        hiddenError = true;
                    }
                    else if (type == typeof(BPCollaboration))
                    {
                        hiddenError = true;
                    }
                    throw new BPMNImportException(string.Format(NlsBPMNImport.BPMNNoCreateTemplate, type.Name),
                        hiddenError);
                }
                Logger.LogWarning(null,
                    string.Format(NlsBPMNImport.BPMNNoCreateTemplateForStereotype, type, stereotypename,
                        profilename));
            }
            return v3log;
        }

        /// <summary>
        /// Narrows the cached types to the requested class, then to the requested subtype, or to
        /// subtype 0 when that subtype has no entry; when neither exists, all subtypes are kept.
        /// Example: asking for subtype 3 when the class has entries only for 1 and 2 keeps both.
        /// The template is then chosen in this order: an entry's current template that also fits
        /// profile and stereotype, any fitting template, the first entry's current template, and
        /// finally any template of the class.
        /// </summary>
        internal MMCreateTemplate TryGetTemplate(Type type, int subtype = 0, string profilename = null,
            string stereotypename = null)
        {
            var configTypes = GetBpmnTypes().Where(x => type == x?.ElementType).ToList();
            if (configTypes.Any(x => subtype == x?.SubType))
                configTypes = configTypes.Where(x => subtype == x?.SubType).ToList();
            else if (configTypes.Any(x => 0 == x?.SubType))
                configTypes = configTypes.Where(x => 0 == x?.SubType).ToList();

            var createTemplates = configTypes.SelectMany(x => x.ListCreateTemplate).ToList();
            var lConfigTemplates =
                createTemplates.Where(x => x.Server != null && x.IsFitting(profilename, stereotypename)).ToList();
            ConfigurationCreateTemplate configurationCreateTemplate = null;
            foreach (var t in configTypes)
            {
                if (lConfigTemplates.Contains(t.CreateTemplate))
                {
                    configurationCreateTemplate = t.CreateTemplate;
                    break;
                }
            }
            if (configurationCreateTemplate == null)
                configurationCreateTemplate = lConfigTemplates.FirstOrDefault();
            if (configurationCreateTemplate == null)
                configurationCreateTemplate = configTypes.FirstOrDefault()?.CreateTemplate;
            if (configurationCreateTemplate == null)
                configurationCreateTemplate = createTemplates.FirstOrDefault();
            if (configurationCreateTemplate == null)
                return null;

            // Check if the current client is allowed to create the corresponding Element
            // e.g. a user defined MetaModelExtension does not have an execution visibility rule
            if (!Cache.Instance.Is(configurationCreateTemplate.Server,
                K_CW2.VAPP_STEREO_PROPERTY_VALUE))
            {
                // The template is still returned after this warning.
                Logger.LogWarning(null,
                    string.Format(NlsBPMNImport.BPMNNoExecForCreateTemplate,
                        configurationCreateTemplate.DisplayName));
            }

            return configurationCreateTemplate.Server;
        }

        /// <summary>
        /// For every type that offers more than one template, the template whose UUID matches the
        /// stored configuration replaces the current choice. If none matches, CreateTemplate
        /// becomes null, and TryGetTemplate then falls back to other templates. Model must be set
        /// before this is called.
        /// </summary>
        public void ConfigureTypes()
        {
            foreach (var configurationBpmnType in GetBpmnTypes())
            {
                if (configurationBpmnType.ListCreateTemplate.Count > 1)
                {
                    var template = Model.GetConfigurationTemplate(configurationBpmnType.ElementType, configurationBpmnType.SubType);
                    if (template != null)
                    {
                        var createTemplate = configurationBpmnType.ListCreateTemplate.FirstOrDefault(x => string.Equals(template.UuidCreateTemplate, Cache.Instance.Get(x.Server, K_CW2.VAPP_CREATE_TEMPLATE_UUID)));
                        configurationBpmnType.CreateTemplate = createTemplate;
                    }

                }
            }
        }

        /// <summary>
        /// Repository classes considered when building the type list; GetBpmnTypes ignores
        /// stereotypes of any other class. Task is the alias for BPTaskNode declared in the using
        /// directives.
        /// </summary>
        private static readonly List<Type> TYPE_LIST = new List<Type> {
            typeof(BCExpression),
                typeof(BCProperty),
                typeof(BPActivityResource),
                typeof(BPArtifact),
                typeof(BPAssociationArtifact),
                typeof(BPCollaboration),
                typeof(BPConditionalEventDefinition),
                typeof(BPDataIOAssociation),
                typeof(BPDataObject),
                typeof(BPDataStore),
                typeof(BPDia),
                typeof(BPError),
                typeof(BPEscalation),
                typeof(BPEventNode),
                typeof(BPEventDefinition),
                typeof(BPGateway),
                typeof(BPGlobalTask),
                typeof(BPGlobalTaskResource),
                typeof(BPGroupArtifact),
                typeof(BPInterface),
                typeof(BPItemDefinition),
                typeof(BPLane),
                typeof(BPLaneSet),
                typeof(BPMessage),
                typeof(BPMessageFlow),
                typeof(BPOperation),
                typeof(BPParticipant),
                typeof(BPProcess),
                typeof(BPSequenceFlow),
                typeof(BPSignal),
                typeof(BPSubProcess),
                typeof(BPSupportsRel),
                typeof(Task),
                typeof(BPTimerEventDefinition),
                typeof(BROrgUnit),
                typeof(BRPerson),
                typeof(BRResource),
                typeof(BRResourceCL),
                typeof(BRRole),
                typeof(BRTechnical),
                typeof(BSDia),
                typeof(BSRegularState),
                typeof(CLComponent),
                typeof(GCConcept),
                typeof(MEComment),
                typeof(MEPackage),
        };
    }
}
