/*
 * Turns a subprocess model element into a BPMN XML element whose tag depends on whether it is ad
 * hoc, a transaction or plain. The constructor records the subprocess type once, and ElementTag,
 * AddAttributes and AddElement all read that stored value. ToXml writes, in order, the attributes,
 * description, extension data, the ad-hoc completion condition, the IO specification, data
 * associations, loop characteristics and the remaining children, then moves the completion
 * condition to the end. GetChildren and GetAdditionalElements gather the model elements nested
 * under or linked to the subprocess.
 */
using SOLNONEX.Innovator.Plugins.BPMNExport.Extensions;
using SOLNONEX.Innovator.Plugins.BPMNExport.Utilities;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model;

using Util.Server;

internal class BPMNSubProcess : BPMNActivity
{
    #region Member variables

    /// <summary>
    /// Left at its default value when the wrapped element is not a BPSubProcess.
    /// </summary>
    private readonly K_BP_SUBPROCESS_TYPE _subProcessType;

    #endregion Member variables

    #region Constructor

    public BPMNSubProcess(ELElement ohElem)
        : base(ohElem)
    {
        if (ohElem is BPSubProcess subProcess)
        {
            _subProcessType = subProcess.SubProcessType;
        }
    }

    #endregion Constructor

    #region ElementTag

    internal override string ElementTag
    {
        get
        {
            // Any type value other than AdHoc or Transaction yields the plain subProcess tag.
            return _subProcessType switch
            {
                K_BP_SUBPROCESS_TYPE.AdHoc => "adHocSubProcess",
                K_BP_SUBPROCESS_TYPE.Transaction => "transaction",
                _ => "subProcess"
            };
        }
    }

    #endregion ElementTag

    #region SortLevel

    protected override int SortLevel => 4;

    #endregion SortLevel

    #region ToXml

    internal override void ToXml(XmlDocument document, XmlElement root, ExtensionHandler handler)
    {
        var elemSelf = document.CreateElement(Prefix, ElementTag, URI);
        root.AppendChild(elemSelf);

        AddAttributes(document, elemSelf);
        AddDescription(elemSelf);
        AddExtension(document, elemSelf, handler);
        AddElement(document, elemSelf);
        IOSpecification.ToXml(document, elemSelf, handler);
        // the subprocess's own data associations and loop characteristics come before its flow elements and artifacts
        var dataAssociations = LChildren.OfType<BPMNDataAssociation>().ToList();
        foreach (var rx in dataAssociations)
        {
            rx.ToXml(document, elemSelf, handler);
        }
        AddLoopCharacteristics(document, elemSelf, handler);
        if (LChildren != null)
        {
            // Except leaves out the data associations already written above, so each is serialized
            // once; because Except yields a set, repeated entries among the remaining children are
            // also written only once.
            foreach (var rx in LChildren.Except(dataAssociations))
            {
                rx.ToXml(document, elemSelf, handler);
            }
        }
        // the ad-hoc completion condition that AddElement wrote closes the element
        if (elemSelf["completionCondition", URI] is { } completionCondition)
        {
            // AppendChild on a node that is already a child moves it rather than copying it, so
            // the single completionCondition element ends up as the last child.
            elemSelf.AppendChild(completionCondition);
        }
    }

    #endregion ToXml

    #region AddAttributes

    internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
    {
        // Without a BPSubProcess no attributes are written at all, not even the base ones, because
        // this return comes before base.AddAttributes.
        if (MOh is not BPSubProcess subProcess)
        {
            return;
        }
        
        // bool.ToString gives True or False, and lowering the case gives the XML boolean forms
        // true and false.
        elemSelf.SetAttribute("triggeredByEvent", subProcess.IsTriggeredByEvent.ToString().ToLower());
    
        
        base.AddAttributes(document, elemSelf);
            
        switch (_subProcessType)
        {
            case K_BP_SUBPROCESS_TYPE.AdHoc:
            {
                // Only a false value is written; true leaves the attribute off.
                if (!subProcess.AdHocCancelRemainingInstances)
                {
                        elemSelf.SetAttribute("cancelRemainingInstances", subProcess.AdHocCancelRemainingInstances.ToString().ToLower());
                }
                    
                // Any ordering other than Parallel or Sequential adds no ordering attribute.
                switch (subProcess.AdHocOrdering)
                {
                    case K_BP_SUBPROCESS_ADHOC_ORDERING.Parallel:
                        elemSelf.SetAttribute("ordering", "Parallel");
                        break;
                    case K_BP_SUBPROCESS_ADHOC_ORDERING.Sequential:
                        elemSelf.SetAttribute("ordering", "Sequential");
                        break;
                }
                    
                break;
            }
            case K_BP_SUBPROCESS_TYPE.Transaction:
            {
                // Each method value carries a ## prefix, for example Store becomes ##Store; any
                // other transaction method writes no method attribute.
                switch (subProcess.TransactionMethod)
                {
                    case K_BP_SUBPROCESS_TRANSACTION_METHOD.Compensate:
                        elemSelf.SetAttribute("method", "##Compensate");
                        break;
                    case K_BP_SUBPROCESS_TRANSACTION_METHOD.Image:
                        elemSelf.SetAttribute("method", "##Image");
                        break;
                    case K_BP_SUBPROCESS_TRANSACTION_METHOD.Store:
                        elemSelf.SetAttribute("method", "##Store");
                        break;
                }

                break;
            }
        }
    }

