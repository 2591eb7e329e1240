/*
 * Builds and holds the tree of export model objects for one run in static state. CreateElement
 * picks a model class from the requested tag, registers the result, then recursively creates the
 * children it reports through GetChildren and appends them. Model objects are kept both in a
 * dictionary keyed by source element, which excludes references, and in a list of everything
 * registered. SetNamesAndDescriptions and SetId later walk these collections to fill per-language
 * names, diagram descriptions and ids. Init creates the collections lazily, and Clear empties them
 * between runs; _dictionaryIdsElem is only created and cleared here.
 */
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2gc;
using SOLNONEX.Innovator.API.icw2gcdia;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.BPanda.Model;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Bpanda.Model;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Extensions;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Utilities;
using SOLNONEX.Innovator.Util.Document.BBCodeExport;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.Model;

internal static class ProcessMapModelElementFactory
{
    private static Dictionary<ELElement, ProcessMapModelElement>? _knownElements;

    private static List<ProcessMapModelElement>? _listKnownModelElements;

    private static Dictionary<string, ELElement>? _dictionaryIdsElem;

    /// <summary>
    /// Caches the first non-null context. If Ino.Model is null, it falls back to the Context of the
    /// first registered source element. If both are null, null is returned and the lookup is
    /// retried on the next get.
    /// </summary>
    internal static SrvContext SrvContext
    {
        get
        {
            if (_srvContext is not null)
                return _srvContext;

            _srvContext = Ino.Model;
            if (_srvContext is null && _knownElements.Keys.Any())
            {
                // Innovator.Ino.Model is not always set up, i.e. when this plug-in is used in Aras Innovator client
                _srvContext = _knownElements.Keys.ToList()[0].Context;
            }

            return _srvContext;
        }
    }

    private static SrvContext? _srvContext;
    
    internal static List<ProcessMapModelElement> GetTopLevelElements()
    {
        Init();
        // References are never keys of _knownElements, so they never appear in this result.
        return _knownElements.Values.Where(value => value.IsTopLevel()).ToList();
    }

    internal static void Clear()
    {
        Init();
        _knownElements.Clear();
        _listKnownModelElements.Clear();
        _dictionaryIdsElem.Clear();
    }

    internal static ProcessMapModelElement? FindElement(ELElement ohElem)
    {
        Init();
        if (_knownElements.ContainsKey(ohElem))
            return _knownElements[ohElem];
        return null;
    }

    /// <summary>
    /// The data string matters only for the reference tag. The method returns null when there is
    /// neither an element nor data. Because AddExportedElement does not call Init, the collections
    /// must already exist; Clear, FindElement or GetTopLevelElements create them.
    /// </summary>
    internal static ProcessMapModelElement? CreateElement(ELElement ohElem, string tagElem, string data, ProcessMapModelElement? parent)
    {
        ProcessMapModelElement? result = null;
        if (ohElem is null && string.IsNullOrEmpty(data))
            return null;

        try
        {
            if (tagElem != null)
            {
                if (tagElem.Equals(Schema.ProcessMap.Name))
                {
                    // The processMap tag needs a diagram. For any other element, result stays null
                    // and nothing is registered.
                    if (ohElem is GCDia gcdia)
                        result = new BPanda.Model.ProcessMap(ohElem, parent);
                }
                else if (tagElem.Equals(Schema.ProcessMapElement.Name))
                {
                    GCConcept? gcElem = ohElem as GCConcept;
                    // Concepts whose cached object type is "junction" are skipped, so they get no
                    // model object and no children.
                    if (gcElem is not null && !string.Equals(Cache.Instance.Get(gcElem, ELConcept.P_OBJ_TYPE), "junction"))
                        result = new BPanda.Model.ProcessMapElement(ohElem, parent);
                }
                else if (tagElem.Equals(Schema.Reference.Name))
                {
                    if (ohElem is not null)
                    {
                        result = new Bpanda.Model.Reference(ohElem, parent);
                    }
                    else if (!string.IsNullOrEmpty(data))
                    {
                        // This is a data-only reference. Because ohElem is null, the block below
                        // neither registers it nor asks it for children, but it is still returned
                        // to the caller for appending.
                        result = new Bpanda.Model.Reference(ohElem, parent, data);
                    }
                    
                }
            }

            // The object is registered before its children are built, so each child is created
            // with result as its parent and can find it through FindElement.
            if (result is not null && ohElem is not null)
            {
                AddExportedElement(ohElem, result, result.ElementTag);

                List<PossibleElement>? nextToExport = result.GetChildren();
                if (nextToExport is not null)
                {
                    foreach (PossibleElement elem in nextToExport)
                    {
                        ProcessMapModelElement? dmnElem = CreateElement(elem.Oh, elem.Tag, elem.Data, result);
                        if (dmnElem is not null)
                            result.AppendChild(dmnElem);
                    }
                }
            }
        }
        catch(Exception e)
        {
            // Only the message is logged. The caller gets whatever result holds at this point:
            // null if construction failed, or an object with the children appended so far.
            ProcessMapLogger.Instance.LogError(e.Message);
        }
        
        return result;
    }

