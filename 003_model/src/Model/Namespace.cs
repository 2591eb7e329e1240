namespace SOLNONEX.Innovator.Plugins.BPMNImport.Model
{
    /// <summary> 
    /// Represents namespaces
    /// </summary>
    public class Namespace
    {
        /// <summary>
        /// Gets or sets the prefix.
        /// </summary>
        /// <value>The prefix.</value>
        public string Prefix { get; set; }
        /// <summary>
        /// Gets or sets the URI.
        /// </summary>
        /// <value>The URI.</value>
        public string URI { get; set; }

        /// <summary>
        /// Gets or sets the schema location.
        /// </summary>
        /// <value>The schema location.</value>
        public string SchemaLocation { get; set; }

        /// <summary>
        /// XML Schema Instance
        /// </summary>
        static internal readonly Namespace XSI = new Namespace() { Prefix = "xsi", URI = "http://www.w3.org/2001/XMLSchema-instance" };

        /// <summary>
        /// XML namespace
        /// </summary>
        static internal readonly Namespace XML = new Namespace() { Prefix = "xml", URI = "http://www.w3.org/XML/1998/namespace" };

        /// <summary>
        /// XML namespace namespace
        /// </summary>
        static internal readonly Namespace XMLNS = new Namespace() { Prefix = "xmlns", URI = "http://www.w3.org/2000/xmlns/" };

        /// <summary> 
        /// BPMN Namespace
        /// </summary>
        static internal readonly Namespace BPMN = new Namespace() { Prefix = "bpmn", URI = "http://www.omg.org/spec/BPMN/20100524/MODEL", SchemaLocation = "http://www.omg.org/spec/BPMN/20100501/BPMN20.xsd" };
        /// <summary> 
        /// BPMN-DI Namespace
        /// </summary>
        static internal readonly Namespace BPMNDI = new Namespace() { Prefix = "bpmndi", URI = "http://www.omg.org/spec/BPMN/20100524/DI", SchemaLocation = "http://www.omg.org/spec/BPMN/20100501/BPMNDI.xsd" };

        /// <summary> 
        /// DC namespace
        /// </summary>
        static internal readonly Namespace DC = new Namespace() { Prefix = "dc", URI = "http://www.omg.org/spec/DD/20100524/DC", SchemaLocation = "http://www.omg.org/spec/BPMN/20100501/DC.xsd" };
        /// <summary>
        /// DI namespace
        /// </summary>
        static internal readonly Namespace DI = new Namespace() { Prefix = "di", URI = "http://www.omg.org/spec/DD/20100524/DI", SchemaLocation = "http://www.omg.org/spec/BPMN/20100501/DI.xsd" };

        /// <summary> 
        /// Sample target namespace
        /// </summary>
        static internal readonly Namespace TNS = new Namespace() { Prefix = "tns", URI = "http://sample.bpmn.vendor.example/", SchemaLocation = "sample.xsd" };

        /// <summary> 
        /// innovator namespace: TARGET
        /// </summary>
        static internal readonly Namespace INO = new Namespace() { Prefix = "ino", URI = "http://www.vendor.example/spec/Innovator/14.3.1", SchemaLocation = "ino.xsd" };

        /// <summary> 
        /// innovator namespace: 14.2
        /// </summary>
        static internal readonly Namespace INO142 = new Namespace() { Prefix = "ino", URI = "http://www.vendor.example/spec/Innovator/14.2.1", SchemaLocation = "ino.xsd" };

        /// <summary> 
        /// innovator namespace: 13.1
        /// </summary>
        static internal readonly Namespace INO131 = new Namespace() { Prefix = "ino", URI = "http://www.vendor.example/spec/Innovator/13.1.2", SchemaLocation = "ino.xsd" };

        /// <summary> 
        /// innovator namespace: Source
        /// </summary>
        static internal readonly Namespace INO115 = new Namespace() { Prefix = "ino", URI = "http://www.vendor.example/spec/Innovator/11.5.3", SchemaLocation = "ino.xsd" };

        /// <summary> 
        /// Signavio namespace
        /// </summary>
        static internal readonly Namespace SIGNAVIO = new Namespace() { Prefix = "signavio", URI = "http://www.signavio.com", SchemaLocation = "signavio.xsd" };
        /// <summary> 
        /// Bpanda namespace
        /// </summary>
        static internal readonly Namespace BPANDA = new Namespace() { Prefix = "bpanda", URI = "http://www.smartfacts.com", SchemaLocation = "bpanda.xsd" };

        /// <summary> 
        /// Smartfacts namespace
        /// </summary>
        static internal readonly Namespace SMARTFACTS = new Namespace() { Prefix = "smartfacts", URI = "http://www.smartfacts.com/spec/smartfacts", SchemaLocation = "smartfacts.xsd" };

        /// <summary> 
        /// Color-Namespace
        /// </summary>
        static internal readonly Namespace COLOR = new Namespace() { Prefix = "color", URI = "http://www.omg.org/spec/BPMN/non-normative/color/1.0", SchemaLocation = "Color.xsd" };
        /// <summary> 
        /// I18N-Namespace
        /// </summary>
        static internal readonly Namespace I18N = new Namespace() { Prefix = "i18n", URI = "http://www.omg.org/spec/BPMN/non-normative/extensions/i18n/1.0", SchemaLocation = "I18N.xsd" };
    }
}
