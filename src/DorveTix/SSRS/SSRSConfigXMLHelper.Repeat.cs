/*
 * Holds one SSRSConfig that is read from XML through the ConfigXMLHelper base, answers folder,
 * report and data source lookups against it, folds other configs in with MergeConfig, and writes
 * it back with SaveConfig. GetFolder returns null when no config is loaded or the path is unknown,
 * and the other lookups pass that null on.
 */
using System;
using System.Xml.Serialization;
using GARRORIO_ConfigFunctions;
using GARRORIO_DBHelperFunctions;

namespace DorveTix.SSRS
{
    public class SSRSConfigXMLHelper : ConfigXMLHelper
    {
        /// <summary>
        /// the configuration object
        /// </summary>
        private SSRSConfig _config;
        public SSRSConfig SSRSConfig
        {
            get
            {
                return _config;
            }
            set
            {
                _config = value;
            }
        }
        public Folder GetFolder(string path)
        {
            Folder f = null;
            // Checking _config first lets lookups run before any config is loaded.
            if (_config != null && _config.FolderIndex.ContainsKey(path))
            {
                f = (Folder) _config.FolderIndex[path];
            }
            return f;
        }
        public Report GetReport(string path, string RDLfileName)
        {
            Folder f = null;
            Report r = null;
            f = GetFolder(path);
            if (f != null)
            {
                r = f.getReport(RDLfileName);
            }
            return r;
        }
        public DataSource GetDataSource(string path, string DataSourceName)
        {
            Folder f = null;
            DataSource ds = null;
            f = GetFolder(path);
            if (f != null && f.dataSourceList != null) // some folders have no data sources
            {
                // The scan does not stop at a match, so if several entries share an rds_filename
                // the last one wins; the comparison is case-sensitive.
                foreach (DataSource d in f.dataSourceList)
                {
                    if (d.rds_filename == DataSourceName)
                    {
                        ds = d;
                    }
                }
            }
            return ds;
        }

        /// <summary>
        /// Nothing is loaded here, so LoadConfig or the SSRSConfig setter must run before
        /// MergeConfig or SaveConfig touch _config.
        /// </summary>
        public SSRSConfigXMLHelper(string fileName, string filePath, string rootPath)
        :base(fileName, filePath, rootPath)
        {
        }

        public SSRSConfigXMLHelper(string fileName, string filePath, string rootPath, string datamartName)
        : base(fileName, filePath, rootPath)
        {
            LoadConfig(datamartName);
        }

        public void LoadConfig(string datamartName)
        {
            _config = (SSRSConfig)ReadConfig(typeof(SSRSConfig), _fileName, _filePath, _rootPath);
            _config.initTraverseConfig(_rootPath, datamartName);
        }

 
        public void MergeConfig(string fileName, string filePath, string rootPath, string datamartName)
        {
            // The other file goes through the same read and initTraverseConfig steps as
            // LoadConfig, so both sides are prepared alike before Merge.
            SSRSConfig temp = (SSRSConfig)ReadConfig(typeof(SSRSConfig), fileName, filePath, rootPath);
            temp.initTraverseConfig(rootPath, datamartName);
            _config.Merge(temp);
        }

        public void SaveConfig(string fileName, string filePath, string rootPath, string datamartName)
        {
            // fix up the data source names
            foreach (DataSource d in _config.dataSourceList)
            {
                // Every occurrence is swapped: with datamartName "Dev" and DatamartName "Prod",
                // "Dev Sales" becomes "Prod Sales".
                d.name = d.name.Replace(datamartName, _config.DatamartName);
                d.desc = d.desc.Replace(datamartName, _config.DatamartName);
            }
            // Renaming comes before CleanUp and CreateConfig so the saved file carries the new
            // names.
            _config.CleanUp(datamartName);
            CreateConfig(_config, fileName, filePath, rootPath);
        }
    }
}
