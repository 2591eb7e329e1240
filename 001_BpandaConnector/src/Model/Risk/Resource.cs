/*
 * Abstract base of users, groups, org units and roles. Id is serialized as resUniquePropertyValue,
 * and each subclass overrides Type.
 */
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Risk
{
    [DataContract]
    abstract class Resource
    {
        [DataMember(Name = "resUniquePropertyValue")]
        public string Id { get; set; }

        [DataMember(Name = "resType")]
        public virtual string Type { get; set; }

        protected Resource()
        {
        }
    }
}
