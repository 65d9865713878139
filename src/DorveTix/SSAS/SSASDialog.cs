/*
 * Lets the user choose an analysis server and a cube database, and stores both in the plugin info.
 * BindData fills the server list from the state controller and selects the stored server, or else
 * the data warehouse server. Querying a server through SSASUtil lists its databases and enables
 * the database group. CubeServerState tracks that query: it becomes ServerUp or ServerDown after a
 * query, and Unknown after typing, a later change or Dispose. ValidateTermination reads that
 * state, the FrontEndPakke info value and the overwrite checkbox before it lets the wizard move
 * forward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Classes.SSAS;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using DallaVel;

namespace DorveTix.SSAS
{
    /// <summary>
    /// Wizard page where the user picks the analysis server and the cube database. ServerState
    /// tracks whether the chosen server has been queried since the last change.
    /// </summary>
    public class SSASDialog : UserDialog
    {
        #region Members
        /// <summary>
        /// NotChosen is the first member and so the default value, which makes it the starting
        /// state of CubeServerState.
        /// </summary>
        public enum ServerState { NotChosen, ServerUp, ServerDown, Unknown };

        #region private fields
        private System.Windows.Forms.GroupBox groupBox_SQLServer;
        private System.Windows.Forms.Button btnUseChosenServer;
        private System.Windows.Forms.ComboBox cbbSQLServer;
        protected System.Windows.Forms.Label label_Heading;
        protected System.Windows.Forms.Label label_Explanation;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cbxDSODatabases;
        private System.Windows.Forms.CheckBox cbxAccept;
        private System.Windows.Forms.GroupBox gbxCubeDBSetup;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label7;
        private System.ComponentModel.IContainer components;
        #endregion private fields

        #region Public properties
        #endregion Public properties
        /// <summary>
        /// Starts as NotChosen. DoUseChosenServer, the server box handlers and Dispose change it,
        /// and ValidateTermination reads it.
        /// </summary>
        public SSASDialog.ServerState CubeServerState { get; protected set; }
        #endregion Members

        #region Constructor
        /// <summary>
        /// Builds the controls only; _stateController is not assigned here, and BindData and
        /// BindServers read it.
        /// </summary>
        public SSASDialog()
        {
            InitializeComponent();
        }

        public SSASDialog(string PluginIdentityName, StateController stateController)
            : base(PluginIdentityName, stateController)
        {
            InitializeComponent();
            _dialogInfo = "Kube opsætning";
            _stateController = stateController;
            _PluginIdentityName = PluginIdentityName;
        }
        #endregion Constructor

        #region Overrides
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Set only while disposing; ValidateTermination treats Unknown as a server that
                // must be confirmed again.
                CubeServerState = ServerState.Unknown;
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion Overrides

        #region Constructed Code
        /// <summary>
        /// The database group starts disabled and the overwrite checkbox starts hidden and
        /// disabled. A successful server query enables the group, and the database box handlers
        /// show the checkbox.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBox_SQLServer = new System.Windows.Forms.GroupBox();
            this.btnUseChosenServer = new System.Windows.Forms.Button();
            this.cbbSQLServer = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label_Heading = new System.Windows.Forms.Label();
            this.label_Explanation = new System.Windows.Forms.Label();
            this.gbxCubeDBSetup = new System.Windows.Forms.GroupBox();
            this.label7 = new System.Windows.Forms.Label();
            this.cbxDSODatabases = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cbxAccept = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.errProvider)).BeginInit();
            this.groupBox_SQLServer.SuspendLayout();
            this.gbxCubeDBSetup.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_SQLServer
            // 
            this.groupBox_SQLServer.Controls.Add(this.btnUseChosenServer);
            this.groupBox_SQLServer.Controls.Add(this.cbbSQLServer);
            this.groupBox_SQLServer.Controls.Add(this.label2);
            this.groupBox_SQLServer.Controls.Add(this.label4);
            this.groupBox_SQLServer.Location = new System.Drawing.Point(16, 80);
            this.groupBox_SQLServer.Name = "groupBox_SQLServer";
            this.groupBox_SQLServer.Size = new System.Drawing.Size(760, 80);
            this.groupBox_SQLServer.TabIndex = 16;
            this.groupBox_SQLServer.TabStop = false;
            this.groupBox_SQLServer.Text = "Vælg analysis-server";
            // 
            // btnUseChosenServer
            // 
            this.btnUseChosenServer.Location = new System.Drawing.Point(592, 24);
            this.btnUseChosenServer.Name = "btnUseChosenServer";
            this.btnUseChosenServer.Size = new System.Drawing.Size(144, 23);
            this.btnUseChosenServer.TabIndex = 9;
            this.btnUseChosenServer.Text = "Brug valgte &server";
            this.btnUseChosenServer.Click += new System.EventHandler(this.btnUseChosenServer_Click);
            // 
            // cbbSQLServer
            // 
            this.cbbSQLServer.Location = new System.Drawing.Point(152, 24);
            this.cbbSQLServer.Name = "cbbSQLServer";
            this.cbbSQLServer.Size = new System.Drawing.Size(216, 21);
            this.cbbSQLServer.TabIndex = 0;
            this.cbbSQLServer.SelectedIndexChanged += new System.EventHandler(this.cbbSQLServer_SelectedIndexChanged);
            this.cbbSQLServer.TextUpdate += new System.EventHandler(this.cbbSQLServer_TextUpdate);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(16, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(568, 16);
            this.label2.TabIndex = 42;
            this.label2.Text = "Hvis analysis-serveren ikke findes i listen skrives  navnet og der klikkes på bru" +
                "g valgte server knappen";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(16, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(100, 24);
            this.label4.TabIndex = 33;
            this.label4.Text = "Analysis-server";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_Heading
            // 
            this.label_Heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Heading.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label_Heading.Location = new System.Drawing.Point(15, 16);
            this.label_Heading.Name = "label_Heading";
            this.label_Heading.Size = new System.Drawing.Size(344, 32);
            this.label_Heading.TabIndex = 14;
            this.label_Heading.Text = "Kube opsætning";
            // 
            // label_Explanation
            // 
            this.label_Explanation.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Explanation.Location = new System.Drawing.Point(15, 48);
            this.label_Explanation.Name = "label_Explanation";
            this.label_Explanation.Size = new System.Drawing.Size(545, 23);
            this.label_Explanation.TabIndex = 15;
            this.label_Explanation.Text = "Vælg kube database server (SSAS). ";
            this.label_Explanation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gbxCubeDBSetup
            // 
            this.gbxCubeDBSetup.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.gbxCubeDBSetup.Controls.Add(this.label7);
            this.gbxCubeDBSetup.Controls.Add(this.cbxDSODatabases);
            this.gbxCubeDBSetup.Controls.Add(this.label3);
            this.gbxCubeDBSetup.Controls.Add(this.cbxAccept);
            this.gbxCubeDBSetup.Enabled = false;
            this.gbxCubeDBSetup.Location = new System.Drawing.Point(17, 166);
            this.gbxCubeDBSetup.Name = "gbxCubeDBSetup";
            this.gbxCubeDBSetup.Size = new System.Drawing.Size(760, 80);
            this.gbxCubeDBSetup.TabIndex = 19;
            this.gbxCubeDBSetup.TabStop = false;
            this.gbxCubeDBSetup.Text = "Kubedatabase opsætning";
            // 
            // label7
            // 
            this.label7.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(16, 48);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(568, 23);
            this.label7.TabIndex = 33;
            this.label7.Text = "Det anbefales at benytte datamartnavnet eller omskrivning heraf";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbxDSODatabases
            // 
            this.cbxDSODatabases.Location = new System.Drawing.Point(152, 24);
            this.cbxDSODatabases.Name = "cbxDSODatabases";
            this.cbxDSODatabases.Size = new System.Drawing.Size(216, 21);
            this.cbxDSODatabases.TabIndex = 32;
            this.cbxDSODatabases.SelectedIndexChanged += new System.EventHandler(this.cbxDSODatabases_SelectedIndexChanged);
            this.cbxDSODatabases.TextChanged += new System.EventHandler(this.cbxDSODatabases_TextChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(16, 24);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 24);
            this.label3.TabIndex = 30;
            this.label3.Text = "Kubedatabase";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbxAccept
            // 
            this.cbxAccept.Enabled = false;
            this.cbxAccept.Location = new System.Drawing.Point(376, 24);
            this.cbxAccept.Name = "cbxAccept";
            this.cbxAccept.Size = new System.Drawing.Size(312, 24);
            this.cbxAccept.TabIndex = 29;
            this.cbxAccept.Text = "Jeg &accepterer at eksisterende kube bliver overskrevet.";
            this.cbxAccept.Visible = false;
            // 
            // SSASDialog
            // 
            this.Controls.Add(this.gbxCubeDBSetup);
            this.Controls.Add(this.groupBox_SQLServer);
            this.Controls.Add(this.label_Heading);
            this.Controls.Add(this.label_Explanation);
            this.Name = "SSASDialog";
            ((System.ComponentModel.ISupportInitialize)(this.errProvider)).EndInit();
            this.groupBox_SQLServer.ResumeLayout(false);
            this.gbxCubeDBSetup.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion Constructed Code;
       
        #region Methods

        #region Macro-level protected members
        /// <summary>
        /// Writes the chosen server and database back to the plugin info. "FrontEndPakke" and
        /// "cbxDSODatabases" both take the database box.
        /// </summary>
        protected override void GetBoundData()
        {
            // SetConnectionString stores cbbSQLServer.Text under FrontEndServer before the combo
            // box itself is written under the same key.
            SetConnectionString();
            SetInfoData("FrontEndServer", cbbSQLServer);
            SetInfoData("cbxDSODatabases", cbxDSODatabases);
            SetInfoData("FrontEndPakke", cbxDSODatabases);
        }   // GetBoundData

        public override void StartDisplay(GARRORIODialogDirection direction)
        {
            base.StartDisplay(direction);
            // When returning to a page with a server already chosen and not yet queried, its
            // databases are listed straight away.
            if (cbbSQLServer.SelectedIndex != -1 && CubeServerState == ServerState.NotChosen)
            {
                DoUseChosenServer();
            }
        }

        protected override void BindData()
        {
            // Clearing the items also clears the selection, so the check below finds no selected
            // server after every bind.
            BindServers(false);
            ISQLServerInfo sqlServerInfo = _stateController.SQLServerInfo;

            // Replaces the "[datamartname]" placeholder in the stored database name with the data
            // mart name.
            SetReplaceInfoData("cbxDSODatabases", "[datamartname]", _stateController.DataWarehouseInfo.DataWarehouseDMName);
            if (cbbSQLServer.SelectedIndex == -1)
            {
                // The stored server takes priority; otherwise the data warehouse SQL server is
                // used as the default.
                GetInfoData("FrontEndServer", cbbSQLServer);
                // For example, with no stored server and a data warehouse server named "dwsrv",
                // "DWSRV" is added and selected. Selecting it raises SelectedIndexChanged, which
                // may start the server query.
                if(cbbSQLServer.Text != "")
                    SetDropdownToSelectedServer(cbbSQLServer.Text);
                else
                    SetDropdownToSelectedServer(sqlServerInfo.ServerName);
            }
        }   // BindData

        public override bool ValidateTermination(GARRORIODialogDirection direction)
        {
            // All errors are cleared first, so messages from an earlier attempt do not linger.
            // Every check still runs, so each failing control gets its own message.
            bool ok = true;
            errProvider.SetError(cbxAccept, "");
            errProvider.SetError(btnUseChosenServer, "");
            errProvider.SetError(cbxDSODatabases, "");
            if (direction == GARRORIODialogDirection.MoveForward)
            {
                // The overwrite confirmation is needed only while the checkbox is enabled, which
                // happens when an existing database is chosen.
                if (cbxAccept.Enabled && cbxAccept.Checked == false)
                {
                    ok = false;
                    errProvider.SetError(cbxAccept, "Du skal angive, at du accepterer at den gamle kubedatabase bliver overskrevet");
                }
                // Only Unknown and ServerDown block the move; a state of NotChosen passes this
                // check.
                if (this.CubeServerState == ServerState.Unknown || this.CubeServerState == ServerState.ServerDown)
                {
                    ok = false;
                    errProvider.SetError(btnUseChosenServer, "Du skal trykke på brug valgte server.");
                }
                // FrontEndPakke is written by the database box handlers and by GetBoundData, so an
                // empty database box leaves it empty.
                if (!PluginInfo.ConstainsKey("FrontEndPakke") || string.IsNullOrEmpty(PluginInfo["FrontEndPakke"]))
                {
                    ok = false;
                    errProvider.SetError(cbxDSODatabases, "Du skal vælge/angive en Kubedatabase.");
                }
            }
            return ok;
        }

        public override void EndDisplay(GARRORIODialogDirection direction)
        {
            // Leaving backwards skips base.EndDisplay.
            if (direction == GARRORIODialogDirection.MoveForward)
            {
                base.EndDisplay(direction);
            }
        }

        #endregion Macro-level protected members

        #region Middle-level private/protected members

        /// <summary>
        /// forceRefresh does not change what this does: the list is always rebuilt from the state
        /// controller.
        /// </summary>
        private void BindServers(bool forceRefresh)
        {
            List<string> sl = _stateController.SQLServerList.Cast<string>().ToList();

            cbbSQLServer.Items.Clear();
            // With no servers, the placeholder goes in as text, not as an item, so nothing is
            // selected.
            if (sl.Count > 0)
                cbbSQLServer.Items.AddRange(sl.ToArray());
            else
                cbbSQLServer.Text = "<Ingen tilgængelige servere>";
        }


        /// <summary>
        /// For example, "dwsrv" is stored and selected as "DWSRV". Items.Contains compares strings
        /// exactly, so a lower-case entry already in the list still gets an upper-case twin.
        /// </summary>
        private void SetDropdownToSelectedServer(string serverName)
        {
            // Names are compared and stored in upper case, so case variants of the same server are
            // not added twice.
            if (! cbbSQLServer.Items.Contains(serverName.ToUpper()))
            {
                cbbSQLServer.Items.Add(serverName.ToUpper());
            }
            // Setting SelectedIndex raises SelectedIndexChanged when the index changes, and that
            // handler may run the query.
            cbbSQLServer.SelectedIndex = cbbSQLServer.Items.IndexOf(serverName.ToUpper()); 

        }

        private void DoUseChosenServer()
        {
            bool ok = true;
            // The group is disabled and the list cleared before the query. A failed query
            // therefore leaves no databases from a previous server.
            gbxCubeDBSetup.Enabled = false;
            cbxDSODatabases.Items.Clear();
            List<string> d = new List<string>();
            List<string> l = new List<string>();

            try
            {
                // ListDatabases fills two lists, but only l is put into the database box.
                new SSASUtil(cbbSQLServer.Text).ListDatabases(l, d);
            }
            catch (Exception ex)
            {
                // The exception message appears on the button, where ValidateTermination also puts
                // its server error.
                errProvider.SetError(btnUseChosenServer, ex.Message);
                ok = false;
                CubeServerState = ServerState.ServerDown;
            }
            // Only a successful query marks the server as up; after a failed query the state is
            // ServerDown and the ok flag keeps the group disabled.
            if (ok)
            {
                cbxDSODatabases.Items.AddRange(l.ToArray());
                CubeServerState = ServerState.ServerUp;

                // A stored database that exists on the server is preselected, and the overwrite
                // confirmation is shown.
                if (cbxDSODatabases.Items.Contains(GetInfoData("cbxDSODatabases")))
                {
                    cbxDSODatabases.Enabled = true;
                    cbxAccept.Visible = true;
                    cbxAccept.Enabled = true;
                    cbxDSODatabases.SelectedText = GetInfoData("cbxDSODatabases");
                    // Setting SelectedIndex raises SelectedIndexChanged, which shows and enables
                    // the checkbox and writes FrontEndPakke.
                    cbxDSODatabases.SelectedIndex = cbxDSODatabases.Items.IndexOf(GetInfoData("cbxDSODatabases"));
                }
                else
                {
                    // Otherwise the stored name is put into the box as new text.
                    GetInfoData("cbxDSODatabases", cbxDSODatabases);
                }
            }
            gbxCubeDBSetup.Enabled = ok;
        }

        /// <summary>
        /// Besides storing the server, this builds an OLE DB string for the data warehouse server
        /// and data mart, with integrated security and a 30-second timeout.
        /// </summary>
        private void SetConnectionString()
        {
            SetInfoData("FrontEndServer", cbbSQLServer.Text);
            string sqlserver = _stateController.DataWarehouseInfo.ServerInfo.ServerName;

            string sConnection = "";

                sConnection = "Provider=SQLOLEDB.1;"
                    + "Data Source=" + sqlserver + ";"
                    + "Integrated Security=SSPI;"
                    + "Initial Catalog=" + _stateController.DataWarehouseInfo.DataWarehouseDMName + ";"
                    + "Connect Timeout=30";
        }

        #endregion Middle-level private/protected members

        #region Control events
        private void btnUseChosenServer_Click(object sender, System.EventArgs e)
        {
            errProvider.SetError(btnUseChosenServer, "");
            // The server box stays disabled during the query, so its change events cannot start a
            // second query.
            cbbSQLServer.Enabled = false;
            // The wait cursor is set only when the page sits in a form; the query itself runs
            // either way.
            if (this.ParentForm != null) Functions.SetWaitCursor(this.ParentForm);
            this.DoUseChosenServer();
            if (this.ParentForm != null) Functions.SetNormalCursor(this.ParentForm);
            cbbSQLServer.Enabled = true;
        }   // btnUseChosenServer_Click

        private void cbbSQLServer_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Before the first query, picking a server runs the query at once. After that, any
            // change first marks the state Unknown and then queries again.
            if (cbbSQLServer.SelectedIndex != -1 && CubeServerState == ServerState.NotChosen && this.ParentForm != null)
            {
                btnUseChosenServer.PerformClick();
            }
            else
            {
                // Once a query has run, any later selection resets the state to Unknown before
                // querying again. A failed query then leaves it at ServerDown.
                if (CubeServerState != ServerState.NotChosen)
                {
                    CubeServerState = ServerState.Unknown;
                    btnUseChosenServer.PerformClick();
                }
            }
        }
        #endregion Control events

        private void cbxDSODatabases_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any existing database picked from the list needs the overwrite confirmation.
            cbxAccept.Visible = cbxDSODatabases.SelectedIndex > -1;
            cbxAccept.Enabled = cbxDSODatabases.SelectedIndex > -1;
            // Each database change also stores the current server text and writes the database
            // under FrontEndPakke, so ValidateTermination sees the latest choice.
            SetConnectionString();
            SetInfoData("FrontEndPakke", cbxDSODatabases);
        }

        private void cbxDSODatabases_TextChanged(object sender, EventArgs e)
        {
            // Typed text needs the confirmation only when it names an existing database; a new
            // name does not.
            cbxAccept.Visible = cbxDSODatabases.Items.Contains(cbxDSODatabases.Text);
            // For example, typing "Sales" shows the checkbox when the list contains "Sales".
            // Typing "Sales2" hides it, and the confirmation is then not needed.
            cbxAccept.Enabled = cbxDSODatabases.Items.Contains(cbxDSODatabases.Text);
            SetConnectionString();
            SetInfoData("FrontEndPakke", cbxDSODatabases);
        }

        private void cbbSQLServer_TextUpdate(object sender, EventArgs e)
        {
            // Typing a server name means it has to be confirmed again with the button before
            // moving forward.
            CubeServerState = ServerState.Unknown;
        }
        #endregion Methods
    }
}
