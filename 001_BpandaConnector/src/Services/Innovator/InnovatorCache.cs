/*
 * Caches information values and view results read from elements through an Innovator server
 * context, keyed by element and by query key. Single-element lookups check the cache and, on a
 * miss, send a one-element bulk request. List lookups gather only the uncached elements, send them
 * in one bulk request, store the answers by position, then read every answer back from the cache
 * in input order. When a list request throws SrvErrorException, it is retried one element at a
 * time. The single-element fetchers log the error and yield null or an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.slm;
using SOLNONEX.Innovator.API.srv;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Innovator;

internal class InnovatorCache
{
  /// <summary>
  /// Maps element to info key to fetched value; a null value is stored like any other, so an empty
  /// or failed read is not repeated until Clear.
  /// </summary>
  private readonly Dictionary<ELElement, Dictionary<K_CW2, object>> _dictInfo;
  /// <summary>
  /// Maps element to view key to kind to the list of elements that view returned.
  /// </summary>
  private readonly Dictionary<ELElement, Dictionary<K_VW2, Dictionary<int, List<ELElement>>>> _dictView;
  /// <summary>
  /// Server context handed to every bulk info and view request.
  /// </summary>
  private readonly SrvContext _srvCtx;

  /// <summary>
  /// Read only by the single-element GetView, which refetches on every call while this is false;
  /// every other lookup ignores it and always uses cached entries.
  /// </summary>
  public bool IsEnabled { get; set; }

  public InnovatorCache(SrvContext srvCtx)
  {
    _srvCtx = srvCtx;
    _dictInfo = new Dictionary<ELElement, Dictionary<K_CW2, object>>();
    _dictView = new Dictionary<ELElement, Dictionary<K_VW2, Dictionary<int, List<ELElement>>>>();
  }

  /// <summary>
  /// Clears the cache.
  /// </summary>
  public void Clear()
  {
    _dictInfo.Clear();
    _dictView.Clear();
  }

  /// <summary>
  /// Fetches info from cache or queries values from the element and stores it in the cache.
  /// </summary>
  public string GetString(ELElement elElement, K_CW2 cw2)
  {
    if (elElement == null)
      return null;
    // A null cached value gives null; any other value gives its ToString, so a cached boolean true
    // gives "True".
    return GetObject(elElement, cw2)?.ToString();
  }

  /// <summary>
  /// Fetches info from cache or queries values from the element and stores it in the cache.
  /// </summary>
  public List<string> GetString(List<ELElement> listElement, K_CW2 cw2)
  {
    var result = new List<string>();
    // The list GetObject returns one value per input element in input order, so the strings line
    // up with listElement.
    foreach (var obj in GetObject(listElement, cw2))
    {
      result.Add(obj?.ToString());
    }

    return result;
  }

  /// <summary>
  /// Keeps only elements whose value is a boxed boolean false; null or non-boolean values fall out
  /// of both IsFalse and IsTrue.
  /// </summary>
  public List<ELElement> IsFalse(List<ELElement> listElement, K_CW2 cw2)
  {
    var result = new List<ELElement>();
    var listInfo = GetObject(listElement, cw2);

    // Index i pairs each element with its value, which holds because GetObject returns values in
    // the order of listElement.
    for (var i = 0; i < listElement.Count; i++)
    {
      var info = listInfo[i];
      if (info is bool isObjAbstract && !isObjAbstract)
      {
        var elem = listElement[i];
        result.Add(elem);
      }
    }

    return result;
  }

  /// <summary>
  /// Mirror of IsFalse that keeps the elements whose value is boolean true.
  /// </summary>
  public List<ELElement> IsTrue(List<ELElement> listElement, K_CW2 cw2)
  {
    var result = new List<ELElement>();
    var listInfo = GetObject(listElement, cw2);

    for (var i = 0; i < listElement.Count; i++)
    {
      var info = listInfo[i];
      if (info is bool isObjAbstract && isObjAbstract)
      {
        var elem = listElement[i];
        result.Add(elem);
      }
    }

    return result;
  }

  /// <summary>
  /// Fetches info from cache or queries values from the element and stores it in the cache.
  /// </summary>
  public int GetInteger(ELElement elElement, K_CW2 cw2)
  {
    if (elElement == null)
      return 0;
    // Any value that is not a boxed int, including null, becomes 0.
    var obj = GetObject(elElement, cw2);
    if (obj is int _int)
      return _int;
    return 0;
  }

  /// <summary>
  /// Fetches info from cache or queries values from the element and stores it in the cache.
  /// </summary>
  public List<int> GetInteger(List<ELElement> listElement, K_CW2 cw2)
  {
    // Non-int values become 0 rather than being skipped, so the result keeps the same length and
    // order as listElement.
    var result = new List<int>();
    foreach (var obj in GetObject(listElement, cw2))
    {
      if (obj is int _int)
      {
        result.Add(_int);
      }
      else
      {
        result.Add(0);
      }
    }

    return result;
  }

  /// <summary>
  /// Fetches info from cache or queries values from the element and stores it in the cache.
  /// </summary>
  private object GetObject(ELElement elElement, K_CW2 cw2)
  {
    if (elElement == null)
      return null;
    // The inner dictionary is created on first sight of an element, and the view dictionary is
    // handled the same way, so later indexing never misses.
    if (!_dictInfo.ContainsKey(elElement))
    {
      _dictInfo[elElement] = new Dictionary<K_CW2, object>();
    }

    if (!_dictInfo[elElement].ContainsKey(cw2))
    {
      // The fetched value is stored even when it is null, so a later call returns it without
      // asking the server again.
      _dictInfo[elElement][cw2] = Fetch(elElement, cw2);
    }

    return _dictInfo[elElement][cw2];
  }

  /// <summary>
  /// Fetches info from cache or queries values from the element and stores it in the cache.
  /// </summary>
  private List<object> GetObject(List<ELElement> listElement, K_CW2 cw2)
  {
    var result = new List<object>();
    if (listElement == null)
      return result;
    if (!listElement.Any())
      return result;
    // Elements that already have a cached value for cw2 are left out of the request; an element
    // listed twice is added twice and its second answer overwrites the first.
    var missing = new List<ELElement>();
    foreach (var elem in listElement)
    {
      if (!_dictInfo.ContainsKey(elem))
      {
        _dictInfo[elem] = new Dictionary<K_CW2, object>();
      }

      if (!_dictInfo[elem].ContainsKey(cw2))
      {
        missing.Add(elem);
      }
    }

    // Fetch is expected to return one value per element of missing in the same order, so
    // queried[i] belongs to missing[i].
    List<object> queried = Fetch(missing, cw2);
    for (var i = 0; i < missing.Count; i++)
    {
      var elem = missing[i];
      _dictInfo[elem][cw2] = queried[i];
    }

    // Reading everything back from the cache merges earlier and newly fetched values into input
    // order.
    result.AddRange(listElement.Select(elem => _dictInfo[elem][cw2]));
    return result;
  }

  /// <summary>
  /// Query values from the element.
  /// </summary>
  private object Fetch(ELElement elElement, K_CW2 cw2)
  {
    // Stays null when the server returns no result map, when every value sequence is empty, or
    // when the request fails.
    object res = null;
    var listElem = new List<ELElement>() { elElement };
    var argInfoBulkIn = new List<ARG_InfoBulkIn>();
    // The fourth ARG_InfoIn argument is 33 only for SLMPM_CW2_ELEMENT_LIST and 0 for every other
    // key, the same as in the list Fetch.
    var infoBulkIn = new ARG_InfoBulkIn
    {
      SeqElem = listElem,
      ValInfoIn = new ARG_InfoIn(null,
        cw2,
        null,
        cw2 == K_CW2.SLMPM_CW2_ELEMENT_LIST
          ? 33
          : 0,
        0,
        0,
        1)
    };

    argInfoBulkIn.Add(infoBulkIn);

    try
    {
      foreach (var argInfoBulkResult in
        ELElementHelper.GetInfoBulkSequence(_srvCtx, argInfoBulkIn))
      {
        foreach (var argInfoBulkResultMap in argInfoBulkResult.SeqResultMap)
        {
          // The sequences are checked in the order string, long, boolean, point, and the first
          // element of the first non-empty one is taken. With several result maps, the last one
          // that has a value wins.
          if (argInfoBulkResultMap.ValResult.SeqString.Any())
            res = argInfoBulkResultMap.ValResult.SeqString.FirstOrDefault();
          else if (argInfoBulkResultMap.ValResult.SeqLong.Any())
            res = argInfoBulkResultMap.ValResult.SeqLong.FirstOrDefault();
          else if (argInfoBulkResultMap.ValResult.SeqBoolean.Any())
            res = argInfoBulkResultMap.ValResult.SeqBoolean.FirstOrDefault();
          else if (argInfoBulkResultMap.ValResult.SeqPoint.Any())
            res = argInfoBulkResultMap.ValResult.SeqPoint.FirstOrDefault();
        }
      }
    }
    catch (SrvErrorException exc)
    {
      // The error is logged with the element's display name and the key, and the method returns
      // null.
      BpandaConnectorLogger.Instance.LogError(string.Format(NlsBpandaConnector.ErrReadElement, elElement.DisplayName,
        cw2.ToString(), exc.Message));
    }

    return res;
  }

  /// <summary>
  /// Query values from the element.
  /// </summary>
  private List<object> Fetch(List<ELElement> listElement, K_CW2 cw2)
  {
    var result = new List<object>();
    // The list GetObject calls this even when nothing is missing, so this guard avoids a server
    // round trip when every value is already cached.
    if (!listElement.Any())
      return result;
    var argInfoBulkIn = new List<ARG_InfoBulkIn>();
    var infoBulkIn = new ARG_InfoBulkIn
    {
      SeqElem = listElement,
      ValInfoIn = new ARG_InfoIn(null,
        cw2,
        null,
        cw2 == K_CW2.SLMPM_CW2_ELEMENT_LIST
          ? 33
          : 0,
        0,
        0,
        1)
    };

    argInfoBulkIn.Add(infoBulkIn);

    try
    {
      foreach (var bulkResult in ELElementHelper.GetInfoBulkSequence(_srvCtx, argInfoBulkIn))
      {
        foreach (var bulkResultMap in bulkResult.SeqResultMap)
        {
          // Unlike the single-element fetch, an empty result adds an explicit null so each
          // position still matches its element.
          if (bulkResultMap.ValResult.SeqString.Any())
            result.Add(bulkResultMap.ValResult.SeqString.FirstOrDefault());
          else if (bulkResultMap.ValResult.SeqLong.Any())
            result.Add(bulkResultMap.ValResult.SeqLong.FirstOrDefault());
          else if (bulkResultMap.ValResult.SeqBoolean.Any())
            result.Add(bulkResultMap.ValResult.SeqBoolean.FirstOrDefault());
          else if (bulkResultMap.ValResult.SeqPoint.Any())
            result.Add(bulkResultMap.ValResult.SeqPoint.FirstOrDefault());
          else
            result.Add(null);
        }
      }
    }
    catch (SrvErrorException)
    {
      // The fallback uses the single-element Fetch, which logs its own error and yields null for
      // any element that still fails.
      foreach (var elem in listElement)
      {
        result.Add(Fetch(elem, cw2));
      }
    }

    return result;
  }

  /// <summary>
  /// Fetches info from cache or queries values from the element and stores it in the cache.
  /// </summary>
  public List<ELElement> GetView<T>(ELElement elElement, K_VW2 vw2, int kind)
        where T : ELElement
  {
    // A null element gives null here, while the list overload gives an empty list for null input.
    if (elElement == null)
      return null;
    if (!_dictView.ContainsKey(elElement))
    {
      _dictView[elElement] = new Dictionary<K_VW2, Dictionary<int, List<ELElement>>>();
    }

    if (!_dictView[elElement].ContainsKey(vw2))
    {
      _dictView[elElement][vw2] = new Dictionary<int, List<ELElement>>();
    }

    // On a cache miss, or whenever IsEnabled is false, the view is fetched again and the cached
    // entry is overwritten.
    if (!_dictView[elElement][vw2].ContainsKey(kind) || !IsEnabled)
    {
      _dictView[elElement][vw2][kind] = Fetch<T>(elElement, vw2, kind);
    }

    return _dictView[elElement][vw2][kind];
  }

  /// <summary>
  /// Fetches info from cache or queries values from the element and stores it in the cache.
  /// </summary>
  public List<List<ELElement>> GetView<T>(List<ELElement> listElement, K_VW2 vw2, int kind)
        where T : ELElement
  {
    var result = new List<List<ELElement>>();
    if (listElement == null)
      return result;
    if (!listElement.Any())
      return result;
    // This overload checks only whether a value is cached and ignores IsEnabled.
    var missing = new List<ELElement>();
    foreach (var elem in listElement)
    {
      if (!_dictView.ContainsKey(elem))
      {
        _dictView[elem] = new Dictionary<K_VW2, Dictionary<int, List<ELElement>>>();
      }

      if (!_dictView[elem].ContainsKey(vw2))
      {
        _dictView[elem][vw2] = new Dictionary<int, List<ELElement>>();
      }

      if (!_dictView[elem][vw2].ContainsKey(kind))
      {
        missing.Add(elem);
      }
    }

    // Fetch<T> returns an empty list at once when missing is empty; otherwise it returns one list
    // per element of missing, in order.
    List<List<ELElement>> queried = Fetch<T>(missing, vw2, kind);
    for (var i = 0; i < missing.Count; i++)
    {
      var elem = missing[i];
      _dictView[elem][vw2][kind] = queried[i];
    }

    result.AddRange(listElement.Select(elem => _dictView[elem][vw2][kind]));
    return result;
  }

  /// <summary>
  /// Query values from the element.
  /// </summary>
  private List<ELElement> Fetch<T>(ELElement elElement, K_VW2 vw2, int kind)
        where T : ELElement
  {
    // The results of every result map are flattened into one list for this single element.
    var result = new List<ELElement>();
    var listElem = new List<ELElement>() { elElement };
    var argVwBulkIn = new List<ARG_ViewBulkIn>();
    // typeof(T) passes the requested element type to the view request, and kind selects the kind
    // key under which the result is cached.
    var viewBulkIn = new ARG_ViewBulkIn
    {
      SeqElem = listElem,
      ValView = new ARG_View(null,
              typeof(T),
              vw2,
              null,
              kind,
              0,
              0,
              false,
              false,
              0,
              null,
              false)
    };

    argVwBulkIn.Add(viewBulkIn);

    try
    {
      foreach (var argVwBulkResult in ELElementHelper.GetViewBulkSequence(_srvCtx, argVwBulkIn))
      {
        foreach (var argInfoBulkResultMap in argVwBulkResult.SeqResultMap)
        {
          result.AddRange(argInfoBulkResultMap.SeqResult);
        }
      }
    }
    catch (SrvErrorException exc)
    {
      // After logging, the method returns whatever was collected, which is normally an empty list.
      BpandaConnectorLogger.Instance.LogError(string.Format(NlsBpandaConnector.ErrReadElement, elElement.DisplayName,
        vw2.ToString(), exc.Message));
    }

    return result;
  }

  /// <summary>
  /// Query values from the element.
  /// </summary>
  private List<List<ELElement>> Fetch<T>(List<ELElement> listElement, K_VW2 vw2, int kind)
        where T : ELElement
  {
    var result = new List<List<ELElement>>();
    if (!listElement.Any())
      return result;
    var argVwBulkIn = new List<ARG_ViewBulkIn>();
    var viewBulkIn = new ARG_ViewBulkIn
    {
      SeqElem = listElement,
      ValView = new ARG_View(null,
              typeof(T),
              vw2,
              null,
              kind,
              0,
              0,
              false,
              false,
              0,
              null,
              false)
    };

    argVwBulkIn.Add(viewBulkIn);

    try
    {
      foreach (var argVwBulkResult in ELElementHelper.GetViewBulkSequence(_srvCtx, argVwBulkIn))
      {
        foreach (var argInfoBulkResultMap in argVwBulkResult.SeqResultMap)
        {
          // Each result map adds its own list, so the position of each list matches the position
          // of its element in listElement.
          result.Add(argInfoBulkResultMap.SeqResult);
        }
      }
    }
    catch (SrvErrorException)
    {
      // Each element is retried alone; an element that still fails gives an empty list and its
      // error is logged.
      foreach (var elem in listElement)
      {
        result.Add(Fetch<T>(elem, vw2, kind));
      }
    }

    return result;
  }
}
