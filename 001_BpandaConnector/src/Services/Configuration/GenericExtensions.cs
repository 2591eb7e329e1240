/*
 * Holds the configuration objects, read through data contracts, that say where the Bpanda
 * connector takes organisation, risk and text values from on a modelling element. ConfigProperty
 * builds a string from one source chosen in a fixed order: concatenation, not-default choice,
 * attribute, stereotype property, text, constant or NLS constant. It then adds a header and
 * footer, and can first follow a ConfigRelationship to collect values from related elements.
 * ConfigRelationship walks a view from an element, filters and stop-checks each result, and can
 * chain into a further relationship. ConfigRiskManagement maps Innovator values to Bpanda values
 * through lookup lists with a catch-all entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using SOLNONEX.Innovator.Util.Document;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration
{
    /// <summary>
    /// Groups the optional settings for exporting organisation units, roles and transitions between
    /// units; every member may be absent from the serialized data and is then null.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class ConfigOrgStructure
    {
        [System.Runtime.Serialization.DataMember(Name = "orgUnit", IsRequired = false)]
        public ConfigFilterElement OrgUnit { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "orgUnitParent", IsRequired = false)]
        public ConfigFilterRelationship OrgUnitParent { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "orgUnitRole", IsRequired = false)]
        public ConfigFilterRelationship OrgUnitRole { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "orgUnitTransition", IsRequired = false)]
        public ConfigFilterRelationship OrgUnitTransition { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "orgUnitName", IsRequired = false)]
        public ConfigProperty OrgUnitName { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "orgUnitDescription", IsRequired = false)]
        public ConfigProperty OrgUnitDescription { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "orgUnitIsExternal", IsRequired = false)]
        public ConfigProperty OrgUnitIsExternal { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "orgUnitResponsible", IsRequired = false)]
        public ConfigProperty OrgUnitResponsible { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "orgUnitDeputy", IsRequired = false)]
        public ConfigProperty OrgUnitDeputy { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "orgUnitMember", IsRequired = false)]
        public ConfigProperty OrgUnitMember { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "role", IsRequired = false)]
        public ConfigFilterElement Role { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "roleName", IsRequired = false)]
        public ConfigProperty RoleName { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "roleDescription", IsRequired = false)]
        public ConfigProperty RoleDescription { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "roleIsExternal", IsRequired = false)]
        public ConfigProperty RoleIsExternal { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "roleUser", IsRequired = false)]
        public ConfigProperty RoleUser { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "transitionSource", IsRequired = false)]
        public ConfigFilterRelationship TransitionSource { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "transitionTarget", IsRequired = false)]
        public ConfigFilterRelationship TransitionTarget { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "transitionName", IsRequired = false)]
        public ConfigProperty TransitionName { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "transitionReverseName", IsRequired = false)]
        public ConfigProperty TransitionReverseName { get; set; }
    }

    /// <summary>
    /// Describes how to get one string value from an element; nested ConfigProperty lists let
    /// concatenations and not-default choices be built recursively.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class ConfigProperty
    {
        /// <summary>
        /// Format name set on every LocalizedFormattedText built by GetLocalizedFormattedText,
        /// which fits the BBCode conversion of flow documents done there.
        /// </summary>
        private const string FORMAT = "BBCode";

        /// <summary>
        /// When set, the value is read from each element reached through this relationship instead
        /// of from the element passed in.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "relationship", IsRequired = false, EmitDefaultValue = false)]
        public ConfigRelationship Relationship { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "attribute", IsRequired = false, EmitDefaultValue = false)]
        public string Attribute { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "stereotypeProperty", IsRequired = false, EmitDefaultValue = false)]
        public string StereotypeProperty { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "text", IsRequired = false, EmitDefaultValue = false)]
        public string Text { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "constant", IsRequired = false, EmitDefaultValue = false)]
        public string Constant { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "nlsConstants", IsRequired = false, EmitDefaultValue = false)]
        public List<ConfigNlsString> ListNlsConstant { get; set; }

        /// <summary>
        /// Parts whose values are appended in list order; when this list is non-null, every later
        /// source such as Attribute or Constant is ignored.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "concatenates", IsRequired = false, EmitDefaultValue = false)]
        public List<ConfigProperty> ListConcatenate { get; set; }

        /// <summary>
        /// Candidates whose values are compared against Default; checked only when ListConcatenate
        /// is null.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "notDefaults", IsRequired = false, EmitDefaultValue = false)]
        public List<ConfigProperty> ListNotDefault { get; set; }

        /// <summary>
        /// Used only to reject not-default candidates whose value equals it exactly,
        /// case-sensitive.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "default", IsRequired = false, EmitDefaultValue = false)]
        public string Default { get; set; }

        /// <summary>
        /// A non-empty Header wins over ListNlsHeader; either is added only in front of a non-empty
        /// value.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "header", IsRequired = false, EmitDefaultValue = false)]
        public string Header { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "nlsHeaders", IsRequired = false, EmitDefaultValue = false)]
        public List<ConfigNlsString> ListNlsHeader { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "footer", IsRequired = false, EmitDefaultValue = false)]
        public string Footer { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "nlsFooters", IsRequired = false, EmitDefaultValue = false)]
        public List<ConfigNlsString> ListNlsFooter { get; set; }

        /// <summary>
        /// Placed only between values of several related elements in GetProperty; unused when
        /// Relationship is null.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "separator", IsRequired = false, EmitDefaultValue = false)]
        public string Separator { get; set; }

        /// <summary>
        /// Has no EmitDefaultValue setting, so it is written even when false, and defaults to false
        /// when missing on read.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "trim", IsRequired = false)]
        public bool Trim { get; set; }

        /// <summary>
        /// With a relationship, joins the non-empty values of all related elements, each built with
        /// header and footer; otherwise builds the value of the element itself.
        /// </summary>
        public string GetProperty(ELElement element, IFactory factory, string localeName = null)
        {
            string value = string.Empty;
            if (Relationship != null)
            {
                var listRelatedElement = Relationship.GetView(element, factory);
                foreach (var relatedElement in listRelatedElement)
                {
                    var actValue = GetPropertyWithoutRelationship(relatedElement, factory, localeName);
                    if (!string.IsNullOrEmpty(actValue))
                    {
                        // The separator goes only between two non-empty parts: values "A", "" and
                        // "B" with separator ";" give "A;B", with no doubled or trailing
                        // separator.
                        if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(Separator))
                            value = value + Separator;
                        value = value + actValue;
                    }
                }
            }
            else
                value = GetPropertyWithoutRelationship(element, factory, localeName);

            return value;
        }

        /// <summary>
        /// Returns values as a list instead of one joined string; with a relationship, empty values
        /// and exact duplicates are dropped and the first occurrence keeps its place.
        /// </summary>
        public List<string> GetMultipleProperty(ELElement element, IFactory factory, string localeName = null)
        {
            var listValue = new List<string>();
            if (Relationship != null)
            {
                var listRelatedElement = Relationship.GetView(element, factory);
                foreach (var relatedElement in listRelatedElement)
                {
                    var actValue = GetPropertyWithoutRelationship(relatedElement, factory, localeName);
                    if (!string.IsNullOrEmpty(actValue) && !listValue.Contains(actValue))
                        listValue.Add(actValue);
                }
            }
            else
            {
                // Without a relationship the list holds exactly one entry, even when that value is
                // empty or null.
                listValue.Add(GetPropertyWithoutRelationship(element, factory, localeName));
            }

            return listValue;
        }

        /// <summary>
        /// Picks the first configured source in this order: concatenate, not-default, attribute,
        /// stereotype property, text, constant, NLS constant. It then adds header and footer; with
        /// no source set, the result is empty.
        /// </summary>
        private string GetPropertyWithoutRelationship(ELElement element, IFactory factory, string localeName)
        {
            // A null locale becomes the factory's current locale here, and that resolved name is
            // passed to all nested properties so they use the same language.
            if (localeName == null)
                localeName = factory.GetLocaleName();
            string value = string.Empty;

            // A non-null but empty list leaves the value empty and still stops the later sources
            // from being tried.
            if (ListConcatenate != null)
            {
                if (ListConcatenate.Any())
                {
                    var actValue = string.Empty;
                    foreach (var concatenate in ListConcatenate)
                    {
                        // Each part goes through GetProperty, so a part may follow its own
                        // relationship and add its own header and footer.
                        var innerValue = concatenate.GetProperty(element, factory, localeName);
                        // Trim applies to each part before joining: parts " a" and "b " with Trim
                        // give "ab", and a null part adds nothing.
                        if (Trim)
                            innerValue = innerValue?.Trim();
                        actValue = actValue + innerValue;
                    }

                    value = actValue;
                }
            }
            else if (ListNotDefault != null)
            {
                if (ListNotDefault.Any())
                {
                    bool isSet = false;
                    // The loop does not stop at a match, so the last candidate that differs from
                    // Default wins. With Default "0" and candidate values "1", "0", "2", the
                    // result is "2".
                    foreach (var notDefault in ListNotDefault)
                    {
                        var actValue = notDefault.GetProperty(element, factory, localeName);
                        // Only null is skipped: an empty string counts as set when Default is not
                        // empty, because it differs from Default.
                        if (actValue != null && !String.Equals(actValue, Default))
                        {
                            value = Trim ? actValue.Trim() : actValue;
                            isSet = true;
                        }
                    }

                    // When no candidate differs from Default, the result is an empty string, not
                    // Default.
                    if (!isSet)
                        value = "";
                }
            }
            else if (!string.IsNullOrEmpty(Attribute))
            {
                // The configured attribute name is turned into the API property constant before
                // the factory reads it in the requested locale.
                var attributeConst = Converter.Instance.GetProperty(Attribute);
                var valueTemp = factory.GetPropertyString(element, attributeConst, null, localeName);
                // The null-conditional Trim keeps a null factory result null instead of throwing.
                value = !Trim ? valueTemp : valueTemp?.Trim();
            }
            else if (!string.IsNullOrEmpty(StereotypeProperty))
            {
                var valueTemp = factory.GetStereotypePropertyString(element, StereotypeProperty, localeName);
                value = !Trim ? valueTemp : valueTemp?.Trim();
            }
            else if (!string.IsNullOrEmpty(Text))
            {
                var valueTemp = factory.GetText(element, Text, localeName);
                value = !Trim ? valueTemp : valueTemp?.Trim();
            }
            else if (!string.IsNullOrEmpty(Constant))
            {
                // Constant is the same for every locale, unlike ListNlsConstant below.
                value = Trim ? Constant.Trim() : Constant;
            }
            else if (ListNlsConstant != null)
            {
                // The entry is matched by exact equality of its Language with the locale name;
                // with no match the value is empty, so header and footer are then skipped.
                value = ListNlsConstant.FirstOrDefault(x => Equals(localeName, x.Language))?.Value ?? "";
                value = Trim ? value.Trim() : value;
            }

            // A header is added only to a non-empty value, so an empty source stays empty and is
            // dropped by the joining in GetProperty.
            if (!string.IsNullOrEmpty(value))
            {
                if (!string.IsNullOrEmpty(Header))
                    value = Header + value;
                else
                    if (ListNlsHeader != null)
                    value = ListNlsHeader.FirstOrDefault(x => Equals(localeName, x.Language))?.Value + value;
            }

            // This second check sees the value after its header, so a footer is added exactly when
            // a header could have been.
            if (!string.IsNullOrEmpty(value))
            {
                if (!string.IsNullOrEmpty(Footer))
                    value = value + Footer;
                else
                    if (ListNlsFooter != null)
                {
                    // As with the header, a missing language match leaves the value without a
                    // footer.
                    var actFooter = ListNlsFooter.FirstOrDefault(x => Equals(localeName, x.Language));
                    value = value + actFooter?.Value;
                }
            }

            return value;
        }

        /// <summary>
        /// Builds a default value in the factory's current locale plus one translation per factory
        /// locale. The language key is the first two characters of the locale name, so "de-DE"
        /// becomes "de".
        /// </summary>
        public LocalizedString GetLocalizedString(ELElement element, IFactory factory)
        {
            string defaultValue = GetProperty(element, factory, null);
            // Trim here is applied on top of any trimming done inside GetProperty.
            LocalizedString r = new LocalizedString() { Value = Trim ? defaultValue?.Trim() : defaultValue };
            foreach (MM2Locale loc in factory.GetLocales())
            {
                string lang = loc.Name.Substring(0, 2);
                string value = GetProperty(element, factory, lang);
                r.ListTranslation.Add(new StringTranslation() { Language = lang, Value = Trim ? value?.Trim() : value });
            }

            return r;
        }

        /// <summary>
        /// Like GetLocalizedString, but the default is not stored as a value. Instead,
        /// DefaultLanguage names the first locale whose value equals the current-locale value
        /// exactly.
        /// </summary>
        public LocalizedString2 GetLocalizedString2(ELElement element, IFactory factory)
        {
            var r = new LocalizedString2();
            string defaultValue = GetProperty(element, factory, null);
            foreach (MM2Locale loc in factory.GetLocales())
            {
                string lang = loc.Name.Substring(0, 2);
                string value = GetProperty(element, factory, lang);
                if (string.Equals(value, defaultValue))
                {
                    // Only the first matching locale is recorded; if no locale value equals the
                    // default, DefaultLanguage stays unset.
                    if (string.IsNullOrEmpty(r.DefaultLanguage))
                        r.DefaultLanguage = lang;
                }

                // The conditional operator binds after ??, so when Trim is false a null value is
                // stored as empty, while when Trim is true it stays null.
                r.ListTranslation.Add(new StringTranslation2 { Language = lang, Value = Trim ? value?.Trim() : value ?? string.Empty });
            }

            return r;
        }

        /// <summary>
        /// Returns null when the current-locale value is empty, so no translations are built in
        /// that case; otherwise each locale value is converted to BBCode when it holds a flow
        /// document.
        /// </summary>
        public LocalizedFormattedText GetLocalizedFormattedText(ELElement element, IFactory factory)
        {
            string defaultValue = GetProperty(element, factory, null);
            if (string.IsNullOrEmpty(defaultValue))
                return null;
            LocalizedFormattedText r = new LocalizedFormattedText()
            {
                Format = FORMAT,
                Text = new LocalizedString() { Value = Trim ? defaultValue.Trim() : defaultValue }
            };
            // Only the translations are converted; the default Text value keeps its raw form.
            foreach (MM2Locale loc in factory.GetLocales())
            {
                string lang = loc.Name.Substring(0, 2);
                string value = GetProperty(element, factory, lang);
                if (FlowDocUtils.IsFlowDocument(value))
                {
                    // If parsing or export fails, the exception is swallowed and the raw locale
                    // value is stored unchanged.
                    try
                    {
                        var doc = FlowDocUtils.ParseXML(value);
                        try
                        {
                            value = new SOLNONEX.Innovator.Util.Document.BBCodeExport.BBCodeExporter(doc).GetBBCode();
                            // Empty justify blocks left by the export are removed and trailing
                            // whitespace is cut, so a paragraph with no content adds no markup.
                            value = value.Replace("[justify][/justify]", "");
                            value = value.TrimEnd();
                        }
                        catch (Exception)
                        {
                            // ignore
                        }
                    }
                    catch (Exception)
                    {
                        // ignore
                    }
                }

                r.Text.ListTranslation.Add(new StringTranslation() { Language = lang, Value = Trim ? value?.Trim() : value });
            }

            return r;
        }
    }

    /// <summary>
    /// Describes one step of navigation through a view of the model. Stop and Next nest further
    /// relationships, so a configuration forms a chain of views.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class ConfigRelationship
    {
        [System.Runtime.Serialization.DataMember(Name = "view", IsRequired = false)]
        public string View { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "kind", IsRequired = false)]
        public string Kind { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "filterType", IsRequired = false, EmitDefaultValue = false)]
        public ConfigType FilterType { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "stop", IsRequired = false, EmitDefaultValue = false)]
        public ConfigRelationship Stop { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "next", IsRequired = false, EmitDefaultValue = false)]
        public ConfigRelationship Next { get; set; }

        /// <summary>
        /// Follows the view from the element, keeps results that pass the filter and stop check,
        /// then either returns them or continues from each of them through Next.
        /// </summary>
        public List<ELElement> GetView(ELElement element, IFactory factory)
        {
            var listElement = new List<ELElement>();
            // View and Kind are given as names and are turned into the API view constant and
            // assignment kind here, the same way as in Load.
            var view = Converter.Instance.GetView(View);
            var kind = Converter.Instance.GetContAsgnKind(Kind);
            // Only results that are ELUUIDAble are kept; other returned objects are silently
            // dropped.
            var listFollow = factory.GetView(element, view, kind).OfType<ELUUIDAble>();
            var listAct = new List<ELElement>();
            foreach (var follow in listFollow)
            {
                // The filter excludes on true: an element for which Filter returns true is
                // skipped.
                if (FilterType != null && FilterType.Filter(follow, factory))
                    continue;
                // Stop works as an existence test: an element is kept only if the Stop chain
                // reaches at least one element from it. Its results themselves are discarded.
                if (Stop == null || Stop.GetView(follow, factory).Any())
                    listAct.Add(follow);
            }

            if (Next != null)
            {
                // Results from each kept element are appended in order and are not de-duplicated,
                // so an element reached from two starts appears twice.
                foreach (var followAct in listAct)
                {
                    var follow = Next.GetView(followAct, factory);
                    if (follow != null)
                        listElement.AddRange(follow);
                }
            }
            else
            {
                listElement.AddRange(listAct);
            }

            return listElement;
        }

        /// <summary>
        /// Preloads the view and kind of this step, then those of Stop and Next, all for the same
        /// start elements passed in. Elements reached by the first view are not preloaded for the
        /// nested steps here.
        /// </summary>
        public void Load(List<ELElement> listElement, ElementFactory factory)
        {
            var view = Converter.Instance.GetView(View);
            var kind = Converter.Instance.GetContAsgnKind(Kind);
            factory.LoadView(listElement, new List<Tuple<API.icw2elem.K_VW2, int>>() { new Tuple<API.icw2elem.K_VW2, int>(view, kind) });
            Stop?.Load(listElement, factory);
            Next?.Load(listElement, factory);
        }
    }

    /// <summary>
    /// Groups the risk and control settings and maps Innovator values to Bpanda values through
    /// lookup lists; members missing from the data are null.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class ConfigRiskManagement
    {
        [System.Runtime.Serialization.DataMember(Name = "reference", IsRequired = false)]
        public ConfigFilterElement Reference { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "referenceEvent", IsRequired = false)]
        public ConfigFilterRelationship ReferenceEvents { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "risk", IsRequired = false)]
        public ConfigFilterElement Risk { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "chance", IsRequired = false)]
        public ConfigFilterElement Chance { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "eventName", IsRequired = false)]
        public ConfigProperty EventName { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "eventDescription", IsRequired = false)]
        public ConfigProperty EventDescription { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "eventImpact", IsRequired = false)]
        public ConfigProperty EventImpact { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "eventCategory", IsRequired = false)]
        public ConfigProperty EventCategory { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "eventCategories", IsRequired = false)]
        public List<ConfigValueString> ListEventCategory { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "eventRatedAt", IsRequired = false)]
        public ConfigProperty EventRatedAt { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "eventRateNext", IsRequired = false)]
        public ConfigProperty EventRateNext { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "eventIncidentRate", IsRequired = false)]
        public ConfigProperty EventIncidentRate { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "eventIncidentRates", IsRequired = false)]
        public List<ConfigValueInt> ListEventIncidentRate { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "eventFactor", IsRequired = false)]
        public ConfigProperty EventFactor { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "eventFactors", IsRequired = false)]
        public List<ConfigValueInt> ListEventFactor { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "eventIdentifier", IsRequired = false)]
        public ConfigFilterRelationship EventIdentifier { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "eventResponsible", IsRequired = false)]
        public ConfigFilterRelationship EventResponsible { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "user", IsRequired = false)]
        public ConfigFilterElement User { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "orgUnit", IsRequired = false)]
        public ConfigFilterElement OrgUnit { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "role", IsRequired = false)]
        public ConfigFilterElement Role { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "group", IsRequired = false)]
        public ConfigFilterElement Group { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "eventControl", IsRequired = false)]
        public ConfigFilterRelationship EventControl { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "control", IsRequired = false)]
        public ConfigFilterElement Control { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "controlName", IsRequired = false)]
        public ConfigProperty ControlName { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "controlDescription", IsRequired = false)]
        public ConfigProperty ControlDescription { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "controlFiling", IsRequired = false)]
        public ConfigProperty ControlFiling { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "controlFrequency", IsRequired = false)]
        public ConfigProperty ControlFrequency { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "controlFrequencies", IsRequired = false)]
        public List<ConfigValueString> ListControlFrequency { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "controlEvalFrequency", IsRequired = false)]
        public ConfigProperty ControlEvalFrequency { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "controlEvalFrequencies", IsRequired = false)]
        public List<ConfigValueString> ListControlEvalFrequency { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "controlMode", IsRequired = false)]
        public ConfigProperty ControlMode { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "controlModes", IsRequired = false)]
        public List<ConfigValueString> ListControlMode { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "controlMechanism", IsRequired = false)]
        public ConfigProperty ControlMechanism { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "controlMechanisms", IsRequired = false)]
        public List<ConfigValueString> ListControlMechanism { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "controlResponsible", IsRequired = false)]
        public ConfigFilterRelationship ControlResponsible { get; set; }

        /// <summary>
        /// Maps in three steps: an exact, case-sensitive Innovator match; then the first catch-all
        /// entry; then the input unchanged. With entries {"daily"→"DAILY", any→"OTHER"}, "daily"
        /// gives "DAILY" and "weekly" gives "OTHER".
        /// </summary>
        public string GetValueFrequency(string innovator)
        {
            // Without a configured list, every value passes through unchanged.
            if (ListControlFrequency == null)
                return innovator;
            var configValueString = ListControlFrequency.FirstOrDefault(x => string.Equals(x.Innovator, innovator));
            if (configValueString != null)
                return configValueString.Bpanda;
            configValueString = ListControlFrequency.FirstOrDefault(x => x.IsAnyValue);
            if (configValueString == null)
                return innovator;
            return configValueString.Bpanda;
        }

        /// <summary>
        /// Same lookup as GetValueFrequency, applied to the evaluation frequency list; a null list
        /// or no match and no catch-all returns the input.
        /// </summary>
        public string GetValueEvalFrequency(string innovator)
        {
            if (ListControlEvalFrequency == null)
                return innovator;
            var configValueString = ListControlEvalFrequency.FirstOrDefault(x => string.Equals(x.Innovator, innovator));
            if (configValueString != null)
                return configValueString.Bpanda;
            configValueString = ListControlEvalFrequency.FirstOrDefault(x => x.IsAnyValue);
            if (configValueString == null)
                return innovator;
            return configValueString.Bpanda;
        }

        /// <summary>
        /// Same exact-then-catch-all lookup for control mechanisms, passing the input through when
        /// nothing applies.
        /// </summary>
        public string GetValueMechanism(string innovator)
        {
            if (ListControlMechanism == null)
                return innovator;
            var configValueString = ListControlMechanism.FirstOrDefault(x => string.Equals(x.Innovator, innovator));
            if (configValueString != null)
                return configValueString.Bpanda;
            configValueString = ListControlMechanism.FirstOrDefault(x => x.IsAnyValue);
            if (configValueString == null)
                return innovator;
            return configValueString.Bpanda;
        }

        /// <summary>
        /// Same lookup for event categories; list order matters, since the first exact match and
        /// the first catch-all entry win.
        /// </summary>
        public string GetValueCategory(string innovator)
        {
            if (ListEventCategory == null)
                return innovator;

            var configValueString = ListEventCategory.FirstOrDefault(x => string.Equals(x.Innovator, innovator));
            if (configValueString != null)
                return configValueString.Bpanda;
            configValueString = ListEventCategory.FirstOrDefault(x => x.IsAnyValue);
            if (configValueString == null)
                return innovator;
            return configValueString.Bpanda;
        }

        /// <summary>
        /// Same exact-then-catch-all lookup for control modes, falling back to the input value.
        /// </summary>
        public string GetValueMode(string innovator)
        {
            if (ListControlMode == null)
                return innovator;
            var configValueString = ListControlMode.FirstOrDefault(x => string.Equals(x.Innovator, innovator));
            if (configValueString != null)
                return configValueString.Bpanda;
            configValueString = ListControlMode.FirstOrDefault(x => x.IsAnyValue);
            if (configValueString == null)
                return innovator;
            return configValueString.Bpanda;
        }

        /// <summary>
        /// Integer variant of the lookup: a null list, or no exact match and no catch-all entry,
        /// gives 0 instead of the input.
        /// </summary>
        public int GetValueFactor(string innovator)
        {
            if (ListEventFactor == null)
                return 0;
            var configValueString = ListEventFactor.FirstOrDefault(x => string.Equals(x.Innovator, innovator));
            if (configValueString != null)
                return configValueString.Bpanda;
            configValueString = ListEventFactor.FirstOrDefault(x => x.IsAnyValue);
            return configValueString?.Bpanda ?? 0;
        }

        /// <summary>
        /// Same integer lookup for incident rates; an unmapped value with no catch-all entry gives
        /// 0.
        /// </summary>
        public int GetValueIncidentRate(string innovator)
        {
            if (ListEventIncidentRate == null)
                return 0;
            var configValueString = ListEventIncidentRate.FirstOrDefault(x => string.Equals(x.Innovator, innovator));
            if (configValueString != null)
                return configValueString.Bpanda;
            configValueString = ListEventIncidentRate.FirstOrDefault(x => x.IsAnyValue);
            return configValueString?.Bpanda ?? 0;
        }
    }
}
