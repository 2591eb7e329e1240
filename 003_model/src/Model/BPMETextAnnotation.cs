/*
 * Creates the model element for a BPMN text annotation. If no type name is given, or the type is
 * MEComment, it creates a comment under the nearest structural owner. Otherwise it creates a
 * BPArtifact. Inside a process with several lanes, it first finds the lane whose diagram shape
 * contains most of the annotation's shape and creates the artifact there through the diagram's
 * context-menu template. It then links any referenced stereotype-able element and sets the name.
 */
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2class;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNImport.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMETextAnnotation : BPMNModelElement
    {
        public BPMETextAnnotation(List<XmlProperty> lProperties) : base(lProperties)
        {
            LProperties = lProperties;
        }

        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            if (string.IsNullOrEmpty(Typename) || "SOLNONEX.Innovator.API.icw2model.MEComment".Equals(Typename))
            {
                var tCreate = bpmeFactory.GetTemplate(typeof(MEComment), 0, Profilename, Stereotypename);
                ELContAsgnAble element = ohContainer as ELContAsgnAble;
                // The owner chain is climbed to the first package, component, process,
                // collaboration or sub-process, or to the top owner, so the comment is not placed
                // under a lower element.
                while (element != null && element is MEPackage == false && element is CLComponent == false && element is BPProcess == false && element is BPCollaboration == false && element is BPSubProcess == false && element.Owner != null)
                {
                    element = element.Owner as ELContAsgnAble;
                }
                MEComment cMEComment = MECommentHelper.Create(ohContainer.Context, tCreate, element as ELContainerAble);
                cMEComment.SetCommentAble(new List<MECommentAble>());
                return cMEComment;
            }
            else
            {
                BPDiaLaneNode newOwner = null;
                var ohProcess = ohContainer as BPProcess;
                if (ohProcess != null)
                {

                    var dnLaneNodes = ohProcess.MasterProcessViewNode.GetOwnedElementTransitiveDown<BPDiaLaneNode>();
                    // With at most one lane node, no lane is searched, and the artifact is created
                    // directly in the process.
                    if (dnLaneNodes.Count > 1)
                    {
                        // dict maps lane elements and this annotation to their shapes, dictLanes
                        // maps each logical lane to its lane element, and dictDnLanes maps each
                        // diagram lane node to its logical lane.
                        Dictionary<BPMNModelElement, DIBPMNShape> dict = new Dictionary<BPMNModelElement, DIBPMNShape>();
                        Dictionary<BPLane, BPMNModelElement> dictLanes = new Dictionary<BPLane, BPMNModelElement>();
                        Dictionary<BPDiaLaneNode, BPLane> dictDnLanes = new Dictionary<BPDiaLaneNode, BPLane>();
                        foreach (var laneNode in dnLaneNodes)
                        {
                            var lane = laneNode.GetLogic<BPLane>().FirstOrDefault();
                            dictDnLanes[laneNode] = lane;
                        }

                        var me = this.Parent;
                        // The shapes are gathered from the nearest BPMEContainer ancestor, so
                        // lanes and the annotation from the same container are compared.
                        while (!(me is BPMEContainer))
                        {
                            me = me.Parent;
                        }
                        var shapes = me.GetChildrenTransitive().OfType<DIBPMNShape>();

                        foreach (var shape in shapes)
                        {
                            var bpmnme = shape.GetBPMNLogic(bpmeFactory);
                            if (bpmnme is BPMELane laneme)
                            {
                                dictLanes[laneme.OhLane] = bpmnme;
                                dict[bpmnme] = shape;
                            }
                            else if (this.Equals(bpmnme))
                            {
                                dict[bpmnme] = shape;
                            }
                        }

                        if (dict.TryGetValue(this, out DIBPMNShape mine))
                        {
                            Rect r1 = new Rect(mine.Position, mine.Size);
                            List<KeyValuePair<DIBPMNShape, BPDiaLaneNode>> oh = new List<KeyValuePair<DIBPMNShape, BPDiaLaneNode>>();
                            foreach (var laneNode in dnLaneNodes)
                            {
                                var lane = dictDnLanes[laneNode];
                                var laneme = dictLanes[lane];
                                var laneShape = dict[laneme];
                                var r2 = new Rect(laneShape.Position, laneShape.Size);
                                if (r1.IsMostlyWithin(r2))
                                {
                                    oh.Add(new KeyValuePair<DIBPMNShape, BPDiaLaneNode>(laneShape, laneNode));
                                }
                            }
                            // Nested lanes can all contain the annotation, so the smallest one
                            // wins; for areas 20000 and 5000, the 5000 lane is chosen. If no lane
                            // contains it, the default pair gives a null value and newOwner stays
                            // null.
                            var cand = oh.OrderBy(x => x.Key.Size.Area).FirstOrDefault().Value;
                            newOwner = cand;
                        }
                    }
                }

                BPArtifact cTextAnnot = null;
                var tCreate = bpmeFactory.GetTemplate(typeof(BPArtifact), 0, Profilename, Stereotypename);
                if (newOwner == null)
                {
                    cTextAnnot = BPArtifactHelper.Create(ohContainer.Context, tCreate, ohContainer);
                }
                else
                {
                    BPDia bPDia = newOwner.Diagram as BPDia;
                    MMMenuItem menuItem = null;
                    // The creation command is the context-menu item whose template equals tCreate.
                    // If none is found, cTextAnnot stays null.
                    foreach (var menu in bPDia.GetMenu(K_MENU.IcwContextMenu))
                    {
                        foreach (var group in menu.Seq)
                        {
                            if (tCreate.Equals(group.OhAble)) { menuItem = group.OhItem; break; }
                        }
                        if (menuItem != null) break;
                    }
                    if (menuItem != null)
                    {
                        bPDia.LockCmd();
                        // The item's template is evaluated with the lane node as target, and the
                        // BPArtifact is taken from what it returns.
                        cTextAnnot = menuItem.EvaluateTemplate(new List<ADClientAble> { newOwner }, null, new Point(0, 0), new Point(0, 0), new Point(0, 0)).GetLogic<BPArtifact>().FirstOrDefault();
                    }
                }

                if (Reference != null)
                {
                    var s = Reference as MEStereotypeAble;
                    // RepresentedElement is set only when the reference is an MEStereotypeAble and
                    // an artifact was actually created.
                    if (s != null && cTextAnnot != null)
                    {
                        cTextAnnot.RepresentedElement = s;
                    }
                }
                var result = cTextAnnot;
                SetName(cTextAnnot, bpmeFactory);
                return result;
            }
        }
    }
}
