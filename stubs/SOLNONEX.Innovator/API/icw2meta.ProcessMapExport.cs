// Stand-in for the host's model root, application configurations, locales, translations, texts, stereotypes and labels
// as the process-map export (004) reads them; all read from the elements' stores.
using System;
using System.Collections.Generic;
using System.Linq;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.Util.Document;

namespace SOLNONEX.Innovator.API.icw2meta
{
    public partial interface ADModel
    {
        string Purpose => this.GetValue<string>(K_CW2.PURPOSE);

        K_LOCALE ModelLocaleCode { get => this.GetValue<K_LOCALE>(K_CW2.LOCALE); set => this.SetValue(K_CW2.LOCALE, value); }

        List<ADApplicationConfiguration> GetApplicationConfigurationByPurpose(string purpose) =>
            this.GetView(K_VW2.OWNEDELEMENT).OfType<ADApplicationConfiguration>().Where(x => x.Purpose == purpose).ToList();

        List<ARG_M2LocaleDetails> GetM2LocaleDetails()
        {
            var list = new List<ARG_M2LocaleDetails> { new ARG_M2LocaleDetails(null, ModelLocaleCode, true) };
            list.AddRange(this.GetView(K_VW2.OWNEDELEMENT).OfType<ADTranslationAble>().Select(x => new ARG_M2LocaleDetails(x, x.Locale, false)));
            return list;
        }
    }

    public partial interface ADApplicationConfiguration
    {
        string DisplayName => this.GetValue<string>(K_CW2.NAME);
        string Purpose { get => this.GetValue<string>(K_CW2.PURPOSE); set => this.SetValue(K_CW2.PURPOSE, value); }
        string ConfigValue { get => this.GetValue<string>(K_CW2.CONFIGVALUE); set => this.SetValue(K_CW2.CONFIGVALUE, value); }
    }

    public partial class ADApplicationConfigurationHelper
    {
        public static ADApplicationConfiguration Create(Model model, string name, string purpose, string value, int options)
        {
            var cfg = model.CreateElement<ADApplicationConfiguration>(model.AsExcellenceModel.ModelRoot);
            cfg.Name = name;
            cfg.Purpose = purpose;
            cfg.ConfigValue = value;
            return cfg;
        }
    }

    public partial class ARG_M2LocaleDetails
    {
        public ARG_M2LocaleDetails(ADTranslationAble ohTrans, K_LOCALE kLocale, bool isModelLocale)
        {
            OhTrans = ohTrans;
            KLocale = kLocale;
            IsModelLocale = isModelLocale;
        }

        public ADTranslationAble OhTrans { get; }
        public K_LOCALE KLocale { get; }
        public bool IsModelLocale { get; }
        public string Name => KLocale.ToString();
        public string Code => KLocale.ToString();
    }

    /// <summary>A translation of the model into one locale: it holds translated texts of elements.</summary>
    public partial interface ADTranslationAble
    {
        K_LOCALE Locale { get => this.GetValue<K_LOCALE>(K_CW2.LOCALE); set => this.SetValue(K_CW2.LOCALE, value); }

        /// <summary>The translated texts of this translation (K_VW2.K_VW2_TEXT), each owned by the element or text it translates.</summary>
        ARG_GetTextTranslation GetTextTranslation(ELElement text)
        {
            var translated = this.GetView(K_VW2.K_VW2_TEXT).FirstOrDefault(t => Equals(t.Owner, text));
            return new ARG_GetTextTranslation { StrPlainTrans = translated?.GetValue<string>(K_CW2.PLAIN_TEXT), StrFlowTrans = translated?.GetValue<string>(K_CW2.Text_Text) };
        }
    }

    public partial class ADTranslationAbleHelper
    {
        /// <summary>The translations that each translation holds for the elements asked for, each under the attribute it was
        /// written for (the translated value's name: the name of the attribute's K_VATTR).</summary>
        public static ARG_TranslationMatrix GetTranslations(SrvContext context, List<ELUUIDAble> elements, List<ADTranslationAble> translations, bool a, bool b)
        {
            var matrix = new ARG_TranslationMatrix();
            foreach (var translation in translations)
            {
                var language = new ARG_TranslationLanguage { StrLocale = translation.Locale.ToString() };
                foreach (var text in translation.GetView(K_VW2.K_VW2_TEXT).Where(t => elements.Contains(t.Owner as ELUUIDAble)))
                {
                    var attribute = (text as ELNamedElement)?.Name;
                    language.SeqTrans.Add(new ARG_TranslationProperty
                    {
                        ValProp = new ARG_PropVal { ValElem = new ARG_ElemVal { OhElem = text.Owner }, StrName = attribute,
                            KVAttr = Enum.TryParse(attribute, out K_VATTR vattr) ? vattr : K_VATTR.UNDEF },
                        StrTranslation = text.GetValue<string>(K_CW2.PLAIN_TEXT)
                    });
                }
                matrix.SeqLang.Add(language);
            }
            return matrix;
        }
    }

