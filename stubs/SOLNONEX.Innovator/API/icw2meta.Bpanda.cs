// Stand-in for the host's element members that the Bpanda connector uses: diagrams and the elements they show, stereotypes
// and their properties (values kept per element and property), profiles, labels, texts, translations; all from the stores.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2bpdia;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.util;

namespace SOLNONEX.Innovator.API.icw2elem
{
    /// <summary>Values an element holds for another element (e.g. the value of a stereotype property).</summary>
    public static class ElementRefStore
    {
        private static readonly ConditionalWeakTable<ELElement, Dictionary<(K_CW2, ELElement), object>> VALUES =
            new ConditionalWeakTable<ELElement, Dictionary<(K_CW2, ELElement), object>>();

        public static object GetValue(this ELElement element, K_CW2 key, ELElement reference) =>
            VALUES.TryGetValue(element, out var values) && values.TryGetValue((key, reference), out var value) ? value : null;

        public static void SetValue(this ELElement element, K_CW2 key, ELElement reference, object value)
        {
            var values = VALUES.GetValue(element, _ => new Dictionary<(K_CW2, ELElement), object>());
            if (value == null)
            {
                values.Remove((key, reference));
            }
            else
            {
                values[(key, reference)] = value;
            }
        }
    }
}

namespace SOLNONEX.Innovator.API.icw2meta
{
    public partial interface ADClientAble
    {
        /// <summary>The diagrams whose nodes show this element.</summary>
        List<T> GetPresContext<T>() where T : PRPresContext =>
            Context.Elements.OfType<PRPresElement>().Where(n => n.GetView(K_VW2.AD_CLIENTS).Contains(this))
                .Select(n => Diagram(n)).OfType<T>().Distinct().ToList();

        /// <summary>The diagram that shows this element first.</summary>
        PRPresContext PresentationContext => GetPresContext<PRPresContext>().FirstOrDefault();

        private static ELElement Diagram(ELElement node)
        {
            var owner = node.Owner;
            while (owner != null && owner is not PRPresContext)
            {
                owner = owner.Owner;
            }
            return owner;
        }
    }

    public partial interface ADModel
    {
        /// <summary>The elements of the given type in the model's profiles (at any depth).</summary>
        List<T> GetOwnedElementTransitiveDownOfProfiles<T>()
        {
            var result = new List<T>();
            var todo = new Queue<ELElement>(this.GetView(K_VW2.OWNEDELEMENT).OfType<MMProfile>());
            while (todo.Count > 0)
            {
                var element = todo.Dequeue();
                if (element is T t)
                {
                    result.Add(t);
                }
                element.GetView(K_VW2.OWNEDELEMENT).ForEach(todo.Enqueue);
            }
            return result;
        }
    }

    public partial class ARG_TranslationFilter
    {
        public List<ELElement> ObsoleteTranslations { get; } = new List<ELElement>();
        public List<ELElement> PartialTranslated { get; } = new List<ELElement>();
        public List<ELElement> UpToDateTranslations { get; } = new List<ELElement>();
    }

    public partial interface ADTranslationAble
    {
        /// <summary>The elements with texts in this translation are up to date, the others are left out.</summary>
        ARG_TranslationFilter GetFilterByTranslationState(List<ELElement> list, bool b)
        {
            var filter = new ARG_TranslationFilter();
            var translated = this.GetView(K_VW2.K_VW2_TEXT).Select(t => t.Owner).ToList();
            filter.UpToDateTranslations.AddRange(list.Where(translated.Contains));
            return filter;
        }
    }

    public partial interface MMTextAble
    {
        ARG_MMTextValueList GetModifyTextValuesDlgInit() => GetModifyTextValues();
    }

    public partial interface MMStereotypeAble
    {
        /// <summary>The stereotype properties this element can hold.</summary>
        List<MMStereotypeProperty> GetStereotypeProperty() =>
            this.GetView(K_VW2.USED_STEREOTYPE_PROPERTY_MM2STEREOTYPEABLE).OfType<MMStereotypeProperty>().ToList();
    }

