/*
 * Gathers the model elements drawn on a BPMN diagram plane for a BPDiaViewNode. GetChildren walks
 * the view node's owned presentation content through GetTransitiveChildren. It then appends the
 * diagram notes and note edges of the root presentation content. IsHorizontal defaults to true,
 * and nothing in this class reads it.
 */
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;
using SOLNONEX.Innovator.API.icw2elem;
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2pres;
using System.Linq;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    internal class BPMNPlane : BPMNDiaElement
    {
        public bool IsHorizontal { get; set; }

        internal override string ElementTag => "BPMNPlane";

        public BPMNPlane(ELElement ohElem) : base(ohElem)
        {
            IsHorizontal = true;
        }

        #region [Methods]

        internal override IEnumerable<ELElement> GetChildren()
        {
            // Any other source object gives an empty plane.
            if (!(MOh is BPDiaViewNode bPDiaViewNode))
            {
                return new List<ELElement>();
            }

            var children = GetTransitiveChildren(bPDiaViewNode);
            children.RemoveAll(x => x == null);

            // Notes and note edges are taken from the root presentation content rather than from
            // the recursive walk, and they are appended after all walked elements.
            var oRootPresContent = Cache.Instance.Get(bPDiaViewNode, K_VW2.BPDiaViewNodeToRootPRPresContentTransitiveChildrenTransitiveOwner);
            var diaNotes = Cache.Instance.GetList(oRootPresContent, K_VW2.PRPresContentDiaNote).OfType<PRDiaNote>();
            children.AddRange(diaNotes);
            var prDiaNoteEdge = Cache.Instance.GetList(oRootPresContent, K_VW2.PRPresContentDiaNoteEdge).OfType<PRDiaNoteEdge>();
            children.AddRange(prDiaNoteEdge);

            return children;
        }

        /// <summary>
        /// Direct children are chosen by node type: owned presentation content for view nodes, the
        /// owned process node for participant nodes, and the called process for task nodes when
        /// AlsoCalledProcesses is on. Each child is then expanded, and its descendants are appended
        /// after all direct children. Example: contents A and B, where A owns process node P, give
        /// [A, B, P].
        /// </summary>
        private List<ELElement> GetTransitiveChildren(ELElement oh)
        {
            var children = new List<ELElement>();
            if (oh is BPDiaViewNode bpViewNode)
            {
                foreach (var item in bpViewNode.GetOwnedViewElementTransitiveDownByOrder<PRPresContent>())
                {
                    if (item != null)
                    {
                        children.Add(item);
                    }
                }
            }
            else if (oh is BPDiaParticipantNode bpPartNode)
            {
                if (bpPartNode.OwnedProcessNode != null)
                {
                    children.Add(bpPartNode.OwnedProcessNode);
                }
            }
            else if (oh is BPDiaTaskNode taskNode)
            {
                var oProcessElementRef = Cache.Instance.Get(oh, K_VW2.BPDiaTaskNodeToBeginProcessElementRef);
                // Called processes are walked only in the AlsoCalledProcesses mode; otherwise the
                // task node contributes nothing.
                if (oProcessElementRef != null && BPMNDefinitions.Mode.AlsoCalledProcesses)
                {
                    children.Add(oProcessElementRef);
                }
            }

            var transitiveChildren = new List<ELElement>();

            foreach (var child in children)
            {
                transitiveChildren.AddRange(GetTransitiveChildren(child));
            }
            children.AddRange(transitiveChildren);

            return children;
        }
        #endregion [Methods]
    }
}
