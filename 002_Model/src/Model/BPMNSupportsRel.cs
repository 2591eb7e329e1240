/*
 * Writes a supports relation as a supports element whose text is the unique id of the relation's
 * target. The empty AddAttributes override and the custom ToXml write no attributes, description
 * or extension.
 */
namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model;

internal class BPMNSupportsRel : BPMNModelElement
{
    #region Constructor

    public BPMNSupportsRel(ELElement ohElem)
        : base(ohElem)
    {
    }

    #endregion

    internal override string ElementTag => "supports";
    protected override int SortLevel => 59;

    internal override void AddAttributes(XmlDocument document, XmlElement elemSelf)
    {
    }

    #region Internal functionality
    
    internal override void ToXml(XmlDocument document, XmlElement root, ExtensionHandler handler)
    {
        // An element that is not a BPSupportsRel writes nothing at all.
        if (MOh is not BPSupportsRel supportsRel)
            return;
        
        var elemSelf = document.CreateElement(Prefix, ElementTag, URI);
        root.AppendChild(elemSelf);
        
        elemSelf.AppendChild(document.CreateTextNode(Cache.Instance.GetUniqueId(supportsRel.Target)));
    }
    #endregion
}
