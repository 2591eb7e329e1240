// Stand-in for the host's element selection control (a tree of namespaces to pick an element from) and its arguments.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using SOLNONEX.Innovator.API.client;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Dialog.Public.NamespaceSelection.InnovatorModel;

namespace SOLNONEX.Innovator.Dialog.Public.NamespaceSelection
{
    public partial class SelectElementControlForcedElements
    {
        public SelectElementControlForcedElements(List<ELElement> elements)
        {
            Elements = elements;
        }

        public List<ELElement> Elements { get; }
    }

    public partial class SelectedElementItem
    {
        public ELElement Element { get; set; }
    }

    /// <summary>The host shows the tree of the dialog; the elements forced in are selected at first.</summary>
    public partial class SelectElementControl : UserControl
    {
        public event EventHandler SelectionChanged;

        public List<SelectedElementItem> SelectedElements { get; } = new List<SelectedElementItem>();

        public void Init(ARG_NameAbleSelectDlg dlg, SelectElementControlForcedElements forced, PurposeNamespacePurpose purpose)
        {
            Select(forced?.Elements ?? new List<ELElement>());
        }

        public void Select(IEnumerable<ELElement> elements)
        {
            SelectedElements.Clear();
            SelectedElements.AddRange(elements.Select(x => new SelectedElementItem { Element = x }));
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace SOLNONEX.Innovator.Dialog.Public.NamespaceSelection.InnovatorModel
{
    public enum NamespacePurpose
    {
        Namespace
    }

    public partial class PurposeNamespacePurpose
    {
        public PurposeNamespacePurpose(NamespacePurpose purpose)
        {
        }
    }

    /// <summary>A node of the selection tree.</summary>
    public partial class SelElemNode
    {
        public SelElemNode(SelElemNode parent, IClientTreeNode<ARG_NameAbleSelectDlgNode> node, SelectElementControl control)
        {
        }
    }
}
