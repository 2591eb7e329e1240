/*
 * Collects the processes and the task nodes that a selection covers. GetProcess maps each selected
 * element to processes, and GetTask builds on it: for each process it finds task nodes and keeps
 * only those nested somewhere under that process. Both return sets, so an element reached twice is
 * counted once.
 */
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Util.Public;
using System.Collections.Generic;
using System.Linq;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    /// <summary>
    ///     The processes and tasks that an export of a selection covers (for the Bpanda connector's extra files)
    /// </summary>
    public partial class BPMNDefinitions
    {
        /// <summary>
        ///     Processes of the selection: selected processes, the processes of selected participants,
        ///     collaborations and diagrams
        /// </summary>
        public HashSet<BPProcess> GetProcess(ElementSet selection)
        {
            var result = new HashSet<BPProcess>();
            // A null selection is treated as empty, so the result is an empty set rather than an
            // exception.
            foreach (var element in selection ?? new ElementSet())
            {
                switch (element)
                {
                    case BPProcess process:
                        result.Add(process);
                        break;
                    case BPParticipant participant when participant.Process != null:
                        result.Add(participant.Process);
                        break;
                    case BPCollaboration collaboration:
                        // Participants without a process are dropped, so a collaboration whose
                        // participants have no process adds nothing.
                        result.UnionWith(collaboration.GetParticipant().Select(x => x.Process).Where(x => x != null));
                        break;
                    case BPDia dia:
                        // A diagram contributes every process shown by a presentation element it
                        // owns, directly or through nested presentation elements.
                        result.UnionWith(dia.GetModelElementOfTransitiveOwnedPresentationElement<BPProcess>());
                        break;
                }
            }

            return result;
        }

        /// <summary>
        ///     Tasks of the processes of the selection (at any depth)
        /// </summary>
        public HashSet<BPTaskNode> GetTask(ElementSet selection)
        {
            var result = new HashSet<BPTaskNode>();
            foreach (var process in GetProcess(selection))
            {
                var term = new ARG_XFindVOCLTerm(false, typeof(BPTaskNode), true);
                result.UnionWith(ELElementHelper.GetXFind(process.Context, null, false, false, false, term)
                    .OfType<BPTaskNode>()
                    .Where(task => IsIn(task, process)));
            }

            return result;
        }

        private static bool IsIn(ELElement element, BPProcess process)
        {
            // The walk starts at the element's owner, so the process itself never counts as inside
            // itself; it stops when an owner is null.
            for (var owner = element.Owner; owner != null; owner = owner.Owner)
            {
                if (Equals(owner, process))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
