/*
 * Acts as the root container for lanes. It pins itself at the origin before its lanes lay
 * themselves out. On export it only looks up an existing presentation for its logic element and
 * never creates one.
 */
using System.Linq;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.Controls;
using SOLNONEX.Innovator.Plugins.BPMNImport.Utilities;
using SOLNONEX.Innovator.Util;

//---------------------------------------------------------------------------

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model.PresElement
{
    internal class LaneSet : Container
    {
        internal override void CorrectPosition()
        {
            CorrectedPosition = new Point(0, 0);
            Children.ForEach(x => x.CorrectPosition());
        }

        internal override void ToServer(PRPresElement presElement)
        {
            // Any parent other than a process view node stops the export, including for all child
            // lanes.
            if (!(presElement is BPDiaProcessViewNode))
                return;

            BPDiaProcessViewNode parentDiaNode = (BPDiaProcessViewNode)presElement;
            BPDia dia = parentDiaNode.Diagram as BPDia;
            if (dia == null)
                return;

            var laneSetContent = dia.GetPresentationOfLogic<PRDiaNode>(OhLogic as MEModelElement);
            if (laneSetContent.Any())
                OhContent = laneSetContent[0];

            // Lanes receive the process view node itself, not the lane set's presentation, so they
            // are added directly under that view node.
            foreach (var item in Children)
                item.ToServer(parentDiaNode);
        }
    }
}
