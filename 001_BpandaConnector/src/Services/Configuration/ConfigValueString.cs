using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration
{
    /// <summary>
    /// A missing bpanda or innovator key leaves that property null.
    /// </summary>
    [DataContract]
    public class ConfigValueString
    {
        /// string value of Bpanda.<br />
        /// Wert der von Bpanda verwendet wird.
        [DataMember (Name = "bpanda", IsRequired = false)]
        public string Bpanda { get; set; }

        /// value of Innovator. <br />
        /// Wert der von Innovator verwendet wird.
        [DataMember (Name = "innovator", IsRequired = false)]
        public string Innovator { get; set; }

        /// <summary>
        /// With EmitDefaultValue false, a false value is left out on write, and a missing key reads
        /// back as false.
        /// </summary>
        [DataMember (Name = "isAnyValue", IsRequired = false, EmitDefaultValue = false)]
        public bool IsAnyValue { get; set; }
    }
}
