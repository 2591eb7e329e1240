using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Public
{
    /// <summary>
    /// Date range of process info validity.
    /// </summary>
    [DataContract]
    public class Validity
    {
        /// <summary>
        /// From
        /// </summary>
        [DataMember(Name = "from", IsRequired = false)]
        public string From { get; set; }

        /// <summary>
        /// Until
        /// </summary>
        [DataMember(Name = "until", IsRequired = false)]
        public string Until { get; set; }
    }
}
