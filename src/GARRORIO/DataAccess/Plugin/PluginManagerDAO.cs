using System;
using System.Collections;
using System.IO;
using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.DataAccess;

namespace GARRORIO.DataAccess.Plugin
{
	/// <summary>
	/// Finder guidens plugins: konfigurationsfilerne i en mappe, de interne start- og slutplugins og
	/// dummy-plugins for de plugins, et eksisterende datavarehus bruger.
	/// </summary>
	public class PluginManagerDAO : IPluginManagerDAO
	{
		private const string INTERNAL_PLUGINS_ASSEMBLY = "GARRORIO.InternalPlugins";
		private const string IXRAVIA_ASSEMBLY = "GARRORIO.IxraVia";

		private PluginDAO _pluginDAO;

		#region Constructors
		public PluginManagerDAO()
		{
			_pluginDAO = new PluginDAO();
		}
		#endregion

		public ArrayList InitializeIxraViaInFolder(string pluginFolderName, string pluginSchemaFolderName, GARRORIOState state)
		{
			ArrayList plugins = new ArrayList();
			foreach (GARRORIOPluginInfo pluginInfo in InitializeThirdPartyPluginsInFolder(pluginFolderName, pluginSchemaFolderName))
			{
				// The internal plugins' config files lie in the same folder.
				if (pluginInfo.PluginType == PluginType.TALRENIX)
				{
					plugins.Add(_pluginDAO.InstanciatePlugin(pluginInfo, state));
				}
			}
			return plugins;
		}

		/// <summary>
		/// Infoerne fra alle gyldige konfigurationsfiler i mappen og dens undermapper, sorteret
		/// efter filnavn; en manglende mappe giver en tom liste.
		/// </summary>
		public ArrayList InitializeThirdPartyPluginsInFolder(string pluginFolderName, string pluginSchemaFolderName)
		{
			ArrayList pluginInfos = new ArrayList();
			string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, pluginFolderName);
			if (Directory.Exists(folder))
			{
				string[] files = Directory.GetFiles(folder, "*." + Const.PLUGIN_CONFIG_FILE_EXTENSION, SearchOption.AllDirectories);
				Array.Sort(files, StringComparer.OrdinalIgnoreCase);
				foreach (string file in files)
				{
					FileInfo fileInfo = new FileInfo(file);
					if (_pluginDAO.IsPluginModuleConfigFile(fileInfo, pluginSchemaFolderName))
					{
						pluginInfos.Add(_pluginDAO.ReadPluginInfo(fileInfo, pluginSchemaFolderName));
					}
				}
			}
			return pluginInfos;
		}

		public ILDVPlugin InitializeInternalStartPlugin(GARRORIOState state)
		{
			return InitializeInternalPlugin(PluginType.InternalStart, state);
		}

		public ILDVPlugin InitializeInternalEndPlugin(GARRORIOState state)
		{
			return InitializeInternalPlugin(PluginType.InternalEnd, state);
		}

		/// <summary>
		/// Opretter den interne plugin, hvis konfigurationsfil i setup-mappen har pluginTypen; den
		/// interne plugin tager kun state, og filens oplysninger sættes på dens plugininfo.
		/// </summary>
		private ILDVPlugin InitializeInternalPlugin(PluginType pluginType, GARRORIOState state)
		{
			foreach (GARRORIOPluginInfo info in InitializeThirdPartyPluginsInFolder(Configuration.SetupFolderName, Configuration.PluginSchemaFolderName))
			{
				if (info.PluginType == pluginType)
				{
					ILDVPlugin plugin = (ILDVPlugin)Activator.CreateInstance(INTERNAL_PLUGINS_ASSEMBLY, info.ClassFullName, false, 0, null, new object[] { state }, null, null).Unwrap();
					if (plugin.PluginInfo == null)
					{
						plugin.PluginInfo = info;
					}
					else
					{
						// The plugin's own info may already be handed to its dialogs.
						plugin.PluginInfo.ClassName = info.ClassName;
						plugin.PluginInfo.Namespace = info.Namespace;
						plugin.PluginInfo.IdentityName = info.IdentityName;
						plugin.PluginInfo.DisplayName = info.DisplayName;
						plugin.PluginInfo.PluginType = info.PluginType;
						plugin.PluginInfo.AlwaysChosen = info.AlwaysChosen;
						plugin.PluginInfo.PluginFolderName = info.PluginFolderName;
						plugin.PluginInfo.PluginConfigEDVXMLFileLocation = info.PluginConfigEDVXMLFileLocation;
						plugin.PluginInfo.PluginConfigDMXMLFileLocation = info.PluginConfigDMXMLFileLocation;
					}
					return plugin;
				}
			}
			throw new GARRORIO.Common.Exceptions.FatalSystemException("Der er ingen plugin-konfigurationsfil med plugin_type " + pluginType + " i mappen " + Configuration.SetupFolderName + ".");
		}

		/// <summary>
		/// En plugin valgt som konfigurationsfil giver infoen fra filen; en SQL-fil er selv infoen.
		/// </summary>
		public ArrayList InitializeThirdPartyPlugin(ILDVPluginInfo pluginInfo, string pluginSchemaFolderName)
		{
			ArrayList pluginInfos = new ArrayList();
			if (pluginInfo.PluginType == PluginType.OEG)
			{
				pluginInfos.Add(_pluginDAO.ReadPluginInfo(new FileInfo(pluginInfo.Filename), pluginSchemaFolderName));
			}
			else
			{
				pluginInfos.Add(pluginInfo);
			}
			return pluginInfos;
		}

		/// <summary>
		/// En dummy-plugin for hver plugin, EDV'en bruger, og som ikke er blandt plugins.
		/// </summary>
		public ArrayList InitializeDummyPlugins(IList plugins, ISQLServer sqlServer, GARRORIOState state)
		{
			ArrayList identities = new ArrayList();
			foreach (ILDVPlugin plugin in plugins)
			{
				identities.Add(plugin.PluginInfo.IdentityName);
			}

			ArrayList dummyPlugins = new ArrayList();
			Hashtable usedPlugins = sqlServer.DatabaseEDV.ExecuteWithResults(Const.SQL_SYSTEM_HENTDATABASEINFO);
			foreach (DictionaryEntry row in usedPlugins)
			{
				string identity = Convert.ToString(((Hashtable)row.Value)["Plugin"]);
				if (identity != "" && !identities.Contains(identity))
				{
					identities.Add(identity);
					GARRORIOPluginInfo pluginInfo = new GARRORIOPluginInfo();
					pluginInfo.IdentityName = identity;
					pluginInfo.DisplayName = identity;
					pluginInfo.PluginType = PluginType.TALRENIX;
					dummyPlugins.Add(Activator.CreateInstance(IXRAVIA_ASSEMBLY, "GARRORIO.IxraVia.DummyPlugin.DummyPlugin", false, 0, null, new object[] { pluginInfo, state }, null, null).Unwrap());
				}
			}
			return dummyPlugins;
		}
	}
}
