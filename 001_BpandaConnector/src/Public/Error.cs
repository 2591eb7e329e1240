using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Public
{
    /// <summary>
    /// Error after process information call
    /// </summary>
    [DataContract]
    public class Error
    {
        /// <summary>
        /// Error code
        /// </summary>
        [DataMember (Name = "error", IsRequired = false)]
        public string Errorcode { get; set; }

        /// <summary>
        /// Message
        /// </summary>
        [DataMember (Name = "message", IsRequired = false)]
        public string Message { get; set; }
    }
}
