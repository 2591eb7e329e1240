using System.Collections.Generic;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

// ReSharper disable once CheckNamespace
namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    /// <summary>
    /// Keeps the element text in SourceOrTarget; IsSource is false unless the caller passes true.
    /// </summary>
    class BPMESourceOrTarget : BPMNModelElement
    {
        internal string SourceOrTarget;
        internal bool IsSource;

        public BPMESourceOrTarget(List<XmlProperty> lProperties, bool isSource = false)
            : base(lProperties)
        {
            LProperties = lProperties;
            this.IsSource = isSource;
        }

        internal override void SetText(string txt)
        {
            this.SourceOrTarget = txt;
        }
    }

    /// <summary>
    /// Same shape as BPMESourceOrTarget, for the reference form of the element.
    /// </summary>
    class BPMESourceOrTargetRef : BPMNModelElement
    {
        internal string SourceOrTarget;
        internal bool IsSource;

        public BPMESourceOrTargetRef(List<XmlProperty> lProperties, bool isSource = false)
            : base(lProperties)
        {
            LProperties = lProperties;
            this.IsSource = isSource;
        }

        internal override void SetText(string txt)
        {
            this.SourceOrTarget = txt;
        }
    }
}
