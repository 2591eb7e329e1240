/*
 * Serves as the common base for the export objects that turn model items into BPMN XML. Each
 * instance wraps one model item, takes its id from the Cache when constructed, and holds a sorted
 * list of child elements whose Parent points back to it. ToXml writes the element in a fixed
 * order: attributes, documentation, extension content from the handler, then subclass content. The
 * name helpers read the item's name through the Cache under different rules, and GetDocumentation
 * picks the first usable user text. CompareTo orders siblings by SortLevel, then ContSortOrder,
 * then id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using SOLNONEX.Innovator.Util.Document;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    internal abstract class BPMNModelElement : IComparable
    {
        /// <summary>
        /// Title of text entries that GetDocumentation skips in both passes; it is compared against
        /// the upper-cased title, so any casing of that title matches.
        /// </summary>
        private const string TEXT = "BPMN EXTENSION";
        protected static string Prefix => Namespace.BPMN.Prefix;
        protected static string URI => Namespace.BPMN.URI;
        /// <summary>
        /// Unique id from the Cache for the wrapped item; other elements write references with the
        /// same Cache call, so those references match this id.
        /// </summary>
        private readonly string _id;
        /// <summary>
        /// Kept in CompareTo order by re-sorting after each add or remove in AppendChild and
        /// RemoveChild; the base GetAdditionalElements walks it recursively.
        /// </summary>
        protected readonly List<BPMNModelElement> LChildren;
        
        public ELElement MOh { get; private set; } // model item
        
        /// <summary>
        /// Second sort key in CompareTo; stays 0 unless the item is ELContAsgnAble, so items
        /// without an order sort before positively ordered ones of the same SortLevel.
        /// </summary>
        public int ContSortOrder { get; set; }

        internal abstract string ElementTag { get; }
        
        /// <summary>
        /// First sort key in CompareTo, where lower values come first; a subclass returning 4, as
        /// BPMNOperation does, sorts ahead of elements that keep this default of 10.
        /// </summary>
        protected virtual int SortLevel
        {
            get
            {
                return 10;
            }
        }

        /// <summary>
        /// Set by AppendChild and cleared by RemoveChild; an element whose Parent stays null counts
        /// as top-level in the base IsTopLevel.
        /// </summary>
        public BPMNModelElement Parent { get; private set; }

        protected BPMNModelElement(ELElement ohElem)
        {
            MOh    = ohElem;
            _id    = Cache.Instance.GetUniqueId(ohElem);
            if (ohElem is ELContAsgnAble)
            {
                ContSortOrder = Cache.Instance.GetInt(ohElem, K_CW2.EL_CONTENT_SORTORDER);
            }
            LChildren = new List<BPMNModelElement>();
        }

        /// <summary>
        /// Appends the new element to root, then fills it; the call order fixes the output order:
        /// attributes, the documentation child, the handler's extension content, then subclass
        /// children from AddElement.
        /// </summary>
        internal virtual void ToXml(XmlDocument document, XmlElement root, ExtensionHandler handler)
        {
            var elemSelf = document.CreateElement(Namespace.BPMN.Prefix, ElementTag, Namespace.BPMN.URI);
            root.AppendChild(elemSelf);
            AddAttributes(document, elemSelf);
            AddDescription(elemSelf);
            AddExtension(document, elemSelf, handler);
            AddElement(document, elemSelf);
        }

        /// <summary>
        /// Default for elements without diagram output; returns null instead of an element.
        /// </summary>
        internal virtual XmlElement ToDiaXml(XmlDocument document, XmlElement root, ExtensionHandler handler)
        {
            return null;
        }

        /// <summary>
        /// Writes only the id; overrides add their own attributes and call this to keep the id.
        /// </summary>
        internal virtual void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            elemSelf.SetAttribute("id", _id);
        }

        protected void AddDescription(XmlElement elemSelf)
        {
            GetDocumentation(elemSelf, true);
        }

        protected void AddExtension(XmlDocument document, XmlElement xmlElement, ExtensionHandler handler)
        {
            handler.ExtendXml(document, xmlElement, MOh);
        }

        /// <summary>
        /// Hook for subclass content; it runs last in ToXml, so anything added here follows the
        /// documentation and extension content.
        /// </summary>
        internal virtual void AddElement(XmlDocument document, XmlElement elemSelf)
        {
        }

        /// <summary>
        /// Collects the extra model items that every descendant reports, recursing through
        /// LChildren; Distinct removes items reported by more than one child. The factory creates
        /// export objects for these without attaching them as children.
        /// </summary>
        internal virtual IEnumerable<ELElement> GetAdditionalElements()
        {
            var  result = new List<ELElement>();

            foreach (var child in LChildren)
            {
                result.AddRange(child.GetAdditionalElements());
            }

            result = result.Distinct().ToList();

            return result;
        }

        /// <summary>
        /// Model items the factory turns into children right after creating this element; the base
        /// returns an empty list, so such an element gets no children that way.
        /// </summary>
        internal virtual IEnumerable<ELElement> GetChildren()
        {
            return new List<ELElement>();
        }

        internal string GetId()
        {
            return _id;
        }

        /// <summary>
        /// Null is ignored. The whole list is re-sorted after each add, so it stays in CompareTo
        /// order; adding the same element twice leaves two entries.
        /// </summary>
        internal void AppendChild(BPMNModelElement sonElement)
        {
            if (sonElement != null)
            {
                sonElement.Parent = this;
                LChildren.Add(sonElement);
                LChildren.Sort();
            }
        }

        /// <summary>
        /// Removes every entry equal to the given element, then clears its Parent, so it counts as
        /// top-level again.
        /// </summary>
        internal void RemoveChild(BPMNModelElement sonElement)
        {
            if (sonElement != null)
            {
                LChildren.RemoveAll(x => x.Equals(sonElement));
                sonElement.Parent = null;
                LChildren.Sort();
            }
        }

        internal virtual bool IsTopLevel()
        {
            return Parent == null;
        }

        internal virtual List<ELElement> GetOwnedFlows()
        {
            return new List<ELElement>();
        }

        /// <summary>
        /// Compares SortLevel, then ContSortOrder, then id by ordinal comparison. Example: two
        /// elements at level 10 with orders 2 and 1 put the order-1 element first; with equal level
        /// and order, ids "a1" and "b0" put "a1" first. A null or non-element argument throws
        /// InvalidCastException.
        /// </summary>
        public int CompareTo(object obj)
        {
            var right = obj as BPMNModelElement;
            if (right == null)
            {
                throw new InvalidCastException();
            }

            if (SortLevel != right.SortLevel)
            {
                return SortLevel.CompareTo(right.SortLevel);
            }

            if (ContSortOrder != right.ContSortOrder)
            {
                return ContSortOrder.CompareTo(right.ContSortOrder);
            }

            return string.Compare(GetId(), right.GetId(), StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns true only while no parent is set.
        /// </summary>
        internal virtual bool FindParent()
        {
            if (Parent != null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the name attribute only for named items whose cached name is non-empty; otherwise
        /// the element gets no name attribute.
        /// </summary>
        protected void GetNameIfSet(XmlElement elemSelf)
        {
            var modelElement = MOh as ELNamedElement;
            if (modelElement == null)
            {
                return;
            }

            var name = Cache.Instance.Get(modelElement, K_CW2.EL_NAME);

            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            elemSelf.SetAttribute("name", name);
        }

        /// <summary>
        /// Writes the fallback only when the fallback is non-empty and the item's own cached name
        /// is empty, the reverse of GetNameIfSet.
        /// </summary>
        protected void GetNameIfNotSet(XmlElement elemSelf, string nameFallback)
        {
            if (string.IsNullOrEmpty(nameFallback))
            {
                return;
            }

            var modelElement = MOh as ELNamedElement;
            if (modelElement == null)
            {
                return;
            }

            var currentName = Cache.Instance.Get(modelElement, K_CW2.EL_NAME);
            if (!string.IsNullOrEmpty(currentName))
            {
                return;
            }
            
            elemSelf.SetAttribute("name", nameFallback);
        }

        /// <summary>
        /// Writes the cached name even when it is empty, which gives an empty name attribute.
        /// </summary>
        protected void GetName(XmlElement elemSelf)
        {
            var modelElement = MOh as ELNamedElement;
            if (modelElement == null)
            {
                return;
            }

            var name = Cache.Instance.Get(modelElement, K_CW2.EL_NAME);
            elemSelf.SetAttribute("name", name);
        }

        /// <summary>
        /// Reads the display name rather than the name, but still only for named items; the value
        /// is written even if it is empty.
        /// </summary>
        protected void GetDisplayName(XmlElement elemSelf)
        {
            var modelElement = MOh as ELNamedElement;
            if (modelElement == null)
            {
                return;
            }

            var name = Cache.Instance.Get(MOh, K_CW2.EL_DISPLAY_NAME);
            elemSelf.SetAttribute("name", name);
        }

        /// <summary>
        /// Casts MOh directly to ELObject, so it needs an ELObject item; the name is the value
        /// stored under the given attribute kind.
        /// </summary>
        protected void GetAttribute(XmlElement elemSelf, K_VATTR vattr)
        {
            var name = ((ELObject)MOh).GetSInfoByVAttr(vattr);
            elemSelf.SetAttribute("name", name);
        }

        /// <summary>
        /// Acts only when the item's own name is empty, building a name from the items listed under
        /// vw2. Referenced items whose name kind is NT_USER are skipped and the rest are joined
        /// with commas: names "Order" and "Invoice" give "Order,Invoice". If no names remain, no
        /// attribute is written.
        /// </summary>
        protected void GetNameFromElements(XmlElement elemSelf, K_VW2 vw2)
        {
            var namedElement = MOh as ELNamedElement;
            if (namedElement == null)
            {
                return;
            }

            var name = Cache.Instance.Get(namedElement, K_CW2.EL_NAME);
            if (!string.IsNullOrEmpty(name))
            {
                return;
            }

            // Build a list from referenced model elements names
            string nameFromReferencedElems;
            var listElements = Cache.Instance.GetList(namedElement, vw2);
            var listNameFromElements = string.Empty;
            foreach (var elem in listElements)
            {
                nameFromReferencedElems = Cache.Instance.Get(elem, K_CW2.EL_NAME);
                var referencedNameKind = (K_NAME)Cache.Instance.GetInt(elem, K_CW2.EL_NAMEKIND);
                if (referencedNameKind == K_NAME.NT_USER) continue;
                listNameFromElements = string.IsNullOrEmpty(listNameFromElements) ?
                              nameFromReferencedElems :
                              listNameFromElements + "," + nameFromReferencedElems;
            }

            // set name attribute or not ?
            if (string.IsNullOrEmpty(listNameFromElements))
            {
                return;
            }

            elemSelf.SetAttribute("name", listNameFromElements);
        }

        /// <summary>
        /// Uses the fallback's name when the item's own name kind is NT_USER and a fallback is
        /// given, and the item's own name otherwise; the attribute is written in both cases, even
        /// if it is empty.
        /// </summary>
        protected void GetNameIfChanged(XmlElement elemSelf, ELNamedElement elNamedElementFallback)
        {

            var modelElement = MOh as ELNamedElement;
            if (modelElement == null)
            {
                return;
            }

            string name;

            // if is calculated => get name from referenced
            if (modelElement.NameKind.Equals(K_NAME.NT_USER) && elNamedElementFallback != null)
            {
                name = Cache.Instance.Get(elNamedElementFallback, K_CW2.EL_NAME);
            }
            else // if not calcuated, but maybe set !
            {
                name = Cache.Instance.Get(modelElement, K_CW2.EL_NAME);
            }

            elemSelf.SetAttribute("name", name);
        }

        /// <summary>
        /// Looks for the first usable user text in two passes, then writes it as a documentation
        /// child element or as a documentation attribute, depending on asElement.
        /// </summary>
        protected void GetDocumentation(XmlElement elemSelf, bool asElement)
        {
            var textable = MOh as MMTextAble;
            if (textable == null)
            {
                return;
            }

            var doc = "";

            var data = textable.GetModifyFlowDocuments();
            // First pass, over flow documents: it passes over read-only entries, entries titled as
            // TEXT, default entries, and entries with an empty title or value. The loop stops at
            // the first entry whose text is non-empty after trimming.
            for (var i = 0; i < data.SeqValue.Count; i++)
            {
                if (data.SeqReadOnly[i])
                {
                    continue;
                }
                var title = Cache.Instance.Get(data.SeqText[i], K_CW2.EL_NAME);
                if(title.ToUpper() == TEXT)
                {
                    continue;
                }


                var val = data.SeqValue[i];
                if (!data.SeqDefault[i] && !string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(val))
                {
                    // Flow document values are XAML; loading one and reading its TextRange gives
                    // plain text. If loading throws, the raw value is used instead.
                    if (FlowDocUtils.IsFlowDocument(val))
                    {
                        try
                        {
                            var loadedDocument = (FlowDocument)XamlReader.Load(new XmlTextReader(new System.IO.StringReader(val)));
                            var textRange = new TextRange(loadedDocument.ContentStart, loadedDocument.ContentEnd);
                            doc = textRange.Text;
                        }
                        catch (Exception)
                        {
                            doc = val;
                        }
                    }
                    else
                    {
                        doc = val;
                    }
                }
                doc = doc.Trim();
                if (!string.IsNullOrEmpty(doc))
                {
                    break;
                }
            }

            // Second pass, over plain text values, runs only when no flow document gave text. It
            // stops at the first non-default entry that has a title and a value, even if that
            // value trims to empty, in which case nothing is written.
            if(string.IsNullOrEmpty(doc))
            {
                var listTexts = textable.GetModifyTextValues();
                for (var i = 0; i < listTexts.SeqValue.Count; i++)
                {
                    var title = Cache.Instance.Get(listTexts.SeqText[i], K_CW2.EL_NAME);
                    if (title.ToUpper() == TEXT)
                    {
                        continue;
                    }

                    var val = listTexts.SeqValue[i];
                    if (!listTexts.SeqDefault[i] && !string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(val))
                    {
                        doc = val.Trim();
                        break;
                    }
                }
            }

            if (string.IsNullOrEmpty(doc))
            {
                return;
            }

            if (asElement)
            {
                // Without an owner document no node can be created, so nothing is written.
                var document = elemSelf.OwnerDocument;
                if (document == null)
                {
                    return;
                }
                var elemDoc = document.CreateElement(Namespace.BPMN.Prefix, "documentation", Namespace.BPMN.URI);
                elemDoc.AppendChild(document.CreateTextNode(doc));
                elemSelf.AppendChild(elemDoc);
            }
            else
            {
                elemSelf.SetAttribute("documentation", doc);
            }
        }
    }
}
