/*
 * Lets the user give each dimension code of the chosen plugin data sets a reporting name, or mark
 * it as excluded ("junk"). BindData builds one DimensionMap row per dimension code, numbered by
 * MapID. On an existing warehouse it merges the mapping stored in the EDV database; rows whose
 * name comes from that stored mapping are locked and shown grey. While the dialog is open, every
 * edit works on three in-memory tables keyed by MapID or lowercase name, and the list views are
 * redrawn from them. ValidateTermination checks the result. GetBoundData then writes names and
 * junk flags back into the plugin info dimension hashtables, matched on a
 * server:database:dataset:plugin:code key.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Data;
using System.Collections;
using DallaVel;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;

namespace DorveTix.Middle
{
    /// <summary>
    /// Summary description for DimensionMappingDialog.
    /// </summary>
    public class DimensionMappingDialog : DallaVel.UserDialog
    {
        #region Form Elements

        private System.Windows.Forms.GroupBox gbxTest;
        /// <summary>
        /// ListView for the dimensionnames in the report
        /// </summary>
        private System.Windows.Forms.ListView lvxDimNames;
        private System.Windows.Forms.Button btnAddDimName;
        /// <summary>
        /// Label for headline
        /// </summary>
        private System.Windows.Forms.Label lblHeading;
        /// <summary>
        /// Label for explanation
        /// </summary>
        private System.Windows.Forms.Label lblExplanation;
        private System.Windows.Forms.Button btnRename;
        private System.Windows.Forms.Label lblDataSource;
        private System.Windows.Forms.Label lblDataSet;
        private System.Windows.Forms.TextBox tbxName;
        private System.Windows.Forms.Label lblNameList;
        private System.Windows.Forms.ColumnHeader chxDataSourceName;
        /// <summary>
        /// Holds three columns: the new name (or the junk marker), the MapID with zero width so it
        /// is hidden, and the source code. Handlers read the MapID back from SubItems[1] to look
        /// rows up in mNewNames and mJunkList.
        /// </summary>
        private System.Windows.Forms.ListView lvxMaps;
        /// <summary>
        /// Lists the distinct plugin names found in the map table. Changing its selection refills
        /// cbbDataSet.
        /// </summary>
        private System.Windows.Forms.ComboBox cbbDataSource;
        /// <summary>
        /// Lists the "DataSet (Server, Database)" identifiers of the selected plugin. Changing its
        /// selection refills lvxMaps.
        /// </summary>
        private System.Windows.Forms.ComboBox cbbDataSet;
        private System.Windows.Forms.ColumnHeader chxVisualName;
        private System.Windows.Forms.ColumnHeader chxMapID;
        private System.Windows.Forms.Button btnRemoveDimName;
        private System.Windows.Forms.ColumnHeader chxOldName;
        private System.Windows.Forms.Button btnCopyName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label_NewReportDimName;
        private System.Windows.Forms.Label label_DimMap;
        /// <summary>
        /// Holds the distinct names of locked rows and is rebuilt by BindData. These names are
        /// drawn grey, cannot be deleted from the name list, and are kept in mNameList when a row
        /// loses its name.
        /// </summary>
        private System.Collections.ArrayList lockedNameList;

        #endregion

        #region Fields
        /// <summary>
        /// Used to readable constatns in code
        /// </summary>
        private const string cMapID = "MapID";
        /// <summary>
        /// Used to readable constatns in code
        /// </summary>
        private const string cNewName = "NewName";
        /// <summary>
        /// Used to readable constatns in code
        /// </summary>
        private const string cDataSourceServer = "DataSourceServer";
        /// <summary>
        /// Used to readable constatns in code
        /// </summary>
        private const string cDataSourceDatabase = "DataSourceDatabase";
        /// <summary>
        /// Used to readable constatns in code
        /// </summary>
        private const string cDataSource = "Plugin";
        /// <summary>
        /// Used to readable constatns in code
        /// </summary>
        private const string cDataSet = "DataSet";
        /// <summary>
        /// Used to readable constatns in code
        /// </summary>
        private const string cNameAtSource = "NameAtSource";
        /// <summary>
        /// Used to readable constatns in code
        /// </summary>
        private const string cDataTableName = "DimensionMap";
        /// <summary>
        /// Column whose value is "T" when the row's name came from the stored mapping and "F"
        /// otherwise.
        /// </summary>
        private const string cLocked = "Locked";
        /// <summary>
        /// The value stored in mJunkList for each excluded MapID. It is also the text shown in the
        /// first lvxMaps column for such rows.
        /// </summary>
        private const string C_JUNK_MESSAGE = "[Medtages ikke]";
        /// <summary>
        /// Prefix of the NS plugin's source-replacement keys, such as prefix + "OldServer" or, in
        /// indexed form, prefix + "OldServer0".
        /// </summary>
        private const string C_NS_BC_SOURCE_REPLACEMENT_PREFIX = "NSBCSourceReplacement";
        /// <summary>
        /// Plugin info key giving how many indexed NS replacement entries exist. Entries are
        /// numbered from 0 to count - 1.
        /// </summary>
        private const string C_NS_BC_SOURCE_REPLACEMENT_COUNT = "NSBCSourceReplacementCount";
        /// <summary>
        /// Prefix of the SLS plugin's source-replacement keys. SLS only uses the unindexed key
        /// form.
        /// </summary>
        private const string C_SLS_SOURCE_REPLACEMENT_PREFIX = "SLSSourceReplacement";
        #endregion
        private System.Windows.Forms.Button btnJunkToogle;

        #region Component Designer generated code

        /// <summary>
        /// Builds the designer layout and wires every event handler used below. The MapID column
        /// header has width 0, so the MapID travels with each list item without being shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblNameList = new System.Windows.Forms.Label();
            this.gbxTest = new System.Windows.Forms.GroupBox();
            this.btnJunkToogle = new System.Windows.Forms.Button();
            this.label_DimMap = new System.Windows.Forms.Label();
            this.label_NewReportDimName = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnCopyName = new System.Windows.Forms.Button();
            this.btnRemoveDimName = new System.Windows.Forms.Button();
            this.lblDataSource = new System.Windows.Forms.Label();
            this.cbbDataSet = new System.Windows.Forms.ComboBox();
            this.cbbDataSource = new System.Windows.Forms.ComboBox();
            this.lvxMaps = new System.Windows.Forms.ListView();
            this.chxVisualName = new System.Windows.Forms.ColumnHeader();
            this.chxMapID = new System.Windows.Forms.ColumnHeader();
            this.chxOldName = new System.Windows.Forms.ColumnHeader();
            this.btnRename = new System.Windows.Forms.Button();
            this.btnAddDimName = new System.Windows.Forms.Button();
            this.lvxDimNames = new System.Windows.Forms.ListView();
            this.chxDataSourceName = new System.Windows.Forms.ColumnHeader();
            this.tbxName = new System.Windows.Forms.TextBox();
            this.lblDataSet = new System.Windows.Forms.Label();
            this.lblHeading = new System.Windows.Forms.Label();
            this.lblExplanation = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.errProvider)).BeginInit();
            this.gbxTest.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblNameList
            // 
            this.lblNameList.Location = new System.Drawing.Point(16, 128);
            this.lblNameList.Name = "lblNameList";
            this.lblNameList.Size = new System.Drawing.Size(240, 16);
            this.lblNameList.TabIndex = 0;
            this.lblNameList.Text = "Dimensionsnavne til rapportering";
            // 
            // gbxTest
            // 
            this.gbxTest.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.gbxTest.Controls.Add(this.btnJunkToogle);
            this.gbxTest.Controls.Add(this.label_DimMap);
            this.gbxTest.Controls.Add(this.label_NewReportDimName);
            this.gbxTest.Controls.Add(this.label1);
            this.gbxTest.Controls.Add(this.btnCopyName);
            this.gbxTest.Controls.Add(this.btnRemoveDimName);
            this.gbxTest.Controls.Add(this.lblDataSource);
            this.gbxTest.Controls.Add(this.cbbDataSet);
            this.gbxTest.Controls.Add(this.cbbDataSource);
            this.gbxTest.Controls.Add(this.lvxMaps);
            this.gbxTest.Controls.Add(this.btnRename);
            this.gbxTest.Controls.Add(this.btnAddDimName);
            this.gbxTest.Controls.Add(this.lvxDimNames);
            this.gbxTest.Controls.Add(this.tbxName);
            this.gbxTest.Controls.Add(this.lblNameList);
            this.gbxTest.Location = new System.Drawing.Point(16, 88);
            this.gbxTest.Name = "gbxTest";
            this.gbxTest.Size = new System.Drawing.Size(760, 352);
            this.gbxTest.TabIndex = 0;
            this.gbxTest.TabStop = false;
            this.gbxTest.Text = "Navngiv dimensioner";
            // 
            // btnJunkToogle
            // 
            this.btnJunkToogle.Location = new System.Drawing.Point(276, 176);
            this.btnJunkToogle.Name = "btnJunkToogle";
            this.btnJunkToogle.Size = new System.Drawing.Size(120, 23);
            this.btnJunkToogle.TabIndex = 13;
            this.btnJunkToogle.Text = "Junk";
            this.btnJunkToogle.UseVisualStyleBackColor = true;
            this.btnJunkToogle.Click += new System.EventHandler(this.btnJunkToogle_Click);
            // 
            // label_DimMap
            // 
            this.label_DimMap.Location = new System.Drawing.Point(400, 128);
            this.label_DimMap.Name = "label_DimMap";
            this.label_DimMap.Size = new System.Drawing.Size(240, 16);
            this.label_DimMap.TabIndex = 12;
            this.label_DimMap.Text = "Liste over originale og nye dimensionsnavne";
            // 
            // label_NewReportDimName
            // 
            this.label_NewReportDimName.Location = new System.Drawing.Point(16, 25);
            this.label_NewReportDimName.Name = "label_NewReportDimName";
            this.label_NewReportDimName.Size = new System.Drawing.Size(248, 16);
            this.label_NewReportDimName.TabIndex = 11;
            this.label_NewReportDimName.Text = "Angiv nyt dimensionsnavn til rapportering:";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(400, 80);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(248, 16);
            this.label1.TabIndex = 10;
            this.label1.Text = "Datasæt (Server, Database)";
            // 
            // btnCopyName
            // 
            this.btnCopyName.Location = new System.Drawing.Point(276, 216);
            this.btnCopyName.Name = "btnCopyName";
            this.btnCopyName.Size = new System.Drawing.Size(120, 23);
            this.btnCopyName.TabIndex = 9;
            this.btnCopyName.Text = "< &Kopier kildenavn";
            this.btnCopyName.Click += new System.EventHandler(this.btnCopyName_Click);
            // 
            // btnRemoveDimName
            // 
            this.btnRemoveDimName.Location = new System.Drawing.Point(152, 88);
            this.btnRemoveDimName.Name = "btnRemoveDimName";
            this.btnRemoveDimName.Size = new System.Drawing.Size(112, 23);
            this.btnRemoveDimName.TabIndex = 4;
            this.btnRemoveDimName.Text = "Slet navn fra liste";
            this.btnRemoveDimName.Click += new System.EventHandler(this.btnRemoveDimName_Click);
            // 
            // lblDataSource
            // 
            this.lblDataSource.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDataSource.Location = new System.Drawing.Point(400, 26);
            this.lblDataSource.Name = "lblDataSource";
            this.lblDataSource.Size = new System.Drawing.Size(248, 16);
            this.lblDataSource.TabIndex = 0;
            this.lblDataSource.Text = "Plugin";
            // 
            // cbbDataSet
            // 
            this.cbbDataSet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbbDataSet.Location = new System.Drawing.Point(400, 96);
            this.cbbDataSet.Name = "cbbDataSet";
            this.cbbDataSet.Size = new System.Drawing.Size(344, 21);
            this.cbbDataSet.TabIndex = 6;
            this.cbbDataSet.SelectedIndexChanged += new System.EventHandler(this.cbbDataSet_SelectedIndexChanged);
            // 
            // cbbDataSource
            // 
            this.cbbDataSource.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cbbDataSource.Location = new System.Drawing.Point(400, 48);
            this.cbbDataSource.Name = "cbbDataSource";
            this.cbbDataSource.Size = new System.Drawing.Size(344, 21);
            this.cbbDataSource.TabIndex = 5;
            this.cbbDataSource.SelectedIndexChanged += new System.EventHandler(this.cbbDataSource_SelectedIndexChanged);
            // 
            // lvxMaps
            // 
            this.lvxMaps.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lvxMaps.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chxVisualName,
            this.chxMapID,
            this.chxOldName});
            this.lvxMaps.FullRowSelect = true;
            this.lvxMaps.GridLines = true;
            this.lvxMaps.HideSelection = false;
            this.lvxMaps.Location = new System.Drawing.Point(400, 144);
            this.lvxMaps.Name = "lvxMaps";
            this.lvxMaps.Size = new System.Drawing.Size(344, 192);
            this.lvxMaps.TabIndex = 7;
            this.lvxMaps.UseCompatibleStateImageBehavior = false;
            this.lvxMaps.View = System.Windows.Forms.View.Details;
            this.lvxMaps.SelectedIndexChanged += new System.EventHandler(this.lvxMaps_SelectedIndexChanged);
            // 
            // chxVisualName
            // 
            this.chxVisualName.Text = "Nye Navn";
            this.chxVisualName.Width = 172;
            // 
            // chxMapID
            // 
            this.chxMapID.Text = "MapID";
            this.chxMapID.Width = 0;
            // 
            // chxOldName
            // 
            this.chxOldName.Text = "Kildenavn";
            this.chxOldName.Width = 168;
            // 
            // btnRename
            // 
            this.btnRename.Location = new System.Drawing.Point(276, 256);
            this.btnRename.Name = "btnRename";
            this.btnRename.Size = new System.Drawing.Size(120, 23);
            this.btnRename.TabIndex = 8;
            this.btnRename.Text = "&Navngiv dimension >";
            this.btnRename.Click += new System.EventHandler(this.btnRename_Click);
            // 
            // btnAddDimName
            // 
            this.btnAddDimName.Location = new System.Drawing.Point(24, 88);
            this.btnAddDimName.Name = "btnAddDimName";
            this.btnAddDimName.Size = new System.Drawing.Size(112, 23);
            this.btnAddDimName.TabIndex = 2;
            this.btnAddDimName.Text = "Tilføj navn til liste";
            this.btnAddDimName.Click += new System.EventHandler(this.btnAddDimName_Click);
            // 
            // lvxDimNames
            // 
            this.lvxDimNames.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.lvxDimNames.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chxDataSourceName});
            this.lvxDimNames.FullRowSelect = true;
            this.lvxDimNames.HideSelection = false;
            this.lvxDimNames.Location = new System.Drawing.Point(16, 144);
            this.lvxDimNames.MultiSelect = false;
            this.lvxDimNames.Name = "lvxDimNames";
            this.lvxDimNames.Size = new System.Drawing.Size(256, 192);
            this.lvxDimNames.TabIndex = 3;
            this.lvxDimNames.UseCompatibleStateImageBehavior = false;
            this.lvxDimNames.View = System.Windows.Forms.View.Details;
            this.lvxDimNames.SelectedIndexChanged += new System.EventHandler(this.lvxDimNames_SelectedIndexChanged);
            // 
            // chxDataSourceName
            // 
            this.chxDataSourceName.Text = "Navn";
            this.chxDataSourceName.Width = 252;
            // 
            // tbxName
            // 
            this.tbxName.Location = new System.Drawing.Point(16, 48);
            this.tbxName.Name = "tbxName";
            this.tbxName.Size = new System.Drawing.Size(256, 20);
            this.tbxName.TabIndex = 1;
            this.tbxName.TextChanged += new System.EventHandler(this.tbxName_TextChanged);
            // 
            // lblDataSet
            // 
            this.lblDataSet.Location = new System.Drawing.Point(0, 0);
            this.lblDataSet.Name = "lblDataSet";
            this.lblDataSet.Size = new System.Drawing.Size(100, 23);
            this.lblDataSet.TabIndex = 0;
            // 
            // lblHeading
            // 
            this.lblHeading.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold);
            this.lblHeading.Location = new System.Drawing.Point(16, 16);
            this.lblHeading.Name = "lblHeading";
            this.lblHeading.Size = new System.Drawing.Size(344, 32);
            this.lblHeading.TabIndex = 0;
            this.lblHeading.Text = "Navngivning af dimensioner";
            // 
            // lblExplanation
            // 
            this.lblExplanation.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
            this.lblExplanation.Location = new System.Drawing.Point(16, 48);
            this.lblExplanation.Name = "lblExplanation";
            this.lblExplanation.Size = new System.Drawing.Size(728, 40);
            this.lblExplanation.TabIndex = 0;
            this.lblExplanation.Text = "Navngiv dimensioner med de navne, som ønskes anvendt i rapporteringen. Bemærk, at navngivningen ikke kan ændres for et EDV, når den først er foretaget. ";
            // 
            // DimensionMappingDialog
            // 
            this.Controls.Add(this.lblExplanation);
            this.Controls.Add(this.lblHeading);
            this.Controls.Add(this.gbxTest);
            this.Name = "DimensionMappingDialog";
            ((System.ComponentModel.ISupportInitialize)(this.errProvider)).EndInit();
            this.gbxTest.ResumeLayout(false);
            this.gbxTest.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Holds the DimensionMap table. populateDialog replaces it with whatever DataSet it is
        /// given.
        /// </summary>
        private DataSet mDataSet = new DataSet();
        /// <summary>
        /// Maps a MapID, as a string, to the reporting name assigned to that row. A MapID should
        /// not appear here and in mJunkList at once; ValidateTermination rejects that case.
        /// </summary>
        private Hashtable mNewNames = new Hashtable();
        /// <summary>
        /// Maps a lowercase name to the name as typed. The lowercase key keeps names unique
        /// regardless of case, and the SortedList orders the left list by that key.
        /// </summary>
        private SortedList mNameList = new SortedList();
        /// <summary>
        /// Maps a MapID, as a string, to C_JUNK_MESSAGE for each row marked as excluded.
        /// </summary>
        private Hashtable mJunkList = new Hashtable();
        /// <summary>
        /// Stored mapping read from the EDV database. The key is
        /// server:database:dataset:plugin:code and the value is the stored name; only non-empty
        /// names are kept.
        /// </summary>
        private Hashtable _OldNameList = new Hashtable();
        /// <summary>
        /// Same keys as _OldNameList, with "Y" when the stored name was empty and "N" otherwise.
        /// </summary>
        private Hashtable _OldJunkList = new Hashtable();
        /// <summary>
        /// Set by BindData. ExpandLocalServerName uses it as the canonical server name, so it must
        /// be set before any replacement lookup.
        /// </summary>
        private string _dimensionMappingServerName = string.Empty;
        /// <summary>
        /// The grey colour is used as a lock flag as well as for display. Several handlers decide
        /// lock state by comparing ForeColor with this value.
        /// </summary>
        Color cLockedColor = Color.LightGray;
        Color cJunkColor = Color.Red;
        Color cNormalForeColor = Color.Black;

        public DimensionMappingDialog(string PluginIdentityName, StateController stateController)
            : base(PluginIdentityName, stateController)
        {
            // The designer controls must exist before BindData or any handler touches them.
            InitializeComponent();
        }

        /// <summary>
        /// Validate data from dialogfields.
        /// </summary>
        /// <returns>True if the mapping is valid</returns>
        public override bool ValidateTermination(GARRORIODialogDirection direction)
        {
            bool retval = true;
            string mapIDError = string.Empty;

            // Going back skips validation, so unfinished mappings can be left as they are.
            if (direction == GARRORIODialogDirection.Backward)
            {
                return true;
            }

            // The checks run in order and stop at the first failure. MapIDs in both tables come
            // first, then per-data-set rules, then the global count.
            retval = CheckNewNameAndJunkList(out mapIDError);

            if (retval == false)
            {
                ShowMessage("Fejl i interne data (mapID = " + mapIDError + ")", "Fejl i interne data", System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
            else
            {
                // Each data set needs at least one named row, and every row in it must be named or
                // junked.
                retval = CheckForMinimumMappingByDataSet(out mapIDError);
                if (retval == false)
                {
                    ShowMessage(mapIDError, "Mapning af kildenavne mangler", System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                else
                {
                    // All rows should be named or junked
                    retval = mDataSet.Tables[cDataTableName].Rows.Count == (mNewNames.Keys.Count + mJunkList.Keys.Count);

                    if (retval == false)
                    {
                        ShowMessage("Nogle kildenavne mangler at blive navngivet", "Mapning af kildenavne er ikke godkendt", System.Windows.Forms.MessageBoxIcon.Exclamation);
                    }
                }
            }

            return retval;
        }


        /// <summary>
        /// Copies the user's choices from mNewNames and mJunkList into each plugin's dimension
        /// hashtables. It first collects them under the five-part key, then walks the same plugin,
        /// source and dimension order as BindData to write them back.
        /// </summary>
        protected override void GetBoundData()
        {
            // Get data from form
            DataTable DimMaptable = null;
            // IndexOf returns -1 when the DimensionMap table has not been created by BindData yet.
            int DimMaptableIndex = mDataSet.Tables.IndexOf(cDataTableName);
            Hashtable oldMapValues = new Hashtable();
            Hashtable oldMapJunkValues = new Hashtable();

            if (DimMaptableIndex > -1)
            {
                DimMaptable = mDataSet.Tables[DimMaptableIndex];
            }

            // Store values from old values
            if (DimMaptable.Rows.Count == mNewNames.Keys.Count + mJunkList.Keys.Count)
            {
                foreach (DataRow row in DimMaptable.Rows)
                {
                    string dataSourceServer = row[cDataSourceServer].ToString();
                    string dataSourceDatabase = row[cDataSourceDatabase].ToString();
                    string dataSet = row[cDataSet].ToString();
                    string nameAtSource = row[cNameAtSource].ToString();
                    string dataSource = row[cDataSource].ToString();
                    string newName = string.Empty;
                    // A row with no entry in mNewNames gets an empty name; this happens for junked
                    // rows.
                    if (mNewNames.ContainsKey(row[cMapID].ToString()))
                    {
                        newName = mNewNames[row[cMapID].ToString()].ToString();
                    }

                    string junked = "N";
                    if (mJunkList.ContainsKey(row[cMapID].ToString()))
                    {
                        junked = "Y";
                    }

                    // Same part order as CreateDimensionKey, for example "SRV:DB:DS1:NS:Dept". The
                    // second loop rebuilds exactly this string from the plugin info to find the
                    // row's values.
                    string jsonKey = dataSourceServer + ":" + dataSourceDatabase + ":" + dataSet + ":" + dataSource + ":" + nameAtSource;

                    // Each row must produce a distinct key, because Hashtable.Add rejects a
                    // repeated key.
                    oldMapValues.Add(jsonKey, newName);
                    oldMapJunkValues.Add(jsonKey, junked);
                }

                // now update out vars
                foreach (ILDVPluginInfo pluginInfo in this._chosenPluginInfos.ChosenPluginInfosAll)
                {
                    if (pluginInfo.ChosenDataSetSourcesInfos != null && pluginInfo.ChosenDataSetSourcesInfos.DataSetSources != null)
                    {
                        foreach (IDataSourceSetInfo dataSetSource in pluginInfo.ChosenDataSetSourcesInfos.DataSetSources)
                        {
                            // Data sets without dimensions produced no rows in BindData, so they
                            // are skipped here too.
                            if (dataSetSource.DataSetSourceDimensionSet.DimmensionSet.Count > 0)
                            {
                                foreach (System.Collections.DictionaryEntry dimEntry in dataSetSource.DataSetSourceDimensionSet.DimmensionSet)
                                {
                                    string dataSourceServer = dataSetSource.SQLServerName;
                                    string dataSourceDatabase = dataSetSource.DatabaseName;
                                    string dataSet = dataSetSource.DataSetSourceName;
                                    string code = ((Hashtable)dimEntry.Value)["Code"].ToString();
                                    string datasource = pluginInfo.IdentityName;
                                    // Same key layout as the row keys above, built from the live
                                    // plugin info instead of the table.
                                    string jsonKey = dataSourceServer + ":" + dataSourceDatabase + ":" + dataSet + ":" + datasource + ":" + code;
                                    string updatedName = oldMapValues[jsonKey].ToString();
                                    string updatedJunk = oldMapJunkValues[jsonKey].ToString();

                                    // The "isJunked" flag is written as "Y" or "N" for every
                                    // dimension. On a later BindData it takes precedence over the
                                    // stored junk flag.
                                    if (!((Hashtable)dataSetSource.DataSetSourceDimensionSet.DimmensionSet[dimEntry.Key]).ContainsKey("isJunked"))
                                    {
                                        ((Hashtable)dataSetSource.DataSetSourceDimensionSet.DimmensionSet[dimEntry.Key]).Add("isJunked", updatedJunk);
                                    }
                                    else
                                    {
                                        ((Hashtable)dataSetSource.DataSetSourceDimensionSet.DimmensionSet[dimEntry.Key])["isJunked"] = updatedJunk;
                                    }
                                    string existingValue;
                                    // No stored mapping exists for this code, either directly or
                                    // through a source replacement. The user's name goes into
                                    // NewName, and junked dimensions lose NewName.
                                    if (!TryGetExistingDimensionValue(_OldNameList, pluginInfo, dataSetSource, code, out existingValue))
                                    {
                                        if (updatedJunk != "Y")
                                        {
                                            if (((Hashtable)dataSetSource.DataSetSourceDimensionSet.DimmensionSet[dimEntry.Key]).ContainsKey(cNewName))
                                            {
                                                ((Hashtable)dataSetSource.DataSetSourceDimensionSet.DimmensionSet[dimEntry.Key])[cNewName] = updatedName;
                                            }
                                            else
                                            {
                                                ((Hashtable)dataSetSource.DataSetSourceDimensionSet.DimmensionSet[dimEntry.Key]).Add(cNewName, updatedName);
                                            }
                                        }
                                        else
                                        {
                                            ((Hashtable)dataSetSource.DataSetSourceDimensionSet.DimmensionSet[dimEntry.Key]).Remove(cNewName);
                                        }
                                    }
                                    else
                                    {
                                        // A stored value exists. NewName is removed only when it
                                        // was found through replacement coordinates rather than
                                        // the exact key, and MappedName receives the row's name
                                        // either way.
                                        if (!_OldNameList.ContainsKey(jsonKey))
                                        {
                                            if (((Hashtable)dataSetSource.DataSetSourceDimensionSet.DimmensionSet[dimEntry.Key]).ContainsKey(cNewName))
                                            {
                                                ((Hashtable)dataSetSource.DataSetSourceDimensionSet.DimmensionSet[dimEntry.Key]).Remove(cNewName);
                                            }
                                        }
                                        if (((Hashtable)dataSetSource.DataSetSourceDimensionSet.DimmensionSet[dimEntry.Key]).ContainsKey("MappedName"))
                                        {
                                            ((Hashtable)dataSetSource.DataSetSourceDimensionSet.DimmensionSet[dimEntry.Key])["MappedName"] = updatedName;
                                        }
                                        else
                                        {
                                            ((Hashtable)dataSetSource.DataSetSourceDimensionSet.DimmensionSet[dimEntry.Key]).Add("MappedName", updatedName);
                                        }
                                    }
                                }// end of foreach (System.Collections.DictionaryEntry dimEntry in dataSetSource.DataSetSourceDimensionSet.DimmensionSet)
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Looks up a stored value for one dimension code. It tries the exact key first, then the
        /// pre-replacement coordinates, then for SLS a "G"-prefixed normalized data set name.
        /// Example: old data set "G12345XYZ" is normalized to "12345" and looked up as "G12345".
        /// </summary>
        private bool TryGetExistingDimensionValue(
            Hashtable existingValues,
            ILDVPluginInfo pluginInfo,
            IDataSourceSetInfo dataSetSourceInfo,
            string originalDimensionName,
            out string value)
        {
            string exactKey = CreateDimensionKey(
                dataSetSourceInfo.SQLServerName,
                dataSetSourceInfo.DatabaseName,
                dataSetSourceInfo.DataSetSourceName,
                pluginInfo.IdentityName,
                originalDimensionName);

            // Hashtable's default comparer is case-sensitive, so this matches only a key spelled
            // exactly like the current coordinates.
            if (existingValues.ContainsKey(exactKey))
            {
                value = existingValues[exactKey].ToString();
                return true;
            }

            string oldServerName;
            string oldDatabaseName;
            string oldDataSetName;
            // The fallback applies only when the plugin info records a replacement whose new
            // coordinates match this data set source.
            if (!TryGetSourceReplacementOldCoordinates(
                pluginInfo,
                dataSetSourceInfo,
                out oldServerName,
                out oldDatabaseName,
                out oldDataSetName))
            {
                value = string.Empty;
                return false;
            }

            // Maps "(local)", "localhost" and "." to the server name, because stored keys had
            // "(LOCAL)" replaced by the server name when they were read in BindData.
            oldServerName = ExpandLocalServerName(oldServerName);
            string oldKey = CreateDimensionKey(
                oldServerName,
                oldDatabaseName,
                oldDataSetName,
                pluginInfo.IdentityName,
                originalDimensionName);

            // Unlike the exact lookup, this scan ignores case.
            if (TryGetReplacementDimensionValue(existingValues, oldKey, out value))
            {
                return true;
            }

            // SLS stored keys may use a data set name shortened to "G" plus five characters, so
            // that form is tried last.
            if (string.Equals(pluginInfo.IdentityName, "SLS", StringComparison.OrdinalIgnoreCase))
            {
                string oldStandardizedDataSetName = "G" +
                    NormalizeSourceDataSetName(pluginInfo.IdentityName, oldDataSetName);
                oldKey = CreateDimensionKey(
                    oldServerName,
                    oldDatabaseName,
                    oldStandardizedDataSetName,
                    pluginInfo.IdentityName,
                    originalDimensionName);

                if (TryGetReplacementDimensionValue(existingValues, oldKey, out value))
                {
                    return true;
                }
            }

            value = string.Empty;
            return false;
        }

        /// <summary>
        /// Finds the old server, database and data set that the current source replaced, read from
        /// plugin info key/value pairs. All three outputs are reset to empty first, so every false
        /// return leaves them empty.
        /// </summary>
        private bool TryGetSourceReplacementOldCoordinates(
            ILDVPluginInfo pluginInfo,
            IDataSourceSetInfo dataSetSourceInfo,
            out string oldServerName,
            out string oldDatabaseName,
            out string oldDataSetName)
        {
            oldServerName = string.Empty;
            oldDatabaseName = string.Empty;
            oldDataSetName = string.Empty;

            string prefix = GetSourceReplacementPrefix(pluginInfo.IdentityName);
            // NS with a count key uses only the indexed entries and never reaches the unindexed
            // path below.
            if (string.Equals(pluginInfo.IdentityName, "NS", StringComparison.OrdinalIgnoreCase) &&
                HasPluginInfoValue(pluginInfo, C_NS_BC_SOURCE_REPLACEMENT_COUNT))
            {
                int sourceReplacementCount;
                // A count that does not parse returns false. A count of zero or less skips the
                // loop and also ends in false.
                if (!int.TryParse(pluginInfo[C_NS_BC_SOURCE_REPLACEMENT_COUNT], out sourceReplacementCount))
                {
                    return false;
                }

                for (int i = 0; i < sourceReplacementCount; i++)
                {
                    string suffix = i.ToString();
                    // All seven indexed keys, including NewVersion, must be non-empty. The first
                    // entry whose new coordinates match this source wins.
                    if (HasPluginInfoValue(pluginInfo, prefix + "OldServer" + suffix) &&
                        HasPluginInfoValue(pluginInfo, prefix + "OldDatabase" + suffix) &&
                        HasPluginInfoValue(pluginInfo, prefix + "OldDataSet" + suffix) &&
                        HasPluginInfoValue(pluginInfo, prefix + "NewServer" + suffix) &&
                        HasPluginInfoValue(pluginInfo, prefix + "NewDatabase" + suffix) &&
                        HasPluginInfoValue(pluginInfo, prefix + "NewDataSet" + suffix) &&
                        HasPluginInfoValue(pluginInfo, prefix + "NewVersion" + suffix) &&
                        SourceCoordinatesMatch(
                            pluginInfo.IdentityName,
                            dataSetSourceInfo.SQLServerName,
                            dataSetSourceInfo.DatabaseName,
                            dataSetSourceInfo.DataSetSourceName,
                            pluginInfo[prefix + "NewServer" + suffix],
                            pluginInfo[prefix + "NewDatabase" + suffix],
                            pluginInfo[prefix + "NewDataSet" + suffix]))
                    {
                        oldServerName = pluginInfo[prefix + "OldServer" + suffix];
                        oldDatabaseName = pluginInfo[prefix + "OldDatabase" + suffix];
                        oldDataSetName = pluginInfo[prefix + "OldDataSet" + suffix];
                        return true;
                    }
                }

                return false;
            }

            // Plugins other than NS and SLS have no prefix, so they never have replacement
            // coordinates.
            if (prefix == null ||
                !HasPluginInfoValue(pluginInfo, prefix + "OldServer") ||
                !HasPluginInfoValue(pluginInfo, prefix + "OldDatabase") ||
                !HasPluginInfoValue(pluginInfo, prefix + "OldDataSet") ||
                !HasPluginInfoValue(pluginInfo, prefix + "NewServer") ||
                !HasPluginInfoValue(pluginInfo, prefix + "NewDatabase") ||
                !HasPluginInfoValue(pluginInfo, prefix + "NewDataSet"))
            {
                return false;
            }

            // NS needs a non-empty NewVersion, while SLS only needs the NewVersion key to be
            // present and allows it to be empty.
            if ((string.Equals(pluginInfo.IdentityName, "NS", StringComparison.OrdinalIgnoreCase) &&
                 !HasPluginInfoValue(pluginInfo, prefix + "NewVersion")) ||
                (string.Equals(pluginInfo.IdentityName, "SLS", StringComparison.OrdinalIgnoreCase) &&
                 !pluginInfo.ConstainsKey(prefix + "NewVersion")))
            {
                return false;
            }

            // The replacement must point at this exact source; otherwise its old coordinates do
            // not apply.
            if (!SourceCoordinatesMatch(
                pluginInfo.IdentityName,
                dataSetSourceInfo.SQLServerName,
                dataSetSourceInfo.DatabaseName,
                dataSetSourceInfo.DataSetSourceName,
                pluginInfo[prefix + "NewServer"],
                pluginInfo[prefix + "NewDatabase"],
                pluginInfo[prefix + "NewDataSet"]))
            {
                return false;
            }

            oldServerName = pluginInfo[prefix + "OldServer"];
            oldDatabaseName = pluginInfo[prefix + "OldDatabase"];
            oldDataSetName = pluginInfo[prefix + "OldDataSet"];

            // SLS also requires the old and new data set names to normalize to the same value.
            // Example: "G12345A" and "G12345B" both become "12345" and pass, but "G11111" against
            // "G22222" clears the outputs.
            if (string.Equals(pluginInfo.IdentityName, "SLS", StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(
                    NormalizeSourceDataSetName(pluginInfo.IdentityName, oldDataSetName),
                    NormalizeSourceDataSetName(pluginInfo.IdentityName, pluginInfo[prefix + "NewDataSet"]),
                    StringComparison.OrdinalIgnoreCase))
            {
                oldServerName = string.Empty;
                oldDatabaseName = string.Empty;
                oldDataSetName = string.Empty;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Comparison ignores case, so "ns" and "Sls" also match. Any other identity gets null.
        /// </summary>
        private static string GetSourceReplacementPrefix(string pluginIdentityName)
        {
            if (string.Equals(pluginIdentityName, "NS", StringComparison.OrdinalIgnoreCase))
            {
                return C_NS_BC_SOURCE_REPLACEMENT_PREFIX;
            }

            if (string.Equals(pluginIdentityName, "SLS", StringComparison.OrdinalIgnoreCase))
            {
                return C_SLS_SOURCE_REPLACEMENT_PREFIX;
            }

            return null;
        }

        /// <summary>
        /// Checks ConstainsKey before reading the indexer, so a missing key is never read.
        /// </summary>
        private static bool HasPluginInfoValue(ILDVPluginInfo pluginInfo, string key)
        {
            return pluginInfo.ConstainsKey(key) && !string.IsNullOrEmpty(pluginInfo[key]);
        }

        /// <summary>
        /// Compares two source locations. Servers are compared after local-alias expansion and
        /// upper-casing, databases case-insensitively, and data sets after plugin-specific
        /// normalization.
        /// </summary>
        private bool SourceCoordinatesMatch(
            string pluginIdentityName,
            string firstServerName,
            string firstDatabaseName,
            string firstDataSetName,
            string secondServerName,
            string secondDatabaseName,
            string secondDataSetName)
        {
            return string.Equals(
                       NormalizeSourceServerName(firstServerName),
                       NormalizeSourceServerName(secondServerName),
                       StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(firstDatabaseName, secondDatabaseName, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(
                       NormalizeSourceDataSetName(pluginIdentityName, firstDataSetName),
                       NormalizeSourceDataSetName(pluginIdentityName, secondDataSetName),
                       StringComparison.OrdinalIgnoreCase);
        }

        private string NormalizeSourceServerName(string serverName)
        {
            // Upper-casing makes "srv" and "SRV" equal even though ExpandLocalServerName keeps
            // unknown names unchanged.
            return ExpandLocalServerName(serverName).ToUpperInvariant();
        }

        /// <summary>
        /// Returns the canonical server name for local aliases, and for any case variant of the
        /// canonical name itself. Null or empty input returns empty, and any other name is returned
        /// unchanged.
        /// </summary>
        private string ExpandLocalServerName(string serverName)
        {
            if (string.IsNullOrEmpty(serverName))
            {
                return string.Empty;
            }

            if (string.Equals(serverName, "(local)", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(serverName, "localhost", StringComparison.OrdinalIgnoreCase) ||
                serverName == "." ||
                string.Equals(serverName, _dimensionMappingServerName, StringComparison.OrdinalIgnoreCase))
            {
                return _dimensionMappingServerName;
            }

            return serverName;
        }

        /// <summary>
        /// Gives a comparable data set name. SLS names that begin with "G" or "g" lose that letter
        /// and are cut to five characters. Examples: "g12345678" becomes "12345", "GAB" becomes
        /// "AB", and the non-SLS "ds1" becomes "DS1".
        /// </summary>
        private static string NormalizeSourceDataSetName(string pluginIdentityName, string dataSetName)
        {
            if (string.IsNullOrEmpty(dataSetName))
            {
                return string.Empty;
            }

            string normalized = dataSetName;
            if (string.Equals(pluginIdentityName, "SLS", StringComparison.OrdinalIgnoreCase) &&
                normalized.StartsWith("G", StringComparison.OrdinalIgnoreCase))
            {
                normalized = normalized.Substring(1);
                if (normalized.Length > 5)
                {
                    normalized = normalized.Substring(0, 5);
                }
            }

            return normalized.ToUpperInvariant();
        }

        /// <summary>
        /// Produces the same colon-separated layout that BindData and GetBoundData build inline, so
        /// the keys are interchangeable.
        /// </summary>
        private static string CreateDimensionKey(
            string serverName,
            string databaseName,
            string dataSetName,
            string pluginIdentityName,
            string originalDimensionName)
        {
            return serverName + ":" + databaseName + ":" + dataSetName + ":" + pluginIdentityName + ":" + originalDimensionName;
        }

        /// <summary>
        /// Linear scan that ignores case and returns the first hit in Hashtable enumeration order.
        /// That order is not defined when two keys differ only by case.
        /// </summary>
        private static bool TryGetReplacementDimensionValue(Hashtable existingValues, string key, out string value)
        {
            foreach (DictionaryEntry entry in existingValues)
            {
                if (string.Equals(entry.Key.ToString(), key, StringComparison.OrdinalIgnoreCase))
                {
                    value = entry.Value.ToString();
                    return true;
                }
            }

            value = string.Empty;
            return false;
        }

        /// <summary>
        /// This function fills out data into visual fields
        /// </summary>
        protected override void BindData()
        {
            btnAddDimName.Enabled = (tbxName.Text.Length > 0);

            if (mDataSet == null)
            {
                mDataSet = new DataSet();
            }

            DataTable DimMaptable;
            int DimMaptableIndex = mDataSet.Tables.IndexOf(cDataTableName);

            if (DimMaptableIndex > -1)
            {
                DimMaptable = mDataSet.Tables[DimMaptableIndex];
            }
            else
            {
                // The table schema is created once: MapID as Int32, every other column as a
                // string, all nullable.
                DimMaptable = new DataTable(cDataTableName);
                mDataSet.Tables.Add(DimMaptable);

                DataColumn MapID = new DataColumn();
                MapID.DataType = System.Type.GetType("System.Int32");
                MapID.ColumnName = cMapID;

                DimMaptable.Columns.Add(MapID);
                DataColumn NewName = new DataColumn();
                NewName.DataType = System.Type.GetType("System.String");
                NewName.ColumnName = cNewName;
                DimMaptable.Columns.Add(NewName);
                DataColumn DataSourceServer = new DataColumn();
                DataSourceServer.DataType = System.Type.GetType("System.String");
                DataSourceServer.ColumnName = cDataSourceServer;
                DimMaptable.Columns.Add(DataSourceServer);
                DataColumn DataSourceDatabase = new DataColumn();
                DataSourceDatabase.DataType = System.Type.GetType("System.String");
                DataSourceDatabase.ColumnName = cDataSourceDatabase;
                DimMaptable.Columns.Add(DataSourceDatabase);
                DataColumn DataSource = new DataColumn();
                DataSource.DataType = System.Type.GetType("System.String");
                DataSource.ColumnName = cDataSource;
                DimMaptable.Columns.Add(DataSource);
                DataColumn DataSet = new DataColumn();
                DataSet.DataType = System.Type.GetType("System.String");
                DataSet.ColumnName = cDataSet;
                DimMaptable.Columns.Add(DataSet);
                DataColumn NameAtSource = new DataColumn();
                NameAtSource.DataType = System.Type.GetType("System.String");
                NameAtSource.ColumnName = cNameAtSource;
                DimMaptable.Columns.Add(NameAtSource);
                DataColumn DimencionLocked = new DataColumn();
                DimencionLocked.DataType = System.Type.GetType("System.String");
                DimencionLocked.ColumnName = cLocked;
                DimMaptable.Columns.Add(DimencionLocked);

                foreach (DataColumn column in DimMaptable.Columns)
                {
                    // Default allow null
                    column.AllowDBNull = true;
                }
            }
            // Clears previous rows and all three in-memory tables so that stale MapIDs cannot
            // survive a rebind.
            DimMaptable.Rows.Clear();
            mNameList.Clear();
            mNewNames.Clear();
            mJunkList.Clear();

            int mapID = 0;
            DimMaptable.Rows.Clear();

            IDataWarehouseInfo dataWarehouse = _stateController.DataWarehouseInfo;

            // Later overwritten with the database server's own name when an existing warehouse is
            // read.
            _dimensionMappingServerName = dataWarehouse.ServerInfo.ServerName;

            // Only an existing warehouse has a stored mapping to merge and lock.
            if (!dataWarehouse.CreateNewEDV)
            {
                _OldNameList.Clear();
                _OldJunkList.Clear();
                DataSetSourceHelper dssSourceHelper = new DataSetSourceHelper(dataWarehouse.ServerInfo);

                ISQLServer dbServer = dssSourceHelper.DBServer;
                _dimensionMappingServerName = dbServer.Name;

                // Picks the EDV and DM databases by name. The EDV database is then queried for the
                // stored mapping.
                foreach (ISQLDatabase item in dbServer.Databases)
                {
                    if (item.Name == dataWarehouse.DataWarehouseEDVName)
                    {
                        dbServer.DatabaseEDV = item;
                    }
                    if (item.Name == dataWarehouse.DataWarehouseDMName)
                    {
                        dbServer.DatabaseDM = item;
                    }
                }

                // First read up the mapping from persistence
                Hashtable storedMapValues = dbServer.DatabaseEDV.ExecuteWithResults(GARRORIO.Common.Const.SQL_EDV_HENT_DIMENSION_MAPNING);
                // Each value is a row hashtable keyed by the stored column names read below.
                foreach (DictionaryEntry oldEntry in storedMapValues)
                {
                    string dataSourceServer = ((Hashtable)oldEntry.Value)["ServerNavn"].ToString();
                    // Normalizes the local alias so these keys match sources named with the real
                    // server name.
                    if (dataSourceServer.ToUpper() == "(LOCAL)")
                    {
                        dataSourceServer = dbServer.Name;
                    }
                    string dataSourceDatabase = ((Hashtable)oldEntry.Value)["DatabaseNavn"].ToString();
                    string dataSet = ((Hashtable)oldEntry.Value)["DatasaetNavn"].ToString();
                    string dataSetValue = ((Hashtable)oldEntry.Value)["OriginalDimensionsNavn"].ToString();
                    string dataSource = ((Hashtable)oldEntry.Value)["PluginNavn"].ToString();
                    string newValue = ((Hashtable)oldEntry.Value)["NytDimensionsNavn"].ToString();

                    string jsonKey = dataSourceServer + ":" + dataSourceDatabase + ":" + dataSet + ":" + dataSource + ":" + dataSetValue;

                    // An empty stored name means the dimension was excluded.
                    string junked = string.IsNullOrEmpty(newValue) ? "Y" : "N";

                    // Add the newly read values to old lists
                    if (!_OldNameList.ContainsKey(jsonKey) && junked == "N")
                    {
                        _OldNameList.Add(jsonKey, newValue);
                    }

                    if (!_OldJunkList.ContainsKey(jsonKey))
                    {
                        _OldJunkList.Add(jsonKey, junked);
                    }
                }
            }
            else
            {
                // A new EDV is created, so no stored mapping applies
                _OldNameList.Clear();
                _OldJunkList.Clear();
            }

            // Creates one row per dimension entry of every chosen data set source, numbering rows
            // in this iteration order.
            foreach (ILDVPluginInfo pluginInfo in this._chosenPluginInfos.ChosenPluginInfosAll)
            {
                if (pluginInfo.ChosenDataSetSourcesInfos != null && pluginInfo.ChosenDataSetSourcesInfos.DataSetSources != null)
                {
                    foreach (IDataSourceSetInfo dataSetSource in pluginInfo.ChosenDataSetSourcesInfos.DataSetSources)
                    {
                        if (dataSetSource.DataSetSourceDimensionSet.DimmensionSet.Count > 0)
                        {
                            foreach (System.Collections.DictionaryEntry dimEntry in dataSetSource.DataSetSourceDimensionSet.DimmensionSet)
                            {
                                string dataSourceServer = dataSetSource.SQLServerName;
                                string dataSourceDatabase = dataSetSource.DatabaseName;
                                string dataSet = dataSetSource.DataSetSourceName;
                                string dataSetValue = ((Hashtable)dimEntry.Value)["Code"].ToString();
                                string dataSource = pluginInfo.IdentityName;
                                string jsonValue = "";
                                string jsonKey = dataSourceServer + ":" + dataSourceDatabase + ":" + dataSet + ":" + dataSource + ":" + dataSetValue;
                                string junked = string.Empty;

                                DataRow newRow;
                                newRow = DimMaptable.NewRow();

                                // A NewName written by an earlier GetBoundData is the starting
                                // value.
                                if (((Hashtable)dimEntry.Value).ContainsKey(cNewName))
                                {
                                    jsonValue = ((Hashtable)dimEntry.Value)[cNewName].ToString();
                                }

                                // A junk flag from an earlier GetBoundData wins; only without one
                                // is the stored junk flag used.
                                if (((Hashtable)dimEntry.Value).ContainsKey("isJunked"))
                                {
                                    junked = ((Hashtable)dimEntry.Value)["isJunked"].ToString();
                                }
                                else
                                {
                                    string existingJunkValue;
                                    if (TryGetExistingDimensionValue(_OldJunkList, pluginInfo, dataSetSource, dataSetValue, out existingJunkValue))
                                    {
                                        junked = existingJunkValue;
                                    }
                                }

                                string existingValue;
                                // A stored name overrides the starting value and locks the row.
                                // Example: key "SRV:DB:DS1:NS:Dept" stored as "Afdeling" gives a
                                // row named "Afdeling" with Locked "T".
                                if (TryGetExistingDimensionValue(_OldNameList, pluginInfo, dataSetSource, dataSetValue, out existingValue))
                                {
                                    jsonValue = existingValue;
                                    newRow[cLocked] = "T";
                                }
                                else
                                {
                                    newRow[cLocked] = "F";
                                }

                                // Non-empty names are recorded for the row and added once to the
                                // name list under their lowercase key.
                                if (jsonValue != "")
                                {
                                    mNewNames.Add(mapID.ToString(), jsonValue);
                                    if (!mNameList.ContainsKey(jsonValue.ToLower()))
                                    {
                                        mNameList.Add(jsonValue.ToLower(), jsonValue);
                                    }

                                }
                                if (junked == "Y")
                                {
                                    mJunkList.Add(mapID.ToString(), DimensionMappingDialog.C_JUNK_MESSAGE);
                                }

                                newRow[cNewName] = jsonValue;
                                // Post-increment: the row gets the current number, and the next
                                // row gets one more.
                                newRow[cMapID] = mapID++;
                                newRow[cDataSourceServer] = dataSourceServer;
                                newRow[cDataSourceDatabase] = dataSourceDatabase;
                                newRow[cDataSource] = dataSource;
                                newRow[cDataSet] = dataSet;
                                newRow[cNameAtSource] = dataSetValue;
                                DimMaptable.Rows.Add(newRow);
                            }
                            // Gives unnamed, unjunked rows any listed name that equals their
                            // stripped lowercase source code.
                            syncNames();
                        }
                    }
                }
            }

            //find names to lock
            lockedNameList = new ArrayList();
            foreach (DataRow row in DimMaptable.Rows)
            {
                string rowName = row[cNewName].ToString();
                if (row[cLocked].ToString() == "T" && !lockedNameList.Contains(rowName))
                {
                    lockedNameList.Add(rowName);
                }
            }

            // Setting the first plugin selection cascades through both combo handlers and fills
            // lvxMaps.
            populateDialog(mDataSet);

            refreshDimNames();
        }

        /// <summary>
        /// Adopts the given DataSet as the dialog's data, so it must contain a DimensionMap table.
        /// It then fills the plugin combo with distinct plugin names, sorted.
        /// </summary>
        public void populateDialog(DataSet dataSet)
        {
            //store old dataset
            this.mDataSet = dataSet;

            //find relevant data
            DataTable table = mDataSet.Tables[cDataTableName];
            cbbDataSource.Items.Clear();

            foreach (DataRow row in table.Rows)
            {
                if (!cbbDataSource.Items.Contains(row[cDataSource].ToString()))
                {
                    cbbDataSource.Items.Add(row[cDataSource].ToString());
                }
            }
            cbbDataSource.Sorted = true;

            if (cbbDataSource.Items.Count > 0)
            {
                // Setting SelectedIndex raises SelectedIndexChanged, which fills the data set
                // combo and then the map list.
                cbbDataSource.SelectedIndex = 0;
            }



            tbxName.Focus();
        }

        #region Store

        /// <summary>
        /// Copies names from mNewNames into the NewName column. Rows without a name keep their
        /// current column value.
        /// </summary>
        private void StoreCurrentValues()
        {
            DataTable table = mDataSet.Tables[cDataTableName];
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

        #endregion

        #region helper functions

        /// <summary>
        /// Builds the label "DataSet (Server, Database)", for example "DS1 (SRV, DB)". cbbDataSet
        /// items and the row filter in PopulateMapValues both use it, so the two must stay
        /// identical.
        /// </summary>
        private string DataSetIdentifier(DataRow row)
        {
            return row[cDataSet].ToString() + " (" + row[cDataSourceServer].ToString() + ", " + row[cDataSourceDatabase].ToString() + ")";
        }

        /// <summary>
        /// Shows only the rows of the selected plugin and data set. Each item gets the name, the
        /// junk marker or a blank, plus the hidden MapID and the source code. Locked rows are
        /// greyed. Nothing happens until both combos have a selection.
        /// </summary>
        private void PopulateMapValues()
        {
            DataTable table = mDataSet.Tables[cDataTableName];
            if (cbbDataSet.SelectedIndex > -1 && cbbDataSource.SelectedIndex > -1)
            {
                lvxMaps.Items.Clear();
                foreach (DataRow row in table.Rows)
                {
                    string dataSetIdentifier = this.DataSetIdentifier(row);

                    if (cbbDataSource.Items[cbbDataSource.SelectedIndex].ToString() == row[cDataSource].ToString()
                        && cbbDataSet.Items[cbbDataSet.SelectedIndex].ToString() == dataSetIdentifier)
                    {
                        ListViewItem item;
                        // A name takes precedence over the junk marker when a MapID is in both
                        // tables.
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
                        if (row[cLocked].ToString() == "T")
                            item.ForeColor = cLockedColor;
                        lvxMaps.Items.Add(item);
                    }
                }

            }
        }

        /// <summary>
        /// Keeps the first spelling when a name differing only by case already exists. syncNames
        /// then assigns the name to rows whose stripped source code matches it.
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
        /// Assigns a name only to a MapID that has none yet, and adds the name to the list if it is
        /// new.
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
        /// Dropping the name from the list makes syncNames remove it from every MapID that used it,
        /// so all rows with that name become unnamed.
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
        /// Removes a row's name. The name leaves the list only when this was its last use and it is
        /// not locked. Example: "Dept" on MapIDs 3 and 7; removing 3 counts 2 uses, so "Dept"
        /// stays.
        /// </summary>
        private void removeNameByMapID(string mapID)
        {
            if (mNewNames.ContainsKey(mapID))
            {
                string oldName = mNewNames[mapID].ToString();
                int count = 0;
                foreach (DictionaryEntry item in mNewNames)
                {
                    if (item.Value.Equals(oldName))
                    {
                        count++;
                    }
                }
                mNewNames.Remove(mapID);
                if (mNameList.ContainsKey(oldName.ToLower()) && !lockedNameList.Contains(oldName) && (count == 1))
                {
                    mNameList.Remove(oldName.ToLower());
                }
            }
        }

        /// <summary>
        /// Keeps mNewNames consistent with mNameList and auto-assigns listed names to rows.
        /// Example: source "2-Afd Nr" becomes "2_afd_nr" and then "afd_nr", which matches a listed
        /// name "Afd_Nr".
        /// </summary>
        private void syncNames()
        {
            foreach (DataRow row in mDataSet.Tables[cDataTableName].Rows)
            {
                // ContainsValue compares the stored spelling exactly, so a name removed from the
                // list is removed from every row that uses it.
                if (mNewNames.ContainsKey(row[cMapID].ToString()) && !mNameList.ContainsValue(mNewNames[row[cMapID].ToString()]))
                {
                    mNewNames.Remove(row[cMapID].ToString());
                }

                string strippedName = Regex.Replace(Regex.Replace(row[cNameAtSource].ToString().ToLower(), @"\W", "_"), @"^(\d|[_])+", "");

                // Junked rows and rows that already have a name are never overwritten by
                // auto-assignment.
                if (mNameList.ContainsKey(strippedName) && !mNewNames.ContainsKey(row[cMapID].ToString()) && !mJunkList.ContainsKey(row[cMapID].ToString()))
                {
                    mNewNames.Add(row[cMapID].ToString(), mNameList[strippedName]);
                }
            }
        }

        /// <summary>
        /// Redraws the left list in lowercase-key order, then refreshes the first column and colour
        /// of each visible map row from the current tables.
        /// </summary>
        private void refreshDimNames()
        {
            lvxDimNames.Items.Clear();
            DataTable table = mDataSet.Tables[cDataTableName];
            foreach (string name in mNameList.Values)
            {
                ListViewItem theLastItem = lvxDimNames.Items.Add(name);
                if (lockedNameList.Contains(name))
                {
                    theLastItem.ForeColor = cLockedColor;
                }
            }

            foreach (ListViewItem item in lvxMaps.Items)
            {
                // MapIDs are digits, so ToLower leaves them unchanged and the lookup by MapID
                // still works.
                if (mNewNames.ContainsKey(item.SubItems[1].Text.ToLower()))
                {
                    item.SubItems[0].Text = mNewNames[item.SubItems[1].Text].ToString();
                    // Grey is kept on locked rows, so the lock flag read from ForeColor is never
                    // cleared here.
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
        /// Enables the buttons and sets the junk toggle label from the current selections. A single
        /// selected row is judged by its own state; a multi-selection is judged by how many rows
        /// are junked.
        /// </summary>
        private void RefeshButtons()
        {
            bool nameSelected = (lvxMaps.SelectedItems.Count == 1);
            bool nameOld = false, nameOldJunk = false;
            int junkCount = 0;
            if (nameSelected)
            {
                ListViewItem item = lvxMaps.SelectedItems[0];
                nameOld = mNewNames.ContainsKey(item.SubItems[1].Text.ToLower());
                nameOldJunk = mJunkList.ContainsKey(item.SubItems[1].Text.ToLower());
            }
            else
            {
                foreach (ListViewItem subItem in lvxMaps.SelectedItems)
                {
                    if (mJunkList.ContainsKey(subItem.SubItems[1].Text))
                    {
                        junkCount++;
                    }
                }
            }

            btnRename.Enabled = (lvxDimNames.SelectedItems.Count == 1 && lvxMaps.SelectedItems.Count == 1);
            btnCopyName.Enabled = (lvxMaps.SelectedItems.Count > 0);
            btnRemoveDimName.Enabled = (lvxDimNames.SelectedItems.Count == 1 && lvxDimNames.SelectedItems[0].ForeColor != cLockedColor);

            // The toggle needs at least one selected row. It is then enabled for a
            // multi-selection, a single unnamed row, or a single named row that is not locked.
            btnJunkToogle.Enabled = ((lvxMaps.SelectedItems.Count > 0)
                                        &&
                                        ((nameSelected == false || nameOld == false)
                                         ||
                                         ((nameSelected && nameOld) && lvxMaps.SelectedItems[0].ForeColor != cLockedColor)
                                         )
                                    );

            if (nameSelected)
            {
                if (nameOldJunk)
                {
                    btnJunkToogle.Text = "&Medtages";
                }
                else
                {
                    btnJunkToogle.Text = "&Medtages ikke";
                }
            }
            else
            {
                // The majority decides the label. Example: 3 selected with 2 junked gives 2 > 1,
                // so "&Medtages" is shown; a 1-1 tie shows the other label.
                if (junkCount > (lvxMaps.SelectedItems.Count - junkCount))
                {
                    btnJunkToogle.Text = "&Medtages";
                }
                else
                {
                    btnJunkToogle.Text = "&Medtages ikke";
                }
            }
        }

        #endregion

        #region events

        /// <summary>
        /// For each selected row, the source code is turned into a valid name and the row is
        /// removed from the junk list. The name is then added as if typed, which lets syncNames
        /// assign it to every row whose stripped code matches.
        /// </summary>
        private void btnCopyName_Click(object sender, System.EventArgs e)
        {
            foreach (ListViewItem item in lvxMaps.SelectedItems)
            {
                string pureValue = Regex.Replace(item.SubItems[2].Text, @"\W", "_");
                // Setting the text runs tbxName_TextChanged, which enables the add button only for
                // non-empty text.
                tbxName.Text = validName(pureValue);
                string mapID = Regex.Replace(item.SubItems[1].Text, @"\W", "_");
                RemoveMapIDFromJunkList(mapID);
                btnAddDimName.PerformClick();
            }
        }

        /// <summary>
        /// Returns input that already matches the pattern unchanged. Otherwise it drops trailing
        /// disallowed characters, turns the rest into "_" and removes leading digits and
        /// underscores. Example: "12 Afd-Nr!" becomes "12 Afd-Nr", then "12_Afd_Nr", then "Afd_Nr".
        /// The result can be empty.
        /// </summary>
        private string validName(string name)
        {
            //make sure name conforms to regex used when tabbing tbxName
            string returnstring = name;

            Regex regexCheck = new Regex(@"^[A-Za-zæøåÆØÅ]([A-Za-z0-9_æøåÆØÅ]){0,}$");
            if (!regexCheck.IsMatch(returnstring))
            {
                returnstring = Regex.Replace(returnstring, @"[^A-Za-z0-9_æøåÆØÅ]+$", "");
                returnstring = Regex.Replace(returnstring, @"[^A-Za-z0-9_æøåÆØÅ]", "_");
                returnstring = Regex.Replace(returnstring, @"^(\d|[_])+", "");
            }
            return returnstring;
        }

        private void btnAddDimName_Click(object sender, System.EventArgs e)
        {
            Regex regexVal = new Regex(@"^(\w)+$");
            // The first character must not be a digit; empty text fails this check and returns
            // early.
            Regex regexStart = new Regex(@"^(\D)");
            if (!regexVal.IsMatch(tbxName.Text))
            {
                ShowMessage("Kunne ikke tilføje navn, da navnet kun må indeholde almindelige bogstaver, tal og _",
                    "Fejl ved indtasting af navn",
                    System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
            if (!regexStart.IsMatch(tbxName.Text))
            {
                ShowMessage("Kunne ikke tilføje navn, da navnet ikke må starte med et tal eller _",
                    "Fejl ved indtasting af navn",
                    System.Windows.Forms.MessageBoxIcon.Exclamation);
                return;
            }

            addName(tbxName.Text);
            // Clearing the box makes TextChanged disable the add button until a new name is typed.
            tbxName.Text = "";
            // assign the text box to empty text

        }

        /// <summary>
        /// The answer to the Yes/No question arrives later through the DialogMessage.message event,
        /// so the handler is subscribed before asking.
        /// </summary>
        private void btnRemoveDimName_Click(object sender, System.EventArgs e)
        {
            if (lvxDimNames.SelectedItems.Count == 1)
            {
                DialogMessage.message += new GARRORIO.Common.DialogMessage.MessageHandler(DialogMessage_message);
                ShowMessage("Ønsker du sletter samtlige navngivne dimmensioner med navnet: " + lvxDimNames.SelectedItems[0].Text + " ?", "Du er ved at slette et dimmensionsnavn", System.Windows.Forms.MessageBoxIcon.Question, System.Windows.Forms.MessageBoxButtons.YesNo);
            }
        }

        void DialogMessage_message(object sender, string headLine, System.Windows.Forms.DialogResult dialogResult)
        {
            // The handler unsubscribes itself, so each confirmation is handled once.
            DialogMessage.message -= new GARRORIO.Common.DialogMessage.MessageHandler(DialogMessage_message);

            // Matches on the headline text, which must stay identical to the title passed in
            // btnRemoveDimName_Click.
            if (headLine == "Du er ved at slette et dimmensionsnavn" && dialogResult == System.Windows.Forms.DialogResult.Yes)
            {
                // The deleted name is left in the text box so it can be re-added directly.
                tbxName.Text = lvxDimNames.SelectedItems[0].Text;
                removeName(lvxDimNames.SelectedItems[0].Text);
            }
        }

        /// <summary>
        /// Refills the data set combo with the distinct identifiers for the chosen plugin.
        /// Selecting the first one raises cbbDataSet_SelectedIndexChanged, which shows its rows.
        /// </summary>
        private void cbbDataSource_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            DataTable table = mDataSet.Tables[cDataTableName];
            cbbDataSet.Items.Clear();
            foreach (DataRow row in table.Rows)
            {
                string dataSetIdentifier = this.DataSetIdentifier(row);

                if (cbbDataSource.Items[cbbDataSource.SelectedIndex].ToString() == row[cDataSource].ToString() && !cbbDataSet.Items.Contains(dataSetIdentifier))
                {
                    cbbDataSet.Items.Add(dataSetIdentifier);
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
            PopulateMapValues();
            RefeshButtons();
        }

        /// <summary>
        /// Assigns the selected list name to the selected map row. A name can be used by only one
        /// visible row of the current data set.
        /// </summary>
        private void btnRename_Click(object sender, System.EventArgs e)
        {
            if (lvxDimNames.SelectedItems.Count == 1 && lvxMaps.SelectedItems.Count == 1)
            {
                ListViewItem nameAtSourceSelected = lvxMaps.SelectedItems[0];
                ListViewItem dimNamesSelected = lvxDimNames.SelectedItems[0];

                bool newName = true;
                // Compares against the first column of every row shown, which holds the rows of
                // the selected data set only.
                foreach (ListViewItem item in lvxMaps.Items)
                {
                    newName &= (item.SubItems[0].Text != dimNamesSelected.Text);
                }

                if (newName)
                {
                    nameAtSourceSelected.SubItems[0].Text = dimNamesSelected.Text;
                    // A newly named row is taken off the junk list so that it is not both named
                    // and junked.
                    if (!mNewNames.ContainsKey(nameAtSourceSelected.SubItems[1].Text))
                    {
                        mNewNames.Add(nameAtSourceSelected.SubItems[1].Text, dimNamesSelected.Text);
                        RemoveMapIDFromJunkList(nameAtSourceSelected.SubItems[1].Text);
                    }
                    else
                    {
                        mNewNames[nameAtSourceSelected.SubItems[1].Text] = dimNamesSelected.Text;
                    }
                }
                else
                {
                    ShowMessage("Kunne ikke omnavngive dimensionsnavn. Navne skal være unikke per datasæt",
                    "Fejl ved navngivning af dimension",
                    System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            }
            else
            {
                ShowMessage("Kunne ikke omnavngive dimensionsnavn. Vælg præcist et navn og en dimension",
                    "Fejl ved navngivning af dimension",
                    System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// Locked rows are deselected as soon as they are selected, so they cannot be renamed,
        /// copied or junked.
        /// </summary>
        private void lvxMaps_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            foreach (ListViewItem subItem in lvxMaps.SelectedItems)
            {
                if (subItem.ForeColor == cLockedColor)
                {
                    subItem.Selected = false;
                    if (lvxMaps.SelectedItems.Count == 0)
                    {
                        subItem.Focused = false;
                    }

                }
            }

            RefeshButtons();
        }

        private void lvxDimNames_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            RefeshButtons();
        }

        #region NewName textbox management
        /// <summary>
        /// Rewrites invalid input with validName. Clear followed by AppendText leaves the caret at
        /// the end, and the rewrite raises this event again on text that now matches or is empty.
        /// Example: typing "1" becomes "", which disables the add button.
        /// </summary>
        private void tbxName_TextChanged(object sender, System.EventArgs e)
        {
            if (tbxName.Text.Length > 0)
            {
                Regex regexStart = new Regex(@"^[A-Za-zæøåÆØÅ]([A-Za-z0-9_æøåÆØÅ]){0,}$");
                string tempName = tbxName.Text;
                if (!regexStart.IsMatch(tbxName.Text))
                {
                    tbxName.Clear();
                    tbxName.AppendText(validName(tempName));
                }
            }
            btnAddDimName.Enabled = (tbxName.Text.Length > 0);
        }
        #endregion

        /// <summary>
        /// For each selected row: an unnamed row toggles its junk mark, a named row that is not
        /// locked loses its name and is junked, and a locked named row is left as it is.
        /// </summary>
        private void btnJunkToogle_Click(object sender, System.EventArgs e)
        {
            foreach (ListViewItem listItem in lvxMaps.SelectedItems)
            {
                bool nameOld = mNewNames.ContainsKey(listItem.SubItems[1].Text.ToLower());
                string pureValue = Regex.Replace(listItem.SubItems[2].Text, @"\W", "_");
                bool nameIsLocked = (listItem.ForeColor == cLockedColor);

                // MapIDs are digits, so this replacement leaves them unchanged and they still
                // match the table keys.
                string mapID = Regex.Replace(listItem.SubItems[1].Text, @"\W", "_");
                if (!nameOld)// its a new value
                {
                    if (mJunkList.ContainsKey(listItem.SubItems[1].Text.ToLower()))
                    {
                        RemoveMapIDFromJunkList(mapID);
                    }
                    else
                    {
                        AddMapIDToJunkList(mapID);
                    }
                }
                else if (nameOld && !nameIsLocked)
                {
                    removeNameByMapID(mapID);
                    AddMapIDToJunkList(mapID);
                }
            }

            refreshDimNames();
        }

        #endregion

        /// <summary>
        /// Adding a MapID that is already junked does nothing.
        /// </summary>
        private void AddMapIDToJunkList(string mapID)
        {
            if (!mJunkList.ContainsKey(mapID))
            {
                mJunkList.Add(mapID, C_JUNK_MESSAGE);
            }
        }

        /// <summary>
        /// Removing a MapID that is not junked does nothing.
        /// </summary>
        private void RemoveMapIDFromJunkList(string mapID)
        {
            if (mJunkList.ContainsKey(mapID))
            {
                mJunkList.Remove(mapID);
            }
        }

        /// <summary>
        /// Reports every MapID that is both named and junked. The text nests the previous text.
        /// Example: rows named "Dept" and "Area", both junked, give "Dept() [marker]," and then
        /// "Area(Dept() [marker],) [marker],".
        /// </summary>
        private bool CheckNewNameAndJunkList(out string mapIDError)
        {
            bool retVal = true;
            mapIDError = string.Empty;

            string mapID;
            foreach (DataRow row in mDataSet.Tables[cDataTableName].Rows)
            {
                mapID = row[cMapID].ToString();
                if (mNewNames.ContainsKey(mapID) && mJunkList.ContainsKey(mapID))
                {
                    mapIDError = mNewNames[mapID].ToString() + "(" + mapIDError + ") " + mJunkList[mapID]?.ToString() + ",";
                    retVal = false;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Builds a diagnostic text. It first lists MapIDs found in both tables, then one
        /// fixed-width row per map with the source code, the name (or "ingen værdi"), and whether
        /// it is junked. The columns are left-padded with underscores to 20.
        /// </summary>
        private void CheckNewNameAndJunkListTest(out string mapIDError)
        {
            string tempError = string.Empty;
            mapIDError = string.Empty;

            string mapID;
            DataTable table = mDataSet.Tables[cDataTableName];
            foreach (DataRow row in table.Rows)
            {
                mapID = row[cMapID].ToString();
                if (mNewNames.ContainsKey(mapID) && mJunkList.ContainsKey(mapID))
                {
                    mapIDError = mapIDError + " " + mapID + ",";
                }
            }

            mapIDError = mapIDError + System.Environment.NewLine;

            mapIDError = mapIDError + string.Format("{0,5} {1,20} {2,20} {3,10}",
                new object[] { "mapID", "________________Old", "_________________New", "Junk" })
                + System.Environment.NewLine;
            foreach (DataRow row in table.Rows)
            {
                mapID = row[cMapID].ToString();
                string newName = "ingen værdi";
                if (mNewNames.ContainsKey(mapID))
                {
                    newName = mNewNames[mapID].ToString();
                }
                mapIDError = mapIDError + string.Format("{0,5} {1,20} {2,20} {3,10}",
                    new object[] { mapID, row[cNameAtSource].ToString().PadLeft(20, '_'), newName.ToString().PadLeft(20, '_'), mJunkList.ContainsKey(mapID).ToString() })
                    + System.Environment.NewLine;
            }
        }


        /// <summary>
        /// Groups rows by "Plugin-DataSet (Server, Database)". Each group must have a named row and
        /// every row named or junked. Example for a group of 4: 0 named fails; 2 named plus 1
        /// junked gives 3 ≠ 4 and fails; 3 named plus 1 junked passes.
        /// </summary>
        private bool CheckForMinimumMappingByDataSet(out string mapError)
        {
            bool retVal = true;
            string C_singleDataSet = string.Empty;
            int C_numberOfNamedMaps = 0;
            int C_numberOfJunkedMaps = 0;
            int C_numberOfPossibleMaps = 0;
            string rowValue = string.Empty;
            string mapID = string.Empty;
            ArrayList dataSetList = new ArrayList();
            mapError = string.Empty;

            PluginDataSetDelegate originalValue = new PluginDataSetDelegate((row) =>
                row[cDataSource].ToString() + "-" + row[cDataSet].ToString() + " (" + row[cDataSourceServer].ToString() + ", " + row[cDataSourceDatabase].ToString() + ")");

            DataTable table = mDataSet.Tables[cDataTableName];

            // Collects the distinct group labels in first-seen order. The messages follow this
            // order.
            foreach (DataRow row in table.Rows)
            {
                rowValue = originalValue(row);
                if (!dataSetList.Contains(rowValue))
                {
                    dataSetList.Add(rowValue);
                }
            }

            foreach (object item in dataSetList)
            {
                C_numberOfNamedMaps = 0;
                C_numberOfJunkedMaps = 0;
                C_numberOfPossibleMaps = 0;

                C_singleDataSet = item.ToString();
                foreach (DataRow row in table.Rows)
                {
                    rowValue = originalValue(row);
                    mapID = row[cMapID].ToString();

                    if (rowValue.Equals(C_singleDataSet))
                    {
                        if (mNewNames.ContainsKey(mapID))
                        {
                            C_numberOfNamedMaps++;
                        }
                        if (mJunkList.ContainsKey(mapID))
                        {
                            C_numberOfJunkedMaps++;
                        }
                        C_numberOfPossibleMaps++;
                    }
                }

                // rules are:
                // at least one named map per data set
                // each row needs to be named or junked
                if (C_numberOfNamedMaps <= 0)
                {
                    // Messages add up, one line per failing group. One failure is enough to make
                    // the result false.
                    mapError = mapError + "Der skal være navngivet mindst een dimension i dataset: \"" + C_singleDataSet + "\"." + System.Environment.NewLine;
                    retVal = false;
                }
                else if (C_numberOfNamedMaps + C_numberOfJunkedMaps != C_numberOfPossibleMaps)
                {
                    mapError = mapError + "Nogle kildenavne mangler at blive navngivet i dataset: \"" + C_singleDataSet + "\"." + System.Environment.NewLine;
                    retVal = false;
                }

            }
            return retVal;
        }

        /// <summary>
        /// Turns a row into its plugin and data set group label for
        /// CheckForMinimumMappingByDataSet.
        /// </summary>
        private delegate string PluginDataSetDelegate(DataRow row);

    }
}
