using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2gc;
using SOLNONEX.Innovator.API.icw2gcdia;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2pres;
using SOLNONEX.Innovator.API.srv.excellence;
using SOLNONEX.Innovator.API.util;
using SOLNONEX.Innovator.ApplicationFramework.ContentManager.Intern;
using SOLNONEX.Innovator.ApplicationFramework.Public;

namespace SOLNONEX.Innovator.Plugins.Tests
{
    /// <summary>
    /// Builds process-map models as the host holds them: maps (GCDia) with concepts shown on them, what the concepts lead to,
    /// and the diagram nodes that the SVG export draws. Sets the model as the open one (Ino.Site).
    /// </summary>
    internal class ProcessMapExportModel
    {
        /// <summary>
        /// The same purpose string that the process-map test in BpandaConnectorTests uses.
        /// </summary>
        internal const string Purpose = "SOLNONEX.Innovator.ProcessMapExport";

        internal ExcellenceModel Model { get; } = new ExcellenceModel();

        internal ProcessMapExportModel()
        {
            // Unlike BpandaConnectorModel, this sets no login name and no profile.
            Ino.Site = new InternalModelDockSite { Model = Model };
        }

        internal ADApplicationConfiguration AddConfiguration(string json) =>
            ADApplicationConfigurationHelper.Create(Model, "Default", Purpose, json, 16384);

        internal GCDia AddMap(string name, string businessId = null)
        {
            var map = Model.CreateElement<GCDia>(Model.ModelRoot);
            map.Name = name;
            if (businessId != null)
            {
                // The business id is stored with the UUID in front. For UUID "abc" and business id
                // "P-1", the value is "abc|P-1".
                map.SetValue(K_CW2.CHARACTERMEASURING, map.UUID + "|" + businessId);
            }
            return map;
        }

        /// <summary>A concept shown on the map at the given place.</summary>
        internal GCConcept AddConcept(GCDia map, string name, double x, double y)
        {
            var concept = Model.CreateElement<GCConcept>(Model.ModelRoot);
            concept.Name = name;
            // A concept counts as on the map through this view and through a diagram node that
            // names it as a client.
            map.AddView(K_VW2.SLANGUAGETOCONCEPT, concept);
            var node = Model.CreateElement<PRDiaNode>(map);
            node.SetValue(K_CW2.POSITION, new Point(x, y));
            // Every node is the same size, 120 by 60, so only x and y differ between concepts.
            node.SetValue(K_CW2.SIZE, new Point(120, 60));
            node.AddView(K_VW2.AD_CLIENTS, concept);
            return concept;
        }

        internal BPProcess AddProcess(string name)
        {
            var process = Model.CreateElement<BPProcess>(Model.ModelRoot);
            process.Name = name;
            return process;
        }

        /// <summary>A text of the element (a flow document, as the host keeps descriptions).</summary>
        internal MMText AddFlowText(MMTextAble element, string name, string flowDocument)
        {
            var text = Model.CreateElement<MMText>(element);
            text.Name = name;
            // With IsFlowDocument set, Value holds flow-document markup, not plain text.
            text.IsFlowDocument = true;
            text.Value = flowDocument;
            element.AddView(MMTextAble.RP_MTEXTMASTER, text);
            return text;
        }

        internal ADTranslationAble AddTranslation(K_LOCALE locale)
        {
            var translation = Model.CreateElement<ADTranslationAble>(Model.ModelRoot);
            translation.Locale = locale;
            return translation;
        }

        /// <summary>The translation of an element's attribute (by its name), or of a text.</summary>
        internal void Translate(ADTranslationAble translation, ELElement element, string text, string attribute = null)
        {
            var translated = Model.CreateElement<MMTextValue>(element);
            // A null attribute marks the translation of a text rather than of a named attribute.
            translated.Name = attribute;
            translated.SetValue(K_CW2.PLAIN_TEXT, text);
            translation.AddView(K_VW2.K_VW2_TEXT, translated);
        }

        /// <summary>A value of a stereotype property of the element.</summary>
        internal void SetStereotypeProperty(ELElement element, string property, string value)
        {
            // The property value is owned by the element and linked to it through the stereotype
            // property view.
            var propertyValue = Model.CreateElement<MMStereotypeProperty>(element);
            propertyValue.Name = property;
            propertyValue.SetValue(K_CW2.VAPP_STEREO_PROPERTY_VALUE, value);
            element.AddView(K_VW2.STEREOTYPE_PROPERTY_VALUE_MM2STEREOTYPEABLE, propertyValue);
        }
    }
}
