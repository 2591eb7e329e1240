/*
 * Keeps one export object per model item in a static map and builds the object tree from that map.
 * FindOrCreateElement returns a known object or lets CreateElement choose a subclass from the
 * item's runtime type. CreateElement registers the new object, then recursively creates its
 * children and its additional items. Because registration comes before the recursion, an item
 * reached again through its own children resolves to the existing object instead of being created
 * twice. Items reached as children get a Parent, and GetTopLevelElements returns the rest in
 * sorted order. Clear resets the maps and BPMNShape's state, and every entry point calls Init
 * first so the maps exist.
 */
using SOLNONEX.Innovator.API.icw2bp;
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.icw2diagram;
using SOLNONEX.Innovator.API.icw2bs;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    internal static class BPMNModelElementFactory
    {
        /// <summary>
        /// One export object per model item; filled only by AddExportedElement and read by
        /// FindElement and GetTopLevelElements.
        /// </summary>
        private static Dictionary<ELElement, BPMNModelElement> _knownElements;

        /// <summary>
        /// Created and cleared together with the map above.
        /// </summary>
        private static Dictionary<string, ELElement> _dictionaryIdsElem;

        /// <summary>
        /// An element is top-level when IsTopLevel returns true, which in the base means no Parent
        /// was set while building. The list is sorted with CompareTo, so output order follows
        /// SortLevel, ContSortOrder and id.
        /// </summary>
        internal static List<BPMNModelElement> GetTopLevelElements()
        {
            Init();
            var result = _knownElements.Values.Where(value => value.IsTopLevel()).ToList();
            result.Sort();
            return result;
        }

        /// <summary>
        /// Empties both maps and the shape state, so the next export starts with no known elements;
        /// without this, items from an earlier run would be found again and reused.
        /// </summary>
        internal static void Clear()
        {
            Init();
            _knownElements.Clear();
            _dictionaryIdsElem.Clear();
            BPMNShape.Clear();
        }

        /// <summary>
        /// Drops the item's export object from the map only; the object stays in any parent's child
        /// list.
        /// </summary>
        internal static void RemoveElement(ELElement ohElem)
        {
            Init();
            if (FindElement(ohElem) != null)
            {
                _knownElements.Remove(ohElem);
            }
        }

        /// <summary>
        /// Looking up before creating keeps duplicate keys out of the map, which AddExportedElement
        /// relies on because Dictionary.Add throws on a repeated key. Returns null for item types
        /// that CreateElement does not handle.
        /// </summary>
        internal static BPMNModelElement FindOrCreateElement(ELElement ohElem)
        {
            Init();
            var ret = FindElement(ohElem);

            if (ret != null)
            {
                return ret;
            }

            ret = CreateElement(ohElem);
            return ret;
        }

        /// <summary>
        /// Makes sure the referenced item has its own registered export object, then returns a
        /// separate BPMNQName that carries the name and sort level. That wrapper is not in the map,
        /// so FindElement never returns it and GetTopLevelElements never lists it.
        /// </summary>
        internal static BPMNModelElement CreateReferenceElement(ELElement ohElem, string qName, int sortLevel)
        {
            Init();
            FindOrCreateElement(ohElem);
            return new BPMNQName(ohElem, qName, sortLevel);
        }

        /// <summary>
        /// Returns null for items that have no export object yet.
        /// </summary>
        internal static BPMNModelElement FindElement(ELElement ohElem)
        {
            Init();
            if (_knownElements.ContainsKey(ohElem))
            {
                return _knownElements[ohElem];
            }

            return null;
        }

        /// <summary>
        /// Picks the subclass by testing the item's type in a fixed order, so an item that passes
        /// several tests gets the first match; for example, BPGroupArtifact items are caught before
        /// the BPArtifact test.
        /// </summary>
        private static BPMNModelElement CreateElement(ELElement ohElem)
        {
            BPMNModelElement ret;

            if(ohElem is BPCollaboration)
            {
                ret = new BPMNCollaboration(ohElem);
            }
            else if (ohElem is BPProcess)
            {
                ret = new BPMNProcess(ohElem);
            }
            else if (ohElem is BPGlobalTask)
            {
                ret = new BPMNGlobalTask(ohElem);
            }
            else if (ohElem is BPTaskNode)
            {
                ret = new BPMNTask(ohElem);
            }
            else if (ohElem is BPSubProcess)
            {
                ret = new BPMNSubProcess(ohElem);
            }
            else if (ohElem is BPEventNode)
            {
                ret = new BPMNEvent(ohElem);
            }
            else if (ohElem is BPGateway)
            {
                ret = new BPMNGateway(ohElem);
            }
            else if (ohElem is BPMessage)
            {
                ret = new BPMNMessage(ohElem);
            }
            else if (ohElem is BPOperation)
            {
                ret = new BPMNOperation(ohElem);
            }
            else if (ohElem is BPEscalation)
            {
                ret = new BPMNEscalation(ohElem);
            }
            else if (ohElem is BPError)
            {
                ret = new BPMNError(ohElem);
            }
            else if (ohElem is BPEventDefinition)
            {
                ret = new BPMNEventDefinition(ohElem);
            }
            else if (ohElem is BPSignal)
            {
                ret = new BPMNSignal(ohElem);
            }
            else if (ohElem is BPDataObject)
            {
                var dataObject = (BPDataObject)ohElem;
                // Data objects with container type 4 are exported as data store references and all
                // others as data objects.
                if (Cache.Instance.GetInt(dataObject, K_CW2.BP_CONTAINEROBJTYPE) == 4)
                {
                    ret = new BPMNDataStoreReference(dataObject);
                }
                else
                {
                    ret = new BPMNDataObject(dataObject);
                }
            }
            else if (ohElem is BPDataStore)
            {
                ret = new BPMNDataStore(ohElem);
            }
            else if (ohElem is BPParticipant)
            {
                ret = new BPMNParticipant(ohElem);
            }
            else if (ohElem is BPMessageFlow)
            {
                ret = new BPMNMessageFlow(ohElem);
            }
            else if (ohElem is BPLaneSet)
            {
                ret = new BPMNLaneSet(ohElem);
            }
            else if (ohElem is BPLane)
            {
                ret = new BPMNLane(ohElem);
            }
            else if (ohElem is BPAssociationArtifact || ohElem is MECommentAssign)
            {
                ret = new BPMNAssociationArtifact(ohElem);
            }
            else if (ohElem is BPDia)
            {
                ret = new BPMNDia(ohElem);
            }
            else if (ohElem is BPItemDefinition)
            {
                ret = new BPMNItemDefinition(ohElem);
            }
            else if (ohElem is BPInterface)
            {
                ret = new BPMNInterface(ohElem);
            }
            else if (ohElem is BPSupportsRel)
            {
                ret = new BPMNSupportsRel(ohElem);
            }
            else if (ohElem is BPDataIOAssociation)
            {
                ret = new BPMNDataAssociation(ohElem);
            }
            else if (ohElem is BPSequenceFlow)
            {
                ret = new BPMNSequenceFlow(ohElem);
            }
            else if (ohElem is MEComment)
            {
                ret = new BPMNTextAnnotation(ohElem);
            }
            else if (ohElem is BPGroupArtifact)
            {
                ret = new BPMNGroup(ohElem);
            }
            else if (ohElem is BPArtifact)
            {
                ret = new BPMNArtifact(ohElem);
            }
            else if (ohElem is BPActivityResource)
            {
                ret = new BpmnActivityResource(ohElem);
            }
            else if (ohElem is BPResourceAtProcess)
            {
                ret = new BpmnResourceAtProcess(ohElem);
            }
            else if (ohElem is BPGlobalTaskResource)
            {
                ret = new BpmnGlobalTaskResource(ohElem);
            }
            else if (ohElem is MERefAbleAsResource)
            {
                ret = new BpmnResource(ohElem);
            }
            else if (ohElem is BSState)
            {
                ret = new BpmnState(ohElem);
            }
            else if (ohElem is BPParticipantEntity || ohElem is BPParticipantRole)
            {
                ret = new BPMNPartner(ohElem);
            }
            else if (ohElem is BPDiaViewNode)
            {
                // A view node whose BP_LANESET value is a PRDia becomes the plane; every other
                // view node becomes a shape.
                if (Cache.Instance.Get(ohElem, K_VW2.BP_LANESET) is PRDia) // Root Element, acts as a collaboration
                {
                    ret = new BPMNPlane(ohElem);
                }
                else if(ohElem is BPDiaProcessViewNode)
                {
                    ret = new BPMNShape(ohElem);
                }
                else
                {
                    ret = new BPMNShape(ohElem);
                }
            }
            else if (ohElem is BPDiaFlowNode || ohElem is BPDiaDataNode || ohElem is PRDiaNote ||
                     ohElem is BPDiaLaneNode || ohElem is BPDiaArtifactNode)
            {
                ret = new BPMNShape(ohElem);
            }
            else if (ohElem is BPDiaFlowEdge || ohElem is PRDiaNoteEdge ||
                ohElem is BPDiaAssocEdge || ohElem is BPDiaDataAssocEdge)
            {
                ret = new BPMNEdge(ohElem);
            }
            else
            {
                // Unhandled types yield null, and nothing is registered for them.
                ret = null;
            }


            if (ret != null)
            {
                // Registered before its children are processed, so a child that leads back to this
                // item finds it through FindElement and the recursion stops.
                AddExportedElement(ohElem, ret);
                var children = ret.GetChildren();
                if (children != null)
                {
                    foreach (ELElement child in children)
                    {
                        // A child may already exist from an earlier call; appending it anyway sets
                        // its Parent, which takes it out of the top-level list.
                        var childElem = FindOrCreateElement(child);
                        if (childElem != null)
                        {
                            ret.AppendChild(childElem);
                        }
                    }
                }
                var additional = ret.GetAdditionalElements();
                if (additional != null)
                {
                    // Additional items are only created and registered, not appended, so unless
                    // another element adopts them they appear as top-level.
                    foreach (ELElement lelem in additional)
                    {
                        FindOrCreateElement(lelem);
                    }
                }
            }


            return ret;
        }

        /// <summary>
        /// Lazy creation; each public method calls this first, so the maps exist even before any
        /// Clear.
        /// </summary>
        private static void Init()
        {
            if (_knownElements == null)
            {
                _knownElements = new Dictionary<ELElement, BPMNModelElement>();
            }
            if(_dictionaryIdsElem == null)
            {
                _dictionaryIdsElem = new Dictionary<string, ELElement>();
            }
        }

        private static void AddExportedElement(ELElement ohElem, BPMNModelElement bpmnElem)
        {
            _knownElements.Add(ohElem, bpmnElem);
        }

        private static IEnumerable<string> AddContent(PRPresContent ohPres)
        {
            var result = new List<string>();
            result.Add(" PRPresContent " + ((ELElement)ohPres).DisplayName);
            if(ohPres is PRDiaNode)
            {
                Point pos = Cache.Instance.GetPoint(ohPres, K_CW2.PR_POSITION);
                Point size = Cache.Instance.GetPoint(ohPres, K_CW2.PR_SIZE);
                result.Add("Position X:" + pos.X.ToString() + " Y " + pos.Y.ToString());
                result.Add("Size X:" + size.X.ToString() + " Y " + size.Y.ToString());
            }
            return result;
        }

        /// <summary>
        /// Uses the same Cache call as the element constructor, so the id returned here matches the
        /// id attribute written for that item.
        /// </summary>
        internal static string GetElemId(ELElement oh)
        {
            return Cache.Instance.GetUniqueId(oh);
        }
    }
}
