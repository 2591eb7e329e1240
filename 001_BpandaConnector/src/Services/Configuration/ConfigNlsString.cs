/*
 * Data contract pairing a language with a text value; both are optional and omitted from
 * serialized output when null.
 */
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;

[DataContract]
public class ConfigNlsString
{
    [DataMember(Name = "language", IsRequired = false, EmitDefaultValue = false)]
    public string? Language { get; set; }

    [DataMember(Name = "value", IsRequired = false, EmitDefaultValue = false)]
    public string? Value { get; set; }
}
