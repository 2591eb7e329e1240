/*
 * Settable properties of a repository: name, GUID, the name and description for a new model,
 * upload-file visibility and export path, plus a get-only list of language tuples.
 */
using System;
using System.Collections.Generic;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;

namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.BPanda
{
    public interface IRepository
    {
        string Name { get; set; }
        string Guid { get; set; }
        string DefaultNewModelName { get; set; }
        string DefaultNewModelDescription { get; set; }
        bool ShowUploadFile { get; set; }
        string ExportPath { get; set; }
        List<Tuple<string, K_LOCALE, ADTranslationAble>> Languages { get; }
    }
}
