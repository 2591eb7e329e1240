// Stand-in for the host's base and meta members (icw2elem, icw2meta, icw2model, icw2class) that the BPMN export reads:
// ownership, names, texts, stereotype properties, labels, comments and translations, all answered from the element stores.
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.Util.Document;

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
            for (var owner = Owner; owner != null; owner = owner.Owner)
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
        K_NAME NameKind => (K_NAME)this.GetValue<int>(K_CW2.NameKind);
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
        public List<MMText> SeqText { get; } = new List<MMText>();
        public List<string> SeqValue { get; } = new List<string>();
        public List<bool> SeqDefault { get; } = new List<bool>();
        public List<bool> SeqReadOnly { get; } = new List<bool>();
    }

    public partial class ARG_NameValueDefault
    {
        public string StrName { get; set; }
        public string StrValue { get; set; }
    }

    public partial class ARG_PropVal
    {
        public K_VATTR KVAttr { get; set; }
        public string StrName { get; set; }
        public ELElement OhItem { get; set; }
    }

    public partial class ARG_TranslationProperty
    {
        public ARG_PropVal ValProp { get; set; }
        public string StrTranslation { get; set; }
    }

    public partial class ARG_TranslationLanguage
    {
        public string StrLocale { get; set; }
        public MM2Locale OhLang { get; set; }
        public List<ARG_TranslationProperty> SeqTrans { get; } = new List<ARG_TranslationProperty>();
        public List<ARG_TranslationProperty> SeqProp => SeqTrans;
    }

    public partial class ARG_TranslationMatrix
    {
        public List<ARG_TranslationLanguage> SeqLang { get; } = new List<ARG_TranslationLanguage>();
    }

    public partial class ARG_GetTextTranslation
    {
        public string StrPlainTrans { get; set; }
        public string StrFlowTrans { get; set; }
    }
}

namespace SOLNONEX.Innovator.API.icw2meta
{
    using icw2elem;

    public partial class ARG_MMTextValueList
    {
        public List<MMText> SeqText { get; } = new List<MMText>();
        public List<string> SeqValue { get; } = new List<string>();
        public List<bool> SeqDefault { get; } = new List<bool>();
    }

    public partial class ARG_M2LocaleDetails
    {
        public string Code { get; set; }
        public bool IsModelLocale { get; set; }
        public MM2Locale OhLocale { get; set; }
        public ADTranslationAble OhTrans { get; set; }
    }

    /// <summary>A text of an element: its text type (MMText, by K_VW2_TYPE) and its own value, if it has one.</summary>
    public partial interface MMTextValue
    {
        MMText TextType => this.GetView(K_VW2.K_VW2_TYPE).OfType<MMText>().FirstOrDefault();
    }

    public partial interface MMTextAble
    {
        /// <summary>The plain texts of the element.</summary>
        ARG_MMTextValueList GetModifyTextValues()
        {
            var result = new ARG_MMTextValueList();
            foreach (var text in Texts().Where(x => !FlowDocUtils.IsFlowDocument(TextValue(x))))
            {
                result.SeqText.Add(text.TextType);
                result.SeqValue.Add(TextValue(text));
                result.SeqDefault.Add(text.GetValue(K_CW2.Text_Text) == null);
            }
            return result;
        }

        /// <summary>The rich texts (flow documents) of the element.</summary>
        ARG_ModifyFlowDocumentsReq GetModifyFlowDocuments()
        {
            var result = new ARG_ModifyFlowDocumentsReq();
            foreach (var text in Texts().Where(x => FlowDocUtils.IsFlowDocument(TextValue(x))))
            {
                result.SeqText.Add(text.TextType);
                result.SeqValue.Add(TextValue(text));
                result.SeqDefault.Add(text.GetValue(K_CW2.Text_Text) == null);
                result.SeqReadOnly.Add(text.TextType?.GetValue<bool>(K_CW2.MMText_IsReadOnly) ?? false);
            }
            return result;
        }

        private IEnumerable<MMTextValue> Texts() => this.GetView(K_VW2.MMTextable_Texts).OfType<MMTextValue>().Where(x => x.TextType != null);

        private static string TextValue(MMTextValue text) =>
            text.GetValue<string>(K_CW2.Text_Text) ?? text.TextType.GetValue<string>(K_CW2.M2_ATTRIBUTE_DEFAULT_VALUE);
    }

    public partial interface MMStereotypeAble
    {
        /// <summary>The class of the element (its type name).</summary>
        string GetOclClass() => ((ElementBase)(object)this).ElementType.Name;

        List<ARG_NameValueDefault> GetStereotypePropertyNameValue() =>
            this.GetView(K_VW2.MMStereotypable_Properties).OfType<ELNamedElement>()
                .Select(x => new ARG_NameValueDefault { StrName = x.Name, StrValue = x.GetValue(K_CW2.VAPP_STEREO_PROPERTY_VALUE)?.ToString() })
                .ToList();
    }

