/*
 * Builds the presentation tree for one imported BPMN diagram. AddLogic resolves each graphical
 * BPMN element to its logical element, wraps it in a presentation object (collaboration,
 * participant, process, lane set, lane, node, edge or note) and hangs it under an owner container.
 * The owner is found through a shared map from logical to presentation elements. DetermineRoot
 * reads that map to pick the top container, DetermineOwner fills gaps by building missing process,
 * lane and lane set containers on demand, and the later passes walk the elements already added.
 * CorrectGraphicalOwnership and CorrectScale reshape ownership and coordinates. ToServer shifts
 * the root, runs the alignment and scaling passes when AutoAlign is set, and writes the root into
 * the server-side diagram.
 */
namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model.PresElement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
	using SOLNONEX.Innovator.API.icw2bc;
	using SOLNONEX.Innovator.API.icw2bp;
    using SOLNONEX.Innovator.API.icw2bpdia;
	using SOLNONEX.Innovator.API.icw2elem;
	using SOLNONEX.Innovator.API.icw2model;
	using SOLNONEX.Innovator.API.icw2pres;
    using SOLNONEX.Innovator.Plugins.BPMNImport.Utilities;
	using SOLNONEX.Innovator.API.util;


    /// <summary>
    /// Acts as the outermost container. Elements whose Owner is the Dia itself count as level 0 in
    /// CorrectSize and stop the upward lane walk in CorrectGraphicalOwnership, and GetAncestorList
    /// on the Dia is the element set every correction pass iterates.
    /// </summary>
    internal class Dia : Container
    {
        /// <summary>
        /// Server-side diagram that ToServer passes to the root container when saving.
        /// </summary>
        private readonly BPDia _ohDia;
        /// <summary>
        /// Resolves DI elements to logical and BPMN-side elements, looks up identifiers, supplies
        /// templates, logs warnings, deletes elements and provides the model scaling factor used by
        /// ScaleDiagram.
        /// </summary>
        internal BPMNImportModelElementFactory Factory;
        /// <summary>
        /// May be null. When a participant's collaboration has no presentation yet, a new one is
        /// created only if that collaboration equals this root; otherwise the participant is
        /// rejected.
        /// </summary>
        private readonly ELElement _root;
        /// <summary>
        /// One presentation element per logical element. SetPres overwrites an existing entry for
        /// the same key. The correction passes, DetermineRoot and GetProcesses all depend on the
        /// dictionary's enumeration order when several entries match.
        /// </summary>
        private readonly Dictionary<ELElement, PresElement> _dictElement = new Dictionary<ELElement, PresElement>();

        /// <summary>
        /// When true, ToServer runs CorrectDiagram and an extra ScaleDiagram before saving. The
        /// constructor starts it as false.
        /// </summary>
        public bool AutoAlign { get; set; }


        /// <summary>
        /// Contructor for Class Dia.
        /// </summary>
        internal Dia(BPDia ohDia, BPMNImportModelElementFactory bpmeFactory, ELElement root)
        {
            _ohDia = ohDia;
            Factory = bpmeFactory;
            _root = root;
            // Alignment stays off unless a caller sets it explicitly after construction.
            AutoAlign = false;
        }


        /// <summary>
        /// Determines the logical element that is represented by a given graphical element.
        /// </summary>
        /// <param name="bpmnDia">the graphical element</param>
        /// <returns>the logical element</returns>
        internal ELElement GetLogic(BPMNModelElement bpmnDia)
        {
            ELElement result = null;
            // Only the four DI element kinds are mapped. Any other BPMNModelElement leaves the
            // result null, so AddLogic then matches no branch and returns true without adding
            // anything.
            switch (bpmnDia)
            {
                case DIBPMNPlane dibpmnPlane:
                    result = dibpmnPlane.GetLogic(Factory);
                    break;
                    
                case DIBPMNShape dibpmnShape:
                    result = dibpmnShape.GetLogic(Factory);
                    break;

                case DIBPMNEdge dibpmnEdge:
                    result = dibpmnEdge.GetLogic(Factory);
                    break;

                case DIBPMNLabel dibpmnLabel:
                    result = dibpmnLabel.GetLogic(Factory);
                    break;
            }

            return result;
        }


        /// <summary>
        /// Adds a logical element to the diagram.
        /// </summary>
        /// <param name="bpmnDia">the graphical element representing the logical element</param>
        /// <returns>an error indicator</returns>
        internal bool AddLogic(BPMNModelElement bpmnDia)
        {
            // The method returns false when an element cannot be placed, or after a placeholder
            // process is dissolved. Every other path returns true, including a lane with no
            // resolvable owner and an input that maps to no logical element.
            ELElement oh = GetLogic(bpmnDia);

            // At most one of these casts succeeds. Both are used only to read attributes from the
            // BPMN-side element behind the DI element.
            var diPlane = bpmnDia as DIBPMNPlane;
            var diShape = bpmnDia as DIBPMNShape;


            // No existing presentation is checked here. Each call that resolves to a collaboration
            // builds a new top-level Collaboration, which has a null owner.
            if (oh is BPCollaboration ohCollaboration)
            {
                var pres = new Collaboration();
                pres.SetLogic(this, ohCollaboration);
                pres.SetCoord(bpmnDia);
                pres.SetOwner(null);

                // The attributes are keyed by the DI element's identifier, so only a plane whose
                // own entry carries isMaster affects the flag.
                if (diPlane?.GetBPMNLogic(Factory) is BPMECollaboration bpmeCollaboration)
                {
                    if (bpmeCollaboration.DictNode.ContainsKey(bpmnDia.Identifier))
                    {
                        var dictAtt = bpmeCollaboration.DictNode[bpmnDia.Identifier];
                        if (dictAtt.ContainsKey("isMaster"))
                        {
                            // Only the exact strings True and true give true. A value such as TRUE
                            // or 1 gives false, and a missing key leaves IsMaster unassigned.
                            pres.IsMaster = dictAtt["isMaster"].Equals("True") ||
                                            dictAtt["isMaster"].Equals("true");
                        }
                    }
                }
            }
            else if (oh is BPParticipant ohParticipant)
            {
                // A participant that DetermineOwner already created earlier only receives the
                // shape and label coordinates from this DI element.
                var pres = GetPres(oh);
                if (pres == null)
                {
                    var parentLogic = ohParticipant.Owner;
                    var parentPresElement = GetPres(parentLogic);
                    if (parentPresElement == null)
                    {
                        // A missing parent can only be recovered when it is a collaboration that
                        // is also the configured root; any other collaboration aborts the import
                        // of this participant.
                        if (parentLogic is BPCollaboration parentCollaboration)
	                    {
	                        if (_root == null)
	                        {
	                            return false;
	                        }
                            
	                        if (!_root.Equals(parentCollaboration))
	                        {
	                            return false;
	                        }

	                        parentPresElement = new Collaboration();
	                        parentPresElement.SetLogic(this, parentLogic);
	                    }
                    }

                    // The lookup runs again instead of using the object built above. If that
                    // collaboration did not end up in the map, or the parent was never a
                    // collaboration, the participant is rejected here.
                    parentPresElement = GetPres(parentLogic);
                    if (parentPresElement == null) return false;

                    pres = new Participant();
                    pres.SetLogic(this, oh);
                    pres.SetOwner(parentPresElement); 
                    pres.SetCoord(bpmnDia);
                }
                else
                {
                    pres.SetCoord(bpmnDia);
                    pres.SetTextCoord(bpmnDia);
                }
            }
            else if (oh is BPProcess ohProcess)
            {
                // The plane or shape is asked for its BPMN process so that placeholder status and
                // the isMaster attribute can be read.
                var isMaster = false;
                BPMNModelElement bpmeModelElement = null;
                
                if (diPlane != null) bpmeModelElement = diPlane.GetBPMNLogic(Factory);
                else if (diShape != null) bpmeModelElement = diShape.GetBPMNLogic(Factory);

                if (bpmeModelElement is BPMEProcess bpmeProcess)
                {
                    // A placeholder process is dissolved. For each participant of it that is owned
                    // by a collaboration, a collaboration presentation is built from this DI
                    // element. Every other participant of that collaboration gets a Participant
                    // under it, while the participant pointing back to this process is deleted.
                    // Finally the process itself is deleted and false is returned, so no Process
                    // presentation is created.
                    if (bpmeProcess.IsOnlyPlaceholder)
                    {
                        foreach (var participant in ohProcess.Participant)
                        {
                            if (!(participant.Owner is BPCollaboration logicCollaboration)) continue;

                            var clnCollaboration = new Collaboration();
                            clnCollaboration.SetLogic(this, logicCollaboration);
                            clnCollaboration.SetCoord(bpmnDia);
                            clnCollaboration.SetOwner(null);
                            
                            foreach (var temp in logicCollaboration.GetParticipant())
                            {
                                if (oh.Equals(temp.Process))
                                {
                                    temp.Delete();
                                    continue;
                                }

                                var pres1 = new Participant();
                                pres1.SetLogic(this, temp);
                                pres1.SetOwner(clnCollaboration);
                            }
                        }

                        ohProcess.Delete();

                        return false;
                    }

                    if (bpmeProcess.DictNode.ContainsKey(bpmnDia.Identifier))
                    {
                        var dictAtt = bpmeProcess.DictNode[bpmnDia.Identifier];
                        if (dictAtt.ContainsKey("isMaster"))
                        {
                            isMaster = dictAtt["isMaster"].Equals("True") || dictAtt["isMaster"].Equals("true");
                        }
                    }
                }

                // IsMaster comes from the BPMN attribute read above and stays false when no such
                // attribute exists.
                var pres = new Process { IsMaster = isMaster };
                pres.SetLogic(this, oh);
                pres.SetCoord(bpmnDia);

                var exists = false;
                // The pool is nested under the first registered participant, in map order, whose
                // process is this one. If no such participant exists, the pool becomes a top-level
                // element.
                foreach (var item in _dictElement)
                {
                    var bpProcess = (item.Key as BPParticipant)?.Process;

                    if (bpProcess == null || !bpProcess.Equals(oh)) continue;

                    exists = true;

                    var owner = GetPres(item.Key);
                    pres.SetOwner(owner);

                    break;
                }

                if (!exists)
                {
                    pres.SetOwner(null);
                }
            }
            else if (oh is BPLaneSet ohLaneSet)
            {
                var pres = GetPres(oh);
                if (pres == null)
                {
                    var parentLogic = ohLaneSet.Owner;
                    // When the lane set's logical owner has no presentation, the root container is
                    // used. DetermineRoot may itself return null, so the lane set can end up
                    // without an owner.
                    var parentPresElement = GetPres(parentLogic) ?? DetermineRoot();
                    
                    pres = new LaneSet();
                    pres.SetLogic(this, oh);
                    pres.SetCoord(bpmnDia);
                    pres.SetOwner(parentPresElement);
                }
                else
                {
                    pres.SetCoord(bpmnDia);
                    pres.SetTextCoord(bpmnDia);
                }
            }
            else if (oh is BPLane ohLane)
            {
                var pres = GetPres(oh);
                if (pres == null)
                {
                    // A nested lane hangs under its parent lane. A top-level lane hangs under its
                    // lane set, and DetermineOwner builds that lane set and its process pool if
                    // they are missing.
                    var parentLogic = ohLane.ParentLane ?? (BCBaseNamedStereotypeAble) ohLane.TopLaneSet;
                    var parentPresElement = DetermineOwner(parentLogic);
                    // An unresolved owner skips the lane but still counts as success, unlike the
                    // node branches below.
                    if (parentPresElement == null) return true;

                    pres = new Lane();
                    pres.SetLogic(this, oh);
                    pres.SetOwner(parentPresElement);
                    pres.SetCoord(bpmnDia);
                }
                else
                {
                    // For an existing lane, a label DI updates only the text box and a shape DI
                    // updates only the shape. Planes and edges are ignored.
                    if (bpmnDia is DIBPMNLabel)
                    {
                        pres.SetTextCoord(bpmnDia);
                    }
                    else if (bpmnDia is DIBPMNShape)
                    {
                        pres.SetCoord(bpmnDia);
                    }
                }
            }
            else if (oh is BPSubProcess ohSubProcess)
            {
                var pres = GetPres(oh);
                if (pres == null)
                {
                    var parentLogic = ohSubProcess.Owner;
                    // Lane rule shared by the node branches: when the element belongs to lanes but
                    // its logical owner is not one of them and is not a subprocess, the first lane
                    // becomes the parent. For example, a subprocess owned by a process and
                    // assigned to lanes A and B is placed in A.
                    var parentLanes = ohSubProcess.Lane;
                    if (parentLanes.Any() && !parentLanes.Contains(parentLogic) && !(parentLogic is BPSubProcess))
                    {
                        parentLogic = parentLanes.FirstOrDefault();
                    }

                    // With no parent at all, nothing is created and the method still returns true.
                    if (parentLogic != null)
                    {
                        var parentPresElement = DetermineOwner(parentLogic);
                        if (parentPresElement == null) return false;

                        pres = new SubProcess();
                        pres.SetLogic(this, oh);
                        pres.SetOwner(parentPresElement);
                        pres.SetCoord(bpmnDia);
                    }
                }
                else
                {
                    pres.SetTextCoord(bpmnDia);
                }
            }
            else if (oh is BPTaskNode ohTask)
            {
                var pres = GetPres(ohTask);
                if (pres == null)
                {
                    var parentLogic = ohTask.Owner;
                    var parentLanes = ohTask.Lane;
                    if (parentLanes.Any() && !parentLanes.Contains(parentLogic) && !(parentLogic is BPSubProcess))
                    {
                        parentLogic = parentLanes.FirstOrDefault();
                    }

                    var parentPresElement = DetermineOwner(parentLogic);
                    if (parentPresElement == null) return false;

                    // The cast is needed because pres is typed by GetPres as the base PresElement.
                    pres = new Node();
                    ((Node) pres).Kind = NodeType.Task;
                    pres.SetLogic(this, ohTask);
                    pres.SetCoord(bpmnDia);
                    pres.SetOwner(parentPresElement);
                    
                    // isEmbedded follows the same exact-string rule as isMaster. It later makes
                    // ScaleDiagram resize the node like a container with children.
                    if (diShape != null)
                    {
                        var bpmeTask = diShape.GetBPMNLogic(Factory) as BPMETask;
                        if (bpmeTask != null)
                        {
                            if (bpmeTask.DictNode.ContainsKey(bpmnDia.Identifier))
                            {
                                var dictAtt = bpmeTask.DictNode[bpmnDia.Identifier];
                                if (dictAtt.ContainsKey("isEmbedded"))
                                {
                                    ((Node) pres).IsEmbedded = dictAtt["isEmbedded"].Equals("True") ||
                                                               dictAtt["isEmbedded"].Equals("true");
                                }
                            }
                        }
                    }
                    
                    // For a call activity whose called process already has a pool that is not
                    // inside a participant, that pool is moved under this task node, so the called
                    // process is drawn inside the call activity.
                    if (ohTask.TaskType.Equals(K_BP_TASKNODE_TYPE.CALL_ACTIVITY) &&
                        ohTask.CalledMasterProcessViewNode != null)
                    {
                        var logicProcess = ohTask.CalledMasterProcessViewNode.Process;
                        var pool = GetPres(logicProcess);
                        if (pool != null && !(pool.Owner is Participant))
                        {
                            pool.SetOwner(pres);
                        }
                    }
                }
                else
                {
                    pres.SetTextCoord(bpmnDia);
                }
            }
            else if (oh is BPGlobalTask ohGlobalTask)
            {
                // A global task is shown through the single call activity that references it. Two
                // or more referencing task nodes make the placement ambiguous, so the element is
                // rejected.
                var listTask = ohGlobalTask.GetTaskNode<BPTaskNode>();
                if (listTask.Count > 1)
                {
                    return false;
                }

                if (listTask.Count == 0)
                {
                    // No call activity exists yet, so one is created from the factory's task node
                    // template inside the logical container of the root, or inside the root's
                    // first SubProcess child if there is one.
                    var templTask = Factory.GetTemplate(typeof(BPTaskNode), 0, null, null);

                    var parentPres = DetermineRoot();
                    if (parentPres == null) return false;

                    if (parentPres.Children.FirstOrDefault(x => x is SubProcess) is Container localParentPres)
                        parentPres = localParentPres;

                    var parentLogic = parentPres.OhLogic as ELContainerAble;
                    if (parentLogic == null) return false;

                    // A task node cannot be created directly in a collaboration, so a diagram
                    // whose root is a collaboration with no SubProcess child rejects the global
                    // task.
                    if (parentLogic is BPCollaboration) return false;

                    var taskNode = BPTaskNodeHelper.Create(parentLogic.Context, templTask, parentLogic);

                    // Turning the new task into a call activity that refers to the global task
                    // makes later imports find it through GetTaskNode, which leads to the
                    // single-match branch below.
                    taskNode.TaskType = K_BP_TASKNODE_TYPE.CALL_ACTIVITY;
                    taskNode.CallAbleProcessElement = ohGlobalTask;

                    var pres = new Node { Kind = NodeType.Task };
                    pres.SetLogic(this, taskNode);
                    pres.SetCoord(bpmnDia);
                    pres.SetOwner(parentPres);
                }
                else
                {
                    // With exactly one referencing task, only the label coordinates of that task's
                    // presentation are updated.
                    ohTask = listTask.First();
                    GetPres(ohTask).SetTextCoord(bpmnDia);
                }
            }
            else if (oh is BPEventNode ohEvent)
            {
                var pres = GetPres(ohEvent);
                if (pres == null)
                {
                    // A boundary event is placed on the activity it is attached to. Only a free
                    // event falls back to its owner and the shared lane rule.
                    ELContainerAble parentLogic = ohEvent.ActivityNode;
                    if (parentLogic == null)
                    {
                        parentLogic = ohEvent.Owner;
                        var parentLanes = ohEvent.Lane;
                        if (parentLanes.Any() && !parentLanes.Contains(parentLogic) &&
                            !(parentLogic is BPSubProcess))
                        {
                            parentLogic = parentLanes.FirstOrDefault();
                        }
                    }

                    var parentPresElement = DetermineOwner(parentLogic);
                    if (parentPresElement == null) return false;

                    // The event type alone decides whether the node is drawn as a boundary event
                    // or a normal event.
                    pres = new Node();
                    ((Node) pres).Kind = ohEvent.EventType.Equals(K_BP_EVENT_TYPE.BOUNDARY)
                        ? NodeType.BoundaryEvent
                        : NodeType.Event;
                    pres.SetLogic(this, ohEvent);
                    pres.SetCoord(bpmnDia);
                    pres.SetOwner(parentPresElement);
                }
                else
                {
                    pres.SetTextCoord(bpmnDia);
                }
            }
            else if (oh is BPGateway ohGateway)
            {
                // The as Node cast means that an existing presentation of another kind is not
                // reused, and a new Node is built instead.
                var pres = GetPres(ohGateway) as Node;
                if (pres == null)
                {
                    var parentLogic = ohGateway.Owner;
                    var parentLanes = ohGateway.Lane;
                    if (parentLanes.Any() && !parentLanes.Contains(parentLogic) && !(parentLogic is BPSubProcess))
                    {
                        parentLogic = parentLanes.FirstOrDefault();
                    }

                    var parentPresElement = DetermineOwner(parentLogic);
                    if (parentPresElement == null) return false;

                    pres = new Node {Kind = NodeType.Gateway};
                    pres.SetLogic(this, ohGateway);
                    pres.SetCoord(bpmnDia);
                    pres.SetOwner(parentPresElement);
                }
                else
                {
                    pres.SetTextCoord(bpmnDia);
                }
            }
            else if (oh is BPDataObject ohDataObject)
            {
                // Data objects follow the same placement rule as gateways and tasks: the owner
                // first, or the first lane when the owner is not one of the element's lanes.
                var pres = GetPres(ohDataObject) as Node;
                if (pres == null)
                {
                    var parentLogic = ohDataObject.Owner;
                    var parentLanes = ohDataObject.Lane;
                    if (parentLanes.Any() && !parentLanes.Contains(parentLogic) && !(parentLogic is BPSubProcess))
                    {
                        parentLogic = parentLanes.FirstOrDefault();
                    }

                    var parentPresElement = DetermineOwner(parentLogic);
                    if (parentPresElement == null) return false;

                    pres = new Node {Kind = NodeType.DataObject};
                    pres.SetLogic(this, ohDataObject);
                    pres.SetCoord(bpmnDia);
                    pres.SetOwner(parentPresElement);
                }
                else
                {
                    pres.SetTextCoord(bpmnDia);
                }
            }
            else if (oh is BPAssociationArtifact ohAssociation)
            {
                var pres = GetPres(oh) as Edge;
                if (pres == null)
                {
                    // An association edge is owned by the presentation of its source, which
                    // therefore must be registered before the association is added.
                    var parentLogic = ohAssociation.Source;
                    var parentPresElement = GetPres(parentLogic);
                    if (parentPresElement == null) return false;

                    pres = new Edge();
                    pres.SetLogic(this, oh);
                    pres.Kind = EdgeType.ArtifactAssociation;
                    pres.SetCoord(bpmnDia);
                    pres.SetOwner(parentPresElement);
                    
                    var target = ohAssociation.Target;
                    var childPresElement = GetPres(target);
                    // The target may not be registered yet, in which case SetTarget receives null.
                    pres.SetTarget(childPresElement);
                }
                else
                {
                    pres.SetTextCoord(bpmnDia);
                }
            }
            else if (oh is BPGroupArtifact ohGroup)
            {
                var pres = GetPres(oh);
                if (pres == null)
                {
                    // A group is always drawn under the root container, whatever its logical owner
                    // is.
                    var parentLogic = DetermineRoot();
                    if (parentLogic == null) return false;
                    
                    pres = new Node();
                    pres.SetLogic(this, oh);
                    ((Node)pres).Kind = NodeType.Group;
                    pres.SetCoord(bpmnDia);
                    pres.SetOwner(parentLogic);

                    var parent = ohGroup.Owner;
                    var parentPresElement = GetPres(parent);

                    // When the group's logical owner is not the element shown as root, the group
                    // is given a new logical owner: the first process, in map order, whose pool
                    // rectangle mostly contains the group's original rectangle. For example, a
                    // group drawn inside the second of two pools is reassigned to that second
                    // process.
                    if (!Equals(parentLogic, parentPresElement))
                    {
                        Rect rect = new Rect(pres.GetOrigPosition(), pres.GetOrigSize());

                        foreach (var process in GetProcesses())
                        {
                            var pool = GetPres(process);
                            if (pool != null)
                            {
                                var rectProcess = new Rect(pool.GetOrigPosition(), pool.GetOrigSize());
                                if (rect.IsMostlyWithin(rectProcess))
                                {
                                    ohGroup.Owner = process;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    pres.SetTextCoord(bpmnDia);
                }
            }
            else if (oh is BPArtifact ohArtifact)
            {
                var pres = GetPres(oh);
                if (pres == null)
                {
                    var parentLogic = ohArtifact.Owner;
                    // An artifact owned by a process with more than one lane node in its master
                    // view is moved to the lane it is drawn in. With a single lane node, or a
                    // non-process owner, it stays with its logical owner.
                    if (parentLogic is BPProcess parentPool)
                    {
                        var parentTasks =
                            ((ELContainerAble) parentPool.MasterProcessViewNode)
                            .GetOwnedElementTransitiveDown<BPDiaLaneNode>();
                        
                        if (parentTasks.Count > 1)
                        {
                            Dictionary<DIBPMNShape, BPDiaLaneNode> dict = new Dictionary<DIBPMNShape, BPDiaLaneNode>();
                            Dictionary<BPLane, BPDiaLaneNode> dictLane = new Dictionary<BPLane, BPDiaLaneNode>();

                            // Maps each lane to its lane node, using only the first lane a node
                            // reports. Nodes without lanes are skipped.
                            foreach (var t in parentTasks)
                            {
                                var lanes = t.GetLogic<BPLane>();
                                if (lanes.Any())
                                {
                                    dictLane[lanes.First()] = t;
                                }
                            }
                            
                            // Collects every lane shape below the artifact's DI parent whose BPMN
                            // lane appears in the map, pairing the shape with that lane's node.
                            foreach (var keyValuePair in from child in bpmnDia.Parent.GetChildrenTransitive().OfType<DIBPMNShape>() let taskLogic = child.GetBPMNLogic(Factory) as BPMELane where taskLogic != null && dictLane.ContainsKey(taskLogic.OhLane) select new KeyValuePair<DIBPMNShape, BPDiaLaneNode>(child, dictLane[taskLogic.OhLane]))
                            {
                                dict[keyValuePair.Key] = keyValuePair.Value;
                            }

                            var dictFilter = new List<KeyValuePair<DIBPMNShape, BPDiaLaneNode>>();

                            // Only a shape has a rectangle to test. A label or edge leaves the
                            // filter empty, so the parent stays the process.
                            if (bpmnDia is DIBPMNShape diArtifact)
                            {
                                var rectArt = new Rect(diArtifact.Position, diArtifact.Size);
                                foreach (var taskItem in dict)
                                {
                                    var diTask = taskItem.Key;
                                    var rectTask = new Rect(diTask.Position, diTask.Size);

                                    if (rectArt.IsMostlyWithin(rectTask))
                                    {
                                        dictFilter.Add(taskItem);
                                    }
                                }
                            }

                            // The smallest containing lane wins, which handles nested lanes. For
                            // example, an artifact inside lane shapes of area 50000 and 20000 goes
                            // to the lane of area 20000.
                            dictFilter = dictFilter.OrderBy(x => x.Key.Size.Area).ToList();
                            if (dictFilter.Any())
                                parentLogic = dictFilter.FirstOrDefault().Value.GetLogic<BPLane>().FirstOrDefault();
                        }
                    }

                    // DetermineOwner returns the existing container or builds the missing process,
                    // lane or lane set containers.
                    var parentElement = DetermineOwner(parentLogic);
                    if (parentElement == null) return false;

                    pres = new Node();
                    pres.SetLogic(this, oh);
                    ((Node) pres).Kind = NodeType.Artifact;
                    pres.SetCoord(bpmnDia);
                    pres.SetOwner(parentElement);
                }
                else
                {
                    pres.SetTextCoord(bpmnDia);
                }
            }
            else if (oh is BPSequenceFlow ohSequence)
            {
                var pres = GetPres(ohSequence) as Edge;
                if (pres == null)
                {
                    // Like associations, a sequence flow is owned by its source node, so the
                    // source must be added first.
                    var parentLogic = ohSequence.Source;
                    var parentPresElement = GetPres(parentLogic);
                    if (parentPresElement == null) return false;

                    pres = new Edge();
                    pres.SetLogic(this, ohSequence);
                    pres.Kind = EdgeType.SequenceFlow;
                    pres.SetCoord(bpmnDia);
                    pres.SetOwner(parentPresElement);
                    
                    var target = ohSequence.Target;
                    var childPresElement = GetPres(target);
                    pres.SetTarget(childPresElement);
                }
                else
                {
                    pres.SetTextCoord(bpmnDia);
                }
            }
            else if (oh is BPDataIOAssociation ohData)
            {
                var pres = GetPres(ohData);
                if (pres == null)
                {
                    // By default the data association belongs to the element that owns it. For an
                    // input from a data object, the data object becomes the owner instead.
                    ELElement parentLogic = ohData.OwningPathAble;
                    var logicExternalData = ohData.ExternalElement as BPDataObject;
                    if (logicExternalData != null)
                    {
                        if (ohData.FlowDirection.Equals(K_BP_DATA_IOASSOC_DIRECTION.INPUT))
                        {
                            parentLogic = logicExternalData;
                        }
                    }

                    var parentPresElement = GetPres(parentLogic);
                    if (parentPresElement == null) return false;

                    pres = new Edge
                    {
                        Kind = EdgeType.DataAssociation
                    };
                    pres.SetLogic(this, ohData);
                    pres.SetCoord(bpmnDia);
                    pres.SetOwner(parentPresElement);
                }
                else
                {
                    pres.SetTextCoord(bpmnDia);
                }
            }
            else if (oh is BPMessageFlow ohMessageFlow)
            {
                var pres = GetPres(ohMessageFlow);
                if (pres == null)
                {
                    // A message flow that starts from a sequence flow is owned by that flow's
                    // presentation. Otherwise it is owned by the plain source.
                    var parentLogic = ohMessageFlow.SourceInSequenceFlow ?? ohMessageFlow.Source;
                    var parentPresElement = GetPres(parentLogic);
                    if (parentPresElement == null) return false;

                    pres = new Edge {Kind = EdgeType.MessageFlow};
                    pres.SetLogic(this, ohMessageFlow);
                    pres.SetCoord(bpmnDia);
                    pres.SetOwner(parentPresElement);
                }
                else
                {
                    pres.SetTextCoord(bpmnDia);
                }
            }
            else if (oh is MEComment ohNote)
            {
                var pres = GetPres(oh);
                if (pres == null)
                {
                    // Notes always hang under the root, which may be null when neither a
                    // collaboration nor a standalone process is registered.
                    var root = DetermineRoot();

                    pres = new Note();
                    pres.SetLogic(this, oh);
                    ((Note) pres).SetCoord(bpmnDia);
                    pres.SetOwner(root);
                }
                else
                {
                    pres.SetCoord(bpmnDia);
                    pres.SetTextCoord(bpmnDia);
                }
            }

            return true;
        }


        /// <summary>
        /// Gets the position of the text associated with this element.
        /// </summary>
        /// <returns>the position of the text</returns>
        internal override Point GetTextPosition()
        {
            return TextPosition;
        }

        /// <summary>
        /// Gets the size of the text associated with this element.
        /// </summary>
        /// <returns>the size of the text</returns>
        internal override Size GetTextSize()
        {
            return TextSize;
        }

        /// <summary>
        /// Saves the diagram element to the Innovator server.
        /// </summary>
        /// <param name="presElement">Representative for the PRPresElement server side data type.</param>
        /// <returns>void</returns>
        internal override void ToServer(PRPresElement presElement)
        {
            // If neither a collaboration nor a standalone process pool is registered, the root is
            // null, the switch matches nothing and nothing is written.
            var root = DetermineRoot();
            switch (root)
            {
                case Collaboration collaboration:
                    var orig = root.GetPosition();
                    root.Move(orig, true);

                    if (AutoAlign)
                    {
                        // CorrectDiagram already scales once internally, so with AutoAlign set
                        // ScaleDiagram runs a second time on the corrected values before saving.
                        CorrectDiagram(root);
                        ScaleDiagram();
                    }

                    root.ToServer(_ohDia);
                    break;
                case Process process:
                {
                    // A standalone pool without its own coordinates gets a 20-unit extra border
                    // and is shifted by 60 units left and up. For example, a computed position of
                    // (100, 100) becomes (40, 40).
                    if (!root.OwnPosition.HasValue) ((Process) root).AdditionalBorder = 20;
                
                    var newLocation = root.GetPosition();
                    newLocation = !root.OwnPosition.HasValue ? newLocation.Move(-40 - 20, -40 - 20) : newLocation;
                
                    root.Move(newLocation, true);

                    if (AutoAlign)
                    {
                        CorrectDiagram(root);
                        ScaleDiagram();
                    }

                    root.ToServer(_ohDia);
                    break;
                }
            }
        }

        #region Helper methods

        /// <summary>
        /// Gets the corresponding presentation element for a given logical element.
        /// </summary>
        /// <param name="elElement">the logical element</param>
        /// <returns>the corresponding presentation element</returns>
        public PresElement GetPres(ELElement elElement)
        {
            // Returns null for an unregistered element. A null argument makes the Dictionary
            // lookup throw, so callers must pass a non-null element.
            return _dictElement.ContainsKey(elElement) ? _dictElement[elElement] : null;
        }

        /// <summary>
        /// Sets an association between a logical/PRM element and a presentation element.
        /// </summary>
        /// <param name="elElement">the logical element</param>
        /// <param name="presElement">the presentation element</param>
        public void SetPres(ELElement elElement, PresElement presElement)
        {
            // A null logical element is ignored rather than stored. A repeated key replaces the
            // previous presentation.
            if (elElement == null) return;
            _dictElement[elElement] = presElement;
        }

        /// <summary>
        /// Picks the top container. Any registered collaboration wins. Otherwise the choice is the
        /// largest pool among processes that belong to no collaboration, and the result is null
        /// when that candidate is not a Process.
        /// </summary>
        internal Container DetermineRoot()
        {
            Container root = null;

            // FirstOrDefault returns a default pair with null key and value when nothing matches,
            // which the comparison below detects.
            var paire = _dictElement.FirstOrDefault(x => x.Value is Collaboration);
            PresElement temp = null;
            foreach (var item in _dictElement)
            {
                if (item.Key is BPProcess process && process.Collaboration == null)
                {
                    if (temp != null)
                    {
                        // Keeps the larger pool. For example, if the first standalone pool is
                        // 200x100 and a later one is 400x300, the later one replaces it when
                        // IsEffectivelySmaller reports the first size as smaller.
                        if (temp.GetOrigSize().IsEffectivelySmaller(item.Value.GetOrigSize()))
                        {
                            temp = item.Value;
                        }

                        continue;
                    }

                    temp = item.Value;
                }
            }

            if (!paire.Equals(new KeyValuePair<ELElement, PresElement>()))
            {
                if (paire.Value is Collaboration collaboration)
                {
                    root = collaboration;
                }
            }
            else
            {
                if (temp is Process lane)
                {
                    root = lane;
                }
            }

            return root;
        }

        /// <summary>
        /// Corrects the diagram by applying some beautification rules.
        /// </summary>
        private void CorrectDiagram(PresElement root)
        {
            // The order matters. Coordinates are snapped before orientation and sizes are derived
            // from them, and sizes are recomputed after positioning and after scaling, because
            // each of those steps changes what the containers must enclose. Rounding happens both
            // before and after the last size pass.
            CorrectOriginalCoordinates();
            CorrectOrientation();
            CorrectSize();
            root.CorrectPosition();
            CorrectSize();
            ScaleDiagram();
            RoundPositionSize();
            CorrectSize();
            RoundPositionSize();
        }

        /// <summary>
        /// Aligns nearly equal coordinates. Node centres within 5 units of each other on an axis
        /// are clustered, and every node in a cluster is moved so its centre sits exactly on the
        /// cluster key. Edge bend points are then snapped to the same grid.
        /// </summary>
        private void CorrectOriginalCoordinates()
        {
            const double epsilon = 5;

            var listNode = GetAncestorList().OfType<Node>().ToList();

            var dictX = new Dictionary<double, List<Node>>();
            var dictY = new Dictionary<double, List<Node>>();

            foreach (var node in listNode)
            {
                if (node.OrigPosition == null || node.OrigSize == null) continue;

                // The first centre seen opens a cluster, and later centres join it only when they
                // lie within 5 units of that key, not of the cluster's mean. For centres at x 100,
                // 104 and 108, 104 joins 100 while 108 opens its own cluster.
                CollectCoord(node.OrigPosition.Value.X + node.OrigSize.Value.Width / 2, dictX);
                CollectCoord(node.OrigPosition.Value.Y + node.OrigSize.Value.Height / 2, dictY);

                void CollectCoord(double middle, IDictionary<double, List<Node>> dictNode)
                {
                    foreach (var (key, value) in dictNode)
                    {
                        if (Math.Abs(key - middle) > epsilon) continue;

                        value.Add(node);
                        return;
                    }

                    // Without a match the centre opens a new cluster keyed by its own value.
                    dictNode[middle] = new List<Node> {node};
                }
            }

            var dictX0 = new Dictionary<double, List<Tuple<Edge, int>>>();
            var dictY0 = new Dictionary<double, List<Tuple<Edge, int>>>();

            var listEdge = GetAncestorList().OfType<Edge>().ToList();
            foreach (var edge in listEdge)
            {
                var path = edge.OrigPath;
                for (var i = 0; i < path.Count; i++)
                {
                    var point = path[i];

                    // Each path point is tried against existing edge clusters first, then against
                    // node centre keys, and keeps its own value only if neither is within 5 units.
                    // This lets bend points line up with node centres.
                    CollectCoord2D(point.X, dictX, dictX0);
                    CollectCoord2D(point.Y, dictY, dictY0);

                    void CollectCoord2D(double middle, Dictionary<double, List<Node>> dictNode,
                        Dictionary<double, List<Tuple<Edge, int>>> dictEdge)
                    {
                        foreach (var (key, value) in dictEdge)
                        {
                            if (Math.Abs(key - middle) > epsilon) continue;

                            value.Add(new Tuple<Edge, int>(edge, i));
                            return;
                        }

                        foreach (var (key, _) in dictNode)
                        {
                            if (Math.Abs(key - middle) > epsilon) continue;

                            // The edge cluster takes the node centre's key, so the bend point will
                            // move exactly onto the node's centre line.
                            dictEdge[key] = new List<Tuple<Edge, int>> {new Tuple<Edge, int>(edge, i)};
                            return;
                        }

                        dictEdge[middle] = new List<Tuple<Edge, int>> {new Tuple<Edge, int>(edge, i)};
                    }
                }
            }

            var dictXCorrection = new Dictionary<Node, double>();
            foreach (var item0 in dictX)
            {
                var (key, value) = item0;
                var middle = key;
                foreach (var node in value)
                {
                    if (node.OrigPosition == null || node.OrigSize == null) continue;

                    // Converts the cluster centre back into a left edge. For example, a node 60
                    // wide in the cluster keyed 100 gets x = 70.
                    dictXCorrection[node] = middle - node.OrigSize.Value.Width / 2;
                }
            }

            var dictYCorrection = new Dictionary<Node, double>();
            foreach (var item0 in dictY)
            {
                var (key, value) = item0;
                var middle = key;
                foreach (var node in value)
                {
                    if (node.OrigPosition == null || node.OrigSize == null) continue;

                    dictYCorrection[node] = middle - node.OrigSize.Value.Height / 2;
                }
            }

            foreach (var node in listNode)
            {
                // Only a node that was clustered on both axes is moved. Nodes skipped earlier for
                // missing coordinates keep theirs.
                if (dictXCorrection.ContainsKey(node) && dictYCorrection.ContainsKey(node))
                {
                    var x = dictXCorrection[node];
                    var y = dictYCorrection[node];

                    node.OrigPosition = new Point(x, y);
                }
            }

            Dictionary<Edge, Dictionary<int, double>> dictEdgeX = new Dictionary<Edge, Dictionary<int, double>>();
            foreach (var item0 in dictX0)
            {
                var (key, value) = item0;
                var middle = key;
                foreach (var (edge, i) in value)
                {
                    if (!dictEdgeX.ContainsKey(edge))
                    {
                        dictEdgeX[edge] = new Dictionary<int, double>();
                    }

                    dictEdgeX[edge][i] = middle;
                }
            }

            Dictionary<Edge, Dictionary<int, double>> dictEdgeY = new Dictionary<Edge, Dictionary<int, double>>();
            foreach (var item0 in dictY0)
            {
                var (key, value) = item0;
                var middle = key;
                foreach (var (edge, index) in value)
                {
                    if (!dictEdgeY.ContainsKey(edge))
                    {
                        dictEdgeY[edge] = new Dictionary<int, double>();
                    }

                    dictEdgeY[edge][index] = middle;
                }
            }

            // A path is rebuilt only when its points were collected on both axes. An edge with an
            // empty path is not in these maps and keeps its path.
            foreach (var edge in listEdge)
            {
                if (dictEdgeX.ContainsKey(edge) && dictEdgeY.ContainsKey(edge))
                {
                    var pathX = dictEdgeX[edge];

                    var pathY = dictEdgeY[edge];

                    edge.OrigPath = new List<Point>();
                    // Every point index was put into some cluster, so the loop runs over the full
                    // original path length and preserves point order.
                    for (var i = 0; i < pathX.Count; i++)
                    {
                        if (pathX.ContainsKey(i) && pathY.ContainsKey(i))
                            edge.OrigPath.Add(new Point(pathX[i], pathY[i]));
                    }
                }
            }
        }

        /// <summary>
        /// Makes orientation consistent. A participant with children forces its collaboration and
        /// all sibling participants to its orientation. A lane with children pushes its orientation
        /// up through enclosing lanes and lane sets to the first pool, and from there down to every
        /// lane and lane set in that pool. Later elements in the list overwrite what earlier ones
        /// set.
        /// </summary>
        private void CorrectOrientation()
        {
            foreach (var pres in GetAncestorList().OfType<Container>())
            {
                switch (pres)
                {
                    case Participant sp:
                    {
                        // The continue here skips to the next container in the outer loop, not
                        // just out of the switch.
                        if (!sp.Children.Any()) continue;

                        if (!(sp.Owner is Collaboration collab)) continue;
                        
                        collab.IsHorizontal = pres.IsHorizontal;
                        
                        foreach (var sibling in collab.Children.OfType<Participant>())
                        {
                            sibling.IsHorizontal = pres.IsHorizontal;
                        }

                        break;
                    }
                    
                    case Lane sl when sl.Children.Any():
                        for (var ownerRunner = sl.Owner; ownerRunner != null; ownerRunner = ownerRunner.Owner)
                        {
                            if (ownerRunner is LaneSet)
                            {
                                ownerRunner.IsHorizontal = pres.IsHorizontal;
                            }
                            if (ownerRunner is Lane)
                            {
                                ownerRunner.IsHorizontal = pres.IsHorizontal;
                            }
                            if (ownerRunner is Process)
                            {
                                ownerRunner.IsHorizontal = pres.IsHorizontal;

                                foreach (var sub in ownerRunner.GetAncestorList().OfType<Container>())
                                {
                                    if (sub is Lane || sub is LaneSet)
                                        sub.IsHorizontal = pres.IsHorizontal;
                                }

                                // Stops at the first pool reached, so containers above it, such as
                                // a participant, are not changed.
                                break;
                            }
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Assigns each non-edge element a nesting level: level 0 when owned directly by the Dia,
        /// otherwise one more than its owner's level. It then sizes from the deepest level up, so
        /// children are sized before the containers that must enclose them.
        /// </summary>
        internal override void CorrectSize()
        {
            var listPresElement = GetAncestorList();

            var dictLevel = new Dictionary<int, List<PresElement>>();

            foreach (var item in listPresElement)
            {
                if (item is Edge) continue;

                if (item.Owner is Dia)
                {
                    if (!dictLevel.ContainsKey(0))
                    {
                        dictLevel[0] = new List<PresElement>();
                    }

                    dictLevel[0].Add(item);
                    continue;
                }

                var parent = item.Owner;
                // The owner's level is found by searching the lists built so far. When the owner
                // has not been seen yet, FirstOrDefault yields 0 and the element lands on level 1,
                // so levels are only right when owners come before their children in the list.
                var itemLevel = dictLevel
                    .Where(entry => entry.Value.Contains(parent))
                    .Select(entry => entry.Key)
                    .FirstOrDefault();
                itemLevel++;

                if (!dictLevel.ContainsKey(itemLevel))
                {
                    dictLevel[itemLevel] = new List<PresElement>();
                }

                dictLevel[itemLevel].Add(item);
            }

            // Needs at least one non-edge element, because Keys.Max throws on an empty map.
            // Example: for Dia, collaboration, participant, pool, lane and task, the task on level
            // 4 is sized first and the collaboration on level 0 last.
            for (var level = dictLevel.Keys.Max(); level >= 0; level--)
            {
                foreach (var item in dictLevel[level])
                {
                    // An element whose logical object has no factory identifier is detached
                    // instead of sized. Lane sets and participants are exempt from this rule.
                    if (string.IsNullOrEmpty(Factory.LookupId(item.OhLogic)) &&
                        !(item.OhLogic is BPLaneSet) &&
                        !(item.OhLogic is BPParticipant))
                    {
                        item.SetOwner(null);
                        continue;
                    }

                    item.CorrectSize();
                }
            }
        }


        /// <summary>
        /// Notes are positioned last, after the containers they may depend on have their corrected
        /// positions. ScaleDiagram calls this at its end.
        /// </summary>
        private void CorrectNotes()
        {
            foreach (var note in GetAncestorList().OfType<Note>())
            {
                note.CorrectPosition();
            }
        }

        public override void RoundPositionSize()
        {
            // Delegates to every element in the Dia's ancestor list. None of these overridden
            // calls recurse back into the Dia itself.
            foreach (var item in GetAncestorList())
            {
                item.RoundPositionSize();
            }
        }


        internal List<BPProcess> GetProcesses()
        {
            var listProcess = new List<BPProcess>();
            // Contains every registered logical process in map enumeration order. The group
            // placement in AddLogic relies on this order to pick the first containing pool.
            listProcess.AddRange(_dictElement.Select(entry => entry.Key).OfType<BPProcess>());

            return listProcess;
        }

        internal BPCollaboration GetCollaboration()
        {
            // Returns null when no collaboration is registered, and the first one in map order
            // otherwise.
            return _dictElement.Select(entry => entry.Key).OfType<BPCollaboration>().FirstOrDefault();
        }

        /// <summary>
        /// Returns the container registered for the logical element. Failing that, it builds a
        /// Process, Lane or LaneSet presentation and links it upward. Any other type without a
        /// registered container, or a registered presentation that is not a container, yields null.
        /// </summary>
        internal Container DetermineOwner(ELElement ownerLogic)
        {
            if (ownerLogic == null)
                return null;

            var outPres = GetPres(ownerLogic) as Container;
            if (outPres != null)
            {
                return outPres;
            }

            // A new pool is placed, in this order of preference: under a new Participant inside a
            // registered collaboration that lists a participant for this process, under an already
            // registered participant of this process, under the presentation of one of the
            // process's task nodes, or at top level.
            if (ownerLogic is BPProcess ohProcess)
            {
                outPres = new Process();
                outPres.SetLogic(this, ohProcess);

                var containing = false;
                foreach (var item in _dictElement)
                {
                    if (item.Key is BPCollaboration someCollaboration)
                    {
                        foreach (var participant in someCollaboration.GetParticipant())
                        {
                            var processOfParticipant = participant.Process;

                            if (processOfParticipant != null && processOfParticipant.Equals(ohProcess))
                            {
                                containing = true;

                                // The participant is created on demand and attached to the
                                // collaboration's presentation, so the pool never sits directly
                                // under the collaboration.
                                var pres = new Participant();
                                pres.SetLogic(this, participant);
                                pres.SetOwner(item.Value);

                                outPres.SetOwner(pres);
                                break;
                            }
                        }

                        if (containing)
                        {
                            break;
                        }
                    }

                    // A collaboration entry without a matching participant reaches this line and
                    // is skipped here, because its key is not a participant.
                    if (!(item.Key is BPParticipant someParticipant)) continue;

                    var someProcess = someParticipant.Process;
                    if (someProcess == null || !someProcess.Equals(ohProcess)) continue;
                    
                    containing = true;
                    var owner = item.Value;
                    outPres.SetOwner(owner);
                    break;
                }


                if (!containing)
                {
                    // A process reached by no participant is placed inside a registered task node
                    // that refers to it, as with a called process shown inside its call activity.
                    var taskNodes = ohProcess.GetTaskNode<BPTaskNode>();

                    foreach (var taskNode in taskNodes)
                    {
                        var ownerPres = GetPres(taskNode);
                        if (ownerPres != null)
                        {
                            outPres.SetOwner(ownerPres);
                            
                            containing = true;
                            
                            break;
                        }
                    }
                    
                    if (!containing)
                    {
                        outPres.SetOwner(null);
                    }
                }
            }
            
            // A lane's owner is resolved recursively through this method. The recursion ends at a
            // process, which never recurses, or at an already registered container. If no owner is
            // found, the new lane stays unowned.
            if (ownerLogic is BPLane ohLane)
            {
                outPres = new Lane();
                outPres.SetLogic(this, ohLane);

                var ohOwner = ohLane.Owner;
                var ownerPres = DetermineOwner(ohOwner);

                if (ownerPres != null)
                {
                    outPres.SetOwner(ownerPres);
                }
            }

            if (ownerLogic is BPLaneSet ohLaneSet)
            {
                outPres = new LaneSet();
                outPres.SetLogic(this, ohLaneSet);

                // A lane set hangs under its process's pool, which this call builds first when it
                // is missing.
                var ownerPres = DetermineOwner(ohLaneSet.Process);
                if (ownerPres != null)
                {
                    outPres.SetOwner(ownerPres);
                }
            }

            return outPres;
        }


        private void ScaleDiagram()
        {
            // The model stores the factor as a percentage. For example, 150 becomes 1.5.
            var scalingFactor = Factory.Model.ScalingFactor / 100.0;

            var listContainer = new List<Container>();

            listContainer.AddRange(_dictElement.Values.OfType<Container>());

            foreach (var container in listContainer)
            {
                var newSize = container.GetSize();
                var correctEditor = false;

                // Only container children other than boundary events count. A task with nothing
                // but boundary events attached keeps its size, while any other nested container
                // triggers a resize.
                foreach (var child in container.Children.OfType<Container>())
                {
                    if (child is Node node)
                    {
                        if (node.Kind.Equals(NodeType.BoundaryEvent))
                        {
                            continue;
                        }
                    }

                    correctEditor = true;

                    break;
                }

                if (container is Node nodeX)
                {
                    if (nodeX.IsEmbedded)
                    {
                        correctEditor = true;
                    }
                }

                double epsilon = 1;
                if (correctEditor)
                {
                    // The inner area without margins and extensions is scaled, and the margins and
                    // extensions are then added back scaled by the same factor.
                    newSize = newSize.Enlarge(-container.MarginLeft - container.MarginRight - container.ExtensionLeft -
                                              container.ExtensionRight,
                        -container.MarginTop - container.MarginBottom - container.ExtensionTop -
                        container.ExtensionBottom);
                    newSize = newSize.Enlarge(scalingFactor);
                    newSize = newSize.Enlarge(
                        scalingFactor * (container.MarginLeft + container.MarginRight + container.ExtensionLeft +
                                         container.ExtensionRight),
                        scalingFactor * (container.MarginTop + container.MarginBottom + container.ExtensionTop +
                                         container.ExtensionBottom));
                    // epsilon is the linear ratio between the new and old size, so the box is
                    // regrown around its scaled centre by the same amount. It stays 1 when the
                    // container is not resized.
                    epsilon = Math.Sqrt(newSize.Area / container.GetSize().Area);
                    container.CorrectedSize = newSize;
                }

                var newPosition = container.GetPosition();

                var leftMargin = 0.0;
                if (container.Owner != null) leftMargin = container.Owner.MarginLeft;

                var topMargin = 0.0;
                if (container.Owner != null) topMargin = container.Owner.MarginTop;

                // The position is taken relative to the owner's inner corner, its centre is
                // scaled, and the box is rebuilt around that centre. Example with factor 1.5,
                // owner left margin 20, x = 100, width 60 and no resize: 100-20 = 80, +30 = 110,
                // ×1.5 = 165, −30 = 135, +20 = 155.
                newPosition = newPosition.Move(-leftMargin, -topMargin);
                newPosition = newPosition.Move(newSize.Width / 2, newSize.Height / 2);
                newPosition = newPosition.Scale(scalingFactor);
                newPosition = newPosition.Move(-epsilon * newSize.Width / 2, -epsilon * newSize.Height / 2);
                newPosition = newPosition.Move(leftMargin, topMargin);
                // Negative coordinates are clamped to 0 for every container except a
                // collaboration.
                if (!(container is Collaboration))
                {
                    if (newPosition.X < 0)
                    {
                        newPosition.X = 0;
                    }

                    if (newPosition.Y < 0)
                    {
                        newPosition.Y = 0;
                    }
                }

                container.CorrectedPosition = newPosition;
            }

            CorrectNotes();
        }

        /// <summary>
        /// Corrects the owner of all graphical elements so that the graphical containment is consistent.
        /// </summary>
        /// <returns>void</returns>
        internal void CorrectGraphicalOwnership()
        {
            // Without a root there are no lanes or pools to reassign into, so the method does
            // nothing.
            Container root = DetermineRoot();
            if (root == null)
            {
                return;
            }
            
            var listNode = new List<Node>();
            listNode.AddRange(_dictElement.Values.OfType<Node>());
            foreach (var node in listNode)
            {
                var ownerPres = node.Owner;
                if (ownerPres == null) continue;

                if (!(node.OhLogic is BPFlowElement logicFlow)) continue;
                
                // Only data objects, gateways and task nodes placed in a lane are checked against
                // that lane's rectangle. Events, artifacts and nodes owned by other containers
                // keep their owner in this first pass.
                if (!(logicFlow is BPDataObject) && !(logicFlow is BPGateway) && !(logicFlow is BPTaskNode)) continue;
                
                if (ownerPres is Lane)
                {
                    var rectOwner = new Rect(ownerPres.GetOrigPosition(), ownerPres.GetOrigSize());
                    var rect = new Rect(node.GetOrigPosition(), node.GetOrigSize());
                    if (!rect.IsMostlyWithin(rectOwner))
                    {
                        // Climbs past nested lanes to the first non-lane container, stopping early
                        // at the Dia itself.
                        var parentLane = ownerPres.Owner;
                        while (parentLane is Lane)
                        {
                            parentLane = parentLane.Owner;
                            if (parentLane is Dia)
                            {
                                break;
                            }
                        }

                        Container newLane = null;
                        var sizeArea = 0.0;
                        if (parentLane is LaneSet)
                        {
                            foreach (var lane in parentLane.GetAncestorList().OfType<Lane>())
                            {
                                if (ownerPres.Equals(lane)) continue;
                                    
                                var rectLane = new Rect(lane.GetOrigPosition(), lane.GetOrigSize());
                                var area = rectLane.Size.Area;
                                
                                // Rectangles under 10 area units are ignored. sizeArea below 10
                                // means nothing has been chosen yet, so the first containing lane
                                // is taken and later ones only when smaller. For example, lanes of
                                // area 30000 and 12000 that both contain the node lead to the
                                // 12000 one.
                                if (area < 10) continue;

                                if (!rect.IsMostlyWithin(rectLane)) continue;
                                    
                                if (!(sizeArea > area) && !(sizeArea < 10)) continue;
                                    
                                sizeArea = area;
                                newLane = lane;
                            }
                        }

                        
                        if (newLane != null)
                        {
                            ownerPres = newLane;
                            ((BPFlowElement)logicFlow).AssignToLane(ownerPres.OhLogic as BPLane);

                            Factory.LogWarning(logicFlow,
                                string.Format(
                                    NlsBPMNImport.BPMNElementAssigned,
                                    logicFlow.MetaName,
                                    logicFlow.DisplayName,
                                    ownerPres.OhLogic?.MetaName,
                                    ownerPres.OhLogic?.DisplayName));
                        }
                        else
                        {
                            // Outside a lane set, the search widens to all lanes under the root,
                            // and then to all pools, using the same smallest-containing rule.
                            sizeArea = 0;
                            var listAncestor = root.GetAncestorList();
                            foreach (var lane in listAncestor.OfType<Lane>())
                            {
                                if (ownerPres.Equals(lane)) continue;
                                    
                                var rectLane = new Rect(lane.GetOrigPosition(), lane.GetOrigSize());
                                var area = rectLane.Size.Area;
                                
                                if (area < 10) continue;

                                if (!rect.IsMostlyWithin(rectLane)) continue;
                                    
                                if (!(sizeArea > area) && !(sizeArea < 10)) continue;
                                    
                                sizeArea = area;
                                newLane = lane;
                            }
                            
                            if (newLane == null)
                            {
                                foreach (var process in listAncestor.OfType<Process>())
                                {
                                    if (ownerPres.Equals(process)) continue;

                                    var rectProcess = new Rect(process.GetOrigPosition(), process.GetOrigSize());
                                    var area = rectProcess.Size.Area;
                                
                                    if (area < 10) continue;
    
                                    if (!rect.IsMostlyWithin(rectProcess)) continue;
                                    
                                    if (!(sizeArea > area) && !(sizeArea < 10)) continue;
                                    
                                    sizeArea = area;
                                    newLane = process;
                                }
                            }

                            var actionPerformed = false;
                            if (newLane != null)
                            {
                                var parentPool = newLane.Owner;
                                // Finds the pool enclosing the chosen lane or pool. A move into it
                                // is accepted only when the flow element already belongs logically
                                // to that process, so no element changes process here.
                                while (!(parentPool is Process))
                                {
                                    parentPool = parentPool.Owner;
                                    if (parentPool == null) break;
                                }
                                
                                if (parentPool != null)
                                {
                                    var parentElement = parentPool.OhLogic;
                                    if (((ELContAsgnAble)logicFlow).Owner.Equals(parentElement))
                                    {
                                        ownerPres = newLane;
                                        ((BPFlowElement) logicFlow).AssignToLane(ownerPres.OhLogic as BPLane);
                                        Factory.LogWarning(logicFlow,
                                            string.Format(
                                                NlsBPMNImport.BPMNElementAssigned,
                                                logicFlow.MetaName,
                                                logicFlow.DisplayName,
                                                ownerPres.OhLogic?.MetaName,
                                                ownerPres.OhLogic?.DisplayName));

                                        actionPerformed = true;
                                    }
                                }
                            }

                            if (!actionPerformed)
                            {
                                // As a last resort the node is pushed inside its current lane. If
                                // it is still not mostly inside afterwards, the element is
                                // deleted.
                                rect = rect.MoveInto(rectOwner);
                                
                                if (rect.IsMostlyWithin(rectOwner))
                                {
                                    node.OrigPosition = rect.TopLeft;
                                    
                                    Factory.LogWarning(logicFlow,
                                        string.Format(
                                            NlsBPMNImport.BPMNElementMoved,
                                            logicFlow.MetaName,
                                            logicFlow.DisplayName,
                                            ownerPres?.OhLogic?.MetaName,
                                            ownerPres?.OhLogic?.DisplayName));
                                }
                                else
                                {
                                    Factory.LogWarning(logicFlow,
                                        string.Format(
                                            NlsBPMNImport.BPMNElementDeleted,
                                            logicFlow.MetaName,
                                            logicFlow.DisplayName,
                                            ownerPres?.OhLogic?.MetaName,
                                            ownerPres?.OhLogic?.DisplayName,
                                            newLane?.OhLogic?.MetaName,
                                            newLane?.OhLogic?.DisplayName));

                                    var listDelete = new List<ELElement>();
                                    // A data object is deleted together with its incoming and
                                    // outgoing data associations, so no association is left
                                    // pointing at a removed element.
                                    if (logicFlow is BPDataObject dataObject)
                                    {
                                        listDelete.AddRange(dataObject.DataIOAssociationAtSrc);
                                        listDelete.AddRange(dataObject.DataIOAssociationAtTrg);
                                    }

                                    listDelete.Add(logicFlow);

                                    listDelete.ForEach(x =>
                                    {
                                        GetPres(x)?.SetOwner(null);
                                        Factory.Delete(x);
                                        _dictElement.Remove(x);
                                    });

                                    // A null owner makes the check below detach the deleted node's
                                    // presentation.
                                    ownerPres = null;
                                }
                            }
                        }
                    }
                }


                if (!ReferenceEquals(ownerPres, node.Owner))
                {
                    node.SetOwner(ownerPres);
                }
            }

            var listProcess = new List<Process>();
            
            listProcess.AddRange(_dictElement.Values.OfType<Process>());
            foreach (var pool in listProcess)
            {
                var listAncestor = pool.GetAncestorList();
                var listOwner = new List<Container>();

                // Candidate owners within each pool are lanes, subprocesses and task nodes. Among
                // task nodes, only call activities are kept below, since only they may enclose
                // other elements.
                listOwner.AddRange(listAncestor.OfType<Lane>());
                listOwner.AddRange(listAncestor.OfType<SubProcess>());
                listOwner.AddRange(listAncestor.OfType<Node>().Where(x => x.Kind.Equals(NodeType.Task)));
                
                var dictObjectBounding = new Dictionary<Container, Rect>();
                foreach (var container in listOwner)
                {
                    if (container.OhLogic is BPTaskNode taskNode)
                    {
                        if (!taskNode.TaskType.Equals(K_BP_TASKNODE_TYPE.CALL_ACTIVITY))
                        {
                            continue;
                        }
                    }
                    
                    var boundingBox = new Rect(container.GetOrigPosition(), container.GetOrigSize());
                    
                    dictObjectBounding.Add(container, boundingBox);
                }

                if (listOwner.Any())
                {
                    var listElement = new List<PresElement>(listAncestor);
                    var crashCounter = -1;
                    // Visits the pool's elements so that an element is processed only after its
                    // owner has left the list, which means top-down. An element whose owner is
                    // still listed is passed over and revisited when the index wraps around.
                    do
                    {
                        crashCounter++;
                        if (listElement.Count <= crashCounter) crashCounter = 0;
                        
                        var item = listElement[crashCounter];
                        
                        if (item == null)
                            break;

                        if (!listElement.Contains(item.Owner))
                        {
                            listElement.RemoveAt(crashCounter);
                        }
                        else
                        {
                            continue;
                        }

                        if (item is Edge || item is Note)
                        {
                            continue;
                        }
                        
                        if (item is Node node2)
                        {
                            if (NodeType.Group.Equals(node2.Kind))
                            {
                                continue;
                            }
                        }

                        var size = item.GetOrigSize();
                        // Elements with almost no original area have no meaningful rectangle to
                        // test and keep their owner.
                        if (size.Area < 10) continue;

                        var topLeft = item.GetOrigPosition();
                        
                        
                        var bottomRight = topLeft;
                        bottomRight = bottomRight.Move(size.Width, size.Height);

                        
                        Container newOwner = null;
                        var minArea = 0.0;
                        foreach (var entry in dictObjectBounding)
                        {
                            // Both corners must lie in the candidate box. A box whose corners both
                            // lie within 10 units of the element's own corners is skipped, because
                            // it is essentially the element's own rectangle.
                            if (!entry.Value.Contains(topLeft) || !entry.Value.Contains(bottomRight)) continue;
                            if (entry.Value.TopLeft.IsWithin(topLeft, 10) &&
                                entry.Value.BottomRight.IsWithin(bottomRight, 10))
                            {
                                continue;
                            }

                            // Keeps the smallest enclosing box seen so far, so the innermost lane,
                            // subprocess or call activity wins.
                            if (minArea > 0)
                            {
                                if (entry.Value.Size.Area > minArea)
                                {
                                    continue;
                                }
                            }
                            
                            newOwner = entry.Key;
                            minArea = entry.Value.Size.Area;
                        }

                        if (newOwner != null)
                        {
                            // Reassignment is suppressed when the chosen container is the element
                            // itself, its owner or one of the next two ancestors, or when the
                            // chosen container is owned by the element. This avoids flattening an
                            // existing deeper nesting and creating cycles.
                            var equality = Equals(item, newOwner);
                            if (item.Owner != null)
                            {
                                if (item.Owner.Equals(newOwner)) equality = true;
                                if (item.Owner.Owner != null)
                                {
                                    if (item.Owner.Owner.Equals(newOwner)) equality = true;
                                    if (item.Owner.Owner.Owner != null)
                                        if (item.Owner.Owner.Owner.Equals(newOwner))
                                            equality = true;
                                }
                            }

                            if (newOwner.Owner.Equals(item)) equality = true;
                            if (!equality)
                                item.SetOwner(newOwner);
                        }
                    } while (listElement.Any());
                }
            }
        }

        /// <summary>
        /// Corrects the scale of the diagram elements based on the size of the events.
        /// </summary>
        /// <returns>void</returns>
        internal void CorrectScale()
        {
            // Normalises the diagram to the event size. The largest event with area over 0.1 is
            // scaled to about 40 units across, and every element is scaled by the same factor.
            var listPresElement = GetAncestorList();

            var sizeEventMax = new Size(0, 0);
            foreach (var item in listPresElement)
            {
                if (!(item is Node node)) continue;

                if (!node.Kind.Equals(NodeType.Event))
                {
                    continue;
                }

                var size = node.GetOrigSize();
                if (!(size.Area > 0.1))
                {
                    continue;
                }

                if (size.Area > sizeEventMax.Area)
                {
                    sizeEventMax = size;
                }
            }

            double epsilon = 1;
            if (sizeEventMax.Area > 0.1)
            {
                // For a largest event of 36x36 the factor is 40/36 ≈ 1.11, which differs from 1 by
                // more than 0.1, so everything is scaled. For 38x38 the factor is ≈ 1.05 and
                // nothing is scaled.
                epsilon = Math.Sqrt(40 * 40 / sizeEventMax.Area);
            }
            
            if (Math.Abs(epsilon - 1) > 0.1)
            {
                foreach (var item in listPresElement)
                {
                    item.Scale(epsilon);
                }
            }

            // Runs whether or not scaling happened, so every container and note records its own
            // coordinates after this call.
            foreach (var item in listPresElement)
            {
                if (item is Container container) container.SetOwnCoord();
                if (item is Note note) note.SetOwnCoord();
            }
        }
        #endregion
    }
}