    #endregion AddAttributes

    #region AddElement

    internal override void AddElement(XmlDocument document, XmlElement elemSelf)
    {
        // Base content is written first, so the completion condition follows it; ToXml later moves
        // it to the very end.
        base.AddElement(document, elemSelf);
        
        if (MOh is not BPSubProcess subProcess)
        {
            return;
        }

        if (_subProcessType == K_BP_SUBPROCESS_TYPE.AdHoc)
        {
            var completionCondition = subProcess.AdHocCompletionCondition;
            // A null or empty condition writes no element, so ToXml then finds nothing to move.
            if (!string.IsNullOrEmpty(completionCondition))
            {
                var completionConditionElement =
                    document.CreateElement(Prefix, "completionCondition", URI);
                elemSelf.AppendChild(completionConditionElement);
                completionConditionElement.AppendChild(document.CreateTextNode(completionCondition));
            }
        }
    }

    #endregion AddElement

    #region GetChildren

    internal override IEnumerable<ELElement> GetChildren()
    {
        var bpDLObjSubProcess = MOh as BPSubProcess;

        var children = new List<ELElement>();
        children.AddRange(base.GetChildren());

        // When the wrapped element is not a BPSubProcess, only the base children are returned.
        if (bpDLObjSubProcess == null)
        {
            return children;
        }
        
        var ownedArtifacts =
            bpDLObjSubProcess.GetOwnedArtifact<BPAssociationArtifact>();
        children.AddRange(ListUtil.Filter<ELElement>(ownedArtifacts));
        foreach (var rx in bpDLObjSubProcess.GetSequenceFlowElement<BPFlowElement>())
        {

            if (rx is BPDataObject bpDataObject)
            {
                // Data objects are kept only when their type is Input or InputOutput; data objects
                // of any other type are skipped.
                if (bpDataObject.DataObjectType == K_BP_DATA_OBJECT_TYPE.Input || bpDataObject.DataObjectType == K_BP_DATA_OBJECT_TYPE.InputOutput)
                {
                    children.Add(bpDataObject);
                }
            }
            else if (rx is not BPSequenceFlow)
            {
                // Sequence flows are left out of the children, while every other flow element is
                // added.
                children.Add(rx);
            }

            //Hanging Associations
            if (rx is BPEventNode eventNode)
            {
                // Associations owned by event nodes are added as well, and the Contains check
                // keeps one that is already gathered, for example among the owned artifacts, from
                // being added twice.
                foreach (BPAssociationArtifact association in eventNode.GetOwnedElement<BPAssociationArtifact>())
                {
                    if (!children.Contains(association))
                    {
                        children.Add(association);
                    }
                }
            }
        }
        
        var ownedDataAssociations = bpDLObjSubProcess.GetOwnedDataAssociation();
        children.AddRange(ownedDataAssociations);
        
        // These artifacts are appended without the Contains check used for event-node
        // associations.
        var dataArtifacts = bpDLObjSubProcess.GetOwnedArtifact<BPArtifact>();
        children.AddRange(ListUtil.Filter<ELElement>(dataArtifacts));

        return children;
    }

    #endregion GetChildren


    internal override IEnumerable<ELElement> GetAdditionalElements()
    {
        var bpDLObjSubProcess = MOh as BPSubProcess;

        var children = new List<ELElement>();
        children.AddRange(base.GetAdditionalElements());

        if (bpDLObjSubProcess == null)
        {
            return children;
        }
        
        // Compensation event nodes are read from the shared cache rather than taken from the
        // element itself.
        var compensationEventNodes = 
            Cache.Instance.GetList(bpDLObjSubProcess, K_VW2.BPSubProcess_CompensationEventNodes);
        children.AddRange(compensationEventNodes);

        // Distinct removes repeats and keeps the first occurrence, so an event node that the base
        // also returned appears once, in its base position.
        children = children.Distinct().ToList();
        
        return children;
    }
}
