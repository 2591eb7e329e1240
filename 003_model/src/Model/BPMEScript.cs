/*
 * Holds the trimmed text of a BPMN script and copies it onto the enclosing task node, creating no
 * element of its own. The text reaches the task only if SetText ran before CreateChild; otherwise
 * the script is set to null.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

// ReSharper disable once CheckNamespace
namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    class BPMEScript : BPMNModelElement
    {
        private string _scriptText;

        public BPMEScript(List<XmlProperty> lProperties)
            : base(lProperties)
        {
            LProperties = lProperties;
        }

        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            var ohTask = ohContainer as BPTaskNode;
            if (ohTask == null)
                return null;
            ohTask.Script = _scriptText;
            return null;
        }

        internal override void SetText(string txt)
        {
            // Leading and trailing whitespace around the XML content is removed before the text is
            // stored.
            _scriptText = txt.Trim();
        }
    }
}
