using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Extensions;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.Model;

/// <summary>
/// One BPMModelElement represents a certain element in the tree-like structure of a process/collaboration-model.
/// A process/collaboration-model is composed by a tree-like structure of this model elements.
/// Each element has it's own unique id, a name and a description.
/// Example: A BPMLane has a certain id and name. A BPMParticipant has the same.     
/// This class is supposed to serve as parent class for those model elements, NOT to be created on its own. 
/// </summary>
abstract class ProcessMapModelElement : IComparable
{
    public string Id;
    public Dictionary<string,string> Names;
    public Dictionary<string,string> Descriptions;

    protected List<ProcessMapModelElement> LChildren;

    internal abstract string ElementTag { get; }

    public ELElement MOh { get; private set; }
    public ProcessMapModelElement Parent { get; private set; }
    /// <summary>
    /// Always this instance, set once in the constructor.
    /// </summary>
    public ProcessMapModelElement Self { get; }

   
    protected ProcessMapModelElement(ELElement ohElem, ProcessMapModelElement parent)
    {
        Names = new Dictionary<string, string>();
        Descriptions = new Dictionary<string, string>();
        LChildren = new List<ProcessMapModelElement>();

        MOh = ohElem;
        Parent = parent;
        Self = this;
    }
       

    /// <summary>
    /// Generates a corresponding xml-string of the actual tree-structure.
    /// </summary>
    /// <param name="document">The xml-document in which the new information shall be stored.</param>
    /// <param name="parent">The parent to the corresponding element in xml-tree.</param>
    /// <param name="lExtensions">The extensions.</param>
    /// <returns>An xmlelement.</returns>
    internal virtual XmlElement ToXml(XmlDocument document, XmlElement parent, List<IProcessMapExtension> lExtensions)
    {
        // Created outside the try, so the element is returned even if filling it fails. The error
        // is only logged, and the rest of this element's content is skipped.
        var elemSelf = document.CreateElement(ElementTag);
        try
        {
            // Appended before its content, so a partly filled element stays in the tree when an
            // error occurs.
            parent.AppendChild(elemSelf);
            AddNamesAndDescriptions(document, elemSelf);
            AddAttributes(document, elemSelf, lExtensions);
            foreach (var sonElement in LChildren)
            {
                sonElement.ToXml(document, elemSelf, lExtensions);
            }
        }
        catch (Exception e)
        {
            ProcessMapLogger.Instance.LogError(e.Message);
        }

        return elemSelf;
    }

 
    /// <summary>
    /// The uuid attribute is written only when GetId returns a non-empty value.
    /// </summary>
    internal virtual void AddAttributes(XmlDocument document, XmlElement elemSelf, List<IProcessMapExtension> lExtensions)
    {if (!string.IsNullOrEmpty(GetId()))
        {
            elemSelf.SetAttribute("uuid", GetId());
        } 
    }

    protected virtual void AddExtension(XmlDocument document, XmlElement elemSelf, List<IProcessMapExtension> lExtensions)
    {
        ProcessMapModelElementFactory.AddExtension(document, elemSelf, lExtensions, MOh);
    }   

    protected virtual void AddNamesAndDescriptions(XmlDocument document, XmlElement elemSelf)
    {
        // Titles are written before descriptions, one element per culture key in dictionary order.
        // Empty dictionaries write nothing.
        var cultures = Names.Keys;
        
        if (cultures.Any())
        {
            foreach (var culture in cultures)
            {
                var title = document.CreateElement(Schema.Title.Name);
                title.SetAttribute("lang", culture);
                title.AppendChild(document.CreateTextNode(Names[culture]));
                elemSelf.AppendChild(title);
            }
        }

        cultures = Descriptions.Keys;
        if (cultures.Any())
        {            
            foreach (var culture in cultures)
            {
                var description = document.CreateElement(Schema.Description.Name);
                description.SetAttribute("lang", culture);
                description.AppendChild(document.CreateTextNode(Descriptions[culture]));
                elemSelf.AppendChild(description);
            }
        }
    }


    /// <summary>
    /// Returns the child elements which have not been added to the model yet.
    /// Each entry consists of the corresponding innovator object, its element tag and its data which
    /// can also be null.
    /// </summary>
    /// <returns>A list of child elements.</returns>
    internal virtual List<PossibleElement> GetChildren()
    {
        // The base class offers no children and returns null, not an empty list.
        return null;
    }

    /// <summary>
    /// Returns the id of this element or the id of the icw2elem which it contains.
    /// </summary>
    /// <returns>The id.</returns>
    internal virtual string GetId()
    {
        return Id;
    }

    internal void AppendChild(ProcessMapModelElement sonElement)
    {
        if (sonElement != null)
        {
            LChildren.Add(sonElement);
        }
    }

    internal void RemoveChild(ProcessMapModelElement sonElement)
    {
        if (sonElement != null)
        {
            // Every occurrence is removed. Parent is cleared even if the element was not a child
            // of this one.
            LChildren.RemoveAll(x => x.Equals(sonElement));
            sonElement.Parent = null;
        }
    }

    internal virtual bool IsTopLevel()
    {
        return Parent == null;
    }

    /// <summary>
    /// Lower SortLevel sorts first, and equal levels fall back to the container sort order. A null
    /// or non-element argument throws. Example: levels 10 and 1000 put the 10 first.
    /// </summary>
    public int CompareTo(object obj)
    {
        var other = obj as ProcessMapModelElement;
        if (other == null)
        {
            throw new InvalidCastException();
        }

        if (other.SortLevel < SortLevel)
        {
            return 1;
        }

        if (other.SortLevel > SortLevel)
        {
            return -1;
        }

        var sortOrder = GetInoSortOrder();
        var otherSortOrder = other.GetInoSortOrder();

        return sortOrder.CompareTo(otherSortOrder);
    }

    internal int GetInoSortOrder()
    {
        // Elements that are not ELContAsgnAble sort as 0. GetInt sends a single request when the
        // value is not cached.
        return MOh is ELContAsgnAble element ? Cache.Instance.GetInt(element, K_CW2.CONT_PROP_SORTORDER) : 0;
    }
        
    /// <summary>
    /// Default level. Subclasses that override it with a lower value sort ahead.
    /// </summary>
    public virtual int SortLevel => 1000;
}
