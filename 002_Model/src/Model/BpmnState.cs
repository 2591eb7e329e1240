/*
 * Writes a state as a dataState element at sort level 58. Its name is written through GetName,
 * rather than the GetNameIfSet used for signals, before the base attributes.
 */
namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model;

internal class BpmnState : BPMNModelElement
{
    internal override string ElementTag => "dataState";
    protected override int SortLevel => 58;

    #region Constructor

    public BpmnState(ELElement ohElem)
        : base(ohElem)
    {
    }

    #endregion

    #region Internal functionality
    
    internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
    {
        GetName(elemSelf);
        
        base.AddAttributes(document, elemSelf);
    }
    #endregion
}
