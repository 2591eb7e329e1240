/*
 * Declares access to the Innovator model: reading translated names, changing stereotype
 * properties, reading and writing the configuration, and checking whether a process can be
 * imported.
 */
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.icw2model;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Services.Innovator;

/// <summary>
///     Zugriff auf das Innovator-Modell.
/// </summary>
public interface IInnovatorService
{
    void Clear();

    string ReadTranslatedName(ELElement oh, string propertyName, K_MODIFY kind);

    bool ModifyStereotypeProperty(ELElement elElement, Dictionary<string, string?> dictProperty);

    /// <summary>
    /// By default, a missing configuration may be logged as a warning; a null result means none was
    /// read.
    /// </summary>
    ADApplicationConfiguration? ReadConfiguration(bool logWarning = true);

    void WriteConfiguration(string text, bool isClient = true);

    bool CanImportProcess();
}
