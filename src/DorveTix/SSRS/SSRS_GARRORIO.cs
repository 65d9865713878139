/*
 * Models a report server deployment configuration, shaped for XmlSerializer by its attributes. An
 * SSRSConfig root holds folders, data sources and plugin modules, and each Folder nests
 * subfolders, reports, delete items and module lists. initTraverseConfig must run first: it builds
 * FolderIndex, a Hashtable from computed full path to Folder that includes a virtual root for the
 * datamart, sets parent links and default data source references, and rolls module lists up the
 * tree. Merge, addChildFolder and CleanUp then edit the tree and FolderIndex together, keyed by
 * those full paths, while the real datamart name is swapped for the DatamartName placeholder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Xml.Serialization;
using System.Collections;
using System.Xml.XPath;

namespace DorveTix.SSRS
{
    #region ObjectModel
    /// <summary>
    /// Top element containging all the information about the
    /// structure of the report server. The configuration
    /// decribes sub folders, data sources and plugins.
    /// </summary>
    [XmlRoot("SSRSConfig", IsNullable = false)]
    public class SSRSConfig : ElementObject
    {
        /// <summary>
        /// Flat list of Module objects. initTraverseConfig appends the module list returned by each
        /// top-level folder, and Merge appends another config's list without removing duplicates.
        /// </summary>
        [XmlIgnore]
        public ArrayList pluginModuleList = new ArrayList();
        /// <summary>
        /// Maps each folder's fullpath to its Folder, including the virtual datamart root under the
        /// parentPath key. It is null until initTraverseConfig runs, and CleanUp can leave null
        /// values in it until its last pass replaces the table.
        /// </summary>
        [XmlIgnore]
        public Hashtable FolderIndex;
        /// <summary>
        /// Path given to every default DataSourceReference; initTraverseConfig falls back to
        /// "Datakilder" when the attribute is absent.
        /// </summary>
        [XmlAttribute("datasource_path")]
        public string dataSourcePath;
        /// <summary>
        /// Placeholder written in place of the real datamart name in data source names,
        /// descriptions and report data source references.
        /// </summary>
        const string _DatamartName = "[DatamartNavn]";
        public string DatamartName { get { return _DatamartName; } }
        /// <summary>
        /// The subfolders in the report server folder structure.
        /// </summary>
        [XmlArray("FolderList")]
        public Folder[] folderList;
        /// <summary>
        /// List of datasources that is accessable from the folder structure
        /// </summary>
        [XmlArray("DataSourceList")]
        public DataSource[] dataSourceList;
        /// <summary>
        /// Return the distinct plugin ids used in the configuration.
        /// </summary>
        /// <returns></returns>
        public ArrayList DistinctPlugin()
        {
            // Collects plugin IDs in first-seen order, top-level folders first and then the
            // config's own list. After initTraverseConfig each top-level folder list already holds
            // its descendants' modules, so nested folders are not visited. folderList must not be
            // null.
            ArrayList pluginList = new ArrayList();
            foreach (Folder folder in this.folderList)
            {
                foreach (Module module in folder.pluginModuleList)
                {
                    // ArrayList.Contains compares strings by value, so each ID is kept once; e.g.
                    // modules P#A, P#B, Q#A give [P, Q].
                    if (!pluginList.Contains(module.pluginID)) pluginList.Add(module.pluginID);
                }
            }
            foreach (Module module in this.pluginModuleList)
            {
                if (!pluginList.Contains(module.pluginID)) pluginList.Add(module.pluginID);
            }
            return pluginList;
        }

        #region Clean Up
        /// <summary>
        /// Return the distinct "plugin:module" combinations used in the configuration.
        /// </summary>
        public ArrayList DistinctModule()
        {
            // Same walk as DistinctPlugin but keyed on pluginID and moduleID joined by a colon, so
            // P#A, P#B, Q#A give [P:A, P:B, Q:A]; the colon form appears only in these returned
            // strings.
            ArrayList moduleList = new ArrayList();
            foreach (Folder folder in this.folderList)
            {
                foreach (Module module in folder.pluginModuleList)
                {
                    if (!moduleList.Contains(module.pluginID + ":" + module.moduleID)) moduleList.Add(module.pluginID + ":" + module.moduleID);
                }
            }
            foreach (Module module in this.pluginModuleList)
            {
                if (!moduleList.Contains(module.pluginID + ":" + module.moduleID)) moduleList.Add(module.pluginID + ":" + module.moduleID);
            }
            return moduleList;
        }
        /// <summary>
        /// Dynamically add a "store" folder to the configuration.
        /// </summary>
        /// <param name="childFolderName"></param>
        public void addChildFolder(string childFolderName)
        {
            // Adds a folder directly under the virtual datamart root. The new array is assigned to
            // both this config and the root so both see the same top-level list. The folder gets a
            // shallow copy of the config's data source array, whose DataSource objects stay
            // shared. Hashtable.Add throws if a folder with the same full path is already indexed.
            ArrayList tmpFolderList = new ArrayList(this.folderList);
            Folder root = getRootFolder();
            Folder childFolder = new Folder();
            childFolder.name = childFolderName;
            childFolder.path = childFolder.name;
            // Built with a literal backslash; e.g. root fullpath "R" and name "Store1" give
            // "R\Store1".
            childFolder.fullpath = root.fullpath + "\\" + childFolder.path;
            childFolder.pluginModuleList = new Module[0];
            childFolder.reportList = new Report[0];
            childFolder.desc = "";
            childFolder.visible = "Y";
            childFolder.dataSourceList =  (DataSource[])this.dataSourceList.Clone();
            tmpFolderList.Add(childFolder);
            folderList = (Folder[])tmpFolderList.ToArray(typeof(Folder));
            root.folderList = folderList;
            this.FolderIndex.Add(childFolder.fullpath, childFolder);
        }

        private Folder getRootFolder()
        {
            // initTraverseConfig gives the virtual root the config's own dataSourceList array, so
            // reference equality identifies it. Null comes back if no indexed folder holds that
            // array.
            foreach (Folder folder in this.FolderIndex.Values)
            {
                if (folder != null && folder.dataSourceList == this.dataSourceList) return folder;
            }
            return null;
        }


        public void CleanUp(string datamartName)
        {
            // Three passes run over a sorted snapshot of the index keys. Sorting puts a parent
            // path before its children, since a prefix sorts first. The snapshot lets the index
            // change during the later passes.
            ArrayList keyList = new ArrayList(this.FolderIndex.Keys);
            keyList.Sort();
            foreach (string key in keyList)
            {
                Folder folder = (Folder)this.FolderIndex[key];
                if (folder.reportList != null)
                {
                    foreach (Report report in folder.reportList)
                    {
                        if (report.dataSourceReferenceList != null)
                        {
                            foreach (DataSourceReference dataSourceReference in report.dataSourceReferenceList)
                            {
                                // Swaps the real datamart name for the placeholder in each
                                // reference name. Default references are objects shared between
                                // reports, so one replacement shows up in every report holding
                                // them.
                                dataSourceReference.Name = dataSourceReference.Name.Replace(datamartName, DatamartName);
                            }
                        }
                    }
                }
            }

            // Reversed order visits children before parents, so a folder emptied by removing its
            // last child is itself removed when its own key comes up later.
            keyList.Reverse();
            foreach (string key in keyList)
            {
                Folder folder = (Folder)this.FolderIndex[key];
                // A folder is removed only when it has no reports, no subfolders and no data
                // sources. Folders made by SSRSConfig.addChildFolder get the config's data sources
                // and so stay unless that list is empty.
                if (folder.reportList == null || folder.reportList.Length == 0)
                {
                    if (folder.folderList == null || folder.folderList.Length == 0)
                    {
                        if (folder.dataSourceList == null || folder.dataSourceList.Length == 0)
                        {
                            Folder parent = folder.getParentFolder(this.FolderIndex);
                            if (parent != null)
                            {
                                parent.removeChildFolder(folder, this.FolderIndex);
                                // When the parent is the virtual root, the config's folderList is
                                // pointed at the root's shortened array so both stay in step.
                                if (parent.dataSourceList == this.dataSourceList) this.folderList = parent.folderList;
                            }
                        }
                    }
                }
            }

            // removeChildFolder sets index entries to null instead of removing them. This pass
            // copies the non-null entries into a fresh Hashtable, which then replaces the old one.
            Hashtable temp = new Hashtable();
            foreach (DictionaryEntry folder in this.FolderIndex)
            {
                if (folder.Value != null) temp.Add(folder.Key, folder.Value);
            }
            this.FolderIndex.Clear();
            this.FolderIndex = temp;
        }

        #endregion

        #region Merge
        public void Merge(SSRSConfig source)
        {
            // Adds another initialized config into this one in three passes over the source's
            // sorted keys: create missing folders, copy reports, then merge module lists. Both
            // configs need a FolderIndex from initTraverseConfig, and matching folders must have
            // equal full paths. The config-level module list is appended without duplicate checks.
            if (source.pluginModuleList != null)
            {
                if (this.pluginModuleList != null) this.pluginModuleList.AddRange(source.pluginModuleList);
                else this.pluginModuleList = new ArrayList(source.pluginModuleList);
            }

            // Sorted order makes each parent exist before its children are added; e.g. R\A is
            // created before R\A\B looks up R\A as its parent.
            ArrayList keyList = new ArrayList(source.FolderIndex.Keys);
            keyList.Sort();
            foreach (string key in keyList)
            {
                Folder tmpFolder = (Folder)source.FolderIndex[key];
                if (!this.FolderIndex.ContainsKey(key))
                {
                    string parentPath = tmpFolder.getParentFolder(source.FolderIndex).fullpath;
                    //child not found - add the folder under its parent

                    Folder parentFolder = (Folder)this.FolderIndex[parentPath];
                    // The new folder is created from the source folder's path, description and
                    // visibility only; its reports and modules arrive in the next two passes.
                    parentFolder.addChildFolder(tmpFolder.path, tmpFolder.desc, tmpFolder.visible, this.FolderIndex);
                }
            }

            // Each source report is cloned shallowly and appended, so arrays such as its data
            // source references stay shared with the source. Reports already in the target are not
            // looked for. addReport then sets the clone's parent and clears its module list.
            foreach (string key in keyList)
            {
                Folder tmpFolder = (Folder)source.FolderIndex[key];
                Folder configFolder = (Folder)this.FolderIndex[key];
                if (tmpFolder.reportList != null)
                {
                    foreach (Report report in tmpFolder.reportList)
                    {
                        ((Folder)this.FolderIndex[key]).addReport((Report)report.Clone());
                    }
                }
            }
            // Module lists are merged as a set keyed on pluginID#moduleID. Target modules keep
            // their order, and source modules not yet present are appended; e.g. target [P#A] and
            // source [P#A, Q#B] give [P#A, Q#B].
            foreach (string key in keyList)
            {
                Folder tmpFolder = (Folder)source.FolderIndex[key];
                Folder configFolder = (Folder)this.FolderIndex[key];
                // A null list is made empty first because ArrayList.Adapter does not accept null.
                if (configFolder.pluginModuleList == null) configFolder.pluginModuleList = new Module[0];
                ArrayList folderModuleList = new ArrayList(ArrayList.Adapter(configFolder.pluginModuleList));

                ArrayList folderModuleListList = new ArrayList();

                if (tmpFolder.pluginModuleList != null)
                {
                    foreach (Module tmp in folderModuleList)
                    {
                        folderModuleListList.Add(tmp.pluginID + "#" + tmp.moduleID);
                    }
                    foreach (Module tmpModule in tmpFolder.pluginModuleList)
                    {
                        if (!folderModuleListList.Contains(tmpModule.pluginID + "#" + tmpModule.moduleID))
                        {
                            folderModuleList.Add(tmpModule);
                        }
                    }
                    // Written back only when the source folder has modules; otherwise the target
                    // keeps its list, which is now at least an empty array.
                    configFolder.pluginModuleList = (Module[])folderModuleList.ToArray(typeof(Module));
                }
            }
        }
        #endregion
        public void initTraverseConfig(string parentPath, string datamartName)
        {
            // Must run before any method that uses FolderIndex. It creates the index, replaces the
            // datamart name in data sources, builds one default reference per data source, then
            // walks the folder tree from a virtual root stored at parentPath. A second call would
            // append the modules to pluginModuleList again.
            this.FolderIndex = new Hashtable();
            ArrayList dataSourceReferenceList = new ArrayList();

            if (dataSourcePath == null) dataSourcePath = "Datakilder";
            foreach (DataSource dataSource in dataSourceList)
            {
                // E.g. datamartName "Sales" turns a data source named "Sales_DW" into the
                // placeholder followed by "_DW"; name and desc must not be null.
                dataSource.name = dataSource.name.Replace(datamartName, DatamartName);
                dataSource.desc = dataSource.desc.Replace(datamartName, DatamartName);

                // Each data source yields one default reference carrying the placeholder name and
                // dataSourcePath. Reports without their own references receive these in
                // Folder.initTraverseConfig.
                DataSourceReference dataSourceReference = new DataSourceReference();
                dataSourceReference.Name = dataSource.name;
                dataSourceReference.Path = dataSourcePath;
                dataSourceReferenceList.Add(dataSourceReference);
            }
            DataSourceReference[] defaultDataSourceReferences = (DataSourceReference[])dataSourceReferenceList.ToArray(typeof(DataSourceReference));

            /* Virtualize datamart foldeR*/
            Folder DatamartFolder = new Folder();
            // The virtual root stands for the datamart itself. Its fullpath is parentPath, and it
            // shares the config's folder and data source arrays, which is how getRootFolder finds
            // it.
            DatamartFolder.name = datamartName;
            DatamartFolder.path = datamartName;
            DatamartFolder.fullpath = parentPath;
            DatamartFolder.reportList = null;
            DatamartFolder.folderList = this.folderList;
            DatamartFolder.dataSourceList = this.dataSourceList;
            this.FolderIndex.Add(DatamartFolder.fullpath, DatamartFolder);
            foreach (Folder folder in this.folderList)
            {
                // Top-level folder paths hang off parentPath with a literal backslash, e.g.
                // parentPath "R" and path "A" give "R\A". A repeated path makes Hashtable.Add
                // throw.
                folder.fullpath = parentPath + "\\" + folder.path;
                this.FolderIndex.Add(folder.fullpath, folder);
                // Each top-level folder gets null as its inherited modules and returns the
                // rolled-up modules of its subtree, which collect here.
                pluginModuleList.AddRange(folder.initTraverseConfig(this.FolderIndex, folder.fullpath, null, defaultDataSourceReferences));
            }
            // The root's module list becomes everything gathered so far, in top-level folder
            // order.
            DatamartFolder.pluginModuleList = (Module[])pluginModuleList.ToArray(typeof(Module));
        }

    }

    /// <summary>
    /// Folders in the report server folder structure 
    /// </summary>
    public class Folder : ElementObject 
    {
        /// <summary>
        /// Report folder name
        /// </summary>
        [XmlAttribute("name")]
        public string name;
        /// <summary>
        /// Report server folder path, relative to the parent folder.
        /// </summary>
        [XmlAttribute("path")]
        public string path;
        /// <summary>
        /// Computed, not serialized. It is set by initTraverseConfig, addChildFolder or rename, and
        /// serves as this folder's FolderIndex key and as the base of report and child paths.
        /// </summary>
        [XmlIgnore]
        public string fullpath;
        /// <summary>
        /// Folder description
        /// </summary>
        [XmlAttribute("desc")]
        public string desc;
        /// <summary>
        /// Flag string; SSRSConfig.addChildFolder sets "Y", and Folder.addChildFolder copies
        /// whatever it is given.
        /// </summary>
        [XmlAttribute("visible")]
        public string visible;


        /// <summary>
        /// List of sub folders.
        /// </summary>
        [XmlArray("FolderList")]
        public Folder[] folderList;
        /// <summary>
        /// List of plugins this folder contains
        /// </summary>
        [XmlArray("PluginModuleList")]
        public Module[] pluginModuleList;
        /// <summary>
        /// List of reports this folder contains
        /// </summary>
        [XmlArray("ReportList")]
        public Report[] reportList;

        /// <summary>
        /// Items listed for deletion; initTraverseConfig sets their parent and RDL file names.
        /// </summary>
        [XmlArray("DeleteItemList")]
        public DeleteItem[] deleteItemList;

        /// <summary>
        /// Data sources of this folder. For the virtual root this is the config's own array, which
        /// getRootFolder and SSRSConfig.CleanUp rely on.
        /// </summary>
        [XmlArray("DataSourceList")]
        public DataSource[] dataSourceList;

        /// <summary>
        /// Shows the computed full path, so it is null before initTraverseConfig.
        /// </summary>
        public override string ToString()
        {
            return fullpath;
        }
        /// <summary>
        /// Return parent folder object from folder path string
        /// </summary>
        /// <param name="folderIndex"></param>
        /// <returns></returns>
        public Folder getParentFolder(Hashtable folderIndex)
        {
            // Strips the separator plus the folder's own path from its full path, e.g. "R\A\B"
            // with path "B" gives "R\A", then looks that key up. The result is null if that key is
            // not indexed. Path.DirectorySeparatorChar is used here while the paths are built with
            // a literal backslash, so the two agree on Windows.
            return (Folder)folderIndex[fullpath.Replace(Path.DirectorySeparatorChar + "" + path, "")];
        }
        #region Merge 
        public void addReport(string name, string rdl_name, bool visible, bool replaceDynamic, string updated)
        {
            // Builds a report from plain values and appends it by copying the array into a new one
            // that is one item longer; a null reportList starts empty. No check is made for an
            // existing report with the same file name.
            ArrayList tmpList;
            if (this.reportList != null)
            {
                tmpList = new ArrayList(this.reportList);
                
            }
            else
            {
                tmpList = new ArrayList();
            }

            Report childReport = new Report();
            childReport.name = name;
            childReport.RDLfilename = rdl_name;
            // The RDL file name gets two-letter ASCII spellings of æ, ø, å and their capitals,
            // e.g. "Kø.rdl" becomes "Koe.rdl". initTraverseConfig applies the same rewrite to
            // configured reports.
            childReport.RDLfilename = childReport.RDLfilename.Replace("æ", "ae").Replace("ø", "oe").Replace("å", "aa");
            childReport.RDLfilename = childReport.RDLfilename.Replace("Æ", "AE").Replace("Ø", "OE").Replace("Å", "AA");
            childReport.parentFolder = this;
            childReport.pluginModuleList = new Module[0];

            // Booleans are stored as "Y" or "N" strings, the form the XML attributes use.
            childReport.visible = visible ? "Y" : "N";
            childReport.replaceDynamic = replaceDynamic ? "Y" : "N";
            childReport.updated = updated;       
            tmpList.Add(childReport);
            this.reportList = (Report[])tmpList.ToArray(typeof(Report));
        }
        public void addReport(Report report)
        {
            ArrayList tmpList;
            if (this.reportList != null)
            {
                tmpList = new ArrayList(this.reportList);

            }
            else
            {
                tmpList = new ArrayList();
            }
            // Appending takes over the report: its parent becomes this folder and its module list
            // is cleared.
            report.parentFolder = this;
            report.pluginModuleList = null;
            tmpList.Add(report);
            this.reportList = (Report[])tmpList.ToArray(typeof(Report));
        }
        /// <summary>
        /// Dynamically remove reports from the folder.
        /// </summary>
        /// <param name="report"></param>
        public void removeReport(Report report)
        {
            // Removes the first entry equal to report. Neither Report nor ElementObject overrides
            // Equals, so this means the same instance. A report not in the list leaves it
            // unchanged, and a null list becomes an empty array.
            ArrayList tmpList;
            if (this.reportList != null)
            {
                tmpList = new ArrayList(this.reportList);

            }
            else
            {
                tmpList = new ArrayList();
            }
            tmpList.Remove(report);
            this.reportList = (Report[])tmpList.ToArray(typeof(Report));
        }
        /// <summary>
        /// Rename a folder without loosing the structure
        /// </summary>
        /// <param name="folderIndex"></param>
        /// <param name="newName"></param>
        public void rename(Hashtable folderIndex, string newName)
        {
            // Example: "R\A\Old" renamed to "New" ends as "R\A\New" with path "New". The old index
            // key is removed before fullpath changes, because fullpath is the key.
            name = newName;
            folderIndex.Remove(this.fullpath);
            // Only the last segment changes; child folders get new full paths and index keys.
            string oldSegment = "\\" + this.path;
            // If fullpath does not end in a backslash plus the old path, it stays as it is and is
            // re-added under the same key.
            if (this.fullpath.EndsWith(oldSegment)) this.fullpath = this.fullpath.Substring(0, this.fullpath.Length - oldSegment.Length) + "\\" + newName;
            this.path = this.name;
            folderIndex.Add(this.fullpath, this);
            updateChildPaths(folderIndex);
        }

        private void updateChildPaths(Hashtable folderIndex)
        {
            // Depth-first: each child's old key is removed before its fullpath is rebuilt from
            // this folder's new path, then the child's own children follow.
            if (folderList == null) return;
            foreach (Folder child in folderList)
            {
                folderIndex.Remove(child.fullpath);
                child.fullpath = this.fullpath + "\\" + child.path;
                folderIndex.Add(child.fullpath, child);
                child.updateChildPaths(folderIndex);
            }
        }
        /// <summary>
        /// Dynamically add a child folder into the configuration; used in 
        /// SSRSConfig.Merge.
        /// </summary>
        /// <param name="childFolderName"></param>
        /// <param name="childFolderDesc"></param>
        /// <param name="childFolderVisible"></param>
        /// <param name="folderIndex"></param>
        public void addChildFolder(string childFolderName, string childFolderDesc, string childFolderVisible, Hashtable folderIndex)
        {
            // Creates the new folder with an empty module list and, when this folder has one, a
            // shallow copy of its data source array. The folder is appended to a new subfolder
            // array and indexed; Hashtable.Add throws if the full path already exists.
            ArrayList tmpFolderList;
            if (this.folderList != null)
            {
                tmpFolderList = new ArrayList(this.folderList);

            }
            else
            {
                tmpFolderList = new ArrayList();
            }
            Folder childFolder = new Folder();
            childFolder.name = childFolderName;
            childFolder.path = childFolder.name;
            childFolder.desc = childFolderDesc;
            childFolder.visible = childFolderVisible; 
            // Path.Combine joins with the platform separator; e.g. "R\A" and "B" give "R\A\B", and
            // an empty fullpath gives the rooted "\B".
            childFolder.fullpath = System.IO.Path.Combine(((this.fullpath == "") ? "" + Path.DirectorySeparatorChar : this.fullpath), childFolder.path);
            if (this.dataSourceList != null)
            {
                childFolder.dataSourceList = (DataSource[])this.dataSourceList.Clone();
            }
            childFolder.pluginModuleList = new Module[0];
            tmpFolderList.Add(childFolder);
            this.folderList = (Folder[])tmpFolderList.ToArray(typeof(Folder));
            folderIndex.Add(childFolder.fullpath, childFolder);
        }
        #endregion

        #region Clean Up
        /// <summary>
        /// Clean up : remove a child folder from this folder and
        /// clear its entry in the folder index.
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="folderIndex"></param>
        public void removeChildFolder(Folder folder, Hashtable folderIndex)
        {
            // The index entry is set to null rather than removed; SSRSConfig.CleanUp walks a key
            // snapshot and drops null entries at its end. folderList must not be null, since
            // ArrayList.Adapter rejects null.
            folderIndex[folder.fullpath] = null;
            ArrayList tmpFolderList = new ArrayList(ArrayList.Adapter(folderList));
            tmpFolderList.Remove(folder);
            folderList = (Folder[])tmpFolderList.ToArray(typeof(Folder));
        }
        #endregion
        #region InitSSRSConfig

        /// <summary>
        /// Initalize the folder structure for the configuration file, 
        /// so it is traverseable.
        /// </summary>
        /// <param name="FolderIndex"></param>
        /// <param name="parentPath"></param>
        /// <param name="parentPluginModuleList"></param>
        /// <returns></returns>
        public ArrayList initTraverseConfig(Hashtable FolderIndex, string parentPath, ArrayList parentPluginModuleList, DataSourceReference[] defaultDataSourceReferences)
        {
            // Sets up one folder recursively. The modules visible here are this folder's own plus
            // those inherited from ancestors, and that set goes down to subfolders and reports. On
            // the way back up, pluginModuleList is replaced by the folder's own modules plus those
            // returned by subfolders and reports, without inherited ones. The list is deduplicated
            // and returned. Along the way each child folder gets its fullpath and index entry, and
            // each report, delete item and data source gets its parent.
            ArrayList folderModuleList = null;
            ArrayList folderModuleListList = new ArrayList();

            if (pluginModuleList != null)
                folderModuleList = new ArrayList
                    (ArrayList.Adapter(pluginModuleList));
            else folderModuleList = new ArrayList();

            // Inherited modules come after the folder's own, e.g. own [P#A] and parent [Q#B] give
            // [P#A, Q#B] for this subtree.
            if (parentPluginModuleList != null) folderModuleList.AddRange(parentPluginModuleList);

            if (folderList != null)
            {
                foreach (Folder folder in this.folderList)
                {
                    // The child's full path adds a literal backslash to the given parentPath; a
                    // duplicate path makes Hashtable.Add throw.
                    folder.fullpath = parentPath + "\\" + folder.path;
                    FolderIndex.Add(folder.fullpath, folder);
                    folderModuleListList.AddRange(folder.initTraverseConfig(FolderIndex, folder.fullpath, folderModuleList, defaultDataSourceReferences));
                }
            }
            ArrayList reportModuleList = new ArrayList();
            if (this.dataSourceList != null)
            {
                foreach (DataSource datasource in this.dataSourceList)
                {
                    datasource.parentFolder = this;
                }
            }
            // An exception while preparing one report is only written to the console. The
            // remaining reports of this folder are skipped, but the traversal goes on.
            try
            {
                if (reportList != null)
                {
                    foreach (Report report in this.reportList)
                    {
                        report.parentFolder = this;
                        // A missing file name defaults to the report name plus .rdl before the
                        // letter rewrite, e.g. name "Kø" gives "Koe.rdl".
                        if (report.RDLfilename == null) report.RDLfilename = report.name + ".rdl";
                        report.RDLfilename = report.RDLfilename.Replace("æ", "ae").Replace("ø", "oe").Replace("å", "aa");
                        report.RDLfilename = report.RDLfilename.Replace("Æ", "AE").Replace("Ø", "OE").Replace("Å", "AA");

                        // Unset replaceDynamic and overwrite attributes default to "Y".
                        if (report.replaceDynamic == null) report.replaceDynamic = "Y";
                        if (report.overwrite == null) report.overwrite = "Y";
                        // initPluginModuleList returns only the report's own modules, which join
                        // the roll-up below. initDataSource fills references from the defaults
                        // only when the report has none.
                        reportModuleList.AddRange(report.initPluginModuleList(folderModuleList));
                        report.initDataSource(defaultDataSourceReferences);
                    }
                }
            }
            catch (Exception e) 
            { 
                Console.WriteLine(e.Message); 
            }
            try
            {
                if (deleteItemList != null)
                {
                    foreach (DeleteItem deleteItem in this.deleteItemList)
                    {
                        deleteItem.parentFolder = this;
                        // Delete item names are rewritten the other way: two-letter spellings
                        // become æ, ø, å, e.g. "Koe.rdl" becomes "Kø.rdl".
                        if (deleteItem.RDLfilename == null) deleteItem.RDLfilename = deleteItem.name + ".rdl";
                        deleteItem.RDLfilename = deleteItem.RDLfilename.Replace("ae", "æ").Replace("oe", "ø").Replace("aa", "å");
                        deleteItem.RDLfilename = deleteItem.RDLfilename.Replace("AE", "Æ").Replace("OE", "Ø").Replace("AA", "Å");
                    }
                }
            }
            catch (Exception e) { Console.WriteLine(e.Message); }
            // The list is rebuilt without the inherited modules, so ancestors' modules are not
            // copied into this folder's stored list.
            if (pluginModuleList != null)
                folderModuleList = new ArrayList
                    (ArrayList.Adapter(pluginModuleList));
            else folderModuleList = new ArrayList();

            folderModuleList.AddRange(folderModuleListList);
            folderModuleList.AddRange(reportModuleList);

            // Deduplicates by pluginID and moduleID, keeping the first occurrence; e.g. [P#A, Q#B,
            // P#A] leaves [P#A, Q#B]. Duplicates are gathered first and removed after the loop,
            // because an ArrayList cannot change while it is being enumerated.
            ArrayList modTmpList = new ArrayList();
            ArrayList modRemoveList = new ArrayList();
            foreach (Module tmpModule in folderModuleList)
            {
                string tmpAddString = tmpModule.pluginID + "<#-#>" + tmpModule.moduleID;
                if (modTmpList.Contains(tmpAddString))
                {
                    modRemoveList.Add(tmpModule);
                }
                else
                {
                    modTmpList.Add(tmpAddString);
                }
            }
            foreach (Module tmpRemove in modRemoveList)
            {
                folderModuleList.Remove(tmpRemove);
            }


            // The stored list and the returned list hold the same deduplicated contents, so the
            // parent receives this whole subtree's modules.
            pluginModuleList = (Module[])folderModuleList.ToArray(typeof(Module));

            return folderModuleList;
        }
        #endregion 
        public Report getReport(string RDLfileName)
        {
            // Linear search by exact, case-sensitive file name. The name must match the form after
            // the letter rewrite. The result is null when there is no match or reportList is null.
            Report retVal = null;
            if (reportList != null)
            {
                foreach (Report report in reportList)
                {
                    if (report.RDLfilename == RDLfileName)
                    {
                        retVal = report;
                        break;
                    }
                }
            }
            return retVal;


        }
        public void CleanUp(Hashtable FolderIndex)
        {
            // Prunes post-order: children are cleaned first, then any child with no subfolders and
            // no reports is dropped from the index and from a copy of the array, since the array
            // being enumerated cannot change. Unlike SSRSConfig.CleanUp, data sources do not keep
            // a folder here, and index keys are removed rather than nulled.
            if (folderList != null)
            {
                ArrayList folderListArr = new ArrayList(ArrayList.Adapter(folderList));
                foreach (Folder folder in folderList)
                {
                    folder.CleanUp(FolderIndex);
                    if ((folder.folderList == null || folder.folderList.Length == 0) && (folder.reportList == null || folder.reportList.Length == 0))
                    {
                        FolderIndex.Remove(folder.fullpath);
                        folderListArr.Remove(folder);
                    }
                }
                folderList = (Folder[])folderListArr.ToArray(typeof(Folder));
            }
        }
    }

    /// <summary>
    /// A report entry in a folder. parentFolder must be set, by initTraverseConfig or addReport,
    /// before fullPath or ToString is used.
    /// </summary>
    public class Report : ElementObject
    {
        /// <summary>
        /// Report name
        /// </summary>
        [XmlAttribute("name")]
        public string name;
        [XmlAttribute("id")]
        public string id;
        /// <summary>
        /// File name of the RDL. initTraverseConfig defaults it from name and rewrites æ, ø, å, and
        /// getReport and fullPath use the rewritten form.
        /// </summary>
        [XmlAttribute("rdl_filename")]
        public string RDLfilename;
        /// <summary>
        /// Report description
        /// </summary>
        [XmlAttribute("desc")]
        public string desc;
        /// <summary> 
        /// Should the report belisted as one of the reports in the report scrollbox.
        /// If visible = false then this report will at it to another report, which
        /// will refrence it. (Linkreport)
        /// </summary>
        [XmlAttribute("visible")]
        public string visible;
        /// <summary>
        /// If a report doesnt overwrite, the original will be there.
        /// </summary>
        [XmlAttribute("overwrite")]
        public string overwrite;
        /// <summary>
        /// If replaceDynamic is false then replacedynamic.exe will not handle this report.
        /// </summary>

        [XmlAttribute("replace_dynamic")]
        public string replaceDynamic;
        /// <summary>
        /// A date specifying when the report was updated last time.
        /// </summary>
        [XmlAttribute("updated")]
        public string updated;

        /// <summary>
        /// A reference to the parent folder.
        /// Excluded from xml serialization because of circular
        /// references.
        /// </summary>
        [XmlIgnore]
        public Folder parentFolder;
        /// <summary>
        /// A report can have more than one plugin. The pluginModuleList contains all
        /// the plugins.
        /// </summary>
        [XmlArray("PluginModuleList")]
        public Module[] pluginModuleList;
        public override string ToString()
        {
            // E.g. name "Sales" in folder "R\A" with file "Sales.rdl" gives "(Sales)
            // R\A\Sales.rdl".
            return "(" + name + ") " + fullPath;
        }
        public string fullPath
        {
            get
            {
                // Joins the parent's full path with the file name; throws NullReferenceException
                // while parentFolder is unset.
                return System.IO.Path.Combine(parentFolder.fullpath, RDLfilename);
            }
        }
        /// <summary>
        /// List of DataSourceReferences this report contains.
        /// </summary>
        [XmlArray("DataSourceReferenceList")]
        public DataSourceReference[] dataSourceReferenceList;

        public bool ContainsDataSourceReference(string name)
        {
            // True when any reference has exactly this name. After CleanUp, names carry the
            // placeholder instead of the datamart name. dataSourceReferenceList must not be null,
            // which initDataSource ensures.
            bool retVal = false;
            foreach (DataSourceReference item in dataSourceReferenceList)
            {
                if (item.Name == name)
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }
        public string DynamicSetName {
            get {
                // Yields the single pluginID shared by all modules, or "Combined" when the modules
                // name more than one plugin or there are none. E.g. [P#A, P#B] gives "P", and
                // [P#A, Q#B] gives "Combined" at the second item.
                string retVal = "Combined";
                if (pluginModuleList != null && pluginModuleList.Length > 0)
                {
                    foreach(Module item in pluginModuleList)
                    {
                        if (retVal == item.pluginID || retVal == "Combined")
                        {
                            retVal = item.pluginID;
                        }
                        else
                        {
                            retVal = "Combined";
                            break;
                        }
                    }
                }
                return retVal;
            }
        }

        public ArrayList initPluginModuleList(ArrayList folderModuleList)
        {
            // Returns a copy of the report's own modules for the folder roll-up; afterwards the
            // report's pluginModuleList is null.
            ArrayList reportModuleList;
            ArrayList tmpModuleList = new ArrayList(folderModuleList);
            if (pluginModuleList != null)
                reportModuleList = new ArrayList
                    (ArrayList.Adapter(pluginModuleList));
            else reportModuleList = new ArrayList();
            tmpModuleList.AddRange(reportModuleList);

            this.pluginModuleList = (Module[])tmpModuleList.ToArray(typeof(Module));
            this.pluginModuleList = null;
            return reportModuleList;
        }
        public void initDataSource(DataSourceReference[] defaultDataSourceReferences)
        {
            if (dataSourceReferenceList == null)
            {
                // Copies the default array so each report has its own array. The
                // DataSourceReference objects inside are shared, so in-place edits such as the
                // rename in SSRSConfig.CleanUp reach every report holding them.
                dataSourceReferenceList = new DataSourceReference[defaultDataSourceReferences.Length];
                defaultDataSourceReferences.CopyTo(dataSourceReferenceList, 0);
            }
        }
    }
    /// <summary>
    /// A plugin and module pair. The lists in this file count two modules as the same when both IDs
    /// match, but equality of the objects themselves is by reference.
    /// </summary>
    public class Module : ElementObject
    {
        /// <summary>
        /// The plugin name e.g. SalgKontaktNaeringskoder
        /// </summary>
        [XmlAttribute("pluginID")]
        public string pluginID;
        /// <summary>
        /// Vaerdi e.g. Postnummer
        /// </summary>
        [XmlAttribute("moduleID")]
        public string moduleID;

        public override string ToString()
        {
            // E.g. plugin P and module A give "P#A".
            return pluginID + "#" + moduleID;
        }
    }
    public class DataSource : ElementObject
    {
        [XmlAttribute("name")]
        public string name;
        [XmlAttribute("desc")]
        public string desc;
        [XmlAttribute("delete_if_exists")]
        public string delete_if_exists;
        [XmlAttribute("rds_filename")]
        public string rds_filename;
        /// <summary>
        /// Set by Folder.initTraverseConfig; left out of serialization because it points back up
        /// the tree.
        /// </summary>
        [XmlIgnore]
        public Folder parentFolder;

        public override string ToString()
        {
            return rds_filename;
        }
    }
    /// <summary>
    /// Name and Path of a data source used by a report; SSRSConfig.initTraverseConfig builds the
    /// defaults.
    /// </summary>
    public class DataSourceReference : ElementObject
    {
        [XmlAttribute("name")]
        public string Name;
        [XmlAttribute("path")]
        public string Path;
    }
    public class ElementObject : ICloneable
    {
        #region ICloneable Members

        public object Clone()
        {
            // MemberwiseClone is shallow, so arrays and parentFolder references are shared between
            // the original and the copy.
            return this.MemberwiseClone();
        }

        #endregion

        public override string ToString()
        {
            // Reflection-based fallback that lists public fields of int, string or bool type as
            // attribute pairs, with null shown as empty. E.g. a DataSourceReference gives
            // <DataSourceReference Name="X" Path="Y" >. Arrays and object fields are left out.
            string retVal;
            Type t = GetType();
            retVal = "<" + t.Name + " ";
            FieldInfo[] fi = t.GetFields();
            foreach (FieldInfo zie in fi)
            {
                if (typeof(int).IsAssignableFrom(zie.FieldType) || typeof(string).IsAssignableFrom(zie.FieldType) || typeof(bool).IsAssignableFrom(zie.FieldType))
                {
                    string attrName = zie.Name;
                    object objVal = zie.GetValue(this);
                    string attrVal;
                    if (objVal != null) attrVal = objVal.ToString();
                    else attrVal = "";
                    retVal += attrName + "=\"" + attrVal + "\" ";
                }
            }
            retVal += ">";
            return retVal;
        }
    }
    /// <summary>
    /// An item listed for deletion in a folder. parentFolder must be set before fullPath or
    /// ToString is used.
    /// </summary>
    public class DeleteItem : ElementObject
    {
        [XmlAttribute("name")]
        public string name;
        [XmlAttribute("id")]
        public string id;
        [XmlAttribute("rdl_filename")]
        public string RDLfilename;
        [XmlAttribute("updated")]
        public string updated;
        [XmlIgnore]
        public Folder parentFolder;

        public override string ToString()
        {
            return "(" + name + ") " + fullPath;
        }
        public string fullPath
        {
            get
            {
                // Same path rule as Report.fullPath, using the RDL name after initTraverseConfig
                // has rewritten it to æ, ø, å.
                return System.IO.Path.Combine(parentFolder.fullpath, RDLfilename);
            }
        }
    }
    #endregion
}
