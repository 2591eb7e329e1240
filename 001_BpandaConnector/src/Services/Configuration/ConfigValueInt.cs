using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration
{
    /// <summary>
    /// A missing bpanda key leaves Bpanda at 0.
    /// </summary>
    [DataContract]
    public class ConfigValueInt
    {
        /// Integer value of Bpanda.<br />
        /// Wert der von Bpanda verwendet wird.
        [DataMember (Name = "bpanda", IsRequired = false)]
        public int Bpanda { get; set; }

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
