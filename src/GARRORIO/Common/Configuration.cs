/*
 * Exposes the program's appSettings values as static properties that read ConfigurationManager on
 * every access. Nothing is cached, so a change to the loaded settings shows up at the next read. A
 * key missing from the file gives null for every string property; only DebugInfo turns its value
 * into a bool.
 */
using System.Configuration;

namespace GARRORIO.Common
{
    /// <summary>
    /// Programmets indstillinger fra app-konfigurationsfilen (appSettings); hver egenskab læser
    /// nøglen af samme navn.
    /// </summary>
    public static class Configuration
    {
        /// <summary>
        /// Viser fejlenes detaljer, når nøglen er "true".
        /// </summary>
        public static bool DebugInfo
        {
            // The raw string, which is null when the key is absent, goes to Functions.ParseBool
            // together with false.
            get { return Functions.ParseBool(ConfigurationManager.AppSettings["DebugInfo"], false); }
        }

        /// <summary>
        /// None of the four button titles has a fallback here, so a caller receives null when the
        /// key is missing.
        /// </summary>
        public static string CancelButtonTitle
        {
            get { return ConfigurationManager.AppSettings["CancelButtonTitle"]; }
        }

        public static string NextButtonTitle
        {
            get { return ConfigurationManager.AppSettings["NextButtonTitle"]; }
        }

        public static string PreviousButtonTitle
        {
            get { return ConfigurationManager.AppSettings["PreviousButtonTitle"]; }
        }

        public static string FinishButtonTitle
        {
            get { return ConfigurationManager.AppSettings["FinishButtonTitle"]; }
        }

        /// <summary>
        /// SoftVersion and HardVersion are plain strings; nothing here compares or parses them.
        /// </summary>
        public static string SoftVersion
        {
            get { return ConfigurationManager.AppSettings["SoftVersion"]; }
        }

        public static string HardVersion
        {
            get { return ConfigurationManager.AppSettings["HardVersion"]; }
        }

        public static string SetupFolderName
        {
            get { return ConfigurationManager.AppSettings["SetupFolderName"]; }
        }

        public static string PluginFolderName
        {
            get { return ConfigurationManager.AppSettings["PluginFolderName"]; }
        }

        /// <summary>
        /// PluginDAO combines its pluginSchemaFolderName argument with the program folder, so a
        /// value used there is read as relative to that folder.
        /// </summary>
        public static string PluginSchemaFolderName
        {
            get { return ConfigurationManager.AppSettings["PluginSchemaFolderName"]; }
        }

        /// <summary>
        /// This is returned as a string, not a bool, so each caller decides how to read it.
        /// </summary>
        public static string ADLegacyMode
        {
            get { return ConfigurationManager.AppSettings["ADLegacyMode"]; }
        }

        /// <summary>
        /// The URL and folder settings are passed on unchecked, so any validation falls to the
        /// callers.
        /// </summary>
        public static string GARRORIOOvervaagningsURL
        {
            get { return ConfigurationManager.AppSettings["GARRORIOOvervaagningsURL"]; }
        }

        public static string GARRORIOAutoOpdateringsURL
        {
            get { return ConfigurationManager.AppSettings["GARRORIOAutoOpdateringsURL"]; }
        }

        public static string GARRORIOAutoOpdateringsMappe
        {
            get { return ConfigurationManager.AppSettings["GARRORIOAutoOpdateringsMappe"]; }
        }

        /// <summary>
        /// Like ADLegacyMode, these two flags stay strings.
        /// </summary>
        public static string GARRORIOAutoOpdateringUdfoer
        {
            get { return ConfigurationManager.AppSettings["GARRORIOAutoOpdateringUdfoer"]; }
        }

        public static string GARRORIOAutoOpdateringDebug
        {
            get { return ConfigurationManager.AppSettings["GARRORIOAutoOpdateringDebug"]; }
        }

        /// <summary>
        /// The raw string from the file is handed out as it is; no formatting of the value, such as
        /// removing spaces, is done here.
        /// </summary>
        public static string ThumbPrint
        {
            get { return ConfigurationManager.AppSettings["ThumbPrint"]; }
        }

        public static string ContactInfoPurpose
        {
            get { return ConfigurationManager.AppSettings["ContactInfoPurpose"]; }
        }

        public static string ContactInfoHostingSuppliers
        {
            get { return ConfigurationManager.AppSettings["ContactInfoHostingSuppliers"]; }
        }

        public static string ContactInfoDebugPurpose
        {
            get { return ConfigurationManager.AppSettings["ContactInfoDebugPurpose"]; }
        }

        public static string ContactInfoDebugContactMobile
        {
            get { return ConfigurationManager.AppSettings["ContactInfoDebugContactMobile"]; }
        }

        /// <summary>
        /// The last two settings follow the same pattern and return a raw string or null.
        /// </summary>
        public static string WebKonfigurationWebServerURL
        {
            get { return ConfigurationManager.AppSettings["WebKonfigurationWebServerURL"]; }
        }

        public static string WebKonfigurationWebServerMappe
        {
            get { return ConfigurationManager.AppSettings["WebKonfigurationWebServerMappe"]; }
        }
    }
}
