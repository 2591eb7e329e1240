namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.Resources {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class PublicDescription {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal PublicDescription() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SOLNONEX.Innovator.Plugins.ProcessMapExport.Resources.PublicDescription", typeof(PublicDescription).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the plug-in description.
        /// </summary>
        public static string Beschreibung {
            get {
                return ResourceManager.GetString("Beschreibung");
            }
        }
    }
}
