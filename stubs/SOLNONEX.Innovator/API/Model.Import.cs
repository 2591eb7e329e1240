// Stand-in for the host's element members that the BPMN import reads and writes: typed attributes (kept per element),
// ownership and navigation over the in-memory model, flows with their source and target, lanes, participants.
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2bc;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.srv;

namespace SOLNONEX.Innovator.API.icw2elem
{
    public partial interface ELElement
    {
        /// <summary>The name of the element's metaclass.</summary>
        string MetaName => (this as ElementBase)?.ElementType.Name;

        string DisplayNSName => DisplayName;

        /// <summary>The names of the owners from the top down to this element, separated by "/".</summary>
        string QualifiedNamespaceName => Owner == null ? DisplayName : Owner.QualifiedNamespaceName + "/" + DisplayName;

        List<T> GetOwnedElement<T>(K_CONTASGN kind = default) => this.GetView(K_VW2.OWNEDELEMENT).OfType<T>().ToList();

        List<T> GetOwnedElementTransitiveDown<T>()
        {
            var result = new List<T>();
            foreach (var child in this.GetView(K_VW2.OWNEDELEMENT).ToList())
            {
                if (child is T t)
                {
                    result.Add(t);
                }
                result.AddRange(child.GetOwnedElementTransitiveDown<T>());
            }
            return result;
        }

        /// <summary>The owners of the type, the nearest first.</summary>
        List<T> GetOwnerTransitive<T>()
        {
            var result = new List<T>();
            for (var owner = Owner; owner != null; owner = owner.Owner)
            {
                if (owner is T t)
                {
                    result.Add(t);
                }
            }
            return result;
        }

        /// <summary>Removes the element and what it owns from the model (and from the views that list it).</summary>
        void Delete()
        {
            foreach (var child in this.GetView(K_VW2.OWNEDELEMENT).ToList())
            {
                child.Delete();
            }
            Owner = null;
            Context.Elements.Remove(this);
            foreach (var element in Context.Elements)
            {
                ElementBase.Of(element).Views.Values.ToList().ForEach(x => x.Remove(this));
            }
        }
    }

    public partial interface ELContAsgnAble
    {
        new ELContainerAble Owner { get => ((ELElement)this).Owner as ELContainerAble; set => ((ELElement)this).Owner = value; }
    }

    public partial class ELElementHelper
    {
        /// <summary>The elements of the model (or of the scope) that the term finds.</summary>
        public static List<ELElement> GetXFind(SrvContext context, IList<ELElement> scope, bool a, bool b, bool c, ARG_XFindTerm term) =>
            (scope ?? context.Elements).Where(term.Matches).ToList();
    }

    public partial class ARG_XFindTerm
    {
        public bool Not { get; set; }

        public virtual bool Matches(ELElement element) => !Not;
    }

    public partial class ARG_XFindPropertyTerm : ARG_XFindTerm
    {
        public ARG_XFindPropertyTerm(bool not, K_VATTR vattr, K_OPERATOR op, bool ignoreCase, string value)
        {
            Not = not;
            VAttr = vattr;
            Operator = op;
            IgnoreCase = ignoreCase;
            Value = value;
        }

        public K_VATTR VAttr { get; }
        public K_OPERATOR Operator { get; }
        public bool IgnoreCase { get; }
        public string Value { get; }

        /// <summary>Compares the element's name (equal, or "like" with * and ? wildcards).</summary>
        public override bool Matches(ELElement element)
        {
            var name = (element as ELNamedElement)?.Name;
            if (name == null || Value == null)
            {
                return Not;
            }
            var comparison = IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            var found = Operator == K_OPERATOR.like
                ? System.Text.RegularExpressions.Regex.IsMatch(name, "^" + System.Text.RegularExpressions.Regex.Escape(Value).Replace("\\*", ".*").Replace("\\?", ".") + "$",
                    IgnoreCase ? System.Text.RegularExpressions.RegexOptions.IgnoreCase : System.Text.RegularExpressions.RegexOptions.None)
                : string.Equals(name, Value, comparison);
            return found != Not;
        }
    }

    public partial class ARG_XFindVOCLTerm : ARG_XFindTerm
    {
        public ARG_XFindVOCLTerm(bool not, Type type, bool withSubtypes)
        {
            Not = not;
            Type = type;
            WithSubtypes = withSubtypes;
        }

        public Type Type { get; }
        public bool WithSubtypes { get; }

        public override bool Matches(ELElement element) =>
            (WithSubtypes ? Type.IsInstanceOfType(element) : (element as ElementBase)?.ElementType == Type) != Not;
    }

    public partial class ARG_XFindAndTerm : ARG_XFindTerm
    {
        public ARG_XFindAndTerm(bool not, List<ARG_XFindTerm> terms)
        {
            Not = not;
            Terms = terms;
        }

