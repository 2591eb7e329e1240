namespace SOLNONEX.Innovator.Plugins.BPMNImport.Extensions
{
    /// <summary>
    /// An attribute of a BPMN xml element: name, namespace and value
    /// </summary>
    public record XmlProperty(string Name, string NamespaceUri, string NamespacePrefix, string Value);
}
