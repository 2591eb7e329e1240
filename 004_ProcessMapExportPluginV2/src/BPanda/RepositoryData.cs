/*
 * Supplies repository details to the export host, taken from the model currently open in the site.
 * Guid and description come from the model root when the model is an ExcellenceModel, and are
 * empty otherwise. Languages and ExportPath are computed on first access and then cached in
 * fields. ExportPath creates a fresh numbered folder under the user's temp directory for each
 * instance. Most setters ignore their value; only Name and ExportPath are settable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using SOLNONEX.Innovator.API.icw2elem;
using SOLNONEX.Innovator.API.icw2meta;
using SOLNONEX.Innovator.API.srv.excellence;
using SOLNONEX.Innovator.ApplicationFramework.Public;
using SOLNONEX.Innovator.Util.RegistryManager;

namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.BPanda
{
    public sealed class RepositoryData : IRepository, IDisposable
    {
        #region Members
        private List<Tuple<string, K_LOCALE, ADTranslationAble>> _languages;
        private string _exportPath;
        #endregion Members
        #region Properties

        public string Name { get; set; }
        /// <summary>
        /// The setter ignores its value; the result always reflects the currently open model.
        /// </summary>
        public string Guid
        {
            get
            {
                var model = Ino.Site.Model as ExcellenceModel;
                return model == null ? "" : model.ModelRoot.UUID;
            }
            set { }
        }
        /// <summary>
        /// Mirrors Name; assignments here are ignored.
        /// </summary>
        public string DefaultNewModelName
        {
            get { return Name; }
            set { }
        }
        public string DefaultNewModelDescription
        {
            get
            {
                var model = Ino.Site.Model as ExcellenceModel;
                return model == null ? "" : model.ModelRoot.Purpose;
            }
            set { }
        }

        /// <summary>
        /// Built once per instance. Locales that have a translation object and are not the model
        /// locale come first, then the model locale with a null translation. For example, locales
        /// de (model), en (with translation) and fr (without) give [en, de]; fr is left out.
        /// </summary>
        public List<Tuple<string, K_LOCALE, ADTranslationAble>> Languages
        {
            get
            {
                if (_languages == null)
                {
                    _languages = new List<Tuple<string, K_LOCALE, ADTranslationAble>>();
                    var locales = Ino.Site.Model.AsExcellenceModel.ModelRoot.GetM2LocaleDetails();
                    foreach (var locale in locales)
                    {
                        if (locale.OhTrans != null && !locale.IsModelLocale)
                        {
                            _languages.Add(new Tuple<string, K_LOCALE, ADTranslationAble>(locale.Name, locale.KLocale, locale.OhTrans));
                        }
                    }
                    foreach (var locale in locales)
                    {
                        if (locale.IsModelLocale)
                        {
                            _languages.Add(new Tuple<string, K_LOCALE, ADTranslationAble>(locale.Name, locale.KLocale, null));
                        }
                    }
                }
                return _languages;
            }
        }

        /// <summary>
        /// Always false; the setter ignores its value.
        /// </summary>
        public bool ShowUploadFile
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// The first call picks the lowest free numbered subfolder of "InnovatorBpandaProcessMaps"
        /// in the temp directory: with 0 and 1 present it creates 2. The result is cached in
        /// _exportPath, and a value assigned through the setter is returned as is.
        /// </summary>
        public string ExportPath
        {
            get
            {
                string dirname = _exportPath;
                if (dirname != null)
                    return dirname;
                try
                {
                    // The cache is set to "" before any work. After an IOException the first call
                    // returns null, while later calls find "" cached and return that. Exceptions
                    // other than IOException propagate.
                    _exportPath = "";
                    string path = Path.Combine(Path.GetFullPath(Path.GetTempPath()), "InnovatorBpandaProcessMaps");
                    if (!Directory.Exists(path) && !Directory.CreateDirectory(path).Exists)
                    {
                        MessageBox.Show(dirname, string.Format(NlsProcessMap.ErrorCreatingDir, dirname));
                    }
                    // GetDirectories returns full paths, and the candidates are built with the
                    // same Path.Combine on the same base, so Contains compares like with like.
                    var childDirs = Directory.GetDirectories(path).ToList();
                    int ct = 0;
                    dirname = Path.Combine(path, ct.ToString(RegistryManager.CultureInfo));
                    while (childDirs.Contains(dirname))
                    {
                        ct++;
                        dirname = Path.Combine(path, ct.ToString(RegistryManager.CultureInfo));
                    }
                    if (!Directory.Exists(dirname))
                    {
                        if (!Directory.CreateDirectory(dirname).Exists)
                        {
                            if (!Directory.CreateDirectory(dirname).Exists)
                            {
                                MessageBox.Show(dirname, string.Format(NlsProcessMap.ErrorCreatingDir, dirname));
                            }
                        }
                    }
                    _exportPath = dirname;
                }
                catch (IOException)
                {
                    dirname = null;
                }
                return dirname;
            }
            set { _exportPath = value; }

        }

        public void Dispose()
        {
        }
        #endregion Properties

    }

}
