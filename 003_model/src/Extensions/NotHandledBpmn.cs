/*
 * Fallback handler that writes leftover extension XML into a text value named "BPMN extension" on
 * the created object. Handle reads any XML already stored there, merges the new structure into it,
 * serialises the result and writes it back, so repeated calls for one object accumulate content.
 * It claims no namespace, so it never causes other content to be stripped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Logging;
using SOLNONEX.Innovator.Plugins.BPMNImport.Model;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Extensions
{
    internal class NotHandledBpmn : IBpmnExtension
    {
        private const string TEXT = "BPMN extension";
        private IInoApiLogger _logger;

        bool IBpmnExtension.IsNamespaceHandled(string ns)
        {
            return false;
        }

        void IBpmnExtension.SetLogger(IInoApiLogger logger)
        {
            _logger = logger;
        }

        void IBpmnExtension.SetConfiguration(IConfiguration configuration)
        {
        }

        bool IBpmnExtension.Handle(ELContainerAble parent, XmlStructure info, bool isChild)
        {
            MMStereotypeAble ohStereotypeAble = parent as MMStereotypeAble;
            MMTextAble ohTextAble = parent as MMTextAble;
            // Objects lacking stereotype or text support have nowhere to store the XML and are
            // silently accepted.
            if (ohStereotypeAble is null || ohTextAble is null)
                return true;

            // Diagram objects are excluded from receiving extension text.
            if (ohStereotypeAble is BPDia t)
                return true;

            // The text definition is searched through the stereotype and its inherited general
            // classifications by its exact name.
            MMText text = ((MM2Classification) ohStereotypeAble.Stereotype).GetTextOfGeneralTransitive()
                .FirstOrDefault(x => x.Name.Equals(TEXT));

            if (text == null)
                return true;

            var value = ohTextAble.GetModifyTextValues();

            // The stored value sits at the same position in SeqValue as its definition in SeqText;
            // -1 means nothing is stored yet and the merge starts from an empty document.
            var index = value.SeqText.IndexOf(text);

            var extValue = "";
            if (index > -1)
                extValue = value.SeqValue[index];

            var xmlDoc = new XmlDocument();
            xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "yes");

            // Existing content is parsed so new structures are merged into it rather than
            // replacing it.
            if (!string.IsNullOrEmpty(extValue))
            {
                try
                {
                    xmlDoc.LoadXml(extValue);
                }
                catch (Exception e)
                {
                    xmlDoc.DocumentElement?.SetAttribute("exception", e.Message);
                }
            }

            var parentChild = xmlDoc.DocumentElement;
            // For a child extensions element, content goes into the last child of the stored root;
            // if the stored root is itself an extensions element, nothing is written and false is
            // returned.
            if (isChild && BPMNSchema.BPMNExtensions.Name.Equals(info.ElementTag) && xmlDoc.DocumentElement != null)
            {
                if (BPMNSchema.BPMNExtensions.Name.Equals(xmlDoc.DocumentElement.Name))
                    return false;

                parentChild = xmlDoc.DocumentElement.LastChild as XmlElement;
            }

            // With no stored content parentChild is null, so the structure is added at document
            // level.
            info.AddToDocument(xmlDoc, parentChild);

            // Duplicate namespace declarations are dropped so merged fragments do not repeat them
            // on every element.
            XmlWriterSettings wS = new XmlWriterSettings
            {
                Encoding = Encoding.GetEncoding("utf-8"),
                Indent = true,
                NamespaceHandling = NamespaceHandling.OmitDuplicates
            };

            // Write xml document
            using StringWriter sw = new StringWriter();
            using (XmlWriter w = XmlWriter.Create(sw, wS))
            {
                xmlDoc.WriteContentTo(w);
                w.Close();
            }

            // An empty serialisation means nothing was produced, so the text is left untouched.
            if (!sw.ToString().Any())
                return true;

            var texts = new List<MMText> { text };
            var values = new List<string>
            {
                sw.ToString()
            };
            try
            {
                // Write failures are reported as warnings and the import continues.
                ohTextAble.ModifyTextValuesDlg(texts, values, null, false);
            }
            catch (Exception e)
            {
                _logger.LogWarning(parent as ADClientAble,
                    string.Format(NlsBPMNImport.BPMNSetTextFailed,
                        ((ELObject)parent).MetaName, ((ELElement)parent).DisplayName, e.Message));
            }

            return true;
        }
    }
}
