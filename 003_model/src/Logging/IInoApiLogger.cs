/*
 * Declares the logging contract of an import. Messages are logged by severity, each against a
 * context element, and exceptions can be logged too. The collected lists can be read back, read as
 * one string or printed, and the current file name can be set.
 */
using System;
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.Util.Public;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Logging
{
    /// <summary>
    /// Collects the messages and the elements of an import and shows them
    /// </summary>
    public interface IInoApiLogger
    {
        ElementSet MessageElements { get; set; }
        ElementSet AddedElements { get; set; }

        List<Exception> GetExceptions();
        List<string> GetErrors();
        List<string> GetWarnings();
        List<string> GetInfos();
        string GetMessages();

        void Clear();
        void Print(object cmd);
        void SetCurrentFilename(string filename);

        void LogInfo(ADClientAble ohContext, string message);
        void LogWarning(ADClientAble ohContext, string message);
        void LogError(ADClientAble ohContext, string message);
        void LogException(ADClientAble ohContext, Exception ex);
    }
}
