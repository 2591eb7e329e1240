// Stand-in for the host's element API (namespace icw2elem) as the BPMN import uses it: select dialogs and their trees.
using System.Collections.Generic;
using SOLNONEX.Innovator.API.client;

namespace SOLNONEX.Innovator.API.icw2elem
{
    /// <summary>A node of a name-able select dialog: the element, its name, comment and symbol.</summary>
    public partial class ARG_NameAbleSelectDlgNode
    {
        public ELElement Oh { get; set; }
        public string Name { get; set; }
        public string StrComment { get; set; }
        public object Bitmap { get; set; }
    }

    /// <summary>A name-able select (and create) dialog: the tree of elements to pick from.</summary>
    public partial class ARG_NameAbleSelectDlg
    {
        public IClientTreeNode<ARG_NameAbleSelectDlgNode> Tree { get; set; }
    }
}

namespace SOLNONEX.Innovator.API.client
{
    public partial interface IClientTreeNode<T>
    {
        T Value { get; }
        List<IClientTreeNode<T>> Sons { get; }
    }

    public partial class ClientTreeNode<T> : IClientTreeNode<T>
    {
        public ClientTreeNode(T value)
        {
            Value = value;
        }

        public T Value { get; }
        public List<IClientTreeNode<T>> Sons { get; } = new List<IClientTreeNode<T>>();
    }
}

namespace SOLNONEX.Innovator.API.icw2meta
{
}
