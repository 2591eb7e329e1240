/*
 * Data contract of optional string settings, one for each process detail: validity begin and end,
 * import, verification and release date and name, responsible name, version, revision and link. No
 * DataMember names are given, so the serialized keys are the property names themselves. A key
 * missing from the input leaves its property null.
 */
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration
{
    [DataContract]
    public class ConfigStereoProps
    {
        [DataMember (IsRequired = false)]
        public string ValidBeginStereoProp { get; set; }

        [DataMember (IsRequired = false)]
        public string ValidEndStereoProp { get; set; }

        [DataMember (IsRequired = false)]
        public string ImportDateStereoProp { get; set; }

        [DataMember (IsRequired = false)]
        public string ImportNameStereoProp { get; set; }

        [DataMember (IsRequired = false)]
        public string VerifyDateStereoProp { get; set; }

        [DataMember (IsRequired = false)]
        public string VerifyNameStereoProp { get; set; }

        [DataMember (IsRequired = false)]
        public string ReleaseDateStereoProp { get; set; }

        [DataMember (IsRequired = false)]
        public string ReleaseNameStereoProp { get; set; }

        [DataMember (IsRequired = false)]
        public string ResponsibleNameStereoProp { get; set; }

        [DataMember (IsRequired = false)]
        public string VersionStereoProp { get; set; }

        [DataMember (IsRequired = false)]
        public string RevisionStereoProp { get; set; }

        [DataMember (IsRequired = false)]
        public string LinkStereoProp { get; set; }
    }
}
