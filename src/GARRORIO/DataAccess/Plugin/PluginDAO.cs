/*
 * Reads plug-in configuration files into GARRORIOPluginInfo objects and creates plug-ins from
 * them. Each read loads the file through a validating reader, so a file that breaks the schema
 * fails at load. IsPluginModuleConfigFile turns those failures into false, while ReadPluginInfo
 * lets them throw. ReadPluginInfo fills Filename from the assembly element and InstanciatePlugin
 * loads that file, so a plug-in info has to be read before the plug-in can be created. The class
 * keeps no state between calls.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.DataAccess;

namespace GARRORIO.DataAccess.Plugin
{
	/// <summary>
	/// Læser en plugin-konfigurationsfil (&lt;navn&gt;.plugin.config, tjekket mod plugin.config.xsd) og
	/// opretter pluginen fra dens assembly og klasse.
	/// </summary>
	public class PluginDAO : IPluginDAO
	{
		#region Constructors
		public PluginDAO()
		{
		}
		#endregion

		/// <summary>
		/// Opretter pluginen med konstruktøren (plugininfo, state); en assembly, der ikke ligger i
		/// pluginens bin-mappe, hentes fra programmets mappe.
		/// </summary>
		public ILDVPlugin InstanciatePlugin(GARRORIOPluginInfo pluginInfo, GARRORIOState state)
		{
			// For example, if Filename ends in "bin\Sales.dll" and that file does not exist,
			// Assembly.Load asks for the assembly named "Sales" instead.
			Assembly assembly = File.Exists(pluginInfo.Filename)
				? Assembly.LoadFrom(pluginInfo.Filename)
				: Assembly.Load(Path.GetFileNameWithoutExtension(pluginInfo.Filename));
			// Because throwOnError is true, an unknown class name throws instead of returning
			// null.
			Type pluginType = assembly.GetType(pluginInfo.ClassFullName, true);
			// The plug-in class needs a public constructor that takes (GARRORIOPluginInfo,
			// GARRORIOState); without one, CreateInstance throws MissingMethodException.
			return (ILDVPlugin)Activator.CreateInstance(pluginType, new object[] { pluginInfo, state });
		}

		/// <summary>
		/// Sand, når filen er en plugin-konfigurationsfil, der overholder skemaet i skemamappen.
		/// </summary>
		public bool IsPluginModuleConfigFile(FileInfo fileInfo, string pluginSchemaFolderName)
		{
			// The extension check ignores case, and a missing file fails here before any XML is
			// read.
			if (!fileInfo.Exists || !fileInfo.Name.EndsWith("." + Const.PLUGIN_CONFIG_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			// Only XmlException and XmlSchemaException, which includes validation errors, give
			// false; other failures, such as I/O errors, still propagate.
			try
			{
				LoadPluginConfig(fileInfo, pluginSchemaFolderName);
				return true;
			}
			catch (XmlException)
			{
				return false;
			}
			catch (XmlSchemaException)
			{
				return false;
			}
		}

		/// <summary>
		/// Læser plugin-elementet i konfigurationsfilen til en GARRORIOPluginInfo.
		/// </summary>
		public GARRORIOPluginInfo ReadPluginInfo(FileInfo fileInfo, string pluginSchemaFolderName)
		{
			XmlElement plugin = LoadPluginConfig(fileInfo, pluginSchemaFolderName).DocumentElement;
			string folder = fileInfo.DirectoryName;
			GARRORIOPluginInfo pluginInfo = new GARRORIOPluginInfo();

			pluginInfo.PluginFolderName = folder;
			pluginInfo.ClassName = plugin.GetAttribute(Const.PLUGIN_XML_ATTRIB_PLUGIN_CLASS);
			pluginInfo.DisplayName = plugin.GetAttribute(Const.PLUGIN_XML_ATTRIB_PLUGIN_TITLE);
			pluginInfo.IdentityName = plugin.GetAttribute(Const.PLUGIN_XML_ATTRIB_PLUGIN_IDENTITY);
			pluginInfo.Namespace = plugin.GetAttribute(Const.PLUGIN_XML_ATTRIB_PLUGIN_NAMESPACE);
			// GetAttribute returns an empty string for a missing attribute, so absent values come
			// through as "". The two flags are then parsed by ParseBool with false as its second
			// argument.
			pluginInfo.DefaultChosen = Functions.ParseBool(plugin.GetAttribute(Const.PLUGIN_XML_ATTRIB_PLUGIN_DEFAULT_CHOSEN), false);
			pluginInfo.AlwaysChosen = Functions.ParseBool(plugin.GetAttribute(Const.PLUGIN_XML_ATTRIB_PLUGIN_ALWAYS_CHOSEN), false);
			// Optional attributes are copied only when they are present, which leaves the info's
			// own values in place otherwise.
			if (plugin.HasAttribute(Const.PLUGIN_XML_ATTRIB_PLUGIN_MANUFACTOR))
			{
				pluginInfo.Manufactor = plugin.GetAttribute(Const.PLUGIN_XML_ATTRIB_PLUGIN_MANUFACTOR);
			}
			if (plugin.HasAttribute(Const.PLUGIN_XML_ATTRIB_PLUGIN_VERSION))
			{
				pluginInfo.Version = plugin.GetAttribute(Const.PLUGIN_XML_ATTRIB_PLUGIN_VERSION);
			}
			if (plugin.HasAttribute(Const.PLUGIN_XML_ATTRIB_PLUGIN_XML_FILE_PATH))
			{
				// Én script-XML rummer både EDV- og datamartdelen.
				string configFile = Path.Combine(folder, plugin.GetAttribute(Const.PLUGIN_XML_ATTRIB_PLUGIN_XML_FILE_PATH));
				pluginInfo.PluginConfigEDVXMLFileLocation = configFile;
				pluginInfo.PluginConfigDMXMLFileLocation = configFile;
			}
			if (plugin.HasAttribute(Const.PLUGIN_XML_ATTRIB_PLUGIN_PLUGIN_TYPE))
			{
				// Parsing ignores case, and a name that is not a PluginType member throws
				// ArgumentException.
				pluginInfo.PluginType = (PluginType)Enum.Parse(typeof(PluginType), plugin.GetAttribute(Const.PLUGIN_XML_ATTRIB_PLUGIN_PLUGIN_TYPE), true);
			}

			// GetElementsByTagName searches all descendants, not only direct children, so matching
			// elements inside modules are collected too.
			foreach (XmlElement infoProperty in plugin.GetElementsByTagName(Const.PLUGIN_XML_NODE_INFO_PROPERTY))
			{
				string name = infoProperty.GetAttribute(Const.PLUGIN_XML_ATTRIB_INFO_PROPERTY_NAME);
				pluginInfo.AddInfoData(name, infoProperty.GetAttribute(Const.PLUGIN_XML_ATTRIB_INFO_PROPERTY_VALUE));
				// Forespørgslen, der giver et datasæts dimensioner (kolonnen Code), er pluginens egenskab.
				if (name == "DataSetDimensionSetSQL")
				{
					pluginInfo.DataSetDimensionSetSQL = infoProperty.GetAttribute(Const.PLUGIN_XML_ATTRIB_INFO_PROPERTY_VALUE);
				}
				// Om pluginens datasæts dimensioner kommer med i kuberne (SSAS-siden viser kun dem fra kubekilder).
				if (name == "CubeSource")
				{
					pluginInfo.CubeSource = Functions.ParseBool(infoProperty.GetAttribute(Const.PLUGIN_XML_ATTRIB_INFO_PROPERTY_VALUE), false);
				}
				// A property counts as persistable unless its persistable attribute parses as
				// false.
				if (!Functions.ParseBool(infoProperty.GetAttribute(Const.PLUGIN_XML_ATTRIB_INFO_PROPERTY_PERSISTABLE), true))
				{
					pluginInfo.NonPersistableInfo.Add(name);
				}
			}
			// Each assembly element overwrites Filename, so with several the last one wins, and
			// with none Filename keeps its prior value.
			foreach (XmlElement assembly in plugin.GetElementsByTagName(Const.PLUGIN_XML_NODE_ASSEMBLY))
			{
				pluginInfo.Filename = Path.Combine(Path.Combine(folder, Const.PLUGIN_BIN_FOLDER_NAME), assembly.GetAttribute(Const.PLUGIN_XML_ATTRIB_ASSEMBLY_FILENAME));
			}
			// Pluginens moduler, som guiden viser under pluginen og gemmer i datavarehuset, med deres standardroller.
			foreach (XmlElement module in plugin.GetElementsByTagName("module"))
			{
				// Each module gets a fresh role list, so modules do not share roles.
				System.Collections.ArrayList defaultRoles = new System.Collections.ArrayList();
				foreach (XmlElement role in module.GetElementsByTagName("role"))
				{
					defaultRoles.Add(new GARRORIO.Domain.InfoClasses.RoleInfo(role.InnerText.Trim()));
				}
				pluginInfo.PluginModuleInfos.Add(new GARRORIO.Domain.Common.GARRORIOPluginModuleInfo(module.GetAttribute(Const.PLUGIN_XML_ATTRIB_PLUGIN_TITLE),
					module.GetAttribute(Const.PLUGIN_XML_ATTRIB_PLUGIN_IDENTITY), null,
					Functions.ParseBool(module.GetAttribute(Const.PLUGIN_XML_ATTRIB_PLUGIN_DEFAULT_CHOSEN), false),
					Functions.ParseBool(module.GetAttribute(Const.PLUGIN_XML_ATTRIB_PLUGIN_ALWAYS_CHOSEN), false), defaultRoles));
			}
			foreach (XmlElement dependency in plugin.GetElementsByTagName(Const.PLUGIN_XML_NODE_DEPENDENCY))
			{
				pluginInfo.Dependencies.Add(dependency.InnerText.Trim());
			}
			return pluginInfo;
		}

		private XmlDocument LoadPluginConfig(FileInfo fileInfo, string pluginSchemaFolderName)
		{
			// No ValidationEventHandler is set, so the first schema error throws during Load as an
			// XmlSchemaValidationException.
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.ValidationType = ValidationType.Schema;
			// A null target namespace means the namespace is taken from the schema file, which is
			// found in the schema folder under the program folder.
			settings.Schemas.Add(null, Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, pluginSchemaFolderName), Const.PLUGIN_XML_SCHEMA_FILE_NAME));
			XmlDocument document = new XmlDocument();
			using (XmlReader reader = XmlReader.Create(fileInfo.FullName, settings))
			{
				document.Load(reader);
			}
			return document;
		}
	}
}
