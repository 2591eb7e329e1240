/*
 * Holds a setting serialized by data contract, defaulting to empty rather than null.
 */
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.Services;

[DataContract]
class ConfigService
{
    [DataMember]
    public string ExternUrlStereoProp { get; set; } = string.Empty;
}        
