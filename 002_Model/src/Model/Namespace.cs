/*
 * Holds prefix, namespace URI and schema location triples for the XML vocabularies the BPMN export
 * writes or filters. Each static instance is shared by every caller. BaseBpmn compares node
 * namespaces against XMLNS.URI, BPMN.URI and DI.URI to recognise namespace declarations and BPMN
 * and diagram elements.
 */
namespace SOLNONEX.Innovator.Plugins.BPMNExport.Model
{
    public class Namespace
    {
        /// <summary>
        /// The properties have public setters, so assigning to one of the shared static instances
        /// changes it for all code that uses it.
        /// </summary>
        public string Prefix { get; set; }

        public string URI { get; set; }

        public string SchemaLocation { get; set; }

        /// <summary>
        /// XSI, XMLNS and XML set no SchemaLocation, so it stays null for them.
        /// </summary>
        internal static readonly Namespace XSI = new Namespace()
        {
            Prefix = "xsi",
            URI = "http://www.w3.org/2001/XMLSchema-instance"
        };

        /// <summary>
        /// XMLNS.URI is the namespace System.Xml gives namespace-declaration attributes; BaseBpmn
        /// uses it to tell an xmlns:x attribute from an ordinary one.
        /// </summary>
        internal static readonly Namespace XMLNS = new Namespace()
        {
            Prefix = "xmlns",
            URI = "http://www.w3.org/2000/xmlns/"
        };

        internal static readonly Namespace XML = new Namespace()
        {
            Prefix = "xml",
            URI = "http://www.w3.org/XML/1998/namespace"
        };

        public static readonly Namespace BPMN = new Namespace()
        {
            Prefix = "bpmn",
            URI = "http://www.omg.org/spec/BPMN/20100524/MODEL",
            SchemaLocation = "http://www.omg.org/spec/BPMN/20100501/BPMN20.xsd"
        };

        internal static readonly Namespace BPMNDI = new Namespace()
        {
            Prefix = "bpmndi",
            URI = "http://www.omg.org/spec/BPMN/20100524/DI",
            SchemaLocation = "http://www.omg.org/spec/BPMN/20100501/BPMNDI.xsd"
        };

        internal static readonly Namespace DC = new Namespace()
        {
            Prefix = "dc",
            URI = "http://www.omg.org/spec/DD/20100524/DC",
            SchemaLocation = "http://www.omg.org/spec/BPMN/20100501/DC.xsd"
        };

        internal static readonly Namespace DI = new Namespace()
        {
            Prefix = "di",
            URI = "http://www.omg.org/spec/DD/20100524/DI",
            SchemaLocation = "http://www.omg.org/spec/BPMN/20100501/DI.xsd"
        };

        internal static readonly Namespace TNS = new Namespace()
        {
            Prefix = "tns",
            URI = "http://sample.bpmn.vendor.example/",
            SchemaLocation = "sample.xsd"
        };

        internal static readonly Namespace INO = new Namespace()
        {
            Prefix = "ino",
            URI = "http://www.vendor.example/spec/Innovator/14.3.1",
            SchemaLocation = "ino.xsd"
        };

        internal static readonly Namespace SIGNAVIO = new Namespace()
        {
            Prefix = "signavio",
            URI = "http://www.signavio.com",
            SchemaLocation = "signavio.xsd"
        };

        /// <summary>
        /// BPANDA's URI equals one of the literals that BaseBpmn.CopyElement drops, so declarations
        /// and elements in this namespace are not copied by that method.
        /// </summary>
        public static readonly Namespace BPANDA = new Namespace()
        {
            Prefix = "bpanda",
            URI = "http://www.smartfacts.example",
            SchemaLocation = "bpanda.xsd"
        };

        public static readonly Namespace COLOR = new Namespace()
        {
            Prefix = "color",
            URI = "http://www.omg.org/spec/BPMN/non-normative/color/1.0",
            SchemaLocation = "Color.xsd"
        };

        public static readonly Namespace I18N = new Namespace()
        {
            Prefix = "i18n",
            URI = "http://www.omg.org/spec/BPMN/non-normative/extensions/i18n/1.0",
            SchemaLocation = "I18N.xsd"
        };
    }
}
