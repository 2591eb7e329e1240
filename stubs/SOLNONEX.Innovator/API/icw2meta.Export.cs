// Stand-in for the host's base and meta members (icw2elem, icw2meta, icw2model, icw2class, icw2br) that the BPMN export
// reads beside those of the process-map export: ownership, name kind, states, element class, read-only texts, comments,
// locales and property translations, all answered from the element stores.
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.srv;

namespace SOLNONEX.Innovator.API.icw2elem
{
    public partial interface ELContainerAble
    {
        List<T> GetOwnedElement<T>(object filter = null) => this.GetView(K_VW2.OWNEDELEMENT).OfType<T>().ToList();
    }

    public partial interface ELContAsgnAble : ELUUIDAble
    {
        /// <summary>The owners of the element up to the model root, nearest first.</summary>
        List<T> GetOwnerTransitive<T>()
        {
            var result = new List<T>();
            for (ELElement owner = Owner; owner != null; owner = owner.Owner)
            {
                if (owner is T t)
                {
                    result.Add(t);
                }
            }
            if (Context is srv.excellence.ExcellenceModel model && model.ModelRoot is T root && !result.Contains(root))
            {
                result.Add(root);
            }
            return result;
        }
    }

    public partial interface ELNamedElement
    {
        // an element without a name has the name kind NAME_NONE unless one was set
        K_NAME NameKind { get => this.GetValue(K_CW2.NameKind) == null && string.IsNullOrEmpty(Name) ? K_NAME.NAME_NONE : (K_NAME)this.GetValue<int>(K_CW2.NameKind); set => this.SetValue(K_CW2.NameKind, (int)value); }
    }

    public partial interface ELObject
    {
        /// <summary>The value of a virtual attribute as text (the object states: the name of the data state).</summary>
        string GetSInfoByVAttr(K_VATTR vattr) =>
            vattr == K_VATTR.K_VATTR_BP_ELM_INITOBJSTATE_NAME || vattr == K_VATTR.K_VATTR_BP_ELM_OBJSTATE_NAME
                ? (this.GetView(K_VW2.BPItemAwareElementToDataStateRef).FirstOrDefault() as ELNamedElement)?.Name
                : this.GetValue(K_CW2.NAME) as string;
    }

    public partial class ARG_ModifyFlowDocumentsReq
    {
        public List<bool> SeqReadOnly => SeqText.Select(x => x.GetValue<bool>(K_CW2.MMText_IsReadOnly)).ToList();
    }

    public partial class ARG_PropVal
    {
        public string StrName { get; set; }
        public ELElement OhItem { get; set; }
    }

    public partial class ARG_TranslationLanguage
    {
        public MM2Locale OhLang { get; set; }
        public List<ARG_TranslationProperty> SeqProp => SeqTrans;
    }
}

namespace SOLNONEX.Innovator.API.icw2meta
{
    using icw2elem;

    public partial interface MMStereotypeAble
    {
        /// <summary>The class of the element (its type name).</summary>
        string GetOclClass() => ((ElementBase)(object)this).ElementType.Name;
    }

    public partial class ARG_M2LocaleDetails
    {
        /// <summary>The locale element (MM2Locale) of the model that the code names (the open model's for the model locale).</summary>
        public MM2Locale OhLocale => (OhTrans?.Context ?? ApplicationFramework.Public.Ino.Model)?.Elements.OfType<MM2Locale>().FirstOrDefault(x => x.Name == Code);
    }

    public partial class ADTranslationAbleHelper
    {
        public static ARG_TranslationMatrix GetTranslations(SrvContext context, List<ELUUIDAble> elements, List<ADTranslationAble> translations, bool all) =>
            GetTranslations(context, elements, translations, all, false);

        /// <summary>The translated property names of the elements, one language per locale: the texts (K_VW2_TEXT) of the
        /// model's translation into that locale that are owned by the elements.</summary>
        public static ARG_TranslationMatrix GetPropertyTranslations(SrvContext context, List<ADClientAble> elements, List<MM2Locale> locales)
        {
            var result = new ARG_TranslationMatrix();
            foreach (var locale in locales)
            {
                var language = new ARG_TranslationLanguage { OhLang = locale, StrLocale = locale.Name };
                var translations = context.Elements.OfType<ADTranslationAble>().Where(x => x.Locale.ToString() == locale.Name);
                foreach (var text in translations.SelectMany(x => x.GetView(K_VW2.K_VW2_TEXT)).Where(x => elements.Contains(x.Owner as ADClientAble)))
                {
                    language.SeqTrans.Add(new ARG_TranslationProperty
                    {
                        ValProp = new ARG_PropVal { ValElem = new ARG_ElemVal { OhElem = text.Owner }, StrName = (text as ELNamedElement)?.Name, OhItem = text.GetView(K_VW2.K_VW2_TYPE).FirstOrDefault() },
                        StrTranslation = text.GetValue<string>(K_CW2.PLAIN_TEXT)
                    });
                }
                result.SeqLang.Add(language);
            }
            return result;
        }
    }
}

namespace SOLNONEX.Innovator.API.icw2model
{
    using icw2elem;

    public partial interface MEComment : MECommentAble
    {
        string Body { get => this.GetValue<string>(K_CW2.MEComment_Body); set => this.SetValue(K_CW2.MEComment_Body, value); }

        List<T> GetCommentAble<T>() => this.GetView(K_VW2.ANNOTATEDELEMENT).OfType<T>().ToList();
    }

    public partial interface MECommentAssign : ELObject, ELContAsgnAble
    {
        MEComment Comment => this.GetView(K_VW2.BPSequenceFlow_Source).OfType<MEComment>().FirstOrDefault();
        MECommentAble CommentAble { get => this.GetView(K_VW2.BPSequenceFlow_Target).OfType<MECommentAble>().FirstOrDefault(); set => this.SetView(K_VW2.BPSequenceFlow_Target, new ELElement[] { value }); }
    }

    public partial interface MEPackage : ELContainerAble, MEReferenceContainerAble { }

    public partial interface MEReferenceContainerAble
    {
        List<T> GetReferenceAble<T>() => this.GetView(K_VW2.MEReferenceContainerAble_ReferenceAble).OfType<T>().ToList();
    }
}

namespace SOLNONEX.Innovator.API.icw2class
{
    public partial interface CLComponent : icw2elem.ELContainerAble, icw2model.MEReferenceContainerAble { }
}

namespace SOLNONEX.Innovator.API.icw2br
{
    public partial interface BRResource : icw2model.MERefAbleAsResource, icw2elem.ELObject { }

    public partial interface BRRole : BRResource { }

    public partial interface BRPerson : BRResource { }

    public partial interface BROrgUnit : BRResource { }
}
