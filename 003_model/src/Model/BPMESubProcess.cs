/*
 * Turns a BPMN subprocess element into either an embedded BPSubProcess or a separate process plus
 * a callActivity that calls it. CreateChild picks the path: CreateProcess moves this element's
 * children into a new BPMEProcess whose id is Identifier + "_process", then builds a callActivity
 * pointing at it, while CreateSubprocess builds the embedded subprocess and copies its transaction
 * or ad hoc settings. SetElemProperties then sorts contained activities, but only on the embedded
 * path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    /// <summary>
    /// This class represents an ohSubProcess/ ohProcess/ ohCallActivity tupple.
    /// </summary>
    internal class BPMESubProcess : BPMNModelElement
    {
        /// <summary>
        /// Compared with schema element names to pick the transaction or ad hoc subprocess type;
        /// separate from the inherited Identifier.
        /// </summary>
        private readonly string _identifier;
        /// <summary>
        /// Set only by CreateSubprocess; SetElemProperties uses null here to tell that the process
        /// path ran.
        /// </summary>
        private BPSubProcess _ohSubProcess;
        private BPTaskNode _ohCallActivity;

        /// <summary>
        /// SetElemProperties collects only children reporting this same level.
        /// </summary>
        public override Int32 SortLevel => 11;

        public BPMESubProcess(string identifier, List<XmlProperty> lProperties) : base(lProperties)
        {
            LProperties = lProperties;
            _identifier = identifier;
        }

        /// <summary>
        /// Creates an ohSubprocess without a subprocess as it's child but a callActivity and an ohProcess,
        /// if it has a laneset or if it has only non extension properties as children.
        /// </summary>
        /// <param name="bpmeFactory"></param>
        /// <param name="ohContainer"></param>
        /// <returns></returns>
        internal override ELElement CreateChild(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            /*We already found our callActivity*/
            if (bpmeFactory.Lookup(Identifier + "CA") != null)
                return null;

            // Stays false when the attribute is absent.
            var bTriggeredByEvent = false;
            LookupBooleanAttribute("triggeredByEvent", ref bTriggeredByEvent);
            bool bParticipates = false;
            // A subprocess that is the source or target of any message flow must stay embedded.
            foreach (var bpmneModelElement in bpmeFactory.GetElements())
            {
                if (bpmneModelElement is BPMEMessageFlow flow && flow.IsSourceOrTarget(Identifier))
                {
                    bParticipates = true;
                    break;
                }
            }

            // Because && binds tighter than ||, a lane set alone forces the process path even if
            // triggeredByEvent is true or message flows touch it; the other options are checked
            // only for non-triggered, non-participating subprocesses.
            if (
                LChildren.Exists(x => x is BPMELaneSet) ||
                (bpmeFactory.Model.SubProcessAsTask && !LChildren.Exists(x => !(x is BpmnExtension)) ||
                bpmeFactory.Model.SubProcessAlwaysAsTask) &&
                !bTriggeredByEvent && !bParticipates)
            {
                CreateProcess(bpmeFactory, ohContainer);
                // May be null when CreateProcess returned early, in which case nothing is created
                // for this element.
                return _ohCallActivity;
            }

            CreateSubprocess(bpmeFactory, ohContainer);
            return _ohSubProcess;
        }

        internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            base.SetElemProperties(bpmeFactory);
            // Nothing to sort when the call activity path was taken.
            if (_ohSubProcess == null)
                return;
            var privateActivities = new List<ELElement>();
            foreach (var child in LChildren)
            {
                // Children are resolved through the factory, so only already built elements are
                // found.
                var childElement = bpmeFactory.LookupRef(child.Identifier);
                if (childElement is ELContAsgnAble && child.SortLevel == SortLevel)
                    privateActivities.Add(childElement);
            }

            // SortContents is called only with a non-empty list.
            if (privateActivities.Any())
                _ohSubProcess.SortContents(privateActivities);
        }

        private void CreateSubprocess(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // The template is chosen by this element's profile and stereotype.
            var template = bpmeFactory.GetTemplate(typeof(BPSubProcess), 0, Profilename, Stereotypename);
            _ohSubProcess = BPSubProcessHelper.Create(ohContainer.Context, template, ohContainer);
            if (_identifier.Equals(BPMNSchema.BPMNTransaction.Name))
            {
                _ohSubProcess.SubProcessType = K_BP_SUBPROCESS_TYPE.K_BP_SUBPROCESS_TYPE_TRANSACTION;
                // Values other than these three leave TransactionMethod at its template default.
                switch (LookupAttribute("method"))
                {
                    case "##Compensate":
                        _ohSubProcess.TransactionMethod = K_BP_SUBPROCESS_TRANSACTION_METHOD.K_BP_TRANSACTION_METHOD_COMPENSATE;
                        break;
                    case "##Image":
                        _ohSubProcess.TransactionMethod = K_BP_SUBPROCESS_TRANSACTION_METHOD.K_BP_TRANSACTION_METHOD_IMAGE;
                        break;
                    case "##Store":
                        _ohSubProcess.TransactionMethod = K_BP_SUBPROCESS_TRANSACTION_METHOD.K_BP_TRANSACTION_METHOD_STORE;
                        break;
                }
            }
            else if (_identifier.Equals(BPMNSchema.BPMNAdHocSubProcess.Name))
            {
                _ohSubProcess.SubProcessType = K_BP_SUBPROCESS_TYPE.K_BP_SUBPROCESS_TYPE_ADHOC;
                // Defaults to true when the attribute is absent.
                var bCancelRemainingInstances = true;
                LookupBooleanAttribute("cancelRemainingInstances", ref bCancelRemainingInstances);
                _ohSubProcess.AdHocCancelRemainingInstances = bCancelRemainingInstances;

                var sOrdering = LookupAttribute("ordering");
                if (!string.IsNullOrEmpty(sOrdering))
                {
                    // Case-sensitive; any other value leaves AdHocOrdering unchanged.
                    if (sOrdering.Equals("Parallel"))
                        _ohSubProcess.AdHocOrdering = K_BP_SUBPROCESS_ADHOC_ORDERING.K_BP_ADHOC_ORDER_PARALLEL;
                    else if (sOrdering.Equals("Sequential"))
                        _ohSubProcess.AdHocOrdering = K_BP_SUBPROCESS_ADHOC_ORDERING.K_BP_ADHOC_ORDER_SEQUENTIAL;
                }
            }
            SetName(_ohSubProcess, bpmeFactory);
            SetBpActivityProperties(_ohSubProcess, bpmeFactory);

            var bTriggeredByEvent = false;
            // IsTriggeredByEvent is assigned only when the attribute is present.
            if (LookupBooleanAttribute("triggeredByEvent", ref bTriggeredByEvent))
               _ohSubProcess.IsTriggeredByEvent = bTriggeredByEvent;
        }

        private void CreateProcess(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // The cast to ELContAsgnAble below needs its Owner to place the new process.
            if (!(ohContainer is ELContAsgnAble))
                return;

            // Copies the properties and swaps the id, e.g. "Sub_1" becomes "Sub_1_process"; Remove
            // depends on XmlProperty equality.
            var ohProcess = new List<XmlProperty>();
            ohProcess.AddRange(LProperties);
            ohProcess.Remove(new XmlProperty("id", Namespace.BPMN.URI, Namespace.BPMN.Prefix, Identifier));
            ohProcess.Add(new XmlProperty("id", Namespace.BPMN.URI, Namespace.BPMN.Prefix, Identifier + "_process"));

            var bpmeProcess = new BPMEProcess(ohProcess);
            // Set lookup because we want to be able to create suppports relations from
            // libraryinterface to process.
            var sId = bpmeProcess.Identifier;
            if (!string.IsNullOrEmpty(sId))
                bpmeFactory.SetLookup(sId, bpmeProcess, false);

            // Find a firstbase ohContAble.
            var parent = this.Parent;
            // Skips nested subprocesses to reach the enclosing process, whose parent container
            // becomes the new process's parent; if that chain breaks, return before any children
            // are moved.
            while (parent is BPMESubProcess)
                parent = parent.Parent;
            if (!(parent is BPMEProcess))
                return;
            var mc = parent.Parent;
            if (!(mc is BPMEContainer))
                return;
            bpmeProcess.Parent = mc;

            // Children move to the new process and are cleared here, so they are built under it
            // rather than in this subprocess.
            foreach (var child in LChildren)
                bpmeProcess.AddChild(child);
            LChildren.Clear();

            // The process is built in the owner of the container, not inside the container itself.
            bpmeProcess.ToModel(bpmeFactory, ((ELContAsgnAble) ohContainer).Owner);

            var ohCallActivity = new List<XmlProperty>();
            ohCallActivity.AddRange(LProperties);
            ohCallActivity.Remove(new XmlProperty("id", Namespace.BPMN.URI, Namespace.BPMN.Prefix, Identifier + "_process"));
            // calledElement names the new process id, linking the call activity to it; the
            // activity keeps the original id from LProperties.
            ohCallActivity.Add(new XmlProperty("calledElement", Namespace.BPMN.URI, Namespace.BPMN.Prefix, Identifier + "_process"));
            
            var bpmeCallActivity = new BPMETask("callActivity", ohCallActivity)
            {
                Parent = Parent
            };
            var callActivityName = bpmeCallActivity.Identifier;
            if (!string.IsNullOrEmpty(callActivityName))
                bpmeFactory.SetLookup(callActivityName, bpmeCallActivity, true);

            bpmeCallActivity.ToModel(bpmeFactory, ohContainer);
            // Fetched back by id after ToModel; null if the lookup gives anything other than a
            // BPTaskNode.
            _ohCallActivity = bpmeFactory.LookupRef(callActivityName) as BPTaskNode;
        }
    }
}
