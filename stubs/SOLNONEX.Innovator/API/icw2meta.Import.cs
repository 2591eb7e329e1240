// Stand-in for the host's metamodel API (namespace icw2meta) as the BPMN import uses it: stereotypes, create templates,
// texts, labels, stereotype properties, translations, application configurations.
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.srv;

namespace SOLNONEX.Innovator.API.icw2meta
{
    public partial interface MMCreateTemplate
    {
        /// <summary>The stereotype that the created elements get.</summary>
        MMStereotype Stereotype { get => this.GetView(K_VW2.MMStereotype).OfType<MMStereotype>().FirstOrDefault(); set => this.SetView(K_VW2.MMStereotype, value == null ? new ELElement[0] : new ELElement[] { value }); }
    }

}

namespace SOLNONEX.Innovator.API.icw2meta
{
    public partial interface MMCreateTemplate
    {
        /// <summary>An element of the kind that the template creates.</summary>
        ELElement InstanceOfCreateTemplate { get => this.Prop<ELElement>(); set => this.Prop(value); }

        /// <summary>The element type that the template creates.</summary>
        Type InstanceType { get => this.Prop<Type>() ?? (InstanceOfCreateTemplate as ElementBase)?.ElementType; set => this.Prop(value); }

        List<MMMenuItem> GetMenuItem()
        {
            var item = Context.CreateElement<MMMenuItem>(null);
            item.Template = this;
            return new List<MMMenuItem> { item };
        }
    }

    /// <summary>A menu entry that runs a create template.</summary>
    public partial interface MMMenuItem
    {
        MMCreateTemplate Template { get => this.Prop<MMCreateTemplate>(); set => this.Prop(value); }

        /// <summary>The tree of containers in which the template can create its element.</summary>
        ARG_TreeArgNameAbleSelectDlgNode GetEvaluateTemplateContainer(List<ADClientAble> owners, object context, util.Point position, util.Point size, util.Point textPosition) =>
            new ARG_TreeArgNameAbleSelectDlgNode { CreateImpl = Template, SeqCbCreate = owners };

        /// <summary>Creates the template's element in the logic of the owner and shows it in the owner.</summary>
        icw2pres.PRPresContent EvaluateTemplate(List<ADClientAble> owners, object context, util.Point position, util.Point size, util.Point textPosition)
        {
            var owner = owners.FirstOrDefault();
            var parent = owner is icw2pres.PRPresElement pres ? pres.GetLogic<ELElement>().FirstOrDefault() : owner;
            var element = CreateHelper.Create(Template.InstanceType, owner.Context, Template, parent);
            return owner is icw2pres.PRPresElement parentPres
                ? icw2pres.PRPresElementHelper.AddNode<icw2pres.PRPresContent>(parentPres, typeof(icw2pres.PRDiaNode), element, position, size)
                : null;
        }
    }

    public partial interface MMStereotypeAble
    {
        /// <summary>Sets the values of the stereotype properties: a value element of the property's name
        /// (K_VW2.STEREOTYPE_PROPERTY_VALUE_MM2STEREOTYPEABLE) holding K_CW2.VAPP_STEREO_PROPERTY_VALUE.</summary>
        void ModifyStereotypePropertyValuesByName(List<string> names, List<string> values, List<bool> isBBCode, bool noEvent = false)
        {
            for (var i = 0; i < names.Count; i++)
            {
                var value = this.GetView(K_VW2.STEREOTYPE_PROPERTY_VALUE_MM2STEREOTYPEABLE).OfType<MMStereotypeProperty>().FirstOrDefault(x => x.Name == names[i]);
                if (value == null)
                {
                    value = Context.CreateElement<MMStereotypeProperty>(this);
                    value.Name = names[i];
                    this.AddView(K_VW2.STEREOTYPE_PROPERTY_VALUE_MM2STEREOTYPEABLE, value);
                }
                value.SetValue(K_CW2.VAPP_STEREO_PROPERTY_VALUE, values[i]);
            }
        }
    }

    public partial interface MMLabelAble
    {
        /// <summary>Sets the label values: a label of the given name (K_VW2.vLabelOfElement) holding K_CW2.kCW2_LABEL.</summary>
        void ModifyLabelValuesByName(List<string> names, List<string> values, List<bool> isBBCode, bool noEvent = false)
        {
            for (var i = 0; i < names.Count; i++)
            {
                var label = this.GetView(K_VW2.vLabelOfElement).OfType<MMLabel>().FirstOrDefault(x => x.Name == names[i]);
                if (label == null)
                {
                    label = Context.CreateElement<MMLabel>(this);
                    label.Name = names[i];
                    this.AddView(K_VW2.vLabelOfElement, label);
                }
                label.SetValue(K_CW2.kCW2_LABEL, values[i]);
            }
        }
    }

    public partial interface MM2Classification
    {
        /// <summary>The texts that the classification and its generals define.</summary>
        List<MMText> GetTextOfGeneralTransitive() => GetOwnedElement<MMText>();
    }


