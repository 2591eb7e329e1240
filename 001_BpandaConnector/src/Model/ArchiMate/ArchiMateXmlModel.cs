/*
 * Holds ArchiMate XML content in records with init-only scalars: properties that point to a
 * definition by reference, property definitions with a set of names, and relationships between a
 * source id and a target id with their properties.
 */
using System.Collections.Generic;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.ArchiMate
{
    public sealed class ArchiMateXmlProperty
    {
        public string DefinitionRef { get; init; }
        public string Language { get; init; }
        public string Value { get; init; }
    }

    public sealed class ArchiMateXmlPropertyDefinition
    {
        public string Identifier { get; init; }
        public string Type { get; init; }
        /// <summary>
        /// Keys compare ordinally and ignore case, so two keys that differ only in case share one
        /// entry.
        /// </summary>
        public IDictionary<string, string> Names { get; } = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
    }

    public sealed class ArchiMateXmlRelationship
    {
        public string Identifier { get; init; }
        public string Type { get; init; }
        public string SourceId { get; init; }
        public string TargetId { get; init; }
        public List<ArchiMateXmlProperty> Properties { get; } = new List<ArchiMateXmlProperty>();
    }
}
