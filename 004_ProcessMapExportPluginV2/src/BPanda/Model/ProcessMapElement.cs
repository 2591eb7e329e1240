/*
 * Works out which references a process-map element exports, using cached relation lists of the
 * concept it wraps. Diagram references come first: diagrams the concept is responsible for, or
 * else diagrams of related concepts other than the parent's own diagram, or else other diagrams in
 * which the concept has element responsibilities. Process references are then added independently:
 * linked processes, or else processes found through responsible processes, collaborations or
 * diagrams. As a last resort, an absolute URL is read from a configured property. Parent.MOh, the
 * diagram the element sits in, is used to avoid referring back to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2gc;
using SOLNONEX.Innovator.API.icw2gcdia;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Services;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Utilities;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Extensions;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Model;
using PossibleElement = SOLNONEX.Innovator.Plugins.ProcessMapExport.Model.PossibleElement;

namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.BPanda.Model
{
    internal class ProcessMapElement : ProcessMapModelElement
    {
        public ProcessMapElement(ELElement ohElem, ProcessMapModelElement parent) : base(ohElem, parent)
        {
        }

        #region ProcessMapModelElement Members

        internal override string ElementTag
        {
            get { return Innovator.Plugins.ProcessMapExport.Model.Schema.ProcessMapElement.Name; }
        }

        public override int SortLevel
        {
            get
            {
                return Innovator.Plugins.ProcessMapExport.Model.Schema.ProcessMapElement.SortLevel;
            }
        }

        /// <summary>
        /// Returns the base children, or an empty list when the base returns null. When the wrapped
        /// object is a concept, it appends Reference entries in two independent passes, diagrams
        /// first and then processes, so a result can hold both kinds.
        /// </summary>
        internal override List<Innovator.Plugins.ProcessMapExport.Model.PossibleElement> GetChildren()
        {
            List<Innovator.Plugins.ProcessMapExport.Model.PossibleElement> children = base.GetChildren() ??
                                                 new List<Innovator.Plugins.ProcessMapExport.Model.PossibleElement>();
            var msgAble = MOh as GCConcept;
            if (msgAble == null)
                return children;
            // The same DIARESPONSIBLE list is queried twice and split by type; any diagram in it
            // takes priority over the concept branch below.
            var dias = Cache.Instance.GetList(msgAble, K_VW2.DIARESPONSIBLE).OfType<GCDia>().ToList();
            var concepts = Cache.Instance.GetList(msgAble, K_VW2.DIARESPONSIBLE).OfType<GCConcept>().ToList();
            if (dias.Any())
            {
                foreach (var dia in dias)
                {
                    children.Add(new Innovator.Plugins.ProcessMapExport.Model.PossibleElement(dia, Innovator.Plugins.ProcessMapExport.Model.Schema.Reference.Name));
                }
            }
            else if (concepts.Any())
            {
                // Runs only when there is no responsible diagram; each responsible concept
                // contributes the diagrams linked to it through CONCEPT.
                foreach (var concept in concepts)
                {
                    var linkedDias = Cache.Instance.GetList(concept, K_VW2.CONCEPT).OfType<GCDia>().ToList();
                    if (!linkedDias.Any())
                    {
                        continue;
                    }
                    // If the parent is not a diagram, every linked diagram is skipped, so this
                    // branch adds nothing outside a diagram parent.
                    var ownDia = Parent.MOh as GCDia;
                    foreach (var linkedDia in linkedDias)
                    {
                        // Skipping the parent's own diagram keeps the element from referencing the
                        // map it is already shown in.
                        if (ownDia == null || linkedDia.Equals(ownDia))
                            continue;
                        children.Add(new Innovator.Plugins.ProcessMapExport.Model.PossibleElement(linkedDia, Innovator.Plugins.ProcessMapExport.Model.Schema.Reference.Name));
                    }
                }
            }
            else
            {
                var fromMsgAble = Parent.MOh as GCDia;
                if (fromMsgAble != null)
                {
                    // Runs only when the concept has neither responsible diagrams nor responsible
                    // concepts and the parent is a diagram.
                    var linkedElDias = Cache.Instance.GetList(msgAble, K_VW2.ELEMENTRESPONSIBILITY, fromMsgAble);
                    if (!linkedElDias.Any())
                    {
                        // Only when the concept has no element responsibilities in the parent's
                        // diagram are its other CONCEPT-linked diagrams checked; a diagram
                        // qualifies if the concept has element responsibilities in it there.
                        var concepDias = Cache.Instance.GetList(msgAble, K_VW2.CONCEPT).OfType<GCDia>().ToList();
                        foreach (var concepDia in concepDias)
                        {
                            if (!concepDia.Equals(fromMsgAble))
                            {
                                if (Cache.Instance.GetList(msgAble, K_VW2.ELEMENTRESPONSIBILITY, concepDia).Any())
                                {
                                    children.Add(new Innovator.Plugins.ProcessMapExport.Model.PossibleElement(concepDia, Innovator.Plugins.ProcessMapExport.Model.Schema.Reference.Name));

                                }
                            }
                        }
                    }
                }
            }
            // Process references are computed whatever the diagram pass found; a direct BPPROCESSS
            // link takes priority over every fallback in the else branch.
            var bpProcesses = Cache.Instance.GetList(msgAble, K_VW2.BPPROCESSS).OfType<BPProcess>().ToList();
            if (bpProcesses.Any())
            {
                foreach (var bpProcess in bpProcesses)
                {
                    children.Add(new Innovator.Plugins.ProcessMapExport.Model.PossibleElement(bpProcess, Innovator.Plugins.ProcessMapExport.Model.Schema.Reference.Name));
                }
            }
            else
            {
                // Fallbacks stop at the first level that yields something: direct processes in the
                // responsible list, then one collaboration's participant processes, then the
                // processes shown in one diagram.
                var msgAbles = Cache.Instance.GetList(msgAble, K_VW2.DIARESPONSIBLE).OfType<MMCommentContainerAble>().ToList();
                if (msgAbles.Any())
                {
                    bool found = false;
                    foreach (var msg in msgAbles)
                    {
                        if (msg is BPProcess)
                        {
                            children.Add(new Innovator.Plugins.ProcessMapExport.Model.PossibleElement(msg, Innovator.Plugins.ProcessMapExport.Model.Schema.Reference.Name));
                            found = true;
                        }
                    }

                    if (!found)
                    {
                        foreach (var msgAbIe in msgAbles)
                        {
                            var collab = msgAbIe as BPCollaboration;
                            if (collab != null)
                            {
                                var processes = collab.GetParticipant().Select(x => x.Process);
                                if (processes.Any())
                                {
                                    found = true;
                                    foreach (var process in processes)
                                    {
                                        children.Add(new Innovator.Plugins.ProcessMapExport.Model.PossibleElement(process, Innovator.Plugins.ProcessMapExport.Model.Schema.Reference.Name));
                                    }

                                    // Only the first collaboration that has participants is used,
                                    // even if later ones have more.
                                    break;
                                }
                            }
                        }
                    }

                    if (!found)
                    {
                        foreach (var obj in msgAbles)
                        {
                            var dia = obj as BPDia;
                            if (dia != null)
                            {
                                // Processes are taken from presentation elements the diagram owns
                                // directly or indirectly; the loop stops at the first diagram that
                                // yields any.
                                var processes = dia.GetModelElementOfTransitiveOwnedPresentationElement<BPProcess>();
                                if (processes.Any())
                                {
                                    foreach (var pro in processes)
                                    {
                                        children.Add(new Innovator.Plugins.ProcessMapExport.Model.PossibleElement(pro, Innovator.Plugins.ProcessMapExport.Model.Schema.Reference.Name));
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(InnovatorService.ConfigService?.ExternUrlStereoProp))
                {
                    // Reached only when the responsible list holds no MMCommentContainerAble at
                    // all and a property name is configured. Any exception while reading the
                    // property is swallowed, so a bad value only means no URL reference.
                    try
                    {
                        string url = msgAble.GetPropStringValue(null,
                            InnovatorService.ConfigService.ExternUrlStereoProp);
                        Uri uri;
                        if (!string.IsNullOrEmpty(url) &&
                            Uri.TryCreate(url.Trim(), UriKind.Absolute, out uri) &&
                            !string.IsNullOrEmpty(uri.AbsoluteUri))
                        {
                            // This entry carries no model object, only the URL.
                            children.Add(new PossibleElement(null, Schema.Reference.Name, uri.AbsoluteUri));
                        }
                    }
                    catch (Exception)
                    {
                        // Invalid PK URL, just skip it                                
                    }
                }
            }
            return children;
        }

        #endregion
    }
}