    public partial interface MMLabelAble
    {
        List<MMLabel> GetLabel(string name) => this.GetView(K_VW2.vLabelOfElement).OfType<MMLabel>().Where(x => x.Name == name).ToList();
    }
}

namespace SOLNONEX.Innovator.API.icw2model
{
    public partial interface MEStereotypeAble
    {
        /// <summary>Sets (or removes) the values of the stereotype properties of the given names.</summary>
        void ModifyStereotypePropertyValuesByName(List<string> names, List<string> values, List<bool> removes, bool b)
        {
            var properties = this.GetView(K_VW2.USED_STEREOTYPE_PROPERTY_MM2STEREOTYPEABLE).OfType<MMStereotypeProperty>().ToList();
            for (var i = 0; i < names.Count; i++)
            {
                var property = properties.FirstOrDefault(x => x.Name == names[i])
                               ?? throw new srv.SrvErrorException("No stereotype property " + names[i]);
                this.SetValue(K_CW2.M2_ATTRIBUTE_DEFAULT_VALUE, property, removes[i] ? null : values[i]);
            }
        }
    }

    public partial interface MEValSpecOpaqueExpr : ADClientAble
    {
    }

    public partial interface MEConstraintAssign : ADClientAble
    {
        ELElement Constraint => this.GetView(K_VW2.AD_CLIENTS).FirstOrDefault();
    }

    public partial interface MEAttachmentAssign : ADClientAble
    {
        ELElement OwningAttachment => this.GetView(K_VW2.AD_CLIENTS).FirstOrDefault();
    }
}

namespace SOLNONEX.Innovator.API.icw2bp
{
    public partial interface BPParticipant
    {
        /// <summary>The node that shows the participant (in the collaboration's diagram).</summary>
        PRPresElement PresentationInMasterView => Context.Elements.OfType<BPDiaParticipantNode>().FirstOrDefault(n => n.GetView(K_VW2.AD_CLIENTS).Contains(this));
    }
}

namespace SOLNONEX.Innovator.API.icw2bpdia
{
    public partial interface BPDiaParticipantNode
    {
        bool IsExpanded { get => this.GetValue<bool>(K_CW2.PRDiaCollapsableVisualNode_Expanded); set => this.SetValue(K_CW2.PRDiaCollapsableVisualNode_Expanded, value); }
    }

    public partial interface BPDiaCollaborationViewNode
    {
        List<BPDiaParticipantNode> OwnedParticipantNode => this.GetView(K_VW2.OWNEDELEMENT).OfType<BPDiaParticipantNode>().ToList();
    }
}

namespace SOLNONEX.Innovator.API.icw2brdia
{
    public partial interface BRDia
    {
        List<PRPresElement> OwnedResourceNode => this.GetView(K_VW2.OWNEDELEMENT).OfType<PRPresElement>().ToList();
    }
}

namespace SOLNONEX.Innovator.WorkAreaContent.Diagram
{
    public partial class ImageMapEntry
    {
        public ImageMapShape Shape { get; set; } = new ImageMapShape();
    }

    public partial class ImageMapShape
    {
        public List<Point> Points { get; } = new List<Point>();
    }
}

namespace SOLNONEX.Innovator.Util.Extensions
{
    public static partial class CollectionExtensions
    {
        public static void AddRange<T>(this HashSet<T> set, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                set.Add(item);
            }
        }
    }
}

namespace SOLNONEX.Innovator.API.icw2bp
{
    /// <summary>A resource role of a process (owner, collaborator, competence).</summary>
    public partial interface BPProcessResource : ADClientAble
    {
    }

    /// <summary>An element that resource roles can be assigned to.</summary>
    public partial interface BPResourceRoleAble : ADClientAble
    {
    }
}

namespace SOLNONEX.Innovator.API.icw2br
{
    /// <summary>A named relation between resources (e.g. an org unit transition).</summary>
    public partial interface BRResourceNamedRel : ADClientAble
    {
    }
}
