/*
 * Exports a model comment as a BPMN textAnnotation and decides which container element it belongs
 * to. ToXml writes the element with a plain-text textFormat attribute and a bpmn:text child
 * holding the comment body. FindParent attaches the annotation to the nearest process, subprocess
 * or collaboration above the annotated element. When no annotated element is found, it uses the
 * first top-level element that has such a container in its ancestor chain.
 */
using System.Xml;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    internal class BPMNTextAnnotation : BPMNModelElement
    {
        public BPMNTextAnnotation(ELElement ohElem) : base(ohElem)
        {
        }

        #region Overrides of BPMNModelElement

        /// <summary>
        /// LChildren is checked for null before its children are exported.
        /// </summary>
        internal override void ToXml(XmlDocument document, XmlElement root, ExtensionHandler handler)
        {
            XmlElement elemSelf = document.CreateElement(Namespace.BPMN.Prefix, ElementTag, Namespace.BPMN.URI);
            root.AppendChild(elemSelf);
            AddAttributes(document, elemSelf);
            AddDescription(elemSelf);
            AddExtension(document, elemSelf, handler);
            AddElement(document, elemSelf);

            if (LChildren != null)
            {
                foreach (var child in LChildren)
                {
                    child.ToXml(document, elemSelf, handler);
                }
            }
        }
        internal override string ElementTag => "textAnnotation";
        protected override int SortLevel => 50;
        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            const string txtFormat = "text/plain";
            base.AddAttributes(document, elemSelf);
            // textFormat is written only when the model element is an MEComment.
            if (MOh is MEComment)
            {
                elemSelf.SetAttribute("textFormat", txtFormat);
            }
        }

        internal override void AddElement(XmlDocument document, XmlElement elemSelf)
        {
            base.AddElement(document, elemSelf);
           
            // Non-comment elements get no text child; a comment's body becomes a single text node
            // inside bpmn:text.
            if (!(MOh is MEComment comment))
            {
                return;
            }

            var textElement = document.CreateElement(Namespace.BPMN.Prefix, "text", Namespace.BPMN.URI);
            textElement.AppendChild(document.CreateTextNode(comment.Body));
            elemSelf.AppendChild(textElement);
        }

        /// <summary>
        /// Returns false only when the base search fails. Otherwise it returns true, even when no
        /// container was found and the annotation stays unattached.
        /// </summary>
        internal override bool FindParent()
        {
            if (!base.FindParent())
            {
                return false;
            }
            if (!(MOh is MEComment mComment))
            {
                return true;
            }
            
            // The annotated element is mapped to its export element. When that yields null, the
            // top-level elements are scanned, and the first whose chain of itself and its parents
            // reaches a process, subprocess or collaboration is used.
            BPMNModelElement target = BPMNModelElementFactory.FindElement(Cache.Instance.Get(mComment, K_VW2.ANNOTATEDELEMENT));
            var topLevel = BPMNModelElementFactory.GetTopLevelElements();
            if (target == null)
            {
                foreach (var tl in topLevel)
                {
                    var current = tl;
                    var he = current.MOh;
                    var sp = he as API.icw2bp.BPSubProcess;
                    var p = he as API.icw2bp.BPProcess;
                    var col = he as API.icw2bp.BPCollaboration;

                    while (p == null && sp == null && col == null
                    && current.Parent != null)
                    {
                        current = current.Parent;
                        he = current.MOh;
                        sp = he as API.icw2bp.BPSubProcess;
                        p = he as API.icw2bp.BPProcess;
                        col = he as API.icw2bp.BPCollaboration;
                    }
                    if (col != null || p != null || sp != null)
                    {
                        target = current;
                        break;
                    }
                }
            }

            // Walks up Parent from the chosen element until a process, subprocess or collaboration
            // is reached. Example: an annotation on a task inside a subprocess walks from the task
            // to the subprocess and is appended there. If the chain ends without such a container,
            // nothing is appended.
            if (target != null)
            {
                var parentElem = target.MOh;
                var sp = parentElem as API.icw2bp.BPSubProcess;
                var p = parentElem as API.icw2bp.BPProcess;
                var col = parentElem as API.icw2bp.BPCollaboration;
              
                while (p == null && sp == null && col == null
                && target.Parent != null)
                {
                    target = target.Parent;
                    parentElem = target.MOh;
                    sp = parentElem as API.icw2bp.BPSubProcess;
                    p = parentElem as API.icw2bp.BPProcess;
                    col = parentElem as API.icw2bp.BPCollaboration;
                }

                if (col != null || p != null || sp != null)
                {
                    target.AppendChild(this);
                }
            }

            return true;
        }
        #endregion
    }
}
