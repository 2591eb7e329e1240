/*
 * Holds the export's process-wide settings as static properties: service endpoints, client
 * settings, proxy options and log file settings. The static constructor seeds defaults. LoadConfig
 * then overlays values read from attributes of an XML element, and SaveConfig writes part of them
 * back. Assigning LogFile checks straight away whether the expanded path can be written and
 * records the result in LogfileValid, and RealLogFile resolves the same path for use. Every member
 * is static, so all callers in the process share and can overwrite one set of values.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using SOLNONEX.Innovator.Util;

namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.BPanda
{
    public static class GUIGlobals
    {
        #region Members

        /// <summary>
        /// Holds the configured log path trimmed but still unexpanded; environment variables such
        /// as %temp% are only resolved by RealLogFile.
        /// </summary>
        static private string _logFile;

        private static bool _doLog;

        #endregion Members

        #region Properties

        public static string Username { get; set; }
        public static string FrontendUrl { get; set; }

        public static string Prefix { get; set; }

        public static string IdentityUrl { get; set; }

        public static string ClientId { get; set; }

        public static string ClientSecret { get; set; }

        public static string Scope { get; set; }

        public static string Password { get; set; }

        /// <summary>
        /// Only the LogFile setter changes this: it is true once the expanded path's directory
        /// exists and the file could be opened for appending, and false for an empty path or any
        /// exception.
        /// </summary>
        public static bool LogfileValid { get; private set; }
        public static string ProxyUser { get; set; }
        public static bool UseProxy { get; set; }
        public static string ProxyPassword { get; set; }
        public static string SubscriptionScope { get; set; }

        /// <summary>
        /// Defaults assigned here are the fallbacks LoadConfig passes to each attribute read, so an
        /// attribute missing from the configuration keeps these values.
        /// </summary>
        static GUIGlobals()
        {
            FrontendUrl = "https://frontend.example";
            IdentityUrl = "https://identity.example";
            ClientId = "<client-id>";
            ClientSecret = "<client-secret>";
            Scope = "sf:bpm";
            SubscriptionScope = "urn:usrexp:subscription";
            Prefix = "bpm/api/v1";
            ProxyUser = System.Environment.UserDomainName + "\\" + System.Environment.UserName;
            // Going through the setter means the type initializer already expands the path,
            // creates its directory and touches the file; a failure only leaves LogfileValid false
            // and does not abort initialization.
            LogFile = @"%temp%\GUIGlobals.log";
            ClearLogFile = false;
            DoLog = true;
        }

        public static string LogFile
        {
            get
            {
                return _logFile;
            }
            set
            {
                // Trimming before the comparison makes " a.log " and "a.log" the same value, so
                // such a reassignment does not trigger a new check.
                value = value == null ? value : value.Trim();   // avoid leading/trailing blanks in filename!
                // When the value is unchanged nothing runs and LogfileValid keeps its earlier
                // result, so reassigning the same path does not check again whether it has become
                // writable.
                if (!Object.Equals(_logFile, value))
                {
                    _logFile = value;
                    try
                    {
                        if (string.IsNullOrEmpty(value))
                        {
                            LogfileValid = false;
                            return;
                        }
                        if (String.IsNullOrEmpty(LogFile))
                        {
                            LogfileValid = false;
                            return;
                        }

                        // RealLogFile returns a fresh temp file name if expansion fails, so the
                        // probe may then run against that path instead of the configured one.
                        var expandLogFile = RealLogFile;
                        string p = Path.GetDirectoryName(expandLogFile);
                        Directory.CreateDirectory(p);
                        // Appending an empty string creates the file if it is missing and leaves
                        // existing content untouched, which makes it a write probe.
                        File.AppendAllText(expandLogFile, "");
                        LogfileValid = true;
                    }
                    catch
                    {
                        // Any exception counts as not writable: access denied, invalid characters,
                        // or a root path whose directory name is null so that CreateDirectory
                        // throws.
                        LogfileValid = false;
                    }
                }
            }
        }
        public static bool ClearLogFile { get; set; }

        public static bool DoLog
        {
            get { return _doLog; }
            set
            {
                _doLog = value;
            }
        }

        public static Brush BrushPageCaptionActive { get; set; }
        public static Brush BrushPageCaptionDone { get; set; }
        public static Brush BrushPageCaptionTodo { get; set; }

        /// <summary>
        /// Expands environment variables and makes the path absolute; for example
        /// "%temp%\GUIGlobals.log" becomes the user's temp folder plus "\GUIGlobals.log", and a
        /// relative path is resolved against the current directory.
        /// </summary>
        public static string RealLogFile
        {
            get
            {
                try
                {
                    return Path.GetFullPath(Environment.ExpandEnvironmentVariables(LogFile));
                }
                catch
                {
                    // Reached when LogFile is null or the path is invalid; Path.GetTempFileName
                    // creates a new empty file with a unique name on each call, so repeated
                    // failing reads return different paths.
                    return Path.GetTempFileName();
                }
            }
        }

        public static bool SaveUserName { get; set; }

        #endregion Properties

        #region Static function

        /// <summary>
        /// Gibt eine Bild-Ressource zurück.
        /// </summary>
        /// <param name="png">Dateiname der Bild-Ressource</param>
        /// <returns>Bild-Ressource als <see cref="ImageSource" /> zurück.</returns>
        private static ImageSource GetImageSource(string png)
        {
            var converter = new ImageSourceConverter();
            var asm = Assembly.GetAssembly(typeof(GUIGlobals));
            string image = string.Format("pack://application:,,,/{0};component/images/{1}", asm.FullName, png);
            return converter.ConvertFromString(image) as ImageSource;
        }

        #endregion Static function

        #region Public function

        public static void Init()
        {
        }

        /// <summary>
        /// Each attribute read receives the current value as its default, so only attributes
        /// present in the element change anything. LogFile is assigned before the deletion step
        /// below, so that step works on the newly loaded path.
        /// </summary>
        public static void LoadConfig(XmlElement xmlRoot)
        {
            FrontendUrl = XmlHelper.GetXmlAttributeValue(xmlRoot, "FrontendURL", FrontendUrl);
            IdentityUrl = XmlHelper.GetXmlAttributeValue(xmlRoot, "IdentityURL", IdentityUrl);
            Username = XmlHelper.GetXmlAttributeValue(xmlRoot, "Username", Username);
            LogFile = XmlHelper.GetXmlAttributeValue(xmlRoot, "LogFile", LogFile);
            DoLog = XmlHelper.GetXmlAttributeValue(xmlRoot, "DoLog", DoLog);

            ClearLogFile = XmlHelper.GetXmlAttributeValue(xmlRoot, "ClearLogFile", ClearLogFile);
            UseProxy = XmlHelper.GetXmlAttributeValue(xmlRoot, "UseProxy", UseProxy);
            ProxyUser = XmlHelper.GetXmlAttributeValue(xmlRoot, "ProxyUser", ProxyUser);

            Prefix = XmlHelper.GetXmlAttributeValue(xmlRoot, "Prefix", Prefix);

            ClientId = XmlHelper.GetXmlAttributeValue(xmlRoot, "ClientId", ClientId);
            ClientSecret = XmlHelper.GetXmlAttributeValue(xmlRoot, "ClientSecret", ClientSecret);
            Scope = XmlHelper.GetXmlAttributeValue(xmlRoot, "Scope", Scope);
            Password = XmlHelper.GetXmlAttributeValue(xmlRoot, "Password", Password);

            // The setter above may just have created an empty file at this path; deleting it does
            // not recompute LogfileValid. The path is only expanded, not made absolute, so a
            // relative path is resolved against the current directory.
            if (DoLog && ClearLogFile)
            {
                try
                {
                    var expandLogFile = Environment.ExpandEnvironmentVariables(LogFile);
                    if (File.Exists(expandLogFile))
                    {
                        File.Delete(expandLogFile);
                    }
                }
                catch
                {
                    ClearLogFile = true;
                }
            }

            var proxyUser = XmlHelper.GetXmlAttributeValue(xmlRoot, "ProxyUser", ProxyUser);
            if (!String.IsNullOrEmpty(proxyUser))
            {
                ProxyUser = proxyUser;
            }

            UseProxy = XmlHelper.GetXmlAttributeValue(xmlRoot, "UseProxy", UseProxy);

            SubscriptionScope = XmlHelper.GetXmlAttributeValue(xmlRoot, "SubscriptionScope", SubscriptionScope);
        }

        /// <summary>
        /// Writes the URLs, user name, logging flags and proxy settings; Prefix, ClientId,
        /// ClientSecret, Scope, Password and SubscriptionScope are read by LoadConfig but are not
        /// written here, so they come back only from the defaults or from what the element already
        /// holds.
        /// </summary>
        public static void SaveConfig(XmlElement xmlRoot)
        {
            XmlHelper.CreateXmlAttribute(xmlRoot, "FrontendURL", FrontendUrl);
            XmlHelper.CreateXmlAttribute(xmlRoot, "IdentityURL", IdentityUrl);
            XmlHelper.CreateXmlAttribute(xmlRoot, "Username", Username);
            XmlHelper.CreateXmlAttribute(xmlRoot, "LogFile", LogFile);
            XmlHelper.CreateXmlAttribute(xmlRoot, "DoLog", DoLog);

            XmlHelper.CreateXmlAttribute(xmlRoot, "ClearLogFile", ClearLogFile);
            XmlHelper.CreateXmlAttribute(xmlRoot, "UseProxy", UseProxy);
            XmlHelper.CreateXmlAttribute(xmlRoot, "ProxyUser", ProxyUser);
        }


        #endregion Public function
        #region check and uncheck password
        private static string Check(string a)
        {
            if (string.IsNullOrEmpty(a))
                return a;

            try
            {
                var arr = Convert.FromBase64String(a);
                a = System.Text.Encoding.UTF8.GetString(arr);
            }
            catch (FormatException) { }

            char[] chars = a.ToCharArray();
            char[] res = new char[a.Length / 2];

            for (int i = 0; i < a.Length / 2; i++)
            {
                short j = (short)chars[i * 2 + 1];
                if (chars[i * 2] == '0')
                {
                    res[i] = (char)(j - 16);
                }
                if (chars[i * 2] == 'e')
                {
                    res[i] = (char)(j - 33);
                }
                if (chars[i * 2] == ' ')
                {
                    res[i] = (char)(j - 65);
                }
            }

            return new string(res);
        }
        private static string Uncheck(string a)
        {
            if (string.IsNullOrEmpty(a))
                return a;

            char[] ar = a.ToCharArray();
            string b = "";

            char[] newArr = new char[a.Length * 2];

            Random r = new Random(3);
            for (int i = 0; i < a.Length; ++i)
            {
                short swp = (short)ar[i];
                int rnd = r.Next(0, 2);
                if (rnd == 0)
                {
                    newArr[i * 2] += '0';
                    newArr[i * 2 + 1] = (char)(swp + 16);
                }
                else if (rnd == 1)
                {
                    newArr[i * 2] += 'e';
                    newArr[i * 2 + 1] = (char)(swp + 33);
                }
                else if (rnd == 2)
                {
                    newArr[i * 2] += ' ';
                    newArr[i * 2 + 1] = (char)(swp + 65);
                }
            }

            try
            {
                b = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(new string(newArr)));
            }
            catch (FormatException) { }

            if (string.IsNullOrEmpty(b))
                return new string(newArr);

            return b;
        }

        #endregion

    }
}
