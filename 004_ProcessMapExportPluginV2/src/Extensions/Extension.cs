/*
 * Writes extension child elements into an exported XML element. BaseProcessMap declares the
 * contract (ExtendXml, GetNamespace, GetDefinition) and provides CopyElement. CopyElement rebuilds
 * an element taken from another XmlDocument inside the target document and declares its namespace
 * on the root element when the root has no prefix for it. InoProcessMap writes the element's
 * profile and stereotype names, non-default stereotype properties, labels and texts in the INO
 * namespace. For a text named "ProcessMap extension" it instead parses the value as XML and copies
 * that content in through CopyElement. The factory's AddExtension creates the container node these
 * writers append to.
 */
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Model;
using System;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.Extensions
{
    public abstract class BaseProcessMap : IProcessMapExtension
    {
        public abstract void ExtendXml(XmlDocument document, XmlElement xmlElement, ELElement ohElem);

        public abstract Namespace GetNamespace();

        /// <summary>
        /// Allows getting name of document element without prefix set, allowing changing document
        /// encoding post-creation.
        /// </summary>
        public abstract string GetDefinition();

        /// <summary>
        /// Creates correct elements in document based on namespace in provided element
        /// </summary>
        /// <returns>the copied element</returns>
        protected XmlElement CopyElement(XmlDocument doc, XmlElement element)
        {
            // When the document has no root element, the prefix stays empty and the copy is
            // created with only the namespace URI.
            string prefix = "";

            if (doc.DocumentElement != null)
            {
                // Reuses a prefix the root already maps to this namespace, so repeated copies
                // share one declaration.
                prefix = doc.DocumentElement.GetPrefixOfNamespace(element.NamespaceURI);
				
                // if prefix is empty, attribute must be specified

                if (string.IsNullOrEmpty(prefix))
                {
                    // Starts from the prefix the source element had in its own document.
                    prefix = element.Prefix;

                    // Prevent redefinition of existing prefix
                    if (!string.IsNullOrEmpty(doc.DocumentElement.GetNamespaceOfPrefix(prefix)))
                    {
                        int i = 1;
                        prefix = "prefix" + i;
                        while (!string.IsNullOrEmpty(doc.DocumentElement.GetNamespaceOfPrefix(prefix)))
                        {
                            i++;
                            prefix = "prefix" + i;
                        }
                    }

                    // Declares xmlns:<prefix> on the root, mapping it to the copied element's
                    // namespace.
                    XmlAttribute prefixAttr = doc.CreateAttribute(Namespace.XMLNS.Prefix, prefix, Namespace.XMLNS.URI);
                    prefixAttr.Value = element.NamespaceURI;
					
                    if (doc.DocumentElement != null)
                    {
                        doc.DocumentElement.SetAttributeNode(prefixAttr);
                        // Reads the prefix back from the root now that the declaration exists.
                        prefix = doc.DocumentElement.GetPrefixOfNamespace(element.NamespaceURI);
                    }
                }
            }

            XmlElement child = doc.CreateElement(prefix, element.LocalName, element.NamespaceURI);

            // Attributes are copied by qualified name and value only.
            foreach (object attribute in element.Attributes)
            {
                if (attribute is XmlAttribute xmlAttribute)
                    child.SetAttribute(xmlAttribute.Name, xmlAttribute.Value);
            }

            // Child elements are copied recursively; other child node types are not copied by this
            // loop.
            foreach (object child1 in element.ChildNodes)
            {
                if (child1 is XmlElement childElement)
                {
                    XmlElement newElem = CopyElement(doc, childElement);
                    child.AppendChild(newElem);
                }
            }

            // if child has no element (just text), innerText is set to innermost element
            if (element.SelectSingleNode("*") == null && !string.IsNullOrEmpty(element.InnerText))
                child.InnerText = element.InnerText;
            
            return child;
        }

    }

    public class InoProcessMap : BaseProcessMap
    {
        /// <summary>
        /// Name of the text whose value holds serialized XML to merge into the output instead of
        /// being written as a text element.
        /// </summary>
        private const string TEXT = "ProcessMap extension";

        public override void ExtendXml(XmlDocument document, XmlElement xmlElement, ELElement ohElem)
        {
            // Profile name comes from the stereotype's owning package. Properties are written only
            // when they are non-default and have a non-empty name.
            if (ohElem is MMStereotypeAble stereotypeAble)
            {
                XmlElement profileNode = document.CreateElement(Namespace.INO.Prefix, "profilename", Namespace.INO.URI);
                profileNode.SetAttribute("value", stereotypeAble.Stereotype.OwningPackage.Name);
                xmlElement.AppendChild(profileNode);

                XmlElement stereotypeNode = document.CreateElement(Namespace.INO.Prefix, "stereotypename", Namespace.INO.URI);
                stereotypeNode.SetAttribute("value", stereotypeAble.StereotypeName);
                xmlElement.AppendChild(stereotypeNode);

                foreach (ARG_NameValueDefault nv in stereotypeAble.GetStereotypePropertyNameValue())
                {
                    string name = nv.StrName;
                    string value = nv.StrValue;

                    if (!nv.IsDefault && !string.IsNullOrEmpty(name))
                    {
                        XmlElement stereotypeElem = document.CreateElement(Namespace.INO.Prefix, "stereotype", Namespace.INO.URI);
                        stereotypeElem.SetAttribute("name", name);
                        stereotypeElem.SetAttribute("value", value);
                        xmlElement.AppendChild(stereotypeElem);
                    }
                }
            }

            // Labels follow the same filter: default values and unnamed entries are skipped.
            if (ohElem is MMLabelAble labelAble)
            {
                foreach (ARG_NameValueDefault nv in labelAble.GetLabelNameValue())
                {
                    string name = nv.StrName;
                    string value = nv.StrValue;

                    if (!nv.IsDefault && !string.IsNullOrEmpty(name))
                    {
                        XmlElement labelElem = document.CreateElement(Namespace.INO.Prefix, "label", Namespace.INO.URI);
                        labelElem.SetAttribute("name", name);
                        labelElem.SetAttribute("value", value);
                        xmlElement.AppendChild(labelElem);
                    }
                }
            }

            if (ohElem is MMTextAble textAble)
            {
                ARG_MMTextValueList mmText = textAble.GetModifyTextValues();
                // SeqText, SeqValue and SeqDefault are parallel lists indexed by j. The loop bound
                // comes from SeqValue, so the other two must be at least as long.
                for (int j = 0; j < mmText.SeqValue.Count; j++)
                {
                    string name = mmText.SeqText[j].Name;
                    string value = mmText.SeqValue[j];

                    if (!mmText.SeqDefault[j] && !string.IsNullOrEmpty(name))
                    {
                        if (name.Equals(TEXT))
                        {
                            XmlDocument doc = new XmlDocument();
                            // LoadXml throws on a value that is not well-formed XML, and nothing
                            // here catches it.
                            doc.LoadXml(value);
                            XmlElement? node = doc.DocumentElement;

                            if (node is not null)
                            {
                                // Only the element children of the parsed root are copied; the
                                // root element itself is not copied.
                                foreach (object child in node.ChildNodes)
                                {
                                    if (child is XmlElement element)
                                    {
                                        XmlElement newElem = CopyElement(document, element);
                                        xmlElement.AppendChild(newElem);
                                    }
                                }
                            }
                        }
                        else
                        {
                            XmlElement textElem = document.CreateElement(Namespace.INO.Prefix, "text", Namespace.INO.URI);
                            textElem.SetAttribute("name", name);
                            textElem.SetAttribute("value", value);
                            xmlElement.AppendChild(textElem);
                        }
                    }
                }

                // Flow documents use the same parallel-index layout. The ProcessMap extension
                // entry is skipped here because the text loop above already handles it.
                ARG_ModifyFlowDocumentsReq mmFlow = textAble.GetModifyFlowDocuments();
                for (int j = 0; j < mmFlow.SeqValue.Count; j++)
                {
                    string name = mmFlow.SeqText[j].Name;

                    if(name.Equals(TEXT))
                        continue;

                    string value = mmFlow.SeqValue[j];

                    if (!mmFlow.SeqDefault[j] && !string.IsNullOrEmpty(name))
                    {
                        XmlElement flowElem = document.CreateElement(Namespace.INO.Prefix, "text", Namespace.INO.URI);
                        flowElem.SetAttribute("name", name);
                        flowElem.SetAttribute("value", value);

                        // The plainvalue attribute is added only when the plain text is not blank,
                        // and it is trimmed first.
                        string text = textAble.GetTextStringValue(mmFlow.SeqText[j], name);
                        if(!string.IsNullOrWhiteSpace(text))
                        {
                            flowElem.SetAttribute("plainvalue", text.Trim());
                        }
                            
                        xmlElement.AppendChild(flowElem);
                    }
                }
            }
        }

        public override Namespace GetNamespace()
        {
            return Namespace.INO;
        }

        public override string GetDefinition()
        {
            // A fixed name that carries no prefix, independent of the INO prefix.
            return "tInnovator";
        }
    }
}
