/*
 * Keeps one shared store of per-element attribute values and view results so that many repository
 * queries can be batched instead of sent one at a time. Callers first register the pairs they want
 * with Add, which queues each pair in the open dictionaries unless it is already queued or already
 * answered. Fill then sends all queued info pairs as one bulk info query and all queued view pairs
 * as one bulk view query, and moves the answers into the answered dictionaries. The Get, GetInt,
 * GetPoint, Is and GetList readers serve from those dictionaries; on a miss they send a
 * single-element query and store its answer. GetUniqueId builds per-element identifiers and keeps
 * them unique through a two-way map.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.API.util;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Utilities
{
  /// <summary>
  /// The constructor is private, and the one instance is reached through Instance, so all callers
  /// share the same dictionaries until Clear is called.
  /// </summary>
  public class Cache
  {
    #region internal fields

    /// <summary>
    /// Queued info requests that have not been fetched yet: for each attribute key, the elements
    /// whose value Fill should fetch. Fill empties this queue once it has requests to send.
    /// </summary>
    private readonly Dictionary<K_CW2, HashSet<ELElement>> _dictOpenInfo = new Dictionary<K_CW2, HashSet<ELElement>>();
    /// <summary>
    /// Answered info values per element and key. The stored object is a string from AddValue, the
    /// first string, long or boolean from a query, or the whole point list.
    /// </summary>
    private readonly Dictionary<ELElement, Dictionary<K_CW2, object>> _dictInfo = new Dictionary<ELElement, Dictionary<K_CW2, object>>();
    /// <summary>
    /// Queued view requests per view key, with the same role as the info queue.
    /// </summary>
    private readonly Dictionary<K_VW2, HashSet<ELElement>> _dictOpenView = new Dictionary<K_VW2, HashSet<ELElement>>();
    /// <summary>
    /// Answered view results per element and view key, stored as the full element list.
    /// </summary>
    private readonly Dictionary<ELElement, Dictionary<K_VW2, List<ELElement>>> _dictView = new Dictionary<ELElement, Dictionary<K_VW2, List<ELElement>>>();
    /// <summary>
    /// Two-way map for GetUniqueId, from id to element and from element to id. Both maps are filled
    /// together, so each id belongs to one element.
    /// </summary>
    private readonly Dictionary<string, ELElement> _dictIdElem = new Dictionary<string, ELElement>();
    private readonly Dictionary<ELElement, string> _dictElemId = new Dictionary<ELElement, string>();

    /// <summary>
    /// Taken from the first element passed to any Add, AddValue or reader that reaches the query
    /// path, and never reset, not even by Clear. Fill relies on an earlier Add having set it.
    /// </summary>
    private SrvContext _context;

    #endregion

    #region singleton

    public static Cache Instance => LAZY.Value;

    private Cache()
    {
        // perform nothing here
    }

    /// <summary>
    /// Lazy&lt;T&gt; in its default mode creates the instance once, even if several threads reach
    /// Instance together. The dictionaries themselves have no locking.
    /// </summary>
    private static readonly Lazy<Cache> LAZY = new Lazy<Cache>(() => new Cache());

    #endregion

    #region public methods

    /// <summary>
    /// Calling this twice for the same pair queues it only once. A pair that already has an answer
    /// is not queued, so Fill never fetches it again.
    /// </summary>
    public void Add(ELElement elElement, K_CW2 cw2)
    {
      if (_context == null)
        _context = elElement.Context;
      
      if (!_dictOpenInfo.ContainsKey(cw2)) 
        _dictOpenInfo.Add(cw2, new HashSet<ELElement>());

      // prüfe, ob elElement schon in _dictOpenInfo steht
      if (_dictOpenInfo[cw2].Contains(elElement))
        return;

      // prüfe ob cw2 schonmal angefragt wurde, dann muss dieser nicht noch mal angefragt werden
      if (_dictInfo.ContainsKey(elElement) && _dictInfo[elElement].ContainsKey(cw2))
        return;

      // dann trage in _dictOpenInfo ein
      _dictOpenInfo[cw2].Add(elElement);
    }

    /// <summary>
    /// Stores a known value directly, without a query. The first stored value for a pair wins, and
    /// later AddValue calls or query results for that pair leave it unchanged. It does not remove a
    /// pair already queued by Add, so Fill may still ask for that pair but will not overwrite the
    /// value.
    /// </summary>
    public void AddValue(ELElement elElement, K_CW2 cw2, string value)
    {
      if (_context == null)
        _context = elElement.Context;
      
      // prüfe, ob elElement schon in _dictInfo steht
      if (!_dictInfo.ContainsKey(elElement))
        _dictInfo[elElement] = new Dictionary<K_CW2, object>();

      if (!_dictInfo[elElement].ContainsKey(cw2))
        _dictInfo[elElement][cw2] = value;
    }

    /// <summary>
    /// View counterpart of the info Add, with the same rules against duplicate and already answered
    /// pairs.
    /// </summary>
    public void Add(ELElement elElement, K_VW2 vw2)
    {
      if (_context == null)
        _context = elElement.Context;
      
      if (!_dictOpenView.ContainsKey(vw2)) 
        _dictOpenView.Add(vw2, new HashSet<ELElement>());

      // prüfe, ob elElement schon in _dictOpenView steht
      if (_dictOpenView[vw2].Contains(elElement))
        return;

      // prüfe ob vw2 schonmal angefragt wurde, dann muss dieser nicht noch mal angefragt werden
      if (_dictView.ContainsKey(elElement) && _dictView[elElement].ContainsKey(vw2))
        return;

      // dann trage in _dictOpenView ein
      _dictOpenView[vw2].Add(elElement);
    }

    /// <summary>
    /// Stores a known view result list for a pair if none is stored yet. Unlike info values, a
    /// later Fill answer for a queued pair replaces it.
    /// </summary>
    public void AddValue(ELElement elElement, K_VW2 vw2, List<ELElement> listValue)
    {
      if (_context == null)
        _context = elElement.Context;
      
      // prüfe, ob elElement schon in _dictView steht
      if (!_dictView.ContainsKey(elElement))
        _dictView[elElement] = new Dictionary<K_VW2, List<ELElement>>();

      if (!_dictView[elElement].ContainsKey(vw2))
        _dictView[elElement][vw2] = listValue;
    }

    /// <summary>
    /// Runs the queued requests in at most two round trips: one bulk info query over all queued
    /// attribute keys, then one bulk view query over all queued view keys. Call it after the Add
    /// calls and before the readers; otherwise each reader miss becomes its own single-element
    /// query.
    /// </summary>
    public void Fill()
    {
      // Info-Werte ermitteln
      var argBulkIn = new List<ARG_InfoBulkIn>();
      foreach (var (cw2, hashElems) in _dictOpenInfo)
      {
        // Null entries are dropped, and a key left with no elements produces no request.
        var listElement = hashElems.Distinct().Where(x => x != null).ToList();
        if (listElement.Any())
        {
          // Document_Name asks for the combined NLS and cached string type flags, and every other
          // key asks for the leader type flag. The same choice is repeated in Get, GetInt,
          // GetPoint and Is, so a change must be made in all five places.
          var bulkArg = new ARG_InfoBulkIn
          {
            ValInfoIn = new ARG_InfoIn(null, cw2, null, cw2.Equals(K_CW2.Document_Name) ? (int)K_CWT.CWT_NLS_String | (int)K_CWT.CWT_CachedString : (int)K_CWT.CWTLeader),
            SeqElem = listElement
          };
          argBulkIn.Add(bulkArg);
        }
      }

      if (argBulkIn.Any())
      {
        // The queue is emptied before the results are read, so a second Fill does not send the
        // same requests again.
        _dictOpenInfo.Clear();
        foreach (var result in _context.GetInfoBulkSequence(argBulkIn))
        {
          // Each result carries the key it answers, so the key is read from the result rather than
          // from the request list.
          var cw2 = result.ValInfoIn.CWhat;

          foreach (var resultMap in result.SeqResultMap)
          {
            var elem = resultMap.OhElem;
            // The first non-empty sequence, checked in the order string, long, boolean, point,
            // decides what is stored: a single value for the first three, the whole list for
            // points. An element whose four sequences are all empty gets no entry and still counts
            // as not in cache. Existing values are never overwritten here.
            if (resultMap.ValResult.SeqString.Any())
            {
              if (!_dictInfo.ContainsKey(elem))
                _dictInfo[elem] = new Dictionary<K_CW2, object>();
              if (!_dictInfo[elem].ContainsKey(cw2))
                _dictInfo[elem][cw2] = resultMap.ValResult.SeqString.FirstOrDefault();
            }
            else if (resultMap.ValResult.SeqLong.Any())
            {
              if (!_dictInfo.ContainsKey(elem))
                _dictInfo[elem] = new Dictionary<K_CW2, object>();
              if (!_dictInfo[elem].ContainsKey(cw2))
                _dictInfo[elem][cw2] = resultMap.ValResult.SeqLong.FirstOrDefault();
            }
            else if (resultMap.ValResult.SeqBoolean.Any())
            {
              if (!_dictInfo.ContainsKey(elem))
                _dictInfo[elem] = new Dictionary<K_CW2, object>();
              if (!_dictInfo[elem].ContainsKey(cw2))
                _dictInfo[elem][cw2] = resultMap.ValResult.SeqBoolean.FirstOrDefault();
            }
            else if (resultMap.ValResult.SeqPoint.Any())
            {
              if (!_dictInfo.ContainsKey(elem))
                _dictInfo[elem] = new Dictionary<K_CW2, object>();
              if (!_dictInfo[elem].ContainsKey(cw2))
                _dictInfo[elem][cw2] = resultMap.ValResult.SeqPoint;
            }
          }
        }
      }

      // View-Werte ermitteln
      var argViewBulkIn = new List<ARG_ViewBulkIn>();
      // Every queued view key becomes one request, built by the list overload of GetArgViewBulkIn.
      foreach (var (vw2, hashElems) in _dictOpenView)
      {
        argViewBulkIn.Add(GetArgViewBulkIn(vw2, hashElems));
      }
      if (argViewBulkIn.Any())
      {
        _dictOpenView.Clear();
        foreach (var result in _context.GetViewBulkSequence(argViewBulkIn))
        {
          var vw2 = result.ValView.VWhat;

          foreach (var resultMap in result.SeqResultMap)
          {
            var elem = resultMap.OhElem;
            if (!_dictView.ContainsKey(elem))
              _dictView[elem] = new Dictionary<K_VW2, List<ELElement>>();

            // Unlike the info path, a view answer overwrites any list already stored for the same
            // pair.
            _dictView[elem][vw2] = resultMap.SeqResult;
          }
        }
      }
    }

    // prüft, ob der Wert im Cache enthalten ist
    public bool IsInCache(ELElement elElement, K_CW2 cw2)
    {
      // Looks only at answered values, never at the queue or the repository. A stored null still
      // counts as cached.
      if (elElement == null)
        return false;

      if (!_dictInfo.ContainsKey(elElement))
        return false;

      if (!_dictInfo[elElement].ContainsKey(cw2))
        return false;

      return true;
    }

    // prüft, ob der View-Wert im Cache enthalten ist
    public bool IsInCache(ELElement elElement, K_VW2 vw2)
    {
      // Same check against the answered view results; nothing is queried.
      if (elElement == null)
        return false;

      if (!_dictView.ContainsKey(elElement))
        return false;

      if (!_dictView[elElement].ContainsKey(vw2))
        return false;

      return true;
    }

    // Info-Wert aus Cache holen
    public string Get(ELElement elElement, K_CW2 cw2)
    {
      // A null element yields null without any query.
      if (elElement == null)
        return null;

      if (_dictInfo.ContainsKey(elElement))
      {
        var elem = _dictInfo[elElement];
        if (elem != null && elem.ContainsKey(cw2))
        {
          // Cached values are turned into text: a string as it is, int and bool through ToString,
          // and any other type through its own ToString.
          switch (elem[cw2])
          {
            case null:
              return null;
            case string s:
              return s;
            case int i:
              return i.ToString();
            case bool b:
              return b.ToString();
            default:
              return elem[cw2].ToString();
          }
        }
      }

      // im Cache ist der gesuchte Wert nicht vorhanden, dann weiter in der Datenbank schauen
      if (_context == null)
        _context = elElement.Context;
      // On a miss, sends a one-element bulk request, choosing the type flag by the same rule as
      // Fill.
      var argBulkIn = new List<ARG_InfoBulkIn>();
      var bulkArg = new ARG_InfoBulkIn
      {
        ValInfoIn = new ARG_InfoIn(null, cw2, null, cw2.Equals(K_CW2.Document_Name) ? (int)K_CWT.CWT_NLS_String | (int)K_CWT.CWT_CachedString : (int)K_CWT.CWTLeader),
        SeqElem = new List<ELElement> { elElement }
      };
      argBulkIn.Add(bulkArg);

      foreach (var result in _context.GetInfoBulkSequence(argBulkIn))
      {
        if (result.ValInfoIn.CWhat == cw2)
        {
          foreach (var resultMap in result.SeqResultMap)
          {
            var returnvalue = "";
            // Only the result entry for this element is used. The first of the string, long and
            // boolean sequences that has a value gives the text, points are not read here, and the
            // text stays empty when none has a value. The text is stored unless a value for the
            // pair appeared meanwhile, and is then returned.
            if (resultMap.OhElem.Equals(elElement))
            {
              if (!_dictInfo.ContainsKey(elElement))
                _dictInfo[elElement] = new Dictionary<K_CW2, object>();
              if (resultMap.ValResult.SeqString.Any())
                returnvalue = resultMap.ValResult.SeqString.FirstOrDefault();
              else if (resultMap.ValResult.SeqLong.Any())
                returnvalue = resultMap.ValResult.SeqLong.FirstOrDefault().ToString();
              else if (resultMap.ValResult.SeqBoolean.Any())
                returnvalue = resultMap.ValResult.SeqBoolean.FirstOrDefault().ToString();
              if (!_dictInfo[elElement].ContainsKey(cw2))
                _dictInfo[elElement][cw2] = returnvalue;
              return returnvalue;
            }
          }
        }
      }

      // Reached when the query returns no entry for this element and key. Nothing is stored, so
      // the next call queries again.
      return null;
    }

    // Info-Wert aus Cache holen
    public int GetInt(ELElement elElement, K_CW2 cw2)
    {
      if (elElement == null)
        return 0;

      if (_dictInfo.ContainsKey(elElement))
      {
        var elem = _dictInfo[elElement];
        if (elem != null && elem.ContainsKey(cw2))
        {
          // A cached int is returned as it is, and a cached null as 0. Any other value is
          // converted through its text, so a stored string that is not an integer makes int.Parse
          // throw a FormatException.
          return elem[cw2] switch
          {
            null => 0,
            int i => i,
            _ => int.Parse(elem[cw2].ToString() ?? string.Empty)
          };
        }
      }

      // im Cache ist der gesuchte Wert nicht vorhanden, dann weiter in der Datenbank schauen
      if (_context == null)
        _context = elElement.Context;
      var argBulkIn = new List<ARG_InfoBulkIn>();
      var bulkArg = new ARG_InfoBulkIn
      {
        ValInfoIn = new ARG_InfoIn(null, cw2, null, cw2.Equals(K_CW2.Document_Name) ? (int)K_CWT.CWT_NLS_String | (int)K_CWT.CWT_CachedString : (int)K_CWT.CWTLeader),
        SeqElem = new List<ELElement> { elElement }
      };
      argBulkIn.Add(bulkArg);

      foreach (var result in _context.GetInfoBulkSequence(argBulkIn))
      {
        if (result.ValInfoIn.CWhat == cw2)
        {
          foreach (var resultMap in result.SeqResultMap)
          {
            int returnvalue = 0;
            if (resultMap.OhElem.Equals(elElement))
            {
              if (!_dictInfo.ContainsKey(elElement))
                _dictInfo[elElement] = new Dictionary<K_CW2, object>();
              // Only the long sequence is read. When it is empty, 0 is stored and returned, so to
              // the caller a missing value looks the same as a real 0.
              if (resultMap.ValResult.SeqLong.Any())
                returnvalue = resultMap.ValResult.SeqLong.FirstOrDefault();
              if (!_dictInfo[elElement].ContainsKey(cw2))
                _dictInfo[elElement][cw2] = returnvalue;
              return returnvalue;
            }
          }
        }
      }

      return 0;
    }

    /// <summary>
    /// A null element yields (0, 0) without any query.
    /// </summary>
    public Point GetPoint(ELElement elElement, K_CW2 cw2)
    {
      if (elElement == null)
        return new Point(0, 0);

      if (_dictInfo.ContainsKey(elElement))
      {
        var elem = _dictInfo[elElement];
        if (elem != null && elem.ContainsKey(cw2))
        {
          switch (elem[cw2])
          {
            case null:
              return new Point(0, 0);
            // A point list cached by Fill or by this method yields its first point. Any other
            // stored value is parsed from its text.
            case List<Point> l:
              return l.FirstOrDefault();
            default:
              return Point.Parse(elem[cw2].ToString(), (CultureInfo)null);
          }
        }
      }

      // im Cache ist der gesuchte Wert nicht vorhanden, dann weiter in der Datenbank schauen
      if (_context == null)
        _context = elElement.Context;
      var argBulkIn = new List<ARG_InfoBulkIn>();
      var bulkArg = new ARG_InfoBulkIn
      {
        ValInfoIn = new ARG_InfoIn(null, cw2, null, cw2.Equals(K_CW2.Document_Name) ? (int)K_CWT.CWT_NLS_String | (int)K_CWT.CWT_CachedString : (int)K_CWT.CWTLeader),
        SeqElem = new List<ELElement> { elElement }
      };
      argBulkIn.Add(bulkArg);

      foreach (var result in _context.GetInfoBulkSequence(argBulkIn))
      {
        if (result.ValInfoIn.CWhat == cw2)
        {
          foreach (var resultMap in result.SeqResultMap)
          {
            // If the result has no points, an empty list is stored so the pair counts as cached,
            // and (0, 0) is returned.
            var returnvalue = new List<Point>();
            if (resultMap.OhElem.Equals(elElement))
            {
              if (!_dictInfo.ContainsKey(elElement))
                _dictInfo[elElement] = new Dictionary<K_CW2, object>();
              if (resultMap.ValResult.SeqPoint.Any())
                returnvalue = resultMap.ValResult.SeqPoint;
              if (!_dictInfo[elElement].ContainsKey(cw2))
                _dictInfo[elElement][cw2] = returnvalue;
              if (returnvalue.Any())
                return returnvalue.FirstOrDefault();
              return new Point(0, 0);
            }
          }
        }
      }

      return new Point(0, 0);
    }

    public bool Is(ELElement elElement, K_CW2 cw2)
    {
      if (elElement == null)
        return false;

      if (_dictInfo.ContainsKey(elElement))
      {
        var elem = _dictInfo[elElement];
        if (elem != null && elem.ContainsKey(cw2))
        {
          // A string counts as true when non-empty, a bool as itself, an int when non-zero, and
          // null as false.
          switch (elem[cw2])
          {
            case null:
              return false;
            case string s:
              return !string.IsNullOrEmpty(s);
            case bool b:
              return b;
            case int i:
              return i != 0;
            default:
              return string.IsNullOrEmpty(elem[cw2].ToString());
          }
        }
      }

      // im Cache ist der gesuchte Wert nicht vorhanden, dann weiter in der Datenbank schauen
      if (_context == null)
        _context = elElement.Context;
      var argBulkIn = new List<ARG_InfoBulkIn>();
      var bulkArg = new ARG_InfoBulkIn
      {
        ValInfoIn = new ARG_InfoIn(null, cw2, null, cw2.Equals(K_CW2.Document_Name) ? (int)K_CWT.CWT_NLS_String | (int)K_CWT.CWT_CachedString : (int)K_CWT.CWTLeader),
        SeqElem = new List<ELElement> { elElement }
      };
      argBulkIn.Add(bulkArg);

      foreach (var result in _context.GetInfoBulkSequence(argBulkIn))
      {
        if (result.ValInfoIn.CWhat == cw2)
        {
          foreach (var resultMap in result.SeqResultMap)
          {
            // On a miss, only the boolean sequence is read; false is stored and returned when it
            // is empty.
            var returnvalue = false;
            if (resultMap.OhElem.Equals(elElement))
            {
              if (!_dictInfo.ContainsKey(elElement))
                _dictInfo[elElement] = new Dictionary<K_CW2, object>();
              if (resultMap.ValResult.SeqBoolean.Any())
                returnvalue = resultMap.ValResult.SeqBoolean.FirstOrDefault();
              if (!_dictInfo[elElement].ContainsKey(cw2))
                _dictInfo[elElement][cw2] = returnvalue;
              return returnvalue;
            }
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Returns the first element of a view result. It returns null for a null element, for an empty
    /// or null stored list, or when there is no answer.
    /// </summary>
    public ELElement Get(ELElement elElement, K_VW2 vw2)
    {
      if (elElement == null)
        return null;

      if (_dictView.ContainsKey(elElement))
      {
        var liste = _dictView[elElement];
        if (liste != null && liste.ContainsKey(vw2))
        {
          var l = liste[vw2];
          return l?.FirstOrDefault();
        }
      }

      // im Cache ist der gesuchte Wert nicht vorhanden, dann weiter in der Datenbank schauen
      if (_context == null)
        _context = elElement.Context;
      // On a miss, sends a one-element view request. An empty result is stored as an empty list,
      // so the pair counts as cached afterwards.
      var argViewBulkIn = new List<ARG_ViewBulkIn> { GetArgViewBulkIn(vw2, elElement) };

      foreach (var result in _context.GetViewBulkSequence(argViewBulkIn))
      {
        if (result.ValView.VWhat == vw2)
        {
          foreach (var resultMap in result.SeqResultMap)
          {
            if (resultMap.OhElem.Equals(elElement))
            {
              var resultListe = new List<ELElement>();
              if (!_dictView.ContainsKey(elElement))
                _dictView[elElement] = new Dictionary<K_VW2, List<ELElement>>();
              if (resultMap.SeqResult.Any())
                resultListe = resultMap.SeqResult;
              if (!_dictView[elElement].ContainsKey(vw2))
                _dictView[elElement][vw2] = resultListe;
              return resultListe.FirstOrDefault();
            }
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Builds one bulk view request for a set of elements, dropping nulls and duplicates. The skip
    /// flag passed to ARG_View is false for the eight listed view keys and true for every other
    /// key; the member flags are the same for all. The single-element overload below must keep the
    /// same rule.
    /// </summary>
    private static ARG_ViewBulkIn GetArgViewBulkIn(K_VW2 vw2, IEnumerable<ELElement> listElement)
    {
      var skipCache = !vw2.Equals(K_VW2.ClassAccess_ClassContentACL) && !vw2.Equals(K_VW2.File_FileContent)
                                                                     && !vw2.Equals(K_VW2.File_FileVersion)
                                                                     && !vw2.Equals(K_VW2.Item_PropertiesHTML)
                                                                     && !vw2.Equals(K_VW2.ItemReferences_Associatives)
                                                                     && !vw2.Equals(K_VW2.ItemReferences_Created)
                                                                     && !vw2.Equals(K_VW2.ItemReferences_ReleaseDependant)
                                                                     && !vw2.Equals(K_VW2.ItemReferences_VersionDependant);
      return new ARG_ViewBulkIn
      {
        SeqElem = listElement.Distinct().Where(x => x != null).ToList(),
        ValView = new ARG_View(null, typeof(ELElement), vw2, null, 0, 0, 0, false, skipCache, (int)(K_MV.MV_MemberFromInterface | K_MV.MV_MemberWithInstanceData))
      };
    }

    /// <summary>
    /// Single-element form of the same request. The element is not tested for null here; Get and
    /// GetList test it before calling.
    /// </summary>
    private static ARG_ViewBulkIn GetArgViewBulkIn(K_VW2 vw2, ELElement element)
    {
      var skipCache = !vw2.Equals(K_VW2.ClassAccess_ClassContentACL) && !vw2.Equals(K_VW2.File_FileContent)
                                                                     && !vw2.Equals(K_VW2.File_FileVersion)
                                                                     && !vw2.Equals(K_VW2.Item_PropertiesHTML)
                                                                     && !vw2.Equals(K_VW2.ItemReferences_Associatives)
                                                                     && !vw2.Equals(K_VW2.ItemReferences_Created)
                                                                     && !vw2.Equals(K_VW2.ItemReferences_ReleaseDependant)
                                                                     && !vw2.Equals(K_VW2.ItemReferences_VersionDependant);
      return new ARG_ViewBulkIn
      {
        SeqElem = new List<ELElement> { element },
        ValView = new ARG_View(null, typeof(ELElement), vw2, null, 0, 0, 0, false, skipCache, (int)(K_MV.MV_MemberFromInterface | K_MV.MV_MemberWithInstanceData))
      };
    }

    /// <summary>
    /// Returns the whole view result list and never returns null: a stored null list becomes a new
    /// empty list, and a miss queries like Get. On the cached path the returned list is the
    /// instance held in the dictionary, so changes the caller makes to it also change the cached
    /// value.
    /// </summary>
    public List<ELElement> GetList(ELElement elElement, K_VW2 vw2)
    {
      if (elElement == null)
        return new List<ELElement>();

      if (_dictView.ContainsKey(elElement))
      {
        var listMap = _dictView[elElement];
        if (listMap != null && listMap.ContainsKey(vw2))
        {
          var liste = listMap[vw2];
          return liste ?? new List<ELElement>();
        }
      }

      // im Cache ist der gesuchte Wert nicht vorhanden, dann weiter in der Datenbank schauen
      if (_context == null)
        _context = elElement.Context;
      var argViewBulkIn = new List<ARG_ViewBulkIn> { GetArgViewBulkIn(vw2, elElement) };

      foreach (var result in _context.GetViewBulkSequence(argViewBulkIn))
      {
        if (result.ValView.VWhat == vw2)
        {
          foreach (var resultMap in result.SeqResultMap)
          {
            if (resultMap.OhElem.Equals(elElement))
            {
              var resultListe = new List<ELElement>();
              if (!_dictView.ContainsKey(elElement))
                _dictView[elElement] = new Dictionary<K_VW2, List<ELElement>>();
              if (resultMap.SeqResult.Any())
                resultListe = resultMap.SeqResult;
              if (!_dictView[elElement].ContainsKey(vw2))
                _dictView[elElement][vw2] = resultListe;
              return resultListe;
            }
          }
        }
      }

      return new List<ELElement>();
    }

    /// <summary>
    /// Empties all six dictionaries, including the id maps, so ids handed out earlier may go to
    /// other elements afterwards. The stored context is kept.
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
    /// Returns a unique text id for the element, or an empty string for null. The first result is
    /// remembered, so later calls return the same id.
    /// </summary>
    public string GetUniqueId(ELElement elElement)
    {
      if (elElement == null)
        return string.Empty;

      var cad = string.Empty;
      var uuid = string.Empty;
      var behaviorElemId = string.Empty;
      if (_dictElemId.ContainsKey(elElement))
        return _dictElemId[elElement];

      // The UUID and the behavior element id both come through Get, so each is served from the
      // cache or queried on its own.
      if (elElement is ELUUIDAble)
      {
        uuid = Get(elElement, K_CW2.UUID);
      }

      if (elElement is BCBaseElement)
      {
        behaviorElemId = Get(elElement, K_CW2.Behavior_Elem_Id);
        if (!string.IsNullOrEmpty(behaviorElemId))
        {
          // A behavior element id longer than 36 characters with '|' at position 36 is read as a
          // 36-character prefix, the bar and a rest. The rest becomes the candidate only when the
          // prefix equals this element's UUID; otherwise no candidate is kept. For example, with
          // the element's own UUID U, "U|Task_1" yields Task_1. Any other non-empty id is taken
          // whole.
          if (behaviorElemId.Length > 36)
          {
            var uuid2 = behaviorElemId.Substring(0, 36);
            if (behaviorElemId.Substring(36, 1).Equals("|"))
            {
              var restElemId = behaviorElemId.Substring(37);
              if (string.Equals(uuid2, uuid))
                cad = restElemId;
            }
            else
              cad = behaviorElemId;
          }
          else
            cad = behaviorElemId;
        }
      }

      // Regex Validation
      var validCh = new Regex("^[_A-Za-z][-._A-Za-z0-9]*$");
      // The candidate must start with a letter or underscore and contain only letters, digits,
      // hyphens, dots and underscores, or it is dropped. A candidate already assigned to a
      // different element is dropped as well.
      if (!validCh.IsMatch(cad))
        cad = string.Empty;
      if (_dictIdElem.ContainsKey(cad) && !_dictIdElem[cad].Equals(elElement))
        cad = string.Empty;

      // The fallback is an underscore followed by the UUID.
      if (string.IsNullOrEmpty(cad))
        cad = "_" + uuid;
      if (string.IsNullOrEmpty(cad))
        cad = elElement.ToString()?.Replace(' ', '_') ?? string.Empty;

      var i = 0;
      var newCad = cad;
      // If the id is still taken by another element, numbered suffixes are tried in order. For a
      // taken "_U", the loop tries "_U-0", then "_U-1", and so on, and stops at the first free id
      // or at one already mapped to this element.
      while (_dictIdElem.ContainsKey(cad))
      {
        if (_dictIdElem[cad].Equals(elElement))
          break;
        cad = newCad + "-" + i;
        i++;
      }

      // Both maps are updated, so the id is reserved for this element and found directly on the
      // next call.
      if (!_dictIdElem.ContainsKey(cad))
        _dictIdElem.Add(cad, elElement);
      if (!_dictElemId.ContainsKey(elElement))
        _dictElemId.Add(elElement, cad);

      return cad;
    }

    #endregion
  }
}