    private static void Init()
    {
        _knownElements ??= new Dictionary<ELElement, ProcessMapModelElement>();
        _listKnownModelElements ??= new List<ProcessMapModelElement>();
        _dictionaryIdsElem ??= new Dictionary<string, ELElement>();
    }

    /// <summary>
    /// References are kept out of the dictionary, so an element that is also referenced keeps its
    /// main model object. For other tags, the first registration of an element wins. The list
    /// receives every model object, references included.
    /// </summary>
    private static void AddExportedElement(ELElement ohElem, ProcessMapModelElement  dmnElem, string elementTag)
    {
        if (ohElem is null)
            return;
        if (!elementTag.Equals(Schema.Reference.Name))
            if (!_knownElements.ContainsKey(ohElem))
                _knownElements.Add(ohElem, dmnElem);

        if (!_listKnownModelElements.Contains(dmnElem))
            _listKnownModelElements.Add(dmnElem);
    }

    /// <summary>
    /// The container is created in the INO namespace with no prefix. Every extension writes into
    /// it, and it is removed again when none of them added anything; for example, two extensions
    /// that write nothing leave no extensionElements node behind.
    /// </summary>
    internal static void AddExtension(XmlDocument document, XmlElement xmlElement, List<IProcessMapExtension>? lExtensions, ELElement ohElem)
    {
        if (lExtensions is not null && lExtensions.Any() && ohElem is not null)
        {
            XmlElement extensionNode = document.CreateElement("extensionElements", Namespace.INO.URI);
            xmlElement.AppendChild(extensionNode);

            foreach (IProcessMapExtension extension in lExtensions)
            {
                extension.ExtendXml(document, extensionNode, ohElem);
            }

            if (!extensionNode.HasChildNodes)
            {
                xmlElement.RemoveChild(extensionNode);
            }
        }
    }

