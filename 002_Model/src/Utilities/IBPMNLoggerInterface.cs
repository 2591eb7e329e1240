/*
 * Declares logging of info and warning messages, retrieval of all warnings as one string, and
 * clearing of everything logged.
 */
using SOLNONEX.Innovator.API.srv;
using SOLNONEX.Innovator.ApplicationFramework;
using SOLNONEX.Innovator.Windows.Util;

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
