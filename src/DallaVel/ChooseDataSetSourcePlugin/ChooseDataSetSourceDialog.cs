/*
 * Lets the user pick a SQL server and login method, see the data sets listed for that server in a
 * left grid, and move them into a right grid of chosen data sets held by the plugin. StartDisplay
 * loads the plugin's info from the shared StateController and calls BindData, which fills the
 * server drop-down, the login fields and both grids. Add and Remove edit the chosen list and
 * rebind the grids, whose DataSourceChanged events refresh the button states. When leaving
 * forward, ValidateTermination checks the chosen data sets, and PreEndDisplay fills empty
 * dimension sets and stores the plugin infos back.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;

namespace DallaVel.ChooseDataSetSourcePlugin
{
    /// <summary>
    /// Summary description for ChooseDataSetSource.
    /// </summary>
    public class ChooseDataSetSourceDialog : UserDialog
    {
        #region Private and proteced Fields

        protected System.Windows.Forms.Label label_Heading;
        protected System.Windows.Forms.Label label_Explanation;
        private System.Windows.Forms.GroupBox groupBox_SQLServer;
        private System.Windows.Forms.ComboBox cbxServer;
        private System.Windows.Forms.Label label_PassWord;
        private System.Windows.Forms.Label label_SQLUserName;
        private System.Windows.Forms.TextBox txtLoginPassword;
        private System.Windows.Forms.RadioButton radioSQLServerLogin;
        private System.Windows.Forms.RadioButton radioWindowsLogin;
        private System.Windows.Forms.TextBox txtLoginName;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnUseChosenServer;
        protected System.Windows.Forms.Label label1;
        protected System.Windows.Forms.Button btnAdvanced;
        protected System.Windows.Forms.PictureBox pbxLogo;
        private System.Windows.Forms.DataGrid dgChosenDataSetSources;
        private System.Windows.Forms.DataGrid dgDataSetSourcesOnChosenServer;
        private System.Windows.Forms.Button btnRemoveDataSetSource;
        private System.Windows.Forms.Button btnAddDataSetSource;
        protected Label lblChooseDataSet;


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private readonly System.ComponentModel.Container components;

        #endregion
        /// <summary>
        /// The plugin's chosen data sets, read from PluginInfo in StartDisplay; Add and Remove edit
        /// its DataSetSources list in place.
        /// </summary>
        protected IChosenDataSetSourcesInfos _chosenDataSetSourceInfo;
        /// <summary>
        /// Data sets shown in the left grid; the two-argument constructor creates it empty, and
        /// nothing in this class adds to it, so it stays empty unless a derived class fills it.
        /// </summary>
        protected IList _DataSetSourcesOnChosenServer;
        /// <summary>
        /// Name of the DataTable built from each list; BindDataSetSources passes it to
        /// ConvertIListToDataSet and uses it again as the grid's DataMember, so the two uses must
        /// match for rows to show.
        /// </summary>
        protected const string DATA_SET_SOURCES_TABLE_NAME = "DataSetSourcesOnChosenServer";
        /// <summary>
        /// Bitmap currently shown in pbxLogo, kept so ShowLogo can dispose it before loading
        /// another.
        /// </summary>
        private Bitmap _logo;

        /// <summary>
        /// Shows or hides the Advanced button, whose click handler does nothing here unless
        /// overridden.
        /// </summary>
        public bool AdvancedVisible
        {
            get
            {
                return btnAdvanced.Visible;
            }
            set
            {
                btnAdvanced.Visible = value;
            }
        }

        #region Constructors and Destructors

        public ChooseDataSetSourceDialog()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Only this constructor sets _stateController, _DataSetSourcesOnChosenServer and
        /// _PluginIdentityName, which StartDisplay, BindData and ValidateAddRemoveButtons read;
        /// after the parameterless constructor they stay unset.
        /// </summary>
        public ChooseDataSetSourceDialog(string PluginIdentityName, StateController stateController)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            _stateController = stateController;
            _DataSetSourcesOnChosenServer = new ArrayList();
            _PluginIdentityName = PluginIdentityName;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion


        #region Public methods

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            label_Heading = new Label();
            label_Explanation = new Label();
            groupBox_SQLServer = new GroupBox();
            label_PassWord = new Label();
            label_SQLUserName = new Label();
            txtLoginPassword = new TextBox();
            radioSQLServerLogin = new RadioButton();
            radioWindowsLogin = new RadioButton();
            txtLoginName = new TextBox();
            btnUseChosenServer = new Button();
            cbxServer = new ComboBox();
            groupBox1 = new GroupBox();
            lblChooseDataSet = new Label();
            label1 = new Label();
            btnRemoveDataSetSource = new Button();
            btnAddDataSetSource = new Button();
            dgChosenDataSetSources = new DataGrid();
            dgDataSetSourcesOnChosenServer = new DataGrid();
            btnAdvanced = new Button();
            pbxLogo = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(errProvider)).BeginInit();
            groupBox_SQLServer.SuspendLayout();
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(dgChosenDataSetSources)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(dgDataSetSourcesOnChosenServer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pbxLogo)).BeginInit();
            SuspendLayout();
            // 
            // label_Heading
            // 
            label_Heading.Font = new Font("Microsoft Sans Serif", 17F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label_Heading.ForeColor = System.Drawing.SystemColors.ControlText;
            label_Heading.Location = new System.Drawing.Point(16, 16);
            label_Heading.Name = "label_Heading";
            label_Heading.Size = new System.Drawing.Size(344, 32);
            label_Heading.TabIndex = 11;
            label_Heading.Text = "Vælg datasæt";
            // 
            // label_Explanation
            // 
            label_Explanation.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, ((0)));
            label_Explanation.Location = new System.Drawing.Point(16, 48);
            label_Explanation.Name = "label_Explanation";
            label_Explanation.Size = new System.Drawing.Size(512, 23);
            label_Explanation.TabIndex = 12;
            label_Explanation.Text = "Vælg de datasæt på SQL-serveren, som datavarehuset skal hente data fra. ";
            label_Explanation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox_SQLServer
            // 
            groupBox_SQLServer.Anchor = ((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right);
            groupBox_SQLServer.Controls.Add(label_PassWord);
            groupBox_SQLServer.Controls.Add(label_SQLUserName);
            groupBox_SQLServer.Controls.Add(txtLoginPassword);
            groupBox_SQLServer.Controls.Add(radioSQLServerLogin);
            groupBox_SQLServer.Controls.Add(radioWindowsLogin);
            groupBox_SQLServer.Controls.Add(txtLoginName);
            groupBox_SQLServer.Controls.Add(btnUseChosenServer);
            groupBox_SQLServer.Controls.Add(cbxServer);
            groupBox_SQLServer.Location = new System.Drawing.Point(16, 80);
            groupBox_SQLServer.Name = "groupBox_SQLServer";
            groupBox_SQLServer.Size = new System.Drawing.Size(760, 90);
            groupBox_SQLServer.TabIndex = 13;
            groupBox_SQLServer.TabStop = false;
            groupBox_SQLServer.Text = "Vælg SQL-server og login-metode";
            // 
            // label_PassWord
            // 
            label_PassWord.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            label_PassWord.Location = new System.Drawing.Point(416, 48);
            label_PassWord.Name = "label_PassWord";
            label_PassWord.RightToLeft = RightToLeft.Yes;
            label_PassWord.Size = new System.Drawing.Size(96, 16);
            label_PassWord.TabIndex = 15;
            label_PassWord.Text = ":Adgangskode";
            label_PassWord.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label_SQLUserName
            // 
            label_SQLUserName.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            label_SQLUserName.Location = new System.Drawing.Point(416, 26);
            label_SQLUserName.Name = "label_SQLUserName";
            label_SQLUserName.RightToLeft = RightToLeft.Yes;
            label_SQLUserName.Size = new System.Drawing.Size(96, 16);
            label_SQLUserName.TabIndex = 14;
            label_SQLUserName.Text = ":SQL-brugernavn";
            label_SQLUserName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtLoginPassword
            // 
            txtLoginPassword.Location = new System.Drawing.Point(520, 48);
            txtLoginPassword.Name = "txtLoginPassword";
            txtLoginPassword.PasswordChar = '*';
            txtLoginPassword.Size = new System.Drawing.Size(224, 20);
            txtLoginPassword.TabIndex = 13;
            // 
            // radioSQLServerLogin
            // 
            radioSQLServerLogin.Checked = true;
            radioSQLServerLogin.Location = new System.Drawing.Point(256, 44);
            radioSQLServerLogin.Name = "radioSQLServerLogin";
            radioSQLServerLogin.Size = new System.Drawing.Size(144, 24);
            radioSQLServerLogin.TabIndex = 11;
            radioSQLServerLogin.TabStop = true;
            radioSQLServerLogin.Text = "Brug SQL-server Login";
            radioSQLServerLogin.CheckedChanged += new EventHandler(radioSQLServerLogin_CheckedChanged);
            // 
            // radioWindowsLogin
            // 
            radioWindowsLogin.Location = new System.Drawing.Point(256, 22);
            radioWindowsLogin.Name = "radioWindowsLogin";
            radioWindowsLogin.Size = new System.Drawing.Size(144, 24);
            radioWindowsLogin.TabIndex = 10;
            radioWindowsLogin.Text = "Brug Windows Login";
            radioWindowsLogin.CheckedChanged += new EventHandler(radioWindowsLogin_CheckedChanged);
            // 
            // txtLoginName
            // 
            txtLoginName.Location = new System.Drawing.Point(520, 24);
            txtLoginName.Name = "txtLoginName";
            txtLoginName.Size = new System.Drawing.Size(224, 20);
            txtLoginName.TabIndex = 12;
            // 
            // btnUseChosenServer
            // 
            btnUseChosenServer.Location = new System.Drawing.Point(16, 56);
            btnUseChosenServer.Name = "btnUseChosenServer";
            btnUseChosenServer.Size = new System.Drawing.Size(216, 23);
            btnUseChosenServer.TabIndex = 9;
            btnUseChosenServer.Text = "&Brug valgte server";
            btnUseChosenServer.Click += new EventHandler(btnUseChosenServer_Click);
            // 
            // cbxServer
            // 
            cbxServer.Location = new System.Drawing.Point(16, 24);
            cbxServer.Name = "cbxServer";
            cbxServer.Size = new System.Drawing.Size(216, 21);
            cbxServer.TabIndex = 0;
            // 
            // groupBox1
            // 
            groupBox1.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)
                        | AnchorStyles.Right;
            groupBox1.Controls.Add(lblChooseDataSet);
            groupBox1.Controls.Add(label1);
            groupBox1.Controls.Add(btnRemoveDataSetSource);
            groupBox1.Controls.Add(btnAddDataSetSource);
            groupBox1.Controls.Add(dgChosenDataSetSources);
            groupBox1.Controls.Add(dgDataSetSourcesOnChosenServer);
            groupBox1.Location = new System.Drawing.Point(16, 184);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(760, 240);
            groupBox1.TabIndex = 14;
            groupBox1.TabStop = false;
            groupBox1.Text = "Vælg datakilder";
            // 
            // lblChooseDataSet
            // 
            lblChooseDataSet.Location = new System.Drawing.Point(16, 24);
            lblChooseDataSet.Name = "lblChooseDataSet";
            lblChooseDataSet.Size = new System.Drawing.Size(216, 16);
            lblChooseDataSet.TabIndex = 21;
            lblChooseDataSet.Text = "Datasæt på den valgte server";
            // 
            // label1
            // 
            label1.Location = new System.Drawing.Point(328, 24);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(416, 16);
            label1.TabIndex = 20;
            label1.Text = "Valgte datasæt";
            // 
            // btnRemoveDataSetSource
            // 
            btnRemoveDataSetSource.Location = new System.Drawing.Point(248, 136);
            btnRemoveDataSetSource.Name = "btnRemoveDataSetSource";
            btnRemoveDataSetSource.Size = new System.Drawing.Size(56, 23);
            btnRemoveDataSetSource.TabIndex = 19;
            btnRemoveDataSetSource.Text = "&Slet";
            btnRemoveDataSetSource.Click += new EventHandler(btnRemoveDataSetSource_Click);
            // 
            // btnAddDataSetSource
            // 
            btnAddDataSetSource.Location = new System.Drawing.Point(248, 96);
            btnAddDataSetSource.Name = "btnAddDataSetSource";
            btnAddDataSetSource.Size = new System.Drawing.Size(56, 23);
            btnAddDataSetSource.TabIndex = 18;
            btnAddDataSetSource.Text = "&Tilføj >>";
            btnAddDataSetSource.Click += new EventHandler(btnAddDataSetSource_Click);
            // 
            // dgChosenDataSetSources
            // 
            dgChosenDataSetSources.Anchor = ((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right));
            dgChosenDataSetSources.CaptionVisible = false;
            dgChosenDataSetSources.DataMember = "";
            dgChosenDataSetSources.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            dgChosenDataSetSources.Location = new System.Drawing.Point(320, 40);
            dgChosenDataSetSources.Name = "dgChosenDataSetSources";
            dgChosenDataSetSources.ReadOnly = true;
            dgChosenDataSetSources.RowHeadersVisible = false;
            dgChosenDataSetSources.Size = new System.Drawing.Size(424, 184);
            dgChosenDataSetSources.TabIndex = 1;
            dgChosenDataSetSources.DataSourceChanged += new EventHandler(dgChosenDataSetSources_DataSourceChanged);
            // 
            // dgDataSetSourcesOnChosenServer
            // 
            dgDataSetSourcesOnChosenServer.Anchor = ((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)));
            dgDataSetSourcesOnChosenServer.CaptionVisible = false;
            dgDataSetSourcesOnChosenServer.DataMember = "";
            dgDataSetSourcesOnChosenServer.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            dgDataSetSourcesOnChosenServer.Location = new System.Drawing.Point(16, 40);
            dgDataSetSourcesOnChosenServer.Name = "dgDataSetSourcesOnChosenServer";
            dgDataSetSourcesOnChosenServer.ReadOnly = true;
            dgDataSetSourcesOnChosenServer.RowHeadersVisible = false;
            dgDataSetSourcesOnChosenServer.Size = new System.Drawing.Size(216, 184);
            dgDataSetSourcesOnChosenServer.TabIndex = 0;
            dgDataSetSourcesOnChosenServer.DataSourceChanged += new EventHandler(dgDataSetSourcesOnChosenServer_DataSourceChanged);
            // 
            // btnAdvanced
            // 
            btnAdvanced.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            btnAdvanced.Location = new System.Drawing.Point(32, 432);
            btnAdvanced.Name = "btnAdvanced";
            btnAdvanced.Size = new System.Drawing.Size(216, 23);
            btnAdvanced.TabIndex = 16;
            btnAdvanced.Text = "Avanceret...";
            btnAdvanced.Click += new EventHandler(btnAdvanced_Click);
            // 
            // pbxLogo
            // 
            pbxLogo.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
            pbxLogo.Location = new System.Drawing.Point(672, 16);
            pbxLogo.Name = "pbxLogo";
            pbxLogo.Size = new System.Drawing.Size(100, 50);
            pbxLogo.TabIndex = 17;
            pbxLogo.TabStop = false;
            // 
            // ChooseDataSetSourceDialog
            // 
            Controls.Add(pbxLogo);
            Controls.Add(btnAdvanced);
            Controls.Add(groupBox1);
            Controls.Add(groupBox_SQLServer);
            Controls.Add(label_Heading);
            Controls.Add(label_Explanation);
            Name = "ChooseDataSetSourceDialog";
            ((System.ComponentModel.ISupportInitialize)(errProvider)).EndInit();
            groupBox_SQLServer.ResumeLayout(false);
            groupBox_SQLServer.PerformLayout();
            groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(dgChosenDataSetSources)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(dgDataSetSourcesOnChosenServer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pbxLogo)).EndInit();
            ResumeLayout(false);
        }
        #endregion

        public override GARRORIODialogInfo GARRORIODialogInfo
        {
            get
            {
                // A new GARRORIODialogInfo is built from _dialogInfo on every read.
                GARRORIODialogInfo dialogInfo = new GARRORIODialogInfo(_dialogInfo);
                return dialogInfo;
            }
        }


        /// <summary>
        /// Each chosen data set whose dimension set is empty gets one from the plugin's
        /// DataSetDimensionSetSQL, but only when that SQL is set; data sets that already hold
        /// entries are left alone. GetBoundData then stores the plugin infos back in the
        /// StateController.
        /// </summary>
        public override void PreEndDisplay(GARRORIODialogDirection direction)
        {

            foreach (IDataSourceSetInfo dataSetSourceInfo in _chosenDataSetSourceInfo.DataSetSources)
            {
                if (dataSetSourceInfo.DataSetSourceDimensionSet.DimmensionSet.Count == 0 &&
                    !string.IsNullOrEmpty(base.PluginInfo.DataSetDimensionSetSQL))
                {
                    // Der er ingen dimension records
                    DataSetSourceHelper dataSetSourceHelper = new DataSetSourceHelper(dataSetSourceInfo.SQLServerInfo);
                    ISQLServer sqlServer = dataSetSourceHelper.DBServer;
                    string SQL = base.PluginInfo.DataSetDimensionSetSQL;
                    // Dots become underscores in both substituted values, so database
                    // Sales.Archive and data set Orders.2020 put Sales_Archive and Orders_2020 in
                    // place of #DATABASE# and #DATASET#.
                    SQL = Functions.AddSQLParameter(SQL, "#DATABASE#", dataSetSourceInfo.DatabaseName.Replace(".", "_"));
                    SQL = Functions.AddSQLParameter(SQL, "#DATASET#",
                                                      dataSetSourceInfo.DataSetSourceName.Replace(".", "_"));
                    // The query runs against the data set's own database, on the server and with
                    // the credentials in its SQLServerInfo, and each returned key and value is
                    // copied into the dimension set.
                    IDictionary dimensionSetResults = sqlServer.GetSQLDatabase(dataSetSourceInfo.DatabaseName).ExecuteWithResults(SQL);

                    foreach (DictionaryEntry result in dimensionSetResults)
                    {
                        dataSetSourceInfo.DataSetSourceDimensionSet.DimmensionSet.Add(result.Key, result.Value);
                    }
                }
            }
            GetBoundData();
        }

        public override void EndDisplay(GARRORIODialogDirection direction)
        {
        }

        /// <summary>
        /// Order matters: PluginInfo must be looked up by _PluginIdentityName before
        /// _chosenDataSetSourceInfo is read from it, and BindData needs both.
        /// </summary>
        public override void StartDisplay(GARRORIODialogDirection direction)
        {
            //bind specific plugin infos
            _chosenPluginInfos = _stateController.ChosenPluginInfos;
            PluginInfo = _chosenPluginInfos.GetSpecificPluginInfo(_PluginIdentityName);
            _chosenDataSetSourceInfo = PluginInfo.ChosenDataSetSourcesInfos;
            BindData();
        }

        /// <summary>
        /// Going back always passes and clears the error. Going forward needs at least one chosen
        /// data set, and every chosen data set is then checked, so a later one can fail after
        /// earlier ones pass; the message box and the error icon on the chosen grid show the last
        /// message set.
        /// </summary>
        public override bool ValidateTermination(GARRORIODialogDirection direction)
        {
            bool passedValidation = true;
            string errorMessage = "Valgte Datasæt er ikke godkendt";
            if (direction == GARRORIODialogDirection.Forward)
            {
                if (_chosenDataSetSourceInfo.DataSetSources.Count < 1)
                {
                    passedValidation = false;
                    errorMessage = "Du skal vælge mindst ét dataset";
                }
                else
                {
                    foreach (IDataSourceSetInfo dataSetSourceInfo in _chosenDataSetSourceInfo.DataSetSources)
                    {
                        // A data set with SQL login and an empty login name takes the data
                        // warehouse server's security mode, login name and password; this writes
                        // into the chosen data set's own SQLServerInfo.
                        if(!dataSetSourceInfo.SQLServerInfo.IntegratedSecurity && dataSetSourceInfo.SQLServerInfo.LoginName == "")
                        {
                            //Hvis det vælgede login ikke er integratedsecurity og der ikke er angivet et loginnavn, benyttes det for datavarehuset (Datavarehus login)
                            dataSetSourceInfo.SQLServerInfo.IntegratedSecurity = _stateController.DataWarehouseInfo.ServerInfo.IntegratedSecurity;
                            dataSetSourceInfo.SQLServerInfo.LoginName = _stateController.DataWarehouseInfo.ServerInfo.LoginName;
                            dataSetSourceInfo.SQLServerInfo.LoginPassword = _stateController.DataWarehouseInfo.ServerInfo.LoginPassword;
                        }

                        // The rights check runs unless the plugin has the key AnvendEgetLogin and
                        // its value parses as true; Boolean.Parse accepts only true or false in
                        // any letter case and throws on other text.
                        if (!PluginInfo.ConstainsKey("AnvendEgetLogin") || (PluginInfo.ConstainsKey("AnvendEgetLogin") && !Boolean.Parse(PluginInfo["AnvendEgetLogin"])))
                        {
                            DataSetSourceHelper sqlServerDBHelper =
                                new DataSetSourceHelper(dataSetSourceInfo.SQLServerInfo);
                            //Skal ikke validere, hvis indstilling siger, at man skal springe rettighedstjek over (skipRightsCheck) eller man er sysadmin
                            if (!PluginInfo.SkipRightsCheck(dataSetSourceInfo.SQLServerInfo.ServerName) && !sqlServerDBHelper.DBServer.ValidateUserRolePermissions("sysadmin"))
                            {
                                passedValidation = false;
                                errorMessage = "Den angivne SQL Server-bruger har ikke de nødvendige rettigheder på den valgte database. Kontakt din IT-administrator.";
                            }
                        }
                    }
                }
            }
            // An empty message clears an error icon left by an earlier failed attempt.
            if (passedValidation)
                errorMessage = "";
            else
                Functions.ShowMessageBoxFocus(this, errorMessage, "Datasæt ikke valgt", true);

            errProvider.SetError(dgChosenDataSetSources, errorMessage);
            return passedValidation;
        }

        /// <summary>
        /// Names are compared and stored upper-cased, and Items.Contains is case-sensitive, so with
        /// list entry sql01 and argument sql01 the check looks for SQL01, finds nothing and adds
        /// SQL01 as a second entry, which the loop then selects.
        /// </summary>
        public virtual void SetDropdownToSelectedServer(string serverName)
        {
            if (!cbxServer.Items.Contains(serverName.ToUpper()))
                cbxServer.Items.Add(serverName.ToUpper());

            foreach (object obj in cbxServer.Items)
            {
                if (obj.ToString() == serverName.ToUpper())
                    cbxServer.SelectedItem = obj.ToString().ToUpper();
            }
        }

        /// <summary>
        /// Selects the server stored in the StateController's SQLServerInfo.
        /// </summary>
        public virtual void SetDropdownToSelectedServer()
        {
            SetDropdownToSelectedServer(_stateController.SQLServerInfo.ServerName);
        }
        /// <summary>
        /// Loads fileToDisplay from the plugin's bin folder, e.g. folder Plugins\Sales and file
        /// logo.png give Plugins\Sales\bin\logo.png, and stretches it to xSize by ySize. A missing
        /// file changes nothing; a file that fails to load is logged and the picture box is hidden.
        /// </summary>
        protected void ShowLogo(string fileToDisplay, int xSize, int ySize)
        {
            string fullFilePath = PluginInfo.PluginFolderName + "\\bin\\" + fileToDisplay;
            if (File.Exists(fullFilePath))
            {
                // Frees the previously shown bitmap before a new one is created.
                if (_logo != null)
                    _logo.Dispose();

                try
                {
                    pbxLogo.Visible = true;
                    pbxLogo.SizeMode = PictureBoxSizeMode.StretchImage;
                    _logo = new Bitmap(fullFilePath);
                    pbxLogo.ClientSize = new Size(xSize, ySize);
                    pbxLogo.Image = _logo;
                }
                catch (Exception ex)
                {
                    ExceptionLogging.Log(ex);
                    pbxLogo.Visible = false;
                }
            }
        }

        #endregion

        #region Protected methods
        /// <summary>
        /// BindServers first selects the first listed server, then the stored SQLServerInfo takes
        /// over: its login mode picks a radio button, SQL credentials fill the text boxes, and its
        /// server name is typed in and selected. ListDataSetsOnChosenServer runs last, so the left
        /// grid follows that server.
        /// </summary>
        protected override void BindData()
        {
            BindServers();
            BindDataSetSources();
            ISQLServerInfo serverInfo = _stateController.SQLServerInfo;
            if (serverInfo.IntegratedSecurity)
            {
                radioWindowsLogin.Checked = true;
            }
            else
            {
                radioSQLServerLogin.Checked = true;
                txtLoginPassword.Text = serverInfo.LoginPassword;
                txtLoginName.Text = serverInfo.LoginName;
            }
            cbxServer.Text = serverInfo.ServerName;
            SetDropdownToSelectedServer();
            ListDataSetsOnChosenServer();

        }

        /// <summary>
        /// Writes the plugin infos, including the chosen data sets edited on this page, back to the
        /// StateController.
        /// </summary>
        protected override void GetBoundData()
        {
            _stateController.ChosenPluginInfos = _chosenPluginInfos;
        }

        /// <summary>
        /// Builds connection details from the controls: the server name is upper-cased and (local),
        /// in any letter case, becomes this machine's name; login name and password are copied even
        /// when Windows login is chosen, while IntegratedSecurity follows the Windows radio button.
        /// </summary>
        protected ISQLServerInfo GetBoundSQLServerInfo()
        {
            ISQLServerInfo sqlServerInfo = new SQLServerInfo();
            sqlServerInfo.ServerName = cbxServer.Text.ToUpper();
            sqlServerInfo.LoginName = txtLoginName.Text;
            sqlServerInfo.LoginPassword = txtLoginPassword.Text;
            sqlServerInfo.IntegratedSecurity = radioWindowsLogin.Checked;
            if (sqlServerInfo.ServerName.ToUpper()== "(LOCAL)")
            {
                sqlServerInfo.ServerName = Environment.MachineName;
            }

            return sqlServerInfo;
        }

        /// <summary>
        /// Does nothing in this class; BindData and the Use chosen server button call it, so an
        /// override decides how data sets on the chosen server are found and listed.
        /// </summary>
        protected virtual void ListDataSetsOnChosenServer()
        {
            
        }

        /// <summary>
        /// Rebinds the left grid from _DataSetSourcesOnChosenServer, so the caller must fill that
        /// list first, then selects the server in the drop-down and focuses the grid.
        /// </summary>
        protected void ListDataSetsOnChosenServer(ISQLServerInfo sqlServerInfo)
        {
            BindDataSetSourcesOnChosenServer();
            SetDropdownToSelectedServer(sqlServerInfo.ServerName);
            dgDataSetSourcesOnChosenServer.Focus();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Refills the drop-down from the StateController's SQLServerList and selects the first
        /// entry; with a null or empty list it shows placeholder text instead.
        /// </summary>
        private void BindServers()
        {
            IList SQLServerList = _stateController.SQLServerList;
            cbxServer.Items.Clear();
            if (SQLServerList != null && SQLServerList.Count > 0)
            {
                foreach (string server in SQLServerList)
                    cbxServer.Items.Add(server);
                cbxServer.SelectedIndex = 0;
            }
            else
            {
                cbxServer.Text = "<Ingen tilgængelige SQL-servere>";
            }
        }

        private void BindDataSetSources()
        {
            BindDataSetSourcesOnChosenServer();
            BindChosenDataSetSources();
        }

        private void BindDataSetSourcesOnChosenServer()
        {
            BindDataSetSources(_DataSetSourcesOnChosenServer, dgDataSetSourcesOnChosenServer, false);
        }

        /// <summary>
        /// Converts a list of data set infos into a one-table DataSet and shapes its columns for
        /// display: connection info and dimension set columns are removed, SQLServerName is kept
        /// under a Danish heading only when showSQLServerName is true, and the database and data
        /// set name columns get Danish headings. Each step runs only if that column exists.
        /// </summary>
        private void BindDataSetSources(IList lstDataSetSources, DataGrid dataGrid, bool showSQLServerName)
        {
            DataSet dataSetSources = ConvertIListToDataSet(lstDataSetSources, null, DATA_SET_SOURCES_TABLE_NAME);
            if (dataSetSources.Tables[0].Columns["SQLServerName"] != null &&
                dataSetSources.Tables[0].Columns["SQLServerName"].ToString() != string.Empty)
            {
                if (showSQLServerName)
                    dataSetSources.Tables[0].Columns["SQLServerName"].ColumnName = "SQL-server";
                else
                    dataSetSources.Tables[0].Columns.Remove("SQLServerName");
            }

            if (dataSetSources.Tables[0].Columns["SQLServerInfo"] != null &&
                dataSetSources.Tables[0].Columns["SQLServerInfo"].ToString() != string.Empty)
            {
                dataSetSources.Tables[0].Columns.Remove("SQLServerInfo");
            }

            if (dataSetSources.Tables[0].Columns["DatabaseName"] != null &&
                dataSetSources.Tables[0].Columns["DatabaseName"].ToString() != string.Empty)
            {
                dataSetSources.Tables[0].Columns["DatabaseName"].ColumnName = "Database";
            }

            if (dataSetSources.Tables[0].Columns["DataSetSourceName"] != null &&
                dataSetSources.Tables[0].Columns["DataSetSourceName"].ToString() != string.Empty)
            {
                dataSetSources.Tables[0].Columns["DataSetSourceName"].ColumnName = "Datasæt";
            }

            if (dataSetSources.Tables[0].Columns["DataSetSourceDimensionSet"] != null &&
                dataSetSources.Tables[0].Columns["DataSetSourceDimensionSet"].ToString() != string.Empty)
            {
                dataSetSources.Tables[0].Columns.Remove("DataSetSourceDimensionSet");
            }

            // Sorting stays off so grid row N is list item N; GetDataSetSource relies on
            // CurrentRowIndex matching the list index.
            dataGrid.AllowSorting = false;

            // A new DataSet is assigned on every bind, which raises DataSourceChanged and so
            // updates the Add and Remove buttons.
            dataGrid.DataSource = dataSetSources;
            dataGrid.DataMember = DATA_SET_SOURCES_TABLE_NAME;

            // The chosen grid, which keeps the server column, gets 140-pixel columns; the left
            // grid gets 106.
            if (!showSQLServerName)
                dataGrid.PreferredColumnWidth = 106;
            else
                dataGrid.PreferredColumnWidth = 140;

        }

        private void BindChosenDataSetSources()
        {
            IList lstDataSources = _chosenDataSetSourceInfo.DataSetSources;
            BindDataSetSources(lstDataSources, dgChosenDataSetSources, true);
        }

        /// <summary>
        /// Returns the list item at the given row index, or null if that item is not an
        /// IDataSourceSetInfo.
        /// </summary>
        private IDataSourceSetInfo GetDataSetSource(IList DataSetSources, int rowIndex)
        {
            IDataSourceSetInfo dataSetSource = DataSetSources[rowIndex] as IDataSourceSetInfo;

            return dataSetSource;

        }

        /// <summary>
        /// Removes the data set under the chosen grid's current row and rebinds both grids.
        /// </summary>
        private void RemoveDataSetRessource()
        {
            IDataSourceSetInfo dataSetSourceInfo = GetDataSetSource(_chosenDataSetSourceInfo.DataSetSources, dgChosenDataSetSources.CurrentRowIndex);
            _chosenDataSetSourceInfo.DataSetSources.Remove(dataSetSourceInfo);
            BindDataSetSources();
        }

        /// <summary>
        /// Adds the data set under the left grid's current row to the chosen list when rights
        /// checks are skipped for its server or its login is in the sysadmin role, and only if an
        /// equal entry is not already there; otherwise an error icon on the Add button tells why.
        /// </summary>
        private void AddDataSetRessource()
        {
            IDataSourceSetInfo dataSetSourceInfo =
                GetDataSetSource(_DataSetSourcesOnChosenServer, dgDataSetSourcesOnChosenServer.CurrentRowIndex);

            errProvider.SetError(btnAddDataSetSource, "");

            DataSetSourceHelper sqlServerDBHelper =
                new DataSetSourceHelper(dataSetSourceInfo.SQLServerInfo);
            //Skal ikke validere, hvis indstilling siger, at man skal springe rettighedstjek over (skipRightsCheck) eller man er sysadmin
            if (PluginInfo.SkipRightsCheck(dataSetSourceInfo.SQLServerInfo.ServerName) || sqlServerDBHelper.DBServer.ValidateUserRolePermissions("sysadmin"))
            {
                if (DataSetSourceExists(_chosenDataSetSourceInfo.DataSetSources, dataSetSourceInfo) == false)
                {
                    _chosenDataSetSourceInfo.DataSetSources.Add(dataSetSourceInfo);
                    BindDataSetSources();
                }
                else
                {
                    Functions.ShowMessageBox(this, "Dette datasæt er allerede tilføjet.", " Datasæt tilføjet",
                                             MessageBoxIcon.Warning);
                    errProvider.SetError(btnAddDataSetSource, "Dette datasæt er allerede tilføjet.");
                }
            }
            else
            {
                errProvider.SetError(btnAddDataSetSource,
                                     "Den angivne SQL Server-bruger har ikke de nødvendige rettigheder på den valgte database. Kontakt din IT-administrator.");
            }
        }

        /// <summary>
        /// Compares with each item's Equals, so what counts as a duplicate depends on the
        /// IDataSourceSetInfo implementation; an empty list returns false.
        /// </summary>
        private bool DataSetSourceExists(IList DataSetSources, IDataSourceSetInfo dataSetSourceInfo)
        {
            foreach (object obj in DataSetSources)
            {
                if (((IDataSourceSetInfo)obj).Equals(dataSetSourceInfo))
                {
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Remove is enabled only when at least one data set is chosen, Add only when the left
        /// grid's list holds at least one entry.
        /// </summary>
        private void ValidateAddRemoveButtons()
        {
            btnRemoveDataSetSource.Enabled = !(_chosenDataSetSourceInfo == null || _chosenDataSetSourceInfo.DataSetSources.Count < 1);
            btnAddDataSetSource.Enabled = _DataSetSourcesOnChosenServer.Count >= 1;
        }
        #endregion

        #region Event handlers
        protected virtual void btnAdvanced_Click(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Lists data sets on the chosen server under a wait cursor; on failure it logs, disables
        /// Add and shows the message on the button. ValidateAddRemoveButtons runs either way, so
        /// Add ends up disabled again if the list came back empty.
        /// </summary>
        private void btnUseChosenServer_Click(object sender, EventArgs e)
        {
            try
            {
                errProvider.SetError(btnUseChosenServer, "");
                SetWaitCursor(ParentForm);
                ListDataSetsOnChosenServer();
                btnAddDataSetSource.Enabled = true;
                SetNormalCursor(ParentForm);
            }
            catch (Exception ex)
            {
                btnAddDataSetSource.Enabled = false;
                SetNormalCursor(ParentForm);
                ExceptionLogging.Log(ex);
                errProvider.SetError(btnUseChosenServer, FormatExMessage(ex));
            }
            ValidateAddRemoveButtons();
        }

        private void radioWindowsLogin_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Both radio buttons sit in one group box, so switching either one fires this handler; the
        /// login text boxes are enabled only for SQL Server login.
        /// </summary>
        private void radioSQLServerLogin_CheckedChanged(object sender, EventArgs e)
        {
            txtLoginName.Enabled = radioSQLServerLogin.Checked;
            txtLoginPassword.Enabled = radioSQLServerLogin.Checked;
        }
        /// <summary>
        /// Exceptions from the rights check or the add are logged and shown as an error on the Add
        /// button, and the normal cursor is restored on both paths.
        /// </summary>
        private void btnAddDataSetSource_Click(object sender, EventArgs e)
        {
            try
            {
                errProvider.SetError(btnAddDataSetSource, "");
                SetWaitCursor(ParentForm);
                AddDataSetRessource();
                dgDataSetSourcesOnChosenServer.Focus();
                SetNormalCursor(ParentForm);
            }
            catch (Exception ex)
            {
                SetNormalCursor(ParentForm);
                ExceptionLogging.Log(ex);
                errProvider.SetError(btnAddDataSetSource, FormatExMessage(ex));
            }
        }

        /// <summary>
        /// Errors are logged and shown on the Remove button; the normal cursor is restored on both
        /// paths.
        /// </summary>
        private void btnRemoveDataSetSource_Click(object sender, EventArgs e)
        {
            try
            {
                errProvider.SetError(btnRemoveDataSetSource, "");
                SetWaitCursor(ParentForm);
                RemoveDataSetRessource();
                SetNormalCursor(ParentForm);
            }
            catch (Exception ex)
            {
                ExceptionLogging.Log(ex);
                SetNormalCursor(ParentForm);
                errProvider.SetError(btnRemoveDataSetSource, FormatExMessage(ex));
            }
        }
        /// <summary>
        /// Both grids are rebound together, so these handlers keep the button states in line with
        /// the lists after every add, remove or server change.
        /// </summary>
        private void dgChosenDataSetSources_DataSourceChanged(object sender, EventArgs e)
        {
            ValidateAddRemoveButtons();
        }
        private void dgDataSetSourcesOnChosenServer_DataSourceChanged(object sender, EventArgs e)
        {
            ValidateAddRemoveButtons();
        }

        #endregion
    }
}
