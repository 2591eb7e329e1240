/*
 * Reads a translation entry whose name comes from its BPANDA-namespaced name attribute. On
 * receiving text, it forwards a name/value property pair to the element two levels above its
 * localization parent, keyed by that localization's language.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BpmnElementTranslation: BPMNModelElement
    {
        public BpmnElementTranslation(IEnumerable<XmlProperty> lProperties): base(lProperties)
        {
            // Only the first attribute that matches both namespace and name is used; without one,
            // Name is not set here.
            foreach (var xmlProperty in lProperties)
            {
                if (Equals(xmlProperty.NamespaceUri, Namespace.BPANDA.URI) && Equals(xmlProperty.Name, "name"))
                {
                    Name = xmlProperty.Value;
                    break;
                }
            }
        }

        internal override void SetText(string txt)
        {
            // Text is dropped when the parent is not a BpmnLocalization, or when the chain above
            // it ends early.
            var localization = Parent as BpmnLocalization;
            if (localization == null)
                return;

            var lProperties = new List<XmlProperty>();

            var namePr = new XmlProperty("name", Namespace.BPANDA.URI, Namespace.BPANDA.Prefix, Name);
            var valuePr = new XmlProperty("value", Namespace.BPANDA.URI, Namespace.BPANDA.Prefix, txt);

            lProperties.Add(namePr);
            lProperties.Add(valuePr);

            localization.Parent?.Parent?.SetTranslationElement(localization.Language, lProperties);
        }
    }
}
