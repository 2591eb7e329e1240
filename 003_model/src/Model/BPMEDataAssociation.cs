/*
 * Turns a parsed BPMN data association into a data I/O association in the Innovator model. Child
 * source and target references are resolved through the factory. Missing or process-level
 * endpoints are replaced by the enclosing task or event. The method then picks a connection
 * strategy from the endpoint types: data to data, data to activity, activity to data, or a direct
 * link. Where the endpoints sit at different nesting levels, the helpers insert or reuse an
 * intermediate data object and copy the original data's name, states and collection flag onto it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2op;
using SOLNONEX.Innovator.Plugins.BPMNImport.Extensions;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    /// <summary>
    /// Model element for a data association; its endpoints come from child source/target reference
    /// elements, and its parent is usually the task or event that owns it.
    /// </summary>
    internal class BPMEDataAssociation : BPMNModelElement
    {

        public BPMEDataAssociation(List<XmlProperty> lProperties) : base(lProperties)
        {
            LProperties = lProperties;            
        }

        //target and source association needs to be set
        internal override SOLNONEX.Innovator.API.icw2elem.ELElement CreateFlow(BPMNImportModelElementFactory bpmeFactory, ELContainerAble ohContainer)
        {
            // One template, resolved with this element's profile and stereotype, is reused by
            // every association created below, including those made inside the helper methods.
            MMCreateTemplate ohTemplateBpDataIoAssociation = bpmeFactory.GetTemplate(typeof(BPDataIOAssociation), 0, this.Profilename, this.Stereotypename);
            ELElement ohTrg = null;
            ELContainerAble ohSrc = null;
            String sSrc = null, sTrg = null;
            ELElement ohElement = null;

            // At most one of these casts is used as a fallback endpoint later; when the parent is
            // neither a task nor an event, both stay null.
            BPMETask bpTask = this.Parent as BPMETask;
            BPMEEvent bpEvent = this.Parent as BPMEEvent;

            if (LChildren != null)
            {
                // Only source/target reference children matter; if several of the same kind exist,
                // the last one wins.
                foreach (BPMNModelElement bpme in LChildren)
                {
                    if (bpme is BPMESourceOrTargetRef)
                    {
                        BPMESourceOrTargetRef bpmeSTRef = bpme as BPMESourceOrTargetRef;
                        if (bpmeSTRef.IsSource) sSrc = bpmeSTRef.SourceOrTarget;
                        else sTrg = bpmeSTRef.SourceOrTarget;
                    }
                }
            }

            if (!String.IsNullOrEmpty(sSrc)) ohSrc = bpmeFactory.LookupRef(sSrc);
            if (!String.IsNullOrEmpty(sTrg)) ohTrg = bpmeFactory.LookupRef(sTrg);

            if (ohSrc is BPItemAwareElement && ohTrg is BPItemAwareElement)
            {
                var mSrc = bpmeFactory.Lookup(sSrc);
                var mTrg = bpmeFactory.Lookup(sTrg);
                // When neither endpoint is declared under this association's parent, an endpoint
                // whose model parent is a process is dropped: a process-level source drops the
                // target, otherwise a process-level target drops the source. The dropped side is
                // then filled from the enclosing task or event below.
                if (!Object.Equals(mSrc.Parent, this.Parent) && !Object.Equals(mTrg.Parent, this.Parent))
                {
                    if (mSrc.Parent is BPMEProcess) ohTrg = null;
                    else if (mTrg.Parent is BPMEProcess) ohSrc = null;
                }
            }

            // A reference that resolves to a task or event node is replaced by the handle of the
            // enclosing task or event, so the association attaches to that element's own object.
            if (ohTrg is BPTaskNode && bpTask != null) ohTrg = bpTask.OhTask;
            if (ohSrc is BPTaskNode && bpTask != null) ohSrc = bpTask.OhTask;

            if (ohTrg is BPEventNode && bpEvent != null) ohTrg = bpEvent.Oh;
            if (ohSrc is BPEventNode && bpEvent != null) ohSrc = bpEvent.Oh;

            // Missing endpoints are filled from the parent task before the parent event; for
            // example, with source resolved and target null under a task, the target becomes that
            // task.
            if (ohSrc == null && bpTask != null) ohSrc = bpTask.OhTask;
            if (ohTrg == null && bpTask != null) ohTrg = bpTask.OhTask;
            if (ohSrc == null && bpEvent != null) ohSrc = bpEvent.Oh;
            if (ohTrg == null && bpEvent != null) ohTrg = bpEvent.Oh;

            // Without both endpoints no association can be built, so null is returned and no
            // exception is raised.
            if (ohSrc == null || ohTrg == null) return null;

            BPItemAwareElement ohItemAwareSource = ohSrc as BPItemAwareElement;
            if(ohItemAwareSource != null)
            {
                BPItemAwareElement ohItemAwareTarget = ohTrg as BPItemAwareElement;
                if(ohItemAwareTarget != null)
                {
                    // Data-to-data connections return directly, outside the try block, so this
                    // path never calls SetName and never raises FlowCreationException.
                    ohElement = TryConnectDataNodes(bpmeFactory, ohTemplateBpDataIoAssociation, ohItemAwareSource, ohItemAwareTarget);
                    return ohElement;
                }
            }

            try
            {
                BPItemAwareElement ohIaeSrc = ohSrc as BPItemAwareElement;
                if(ohIaeSrc != null)
                {
                    BPActivityNode ohActivityNodeTrg = ohTrg as BPActivityNode;
                    if(ohActivityNodeTrg != null)
                    {
                        ohElement = TryConnectDataToActivityNode(bpmeFactory, ohTemplateBpDataIoAssociation, ohIaeSrc, ohActivityNodeTrg);
                        if (ohActivityNodeTrg is BPTaskNode)
                        {
                            // The target's model element is looked up again; when it is a declared
                            // data input, its item definition and cleaned name are copied onto the
                            // association's I/O element at the owner.
                            BPMEDataInputOutput bpInput = bpmeFactory.Lookup(sTrg) as BPMEDataInputOutput;
                            BPDataIOAssociation ohAsc = ohElement as BPDataIOAssociation;
                            if(ohAsc != null && bpInput != null && ohAsc.IOElementAtOwner != null)
                            {
                                var i = bpmeFactory.LookupRef(bpInput.LookupAttribute("itemSubjectRef"));
                                ohAsc.IOElementAtOwner.ItemSubjectRef = i as BPItemDefinition;
                                if (bpInput.Name != null)
                                {
                                    string n = bpInput.Name;
                                    // Line breaks next to spaces are collapsed to one space before
                                    // trimming; for example "Order\r\n data" becomes "Order data".
                                    // The name is only written when it differs.
                                    n = n.Replace("\r\n ", " ");
                                    n = n.Replace(" \r\n ", " ");
                                    n = n.Replace(" \n", " ");
                                    n = n.Replace("\n ", " ");
                                    n = n.Replace("\r\n", " ");
                                    n = n.Replace("\n", " ");
                                    n = n.Trim();
                                    if (!n.Equals(ohAsc.IOElementAtOwner.Name)) ohAsc.IOElementAtOwner.Name = n;
                                }
                            }
                        }
                    }
                }
                else if (ohSrc is BPActivityNode && ohTrg is BPItemAwareElement)
                {
                    ohElement = TryConnectActivityNodeToData(bpmeFactory, ohTemplateBpDataIoAssociation, ohSrc as BPActivityNode, ohTrg as BPItemAwareElement);
                    if (ohSrc is BPTaskNode)
                    {
                        // Mirrors the input case above: a declared data output on the source side
                        // supplies the item definition and the cleaned name.
                        BPMEDataInputOutput bpOutput = bpmeFactory.Lookup(sSrc) as BPMEDataInputOutput;
                        if (ohElement is BPDataIOAssociation && bpOutput != null && (ohElement as BPDataIOAssociation).IOElementAtOwner != null)
                        {
                            var i = bpmeFactory.LookupRef(bpOutput.LookupAttribute("itemSubjectRef"));
                            (ohElement as BPDataIOAssociation).IOElementAtOwner.ItemSubjectRef = i as BPItemDefinition;
                            if (bpOutput.Name != null)
                            {
                                string n = bpOutput.Name;
                                n = n.Replace("\r\n ", " ");
                                n = n.Replace(" \r\n ", " ");
                                n = n.Replace(" \n", " ");
                                n = n.Replace("\n ", " ");
                                n = n.Replace("\r\n", " ");
                                n = n.Replace("\n", " ");
                                n = n.Trim();
                                if (!n.Equals((ohElement as BPDataIOAssociation).IOElementAtOwner.Name)) (ohElement as BPDataIOAssociation).IOElementAtOwner.Name = n;
                            }
                        }
                    }
                }
                else if (!(ohSrc is BPActivityNode) || !(ohTrg is BPActivityNode))
                {
                    // Reached when at least one end is not an activity node. When both ends are
                    // activity nodes, no branch runs and ohElement stays null.
                    ohElement = BPDataIOAssociationHelper.Create(ohSrc.Context, ohTemplateBpDataIoAssociation, ohSrc, ohTrg);
                    BPEventNode ohNode = ohTrg as BPEventNode;
                    if (ohNode != null && bpEvent != null)
                    {
                        // Event inputs are matched by their reference (Item2) against the target
                        // id. Item1 supplies the name, and the business identifier joins the UUID
                        // and the reference with "|", e.g. UUID U and reference "in1" give
                        // "U|in1".
                        var data = bpEvent.ListInput.FirstOrDefault(x => string.Equals(x.Item2, sTrg));
                        if (data != null && ohNode.EventDataObject != null)
                        {
                            BPDataIOAssociation ohDataIO = ohElement as BPDataIOAssociation;
                            if(ohDataIO != null)
                            {
                                ohDataIO.TargetItemAwareElement.Name = data.Item1;
                                ohDataIO.TargetItemAwareElement.BusinessIdentifier = ((ELUUIDAble)ohDataIO.TargetItemAwareElement).UUID + "|" + data.Item2;
                            }
                            else
                            {
                                ohNode.EventDataObject.Name = data.Item1;
                                ohNode.EventDataObject.BusinessIdentifier = ((ELUUIDAble)ohNode.EventDataObject).UUID + "|" + data.Item2;
                            }
                        }
                    }
                }
                

                SetName(ohElement as ELNamedElement, bpmeFactory);

            }
            catch (Exception e)
            {
                // An element that was already created before the failure (for example when naming
                // throws) is returned rather than discarded.
                if (ohElement != null) return ohElement;
                if (!String.IsNullOrEmpty(this.Name))
                {
                    // Named associations get a localized message that includes the name and both
                    // reference ids; unnamed ones use the factory-based exception.
                    throw new FlowCreationException(string.Format(NlsBPMNImport.BPMNCannotCreateDataAssociation, this.Name, sSrc, sTrg), e);
                }
                else
                {
                    throw new FlowCreationException(bpmeFactory, typeof(BPDataIOAssociation), sSrc, sTrg, e);
                }             
            }
                
            return ohElement;
        }

        /// <summary>
        /// Links two data elements when one of them belongs to an activity node that is a sibling
        /// of the other. It returns null when they are not siblings or when every attempt throws.
        /// </summary>
        private static ELElement TryConnectDataNodes(BPMNImportModelElementFactory bpmeFactory, MMCreateTemplate ohTemplateBpDataIoAssociation, BPItemAwareElement ohSrc, BPItemAwareElement ohTrg)
        {
            BPDataIOAssociation ohElement = null;
            //builds an class/object association if the underlying nodes are siblings
            //set inputOutput owner 
            BPActivityNode ohNodeTarget = ohTrg.Owner as BPActivityNode;
            BPActivityNode ohNodeSource = ohSrc.Owner as BPActivityNode;

            try
            {
                // Target case: the source and the target's owning node share an owner. The
                // owner-and-object creation gets the list source, node, source, target; if that
                // throws, a plain association from the source to the node is created instead.
                if (ohNodeTarget != null && ohNodeTarget.Owner.Equals(ohSrc.Owner))
                {
                    try
                    {
                        ohElement = BPDataIOAssociationHelper.CreateByOwnerAndObject(ohSrc.Context, new List<ELElement> { ohSrc, ohNodeTarget, ohSrc, ohTrg});
                    }
                    catch(Exception)
                    {
                        ohElement = BPDataIOAssociationHelper.Create(ohSrc.Context, ohTemplateBpDataIoAssociation, ohSrc, ohNodeTarget);
                    }
                }
                else if (ohNodeSource != null && ohNodeSource.Owner.Equals(ohTrg.Owner))
                {
                    try
                    {
                        ohElement = BPDataIOAssociationHelper.CreateByOwnerAndObject(ohSrc.Context, new List<ELElement> { ohNodeSource, ohTrg,ohSrc,ohTrg });
                    }
                    catch(Exception)
                    {
                        ohElement = BPDataIOAssociationHelper.Create(ohSrc.Context, ohTemplateBpDataIoAssociation, ohNodeSource, ohTrg);
                    }
                }
            }
            catch (Exception)
            { }
            return ohElement;
        }

        /// <summary>
        /// Connects an activity to data, bridging a difference in nesting through a data object.
        /// Any exception leaves the result null.
        /// </summary>
        private ELElement TryConnectActivityNodeToData(BPMNImportModelElementFactory bpmeFactory, MMCreateTemplate ohTemplateBpDataIoAssociation, BPActivityNode ohSrc, BPItemAwareElement ohTrg)
        {
            BPDataIOAssociation ohElement = null;

            //builds an class/object association if the underlying nodes are siblings
            BPActivityNode ohNodeTarget = ohTrg.Owner as BPActivityNode;
            BPActivityNode ohNodeSource = ohSrc.Owner as BPActivityNode;

            try
            {
                if (ohNodeTarget != null && ohNodeTarget.Owner.Equals(ohSrc.Owner))
                {

                    // A new data object is created in the shared owner and chained activity → data
                    // object → target's node. The returned element is the second association, and
                    // the new object takes over the target's name and states.
                    MMCreateTemplate templateDO = bpmeFactory.GetTemplate(typeof(BPDataObject), 0, Profilename, Stereotypename);
                    BPDataObject ohDataObj = BPDataObjectHelper.Create(ohSrc.Context, templateDO, ohNodeTarget.Owner);
                    ohElement = BPDataIOAssociationHelper.Create(ohSrc.Context, ohTemplateBpDataIoAssociation, ohSrc, ohDataObj);
                    ohElement = BPDataIOAssociationHelper.Create(ohSrc.Context, ohTemplateBpDataIoAssociation, ohDataObj, ohNodeTarget);
                    adjustDataObject(ohTrg, ohDataObj);
                }
                else if (ohNodeSource != null && ohNodeSource.Owner.Equals(ohTrg.Owner))
                {
                    // The source's owning node is linked to the target. If the created association
                    // reports exactly one source item-aware element, the activity is linked to
                    // that element, which receives the target's properties; otherwise the first
                    // association is returned.
                    ohElement = BPDataIOAssociationHelper.Create(ohSrc.Context, ohTemplateBpDataIoAssociation, ohNodeSource, ohTrg);
                    var list = ohElement.GetSourceItemAwareElement<BPItemAwareElement>();
                    if (list.Count == 1)
                    {
                        ohElement = BPDataIOAssociationHelper.Create(ohSrc.Context, ohTemplateBpDataIoAssociation, ohSrc, list[0]);
                        adjustDataObject(ohTrg, list[0]);
                    }
                }
                else
                {
                    // Neither side is nested in a sibling activity, so the activity and data are
                    // linked directly.
                    ohElement = BPDataIOAssociationHelper.Create(ohSrc.Context, ohTemplateBpDataIoAssociation, ohSrc, ohTrg);
                }
            }
            catch (Exception)
            { }
            return ohElement;
        }

        /// <summary>
        /// Connects data to an activity, again bridging nesting differences, and returns null on
        /// any exception.
        /// </summary>
        private ELElement TryConnectDataToActivityNode(BPMNImportModelElementFactory bpmeFactory, MMCreateTemplate ohTemplateBpDataIoAssociation, BPItemAwareElement ohSrc, BPActivityNode ohTrg)
        {
            BPDataIOAssociation ohElement = null;

            //builds an class/object association if the underlying nodes are siblings
            BPActivityNode ohNodeTarget = ohTrg.Owner as BPActivityNode;
            BPActivityNode ohNodeSource = ohSrc.Owner as BPActivityNode;

            try
            {
                if (ohNodeTarget != null && ohNodeTarget.Owner.Equals(ohSrc.Owner))
                {
                    // The data is first linked to the target's owning node. The item-aware element
                    // at that node's end receives the source's properties and is then linked to
                    // the target activity, and the second association is returned.
                    ohElement = BPDataIOAssociationHelper.Create(ohSrc.Context, ohTemplateBpDataIoAssociation, ohSrc, ohNodeTarget);
                    adjustDataObject(ohSrc, ohElement.TargetItemAwareElement);
                    ohElement = BPDataIOAssociationHelper.Create(ohSrc.Context, ohTemplateBpDataIoAssociation, ohElement.TargetItemAwareElement, ohTrg);

                }
                else if (ohNodeSource != null && ohNodeSource.Owner.Equals(ohTrg.Owner))
                {
                    // A new data object is created next to the source's owning node. It takes the
                    // source's properties before being chained node → data object → target.
                    MMCreateTemplate templateDO = bpmeFactory.GetTemplate(typeof(BPDataObject), 0, Profilename, Stereotypename);
                    BPDataObject ohDataObj = BPDataObjectHelper.Create(ohSrc.Context, templateDO, ohNodeSource.Owner);
                    adjustDataObject(ohSrc, ohDataObj);
                    ohElement = BPDataIOAssociationHelper.Create(ohSrc.Context, ohTemplateBpDataIoAssociation, ohNodeSource, ohDataObj);
                    ohElement = BPDataIOAssociationHelper.Create(ohSrc.Context, ohTemplateBpDataIoAssociation, ohDataObj, ohTrg);
                }
                else
                {
                    BPFlowElementContainer topSrc = ohSrc.TopItemAwareElementContainer;
                    BPFlowElementContainer topTrg = ohTrg.TopFlowElementContainer;
                    // Data and activity in different top-level containers are not linked; only a
                    // warning is logged and null is returned.
                    if (!topSrc.Equals(topTrg))
                    {
                        bpmeFactory.LogWarning(ohSrc, string.Format(NlsBPMNImport.BPMNDataAssociationBetweenProcess, ohSrc.DisplayNSName, ohTrg.DisplayNSName));
                    }
                    else
                    {
                        // If creating in the given direction throws, the reverse direction, target
                        // to source, is tried.
                        try
                        {
                            ohElement = BPDataIOAssociationHelper.Create(ohSrc.Context, ohTemplateBpDataIoAssociation, ohSrc, ohTrg);
                        }
                        catch(Exception)
                        {
                            ohElement = BPDataIOAssociationHelper.Create(ohSrc.Context, ohTemplateBpDataIoAssociation, ohTrg, ohSrc);
                        }
                    } 
                }                
            }
            catch (Exception)
            { }
            return ohElement;
        }

        /// <summary>
        /// Copies identity details from the original data element onto its replacement: a non-empty
        /// name, the state-reuse flag, and the item-state values when states are not reused.
        /// </summary>
        private void adjustDataObject(BPItemAwareElement ohOrig, BPItemAwareElement ohDataObjNew)
        {
            if (!String.IsNullOrEmpty(ohOrig.Name))
            {
                ohDataObjNew.Name = ohOrig.Name;                
            }
            ohDataObjNew.IsStateReused = ohOrig.IsStateReused;
            if (!ohOrig.IsStateReused)
            {
                string sValue = ohOrig.GetSInfoByVAttr(K_VATTR.BPD_ITEM_STATES);
                if (!String.IsNullOrEmpty(sValue))
                {
                    // The item states are written as a read-only string virtual attribute and
                    // applied in one modify call; an empty value leaves the new object's states
                    // untouched.
                    ARG_VAttrStringValue ohVAttrS = new ARG_VAttrStringValue(K_VATTR.BPD_ITEM_STATES, sValue, false, null, true, K_LOCKSTATUS.READONLY);

                    List<ARG_VAttrStringValue> lAttrs = new List<ARG_VAttrStringValue> { ohVAttrS };
                    ohDataObjNew.F2ModifyByM2Attr(lAttrs);


                }
            }


            BPDataObject ohDataObj = ohOrig as BPDataObject;
            BPDataObject ohDataObjTarget = ohDataObjNew as BPDataObject;
            // The collection flag is only ever set, never cleared, and only when both elements are
            // data objects.
            if(ohDataObj != null && ohDataObjTarget != null && ohDataObj.IsCollection) ohDataObjTarget.IsCollection = true;
        }
    }
}
