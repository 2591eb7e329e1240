/*
 * Connects the host application to a Bpanda connector tool window and exchanges process data
 * through that window's JavaScriptCommands. The constructor finds the window once. IsConnected
 * caches its commands in _js, and only when the window reports Connected. GetProcessInfos needs
 * that cached _js, so IsConnected must be called first. It writes a JSON request file, asks for
 * process infos, and hands the reply to SetProcessInfos, which saves it and turns it into a
 * ProcessInfos for the caller's callback. Failures that return early are queued in _listMessage
 * and read out by GetErrorMessage.
 */
using System;
using SOLNONEX.Innovator.API.icw2bp;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using SOLNONEX.Innovator.Plugins.BpandaConnector.View;
using SOLNONEX.Innovator.API.icw2elem;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Public
{
    /// <summary>
    /// BPanda connect object
    /// </summary>
    public class BpandaConnector
    {
        /// <summary>
        /// Request file, written by GetProcessInfos into the process directory.
        /// </summary>
        private const string JSON1_FILE = "Processes.json";

        /// <summary>
        /// Reply file, written by SetProcessInfos next to the request file.
        /// </summary>
        private const string JSON2_FILE = "ProcessInfos.json";

        private const string DIRECTORY = "InnovatorBpandaProcesses";

        /// <summary>
        /// Creates the connector and looks up the connector tool window.
        /// </summary>
        public BpandaConnector()
        {
            _listMessage = new List<string>();
            // Stays null when no such tool work area exists; every later use checks for null
            // first.
            _toolWindow = Ino.Site
                             .ToolWorkAreas
                             .OfType<BpandaConnectorToolWindow>()
                             .FirstOrDefault();
        }

        /// <summary>
        /// Check if a connection exists
        /// </summary>
        /// <returns></returns>
        public bool IsConnected()
        {
            if (_toolWindow != null)
            {
                WorkArea.Activate(_toolWindow);
            }

            // This is the only place that sets _js, so a later GetProcessInfos reflects the state
            // seen by the last call here.
            if (ToolWinStateEnum.Connected == _toolWindow?.State?.Value)
            {
                // The 'as' cast yields null when the DataContext holds another type, and the
                // method then returns false.
                _js = _toolWindow?.DataContext as JavaScriptCommands;
            }
            else
            {
                _js = null;
            }

            return _js != null;
        }

        /// <summary>
        /// Import Processes from Bpanda, returns process info
        /// </summary>
        /// <param name="listProcess"></param>
        /// <returns></returns>
        public bool ImportFromBpanda(List<BPProcess> listProcess)
        {
            // Reads the commands straight from the window and does not depend on IsConnected or
            // _js; it returns false when the window or its commands are missing.
            if (!(_toolWindow?.DataContext is JavaScriptCommands javaScript))
            {
                return false;
            }

            var idList = javaScript.GetIdByProcess(listProcess);
            bool result = _toolWindow.Vm.ImportFromBpanda(idList);
            BpandaConnectorLogger.Instance.Print(null, string.Empty, false, result ? NlsBpandaConnector.MsgImportBpandaSuccess : NlsBpandaConnector.MsgImportBpandaFailed);
            return result;
        }

        /// <summary>
        /// Get informations about the processes by its uuids which are given.
        /// </summary>
        /// <param name="listUuid"></param>
        /// <param name="infoReceived"></param>
        public void GetProcessInfos(List<string> listUuid, System.Action<ProcessInfos> infoReceived)
        {
            // Without a connection the callback is never invoked; the caller only finds
            // ErrNoConnection through GetErrorMessage.
            if (!Check())
            {
                return;
            }

            var importPath = Utils.CreateDirectory(DIRECTORY);
            var importPath1 = Path.Combine(importPath, JSON1_FILE);
            if (!Directory.Exists(importPath))
            {
                Directory.CreateDirectory(importPath);
            }
            var input = $"{{\"processids\":[{Environment.NewLine}";
            var separator = string.Empty;

            foreach (string uuid in listUuid)
            {
                var processName = string.Empty;
                // Substring(1) drops the first character of each entry, so every entry needs a
                // one-character prefix; an empty string throws here.
                var info = ELUUIDAbleHelper.GetElementOfUUIDList(
                    (SOLNONEX.Innovator.API.srv.SrvContext)Ino.Model, new List<string>
                    {
                        uuid.Substring(1),
                    });

                if (info != null && info.Count > 0)
                {
                    // Backslashes are doubled before quotes are escaped, so the backslash added
                    // for a quote is not doubled again: a"b becomes a\"b.
                    processName = (info[0]?.OhElem?.DisplayName ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
                }

                // The separator is empty for the first entry; for two ids the result is
                // {"processids":[ newline {"uuid":"_x", "name":"A"}, newline {"uuid":"_y",
                // "name":"B"}]}.
                input = $"{input}{separator}{{\"uuid\":\"{uuid}\", \"name\":\"{processName}\"}}";
                separator = $",{Environment.NewLine}";
            }

            input = $"{input}]}}";

            // Overwrites any request file left from an earlier call.
            File.WriteAllText(importPath1, input);

            // The reply string is passed to SetProcessInfos together with the same directory, so
            // both files end up side by side.
            _js.RequestProcessInfos(listUuid.ToArray(), x =>
            {
                SetProcessInfos(infoReceived, importPath, x);
            });
        }

        public void SetProcessInfos(System.Action<ProcessInfos> infoReceived, string importPath, string jsonProcessInfos)
            {
                try
                {
                    var importPath2 = Path.Combine(importPath, JSON2_FILE);

                    if (!Directory.Exists(importPath))
                    {
                        Directory.CreateDirectory(importPath);
                    }
                    // The raw reply is saved before parsing, so it is kept even when parsing
                    // fails.
                    File.WriteAllText(importPath2, jsonProcessInfos);

                    var processInfos = JsonHelper.Deserialize<ProcessInfos>(jsonProcessInfos);
                    // A reply that yields null, or neither an error nor a process list, is read
                    // again as an Error object.
                    if (processInfos == null || (processInfos.Error == null && processInfos.ListProcessInfo == null))
                    {
                        var error = JsonHelper.Deserialize<Error>(jsonProcessInfos);
                        processInfos = new ProcessInfos
                        {
                            Error = error,
                        };
                    }

                    // An exception thrown by infoReceived is also caught below, so the callback
                    // can run a second time with an error-only result.
                    infoReceived.Invoke(processInfos);
                }
                catch (Exception)
                {
                    // If this second parse throws, the exception leaves the method uncaught.
                    var error = JsonHelper.Deserialize<Error>(jsonProcessInfos);
                    var processInfos = new ProcessInfos
                    {
                        Error = error,
                    };
                    infoReceived.Invoke(processInfos);
                }
            }

        /// <summary>
        /// Get the current errorMessage and clear the errorMessage List
        /// </summary>
        /// <returns>All current errorMessages ('\n'-separated)</returns>
        public string GetErrorMessage()
        {
            // AppendLine ends each message with Environment.NewLine; the list is then emptied, so
            // a second call returns an empty string.
            var result = new StringBuilder();
            foreach (string error in _listMessage)
            {
                result.AppendLine(error);
            }

            _listMessage.Clear();
            return result.ToString();
        }

        /// <summary>
        /// Records ErrNoConnection whenever IsConnected has not cached commands.
        /// </summary>
        private bool Check()
        {
            if (_js != null)
            {
                return true;
            }

            _listMessage.Add(NlsBpandaConnector.ErrNoConnection);
            return false;
        }

        #region Members

        private JavaScriptCommands _js;
        
        private readonly List<string> _listMessage;

        private readonly BpandaConnectorToolWindow _toolWindow;

        #endregion
    }
}
