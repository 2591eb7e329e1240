using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.ApplicationFramework;
using SOLNONEX.Innovator.Windows.Util;
using SOLNONEX.Innovator.Plugins.BPMNExport.ImportWizard;

namespace SOLNONEX.Innovator.Plugins.BPMNExport.Utilities
{
    public interface IBPMNLoggerInterface
    {
        void LogInfo(string message);

        void LogWarning(string message);

        string GetAllWarnings();

        void ClearAll();
    }
}
