/*
 * Wraps a server context for the connector: the constructor derives a cache, the model root and
 * the model's profile stereotypes. Check gates every operation except ReadTranslatedName on all of
 * them being present. ModifyStereotypeProperty reuses ReadTranslatedName to put readable property
 * names into its error messages. Reading and writing look up the application configuration by a
 * fixed purpose string and treat several matches as ambiguous. CanImportProcess looks for a
 * profile with a fixed name, retrying with the cache disabled when the first lookup fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.ApplicationFramework.Util;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Innovator;

/// <summary>
///     Implementierung eines InnovatorService.
/// </summary>
internal class InnovatorService : IInnovatorService
{
    /// <summary>
    ///     Innovator.
    /// </summary>
    private readonly InnovatorCache _cache;

    /// <summary>
    ///     Innovator-SrvContext.
    /// </summary>
    private readonly SrvContext _srvCtx;

    /// <summary>
    /// Stereotypes gathered transitively from the model's profiles; here it matters only whether
    /// the list is empty, which is one of Check's conditions.
    /// </summary>
    private readonly List<MMStereotype> _listStereotype;

    /// <summary>
    /// Model root; it stays null unless the context is an API.srv.Model exposing an
    /// AsExcellenceModel, and Check then rejects every gated call.
    /// </summary>
    private readonly ADModel? _adModel;

    public InnovatorService(SrvContext srvCtx)
    {
        _srvCtx = srvCtx;
        _cache = new InnovatorCache(_srvCtx);

        if (_srvCtx is API.srv.Model model)
            _adModel = model.AsExcellenceModel?.ModelRoot;

        // The list starts empty so Check needs no null case; it is replaced only when a model root
        // exists.
        _listStereotype = new List<MMStereotype>();
        if (_adModel != null)
            _listStereotype =
                _adModel.GetOwnedElementTransitiveDownOfProfiles<MMStereotype>();
    }

    /// <summary>
    ///     Leert innere Caches.
    /// </summary>
    void IInnovatorService.Clear()
    {
        // When the service is not fully set up, only Check's error is logged and the cache is left
        // as it is.
        if (!Check())
            return;
        _cache.Clear();
    }

    /// <summary>
    ///     Ermittelt übersetzten Namen einer Eigenschaft.
    /// </summary>
    /// <param name="oh">
    ///     Objekthandle, dessen Eigenschaft begutachtet wird.
    /// </param>
    /// <param name="propertyName">
    ///     Propertyname.
    /// </param>
    /// <param name="kind">
    ///     Art der Eigenschaft.
    /// </param>
    /// <returns>
    ///     Gibt den ermittelten, übersetzten Namen zurück.
    /// </returns>
    string IInnovatorService.ReadTranslatedName(ELElement oh, string propertyName, K_MODIFY kind)
    {
        // The raw name is the fallback for every kind, including kinds not handled below, so an
        // unmatched name comes back as passed in.
        string translatedName = propertyName;

        switch (kind)
        {
            case K_MODIFY.MODIFY_LABEL:
                if (oh is MMLabelAble oLabelable)
                {
                    var objLabel =
                        oLabelable.GetLabel(propertyName).FirstOrDefault();
                    if (objLabel != null)
                        translatedName = objLabel.DisplayName;
                }

                break;
            case K_MODIFY.MODIFY_STEREOTYPEPROPERTY:
                if (oh is MMStereotypeAble oStereotypable)
                {
                    var objProperty =
                        oStereotypable.GetStereotypeProperty().FirstOrDefault(x => x.Name == propertyName);
                    if (objProperty != null)
                        translatedName = objProperty.DisplayName;
                }

                break;
            case K_MODIFY.MODIFY_TEXT:
                if (oh is MMTextAble oTextable2)
                {
                    // The three lists are searched in turn and each break only leaves its own
                    // loop, so a later list's match overrides an earlier one.
                    // GetModifyTextValuesDlgInit wins over GetModifyFlowDocuments, which wins over
                    // GetModifyTextValues.
                    foreach (var item in oTextable2.GetModifyTextValues().SeqText)
                        if (item.Name == propertyName)
                        {
                            translatedName = item.DisplayName;
                            break;
                        }

                    foreach (var item in oTextable2.GetModifyFlowDocuments().SeqText)
                        if (item.Name == propertyName)
                        {
                            translatedName = item.DisplayName;
                            break;
                        }

                    foreach (var item in oTextable2.GetModifyTextValuesDlgInit().SeqText)
                        if (item.Name == propertyName)
                        {
                            translatedName = item.DisplayName;
                            break;
                        }
                }

                break;
            case K_MODIFY.MODIFY_ENUM:
                // A failed parse leaves vattrKey at default, and a name that parses to the default
                // member is treated the same way; both go to the suffix search.
                Enum.TryParse<K_VATTR>(propertyName, out K_VATTR vattrKey);
                if (vattrKey == default)
                {
                    // The underscore makes the search match a trailing name segment: for input
                    // NAME only members ending in _NAME qualify. translatedName still holds the
                    // unprefixed input, which is returned if nothing matches.
                    propertyName = "_" + propertyName;
                    foreach (var item in Enum.GetValues(typeof(K_VATTR)))
                    {
                        var itemName = item.ToString();
                        if (itemName != null && itemName.EndsWith(propertyName))
                        {
                            vattrKey = (K_VATTR)item;
                            // The first non-default match in Enum.GetValues order, which is by
                            // underlying value, wins and ends the search.
                            if (vattrKey != default)
                            {
                                translatedName = InoServerUtil.GetVattrNlsName(vattrKey);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    translatedName = InoServerUtil.GetVattrNlsName(vattrKey);
                }

                break;
        }

        return translatedName;
    }

    /// <summary>
    /// Writes all given stereotype properties in one server call, where a null value removes that
    /// property. It logs and returns false when the service is not ready, the element has no
    /// stereotype support, the dictionary is empty or a write fails.
    /// </summary>
    bool IInnovatorService.ModifyStereotypeProperty(ELElement elElement, Dictionary<string, string?> dictProperty)
    {
        if (!Check())
            return false;

        MEStereotypeAble? meStereotypeAble = elElement as MEStereotypeAble;
        if (meStereotypeAble == null)
        {
            BpandaConnectorLogger.Instance.LogError(NlsBpandaConnector.ErrElementNotDefined);
            return false;
        }

        if (dictProperty == null || dictProperty.Count == 0)
        {
            BpandaConnectorLogger.Instance.LogError(NlsBpandaConnector.ErrPropertyNotDefined);
            return false;
        }

        try
        {
            // Parallel lists in dictionary enumeration order, so index i in each describes one
            // property: {A: "x", B: null} gives keys [A, B], values ["x", null], remove flags
            // [false, true].
            List<string> listKey = new List<string>();
            List<string?> listValue = new List<string?>();
            List<bool> listRemove = new List<bool>();
            foreach (var item in dictProperty)
            {
                listKey.Add(item.Key);
                listValue.Add(item.Value);
                listRemove.Add(item.Value == null);
            }

            meStereotypeAble.ModifyStereotypePropertyValuesByName(listKey, listValue, listRemove,
                false);
        }
        catch (SrvErrorException exception)
        {
            // When a batch of several properties fails, each property is resent alone so the log
            // can name the one the server rejects. The loop stops at the first rejection, so later
            // properties are not sent. If every single write succeeds, the method still returns
            // true.
            if (dictProperty.Count > 1)
            {
                foreach (var item in dictProperty)
                {
                    List<string> current_key = new List<string>();
                    List<string?> current_value = new List<string?>();
                    List<bool> current_remove = new List<bool>();
                    current_key.Add(item.Key);
                    current_value.Add(item.Value);
                    current_remove.Add(item.Value == null);
                    try
                    {
                        meStereotypeAble.ModifyStereotypePropertyValuesByName(current_key, current_value,
                            current_remove,
                            false);
                    }
                    catch (SrvErrorException ex)
                    {
                        string name = item.Key;
                        string translatedName =
                            ((IInnovatorService)this).ReadTranslatedName(meStereotypeAble, name,
                                K_MODIFY.MODIFY_STEREOTYPEPROPERTY);
                        // The message carries the element's type label and name, the translated
                        // property name, the attempted value and the server's message.
                        BpandaConnectorLogger.Instance.LogError(
                            string.Format(NlsBpandaConnector.ErrModifyElement, _cache.GetString(meStereotypeAble, K_CW2.TYPELABEL),
                                _cache.GetString(meStereotypeAble, K_CW2.ELEMENTNAME), translatedName, item.Value,
                                ex.Message));
                        return false;
                    }
                }
            }
            else
            {
                // With one property the batch error already identifies it, so it is logged without
                // a retry.
                string name = dictProperty.FirstOrDefault().Key;
                string translatedName =
                    ((IInnovatorService)this).ReadTranslatedName(meStereotypeAble, name,
                        K_MODIFY.MODIFY_STEREOTYPEPROPERTY);
                BpandaConnectorLogger.Instance.LogError(
                    string.Format(NlsBpandaConnector.ErrModifyElement, _cache.GetString(meStereotypeAble, K_CW2.TYPELABEL),
                        _cache.GetString(meStereotypeAble, K_CW2.ELEMENTNAME), translatedName, dictProperty.FirstOrDefault().Value,
                        exception.Message));
                return false;
            }
        }

        return true;
    }


    /// <summary>
    ///     Lies die Konfiguration aus dem Innovator ein.
    /// </summary>
    /// <param name="logWarning">
    ///     <c>true</c> Zeigt eventuelle Warnungen an, andernfalls
    ///     nicht.
    /// </param>
    /// <returns>
    ///     Gibt die <see cref="ADApplicationConfiguration" /> zurück.
    /// </returns>
    ADApplicationConfiguration? IInnovatorService.ReadConfiguration(bool logWarning)
    {
        // Check logs through LogError when logWarning is true, so the flag governs error output as
        // well as warnings.
        if (!Check(logWarning)) return null;
        var appConfig = default(ADApplicationConfiguration);
        try
        {
            var verctlConfigs =
                _adModel!.GetApplicationConfigurationByPurpose("SOLNONEX.Innovator.BpandaConnector");
            // Null entries are dropped before counting, so they never make the configuration look
            // ambiguous.
            verctlConfigs = verctlConfigs.Where(x => x != null).ToList();
            // With several matches only the first two names are reported, and the first one is
            // still returned.
            if (verctlConfigs.Count > 1 && logWarning)
                BpandaConnectorLogger.Instance.LogWarning(
                    string.Format(NlsBpandaConnector.ErrAmbiguousConfiguration, "SOLNONEX.Innovator.BpandaConnector",
                        verctlConfigs[0].DisplayName, verctlConfigs[1].DisplayName));
            appConfig = verctlConfigs.FirstOrDefault();
        }
        catch (SrvErrorException error)
        {
            if (logWarning)
                BpandaConnectorLogger.Instance.LogWarning(error.Message);
        }

        return appConfig;
    }

    /// <param name="logWarning">
    ///     <c>true</c> Zeigt eventuelle Warnungen an, andernfalls
    ///     nicht.
    /// </param>
    void IInnovatorService.WriteConfiguration(string text, bool logWarning)
    {
        if (!Check(logWarning)) return;
        try
        {
            var verctlConfigs =
                _adModel!.GetApplicationConfigurationByPurpose("SOLNONEX.Innovator.BpandaConnector");
            verctlConfigs = verctlConfigs.Where(x => x != null).ToList();
            // Unlike reading, writing refuses to pick among several configurations and changes
            // none of them.
            if (verctlConfigs.Count > 1)
            {
                if (logWarning)
                    BpandaConnectorLogger.Instance.LogWarning(
                        string.Format(NlsBpandaConnector.ErrAmbiguousConfiguration, "SOLNONEX.Innovator.BpandaConnector",
                            verctlConfigs[0].DisplayName, verctlConfigs[1].DisplayName));
                return;
            }

            if (verctlConfigs.Count == 0)
            {
                // A configuration named Default holding the text is created only when the login
                // may edit application configurations.
                if (Ino.Site.Login.HasEditApplConfMode)
                    ADApplicationConfigurationHelper.Create(Ino.Model, "Default",
                        "SOLNONEX.Innovator.BpandaConnector",
                        text, 16384);
                
                // The lookup is repeated only to detect whether creation happened; either way the
                // method returns, since a created configuration already holds the text.
                verctlConfigs = _adModel.GetApplicationConfigurationByPurpose("SOLNONEX.Innovator.BpandaConnector");
                verctlConfigs = verctlConfigs.Where(x => x != null).ToList();
                if (verctlConfigs.Count == 0 && logWarning)
                    BpandaConnectorLogger.Instance.LogWarning(
                        NlsBpandaConnector.ErrConfigurationAccess);

                return;
            }

            // Overwriting an existing configuration also needs edit permission; without it, only a
            // warning is logged.
            if (!Ino.Site.Login.HasEditApplConfMode)
            {
                if (logWarning)
                    BpandaConnectorLogger.Instance.LogWarning(
                        NlsBpandaConnector.ErrConfigurationAccess);
                return;
            }

            var appConfig = verctlConfigs.FirstOrDefault();
            if (appConfig == null) return;
            
            appConfig.ConfigValue = text;
        }
        catch (SrvErrorException error)
        {
            if (logWarning)
                BpandaConnectorLogger.Instance.LogWarning(error.Message);
        }
    }

    /// <summary>
    /// True when the model owns a profile whose name equals "Bpanda Connector Import" under an
    /// ordinal, case-sensitive comparison.
    /// </summary>
    bool IInnovatorService.CanImportProcess()
    {
        if (!Check()) return false;
        if (_adModel is null) return false;
        var canImport = _cache.GetView<MMProfile>(_adModel, K_VW2.OWNEDELEMENT, 0)
            .Select(profile => _cache.GetString(profile, K_CW2.NAME))
            .Any(name => string.Equals(name, "Bpanda Connector Import"));
        if (canImport) return true;
        // On a miss, the same lookup runs again with the cache's IsEnabled flag off, and the flag
        // is restored afterwards, so the second lookup decides the answer.
        _cache.IsEnabled = false;
        var canForceImport = _cache.GetView<MMProfile>(_adModel, K_VW2.OWNEDELEMENT, 0)
            .Select(profile => _cache.GetString(profile, K_CW2.NAME))
            .Any(name => string.Equals(name, "Bpanda Connector Import"));
        _cache.IsEnabled = true;
        return canForceImport;
    }


    /// <summary>
    ///     Überprüft, ob alle Membervariablen nach der Initialisierung
    ///     definiert sind.
    /// </summary>
    /// <param name="logError">
    ///     <c>true</c> Zeigt eventuelle Fehler an, andernfalls
    ///     nicht.
    /// </param>
    /// <returns>
    ///     Gibt einen boolean zurück, der besagt, dass alle
    ///     Membervariablen definiert sind oder nicht.
    /// </returns>
    private bool Check(bool logError = true)
    {
        // All members must be set, at least one stereotype must exist in the profiles, and the
        // context must be an API.srv.Model. A model whose profiles hold no stereotypes therefore
        // fails every gated call.
        if (_cache != null && _srvCtx != null && _adModel != null && _listStereotype != null &&
            _listStereotype.Any() && _srvCtx is API.srv.Model)
            return true;
        if (logError)
            BpandaConnectorLogger.Instance.LogError(NlsBpandaConnector.ErrNotDefined);
        return false;
    }
}
