/*
 * Wraps one XML version config file: it loads a VersionConfig through the base ConfigXMLHelper
 * reader and writes it back through the base creator. Both constructors pass the location to the
 * base and load straight away, so DatasourceVersionConfig is filled right after construction. It
 * can be replaced before SaveConfig writes it to any location.
 */
using GARRORIO.Common;

namespace GARRORIO.IxraVia.VersionConfig
{
	public class DatasourceVersionConfigHelper : ConfigXMLHelper
	{

		#region Private variabler

		/// <summary>
		/// Holds the deserialized config; each LoadConfig call overwrites it.
		/// </summary>
		private VersionConfig _config;

		#endregion

		#region Public egenskaber

		public VersionConfig DatasourceVersionConfig
		{
			get {return _config;}
			set {_config = value;}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Konstruerer ConfigXMLHelper instansen og indlæser konfigurationen.
		/// </summary>
		/// <param name="fileName">Filnavnet på denne konfigurationsfil.</param>
		/// <param name="filePath">Filstien til denne konfigurationsfil.</param>
		/// <param name="rootPath">Rodstien til denne konfigurationsfil.</param>
		public DatasourceVersionConfigHelper(string fileName, string filePath, string rootPath)
			: base(fileName, filePath, rootPath)
		{
			LoadConfig();
		}

		/// <summary>
		/// Loads exactly as the three-argument constructor does.
		/// </summary>
		public DatasourceVersionConfigHelper(string fileName, string filePath, string rootPath, string datamartName)
			: base(fileName, filePath, rootPath)
		{
			LoadConfig();
		}

		#endregion

		#region Public methods

		public void LoadConfig()
		{
			// Reads from the file name, path and root stored by the base constructor and casts the
			// result to VersionConfig.
			this._config = (VersionConfig)base.ReadConfig(typeof (VersionConfig), _fileName, _filePath, _rootPath);
		}

		public void SaveConfig(string fileName, string filePath, string rootPath, string datamartName)
		{
			// Writes the current _config to the location given here, which may differ from the one
			// it was loaded from.
			base.CreateConfig(_config, fileName, filePath, rootPath);
		}

		#endregion

	}
}
