// Stand-in for the host's InnoSync REST client library (SOLNONEX.Innovator.InnoSyncRestServices.Util) and its program
// descriptions: the client keeps its service address and every request made, in order; it has no server behind it.
using System.Collections.Generic;

namespace SOLNONEX.Innovator.InnoSyncRestServices.Util
{
    public partial class InoProgramSync : SOLNONEX.Innovator.Util.Public.InoProgram
    {
        public int Port { get; set; }

        public string ProcessSpaceId { get; set; }
    }

    public partial class InitInnoSyncAPI
    {
        public InitInnoSyncAPI(string baseUrl)
        {
            BaseUrl = baseUrl;
        }

        public string BaseUrl { get; }

        public List<string> Requests { get; } = new List<string>();

        public ActivityApi InitActivity() => new ActivityApi(this);

        public InfoApi InitInfo() => new InfoApi(this);

        public partial class ActivityApi
        {
            private readonly InitInnoSyncAPI _api;

            internal ActivityApi(InitInnoSyncAPI api)
            {
                _api = api;
            }

            public void ProcessImportActivity(string activityId, int timeout) => _api.Requests.Add("activity/processImport/" + activityId);
        }

        public partial class InfoApi
        {
            private readonly InitInnoSyncAPI _api;

            internal InfoApi(InitInnoSyncAPI api)
            {
                _api = api;
            }

            public LogFileInfo GetLogFileInfo(string fileName, int timeout)
            {
                _api.Requests.Add("info/logFile");
                return new LogFileInfo();
            }
        }

        public partial class LogFileInfo
        {
            public string FileContent { get; set; }
        }
    }
}

namespace SOLNONEX.Innovator.Util.Public
{
    public partial class InoProgram
    {
        public string HostName { get; set; }

        public string IpAdr { get; set; }
    }
}
