/*
 * Serializable outcome of an import: a status, an error message and an optional file with its MIME
 * type. The constructor stores the status enum by its name and writes a one-line trace summary.
 * The summary shows '<null>' when no file is given and the byte count otherwise, and adds the MIME
 * type only when one is set.
 */
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model
{
    [DataContract]
    internal class ImportResult
    {
        [DataMember(Name = "status")]
        public string Status { get; set; }

        [DataMember(Name = "errorMsg")]
        public string ErrorMsg { get; set; }


        [DataMember(Name = "mimeType")]
        public string MimeType { get; set; }

        [DataMember(Name = "file")]
        public byte[] File { get; set; }

        public ImportResult(ImportStatus status, string errorMsg, byte[] file = null, string mimeType = null)
        {
            Status = status.ToString();
            ErrorMsg = errorMsg;
            File = file;
            MimeType = mimeType;
            Utils.TracerOut($"ImportResult: {status} ({errorMsg}) {(file != null ? file.Length.ToString() : "<null>")} {(string.IsNullOrEmpty(mimeType) ? string.Empty : " of type " + mimeType)}");
        }
    }
}
