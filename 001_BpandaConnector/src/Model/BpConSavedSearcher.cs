/*
 * Answers connector requests about saved searches and the current selection, returning JSON
 * strings or SelectedElement lists. Execute deserializes one search request and runs it as a
 * SavedSearch. GetAll lists the model searches and the user's own searches. GetSelected sorts the
 * current site selection into process maps, processes and organisational elements. It then loads
 * their name, object id and label properties in one batch and registers each element in the
 * factory under its SelectedElement id. Each method reads the UUID flag from the config service
 * and falls back to false when the dependency service or the config service is absent.
 */
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Search;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Dependency;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2br;
using SOLNONEX.Innovator.API.icw2brdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2gc;
using SOLNONEX.Innovator.API.icw2gcdia;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Dialog.Public.Find;
using SOLNONEX.Innovator.Dialog.SelectSearches;
using SOLNONEX.Innovator.Dialog.Public.Configuration;
using SOLNONEX.Innovator.Util;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model
{
    internal class BpConSavedSearcher
    {
        private readonly ElementFactory _factory;
        private readonly IDependencyService _dep;
        internal BpConSavedSearcher(ElementFactory factory, IDependencyService dependencyService)
        {
            _factory = factory;
            _dep = dependencyService;
        }

        public string Execute(string jsonSearch)
        {
            var search = JsonHelper.Deserialize<Search.Search>(jsonSearch);

            // JSON that deserializes to null yields an empty JSON array instead of an error.
            if (search == null)
            {
                return "[]";
            }

            var useUuid = false;
            if (_dep!=null)
            {
                useUuid = _dep.GetDependency<IConfigService>()?.UseUuid ?? false;
            }

            var result = new SavedSearch(search.Id, useUuid);

            // search.Type is passed through unchanged; the search itself is driven by search.Id.
            return result.Execute(_factory, search.Type);
        }

        public string GetAll()
        {
            var result = new List<SavedSearch>();
            var useUuid = false;
            if (_dep != null)
            {
                useUuid = _dep.GetDependency<IConfigService>()?.UseUuid ?? false;
            }
            // Model searches get the prefix "model" and user searches the prefix "local" in front
            // of the display name, so a model search shown as "Open" becomes "modelOpen". This is
            // the argument position that Execute fills with search.Id.
            var allSearchesModel = FindService.Instance.GetModelSearchIdList(null);
            foreach (ADApplicationConfiguration search in allSearchesModel)
            {
                var dlgSelectSearchData = new DlgSelectSearchData(search, false);
                var item = new SavedSearch("model"+dlgSelectSearchData.DisplayName, useUuid);
                result.Add(item);
            }

            var allSearchesLocal = FindService.Instance.GetUserSearchList();
            foreach (string search in allSearchesLocal)
            {
                var dlgSelectSearchData = new DlgSelectSearchData(search, false);
                var item = new SavedSearch("local" + dlgSelectSearchData.DisplayName, useUuid);
                result.Add(item);
            }

            return JsonHelper.Serialize(result);
        }

        public List<SelectedElement> GetSelected()
        {

            // Three buckets collect the selection; the order in which they are later added fixes
            // the order of the output.
            var diaList = new List<ELUUIDAble>();
            var processList = new List<ELUUIDAble>();
            var orgList = new List<ELUUIDAble>();
            foreach (var item in Ino.Site.Selection.ToList())
            {
                ADClientAble selectedElement = item;

                // A selected diagram also pulls in every concept referenced by its concept nodes,
                // so those land in the organisational bucket without being selected.
                if (selectedElement is GCDia dia)
                {
                    diaList.Add(dia);

                    foreach (var node in dia.GetOwnedConceptNode())
                    {
                        var referencedConcepts = node.GetLogic<GCConcept>();
                        orgList.AddRange(referencedConcepts);
                    }
                    continue;
                }

                // A concept adds itself, plus its presentation diagram if that is a GCDia;
                // otherwise it adds every GCDia it is presented in.
                if (selectedElement is GCConcept concept)
                {
                    orgList.Add(concept);

                    var dia2 = concept.PresentationContext as GCDia;
                    if (dia2 != null)
                    {
                        diaList.Add(dia2);
                    }
                    else
                    {
                        var dias = concept.GetPresContext<GCDia>();
                        diaList.AddRange(dias);
                    }
                    continue;
                }

                // A flow element stands for its top-level container, but only when that container
                // is a BPProcess; otherwise it contributes nothing.
                if (selectedElement is BPFlowElement flowElement)
                {
                    if (!(flowElement.TopFlowElementContainer is BPProcess topFlowElementContainer)) continue;
                    processList.Add(topFlowElementContainer);
                    continue;
                }

                if (selectedElement is BPProcess process)
                {
                    processList.Add(process);
                    continue;
                }

                // Only participants whose master-view node is an expanded BPDiaParticipantNode
                // contribute their process; collapsed or differently presented participants are
                // skipped.
                if (selectedElement is BPCollaboration collaboration)
                {
                    foreach (var participant in collaboration.GetParticipant())
                    {
                        if (!(participant.PresentationInMasterView is BPDiaParticipantNode bpDiaParticipantNode))
                            continue;
                        if (bpDiaParticipantNode.IsExpanded)
                        {
                            processList.Add(participant.Process);
                        }
                    }
                    continue;
                }
                if (selectedElement is BPParticipant participant2)
                {
                    if (!(participant2.PresentationInMasterView is BPDiaParticipantNode
                        bpDiaParticipantNode2) || !bpDiaParticipantNode2.IsExpanded)
                        continue;
                    processList.Add(participant2.Process);
                    continue;
                }

                // A process diagram contributes the processes of its process view nodes and of the
                // participant nodes inside its collaboration view nodes, skipping nulls.
                if (selectedElement is BPDia bpDia)
                {


                    foreach (var viewNode in bpDia.GetOwnedViewNode<BPDiaProcessViewNode>())
                    {
                        var viewProcess = viewNode.Process;
                        if (viewProcess != null)
                            processList.Add(viewProcess);
                    }

                    foreach (var viewNode in bpDia.GetOwnedViewNode<BPDiaCollaborationViewNode>())
                    {
                        foreach (var participantNode in viewNode.GetOwnedParticipantNode())
                        {
                            var viewProcess = participantNode.OwnedProcessNode?.Process;
                            if (viewProcess != null)
                                processList.Add(viewProcess);
                        }
                    }
                    continue;
                }

                if (selectedElement is BROrgUnit unit)
                {
                    orgList.Add(unit);
                    continue;
                }

                if (selectedElement is BRRole role)
                {
                    orgList.Add(role);
                    continue;
                }

                // Any selected type not handled above, and not a resource diagram, is ignored.
                if (!(selectedElement is BRDia brDia)) continue;
                foreach (var node in brDia.GetOwnedResourceNode())
                {
                    // From a resource diagram only org units and roles are kept; any other logic
                    // element of a node is skipped.
                    foreach (var resource in node.GetLogic<ADClientAble>())
                    {
                            if (!(resource is BROrgUnit orgunit))
                            {
                                if (resource is BRRole rRole)
                                {
                                    orgList.Add(rRole);
                                }
                                continue;
                            }

                            orgList.Add(orgunit);
                    }

                }
            }

            // participant.Process can be added unchecked in the collaboration and participant
            // branches, so nulls are removed here before properties are loaded.
            processList = processList.Where(x => x != null).ToList();

            // Each key is a property, and its value lists the elements that need it loaded. NAME
            // and OBJECTID are needed for all three buckets and OBJECTLABEL only for processes,
            // which matches what AddSelect reads afterwards.
            var elementList = new Dictionary<K_CW2, List<ELUUIDAble>>
            {
                [K_CW2.NAME]           = new List<ELUUIDAble>()
            };
            elementList[K_CW2.NAME].AddRange(diaList);
            elementList[K_CW2.NAME].AddRange(processList);
            elementList[K_CW2.NAME].AddRange(orgList);

            elementList[K_CW2.OBJECTID] = new List<ELUUIDAble>();
            elementList[K_CW2.OBJECTID].AddRange(diaList);
            elementList[K_CW2.OBJECTID].AddRange(processList);
            elementList[K_CW2.OBJECTID].AddRange(orgList);

            elementList[K_CW2.OBJECTLABEL] = new List<ELUUIDAble>();
            elementList[K_CW2.OBJECTLABEL].AddRange(processList);

            // Loading in one batch here lets the per-element GetPropertyString calls below read
            // the values without separate loads.
            _factory.LoadProperty(elementList);

            var useUuid = false;
            if (_dep != null)
            {
                var cfg = _dep.GetDependency<IConfigService>();
                useUuid = cfg?.UseUuid ?? false;
            }

            var listSelectedElement = new List<SelectedElement>();
            // The buckets are not deduplicated. Selecting a diagram together with a concept shown
            // on it yields that concept twice and the diagram twice, so both appear twice in the
            // result.
            void AddSelect(List<ELUUIDAble> listElUuidAble2, string type)
            {
                foreach (var elUuidAble in listElUuidAble2)
                {

                    var name = _factory.GetPropertyString(elUuidAble, K_CW2.NAME);
                    var objid = _factory.GetPropertyString(elUuidAble, K_CW2.OBJECTID);
                    var obje = "";
                    // Only PROCESS entries carry an object label; the other types get an empty
                    // string.
                    if (type.Equals("PROCESS"))
                    {
                        obje = _factory.GetPropertyString(elUuidAble, K_CW2.OBJECTLABEL);
                    }
                    var selectedElement = new SelectedElement(objid, name, type, obje, useUuid);
                    listSelectedElement.Add(selectedElement);
                    // Registers the element under the generated id; the map export later resolves
                    // incoming ids through GetElements on its own factory.
                    _factory.AddElement(selectedElement.Id, elUuidAble);
                }
            }
            // The output order is all process maps first, then processes, then organisational
            // units and roles under the type ORG_UNIT.
            AddSelect(diaList, "PROCESSMAP");
            AddSelect(processList, "PROCESS");
            AddSelect(orgList, "ORG_UNIT");

            return listSelectedElement;
        }
    }
}
