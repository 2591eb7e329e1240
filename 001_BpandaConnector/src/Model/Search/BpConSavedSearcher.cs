/*
 * Answers the connector's element-selection requests, both from saved searches and from the
 * current application selection. Execute turns a JSON Search into a SavedSearch and returns that
 * search's result as JSON. GetAll lists model and user searches as SavedSearch ids, each built
 * from a five-letter prefix plus the display name; SavedSearch strips the prefix again.
 * GetSelected sorts the selected items into process maps, processes, org-unit elements and
 * architecture elements, then bulk-loads their properties through the shared ElementFactory. It
 * then converts each list under its type label. The factory and the dependency service are
 * injected once and reused by every call.
 */
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2br;
using SOLNONEX.Innovator.API.icw2brdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2gc;
using SOLNONEX.Innovator.API.icw2gcdia;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Dialog.Configuration;
using SOLNONEX.Innovator.Dialog.Public.Find;
using SOLNONEX.Innovator.Dialog.SelectSearches;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Dependency;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using System.Collections.Generic;
using System.Linq;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Search
{
    internal partial class BpConSavedSearcher
    {

        /// <summary>
        /// Used here for property loading and passed on to SavedSearch.Execute, which registers the
        /// elements it finds in this factory.
        /// </summary>
        private readonly ElementFactory _factory;
        /// <summary>
        /// Asked for IConfigService on each call. A missing config leads to UseUuid being treated
        /// as false.
        /// </summary>
        private readonly IDependencyService _dep;

        internal BpConSavedSearcher(ElementFactory factory, IDependencyService dependencyService)
        {
            this._factory = factory;
            this._dep = dependencyService;
        }


        /// <summary>
        /// Execute the submitted 'serialized' search
        /// </summary>
        public string Execute(string jsonSearch)
        {
            // A null deserialization result returns an empty JSON array, so no SavedSearch is
            // built from a missing request.
            var search = JsonHelper.Deserialize<Search>(jsonSearch);
            if (search == null)
            {
                return "[]";
            }

            var config = this._dep.GetDependency<IConfigService>();

            // The id carries the 'model' or 'local' prefix from GetAll. SavedSearch uses that
            // prefix to pick which search list to look in.
            var savedSearch = new SavedSearch(search.Id, config);
            return savedSearch.Execute(this._factory, search.Type);
        }

        /// <summary>
        /// Get all available saved searches from the model
        /// </summary>
        public string GetAll()
        {
            var listSavedSearch = new List<SavedSearch>();
            var config = this._dep.GetDependency<IConfigService>();
            // Both prefixes, 'model' and 'local', have five letters, which matches the
            // Substring(5) in SavedSearch. For example, display name 'Open risks' gives Id
            // 'modelOpen risks' and Name 'Open risks'.
            foreach (var modelSearch in FindService.Instance.GetModelSearchIdList())
            {
                
                var dlgSelectSearchData = new DlgSelectSearchData(modelSearch);

                var savedSearch = new SavedSearch("model" + ((ConfigurationItem)dlgSelectSearchData).DisplayName, config);
                listSavedSearch.Add(savedSearch);
            };

            foreach (var localSearch in FindService.Instance.GetUserSearchList())
            {
                var dlgSelectSearchData = new DlgSelectSearchData(localSearch);
                var savedSearch = new SavedSearch("local" + ((ConfigurationItem)dlgSelectSearchData).DisplayName, config);
                listSavedSearch.Add(savedSearch);
            }
            // Only name and id are written, because the other SavedSearch members are not data
            // members.
            return JsonHelper.Serialize(listSavedSearch);
        }

        /// <summary>
        /// Builds the SelectedElement list for the current application selection. Unlike Execute
        /// and GetAll, it returns objects, not JSON.
        /// </summary>
        public List<SelectedElement> GetSelected()
        {
            var listOriginalSelectedModelElement = new List<ELUUIDAble>();
            var listOriginalSelectedProcess = new List<ELUUIDAble>();
            var listOriginalSelectedProcessMap = new List<ELUUIDAble>();
            var listOriginalSelectedArchiElement = new List<ELUUIDAble>();
            var selection = SOLNONEX.Innovator.ApplicationFramework.Public.Ino.Site.Selection.ToList<ADClientAble>();
            foreach (var item in selection)
            {
                // A selected process map contributes itself and every concept shown transitively
                // in it. Each of those concepts goes into both the org-unit list and the
                // architecture list.
                if (item is GCDia gcDia)
                {
                    listOriginalSelectedProcessMap.Add(gcDia);
                    var conceptsOfDia = gcDia.GetModelElementOfTransitiveOwnedPresentationElement<GCConcept>();
                    listOriginalSelectedModelElement.AddRange(conceptsOfDia);
                    listOriginalSelectedArchiElement.AddRange(conceptsOfDia);
                }
                else if (item is GCConcept gcConcept)
                {
                    listOriginalSelectedModelElement.Add(gcConcept);
                    listOriginalSelectedArchiElement.Add(gcConcept);
                    // If the concept was selected inside a diagram, only that diagram is taken as
                    // its process map. Otherwise every diagram presenting the concept is added.
                    if (((ADClientAble)gcConcept).PresentationContext is GCDia presentationDia)
                    {
                        listOriginalSelectedProcessMap.Add(presentationDia);
                    }
                    else
                    {
                        listOriginalSelectedProcessMap.AddRange(gcConcept.GetPresContext<GCDia>());
                    }
                }
                else if (item is BPFlowElement bpElement)
                {
                    // A selected flow element stands for its top-level container, but only when
                    // that container is a BPProcess.
                    if (bpElement.TopFlowElementContainer is BPProcess topFlowElementContainer)
                    {
                        listOriginalSelectedProcess.Add(topFlowElementContainer);
                    }
                }
                else if (item is BPProcess bpProcess)
                {
                    listOriginalSelectedProcess.Add(bpProcess);
                    listOriginalSelectedArchiElement.Add(bpProcess);
                }
                else if (item is BPCollaboration bpCollab)
                {
                    // Only participants whose node in the master view is expanded contribute their
                    // process; collapsed participants are skipped.
                    foreach (var bpParticipant2 in bpCollab.GetParticipant())
                    {
                        if (bpParticipant2.PresentationInMasterView is BPDiaParticipantNode bpDiaParticipantNode2 && bpDiaParticipantNode2.IsExpanded)
                        {
                            listOriginalSelectedProcess.Add(bpParticipant2.Process);
                        }
                    }
                }
                else if (item is BPParticipant bpParticipant)
                {
                    if (bpParticipant.PresentationInMasterView is BPDiaParticipantNode bpDiaParticipantNode && bpDiaParticipantNode.IsExpanded)
                    {
                        listOriginalSelectedProcess.Add(bpParticipant.Process);
                    }
                }
                else if (item is BPDia bpDia)
                {
                    // A process diagram contributes the processes behind its process view nodes
                    // and behind the process nodes of its collaboration participants. Missing
                    // processes are skipped.
                    foreach (var processViewNode in bpDia.GetOwnedViewNode<BPDiaProcessViewNode>())
                    {
                        var process = processViewNode.Process;
                        if (process != null)
                        {
                            listOriginalSelectedProcess.Add(process);
                        }
                    }
                    foreach (var collaborationViewNode in bpDia.GetOwnedViewNode<BPDiaCollaborationViewNode>())
                    {
                        foreach (var participantNode in collaborationViewNode.OwnedParticipantNode)
                        {
                            var process2 = participantNode.OwnedProcessNode?.Process;
                            if (process2 != null)
                            {
                                listOriginalSelectedProcess.Add(process2);
                            }
                        }
                    }
                }
                else if (item is BROrgUnit brOrg)
                {
                    listOriginalSelectedModelElement.Add(brOrg);
                }
                else if (item is BRRole brRole)
                {
                    listOriginalSelectedModelElement.Add(brRole);
                }
                else if (item is BRDia brDia)
                {
                    // An org chart contributes the org units and roles behind its resource nodes.
                    // Any other logic element is ignored.
                    foreach (var resource in brDia.OwnedResourceNode)
                    {
                        foreach (var abstractOrgUnit in ((ADClientAble)resource).GetLogic<ADClientAble>())
                        {
                            if (abstractOrgUnit is BROrgUnit orgUnit)
                            {
                                listOriginalSelectedModelElement.Add(orgUnit);
                            }
                            else if (abstractOrgUnit is BRRole role)
                            {
                                listOriginalSelectedModelElement.Add(role);
                            }
                        }
                    }
                }
            }
            // Removes null processes, such as those from participants without a process, before
            // they reach property loading and conversion.
            listOriginalSelectedProcess = listOriginalSelectedProcess.Where(x => x != null).ToList();

            // One load request covers the elements of all four lists, and the processes get an
            // additional key of their own. The load runs once for all collected elements, before
            // any of them is converted below.
            var dictionary = new Dictionary<K_CW2, List<ELElement>>();
            dictionary[(K_CW2)1254] = new List<ELElement>(listOriginalSelectedProcessMap
                .Concat(listOriginalSelectedProcess)
                .Concat(listOriginalSelectedModelElement)
                .Concat(listOriginalSelectedArchiElement));
            dictionary[(K_CW2)7] = new List<ELElement>(listOriginalSelectedProcessMap
                .Concat(listOriginalSelectedProcess)
                .Concat(listOriginalSelectedModelElement)
                .Concat(listOriginalSelectedArchiElement));
            dictionary[(K_CW2)1353] = new List<ELElement>(listOriginalSelectedProcess);
            this._factory.LoadProperty(dictionary, null);

            var config = this._dep.GetDependency<IConfigService>();
            // Without a configuration, UseUuid counts as false.
            var useUuid = config?.UseUuid ?? false;
            var listSelectedElement = new List<SelectedElement>();
            // The four calls below share one id set and one result list, and they run in this
            // order: process map, process, org unit, architecture element.
            var setId = new HashSet<string>();
            GetSelectedElement(listOriginalSelectedProcessMap, "PROCESSMAP", useUuid, setId, listSelectedElement);
            GetSelectedElement(listOriginalSelectedProcess, "PROCESS", useUuid, setId, listSelectedElement);
            // Concepts, whether selected directly or through a diagram, are in this list too. They
            // are therefore passed here as ORG_UNIT and again below as ARCHITECTURE_ELEMENT.
            GetSelectedElement(listOriginalSelectedModelElement, "ORG_UNIT", useUuid, setId, listSelectedElement);
            GetSelectedElement(listOriginalSelectedArchiElement, "ARCHITECTURE_ELEMENT", useUuid, setId, listSelectedElement);
            return listSelectedElement;
        }

    }
}
