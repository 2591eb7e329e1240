using System;
using SOLNONEX.Innovator.API.icw2meta;

namespace SOLNONEX.Innovator.Plugins.BPMNImport.Extensions
{
    /// <summary>
    /// What an extension may ask of the import
    /// </summary>
    public interface IConfiguration
    {
        /// <summary>
        /// Finds a create template for a metatype, optionally narrowed by profile and stereotype.
        /// </summary>
        MMCreateTemplate GetTemplate(Type type, int subtype = 0, string profilename = null, string stereotypename = null);
    }
}
