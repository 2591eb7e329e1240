/*
 * Caches attribute values and related-element lists of model elements so that a BPMN export can
 * read them without one server round trip per lookup. Callers can queue keys per element through
 * Add and flush them with Fill(). They can also hand whole element sets to Fill(roots), which
 * first walks relation views in bulk to widen the element set, then queues type-specific attribute
 * and view keys for every element found, and flushes them in batched requests. The typed getters
 * read from the dictionaries; on a miss they fetch just that element and key and store the answer.
 * GetUniqueId builds per-element identifiers that stay unique until Clear empties every
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2dm;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Util.Public;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.Plugins.BPMNExport.Model;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2br;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.API.util;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Utilities
{
    /// <summary>
    /// One shared instance holds two stages per key: pending sets (_dictOpenInfo, _dictOpenView) of
    /// elements still to be fetched, and result maps (_dictInfo, _dictView) filled once answers
    /// arrive. Add never queues a pair that is already pending or already stored, so a pair sits in
    /// at most one stage when queued through Add.
    /// </summary>
    public class Cache
    {
        #region Lazy Singleton (thread-safe)
        /// <summary>
        /// Lazy&lt;T&gt; builds the instance on the first read of Instance and returns that same
        /// object to every later caller. The private constructor keeps other code from creating a
        /// second cache.
        /// </summary>
        private static readonly Lazy<Cache> LAZY = new Lazy<Cache>(() => new Cache());
        public static Cache Instance => LAZY.Value;
        #endregion Lazy Singleton (thread-safe)

        /// <summary>
        /// Pending attribute requests: for each K_CW2 key, the elements whose value the next Fill()
        /// must fetch. Fill() empties this as soon as it has built requests from it.
        /// </summary>
        readonly Dictionary<K_CW2, HashSet<ELElement>> _dictOpenInfo;
        /// <summary>
        /// Fetched attribute values per element and key. A value is the first item of whichever
        /// result sequence was non-empty, or the whole point list. Entries are only written when
        /// absent, so the first stored value for a pair is kept.
        /// </summary>
        readonly Dictionary<ELElement, Dictionary<K_CW2, object>> _dictInfo;

        /// <summary>
        /// Pending view requests per K_VW2 key. Only Fill(roots) fills this, and Fill() clears it.
        /// </summary>
        readonly Dictionary<K_VW2, HashSet<ELElement>> _dictOpenView;
        /// <summary>
        /// Fetched related-element lists per element and view key. Unlike _dictInfo, a newer answer
        /// for the same pair replaces the old list. An empty answer is stored as an empty list, so
        /// it still counts as cached.
        /// </summary>
        readonly Dictionary<ELElement, Dictionary<K_VW2, List<ELElement>>> _dictView;

        /// <summary>
        /// Identifier-to-element half of the two-way map that GetUniqueId keeps in step with
        /// _dictElemId. Together they stop one identifier from going to two elements.
        /// </summary>
        readonly Dictionary<string, ELElement> _dictIdElem;
        /// <summary>
        /// Element-to-identifier half, so that an element keeps the first identifier it was given.
        /// </summary>
        readonly Dictionary<ELElement, string> _dictElemId;

        /// <summary>
        /// Server context for every bulk call. It is taken from the first element any method sees
        /// and is never reset, not even by Clear.
        /// </summary>
        SrvContext _context;

        private Cache()
        {
            _dictOpenInfo = new Dictionary<K_CW2, HashSet<ELElement>>();
            _dictInfo = new Dictionary<ELElement, Dictionary<K_CW2, object>>();

            _dictOpenView = new Dictionary<K_VW2, HashSet<ELElement>>();
            _dictView = new Dictionary<ELElement, Dictionary<K_VW2, List<ELElement>>>();

            _dictElemId = new Dictionary<ELElement, string>();
            _dictIdElem = new Dictionary<string, ELElement>();
        }

        /// <summary>
        /// Queues one attribute key for one element without fetching anything; the value appears
        /// only after Fill(). An element already pending for the key, or one whose value is already
        /// stored, is skipped, so repeated calls cost nothing. The key's pending set is still
        /// created in that case, and Fill() passes over such an empty set without sending a
        /// request.
        /// </summary>
        public void Add(ELElement elElement, K_CW2 cw2)
        {
            // Setting the context here lets a later Fill() run even when no element set was ever
            // handed to it.
            if (_context == null)
            {
                _context = elElement.Context;
            }

            if (!_dictOpenInfo.ContainsKey(cw2))
            {
                _dictOpenInfo.Add(cw2, new HashSet<ELElement>());
            }

            if (_dictOpenInfo[cw2].Contains(elElement))
            {
                return;
            }

            if (_dictInfo.ContainsKey(elElement) && _dictInfo[elElement].ContainsKey(cw2))
            {
                return;
            }

            _dictOpenInfo[cw2].Add(elElement);
        }
        /// <summary>
        /// Private view-key counterpart of Add, called from Fill(roots). It follows the same skip
        /// rules as the attribute version.
        /// </summary>
        void Add(ELElement elElement, K_VW2 vw2)
        {
            if (_context == null)
            {
                _context = elElement.Context;
            }

            if (!_dictOpenView.ContainsKey(vw2))
            {
                _dictOpenView.Add(vw2, new HashSet<ELElement>());
            }

            if (_dictOpenView[vw2].Contains(elElement))
            {
                return;
            }

            // Views stored by AddBulk earlier in Fill(roots) count here. A key already fetched in
            // bulk for an element is therefore not requested a second time.
            if (_dictView.ContainsKey(elElement) && _dictView[elElement].ContainsKey(vw2))
            {
                return;
            }

            _dictOpenView[vw2].Add(elElement);
        }

        /// <summary>
        /// Loads everything the export needs for the given element sets in batched server calls.
        /// Step one runs the AddBulk calls in order. Each one fetches a view for every element of
        /// one type currently in listAll and adds the related elements it returns, so later calls
        /// also see elements found by earlier ones. Step two queues, per element, the attribute and
        /// view keys that fit its types. Step three flushes both queues with Fill().
        /// </summary>
        public void Fill(List<ElementSet> roots)
        {
            // With no roots nothing is fetched, Fill() is not called, and anything queued earlier
            // through Add stays pending.
            if (!roots.Any())
            {
                return;
            }

            // A HashSet, so an element reached from several roots or through several views is
            // queried only once per call.
            HashSet<ELElement> listAll = new HashSet<ELElement>();
            foreach (ElementSet eq in roots)
            {
                foreach (ADClientAble y in eq)
                {
                    // Every item is cast to ELElement; an item of any other type makes this cast
                    // throw InvalidCastException.
                    listAll.Add((ELElement)y);
                }
            }
            // If every root set is empty, listAll is empty too and the context stays null unless
            // an earlier call already set it.
            if (_context == null)
            {
                _context = listAll.FirstOrDefault()?.Context;
            }

            // Order matters here: a call covers only the instances of its type that are in listAll
            // when it runs, and each call is its own server round trip. The three BPDia calls
            // further down run again over every BPDia in the set at that point, including any
            // added by the calls in between.
            AddBulk(ref listAll, typeof(BPDia), K_VW2.vKindOfPackagedElement);
            AddBulk(ref listAll, typeof(BPDia), K_VW2.vElemOfAsgnContent);
            AddBulk(ref listAll, typeof(BPDia), K_VW2.vSingleContentSpecify);

            AddBulk(ref listAll, typeof(BPProcess), K_VW2.vElemOfAsgnContent);
            AddBulk(ref listAll, typeof(BPCollaboration), K_VW2.vElemOfAsgnContent);

            AddBulk(ref listAll, typeof(BPTaskNode), K_VW2.vBoundaryEventRefInBPTaskNode);
            AddBulk(ref listAll, typeof(BPProcess), K_VW2.vElemOfAsgnContent);

            AddBulk(ref listAll, typeof(BPProcess), K_VW2.vElemOnHandlingEvent);

            // These run after the BPDia and BPProcess calls, so process view nodes added by those
            // calls are included.
            AddBulk(ref listAll, typeof(BPDiaProcessViewNode), K_VW2.vPackagedNode);
            AddBulk(ref listAll, typeof(BPDiaProcessViewNode), K_VW2.vSingleContentSpecify);

            AddBulk(ref listAll, typeof(BPDia), K_VW2.vKindOfPackagedElement);
            AddBulk(ref listAll, typeof(BPDia), K_VW2.vElemOfAsgnContent);
            AddBulk(ref listAll, typeof(BPDia), K_VW2.vSingleContentSpecify);

            // Data object links and assignments are walked before the event, participant and lane
            // calls, so elements reached through them are also offered to those calls.
            AddBulk(ref listAll, typeof(BPDataObject), K_VW2.vElemOnBPLink);
            AddBulk(ref listAll, typeof(BPDataObject), K_VW2.vElemsOnAsgnAssignableGENERIC);
            AddBulk(ref listAll, typeof(BPDataObject), K_VW2.vElemsOnAssignAssignableGENERIC);

            AddBulk(ref listAll, typeof(BPEventNode), K_VW2.vBPEventNodesAssociatedWithBPEvent);
            AddBulk(ref listAll, typeof(BPEventDefinition), K_VW2.vElemsOnEventDefinition);
            AddBulk(ref listAll, typeof(BPEventDefinition), K_VW2.vElemOnEventDefConstraint);

            AddBulk(ref listAll, typeof(BPMessageFlow), K_VW2.vElemsOnEventDefinition);            

            AddBulk(ref listAll, typeof(BPParticipant), K_VW2.vParticipantConstraint);
            AddBulk(ref listAll, typeof(BPParticipant), K_VW2.vElemOnParticipantEntity);
            AddBulk(ref listAll, typeof(BPParticipant), K_VW2.vElemOnParticipantRole);
            AddBulk(ref listAll, typeof(BPParticipant), K_VW2.vParticipantRefAssociatedWithBPPartAssignment);

            AddBulk(ref listAll, typeof(BPParticipantEntity), K_VW2.vParticipantConstraint);
            AddBulk(ref listAll, typeof(BPParticipantEntity), K_VW2.vBPLaneAssociatedWithParticipant);

            AddBulk(ref listAll, typeof(BPParticipantRole), K_VW2.vElemOnParticipantEntity);
            AddBulk(ref listAll, typeof(BPParticipantRole), K_VW2.vBPLaneAssociatedWithParticipant);

            // Elements added by the BPLane call are already in the set when the BPResourceAtLane
            // call runs next.
            AddBulk(ref listAll, typeof(BPLane), K_VW2.vResourceIncorporatedInBPLane);

            AddBulk(ref listAll, typeof(BPResourceAtLane), K_VW2.vResLaneAssignmentRelatedResource);
            AddBulk(ref listAll, typeof(BPSequenceFlow), K_VW2.vSequenceFlowAssignmentConstraint);
            AddBulk(ref listAll, typeof(DRDecisionAble), K_VW2.vDecisionAsgnmentAssociatedWithElem);
            AddBulk(ref listAll, typeof(DRDecisionOutputAble), K_VW2.vDecisionAsgnmentAssociatedWithElem);
            // The model-element, text, stereotype and label calls run last, so they cover elements
            // picked up by every call above.
            AddBulk(ref listAll, typeof(MEModelElement), K_VW2.vElemsOnRef);
            AddBulk(ref listAll, typeof(MMTextAble), K_VW2.vDeclaredItemOnText);
            AddBulk(ref listAll, typeof(MEStereotypeAble), K_VW2.vStereotypeInstanceElement);
            AddBulk(ref listAll, typeof(MEStereotypeAble), K_VW2.vStereotypePropertyInstancePropertyValue);
            AddBulk(ref listAll, typeof(MMLabelAble), K_VW2.vLabelOfElement);
            

            // Step two. The type checks are separate ifs, not else-ifs, so an element matching
            // several tested types gets the keys of every matching block. A key queued twice for
            // the same element is dropped by Add.
            foreach (ELElement elem in listAll.OrderBy(x => x.ToString()).ToList())
            {
                //Guid
                Add(elem, K_CW2.aUUID);

                //Name
                if (elem is BCBaseElement)
                {
                    Add(elem, K_CW2.aBCBaseElementPhysicalModelName);
                }

                if (elem is BPActivityNode)
                {
                    Add(elem, K_CW2.aBPActivityNodeLoopCharacteristicsLoopCondition);
                    Add(elem, K_CW2.aLoopCharacteristicsLoopMaximum);
                    Add(elem, K_CW2.aBPMultiInstanceLoopCharacteristicsLoopCardinality);
                    Add(elem, K_CW2.aBPMultiInstanceLoopCharacteristicsInputDataItem);
                    Add(elem, K_VW2.vActivityOnHandlingEvent);
                    Add(elem, K_VW2.vErrorRefInBPTaskNode);
                    Add(elem, K_VW2.vEscalationRefInBPTaskNode);
                }

                if (elem is BPDataIOAssociation)
                {
                    Add(elem, K_CW2.aBPAssociationTargetDirectional);
                    Add(elem, K_CW2.aBPAssociationAssociationDirection);
                    Add(elem, K_VW2.vPartOfAssociation);
                    Add(elem, K_VW2.vSourceOfDataAssociation);
                    Add(elem, K_VW2.vTargetOfDataAssociation);
                }

                if (elem is BPDataObject)
                {
                    Add(elem, K_CW2.aBPDataObjectDataIOType);
                    Add(elem, K_CW2.aBPDataObjectIsCollection);
                    Add(elem, K_CW2.aBPDataObjectIsForCompensation);
                    Add(elem, K_CW2.aBPItemDefinitionItemKind);
                    Add(elem, K_VW2.vPartOfAssociation);
                    Add(elem, K_VW2.vElemsOnAssignAssignableGENERIC);
                    Add(elem, K_VW2.vElemsOnAsgnAssignableGENERIC);
                    Add(elem, K_VW2.vElemOnBPLink);
                }

                if (elem is BPDia)
                {
                    Add(elem, K_CW2.aBPDiaContent);
                    Add(elem, K_VW2.vCurElem);
                    Add(elem, K_VW2.vElemOfAsgnContent);
                    Add(elem, K_VW2.vDiaContentSpecify);
                }

                if (elem is BPDiaLaneNode)
                {
                    Add(elem, K_VW2.vDiaLaneChildren);
                }

                if (elem is BPDiaParticipantNode)
                {
                    Add(elem, K_CW2.aBPDiaParticipantNodeIsBehaviorParticipant);
                }

                if (elem is BPDiaProcessViewNode)
                {
                    Add(elem, K_CW2.aBPDiaProcessViewNodeNIsExpanded);
                    Add(elem, K_CW2.aBPDiaProcessViewNodeNIsTransparent);
                    Add(elem, K_VW2.vElemOnParticipantRole);
                }

                if (elem is BPDiaTaskNode)
                {
                    Add(elem, K_CW2.aBPDiaTaskNodeIsCollapsed);
                    // This flag is also queued by the BPDiaParticipantNode block. For an element
                    // matching both blocks, Add keeps one pending entry.
                    Add(elem, K_CW2.aBPDiaParticipantNodeIsBehaviorParticipant);
                    Add(elem, K_VW2.vPackagedTaskNode);
                }

                if (elem is BPDiaViewNode)
                {
                    Add(elem, K_VW2.vLabelNode);
                    Add(elem, K_VW2.vDiaPropertyBase);
                }

                if (elem is BPEventDefinition)
                {
                    Add(elem, K_CW2.aBPEventDefinitionOwnerState);
                    Add(elem, K_VW2.vRefElemEventDefinition);
                    Add(elem, K_VW2.vRefElementOnTriggerCondition);
                    Add(elem, K_VW2.vEventDefinitionContent);
                    Add(elem, K_VW2.vElemsOnEventDefinition);
                    Add(elem, K_VW2.vElemOnEventDefReference);
                    Add(elem, K_VW2.vElemOnEventDefConstraint);
                }

                if (elem is BPEventNode)
                {
                    Add(elem, K_CW2.aBPSubConversationTransactional);
                    Add(elem, K_CW2.aBPEventNodeIsHandlingException);
                    Add(elem, K_CW2.aBPSubConversationIsSimultaneousPeerActivity);
                    Add(elem, K_CW2.aBPSubConversationIsNotSimultaneousPeerActivity);
                    Add(elem, K_CW2.aEngineBPEventNodeBPEventEventType);
                    Add(elem, K_VW2.vBPEventNodesAssociatedWithBPEvent);
                    Add(elem, K_VW2.vErrorRefInBPTaskNode);
                    Add(elem, K_VW2.vEscalationRefInBPTaskNode);
                    Add(elem, K_VW2.vCurElem);
                }

                if (elem is BPGateway)
                {
                    Add(elem, K_CW2.aBPGatewayDirection);
                    Add(elem, K_CW2.aBPGatewayGatewayType);
                    Add(elem, K_CW2.aBPGatewayInstantiate);
                    Add(elem, K_VW2.vCurElem);
                }

                if (elem is BPInputOutputSpecifyAble)
                {
                    Add(elem, K_VW2.vIosInputSet);
                    Add(elem, K_VW2.vIosOutputSet);
                    Add(elem, K_VW2.vBPOrdinaryActivityInputs);
                    Add(elem, K_VW2.vBPOrdinaryActivityOutputs);
                }

                if (elem is BPItemAwareElement)
                {
                    Add(elem, K_VW2.vElemOnBPLink);
                }

                if (elem is BPItemDefinition)
                {
                    Add(elem, K_CW2.aBPItemDefinitionItemKind);
                    Add(elem, K_CW2.aBPItemDefinitionIsCollection);
                }

                if (elem is BPLane)
                {
                    Add(elem, K_VW2.vChildElem);
                    Add(elem, K_VW2.vCurElem);
                    Add(elem, K_VW2.vResourceIncorporatedInBPLane);
                }

                if (elem is BPLaneSet)
                {
                    Add(elem, K_VW2.vBPLanesetPublicElement);
                }

                if (elem is BPMessageFlow)
                {
                    Add(elem, K_VW2.vBaseElemOfLinkAssocations);
                    Add(elem, K_VW2.vTargetElemOfLinkAssocations);
                    Add(elem, K_VW2.vRelatedLinkElemOfLinkAssocations);
                    Add(elem, K_VW2.vImplBPSequenceFlowRefInBPMessageFlow);
                }

                if (elem is BPParticipant)
                {
                    Add(elem, K_CW2.aBPParticipantIsBehavior);
                    Add(elem, K_CW2.aBPParticipantMultiplicity);
                    Add(elem, K_VW2.vBPLaneOfParticipant);
                    Add(elem, K_VW2.vParticipantEntityOfParticipant);
                    Add(elem, K_VW2.vParticipantRoleOfParticipant);
                }

                // vElemOfAsgnContent was already fetched in bulk for every BPProcess present
                // during that AddBulk call. Add skips it for those processes and queues it only
                // for processes whose view is not yet stored.
                if (elem is BPProcess)
                {
                    Add(elem, K_CW2.aEngineScriptable);
                    Add(elem, K_CW2.aIOSCallableElementCallableAble);
                    Add(elem, K_VW2.vFlowElementsOfProcess);
                    Add(elem, K_VW2.vResourceIncorporatedInBPProcess);
                    Add(elem, K_VW2.vProcessLabelNode);
                    Add(elem, K_VW2.vBPProcessMainConversation);
                    Add(elem, K_VW2.vElemsOnRootElemLse);
                    Add(elem, K_VW2.vElemOfAsgnContent);
                    Add(elem, K_VW2.vBPLaneSetOfProcess);
                    Add(elem, K_VW2.vDiaLaneChildren);
                    Add(elem, K_VW2.vElemsOnRef);
                    Add(elem, K_VW2.vPresContAssoc);
                    Add(elem, K_VW2.vRoot);
                }

                if (elem is BPResourceAtLane)
                {
                    Add(elem, K_VW2.vResLaneAssignmentRelatedResource);
                }

                if (elem is BPSequenceFlow)
                {
                    Add(elem, K_CW2.aBPSequenceFlowDefault);
                    Add(elem, K_CW2.aBPSequenceFlowIsImmediate);
                    Add(elem, K_CW2.aBPFlowElementTargetRef);
                    Add(elem, K_CW2.aBPSequenceFlowConditionExpression);
                    Add(elem, K_CW2.aBPSequenceFlowCondition);
                    Add(elem, K_CW2.aBPConditionSequenceFlowCondition);
                    Add(elem, K_VW2.vSequenceFlowAssignmentConstraint);
                    Add(elem, K_VW2.vBaseElem);
                    Add(elem, K_VW2.vTargetElem);
                }

                if (elem is BPSequenceFlowNode)
                {
                    Add(elem, K_VW2.vConditionOutgoingFromBPSequenceFlowNode);
                    Add(elem, K_VW2.vConditionIncomingFromBPSequenceFlowNode);
                }

                if (elem is BPSubProcess)
                {
                    Add(elem, K_CW2.aBPSubConversationIsSimultaneousPeerActivity);
                    Add(elem, K_CW2.aBPSubConversationIsNotSimultaneousPeerActivity);
                    Add(elem, K_CW2.aBPSubConversationTransactional);
                    Add(elem, K_CW2.aBPSubConversationTriggeredByEvent);
                    Add(elem, K_VW2.vFlowElementsOfProcess);
                }

                if (elem is BPTaskNode)
                {
                    Add(elem, K_CW2.aBPSubConversationTransactional);
                    Add(elem, K_CW2.aBPSubConversationIsSimultaneousPeerActivity);
                    Add(elem, K_CW2.aBPSubConversationIsNotSimultaneousPeerActivity);
                    Add(elem, K_CW2.aBPSubConversationTriggeredByEvent);
                    Add(elem, K_CW2.aBPTaskNodeIsForCompensation);
                    Add(elem, K_VW2.vBoundaryEventRefInBPTaskNode);
                    Add(elem, K_VW2.vElemOnLinkAssocations);
                    Add(elem, K_VW2.vHandlingEventOfBPTaskNode);
                    Add(elem, K_VW2.vElemsOnEventDefinition);
                    Add(elem, K_VW2.vElemOnEventDefReference);
                    Add(elem, K_VW2.vPartOfAssociation);
                    Add(elem, K_VW2.vElemsOnRef);
                }

                if (elem is BPTimerEventDefinition)
                {
                    Add(elem, K_CW2.aBPTimerEventDefinitionTimeCycle);
                }

                if (elem is BRResource)
                {
                    Add(elem, K_CW2.aBRResourceUniqueID);
                    Add(elem, K_CW2.aBRResourceResourceName);
                    Add(elem, K_CW2.aOwnerID);
                }

                if (elem is BRPerson)
                {
                    Add(elem, K_CW2.aBRPersonBPLoginID);
                }

                // aLCStateName is queued from four blocks (ELNamedElement, MMLabel,
                // MMStereotypeProperty, MMTextValue). The pending HashSet keeps a single entry per
                // element.
                if (elem is ELNamedElement)
                {
                    Add(elem, K_CW2.aLCStateName);
                }

                if (elem is ELUUIDAble)
                {
                    Add(elem, K_CW2.aLatestVersionUniqueID);
                }

                if (elem is MERefAbleAsResource)
                {
                    Add(elem, K_CW2.aMERefAbleAsResourceIsResourceStateLogic);
                }

                if (elem is MMLabel)
                {
                    Add(elem, K_CW2.aLCStateName);
                }

                if (elem is MMStereotype)
                {
                    Add(elem, K_VW2.vStereotypeElement);
                }

                if (elem is MMStereotypeAble)
                {
                    Add(elem, K_CW2.aMMStereotypeAbleIsMulti);
                }

                if (elem is MMStereotypeProperty)
                {
                    Add(elem, K_CW2.aLCStateName);
                }

                // Text-kind elements such as this one are later sent by Fill() in a request of
                // their own, with a different last ARG_InfoIn argument.
                if (elem is MMTextValue)
                {
                    Add(elem, K_CW2.aMMTextValueStringIndex);
                    Add(elem, K_CW2.aLCStateName);
                }

                if (elem is MEComment)
                {
                    Add(elem, K_VW2.vPartOfAssociation);
                }

                if (elem is MECommentAssign)
                {
                    Add(elem, K_VW2.vPartOfAssociation);
                }

                // Position attributes are stored by Fill() as whole point lists. GetPoints then
                // returns every point, while GetPoint returns the first.
                if (elem is PRDiaEdge)
                {
                    Add(elem, K_CW2.aPRDiaEdgeSpline);
                    Add(elem, K_CW2.aPRDiaEdgeOrthogonalWayPoint);
                    Add(elem, K_CW2.aDiaElemPos);
                    Add(elem, K_VW2.vDiaOfDiaElemRel);
                    Add(elem, K_VW2.vBaseElemOfLinkAssocations);
                    Add(elem, K_VW2.vRelatedLinkElemOfLinkAssocations);
                }

                if (elem is PRDiaNode)
                {
                    Add(elem, K_CW2.aPRDiaNodeTransposition);
                    Add(elem, K_CW2.aPRDiaNodeN);
                    Add(elem, K_CW2.aPRDiaNodeSize);
                    Add(elem, K_CW2.aDiaElemPos);
                    Add(elem, K_VW2.vAssignedDiaElemRel);
                    Add(elem, K_VW2.vPartOfAssociation);
                }

                if (elem is PRPresContent)
                {
                    Add(elem, K_VW2.vDiaContAssoc);
                }

                // Order inside the loop does not matter, since each Add only touches the pending
                // sets and never the results.
                if (elem is ELContAsgnAble)
                {
                    Add(elem, K_CW2.aState);
                }
            }

            // Step three: sends everything queued above, together with anything queued earlier
            // through the public Add, as one attribute batch and one view batch.
            Fill();
        }

        /// <summary>
        /// Fetches one view key in a single server call for every element that is an instance of
        /// the given type, subtypes included via IsInstanceOfType. Each answer replaces any earlier
        /// _dictView entry for that element and key. Every non-null related element that comes back
        /// is added to listAll, which is how Fill(roots) widens its set.
        /// </summary>
        private void AddBulk(ref HashSet<ELElement> listAll, Type type, K_VW2 vw2)
        {
            // The Where is evaluated by the ToList inside GetArgViewBulkIn before the loop below
            // adds to listAll. The set is therefore not enumerated while it changes, which would
            // otherwise throw InvalidOperationException.
            List<ARG_ViewBulkIn> allReqs = new List<ARG_ViewBulkIn>
            {
                GetArgViewBulkIn(vw2, listAll.Where(type.IsInstanceOfType))
            };

            foreach (ARG_ViewBulkResult reqAns in ELElementHelper.GetViewBulkSequence(_context, allReqs))
            {
                foreach (ARG_ViewBulkResultMap aMap in reqAns.SeqResultMap)
                {
                    if (!_dictView.ContainsKey(aMap.OhElem))
                    {
                        _dictView[aMap.OhElem] = new Dictionary<K_VW2, List<ELElement>>();
                    }
                    // A new list is stored instead of the result sequence itself. It keeps any
                    // null entries; only the loop below skips them when extending listAll.
                    List<ELElement> result = new List<ELElement>();
                    if (aMap.SeqResult.Any())
                    {
                        result.AddRange(aMap.SeqResult);
                    }

                    _dictView[aMap.OhElem][vw2] = result;

                    foreach (ELElement element in aMap.SeqResult)
                    {
                        if (element != null)
                        {
                            if (!listAll.Contains(element))
                            {
                                listAll.Add(element);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one bulk view request for a group of elements. Duplicates and nulls are removed
        /// first, so [a, a, null, b] becomes [a, b]. The flag r is false for the seven keys listed
        /// and true for every other key. The other ARG_View arguments are fixed values shared with
        /// the single-element overload, so a change has to be made in both.
        /// </summary>
        static ARG_ViewBulkIn GetArgViewBulkIn(K_VW2 vw2, IEnumerable<ELElement> listElement)
        {
            bool r = (K_VW2.vElemsOnParticipantConstraint != vw2 &&
                      K_VW2.vChildElem != vw2 &&
                      K_VW2.vDiaElemsNode != vw2 &&
                      K_VW2.vElemsOnRef != vw2 &&
                      K_VW2.vPresContAssoc != vw2 &&
                      K_VW2.vConditionIncomingFromBPSequenceFlowNode != vw2 &&
                      K_VW2.vKindOfPackagedElement != vw2); // to get full path of element from diagram

            ARG_ViewBulkIn req = new ARG_ViewBulkIn
            {
                SeqElem = listElement.Distinct().Where(x => x != null).ToList(),
                ValView = new ARG_View(
                    elComplement: null,
                    tElement: typeof(ELElement),
                    vWhat: vw2,
                    diagramID: null,
                    option: 0,
                    seqAddiVWhat: 0,
                    bufferMode: 0,
                    bContentByTime: false,
                    bEditDiaInResultView: r,
                    dEffectiveTime: 10000007,
                    elParent: null,
                    bUseFullContext: false
                )
            };
            return req;
        }

        /// <summary>
        /// Single-element form used by the on-demand getters. Unlike the group form it does no
        /// filtering; the getters keep null out by returning early on a null element.
        /// </summary>
        static ARG_ViewBulkIn GetArgViewBulkIn(K_VW2 vw2, ELElement element)
        {
            bool r = (K_VW2.vElemsOnParticipantConstraint != vw2 &&
                      K_VW2.vChildElem != vw2 &&
                      K_VW2.vDiaElemsNode != vw2 &&
                      K_VW2.vElemsOnRef != vw2 &&
                      K_VW2.vPresContAssoc != vw2 &&
                      K_VW2.vConditionIncomingFromBPSequenceFlowNode != vw2 &&
                      K_VW2.vKindOfPackagedElement != vw2); // to get full path of element from diagram

            ARG_ViewBulkIn req = new ARG_ViewBulkIn
            {
                SeqElem = new List<ELElement> { element },
                ValView = new ARG_View(
                    elComplement: null,
                    tElement: typeof(ELElement),
                    vWhat: vw2,
                    diagramID: null,
                    option: 0,
                    seqAddiVWhat: 0,
                    bufferMode: 0,
                    bContentByTime: false,
                    bEditDiaInResultView: r,
                    dEffectiveTime: 10000007,
                    elParent: null,
                    bUseFullContext: false
                )
            };
            return req;
        }

        /// <summary>
        /// Flushes both pending queues, attributes first and views second. For each attribute key,
        /// the pending elements are split into text kinds (MMText, MMLabel, MMTextValue) and the
        /// rest. The two groups go out with a different last ARG_InfoIn argument: 0 for text kinds,
        /// 1 otherwise. The fourth argument is 33 for aUUID and 0 for every other key, the same
        /// values the single-element getters send.
        /// </summary>
        public void Fill()
        {
            List<ARG_InfoBulkIn> aReq = new List<ARG_InfoBulkIn>();
            foreach ((K_CW2 kCw2, HashSet<ELElement> hashSet) in _dictOpenInfo)
            {
                // Null entries are dropped so they never reach a request.
                List <ELElement> elemTextNotInclude = hashSet.Distinct().Where(x => x != null)
                    .Where(x => !(x is MMText || x is MMLabel || x is MMTextValue)).ToList();
                // An empty group sends no request, so a key whose pending set holds nothing usable
                // adds nothing to aReq.
                if (elemTextNotInclude.Any()) 
                {
                    ARG_InfoBulkIn aInfoBulkIn2 = new ARG_InfoBulkIn
                    {
                        ValInfoIn = new ARG_InfoIn(null, kCw2, null, kCw2.Equals(K_CW2.aUUID) ? 33 : 0, 0, 0, 1),
                        SeqElem = elemTextNotInclude
                    };
                    aReq.Add(aInfoBulkIn2);
                }

                List<ELElement> elemTextInclude = hashSet.Distinct().Where(x => x != null)
                    .Where(x => x is MMText || x is MMLabel || x is MMTextValue).ToList();
                if (elemTextInclude.Any())
                {
                    ARG_InfoBulkIn aInfoBulkIn1 = new ARG_InfoBulkIn
                    {
                        ValInfoIn = new ARG_InfoIn(null, kCw2, null, kCw2.Equals(K_CW2.aUUID) ? 33 : 0, 0, 0, 0),
                        SeqElem = elemTextInclude
                    };
                    aReq.Add(aInfoBulkIn1);
                }
            }
            if (aReq.Any())
            {
                // The queue is cleared before the server call. If that call throws, the queued
                // pairs are neither pending nor cached, and the getters fetch them one at a time
                // on their next miss.
                _dictOpenInfo.Clear();
                List<ARG_InfoBulkResult> reqAnss = ELElementHelper.GetInfoBulkSequence(_context, aReq);

                foreach (ARG_InfoBulkResult reqAns in reqAnss)
                {
                    // Answers are matched to keys through the key echoed in ValInfoIn, not by
                    // their position in aReq.
                    K_CW2 cw2 = reqAns.ValInfoIn.CWhat;

                    foreach (ARG_InfoBulkResultMap aResMap in reqAns.SeqResultMap)
                    {
                        ELElement el = aResMap.OhElem;

                        // The first non-empty sequence, checked in the order string, long,
                        // boolean, point, decides what is stored. Strings, longs and booleans keep
                        // only their first item; points keep the whole list. An answer with all
                        // four sequences empty stores nothing, so the pair stays uncached and a
                        // later getter call asks the server again.
                        if (aResMap.ValResult.SeqString.Any())
                        {
                            if (!_dictInfo.ContainsKey(el))
                            {
                                _dictInfo[el] = new Dictionary<K_CW2, object>();
                            }
                            // An existing value is never overwritten; the first stored value for
                            // the element and key stays.
                            if (!_dictInfo[el].ContainsKey(cw2))
                            {
                                _dictInfo[el][cw2] = aResMap.ValResult.SeqString.FirstOrDefault();
                            }
                        }
                        else if (aResMap.ValResult.SeqLong.Any())
                        {
                            if (!_dictInfo.ContainsKey(el))
                            {
                                _dictInfo[el] = new Dictionary<K_CW2, object>();
                            }
                            if (!_dictInfo[el].ContainsKey(cw2))
                            {
                                _dictInfo[el][cw2] = aResMap.ValResult.SeqLong.FirstOrDefault();
                            }
                        }
                        else if (aResMap.ValResult.SeqBoolean.Any())
                        {
                            if (!_dictInfo.ContainsKey(el))
                            {
                                _dictInfo[el] = new Dictionary<K_CW2, object>();
                            }
                            if (!_dictInfo[el].ContainsKey(cw2))
                            {
                                _dictInfo[el][cw2] = aResMap.ValResult.SeqBoolean.FirstOrDefault();
                            }
                        }
                        else if (aResMap.ValResult.SeqPoint.Any())
                        {
                            if (!_dictInfo.ContainsKey(el))
                            {
                                _dictInfo[el] = new Dictionary<K_CW2, object>();
                            }

                            if (!_dictInfo[el].ContainsKey(cw2))
                            {
                                _dictInfo[el][cw2] = aResMap.ValResult.SeqPoint;
                            }
                        }
                    }
                }
            }

            // One view request per pending key; GetArgViewBulkIn removes duplicates and nulls from
            // each set.
            List<ARG_ViewBulkIn> allReqs = new List<ARG_ViewBulkIn>();
            foreach ((K_VW2 kVw2, HashSet<ELElement> element) in _dictOpenView)
            {
                allReqs.Add(GetArgViewBulkIn(kVw2, element));
            }
            if (allReqs.Any())
            {
                // Cleared before the server call, the same as the attribute queue.
                _dictOpenView.Clear();
                foreach (ARG_ViewBulkResult reqAns in ELElementHelper.GetViewBulkSequence(_context, allReqs))
                {
                    // Each answer is stored under the key echoed back, replacing any earlier list
                    // for the same element and key. An empty answer is stored as an empty list.
                    K_VW2 vw2 = reqAns.ValView.VWhat;

                    foreach (ARG_ViewBulkResultMap aMap in reqAns.SeqResultMap)
                    {
                        ELElement el = aMap.OhElem;
                        if (!_dictView.ContainsKey(el))
                        {
                            _dictView[el] = new Dictionary<K_VW2, List<ELElement>>();
                        }
                        List<ELElement> result = new List<ELElement>();
                        if (aMap.SeqResult.Any())
                        {
                            result.AddRange(aMap.SeqResult);
                        }
                        _dictView[el][vw2] = result;
                    }
                }
            }
        }

        /// <summary>
        /// Returns an attribute as text. A cached string is returned as it is; any other cached
        /// value goes through ToString, so a stored true gives "True". On a miss it asks the server
        /// for just this element and key, caches the answer and returns it. The answer is the first
        /// string, else the first long as text, else the first boolean as text, else "". Null is
        /// returned only for a null element or when the answer has no entry for this element.
        /// </summary>
        public string Get(ELElement elElement, K_CW2 cw2)
        {
            if (elElement == null)
            {
                return null;
            }

            if (_dictInfo.ContainsKey(elElement))
            {
                Dictionary<K_CW2, object> dict = _dictInfo[elElement];
                if (dict?.ContainsKey(cw2) == true)
                {
                    object res = dict[cw2];
                    if (res == null)
                    {
                        return null;
                    }
                    if (res is string s)
                    {
                        return s;
                    }

                    if (res is int i)
                    {
                        return i.ToString();
                    }

                    if (res is bool b)
                    {
                        return b.ToString();
                    }

                    return res.ToString();
                }
            }

            // The context may still be unset if a getter is the first call made on the cache.
            if (_context == null)
            {
                _context = elElement.Context;
            }

            List<ARG_InfoBulkIn> aReq = new List<ARG_InfoBulkIn>();

            // Built with the same arguments Fill() would use, including the text-kind choice in
            // the last argument, so a value fetched here matches one fetched in bulk.
            ARG_InfoBulkIn aInfoBulkIn = new ARG_InfoBulkIn
            {
                ValInfoIn = new ARG_InfoIn(null, cw2, null, cw2.Equals(K_CW2.aUUID) ? 33 : 0, 0, 0, elElement is MMLabel || elElement is MMText || elElement is MMTextValue ? 0 : 1),
                SeqElem = new List<ELElement> { elElement }
            };

            aReq.Add(aInfoBulkIn);

            foreach (ARG_InfoBulkResult reqAns in ELElementHelper.GetInfoBulkSequence(_context, aReq))
            {
                // Answers for other keys or other elements are ignored.
                if (reqAns.ValInfoIn.CWhat == cw2)
                {
                    foreach (ARG_InfoBulkResultMap aResMap in reqAns.SeqResultMap)
                    {
                        string result = "";
                        if (aResMap.OhElem.Equals(elElement))
                        {
                            if (!_dictInfo.ContainsKey(elElement))
                            {
                                _dictInfo[elElement] = new Dictionary<K_CW2, object>();
                            }

                            if (aResMap.ValResult.SeqString.Any())
                            {
                                result = aResMap.ValResult.SeqString.FirstOrDefault();

                            }
                            else if (aResMap.ValResult.SeqLong.Any())
                            {
                                result = aResMap.ValResult.SeqLong.FirstOrDefault().ToString();
                            }
                            else if (aResMap.ValResult.SeqBoolean.Any())
                            {
                                result = aResMap.ValResult.SeqBoolean.FirstOrDefault().ToString();
                            }

                            // An entry that already exists is not replaced; the freshly read value
                            // is still returned to the caller.
                            if (!_dictInfo[elElement].ContainsKey(cw2))
                            {
                                _dictInfo[elElement][cw2] = result;
                            }

                            return result;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns an attribute as an int, or 0 for a null element or a missing answer. Cached ints
        /// are returned directly. Any other cached value is parsed from its text, so a stored 42 or
        /// "42" gives 42. Text that is not a whole number makes int.Parse throw FormatException,
        /// and a value outside the int range throws OverflowException.
        /// </summary>
        public int GetInt(ELElement elElement, K_CW2 cw2)
        {
            if (elElement == null)
            {
                return 0;
            }

            if (_dictInfo.ContainsKey(elElement))
            {
                Dictionary<K_CW2, object> dict = _dictInfo[elElement];
                if (dict?.ContainsKey(cw2) == true)
                {
                    object res = dict[cw2];
                    if (res == null)
                    {
                        return 0;
                    }

                    if (res is int i)
                    {
                        return i;
                    }

                    return int.Parse(res.ToString() ?? string.Empty);
                }
            }

            if (_context == null)
            {
                _context = elElement.Context;
            }

            List<ARG_InfoBulkIn> aReq = new List<ARG_InfoBulkIn>();

            ARG_InfoBulkIn aInfoBulkIn = new ARG_InfoBulkIn
            {
                ValInfoIn = new ARG_InfoIn(null, cw2, null, cw2.Equals(K_CW2.aUUID) ? 33 : 0, 0, 0, elElement is MMLabel || elElement is MMText || elElement is MMTextValue ? 0 : 1),
                SeqElem = new List<ELElement> { elElement }
            };

            aReq.Add(aInfoBulkIn);

            foreach (ARG_InfoBulkResult reqAns in ELElementHelper.GetInfoBulkSequence(_context, aReq))
            {
                if (reqAns.ValInfoIn.CWhat == cw2)
                {
                    foreach (ARG_InfoBulkResultMap aResMap in reqAns.SeqResultMap)
                    {
                        int res = 0;
                        if (aResMap.OhElem.Equals(elElement))
                        {
                            if (!_dictInfo.ContainsKey(elElement))
                            {
                                _dictInfo[elElement] = new Dictionary<K_CW2, object>();
                            }

                            // Only the long sequence is read here, so an answer carrying only text
                            // or booleans gives 0 and caches 0.
                            if (aResMap.ValResult.SeqLong.Any())
                            {
                                res = aResMap.ValResult.SeqLong.FirstOrDefault();
                            }

                            if (!_dictInfo[elElement].ContainsKey(cw2))
                            {
                                // The cached entry is an int, so a later GetInt takes the direct
                                // path and Get returns its decimal text.
                                _dictInfo[elElement][cw2] = res;
                            }

                            return res;
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns the first point of an attribute, or (0,0) for a null element, an empty answer or
        /// no answer. A cached point list gives its first item, which is the default Point when
        /// that list is empty. Any other cached value is parsed from its text with Point.Parse.
        /// </summary>
        public Point GetPoint(ELElement elElement, K_CW2 cw2)
        {
            if (elElement == null)
            {
                return new Point(0,0);
            }

            if (_dictInfo.ContainsKey(elElement))
            {
                Dictionary<K_CW2, object> dict = _dictInfo[elElement];
                if (dict?.ContainsKey(cw2) == true)
                {
                    object res = dict[cw2];

                    if (res == null)
                    {
                        return new Point(0, 0);
                    }

                    if (res is List<Point> p)
                    {
                        return p.FirstOrDefault();
                    }

                    return Point.Parse(res.ToString(), null);
                }
            }

            if (_context == null)
            {
                _context = elElement.Context;
            }

            List<ARG_InfoBulkIn> aReq = new List<ARG_InfoBulkIn>();

            ARG_InfoBulkIn aInfoBulkIn = new ARG_InfoBulkIn
            {
                ValInfoIn = new ARG_InfoIn(null, cw2, null, cw2.Equals(K_CW2.aUUID) ? 33 : 0, 0, 0, elElement is MMLabel || elElement is MMText || elElement is MMTextValue ? 0 : 1),
                SeqElem = new List<ELElement> { elElement }
            };

            aReq.Add(aInfoBulkIn);

            foreach (ARG_InfoBulkResult reqAns in ELElementHelper.GetInfoBulkSequence(_context, aReq))
            {
                if (reqAns.ValInfoIn.CWhat == cw2)
                {
                    foreach (ARG_InfoBulkResultMap aResMap in reqAns.SeqResultMap)
                    {
                        List<Point> res = new List<Point>();
                        if (aResMap.OhElem.Equals(elElement))
                        {
                            if (!_dictInfo.ContainsKey(elElement))
                            {
                                _dictInfo[elElement] = new Dictionary<K_CW2, object>();
                            }

                            if (aResMap.ValResult.SeqPoint.Any())
                            {
                                // The whole point list is cached, so a later GetPoints for the
                                // same pair returns every point, not only the first.
                                res = aResMap.ValResult.SeqPoint;
                            }
                            if (!_dictInfo[elElement].ContainsKey(cw2))
                            {
                                _dictInfo[elElement][cw2] = res;
                            }

                            if (res.Any())
                            {
                                return res.FirstOrDefault();
                            }

                            return new Point(0, 0);
                        }
                    }
                }
            }

            return new Point(0, 0);
        }

        /// <summary>
        /// Returns all points of an attribute. A cached value that is not a point list, such as
        /// text stored by Get for the same key, gives an empty list rather than being parsed. A
        /// cached list is returned as the same object held in the cache, so a caller that changes
        /// it changes the cache.
        /// </summary>
        public List<Point> GetPoints(ELElement elElement, K_CW2 cw2)
        {
            if (elElement == null)
            {
                return new List<Point>();
            }

            if (_dictInfo.ContainsKey(elElement))
            {
                Dictionary<K_CW2, object> dict = _dictInfo[elElement];
                if (dict?.ContainsKey(cw2) == true)
                {
                    object res = dict[cw2];

                    if (res == null)
                    {
                        return new List<Point>();
                    }

                    if (res is List<Point> p)
                    {
                        return p;
                    }

                    return new List<Point>();
                }
            }

            if (_context == null)
            {
                _context = elElement.Context;
            }

            List<ARG_InfoBulkIn> aReq = new List<ARG_InfoBulkIn>();

            ARG_InfoBulkIn aInfoBulkIn = new ARG_InfoBulkIn
            {
                ValInfoIn = new ARG_InfoIn(null, cw2, null, cw2.Equals(K_CW2.aUUID) ? 33 : 0, 0, 0, elElement is MMLabel || elElement is MMText || elElement is MMTextValue ? 0 : 1),
                SeqElem = new List<ELElement> { elElement }
            };

            aReq.Add(aInfoBulkIn);

            foreach (ARG_InfoBulkResult reqAns in ELElementHelper.GetInfoBulkSequence(_context, aReq))
            {
                if (reqAns.ValInfoIn.CWhat == cw2)
                {
                    foreach (ARG_InfoBulkResultMap aResMap in reqAns.SeqResultMap)
                    {
                        List<Point> res = new List<Point>();
                        if (aResMap.OhElem.Equals(elElement))
                        {
                            if (!_dictInfo.ContainsKey(elElement))
                            {
                                _dictInfo[elElement] = new Dictionary<K_CW2, object>();
                            }

                            if (aResMap.ValResult.SeqPoint.Any())
                            {
                                // The stored list is the one carried by the answer, so the cache
                                // and the caller share that object.
                                res = aResMap.ValResult.SeqPoint;
                            }
                            if (!_dictInfo[elElement].ContainsKey(cw2))
                            {
                                _dictInfo[elElement][cw2] = res;
                            }

                            if (res.Any())
                            {
                                return res;
                            }

                            return new List<Point>();
                        }
                    }
                }
            }

            return new List<Point>();
        }

        /// <summary>
        /// Returns an attribute as a flag. Cached bools are returned as they are, strings give true
        /// when non-empty, and ints give true when non-zero. On a miss only the boolean sequence of
        /// the answer is read, so an answer holding only text or numbers gives false and caches
        /// false.
        /// </summary>
        public bool Is(ELElement elElement, K_CW2 cw2)
        {
            if (elElement == null)
            {
                return false;
            }

            if (_dictInfo.ContainsKey(elElement))
            {
                Dictionary<K_CW2, object> dict = _dictInfo[elElement];
                if (dict?.ContainsKey(cw2) == true)
                {
                    object res = dict[cw2];
                    if (res == null)
                    {
                        return false;
                    }

                    if (res is string s)
                    {
                        return !string.IsNullOrEmpty(s);
                    }

                    if (res is bool b)
                    {
                        return b;
                    }

                    if (res is int n)
                    {
                        return n != 0;
                    }

                    return string.IsNullOrEmpty(res.ToString());
                }
            }

            if (_context == null)
            {
                _context = elElement.Context;
            }

            List<ARG_InfoBulkIn> aReq = new List<ARG_InfoBulkIn>();

            ARG_InfoBulkIn aInfoBulkIn = new ARG_InfoBulkIn
            {
                ValInfoIn = new ARG_InfoIn(null, cw2, null, cw2.Equals(K_CW2.aUUID) ? 33 : 0, 0, 0, elElement is MMLabel || elElement is MMText || elElement is MMTextValue ? 0 : 1),
                SeqElem = new List<ELElement> { elElement }
            };

            aReq.Add(aInfoBulkIn);

            foreach (ARG_InfoBulkResult reqAns in ELElementHelper.GetInfoBulkSequence(_context, aReq))
            {
                if (reqAns.ValInfoIn.CWhat == cw2)
                {
                    foreach (ARG_InfoBulkResultMap aResMap in reqAns.SeqResultMap)
                    {
                        bool result = false;
                        if (aResMap.OhElem.Equals(elElement))
                        {
                            if (!_dictInfo.ContainsKey(elElement))
                            {
                                _dictInfo[elElement] = new Dictionary<K_CW2, object>();
                            }

                            if (aResMap.ValResult.SeqBoolean.Any())
                            {
                                result = aResMap.ValResult.SeqBoolean.FirstOrDefault();
                            }
                            if (!_dictInfo[elElement].ContainsKey(cw2))
                            {
                                _dictInfo[elElement][cw2] = result;
                            }

                            return result;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first related element of a view, or null when the element is null, the view
        /// is empty or the answer has no entry for the element. A miss fetches the view for this
        /// element alone and caches the full list, so a later GetList for the same pair needs no
        /// server call.
        /// </summary>
        public ELElement Get(ELElement elElement, K_VW2 vw2)
        {
            if (elElement == null)
            {
                return null;
            }

            if (_dictView.ContainsKey(elElement))
            {
                Dictionary<K_VW2, List<ELElement>> dict = _dictView[elElement];
                if (dict?.ContainsKey(vw2) == true)
                {
                    List<ELElement> res = dict[vw2];
                    // A cached empty list gives null through FirstOrDefault.
                    return res?.FirstOrDefault();
                }
            }

            if (_context == null)
            {
                _context = elElement.Context;
            }

            List<ARG_ViewBulkIn> aReq = new List<ARG_ViewBulkIn>
            {
                GetArgViewBulkIn(vw2, elElement)
            };
            foreach (ARG_ViewBulkResult reqAns in ELElementHelper.GetViewBulkSequence(_context, aReq))
            {
                if (reqAns.ValView.VWhat == vw2)
                {                        
                    foreach (ARG_ViewBulkResultMap aMap in reqAns.SeqResultMap)
                    {
                        if (aMap.OhElem.Equals(elElement))
                        {
                            if (!_dictView.ContainsKey(elElement))
                            {
                                _dictView[elElement] = new Dictionary<K_VW2, List<ELElement>>();
                            }
                            List<ELElement> result = new List<ELElement>();
                            if (aMap.SeqResult.Any())
                            {
                                result.AddRange(aMap.SeqResult);
                            }

                            // Stored even when empty, so a second lookup of an empty view is
                            // answered from the cache.
                            _dictView[elElement][vw2] = result;

                            return result.FirstOrDefault();
                        }
                    }
                }                    
            }

            return null;
        }

        /// <summary>
        /// Returns the whole related-element list for a view. The cached list object itself is
        /// returned, so changes a caller makes to it show up in every later Get, GetList or
        /// GetElement for the same pair. A miss fetches and stores the view the same way
        /// Get(ELElement, K_VW2) does.
        /// </summary>
        public List<ELElement> GetList(ELElement elElement, K_VW2 vw2)
        {
            if (elElement == null)
            {
                return new List<ELElement>();
            }
            if (_dictView.ContainsKey(elElement))
            {
                Dictionary<K_VW2, List<ELElement>> dict = _dictView[elElement];
                if (dict?.ContainsKey(vw2) == true)
                {
                    List<ELElement> res = dict[vw2];
                    if (res == null)
                    {
                        return new List<ELElement>();
                    }

                    return res;
                }
            }

            if (_context == null)
            {
                _context = elElement.Context;
            }

            List<ARG_ViewBulkIn> aReq = new List<ARG_ViewBulkIn>
            {
                GetArgViewBulkIn(vw2, elElement)
            };
            foreach (ARG_ViewBulkResult reqAns in ELElementHelper.GetViewBulkSequence(_context, aReq))
            {
                if (reqAns.ValView.VWhat == vw2)
                {
                    foreach (ARG_ViewBulkResultMap aMap in reqAns.SeqResultMap)
                    {
                        if (aMap.OhElem.Equals(elElement))
                        {
                            if (!_dictView.ContainsKey(elElement))
                            {
                                _dictView[elElement] = new Dictionary<K_VW2, List<ELElement>>();
                            }
                            List<ELElement> result = new List<ELElement>();
                            if (aMap.SeqResult.Any())
                            {
                                result.AddRange(aMap.SeqResult);
                            }

                            // An empty answer is cached as an empty list, so repeated lookups of
                            // that view cost no further server call.
                            _dictView[elElement][vw2] = result;

                            return result;
                        }
                    }
                }
            }

            return new List<ELElement>();
        }

        /// <summary>
        /// Gives the same first-element result as Get(ELElement, K_VW2), but through GetList. A
        /// view holding [a, b] gives a, and an empty view gives null.
        /// </summary>
        public ELElement GetElement(ELElement elElement, K_VW2 vw2)
        {
            return GetList(elElement, vw2).FirstOrDefault();
        }

        /// <summary>
        /// Empties both queues, both result maps and both identifier maps, so identifiers start
        /// over and may go to other elements after this. _context is not reset, so later calls keep
        /// the first context seen.
        /// </summary>
        public void Clear()
        {
            _dictOpenInfo.Clear();
            _dictInfo.Clear();
            _dictOpenView.Clear();
            _dictView.Clear();
            _dictIdElem.Clear();
            _dictElemId.Clear();
        }

        /// <summary>
        /// Returns an identifier that is unique among all identifiers handed out since the last
        /// Clear, and the same identifier on every later call for the same element. The candidate
        /// is a name taken from the physical model name when the mode flag allows it and the name
        /// is a valid identifier. Otherwise, or when another element already owns that name, it is
        /// "_" followed by the element's UUID. A numbered suffix settles any clash left after that.
        /// </summary>
        public string GetUniqueId(ELElement elElement)
        {
            if (elElement == null)
            {
                return string.Empty;
            }

            if (_dictElemId.ContainsKey(elElement))
            {
                return _dictElemId[elElement];
            }

            string name = string.Empty;
            string guid = string.Empty;

            // Read through Get, so it is served from the cache when Fill(roots) has queued
            // aLatestVersionUniqueID for ELUUIDAble elements. For other elements guid stays empty.
            if (elElement is ELUUIDAble)
            {
                guid = Get(elElement, K_CW2.aLatestVersionUniqueID);
            }

            // When UseInnovatorId is set, name stays empty here and the identifier falls through
            // to the UUID form.
            if (!BPMNDefinitions.Mode.UseInnovatorId)
            {
                string physicalModelName = string.Empty;
                if (elElement is BCBaseElement)
                {
                    physicalModelName = Get(elElement, K_CW2.aBCBaseElementPhysicalModelName);
                }

                if (!string.IsNullOrEmpty(physicalModelName))
                {
                    // A value longer than 36 characters with '|' at index 36 is read as 36
                    // characters of UUID, the bar, then a name. For example, a 43-character value
                    // splits into its first 36 characters and the 6 after the bar. Those 6 are
                    // used only if the 36-character part equals this element's UUID; otherwise
                    // name stays empty. Without a bar at index 36 the whole value is used.
                    if (physicalModelName.Length > 36)
                    {
                        string guidString = physicalModelName.Substring(0, 36);
                        if (physicalModelName.Substring(36, 1).Equals("|"))
                        {
                            string nameString = physicalModelName.Substring(37);
                            if (string.Equals(guidString, guid))
                            {
                                name = nameString;
                            }
                        }
                        else
                        {
                            name = physicalModelName;
                        }
                    }
                    else
                    {
                        // Values of 36 characters or fewer are used whole.
                        name = physicalModelName;
                    }
                }

                // The name must start with a letter or underscore and go on with letters, digits,
                // '-', '.' or '_'. "Task_1" passes, while "1Task" or "Task 1" is emptied. An empty
                // name also fails the match and stays empty.
                Regex regex = new Regex(@"\A[_A-Za-z][-._A-Za-z0-9]*\z");

                if (!regex.IsMatch(name))
                {
                    name = string.Empty;
                }
            }

            // A name already owned by another element is given up for the UUID form; the element
            // that owns it keeps it.
            if (_dictIdElem.ContainsKey(name) && !_dictIdElem[name].Equals(elElement))
            {
                name = string.Empty;
            }

            if (string.IsNullOrEmpty(name))
            {
                // With an empty UUID this yields just "_".
                name = "_" + guid;
            }

            if (string.IsNullOrEmpty(name))
            {
                name = elElement.ToString()?.Replace(' ', '_') ?? string.Empty;
            }

            // Suffixes start at 0 and are added to the unsuffixed name. If the candidate "_g" (g
            // being the UUID) belongs to another element, this element gets "_g-0", or "_g-1" when
            // "_g-0" is taken too. The loop stops early when the candidate already belongs to this
            // element.
            int i = 0;
            string rawName = name;

            while (_dictIdElem.ContainsKey(name))
            {
                if (_dictIdElem[name].Equals(elElement))
                {
                    break;
                }
                name = rawName + "-" + i;
                i++;
            }

            // Both maps are written only when their entry is missing, so an element's first
            // identifier and a name's first owner are never replaced.
            if (!_dictIdElem.ContainsKey(name))
            {
                _dictIdElem.Add(name, elElement);
            }

            if (!_dictElemId.ContainsKey(elElement))
            {
                _dictElemId.Add(elElement, name);
            }

            return name;
        }
    }
}
