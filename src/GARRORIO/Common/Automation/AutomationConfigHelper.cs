/*
 * Loads an AutomationConfig from an XML file through the ConfigXMLHelper base class and writes it
 * back. Both constructors load at once, and LoadConfig runs InitConfig after deserializing so the
 * dialog and plugin indexes are ready for lookups. Assigning AutomationConfig directly skips that
 * step, so a replacement object needs its own InitConfig call before GetDialogConfig is used.
 */
using System.Xml.Serialization;
using System.Xml.Schema;

namespace GARRORIO.Common.Automation {
    public class AutomationConfigHelper: ConfigXMLHelper{
        private AutomationConfig _config;

        public AutomationConfig AutomationConfig
        {
            get { return _config; }
            set { _config = value; }
        }

	    public AutomationConfigHelper(string fileName, string filePath, string rootPath) : base(fileName, filePath, rootPath) {
            LoadConfig();
	    }

	    public AutomationConfigHelper(string fileName, string filePath, string rootPath, string datamartName) : base(fileName, filePath, rootPath) {
            LoadConfig();
	    }

        public void LoadConfig()
        {
            this._config = (AutomationConfig) ReadConfig(typeof(AutomationConfig), this._fileName, this._filePath, this._rootPath);
            this._config.InitConfig();
        }

        public void SaveConfig(string fileName, string filePath, string rootPath, string datamartName) {
            CreateConfig(_config, fileName, filePath, rootPath);
        }
    }
}
