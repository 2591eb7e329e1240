namespace SOLNONEX.Innovator.Plugins.ProcessMapExport {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class NlsProcessMap {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal NlsProcessMap() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SOLNONEX.Innovator.Plugins.ProcessMapExport.NlsProcessMap", typeof(NlsProcessMap).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string CaptionWarnings {
            get {
                return ResourceManager.GetString("CaptionWarnings", resourceCulture);
            }
        }
        
        public static string ErrAmbiguousConfiguration {
            get {
                return ResourceManager.GetString("ErrAmbiguousConfiguration", resourceCulture);
            }
        }
        
        public static string ErrExportFailed {
            get {
                return ResourceManager.GetString("ErrExportFailed", resourceCulture);
            }
        }
        
        public static string ErrFileIsInvalidOrIncomplete {
            get {
                return ResourceManager.GetString("ErrFileIsInvalidOrIncomplete", resourceCulture);
            }
        }
        
        public static string ErrNoConfiguration {
            get {
                return ResourceManager.GetString("ErrNoConfiguration", resourceCulture);
            }
        }
        
        public static string ErrorCheckPlugin {
            get {
                return ResourceManager.GetString("ErrorCheckPlugin", resourceCulture);
            }
        }
        
        public static string ErrorCreatingDir {
            get {
                return ResourceManager.GetString("ErrorCreatingDir", resourceCulture);
            }
        }
        
        public static string FilterFiles {
            get {
                return ResourceManager.GetString("FilterFiles", resourceCulture);
            }
        }
        
        public static string Finished {
            get {
                return ResourceManager.GetString("Finished", resourceCulture);
            }
        }
        
        public static string FinishedWithWarnings {
            get {
                return ResourceManager.GetString("FinishedWithWarnings", resourceCulture);
            }
        }
        
        public static string FinishTime {
            get {
                return ResourceManager.GetString("FinishTime", resourceCulture);
            }
        }
        
        public static string LoggerError {
            get {
                return ResourceManager.GetString("LoggerError", resourceCulture);
            }
        }
        
        public static string LoggerInfo {
            get {
                return ResourceManager.GetString("LoggerInfo", resourceCulture);
            }
        }
        
        public static string LoggerWarning {
            get {
                return ResourceManager.GetString("LoggerWarning", resourceCulture);
            }
        }
        
        public static string MnuBtnExport {
            get {
                return ResourceManager.GetString("MnuBtnExport", resourceCulture);
            }
        }
        
        public static string MnuBtnExportTT {
            get {
                return ResourceManager.GetString("MnuBtnExportTT", resourceCulture);
            }
        }
        
        public static string MsgAskOverride {
            get {
                return ResourceManager.GetString("MsgAskOverride", resourceCulture);
            }
        }
        
        public static string MsgNothingSelected {
            get {
                return ResourceManager.GetString("MsgNothingSelected", resourceCulture);
            }
        }
        
        public static string MsgWarning {
            get {
                return ResourceManager.GetString("MsgWarning", resourceCulture);
            }
        }
        
        public static string NoGuestPlugin {
            get {
                return ResourceManager.GetString("NoGuestPlugin", resourceCulture);
            }
        }
        
        public static string ProgressRemainingItems {
            get {
                return ResourceManager.GetString("ProgressRemainingItems", resourceCulture);
            }
        }
        
        public static string ProgressTitle {
            get {
                return ResourceManager.GetString("ProgressTitle", resourceCulture);
            }
        }
        
        public static string ScopeCollaboration {
            get {
                return ResourceManager.GetString("ScopeCollaboration", resourceCulture);
            }
        }
        
        public static string ScopeDiagram {
            get {
                return ResourceManager.GetString("ScopeDiagram", resourceCulture);
            }
        }
        
        public static string ScopeProcess {
            get {
                return ResourceManager.GetString("ScopeProcess", resourceCulture);
            }
        }
        
        public static string StartTime {
            get {
                return ResourceManager.GetString("StartTime", resourceCulture);
            }
        }
        
        public static string TextSelectScope {
            get {
                return ResourceManager.GetString("TextSelectScope", resourceCulture);
            }
        }
        
        public static string TitleSelectOutput {
            get {
                return ResourceManager.GetString("TitleSelectOutput", resourceCulture);
            }
        }
        
        public static string TitleSelectScope {
            get {
                return ResourceManager.GetString("TitleSelectScope", resourceCulture);
            }
        }
        
        public static string WarningOccurred {
            get {
                return ResourceManager.GetString("WarningOccurred", resourceCulture);
            }
        }
    }
}
