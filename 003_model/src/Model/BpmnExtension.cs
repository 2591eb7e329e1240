/*
 * Holds an extension element's XML structure and routes its text into it, so XmlStructure must be
 * assigned before SetText writes to it.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BpmnExtension : BPMNModelElement
    {
        public XmlStructure XmlStructure;

        public BpmnExtension(IEnumerable<XmlProperty> lProperties): base(lProperties)
        {
        }

        internal override void SetText(string txt)
        {
            XmlStructure.Text = txt;
        }
    }
}