    public partial interface MMTextAble
    {
        /// <summary>Sets the element's values of the texts (the texts its stereotype defines): the value of K_CW2.Text_Text
        /// for the text, as the bulk calls read it.</summary>
        void ModifyTextValuesDlg(List<MMText> texts, List<string> values, object dialog = null, bool ask = false)
        {
            for (var i = 0; i < texts.Count; i++)
            {
                if (!this.GetView(K_VW2.MMTextable_Texts).Contains(texts[i]))
                {
                    this.AddView(K_VW2.MMTextable_Texts, texts[i]);
                }
                this.SetValue(K_CW2.Text_Text, texts[i], values[i]);
            }
        }

        void ModifyFlowDocuments(List<MMText> texts, List<string> flowDocuments, List<string> plainTexts) => ModifyTextValuesDlg(texts, flowDocuments);

        /// <summary>The element's value of the text.</summary>
        string GetTextValue(MMText text) => this.GetValue(K_CW2.Text_Text, text) as string ?? text.Value;
    }

    public partial interface ADTranslationAble
    {
        /// <summary>Sets translated texts (K_VW2.K_VW2_TEXT): a text value owned by the element, named as the attribute.</summary>
        void SetTranslation(ADTranslationAble language, List<ARG_UpdateTranslationProperty> updates)
        {
            foreach (var update in updates)
            {
                Translated(update.OhElem, update.OhM2Attr?.Name).SetValue(K_CW2.PLAIN_TEXT, update.StrTranslation);
            }
        }

        void SetTextTranslation(MMTextValue text, string flowDocument, string plainText)
        {
            var translated = Translated(text, null);
            translated.SetValue(K_CW2.PLAIN_TEXT, plainText);
            translated.SetValue(K_CW2.Text_Text, flowDocument);
        }

        private MMTextValue Translated(ELElement element, string attribute)
        {
            var translated = this.GetView(K_VW2.K_VW2_TEXT).OfType<MMTextValue>().FirstOrDefault(x => Equals(x.Owner, element) && x.Name == attribute);
            if (translated == null)
            {
                translated = Context.CreateElement<MMTextValue>(element);
                translated.Name = attribute;
                this.AddView(K_VW2.K_VW2_TEXT, translated);
            }
            return translated;
        }
    }

    public partial class ADTranslationAbleHelper
    {
    }

    public partial interface MMStereotype
    {
        /// <summary>The metaclass that the stereotype extends.</summary>
        Type M2Class { get => this.Prop<Type>(); set => this.Prop(value); }
    }

    public partial interface ADModel
    {
        /// <summary>Every stereotype of the model with its metaclass and profile.</summary>
        List<ARG_StereotypeInfo> GetAllStereotype() => Context.Elements.OfType<MMStereotype>().Select(x => new ARG_StereotypeInfo
        {
            VoclM2Class = x.M2Class,
            OhStereo = x,
            NameM2Class = x.M2Class?.Name,
            NameStereo = x.Name,
            NameProfile = (x.Owner as ELNamedElement)?.Name
        }).ToList();

        List<T> GetFindByUUID<T>(string uuid) => Context.Elements.OfType<T>().Where(x => x is ELUUIDAble u && u.UUID == uuid).ToList();
    }

    public partial class ADApplicationConfigurationHelper
    {
        public static ADApplicationConfiguration Create(SrvContext context, string name, string purpose, string value, int flags)
        {
            var configuration = Create((Model)context, name, purpose, value, flags);
            return configuration;
        }
    }

    public partial interface ADM2AttrModifyAble
    {
        /// <summary>Writes attribute values by their attribute kind (the name goes to the element's name).</summary>
        void F2ModifyByM2Attr(List<ARG_VAttrStringValue> values)
        {
            foreach (var value in values)
            {
                if (value.VAttr == K_VATTR.NAME && value.Element is ELNamedElement named)
                {
                    named.Name = value.Value;
                }
                else
                {
                    (value.Element ?? this).Prop(value.Value, value.VAttr.ToString());
                }
            }
        }
    }