    /// <summary>
    /// Add names and descriptions in multiple languages to the model elements in _knownElements.
    /// </summary>
    public static void SetNamesAndDescriptions()
    {
        // Keys that are not ELUUIDAble become null entries in this list.
        List<ELUUIDAble?> elems = _knownElements.Select(x => x.Key as ELUUIDAble).ToList();
        ADModel root = Ino.Site.Model.AsExcellenceModel.ModelRoot;
        SrvContext context = root.Context;
        
        List<ARG_M2LocaleDetails> localeDetails = root.GetM2LocaleDetails();
        List<ADTranslationAble> transAbles = localeDetails.Select(x => x.OhTrans).Where(x => x != null).ToList();
        
        ARG_TranslationMatrix matrix = ADTranslationAbleHelper.GetTranslations(context, elems, transAbles, true, false);

        foreach (var value in _knownElements.Select(x => x.Value).ToList())
        {
            if (value.MOh is null)
                continue;

            // The name in the model locale is added first. Remove(2) keeps the first two
            // characters of the locale code, so a code beginning "EN" gives the key "en".
            value.Names.Add(root.ModelLocaleCode.ToString().Remove(2).ToLower(), Cache.Instance.Get(value.MOh, ELNamedElement.P_NAME));

            if (matrix is not null && matrix.SeqLang.Any())
            {
                foreach (ARG_TranslationLanguage matrixElement in matrix.SeqLang)
                {
                    string langCode = matrixElement.StrLocale.Remove(2).ToLower();
                    // Translated names are added only for supported languages that do not yet have
                    // a name, so the model-locale name wins over a translation in the same
                    // language.
                    if (!LIST_SUPPORTED.Contains(langCode) || 
                        value.Names.ContainsKey(langCode))
                    {
                        continue;
                    }

                    foreach (ARG_TranslationProperty prop in matrixElement.SeqTrans)
                    {
                        // Skips matrix entries that belong to other elements, that are not the
                        // label text, or that have an empty translation.
                        if (!value.MOh.Equals(prop.ValProp.ValElem.OhElem))
                            continue;
                        if (!prop.ValProp.KVAttr.Equals(K_VATTR.P_LABEL_TEXT) ||
                            string.IsNullOrEmpty(prop.StrTranslation)) 
                            continue;
                        value.Names.Add(langCode, prop.StrTranslation);
                    }
                }
            }


                // Descriptions are produced only for diagrams that are text-able and have at least
                // one master text element.
                if (value.MOh is MMTextAble textAble && value.MOh is GCDia)
                {
                    List<ELElement>? textElems = Cache.Instance.GetList<ELElement>(textAble, MMTextAble.RP_MTEXTMASTER);

                    // get description for model locale - not in matrix, text is retrieved in model locale
                    if(textElems is not null && textElems.Any())
                    { 
                        ARG_ModifyFlowDocumentsReq flowdoc = textAble.GetModifyFlowDocuments();

                        if (flowdoc is not null && flowdoc.SeqValue.Any())
                        {
                            // Only the first flow-document entry is used as the model-locale
                            // description.
                            string name = flowdoc.SeqText[0].Name;
                            string content = flowdoc.SeqValue[0];
                            bool isDefault = flowdoc.SeqDefault[0];

                            string? description = null;
                            if (!isDefault && !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(content))
                            {
                                // Sometimes the content contains serialized flow document instead of plain text (i.e. for Aras-created elements within BP qualifier).
                                // Serialized flow document cannot be directly put as BPanda description, we must first convert it to BBCode and only then to plain text.
                                if (Util.Document.FlowDocUtils.IsFlowDocument(content))
                                {
                                    try
                                    {
                                        // The flow document is converted to BBCode, empty justify
                                        // pairs are removed and trailing whitespace is trimmed. If
                                        // any step throws, description stays null and no
                                        // model-locale description is added.
                                        BBCodeExporter exporter = new Util.Document.BBCodeExport.BBCodeExporter(Util.Document.FlowDocUtils.ParseXML(content));
                                        description = exporter.GetBBCode();
                                        description = description.Replace("[justify][/justify]", "");
                                        description = description.TrimEnd();
                                    }
                                    catch (Exception)
                                    {
                                        // Failed to export BBCode, the model locale description stays empty
                                    }
                                }
                                else
                                {
                                    description = content;
                                }
                            }

                            // description is not null if flow logic worked
                            if(!string.IsNullOrEmpty(description))
                                foreach (ARG_M2LocaleDetails m2Locale in localeDetails)
                                {
                                    if (m2Locale.IsModelLocale)
                                    {
                                        value.Descriptions.Add(m2Locale.Code.Substring(0, 2), description);
                                        break;
                                    }
                                }

                            // For each other supported locale, the translation of the first master
                            // text element is used. A flow-document translation, once converted to
                            // BBCode, replaces the plain translation; if conversion fails, the
                            // plain one is kept.
                            foreach (ARG_M2LocaleDetails m2Locale in localeDetails)
                            {
                                if (m2Locale.IsModelLocale)
                                    continue;

                                string langCode = m2Locale.Code.Substring(0, 2).ToLower();
                                if (!LIST_SUPPORTED.Contains(langCode))
                                    continue;

                                ADTranslationAble translation = m2Locale.OhTrans;
                                if (translation is null)
                                    continue;

                                ARG_GetTextTranslation descriptionTranslation = translation.GetTextTranslation(textElems[0]);
                                string translatedDescription = descriptionTranslation.StrPlainTrans;
                                if (!string.IsNullOrEmpty(descriptionTranslation.StrFlowTrans) &&
                                    Util.Document.FlowDocUtils.IsFlowDocument(descriptionTranslation.StrFlowTrans))
                                {
                                    try
                                    {
                                        BBCodeExporter exporter = new Util.Document.BBCodeExport.BBCodeExporter(Util.Document.FlowDocUtils.ParseXML(descriptionTranslation.StrFlowTrans));
                                        translatedDescription = exporter.GetBBCode();
                                        translatedDescription = translatedDescription.Replace("[justify][/justify]", "");
                                        translatedDescription = translatedDescription.TrimEnd();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                // Empty translations are dropped, and a language that already has
                                // a description keeps its first value.
                                if(!string.IsNullOrEmpty(translatedDescription) && !value.Descriptions.ContainsKey(langCode))
                                    value.Descriptions.Add(langCode, translatedDescription);
                            }
                        }
                    }
                }
        }
    }

    /// <summary>
    /// Two-letter language codes for which translated names and descriptions are written.
    /// </summary>
    private static readonly List<string> LIST_SUPPORTED = new List<string> { "de", "en", "es", "fr", "it", "pl" };

    /// <summary>
    /// Assigns an id to every registered model object that has a source element, references
    /// included. The negation of the export mode's UseInnovatorId flag is passed to GetUniqueId.
    /// </summary>
    public static void SetId()
    {
        ExportMode mode = ExportMode.GetExportMode("ProcessMapExportToBPanda");

        foreach (var value in _listKnownModelElements.FindAll(x => x.MOh is not null).ToList())
        {
            value.Id = Cache.Instance.GetUniqueId(value.MOh, !mode.UseInnovatorId);
        }
    }
}
