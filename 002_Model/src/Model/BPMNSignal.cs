/*
 * Writes a signal model element as a BPMN signal element at sort level 3. Its name is written
 * through GetNameIfSet before the base attributes.
 */
namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model;

internal class BPMNSignal : BPMNModelElement
{
    #region Constructor

    public BPMNSignal(ELElement ohElem)
        : base(ohElem)
    {
    }

    #endregion

    #region Internal functionality

    internal override string ElementTag => "signal";

    protected override int SortLevel => 3;

    internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
    {
        GetNameIfSet(elemSelf);
        
        base.AddAttributes(document, elemSelf);
    }

    #endregion
}