    public partial interface MMLabelAble
    {
        List<ARG_NameValueDefault> GetLabelNameValue() =>
            this.GetView(K_VW2.vLabelOfElement).OfType<ELNamedElement>()
                .Select(x => new ARG_NameValueDefault { StrName = x.Name, StrValue = x.GetValue(K_CW2.kCW2_LABEL)?.ToString() })
                .ToList();
    }

    public partial interface ADModel
    {
        /// <summary>The locales of the model (MM2Locale elements); the model locale is flagged IS_MASTER, its translations hang below it.</summary>
        List<ARG_M2LocaleDetails> GetM2LocaleDetails() =>
            Context.Elements.OfType<MM2Locale>()
                .Select(x => new ARG_M2LocaleDetails
                {
                    Code = x.Name,
                    IsModelLocale = x.GetValue<bool>(K_CW2.IS_MASTER),
                    OhLocale = x,
                    OhTrans = x.GetView(K_VW2.OWNEDELEMENT).OfType<ADTranslationAble>().FirstOrDefault()
                })
                .ToList();
    }

    /// <summary>A set of translations: its entries (K_VW2.TEXTRESOURCES) are named after the attribute they translate and
    /// owned by the element they translate; the translation is K_CW2_LOCALIZED_STRING_VALUE (rich text: K_CW2_LOCALIZED_TEXT_VALUE).</summary>
    public partial interface ADTranslationAble
    {
        ARG_GetTextTranslation GetTextTranslation(MMTextValue text)
        {
            var entry = Entries(text).FirstOrDefault();
            return new ARG_GetTextTranslation
            {
                StrPlainTrans = entry?.GetValue<string>(K_CW2.K_CW2_LOCALIZED_STRING_VALUE),
                StrFlowTrans = entry?.GetValue<string>(K_CW2.K_CW2_LOCALIZED_TEXT_VALUE)
            };
        }

        internal IEnumerable<ELNamedElement> Entries(ELElement translated) =>
            this.GetView(K_VW2.TEXTRESOURCES).OfType<ELNamedElement>().Where(x => Equals(x.Owner, translated));

        internal static ARG_TranslationProperty Property(ELNamedElement entry) => new ARG_TranslationProperty
        {
            ValProp = new ARG_PropVal
            {
                KVAttr = Enum.TryParse<K_VATTR>(entry.Name, out var vattr) ? vattr : K_VATTR.UNDEF,
                StrName = entry.Name,
                OhItem = entry.GetView(K_VW2.K_VW2_TYPE).FirstOrDefault()
            },
            StrTranslation = entry.GetValue<string>(K_CW2.K_CW2_LOCALIZED_STRING_VALUE)
        };
    }

    public partial class ADTranslationAbleHelper
    {
        /// <summary>The translations of the elements, one language per translation set.</summary>
        public static ARG_TranslationMatrix GetTranslations(SrvContext context, List<ELUUIDAble> elements, List<ADTranslationAble> translations, bool all)
        {
            var result = new ARG_TranslationMatrix();
            foreach (var translation in translations)
            {
                var language = new ARG_TranslationLanguage { StrLocale = (translation as ELNamedElement)?.Name };
                language.SeqTrans.AddRange(elements.SelectMany(translation.Entries).Select(ADTranslationAble.Property));
                result.SeqLang.Add(language);
            }
            return result;
        }

        /// <summary>The translations of the elements' properties, one language per locale.</summary>
        public static ARG_TranslationMatrix GetPropertyTranslations(SrvContext context, List<ADClientAble> elements, List<MM2Locale> locales)
        {
            var result = new ARG_TranslationMatrix();
            foreach (var locale in locales)
            {
                var language = new ARG_TranslationLanguage { OhLang = locale, StrLocale = locale.Name };
                foreach (var translation in locale.GetView(K_VW2.OWNEDELEMENT).OfType<ADTranslationAble>())
                {
                    language.SeqTrans.AddRange(elements.SelectMany(translation.Entries).Select(ADTranslationAble.Property));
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
        string Body => this.GetValue<string>(K_CW2.MEComment_Body);

        List<T> GetCommentAble<T>() => this.GetView(K_VW2.ANNOTATEDELEMENT).OfType<T>().ToList();
    }

    public partial interface MECommentAssign : ELObject, ELContAsgnAble
    {
        MEComment Comment => this.GetView(K_VW2.BPSequenceFlow_Source).OfType<MEComment>().FirstOrDefault();
        MECommentAble CommentAble => this.GetView(K_VW2.BPSequenceFlow_Target).OfType<MECommentAble>().FirstOrDefault();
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