    public partial interface MMTextAble
    {
        static K_VW2 RP_MTEXTMASTER => K_VW2.MMTextable_Texts;

        ARG_MMTextValueList GetModifyTextValues() => new ARG_MMTextValueList(this.GetView(K_VW2.MMTextable_Texts).OfType<MMText>().Where(t => !t.IsFlowDocument));

        ARG_ModifyFlowDocumentsReq GetModifyFlowDocuments() => new ARG_ModifyFlowDocumentsReq(this.GetView(K_VW2.MMTextable_Texts).OfType<MMText>().Where(t => t.IsFlowDocument));

        string GetTextStringValue(MMText text, string name)
        {
            var value = text.Value;
            return value != null && FlowDocUtils.IsFlowDocument(value) ? System.Xml.Linq.XElement.Parse(value).Value : value;
        }
    }

    public partial interface MMText : icw2elem.ELNamedElement
    {
        bool IsFlowDocument { get => this.GetValue<bool>(K_CW2.IsFlowDocument); set => this.SetValue(K_CW2.IsFlowDocument, value); }
        string Value { get => this.GetValue<string>(K_CW2.Text_Text); set => this.SetValue(K_CW2.Text_Text, value); }
    }

    public partial class ARG_MMTextValueList
    {
        public ARG_MMTextValueList(IEnumerable<MMText> texts)
        {
            SeqText = texts.ToList();
            SeqValue = SeqText.Select(t => t.Value ?? "").ToList();
            SeqDefault = SeqText.Select(t => t.Value == null).ToList();
        }

        public List<MMText> SeqText { get; }
        public List<string> SeqValue { get; }
        public List<bool> SeqDefault { get; }
    }

    public partial interface MMStereotypeAble
    {
        MMStereotype Stereotype => this.GetView(K_VW2.MMStereotype).OfType<MMStereotype>().FirstOrDefault();

        string StereotypeName => Stereotype?.Name;

        /// <summary>The stereotype's properties (owned by the stereotype) with this element's values (K_CW2.VAPP_STEREO_PROPERTY_VALUE of an owned value element of the same name).</summary>
        List<ARG_NameValueDefault> GetStereotypePropertyNameValue() =>
            this.GetView(K_VW2.STEREOTYPE_PROPERTY_VALUE_MM2STEREOTYPEABLE).OfType<ELNamedElement>()
                .Select(v => new ARG_NameValueDefault { StrName = v.Name, StrValue = v.GetValue<string>(K_CW2.VAPP_STEREO_PROPERTY_VALUE), IsDefault = false }).ToList();
    }

    public partial interface MMStereotype : ELNamedElement
    {
        ELNamedElement OwningPackage => Owner as ELNamedElement;
    }

    public partial interface MMLabelAble
    {
        List<ARG_NameValueDefault> GetLabelNameValue() =>
            this.GetView(K_VW2.vLabelOfElement).OfType<MMLabel>().Select(l => new ARG_NameValueDefault { StrName = l.Name, StrValue = l.GetValue<string>(K_CW2.kCW2_LABEL), IsDefault = false }).ToList();
    }

    public partial interface MMLabel : ELNamedElement
    {
    }
}

namespace SOLNONEX.Innovator.API.icw2elem
{
    public partial class ARG_NameValueDefault
    {
        public string StrName { get; set; }
        public string StrValue { get; set; }
        public bool IsDefault { get; set; }
    }

    public partial class ARG_ModifyFlowDocumentsReq : ARG_MMTextValueList
    {
        public ARG_ModifyFlowDocumentsReq(IEnumerable<MMText> texts) : base(texts)
        {
        }
    }

    public partial class ARG_TranslationMatrix
    {
        public List<ARG_TranslationLanguage> SeqLang { get; } = new List<ARG_TranslationLanguage>();
    }

    public partial class ARG_TranslationLanguage
    {
        public string StrLocale { get; set; }
        public List<ARG_TranslationProperty> SeqTrans { get; } = new List<ARG_TranslationProperty>();
    }

    public partial class ARG_TranslationProperty
    {
        public ARG_PropVal ValProp { get; set; }
        public string StrTranslation { get; set; }
    }

    public partial class ARG_GetTextTranslation
    {
        public string StrPlainTrans { get; set; }
        public string StrFlowTrans { get; set; }
    }

    public partial class ARG_PropVal
    {
        public ARG_ElemVal ValElem { get; set; }
        public K_VATTR KVAttr { get; set; }
    }

    public partial class ARG_ElemVal
    {
        public ELElement OhElem { get; set; }
    }

    public partial interface ELConcept : ELElement
    {
        static K_CW2 P_OBJ_TYPE => K_CW2.P_OBJ_TYPE;
    }

    public partial class ElementInfoResult : Dictionary<long, object>
    {
    }
}
