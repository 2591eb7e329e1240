    /// <summary>
    /// Holds fixed version constants and derives two strings from them. ShortInfo joins major and
    /// minor as "15.1", and Info adds the patch level as "15.1.1". The build and product names are
    /// literals.
    /// </summary>
    internal static class AssemblyVersionInfo {
        // version information
        public const int MAJOR_VERSION =    15;
        public const int MINOR_VERSION =    1;
        public const int PATCH_LEVEL =    1;
        public const int BUGFIX_LEVEL =   0;
        public const string BUILD_NAME = "15.1";

        public static readonly string ShortInfo = string.Format("{0}.{1}", MAJOR_VERSION, MINOR_VERSION);
        public static readonly string Info = string.Format("{0}.{1}.{2}", MAJOR_VERSION, MINOR_VERSION, PATCH_LEVEL);
        public static readonly string ProductName = "Innovator 15.1";
    }
