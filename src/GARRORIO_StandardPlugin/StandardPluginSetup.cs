/*
 * Reads a plugin's XML setup file and exposes its settings, each kept as the raw string from the
 * file and turned into a text, flag or size with a fallback by its getter. GetStandardPluginSetup
 * builds the file path from the plugin name and folder, parses the file and returns a new
 * populated instance. The instance it is called on is not changed, so callers create an empty one
 * just to call it. Absent settings leave fields null, which most getters map to defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GARRORIO_StandardPlugin
{
    /// <summary>
    /// Setup that makes it possible to configure the layout of the Standard-plugin.
    /// Through a xml-file named StandardPluginSetup.xml in the configuration-folder.
    /// </summary>
    public class StandardPluginSetup
    {
        /// <summary>
        /// The word Standard in this name is replaced by the plugin name, so the plugin Sales reads
        /// SalesPluginSetup.xml.
        /// </summary>
        private const string STANDARDPLUGIN_SETUP_FILE = "StandardPluginSetup.xml";

        public StandardPluginSetup() { }

        /// <summary>
        /// Indified database objects that must be present in a database
        /// </summary>
        private string _databaseObjectsForIdentifyingDatabase;
        /// <summary>
        /// Returned raw and possibly null; the data set helper splits it on commas.
        /// </summary>
        public string DatabaseObjectsForIdentifyingDatabase
        {
            get { return _databaseObjectsForIdentifyingDatabase; }
        }

        /// <summary>
        /// Select statements
        /// </summary>
        private string _selectForIndentifyingDataset;
        /// <summary>
        /// Returned raw with no default; the helper runs it after a use statement for each matching
        /// database.
        /// </summary>
        public string SelectForIndentifyingDataset
        {
            get { return _selectForIndentifyingDataset; }
        }

        /// <summary>
        /// Datasource in test mode
        /// Information needed if test mode is on
        /// </summary>
        private string _dataSetSourceInfoForTest_UseTestSettings;
        /// <summary>
        /// Stays false unless the attribute parses as a boolean: "true" or "False" are read
        /// case-insensitively, while "1" or "yes" make Convert.ToBoolean throw and fall back to
        /// false. When true, the dialog lists one test entry instead of scanning the server.
        /// </summary>
        public bool DataSetSourceInfoForTest_UseTestSettings
        {
            get
            {
                if (string.IsNullOrEmpty(_dataSetSourceInfoForTest_UseTestSettings))
                {
                    return false;
                }
                try
                {
                    return Convert.ToBoolean(_dataSetSourceInfoForTest_UseTestSettings);
                }
                catch
                {
                    return false;
                }
            }
        }

        private string _dataSetSourceInfoForTest_DatabaseName;
        /// <summary>
        /// Test-mode names have no defaults, so an absent attribute gives null.
        /// </summary>
        public string DataSetSourceInfoForTest_DatabaseName
        {
            get { return _dataSetSourceInfoForTest_DatabaseName; }
        }

        private string _dataSetSourceInfoForTest_DataSetSourceName;
        public string DataSetSourceInfoForTest_DataSetSourceName
        {
            get { return _dataSetSourceInfoForTest_DataSetSourceName; }
        }


        /// <summary>
        /// Show logo
        /// </summary>
        private string _showLogoFile;
        /// <summary>
        /// An absent or empty file name becomes string.Empty rather than null.
        /// </summary>
        public string ShowLogoFile
        {
            get
            {
                if (string.IsNullOrEmpty(_showLogoFile))
                {
                    return string.Empty;
                }

                return _showLogoFile;
            }
        }

        private string _showLogoXSize;
        /// <summary>
        /// Defaults to 50 when empty or unparseable: "abc" throws FormatException and "9999999999"
        /// throws OverflowException, both giving 50, while "-5" passes through as -5.
        /// </summary>
        public int ShowLogoXSize
        {
            get
            {
                if (string.IsNullOrEmpty(_showLogoXSize))
                {
                    return 50;
                }

                try
                {
                    return Convert.ToInt32(_showLogoXSize);
                }
                catch
                {
                    return 50;
                }
            }
        }

        private string _showLogoYSize;
        /// <summary>
        /// Same rule as ShowLogoXSize, with its own fallback of 50.
        /// </summary>
        public int ShowLogoYSize
        {
            get
            {
                if (string.IsNullOrEmpty(_showLogoYSize))
                {
                    return 50;
                }
                try
                {
                    return Convert.ToInt32(_showLogoYSize);
                }
                catch
                {
                    return 50;
                }
            }
        }


        /// <summary>
        /// Text in dialog
        /// </summary>
        private string _dialogHeadingText;
        /// <summary>
        /// The text getters share one rule: null or empty in the file gives a built-in Danish text,
        /// and any other value is used as is.
        /// </summary>
        public string DialogHeadingText
        {
            get
            {
                if (string.IsNullOrEmpty(_dialogHeadingText))
                {
                    return "StandardPlugin - vælg datasæt";
                }

                return _dialogHeadingText;
            }
        }

        private string _dialogExplanationText;
        public string DialogExplanationText
        {
            get
            {
                if (string.IsNullOrEmpty(_dialogExplanationText))
                {
                    return "StandardPlugin - Vælg de datasæt, der skal med i datavarehuset";
                }

                return _dialogExplanationText;
            }
        }

        private string _leftDataGridHeadingText;
        public string LeftDataGridHeadingText
        {
            get
            {
                if (string.IsNullOrEmpty(_leftDataGridHeadingText))
                {
                    return "Datasæt på den valgte server";
                }

                return _leftDataGridHeadingText;
            }
        }

        private string _rightDataGridHeadingText;
        public string RightDataGridHeadingText
        {
            get
            {
                if (string.IsNullOrEmpty(_rightDataGridHeadingText))
                {
                    return "Valgte datasæt";
                }

                return _rightDataGridHeadingText;
            }
        }


        /// <summary>
        /// Show help window
        /// </summary>
        private string _showHelpWindow;
        /// <summary>
        /// Parsed like the test-mode flag, so ContainsHelp is false when this setting is absent or
        /// not a boolean string.
        /// </summary>
        public bool ShowHelpWindow
        {
            get
            {
                if (string.IsNullOrEmpty(_showHelpWindow))
                {
                    return false;
                }

                try
                {
                    return Convert.ToBoolean(_showHelpWindow);
                }
                catch
                {
                    return false;
                }
            }
        }

        private string _helpWindowText;
        public string HelpWindowText
        {
            get
            {
                if (string.IsNullOrEmpty(_helpWindowText))
                {
                    return "Ingen angivelse af hjælpetekst i setup-fil.";
                }

                return _helpWindowText;
            }
        }




        /// <summary>
        /// Reads the setup-file and populated the object
        /// </summary>
        /// <param name="pluginName">Name of plugin</param>
        /// <param name="pluginFolderName">Path to plugin</param>
        /// <returns>The populated object</returns>


        public StandardPluginSetup GetStandardPluginSetup(string pluginName, string pluginFolderName)
        {
            // Example: folder Plugins\Sales with plugin Sales gives
            // Plugins\Sales\bin\SalesPluginSetup.xml.
            string standardPluginSetup_FilePath = System.IO.Path.Combine(System.IO.Path.Combine(pluginFolderName, "bin"), STANDARDPLUGIN_SETUP_FILE.Replace("Standard", pluginName));

            var standardPluginSetupList = new List<StandardPluginSetup>();
            // Returned unchanged, with every field null, when the query yields nothing.
            var standardPluginSetup = new StandardPluginSetup();

            try
            {
                // The nested froms form a cross join. A result exists only if the root is named
                // standardPluginSetup and holds databaseSetup with a dataSetSourceInfoForTest
                // child, dialogSetup and helpWindowSetup; if any is absent the list is empty.
                // Repeated sections yield several combinations, and only the first is kept.
                standardPluginSetupList = (from sps in XDocument.Load(standardPluginSetup_FilePath).Elements("standardPluginSetup")
                                           from dbs in sps.Elements("databaseSetup")
                                           from dbsTest in dbs.Elements("dataSetSourceInfoForTest")
                                           from dis in sps.Elements("dialogSetup")
                                           from hlp in sps.Elements("helpWindowSetup")

                                           select new StandardPluginSetup
                                           {
                                               // Casting an absent XElement or XAttribute to string
                                               // gives null, so an absent setting leaves its field
                                               // null instead of throwing.
                                               _databaseObjectsForIdentifyingDatabase = (string)dbs.Element("databaseObjectsForIdentifyingDatabase"),
                                               _selectForIndentifyingDataset = (string)dbs.Element("selectForIndentifyingDataset"),

                                               _dataSetSourceInfoForTest_UseTestSettings = (string)dbsTest.Attribute("UseTestSettings"),
                                               _dataSetSourceInfoForTest_DatabaseName = (string)dbsTest.Attribute("DatabaseName"),
                                               _dataSetSourceInfoForTest_DataSetSourceName = (string)dbsTest.Attribute("DataSetSourceName"),

                                               _showLogoFile = (string)dis.Element("showLogoFileName"),
                                               _showLogoXSize = (string)dis.Element("showLogoFileName").Attribute("xSize"),
                                               _showLogoYSize = (string)dis.Element("showLogoFileName").Attribute("ySize"),
                                               _dialogHeadingText = (string)dis.Element("dialogHeadingText"),
                                               _dialogExplanationText = (string)dis.Element("dialogExplanationText"),
                                               _leftDataGridHeadingText = (string)dis.Element("leftDataGridHeadingText"),
                                               _rightDataGridHeadingText = (string)dis.Element("rightDataGridHeadingText"),

                                               _showHelpWindow = (string)hlp.Element("showHelpWindow"),
                                               _helpWindowText = (string)hlp.Element("helpWindowText")
                                           }
                                    ).ToList();

                if (standardPluginSetupList.Count >= 1)
                {
                    standardPluginSetup = standardPluginSetupList.First();
                }
            }
            catch (Exception e)
            {

                // Any load, parse or query failure, including a missing file, is rethrown with the
                // file path and the original message, but without the inner exception attached.
                throw new ApplicationException(string.Format("StandardPluginSetup().ReadSetupFile(): {0} {1}", standardPluginSetup_FilePath, e.Message));
            }

            return standardPluginSetup;
        }

    }
}
