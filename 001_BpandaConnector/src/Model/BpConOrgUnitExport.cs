using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model.OrgStructure;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Dependency;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Notification;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model
{
    /// <summary>
    /// Klasa odpowiedzialna za eksport struktury organizacyjnej
    /// </summary>
    internal class BpConOrgUnitExport
    {
        /// <summary>
        /// Uniwersalna stała reprezentująca wartość true
        /// </summary>
        private const string TRUE = "isTrue";

        /// <summary>
        /// Stała reprezentuująca format znaczników używnych we właściwościach dużych
        /// </summary>
        private const string FORMAT = "BBCode";

        /// <summary>
        /// Oddelegowana klasa zwracająca dotrzemane rezultaty po imporcie struktury organizacyjnej
        /// </summary>
        private readonly ShowResultCallback _showResultCb;

        /// <summary>
        /// Fabryka elementów potrzebna do działania biblioteki SOLNONEX Foundation
        /// </summary>
        private readonly ElementFactory _factory;

        /// <summary>
        /// D.I danych serwisów używanych w pluginie
        /// </summary>
        private IDependencyService Dep { get; }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="cb">Oddelegowana klasa zwracająca dotrzemane rezultaty po imporcie struktury organizacyjnej</param>
        /// <param name="factory">Fabryka elementów potrzebna do działania biblioteki SOLNONEX Foundation</param>
        /// <param name="dep">D.I danych serwisów używanych w pluginie</param>
        internal BpConOrgUnitExport(ShowResultCallback cb, ElementFactory factory, IDependencyService dep)
        {
            _showResultCb = cb;
            _factory = factory;
            Dep = dep;
        }

        /// <summary>
        /// Funkcja służąca do nawigowania do widoku przedstawiającego elementy wchodzące w skłąd struktury organizacyjnej oraz ich relacje na podstawie wyznaczonej wcześniej relacji
        /// </summary>
        /// <param name="listSource">Elementy do zilustrowania w widoku</param>
        /// <param name="filterRelationship">Opcjonalna relacja służąca do filtrowania wynikowego widoku</param>
        private List<ELUUIDAble> Navigate(IReadOnlyCollection<ELUUIDAble> listSource, ConfigFilterRelationship filterRelationship)
        {
            var resultList = new List<ELUUIDAble>();

            // With no filter, the result is a plain copy of the input. Duplicates are not removed
            // in that case, unlike the filtered path below.
            if (filterRelationship == null)
            {
                resultList.AddRange(listSource);
                return resultList;
            }

            var dictView = new Dictionary<K_VW2, List<ELUUIDAble>>();

            // GetView returns what it can reach from views that are already loaded. It puts
            // elements whose views are still missing into dictView.
            var collectView = filterRelationship
                .GetView(_factory, listSource, ref dictView,
                    (able, vw2) => _factory.IsView(able, vw2),
                    (able, vw2) => _factory.GetView(able, vw2),
                    able => Converter.Instance.GetTypeName(
                        _factory.GetElement<MMStereotype>(able, K_VW2.SDKVW_MMSTEREOTYPE)),
                    able => Converter.Instance.GetStereotypeName(
                        _factory.GetElement<MMStereotype>(able, K_VW2.SDKVW_MMSTEREOTYPE)));

            // The loop loads the missing views in one batch and then runs the navigation again. It
            // repeats until a pass asks for no more views, so only the last pass's result counts.
            while (dictView.Any())
            {
                _factory.LoadView(dictView);
                dictView.Clear();
                collectView = filterRelationship
                    .GetView(_factory, listSource, ref dictView
                        , (able, vw2) => _factory.IsView(able, vw2)
                        , (able, vw2) => _factory.GetView(able, vw2),
                        able => Converter.Instance.GetTypeName(
                            _factory.GetElement<MMStereotype>(able, K_VW2.SDKVW_MMSTEREOTYPE)),
                        able => Converter.Instance.GetStereotypeName(
                            _factory.GetElement<MMStereotype>(able, K_VW2.SDKVW_MMSTEREOTYPE)));
            }

            resultList = collectView.Distinct().ToList();

            return resultList;
        }

        /// <summary>
        /// Funkcja służąca do wyznaczania kolekcji atrybutów na podstawie konfiguracji atrybutów innych elementów
        /// </summary>
        /// <param name="listElement">Lista eluuidreferencji elementów, dla których zbierane są atrybuty</param>
        /// <param name="configProperty">Konfiguracja atrybutów</param>
        /// <param name="dictProperty">Słownik gromadzący zebrane atrybuty</param>
        private void CollectProperty(List<ELUUIDAble> listElement
            , ConfigProperty configProperty
            , ref Dictionary<K_CW2, List<ELUUIDAble>> dictProperty)
        {
            // An empty element list, a missing target dictionary or a missing configuration adds
            // nothing. A null element list is not handled here and throws at Any().
            if (!listElement.Any())
            {
                return;
            }

            if (dictProperty == null)
            {
                return;
            }

            if (configProperty == null)
            {
                return;
            }

            var collectElement = new List<ELUUIDAble>();
            if (configProperty.Relationship != null)
            {
                var dictElement = new Dictionary<K_VW2, List<ELUUIDAble>>();
                var collectAble = configProperty.Relationship
                    .GetView(_factory, listElement, ref dictElement
                        , (able, vw2) => _factory.IsView(able, vw2)
                        , (able, vw2) => _factory.GetView(able, vw2),
                        able => Converter.Instance.GetTypeName(
                            _factory.GetElement<MMStereotype>(able, K_VW2.SDKVW_MMSTEREOTYPE)),
                        able => Converter.Instance.GetStereotypeName(
                            _factory.GetElement<MMStereotype>(able, K_VW2.SDKVW_MMSTEREOTYPE)));

                collectElement.AddRange(collectAble);
                while (dictElement.Any())
                {
                    _factory.LoadView(dictElement);
                    dictElement.Clear();
                    // Each pass after loading replaces the previous result instead of adding to
                    // it. This matches Navigate.
                    collectElement = configProperty.Relationship
                        .GetView(_factory, listElement, ref dictElement
                            , (able, vw2) => _factory.IsView(able, vw2)
                            , (able, vw2) => _factory.GetView(able, vw2),
                            able => Converter.Instance.GetTypeName(
                                _factory.GetElement<MMStereotype>(able, K_VW2.SDKVW_MMSTEREOTYPE)),
                            able => Converter.Instance.GetStereotypeName(
                                _factory.GetElement<MMStereotype>(able, K_VW2.SDKVW_MMSTEREOTYPE)));
                }
            }
            else
            {
                collectElement.AddRange(listElement);
            }

            foreach (var element in collectElement)
            {
                var dict = new Dictionary<K_CW2, List<ELUUIDAble>>();
                // The callback is used only to record which property keys the configuration names
                // for this element. The empty string it returns is not used here.
                configProperty.GetProperty(
                    x =>
                    {
                        var cw2 = Converter.Instance.GetProperty(x);
                        if (!dict.ContainsKey(cw2))
                        {
                            dict[cw2] = new List<ELUUIDAble>();
                        }

                        dict[cw2].Add(element);
                        return "";
                    }
                    , x => x
                    , y => y);

                // Merges the per-element keys into the shared dictionary. Each element appears at
                // most once per property key.
                foreach (var (cb, rd) in dict)
                {
                    if (!dictProperty.ContainsKey(cb))
                    {
                        dictProperty[cb] = new List<ELUUIDAble>();
                    }
                    foreach (var rs in rd)
                    {
                        if (!dictProperty[cb].Contains(rs))
                        {
                            dictProperty[cb].Add(rs);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Funkcja służąca do nawigowania do elementu atrybutu na podstawie relacji zdefiniowanej w konfiguracji 
        /// </summary>
        /// <param name="configProperty">Konfiguracja atrybutu zawierająca informację odnośnie relacji służącej do nawigowania do atrybutu</param>
        /// <param name="eluuidAble">Element, którego atrybut jest poszukiwany</param>
        private ELUUIDAble GetElement(ConfigProperty configProperty, ELUUIDAble eluuidAble)
        {
            if (configProperty == null)
            {
                return null;
            }

            // The view check always returns true, so navigation never stops to collect views for
            // batch loading. The result is the first element found, or null if nothing was found.
            return configProperty.Navigate(_factory, eluuidAble
                , (able, vw2) => true
                , (able, vw2) => _factory.GetView(able, vw2)
                , able => Converter.Instance.GetTypeName(
                    _factory.GetElement<MMStereotype>(able, K_VW2.SDKVW_MMSTEREOTYPE))
                , able => Converter.Instance.GetStereotypeName(
                    _factory.GetElement<MMStereotype>(able, K_VW2.SDKVW_MMSTEREOTYPE))).FirstOrDefault();
        }

        /// <summary>
        /// Funkcja służąca do nawigowania do elementów atrybutu na podstawie relacji zdefiniowanej w konfiguracji 
        /// </summary>
        /// <param name="configProperty">Konfiguracja atrybutu zawierająca informację odnośnie relacji służącej do nawigowania do atrybutu</param>
        /// <param name="eluuidAble">Element, którego atrybut jest poszukiwany</param>
        private List<ELUUIDAble> GetElements(ConfigProperty configProperty, ELUUIDAble eluuidAble)
        {
            // Returns null, not an empty list, when there is no configuration.
            return configProperty?.Navigate(_factory, eluuidAble
                , (able, vw2) => true
                , (able, vw2) => _factory.GetView(able, vw2)
                , able => Converter.Instance.GetTypeName(
                    _factory.GetElement<MMStereotype>(able, K_VW2.SDKVW_MMSTEREOTYPE))
                , able => Converter.Instance.GetStereotypeName(
                    _factory.GetElement<MMStereotype>(able, K_VW2.SDKVW_MMSTEREOTYPE)));
        }

        /// <summary>
        /// Builds the export identifier of an element. Anything that is not an ELUUIDAble gets an
        /// empty string. Every other element gets "_" followed by its ID property, unless it is a
        /// BCBaseElement and the configuration turns UseUuid off.
        /// </summary>
        private string GetId(ELElement elElement)
        {
            string id = "";
            var eluuidAble = elElement as ELUUIDAble;
            if (eluuidAble == null)
            {
                return id;
            }

            string hexId = _factory.GetPropertyString(eluuidAble, K_CW2.SDKCW_ID);
            // The leading underscore means the id always starts with a character that the pattern
            // below accepts, even if the ID property itself starts with a digit.
            id = "_" + hexId;

            // Only base elements exported with UseUuid turned off can take their identifier from
            // the OH_UUID property. All other elements keep the underscored ID and skip the
            // pattern check.
            if (elElement is BCBaseElement && !Dep.GetDependency<IConfigService>(null).UseUuid)
            {
                var nxId = _factory.GetPropertyString(eluuidAble, K_CW2.SDKCW_OH_UUID);
                if (!string.IsNullOrEmpty(nxId))
                {
                    // A value longer than 36 characters is read as a 36-character prefix, then "|"
                    // at index 36, then the identifier from index 37 on. For a 40-character value
                    // with "|" at index 36, the result is its last 3 characters.
                    if (nxId.Length > 36)
                    {
                        var bpdId = nxId.Substring(0, 36);
                        if (nxId.Substring(36, 1).Equals("|"))
                        {
                            var resultId = nxId.Substring(37);
                            // The suffix is used only when the prefix equals the element's own ID,
                            // compared case-sensitively. If they differ, id stays "_" + ID.
                            if (bpdId.Equals(hexId))
                            {
                                id = resultId;
                            }
                        }
                        else
                        {
                            // Without the "|" separator at index 36, the whole long value is used
                            // as the identifier.
                            id = nxId;
                        }
                    }
                    else
                    {
                        // A value of 36 characters or fewer is used unchanged.
                        id = nxId;
                    }
                }
                else
                {
                    id = "_" + hexId;
                }

                // The identifier must start with a letter or underscore and then contain only
                // letters, digits, "-", "." or "_". Any other result, including an empty suffix
                // after "|", falls back to "_" + ID.
                var regex = new Regex(@"^[_A-Za-z][-._A-Za-z0-9]*$");
                if (!regex.IsMatch(id))
                {
                    id = "_" + hexId;
                }
            }

            return id;
        }

        /// <summary>
        /// Delegat zwracający dotrzemane rezultaty po imporcie struktury organizacyjnej
        /// </summary>
        /// <param name="result">struktura wynikowa po inicjalizacji/synchronizacji struktury organizacyjnej</param>
        internal delegate void ShowResultCallback(ImportResult result);
    }
}
