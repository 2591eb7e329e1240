/*
 * Provides shared helpers that BPMN export extensions use to merge extension XML into an exported
 * document. CopyElement recursively copies a source element's attributes and child elements onto a
 * target. Namespace declarations move up to an enclosing bpmn:definitions element when there is
 * one, and missing prefixes are declared on the document root. GetExtension and
 * GetDiagramExtension find or create the container element whose result can then serve as
 * CopyElement's target. Subclasses supply the extension content itself through the abstract
 * members.
 */
using System.Linq;
using System.Xml;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Model;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Extensions
{
    public abstract class BaseBpmn : IBpmnExtensionV2
    {
        public abstract void ExtendXml(XmlDocument document, XmlElement xmlElement, ELElement ohElem);
        public abstract Namespace GetNamespace();
        public abstract string GetDefinition();
        /// <summary>
        /// Copies source's attributes and children into target, recursing for each child element;
        /// if target has no owner document, nothing is copied. A bpmn:extensionElements child is
        /// merged into one that target already has, while other elements are appended as new
        /// children. So copying two extension blocks onto the same task yields one
        /// extensionElements holding both contents.
        /// </summary>
        protected void CopyElement(XmlElement target, XmlElement source)
        {
            var targetDocument = target.OwnerDocument;
            if (targetDocument == null)
            {
                return;
            }

            // Walks up from target's parent to the topmost element ancestor. The document
            // element's parent is the XmlDocument, not an XmlElement, so the loop stops there.
            // targetDefinition then holds the root, or null when target has no element parent.
            var sourceDefinition = target.ParentNode as XmlElement;
            var targetDefinition = sourceDefinition;
            while (sourceDefinition?.NodeType == XmlNodeType.Element)
            {
                targetDefinition = sourceDefinition;
                sourceDefinition = sourceDefinition?.ParentNode as XmlElement;
            }

            // Only a bpmn:definitions root receives copied namespace declarations; with any other
            // root, declarations stay on target itself.
            if (targetDefinition?.NodeType != XmlNodeType.Element
                || targetDefinition.LocalName != "definitions"
                || targetDefinition.NamespaceURI != Namespace.BPMN.URI)
            {
                targetDefinition = null;
            }

            foreach (var attribute in source.Attributes)
            {
                if (!(attribute is XmlAttribute attr))
                {
                    continue;
                }

                // Declarations of the two excluded extension namespaces and any declaration of the
                // BPMN namespace are not copied; elements in the excluded namespaces are skipped
                // again further down.
                if ("http://www.smartfacts.example".Equals(attr.Value)
                    && Namespace.XMLNS.Prefix.Equals(attr.Prefix)
                    && "smartfacts".Equals(attr.LocalName)
                    && Namespace.XMLNS.URI.Equals(attr.NamespaceURI))
                {
                    continue;
                }
                if ("http://www.bpanda.example".Equals(attr.Value)
                    && Namespace.XMLNS.Prefix.Equals(attr.Prefix)
                    && "bpanda".Equals(attr.LocalName)
                    && Namespace.XMLNS.URI.Equals(attr.NamespaceURI))
                {
                    continue;
                }
                if (Namespace.BPMN.URI.Equals(attr.Value)
                    && Namespace.XMLNS.URI.Equals(attr.NamespaceURI))
                {
                    continue;
                }

                // existAttribute means "copy this attribute". Attributes with an empty value are
                // not copied, while ordinary attributes are. A namespace declaration is copied
                // unless definitions already declares the same prefix, matched by local name: an
                // xmlns:tns already on definitions blocks a second xmlns:tns even when its URI
                // differs.
                var existAttribute = false;
                if (!string.IsNullOrEmpty(attr.Value))
                {
                    if (Namespace.XMLNS.URI.Equals(attr.NamespaceURI))
                    {
                        if (targetDefinition?.Attributes != null)
                        {
                            existAttribute = true;
                            foreach (var existsAttribute in targetDefinition.Attributes)
                            {
                                if (existsAttribute is XmlAttribute exists
                                    && Namespace.XMLNS.URI.Equals(exists.NamespaceURI)
                                    && exists.LocalName.Equals(attr.LocalName))
                                {
                                    existAttribute = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // With no definitions root, the declaration is kept and is later set
                            // on target.
                            existAttribute = true;
                        }
                    }
                    else if (!Namespace.XMLNS.URI.Equals(attr.NamespaceURI))
                    {
                        existAttribute = true;
                    }
                }

                if (!existAttribute)
                {
                    continue;
                }

                // The attribute is re-created in the target document because a node owned by the
                // source document cannot be inserted there. SetAttributeNode replaces a same-named
                // attribute, so copying again overwrites rather than duplicates.
                var newAttribute = targetDocument.CreateAttribute(attr.Prefix, attr.LocalName, attr.NamespaceURI);
                newAttribute.Value = attr.Value;
                if (Namespace.XMLNS.URI.Equals(attr.NamespaceURI) && targetDefinition != null)
                {
                    targetDefinition.SetAttributeNode(newAttribute);
                    continue;
                }
                target.SetAttributeNode(newAttribute);
            }

            foreach (var childNode in source.ChildNodes)
            {
                if (!(childNode is XmlElement sourceChild))
                {
                    // Setting InnerText replaces target's existing content with the text, so with
                    // several text nodes only the last one remains.
                    if (childNode is XmlText xmlText)
                    {
                        target.InnerText = xmlText.Value;
                    }
                    continue;
                }

                if (sourceChild.NamespaceURI.Equals("http://www.smartfacts.example")
                    || sourceChild.NamespaceURI.Equals("http://www.bpanda.example"))
                {
                    continue;
                }

                // Resolves a prefix for the child's namespace from the document root. If the root
                // has none, the source prefix is reused unless the root already binds it; in that
                // case prefix1, prefix2, ... are tried until one is free. Example: ext:item in an
                // undeclared namespace, with ext and prefix1 already bound on the root, gets
                // prefix2, and xmlns:prefix2 is added to the root. With no document element,
                // prefix stays empty.
                var prefix = "";
                if (targetDocument.DocumentElement != null)
                {
                    prefix = targetDocument.DocumentElement.GetPrefixOfNamespace(sourceChild.NamespaceURI);

                    if (string.IsNullOrEmpty(prefix))
                    {
                        prefix = sourceChild.Prefix;

                        if (!string.IsNullOrEmpty(targetDocument.DocumentElement.GetNamespaceOfPrefix(prefix)))
                        {
                            int index = 1;
                            prefix = "prefix" + index;
                            while (!string.IsNullOrEmpty(targetDocument.DocumentElement.GetNamespaceOfPrefix(prefix)))
                            {
                                index++;
                                prefix = "prefix" + index;
                            }
                        }

                        // If the source child has no prefix and the root has no default namespace,
                        // prefix stays empty, no declaration is added, and the element is created
                        // unprefixed.
                        if (!string.IsNullOrEmpty(prefix))
                        {
                            var newAttribute = targetDocument.CreateAttribute(Namespace.XMLNS.Prefix, prefix, Namespace.XMLNS.URI);
                            newAttribute.Value = sourceChild.NamespaceURI;

                            if (targetDocument.DocumentElement != null)
                            {
                                targetDocument.DocumentElement.SetAttributeNode(newAttribute);
                                // Re-reading from the root picks up the binding just added, which
                                // CreateElement below uses.
                                prefix = targetDocument.DocumentElement.GetPrefixOfNamespace(sourceChild.NamespaceURI);
                            }
                        }
                    }
                }

                // Only bpmn:extensionElements reuses a matching existing child. For any other name
                // the lookup result is discarded, so each source child produces its own target
                // element.
                var targetChild = target.ChildNodes.OfType<XmlElement>().FirstOrDefault(x => x.LocalName.Equals(sourceChild.LocalName) && x.NamespaceURI.Equals(sourceChild.NamespaceURI));
                if (!"extensionElements".Equals(sourceChild.LocalName) || !Namespace.BPMN.URI.Equals(sourceChild.NamespaceURI))
                {
                    targetChild = null;
                }

                if (targetChild == null)
                {
                    targetChild = targetDocument.CreateElement(prefix, sourceChild.LocalName, sourceChild.NamespaceURI);
                    target.AppendChild(targetChild);
                }

                // Recursion copies the child's own attributes and subtree into the new or reused
                // element.
                CopyElement(targetChild, sourceChild);
            }
        }
        /// <summary>
        /// Returns the bpmn:extensionElements container for xmlElement: the element itself if it
        /// already is one, else its first such child, else a new one appended as its last child.
        /// document must own xmlElement for the append to succeed.
        /// </summary>
        protected XmlElement GetExtension(XmlDocument document, XmlElement xmlElement)
        {
            var extensionElements = xmlElement.LocalName.Equals("extensionElements")
                && xmlElement.NamespaceURI.Equals(Namespace.BPMN.URI)
                    ? xmlElement : null;

            if (extensionElements != null)
            {
                return extensionElements;
            }

            extensionElements = xmlElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(
                x => x.LocalName.Equals("extensionElements") && x.NamespaceURI.Equals(Namespace.BPMN.URI));
            if (extensionElements != null)
            {
                return extensionElements;
            }

            extensionElements = document.CreateElement(Namespace.BPMN.Prefix, "extensionElements", Namespace.BPMN.URI);
            xmlElement.AppendChild(extensionElements);

            return extensionElements;
        }

        /// <summary>
        /// Returns the di:extension container of a bpmndi:BPMNPlane, creating and appending one if
        /// the plane has none. Any other element yields null, so callers must check the result.
        /// </summary>
        protected XmlElement GetDiagramExtension(XmlDocument document, XmlElement xmlElement)
        {
            var bpmndi = xmlElement.LocalName.Equals("BPMNPlane")
                && xmlElement.NamespaceURI.Equals(Namespace.BPMNDI.URI)
                    ? xmlElement : null;

            if (bpmndi == null)
            {
                return null;
            }

            var extensionElements = bpmndi.LocalName.Equals("extension")
                && bpmndi.NamespaceURI.Equals(Namespace.DI.URI)
                    ? bpmndi : null;

            if (extensionElements != null)
            {
                return extensionElements;
            }

            extensionElements = bpmndi.ChildNodes.OfType<XmlElement>().FirstOrDefault(
                x => x.LocalName.Equals("extension") && x.NamespaceURI.Equals(Namespace.DI.URI));
            if (extensionElements != null)
            {
                return extensionElements;
            }

            extensionElements = document.CreateElement(Namespace.DI.Prefix, "extension", Namespace.DI.URI);
            bpmndi.AppendChild(extensionElements);

            return extensionElements;
        }
    }
}
