/*
 * Writes a resource assignment as a resourceRole element at sort level 55, holding a resourceRef
 * child with the referenced resource's unique id. GetAdditionalElements reports the responsible
 * resource, when there is one, as an extra element to export.
 */
namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model;

internal class BpmnResourceAtProcess : BPMNModelElement
{
    internal override string ElementTag => "resourceRole";
    protected override int SortLevel => 55;

    #region Constructor

    public BpmnResourceAtProcess(ELElement ohElem)
        : base(ohElem)
    {
    }

    #endregion

    #region Internal functionality

    internal override IEnumerable<ELElement> GetAdditionalElements()
    {
        var result = new List<ELElement>();
        if (MOh is BPResourceAtProcess bpResourceAtProcess)
        {
            // The list stays empty when there is no responsible resource or MOh is not a
            // BPResourceAtProcess.
            if (bpResourceAtProcess.ResponsibleResource is { } responsibleResource)
                result.Add(responsibleResource);
        }

        return result;
    }

    internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
    {
        if (MOh is BPResourceAtProcess bpResourceAtProcess)
        {
            // The resourceRef child is added inside AddAttributes, before the base attributes are
            // written.
            var resourceRef = Cache.Instance.Get(bpResourceAtProcess, K_VW2.BPResourceAtProcess_RefersResource);
            var resourceRefElement = document.CreateElement(Prefix, "resourceRef", URI);
            resourceRefElement.AppendChild(document.CreateTextNode(Cache.Instance.GetUniqueId(resourceRef)));
            elemSelf.AppendChild(resourceRefElement);
        }
        
        base.AddAttributes(document, elemSelf);
    }

    #endregion
}
