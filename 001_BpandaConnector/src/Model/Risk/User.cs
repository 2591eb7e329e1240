/*
 * Resource subtype with resType fixed to USER; the exporter sets its Id to a trimmed login.
 */
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Risk
{
    [DataContract]
    class User : Resource
    {
        [DataMember(Name = "resType")]
        public override string Type { get; set; } = "USER";

        public User()
        {
        }
    }
}
