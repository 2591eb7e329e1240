/*
 * Resource subtype with resType fixed to ORG_UNIT; its Id is an underscore-prefixed organization
 * name.
 */
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Risk
{
    [DataContract]
    class OrgUnit : Resource
    {
        [DataMember(Name = "resType")]
        public override string Type { get; set; } = "ORG_UNIT";

        public OrgUnit()
        {
        }
    }
}
