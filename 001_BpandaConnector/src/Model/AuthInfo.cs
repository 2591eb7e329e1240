/*
 * Data contract holding an app name, a version and a list of URLs, serialized under the keys app,
 * version and urls; all three are marked required.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model
{
    [DataContract]
    internal class AuthInfo
    {
        public AuthInfo(string app, string vers, List<string> urls)
        {
            App = app;
            Version = vers;
            Urls = urls;
        }

        [DataMember (Name = "app", IsRequired = true)]
        public string App { get; set; }

        [DataMember (Name = "version", IsRequired = true)]
        public string Version { get; set; }

        [DataMember (Name = "urls", IsRequired = true)]
        public List<string> Urls { get; set; }
    }
}
