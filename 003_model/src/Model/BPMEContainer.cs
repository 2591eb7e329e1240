/*
 * Wraps an existing ELContainerAble as the root of the imported BPMN tree, passes layout calls
 * down to its children, and reconciles the logical BPMN hierarchy with the diagram interchange
 * data. GraphicOverwritesLogic reads each diagram's shapes and edges and assigns every shaped
 * element to the smallest shape that encloses it. It then removes logical nodes, containers and
 * flows that appear in no diagram, splicing their surviving children up to the nearest kept
 * ancestor. Finally it moves elements and lanes under their graphical parents. All of this mutates
 * the shared Parent/LChildren links and calls the factory's DeleteLookup.
 */
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;
using SOLNONEX.Innovator.Util.Extensions;
using SOLNONEX.Innovator.Util.Public;
using SOLNONEX.Innovator.Util.Public.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SOLNONEX.Innovator.Plugins.BPMNImport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMEContainer : BPMNModelElement
    {
        /// <summary>
        /// The constructor's parent when it is an ELContainerAble, otherwise null; CreateChild
        /// returns it and ToString prints it.
        /// </summary>
        private readonly ELContainerAble _ohElem = null;

        /// <summary>
        /// Value of the first xml:lang property passed to the constructor, or null when there is
        /// none.
        /// </summary>
        public string Language { get; set; }

        public BPMEContainer(object parent, List<XmlProperty> lProperties) : base(lProperties)
        {
            _ohElem = parent as ELContainerAble;
            LProperties = lProperties;
            foreach (var xmlProperty in lProperties)
            {
                // Both the XML namespace URI and the local name must match, so a lang attribute
                // without the xml namespace is ignored; static Equals tolerates null values.
                if (Equals(xmlProperty.NamespaceUri, Namespace.XML.URI) && Equals(xmlProperty.Name, "lang"))
                {
                    Language = xmlProperty.Value;
                    break;
                }
            }
        }

        /// <summary>
        /// Nothing new is created: the wrapped parent is returned as this node's element, and both
        /// arguments are unused.
        /// </summary>
        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // hier wird nichts gemacht
            return _ohElem;
        }

        internal override void UpdateLayout(BPMNImportModelElementFactory bpmeFactory)
        {
            // A container without children has nothing to lay out.
            if (LChildren == null)
            {
                return;
            }
            foreach (var bpmeChild in LChildren)
            {
                bpmeChild.UpdateLayout(bpmeFactory);
            }
        }

        internal override ElementSet PostLayout(BPMNImportModelElementFactory bpmeFactory)
        {
            var eResult = new ElementSet();
            if (LChildren == null)
            {
                // An empty set rather than null, so callers can always merge the result.
                return eResult;
            }
            foreach (var bpmeChild in LChildren)
            {
                eResult.AddRange(bpmeChild.PostLayout(bpmeFactory));
            }
            return eResult;
        }

        internal override void SetProperty(IEnumerable<XmlProperty> lProperties)
        {
            foreach (var lProperty in lProperties)
            {
                // Names are compared without namespace or value, so the first property with a
                // given name wins and later ones are dropped.
                if (LProperties.Exists(x => x.Name.Equals(lProperty.Name)))
                {
                    continue;
                }
                LProperties.Add(lProperty);
            }
        }

        /// <summary>
        /// Rebuilds the logical tree from the diagrams, which overrule the parsed nesting: map
        /// graphical parents, delete undrawn elements in three passes, splice deleted nodes out,
        /// then move children.
        /// </summary>
        internal override void GraphicOverwritesLogic(BPMNImportModelElementFactory bpmeFactory)
        {
            var diagrams = LChildren.OfType<DIBPMNDiagram>().ToList();

            // For each diagram, the one rectangle kept for every logical element drawn there.
            var lShapeCandidates = new Dictionary<DIBPMNDiagram, Dictionary<BPMNModelElement, Rect>>();
            // Logical elements drawn as edges in any diagram; these escape deletion even without a
            // shape.
            var lDatabase = new List<BPMNModelElement>();

            // Shaped element to its graphical parent, accumulated over all diagrams.
            var dLogicOnGraphic = new Dictionary<BPMNModelElement, BPMNModelElement>();
            foreach (var diagram in diagrams)
            {
                lShapeCandidates.Add(diagram, new Dictionary<BPMNModelElement, Rect>());
                // Only the first plane of a diagram is read.
                var plane = diagram.LChildren.OfType<DIBPMNPlane>().FirstOrDefault();

                if (plane != null)
                {
                    // The plane's own logical element, used as parent for shapes that no other
                    // shape encloses.
                    var root = plane.GetBPMNLogic(bpmeFactory);
                    foreach (var shape in plane.LChildren.OfType<DIBPMNShape>())
                    {
                        var logic = shape.GetBPMNLogic(bpmeFactory);
                        if (logic != null)
                        {
                            var size = shape.Size;
                            var rect = new Rect(shape.Position, size);
                            // When one element has several shapes in a diagram, the larger one is
                            // kept: 120x60 (area 7200) replaces 100x50 (area 5000).
                            if (lShapeCandidates[diagram].ContainsKey(logic))
                            {
                                var currentSize = lShapeCandidates[diagram][logic].Size;
                                if (currentSize.Area < size.Area)
                                {
                                    lShapeCandidates[diagram][logic] = rect;
                                }
                            }
                            else
                            {
                                lShapeCandidates[diagram].Add(logic, rect);
                            }
                        }

                    }

                    foreach (var keyValuePair in lShapeCandidates[diagram])
                    {
                        var lContained = new List<KeyValuePair<BPMNModelElement, Rect>>();
                        foreach (var candidate in lShapeCandidates[diagram])
                        {
                            // Every other rectangle that contains this one encloses it
                            // geometrically.
                            if (!keyValuePair.Equals(candidate) && candidate.Value.Contains(keyValuePair.Value))
                            {
                                lContained.Add(candidate);
                            }
                        }
                        if (lContained.Any())
                        {
                            // The smallest enclosing rectangle is the closest parent: a task
                            // inside a 600x200 lane and an 800x400 pool maps to the lane (120000 <
                            // 320000).
                            var bestMatching = lContained[0];
                            foreach (var matching in lContained)
                            {
                                var size = matching.Value.Size;
                                if (size.Area < bestMatching.Value.Size.Area)
                                {
                                    bestMatching = matching;
                                }

                            }
                            // For a mapping from an earlier diagram, the new parent wins only if
                            // the old one lies on its Parent chain, e.g. old pool P and new lane L
                            // under P gives L; an unrelated new parent leaves the old mapping.
                            if (dLogicOnGraphic.ContainsKey(keyValuePair.Key))
                            {
                                BPMNModelElement iterator;
                                for(iterator = bestMatching.Key; iterator != null; iterator = iterator.Parent)
                                {
                                    if (iterator.Equals(dLogicOnGraphic[keyValuePair.Key]))
                                    {
                                        break;
                                    }
                                }

                                if (iterator != null)
                                {
                                    dLogicOnGraphic[keyValuePair.Key] = bestMatching.Key;
                                }
                            }
                            else
                            {
                                dLogicOnGraphic.Add(keyValuePair.Key, bestMatching.Key);
                            }
                        }

                        // Sonderfall wenn Element in einem Pool ist, das im Modell nicht existiert
                        else
                        {
                            // A participant in a process plane is enclosed by nothing; root is
                            // redirected to the collaboration holding the participant that
                            // references the process, and stays redirected for the remaining
                            // shapes of this diagram.
                            if (keyValuePair.Key is BPMEParticipant && root is BPMEProcess)
                            {
                                var participant = root.Parent.LChildren.OfType<BPMECollaboration>().SelectMany(x => x.LChildren).OfType<BPMEParticipant>().FirstOrDefault(x => x.GetReference(bpmeFactory).Equals(root));
                                if (participant != null)
                                {
                                    root = participant.Parent;
                                }
                                
                            }

                            // Same deeper-parent rule as above, applied to the plane's root.
                            if (dLogicOnGraphic.ContainsKey(keyValuePair.Key))
                            {
                                BPMNModelElement iterator;
                                for (iterator = root; iterator != null; iterator = iterator.Parent)
                                {
                                    if (iterator.Equals(dLogicOnGraphic[keyValuePair.Key]))
                                    {
                                        break;
                                    }
                                }

                                if (iterator != null)
                                {
                                    dLogicOnGraphic[keyValuePair.Key] = root;
                                }

                            }
                            else
                            {
                                dLogicOnGraphic.Add(keyValuePair.Key, root);
                            }
                        }

                    }

                    // Edges are not placed, only recorded so that their logic survives the
                    // deletion passes.
                    foreach (var edge in plane.LChildren.OfType<DIBPMNEdge>())
                    {
                        var logic = edge.GetBPMNLogic(bpmeFactory);
                        lDatabase.Add(logic);
                    }
                }
            }

            var lPossibleCandidates = new List<BPMNModelElement>();
            // Candidates are every non-diagram child and all its descendants, with duplicates
            // removed next.
            foreach (var child in LChildren.Where(x => !diagrams.Contains(x)))
            {
                lPossibleCandidates.Add(child);
                lPossibleCandidates.AddRange(GetChildrenTransitive(child));
            }

            lPossibleCandidates = lPossibleCandidates.Distinct().ToList();
            var toDelete = new List<BPMNModelElement>();
            // First pass: flow nodes (tasks, gateways, subprocesses, events) with neither a shape
            // nor an edge.
            foreach (var possibleCandidate in lPossibleCandidates)
            {
                if (!dLogicOnGraphic.ContainsKey(possibleCandidate) && !lDatabase.Contains(possibleCandidate))
                {
                    if (possibleCandidate is BPMETask || possibleCandidate is BPMEGateway ||
                        possibleCandidate is BPMESubProcess || possibleCandidate is BPMEEvent) 
                    {
                        toDelete.Add(possibleCandidate);
                    }
                }
            }
            toDelete.ForEach(x => bpmeFactory.DeleteLookup(x));
            // toDelete is not cleared, so it collects all three passes for the splicing loop
            // below.
            lPossibleCandidates.RemoveAll(x => toDelete.Contains(x));
            
            // Second pass: containers are kept when any descendant has a shape, even if they have
            // none themselves.
            foreach (var possibleCandidate in lPossibleCandidates)
            {
                if (!dLogicOnGraphic.ContainsKey(possibleCandidate) && !lDatabase.Contains(possibleCandidate))
                {
                    if (possibleCandidate is BPMELane || possibleCandidate is BPMELaneSet || possibleCandidate is BPMEProcess || possibleCandidate is BPMECollaboration || possibleCandidate is BPMEChildLaneSet)
                    {
                        if (GetChildrenTransitive(possibleCandidate).Exists(x => dLogicOnGraphic.ContainsKey(x)))
                        {
                            continue; 
                        }

                        toDelete.Add(possibleCandidate);
                    }

                    // A participant is judged by the element it references, not by its own
                    // children.
                    if (possibleCandidate is BPMEParticipant && !GetChildrenTransitive((possibleCandidate as BPMEParticipant).GetReference(bpmeFactory)).Exists(x=> dLogicOnGraphic.ContainsKey(x)))
                    {
                        toDelete.Add(possibleCandidate);
                    }
                }
            }
            toDelete.ForEach(x => bpmeFactory.DeleteLookup(x));
            lPossibleCandidates.RemoveAll(x => toDelete.Contains(x));

            // Third pass: associations and flows survive only if drawn as an edge; their endpoints
            // are not inspected.
            foreach (var child in lPossibleCandidates)
            {
                if (!dLogicOnGraphic.ContainsKey(child) && !lDatabase.Contains(child))
                {
                    if (child is BPMEAssociation || child is BPMESequenceFlow || child is BPMEMessageFlow)
                    {
                        toDelete.Add(child);
                    }
                }
            }
            toDelete.ForEach(x => bpmeFactory.DeleteLookup(x));
            lPossibleCandidates.RemoveAll(x => toDelete.Contains(x));

            // Alle null Elemente löschen
            foreach (var nullElement in toDelete)
            {
                // Each deleted element is cut out of the tree; elements without a parent are only
                // detached.
                var newParent = nullElement.Parent;
                if (newParent == null)
                {
                    continue;
                }
                // The nearest ancestor that is not itself deleted receives the surviving children.
                while (newParent != null && toDelete.Contains(newParent))
                {
                    newParent = newParent.Parent;
                }
                if (newParent != null)
                {
                    newParent.LChildren.Remove(nullElement);
                    // Example: an undrawn subprocess S in process P containing a drawn task T is
                    // removed from P, and T is appended to P with Parent set to P.
                    foreach (var child in nullElement.LChildren)
                    {
                        if (!toDelete.Contains(child))
                        {
                            newParent.LChildren.Add(child);
                            child.Parent = newParent;
                        }
                    }
                }
                // The deleted element keeps no links into the tree.
                nullElement.LChildren.Clear();
                nullElement.Parent = null;
            }


            // Applies the graphical parents; mappings already matching the logical parent are
            // skipped.
            foreach (var logicOverGraphic in dLogicOnGraphic)
            {
                var child = logicOverGraphic.Key;
                var parent = logicOverGraphic.Value;
                if (child.Parent.Equals(parent))
                {
                    continue;
                }

                if (child is BPMEEvent || child is BPMETask || child is BPMESubProcess || child is BPMEGroup || child is BPMEDataObjectReference || child is BPMEGateway)
                {
                    // A participant is not a logical container, so its referenced element (the
                    // process) becomes the parent.
                    if (parent is BPMEParticipant)
                    {
                        parent = (parent as BPMEParticipant).GetReference(bpmeFactory);
                    }

                    // Groups do not own elements, so the parent is resolved through each group's
                    // own graphical parent until a non-group is reached.
                    while (parent is BPMEGroup)
                    {
                        var newParent = dLogicOnGraphic[parent];
                        if (newParent != null)
                        {
                            parent = newParent;
                        }
                        else
                        {
                            // Wenn new Parent nicht bestimmt werden kann, dann ist der Vorherige Parent nehmen, eventuell ist Niveau nicht gleich?
                            parent = parent.Parent;
                        }
                    }

                    if (!child.Parent.Equals(parent))
                    {
                        // Moving means adding to the new parent, removing from the old one, then
                        // rewiring Parent, in that order while child.Parent still points to the
                        // old one.
                        parent.LChildren.Add(child);
                        child.Parent.LChildren.Remove(child);
                        child.Parent = parent;
                    }
                }

                // Lanes are moved between lane sets instead of directly under the parent.
                if (child is BPMELane)
                {
                    // A lane inside a child lane set that already sits directly under the target
                    // parent is left in place.
                    if (!(child.Parent is BPMEChildLaneSet && child.Parent.Parent.Equals(parent)))
                    {
                        if (child.Parent is BPMELaneSet)
                        {
                            if (parent is BPMEParticipant)
                            {
                                parent = (parent as BPMEParticipant).GetReference(bpmeFactory);
                            }

                            if (!child.Parent.Parent.Equals(parent))
                            {
                                // The lane joins the target's first lane set; without one the lane
                                // stays where it is.
                                var laneSet = parent.LChildren.OfType<BPMELaneSet>().FirstOrDefault();
                                if (laneSet != null)
                                {
                                    laneSet.LChildren.Add(child);
                                    child.Parent.LChildren.Remove(child);
                                    child.Parent = laneSet;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns all descendants of logic, excluding logic itself: direct children first, then
        /// each child's subtree in turn; empty for a leaf.
        /// </summary>
        private static List<BPMNModelElement> GetChildrenTransitive(BPMNModelElement logic)
        {
            var lResult = new List<BPMNModelElement>();
            lResult.AddRange(logic.LChildren);
            lResult.AddRange(logic.LChildren.SelectMany(GetChildrenTransitive));
            return lResult;
        }

        /// <summary>
        /// Base text followed by the wrapped element and its DisplayName; both print as empty when
        /// nothing is wrapped.
        /// </summary>
        public override string ToString()
        {
            StringBuilder b = new StringBuilder();
            b.Append(base.ToString());
            b.Append(" ");
            b.Append(_ohElem);
            b.Append(" ");
            b.Append(_ohElem?.DisplayName);
            return b.ToString();
        }
    }
}
