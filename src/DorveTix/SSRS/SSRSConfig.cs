/*
 * Holds a report-server configuration of folders, data sources and plugin modules, read from XML,
 * plus a folder index keyed by full path. initTraverseConfig must run first. It puts the
 * DatamartName token in place of the datamart name in data source names, keys a root folder by the
 * parent path, and fills FolderIndex and the top-level module list. addChildFolder, Merge and
 * CleanUp then work through FolderIndex. Before saving, CleanUp also puts the token back into
 * report data source references.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

using DorveTix.SSRS.ReportService2005;
using GARRORIO.Common;

namespace DorveTix.SSRS
{
	[XmlRoot("SSRSConfig", IsNullable = false)]
	public class SSRSConfig : ElementObject
	{
		/// <summary>
		/// Not serialized; initTraverseConfig appends the modules returned by each top-level
		/// folder's traversal, and Merge appends the source's list.
		/// </summary>
		[XmlIgnore]
		public ArrayList pluginModuleList = new ArrayList();
		/// <summary>
		/// Maps full path to Folder; it stays null until initTraverseConfig runs, so every method
		/// that reads it needs that call first.
		/// </summary>
		[XmlIgnore]
		public Hashtable FolderIndex;
		[XmlAttribute("datasource_path")]
		public string dataSourcePath;
		[XmlArray("FolderList")]
		public Folder[] folderList;
		[XmlArray("DataSourceList")]
		public DataSource[] dataSourceList;
		private const string _DatamartName = "[DatamartNavn]";
		public string DatamartName
		{
			get { return _DatamartName; }
		}

		/// <summary>
		/// Lists plugin IDs in first-seen order: top-level folders' own lists first, then the
		/// collected list. Contains compares with Equals, so each ID appears once; folderList must
		/// not be null.
		/// </summary>
		public ArrayList DistinctPlugin()
		{
			ArrayList result = new ArrayList();
			foreach (Folder folder in folderList)
			{
				foreach (Module pm in folder.pluginModuleList)
				{
					if (!result.Contains(pm.pluginID))
					{
						result.Add(pm.pluginID);
					}
				}
			}
			foreach (Module pm in pluginModuleList)
			{
				if (!result.Contains(pm.pluginID))
				{
					result.Add(pm.pluginID);
				}
			}
			return result;
		}
		/// <summary>
		/// Keys are "pluginID:moduleID", so plugin "A" with modules "1" and "2" yields "A:1" and
		/// "A:2", while a repeated pair is kept once.
		/// </summary>
		public ArrayList DistinctModule()
		{
			ArrayList result = new ArrayList();
			foreach (Folder folder in folderList)
			{
				foreach (Module pm in folder.pluginModuleList)
				{
					if (!result.Contains(pm.pluginID + ":" + pm.moduleID))
					{
						result.Add(pm.pluginID + ":" + pm.moduleID);
					}
				}
			}
			foreach (Module pm in pluginModuleList)
			{
				if (!result.Contains(pm.pluginID + ":" + pm.moduleID))
				{
					result.Add(pm.pluginID + ":" + pm.moduleID);
				}
			}
			return result;
		}
		/// <summary>
		/// Finds the root as the shortest index key, because the root is keyed by the parent path
		/// and top-level keys extend it. With keys "\R" and "\R\A", rootPath is "\R" and child "B"
		/// gets fullpath "\R\B".
		/// </summary>
		public void addChildFolder(string childFolderName)
		{
			ArrayList folders = new ArrayList(folderList);
			Folder folder = new Folder();
			folder.name = childFolderName;
			folder.path = @"\" + folder.name;
			string rootPath = null;
			foreach (string key in FolderIndex.Keys)
			{
				if (rootPath == null || key.Length < rootPath.Length)
				{
					rootPath = key;
				}
			}
			folder.fullpath = rootPath + @"\" + folder.name;
			folder.pluginModuleList = new Module[0];
			folder.reportList = new Report[0];
			folder.desc = "";
			folder.visible = "Y";
			// Array.Clone is shallow: the new folder gets its own array, but the DataSource
			// objects are shared with the config.
			folder.dataSourceList = (DataSource[])dataSourceList.Clone();
			folders.Add(folder);
			folderList = (Folder[])folders.ToArray(typeof(Folder));
			((Folder)FolderIndex[rootPath]).folderList = folderList;
			// Hashtable.Add throws if a folder with this full path is already indexed.
			FolderIndex.Add(folder.fullpath, folder);
		}

		/// <summary>
		/// The first pass puts the token back into every report's data source reference names.
		/// </summary>
		public void CleanUp(string datamartName)
		{
			ArrayList keyList = new ArrayList(FolderIndex.Keys);
			keyList.Sort();
			foreach (string key in keyList)
			{
				Folder folder = (Folder)FolderIndex[key];
				if (folder.reportList != null)
				{
					foreach (Report report in folder.reportList)
					{
						if (report.dataSourceReferenceList != null)
						{
							foreach (DataSourceReference dataSourceReference in report.dataSourceReferenceList)
							{
								dataSourceReference.Name = dataSourceReference.Name.Replace(datamartName, DatamartName);
							}
						}
					}

				}
			}
			// Children sort after their parents, so in reverse order each child is checked before
			// its parent. A parent whose last child was just removed can then be removed in the
			// same pass. A folder is only removed if it has no reports, subfolders or data sources
			// and a parent is found.
			keyList.Reverse();
			foreach (string key in keyList)
			{
				Folder folder = (Folder)FolderIndex[key];
				if (folder.reportList == null || folder.reportList.Length == 0)
				{
					if (folder.folderList == null || folder.folderList.Length == 0)
					{
						if (folder.dataSourceList == null || folder.dataSourceList.Length == 0)
						{
							Folder folderParent = folder.getParentFolder(FolderIndex);
							if (folderParent != null)
							{
								folderParent.removeChildFolder(folder, FolderIndex);
							}
						}
					}
				}
			}
			// Builds a new index that drops entries whose value is null.
			Hashtable newIndex = new Hashtable();
			foreach (DictionaryEntry entry in FolderIndex)
			{
				if (entry.Value != null)
				{
					newIndex.Add(entry.Key, entry.Value);
				}
			}
			FolderIndex.Clear();
			FolderIndex = newIndex;
		}

		/// <summary>
		/// Sorted keys visit a parent before its children, so a missing folder's parent already
		/// exists here when the child is added. Reports are copied only after all folders exist.
		/// The source must already have been traversed so its FolderIndex is set.
		/// </summary>
		public void Merge(SSRSConfig source)
		{
			if (source.pluginModuleList != null)
			{
				if (pluginModuleList != null)
				{
					pluginModuleList.AddRange(source.pluginModuleList);
				}
				else
				{
					pluginModuleList = new ArrayList(source.pluginModuleList);
				}
			}

			ArrayList keyList = new ArrayList(source.FolderIndex.Keys);
			keyList.Sort();
			foreach (string key in keyList)
			{
				Folder currentFolder = (Folder)source.FolderIndex[key];
				if (!FolderIndex.ContainsKey(key))
				{
					string fullParentPath = currentFolder.getParentFolder(source.FolderIndex).fullpath;
					Folder folderInNewConfig = (Folder)FolderIndex[fullParentPath];
					folderInNewConfig.addChildFolder(currentFolder.path, currentFolder.desc, currentFolder.visible, FolderIndex);
				}
			}

			foreach (string key in keyList)
			{
				Folder currentFolder = (Folder)source.FolderIndex[key];
				Folder folderInNewConfig = (Folder)FolderIndex[key];
				if (currentFolder.reportList != null)
				{
					foreach (Report report in currentFolder.reportList)
					{
						folderInNewConfig.addReport((Report)report.Clone());
					}
				}
			}

			foreach (string key in keyList)
			{
				Folder currentFolder = (Folder)source.FolderIndex[key];
				Folder folderInNewConfig = (Folder)FolderIndex[key];
				if (folderInNewConfig.pluginModuleList == null)
				{
					folderInNewConfig.pluginModuleList = new Module[0];
				}
				// Copies into a growable list, keyed by "pluginID#moduleID", so only pairs not
				// already present are added.
				ArrayList plugins = new ArrayList(ArrayList.Adapter(folderInNewConfig.pluginModuleList));
				ArrayList uniqueNameList = new ArrayList();
				// If the source folder has no modules, the existing array stays as it is, apart
				// from null becoming empty.
				if (currentFolder.pluginModuleList != null)
				{
					foreach (Module plugin in plugins)
					{
						uniqueNameList.Add(plugin.pluginID + "#" + plugin.moduleID);
					}
					foreach (Module plugin in currentFolder.pluginModuleList)
					{
						if (!uniqueNameList.Contains(plugin.pluginID + "#" + plugin.moduleID))
						{
							plugins.Add(plugin);
						}
					}
					folderInNewConfig.pluginModuleList = (Module[])plugins.ToArray(typeof(Module));
				}
			}
		}

		/// <summary>
		/// Creates a new index on each call, while pluginModuleList is appended to, not cleared.
		/// Every folder traversal gets the same set of references, one per data source, each
		/// pointing at dataSourcePath.
		/// </summary>
		public void initTraverseConfig(string parentPath, string datamartName)
		{
			FolderIndex = new Hashtable();
			ArrayList referenceList = new ArrayList();
			if (dataSourcePath == null)
			{
				dataSourcePath = "Datakilder";
			}
			foreach (DataSource d in dataSourceList)
			{
				d.name = d.name.Replace(datamartName, DatamartName);
				d.desc = d.desc.Replace(datamartName, DatamartName);
				DataSourceReference r = new DataSourceReference();
				r.Name = d.name;
				r.Path = dataSourcePath;
				referenceList.Add(r);
			}
			DataSourceReference[] Directory_DataSourceReference = (DataSourceReference[])referenceList.ToArray(typeof(DataSourceReference));

			Folder rootFolder = new Folder();
			rootFolder.name = datamartName;
			rootFolder.path = datamartName;
			// The root is keyed by parentPath itself; with parentPath "\R" and path "Sales", a
			// top-level folder becomes "\R\Sales".
			rootFolder.fullpath = parentPath;
			rootFolder.reportList = null;
			rootFolder.folderList = folderList;
			rootFolder.dataSourceList = dataSourceList;

			FolderIndex.Add(rootFolder.fullpath, rootFolder);

			foreach (Folder folder in folderList)
			{
				folder.fullpath = parentPath + @"\" + folder.path;
				FolderIndex.Add(folder.fullpath, folder);
				pluginModuleList.AddRange(folder.initTraverseConfig(FolderIndex, folder.fullpath, null, Directory_DataSourceReference));
			}
			// The root's module array is a copy of the list at this point.
			rootFolder.pluginModuleList = (Module[])pluginModuleList.ToArray(typeof(Module));
		}
	}
}
