using System;
using System.IO;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Innovator;

/// <summary>
///     Repräsentiert eine Datei.
/// </summary>
public class InoDocument
{
    /// <summary>
    ///     Byte-Stream.
    /// </summary>
    public Stream? Stream { get; set; }

    /// <summary>
    ///     Datum der letzten Modifikation.
    /// </summary>
    public DateTime UtcChanged { get; set; }

    /// <summary>
    ///     Dateiname.
    /// </summary>
    public string? FileName { get; set; }
}
