namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.Model;

using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A collection of possible configuration objectsto export a process model as JSon
/// Different SAP Modes have different requirements of the imported text (xml/json)
/// A ExportMode object stores the options for the different SAP Transformation approaches
/// </summary> 
public class ExportMode
{
    /// <summary>
    /// Built once on the first lookup and reused for every later call.
    /// </summary>
    static List<ExportMode> _exportModes;

    internal string Name { get; set; }

    public bool HasInnovatorExtension { get; set; }

    public bool HasGraphic { get; set; }

    public string Encoding { get; set; }

    public bool IsStandalone { get; set; }   

    public bool HasDiagram { get; set; }

    public bool UseInnovatorId { get; set; }
    
    public static ExportMode GetExportMode(string name)
    {
        if (_exportModes == null)
        {            
            _exportModes = new List<ExportMode>()
            {
                new ExportMode
                {
                // Names must stay unique, because a lookup returns only the first match.
                Name = "ProcessMapExportToBPanda",
                HasInnovatorExtension = false,
                HasGraphic = false,
                HasDiagram = false,
                Encoding = "utf-8",
                IsStandalone = false,
                UseInnovatorId = false
                },
                
                new ExportMode 
                { 
                Name = "ProcessMapExportToSAP",
                HasInnovatorExtension = true,
                HasGraphic = false,
                HasDiagram = true,
                Encoding = "utf-8",
                IsStandalone = false,
                UseInnovatorId = false                                    
                }
            };                       
        }               
        
        // The match is exact and case-sensitive. An unknown or null name yields null, so callers
        // must check the result.
        return _exportModes?.FirstOrDefault(x => x.Name.Equals(name));
    }
}
