using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Public
{
    /// <summary>
    /// ProcessInfo for each import process <br />
    /// ProcessInfo are available in Bpanda : <br />
    /// Uuid, Id, Versions, State, Name, Validity
    /// </summary>
    [DataContract]
    public class ProcessInfo
    {
        /// <summary>
        /// Name of the process
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Id of the process
        /// </summary>
        [DataMember(Name = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Validity date range
        /// </summary>
        [DataMember(Name = "validity", IsRequired = false)]
        public Validity Validity { get; set; }

        /// <summary>
        /// Imported timestamp
        /// </summary>
        [DataMember(Name = "importedAt", IsRequired = false)]
        public string CreateDate { get; set; }

        /// <summary>
        /// Imported by
        /// </summary>
        [DataMember(Name = "importedBy", IsRequired = false)]
        public PersonInfo Creator { get; set; }

        /// <summary>
        /// Verification timestamp
        /// </summary>
        [DataMember(Name = "verifiedAt", IsRequired = false)]
        public string VerifyDate { get; set; }

        /// <summary>
        /// List of the verifier
        /// </summary>
        [DataMember(Name = "verifiedBy", IsRequired = false)]
        public List<PersonInfo> ListVerifier { get; set; }

        /// <summary>
        /// Release timestamp
        /// </summary>
        [DataMember(Name = "releasedAt", IsRequired = false)]
        public string ReleaseDate { get; set; }

        /// <summary>
        /// Released by
        /// </summary>
        [DataMember(Name = "releasedBy", IsRequired = false)]
        public PersonInfo Releaser { get; set; }

        /// <summary>
        /// List of responsible users
        /// </summary>
        [DataMember(Name = "responsibleUsers", IsRequired = false)]
        public List<PersonInfo> ListResponsible { get; set; }

        /// <summary>
        /// Version of the process
        /// </summary>
        [DataMember(Name = "version", IsRequired = false)]
        public string Version { get; set; }

        /// <summary>
        /// Revision of the process
        /// </summary>
        [DataMember(Name = "revision", IsRequired = false)]
        public string Revision { get; set; }

        /// <summary>
        /// Link to the process
        /// </summary>
        [DataMember(Name = "link", IsRequired = false)]
        public string Link { get; set; }

        /// <summary>
        /// State of the process
        /// </summary>
        [DataMember(Name = "state", IsRequired = false)]
        public string State { get; set; }
    }
}
