/*
 * Wraps an inner element factory so model data can be read lazily in passes. Reads the inner
 * factory can already answer are passed through. Element, property and view requests it cannot
 * answer are recorded in pending collections and get empty results. HasCached sends all pending
 * requests to the inner factory as batch loads, clears them and returns true when anything was
 * loaded, so a repeated pass can find the values. Every non-localized property read is also
 * recorded for one translation load, and stereotype property values and named texts are built from
 * these basic reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.srv.excellence;
using SOLNONEX.Innovator.Util.Document;
using SOLNONEX.Innovator.Util.Document.BBCodeExport;
using SOLNONEX.Innovator.Util.Public;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model
{
    /// <summary>
    ///     ElementCachedFactory
    /// </summary>
    public class ElementCachedFactory : IFactory
    {
        /// <summary>
        /// Ids asked for through GetElements that the inner factory did not yet have. HasCached
        /// loads them in one batch, and AddElement removes an id once its element is registered.
        /// </summary>
        private readonly HashSet<string> _setElement = new HashSet<string>();

        /// <summary>
        /// Pending property reads made without a reference element, as property kind → elements
        /// whose value was missing from the inner factory.
        /// </summary>
        private readonly Dictionary<K_CW2, List<ELElement>> _dictProperty =
            new Dictionary<K_CW2, List<ELElement>>();

        /// <summary>
        /// Pending property reads made relative to a reference element, as property kind →
        /// reference element → elements.
        /// </summary>
        private readonly Dictionary<K_CW2, Dictionary<ELElement, List<ELElement>>>
            _dictRefProperty =
                new Dictionary<K_CW2, Dictionary<ELElement, List<ELElement>>>();

        /// <summary>
        /// Pending view requests, as view kind → kind number → source elements whose view the inner
        /// factory could not answer.
        /// </summary>
        private readonly Dictionary<K_VW2, Dictionary<int, List<ELElement>>> _dictView =
            new Dictionary<K_VW2, Dictionary<int, List<ELElement>>>();

        /// <summary>
        /// Names of the stereotype properties found under the model's profiles, keyed by property
        /// element. LoadStereotypeProperty fills it at most once until Clear empties it.
        /// </summary>
        private readonly Dictionary<MMStereotypeProperty, string> _dictStereotypeProperty =
            new Dictionary<MMStereotypeProperty, string>();

        /// <summary>
        /// Elements whose non-localized property was read, per property kind, whether or not the
        /// value was already loaded. HashSet keeps each element once, and HasCached sends the whole
        /// set to LoadTranslation.
        /// </summary>
        private readonly Dictionary<K_CW2, HashSet<ELElement>> _dictTranslation =
            new Dictionary<K_CW2, HashSet<ELElement>>();

        /// <summary>
        /// Same as the translation set above, for reads made relative to a reference element:
        /// property kind → reference element → elements.
        /// </summary>
        private readonly Dictionary<K_CW2, Dictionary<ELElement, HashSet<ELElement>>>
            _dictRefTranslation =
                new Dictionary<K_CW2, Dictionary<ELElement, HashSet<ELElement>>>();

        /// <summary>
        /// Becomes true after LoadTranslation has been called, which stops HasCached from sending
        /// translations again. Only Clear resets it.
        /// </summary>
        private bool _translationLoaded;

        /// <summary>
        ///     ElementCachedFactory
        /// </summary>
        /// <param name="model">model</param>
        /// <param name="factory">factory</param>
        public ElementCachedFactory(ExcellenceModel model, ElementFactory factory)
        {
            this.Model = model;
            this.Factory = factory;
        }

        /// <summary>
        ///     Model
        /// </summary>
        public ExcellenceModel Model { get; }

        /// <summary>
        /// Inner factory that holds the loaded data and answers every request that is already
        /// cached.
        /// </summary>
        private ElementFactory Factory { get; }


        /// <summary>
        /// Clear
        /// </summary>
        public void Clear()
        {
            // Resets the inner factory, allows another translation load and forces stereotype
            // property names to be read again. The pending request collections are left as they
            // are; only HasCached empties them.
            this.Factory.Clear();
            this._translationLoaded = false;
            this._dictStereotypeProperty.Clear();
        }

        /// <summary>
        /// HasCached
        /// </summary>
        /// <returns>hasCached</returns>
        public bool HasCached()
        {
            // Set when any pending element, property or view batch is handed to the inner factory
            // in this call.
            bool hasCached = false;

            try
            {
                if (this._setElement.Any())
                {
                    // Only the returned side effect matters here: the inner factory loads the ids,
                    // so later GetElements calls find them through HasElement.
                    this.Factory.GetElements(this._setElement.ToList());
                    hasCached = true;
                }

                if (this._dictProperty.Any() || this._dictRefProperty.Any())
                {
                    this.Factory.LoadProperty(this._dictProperty, this._dictRefProperty);
                    hasCached = true;
                }

                if (this._dictView.Any())
                {
                    this.Factory.LoadView(this._dictView);
                    hasCached = true;
                }
            }
            finally
            {
                // The finally block empties the pending collections even when a load throws, so a
                // failing batch is not sent again on the next call.
                this._setElement.Clear();
                this._dictProperty.Clear();
                this._dictRefProperty.Clear();
                this._dictView.Clear();
            }

            // Translations are loaded only on a call that had nothing else pending, and only once
            // until Clear. The translation sets keep growing after that load but are not sent
            // again.
            if (!hasCached &&
                (this._dictTranslation.Any() || this._dictRefTranslation.Any()) &&
                !this._translationLoaded)
            {
                try
                {
                    // Converts the HashSet values to the List shape LoadTranslation takes. Keys of
                    // the source dictionary are unique, so each key gets one fresh list.
                    Dictionary<K_CW2, List<ELElement>> dictTranslation =
                        new Dictionary<K_CW2, List<ELElement>>();
                    foreach (var ckv in this._dictTranslation)
                    {
                        if (!dictTranslation.ContainsKey(ckv.Key))
                        {
                            dictTranslation[ckv.Key] = new List<ELElement>();
                        }
                        dictTranslation[ckv.Key].AddRange(ckv.Value);
                    }

                    // Same conversion for reference-based reads, one level deeper: property kind →
                    // reference element → list of elements.
                    Dictionary<K_CW2, Dictionary<ELElement, List<ELElement>>> dictRefTranslation =
                        new Dictionary<K_CW2, Dictionary<ELElement, List<ELElement>>>();
                    foreach (var ckkv in this._dictRefTranslation)
                    {
                        if (!dictRefTranslation.ContainsKey(ckkv.Key))
                        {
                            dictRefTranslation[ckkv.Key] =
                                new Dictionary<ELElement, List<ELElement>>();
                        }
                        foreach (var ckv in ckkv.Value)
                        {
                            if (!dictRefTranslation[ckkv.Key].ContainsKey(ckv.Key))
                            {
                                dictRefTranslation[ckkv.Key][ckv.Key] = new List<ELElement>();
                            }

                            dictRefTranslation[ckkv.Key][ckv.Key].AddRange(ckv.Value);
                        }
                    }

                    this.Factory.LoadTranslation(dictTranslation, dictRefTranslation);
                    // Set only after the load returns without throwing. The finally block still
                    // empties the translation sets if it throws.
                    this._translationLoaded = true;
                }
                finally
                {
                    this._dictTranslation.Clear();
                    this._dictRefTranslation.Clear();
                }

                // A translation load counts as loaded data, so the caller is told to run another
                // pass.
                return true;
            }

            return hasCached;
        }

        /// <summary>
        /// GetElements
        /// </summary>
        /// <param name="listId">listId</param>
        /// <returns>加载的元素</returns>
        public List<ELElement> GetElements(List<string> listId)
        {
            List<string> listIdNew = new List<string>();
            if (listId == null)
            {
                // Null input gives an empty list, and nothing is queued.
                return new List<ELElement>();
            }

            foreach (string id in listId)
            {
                // Ids already pending are skipped without a second request. Ids the inner factory
                // knows are fetched, and unknown ones are queued for HasCached. Example: for
                // ["a","b"] with only "a" known, the result holds the element for "a" and "b"
                // waits in the pending set.
                if (!this._setElement.Contains(id))
                {
                    if (this.Factory.HasElement(id))
                    {
                        listIdNew.Add(id);
                    }
                    else
                    {
                        this._setElement.Add(id);
                    }
                }
            }

            // Returns only elements that were already available. A duplicate known id appears
            // twice in the request list.
            return this.Factory.GetElements(listIdNew);
        }

        /// <summary>
        /// 增加元素
        /// </summary>
        /// <param name="id">id</param>
        /// <param name="elUuidAble">elUuidAble</param>
        public void AddElement(string id, ELUUIDAble elUuidAble)
        {
            // Registers the element with the inner factory first, then drops its id from the
            // pending set so HasCached will not load it again.
            this.Factory.AddElement(id, elUuidAble);
            if (this._setElement.Contains(id))
            {
                this._setElement.Remove(id);
            }
        }

        /// <summary>
        /// GetProperty
        /// </summary>
        /// <param name="elElement">elElement</param>
        /// <param name="cw2">cw2</param>
        /// <param name="ohRef">ohRef</param>
        /// <param name="localeName">localeName</param>
        /// <returns>属性值</returns>
        string IFactory.GetPropertyString(
            ELElement elElement,
            K_CW2 cw2,
            ELElement ohRef,
            string localeName)
        {
            // The empty string is returned both for a real empty value and for a value that is
            // still queued. A caller tells the two apart only by calling HasCached and reading
            // again.
            string str = string.Empty;
            if (elElement == null)
            {
                return str;
            }

            // Property kind 0 is treated as no property: nothing is recorded and the result is
            // empty.
            if (cw2 == 0)
            {
                return str;
            }

            // Every read of a non-localized property kind is recorded for translation before
            // checking whether the value is loaded. The localized string and text kinds are not
            // recorded.
            if (cw2 != K_CW2.K_CW2_LOCALIZED_STRING_VALUE &&
                cw2 != K_CW2.K_CW2_LOCALIZED_TEXT_VALUE)
            {
                if (ohRef == null)
                {
                    if (!this._dictTranslation.ContainsKey(cw2))
                    {
                        this._dictTranslation[cw2] = new HashSet<ELElement>();
                    }

                    this._dictTranslation[cw2].Add(elElement);
                }
                else
                {
                    if (!this._dictRefTranslation.ContainsKey(cw2))
                    {
                        this._dictRefTranslation[cw2] = new Dictionary<ELElement, HashSet<ELElement>>();
                    }

                    if (!this._dictRefTranslation[cw2].ContainsKey(ohRef))
                    {
                        this._dictRefTranslation[cw2][ohRef] = new HashSet<ELElement>();
                    }
                    this._dictRefTranslation[cw2][ohRef].Add(elElement);
                }
            }

            // A property the inner factory already holds is answered directly and not queued for
            // loading.
            if (this.Factory.IsProperty(elElement, cw2, ohRef))
            {
                return ((IFactory)this.Factory).GetPropertyString(elElement, cw2, ohRef, localeName);
            }

            if (ohRef == null)
            {
                if(!this._dictProperty.ContainsKey(cw2))
                {
                    this._dictProperty[cw2] = new List<ELElement>();
                }

                // List.Contains keeps each element once per property kind. The check is linear in
                // the list length.
                if (!this._dictProperty[cw2].Contains(elElement))
                {
                    this._dictProperty[cw2].Add(elElement);
                }
            }
            else
            {
                if(!this._dictRefProperty.ContainsKey(cw2))
                {
                    this._dictRefProperty[cw2] = new Dictionary<ELElement, List<ELElement>>();
                }

                if(!this._dictRefProperty[cw2].ContainsKey(ohRef))
                {
                    this._dictRefProperty[cw2][ohRef] = new List<ELElement>();
                }

                // Same duplicate check for the reference-based pending list.
                if(!this._dictRefProperty[cw2][ohRef].Contains(elElement))
                {
                    this._dictRefProperty[cw2][ohRef].Add(elElement);
                }
            }

            return str;
        }

        List<ELElement> IFactory.GetView(ELElement elElement, K_VW2 vw2, int kind)
        {
            List<ELElement> listElement = new List<ELElement>();
            // A null element yields an empty list and queues nothing.
            if (elElement == null)
            {
                return listElement;
            }

            // The null view kind stands for the element itself, so the result is a one-item list
            // holding the element.
            if (vw2 == K_VW2.K_VW2_NULL)
            {
                listElement.Add(elElement);
                return listElement;
            }

            if (this.Factory.IsView(elElement, vw2, kind))
            {
                return ((IFactory)this.Factory).GetView(elElement, vw2, kind);
            }

            // A view not yet loaded is queued under view kind and kind number, and an empty list
            // is returned for now.
            if (!this._dictView.ContainsKey(vw2))
            {
                this._dictView[vw2] = new Dictionary<int, List<ELElement>>();
            }

            if (!this._dictView[vw2].ContainsKey(kind))
            {
                this._dictView[vw2][kind] = new List<ELElement>();
            }

            if (!this._dictView[vw2][kind].Contains(elElement))
            {
                this._dictView[vw2][kind].Add(elElement);
            }

            return listElement;
        }

        T IFactory.GetElement<T>(ELElement elElement, K_VW2 vw2, int kind)
        {
            if (elElement == null)
            {
                return default(T);
            }

            // For the null view kind the element itself is the result when it is of type T.
            // Otherwise default is returned.
            if (vw2 == K_VW2.K_VW2_NULL)
            {
                if (elElement is T cached)
                {
                    return cached;
                }

                return default(T);
            }

            // Takes the first view member of type T. Returns default while the view is only queued
            // or holds no T.
            return ((IFactory)this).GetView(elElement, vw2, kind).OfType<T>().FirstOrDefault();
        }

        string IFactory.GetStereotypePropertyString(
            ELElement elElement, string nameStereotypeProperty, string localeName)
        {
            // Only stereotype-able elements with a non-empty property name can have a stereotype
            // property value.
            if (elElement is not MMStereotypeAble mmStereotypeAble)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(nameStereotypeProperty))
            {
                return string.Empty;
            }

            // Makes sure the property-name lookup is filled before names are compared below.
            this.LoadStereotypeProperty();

            foreach (var elPropertyOwner in ((IFactory)this).GetView(
                         mmStereotypeAble, K_VW2.K_VW2_STEREOTYPE_PROPERTY, 0))
            {
                // Properties missing from the name lookup are skipped. The name comparison is
                // exact and case-sensitive, and only the first matching property produces a
                // result.
                if (elPropertyOwner is MMStereotypeProperty mmStereotypeProperty &&
                    this._dictStereotypeProperty.ContainsKey(mmStereotypeProperty))
                {
                    string propertyName = this._dictStereotypeProperty[mmStereotypeProperty];
                    if (string.Equals(nameStereotypeProperty, propertyName))
                    {
                        var listElValue = ((IFactory)this).GetView(
                            mmStereotypeProperty, K_VW2.K_VW2_BOUNDSPROPERTY_VALUE, 0);
                        // No bound values leads to the built-in property value, read relative to
                        // the stereotype property as reference. An empty list can also mean the
                        // bound-value view is still queued.
                        if (!listElValue.Any())
                        {
                            return ((IFactory)this).GetPropertyString(
                                mmStereotypeAble, K_CW2.K_CW2_BUILTIN_PROPERTY_VALUE,
                                mmStereotypeProperty,
                                localeName);
                        }

                        foreach (var elStereotypeAttributeApplication in ((IFactory)this).GetView(
                                     mmStereotypeAble, K_VW2.K_VW2_STEREOTYPEATTRIBUTE_APPLI, 0))
                        {
                            // Looks for a type range applied to the element that is one of the
                            // property's bound values, then reads the name of its type.
                            if (elStereotypeAttributeApplication is MM2TypeRange mm2TypeRange &&
                                listElValue.Contains(mm2TypeRange))
                            {
                                var elType = ((IFactory)this)
                                    .GetView(mm2TypeRange, K_VW2.K_VW2_TYPE, 0)?.FirstOrDefault();
                                string ret = ((IFactory)this)
                                    .GetPropertyString(elType, K_CW2.K_CW2_NAME, null, localeName);
                                // The type names isFalse and isTrue are shown as words in the
                                // current locale. Example: with locale name "de" isFalse becomes
                                // "nein", and with any other locale it becomes "no".
                                if (string.Equals(ret, "isFalse"))
                                {
                                    ret = string.Equals(((IFactory)this).GetLocaleName(), "de")
                                        ? "nein"
                                        : "no";
                                }

                                if (string.Equals(ret, "isTrue"))
                                {
                                    ret = string.Equals(((IFactory)this).GetLocaleName(), "de")
                                        ? "ja"
                                        : "yes";
                                }

                                return ret;
                            }
                        }

                        // When no applied type range matches a bound value, the value comes from
                        // the property's own bound type range. Its type name is mapped to yes/no
                        // words the same way.
                        var elMm2TypeRange = ((IFactory)this)
                            .GetElement<MM2TypeRange>(
                                mmStereotypeProperty, K_VW2.K_VW2_BOUNDSPROPERTY_TYPE, 0);
                        var elType2 = ((IFactory)this)
                            .GetView(elMm2TypeRange, K_VW2.K_VW2_TYPE, 0)
                            ?.FirstOrDefault();
                        string ret2 = ((IFactory)this)
                            .GetPropertyString(elType2, K_CW2.K_CW2_NAME, null, localeName);
                        if (string.Equals(ret2, "isFalse"))
                        {
                            ret2 = string.Equals(((IFactory)this).GetLocaleName(), "de")
                                ? "nein"
                                : "no";
                        }

                        if (string.Equals(ret2, "isTrue"))
                        {
                            ret2 = string.Equals(((IFactory)this).GetLocaleName(), "de")
                                ? "ja"
                                : "yes";
                        }

                        return ret2;
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads the names of all stereotype properties under the model's profiles through one
        /// server call. It does nothing when names are already present.
        /// </summary>
        private void LoadStereotypeProperty()
        {
            if (this._dictStereotypeProperty.Any())
            {
                return;
            }

            List<MMStereotypeProperty> listElement = this
                .Model
                .ModelRoot
                .GetOwnedElementTransitiveDownOfProfiles<MMStereotypeProperty>();
            // Only results that returned at least one value are kept. The name entry is then read
            // by the property-kind key and converted with ToString.
            foreach (var dictResult in
                     ServerUtilities.GetElementInfos(
                             this.Model.ModelRoot.Context,
                             listElement.OfType<ELElement>()
                                 .ToList(), K_CW2.K_CW2_NAME)
                         .Where(kv => kv.Value.Any()))
            {
                if (dictResult.Key is MMStereotypeProperty mmStereotypeProperty)
                {
                    this._dictStereotypeProperty[mmStereotypeProperty] =
                        dictResult.Value[(long)K_CW2.K_CW2_NAME]
                            .ToString();
                }
            }
        }

        /// <summary>
        /// Get Text
        /// </summary>
        /// <param name="elElement">parent</param>
        /// <param name="nameText">nameText</param>
        /// <param name="localeName">localeName</param>
        /// <returns>Text</returns>
        public string GetText(ELElement elElement, string nameText, string localeName)
        {
            // Only text-able elements with a non-empty text name are searched. Otherwise the
            // result is empty.
            if (elElement is not MMTextAble)
            {
                return string.Empty;
            }

            if (string.IsNullOrEmpty(nameText))
            {
                return string.Empty;
            }

            foreach (var elTextOwner in ((IFactory)this)
                         .GetView(elElement, K_VW2.K_VW2_TEXT, 0))
            {
                if (elTextOwner is ELUUIDAble elUuidAble)
                {
                    string name = ((IFactory)this)
                        .GetPropertyString(elUuidAble, K_CW2.K_CW2_NAME, null, localeName);
                    // The first text owner whose name exactly matches nameText provides the
                    // result.
                    if (string.Equals(nameText, name))
                    {
                        // When this read returns null, the extended text is read straight from the
                        // inner factory. That fallback is never queued for loading.
                        string text = ((IFactory)this).GetPropertyString(
                                          elUuidAble, K_CW2.K_CW2_MLS_VALUE, null, localeName)
                                      ?? ((IFactory)this.Factory).GetPropertyString(
                                          elUuidAble, K_CW2.K_CW2_EXTENDED_TEXT,
                                          null, localeName);
                        // Flow-document content is converted to BBCode. Empty justify tag pairs
                        // and trailing whitespace are removed.
                        if (FlowDocUtils.IsFlowDocument(text))
                        {
                            try
                            {
                                var flowDocument = FlowDocUtils.ParseXML(text);
                                try
                                {
                                    // If parsing or export throws, the exception is swallowed and
                                    // the raw text returned by the property read is kept.
                                    text = new BBCodeExporter(flowDocument).GetBBCode()
                                        .Replace(@"[justify][/justify]", string.Empty);
                                    text = text.TrimEnd();
                                }
                                catch (Exception)
                                {
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }

                        return text;
                    }
                }
            }

            // Also reached while the text view or the owners' names are still queued, as well as
            // when no text has the requested name.
            return string.Empty;
        }

        IEnumerable<MM2Locale> IFactory.GetLocales()
        {
            // Locale list, current locale and locale name all come straight from the inner factory
            // and are not cached here.
            return ((IFactory)this.Factory).GetLocales();
        }

        /// <summary>
        ///     Gets the currently selected locale of the Excellence framework.
        /// </summary>
        /// <returns>The locale to use to translate single element property values.</returns>
        public MM2Locale GetLocale()
        {
            return ((IFactory)this.Factory).GetLocale();
        }

        /// <summary>
        ///     Gets the name of the currently selected locale of the Excellence framework.
        /// </summary>
        /// <returns>
        ///     The name of the locale to use to translate single element property values.
        /// </returns>
        public string GetLocaleName()
        {
            return ((IFactory)this.Factory).GetLocaleName();
        }
    }
}
