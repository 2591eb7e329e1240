/*
 * Keeps a process-wide cache of element info values and view results fetched through
 * ELElementHelper bulk calls, so export code can read them without one server request per lookup.
 * Fill(rootDias) starts at root diagrams and follows views in rounds until no new element appears.
 * It then queues info keys for every element reached and runs Fill() to answer all queued requests
 * in a few bulk calls. Get, GetInt, Is, GetList and GetElement read the dictionaries; on a miss
 * they send a single-element request, log the miss and store the answer. AddCache merges outside
 * results without overwriting entries, and GetUniqueId derives a per-element key from cached
 * values.
 */
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2gc;
using SOLNONEX.Innovator.API.icw2gcdia;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Util.Public;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.Utilities
{
	/// <summary>
	/// Only one instance exists, reached through Instance, because the constructor is private; its
	/// dictionaries persist between uses until Clear is called.
	/// </summary>
	public class Cache
	{
		#region Singleton
		/// <summary>
		/// Lazy creates the instance on first access to Instance and returns that same object
		/// afterwards.
		/// </summary>
		private static readonly Lazy<Cache> LAZY = new Lazy<Cache>(() => { return new Cache(); });
		public static Cache Instance { get { return LAZY.Value; } }
		#endregion Singleton

		#region Deferred Loading
		/// <summary>
		/// Info requests waiting for the next Fill(): for each info key, the elements still to
		/// fetch. Add(element, K_CW2) writes here and Fill() drains it.
		/// </summary>
		readonly Dictionary<K_CW2, HashSet<ELElement>> _dictOpenInfo = [];
		/// <summary>
		/// Fetched info values per element and key; a value is a string, number, boolean or point
		/// sequence, depending on which result sequence the server filled.
		/// </summary>
		readonly Dictionary<ELElement, Dictionary<K_CW2, object>> _dictInfo = [];
		/// <summary>
		/// View requests waiting for the next Fill(), grouped by view key in the same way as
		/// _dictOpenInfo.
		/// </summary>
		readonly Dictionary<K_VW2, HashSet<ELElement>> _dictOpenView = [];
		/// <summary>
		/// Fetched view results per element and view key; an empty list is stored when the view
		/// returned nothing, so that lookup still counts as cached.
		/// </summary>
		readonly Dictionary<ELElement, Dictionary<K_VW2, List<ELElement>>> _dictView = [];
		/// <summary>
		/// View results that depend on a second element, keyed by element, then parameter element,
		/// then view key; AddBulkParameter and the three-argument GetList fill it.
		/// </summary>
		readonly Dictionary<ELElement, Dictionary<ELElement, Dictionary<K_VW2, List<ELElement>>>> _dictViewParameter = [];
		/// <summary>
		/// _dictIdElem and _dictElemId map each key from GetUniqueId to its element and back, so a
		/// key goes to one element only and an element gets the same key on later calls.
		/// </summary>
		readonly Dictionary<string, ELElement> _dictIdElem = [];
		readonly Dictionary<ELElement, string> _dictElemId = [];

		/// <summary>
		/// Logs of lookups the cache could not answer, keyed by the running counter value at the
		/// time of the miss; each entry holds one element and the requested key.
		/// </summary>
		public Dictionary<int, Dictionary<ELElement, K_VW2>> DictNotCachedViewTelegrams { get; set; } = [];
		public Dictionary<int, Dictionary<ELElement, K_CW2>> DictNotCachedInfoTelegrams { get; set; } = [];

		/// <summary>
		/// Context for every bulk call, set from the first element seen while it is still null;
		/// Clear leaves it in place.
		/// </summary>
		Innovator.API.srv.SrvContext _context = null;
		#endregion Deferred Loading

		private Cache() { }

		/// <summary>
		/// Queues one info key for an element unless it is already queued or already cached, so
		/// duplicates never reach the bulk request built by Fill().
		/// </summary>
		public void Add(ELElement elElement, K_CW2 cw2)
		{
			if (_context == null)
			{
				_context = elElement.Context;
			}

			if (!_dictOpenInfo.ContainsKey(cw2))
				_dictOpenInfo.Add(cw2, []);

			if (_dictOpenInfo[cw2].Contains(elElement))
				return;

			if (_dictInfo.ContainsKey(elElement) && _dictInfo[elElement].ContainsKey(cw2))
				return;

			_dictOpenInfo[cw2].Add(elElement);
		}

		/// <summary>
		/// View counterpart of the info Add, writing to _dictOpenView under the same skip rules.
		/// </summary>
		void Add(ELElement elElement, K_VW2 vw2)
		{
			if (_context == null)
			{
				_context = elElement.Context;
			}

			if (!_dictOpenView.ContainsKey(vw2))
				_dictOpenView.Add(vw2, []);

			if (_dictOpenView[vw2].Contains(elElement))
				return;

			if (_dictView.ContainsKey(elElement) && _dictView[elElement].ContainsKey(vw2))
				return;

			_dictOpenView[vw2].Add(elElement);
		}

		/// <summary>
		/// Loads everything reachable from the given root diagrams. An empty list returns at once
		/// without touching the cache or the context.
		/// </summary>
		public void Fill(List<GCDia> rootDias)
		{
			if (!rootDias.Any()) return;
			HashSet<ELElement> listAll = [];
			foreach (GCDia item in rootDias)
			{
				listAll.Add(item);
			}

			if (_context == null)
			{
				_context = listAll.FirstOrDefault()?.Context;
			}

			// The loop repeats the three view fetches until a round adds no element: elements
			// found in one round, such as a concept reached from a diagram, are queried themselves
			// in the next. Because listAll is a set, a round that only rediscovers known elements
			// leaves the count unchanged and ends the loop; CntRecursions records how many rounds
			// ran.
			CntRecursions = 0;
			int cntOld;
			do
			{
				cntOld = listAll.Count;
				++CntRecursions;
				AddBulk(ref listAll, typeof(GCDia), K_VW2.MAPPING_OUTGOING_CONCEPTS);
				AddBulk(ref listAll, typeof(GCConcept), K_VW2.SRC_OTCHAINSTEPDET);
				AddBulk(ref listAll, typeof(GCConcept), K_VW2.SRC_OTCONTAINS);
			} while (listAll.Count > cntOld);

			// These views are fetched once the element set is complete and are not followed in
			// further rounds, though any new elements they return still join listAll and so get
			// info keys below.
			AddBulk(ref listAll, typeof(GCConcept), K_VW2.GCCONCEPT_CHAINSSEQUENCE);
			AddBulk(ref listAll, typeof(MMTextAble), K_VW2.TEXTRESOURCES);
			// Sankey values are fetched per diagram because the view takes the diagram as a
			// parameter; the results land in _dictViewParameter.
			AddBulkParameter(ref listAll, typeof(GCConcept), K_VW2.GCCONCEPT_SANKEYVALUEDET, typeof(GCDia));


			// fill first
			foreach (ELElement element in listAll.OrderBy(x => $"{x}").ToList())
			{
				// Ordering by the element's string form makes the queue order independent of set
				// order. Every element gets OPCHARACTER; the other keys are queued only for
				// elements of the matching type.
				Add(element, K_CW2.OPCHARACTER);
				if (element is ELUUIDAble)
					Add(element, K_CW2.UUID);

				if (element is ELContAsgnAble)
					Add(element, K_CW2.CONTASGNPATH);

				if (element is MMStereotypeAble)
					Add(element, K_CW2.STEREOTYPE);

				if (element is BCBaseElement)
					Add(element, K_CW2.CHARACTERMEASURING);
			}
			// A single Fill() then answers all queued info keys in bulk.
			Fill();
		}

		/// <summary>
		/// Sends one bulk view request per parameter element, each covering every element of the
		/// given type, and stores results under element, then parameter. Returns without a request
		/// if either list is empty; new result elements join listAll as in AddBulk.
		/// </summary>
		void AddBulkParameter(ref HashSet<ELElement> listAll, Type type, K_VW2 vw2, Type typeOhParameter)
		{
			List<ELElement> list = [.. listAll.Where(type.IsInstanceOfType)];
			if (!list.Any()) return;
			List<ELElement> listParameter = [.. listAll.Where(typeOhParameter.IsInstanceOfType)];
			if (!listParameter.Any()) return;

			foreach (ELElement elParameter in listParameter)
			{
				List<ARG_ViewBulkIn> args = [GetArgViewBulkIn(vw2, list, null, elParameter)];
				foreach (ARG_ViewBulkResult viewBulkResult in ELElementHelper.GetViewBulkSequence(_context, args))
				{
					foreach (ARG_ViewBulkResultMap argViewBulkResultMap in viewBulkResult.SeqResultMap)
					{
						if (!_dictViewParameter.ContainsKey(argViewBulkResultMap.OhElem))
						{
							// The inner dictionary is created with the current parameter already
							// present, so the next check only adds a parameter for elements first
							// seen with a different one.
							_dictViewParameter[argViewBulkResultMap.OhElem] = new Dictionary<ELElement, Dictionary<K_VW2, List<ELElement>>>() { { elParameter, [] } };
						}
						if (!_dictViewParameter[argViewBulkResultMap.OhElem].ContainsKey(elParameter))
						{
							_dictViewParameter[argViewBulkResultMap.OhElem].Add(elParameter, []);
						}
						List<ELElement> viewsGCDias = [];
						if (argViewBulkResultMap.SeqResult.Any())
						{
							viewsGCDias.AddRange(argViewBulkResultMap.SeqResult);
						}
						_dictViewParameter[argViewBulkResultMap.OhElem][elParameter][vw2] = viewsGCDias;
						foreach (ELElement obj in argViewBulkResultMap.SeqResult)
						{
							if (obj == null)
								continue;
							if (!listAll.Contains(obj))
							{
								listAll.Add(obj);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs one bulk view request for all elements of the given type and stores each element's
		/// result list under vw2, replacing an earlier entry for that view. Null results are
		/// skipped; other unseen result elements join listAll, which is what keeps Fill(rootDias)
		/// looping. The input list is copied first, so listAll can grow while results are read.
		/// </summary>
		void AddBulk(ref HashSet<ELElement> listAll, Type type, K_VW2 vw2, Type returnType = null)
		{
			List<ELElement> list = [.. listAll.Where(type.IsInstanceOfType)];
			if (!list.Any()) return;
			List<ARG_ViewBulkIn> args = [GetArgViewBulkIn(vw2, list, returnType)];
			foreach (ARG_ViewBulkResult viewBulkResult in ELElementHelper.GetViewBulkSequence(_context, args))
			{
				foreach (ARG_ViewBulkResultMap argViewBulkResultMap in viewBulkResult.SeqResultMap)
				{
					if (!_dictView.ContainsKey(argViewBulkResultMap.OhElem))
					{
						_dictView[argViewBulkResultMap.OhElem] = [];
					}
					List<ELElement> viewsGCDias = [];
					if (argViewBulkResultMap.SeqResult.Any())
					{
						viewsGCDias.AddRange(argViewBulkResultMap.SeqResult);
					}
					_dictView[argViewBulkResultMap.OhElem][vw2] = viewsGCDias;
					foreach (ELElement obj in argViewBulkResultMap.SeqResult)
					{
						if (obj == null) continue;
						if (!listAll.Contains(obj))
						{
							listAll.Add(obj);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the bulk view argument without duplicates or null elements. The return type
		/// defaults to ELElement, ohRef carries the parameter element for parameter views, and the
		/// last flag is false only for CLASSTYPERELATIONS_GENERIC.
		/// </summary>
		private static ARG_ViewBulkIn GetArgViewBulkIn(K_VW2 vw2, List<ELElement> listElement, Type type = null, ELElement ohRef = null)
		{
			bool test = vw2 != K_VW2.CLASSTYPERELATIONS_GENERIC;
			return new ARG_ViewBulkIn()
			{
				SeqElem = listElement.Distinct().Where(x => x != null).ToList(),
				ValView = new ARG_View(ohRef, type ?? typeof(ELElement), vw2, null, 0, 0, 0, false, test)
			};
		}
		/// <summary>
		/// Single-element form used by the lookup methods on a cache miss; it never carries a
		/// parameter.
		/// </summary>
		private static ARG_ViewBulkIn GetArgViewBulkIn(K_VW2 vw2, ELElement element)
		{
			bool test = vw2 != K_VW2.CLASSTYPERELATIONS_GENERIC;
			return new ARG_ViewBulkIn()
			{
				SeqElem = [element],
				ValView = new ARG_View(null, typeof(ELElement), vw2, null, 0, 0, 0, false, test)
			};
		}

		/// <summary>
		/// Fill dictionaries for the deferred elements.
		/// </summary>
		public void Fill()
		{
			// Builds up to two info requests per queued key, one for text elements (MMText,
			// MMLabel, MMTextValue) and one for all others, because the last ARG_InfoIn argument
			// is 0 for texts and 1 otherwise. Nulls and duplicates are removed.
			List<ARG_InfoBulkIn> args = [];
			foreach (KeyValuePair<K_CW2, HashSet<ELElement>> entry in _dictOpenInfo)
			{
				K_CW2 kW2 = entry.Key;
				List<ELElement> elLinks = [.. entry.Value.Distinct().Where(x => x != null).Where(x => x is not MMText and not MMLabel and not MMTextValue)];
				if (elLinks.Any())
				{
					ARG_InfoBulkIn argLinks = new()
					{
						ValInfoIn = new ARG_InfoIn(null, kW2, null, kW2.Equals(K_CW2.OPCHARACTER) ? 33 : 0, 0, 0, 1),  //  OpCharacters= Sequence, InfPath, ItemGuid
						SeqElem = elLinks
					};
					args.Add(argLinks);
				}
				List<ELElement> elTexts = [.. entry.Value.Distinct().Where(x => x != null).Where(x => x is MMText or MMLabel or MMTextValue)];
				if (elTexts.Any())
				{
					ARG_InfoBulkIn argTexts = new()
					{
						ValInfoIn = new ARG_InfoIn(null, kW2, null, kW2.Equals(K_CW2.OPCHARACTER) ? 33 : 0, 0, 0, 0), //  OpCharacters= Sequence, InfPath, ItemGuid
						SeqElem = elTexts
					};
					args.Add(argTexts);
				}
			}

			if (args.Any())
			{
				// The queue is emptied before the bulk call, so elements queued later form a fresh
				// batch.
				_dictOpenInfo.Clear();

				// For each element only the first value of the first non-empty result sequence is
				// stored, checked in the order string, long, boolean, point; for points the whole
				// sequence is kept. An element whose sequences are all empty gets no entry, so a
				// later Get on it misses and queries again. Existing values are never overwritten.
				List<ARG_InfoBulkResult> argResults = ELElementHelper.GetInfoBulkSequence(_context, args);
				foreach (ARG_InfoBulkResult resultInfo in argResults)
				{
					K_CW2 kW2 = resultInfo.ValInfoIn.CWhat;
					System.Collections.ObjectModel.Collection<ARG_InfoBulkResultMap> results = resultInfo.SeqResultMap;
					foreach (ARG_InfoBulkResultMap item in results)
					{
						ELElement ohElem = item.OhElem;
						if (item.ValResult.SeqString.Any())
						{
							if (!_dictInfo.ContainsKey(ohElem))
							{
								_dictInfo[ohElem] = [];
							}
							if (!_dictInfo[ohElem].ContainsKey(kW2))
							{
								_dictInfo[ohElem][kW2] = item.ValResult.SeqString.FirstOrDefault();
							}
						}
						else if (item.ValResult.SeqLong.Any())
						{
							if (!_dictInfo.ContainsKey(ohElem))
							{
								_dictInfo[ohElem] = [];
							}
							if (!_dictInfo[ohElem].ContainsKey(kW2))
							{
								_dictInfo[ohElem][kW2] = item.ValResult.SeqLong.FirstOrDefault();
							}
						}
						else if (item.ValResult.SeqBoolean.Any())
						{
							if (!_dictInfo.ContainsKey(ohElem))
							{
								_dictInfo[ohElem] = [];
							}
							if (!_dictInfo[ohElem].ContainsKey(kW2))
							{
								_dictInfo[ohElem][kW2] = item.ValResult.SeqBoolean.FirstOrDefault();
							}
						}
						else if (item.ValResult.SeqPoint.Any())
						{
							if (!_dictInfo.ContainsKey(ohElem))
							{
								_dictInfo[ohElem] = [];
							}
							if (!_dictInfo[ohElem].ContainsKey(kW2))
							{
								_dictInfo[ohElem][kW2] = item.ValResult.SeqPoint;
							}
						}
					}
				}
			}

			// Each queued view key becomes one request over all its elements. Results are stored
			// even when empty and replace earlier entries for that element and key.
			List<ARG_ViewBulkIn> argsViews = [];
			foreach (KeyValuePair<K_VW2, HashSet<ELElement>> kvp in _dictOpenView)
			{
				(K_VW2 key, HashSet<ELElement> hashSet) = (kvp.Key, kvp.Value);
				argsViews.Add(GetArgViewBulkIn(key, [.. hashSet]));
			}

			if (argsViews.Any())
			{
				_dictOpenView.Clear();
				List<ARG_ViewBulkResult> argResults = ELElementHelper.GetViewBulkSequence(_context, argsViews);
				foreach (ARG_ViewBulkResult v in argResults)
				{
					K_VW2 kVw = v.ValView.VWhat;
					Innovator.API.icw2elem.ArgNameChecker.ARG_ViewNameChecker<ELElement, ELElement> results = v.SeqResultMap;
					foreach (ARG_ViewBulkResultMap result in results)
					{
						ELElement ohElem = result.OhElem;
						if (!_dictView.ContainsKey(ohElem))
						{
							_dictView[ohElem] = [];
						}

						List<ELElement> viewsGCDias = [];
						if (result.SeqResult.Any())
						{
							viewsGCDias.AddRange(result.SeqResult);
						}
						_dictView[ohElem][kVw] = viewsGCDias;
					}
				}
			}
		}

		/// <summary>
		/// Adds information to the dictionaries.
		/// </summary>
		/// <param name="dict">A dictionary of <see cref="ELElement"/> with thier cache information.</param>
		public void AddCache(Dictionary<ELElement, ElementInfoResult> dict)
		{
			// A new element gets a copy of all its pairs; for an element already present only keys
			// it lacks are added, so cached values win. The long keys are cast to int without
			// overflow checking and then to K_CW2.
			foreach (KeyValuePair<ELElement, ElementInfoResult> e in dict)
			{
				if (!_dictInfo.ContainsKey(e.Key))
				{
					Dictionary<K_CW2, object> dictKcw2Item = e.Value.ToDictionary(kcw2 => (K_CW2)unchecked((int)kcw2.Key), kcw2 => kcw2.Value);
					_dictInfo.Add(e.Key, dictKcw2Item);
				}
				else
				{
					Dictionary<K_CW2, object> dictKcw2Item = _dictInfo[e.Key];
					foreach (KeyValuePair<long, object> kcw2 in e.Value)
					{
						K_CW2 k = (K_CW2)unchecked((int)kcw2.Key);
						if (!dictKcw2Item.ContainsKey(k))
						{
							dictKcw2Item[k] = kcw2.Value;
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds information to the dictionaries.
		/// </summary>
		/// <param name="dict">A dictionary of <see cref="ELElement"/> with thier cache information.</param>
		public void AddCache(Dictionary<ELElement, Dictionary<K_VW2, List<ELElement>>> dict)
		{
			// A new element gets a new dictionary holding the given lists themselves, not copies;
			// for a known element only missing view keys are added.
			foreach (KeyValuePair<ELElement, Dictionary<K_VW2, List<ELElement>>> dictVwOfElements in dict)
			{
				if (!_dictView.ContainsKey(dictVwOfElements.Key))
				{
					Dictionary<K_VW2, List<ELElement>> dictVw = dictVwOfElements.Value.ToDictionary(kvw2 => kvw2.Key, kvw2 => kvw2.Value);
					_dictView.Add(dictVwOfElements.Key, dictVw);
				}
				else
				{
					Dictionary<K_VW2, List<ELElement>> dictVwItem = _dictView[dictVwOfElements.Key];
					foreach (KeyValuePair<K_VW2, List<ELElement>> kvw2 in dictVwOfElements.Value)
					{
						K_VW2 vw2 = kvw2.Key;
						if (!dictVwItem.ContainsKey(vw2))
						{
							dictVwItem[vw2] = kvw2.Value;
						}
					}
				}
			}
		}

		/// <summary>
		/// <para>Gets the value of the requested cache information.</para>
		/// Returns null if elElement is null.
		/// </summary>
		public string Get(ELElement elElement, K_CW2 cw2)
		{
			// Cached values are turned into text: an int 5 gives "5", a bool gives "True" or
			// "False", and a point sequence gives its ToString().
			if (elElement == null) return null;
			if (_dictInfo.ContainsKey(elElement))
			{
				Dictionary<K_CW2, object> dictCw2 = _dictInfo[elElement];
				if (dictCw2 != null && dictCw2.TryGetValue(cw2, out object cw2Value))
				{
					if (cw2Value == null) return null;
					if (cw2Value is string s) return s;
					if (cw2Value is int i) return i.ToString();
					if (cw2Value is bool b) return b.ToString();
					return cw2Value.ToString();
				}
			}

			// On a miss the counter goes up and the pair is logged under the new counter value;
			// then one single-element info request is sent.
			CntNotCachedInfoTelegrams++;
			if (!DictNotCachedInfoTelegrams.ContainsKey(CntNotCachedInfoTelegrams))
				DictNotCachedInfoTelegrams.Add(CntNotCachedInfoTelegrams, new() { { elElement, cw2 } });

			if (_context == null)
			{
				_context = elElement.Context;
			}

			// The request matches those built in Fill(): the last argument is 0 for text elements
			// and 1 for others.
			List<ARG_InfoBulkIn> args = [];
			ARG_InfoBulkIn argInfoBulkIn = new()
			{
				ValInfoIn = new ARG_InfoIn(null, cw2, null, cw2.Equals(K_CW2.OPCHARACTER) ? 33 : 0, 0, 0, elElement is MMLabel or MMText or MMTextValue ? 0 : 1), //  OpCharacters= Sequence, InfPath, ItemGuid
				SeqElem = [elElement]
			};
			args.Add(argInfoBulkIn);
			List<ARG_InfoBulkResult> argResults = ELElementHelper.GetInfoBulkSequence(_context, args);
			foreach (ARG_InfoBulkResult resultInfo in argResults)
			{
				if (resultInfo.ValInfoIn.CWhat == cw2)
				{
					System.Collections.ObjectModel.Collection<ARG_InfoBulkResultMap> results = resultInfo.SeqResultMap;
					foreach (ARG_InfoBulkResultMap item in results)
					{
						// If the element is in the result but every sequence is empty, an empty
						// string is stored and returned. If the element is missing from the
						// results, null is returned and nothing is cached, so the next call
						// queries again.
						string ret = string.Empty;
						if (item.OhElem.Equals(elElement))
						{
							if (!_dictInfo.ContainsKey(elElement))
							{
								_dictInfo[elElement] = [];
							}
							if (item.ValResult.SeqString.Any())
							{
								ret = item.ValResult.SeqString.FirstOrDefault();
							}
							else if (item.ValResult.SeqLong.Any())
							{
								int i = item.ValResult.SeqLong.FirstOrDefault();
								ret = i.ToString();
							}
							else if (item.ValResult.SeqBoolean.Any())
							{
								ret = item.ValResult.SeqBoolean.FirstOrDefault().ToString();
							}
							if (!_dictInfo[elElement].ContainsKey(cw2))
							{
								_dictInfo[elElement][cw2] = ret;
							}
							return ret;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// <para>Gets the int value of the requested cache information.</para>
		/// Returns 0 if elElement is null.
		/// </summary>
		public int GetInt(ELElement elElement, K_CW2 cw2)
		{
			if (elElement == null) return 0;
			// A cached int is returned as is; any other cached value goes through int.Parse of its
			// text, which throws a FormatException for text that is not an integer.
			if (_dictInfo.ContainsKey(elElement))
			{
				Dictionary<K_CW2, object> dictCw2 = _dictInfo[elElement];
				if (dictCw2 != null && dictCw2.TryGetValue(cw2, out object cw2Value))
				{
					if (cw2Value == null) return 0;
					if (cw2Value is int i) return i;
					return int.Parse(cw2Value.ToString() ?? string.Empty);
				}
			}

			CntNotCachedInfoTelegrams++;
			if (!DictNotCachedInfoTelegrams.ContainsKey(CntNotCachedInfoTelegrams))
				DictNotCachedInfoTelegrams.Add(CntNotCachedInfoTelegrams, new() { { elElement, cw2 } });

			if (_context == null)
			{
				_context = elElement.Context;
			}

			List<ARG_InfoBulkIn> args = [];
			ARG_InfoBulkIn argInfoBulkIn = new()
			{
				ValInfoIn = new ARG_InfoIn(null, cw2, null, cw2.Equals(K_CW2.OPCHARACTER) ? 33 : 0, 0, 0, elElement is MMLabel or MMText or MMTextValue ? 0 : 1), //  OpCharacters= Sequence, InfPath, ItemGuid
				SeqElem = [elElement]
			};
			args.Add(argInfoBulkIn);
			List<ARG_InfoBulkResult> argResults = ELElementHelper.GetInfoBulkSequence(_context, args);
			foreach (ARG_InfoBulkResult resultInfo in argResults)
			{
				if (resultInfo.ValInfoIn.CWhat == cw2)
				{
					System.Collections.ObjectModel.Collection<ARG_InfoBulkResultMap> results = resultInfo.SeqResultMap;
					foreach (ARG_InfoBulkResultMap item in results)
					{
						// Only the long sequence is read here; a result carrying only strings or
						// booleans gives 0, and that 0 is what gets cached under the key.
						int ret = 0;
						if (item.OhElem.Equals(elElement))
						{
							if (!_dictInfo.ContainsKey(elElement))
							{
								_dictInfo[elElement] = [];
							}
							if (item.ValResult.SeqLong.Any())
							{
								ret = item.ValResult.SeqLong.FirstOrDefault();
							}
							if (!_dictInfo[elElement].ContainsKey(cw2))
							{
								_dictInfo[elElement][cw2] = ret;
							}
							return ret;
						}
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// <para>Gets the boolean of the requested cache information.</para>
		/// Returns false if elElement is null.
		/// </summary>
		public bool Is(ELElement elElement, K_CW2 cw2)
		{
			if (elElement == null) return false;
			// A cached value counts as true if it is a non-empty string, a true bool, a non-zero
			// int, or any other value whose text is non-empty.
			if (_dictInfo.ContainsKey(elElement))
			{
				Dictionary<K_CW2, object> dictCw2 = _dictInfo[elElement];
				if (dictCw2 != null && dictCw2.TryGetValue(cw2, out object cw2Value))
				{
					if (cw2Value == null) return false;
					if (cw2Value is string s) return !string.IsNullOrEmpty(s);
					if (cw2Value is bool b) return b;
					if (cw2Value is int i) return i != 0;
					return !string.IsNullOrEmpty(cw2Value.ToString());
				}
			}

			CntNotCachedInfoTelegrams++;
			if (!DictNotCachedInfoTelegrams.ContainsKey(CntNotCachedInfoTelegrams))
				DictNotCachedInfoTelegrams.Add(CntNotCachedInfoTelegrams, new() { { elElement, cw2 } });

			if (_context == null)
			{
				_context = elElement.Context;
			}

			List<ARG_InfoBulkIn> args = [];
			ARG_InfoBulkIn argInfoBulkIn = new()
			{
				ValInfoIn = new ARG_InfoIn(null, cw2, null, cw2.Equals(K_CW2.OPCHARACTER) ? 33 : 0, 0, 0, elElement is MMLabel or MMText or MMTextValue ? 0 : 1), //  OpCharacters= Sequence, InfPath, ItemGuid
				SeqElem = [elElement]
			};
			args.Add(argInfoBulkIn);
			List<ARG_InfoBulkResult> argResults = ELElementHelper.GetInfoBulkSequence(_context, args);
			foreach (ARG_InfoBulkResult resultInfo in argResults)
			{
				if (resultInfo.ValInfoIn.CWhat == cw2)
				{
					System.Collections.ObjectModel.Collection<ARG_InfoBulkResultMap> results = resultInfo.SeqResultMap;
					foreach (ARG_InfoBulkResultMap item in results)
					{
						// Only the boolean sequence is read; without one, false is returned and
						// cached.
						bool ret = false;
						if (item.OhElem.Equals(elElement))
						{
							if (!_dictInfo.ContainsKey(elElement))
							{
								_dictInfo[elElement] = [];
							}
							if (item.ValResult.SeqBoolean.Any())
							{
								ret = item.ValResult.SeqBoolean.FirstOrDefault();
							}
							if (!_dictInfo[elElement].ContainsKey(cw2))
							{
								_dictInfo[elElement][cw2] = ret;
							}
							return ret;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// CntRecursions holds the round count of the last Fill(rootDias); the other two count view
		/// and info lookups that had to query the server.
		/// </summary>
		public int CntRecursions { get; set; }
		public int CntNotCachedViewTelegrams { get; set; }
		public int CntNotCachedInfoTelegrams { get; set; }

		/// <summary>
		/// <para>Gets the content of the requested cache view.</para>
		/// Returns null if elElement is null.
		/// </summary>
		public ELElement Get(ELElement elElement, K_VW2 vw2)
		{
			// Returns the first element of the view result. A cached empty list gives null too, so
			// null alone does not show whether the view was fetched.
			if (elElement == null) return null;
			if (_dictView.ContainsKey(elElement))
			{
				Dictionary<K_VW2, List<ELElement>> dictVw2 = _dictView[elElement];
				if (dictVw2 != null && dictVw2.TryGetValue(vw2, out List<ELElement> lstVw2Value))
				{
					if (lstVw2Value == null) return null;
					return lstVw2Value.FirstOrDefault();
				}
			}

			// A miss queries just this element, caches the full result list, including an empty
			// one, and returns its first item.
			CntNotCachedViewTelegrams++;
			if (!DictNotCachedViewTelegrams.ContainsKey(CntNotCachedViewTelegrams))
				DictNotCachedViewTelegrams.Add(CntNotCachedViewTelegrams, new() { { elElement, vw2 } });

			if (_context == null)
			{
				_context = elElement.Context;
			}

			List<ARG_ViewBulkIn> args = [GetArgViewBulkIn(vw2, elElement)];
			List<ARG_ViewBulkResult> argResults = ELElementHelper.GetViewBulkSequence(_context, args);
			foreach (ARG_ViewBulkResult v in argResults)
			{
				if (v.ValView.VWhat == vw2)
				{
					Innovator.API.icw2elem.ArgNameChecker.ARG_ViewNameChecker<ELElement, ELElement> results = v.SeqResultMap;
					foreach (ARG_ViewBulkResultMap result in results)
					{
						if (result.OhElem.Equals(elElement))
						{
							if (!_dictView.ContainsKey(elElement))
							{
								_dictView[elElement] = [];
							}
							List<ELElement> viewsGCDias = [];
							if (result.SeqResult.Any())
							{
								viewsGCDias.AddRange(result.SeqResult);
							}
							_dictView[elElement][vw2] = viewsGCDias;
							return viewsGCDias.FirstOrDefault();
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the elements of the requested cache view that are of type T.
		/// </summary>
		public List<T> GetList<T>(ELElement elElement, K_VW2 vw2) where T : ELElement
		{
			// Filters the full view result by type into a new list, so changing the returned list
			// does not touch the cache.
			return GetList(elElement, vw2).OfType<T>().ToList();
		}

		/// <summary>
		/// <para>Gets the content of the requested cache view.</para>
		/// Returns an empty list if elElement is null.
		/// </summary>
		public List<ELElement> GetList(ELElement elElement, K_VW2 vw2)
		{
			// Returns the cached list itself, not a copy, so a caller that changes it changes what
			// later lookups see.
			if (elElement == null) return [];
			if (_dictView.ContainsKey(elElement))
			{
				Dictionary<K_VW2, List<ELElement>> dictVw2 = _dictView[elElement];
				if (dictVw2 != null && dictVw2.TryGetValue(vw2, out List<ELElement> lstVw2Value))
				{
					if (lstVw2Value == null) return [];
					return lstVw2Value;
				}
			}

			CntNotCachedViewTelegrams++;
			if (!DictNotCachedViewTelegrams.ContainsKey(CntNotCachedViewTelegrams))
				DictNotCachedViewTelegrams.Add(CntNotCachedViewTelegrams, new() { { elElement, vw2 } });

			if (_context == null)
			{
				_context = elElement.Context;
			}

			List<ARG_ViewBulkIn> args = [GetArgViewBulkIn(vw2, elElement)];
			List<ARG_ViewBulkResult> argResults = ELElementHelper.GetViewBulkSequence(_context, args);
			foreach (ARG_ViewBulkResult v in argResults)
			{
				if (v.ValView.VWhat == vw2)
				{
					Innovator.API.icw2elem.ArgNameChecker.ARG_ViewNameChecker<ELElement, ELElement> results = v.SeqResultMap;
					foreach (ARG_ViewBulkResultMap result in results)
					{
						if (result.OhElem.Equals(elElement))
						{
							if (!_dictView.ContainsKey(elElement))
							{
								_dictView[elElement] = [];
							}
							List<ELElement> viewsGCDias = [];
							if (result.SeqResult.Any())
							{
								viewsGCDias.AddRange(result.SeqResult);
							}
							_dictView[elElement][vw2] = viewsGCDias;
							return viewsGCDias;
						}
					}
				}
			}
			return [];
		}

		/// <summary>
		/// <para>Gets the content of the requested cache view with parameter.</para>
		/// Returns an empty list if elElement is null.
		/// </summary>
		public List<ELElement> GetList(ELElement elElement, K_VW2 vw2, ELElement elParameter)
		{
			// Both the element and the parameter must be non-null. Hits come only from
			// _dictViewParameter; entries in _dictView for the same view are not consulted.
			if (elElement == null || elParameter == null) return [];
			if (_dictViewParameter.ContainsKey(elElement))
			{
				Dictionary<ELElement, Dictionary<K_VW2, List<ELElement>>> dictViewParam = _dictViewParameter[elElement];
				if (dictViewParam != null && dictViewParam.ContainsKey(elParameter))
				{
					Dictionary<K_VW2, List<ELElement>> dictVw2 = _dictViewParameter[elElement][elParameter];
					if (dictVw2.TryGetValue(vw2, out List<ELElement> lstVw2Value))
					{
						if (lstVw2Value == null) return [];
						return lstVw2Value;
					}
				}
			}

			// The miss log records only the element and view key, not the parameter.
			CntNotCachedViewTelegrams++;
			if (!DictNotCachedViewTelegrams.ContainsKey(CntNotCachedViewTelegrams))
				DictNotCachedViewTelegrams.Add(CntNotCachedViewTelegrams, new() { { elElement, vw2 } });

			if (_context == null)
			{
				_context = elElement.Context;
			}

			// The element is wrapped in a list to reach the overload that can carry the parameter.
			List<ARG_ViewBulkIn> args = [GetArgViewBulkIn(vw2, [elElement], null, elParameter)];
			List<ARG_ViewBulkResult> argResults = ELElementHelper.GetViewBulkSequence(_context, args);
			foreach (ARG_ViewBulkResult v in argResults)
			{
				if (v.ValView.VWhat == vw2)
				{
					Innovator.API.icw2elem.ArgNameChecker.ARG_ViewNameChecker<ELElement, ELElement> results = v.SeqResultMap;
					foreach (ARG_ViewBulkResultMap result in results)
					{
						if (result.OhElem.Equals(elElement))
						{
							if (!_dictViewParameter.ContainsKey(elElement))
							{
								Dictionary<K_VW2, List<ELElement>> dictVw2 = [];
								_dictViewParameter[elElement] = new() { { elParameter, dictVw2 } };
							}
							if (!_dictViewParameter[elElement].ContainsKey(elParameter))
							{
								_dictViewParameter[elElement].Add(elParameter, []);
							}
							List<ELElement> viewsGCDias = [];
							if (result.SeqResult.Any())
							{
								viewsGCDias.AddRange(result.SeqResult);
							}
							_dictViewParameter[elElement][elParameter][vw2] = viewsGCDias;
							return viewsGCDias;
						}
					}
				}
			}
			return [];
		}

		/// <summary>
		/// Same result as Get for a view key, sharing GetList's cache and miss handling.
		/// </summary>
		public ELElement GetElement(ELElement elElement, K_VW2 vw2)
		{
			return GetList(elElement, vw2).FirstOrDefault();
		}

		/// <summary>
		/// Empties all caches, queues, id maps and logs and resets the view-miss and round
		/// counters, so the next Fill(rootDias) fetches everything again.
		/// </summary>
		public void Clear()
		{
			_dictOpenInfo.Clear();
			_dictInfo.Clear();
			_dictOpenView.Clear();
			_dictView.Clear();
			_dictViewParameter.Clear();
			_dictIdElem.Clear();
			_dictElemId.Clear();
			CntNotCachedViewTelegrams = 0;
			CntRecursions = 0;
			DictNotCachedViewTelegrams.Clear();
			DictNotCachedInfoTelegrams.Clear();
		}

		#region technicalKey
		/// <summary>
		/// Returns a key unique among the elements seen so far, built from the business identifier
		/// (CHARACTERMEASURING) when it is an allowed name, otherwise from the UUID prefixed with
		/// '_'. Once assigned, the key is returned directly on later calls, whatever
		/// withBusinessIdentifier is then. Null gives an empty string and is not stored.
		/// </summary>
		public string GetUniqueId(ELElement elElement, bool withBusinessIdentifier = true)
		{
			if (elElement == null) return string.Empty;
			string result = string.Empty;
			string uuid = string.Empty;
			string bus = string.Empty;
			if (_dictElemId.ContainsKey(elElement))
			{
				return _dictElemId[elElement];
			}
			if (elElement is ELUUIDAble)
				uuid = Get(elElement, K_CW2.UUID);
			if (withBusinessIdentifier && elElement is BCBaseElement)
				bus = Get(elElement, K_CW2.CHARACTERMEASURING);

			// An identifier longer than 36 characters whose 37th character is '|' is read as a
			// 36-character UUID, the bar and a value. For "<uuid>|Order" the result is "Order"
			// when the prefix equals this element's UUID, and empty otherwise. Without the bar, or
			// at 36 characters or fewer, the whole identifier is used.
			if (!string.IsNullOrEmpty(bus))
			{
				if (bus.Length > 36)
				{
					string uid = bus[..36];
					if (bus.Substring(36, 1).Equals("|"))
					{
						string value = bus[37..];
						if (string.Equals(uid, uuid))
						{
							result = value;
						}
					}
					else
					{
						result = bus;
					}
				}
				else
				{
					result = bus;
				}
			}

			/*
To be usable as an XML name, the key must start with a letter or '_' and may only contain letters, digits, '-', '.' and '_'.

If the key is empty or does not match this rule, it is set to _uuid.
*/

			bool allowed = !string.IsNullOrEmpty(result) && (result[0] == '_' || (result[0] > 64 && result[0] < 91) || (result[0] > 96 && result[0] < 123));
			// Codes 65-90, 97-122 and 48-57 are ASCII A-Z, a-z and 0-9, so non-ASCII letters are
			// rejected. For example, "Order_1" passes, while "1Order" and "Order 1" fail.
			if (allowed)
				foreach (char item in result)
				{
					allowed = item is '-' or '.' or '_' || (item > 64 && item < 91) || (item > 96 && item < 123) || (item > 47 && item < 58);
					if (!allowed)
						break;
				}
			if (!allowed)
			{
				result = string.Empty;
			}

			// A candidate already held by another element is dropped, which falls back to the UUID
			// form.
			if (_dictIdElem.ContainsKey(result))
			{
				if (!_dictIdElem[result].Equals(elElement))
				{
					result = string.Empty;
				}
			}

			if (string.IsNullOrEmpty(result))
			{
				result = $"_{uuid}";
			}

			if (string.IsNullOrEmpty(result))
			{
				result = elElement.ToString()?.Replace(' ', '_') ?? string.Empty;
			}

			// While the key is still held by another element, a counter suffix is added to the
			// base until a free or own key is found: "_abc" taken gives "_abc-0", then "_abc-1".
			int count = 0;
			string temp = result;
			while (_dictIdElem.ContainsKey(result))
			{
				if (_dictIdElem[result].Equals(elElement))
				{
					break;
				}
				else
				{
					result = temp + "-" + count.ToString();
				}
				++count;
			}

			// Both maps are written, so the key stays reserved for this element and the element's
			// next call returns it at once.
			if (!_dictIdElem.ContainsKey(result))
			{
				_dictIdElem.Add(result, elElement);
			}
			if (!_dictElemId.ContainsKey(elElement))
			{
				_dictElemId.Add(elElement, result);
			}
			return result;
		}
		#endregion technicalKey
	}
}
