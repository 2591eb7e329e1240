/*
 * Holds XML namespace prefixes, URIs and schema locations used when building export documents,
 * with three shared instances created once when the type loads.
 */
namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.Model;

public class Namespace
{        
    /// <summary>
    /// The xmlns URI is the one the XML namespaces standard reserves for namespace declarations, so
    /// it has no schema location.
    /// </summary>
    internal static readonly Namespace XMLNS = new Namespace { Prefix = "xmlns", URI = "http://www.w3.org/2000/xmlns/" };
    internal static readonly Namespace NS = new Namespace { Prefix = "ns", URI = "http://sample.dmn.vendor.example/", SchemaLocation = "sample.xsd" };
    internal static readonly Namespace INO = new Namespace { Prefix = "ino", URI = "http://www.vendor.example/spec/Innovator/14.1.1", SchemaLocation = "ino.xsd" };

    public string Prefix { get; set; }
    public string URI { get; set; }
    public string SchemaLocation { get; set; }
}
