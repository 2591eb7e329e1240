/*
 * Runs a process-map export of selected elements and reports the outcome through the result
 * callback inherited from BpConExport. Execute refuses to start while ModelLogin.InTranslation is
 * set. Otherwise it turns a JSON id list into an ElementSet and hands it to
 * ProcessMapExportService, with ExportFinished as the completion callback. ExportFinished clears
 * the busy flag and turns a cancel, a missing zip or the zip's encoded bytes into an ImportResult.
 */
using System.IO;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Configuration;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Dependency;
using SOLNONEX.Innovator.Util;
using SOLNONEX.Innovator.Util.Public;
using SOLNONEX.Innovator.Plugins.ProcessMapExport;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.ProcessMap
{
  internal class BpConProcessMapExport : BpConExport
  {
    /// <summary>
    /// Set when Execute starts an export and cleared in ExportFinished. A refused request returns
    /// before it is set.
    /// </summary>
    private bool _isBusy;
    internal BpConProcessMapExport(ShowResultCallback cb, ElementFactory factory, IDependencyService dep) : base(cb, factory, dep)
    {

    }

    public bool IsBusy()
    {
      return _isBusy;
    }
    public void Execute(object json)
    {
      if (ModelLogin.InTranslation)
      {
        _showResultCb(new ImportResult(ImportStatus.ERROR, NlsBpandaConnector.ErrorDisplayLanguage, null));
        return;
      }
      _isBusy = true;
      ElementSet selectedElements = new ElementSet();
      // A non-string argument leaves the set empty, and the export still runs. Elements that are
      // not ADClientAble are dropped.
      if (json is string)
      {
        SelectedElements selected = JsonHelper.Deserialize<SelectedElements>((string)json);         
        
        foreach (ELElement element in _factory.GetElements(selected?.Ids))
        {
          if (element is SOLNONEX.Innovator.API.icw2meta.ADClientAble clientAble)
            selectedElements.Add(clientAble);
        }
      }
      var configService = Dep.GetDependency<IConfigService>();      
      // Without a config service, UUIDs are not used.
      bool useUUID = configService?.UseUuid ?? false;
      ProcessMapExportService.ExportToBPanda(useUUID, selectedElements, ExportFinished);
    }
    internal void ExportFinished(bool isCancelled, string zipPath)
    {
      _isBusy = false;      
      if (isCancelled)
      {
        _showResultCb(new ImportResult(ImportStatus.CANCEL, null, null));
        return;
      }

      // A null or empty path, or a file that does not exist, is reported as an error. Encoding
      // that yields null bytes gives a separate error.
      if (!string.IsNullOrEmpty(zipPath) && File.Exists(zipPath))
      {        
        var bytes = IOHelper.EncodeToByteArray(zipPath);        
        _showResultCb(bytes != null
          ? new ImportResult(ImportStatus.SUCCESS, null, bytes)
          : new ImportResult(ImportStatus.ERROR, "An error occurred while encoding!", null));
      }
      else
      {
        _showResultCb(new ImportResult(ImportStatus.ERROR, "An error occurred while importing!", null));
      }      
    }
  }  
}
