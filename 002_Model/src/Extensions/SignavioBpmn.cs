/*
 * Exports the text of elements attached to a comment into the comment's XML. Only commented
 * elements that are text-able and neither a flow element nor a participant are used. A non-default
 * "BPMN extension" value is parsed, and its root's child elements are copied into the comment
 * element. Other named non-default text values and flow documents become ino:text name/value pairs
 * in the extension container.
 */
using System.Xml;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using ArgEntry = SOLNONEX.Innovator.API.icw2meta.ARG_MMTextValueList;
using SOLNONEX.Innovator.Plugins.BPMNExport.Model;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Extensions
{
    public class SignavioBpmn : BaseBpmn
    {
        private const string TEXT="BPMN extension";
        public override void ExtendXml(XmlDocument document, XmlElement xmlElement, ELElement ohElem)
        {
            // Only comments produce output; any other element returns immediately.
            if (!(ohElem is MEComment comment)) return;
            foreach (var cao in comment.GetCommentAble<MECommentAble>())
            {
                if (cao is BPFlowElement || cao is BPParticipant || !(cao is MMTextAble))
                {
                    continue;
                }
                var values = ((MMTextAble)cao).GetModifyTextValues();
                for (var i = 0; i < values.SeqValue.Count; i++)
                {
                    var name = values.SeqText[i].Name;
                    var value = values.SeqValue[i];
                    if (values.SeqDefault[i] || string.IsNullOrEmpty(name)) continue;
                    if (name.Equals(TEXT))
                    {
                        var document2 =new XmlDocument();
                        // Unlike InoBpmn, this code does not catch a value that is not well-formed
                        // XML, so the exception leaves ExtendXml.
                        document2.LoadXml(value);
                        var root = document2.DocumentElement;
                        if (root == null) continue;

                        // The root itself is dropped; only its element children are copied, and
                        // directly into xmlElement rather than into its extension container.
                        foreach (var child in root.ChildNodes)
                        {
                            if(child is XmlElement element)
                                CopyElement(xmlElement, element);
                        }
                    }
                    else
                    {
                        // Text elements use the INO namespace, although GetNamespace reports
                        // SIGNAVIO.
                        var xmlResource = document.CreateElement(Namespace.INO.Prefix,"text",Namespace.INO.URI);
                        xmlResource.SetAttribute("name",name);
                        xmlResource.SetAttribute("value",value);

                        var extension = GetExtension(document, xmlElement);
                        extension.AppendChild(xmlResource);
                    }
                }
                var mods = ((MMTextAble)cao).GetModifyFlowDocuments();
                for (var i = 0; i < mods.SeqValue.Count; i++)
                {
                    var name = mods.SeqText[i].Name;
                    // Flow documents named TEXT are skipped before the value is read, and so are
                    // default, read-only or unnamed ones.
                    if(TEXT.Equals(name)) continue;
                    var value = mods.SeqValue[i];
                    if (mods.SeqDefault[i] || mods.SeqReadOnly[i] || string.IsNullOrEmpty(name)) continue;
                    var xmlResource = document.CreateElement(Namespace.INO.Prefix,"text",Namespace.INO.URI);
                    xmlResource.SetAttribute("name",name);
                    xmlResource.SetAttribute("value",value);

                    var extension = GetExtension(document, xmlElement);
                    extension.AppendChild(xmlResource);
                }
            }
        }

        public override Namespace GetNamespace()
        {
            return Namespace.SIGNAVIO;
        }

        public override string GetDefinition()
        {
            return "tSignavio";
        }
    }
}
