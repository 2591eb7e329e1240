/*
 * Holds a localized text read from BPMN XML and passes it on as a translation attribute of the
 * element it localizes. The constructor reads the language from xml:lang and the target from
 * i18n:target. SetText then walks up to the owning element and calls SetTranslationAttribute on
 * it.
 */
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    class BpmnLocalization : BPMNModelElement
    {
        public string Language { get; set; }
        public string Text { get; set; }
        public string Target { get; set; }

        public BpmnLocalization(IEnumerable<XmlProperty> lProperties) : base(lProperties)
        {
            foreach (var p in lProperties)
            {
                if (Equals(p.NamespaceUri, Namespace.XML.URI))
                {
                    if (Equals(p.Name, "lang"))
                    {
                        Language = p.Value;
                    }
                }
                else if (Equals(p.NamespaceUri, Namespace.I18N.URI))
                {
                    if (Equals(p.Name, "target"))
                    {
                        Target = p.Value;
                    }
                }
            }
        }

        internal override void SetText(string txt)
        {
            this.Text = txt;
            // If Parent is not a BpmnExtension, parentElement is null and only Text is stored.
            var parentElement = (this.Parent as BpmnExtension)?.Parent;
            if (parentElement is DIBPMNPlane plane)
            {
                parentElement = plane.Parent;
            }

            if (parentElement != null)
            {
                List<XmlProperty> props = new List<XmlProperty>() { new XmlProperty("value", Namespace.BPANDA.URI, Namespace.BPANDA.Prefix, Text) };
                BPMNModelElement translatedElement = parentElement;
                // Example: Target null becomes "@name" and adds a name property "@name", keeping
                // the "@". Target "label" with children goes to the first child. With no children,
                // only the value property is set on parentElement.
                if (string.IsNullOrEmpty(Target) || Target.Contains("@") || parentElement.LChildren.Any())
                {
                    string targetProperty = string.IsNullOrEmpty(Target) ? "@name" : Target;
                    int num = targetProperty.IndexOf("@");
                    if (num > -1)
                    {
                        props.Add(new XmlProperty("name", Namespace.BPANDA.URI, Namespace.BPANDA.Prefix, targetProperty.Substring(num)));
                    }
                    else
                    {
                        // LChildren is non-empty here, because a Target without "@" only enters
                        // this block through LChildren.Any().
                        translatedElement = parentElement.LChildren[0];
                    }
                }

                translatedElement.SetTranslationAttribute(Language, props);
            }
        }
    }
}
