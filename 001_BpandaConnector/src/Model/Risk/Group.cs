/*
 * Resource subtype with resType fixed to USER_GROUP; its Id holds a group name.
 */
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Risk
{
    [DataContract]
    class Group : Resource
    {
        [DataMember(Name = "resType")]
        public override string Type { get; set; } = "USER_GROUP";

        public Group()
        {
        }
    }
}
