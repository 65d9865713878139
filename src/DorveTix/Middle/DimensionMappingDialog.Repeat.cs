/*
 * Lets the user give report names to source dimensions, with one DimensionMap table row per
 * dimension, and writes the choices back into the chosen plugin infos. BindData builds the table
 * with a sequential MapID per dimension. It takes earlier choices from each dimension's own
 * hashtable and, for an existing EDV, from the mapping saved in its database; saved names lock
 * their rows. While the dialog is open, mNameList holds the available names, mNewNames maps MapIDs
 * to names and mJunkList marks MapIDs as excluded, and syncNames and refreshDimNames keep these
 * and the two list views in step after each edit. For any direction other than backward,
 * ValidateTermination requires that no row is both named and excluded, that each data set has a
 * named dimension and that every row is named or excluded. GetBoundData, under that same row
 * count, writes NewName, MappedName and isJunked back, matching rows to dimensions by a
 * server:database:data set:plugin:source-name key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using GARRORIO.Framework.Interface;
using GARRORIO.Framework.Common;

namespace DorveTix.Middle
{
    public partial class DimensionMappingDialog : DallaVel.UserDialog
    {
        /// <summary>
        /// Signature of the anonymous method in CheckForMinimumMappingByDataSet that turns a row
        /// into its group label: plugin name, a dash, then the data set with server and database.
        /// For example "P1-Sales (SRV, DB)", so same-named data sets in different plugins or
        /// databases are checked separately.
        /// </summary>
        private delegate String PluginDataSetDelegate(DataRow row);

        public DimensionMappingDialog(String PluginIdentityName, DallaVel.StateController stateController)
            : base(PluginIdentityName, stateController)
        {
            // Creates the controls and wires the button, list, combo box and text box handlers
            // below, so it has to run before BindData fills any control.
            InitializeComponent();
        }

        /// <summary>
        /// Runs three checks in order and stops at the first failure, showing its warning. Going
        /// backward returns true at once, so the user can leave with unfinished mappings. The order
        /// matters: once the first check has ruled out rows that are both named and excluded, the
        /// per-data-set counts and the whole-table count below can't count a row twice.
        /// </summary>
        public override bool ValidateTermination(GARRORIODialogDirection direction)
        {
            bool returnBool = true;
            string errorMapIDs = string.Empty;
            if (direction == GARRORIODialogDirection.BACKWARD)
            {
                return true;
            }

            // Despite its name, errorMapIDs comes back holding the new names and exclusion text of
            // the conflicting rows rather than bare MapIDs (see CheckNewNameAndJunkList).
            returnBool = CheckNewNameAndJunkList(out errorMapIDs);
            if (!returnBool)
            {
                base.ShowMessage("Fejl i interne data (mapID = " + errorMapIDs + ")", 
                    "Fejl i interne data", 
                    MessageBoxIcon.Warning);
                return returnBool;
            }

            // On failure errorMapIDs holds one line per failing data set and becomes the whole
            // message body.
            returnBool = CheckForMinimumMappingByDataSet(out errorMapIDs);            
            if (!returnBool)
            {
                base.ShowMessage(errorMapIDs,
                    "Mapning af kildenavne mangler", 
                    MessageBoxIcon.Warning);
                return returnBool;
            }

            // Whole-table count: with overlap already excluded, each row must be either named or
            // excluded, e.g. 12 rows need 9 mapped names plus 3 exclusions to pass.
            returnBool = mDataSet.Tables[cDataTableName].Rows.Count == mNewNames.Keys.Count + mJunkList.Keys.Count;
            if (!returnBool)
            {
                base.ShowMessage("Nogle kildenavne mangler at blive navngivet",
                                    "Mapning af kildenavne er ikke godkendt",                                
                                    MessageBoxIcon.Warning);
            }
            
            return returnBool;
        }

        /// <summary>
        /// Copies the dialog's choices into each chosen dimension's hashtable, where BindData reads
        /// NewName and isJunked back on its next pass.
        /// </summary>
        protected override void GetBoundData()
        {
            DataTable table = null;
            int ind = mDataSet.Tables.IndexOf(cDataTableName);
            Hashtable cNamesPerDataSet = new Hashtable();
            Hashtable cJunkPerDataSet = new Hashtable();

            if (ind > -1)
            {
                table = mDataSet.Tables[ind];
            }

            // Nothing is written back unless the row count equals mapped names plus exclusions,
            // the same test ValidateTermination applies. A partly mapped dialog leaves the
            // dimension hashtables untouched.
            if (table.Rows.Count == mNewNames.Keys.Count + mJunkList.Keys.Count)
            {
                foreach (DataRow dr in table.Rows)
                {
                    // These locals shadow the column-name constants of the same names, which is
                    // why the column lookups must qualify the constants with the class name.
                    string cDataSourceServer = dr[DimensionMappingDialog.cDataSourceServer].ToString();
                    string cDataSourceDatabase = dr[DimensionMappingDialog.cDataSourceDatabase].ToString();
                    string cDataSet = dr[DimensionMappingDialog.cDataSet].ToString();
                    string cNameAtSource = dr[DimensionMappingDialog.cNameAtSource].ToString();
                    string cDataSource = dr[DimensionMappingDialog.cDataSource].ToString();

                    string cNamePerDataSet = "";
                    // mNewNames and mJunkList are keyed by the MapID as a string, so the Int32
                    // column value is converted with ToString before each lookup.
                    if (mNewNames.ContainsKey(dr[DimensionMappingDialog.cMapID].ToString()))
                    {
                        cNamePerDataSet = mNewNames[dr[DimensionMappingDialog.cMapID].ToString()].ToString();
                    }

                    // Exclusion is stored as "Y" or "N", the same strings BindData compares
                    // against when it reads isJunked back.
                    string cIsJunkPerDataSet = (mJunkList.ContainsKey(dr[DimensionMappingDialog.cMapID].ToString())) ? "Y" : "N";

                    // The key links a row to its dimension because both loops build it from the
                    // same five parts in the same order. For example, server SRV, database DB,
                    // data set Sales, plugin P1 and source name REGION give
                    // "SRV:DB:Sales:P1:REGION". Hashtable.Add throws on a repeated key, so these
                    // five parts must identify each row uniquely.
                    string cKey = cDataSourceServer + ":" +
                            cDataSourceDatabase + ":" +
                            cDataSet + ":" +
                            cDataSource + ":" +
                            cNameAtSource;

                    cNamesPerDataSet.Add(cKey, cNamePerDataSet);
                    cJunkPerDataSet.Add(cKey, cIsJunkPerDataSet);
                }

                
                // Walks the plugin infos the same way BindData did when it created the rows, so
                // each dimension's key is expected in both dictionaries. For a key with no row,
                // the indexer returns null and the ToString call below throws.
                foreach (ILDVPluginInfo cPlugin in _chosenPluginInfos.ChosenPluginInfosAll)
                {
                    if (cPlugin.ChosenDataSetSourcesInfos != null && cPlugin.ChosenDataSetSourcesInfos.DataSetSources != null)
                    {
                        foreach (IDataSourceSetInfo cDataSetSourcesInfo in cPlugin.ChosenDataSetSourcesInfos.DataSetSources )
                        {
                            if (cDataSetSourcesInfo.DataSetSourceDimensionSet.DimmensionSet.Count > 0)
                            {
                                foreach (DictionaryEntry dimension in cDataSetSourcesInfo.DataSetSourceDimensionSet.DimmensionSet)
                                {
                                    string cDataSourceServer = cDataSetSourcesInfo.SQLServerName;
                                    string cDataSourceDatabase = cDataSetSourcesInfo.DatabaseName;
                                    string cDataSet = cDataSetSourcesInfo.DataSetSourceName;
                                    // The source name comes from the dimension's "Code" entry, the
                                    // same value BindData stored in the NameAtSource column, which
                                    // keeps the two keys equal.
                                    string cNameAtSource = (((Hashtable)(dimension.Value))["Code"]).ToString();
                                    string cDataSource = cPlugin.IdentityName;

                                    string cKey = cDataSourceServer + ":" +
                                        cDataSourceDatabase + ":" +
                                        cDataSet + ":" +
                                        cDataSource + ":" +
                                        cNameAtSource;

                                    string cNamePerDataSetFromDico = cNamesPerDataSet[cKey].ToString();
                                    string cIsJunkFromDico = cJunkPerDataSet[cKey].ToString();

                                    // isJunked is written for each dimension, locked or not,
                                    // overwriting the value from any earlier pass.
                                    if (!(((Hashtable)(cDataSetSourcesInfo.DataSetSourceDimensionSet.DimmensionSet[dimension.Key]))
                                        .ContainsKey("isJunked")))
                                    {
                                        (((Hashtable)(cDataSetSourcesInfo.DataSetSourceDimensionSet.DimmensionSet[dimension.Key])))
                                            .Add("isJunked", cIsJunkFromDico);
                                    }
                                    else
                                    {
                                        (((Hashtable)(cDataSetSourcesInfo.DataSetSourceDimensionSet.DimmensionSet[dimension.Key])))["isJunked"] = cIsJunkFromDico;
                                    }

                                    // Names saved earlier go to MappedName and never overwrite
                                    // NewName. Unlocked excluded dimensions have NewName removed.
                                    if (!_OldNameList.ContainsKey(cKey))
                                    {
                                        if (cIsJunkFromDico != "Y")
                                        {
                                            // Adds or overwrites, so after repeated passes NewName
                                            // holds only the latest mapped name.
                                            if (!(((Hashtable)(cDataSetSourcesInfo.DataSetSourceDimensionSet.DimmensionSet[dimension.Key])))
                                                .ContainsKey(cNewName))
                                            {
                                                (((Hashtable)(cDataSetSourcesInfo.DataSetSourceDimensionSet.DimmensionSet[dimension.Key])))
                                                    .Add(cNewName, cNamePerDataSetFromDico);
                                            }
                                            else
                                            {
                                                (((Hashtable)(cDataSetSourcesInfo.DataSetSourceDimensionSet.DimmensionSet[dimension.Key])))[cNewName] = cNamePerDataSetFromDico;
                                            }
                                        }
                                        else
                                        {
                                            (((Hashtable)(cDataSetSourcesInfo.DataSetSourceDimensionSet.DimmensionSet[dimension.Key])))
                                                .Remove(cNewName);
                                        }
                                    }
                                    else
                                    {
                                        if (!(((Hashtable)(cDataSetSourcesInfo.DataSetSourceDimensionSet.DimmensionSet[dimension.Key]))
                                            .ContainsKey("MappedName")))
                                        {
                                            (((Hashtable)(cDataSetSourcesInfo.DataSetSourceDimensionSet.DimmensionSet[dimension.Key])))
                                                .Add("MappedName", cNamePerDataSetFromDico);
                                        }
                                        else
                                        {
                                            (((Hashtable)(cDataSetSourcesInfo.DataSetSourceDimensionSet.DimmensionSet[dimension.Key])))["MappedName"] = cNamePerDataSetFromDico;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Rebuilds the DimensionMap table from scratch on every call. Rows, names, mappings and
        /// exclusions are cleared first because MapIDs are just positions in this pass and would
        /// not match anything kept from an earlier one.
        /// </summary>
        protected override void BindData()
        {
            // The add button only makes sense with text in the box; tbxName_TextChanged keeps this
            // in step afterwards.
            btnAddDimName.Enabled = tbxName.Text.Length > 0;
            if (this.mDataSet == null)
            {
                this.mDataSet = new DataSet();
            }

            DataTable table;

            int ind = mDataSet.Tables.IndexOf(cDataTableName);
            if (ind > -1)
            {
                table = mDataSet.Tables[ind];
            }
            else
            {
                // First call only: creates the table with an Int32 MapID and seven string columns.
                // Locked holds "T" for rows whose name came from the saved mapping and "F"
                // otherwise.
                table = new DataTable(cDataTableName);
                mDataSet.Tables.Add(table);
                DataColumn dcol = new DataColumn();
                
                dcol.DataType = System.Type.GetType("System.Int32");
                dcol.ColumnName = cMapID;
                table.Columns.Add(dcol);
                
                dcol = new DataColumn();
                dcol.DataType = System.Type.GetType("System.String");
                dcol.ColumnName = cNewName;
                table.Columns.Add(dcol);

                dcol = new DataColumn();
                dcol.DataType = System.Type.GetType("System.String");
                dcol.ColumnName = cDataSourceServer;
                table.Columns.Add(dcol);

                dcol = new DataColumn();
                dcol.DataType = System.Type.GetType("System.String");
                dcol.ColumnName = cDataSourceDatabase;
                table.Columns.Add(dcol);

                dcol = new DataColumn();
                dcol.DataType = System.Type.GetType("System.String");
                dcol.ColumnName = cDataSource;
                table.Columns.Add(dcol);

                dcol = new DataColumn();
                dcol.DataType = System.Type.GetType("System.String");
                dcol.ColumnName = cDataSet;
                table.Columns.Add(dcol);

                dcol = new DataColumn();
                dcol.DataType = System.Type.GetType("System.String");
                dcol.ColumnName = cNameAtSource;
                table.Columns.Add(dcol);

                dcol = new DataColumn();
                dcol.DataType = System.Type.GetType("System.String");
                dcol.ColumnName = cLocked;
                table.Columns.Add(dcol);

                foreach (DataColumn col in table.Columns)
                {
                    col.AllowDBNull = true;
                }
            }
            table.Rows.Clear();
            mNameList.Clear();
            mNewNames.Clear();
            mJunkList.Clear();

            // MapIDs start at 0 and rise by one per dimension in enumeration order; their string
            // form keys mNewNames and mJunkList and appears in the hidden MapID column of the map
            // list.
            int mapID = 0;

            table.Rows.Clear();

            IDataWarehouseInfo cDataWarehouseInfo = _stateController.DataWarehouseInfo;

            // For an existing EDV, the mapping saved in its database is read so earlier names can
            // be shown locked. For a new EDV nothing is saved, so both old lists are emptied.
            if (!cDataWarehouseInfo.CreateNewEDV)
            {
                DallaVel.DataSetSourceHelper cDataSetSourceHelper = new DallaVel.DataSetSourceHelper(cDataWarehouseInfo.ServerInfo);
                ISQLServer cISQLServerEDVLDV = cDataSetSourceHelper.DBServer;
                // Picks the EDV and DM databases out of the server's list by the names in the
                // warehouse info; only DatabaseEDV is queried below.
                foreach (ISQLDatabase cISQLDatabase in cISQLServerEDVLDV.Databases)
                {
                    if (cISQLDatabase.Name == cDataWarehouseInfo.DataWarehouseEDVName)
                    {
                        cISQLServerEDVLDV.DatabaseEDV = cISQLDatabase;
                    }

                    if (cISQLDatabase.Name == cDataWarehouseInfo.DataWarehouseDMName)
                    {
                        cISQLServerEDVLDV.DatabaseDM = cISQLDatabase;
                    }
                }

                // Each result entry holds one saved mapping row as a hashtable, read by column
                // name below.
                Hashtable queryResults = cISQLServerEDVLDV.DatabaseEDV.ExecuteWithResults(GARRORIO.Common.Const.SQL_EDV_HENT_DIMENSION_MAPNING);

                foreach (DictionaryEntry dimensionRow in queryResults)
                {
                    string cDataSourceServer = ((Hashtable)(dimensionRow.Value))["ServerNavn"].ToString();
                    // The "(LOCAL)" alias, matched case-insensitively, is replaced by the
                    // connected server's name, so the composite key carries that name instead of
                    // the alias.
                    if (cDataSourceServer.ToUpper() == "(LOCAL)")
                    {
                        cDataSourceServer = cISQLServerEDVLDV.Name;
                    }

                    string cDataSourceDatabase = ((Hashtable)(dimensionRow.Value))["DatabaseNavn"].ToString();
                    string cDataSet = ((Hashtable)(dimensionRow.Value))["DatasaetNavn"].ToString();
                    string cNameAtSource = ((Hashtable)(dimensionRow.Value))["OriginalDimensionsNavn"].ToString();
                    string cDataSource = ((Hashtable)(dimensionRow.Value))["PluginNavn"].ToString();
                    string newDimensionName = ((Hashtable)(dimensionRow.Value))["NytDimensionsNavn"].ToString();

                    string cKey = cDataSourceServer + ":" +
                            cDataSourceDatabase + ":" +
                            cDataSet + ":" +
                            cDataSource + ":" +
                            cNameAtSource;

                    // A saved row with an empty new name marks an excluded dimension: "Y" goes to
                    // _OldJunkList and no name is recorded. A named row, e.g. "Region", gives "N"
                    // and a _OldNameList entry. For a key seen twice, the first saved entry wins.
                    string junkValue = string.IsNullOrEmpty(newDimensionName) ? "Y" : "N";
                    if (!this._OldNameList.ContainsKey(cKey) && junkValue == "N")
                    {
                        this._OldNameList.Add(cKey, newDimensionName);
                    }

                    if (!this._OldJunkList.ContainsKey(cKey))
                    {
                        this._OldJunkList.Add(cKey, junkValue);
                    }
                }
            }
            else
            {
                this._OldNameList.Clear();
                this._OldJunkList.Clear();
            }

            // One row per dimension of each chosen data set source; plugins or sources with no
            // chosen data sets, or with no dimensions, add nothing.
            foreach (ILDVPluginInfo cPlugin in _chosenPluginInfos.ChosenPluginInfosAll)
            {
                if (cPlugin.ChosenDataSetSourcesInfos != null && cPlugin.ChosenDataSetSourcesInfos.DataSetSources != null)
                {
                    foreach (IDataSourceSetInfo cDataSetSourcesInfo in cPlugin.ChosenDataSetSourcesInfos.DataSetSources)
                    {
                        if (cDataSetSourcesInfo.DataSetSourceDimensionSet.DimmensionSet.Count > 0)
                        {
                            foreach (DictionaryEntry dimension in cDataSetSourcesInfo.DataSetSourceDimensionSet.DimmensionSet)
                            {
                                string cDataSourceServer = cDataSetSourcesInfo.SQLServerName;
                                string cDataSourceDatabase = cDataSetSourcesInfo.DatabaseName;
                                string cDataSet = cDataSetSourcesInfo.DataSetSourceName;
                                string cNameAtSource = (((Hashtable)(dimension.Value))["Code"]).ToString();
                                string cDataSource = cPlugin.IdentityName;
                                string cNamePerDataSet = "";

                                string cKey = cDataSourceServer + ":" +
                                    cDataSourceDatabase + ":" +
                                    cDataSet + ":" +
                                    cDataSource + ":" +
                                    cNameAtSource;

                                string cIsJunk = string.Empty;
                                DataRow newRow = table.NewRow();
                                // Earlier choices come from the dimension's own hashtable, as
                                // written by GetBoundData on a previous pass. NewName supplies the
                                // name, and isJunked, when present, takes precedence over the
                                // saved exclusion.
                                if ((((Hashtable)(dimension.Value))).ContainsKey(cNewName))
                                {
                                    cNamePerDataSet = (((Hashtable)(dimension.Value)))[cNewName].ToString();
                                }
                                    
                                if ((((Hashtable)(dimension.Value))).ContainsKey("isJunked"))
                                {
                                    cIsJunk = (((Hashtable)(dimension.Value)))["isJunked"].ToString();
                                }
                                else if(this._OldJunkList.ContainsKey(cKey))
                                {
                                    cIsJunk = this._OldJunkList[cKey].ToString();
                                }

                                
                                // A saved name overrides whatever the dimension carried and locks
                                // the row. Locked rows are drawn grey, can't stay selected in the
                                // map list, and their names can't be deleted.
                                if (this._OldNameList.ContainsKey(cKey))
                                {
                                    cNamePerDataSet = this._OldNameList[cKey].ToString();
                                    newRow[cLocked] = "T";
                                    
                                }
                                else
                                {
                                    newRow[cLocked] = "F";
                                }

                                // Only non-empty names become mappings. The name list is keyed by
                                // lowercase, so "Region" and "REGION" share one entry and the
                                // first spelling seen is kept.
                                if (cNamePerDataSet != "")
                                {
                                    mNewNames.Add(mapID.ToString(), cNamePerDataSet);
                                    if (!mNameList.ContainsKey(cNamePerDataSet.ToLower()))
                                    {
                                        mNameList.Add(cNamePerDataSet.ToLower(), cNamePerDataSet);
                                    }
                                }

                                // Excluded rows get the fixed exclusion text as their value, which
                                // the map list shows in place of a name.
                                if (cIsJunk == "Y")
                                {
                                    mJunkList.Add(mapID.ToString(), C_JUNK_MESSAGE);
                                }

                                newRow[cNewName] = cNamePerDataSet;
                                // Post-increment: this row gets the current id and the next
                                // dimension gets one higher.
                                newRow[cMapID] = mapID++;
                                newRow[DimensionMappingDialog.cDataSourceServer] = cDataSourceServer;
                                newRow[DimensionMappingDialog.cDataSourceDatabase] = cDataSourceDatabase;
                                newRow[DimensionMappingDialog.cDataSource] = cDataSource;
                                newRow[DimensionMappingDialog.cDataSet] = cDataSet;
                                newRow[DimensionMappingDialog.cNameAtSource] = cNameAtSource;

                                table.Rows.Add(newRow);
                            }
                            // Runs after each data set source's rows are added. Names already in
                            // the list are then applied to every unmapped, non-excluded row whose
                            // normalised source name matches one of them (see syncNames).
                            syncNames();
                        }
                    }
                }
            }

            // Names of locked rows, gathered once all rows exist. refreshDimNames and
            // removeNameByMapID read this list, so it must be built before refreshDimNames runs
            // below.
            this.lockedNameList = new ArrayList();
            foreach (DataRow row in table.Rows)
            {
                string name = row[cNewName].ToString();
                if (row[cLocked].ToString() == "T" && !(lockedNameList.Contains(name)))
                {
                    lockedNameList.Add(name);
                }
            }

            // populateDialog fills the plugin box, whose selection cascades into the data set box
            // and the map list; refreshDimNames then fills the name list and recolours the listed
            // rows.
            populateDialog(this.mDataSet);
            refreshDimNames();
        }

        /// <summary>
        /// Selecting index 0 right after clearing the items changes the selection, so
        /// cbbDataSource_SelectedIndexChanged fills cbbDataSet. That box then selects its own first
        /// entry and lists that data set's rows through PopulateMapValues.
        /// </summary>
        public void populateDialog(DataSet dataSet)
        {
            this.mDataSet = dataSet;
            DataTable table = this.mDataSet.Tables[cDataTableName];
            cbbDataSource.Items.Clear();

            foreach (DataRow row in table.Rows)
            {
                // Distinct plugin names only, e.g. three rows from P1 and two from P2 give two
                // entries.
                if (!cbbDataSource.Items.Contains(row[cDataSource].ToString()))
                {
                    cbbDataSource.Items.Add(row[cDataSource].ToString());
                }
            }

            cbbDataSource.Sorted = true;
            if (cbbDataSource.Items.Count > 0) 
            {
                cbbDataSource.SelectedIndex = 0;
            }
            tbxName.Focus();
        }

        /// <summary>
        /// Writes each row's current mapping from mNewNames into its NewName column. Rows without a
        /// mapping keep the value they had, and exclusions are not written.
        /// </summary>
        private void StoreCurrentValues()
        {
            DataTable table = this.mDataSet.Tables[cDataTableName];
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    if (mNewNames.ContainsKey(row[cMapID].ToString()))
                    {
                        row[cNewName] = mNewNames[row[cMapID].ToString()];
                    }
                }
            }
        }

        /// <summary>
        /// Label shown in the data set box and used to match rows to the selected entry, e.g. data
        /// set Sales on server SRV, database DB gives "Sales (SRV, DB)". It leaves out the plugin,
        /// so callers compare the plugin box selection separately.
        /// </summary>
        private String DataSetIdentifier(DataRow row)
        {
            return row[cDataSet].ToString()
                 + " (" +
                 row[cDataSourceServer].ToString() + ", " +
                 row[cDataSourceDatabase].ToString() + ")";
        }

        /// <summary>
        /// Lists only rows of the selected plugin and data set; with either box unselected the list
        /// is left as it was. Column 0 shows the name, the exclusion text or nothing, and column 2
        /// shows the source name. Column 1 holds the MapID in a zero-width column, which other
        /// handlers read back from SubItems[1].
        /// </summary>
        private void PopulateMapValues()
        {
            DataTable table = this.mDataSet.Tables[cDataTableName];
            if ((cbbDataSet.SelectedIndex > -1) && (cbbDataSource.SelectedIndex > -1))
            {
                lvxMaps.Items.Clear();
                foreach (DataRow row in table.Rows)
                {
                    String dataSourceDataSet = DataSetIdentifier(row);
                    if (cbbDataSource.Items[cbbDataSource.SelectedIndex].ToString() == row[cDataSource].ToString() &&
                        cbbDataSet.Items[cbbDataSet.SelectedIndex].ToString() == dataSourceDataSet)
                    {
                        ListViewItem item;
                        if (mNewNames.ContainsKey(row[cMapID].ToString()))
                        {
                            item = new ListViewItem(mNewNames[row[cMapID].ToString()].ToString());
                        }
                        else if (mJunkList.ContainsKey(row[cMapID].ToString()))
                        {
                            item = new ListViewItem(mJunkList[row[cMapID].ToString()].ToString());
                        }
                        else
                        {
                            item = new ListViewItem();
                        }

                        item.SubItems.Add(row[cMapID].ToString());
                        item.SubItems.Add(row[cNameAtSource].ToString());
                        // Handlers test ForeColor against cLockedColor rather than the Locked
                        // column, so this colour is what keeps a locked row from being edited.
                        if (row[cLocked].ToString() == "T")
                        {
                            item.ForeColor = cLockedColor;
                        }

                        lvxMaps.Items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the name once, case-insensitively, then lets syncNames map every open row whose
        /// normalised source name equals the name's lowercase form, and redraws both lists.
        /// </summary>
        private void addName(string strName)
        {
            if (!mNameList.ContainsKey(strName.ToLower()))
            {
                mNameList.Add(strName.ToLower(), strName);
            }

            syncNames();
            refreshDimNames();
        }

        /// <summary>
        /// Maps a MapID to a name and makes sure the name is in the list; a MapID that is already
        /// mapped is left unchanged.
        /// </summary>
        private void addNameByMapID(string mapID, string strName)
        {
            if (!mNewNames.ContainsKey(mapID))
            {
                mNewNames.Add(mapID, strName);

                if (!mNameList.ContainsKey(strName.ToLower()))
                {
                    mNameList.Add(strName.ToLower(), strName);
                }
            }
        }

        /// <summary>
        /// An unknown name does nothing. Removing a name from the list makes syncNames drop every
        /// mapping that used it, across all data sets, before the lists are redrawn.
        /// </summary>
        private void removeName(string strName)
        {
            if (mNameList.ContainsKey(strName.ToLower()))
            {
                mNameList.Remove(strName.ToLower());
                syncNames();
                refreshDimNames();
            }
        }

        /// <summary>
        /// Drops one MapID's mapping. Its name leaves the list only when no other MapID used it and
        /// it is not a locked name. The count includes the mapping being removed, so 1 means it was
        /// the only user: if MapIDs 3 and 7 both map to "Region", removing 3 counts 2 and "Region"
        /// stays for 7.
        /// </summary>
        private void removeNameByMapID(string mapID)
        {
            if (mNewNames.ContainsKey(mapID)) 
            {

                string val = mNewNames[mapID].ToString();
                int count = 0;
                foreach (DictionaryEntry item in this.mNewNames)
                {
                    if (item.Value.Equals(val))
                    {
                        count++;
                    }
                }
                mNewNames.Remove(mapID);

                if ((mNameList.ContainsKey(val.ToLower())) && !(lockedNameList.Contains(val)) && count == 1)
                {
                    mNameList.Remove(val.ToLower());
                }
            }
        }

        /// <summary>
        /// Two steps per row. First it drops a mapping whose name has left the name list. Then it
        /// maps an unmapped, non-excluded row whose normalised source name is a key of the name
        /// list. Applies to rows of every data set, not only the listed one.
        /// </summary>
        private void syncNames()
        {
            DataTable table = this.mDataSet.Tables[cDataTableName];
            foreach (DataRow row in table.Rows)
            {
                // ContainsValue compares the stored spelling, not the lowercase key, so a mapping
                // must hold exactly the spelling kept in the list to survive.
                if (mNewNames.ContainsKey(row[cMapID].ToString()) &&
                    !mNameList.ContainsValue(mNewNames[row[cMapID].ToString()]))
                {
                    mNewNames.Remove(row[cMapID].ToString());
                }

                // Normalising lowercases the source name, turns each non-word character into "_"
                // and strips leading digits and underscores. For example "2 Region-Code" becomes
                // "region_code", which matches once "Region_Code" has been added.
                string prefix = Regex.Replace(row[cNameAtSource].ToString().ToLower(), @"\W", "_");
                prefix = Regex.Replace(prefix, @"^(\d|[_])+", "");
                if (mNameList.ContainsKey(prefix) &&
                    !mNewNames.ContainsKey(row[cMapID].ToString()) &&
                    !mJunkList.ContainsKey(row[cMapID].ToString()))
                {
                    mNewNames.Add(row[cMapID].ToString(), mNameList[prefix]);
                }
            }
        }

        /// <summary>
        /// Rebuilds the name list from mNameList values in lowercase-key order, greying locked
        /// names. It then recolours the map rows from the collections: mapped rows black, excluded
        /// rows red with the exclusion text, other rows blank and black; grey rows keep their grey.
        /// </summary>
        private void refreshDimNames()
        {
            lvxDimNames.Items.Clear();
            DataTable table = this.mDataSet.Tables[cDataTableName];

            foreach (string nameStr in mNameList.Values)
            {
                ListViewItem item = lvxDimNames.Items.Add(nameStr);
                if (lockedNameList.Contains(nameStr))
                {
                    item.ForeColor = cLockedColor;
                }
            }

            foreach (ListViewItem item in lvxMaps.Items)
            {
                // MapIDs are digit strings, so lower-casing them changes nothing and the lookups
                // match the keys added elsewhere.
                if (mNewNames.ContainsKey(item.SubItems[1].Text.ToLower()))
                {
                    item.SubItems[0].Text = mNewNames[item.SubItems[1].Text].ToString();
                    if (item.ForeColor != cLockedColor)
                    {
                        item.ForeColor = cNormalForeColor;
                    }
                }
                else if (mJunkList.ContainsKey(item.SubItems[1].Text.ToLower()))
                {
                    item.SubItems[0].Text = mJunkList[item.SubItems[1].Text].ToString();
                    if (item.ForeColor != cLockedColor)
                    {
                        item.ForeColor = cJunkColor;
                    }
                }
                else
                {
                    item.SubItems[0].Text = "";
                    if (item.ForeColor != cLockedColor)
                    {
                        item.ForeColor = cNormalForeColor;
                    }
                }
            }
        }

        /// <summary>
        /// Sets buttons from both selections. Rename needs one name and one row, copy needs at
        /// least one row, and delete needs one name that isn't grey. The exclude button needs some
        /// selected row, unless the selection is a single mapped grey row.
        /// </summary>
        private void RefeshButtons()
        {
            bool isMapItemSelected = lvxMaps.SelectedItems.Count == 1;
            bool isDimMapped = false;
            bool isDimJunked = false;
            int countJunk = 0;

            if (isMapItemSelected)
            {
                ListViewItem item = lvxMaps.SelectedItems[0];
                isDimMapped = mNewNames.ContainsKey(item.SubItems[1].Text.ToLower());
                isDimJunked = mJunkList.ContainsKey(item.SubItems[1].Text.ToLower());                
            }
            else
            {
                foreach (ListViewItem item in lvxMaps.SelectedItems)
                {
                    if (mJunkList.ContainsKey(item.SubItems[1].Text))
                    {
                        countJunk++;
                    }
                }
            }

            btnRename.Enabled = (lvxDimNames.SelectedItems.Count == 1) &&
                                (lvxMaps.SelectedItems.Count == 1);
            btnCopyName.Enabled = lvxMaps.SelectedItems.Count > 0;
            btnRemoveDimName.Enabled = (lvxDimNames.SelectedItems.Count == 1) &&
                                        (lvxDimNames.SelectedItems[0].ForeColor != cLockedColor);

            btnJunkToogle.Enabled = (lvxMaps.SelectedItems.Count > 0) &&
                                    (
                                        !isMapItemSelected ||
                                        !(isDimMapped && (lvxMaps.SelectedItems[0].ForeColor == cLockedColor))
                                    );

            // With one row, the caption is "Medtages" when that row is excluded. With several, it
            // is "Medtages" when excluded rows outnumber the rest: 3 selected with 2 excluded
            // gives 2 > 1 and "Medtages", while 2 of 4 gives 2 > 2, false, and "Medtages ikke".
            if (isMapItemSelected)
            {
                btnJunkToogle.Text = (isDimJunked) ? "&Medtages" : "&Medtages ikke";
            }
            else
            {
                btnJunkToogle.Text = (countJunk > (lvxMaps.SelectedItems.Count - countJunk)) ? "&Medtages" : "&Medtages ikke";
            }
        }

        /// <summary>
        /// For each selected row, a name made from its source name goes into tbxName, the row's
        /// exclusion is lifted and the add button's click is performed. For a source name like
        /// "Region Code" both this and syncNames give "region_code", so adding the name maps the
        /// row. The exclusion must go first, because syncNames skips excluded rows.
        /// </summary>
        private void btnCopyName_Click(object sender, System.EventArgs e)
        {
            foreach (ListViewItem item in this.lvxMaps.SelectedItems)
            {
                string newName = Regex.Replace(item.SubItems[2].Text, @"\W", "_");
                tbxName.Text = validName(newName);

                // Check for / fjern fra junkListe!!
                string newMapID = Regex.Replace(item.SubItems[1].Text, @"\W", "_");
                RemoveMapIDFromJunkList(newMapID);

                // Runs btnAddDimName_Click, which checks the name, calls addName and empties
                // tbxName before the next selected row.
                btnAddDimName.PerformClick();
            }
        }

        /// <summary>
        /// Valid names start with an ASCII letter or æ, ø or å and continue with those, digits or
        /// "_". Otherwise it trims a trailing run of invalid characters, turns each remaining one
        /// into "_" and drops leading digits and underscores, e.g. "1 Sales-Area!" gives "1
        /// Sales-Area", then "1_Sales_Area", then "Sales_Area". The result matches the pattern or
        /// is empty, e.g. "123" gives "".
        /// </summary>
        private string validName(string name)
        {
            string newName = name;
            Regex validName = new Regex(@"^[A-Za-zæøåÆØÅ]([A-Za-z0-9_æøåÆØÅ]){0,}$");
            if (!validName.IsMatch(newName))
            {
                newName = Regex.Replace(newName, @"[^A-Za-z0-9_æøåÆØÅ]+$", "");
                newName = Regex.Replace(newName, @"[^A-Za-z0-9_æøåÆØÅ]", "_");
                newName = Regex.Replace(newName, @"^(\d|[_])+", "");
            }

            return newName;
        }

        private void btnAddDimName_Click(object sender, System.EventArgs e)
        {
            Regex validName = new Regex(@"^(\w)+$");
            Regex validNameNoBegToNum = new Regex(@"^(\D)");
            if (!validName.IsMatch(tbxName.Text))
            {
                base.ShowMessage("Kunne ikke tilføje navn, da navnet kun må indeholde almindelige bogstaver, tal og _",
                                "Fejl ved indtasting af navn", 
                                MessageBoxIcon.Warning);
            }

            // An empty box fails this pattern too, so it is never added.
            if (!validNameNoBegToNum.IsMatch(tbxName.Text))
            {
                base.ShowMessage("Kunne ikke tilføje navn, da navnet ikke må starte med et tal eller _",
                                "Fejl ved indtasting af navn", 
                                MessageBoxIcon.Warning);
                return;
            }

            // Clearing the box raises TextChanged, which disables the add button until new text
            // arrives.
            addName(tbxName.Text);
            tbxName.Text = "";
        }

        /// <summary>
        /// The answer arrives in DialogMessage_message, which is attached just before the question
        /// and detaches itself on its first call, so repeated deletions don't stack handlers. The
        /// button is disabled for grey names, so saved names can't be deleted here.
        /// </summary>
        private void btnRemoveDimName_Click(object sender, System.EventArgs e)
        {
            if (lvxDimNames.SelectedItems.Count == 1)
            {
                DialogMessage.message += new GARRORIO.Common.DialogMessage.MessageHandler(DialogMessage_message);
                base.ShowMessage("Ønsker du sletter samtlige navngivne dimmensioner med navnet: " + lvxDimNames.SelectedItems[0].Text + " ?",
                    "Du er ved at slette et dimmensionsnavn", MessageBoxIcon.Question, MessageBoxButtons.YesNo);
            }
        }

        /// <summary>
        /// Acts only on Yes with this exact headline, which must stay identical to the one passed
        /// in btnRemoveDimName_Click. The name is put into tbxName, and removeName then clears
        /// every mapping that used it.
        /// </summary>
        private void DialogMessage_message(object sender, string headLine, DialogResult dialogResult)
        {
            this.DialogMessage.message -= new GARRORIO.Common.DialogMessage.MessageHandler(DialogMessage_message);

            if ((headLine == "Du er ved at slette et dimmensionsnavn") &&
                (dialogResult == DialogResult.Yes))
            {
                this.tbxName.Text = lvxDimNames.SelectedItems[0].Text;
                removeName(lvxDimNames.SelectedItems[0].Text);
            }
        }

        /// <summary>
        /// Fills the data set box with the distinct labels of the selected plugin's rows, sorted,
        /// and selects the first, which lists its rows through cbbDataSet_SelectedIndexChanged. If
        /// the plugin has no rows the box stays empty.
        /// </summary>
        private void cbbDataSource_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            DataTable table = this.mDataSet.Tables[cDataTableName];
            cbbDataSet.Items.Clear();
            foreach (DataRow row in table.Rows)
            {
                String dataSourceDataSet =  DataSetIdentifier(row);
                if (cbbDataSource.Items[cbbDataSource.SelectedIndex].ToString() == row[cDataSource].ToString() &&
                    !cbbDataSet.Items.Contains(dataSourceDataSet))
                {
                    cbbDataSet.Items.Add(dataSourceDataSet);
                }
            }
            cbbDataSet.Sorted = true;

            if (cbbDataSet.Items.Count > 0)
            {
                cbbDataSet.SelectedIndex = 0;
            }
        }

        private void cbbDataSet_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Repopulating the map list clears its selection, so the buttons are refreshed after
            // it.
            PopulateMapValues();

            RefeshButtons();
        }

        /// <summary>
        /// Assigns the selected name to the single selected row. duplicatedNames stays true only
        /// while no listed row already shows that name, so names are unique within one data set.
        /// With "Region" shown on MapID 4, giving "Region" to MapID 5 of the same data set is
        /// refused, while a row of another data set may use it.
        /// </summary>
        private void btnRename_Click(object sender, System.EventArgs e)
        {
            if ((lvxDimNames.SelectedItems.Count == 1) && (lvxMaps.SelectedItems.Count == 1))
            {
                ListViewItem item = lvxMaps.SelectedItems[0];
                ListViewItem newNameItem = lvxDimNames.SelectedItems[0];

                bool duplicatedNames = true;
                foreach (ListViewItem item2 in this.lvxMaps.Items)
                {
                    duplicatedNames &= item2.SubItems[0].Text != newNameItem.Text;
                }

                if (duplicatedNames)
                {
                    item.SubItems[0].Text = newNameItem.Text;
                    // A newly mapped row also loses its exclusion so it is never both named and
                    // excluded; remapping an already mapped row only replaces the name.
                    if (!mNewNames.ContainsKey(item.SubItems[1].Text))
                    {
                        mNewNames.Add(item.SubItems[1].Text, newNameItem.Text);
                        RemoveMapIDFromJunkList(item.SubItems[1].Text);
                    }
                    else
                    {
                        mNewNames[item.SubItems[1].Text] = newNameItem.Text;
                    }
                }
                else
                {
                    base.ShowMessage("Kunne ikke omnavngive dimensionsnavn. Navne skal være unikke per datasæt",
                                    "Fejl ved navngivning af dimension", 
                                    MessageBoxIcon.Warning);
                }
            }
            else
            {
                base.ShowMessage("Kunne ikke omnavngive dimensionsnavn. Vælg præcist et navn og en dimension",
                                 "Fejl ved navngivning af dimension", 
                                 MessageBoxIcon.Warning);
            }
        }

        private void lvxMaps_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Locked rows are deselected as soon as they are picked, so no button acts on them;
            // focus is removed too once nothing remains selected.
            foreach (ListViewItem item in lvxMaps.SelectedItems)
            {
                if (item.ForeColor == cLockedColor)
                {
                    item.Selected = false;
                    if (lvxMaps.SelectedItems.Count == 0)
                    {
                        item.Focused = false;
                    }
                }
            }
            RefeshButtons();
        }

        private void lvxDimNames_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            RefeshButtons();
        }

        private void tbxName_TextChanged(object sender, System.EventArgs e)
        {
            // Invalid text is rewritten through validName at once, e.g. "9a" becomes "a". Clear
            // and AppendText each raise TextChanged again, but the rewritten text already matches
            // or is empty, so the nested calls only update the add button. AppendText also leaves
            // the caret at the end.
            if (tbxName.Text.Length > 0)
            {
                Regex validNameRegex = new Regex(@"^[A-Za-zæøåÆØÅ]([A-Za-z0-9_æøåÆØÅ]){0,}$");
                string txt = tbxName.Text;

                if (!validNameRegex.IsMatch(tbxName.Text))
                {
                    tbxName.Clear();
                    tbxName.AppendText(validName(txt));
                }
            }

            btnAddDimName.Enabled = tbxName.Text.Length > 0;
        }

        /// <summary>
        /// Each selected row is handled on its own: an unmapped row flips between excluded and
        /// included, and a mapped row that isn't grey loses its name and becomes excluded. A mapped
        /// grey row is left alone, since itemJunked is true exactly when the row is drawn in the
        /// locked colour. With a mixed selection, rows can therefore change in opposite directions
        /// before refreshDimNames redraws.
        /// </summary>
        private void btnJunkToogle_Click(object sender, System.EventArgs e)
        {
            foreach (ListViewItem item in this.lvxMaps.SelectedItems)
            {
                bool isSelectedItemMapped = mNewNames.ContainsKey(item.SubItems[1].Text.ToLower());
                bool itemJunked = (item.ForeColor == cLockedColor) ? true : false;


                // Check for / fjern fra junkListe!!
                string newMapID = Regex.Replace(item.SubItems[1].Text, @"\W", "_");
                if (!isSelectedItemMapped)
                {
                    if (mJunkList.ContainsKey(item.SubItems[1].Text.ToLower()))
                    {
                        RemoveMapIDFromJunkList(newMapID);
                    }
                    else
                    {
                        AddMapIDToJunkList(newMapID);
                    }                    
                }
                else if (isSelectedItemMapped && !itemJunked)
                {
                    // Removing the name first keeps the row from being both named and excluded.
                    // The name stays in the list if other rows use it or it is locked.
                    removeNameByMapID(newMapID);
                    AddMapIDToJunkList(newMapID);
                }
            }

            refreshDimNames();
        }

        /// <summary>
        /// Adding an already excluded MapID does nothing, so repeated clicks leave one entry with
        /// the exclusion text.
        /// </summary>
        private void AddMapIDToJunkList(string mapID)
        {
            if (!mJunkList.ContainsKey(mapID))
            {
                mJunkList.Add(mapID, DimensionMappingDialog.C_JUNK_MESSAGE);
            }
        }

        /// <summary>
        /// Removing a MapID that isn't excluded does nothing, so callers need not check first.
        /// </summary>
        private void RemoveMapIDFromJunkList(string mapID)
        {
            if (mJunkList.ContainsKey(mapID))
            {
                mJunkList.Remove(mapID);
            }
        }

        /// <summary>
        /// Reports rows that are both named and excluded. Each conflict wraps the text built so
        /// far: new name, "(", earlier text, ") ", exclusion text, ",". With conflicts on names "A"
        /// then "B", the result is "B(A() [Medtages ikke],) [Medtages ikke],".
        /// </summary>
        private bool CheckNewNameAndJunkList(out string mapIDError)
        {
            bool returnBool = true;
            mapIDError = string.Empty;

            foreach (DataRow row in this.mDataSet.Tables[cDataTableName].Rows)
            {
                string dimMapId = row[cMapID].ToString();
                if (mNewNames.ContainsKey(dimMapId) && mJunkList.ContainsKey(dimMapId))
                {
                    mapIDError =String.Concat(mNewNames[dimMapId].ToString(),
                        "(", 
                        mapIDError,
                        ") ", 
                        mJunkList[dimMapId]?.ToString(), 
                        ",");
                    returnBool = false;
                }
            }
            return returnBool;
        }

        /// <summary>
        /// Builds a diagnostic text in the out string only. First come the conflicting MapIDs, each
        /// as " id,", then a newline, then a fixed-width table of every row with MapID, source
        /// name, new name or "ingen værdi", and whether it is excluded.
        /// </summary>
        private void CheckNewNameAndJunkListTest(out string mapIDError)
        {
            string dimMapId;

            mapIDError = string.Empty;
            DataTable dt = this.mDataSet.Tables[cDataTableName];
            foreach (DataRow row in this.mDataSet.Tables[cDataTableName].Rows)
            {
                dimMapId = row[cMapID].ToString();
                if (mNewNames.ContainsKey(dimMapId) && mJunkList.ContainsKey(dimMapId))
                {
                    mapIDError += " " + dimMapId + ",";
                }
            }

            mapIDError += System.Environment.NewLine;
            mapIDError += string.Format("{0,5} {1,20} {2,20} {3,10}",
                new object[] { 
                    "mapID",
                    "________________Old", 
                    "_________________New", 
                    "Junk"
                }) + System.Environment.NewLine;

            foreach (DataRow row in dt.Rows)
            {
                dimMapId = row[cMapID].ToString();
                string newVal = "ingen værdi";
                if (mNewNames.ContainsKey(dimMapId))
                {
                    newVal = mNewNames[dimMapId].ToString();
                }

                // Fields are right-aligned to the given widths. Names shorter than 20 are first
                // padded on the left with underscores, e.g. "Region" gets 14 underscores in front;
                // longer names are not cut.
                mapIDError += string.Format("{0,5} {1,20} {2,20} {3,10}",
                    new object[] { 
                        dimMapId, 
                        row[cNameAtSource].ToString().PadLeft(20, '_'), 
                        newVal.PadLeft(20, '_'), 
                        mJunkList.ContainsKey(dimMapId).ToString()
                    }) + System.Environment.NewLine;
            }
        }
        
        /// <summary>
        /// Groups rows by plugin, data set, server and database, then counts named, excluded and
        /// total rows per group. A group fails when it has no named row, even if every row is
        /// excluded, or when named plus excluded differs from its size: 5 rows with 2 named and 2
        /// excluded gives 4 ≠ 5. Each failing group adds one line to mapError.
        /// </summary>
        private bool CheckForMinimumMappingByDataSet(out string mapError)
        {
            bool returnBool = true;
            string dataSetRef = string.Empty;
            int cntDimMapping = 0;
            int cntDimMappJunk = 0;
            int cnt = 0;
            string dataSetID = string.Empty;
            string dimMapId = string.Empty;
            
            ArrayList cds = new ArrayList();
            mapError = string.Empty;

            PluginDataSetDelegate pluginDataSource = delegate(DataRow row)
            {
                return row[cDataSource].ToString() + "-" + row[cDataSet].ToString() + " (" +
                        row[cDataSourceServer].ToString() + ", " +
                        row[cDataSourceDatabase].ToString() + ")";
            };

            DataTable dt = this.mDataSet.Tables[cDataTableName];

            foreach (DataRow row in dt.Rows)
            {
                dataSetID = pluginDataSource(row);
                // ArrayList.Contains keeps groups distinct and in first-seen order. Each group
                // then rescans all rows, so the work grows with groups times rows.
                if (!cds.Contains(dataSetID))
                {
                    cds.Add(dataSetID);
                }
            }


            foreach (object obj in cds)
            {
                cntDimMapping = 0;
                cntDimMappJunk = 0;
                cnt = 0;

                dataSetRef = obj.ToString();

                foreach (DataRow row in dt.Rows)
                {
                    dataSetID = pluginDataSource(row);
                    dimMapId = row[cMapID].ToString();
                    if (dataSetID.Equals(dataSetRef))
                    {
                        cntDimMapping = (mNewNames.ContainsKey(dimMapId)) ? cntDimMapping + 1 : cntDimMapping;
                        cntDimMappJunk = (mJunkList.ContainsKey(dimMapId)) ? cntDimMappJunk + 1 : cntDimMappJunk;
                        cnt++;
                    }
                }

                // A group with no named row reports only this message, not the missing-names one
                // as well.
                if (cntDimMapping <= 0)
                {
                    mapError += "Der skal være navngivet mindst een dimension i dataset: \"" +
                        dataSetRef + "\"." + System.Environment.NewLine;
                    returnBool = false;
                }
                else if (cntDimMapping + cntDimMappJunk != cnt)
                {
                    mapError += "Nogle kildenavne mangler at blive navngivet i dataset: \"" +
                                    dataSetRef + "\"." + System.Environment.NewLine;
                    returnBool = false;
                }                
            }

            return returnBool;
        }
    }
}
