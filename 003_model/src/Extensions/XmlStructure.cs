using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Extensions
{
    /// <summary>
    /// An extension element kept as it was read, with its attributes, text and child elements
    /// </summary>
    public class XmlStructure
    {
        public string ElementTag { get; }
        /// <summary>
        /// Settable because a child in the BPMN namespace takes over its parent's namespace after
        /// creation.
        /// </summary>
        public string NamespaceUri { get; set; }
        public string NamespacePrefix { get; }
        public List<XmlProperty> Properties { get; }
        public List<XmlStructure> Children { get; } = new List<XmlStructure>();
        public string Text { get; set; }

        public XmlStructure(string elementTag, string nsUri, string nsPrefix, List<XmlProperty> lProperties)
        {
            ElementTag = elementTag;
            NamespaceUri = nsUri;
            NamespacePrefix = nsPrefix;
            // The list is copied, so RemoveNamespace never touches the caller's list; null gives
            // no attributes.
            Properties = new List<XmlProperty>(lProperties ?? new List<XmlProperty>());
        }

        /// <summary>
        /// Returns the namespaces of this element, its attributes and its children
        /// </summary>
        public IEnumerable<string> GetNamespaces()
        {
            // Empty and null namespaces are dropped and duplicates merged. An element and two
            // attributes in one namespace yield a single entry.
            var result = new List<string> { NamespaceUri };
            result.AddRange(Properties.Select(x => x.NamespaceUri));
            foreach (var child in Children)
            {
                result.AddRange(child.GetNamespaces());
            }
            return result.Where(x => !string.IsNullOrEmpty(x)).Distinct().ToList();
        }

        /// <summary>
        /// Removes the children and attributes of the given namespace
        /// </summary>
        public void RemoveNamespace(string ns)
        {
            // A removed child takes its whole subtree with it, including parts in other
            // namespaces; the recursion only walks the children that were kept.
            Children.RemoveAll(x => Equals(x.NamespaceUri, ns));
            Properties.RemoveAll(x => Equals(x.NamespaceUri, ns));
            Children.ForEach(x => x.RemoveNamespace(ns));
        }

        /// <summary>
        /// Writes the element with its children into the document, below parent or as document element
        /// </summary>
        public void AddToDocument(XmlDocument xmlDoc, XmlElement parent)
        {
            var element = xmlDoc.CreateElement(NamespacePrefix, ElementTag, NamespaceUri);
            foreach (var property in Properties)
            {
                // Attributes without a prefix or in the element's own namespace are written
                // unqualified.
                if (string.IsNullOrEmpty(property.NamespacePrefix) || Equals(property.NamespaceUri, NamespaceUri))
                    element.SetAttribute(property.Name, property.Value);
                else
                    element.SetAttributeNode(xmlDoc.CreateAttribute(property.NamespacePrefix, property.Name, property.NamespaceUri)).Value = property.Value;
            }
            if (!string.IsNullOrEmpty(Text))
                element.AppendChild(xmlDoc.CreateTextNode(Text));
            Children.ForEach(x => x.AddToDocument(xmlDoc, element));

            // Without a parent, the first structure becomes the document element and later ones
            // are appended below it.
            if (parent != null)
                parent.AppendChild(element);
            else if (xmlDoc.DocumentElement == null)
                xmlDoc.AppendChild(element);
            else
                xmlDoc.DocumentElement.AppendChild(element);
        }
    }
}
