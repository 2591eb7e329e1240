/*
 * Exports either an association artifact or a comment-to-element assignment as a BPMN association
 * element. ToXml creates the element under the given root and fills sourceRef, targetRef and
 * associationDirection through AddAttributes. For true association artifacts it also adds a
 * description and extension, then recurses into child wrappers. FindParent walks owner links
 * through the Cache to find a container and attaches this wrapper to that container's wrapper.
 * GetAdditionalElements returns the assigned comment so it can be exported as well.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    internal class BPMNAssociationArtifact : BPMNModelElement
    {
        public BPMNAssociationArtifact(ELElement ohElem) : base(ohElem)
        {
        }

        internal override string ElementTag => "association";

        protected override int SortLevel => 52;

        internal override void ToXml(XmlDocument document, XmlElement root, ExtensionHandler handler)
        {
            var elem = document.CreateElement(Namespace.BPMN.Prefix, ElementTag, Namespace.BPMN.URI);
            root.AppendChild(elem);
            AddAttributes(document, elem);
            // Description and extension are written only for a BPAssociationArtifact; a
            // MECommentAssign gets attributes, nested content and children only.
            if (MOh is BPAssociationArtifact)
            {
                AddDescription(elem);
                AddExtension(document, elem, handler);
            }
            AddElement(document, elem);
            // A null child list ends the export here, with the element already appended and
            // filled.
            if (LChildren == null) return;
            foreach (var child in LChildren)
            {
                child.ToXml(document, elem, handler);
            }
        }

        internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
        {
            base.AddAttributes(document, elemSelf);
            var iArtifact = MOh as BPAssociationArtifact;
            if (iArtifact != null)
            {
                var source = iArtifact.Source;
                elemSelf.SetAttribute("sourceRef", Cache.Instance.GetUniqueId(source));

                var target = iArtifact.Target;
                elemSelf.SetAttribute("targetRef", Cache.Instance.GetUniqueId(target));

                // Any direction other than One or Both, including an unrecognised value, is
                // written as "None".
                String direction;
                switch (iArtifact.AssociationDirection)
                {
                    case K_BP_ASSOCIATION_DIRECTION.K_BP_AD_ONE:
                        direction = "One"; break;
                    case K_BP_ASSOCIATION_DIRECTION.K_BP_AD_BOTH:
                        direction = "Both"; break;
                    default:
                        direction = "None"; break;
                }
                elemSelf.SetAttribute("associationDirection", direction);
            }

            // This check is independent of the one above. For a comment assignment, the comment is
            // the source and the commented element is the target, and the direction is always
            // "None".
            var commentAssign = MOh as MECommentAssign;
            if (commentAssign != null)
            {
                var source = commentAssign.Comment;
                elemSelf.SetAttribute("sourceRef", Cache.Instance.GetUniqueId(source));

                var target = commentAssign.CommentAble;
                elemSelf.SetAttribute("targetRef", Cache.Instance.GetUniqueId(target));

                elemSelf.SetAttribute("associationDirection", "None");
            }
        }

        internal override IEnumerable<ELElement> GetAdditionalElements()
        {
            var mca = MOh as MECommentAssign;
            var list = new List<ELElement>();
            // Returns an empty list when the wrapped element is not a comment assignment or has no
            // comment; otherwise returns a one-item list holding the comment.
            if (mca?.Comment == null)
            {
                return list;
            }
            list.Add(mca.Comment);
            return list;
        }

        internal override bool FindParent()
        {
            if (!base.FindParent())
            {
                return false;
            }

            ELElement srcElem = MOh as MECommentAssign;
            srcElem = srcElem ?? MOh as BPAssociationArtifact;
            if (srcElem != null)
            {
                // Starts from the direct owner of the association or the comment assignment.
                ELElement next = Cache.Instance.Get(srcElem, K_VW2.K_VW2_OWNER);

                ELContAsgnAble parent = next as ELContAsgnAble;
                // When the owner is a comment or an artifact, it is skipped and owner links are
                // climbed until a subprocess, process or collaboration is reached, or null. Any
                // other owner is used directly if it is an ELContAsgnAble.
                if (next is MEComment || next is BPArtifact)
                {
                    parent = Cache.Instance.Get(next, K_VW2.K_VW2_OWNER) as ELContAsgnAble;
                    while (parent != null && !(parent is BPSubProcess) && !(parent is BPProcess) &&
                           !(parent is BPCollaboration))
                    {
                        parent = Cache.Instance.Get(parent, K_VW2.K_VW2_OWNER) as ELContAsgnAble;
                    }
                }

                if (parent != null)
                {
                    // If no wrapper is found for the parent, the association stays unattached, yet
                    // the method still returns true.
                    BPMNModelElement parentModel = BPMNModelElementFactory.FindElement(parent);
                    parentModel?.AppendChild(this);
                }
            }

            return true;
        }
    }
}
