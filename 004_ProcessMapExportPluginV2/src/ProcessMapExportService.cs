/*
 * Starts a BPanda export of the given selection: sets the shared export mode's UseInnovatorId flag
 * from useUuid, then creates a BPandaExport with the optional finish callback and runs it.
 */
using System;
using SOLNONEX.Innovator.Nls;
using SOLNONEX.Innovator.API.icw2gcdia;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.BPanda;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Model;
using SOLNONEX.Innovator.Plugins.ProcessMapExport.Services;
using SOLNONEX.Innovator.Util.Public;

namespace SOLNONEX.Innovator.Plugins.ProcessMapExport
{
    public static class ProcessMapExportService
    {
        public static void ExportToBPanda(bool useUuid, ElementSet selection, Action<bool, string> exportFinishedCallback = null)
        {
            var exportMode = ExportMode.GetExportMode("ProcessMapExportToBPanda");
            exportMode.UseInnovatorId = useUuid;

            var export = new BPandaExport(selection, exportFinishedCallback);
            export.DoExport();
        }
    }
}
