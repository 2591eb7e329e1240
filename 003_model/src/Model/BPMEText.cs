/*
 * Holds the trimmed text content of a BPMN text element. When it is processed as a child, it
 * writes that text into its container instead of creating an element: a comment's body or an
 * artifact's name. If SetText has not run, an empty string is written.
 */
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;
using System.Collections.Generic;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMEText : BPMNModelElement
    {
        private string _text = string.Empty;

        public BPMEText(List<XmlProperty> lProperties) : base(lProperties)
        {
            LProperties = lProperties;
        }

        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            if (ohContainer is MEComment meComment)
            {
                meComment.Body = _text;
            }
            else if (ohContainer is BPArtifact bp)
            {
                bp.Name = _text;
            }

            // Returning null signals that no model element was created for the text.
            return null;
        }

        internal override void SetText(string txt)
        {
            _text = txt.Trim();
        }
    }
}
