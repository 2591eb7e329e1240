/*
 * Caches model data read from an Excellence model server: elements by id, property values,
 * translated property values, view results (related elements) and stereotype property names.
 * Getters check the caches first and, on a miss, call the matching Load method with a request for
 * just that element before reading the cache again. Callers can also preload many elements at once
 * through the Load methods, which build one bulk server request. When a bulk request fails, the
 * Load methods repeat it one element at a time so that the failing element can be logged.
 * LoadTranslation switches the session display locale per translation locale and sets it back to
 * the model locale when done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.API.srv.excellence;
using SOLNONEX.Innovator.Util;
using SOLNONEX.Innovator.Util.Document;
using SOLNONEX.Innovator.Util.Document.BBCodeExport;
using SOLNONEX.Innovator.Util.Public;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model
{
    public class ElementFactory : IFactory
    {
        /// <summary>
        /// Element cache keyed by id. GetElements stores each element found by UUID under both the
        /// bare UUID and the underscore-prefixed form, and stores a process found by shared group
        /// id under the id as given.
        /// </summary>
        private readonly Dictionary<string, ELUUIDAble> _dictElement;
        /// <summary>
        /// Element to property code to a single value. The value is the first string, boolean or
        /// long the server returned, checked in that order.
        /// </summary>
        private readonly Dictionary<ELElement, Dictionary<K_CW2, object>> _dictProperty;
        /// <summary>
        /// The same as the property cache, with one more level keyed by the reference element that
        /// the property was read relative to.
        /// </summary>
        private readonly Dictionary<ELElement, Dictionary<ELElement, Dictionary<K_CW2, object>>> _dictRefProperty;
        /// <summary>
        /// Element to property code to a two-letter locale prefix to text. Only LoadTranslation
        /// fills this, and Clear does not empty it.
        /// </summary>
        private readonly Dictionary<ELElement, Dictionary<K_CW2, Dictionary<string, string>>> _dictTranslation;
        /// <summary>
        /// Translation cache for properties read relative to a reference element, keyed element,
        /// then reference, then property, then locale prefix.
        /// </summary>
        private readonly Dictionary<ELElement, Dictionary<ELElement, Dictionary<K_CW2, Dictionary<string, string>>>> _dictRefTranslation;
        /// <summary>
        /// Element to view code to kind to related elements. Each entry created by a Load method is
        /// seeded with K_VW2.ALL, kind 0, holding the element itself.
        /// </summary>
        private readonly Dictionary<ELElement, Dictionary<K_VW2, Dictionary<int, List<ELElement>>>> _dictView;
        /// <summary>
        /// Stereotype property to its object name, filled in one pass by LoadStereotypeProperty.
        /// </summary>
        private readonly Dictionary<MMStereotypeProperty, string> _dictStereotypeProperty;
        /// <summary>
        /// Locales whose locale details carry a translation (OhTrans set); LoadTranslation loops
        /// over these.
        /// </summary>
        private List<MM2Locale> _listLocale;
        private MM2Locale _modelLocale;
        /// <summary>
        /// The first two characters of the model locale name. It is used as the language test for
        /// yes/no values and matches the prefix keys of the translation caches.
        /// </summary>
        private string _modelLocaleName;

        public ExcellenceModel Model { get; }

        /// <summary>
        /// Reads the model's locale details once. The model locale is the entry flagged
        /// IsModelLocale, and its name must be at least two characters long for the Substring call.
        /// </summary>
        public ElementFactory(ExcellenceModel model)
        {
            _dictElement = new Dictionary<string, ELUUIDAble>();
            _dictProperty = new Dictionary<ELElement, Dictionary<K_CW2, object>>();
            _dictRefProperty = new Dictionary<ELElement, Dictionary<ELElement, Dictionary<K_CW2, object>>>();
            _dictTranslation = new Dictionary<ELElement, Dictionary<K_CW2, Dictionary<string, string>>>();
            _dictRefTranslation = new Dictionary<ELElement, Dictionary<ELElement, Dictionary<K_CW2, Dictionary<string, string>>>>();
            _dictView = new Dictionary<ELElement, Dictionary<K_VW2, Dictionary<int, List<ELElement>>>>();
            _dictStereotypeProperty = new Dictionary<MMStereotypeProperty, string>();
            Model = model;

            var listLocaleDetails = Model.ModelRoot.GetM2LocaleDetails();
            _modelLocale = listLocaleDetails.FirstOrDefault(x => x.IsModelLocale)?.OhLocale;
            _modelLocaleName = _modelLocale.Name.Substring(0, 2);
            _listLocale = listLocaleDetails.Where(x => x.OhTrans != null).Select(x => x.OhLocale).ToList();

        }

        /// <summary>
        /// Empties the property, reference property, view and stereotype name caches. The element
        /// cache and both translation caches are kept, so ids and translations survive.
        /// </summary>
        public void Clear()
        {
            _dictProperty.Clear();
            _dictRefProperty.Clear();
            _dictView.Clear();
            _dictStereotypeProperty.Clear();
        }

        /// <summary>
        /// Resolves ids in three passes: the cache, a UUID lookup, and a search for BPProcess
        /// elements whose shared group id contains the id. Results are in the order found (cached
        /// first, then UUID hits, then processes), not in input order. Ids that no pass matches are
        /// left out. Example: for ["_a1","b2"] with nothing cached, the UUID query gets
        /// ["a1","b2"]. If only a1 exists, the cache gains "a1" and "_a1", and "b2" goes to the
        /// process search.
        /// </summary>
        public List<ELElement> GetElements(List<string> listId)
        {
            var listResult = new List<ELElement>();
            if (listId == null)
            {
                return listResult;
            }

            // Ids missing from the cache, in input order, waiting for the server lookups below.
            var listIdQuery = new List<string>();
            foreach (var id in listId)
            {
                if (_dictElement.ContainsKey(id))
                {
                    listResult.Add((ELElement)_dictElement[id]);
                }
                else
                {
                    listIdQuery.Add(id);
                }
            }

            if (listIdQuery.Any())
            {
                var listQueryId = new List<string>();
                foreach (var id in listIdQuery)
                {
                    // Cache keys may carry a leading underscore, but the UUID lookup expects the
                    // bare UUID, so one leading underscore is stripped.
                    listQueryId.Add(id.StartsWith("_") ? id[1..] : id);
                }

                foreach (var elUuidAble in ELUUIDAbleHelper.GetElementOfUUIDList(Model, listQueryId))
                {
                    // Storing both forms lets a later call hit the cache whichever form it passes,
                    // and lets the RemoveAll below drop this id whatever its prefix was.
                    AddElement(elUuidAble.StrUUID, elUuidAble.OhElem);
                    AddElement("_" + elUuidAble.StrUUID, elUuidAble.OhElem);
                    listResult.Add(elUuidAble.OhElem);
                }
            }

            // Only ids the UUID lookup did not resolve go on to the slower per-id search.
            listIdQuery.RemoveAll(x => _dictElement.ContainsKey(x));
            if (listIdQuery.Any())
            {
                foreach (var id in listIdQuery)
                {
                    // One search per id: the EditorDiagSharedGrpID attribute must contain the id,
                    // and the element must be a BPProcess. Only the first hit is cached and
                    // returned.
                    var searchId = new ARG_XFindPropertyTerm(false, K_VATTR.EditorDiagSharedGrpID, K_OPERATOR.CP_CONTAINS, true, id);
                    var type = new ARG_XFindVOCLTerm(false, typeof(BPProcess), true);
                    var node = new ARG_XFindAndTerm(false, new List<ARG_XFindTerm> { searchId, type });
                    var listCollaboration = ELElementHelper.GetXFind(Model, null, false, false, false, node).OfType<BPProcess>().ToList();
                    if (listCollaboration.Any())
                    {
                        AddElement(id, listCollaboration.FirstOrDefault());
                        listResult.Add(listCollaboration.FirstOrDefault());
                    }
                }
            }

            return listResult;
        }

        public void AddElement(string id, ELUUIDAble elUuidAble)
        {
            _dictElement[id] = elUuidAble;
        }

        public bool HasElement(string id)
        {
            return _dictElement.ContainsKey(id);
        }

        /// <summary>
        /// Queries every listed property code for every element by building a code-to-elements map
        /// with the same element list under each code. Example: codes [OBJECT_NAME, X] for elements
        /// [e1, e2] give two entries, each holding [e1, e2].
        /// </summary>
        public void LoadProperty(IEnumerable<ELElement> listElUuidAble, K_CW2[] listCw2)
        {
            var dictCw2Element = new Dictionary<K_CW2, List<ELElement>>();
            var listElElement = listElUuidAble.ToList();
            foreach (var cw2 in listCw2)
            {
                dictCw2Element[cw2] = new List<ELElement>();
                dictCw2Element[cw2].AddRange(listElElement);
            }
            LoadProperty(dictCw2Element, null);
        }

        /// <summary>
        /// Bulk-loads properties into the property caches. dictCw2 holds direct properties and
        /// dictCw2Ref holds properties read relative to a reference element; either may be null.
        /// Codes with no elements and K_CW2.ALL are skipped. Each element's cache entry is created
        /// even when the server returns no value. In that case the code key stays missing and
        /// GetPropertyString will try loading again.
        /// </summary>
        public void LoadProperty(Dictionary<K_CW2, List<ELElement>> dictCw2, Dictionary<K_CW2, Dictionary<ELElement, List<ELElement>>> dictCw2Ref = null)
        {
            var listInfoBulkIn = new List<ARG_InfoBulkIn>();
            if (dictCw2 != null)
            {
                foreach (var (cw2, listElement) in dictCw2)
                {
                    if (!listElement.Any() || cw2 == K_CW2.ALL)
                    {
                        continue;
                    }

                    // For OBJECT_NAME, text values and enum members are requested without the
                    // BEHAVIORONQUERY_USED_MASK option and all other elements with it, so one code
                    // can produce two bulk entries.
                    if (cw2 == K_CW2.OBJECT_NAME)
                    {
                        var listValue = listElement.OfType<MMTextValue>().OfType<ELElement>().ToList();
                        listValue.AddRange(listElement.OfType<ELM2TypeEnumMember>());
                        if (listValue.Any())
                        {
                            listInfoBulkIn.Add(new ARG_InfoBulkIn(listValue, new ARG_InfoIn(null, cw2)));
                        }
                        // This entry is added even when every element was a text value or enum
                        // member, in which case its element list is empty.
                        listInfoBulkIn.Add(new ARG_InfoBulkIn(listElement.Where(x => x is not MMTextValue && x is not ELM2TypeEnumMember).ToList(), new ARG_InfoIn(null, cw2, null, 0, 0, 0, (int)OPTION1.BEHAVIORONQUERY_USED_MASK)));
                    }
                    else
                    {
                        // Only BP_DIAGRAM_COMMENT is requested with UTF8_USED. Every other code
                        // passes 0 for that option.
                        listInfoBulkIn.Add(new ARG_InfoBulkIn(listElement, new ARG_InfoIn(null, cw2, null, K_CW2.BP_DIAGRAM_COMMENT.Equals(cw2) ? (int)OPTION1.UTF8_USED : 0, 0, 0, (int)OPTION1.BEHAVIORONQUERY_USED_MASK)));
                    }
                }
            }
            if (dictCw2Ref != null)
            {
                foreach (var (cw2, dictElElement) in dictCw2Ref)
                {
                    if (dictElElement.Any() && cw2 != K_CW2.ALL)
                    {
                        foreach (var (elElement, listElement) in dictElElement)
                        {
                            if (cw2 == K_CW2.OBJECT_NAME)
                            {
                                var listValue = listElement.OfType<MMTextValue>().OfType<ELElement>().ToList();
                                listValue.AddRange(listElement.OfType<ELM2TypeEnumMember>());
                                if (listValue.Any())
                                {
                                    listInfoBulkIn.Add(new ARG_InfoBulkIn(listValue, new ARG_InfoIn(elElement, cw2)));
                                }
                                listInfoBulkIn.Add(new ARG_InfoBulkIn(listElement.Where(x => x is not MMTextValue && x is not ELM2TypeEnumMember).ToList(), new ARG_InfoIn(elElement, cw2, null, 0, 0, 0, (int)OPTION1.BEHAVIORONQUERY_USED_MASK)));
                            }
                            else
                            {
                                listInfoBulkIn.Add(new ARG_InfoBulkIn(listElement, new ARG_InfoIn(elElement, cw2, null, K_CW2.BP_DIAGRAM_COMMENT.Equals(cw2) ? (int)OPTION1.UTF8_USED : 0, 0, 0, (int)OPTION1.BEHAVIORONQUERY_USED_MASK)));
                            }
                        }
                    }
                }
            }
            // Without any request there is nothing to send, and the cache stays unchanged.
            if (!listInfoBulkIn.Any())
            {
                return;
            }

            try
            {
                foreach (var infoBulkResult in ELElementHelper.GetInfoBulkSequence((SrvContext)Model, listInfoBulkIn))
                {
                    var valInfoIn = infoBulkResult.ValInfoIn;
                    foreach (var resultMap in infoBulkResult.SeqResultMap)
                    {
                        var valResult = resultMap.ValResult;
                        // Results that are not ELUUIDAble, or whose string sequence is null, are
                        // skipped without touching the cache.
                        if (resultMap.OhElem is not ELUUIDAble elUuidAble || valResult.SeqString == null)
                        {
                            continue;
                        }

                        if (valInfoIn.OhRef == null)
                        {
                            if (!_dictProperty.ContainsKey(elUuidAble))
                            {
                                _dictProperty[elUuidAble] = new Dictionary<K_CW2, object>();
                            }

                            // Only the first value is kept. A string wins over a boolean, and a
                            // boolean over a long. If all three are empty, the element gets an
                            // entry without this code.
                            if (valResult.SeqString.Any())
                            {
                                _dictProperty[elUuidAble][valInfoIn.CWhat] = valResult.SeqString[0];
                            }
                            else if (valResult.SeqBoolean.Any())
                            {
                                _dictProperty[elUuidAble][valInfoIn.CWhat] = valResult.SeqBoolean[0];
                            }
                            else if (valResult.SeqLong.Any())
                            {
                                _dictProperty[elUuidAble][valInfoIn.CWhat] = valResult.SeqLong[0];
                            }
                        }
                        else
                        {
                            // The reference path builds the element and reference levels on demand
                            // before storing the value under the property code.
                            if (!_dictRefProperty.ContainsKey(elUuidAble))
                            {
                                _dictRefProperty[elUuidAble] = new Dictionary<ELElement, Dictionary<K_CW2, object>>();
                            }
                            if (!_dictRefProperty[elUuidAble].ContainsKey(valInfoIn.OhRef))
                            {
                                _dictRefProperty[elUuidAble][valInfoIn.OhRef] = new Dictionary<K_CW2, object>();
                            }
                            if (valResult.SeqString.Any())
                            {
                                _dictRefProperty[elUuidAble][valInfoIn.OhRef][valInfoIn.CWhat] = valResult.SeqString[0];
                            }
                            else if (valResult.SeqBoolean.Any())
                            {
                                _dictRefProperty[elUuidAble][valInfoIn.OhRef][valInfoIn.CWhat] = valResult.SeqBoolean[0];
                            }
                            else if (valResult.SeqLong.Any())
                            {
                                _dictRefProperty[elUuidAble][valInfoIn.OhRef][valInfoIn.CWhat] = valResult.SeqLong[0];
                            }
                        }
                    }
                }
            }
            catch (SrvErrorException)
            {
                // Runs each element and code alone so that the failing ones can be logged.
                // Whatever these single calls return is not written to the cache, so after a
                // failure the cache holds nothing from this call.
                if (dictCw2 != null)
                {
                    foreach (var (cw2, listElement) in dictCw2)
                    {
                        if (listElement.Any() && cw2 != K_CW2.ALL)
                        {
                            foreach (var elElement in listElement)
                            {
                                var listElementCheck = new List<ELElement> { elElement };
                                listInfoBulkIn.Clear();
                                // A text value read for OBJECT_NAME is retried without the mask,
                                // as in the bulk split above.
                                listInfoBulkIn.Add(new ARG_InfoBulkIn(listElementCheck, new ARG_InfoIn(null, cw2, null, K_CW2.BP_DIAGRAM_COMMENT.Equals(cw2) ? (int)OPTION1.UTF8_USED : 0, 0, 0, elElement is MMTextValue && cw2 == K_CW2.OBJECT_NAME ? 0 : (int)OPTION1.BEHAVIORONQUERY_USED_MASK)));
                                try
                                {
                                    ELElementHelper.GetInfoBulkSequence(Model, listInfoBulkIn);
                                }
                                catch (SrvErrorException ex)
                                {
                                    BpandaConnectorLogger.Instance.LogError(string.Format(NlsBpandaConnector.ErrReadElement, elElement.DisplayName, cw2.ToString(), ex.Message));
                                }
                            }
                        }
                    }
                }

                if (dictCw2Ref != null)
                {
                    foreach (var (cw2, dictElement1) in dictCw2Ref)
                    {
                        if (dictElement1.Any() && cw2 != K_CW2.ALL)
                        {
                            foreach (var (elElement1, listElementRef) in dictElement1)
                            {
                                foreach (var elElementRef in listElementRef)
                                {
                                    var listElementRefCheck = new List<ELElement> { elElementRef };
                                    listInfoBulkIn.Clear();
                                    listInfoBulkIn.Add(new ARG_InfoBulkIn(listElementRefCheck, new ARG_InfoIn(elElement1, cw2, null, K_CW2.BP_DIAGRAM_COMMENT.Equals(cw2) ? (int)OPTION1.UTF8_USED : 0, 0, 0, elElementRef is MMTextValue && cw2 == K_CW2.OBJECT_NAME ? 0 : (int)OPTION1.BEHAVIORONQUERY_USED_MASK)));
                                    try
                                    {
                                        ELElementHelper.GetInfoBulkSequence(Model, listInfoBulkIn);
                                    }
                                    catch (SrvErrorException ex)
                                    {
                                        BpandaConnectorLogger.Instance.LogError(string.Format(NlsBpandaConnector.ErrReadElement, elElementRef.DisplayName, cw2.ToString(), ex.Message));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a property as text, reading from the server on a cache miss. With a locale name
        /// and a cached translation for it, the translation wins. Otherwise the value cached in the
        /// current display locale is returned. Null elements and K_CW2.ALL yield an empty string.
        /// Translations are never loaded here, so they appear only after LoadTranslation.
        /// </summary>
        string IFactory.GetPropertyString(ELElement elElement, K_CW2 cw2,  ELElement ohRef, string localeName)
        {
            if (elElement == null)
            {
                return string.Empty;
            }

            if (cw2 == K_CW2.ALL)
            {
                return string.Empty;
            }

            if (ohRef == null)
            {
                var dictCw2= new Dictionary<K_CW2, List<ELElement>>
                {
                    [cw2] = new List<ELElement> { elElement }
                };
                // Two checks can trigger a load: a missing element entry, or an entry without this
                // code. If the first load leaves the code missing (the server returned no value),
                // the second check loads once more.
                if (!_dictProperty.ContainsKey(elElement))
                {
                    LoadProperty(dictCw2, null);
                }
                if (_dictProperty.ContainsKey(elElement) && !_dictProperty[elElement].ContainsKey(cw2))
                {
                    LoadProperty(dictCw2, null);
                }
            }
            else
            {
                var dictCw2Ref = new Dictionary<K_CW2, Dictionary<ELElement, List<ELElement>>>
                    { [cw2] = new Dictionary<ELElement, List<ELElement>> { [ohRef] = new List<ELElement> { elElement } } };
                // The reference path checks each level (element, reference, code) in turn. A load
                // at one level may still leave the next one missing and trigger another load.
                if (!_dictRefProperty.ContainsKey(elElement))
                {
                    LoadProperty(null, dictCw2Ref);
                }
                if (_dictRefProperty.ContainsKey(elElement) && !_dictRefProperty[elElement].ContainsKey(ohRef))
                {
                    LoadProperty(null, dictCw2Ref);
                }
                if (_dictRefProperty.ContainsKey(elElement) && _dictRefProperty[elElement].ContainsKey(ohRef) && !_dictRefProperty[elElement][ohRef].ContainsKey(cw2))
                {
                    LoadProperty(null, dictCw2Ref);
                }
            }

            if (!string.IsNullOrEmpty(localeName))
            {
                if (ohRef == null)
                {
                    if (_dictTranslation.ContainsKey(elElement) && _dictTranslation[elElement].ContainsKey(cw2) &&
                        _dictTranslation[elElement][cw2].ContainsKey(localeName))
                    {
                        return _dictTranslation[elElement][cw2][localeName];
                    }
                }
                else if (_dictRefTranslation.ContainsKey(elElement) && _dictRefTranslation[elElement].ContainsKey(ohRef) && _dictRefTranslation[elElement][ohRef].ContainsKey(cw2) &&
                         _dictRefTranslation[elElement][ohRef][cw2].ContainsKey(localeName))
                {
                    return _dictRefTranslation[elElement][ohRef][cw2][localeName];
                }
            }

            // A direct value is returned through ToString. A missing code, or no entry for the
            // element, falls through to the empty string below.
            if (ohRef == null && _dictProperty.ContainsKey(elElement) && _dictProperty[elElement].TryGetValue(cw2, out object value))
            {
                return value?.ToString();
            }
            object resultValue = null;
            if (ohRef != null && _dictRefProperty.ContainsKey(elElement) && _dictRefProperty[elElement].ContainsKey(ohRef) && _dictRefProperty[elElement][ohRef].ContainsKey(cw2))
            {
                resultValue = _dictRefProperty[elElement][ohRef][cw2];
            }
            return resultValue != null ? resultValue.ToString() : string.Empty;
        }

        /// <summary>
        /// Direct-property form that passes no reference element.
        /// </summary>
        public string GetPropertyString(ELElement elElement, K_CW2 cw2, string localeName)
        {
            return (this as IFactory).GetPropertyString(elElement, cw2, null, localeName);
        }

        /// <summary>
        /// Only reports whether the value is cached, without loading. A null element and K_CW2.ALL
        /// count as present because the getters never load for them.
        /// </summary>
        public bool IsProperty(ELElement elElement, K_CW2 cw2, ELElement ohRef)
        {
            if (elElement == null)
            {
                return true;
            }

            if (cw2 == K_CW2.ALL)
            {
                return true;
            }

            if (ohRef == null)
            {
                if (!_dictProperty.ContainsKey(elElement))
                {
                    return false;
                }
                return _dictProperty[elElement].ContainsKey(cw2);
            }
            
            if (!_dictRefProperty.ContainsKey(elElement))
            {
                return false;
            }
            var dictRefProperty = _dictRefProperty[elElement];
            if (!dictRefProperty.ContainsKey(ohRef))
            {
                return false;
            }
            return dictRefProperty[ohRef].ContainsKey(cw2);
        }

        /// <summary>
        /// Loads views for the elements that are not cached yet or lack any of the requested view
        /// codes. The full list of requested views is asked for them. Each returned view replaces
        /// that element's earlier kinds for the same code with the single requested kind. Server
        /// errors are swallowed, so callers have to check the cache afterwards.
        /// </summary>
        public void LoadView(List<ELElement> listElElement, List<Tuple<K_VW2, int>> listView)
        {
            var listElement = new List<ELElement>();
            foreach (var elElement in listElElement)
            {
                if (!_dictView.ContainsKey(elElement))
                {
                    listElement.Add(elElement);
                    continue;
                }

                var dictVw2 = _dictView[elElement];
                if (listView.Any(view => !dictVw2.ContainsKey(view.Item1)))
                {
                    listElement.Add(elElement);
                }
            }

            var listViewSearch = new List<ARG_View>();
            // Maps each view code to the kind of its first occurrence in listView. Example:
            // [(V,1),(V,2)] maps V to 1, so both results are stored under kind 1.
            var dictVw2Searched = new Dictionary<K_VW2, int>();
            foreach (var (vw2,kind) in listView)
            {
                var arg  = new ARG_View{ Kind = kind, VWhat = vw2, VoclTrg = typeof(ELElement) };
                listViewSearch.Add(arg);
                if (!dictVw2Searched.ContainsKey(vw2))
                {
                    dictVw2Searched[vw2] = kind;
                }
            }

            try
            {
                foreach (var (ohElem, dictVw2Element) in ServerUtilities.GetElementViews(Model, listElement, listViewSearch))
                {
                    // Results that are not ELUUIDAble are skipped and never cached.
                    if (ohElem is not ELUUIDAble elUuidAble)
                    {
                        continue;
                    }

                    if (!_dictView.ContainsKey(elUuidAble))
                    {
                        _dictView[elUuidAble] = new Dictionary<K_VW2, Dictionary<int, List<ELElement>>>
                        {
                            [K_VW2.ALL] = new Dictionary<int, List<ELElement>> { [0] = new List<ELElement> { elUuidAble } }
                        };
                    }

                    foreach (var (vw2, listValue) in dictVw2Element)
                    {
                        // A view code the server returned without it being requested is stored
                        // under kind 0.
                        int kind = 0;
                        if (dictVw2Searched.ContainsKey(vw2))
                        {
                            kind = dictVw2Searched[vw2];
                        }

                        // The inner dictionary for the element is created only once above and only
                        // its view entries are set here. A reference to it held by GetView
                        // therefore sees the new view.
                        _dictView[elUuidAble][vw2] = new Dictionary<int, List<ELElement>> { [kind] = new List<ELElement>() };
                        if (listValue.Any())
                        {
                            _dictView[elUuidAble][vw2][kind].AddRange(listValue);
                        }
                    }
                }
            }
            catch (SrvErrorException)
            {
                // ignore
            }
        }

        /// <summary>
        /// Bulk-loads views given as view code, then kind, then the elements to query. Unlike the
        /// other overload, an existing kind list is not overwritten. If the bulk call fails, each
        /// element is retried alone. The first single failure is logged and rethrown. If no single
        /// retry fails, the call returns with nothing cached from it.
        /// </summary>
        public void LoadView(Dictionary<K_VW2, Dictionary<int, List<ELElement>>> dictVw2)
        {
            var listViewBulkIn = new List<ARG_ViewBulkIn>();
            foreach (var (vw2, dictKind) in dictVw2)
            {
                if (vw2 == K_VW2.ALL)
                {
                    continue;
                }

                foreach (var (kind, listValue) in dictKind)
                {
                    listViewBulkIn.Add(new ARG_ViewBulkIn(listValue, new ARG_View(VoclTyp: typeof(ELElement), VWhat: vw2, Kind: kind)));
                }
            }

            try
            {
                foreach (var viewBulkResult in ELElementHelper.GetViewBulkSequence(Model, listViewBulkIn))
                {
                    var valView = viewBulkResult.ValView;
                    foreach (var resultMap in viewBulkResult.SeqResultMap)
                    {
                        var ohElem = resultMap.OhElem;
                        if (ohElem == null)
                        {
                            continue;
                        }

                        if (!_dictView.ContainsKey(ohElem))
                        {
                            _dictView[ohElem] = new Dictionary<K_VW2, Dictionary<int, List<ELElement>>>
                                { [K_VW2.ALL] = new Dictionary<int, List<ELElement>> { [0] = new List<ELElement> { ohElem } } };
                        }
                        // Missing view and kind levels are created on demand. Results are added
                        // only when the kind is new, so repeated calls keep the first list.
                        if (!_dictView[ohElem].ContainsKey(valView.VWhat))
                        {
                            _dictView[ohElem][valView.VWhat] = new Dictionary<int, List<ELElement>>();
                        }
                        if (!_dictView[ohElem][valView.VWhat].ContainsKey(valView.Kind))
                        {
                            _dictView[ohElem][valView.VWhat][valView.Kind] = new List<ELElement>();
                            _dictView[ohElem][valView.VWhat][valView.Kind].AddRange(resultMap.SeqResult);
                        }
                    }
                }
            }
            catch (SrvErrorException)
            {
                foreach (var (vw2, dictKind) in dictVw2)
                {
                    if (vw2 == K_VW2.ALL)
                    {
                        continue;
                    }

                    foreach (var (kind, listValue) in dictKind)
                    {
                        foreach (var elElement in listValue)
                        {
                            listViewBulkIn.Clear();
                            listViewBulkIn.Add(new ARG_ViewBulkIn(new List<ELElement> { elElement }, new ARG_View(VoclTyp: typeof(ELElement), VWhat: vw2, Kind: kind)));
                            try
                            {
                                ELElementHelper.GetViewBulkSequence(Model, listViewBulkIn);
                            }
                            catch (SrvErrorException ex)
                            {
                                BpandaConnectorLogger.Instance.LogError(string.Format(NlsBpandaConnector.ErrReadElement, elElement.DisplayName, vw2.ToString(), ex.Message));
                                throw;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new list of the elements related to elElement through view code and kind,
        /// loading on a miss at any level. Because the list is a copy, callers may change it
        /// without touching the cache. K_VW2.ALL returns the element itself, and a null element or
        /// a level still missing after a load gives an empty list.
        /// </summary>
        List<ELElement> IFactory.GetView(ELElement elElement, K_VW2 vw2, int kind)
        {
            var listElement = new List<ELElement>();
            if (elElement == null)
            {
                return listElement;
            }

            if (vw2 == K_VW2.ALL)
            {
                listElement.Add(elElement);
                return listElement;
            }

            if (!_dictView.ContainsKey(elElement))
            {
                LoadView(new List<ELElement> { elElement }, new List<Tuple<K_VW2, int>> { new Tuple<K_VW2, int> (vw2, kind) });
                if (!_dictView.ContainsKey(elElement))
                {
                    return listElement;
                }
            }

            // This reference stays valid after LoadView because the element's inner dictionary is
            // only created when missing, never replaced.
            var dictVw2 = _dictView[elElement];
            if (!dictVw2.ContainsKey(vw2))
            {
                LoadView(new List<ELElement> { elElement }, new List<Tuple<K_VW2, int>> { new Tuple<K_VW2, int>(vw2, kind) });
                if (!dictVw2.ContainsKey(vw2))
                {
                    return listElement;
                }
            }

            if (!dictVw2[vw2].ContainsKey(kind))
            {
                LoadView(new List<ELElement> { elElement }, new List<Tuple<K_VW2, int>> { new Tuple<K_VW2, int>(vw2, kind) });
                if (!dictVw2[vw2].ContainsKey(kind))
                {
                    return listElement;
                }
            }

            listElement.AddRange(dictVw2[vw2][kind]);
            return listElement;
        }

        /// <summary>
        /// Same lookup and loading as GetView, returning the first related element of type T, or
        /// default when the element is null, a level stays missing, or no element has that type.
        /// With K_VW2.ALL the element itself is returned if it is a T.
        /// </summary>
        T IFactory.GetElement<T>(ELElement elElement, K_VW2 vw2, int kind)
        {
            if (elElement == null)
            {
                return default(T);
            }

            if (vw2 == K_VW2.ALL)
            {
                return elElement is T result ? result : default(T);
            }

            if (!_dictView.ContainsKey(elElement))
            {
                LoadView(new List<ELElement> { elElement }, new List<Tuple<K_VW2, int>> { new Tuple<K_VW2, int>(vw2, kind) });
                if (!_dictView.ContainsKey(elElement))
                {
                    return default(T);
                }
            }

            if (!_dictView[elElement].ContainsKey(vw2))
            {
                LoadView(new List<ELElement> { elElement }, new List<Tuple<K_VW2, int>> { new Tuple<K_VW2, int>(vw2, kind) });
                if (!_dictView[elElement].ContainsKey(vw2))
                {
                    return default(T);
                }
            }
            if (!_dictView[elElement][vw2].ContainsKey(kind))
            {
                LoadView(new List<ELElement> { elElement }, new List<Tuple<K_VW2, int>> { new Tuple<K_VW2, int>(vw2, kind) });
                if (!_dictView[elElement][vw2].ContainsKey(kind))
                {
                    return default(T);
                }
            }

            return _dictView[elElement][vw2][kind].OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Cache-only check for a view code and kind, without loading. A null element and K_VW2.ALL
        /// count as present.
        /// </summary>
        public bool IsView(ELElement elElement, K_VW2 vw2, int kind)
        {
            if (elElement == null)
            {
                return true;
            }

            if (vw2 == K_VW2.ALL)
            {
                return true;
            }

            if (!_dictView.ContainsKey(elElement))
            {
                return false;
            }
            var dictVw2 = _dictView[elElement];
            return dictVw2.ContainsKey(vw2) && dictVw2[vw2].ContainsKey(kind);
        }

        /// <summary>
        /// Finds the value of the stereotype property with the given name on the element. If the
        /// property has no allowed value ranges, the default value read relative to that property
        /// is returned. If it has some, the element's chosen range (one that is also allowed)
        /// decides, and its engineering type's name is the value. Without a chosen range, the
        /// property's default range is used. The first property whose name matches decides the
        /// result.
        /// </summary>
        string IFactory.GetStereotypePropertyString(ELElement elElement, string nameStereotypeProperty, string localeName)
        {
            if (elElement is not MMStereotypeAble elementMandatory)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(nameStereotypeProperty))
            {
                return string.Empty;
            }

            // Ensures the name cache is filled so that properties can be matched by name without a
            // server call each.
            LoadStereotypeProperty();
            foreach (var elStereotypeProperty in (this as IFactory).GetView(elementMandatory, K_VW2.USED_STEREOTYPE_PROPERTY_MM2STEREOTYPEABLE, 0))
            {
                if (elStereotypeProperty is MMStereotypeProperty mmStereotypeProperty)
                {
                    if (_dictStereotypeProperty.ContainsKey(mmStereotypeProperty))
                    {
                        var nameProperty = _dictStereotypeProperty[mmStereotypeProperty];
                        if (string.Equals(nameStereotypeProperty, nameProperty))
                        {
                            var listValueRange = (this as IFactory).GetView(mmStereotypeProperty, K_VW2.CAN_HAVE_TYPE, 0);
                            if (!listValueRange.Any())
                            {
                                // Without allowed ranges the value is free text, read as
                                // M2_ATTRIBUTE_DEFAULT_VALUE on the element with the stereotype
                                // property as reference.
                                return (this as IFactory).GetPropertyString(elementMandatory, K_CW2.M2_ATTRIBUTE_DEFAULT_VALUE, mmStereotypeProperty, localeName);
                            }
                            foreach (var elValueRange in (this as IFactory).GetView(elementMandatory, K_VW2.STEREOTYPE_PROPERTY_VALUE_MM2STEREOTYPEABLE, 0))
                            {
                                if (elValueRange is MM2TypeRange typeRange && listValueRange.Contains(typeRange))
                                {
                                    var typeElement = (this as IFactory).GetView(typeRange, K_VW2.ENGINEERING_TYPE, 0).FirstOrDefault();
                                    var result = (this as IFactory).GetPropertyString(typeElement, K_CW2.OBJECT_NAME, null, localeName);
                                    // Boolean type names become words based on the model locale:
                                    // "de" gives "nein"/"ja", and any other language gives
                                    // "no"/"yes". Other names pass through unchanged.
                                    if (string.Equals(result, "isFalse"))
                                    {
                                        result = string.Equals(_modelLocaleName, "de") ? "nein" : "no";
                                    }
                                    if (string.Equals(result, "isTrue"))
                                    {
                                        result = string.Equals(_modelLocaleName, "de") ? "ja" : "yes";
                                    }
                                    return result;
                                }
                            }

                            // No allowed range was set on the element, so the range comes from the
                            // property's HAS_DEFAULT_VALUE_RANGE view. If that is missing, the
                            // null lookups below end in an empty string.
                            var valueRange = (this as IFactory).GetElement<MM2TypeRange>(mmStereotypeProperty, K_VW2.HAS_DEFAULT_VALUE_RANGE, 0);
                            var typeValue = (this as IFactory).GetView(valueRange, K_VW2.ENGINEERING_TYPE, 0).FirstOrDefault();
                            var value = (this as IFactory).GetPropertyString(typeValue, K_CW2.OBJECT_NAME, null, localeName);
                            if (string.Equals(value, "isFalse"))
                            {
                                value = string.Equals(_modelLocaleName, "de") ? "nein" : "no";
                            }
                            if (string.Equals(value, "isTrue"))
                            {
                                value = string.Equals(_modelLocaleName, "de") ? "ja" : "yes";
                            }
                            return value;
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Fills the stereotype name cache from every stereotype property owned under the model's
        /// profiles. A non-empty cache means the work is done. An empty result leaves the guard
        /// open, so the lookup runs again on the next call, as it also does after Clear.
        /// </summary>
        private void LoadStereotypeProperty()
        {
            if (_dictStereotypeProperty.Any())
            {
                return;
            }

            var listElement = Model.ModelRoot.GetOwnedElementTransitiveDownOfProfiles<MMStereotypeProperty>();
            foreach (var (elUuidAble,dict) in ServerUtilities.GetElementInfos(Model.ModelRoot.Context, listElement.OfType<ELElement>().ToList(), K_CW2.OBJECT_NAME))
            {
                if (dict.Any() && elUuidAble is MMStereotypeProperty mmStereotypeProperty)
                {
                    // The info map is keyed by the numeric value of the property code, hence the
                    // cast to long.
                    _dictStereotypeProperty[mmStereotypeProperty] = dict[(long)K_CW2.OBJECT_NAME].ToString();
                }
            }
        }

        /// <summary>
        /// Finds the element's text format whose name equals nameText and returns its text,
        /// converting FlowDocument XML to BBCode. The matching MMTextValue is passed back through
        /// mmTextValue. That is null when the matching format is not an MMTextValue, and it is left
        /// unchanged when nothing matches.
        /// </summary>
        public string GetText(ELElement elElement, string nameText, ref MMTextValue mmTextValue, string localeName)
        {
            if (elElement is not MMTextAble)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(nameText))
            {
                return string.Empty;
            }

            foreach (var elIcon in (this as IFactory).GetView(elElement, K_VW2.USED_TEXT_FORMAT, 0))
            {
                if (elIcon is ELUUIDAble elUuidAble)
                {
                    var name = (this as IFactory).GetPropertyString(elUuidAble, K_CW2.OBJECT_NAME, null, localeName);
                    if (string.Equals(nameText, name))
                    {
                        mmTextValue = elIcon as MMTextValue;

                        // PLAIN_TEXT is read only when the TRANSFORMED_TEXT lookup returns null,
                        // not when it returns an empty string.
                        var text = (this as IFactory).GetPropertyString(elUuidAble, K_CW2.TRANSFORMED_TEXT, null, localeName) ?? (this as IFactory).GetPropertyString(elUuidAble, K_CW2.PLAIN_TEXT, null, localeName);
                        if (FlowDocUtils.IsFlowDocument(text))
                        {
                            try
                            {
                                // A failure while parsing or exporting leaves the text as read.
                                // Empty justify tags and trailing whitespace are removed only
                                // after a successful export.
                                var flowDocument = FlowDocUtils.ParseXML(text);
                                try
                                {
                                    text = new BBCodeExporter(flowDocument).GetBBCode();
                                    text = text.Replace("[justify][/justify]","");
                                    text = text.TrimEnd();
                                }
                                catch (Exception)
                                {
                                    // keine Aktion
                                }
                            }
                            catch (Exception)
                            {
                                // keine Aktion
                            }
                        }
                        return text;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Same lookup and BBCode conversion as the overload above, without passing back the
        /// matching text value.
        /// </summary>
        public string GetText(ELElement elElement, string nameText, string localeName)
        {
            if (elElement is not MMTextAble)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(nameText))
            {
                return string.Empty;
            }

            foreach (var elIcon in (this as IFactory).GetView(elElement, K_VW2.USED_TEXT_FORMAT, 0))
            {
                if (elIcon is ELUUIDAble elUuidAble)
                {
                    var name = (this as IFactory).GetPropertyString(elUuidAble, K_CW2.OBJECT_NAME, null, localeName);
                    if (string.Equals(nameText, name))
                    {
                        var text = (this as IFactory).GetPropertyString(elUuidAble, K_CW2.TRANSFORMED_TEXT, null, localeName) ?? (this as IFactory).GetPropertyString(elUuidAble, K_CW2.PLAIN_TEXT, null, localeName);
                        if (FlowDocUtils.IsFlowDocument(text))
                        {
                            try
                            {
                                var flowDocument = FlowDocUtils.ParseXML(text);
                                try
                                {
                                    text = new BBCodeExporter(flowDocument).GetBBCode();
                                    text = text.Replace("[justify][/justify]", "");
                                    text = text.TrimEnd();
                                }
                                catch (Exception)
                                {
                                    // keine Aktion
                                }
                            }
                            catch (Exception)
                            {
                                // keine Aktion
                            }
                        }
                        return text;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the cached list itself, not a copy.
        /// </summary>
        IEnumerable<MM2Locale> IFactory.GetLocales()
        {
            return _listLocale;
        }

        /// <summary>
        /// Loads translated property values: the bulk request is built once and repeated for each
        /// translation locale after switching the session display locale. Each first string
        /// returned is stored under the locale name's first two characters. Example: locale names
        /// starting "de" and "en" give keys "de" and "en". dictCw2 must not be null, while
        /// dictRefCw2 may be.
        /// </summary>
        public void LoadTranslation(Dictionary<K_CW2, List<ELElement>> dictCw2, Dictionary<K_CW2, Dictionary<ELElement, List<ELElement>>> dictRefCw2)
        {
            try
            {
                var listInfoBulkIn = new List<ARG_InfoBulkIn>();
                foreach (var (cw2, listElement) in dictCw2)
                {
                    if (listElement.Any() && cw2 != K_CW2.ALL)
                    {
                        listInfoBulkIn.Add(new ARG_InfoBulkIn(listElement, new ARG_InfoIn(null, cw2, null, K_CW2.BP_DIAGRAM_COMMENT.Equals(cw2) ? (int)OPTION1.UTF8_USED : 0, 0, 0, (int)OPTION1.BEHAVIORONQUERY_USED_MASK)));
                    }
                }

                if (dictRefCw2 != null)
                {
                    foreach (var (cw2, dictElement) in dictRefCw2)
                    {
                        if (dictElement.Any() && cw2 != K_CW2.ALL)
                        {
                            foreach (var kv in dictElement)
                            {
                                listInfoBulkIn.Add(new ARG_InfoBulkIn(kv.Value, new ARG_InfoIn(kv.Key, cw2, null, K_CW2.BP_DIAGRAM_COMMENT.Equals(cw2) ? (int)OPTION1.UTF8_USED : 0, 0, 0, (int)OPTION1.BEHAVIORONQUERY_USED_MASK)));
                            }
                        }
                    }
                }

                // With no request the locale loop is skipped, but the finally block still sets the
                // display locale back to the model locale.
                if (listInfoBulkIn.Any())
                {
                    foreach (var locale in _listLocale)
                    {                        
                        // The display locale decides the language of the returned strings, so it
                        // must be set before each bulk call.
                        Model.Login.AsExcellence.LoginId.SetDisplayLocale(locale);
                        var nameLocale = locale.Name.Substring(0, 2);
                        try
                        {
                            foreach (var infoBulkResult in ELElementHelper.GetInfoBulkSequence((SrvContext)Model, listInfoBulkIn))
                            {
                                var valInfoIn = infoBulkResult.ValInfoIn;
                                foreach (var resultMap in infoBulkResult.SeqResultMap)
                                {
                                    var valResult = resultMap.ValResult;
                                    if (resultMap.OhElem is not ELUUIDAble elUuidAble || valResult.SeqString == null)
                                    {
                                        continue;
                                    }

                                    if (valInfoIn.OhRef == null)
                                    {
                                        if (!_dictTranslation.ContainsKey(elUuidAble))
                                        {
                                            _dictTranslation[elUuidAble] = new Dictionary<K_CW2, Dictionary<string, string>>();
                                        }

                                        if (!_dictTranslation[elUuidAble].ContainsKey(valInfoIn.CWhat))
                                        {
                                            _dictTranslation[elUuidAble][valInfoIn.CWhat] = new Dictionary<string, string>();
                                        }

                                        // Translations keep only strings, so booleans and numbers
                                        // are never stored here.
                                        if (valResult.SeqString.Any())
                                        {
                                            _dictTranslation[elUuidAble][valInfoIn.CWhat][nameLocale] = valResult.SeqString[0];
                                        }
                                    }
                                    else
                                    {
                                        if (!_dictRefTranslation.ContainsKey(elUuidAble))
                                        {
                                            _dictRefTranslation[elUuidAble] = new Dictionary<ELElement, Dictionary<K_CW2, Dictionary<string, string>>>();
                                        }
                                        if (!_dictRefTranslation[elUuidAble].ContainsKey(valInfoIn.OhRef))
                                        {
                                            _dictRefTranslation[elUuidAble][valInfoIn.OhRef] = new Dictionary<K_CW2, Dictionary<string, string>>();
                                        }
                                        if (!_dictRefTranslation[elUuidAble][valInfoIn.OhRef].ContainsKey(valInfoIn.CWhat))
                                        {
                                            _dictRefTranslation[elUuidAble][valInfoIn.OhRef][valInfoIn.CWhat] = new Dictionary<string, string>();
                                        }
                                        if (valResult.SeqString.Any())
                                        {
                                            _dictRefTranslation[elUuidAble][valInfoIn.OhRef][valInfoIn.CWhat][nameLocale] = valResult.SeqString[0];
                                        }
                                    }
                                }
                            }
                        }
                        catch (SrvErrorException)
                        {
                            // After a failure in one locale, the direct requests are retried one
                            // element at a time only to log the failing element. Results are
                            // dropped, and the loop goes on with the next locale.
                            foreach (var (cw2, listElement) in dictCw2)
                            {
                                if (listElement.Any() && cw2 != K_CW2.ALL)
                                {
                                    foreach (var elElement in listElement)
                                    {
                                        var listElementCheck = new List<ELElement> { elElement };
                                        var listInfoBulkErrorIn = new List<ARG_InfoBulkIn>();
                                        listInfoBulkErrorIn.Add(new ARG_InfoBulkIn(listElementCheck, new ARG_InfoIn(null, cw2, null, K_CW2.BP_DIAGRAM_COMMENT.Equals(cw2) ? (int)OPTION1.UTF8_USED : 0, 0, 0, (int)OPTION1.BEHAVIORONQUERY_USED_MASK)));
                                        try
                                        {
                                            ELElementHelper.GetInfoBulkSequence(Model, listInfoBulkErrorIn);
                                        }
                                        catch (SrvErrorException ex)
                                        {
                                            BpandaConnectorLogger.Instance.LogError(string.Format(NlsBpandaConnector.ErrReadElement, elElement.DisplayName, cw2.ToString(), ex.Message));
                                        }
                                    }
                                }
                            }
                        }
                    }

                    return;
                }
            }
            finally
            {
                // Runs on every exit, including exceptions, so later reads use the model locale
                // again.
                var locale = ((IFactory)this).GetLocale();
                if (locale != null)
                {
                    Model.Login.AsExcellence.LoginId.SetDisplayLocale(locale);
                }
            }
        }

        /// <summary>
        /// Returns a copy of the cached translations for a direct property, keyed by two-letter
        /// locale prefix. Nothing is loaded here, so the copy is empty until LoadTranslation has
        /// run for this element and code.
        /// </summary>
        public Dictionary<string, string> GetPropertyTranslations(ELElement elUuidAble, K_CW2 cw2)
        {
            var result = new Dictionary<string, string>();
            if (elUuidAble == null)
            {
                return result;
            }

            if (cw2 == K_CW2.ALL)
            {
                return result;
            }

            if (!_dictTranslation.ContainsKey(elUuidAble))
            {
                return result;
            }

            if (!_dictTranslation[elUuidAble].ContainsKey(cw2))
            {
                return result;
            }

            foreach (var (nameLocale, value) in _dictTranslation[elUuidAble][cw2])
            {
                result[nameLocale] = value;
            }
            return result;
        }

        /// <summary>
        /// The locale marked as model locale in the constructor. LoadTranslation restores the
        /// display locale to it.
        /// </summary>
        MM2Locale IFactory.GetLocale()
        {
            return _modelLocale;
        }

        string IFactory.GetLocaleName()
        {
            return _modelLocaleName;
        }
    }
}
