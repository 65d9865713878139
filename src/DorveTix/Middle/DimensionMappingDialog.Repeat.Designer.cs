namespace DorveTix.Middle
{
    partial class DimensionMappingDialog
    {
        private System.Data.DataSet mDataSet = new System.Data.DataSet();
        private System.Collections.Hashtable mNewNames = new System.Collections.Hashtable();
        private System.Collections.SortedList mNameList = new System.Collections.SortedList();
        private System.Collections.Hashtable mJunkList = new System.Collections.Hashtable();
        private System.Collections.Hashtable _OldNameList = new System.Collections.Hashtable();
        private System.Collections.Hashtable _OldJunkList = new System.Collections.Hashtable();
        private System.Drawing.Color cLockedColor = System.Drawing.Color.LightGray;
        private System.Drawing.Color cJunkColor = System.Drawing.Color.Red;
        private System.Drawing.Color cNormalForeColor = System.Drawing.Color.Black;
        private const string cMapID = "MapID";
        private const string cNewName = "NewName";
        private const string cDataSourceServer = "DataSourceServer";
        private const string cDataSourceDatabase = "DataSourceDatabase";
        private const string cDataSource = "Plugin";
        private const string cDataSet = "DataSet";
        private const string cNameAtSource = "NameAtSource";
        private const string cDataTableName = "DimensionMap";
        private const string cLocked = "Locked";
        private const string C_JUNK_MESSAGE = "[Medtages ikke]";
        private System.Collections.ArrayList lockedNameList;
        private System.Windows.Forms.Button btnJunkToogle;

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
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
            this.lblHeading.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeading.Location = new System.Drawing.Point(16, 16);
            this.lblHeading.Name = "lblHeading";
            this.lblHeading.Size = new System.Drawing.Size(344, 32);
            this.lblHeading.TabIndex = 0;
            this.lblHeading.Text = "Navngivning af dimensioner";
            // 
            // lblExplanation
            // 
            this.lblExplanation.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblExplanation.Location = new System.Drawing.Point(16, 48);
            this.lblExplanation.Name = "lblExplanation";
            this.lblExplanation.Size = new System.Drawing.Size(728, 40);
            this.lblExplanation.TabIndex = 0;
            this.lblExplanation.Text = "Navngiv dimensioner med de navne, som ønskes anvendt i rapporteringen. Bemærk, at" +
    " navngivningen ikke kan ændres for et EDV, når den først er foretaget. ";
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
        private System.Windows.Forms.GroupBox gbxTest;
        private System.Windows.Forms.ListView lvxDimNames;
        private System.Windows.Forms.Button btnAddDimName;
        private System.Windows.Forms.Label lblHeading;
        private System.Windows.Forms.Label lblExplanation;
        private System.Windows.Forms.Button btnRename;
        private System.Windows.Forms.Label lblDataSource;
        private System.Windows.Forms.Label lblDataSet;
        private System.Windows.Forms.TextBox tbxName;
        private System.Windows.Forms.Label lblNameList;
        private System.Windows.Forms.ColumnHeader chxDataSourceName;
        private System.Windows.Forms.ListView lvxMaps;
        private System.Windows.Forms.ComboBox cbbDataSource;
        private System.Windows.Forms.ComboBox cbbDataSet;
        private System.Windows.Forms.ColumnHeader chxVisualName;
        private System.Windows.Forms.ColumnHeader chxMapID;
        private System.Windows.Forms.Button btnRemoveDimName;
        private System.Windows.Forms.ColumnHeader chxOldName;
        private System.Windows.Forms.Button btnCopyName;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label_NewReportDimName;
        private System.Windows.Forms.Label label_DimMap;
    }

}