        public List<ARG_XFindTerm> Terms { get; }

        public override bool Matches(ELElement element) => Terms.All(x => x.Matches(element)) != Not;
    }

    public partial interface ELNamedElement
    {
    }

    public partial interface ELNamespaceAsgnAble
    {
        /// <summary>Names the element; a name that another element of the same owner and type has gets a number.</summary>
        void SetUniqueName(string name)
        {
            var siblings = Owner?.GetView(K_VW2.OWNEDELEMENT).Where(x => x != this && x.GetType() == GetType()).OfType<ELNamedElement>().Select(x => x.Name).ToList()
                           ?? new List<string>();
            var unique = name;
            for (var i = 1; siblings.Contains(unique); i++)
            {
                unique = name + " (" + i + ")";
            }
            Name = unique;
        }
    }

    public partial class ELNamedElementHelper
    {
        public static void SetToDefaultName(SrvContext context, List<ELNamedElement> elements)
        {
            foreach (var element in elements)
            {
                element.Name = element.MetaName + " " + element.ClientId;
                element.NameKind = K_NAME.i_NAME_UNSPECIFIED;
            }
        }
    }

    public partial class ARG_File
    {
        public ARG_File(System.IO.Stream content, string name, DateTime time)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace SOLNONEX.Innovator.API.icw2bc
{
    public partial interface BCBaseElement
    {
        string BusinessIdentifier { get => this.GetValue<string>(K_CW2.BusinessIdentifier); set => this.SetValue(K_CW2.BusinessIdentifier, value); }
    }

    public partial interface BCExpression
    {
        string TermDefinition { get => this.GetValue<string>(K_CW2.BCExpression_ExpressionText); set => this.SetValue(K_CW2.BCExpression_ExpressionText, value); }
        string TermDefinitionLanguage { get => this.Prop<string>(); set => this.Prop(value); }
    }
}

namespace SOLNONEX.Innovator.API.icw2model
{
    public partial interface MEModelElement
    {
        /// <summary>The element's texts with the element's values.</summary>
        ARG_MMTextValueList MMTextAble.GetModifyTextValues()
        {
            var result = new ARG_MMTextValueList(this.GetView(K_VW2.MMTextable_Texts).OfType<MMText>().Where(t => !t.IsFlowDocument));
            for (var i = 0; i < result.SeqText.Count; i++)
            {
                result.SeqValue[i] = GetTextValue(result.SeqText[i]) ?? "";
            }
            return result;
        }
    }

    public partial interface MEHierarchyAble
    {
        List<T> GetOwnedMember<T>() => GetOwnedElement<T>();
    }

    public partial interface MEComment
    {

        List<MECommentAssign> GetOwnedCommentAssign() => GetOwnedElement<MECommentAssign>();

        /// <summary>Assigns the comment to the elements: one assignment (owned by the comment) per element.</summary>
        List<MECommentAssign> AssignComment<T>(List<T> elements) where T : ELElement => elements.Select(x =>
        {
            var assign = Context.CreateElement<MECommentAssign>(this);
            assign.CommentAble = (MECommentAble)(ELElement)x;
            return assign;
        }).ToList();

        void SetCommentAble<T>(List<T> elements) where T : ELElement
        {
            GetOwnedCommentAssign().ForEach(x => x.Delete());
            AssignComment(elements);
        }
    }

    public partial interface MECommentAssign
    {
    }

    public partial class MEAttachmentHelper
    {
        public static ELElement Create(SrvContext context, MMAttachmentAble owner, ARG_File file)
        {
            var attachment = context.CreateElement<MEModelElement>(owner);
            attachment.Name = file.Name;
            return attachment;
        }
    }

    public partial interface MERefAbleAsResource
    {
        int CostsPerTime { get => this.Prop<int>(); set => this.Prop(value); }
    }
}

namespace SOLNONEX.Innovator.API.srv
{
    public partial class SrvContext
    {
        public List<ARG_InfoBulkResult> GetInfoBulkSequence(List<ARG_InfoBulkIn> args) => ELElementHelper.GetInfoBulkSequence(this, args);

        public List<ARG_ViewBulkResult> GetViewBulkSequence(List<ARG_ViewBulkIn> args) => ELElementHelper.GetViewBulkSequence(this, args);

        public List<ELElement> GetXFind(IList<ELElement> scope, bool a, bool b, bool c, ARG_XFindTerm term) => ELElementHelper.GetXFind(this, scope, a, b, c, term);
    }
}

namespace SOLNONEX.Innovator.API.common
{
    /// <summary>Attribute kinds of the common API.</summary>
    public partial class api
    {
        public static K_VATTR PR_NAME => K_VATTR.NAME;
    }
}