    public partial class ADM2AttrModifyAbleHelper
    {
        /// <summary>Sets element attributes on the selected elements: the boundary event's activity.</summary>
        public static void ModifyManyByM2AttrDlg(SrvContext context, List<ARG_ModifyByM2AttrOcl> parameters)
        {
            foreach (var parameter in parameters)
            {
                foreach (var attr in parameter.SeqAttrVal)
                {
                    foreach (var selected in parameter.SeqSel)
                    {
                        if (attr.Vattr == K_VATTR.BP_ACTIVITYNODE_BOUNDARYEVENT && selected is icw2bp.BPEventNode eventNode)
                        {
                            eventNode.ActivityNode = attr.SeqOhVal.OfType<icw2bp.BPActivityNode>().FirstOrDefault();
                            eventNode.EventType = K_BP_EVENT_TYPE.BOUNDARY;
                        }
                        else
                        {
                            selected.Prop(attr.SeqOhVal.ToList(), attr.Vattr.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>The dialog to select (or create) a container: the tree of the model's namespaces.</summary>
        public static ARG_NameAbleSelectDlg GetNameAbleSelectCreateDlg(srv.Model model, ELElement createImpl, List<ADClientAble> seqCbCreate, List<ARG_PropVal> values)
        {
            ARG_NameAbleSelectDlgNode Node(ELElement e) => new ARG_NameAbleSelectDlgNode { Oh = e, Name = (e as ELNamedElement)?.Name };
            client.IClientTreeNode<ARG_NameAbleSelectDlgNode> Tree(ELElement e)
            {
                var node = new client.ClientTreeNode<ARG_NameAbleSelectDlgNode>(Node(e));
                node.Sons.AddRange(e.GetOwnedElement<icw2model.MEHierarchyAble>().Select(x => Tree(x)));
                return node;
            }
            var root = Tree(((srv.excellence.ExcellenceModel)model).ModelRoot);
            root.Sons.AddRange(model.Elements.OfType<MMCreateTemplate>().Where(x => typeof(icw2model.MEHierarchyAble).IsAssignableFrom(x.InstanceType))
                .Select(x => new client.ClientTreeNode<ARG_NameAbleSelectDlgNode>(Node(x))));
            return new ARG_NameAbleSelectDlg { Tree = root };
        }
    }

    public partial class ADModelHelper
    {
        public static ELElement GetFindElementById(srv.Model model, Type type, int id) =>
            model.Elements.FirstOrDefault(x => x.ClientId == id && type.IsInstanceOfType(x));
    }

    public partial class M2TypeHelper
    {
        public static Type GetTypeOf(K_VOCL vocl) =>
            typeof(ELElement).Assembly.GetTypes().FirstOrDefault(x => x.IsInterface && x.Name == vocl.ToString());

        public static K_VOCL GetVOclOf(Type type) => type != null && Enum.TryParse(type.Name, out K_VOCL vocl) ? vocl : default(K_VOCL);
    }
}

namespace SOLNONEX.Innovator.API.icw2elem
{
    public partial class ARG_TreeArgNameAbleSelectDlgNode
    {
        public ELElement CreateImpl { get; set; }
        public List<icw2meta.ADClientAble> SeqCbCreate { get; set; }
    }

}

namespace SOLNONEX.Innovator.API.icw2elem
{
    public partial class ARG_TranslationProperty
    {
        public ELElement OhElem { get; set; }
        public icw2meta.MM2Attribute OhM2Attr { get; set; }
        public K_VATTR KVAttr { get; set; }
        public string StrName { get; set; }
        public string StrValue { get; set; }
    }

    public partial class ARG_TranslationElement
    {
        public ELElement OhElem { get; set; }
        public List<ARG_TranslationProperty> SeqProp { get; set; } = new List<ARG_TranslationProperty>();
    }

    public partial class ARG_TranslationMatrix
    {
        /// <summary>The translatable properties per element.</summary>
        public List<ARG_TranslationElement> SeqElem { get; set; } = new List<ARG_TranslationElement>();
    }

    public partial class ARG_UpdateTranslationProperty
    {
        public bool IsOutdated { get; set; }
        public ELElement OhElem { get; set; }
        public icw2meta.MM2Attribute OhM2Attr { get; set; }
        public string StrTranslation { get; set; }
    }

    public partial class ARG_VAttrStringValue
    {
        public ARG_VAttrStringValue(K_VATTR vattr, string value, bool isBBCode, ELElement element, bool b, K_LOCKSTATUS lockStatus)
        {
            VAttr = vattr;
            Value = value;
            Element = element;
        }

        public K_VATTR VAttr { get; }
        public string Value { get; }
        public ELElement Element { get; }
    }

    public partial class ARG_ModifyByM2Attr
    {
        public K_VATTR Vattr { get; set; }
        public List<ELElement> SeqOhVal { get; set; } = new List<ELElement>();
    }

    public partial class ARG_ModifyByM2AttrOcl
    {
        public List<ARG_ModifyByM2Attr> SeqAttrVal { get; set; } = new List<ARG_ModifyByM2Attr>();
        public List<ELElement> SeqSel { get; set; } = new List<ELElement>();
    }

    public partial class ARG_PropVal
    {
        public ARG_PropVal()
        {
        }

        public ARG_PropVal(List<int> seqInt, List<string> seqString, List<ELElement> seqElem)
        {
        }
    }

    public partial class ARG_StereotypeInfo
    {
        public Type VoclM2Class { get; set; }
        public icw2meta.MMStereotype OhStereo { get; set; }
        public string NameM2Class { get; set; }
        public string NameStereo { get; set; }
        public string NameProfile { get; set; }
    }
}
