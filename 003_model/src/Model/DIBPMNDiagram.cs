/*
 * Turns one imported BPMN diagram-interchange element into a server-side business-process diagram
 * and decides which of its views are master views. CreateChild finds the first plane, resolves the
 * process or collaboration it shows, reconciles names, sets Root and creates OhDia if it does not
 * exist yet. UpdateLayout builds the Dia layout from OhDia and Root. It places shapes and labels
 * first, then edges, and flags the layout as master. PostLayout writes the layout to the server,
 * deletes the diagram if it ends up empty, and moves master and synchronized views between this
 * diagram and existing ones, possibly swapping OhDia for an older diagram. The three methods must
 * run in that order, and PostLayout also reads the Dia of every sibling diagram.
 */
namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    #region Using Directives

    using System.Collections.Generic;
    using System.Linq;

    using SOLNONEX.Innovator.API.icw2bp;
    using SOLNONEX.Innovator.API.icw2bpdia;
    using SOLNONEX.Innovator.API.icw2elem;
    using SOLNONEX.Innovator.API.icw2meta;
    using SOLNONEX.Innovator.API.icw2model;
    using SOLNONEX.Innovator.API.icw2pres;
    using SOLNONEX.Innovator.API.srv;
    using SOLNONEX.Innovator.API.util;
    using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;
    using SOLNONEX.Innovator.Plugins.BPMNImport.Model.PresElement;
    using SOLNONEX.Innovator.Util.Public;

    #endregion

    internal class DIBPMNDiagram : BPMNModelElement
    {
        #region Internal fields

        /// <summary>
        /// Server diagram for this element; created in CreateChild only while still null, and
        /// replaced by AdoptDiagram when an existing diagram takes over.
        /// </summary>
        internal BPDia OhDia;
        /// <summary>
        /// Layout model rebuilt on each UpdateLayout call; PostLayout dereferences it, so
        /// UpdateLayout must have run first.
        /// </summary>
        internal Dia Dia;
        /// <summary>
        /// Logical root handed to the layout; assigned only when the resolved element is a process
        /// or collaboration, otherwise it keeps its previous value.
        /// </summary>
        internal ELElement Root;
        #endregion

        #region Constructors and Destructors

        public DIBPMNDiagram(List<XmlProperty> lProperties)
            : base(lProperties)
        {
            // Assigns LProperties here as well as passing the list to the base constructor.
            LProperties = lProperties;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns OhDia after resolving the logical element behind the first plane child. If there
        /// is no plane, both lookups stay null, so no renaming happens and Root is untouched, but a
        /// diagram is still created.
        /// </summary>
        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // Find first child that is a plane
            BPMNModelElement bpmeChild = LChildren.Find(x => x is DIBPMNPlane);
            // The exporter is chosen from the parent's "exporter" attribute and decides whether
            // the plane's own bpmnElement reference is used or replaced.
            Exporter exporter = Exporter.GetExporter(Parent.LookupAttribute("exporter"));

            BPMNModelElement bpmeLogicalElement = null;
            ELElement ohLogicalElement = null;

            if (exporter.IgnorePlane && bpmeChild != null)
            {
                // Each plane child's bpmnElement is looked up; only results that are
                // BPMEParticipant remain, and two shapes pointing to the same participant count
                // twice.
                var bpmeParticipants =
                    bpmeChild.LChildren.Select(child => bpmeFactory.Lookup(child.LookupAttribute("bpmnElement")))
                        .OfType<BPMEParticipant>();

                // Filter on the list of children of the diagram.
                var participants = bpmeParticipants.ToList();
                // With one or more participants, the first participant's parent identifier selects
                // both the import element and the server element. For example, shapes for two
                // pools give a count of 2, and their shared parent is used.
                if (participants.Count > 1)
                {
                    // There are multiple participants, so the importer should create a collaboration instead of just the process because it is the only way to keep all of the information.
                    // Set Root element to the collaboration instead of the process that the diagram description is stating
                    bpmeLogicalElement = bpmeFactory.Lookup(participants.First().Parent.Identifier);
                    ohLogicalElement = bpmeFactory.LookupRef(participants.First().Parent.Identifier);
                }
                else if (participants.Count == 1)
                {
                    // There is only one participant so set the root to the collaboration element
                    bpmeLogicalElement = bpmeFactory.Lookup(participants.First().Parent.Identifier);
                    ohLogicalElement = bpmeFactory.LookupRef(participants.First().Parent.Identifier);
                }
                else
                {
                    // No shape refers to a participant, so the plane's own bpmnElement reference
                    // is used after all.
                    bpmeLogicalElement = bpmeFactory.Lookup(bpmeChild.LookupAttribute("bpmnElement"));
                    ohLogicalElement = bpmeFactory.LookupRef(bpmeChild.LookupAttribute("bpmnElement"));
                }
            }
            else if (bpmeChild != null)
            {
                // Without IgnorePlane the plane's bpmnElement reference is used directly.
                bpmeLogicalElement = bpmeFactory.Lookup(bpmeChild.LookupAttribute("bpmnElement"));
                ohLogicalElement = bpmeFactory.LookupRef(bpmeChild.LookupAttribute("bpmnElement"));
            }

            if (bpmeLogicalElement != null)
            {
                // Rename the diagram to the process or collaboration if necessary in case they were already created, but the diagram was not
                if (string.IsNullOrEmpty(Name))
                {
                    // An unnamed diagram takes the logical element's name. If that is empty too,
                    // both take the container's display name, and the server element is renamed
                    // through SetName.
                    if (!string.IsNullOrEmpty(bpmeLogicalElement.Name))
                    {
                        Name = bpmeLogicalElement.Name;
                    }
                    else
                    {
                        Name = ohContainer.DisplayName;
                        bpmeLogicalElement.Name = Name;
                        bpmeLogicalElement.SetName(ohLogicalElement as ELNamedElement, bpmeFactory);
                    }
                }
                else if (!string.IsNullOrEmpty(bpmeLogicalElement.Name) && !Name.Equals(bpmeLogicalElement.Name))
                {
                    // A non-empty logical name always wins over a differing diagram name.
                    Name = bpmeLogicalElement.Name;
                }
            }

            // Only when both the server element and the import element are subprocesses is the
            // layout target moved to the subprocess's owner.
            var process = ohLogicalElement as BPSubProcess;
            if (process != null && bpmeLogicalElement is BPMESubProcess)
            {
                // the BPMN diagram logic element is a subprocess, but the layout should appear on the owner
                ohLogicalElement = process.Owner;
            }

            // Any other element type leaves Root as it was, so Dia may later be built with a null
            // root.
            if (ohLogicalElement is BPProcess)
            {
                Root = ohLogicalElement;
            }
            else if (ohLogicalElement is BPCollaboration)
            {
                Root = ohLogicalElement;
            }

            // The template is fetched with index 0 and this element's profile and stereotype
            // names; the new diagram is owned by ohContainer.
            if (OhDia == null)
            {
                MMCreateTemplate createTemplate = bpmeFactory.GetTemplate(typeof(BPDia), 0, Profilename, Stereotypename);
                OhDia = BPDiaHelper.Create(ohContainer.Context, createTemplate, ohContainer);
            }

            // Applies the Name reconciled above to the server diagram.
            SetName(OhDia, bpmeFactory);

            // Takes the description from the "documentation" attribute.
            this.Description = this.LookupAttribute("documentation");
            if (string.IsNullOrEmpty(this.Identifier))
            {
                // Without an identifier, one is generated from the diagram's string form with
                // spaces turned into underscores; for example "A B" becomes "A_B".
                this.Identifier = OhDia.ToString()?.Replace(" ", "_");
            }
            return OhDia;
        }

        /// <summary>
        /// Places every plane's shapes and labels into a new Dia, then every plane's edges, then
        /// decides whether the layout counts as master and fixes ownership and scale.
        /// </summary>
        internal override void UpdateLayout(BPMNImportModelElementFactory bpmeFactory)
        {
            Dia = new Dia(OhDia, bpmeFactory, Root);

            // Routing, layout options
            Exporter exporter = Exporter.GetExporter(Parent.LookupAttribute("exporter"));
            // AutoAlign is copied from the exporter before any element is added.
            Dia.AutoAlign = exporter.AutoAlign;

            foreach (BPMNModelElement child in this.LChildren)
            {
                var plane = child as DIBPMNPlane;
                if (plane != null)
                {
                    // The plane itself is registered when its logical element is a collaboration
                    // or a process. Only a null name, not an empty one, is then filled from the
                    // diagram name and written to the server.
                    BPMNModelElement logic = plane.GetBPMNLogic(bpmeFactory);
                    var collaboration = logic as BPMECollaboration;
                    if (collaboration != null)
                    {
                        Dia.AddLogic(plane);

                        if (logic.Name == null)
                        {
                            if (!string.IsNullOrEmpty(OhDia.Name))
                            {
                                logic.Name = OhDia.Name;
                                collaboration.SetName(bpmeFactory);
                            }
                        }
                    }

                    var process = logic as BPMEProcess;
                    if (process is BPMEProcess)
                    {
                        Dia.AddLogic(plane);

                        if (logic.Name == null)
                        {
                            if (!string.IsNullOrEmpty(OhDia.Name))
                            {
                                logic.Name = OhDia.Name;
                                process.SetName(bpmeFactory);
                            }
                        }
                    }

                    // Layout available elements first
                    var notAdded = new List<BPMNModelElement>();
                    foreach (BPMNModelElement subChild in plane.LChildren)
                    {
                        if (subChild is DIBPMNShape)
                        {
                            if (!Dia.AddLogic(subChild))
                            {
                                notAdded.Add(subChild);
                            }

                            // Add labels
                            foreach (BPMNModelElement label in subChild.LChildren)
                            {
                                if (label is DIBPMNLabel)
                                {
                                    if (!Dia.AddLogic(label))
                                    {
                                        notAdded.Add(label);
                                    }
                                }
                            }
                        }
                    }

                    // Only shapes are retried; labels in the list are passed over. A shape that
                    // fails twice is logged with its meta name and display name, or, when no logic
                    // is found, with the DI element's name and identifier.
                    foreach (BPMNModelElement element in notAdded)
                    {
                        if (element is DIBPMNShape)
                        {
                            // Could not add. Now adding assuming one of the parent elements does not exist.
                            if (!Dia.AddLogic(element))
                            {
                                var logicalElement = Dia.GetLogic(element);
                                var type = logicalElement?.MetaName ?? element.Name;
                                var name = logicalElement?.DisplayName ?? element.Identifier;
                                bpmeFactory.LogWarning(OhDia,
                                    string.Format(NlsBPMNImport.DiaNoAdd,
                                        type, name));
                            }
                        }
                    }
                }
            }

            // Edges are added in a separate pass, so every shape of every plane is already in Dia.
            // AddLogic results for edges and their labels are not checked, and nothing is retried
            // or logged.
            foreach (BPMNModelElement child in this.LChildren)
            {
                if (child is DIBPMNPlane)
                {
                    foreach (BPMNModelElement subChild in child.LChildren)
                    {
                        if (subChild is DIBPMNEdge)
                        {
                            Dia.AddLogic(subChild);
                            // Add labels
                            foreach (BPMNModelElement label in subChild.LChildren)
                            {
                                if (label is DIBPMNLabel)
                                {
                                    Dia.AddLogic(label);
                                }
                            }
                        }
                    }
                }
            }

            // With a complete export, this layout is master only when it is the sole sibling
            // diagram whose first plane resolves to its logical element. For example, two diagrams
            // that both resolve to process P give a count of 2, and neither becomes master here.
            if (exporter.DiagramIsComplete)
            {
                var dias = Parent.LChildren.OfType<DIBPMNDiagram>();
                Dictionary<BPMNModelElement, List<DIBPMNDiagram>> dict = new Dictionary<BPMNModelElement, List<DIBPMNDiagram>>();
                BPMNModelElement chosen = null;
                foreach (var dia in dias)
                {
                    var plane = dia.LChildren.OfType<DIBPMNPlane>().FirstOrDefault();
                    if (plane != null)
                    {
                        var coll = plane.GetBPMNLogic(bpmeFactory);
                        if (coll != null)
                        {
                            if (!dict.ContainsKey(coll))
                            {
                                dict[coll] = new List<DIBPMNDiagram>();
                            }

                            dict[coll].Add(dia);

                            // Keep track of which process dia this is
                            if (Equals(dia))
                            {
                                chosen = coll;
                            }
                        }
                    }
                }

                // Only if this is the dia that contains the process, will it make it the master
                if (chosen != null)
                {
                    if (dict[chosen].Count == 1)
                    {
                        Dia.IsMaster = true;
                    }
                }
            }
            // When the model does not let logic overwrite graphics, the layout is master
            // regardless of the check above.
            if (!bpmeFactory.Model.LogicOverwritesGraphic)
            {
                Dia.IsMaster = true;
            }

            // Without a root container, the ownership and scale corrections are skipped.
            Container root = Dia.DetermineRoot();
            if (root == null)
            {
                return;
            }
            root.SetOwner(Dia);
            Dia.CorrectGraphicalOwnership();
            Dia.CorrectScale();
        }

        /// <summary>
        /// Writes the layout to the server, removes empty diagrams and rearranges master views. It
        /// relies on dia.Dia for every sibling diagram, so UpdateLayout must have run on all of
        /// them.
        /// </summary>
        internal override ElementSet PostLayout(BPMNImportModelElementFactory bpmeFactory)
        {
            var dias = Parent.LChildren.OfType<DIBPMNDiagram>().ToList();
            Exporter exporter = Exporter.GetExporter(Parent.LookupAttribute("exporter"));
            // Check that process has a collaboration master diagram, and if not, create one
            if (Dia.GetCollaboration() is BPCollaboration collaboration)
            {
                Dictionary<BPCollaboration, List<Dia>> dict = new Dictionary<BPCollaboration, List<Dia>>();
                foreach (var dia in dias)
                {
                    var col = dia.Dia.GetCollaboration();
                    if (col != null)
                    {
                        if (dict.ContainsKey(col))
                        {
                            // Each list holds this element's Dia rather than the sibling's; only
                            // the list length is used, and it counts the diagrams that show the
                            // collaboration.
                            dict[col].Add(Dia);
                        }
                        else
                        {
                            dict[col] = new List<Dia> { Dia };
                        }
                    }
                }

                // Collaboration does not have a diagram, so create one
                if (dict.ContainsKey(collaboration) && dict[collaboration].Count > 1 && !collaboration.GetPresContext<BPDia>().Any())
                {
                    MMCreateTemplate createTemplate = bpmeFactory.GetTemplate(typeof(BPDia), 0, Profilename, Stereotypename);

                    var bpDia = BPDiaHelper.Create(OhDia.Context, createTemplate, OhDia.Owner);
                    bpDia.AddDiaCollaborationViewNode(collaboration, new Point(0, 0), new Point(7000, 7000), true, true);
                }
            }

            // Do it if we think we have all used and added diagrams
            if (exporter.DiagramIsComplete)
            {
                // Counts, for each process, the diagrams whose layout contains it; a process shown
                // by exactly one diagram gets a master presentation in this layout.
                Dictionary<BPProcess, List<Dia>> dict = new Dictionary<BPProcess, List<Dia>>();
                foreach (var dia in dias)
                {
                    foreach (var process in dia.Dia.GetProcesses())
                    {
                        if (dict.ContainsKey(process))
                        {
                            dict[process].Add(Dia);
                        }
                        else
                        {
                            dict[process] = new List<Dia> { Dia };
                        }
                    }
                }

                foreach (var process in Dia.GetProcesses())
                {
                    if (dict.ContainsKey(process) && dict[process].Count == 1 && dict[process].Contains(Dia))
                    {
                        // Dia only found when iterating over a single process. Ensure it is master view
                        if (Dia.GetPres(process) is Process presProcess)
                        {
                            presProcess.IsMaster = true;
                        }
                    }
                }
            }

            // Writes the layout into OhDia before the server-side content checks that follow.
            Dia.ToServer(OhDia);
            if (OhDia != null)
            {
                // Remove diagrams without any elements on them
                if (OhDia
                    .GetOwnedElementTransitiveDown<PRPresElement>()
                    .Any() ==
                    false)
                {
                    bpmeFactory.Delete(OhDia);
                }
                else
                {
                    OhDia.XCoord(null, null, null);

                    // A message is logged for every diagram that is kept.
                    bpmeFactory.LogInfo(OhDia, string.Format(NlsBPMNImport.BPMNDiagramCreated, OhDia.DisplayName));
                }
            }

            /*
            * If the process diagram was included in the layout, make it the master
            * diagram for any of the processes involved so that hooked up processes
            * will show that immediate process
            */
            foreach (var process in Dia.GetProcesses())
            {
                if (Dia.GetPres(process) is Process pPres)
                {
                    // Views are rearranged when the export is incomplete, or when the process
                    // presentation was marked master above.
                    if (exporter.DiagramIsComplete == false || pPres.IsMaster)
                    {
                        var masterView = process.MasterProcessViewNode;
                        List<PRDiaNode> contentMaster = GetDiagramContent(masterView);

                        var allViews = process.GetProcessViewNode();
                        var viewsWithContent = GetDiagramContent(OhDia).OfType<BPDiaProcessViewNode>();
                        // Finds the process's first view that is drawn on this diagram; the later
                        // steps only run when there is one.
                        var masterIsOnChangedDia = allViews.Intersect(viewsWithContent).FirstOrDefault(x => true);
                        if (masterIsOnChangedDia != null)
                        {
                            // Dia that contains a view of the process has changed or elements have been added to the dia
                            var oldDia = process.DefinitionDiagram ?? process.DiagramOfStandardView;
                            var viewsWithContent2 = GetDiagramContent(oldDia).OfType<BPDiaProcessViewNode>();
                            var oldMasterViewOnedDia = allViews.Intersect(viewsWithContent2).FirstOrDefault(x => true);
                            // For an incomplete export, the new view must be correct and complete
                            // and must have layout, and the current master must have none. A node
                            // counts as laid out only at X > 0 or Y > 0, so a master whose nodes
                            // all sit at (0,0) can be replaced.
                            if (exporter.DiagramIsComplete == false)
                            {
                                // We have not seen all of the diagrams that are included in this file. We do not know what could be in the old diagram so do not touch it

                                if (contentMaster.Exists(x => x.Position.X > 0 || x.Position.Y > 0))
                                {
                                    // The current master view already has a layout, so do not change it
                                    continue;
                                }

                                if (masterIsOnChangedDia.IsCorrectAndComplete == false)
                                {
                                    continue;
                                }

                                var contentDia = GetDiagramContent(masterIsOnChangedDia);

                                if (contentDia.Exists(x => x.Position.X > 0 || x.Position.Y > 0) == false)
                                {
                                    continue;
                                    // New view of this process has no layout, so we don't want it
                                }
                            }

                            // A server error ends the handling of this process, and the loop goes
                            // on with the next one.
                            try
                            {
                                // If the view here is already the master, the old diagram's view
                                // is rebuilt from it and made master. If this diagram holds only
                                // that one view, it becomes master and the old diagram replaces
                                // OhDia. If the old view was master, it becomes synchronized and
                                // this view takes over.
                                if (masterIsOnChangedDia.Equals(masterView))
                                {
                                    if (!oldMasterViewOnedDia.Equals(masterView))
                                    {
                                        // Diagram contains the master view. Make it synchronized if it has any content to make it the new master
                                        if (contentMaster.Exists(x => x.Position.X > 0 || x.Position.Y > 0) &&
                                            GetDiagramContent(OhDia).OfType<BPDiaViewNode>().Count() == 1 // We are not part of another diagram
                                            )
                                        {
                                            oldMasterViewOnedDia.RebuildExactlyFromMasterView();
                                            oldMasterViewOnedDia.BecomeMasterView();
                                            AdoptDiagram(oldDia);
                                        }
                                    }
                                }
                                else if (GetDiagramContent(OhDia).OfType<BPDiaViewNode>().Count() == 1)
                                {
                                    // We are only logical. Make diagram master (this will set the other view section to also be master)
                                    masterIsOnChangedDia.BecomeMasterView();
                                    oldMasterViewOnedDia.RebuildExactlyFromMasterView();
                                    oldMasterViewOnedDia.BecomeMasterView();
                                    AdoptDiagram(oldDia);
                                }
                                else if (oldMasterViewOnedDia.Equals(masterView))
                                {
                                    // Still update the synchronised view.
                                    masterIsOnChangedDia.BecomeMasterView();
                                    masterView.BecomeSynchronizedView();
                                }
                            }
                            catch (SrvErrorException)
                            {
                            }
                        }
                    }
                }
            }

            // COLLABORATION
            collaboration = Dia.GetCollaboration();
            if (collaboration != null)
            {
                // Make sure only a pure collaboration dia for the collaboration is master. No process mixed in 
                var ownedViewsWithContent = collaboration
                    .GetCollaborationViewCompletelyMaintained()
                    .Where(x => x.IsCorrectAndComplete)
                    .ToList();
                var diaAll = ownedViewsWithContent.Select(x => x.Diagram).Distinct();
                var ownedViewsMaster = ownedViewsWithContent.Where(x => x.IsMasterView).ToList();
                var diaMaster = ownedViewsMaster.Select(x => x.Diagram).Distinct();

                //Find pure collaboration back at the top level for collaborations
                if (Dia.GetPres(collaboration) is Collaboration collabPres)
                    if (diaAll.Contains(OhDia) && diaMaster.Contains(OhDia) == false)
                        if (collabPres.IsMaster)
                            if (ownedViewsMaster.FirstOrDefault() is BPDiaCollaborationViewNode masterView)
                                if (masterView.Size.IsEffectivelyEqual(new Point(7000, 7000)))
                                /* This is cheap. The collaboration view does not have a size, so we don't know. Assume that a behavior modeler has neither time nor interest to make it that small.
                                 * We could check the participants but its not worth it.
                                 * We could also create a new diagram, resize it and then switch them around, but feels more brittle.
                                 * We could also recursively GetDiagramContent(collab); for elements being at 0,0 - feasible if it should be a performance issue.*/
                                {
                                    // Is really master
                                    var newPureMasterView = OhDia.GetOwnedViewNode<BPDiaCollaborationViewNode>().FirstOrDefault(x => x.Diagram.Equals(OhDia));
                                    // A server error leaves the collaboration's master view
                                    // unchanged.
                                    try
                                    {
                                        newPureMasterView.BecomeMasterView();
                                        masterView.RebuildExactlyFromMasterView();
                                        bpmeFactory.Delete(masterView.Diagram);
                                    }
                                    catch (SrvErrorException)
                                    {
                                    }
                                }
            }

            // Returns OhDia, which by now may be the adopted older diagram.
            return new ElementSet(OhDia);

            // Replaces the imported diagram by the given diagram, keeping name, documentation, properties and colors
            void AdoptDiagram(BPDia newDia)
            {
                // Colors are keyed by the first logic element of each presentation. Values shorter
                // than 9 characters are ignored, and a later presentation of the same logic
                // overwrites an earlier one.
                var colors = new Dictionary<ELElement, string>();
                foreach (PRPresContent content in OhDia.GetOwnedElementTransitiveDown<PRPresContent>())
                {
                    string color = content.PresColor;
                    if (!string.IsNullOrEmpty(color) && color.Length >= 9)
                    {
                        List<ADClientAble> logics = content.GetLogic<ADClientAble>();
                        if (logics.Any())
                        {
                            var logic = logics.FirstOrDefault();
                            if (logic != null)
                            {
                                colors[(ELElement)logic] = color;
                            }
                        }
                    }
                }

                // Name and flow documents are read before the delete, because they are lost
                // afterwards.
                string name = OhDia.Name;
                var flowDocuments = OhDia.GetModifyFlowDocuments();
                bpmeFactory.Delete(OhDia);
                OhDia = newDia;
                // After this, both the reference lookup and the element lookup for Identifier
                // point at the adopted diagram and this element.
                bpmeFactory.AddRef(Identifier, OhDia);
                bpmeFactory.SetLookup(Identifier, this, false);
                try
                {
                    // A name clash or other server error is logged as a warning and the import
                    // goes on with the adopted diagram's existing name.
                    OhDia.SetUniqueName(name);
                }
                catch (SrvErrorException ex)
                {
                    bpmeFactory.LogWarning(OhDia, string.Format(NlsBPMNImport.BPMNRenameFailed, OhDia.MetaName, OhDia.DisplayName, Name, ex.Message));
                }

                // A plain-text form of each flow document value is derived through the factory and
                // passed along with the original texts and values.
                List<string> plainTexts = flowDocuments.SeqValue.ToList();
                plainTexts = plainTexts.Select(bpmeFactory.GetPlainText).ToList();
                OhDia.ModifyFlowDocuments(flowDocuments.SeqText, flowDocuments.SeqValue, plainTexts);
                SetElemProperties(bpmeFactory);

                // Restore the colors on the presentations of the new diagram
                foreach (var (element, color) in colors)
                {
                    // Logic elements that are not model elements are skipped; otherwise the color
                    // goes to their first presentation on the new diagram.
                    if (element is MEModelElement modelElement)
                    {
                        List<PRPresContent> presentations = OhDia.GetPresentationOfLogic<PRPresContent>(modelElement);
                        if (presentations.Any())
                        {
                            var presentation = presentations.FirstOrDefault();
                            if (presentation != null)
                            {
                                presentation.PresColor = color;
                            }
                        }
                    }
                }
            }
        }
        
        #region Supporting methods

        /// <summary>
        /// Acquires a flat list of PRDiaNode rendered in the diagram.
        /// </summary>
        private List<PRDiaNode> GetDiagramContent(BPDia bpDia)
        {
            // Lists the top-level view nodes first, then everything each of them contains, depth
            // first.
            List<PRDiaNode> result = new List<PRDiaNode>();
            var children = bpDia.GetOwnedViewNode<BPDiaViewNode>();
            children.ForEach(x => result.Add(x));
            foreach (var viewNode in children)
            {
                GetDiagramContent(viewNode)
                    .ForEach(x => result.Add(x));
            }

            return result;
        }

        /// <summary>
        /// Acquires a flat list of PRDiaNode rendered in the view node.
        /// </summary>
        private List<PRDiaNode> GetDiagramContent(BPDiaViewNode bpDiaViewNode)
        {
            List<PRDiaNode> result = new List<PRDiaNode>();

            // Dispatches on the view type; any view that is neither a process view nor a
            // collaboration view yields an empty list.
            if (bpDiaViewNode is BPDiaProcessViewNode processViewNode)
            {
                result.AddRange(GetDiagramContent(processViewNode));
            }
            else if (bpDiaViewNode is BPDiaCollaborationViewNode colabViewNode)
            {
                var participants = colabViewNode.GetOwnedParticipantNode();
                participants.ForEach(x => result.Add(x));
                foreach (var part in participants)
                {
                    GetDiagramContent(part)
                        .ForEach(x => result.Add(x));
                }
            }

            return result;
        }

        /// <summary>
        /// A participant without a process node contributes nothing; otherwise its process node
        /// comes first, followed by that node's content.
        /// </summary>
        private List<PRDiaNode> GetDiagramContent(BPDiaParticipantNode bpDiaParticipantNode)
        {
            List<PRDiaNode> result = new List<PRDiaNode>();
            if (bpDiaParticipantNode.OwnedProcessNode != null)
            {
                result.Add(bpDiaParticipantNode.OwnedProcessNode);


                GetDiagramContent(bpDiaParticipantNode.OwnedProcessNode)
                    .ForEach(x => result.Add(x));
            }

            return result;
        }

        /// <summary>
        /// A null process node yields an empty list. Otherwise lanes, sequence-flow nodes and data
        /// nodes come first, then the content of each lane and each subprocess node.
        /// </summary>
        private List<PRDiaNode> GetDiagramContent(BPDiaProcessViewNode bpDiaProcessViewNode)
        {
            List<PRDiaNode> result = new List<PRDiaNode>();
            if (bpDiaProcessViewNode == null)
            {
                return result;
            }
            var lanes = bpDiaProcessViewNode.GetOwnedLaneNode();
            lanes.ForEach(x => result.Add(x));

            var seqFlowNodes = bpDiaProcessViewNode.GetOwnedSequenceFlowNode<BPDiaSequenceFlowNode>();
            seqFlowNodes.ForEach(x => result.Add(x));

            var dataNodes = bpDiaProcessViewNode.GetOwnedDataNode();
            dataNodes.ForEach(x => result.Add(x));

            foreach (var subLane in lanes)
            {
                GetDiagramContent(subLane)
                    .ForEach(x => result.Add(x));
            }

            foreach (var subProcess in seqFlowNodes.OfType<BPDiaSubProcessNode>())
            {
                GetDiagramContent(subProcess)
                    .ForEach(x => result.Add(x));
            }

            return result;
        }

        /// <summary>
        /// Same order as for a process node: child lanes, sequence-flow nodes and data nodes, then
        /// what the child lanes and subprocess nodes contain.
        /// </summary>
        private List<PRDiaNode> GetDiagramContent(BPDiaLaneNode bpDiaLaneNode)
        {
            List<PRDiaNode> result = new List<PRDiaNode>();
            var lanes = bpDiaLaneNode.GetChildLaneNode();
            lanes.ForEach(x => result.Add(x));

            var seqFlowNodes = bpDiaLaneNode.GetOwnedSequenceFlowNode<BPDiaSequenceFlowNode>();
            seqFlowNodes.ForEach(x => result.Add(x));

            var dataNodes = bpDiaLaneNode.GetOwnedDataNode();
            dataNodes.ForEach(x => result.Add(x));

            foreach (var subLane in lanes)
            {
                GetDiagramContent(subLane)
                    .ForEach(x => result.Add(x));
            }

            foreach (var subProcess in seqFlowNodes.OfType<BPDiaSubProcessNode>())
            {
                GetDiagramContent(subProcess)
                    .ForEach(x => result.Add(x));
            }

            return result;
        }

        /// <summary>
        /// Returns only the subprocess node's direct sequence-flow and data nodes, without
        /// descending further.
        /// </summary>
        private List<PRDiaNode> GetDiagramContent(BPDiaSubProcessNode bpDiaSubProcessNode)
        {
            List<PRDiaNode> result = new List<PRDiaNode>();

            var seqFlowNodes = bpDiaSubProcessNode.GetOwnedSequenceFlowNode<BPDiaSequenceFlowNode>();
            seqFlowNodes.ForEach(x => result.Add(x));

            var dataNodes = bpDiaSubProcessNode.GetOwnedDataNode();
            dataNodes.ForEach(x => result.Add(x));

            return result;
        }

        #endregion
        #endregion
    }
}
