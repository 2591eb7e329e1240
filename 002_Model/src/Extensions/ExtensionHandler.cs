/*
 * Runs the registered BPMN extensions against one exported XML element. Version-one extensions run
 * only when any are registered. Each receives the element's bpmn:extensionElements container,
 * found or created by GetExtension, except for PRDia elements, which receive the element itself.
 * Version-two extensions always receive the element itself and place their own output. Both lists
 * must be set before ExtendXml is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.Plugins.BPMNExport.Model;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using SOLNONEX.Innovator.Util.Server;
using ArgEntry = SOLNONEX.Innovator.API.icw2meta.ARG_MMTextValueList;
using static SOLNONEX.Innovator.API.icw2elem.K_CW2;
using SOLNONEX.Innovator.API.icw2bp;
using Nls = SOLNONEX.Innovator.Plugins.BPMNExport.NlsBPMNExport;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Extensions
{
    internal class ExtensionHandler
    {
        public List<IBpmnExtension> Extensions { get; set; }
        public List<IBpmnExtensionV2> ExtensionsV2 { get; set; }

        public void ExtendXml(XmlDocument document, XmlElement xmlElement, ELElement ohElem)
        {
            // Guarding on Any stops GetExtension from appending an empty extensionElements child
            // when no version-one extension is registered.
            if (Extensions.Any())
            {
                var e = xmlElement;
                if (!(ohElem is PRDia))
                {
                    e = GetExtension(document, xmlElement);
                }
                foreach (var ext in Extensions)
                {
                    Utilities.BPMNLogger.Instance.LogInfo("ExtensionHandler:ExtendXml V1 "+ext+" "+ohElem);
                    ext.ExtendXml(document, e, ohElem);
                    Utilities.BPMNLogger.Instance.LogInfo("ExtensionHandler:ExtendXml V1 ready");
                }
            }
            foreach (var ext in ExtensionsV2)
            {
                // Only extensions other than InoBpmn, bpandaBpmn and SignavioBpmn are logged
                // before and after they run.
                if(!(ext is InoBpmn || ext is bpandaBpmn || ext is SignavioBpmn)) Utilities.BPMNLogger.Instance.LogInfo("ExtensionHandler:ExtendXml V2 "+ ext + " " + ohElem);
                ext.ExtendXml(document, xmlElement, ohElem);
                if(!(ext is InoBpmn || ext is bpandaBpmn || ext is SignavioBpmn)) Utilities.BPMNLogger.Instance.LogInfo("ExtensionHandler:ExtendXml V2 ready");
            }
        }

        private static XmlElement GetExtension(XmlDocument document, XmlElement xmlElement)
        {
            // Looks up the container in three steps. First it takes the element itself if it
            // already is bpmn:extensionElements, then its first such child, and otherwise appends
            // a new one as the last child. Repeated calls therefore return the same container
            // instead of adding duplicates.
            var extensionElements = xmlElement.LocalName.Equals("extensionElements") && xmlElement.NamespaceURI.Equals(Namespace.BPMN.URI) ? xmlElement : null;
            if (extensionElements != null)
            {
                return extensionElements;
            }
            extensionElements = xmlElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(x => x.LocalName.Equals("extensionElements") && x.NamespaceURI.Equals(Namespace.BPMN.URI));
            if (extensionElements != null)
            {
                return extensionElements;
            }

            //create extension element and append
            extensionElements = document.CreateElement(Namespace.BPMN.Prefix,"extensionElements", Namespace.BPMN.URI);
            xmlElement.AppendChild(extensionElements);
            return extensionElements;
        }
    }
}
