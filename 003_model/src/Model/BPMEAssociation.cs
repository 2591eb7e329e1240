/*
 * Turns a parsed BPMN association into a model link between the two elements it references.
 * CreateFlow resolves sourceRef and targetRef through the factory and reads the direction. It then
 * tries the endpoint types in a fixed order: a comment assignment when one end is a comment and
 * the other can carry it, then a BPDataIOAssociation between a flow element and an item-aware
 * element, then an association artifact when either end is an artifact or an event node points at
 * a sequence flow node. The resolved ends and any created artifact stay in fields, so
 * SetElemProperties can later add an artifact for process, collaboration or subprocess sources.
 */
using System;
using System.Collections.Generic;

using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;


namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    internal class BPMEAssociation : BPMNModelElement
    {
        /// <summary>
        /// Resolved source end. Only CreateFlow sets it, so it stays null until CreateFlow runs,
        /// and SetElemProperties checks it.
        /// </summary>
        private ELContainerAble _ohSrc;

        private ELElement _ohTarget;

        /// <summary>
        /// Holds the artifact that CreateFlow made, if any. SetElemProperties creates an artifact
        /// only while this is null.
        /// </summary>
        private ELElement _ohArtifact;


        /// <summary>
        /// Stays KE_NONE unless associationDirection is "One" or "Both". Any other value, and a
        /// missing attribute, keep it.
        /// </summary>
        private K_BP_ASSOCIATION_DIRECTION _direction = K_BP_ASSOCIATION_DIRECTION.KE_NONE;

        public BPMEAssociation(List<XmlProperty> lProperties)
            : base(lProperties)
        {
            LProperties = lProperties;
        }

        internal override ELElement CreateFlow(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            ELElement ohFlow = null;
            // Either lookup may yield null. The type checks below then fall through to the final
            // warning branch, which tolerates null on both ends.
            _ohSrc = bpmeFactory.LookupRef(LookupAttribute("sourceRef"));
            _ohTarget = bpmeFactory.LookupRef(LookupAttribute("targetRef"));
            string txt = LookupAttribute("associationDirection");
            if (txt != null)
            {
                switch (txt)
                {
                    case "One":
                        _direction = K_BP_ASSOCIATION_DIRECTION.KE_SRC2TARGET;
                        break;
                    case "Both":
                        _direction = K_BP_ASSOCIATION_DIRECTION.KE_BOTH;
                        break;
                }
            }


            //Comment <-> CommentAble
            if (_ohSrc is MEComment comment)
            {
                var commentAble = _ohTarget as MECommentAble;
                if (commentAble != null)
                {
                    var lCAs = comment.GetOwnedCommentAssign();
                    // An existing assignment to the same target is reused, so importing the same
                    // association twice adds no second link.
                    foreach (var ca in lCAs)
                    {
                        if (commentAble.Equals(ca.CommentAble))
                        {
                            ohFlow = ca;
                            break;
                        }
                    }
                    if (ohFlow != null)
                    {
                        return ohFlow;
                    }

                    var lCommentAble = new List<ELElement>{ commentAble };
                    // AssignComment returns the created assignments. Only the first is returned,
                    // and an empty list leaves the result null.
                    lCAs = comment.AssignComment(lCommentAble);
                    if (lCAs.Count > 0)
                        ohFlow = lCAs[0];

                    return ohFlow;

                }
            }
            else if (_ohTarget is MEComment comment1)
            {
                var commentAble = _ohSrc as MECommentAble;
                if (commentAble != null)
                {
                    var lCAs = comment1.GetOwnedCommentAssign();
                    foreach (var ca in lCAs)
                    {
                        if (commentAble.Equals(ca.CommentAble))
                        {
                            ohFlow = ca;
                            break;
                        }
                    }
                    if (ohFlow != null)
                    {
                        return ohFlow;
                    }

                    var lCommentAble = new List<ELElement> { commentAble };
                    lCAs = comment1.AssignComment(lCommentAble);

                    if (lCAs.Count > 0)
                        ohFlow = lCAs[0];
                    return ohFlow;

                }
            }


            //FlowElement -> ItemAwareElement
            if (_ohSrc is BPFlowElement bpmeSrcFlowElement
                && _ohTarget is BPItemAwareElement bpmeTargetItemAware)
            {
                var tempDIA = bpmeFactory.GetTemplate(typeof(BPDataIOAssociation), 0, Profilename, Stereotypename);
                try
                {
                    ohFlow = BPDataIOAssociationHelper.Create(bpmeSrcFlowElement.Context, tempDIA
                        , bpmeSrcFlowElement, bpmeTargetItemAware);
                }
                catch (Exception)
                {
                    // Creation failure is not rethrown. The warning depends on whether both ends
                    // share the same top container, which tells a cross-process association apart
                    // from other failures. Null is returned.
                    var srcFlowElementTop = bpmeSrcFlowElement.TopFlowElementContainer;
                    var trgItemAwareTop = bpmeTargetItemAware.TopItemAwareElementContainer;

                    if (!Equals(srcFlowElementTop, trgItemAwareTop))
                    {
                        bpmeFactory.LogWarning(bpmeSrcFlowElement, string.Format(NlsBPMNImport.BPMNDataAssociationBetweenProcess
                            , bpmeSrcFlowElement.DisplayNSName, bpmeTargetItemAware.DisplayNSName));
                    }
                    else
                    {
                        bpmeFactory.LogWarning(bpmeSrcFlowElement, string.Format(NlsBPMNImport.BPMNCreateDataAssociationFailed
                            , bpmeSrcFlowElement.MetaName, bpmeSrcFlowElement.DisplayName, bpmeTargetItemAware.MetaName, bpmeTargetItemAware.DisplayName));
                    }
                }
                return ohFlow;
            }

            //ItemAwareElement -> FlowElement
            if (_ohSrc is BPItemAwareElement bpmeSrcItemAware
                && _ohTarget is BPFlowElement bpmeTargetFlowElement2)
            {
                var tempDOA = bpmeFactory.GetTemplate(typeof(BPDataIOAssociation), 0, Profilename, Stereotypename);
                try
                {
                    ohFlow = BPDataIOAssociationHelper.Create(bpmeSrcItemAware.Context, tempDOA
                        , bpmeSrcItemAware, bpmeTargetFlowElement2);
                }
                catch (Exception)
                {
                    var srcItemAwareTop = bpmeSrcItemAware.TopItemAwareElementContainer;
                    var trgFlowElementTop = bpmeTargetFlowElement2.TopFlowElementContainer;

                    if (!Equals(srcItemAwareTop, trgFlowElementTop))
                    {
                        bpmeFactory.LogWarning(bpmeSrcItemAware, string.Format(NlsBPMNImport.BPMNDataAssociationBetweenProcess
                            , bpmeSrcItemAware.FindDlgName, bpmeTargetFlowElement2.DisplayNSName));
                    }
                    else
                    {
                        bpmeFactory.LogWarning(bpmeSrcItemAware, string.Format(NlsBPMNImport.BPMNCreateDataAssociationFailed
                            , bpmeSrcItemAware.MetaName, bpmeSrcItemAware.DisplayName, bpmeTargetFlowElement2.MetaName, bpmeTargetFlowElement2.DisplayName));
                    }
                }
                return ohFlow;
            }

            // Operator precedence groups this as (artifact source and any non-null target) or (any
            // non-null source and artifact target), so both ends are non-null inside.
            if (_ohSrc is BPArtifact && _ohTarget != null
                || _ohSrc != null && _ohTarget is BPArtifact)
            {
                var ataTemp = bpmeFactory.GetTemplate(typeof(BPAssociationArtifact), 0, Profilename, Stereotypename);
                try
                {
                    var ata = BPAssociationArtifactHelper.Create(_ohSrc.Context, ataTemp, _ohSrc, _ohTarget);
                    // The imported direction is applied after creation and overwrites whatever the
                    // helper set.
                    ata.AssociationDirection = _direction;
                    // Recording the artifact stops SetElemProperties from creating another one.
                    ohFlow = _ohArtifact = ata;
                }
                catch (Exception)
                {
                    bpmeFactory.LogWarning(_ohSrc as ADClientAble
                    , string.Format(NlsBPMNImport.BPMNCreateAssociationArtifactFailed, _ohSrc?.MetaName, _ohSrc?.DisplayName, _ohTarget?.MetaName, _ohTarget?.DisplayName));
                }
            }
            else if (_ohSrc is BPEventNode eventNode && _ohTarget is BPSequenceFlowNode)
            {
                var ataTemp = bpmeFactory.GetTemplate(typeof(BPAssociationArtifact), 0, Profilename, Stereotypename);
                try
                {
                    var ata = BPAssociationArtifactHelper.Create(eventNode.Context, ataTemp, eventNode, _ohTarget);
                    ata.AssociationDirection = _direction;
                    ohFlow = _ohArtifact = ata;
                }
                catch (Exception)
                {
                    bpmeFactory.LogWarning(eventNode
                        , string.Format(NlsBPMNImport.BPMNCreateAssociationArtifactFailed, eventNode.MetaName, eventNode.DisplayName, _ohTarget.MetaName, _ohTarget.DisplayName));
                }
            }
            else
            {
                // Reached for every pair that matched nothing above. The warning attaches to the
                // source, or to the target when the source is not an ADClientAble, and ohFlow
                // stays null.
                bpmeFactory.LogWarning(_ohSrc as ADClientAble ?? _ohTarget as ADClientAble
                    , string.Format(NlsBPMNImport.BPMNCreateAssociationArtifactFailed, _ohSrc?.MetaName, _ohSrc?.DisplayName, _ohTarget?.MetaName, _ohTarget?.DisplayName));
            }

            return ohFlow;
        }

        internal override void SetElemProperties(BPMNImportModelElementFactory bpmeFactory)
        {
            base.SetElemProperties(bpmeFactory);

            // Only CreateFlow sets both ends, so without it this returns at once. Comment links
            // need nothing further.
            if (_ohSrc == null || _ohTarget == null) return;
            if (_ohSrc is MEComment || _ohTarget is MEComment) return;

            // When CreateFlow made no artifact and the source is a process, collaboration or
            // subprocess, an artifact is created here with the imported direction. Creation errors
            // are not caught here, so they propagate to the caller.
            if (_ohArtifact == null && (_ohSrc is BPProcess || _ohSrc is BPCollaboration || _ohSrc is BPSubProcess))
            {
                var artifactTemp = bpmeFactory.GetTemplate(typeof(BPAssociationArtifact), 0, Profilename, Stereotypename);
                var ataArtifact = BPAssociationArtifactHelper.Create(_ohSrc.Context, artifactTemp, _ohSrc, _ohTarget);
                var direction = ataArtifact.AssociationDirection;
                ataArtifact.AssociationDirection = _direction;
            }
        }
    }
}
