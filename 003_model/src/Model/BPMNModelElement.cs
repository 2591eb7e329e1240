/*
 * Holds one element read from a BPMN XML document and turns it into a model element through the
 * import factory. Callers fill it through the constructor and the Set* methods, which collect the
 * identifier, the name, unknown properties, labels, stereotype property values, texts and
 * per-language translations, and AddChild links the elements into a tree. The tree is then walked
 * in passes. ToModel creates elements and registers each one under its BPMN identifier with the
 * factory, FlowsToModel creates flows, and PreSetProps and SetProps fill in properties and
 * translations. The property passes find the created element again through the factory by
 * identifier, so ToModel or FlowsToModel must have registered it first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Documents;
using System.Windows.Markup;
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2br;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;
using SOLNONEX.Innovator.Util;
using SOLNONEX.Innovator.Util.Document.BBCodeExport;
using SOLNONEX.Innovator.Util.Document;
using SOLNONEX.Innovator.Util.Public;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    /// <summary>
    /// Base of the tree nodes. Each node keeps the raw values it was given and later writes them to
    /// the element the factory registered under its identifier; subclasses supply creation through
    /// CreateChild and CreateFlow.
    /// </summary>
    internal abstract class BPMNModelElement
    {
        /// <summary>
        /// Properties that SetProperty doesn't map onto Name or NameKind, kept as name, namespace,
        /// prefix and value. LookupAttribute returns the first one with a given name, and
        /// GetProperty searches them by value.
        /// </summary>
        protected List<XmlProperty> LProperties;
        /// <summary>
        /// Label values keyed by the id with its first six characters removed; ToModel writes them
        /// in one batch.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> _lLabel;
        /// <summary>
        /// Stereotype property values keyed by the id with its first eleven characters removed;
        /// ToModel writes them in one batch.
        /// </summary>
        private readonly List<KeyValuePair<string, string>> _lStereotypeProperty;
        /// <summary>
        /// Texts keyed by name. An entry holds either what SetText received (flow document XML) or
        /// raw BBCode from SetBpandaText, and the two methods merge into the same entry when their
        /// keys meet. ToModel hands the list to the factory's SetText.
        /// </summary>
        protected readonly List<KeyValuePair<string, string>> LText;

        #region Translations
        /// <summary>
        /// Translations per language code, each a list of name/value pairs, filled by
        /// SetTranslation and consumed by SetElemProperties. Keys here may start with "@".
        /// </summary>
        private readonly Dictionary<string, List<KeyValuePair<string, string>>>
            _dictTranslationAttribute;

        /// <summary>
        /// Element-level translations. SetElemProperties remaps the keys "documentation",
        /// "conditionExpression" and "text" before matching them.
        /// </summary>
        private readonly Dictionary<string, List<KeyValuePair<string, string>>>
            _dictTranslationElement;

        /// <summary>
        /// Property translations, matched in SetElemProperties through GetProperty or by stereotype
        /// property name.
        /// </summary>
        private readonly Dictionary<string, List<KeyValuePair<string, string>>>
            _dictTranslationProperty;

        /// <summary>
        /// Text translations, written as flow and plain text. MergeTranslations doesn't copy this
        /// dictionary.
        /// </summary>
        private readonly Dictionary<string, List<KeyValuePair<string, string>>>
            _dictTranslationText;
        #endregion

        /// <summary>
        /// Taken from the first "value" property passed to SetProfile.
        /// </summary>
        protected string Profilename;
        /// <summary>
        /// Stereotypename and Typename come from the first "value" property passed to SetStereotype
        /// and SetType.
        /// </summary>
        protected string Stereotypename { get; set; }
        protected string Typename { get; set; }
        /// <summary>
        /// Element resolved in SetReference; it keeps its previous value when the lookup finds
        /// nothing.
        /// </summary>
        protected ELUUIDAble Reference;
        /// <summary>
        /// Starts as "", so checks use IsNullOrEmpty. Only a non-empty id registers the created
        /// element with the factory and sets its business identifier.
        /// </summary>
        private string _id;
        public string Identifier { get { return _id; } set { _id = value; } }
        internal string Name { get; set; }
        /// <summary>
        /// Defaults to specified; SetProperty can overwrite it, and SetName compares it with the
        /// target element's own name kind.
        /// </summary>
        internal K_NAME NameKind { get; set; } = K_NAME.i_NAME_SPECIFIED;
        /// <summary>
        /// Passed to the factory together with LText in ToModel; the SetText(string) overload fills
        /// it.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Set by SetBpandaText to the name of the overridden text when that text is flagged as
        /// documentation; SetElemProperties uses it to redirect "documentation" translations.
        /// </summary>
        public string DescriptionText { get; set; }

        /// <summary>
        /// Set by AddChild; the tree is only linked through AddChild.
        /// </summary>
        internal BPMNModelElement Parent;
        internal List<BPMNModelElement> LChildren;

        /// <summary>
        /// Elements that subclasses record through AddNewElement; GetNewElements collects them over
        /// the whole subtree.
        /// </summary>
        private readonly List<ELElement> _listNewElement;

        /// <summary>
        /// Order key for non-diagram children in ToModel: lower values are created first. Diagram
        /// children come after all of them, whatever their level.
        /// </summary>
        public virtual int SortLevel { get { return 10; } }

        /// <summary>
        /// Only the "id" and "name" attributes in the BPMN or BPMNDI namespace are read here; every
        /// other attribute is ignored. A later SetProperty call may still replace Name.
        /// </summary>
        internal BPMNModelElement(IEnumerable<XmlProperty> lProperties)
        {
            LChildren = new List<BPMNModelElement>();
            LProperties = new List<XmlProperty>();
            _lLabel = new List<KeyValuePair<string, string>>();
            _lStereotypeProperty = new List<KeyValuePair<string, string>>();
            LText = new List<KeyValuePair<string, string>>();
            _dictTranslationAttribute =
                new Dictionary<string, List<KeyValuePair<string, string>>>();
            _dictTranslationElement =
                new Dictionary<string, List<KeyValuePair<string, string>>>();
            _dictTranslationProperty =
                new Dictionary<string, List<KeyValuePair<string, string>>>();
            _dictTranslationText =
                new Dictionary<string, List<KeyValuePair<string, string>>>();
            _id = "";
            _listNewElement = new List<ELElement>();

            foreach (var property in lProperties)
            {
                if (property.NamespaceUri.Equals(Namespace.BPMN.URI) ||
                    property.NamespaceUri.Equals(Namespace.BPMNDI.URI))
                {
                    if (property.Name.Equals("id"))
                    {
                        _id = property.Value;
                    }

                    if (property.Name.Equals("name"))
                    {
                        Name = property.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Takes the first property named "value" as the profile name. If there is none, the field
        /// keeps its previous value.
        /// </summary>
        internal void SetProfile(IEnumerable<XmlProperty> lProperties)
        {
            foreach (var property in lProperties)
            {
                if (property.Name.Equals("value"))
                {
                    Profilename = property.Value;
                    break;
                }
            }
        }

        /// <summary>
        /// Same rule as SetProfile: the first "value" property wins, and with none the stereotype
        /// name is unchanged.
        /// </summary>
        internal void SetStereotype(IEnumerable<XmlProperty> lProperties)
        {
            foreach (var property in lProperties)
            {
                if (property.Name.Equals("value"))
                {
                    Stereotypename = property.Value;
                    break;
                }
            }
        }

        /// <summary>
        /// Same rule as SetProfile, filling Typename.
        /// </summary>
        internal void SetType(IEnumerable<XmlProperty> lProperties)
        {
            foreach (var property in lProperties)
            {
                if (property.Name.Equals("value"))
                {
                    Typename = property.Value;
                    break;
                }
            }
        }

        /// <summary>
        /// Reads name, value and id from one property entry. Entries without a name are dropped.
        /// Two ids are mapped onto Name and NameKind, and everything else is stored in LProperties
        /// under a key chosen below.
        /// </summary>
        internal virtual void SetProperty(IEnumerable<XmlProperty> lProperties)
        {
            // simple property's type can be represented as 
            // <simpleValue>
            //  <property name="id" value="..."/>
            //  <property name="name" value="..."/>
            //  <property name="value" value="..."/>
            // </simpleValue>
            // or as
            // <typedValue xsi:type="...">
            //  <property name="name" value="..."/>
            //  <property name="value" value="..."/>
            //  <property name="id" value="property_..."
            // </typedValue>

            var name = "";
            var value = "";
            var prefix = "";
            var nsUri = "";
            var id = "";

            foreach (var property in lProperties)
            {
                if (property.Name.Equals("name"))
                {
                    name = property.Value;
                    prefix = property.NamespacePrefix;
                    nsUri = property.NamespaceUri;
                }
                if (property.Name.Equals("value"))
                {
                    value = property.Value;
                }
                if (property.Name.Equals("id"))
                {
                    id = property.Value;
                }
            }

            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            // The two known ids are consumed here and never stored. For NameKind, a value that
            // doesn't parse makes TryParse yield the enum's default, and that default is then
            // assigned.
            switch (id)
            {
                case "property_ELNamedElement_Name":
                    Name = value;
                    return;
                case "property_ELNamedElement_NameKind":
                    if (value != null)
                    {
                        Enum.TryParse(value, out K_NAME kName);
                        NameKind = kName;
                        return;
                    }
                    return;
            }

            // only save unknown properties
            if (name.Equals("name"))
            {
                // A property literally named "name": without a namespace it is kept as is, under
                // one of the INO namespaces its value becomes the element's Name, and under any
                // other namespace it is kept.
                if (string.IsNullOrEmpty(nsUri))
                {
                    // <property name="name" value="..."/>
                    LProperties.Add(new XmlProperty(name, nsUri, prefix, value));
                    return;
                }
                else if (nsUri.Equals(Namespace.INO.URI) ||
                    nsUri.Equals(Namespace.INO142.URI) ||
                    nsUri.Equals(Namespace.INO131.URI) ||
                    nsUri.Equals(Namespace.INO115.URI))
                {
                    // <typedValue xsi:type="ins:...">
                    //  <property name="name" value="ins:..."/>
                    //  <property name="value" value="..."/>
                    // </typedValue>
                    Name = value;
                    return;
                }

                LProperties.Add(new XmlProperty(name, nsUri, prefix, value));
                return;
            }

            // Otherwise a present id becomes the stored key. "property_" is nine characters, so
            // "property_Priority" is stored as "Priority", while an id without that prefix is kept
            // whole.
            if (!string.IsNullOrEmpty(id))
            {
                if (id.StartsWith("property_"))
                {
                    // remove "property_..." from id
                    id = id.Substring(9);
                }
                LProperties.Add(new XmlProperty(id, nsUri, prefix, value));
                return;
            }

            // With no id, the property's name itself is the key.
            LProperties.Add(new XmlProperty(name, nsUri, prefix, value));
        }

        /// <summary>
        /// The last "id" and "value" properties win. An id of six characters or fewer is ignored
        /// and no label is recorded, and "label_x" yields the key "x". Repeated keys are appended,
        /// not replaced.
        /// </summary>
        internal void SetLabel(IEnumerable<XmlProperty> lProperties)
        {
            var guid = "";
            var value = "";

            foreach (var property in lProperties)
            {
                if (property.Name.Equals("id") && property.Value.Length > 6)
                {
                    // remove "label_..." from id, can subsequently recreate
                    guid = property.Value.Substring(6);
                }

                if (property.Name.Equals("value"))
                {
                    value = property.Value;
                }
            }

            if (!string.IsNullOrEmpty(guid))
            {
                _lLabel.Add(new KeyValuePair<string, string>(guid, value));
            }
        }

        /// <summary>
        /// Same pattern as SetLabel with an eleven-character prefix: an id must be longer than
        /// eleven characters, and the remainder becomes the key passed to
        /// ModifyStereotypePropertyValuesByName.
        /// </summary>
        internal void SetStereotypeProperty(IEnumerable<XmlProperty> lProperties)
        {
            var guid = "";
            var value = "";
            foreach (var property in lProperties)
            {
                if (property.Name.Equals("id") && property.Value.Length > 11)
                {
                    // remove "property_..." from id, can subsequently recreate
                    guid = property.Value.Substring(11);
                }

                if (property.Name.Equals("value"))
                {
                    value = property.Value;
                }
            }

            if (!string.IsNullOrEmpty(guid))
            {
                _lStereotypeProperty.Add(new KeyValuePair<string, string>(guid, value));
            }
        }

        /// <summary>
        /// Records a named text, ignoring entries with an empty name. A name seen for the first
        /// time is added as is. An existing name is merged with its stored entry, which
        /// SetBpandaText may have stored as BBCode.
        /// </summary>
        internal void SetText(IEnumerable<XmlProperty> lProperties)
        {
            var name = "";
            var value = "";

            foreach (var property in lProperties)
            {
                if (property.Name.Equals("name"))
                {
                    name = property.Value;
                }

                if (property.Name.Equals("value"))
                {
                    value = property.Value;
                }
            }

            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            // Finds the entry by exact, case-sensitive key.
            var index =
                LText.FindIndex(
                    delegate(KeyValuePair<string, string> x)
                    {
                        return string.Equals(x.Key, name);
                    });

            if (index > -1)
            {
                // merge text by checking when materialize object
                // if the description content stored in bpanda isn't materialized to object,
                // take the flow string for merge
                try
                {
                    // The new value is converted to BBCode when it parses as flow document XML,
                    // used as is otherwise, and trimmed at the end for comparison. If it equals
                    // the stored value, the entry is replaced by the new flow value. If not, the
                    // stored BBCode is turned into flow XML with GetFlowText. Any exception leaves
                    // the entry unchanged.
                    var temp = value;
                    var doc = FlowDocUtils.ParseXML(value);
                    if (doc != null)
                    {
                        temp = new BBCodeExporter(doc).GetBBCode();
                    }

                    temp = temp.TrimEnd();
                    if (string.Equals(temp, LText[index].Value))
                    {
                        LText[index] = new KeyValuePair<string, string>(name, value);
                    }
                    else
                    {
                        LText[index] = new KeyValuePair<string, string>(name, GetFlowText(LText[index].Value));
                    }
                }
                catch (Exception)
                {
                    // ignore
                }
            }
            else
            {
                LText.Add(new KeyValuePair<string, string>(name, value));
            }
        }

        /// <summary>
        /// Reads the raw BBCode, the name of the text it overrides and a documentation flag.
        /// Without overridesText nothing happens. With isDocumentation exactly "true"
        /// (case-sensitive), the overridden name is also kept in DescriptionText.
        /// </summary>
        internal void SetBpandaText(IEnumerable<XmlProperty> lProperties)
        {
            var rawBbcode = "";
            var overridesText = "";
            var isDocumentation = "";

            foreach (var property in lProperties)
            {
                if (property.Name.Equals("value"))
                {
                    rawBbcode = property.Value;
                }

                if (property.Name.Equals("overridesText"))
                {
                    overridesText = property.Value;
                }

                if (property.Name.Equals("isDocumentation"))
                {
                    isDocumentation = property.Value;
                }
            }

            if (string.IsNullOrEmpty(overridesText))
            {
                return;
            }

            if (string.Equals(isDocumentation, "true"))
            {
                DescriptionText = overridesText;
            }

            var index =
                LText.FindIndex(
                    delegate(KeyValuePair<string, string> x)
                    {
                        return string.Equals(x.Key, overridesText);
                    });

            // For an entry SetText stored earlier, its flow XML is exported to BBCode and
            // compared, trimmed, with the raw BBCode. When they differ, the entry becomes the raw
            // BBCode stripped to plain text; when they are equal, the flow entry stays. Parse or
            // export errors leave it unchanged.
            if (index > -1)
            {
                // merge text by checking when materialize object
                // if the description content stored in bpanda isn't materialized to object,
                // take the bbcode for merge
                try
                {
                    var bbcodeAsRich = new BBCodeExporter(FlowDocUtils.ParseXML(LText[index].Value)).GetBBCode().TrimEnd();
                    rawBbcode = rawBbcode.TrimEnd();
                    if (!string.Equals(bbcodeAsRich, rawBbcode))
                    {
                        LText[index] = new KeyValuePair<string, string>(overridesText, GetPlainText(rawBbcode));
                    }
                }
                catch (Exception)
                {
                    // ignore
                }
            }
            else
            {
                // A new name stores the raw BBCode, which a later SetText with the same key then
                // merges with.
                LText.Add(new KeyValuePair<string, string>(overridesText, rawBbcode));
            }
        }

        /// <summary>
        /// Uses the first "id" property, drops its first character and asks the factory for the
        /// element under the rest, so "Xabc" is looked up as "abc". An empty id or an unknown
        /// element leaves Reference unchanged.
        /// </summary>
        internal virtual void SetReference(
            BPMNImportModelElementFactory bpmeFactory, IEnumerable<XmlProperty> lProperties)
        {
            string refId = null;
            foreach (var property in lProperties)
            {
                if (property.Name.Equals("id"))
                {
                    refId = property.Value;
                    break;
                }
            }
            if (!string.IsNullOrEmpty(refId))
            {
                var result = bpmeFactory.GetElement(refId.Substring(1));
                if (result != null)
                {
                    Reference = result ;
                }
            }
        }

        /// <summary>
        /// Links both ways. Adding the same child twice makes it appear twice in LChildren, and it
        /// is then processed twice by every pass.
        /// </summary>
        internal void AddChild(BPMNModelElement child)
        {
            LChildren.Add(child);
            child.Parent = this;
        }

        /// <summary>
        /// First pass: creates this element through CreateChild, then its children recursively,
        /// then writes labels, stereotype properties and texts. Returns every ADClientAble created
        /// in this subtree. A fatal BPMNImportException is logged and rethrown, which ends the
        /// walk. Any other failure is logged and leaves ohElem null, so this element's children,
        /// labels and texts are skipped.
        /// </summary>
        internal ElementSet ToModel(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            var resultSet = new ElementSet();
            ELElement ohElem = null;
            try
            {
                ohElem = CreateChild(bpmeFactory, ohContainer);
                // The business identifier joins UUID and BPMN id with a bar, so UUID "u1" and id
                // "Task_1" give "u1|Task_1". Elements without a UUID get the bare id.
                if (ohElem is BCBaseElement bcBaseElem && !string.IsNullOrEmpty(_id))
                {
                    if (ohElem is ELUUIDAble uuidAble)
                    {
                        bcBaseElem.BusinessIdentifier = $"{uuidAble.UUID}|{_id}";
                    }
                    else
                    {
                        bcBaseElem.BusinessIdentifier = _id;
                    }
                }

                // Only elements that are ADClientAble enter the result set; the element is still
                // used as a container for its children either way.
                if (ohElem is ADClientAble client)
                {
                    resultSet.Add(client);
                }
            }
            catch (BPMNImportException e)
            {
                if (e.IsFatal)
                {
                    bpmeFactory.LogFatal(null, e);
                    throw;
                }
                bpmeFactory.LogError(null, string.Format(NlsBPMNImport.BPMNCreateChildFailed, e.Message));
            }
            catch (SrvErrorException e)
            {
                bpmeFactory.LogError(null, string.Format(NlsBPMNImport.BPMNCreateChildFailed, e.Message));
            }
            catch (TargetInvocationException outer)
            {
                // Reflection wraps the real exception, so the inner message is logged when there
                // is one.
                var e = outer.InnerException ?? outer;
                bpmeFactory.LogError(null, string.Format(NlsBPMNImport.BPMNCreateChildFailed, e.Message));
            }
            catch (Exception e)
            {
                bpmeFactory.LogError(null, string.Format(NlsBPMNImport.BPMNCreateChildFailed, e.Message));
            }

            // create element for children
            if (ohElem != null && !string.IsNullOrEmpty(_id))
            {
                // Registration happens before the children are created, so children and later
                // passes can look this element up by its BPMN id through the factory.
                bpmeFactory.AddRef(_id, ohElem);
            }

            if (ohElem != null && LChildren != null)
            {
                // need to create BPDia last (needs a reference to the element)
                var dias = LChildren.Where(x => x.GetType().Name.StartsWith("DI")).ToList();
                // Children whose class name starts with "DI" are split off. The rest are ordered
                // by SortLevel, where OrderBy keeps input order for equal levels, and the DI
                // children are ordered by class name descending and appended last. Example: levels
                // 20 and 10 plus one DI child give 10, 20, then the DI child.
                var rest = LChildren.Except(dias);
                var sortedDias = dias.OrderByDescending(x => x.GetType().Name);
                var sortedRest = rest.OrderBy(x => x.SortLevel);
                var elemIt = new List<BPMNModelElement>();
                elemIt.AddRange(sortedRest);
                elemIt.AddRange(sortedDias);
                foreach (var child in elemIt)
                {
                    // Each child gets this element as its container; if the element isn't an
                    // ELContainerAble, the child receives null.
                    foreach (var elem in child.ToModel(bpmeFactory, ohElem as ELContainerAble))
                    {
                        resultSet.Add(elem);
                    }
                }
            }

            // Labels and Properties
            if (ohElem is MMLabelAble labelAble)
            {
                // All labels go in one call. On a server error, each label is retried alone, so
                // one bad label doesn't block the others, and each failure that remains is logged
                // as a warning naming the label key and the element.
                var listGuids = new List<string>();
                var listValues = new List<string>();
                var listIsBBCodeBased = new List<bool>();
                foreach (var label in _lLabel)
                {
                    listGuids.Add(label.Key);
                    listValues.Add(label.Value);
                    listIsBBCodeBased.Add(false);
                }
                if (listGuids.Count > 0)
                {
                    try
                    {
                        labelAble.ModifyLabelValuesByName(listGuids, listValues, listIsBBCodeBased, noEvent: false);
                    }
                    catch (SrvErrorException e)
                    {
                        // The element description for the warnings is built once, before the
                        // retries.
                        var elemMessage = GetMessage(labelAble);
                        foreach (var label in _lLabel)
                        {
                            listGuids.Clear();
                            listValues.Clear();
                            listIsBBCodeBased.Clear();
                            listGuids.Add(label.Key);
                            listValues.Add(label.Value);
                            listIsBBCodeBased.Add(false);
                            try
                            {
                                labelAble.ModifyLabelValuesByName(listGuids, listValues, listIsBBCodeBased, noEvent: false);
                            }
                            catch (SrvErrorException e2)
                            {
                                bpmeFactory.LogWarning(labelAble as ADClientAble, string.Format(NlsBPMNImport.BPMNSetLabelFailed, label.Key, elemMessage, e2.Message));
                            }
                        }
                    }
                }
            }

            if (ohElem is MMStereotypeAble stereotypeAble)
            {
                // Same batch-then-retry pattern as the labels, for stereotype property values;
                // failures are logged per property key.
                var guids = new List<string>();
                var propValues = new List<string>();
                var isBBCodeBased = new List<bool>();
                foreach (var stereotypeProp in _lStereotypeProperty)
                {
                    guids.Add(stereotypeProp.Key);
                    propValues.Add(stereotypeProp.Value);
                    isBBCodeBased.Add(false);
                }
                if (guids.Count > 0)
                {
                    try
                    {
                        stereotypeAble.ModifyStereotypePropertyValuesByName(guids, propValues, isBBCodeBased, noEvent: false);
                    }
                    catch (SrvErrorException e)
                    {
                        var elemMessage = GetMessage(stereotypeAble);
                        foreach (var stereotypeProp in _lStereotypeProperty)
                        {
                            guids.Clear();
                            propValues.Clear();
                            isBBCodeBased.Clear();
                            guids.Add(stereotypeProp.Key);
                            propValues.Add(stereotypeProp.Value);
                            isBBCodeBased.Add(false);
                            try
                            {
                                stereotypeAble.ModifyStereotypePropertyValuesByName(guids, propValues, isBBCodeBased, noEvent: false);
                            }
                            catch (SrvErrorException e2)
                            {
                                bpmeFactory.LogWarning(stereotypeAble as ADClientAble, string.Format(NlsBPMNImport.BPMNSetStereoFailed, stereotypeProp.Key, elemMessage, e2.Message));
                            }

                        }
                    }
                }

            }

            // Texts
            if (ohElem is MMTextAble)
            {
                // The factory writes the collected texts and Description onto the element.
                bpmeFactory.SetText(ohElem, LText, Description);
            }

            return resultSet;
        }

        /// <summary>
        /// Formats the element description used in warnings: meta name, then the Name of a named
        /// element or else its display name, then the qualified namespace, the display name of the
        /// stereotype's owner and the stereotype name. The last two stay empty for elements without
        /// stereotypes.
        /// </summary>
        private static string GetMessage(ELElement elElement)
        {
            var elemName = elElement.MetaName;
            var displayName = elElement.DisplayName;
            if (elElement is ELNamedElement namedElem)
            {
                displayName = namedElem.Name;
            }

            var stereotypeName = "";
            var extName = "";
            if (elElement is MMStereotypeAble stereoAble)
            {
                stereotypeName = stereoAble.StereotypeName;
                extName = stereoAble.Stereotype.Owner.DisplayName;
            }
            var owner = elElement.QualifiedNamespaceName;
            return string.Format(NlsBPMNImport.BPMNErrElement, elemName, displayName, owner, extName, stereotypeName);
        }

        /// <summary>
        /// Flow pass, recursive like ToModel but through CreateFlow. Every failure is logged
        /// against the container and the walk continues. Children are visited even when no element
        /// was created, and in that case they receive a null container.
        /// </summary>
        internal void FlowsToModel(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // create flows
            ELElement ohElem = null;
            try
            {
                ohElem = CreateFlow(bpmeFactory, ohContainer);
                if (ohElem is BCBaseElement bcBaseElem && !string.IsNullOrEmpty(_id))
                {
                    if (ohElem is ELUUIDAble uuidAble)
                    {
                        bcBaseElem.BusinessIdentifier = $"{uuidAble.UUID}|{_id}";
                    }
                    else
                    {
                        bcBaseElem.BusinessIdentifier = _id;
                    }

                }
            }
            catch (Exception e)
            {
                bpmeFactory.LogError(ohContainer as ADClientAble, string.Format(NlsBPMNImport.BPMNCreateFlowFailed, e.Message));
            }
            // Registered so the property passes can find the flow by its id.
            if (ohElem != null && !string.IsNullOrEmpty(_id))
            {
                bpmeFactory.AddRef(_id, ohElem);
            }

            if (LChildren == null)
            {
                return;
            }
            foreach (var child in LChildren)
            {
                child.FlowsToModel(bpmeFactory, ohElem as ELContainerAble);
            }
        }

        /// <summary>
        /// Calls PreSetElemProperties on this element, then recurses depth-first in child order. A
        /// failure is logged as an error and doesn't stop the element's children or siblings.
        /// </summary>
        internal void PreSetProps(BPMNImportModelElementFactory bpmeFactory)
        {
            try
            {
                PreSetElemProperties(bpmeFactory);
            }
            catch (Exception e)
            {
                bpmeFactory.LogError(null, string.Format(NlsBPMNImport.BPMNSetPropsFailed, e.Message));
            }

            // set props of children
            if (LChildren == null)
            {
                return;
            }
            foreach (var child in LChildren)
            {
                child.PreSetProps(bpmeFactory);
            }
        }

        /// <summary>
        /// Same walk for SetElemProperties, with failures logged as warnings. The factory then gets
        /// the element registered under the id for its extension step, even when setting properties
        /// failed.
        /// </summary>
        internal void SetProps(BPMNImportModelElementFactory bpmeFactory)
        {
            try
            {
                SetElemProperties(bpmeFactory);
            }
            catch (Exception e)
            {
                bpmeFactory.LogWarning(null, string.Format(NlsBPMNImport.BPMNSetPropsFailed, e.Message));
            }
            bpmeFactory.SetExtension(this, GetElement(bpmeFactory));

            // set props of children
            if (LChildren == null)
            {
                return;
            }
            foreach (var child in LChildren)
            {
                child.SetProps(bpmeFactory);
            }
        }

        internal virtual void UpdateLayout(BPMNImportModelElementFactory bpmeFactory)
        {
            // no additional step needed (bpmn layout is within element)
        }

        /// <summary>
        /// Returns an empty set unless a subclass overrides it.
        /// </summary>
        internal virtual ElementSet PostLayout(BPMNImportModelElementFactory bpmeFactory)
        {
            return new ElementSet();
        }

        #region Unsorted Legacy

        /// <summary>
        /// Matches the name case-sensitively and returns the first stored value. defaultValue is
        /// returned both when nothing matches and when the first match has a null value.
        /// </summary>
        internal string LookupAttribute(string name, string defaultValue = null)
        {
            return LProperties
                .Where(property => property.Name.Equals(name))
                .Select(property => property.Value)
                .FirstOrDefault() ?? defaultValue;
        }

        /// <summary>
        /// Returns false and leaves boolVal untouched for a missing or empty value. Otherwise it
        /// uses bool.Parse, which accepts "true" or "false" in any case and throws FormatException
        /// for anything else.
        /// </summary>
        protected bool LookupBooleanAttribute(string attribute, ref bool boolVal)
        {
            var val = LookupAttribute(attribute);
            if (string.IsNullOrEmpty(val))
            {
                return false;
            }

            boolVal = bool.Parse(val);
            return true;
        }

        /// <summary>
        /// Same pattern with int.Parse, which throws for values such as "12.5" or numbers outside
        /// the int range.
        /// </summary>
        protected bool LookupIntegerAttribute(string attribute, ref int intVal)
        {
            var val = LookupAttribute(attribute);
            if (string.IsNullOrEmpty(val))
            {
                return false;
            }

            intVal = int.Parse(val);
            return true;
        }

        /// <summary>
        /// Copies the optional activity attributes that are present onto the activity; missing ones
        /// leave it unchanged. Only a server error on StartQuantity is caught and logged; other
        /// failures propagate to the caller.
        /// </summary>
        protected void SetBpActivityProperties(
            BPActivityNode ohActivity, BPMNImportModelElementFactory bpmeFactory)
        {
            var isForCompensation = false;
            if (LookupBooleanAttribute("isForCompensation", ref isForCompensation))
            {
                ohActivity.IsForCompensation = isForCompensation;
            }

            var completionQuantity = LookupAttribute("completionQuantity");
            if (!string.IsNullOrEmpty(completionQuantity))
            {
                ohActivity.CompletionQuantity = completionQuantity;
            }

            var startQuantity = LookupAttribute("startQuantity");
            if (!string.IsNullOrEmpty(startQuantity))
            {
                try
                {
                    ohActivity.StartQuantity = startQuantity;
                }
                catch (SrvErrorException e)
                {
                    bpmeFactory.LogWarning(ohActivity, e.Message);
                }
            }

            // val is reused across lookups. Each setter runs only when its lookup succeeded and
            // assigned val, so a value left from an earlier lookup is never written.
            var val = 0;
            if (LookupIntegerAttribute("BPActivityNode_ExecutionTime", ref val))
            {
                ohActivity.ExecutionTime = val;
            }

            if (LookupIntegerAttribute("BPActivityNode_FrequencyPerYear", ref val))
            {
                ohActivity.FrequencyPerYear = val;
            }

            if (LookupIntegerAttribute("BPActivityNode_CostsPerExecution", ref val))
            {
                ohActivity.CostsPerExecution = val;
            }

            if (LookupIntegerAttribute("BPActivityNode_MeanLoopNumber", ref val))
            {
                ohActivity.MeanLoopNumber = val;
            }
        }

        #endregion

        /// <summary>
        /// Returning null means FlowsToModel registers nothing for this element but still visits
        /// its children.
        /// </summary>
        internal virtual ELElement CreateFlow(
            BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // overwrite this method to add a flow to the new plato model
            return null;
        }

        /// <summary>
        /// Returning null makes ToModel skip this element's children, labels and texts.
        /// </summary>
        internal virtual ELElement CreateChild(
            BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // overwrite this method to add a child to the new plato model
            return null;
        }

        /// <summary>
        /// Stores the text as Description, which ToModel passes to the factory together with LText.
        /// </summary>
        internal virtual void SetText(string txt)
        {
            Description = txt;
        }

        /// <summary>
        /// Sets default properties of an element like name and description,
        /// needs to be overwritten by Subclasses for specific properties.
        /// </summary>
        /// <param name="bpmeFactory"></param>
        internal virtual void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            // Collects the translation resource for each language code in the four dictionaries,
            // asking the factory once per code. Codes the factory can't resolve are skipped here
            // and in every section below.
            var dictLang = new Dictionary<string, ADTranslationAble>();

            foreach (var pair in _dictTranslationAttribute)
            {
                var lang = pair.Key;

                if (dictLang.ContainsKey(lang))
                {
                    continue;
                }

                var translationAble = bpmeFactory.GetLanguage(lang);
                if (translationAble != null)
                {
                    dictLang[lang] = translationAble;
                }
            }

            foreach (var pair in _dictTranslationProperty)
            {
                var lang = pair.Key;

                if (dictLang.ContainsKey(lang))
                {
                    continue;
                }

                var translationAble = bpmeFactory.GetLanguage(lang);
                if (translationAble != null)
                {
                    dictLang[lang] = translationAble;
                }
            }

            foreach (var pair in _dictTranslationText)
            {
                var lang = pair.Key;

                if (dictLang.ContainsKey(lang))
                {
                    continue;
                }

                var translationAble = bpmeFactory.GetLanguage(lang);
                if (translationAble != null)
                {
                    dictLang[lang] = translationAble;
                }
            }
            foreach (var pair in _dictTranslationElement)
            {
                var lang = pair.Key;

                if (dictLang.ContainsKey(lang))
                {
                    continue;
                }

                var translationAble = bpmeFactory.GetLanguage(lang);
                if (translationAble != null)
                {
                    dictLang[lang] = translationAble;
                }
            }

            // There is nothing to do without a resolvable language. The element must also have
            // been registered under the id and carry a UUID.
            if (!dictLang.Any())
            {
                return;
            }

            var element = GetElement(bpmeFactory);
            if (!(element is ELUUIDAble uuidAble))
            {
                return;
            }

            var listId = new List<ELUUIDAble> { uuidAble };

            // Reads the current translation entries of this one element in all resolved languages.
            // Its SeqProp list is what each key below is matched against.
            var translations = SOLNONEX.Innovator.API.icw2meta.ADTranslationAbleHelper.GetTranslations(element.Context, listId, dictLang.Values.ToList(), true);

            var translatableElement =
                translations.SeqElem.FirstOrDefault(x => Equals(x.OhElem, element));

            if (translatableElement == null)
            {
                return;
            }

            // Updates are gathered per language and written in one SetTranslation call each at the
            // end. Text translations and condition expression names are written directly instead.
            var allUpdates = new Dictionary<ADTranslationAble, List<ARG_UpdateTranslationProperty>>();

            // Attribute
            foreach (var translationPair in _dictTranslationAttribute)
            {
                if (!dictLang.ContainsKey(translationPair.Key))
                {
                    continue;
                }

                var lang = dictLang[translationPair.Key];
                if (!allUpdates.ContainsKey(lang))
                {
                    allUpdates[lang] = new List<ARG_UpdateTranslationProperty>();
                }

                foreach (var pair in translationPair.Value)
                {
                    var key = pair.Key;
                    // A leading "@" is dropped, so "@name" becomes "name", before the factory maps
                    // the key to an attribute kind.
                    if (key.StartsWith("@"))
                    {
                        key = key.Substring(1, key.Length - 1);
                    }

                    var text = pair.Value;

                    if (string.IsNullOrEmpty(text))
                    {
                        continue;
                    }

                    var vattr = bpmeFactory.GetAttribute(key);
                    // Name translations are skipped when the element itself has no name.
                    if (K_VATTR.i_VATTR_NAME.Equals(vattr) && string.IsNullOrEmpty(Name))
                    {
                        // ignore empty names and don not overite with an empty name
                        continue;
                    }

                    var arg =
                        translatableElement.SeqProp.FirstOrDefault(x => Equals(x.KVAttr, vattr));

                    // An attribute without a translatable entry falls back to the description
                    // entry, so its text becomes the description's translation. If that entry is
                    // missing too, the pair is skipped.
                    if (arg == null)
                    {
                        arg =
                            translatableElement.SeqProp.FirstOrDefault(x => Equals(x.KVAttr, K_VATTR.i_VATTR_DESCRIPTION));

                        if (arg == null)
                        {
                            continue;
                        }
                    }

                    allUpdates[lang].Add(
                        new ARG_UpdateTranslationProperty()
                        {
                            IsOutdated = false,
                            OhElem = arg.OhElem,
                            OhM2Attr = arg.OhM2Attr,
                            StrTranslation = text
                        });
                }
            }

            // Property
            foreach (var translationPair in _dictTranslationProperty)
            {
                if (!dictLang.ContainsKey(translationPair.Key))
                {
                    continue;
                }

                var lang = dictLang[translationPair.Key];
                if (!allUpdates.ContainsKey(lang))
                {
                    allUpdates[lang] = new List<ARG_UpdateTranslationProperty>();
                }

                foreach (var pair in translationPair.Value)
                {
                    var key = pair.Key;
                    var text = pair.Value;

                    if (string.IsNullOrEmpty(text))
                    {
                        continue;
                    }

                    // GetProperty matches the key against the values of stored properties in the
                    // BPANDA namespace and recovers the attribute kind from that property's name.
                    // Zero means no kind was found, and the key is then treated as a stereotype
                    // property name.
                    var vattr = GetProperty(Namespace.BPANDA.URI, key);

                    if (vattr == 0)
                    {
                        // stereotype property
                        var arg =
                            translatableElement.SeqProp.FirstOrDefault(x => Equals(x.StrName, key));

                        if (arg != null)
                        {
                            allUpdates[lang].Add(
                                new ARG_UpdateTranslationProperty()
                                {
                                    IsOutdated = false,
                                    OhElem = arg.OhElem,
                                    OhM2Attr = arg.OhM2Attr,
                                    StrTranslation = text
                                });
                        }
                        continue;
                    }

                    var argProp =
                        translatableElement.SeqProp.FirstOrDefault(x => Equals(x.KVAttr, vattr));

                    if (argProp == null)
                    {
                        continue;
                    }

                    // For a known kind, the translation targets the element itself, and the same
                    // text is also written as the attribute's source value when the element
                    // supports that.
                    allUpdates[lang].Add(
                        new ARG_UpdateTranslationProperty()
                        {
                            IsOutdated = false,
                            OhElem = element,
                            OhM2Attr = argProp.OhM2Attr,
                            StrTranslation = text
                        });

                    // also modify the source
                    if (element is ADM2AttrModifyAble modifyAble)
                    {
                        var modifyList = new List<ARG_VAttrStringValue>()
                        {
                            new ARG_VAttrStringValue(vattr, text, false, element as ADClientAble, true, K_LOCKSTATUS.i_LOCKSTATUS_NOCHANGE)
                        };
                        modifyAble.F2ModifyByM2Attr(modifyList);
                    }
                }
            }

            // Text
            foreach (var translationPair in _dictTranslationText)
            {
                if (!dictLang.ContainsKey(translationPair.Key))
                {
                    continue;
                }

                var lang = dictLang[translationPair.Key];
                if (!allUpdates.ContainsKey(lang))
                {
                    allUpdates[lang] = new List<ARG_UpdateTranslationProperty>();
                }

                foreach (var pair in translationPair.Value)
                {
                    var key = pair.Key;
                    var text = pair.Value;

                    if (string.IsNullOrEmpty(text))
                    {
                        continue;
                    }

                    var arg =
                        translatableElement.SeqProp.FirstOrDefault(x => Equals(x.StrName, key));

                    // "Beschreibung" and "Description" stand in for each other when only one of
                    // them exists on the element.
                    if (arg == null && key == "Beschreibung")
                    {
                        arg =
                            translatableElement.SeqProp.FirstOrDefault(
                                x => Equals(x.StrName, "Description"));
                    }
                    if (arg == null && key == "Description")
                    {
                        arg =
                            translatableElement.SeqProp.FirstOrDefault(
                                x => Equals(x.StrName, "Beschreibung"));
                    }

                    if (arg == null)
                    {
                        continue;
                    }
                    // Only text-valued stereotype attributes take a text translation. The text is
                    // set as flow XML and plain text at once, bypassing allUpdates.
                    if (!(arg.OhElem is MMTextValue stereotypeTextAttribute))
                    {
                        continue;
                    }

                    var plainText = GetPlainText(text);
                    var flowText = GetFlowText(text);

                    lang.SetTextTranslation(stereotypeTextAttribute, flowText, plainText);
                }
            }

            // Schlüssel-Mapping
            foreach (var translationPair in _dictTranslationElement)
            {
                if (!dictLang.ContainsKey(translationPair.Key))
                {
                    continue;
                }

                var lang = dictLang[translationPair.Key];
                if (!allUpdates.ContainsKey(lang))
                {
                    allUpdates[lang] = new List<ARG_UpdateTranslationProperty>();
                }

                foreach (var pair in translationPair.Value)
                {
                    var elementName = pair.Key;
                    var text = pair.Value;

                    if (string.IsNullOrEmpty(text))
                    {
                        continue;
                    }

                    // "documentation" is redirected to the text named in DescriptionText when
                    // SetBpandaText set one. "conditionExpression" and "text" are renamed to
                    // attribute kind names, which the second lookup matches through
                    // KVAttr.ToString().
                    if (string.Equals(elementName, "documentation"))
                    {
                        if (!string.IsNullOrEmpty(DescriptionText))
                        {
                            elementName = DescriptionText;
                        }
                    }
                    else if (string.Equals("conditionExpression", elementName))
                    {
                        elementName = K_VATTR.i_VATTR_CONDITION.ToString();
                    }
                    else if (string.Equals("text", elementName))
                    {
                        elementName = K_VATTR.i_VATTR_TEXT.ToString();
                    }

                    var arg =
                        translatableElement.SeqProp.FirstOrDefault(x => Equals(x.StrName, elementName))
                        ??
                        translatableElement.SeqProp.FirstOrDefault(x => Equals(x.KVAttr.ToString(), elementName));

                    if (arg == null)
                    {
                        continue;
                    }

                    // An entry with an empty value whose owner is a sequence flow is handled
                    // through the flow's conditional expression: its translations are read and its
                    // name translation is set directly.
                    if (string.IsNullOrEmpty(arg.StrValue))
                    {
                        var ohElem = arg.OhElem;
                        if (ohElem is BPSequenceFlow seqFlow)
                        {
                            var listConditionId = new List<ELUUIDAble>
                            {
                                seqFlow.ConditionalExpression
                            };

                            var translation =
                                SOLNONEX.Innovator.API.icw2meta.ADTranslationAbleHelper.GetTranslations(element.Context, listConditionId, dictLang.Values.ToList(), true).SeqElem.FirstOrDefault(
                                    x => Equals(x.OhElem, seqFlow.ConditionalExpression));
                            if (translation == null)
                            {
                                continue;
                            }

                            elementName = K_VATTR.i_VATTR_NAME.ToString();
                            var tp =
                                translation.SeqProp.FirstOrDefault(x => Equals(x.StrName, elementName))
                                ??
                                translation.SeqProp.FirstOrDefault(x => Equals(x.KVAttr.ToString(), elementName));

                            lang.SetTranslation(lang, new List<ARG_UpdateTranslationProperty>()
                            {
                                new ARG_UpdateTranslationProperty()
                                {
                                    IsOutdated = false,
                                    OhElem = tp.OhElem,
                                    OhM2Attr = tp.OhM2Attr,
                                    StrTranslation = text
                                }
                            });
                        }
                    }
                    else
                    {
                        // Other entries get plain text. They are queued only if no earlier section
                        // already queued an update for the same element and attribute, so
                        // attribute and property translations take precedence.
                        text = GetPlainText(text);

                        if (!allUpdates[lang].Any(
                            x => Equals(x.OhElem, arg.OhElem) && Equals(x.OhM2Attr, arg.OhM2Attr)))
                        {
                            allUpdates[lang].Add(
                                new ARG_UpdateTranslationProperty()
                                {
                                    IsOutdated = false,
                                    OhElem = arg.OhElem,
                                    OhM2Attr = arg.OhM2Attr,
                                    StrTranslation = text
                                }
                                );
                        }
                    }
                }
            }

            // Languages whose list ended up empty are not written.
            foreach (var update in allUpdates)
            {
                if (!update.Value.Any())
                {
                    continue;
                }

                update.Key.SetTranslation(update.Key, update.Value);
            }
        }

        internal virtual void PreSetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            // overwrite this method to pre set element properties on the new plato model,
            // make sure the elements name is unique
        }

        /// <summary>
        /// Writes the imported Name and name kind onto a model element. Line breaks become spaces
        /// and the name is trimmed, so "Check\r\n order" and "Check\norder" both become "Check
        /// order". The name is set through SetUniqueName first, then the two name kinds are
        /// reconciled, and finally a warning is logged if the element ended up with a different
        /// name.
        /// </summary>
        internal void SetName(ELNamedElement ohNamedElement, BPMNImportModelElementFactory bpmeFactory)
        {
            if (ohNamedElement == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(Name))
            {
                Name = "";
            }

            Name = Name.Replace("\r\n ", " ");
            Name = Name.Replace(" \r\n ", " ");
            Name = Name.Replace(" \n", " ");
            Name = Name.Replace("\n ", " ");
            Name = Name.Replace("\r\n", " ");
            Name = Name.Replace("\n", " ");
            Name = Name.Trim();

            var renamed = false;
            if (ohNamedElement is ELNamespaceAsgnAble nsAble)
            {
                try
                {
                    // An empty name is passed to SetUniqueName only for types outside this list;
                    // for the listed types, an empty name leaves the current name alone.
                    if (!string.IsNullOrEmpty(Name) || !(nsAble is BPDia || nsAble is BPEventDefinition || nsAble is BPProcess || nsAble is BPMessage || nsAble is BPEscalation || nsAble is BPError || nsAble is BPDataStore || nsAble is BPItemDefinition || nsAble is BPCollaboration || nsAble is BPGroupArtifact || nsAble is BPArtifact || nsAble is BRRole || nsAble is BPParticipant || nsAble is BRResource))
                    {
                        nsAble.SetUniqueName(Name);
                        renamed = true;
                    }
                }
                catch (Exception e)
                {
                    bpmeFactory?.LogWarning(ohNamedElement as ADClientAble,
                        string.Format(NlsBPMNImport.BPMNRenameFailed, ohNamedElement.MetaName,
                                        ((ELElement)ohNamedElement).DisplayName, Name, e.Message));
                }
            }

            // The switch is on the target element's name kind, not on the imported one.
            switch (ohNamedElement.NameKind)
            {
                case K_NAME.i_NAME_SPECIFIED:
                    if (K_NAME.i_NAME_UNSPECIFIED.Equals(NameKind))
                    {
                        // in case the elements have unspecified names within the model and are matched to innovator elements
                        // with names, the element name is still set to default name
                        try
                        {
                            ELNamedElementHelper.SetToDefaultName(ohNamedElement.Context, new List<ELNamedElement>() { ohNamedElement });
                        }
                        catch (Exception)
                        {
                            // do nothing
                        }
                    }

                    break;
                case K_NAME.i_NAME_UNSPECIFIED:
                    // When both kinds are unspecified, nothing more happens, including the final
                    // warning.
                    if (K_NAME.i_NAME_UNSPECIFIED.Equals(NameKind))
                    {
                        return;
                    }

                    // An imported name that differs and wasn't already applied by SetUniqueName is
                    // written directly. An empty name is skipped for processes, diagrams and
                    // groups, and only logged for the types listed next.
                    if (!Name.Equals(ohNamedElement.Name) && !renamed)
                    {
                        // set name by kind only matched elements in case the name was already set by syncing --> don't overwrite
                        if (!string.IsNullOrEmpty(Name) || !string.IsNullOrEmpty(ohNamedElement.Name))
                        {
                            if ((ohNamedElement is BPProcess || ohNamedElement is BPDia || ohNamedElement is BPGroupArtifact) && string.IsNullOrEmpty(Name))
                            {
                                // these elements don't support Name nullability
                                break;
                            }

                            if (string.IsNullOrEmpty(Name) && (ohNamedElement is BPMessage || ohNamedElement is BPCollaboration || ohNamedElement is BPEscalation || ohNamedElement is BPError || ohNamedElement is BPItemDefinition || ohNamedElement is BPDataStore || ohNamedElement is BPArtifact || ohNamedElement is BRRole || ohNamedElement is BPEventDefinition || ohNamedElement is BRResource))
                            {
                                // can't set name to null for these elements, just log it
                                bpmeFactory?.LogInfo(ohNamedElement as ADClientAble,
                                            string.Format(NlsBPMNImport.BPMNRenamedNull, ohNamedElement.MetaName, ohNamedElement.Name));
                                break;
                            }

                            try
                            {
                                // A rejected name is logged as a warning and the method carries on
                                // to the final check.
                                ohNamedElement.Name = Name;
                            }
                            catch (Exception e)
                            {
                                bpmeFactory?.LogWarning(ohNamedElement as ADClientAble,
                                    string.Format(NlsBPMNImport.BPMNRenameFailed, ohNamedElement.MetaName,
                                        ((ELElement)ohNamedElement).DisplayName, Name, e.Message));
                            }

                            break;
                        }
                    }

                    // Event definitions reach this only when no name was written above. They take
                    // the specified kind when the import says so.
                    if (ohNamedElement is BPEventDefinition)
                    {
                        try
                        {
                            if (K_NAME.i_NAME_SPECIFIED.Equals(NameKind))
                            {
                                ohNamedElement.NameKind = K_NAME.i_NAME_SPECIFIED;
                            }
                        }
                        catch (Exception e)
                        {
                            bpmeFactory?.LogWarning(ohNamedElement as ADClientAble,
                                string.Format(NlsBPMNImport.BPMNRenameFailed, ohNamedElement.MetaName,
                                    ((ELElement)ohNamedElement).DisplayName, Name, e.Message));
                        }
                    }

                    break;
            }

            // Runs only when both names are non-empty and still differ.
            if (!string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(ohNamedElement.Name) && !Name.Equals(ohNamedElement.Name))
            {
                // when trying to set the specified name to something that already exists, a different name (with increment) is set and a log is written
                bpmeFactory?.LogWarning(ohNamedElement as ADClientAble, string.Format(NlsBPMNImport.BPMNRenamedAlt, ohNamedElement.MetaName, Name, ((ELElement)ohNamedElement).DisplayName, ((ELElement)ohNamedElement).QualifiedNamespaceName));
            }
        }

        /// <summary>
        /// Gives the class name, a space and Name; for a subclass X with Name "Check" this is "X
        /// Check".
        /// </summary>
        public override string ToString()
        {
            var info = new StringBuilder();
            info.Append(GetType().Name);
            info.Append(" ");
            info.Append(Name);
            return info.ToString();
        }

        internal virtual void GraphicOverwritesLogic(BPMNImportModelElementFactory bpmeFactory)
        {
            // there is nothing to be done, just overwrite when needed
        }

        /// <summary>
        /// Returns the element registered under the BPMN id by ToModel or FlowsToModel; subclasses
        /// may resolve it differently.
        /// </summary>
        protected virtual ELElement GetElement(BPMNImportModelElementFactory bpmeFactory)
        {
            return bpmeFactory.LookupRef(_id);
        }

        /// <summary>
        /// Direct children come first, then each child's descendants in turn, so children A and B,
        /// where A has A1, give A, B, A1. The element itself isn't included.
        /// </summary>
        public List<BPMNModelElement> GetChildrenTransitive()
        {
            var result = new List<BPMNModelElement>();
            result.AddRange(LChildren);
            LChildren.ForEach(x => result.AddRange(x.GetChildrenTransitive()));
            return result;
        }

        #region Get and Merge Translations

        /// <summary>
        /// The four SetTranslation* methods differ only in the dictionary they fill.
        /// </summary>
        public void SetTranslationAttribute(
            string localizationLanguage, List<XmlProperty> lProperties)
        {
            SetTranslation(localizationLanguage, lProperties, _dictTranslationAttribute);
        }

        public void SetTranslationElement(
            string localizationLanguage, List<XmlProperty> lProperties)
        {
            SetTranslation(localizationLanguage, lProperties, _dictTranslationElement);
        }

        public void SetTranslationProperty(
            string localizationLanguage, List<XmlProperty> lProperties)
        {
            SetTranslation(localizationLanguage, lProperties, _dictTranslationProperty);
        }

        /// <summary>
        /// Add translations not available in this element from another Element with same identifier.
        /// </summary>
        /// <param name="other">BPMNModelElement to merge translations from.</param>
        public void MergeTranslations(BPMNModelElement other)
        {
            // Only languages missing here are copied, as whole lists. A language present in both
            // keeps this element's list, and text translations aren't merged. The copied list is
            // the same instance, so later additions for that language on either element show up in
            // both.
            foreach (var (lang, list) in other._dictTranslationAttribute)
            {
                if (!_dictTranslationAttribute.ContainsKey(lang))
                {
                    _dictTranslationAttribute[lang] = list;
                }
            }

            foreach (var (lang, list) in other._dictTranslationElement)
            {
                if (!_dictTranslationElement.ContainsKey(lang))
                {
                    _dictTranslationElement[lang] = list;
                }
            }

            foreach (var (lang, list) in other._dictTranslationProperty)
            {
                if (!_dictTranslationProperty.ContainsKey(lang))
                {
                    _dictTranslationProperty[lang] = list;
                }
            }
        }

        public void SetTranslationText(
            string localizationLanguage, List<XmlProperty> lProperties)
        {
            SetTranslation(localizationLanguage, lProperties, _dictTranslationText);
        }

        /// <summary>
        /// Appends one name/value pair under the language, creating the language's list first, and
        /// ignores an empty language code. The list is created even when the entry has no name, so
        /// the language still counts in SetElemProperties. Repeated names are all kept.
        /// </summary>
        private void SetTranslation(
            string localizationLanguage, List<XmlProperty> lProperties, Dictionary<string, List<KeyValuePair<string, string>>> dict)
        {
            if (string.IsNullOrEmpty(localizationLanguage))
            {
                return;
            }

            if (!dict.ContainsKey(localizationLanguage))
            {
                dict[localizationLanguage] = new List<KeyValuePair<string, string>>();
            }

            var name = "";
            var value = "";

            foreach (var prop in lProperties)
            {
                if (object.Equals(prop.Name, "name"))
                {
                    name = prop.Value;
                }

                if (object.Equals(prop.Name, "value"))
                {
                    value = prop.Value;
                }
            }

            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            dict[localizationLanguage].Add(new KeyValuePair<string, string>(name, value));
        }

        #endregion

        #region New Elements

        /// <summary>
        /// This element's recorded elements come first, then each child's subtree in order.
        /// </summary>
        public List<ELElement> GetNewElements()
        {
            var listResult = new List<ELElement>();

            listResult.AddRange(_listNewElement);
            LChildren.ForEach(x => listResult.AddRange(x.GetNewElements()));

            return listResult;
        }

        /// <summary>
        /// An element already recorded is not added again.
        /// </summary>
        protected void AddNewElement(ELElement add)
        {
            if (!_listNewElement.Contains(add))
            {
                _listNewElement.Add(add);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Searches LProperties for an entry in the given namespace whose value equals name and
        /// parses the attribute kind from that entry's name. A parsed match keeps its value,
        /// because later entries that don't match stop before TryParse. The first matching entry
        /// whose name doesn't parse ends the loop with the enum's default.
        /// </summary>
        private K_VATTR GetProperty(string nsUri, string name)
        {
            var vattr = K_VATTR.UNDEF;

            foreach (var prop in LProperties)
            {
                if (Equals(prop.NamespaceUri, nsUri) &&
                    Equals(prop.Value, name) &&
                    !Enum.TryParse(prop.Name, out vattr))
                {
                    break;
                }
            }

            return vattr;
        }

        /// <summary>
        /// Strips the listed BBCode tags and keeps their content. Tags that carry attributes are
        /// removed from the opening bracket to the next "]", and their closing tags by plain
        /// replacement. Tags not listed stay in the text.
        /// </summary>
        private static string GetPlainText(string bbcode)
        {
            var result = bbcode;

            // Replace removes "[tag]" and "[/tag]" everywhere. With alsoAttributes, it then cuts
            // each remaining "[tag..." through the next "]", skipping one character after the tag
            // name. Example: "[color=red]x[/color]" loses "[/color]", then "[color" is found at 0
            // and "]" is found in "red]x", giving "x". An opening without a closing bracket stops
            // the scan.
            void RemoveFormat(string value, bool alsoAttributes)
            {
                var start = "[" + value + "]";
                var end = "[/" + value + "]";
                result = result.Replace(start, "");
                result = result.Replace(end, "");
                if (!alsoAttributes)
                {
                    return;
                }

                var key = "[" + value;
                var index = result.IndexOf(key);
                while (index > -1)
                {
                    var part = result.Substring(index + key.Length + 1);
                    var bracketEnd = part.IndexOf("]");
                    if (bracketEnd > -1)
                    {
                        result = result.Substring(0, index) + part.Substring(bracketEnd + 1);
                    }
                    else
                    {
                        break;
                    }
                    index = result.IndexOf(key);
                }
            }

            RemoveFormat("b", false);
            RemoveFormat("i", false);
            RemoveFormat("u", false);
            RemoveFormat("s", false);
            RemoveFormat("*", false);
            RemoveFormat("table", false);
            RemoveFormat("tr", false);
            RemoveFormat("td", false);
            RemoveFormat("ol", false);
            RemoveFormat("ul", false);
            RemoveFormat("li", false);
            RemoveFormat("center", false);
            RemoveFormat("justify", false);
            RemoveFormat("right", false);
            RemoveFormat("left", false);
            RemoveFormat("email", false);
            RemoveFormat("pre", false);
            RemoveFormat("color", true);
            RemoveFormat("spoiler", true);
            RemoveFormat("size", true);
            RemoveFormat("code", true);
            RemoveFormat("list", true);
            RemoveFormat("url", true);
            RemoveFormat("img", true);
            RemoveFormat("quote", true);
            RemoveFormat("metadata", true);
            return result;
        }

        /// <summary>
        /// Converts BBCode into a flow document XAML string with one paragraph. Tags for layout,
        /// links and blocks are stripped first. Bold, italic, underline and strikethrough markers
        /// are then turned into runs, and any other text, including tags not listed, is kept
        /// literally.
        /// </summary>
        private static string GetFlowText(string bbcode)
        {
            var result = bbcode;

            void RemoveFormat(string value, bool alsoAttributes)
            {
                var start = "[" + value + "]";
                var end = "[/" + value + "]";
                result = result.Replace(start, "");
                result = result.Replace(end, "");
                if (!alsoAttributes)
                {
                    return;
                }

                var key = "[" + value;
                var index = result.IndexOf(key);
                while (index > -1)
                {
                    var part = result.Substring(index + key.Length + 1);
                    var bracketEnd = part.IndexOf("]");
                    if (bracketEnd > -1)
                    {
                        result = result.Substring(0, index) + part.Substring(bracketEnd + 1);
                    }
                    else
                    {
                        break;
                    }
                    index = result.IndexOf(key);
                }
            }

            RemoveFormat("*", false);
            RemoveFormat("center", false);
            RemoveFormat("justify", false);
            RemoveFormat("email", false);
            RemoveFormat("pre", false);
            RemoveFormat("metadata", true);
            RemoveFormat("spoiler", true);
            RemoveFormat("size", true);
            RemoveFormat("code", true);
            RemoveFormat("list", true);
            RemoveFormat("url", true);
            RemoveFormat("img", true);
            RemoveFormat("quote", true);

            // The text is split into runs, each stored with the four formatting flags in force for
            // it.
            var run = "";
            var listRun = new List<Tuple<string, bool, bool, bool, bool>>();

            var bold = false;
            var italic = false;
            var underline = false;
            var strikethrough = false;

            // Checks for "[marker]" or "[/marker]" at index. When one is found, it moves past it,
            // stores the text gathered so far, switches the flag and starts a new run. flagOut is
            // the same local the stored tuple reads, and the tuple is added before flagOut is set,
            // so the stored run keeps the formatting that held before the marker.
            bool Run(string marker, bool flagIn, out bool flagOut, ref int index)
            {
                // At least four characters must remain from index so that both Substring calls
                // stay in range.
                if (result.Length < index + 4)
                {
                    flagOut = flagIn;
                    return false;
                }

                var start = result.Substring(index, 3);
                var end = result.Substring(index, 4);

                if (string.Equals(start, "[" + marker + "]"))
                {
                    index += 3;

                    if (!string.IsNullOrEmpty(run))
                    {
                        listRun.Add(new Tuple<string, bool, bool, bool, bool>(run, bold, italic, underline, strikethrough));
                    }

                    flagOut = true;
                    if (flagIn)
                    {
                        return true;
                    }
                    
                    run = string.Empty;
                    return true;
                }
               
                if (string.Equals(end, "[/" + marker + "]"))
                {
                    index += 4;

                    if (!string.IsNullOrEmpty(run))
                    {
                        listRun.Add(new Tuple<string, bool, bool, bool, bool>(run, bold, italic, underline, strikethrough));
                    }

                    flagOut = false;
                    if (!flagIn)
                    {
                        return true;
                    }
                    
                    run = string.Empty;
                    return true;
                }
               
                flagOut = flagIn;
                return false;
            }
            
            // Each character that doesn't start a marker is appended to the current run. Example:
            // "a[b]c[/b]d" yields the runs "a" plain, "c" bold and "d" plain, written as a, a bold
            // Run around c, then d.
            var it = 0;
            while (it < result.Length)
            {
                if (!Run("b", bold, out bold, ref it) && 
                    !Run("i", italic, out italic, ref it) && 
                    !Run("u", underline, out underline, ref it) && 
                    !Run("s", strikethrough, out strikethrough, ref it))
                 {
                     run = string.Concat(run, result[it]);
                     it++;
                 }
            }
            // The last run is stored with whatever flags are still set at the end.
            if (!string.IsNullOrEmpty(run))
            {
                listRun.Add(new Tuple<string, bool, bool, bool, bool>(run, bold, italic, underline, strikethrough));
            }

            result = string.Empty;
            // Formatted runs become Run elements with FontWeight or FontStyle attributes and
            // decorations inside Run.TextDecorations; plain runs are written as bare text.
            foreach (var part in listRun)
            {
                if (part.Item2 || part.Item3 || part.Item4 || part.Item5)
                {
                    result += "<Run ";
                }
                if (part.Item2)
                {
                    result += "FontWeight=\"Bold\" ";
                }
                if (part.Item3)
                {
                    result += "FontStyle=\"Italic\" ";
                }
                if (part.Item2 || part.Item3 || part.Item4 || part.Item5)
                {
                    result += ">";
                }
                if (part.Item4 || part.Item5)
                {
                    result += "<Run.TextDecorations><TextDecoration ";
                }
                if (part.Item4)
                {
                    result += "Location=\"Underline\" ";
                }
                if (part.Item5)
                {
                    result += "Location=\"Strikethrough\" ";
                }
                if (part.Item4 || part.Item5)
                {
                    result += "/></Run.TextDecorations>";
                }

                // &, < and > are escaped so the text stays valid XML. & goes first so the entities
                // added after it aren't escaped again.
                result += part.Item1.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");

                if (part.Item2 || part.Item3 || part.Item4 || part.Item5)
                {
                    result += "</Run>";
                }
            }

            // The runs are wrapped in a single Paragraph of a FlowDocument in the WPF presentation
            // namespace, with a fixed font and whitespace preserved.
            result = "<FlowDocument" + " xml:space=\"preserve\" FontFamily=\"Verdana\" FontSize=\"14.6666666666667\" PagePadding=\"5,0,5,0\" AllowDrop=\"True\" xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">" + "<Paragraph FontFamily=\"Verdana\" FontSize=\"14.6666666666667\">" + result + "</Paragraph>" + "</FlowDocument>";

            return result;
        }

        #endregion
    }
}
