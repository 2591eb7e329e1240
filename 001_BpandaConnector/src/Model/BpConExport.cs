using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Dependency;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model
{
    /// <summary>
    /// Base for exports. Its navigation, filter and id helpers all go through the cached factory
    /// built in the constructor, not the factory passed in.
    /// </summary>
    internal class BpConExport
    {
        protected const string TRUE = "isTrue";

        protected readonly ShowResultCallback _showResultCb;

        protected readonly ElementCachedFactory _factory;

        protected IDependencyService Dep { get; }


        internal delegate void ShowResultCallback(ImportResult result);

        protected BpConExport(ShowResultCallback cb, ElementFactory factory, IDependencyService dep)
        {
            _showResultCb = cb;

            _factory = new ElementCachedFactory(factory.Model, factory);
            Dep = dep;
        }

        #region Process Navigation Methods

        /// <summary>
        /// Navigates from <code>listSource</code> using the given <code>ConfigFilterRelationship</code>.
        /// If <code>filterRelationship</code> is null <code>listSource</code> is used.
        /// </summary>
        /// <param name="listSource">The source list from which the navigation will be started.</param>
        /// <param name="filterRelationship">The given <code>ConfigFilterRelationship</code></param>
        /// <returns>the list of navigated elements</returns>
        protected List<ELElement> Navigate(IReadOnlyCollection<ELElement> listSource,
                                           ConfigFilterRelationship  filterRelationship)
        {
            // Always returns a new list, so callers can change the result without touching
            // listSource. A null filter copies the input unchanged.
            var result = new List<ELElement>();
            if (filterRelationship == null)
            {
                result.AddRange(listSource);
                return result;
            }

            result.AddRange(filterRelationship.GetView(listSource, _factory));
            return result;
        }
        /// <summary>
        /// Navigates from <code>listSource</code> using the given <code>K_VW2</code>.
        /// If <code>vw2</code> is invalid <code>listSource</code> is used.
        /// </summary>
        /// <param name="listSource">The source list from which the navigation will be started.</param>
        /// <param name="vw2">The given <code>K_VW2</code></param>
        /// <returns>the list of navigated elements</returns>
        protected List<ELElement> Navigate(IReadOnlyCollection<ELElement> listSource,
                                           K_VW2 vw2)
        {
            var result = new List<ELElement>();
            // An empty source gives an empty list, even when vw2 is Invalid.
            if (listSource.Count == 0)
            {
                return result;
            }

            if (vw2 == K_VW2.Invalid)
            {
                result.AddRange(listSource);
            }
            else
            {
                foreach (var elem in listSource)
                {
                    result.AddRange(_factory.GetView(elem, vw2));
                }
                // Distinct collapses elements reached from more than one source element into a
                // single entry.
                result = result.Distinct().ToList();
            }

            return result;
        }

        /// <summary>
        /// Navigates from <code>source</code> using the given <code>K_VW2</code>.
        /// If <code>vw2</code> is invalid <code>source</code> is used.
        /// </summary>
        /// <param name="source">The source from which the navigation will be started.</param>
        /// <param name="vw2">The given <code>K_VW2</code></param>
        /// <returns>the list of navigated elements</returns>
        protected List<ELElement> Navigate(ELElement source,
                                           K_VW2    vw2)
        {
            var result = new List<ELElement>();
            if (vw2 == K_VW2.Invalid)
            {
                result.Add(source);
            }
            else
            {
                result.AddRange(_factory.GetView(source, vw2));
                // Distinct collapses elements that the view returns more than once.
                result = result.Distinct().ToList();
            }

            return result;
        }

        #endregion

        #region Process Filter Methods

        /// <summary>
        /// Filters <code>listSource</code> by using the given <code>ConfigFilterElement</code>.
        /// </summary>
        /// <param name="listSource">The source list.</param>
        /// <param name="filterElement">The given <code>ConfigFilterElement</code></param>
        /// <returns>the list of filtered elements</returns>
        protected List<ELElement> Filter(List<ELElement> listSource,
                                         ConfigFilterElement filterElement)
        {
            var result = new List<ELElement>();
            if (filterElement == null)
            {
                result.AddRange(listSource);
                return result;
            }

            result.AddRange(filterElement.Filter(_factory, listSource));
            return result;
        }

        /// <summary>
        /// Filters <code>listSource</code> by using the given <code>type</code>.
        /// </summary>
        /// <param name="listSource">The source list.</param>
        /// <param name="type">The given <code>type</code></param>
        /// <returns>the list of filtered elements</returns>
        protected List<ELElement> Filter(List<ELElement> listSource,
                                         System.Type     type)
        {
            var result = new List<ELElement>();
            if (type == null)
            {
                result.AddRange(listSource);
                return result;
            }

            foreach (var elem in listSource)
            {
                // IsAssignableFrom keeps subclasses and implementers of type, not only exact
                // matches.
                if (type.IsAssignableFrom(elem.GetType()))
                {
                    result.Add(elem);
                }
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Returns an empty string for elements that are not ELUUIDAble. Otherwise the default is
        /// "_" + uuid. For BCBaseElement, when UseUuid is off, a stored BprocessExportUuids value
        /// may replace it. A value of 36 characters or fewer, or a longer value without '|' at
        /// index 36, is used whole. A value of the form "&lt;36 chars&gt;|&lt;id&gt;" yields
        /// &lt;id&gt; only when the first 36 characters equal this element's uuid; otherwise the
        /// default is kept.
        /// </summary>
        protected string GetId(ELElement elElement)
        {
            var id = string.Empty;

            var elUuidAble = elElement as ELUUIDAble;
            if (elUuidAble == null)
            {
                return id;
            }

            var uuid  = _factory.GetPropertyString(elUuidAble, K_CW2.common_uuid);
            id = "_" + uuid;

            // A missing config service counts as UseUuid false, so the stored value is tried.
            var useUuid = Dep.GetDependency<IConfigService>()?.UseUuid ?? false;
            if (elElement is SOLNONEX.Innovator.API.icw2bc.BCBaseElement && !useUuid)
            {
                var idOfBPanda = _factory.GetPropertyString(elUuidAble, K_CW2.BprocessExportUuids);

                if (!string.IsNullOrEmpty(idOfBPanda))
                {
                    if (idOfBPanda.Length > 36)
                    {
                        var idOfBpandaPart1 = idOfBPanda.Substring(0, 36);
                        if (idOfBPanda.Substring(36, 1).Equals("|"))
                        {
                            var idOfBpandaPart2 = idOfBPanda.Substring(37, idOfBPanda.Length - 37);

                            if (idOfBpandaPart1.Equals(uuid))
                            {
                                id = idOfBpandaPart2;
                            }
                        }
                        else
                        {
                            id = idOfBPanda;
                        }
                    }
                    else
                    {
                        id = idOfBPanda;
                    }
                }
                else
                {
                    id = "_" + uuid;
                }

                // The first character must be '_' or an ASCII letter. ('@'..'[' bounds A-Z and
                // '`'..'{' bounds a-z.)
                var isValid = !string.IsNullOrEmpty(id) && (id[0] == '_' || (id[0] > '@' && id[0] < '[')
                            || (id[0] > '`' && id[0] < '{'));

                if (isValid)
                {
                    foreach (var c in id)
                    {
                        // Each character must be '-', '_', an ASCII letter or a digit ('/'..':'
                        // bounds 0-9). The loop stops at the first rejected character.
                        isValid = isValid && ((c == '-') || (c == '_') || (c > '@' && c < '[')) ||
                                  (c > '`' && c < '{') || (c > '/' && c < ':');
                        if (!isValid)
                        {
                            break;
                        }
                    }
                }

                // Any rejected id falls back to "_" + uuid. This fallback is not checked again.
                if (!isValid)
                {
                    id = "_" + uuid;
                }
            }

            return id;
        }
    }
}
