/*
 * Writes a plain reference element whose tag and sort level come from the constructor, with the
 * referenced object's cached unique id as its only content. No attributes, description, extension
 * or children are written. The single-argument constructor leaves _qName null and _sortLevel 0, so
 * the tag then has no value.
 */
using System.Xml;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    internal class BPMNQName : BPMNModelElement
    {
        private readonly string _qName;
        private readonly int _sortLevel;

        public BPMNQName(ELElement ohElem)
            : base(ohElem)
        {
        }

        public BPMNQName(ELElement ohElem, string qName, int sortLevel)
            : this(ohElem)
        {
            _qName = qName;
            _sortLevel = sortLevel;
        }

        internal override void ToXml(XmlDocument document, XmlElement root, ExtensionHandler handler)
        {
            var ret = document.CreateElement(Namespace.BPMN.Prefix, ElementTag, Namespace.BPMN.URI);
            root.AppendChild(ret);
            // The text is the unique id of MOh, which is the referenced object rather than the
            // owner of the reference.
            ret.AppendChild(document.CreateTextNode(Cache.Instance.GetUniqueId(MOh)));
        }

        internal override string ElementTag
        {
            get { return _qName; }
        }

        protected override int SortLevel
        {
            get { return _sortLevel; }
        }
    }
}
