using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Public
{
    /// <summary>
    /// Error carries no DataMember, so DataContract serialization neither reads nor writes it.
    /// </summary>
    [DataContract]
    public class ProcessInfos
    {
        /// <summary>
        /// ProcessInfo list of the processes.
        /// </summary>
        [DataMember(Name = "processInfos")]
        public List<ProcessInfo> ListProcessInfo { get; set; }

        /// <summary>
        /// Error information, if a call fails.
        /// </summary>
        public Error Error { get; set; }
    }
}
