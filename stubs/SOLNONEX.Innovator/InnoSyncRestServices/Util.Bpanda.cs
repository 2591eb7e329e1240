// Stand-in for the host's InnoSync REST client library (SOLNONEX.Innovator.InnoSyncRestServices.Util) and its program
// descriptions: the client has no server behind it (its requests do nothing, the log file it fetches has no content).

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
        }

        public ActivityApi InitActivity() => new ActivityApi(this);

        public InfoApi InitInfo() => new InfoApi(this);

        public partial class ActivityApi
        {
            internal ActivityApi(InitInnoSyncAPI api)
            {
            }

            public void ProcessImportActivity(string activityId, int timeout) { }
        }

        public partial class InfoApi
        {
            internal InfoApi(InitInnoSyncAPI api)
            {
            }

            public LogFileInfo GetLogFileInfo(string fileName, int timeout)
            {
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
