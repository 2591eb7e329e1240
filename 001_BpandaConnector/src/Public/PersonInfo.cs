using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Public
{
    /// <summary>
    /// Person information after a process information call
    /// </summary>
    [DataContract]
    public class PersonInfo
    {
        /// <summary>
        /// Person name
        /// </summary>
        [DataMember(Name = "name", IsRequired = false)]
        public string Name { get; set; }

        /// <summary>
        /// Email adress
        /// </summary>
        [DataMember(Name = "email", IsRequired = false)]
        public string Email { get; set; }
    }
}
