/*
 * Reads, merges and writes an SSRSConfig through the generic base helper, and answers lookups by
 * folder full path from the config's FolderIndex. LoadConfig and MergeConfig traverse the config
 * after reading so the index exists; SaveConfig restores the token and prunes empty folders before
 * writing.
 */
using System;
using GARRORIO.Common;

namespace DorveTix.SSRS
{
	public class SSRSConfigXMLHelper : GenConfigXMLHelper<SSRSConfig>
	{

		/// <summary>
		/// Returns null when no config is loaded or the path is not indexed.
		/// </summary>
		public Folder GetFolder(string path)
		{
			Folder res = null;
			if (Config != null)
			{
				if (Config.FolderIndex.ContainsKey(path))
				{
					res = (Folder)Config.FolderIndex[path];
				}
			}
			return res;
		}

		public Report GetReport(string path, string RDLfileName)
		{
			Folder folder = null;
			Report res = null;
			folder = GetFolder(path);
			if (folder != null)
			{
				res = folder.getReport(RDLfileName);
			}
			return res;
		}
		/// <summary>
		/// The loop does not stop at a match, so when several data sources share an rds_filename,
		/// the last one is returned.
		/// </summary>
		public DataSource GetDataSource(string path, string DataSourceName)
		{
			Folder folder = null;
			DataSource res = null;
			folder = GetFolder(path);
			if (folder != null)
			{
				if (folder.dataSourceList != null)
				{
					foreach (DataSource ds in folder.dataSourceList)
					{
						if (ds.rds_filename == DataSourceName)
						{
							res = ds;
						}
					}
				}

			}
			return res;
		}

		/// <summary>
		/// This constructor does not load anything; call LoadConfig before any lookup.
		/// </summary>
		public SSRSConfigXMLHelper(string fileName, string filePath, string rootPath)
			: base(fileName, filePath, rootPath)
		{

		}

		public SSRSConfigXMLHelper(string fileName, string filePath, string rootPath, string datamartName)
				: base(fileName, filePath, rootPath)
		{
			LoadConfig(datamartName);
		}

		public void LoadConfig(string datamartName)
		{
			base.LoadConfig();
			Config.initTraverseConfig(_rootPath, datamartName);
		}
		/// <summary>
		/// tilføjer et nyt modul til listen
		/// </summary>
		public void MergeConfig(string fileName, string filePath, string rootPath, string datamartName)
		{
			// The merged file is traversed with its own rootPath; its keys match Config's only
			// when both use the same root path.
			SSRSConfig config = (SSRSConfig)ReadConfig(typeof(SSRSConfig), fileName, filePath, rootPath);
			config.initTraverseConfig(rootPath, datamartName);
			Config.Merge(config);
		}
		public void SaveConfig(string fileName, string filePath, string rootPath, string datamartName)
		{
			foreach (DataSource d in Config.dataSourceList)
			{
				d.name = d.name.Replace(datamartName, Config.DatamartName);
				d.desc = d.desc.Replace(datamartName, Config.DatamartName);
			}
			Config.CleanUp(datamartName);
			base.SaveConfig(fileName, filePath, rootPath);
		}
	}
}
