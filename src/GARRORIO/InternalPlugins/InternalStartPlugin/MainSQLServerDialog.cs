/*
 * Shows a dialog page where the user picks the data warehouse's SQL Server and a login method,
 * tests the connection, and checks that the server has the setup the program relies on.
 * StartDisplay fills the server combo from the list cached in the state controller, or from the
 * database server logic, and then restores any saved login data. EndDisplay writes the page's
 * values back through GetBoundData. Validation runs when the page is left with direction Initated,
 * or when the test button is clicked. ValidateConnection first checks the login and the sysadmin
 * role, then ValidateServer fills the info labels and stops at the first failed requirement. The
 * combo's change handlers keep _instanceName in step with the server text, and the SQL Agent
 * queries depend on that value.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GARRORIO.Framework;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;
using GARRORIO.Common;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using GARRORIO.Interfaces.BusinessLogic;
using System.Security;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Configuration;
using System.Text.RegularExpressions;


namespace GARRORIO.InternalPlugins.InternalStartPlugin
{
	/// <summary>
	/// The ILDVDialog members are the entry points the host calls. Server data passes between calls
	/// through _stateController, while the login choice and the instance name live in the controls
	/// and _instanceName.
	/// </summary>
	public class MainSQLServerDialog : GARRORIOBaseDialog, ILDVDialog
	{
		private System.Windows.Forms.GroupBox groupBox_Login;
		private System.Windows.Forms.GroupBox groupBox_SQLServer;
        private System.Windows.Forms.Label label_Explanation;
        private System.Windows.Forms.Label label_Heading;
        private System.Windows.Forms.RadioButton radioButton_WindowsLogin;
        private System.Windows.Forms.RadioButton radioButton_SQLServerLogin;
        private System.Windows.Forms.Label label_SQLServer;
        private System.Windows.Forms.TextBox textBox_UserName;
		private System.Windows.Forms.TextBox textBox_PassWord;
		private GARRORIODialogInfo _GARRORIODialogInfo;
		private System.Windows.Forms.Label label_SQLUserName;
		private System.Windows.Forms.Label label_PassWord;
		/// <summary>
		/// Holds the cached server list and the ISQLServerInfo that StartDisplay reads and
		/// EndDisplay writes.
		/// </summary>
		private IStateController _stateController;
		private System.Windows.Forms.Button btnTestConnection;
		private System.Windows.Forms.ComboBox cbbSQLServer;
		private System.Windows.Forms.Button btnRefreshServerList;
		private System.Windows.Forms.Label lvlServerVersion;
		private System.Windows.Forms.Label lblServerVersionInfo;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label lblProductInfo;
		/// <summary>
		/// Caption label for lblOnlyWindowsUserInfo, which holds the value.
		/// </summary>
		private System.Windows.Forms.Label lblOSdfdfd;
		private System.Windows.Forms.Label lblMemoryInfo;
		private System.Windows.Forms.Label lblLanguage;
		private System.Windows.Forms.Label lblMemory;
		private System.Windows.Forms.Label lblCPU;
		private System.Windows.Forms.Label lblCPUInfo;
		private System.Windows.Forms.Label lblCollation;
		private System.Windows.Forms.Label lblCollationInfo;
		private System.Windows.Forms.Label lblOnlyWindowsUserInfo;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label lblOnlyOneUserInfo;
		private System.Windows.Forms.Label lblLicence;
		private System.Windows.Forms.Label lblLicenceInfo;
		private System.Windows.Forms.Label lblLanguageInfo;
		private System.Windows.Forms.Label lblOSInfo;
		private System.Windows.Forms.Label lblOS;
		private System.Windows.Forms.Label lblTestMessage;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label lblOleAutomationProcedures;
		private System.Windows.Forms.Label lblCommandShell;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label lblSQLAgent;
        private System.Windows.Forms.Button btnStartSQLAgent;
        private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label lblCLRenabled;
		private System.Windows.Forms.Label lblSAuserValue;
		private System.Windows.Forms.Label lblSAuserText;

		private System.ComponentModel.Container components = null;

        public MainSQLServerDialog(GARRORIO.Interface.Common.IStateController stateController)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            // BindServers and every ILDVDialog method dereference this controller, so it must not
            // be null.
            _stateController = stateController;
            _GARRORIODialogInfo = new GARRORIODialogInfo();
            // The dialog info built here is not the one the GARRORIODialogInfo property returns;
            // that property creates a new object with a fixed title on every access.
            _GARRORIODialogInfo.Title = Name;
		}

		/// <summary>
		/// Instance suffix built by the combo handlers from the text after '/', for example
		/// "$SQL2019", or empty when there is none. It fills the #instanceName# placeholder of the
		/// SQL Agent queries.
		/// </summary>
		private string _instanceName = "";

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose, not from a
            // finalizer. The base call then disposes the child controls.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Fills the server combo. The list in _stateController is reused unless it is null or
        /// empty, or forceRefresh is true. Only in those cases is the database server logic asked
        /// for the available names, and the result is stored back so later calls reuse it.
        /// </summary>
        private void BindServers(bool forceRefresh)
        {
            IList servers = _stateController.SQLServerList;

            if (servers == null || servers.Count == 0 || forceRefresh)
            {
                servers = ServiceFacade.ServiceLocator.DatabaseServerLogicInternal().GetAvailableDBServerNames();
                _stateController.SQLServerList = servers;
            }
            cbbSQLServer.Items.Clear();

            // When there are names, the local machine is preselected. If no item equals
            // System.Environment.MachineName, IndexOf gives -1 and nothing is selected. Selecting
            // an item fires cbbSQLServer_SelectedIndexChanged, which recomputes _instanceName.
            if (servers.Count > 0)
            {
                foreach (string s in servers)
                {
                    cbbSQLServer.Items.Add(s);
                }
                cbbSQLServer.SelectedIndex = cbbSQLServer.Items.IndexOf(System.Environment.MachineName);
            }
            else
            {
                // The placeholder becomes the combo's Text, so GetBoundData and ValidateConnection
                // read it unless the user types a server name.
                cbbSQLServer.Text = "<Ingen tilgængelige SQL-servere>";
            }
        }


		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox_Login = new System.Windows.Forms.GroupBox();
			this.btnStartSQLAgent = new System.Windows.Forms.Button();
			this.lblTestMessage = new System.Windows.Forms.Label();
			this.label_PassWord = new System.Windows.Forms.Label();
			this.label_SQLUserName = new System.Windows.Forms.Label();
			this.btnTestConnection = new System.Windows.Forms.Button();
			this.textBox_PassWord = new System.Windows.Forms.TextBox();
			this.radioButton_SQLServerLogin = new System.Windows.Forms.RadioButton();
			this.radioButton_WindowsLogin = new System.Windows.Forms.RadioButton();
			this.textBox_UserName = new System.Windows.Forms.TextBox();
			this.groupBox_SQLServer = new System.Windows.Forms.GroupBox();
			this.label_SQLServer = new System.Windows.Forms.Label();
			this.cbbSQLServer = new System.Windows.Forms.ComboBox();
			this.btnRefreshServerList = new System.Windows.Forms.Button();
			this.label_Explanation = new System.Windows.Forms.Label();
			this.label_Heading = new System.Windows.Forms.Label();
			this.lvlServerVersion = new System.Windows.Forms.Label();
			this.lblServerVersionInfo = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lblSAuserValue = new System.Windows.Forms.Label();
			this.lblSAuserText = new System.Windows.Forms.Label();
			this.lblCLRenabled = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.lblSQLAgent = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.lblOleAutomationProcedures = new System.Windows.Forms.Label();
			this.lblCommandShell = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.lblLicence = new System.Windows.Forms.Label();
			this.lblLicenceInfo = new System.Windows.Forms.Label();
			this.lblOnlyOneUserInfo = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.lblOSdfdfd = new System.Windows.Forms.Label();
			this.lblOnlyWindowsUserInfo = new System.Windows.Forms.Label();
			this.lblMemoryInfo = new System.Windows.Forms.Label();
			this.lblLanguageInfo = new System.Windows.Forms.Label();
			this.lblLanguage = new System.Windows.Forms.Label();
			this.lblMemory = new System.Windows.Forms.Label();
			this.lblCPU = new System.Windows.Forms.Label();
			this.lblCPUInfo = new System.Windows.Forms.Label();
			this.lblOS = new System.Windows.Forms.Label();
			this.lblOSInfo = new System.Windows.Forms.Label();
			this.lblCollationInfo = new System.Windows.Forms.Label();
			this.lblProductInfo = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.lblCollation = new System.Windows.Forms.Label();
			this.groupBox_Login.SuspendLayout();
			this.groupBox_SQLServer.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox_Login
			// 
			this.groupBox_Login.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right))));
			this.groupBox_Login.Controls.Add(this.btnStartSQLAgent);
			this.groupBox_Login.Controls.Add(this.lblTestMessage);
			this.groupBox_Login.Controls.Add(this.label_PassWord);
			this.groupBox_Login.Controls.Add(this.label_SQLUserName);
			this.groupBox_Login.Controls.Add(this.btnTestConnection);
			this.groupBox_Login.Controls.Add(this.textBox_PassWord);
			this.groupBox_Login.Controls.Add(this.radioButton_SQLServerLogin);
			this.groupBox_Login.Controls.Add(this.radioButton_WindowsLogin);
			this.groupBox_Login.Controls.Add(this.textBox_UserName);
			this.groupBox_Login.Location = new System.Drawing.Point(16, 128);
			this.groupBox_Login.Name = "groupBox_Login";
			this.groupBox_Login.Size = new System.Drawing.Size(762, 144);
			this.groupBox_Login.TabIndex = 10;
			this.groupBox_Login.TabStop = false;
			this.groupBox_Login.Text = "Vælg login-metode";
			// 
			// btnStartSQLAgent
			// 
			this.btnStartSQLAgent.Enabled = false;
			this.btnStartSQLAgent.Location = new System.Drawing.Point(640, 80);
			this.btnStartSQLAgent.Name = "btnStartSQLAgent";
			this.btnStartSQLAgent.Size = new System.Drawing.Size(112, 23);
			this.btnStartSQLAgent.TabIndex = 10;
			this.btnStartSQLAgent.Text = "Start SQLAgent";
			this.btnStartSQLAgent.Visible = false;
			this.btnStartSQLAgent.Click += new System.EventHandler(this.btnStartSQLAgent_Click);
			// 
			// lblTestMessage
			// 
			this.lblTestMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblTestMessage.Location = new System.Drawing.Point(16, 112);
			this.lblTestMessage.Name = "lblTestMessage";
			this.lblTestMessage.Size = new System.Drawing.Size(624, 23);
			this.lblTestMessage.TabIndex = 9;
			this.lblTestMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label_PassWord
			// 
			this.label_PassWord.Enabled = false;
			this.label_PassWord.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label_PassWord.Location = new System.Drawing.Point(16, 88);
			this.label_PassWord.Name = "label_PassWord";
			this.label_PassWord.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.label_PassWord.Size = new System.Drawing.Size(160, 24);
			this.label_PassWord.TabIndex = 4;
			this.label_PassWord.Text = ":Adgangs&kode";
			this.label_PassWord.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label_SQLUserName
			// 
			this.label_SQLUserName.Enabled = false;
			this.label_SQLUserName.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label_SQLUserName.Location = new System.Drawing.Point(16, 64);
			this.label_SQLUserName.Name = "label_SQLUserName";
			this.label_SQLUserName.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.label_SQLUserName.Size = new System.Drawing.Size(160, 24);
			this.label_SQLUserName.TabIndex = 2;
			this.label_SQLUserName.Text = ":SQL Brugernavn";
			this.label_SQLUserName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// btnTestConnection
			// 
			this.btnTestConnection.Location = new System.Drawing.Point(640, 112);
			this.btnTestConnection.Name = "btnTestConnection";
			this.btnTestConnection.Size = new System.Drawing.Size(112, 23);
			this.btnTestConnection.TabIndex = 6;
			this.btnTestConnection.Text = "&Test forbindelse";
			this.btnTestConnection.Click += new System.EventHandler(this.btnTestConnection_Click);
			// 
			// textBox_PassWord
			// 
			this.textBox_PassWord.Enabled = false;
			this.textBox_PassWord.Location = new System.Drawing.Point(176, 88);
			this.textBox_PassWord.Name = "textBox_PassWord";
			this.textBox_PassWord.PasswordChar = '*';
			this.textBox_PassWord.Size = new System.Drawing.Size(416, 20);
			this.textBox_PassWord.TabIndex = 5;
			// 
			// radioButton_SQLServerLogin
			// 
			this.radioButton_SQLServerLogin.Location = new System.Drawing.Point(16, 40);
			this.radioButton_SQLServerLogin.Name = "radioButton_SQLServerLogin";
			this.radioButton_SQLServerLogin.Size = new System.Drawing.Size(160, 24);
			this.radioButton_SQLServerLogin.TabIndex = 1;
			this.radioButton_SQLServerLogin.Text = "Brug SQL-server Login";
			this.radioButton_SQLServerLogin.CheckedChanged += new System.EventHandler(this.radioButton_SQLServerLogin_CheckedChanged);
			// 
			// radioButton_WindowsLogin
			// 
			this.radioButton_WindowsLogin.Checked = true;
			this.radioButton_WindowsLogin.Location = new System.Drawing.Point(16, 16);
			this.radioButton_WindowsLogin.Name = "radioButton_WindowsLogin";
			this.radioButton_WindowsLogin.Size = new System.Drawing.Size(160, 24);
			this.radioButton_WindowsLogin.TabIndex = 0;
			this.radioButton_WindowsLogin.TabStop = true;
			this.radioButton_WindowsLogin.Text = "Brug Windows Login";
			this.radioButton_WindowsLogin.CheckedChanged += new System.EventHandler(this.radioButton_WindowsLogin_CheckedChanged);
			// 
			// textBox_UserName
			// 
			this.textBox_UserName.Enabled = false;
			this.textBox_UserName.Location = new System.Drawing.Point(176, 64);
			this.textBox_UserName.Name = "textBox_UserName";
			this.textBox_UserName.Size = new System.Drawing.Size(416, 20);
			this.textBox_UserName.TabIndex = 3;
			// 
			// groupBox_SQLServer
			// 
			this.groupBox_SQLServer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox_SQLServer.Controls.Add(this.label_SQLServer);
			this.groupBox_SQLServer.Controls.Add(this.cbbSQLServer);
			this.groupBox_SQLServer.Controls.Add(this.btnRefreshServerList);
			this.groupBox_SQLServer.Location = new System.Drawing.Point(16, 72);
			this.groupBox_SQLServer.Name = "groupBox_SQLServer";
			this.groupBox_SQLServer.Size = new System.Drawing.Size(762, 48);
			this.groupBox_SQLServer.TabIndex = 9;
			this.groupBox_SQLServer.TabStop = false;
			this.groupBox_SQLServer.Text = "Vælg SQL-server";
			// 
			// label_SQLServer
			// 
			this.label_SQLServer.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label_SQLServer.Location = new System.Drawing.Point(16, 16);
			this.label_SQLServer.Name = "label_SQLServer";
			this.label_SQLServer.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.label_SQLServer.Size = new System.Drawing.Size(104, 24);
			this.label_SQLServer.TabIndex = 0;
			this.label_SQLServer.Text = ":&SQL-server";
			this.label_SQLServer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cbbSQLServer
			// 
			this.cbbSQLServer.Location = new System.Drawing.Point(176, 16);
			this.cbbSQLServer.MaxDropDownItems = 10;
			this.cbbSQLServer.Name = "cbbSQLServer";
			this.cbbSQLServer.Size = new System.Drawing.Size(416, 21);
			this.cbbSQLServer.TabIndex = 1;
			this.cbbSQLServer.SelectedIndexChanged += new System.EventHandler(this.cbbSQLServer_SelectedIndexChanged);
			this.cbbSQLServer.TextChanged += new System.EventHandler(this.cbbSQLServer_TextChanged);
			// 
			// btnRefreshServerList
			// 
			this.btnRefreshServerList.Location = new System.Drawing.Point(640, 16);
			this.btnRefreshServerList.Name = "btnRefreshServerList";
			this.btnRefreshServerList.Size = new System.Drawing.Size(112, 23);
			this.btnRefreshServerList.TabIndex = 2;
			this.btnRefreshServerList.Text = "&Opdater serverliste";
			this.btnRefreshServerList.Click += new System.EventHandler(this.btnRefreshServerList_Click);
			// 
			// label_Explanation
			// 
			this.label_Explanation.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label_Explanation.Location = new System.Drawing.Point(16, 48);
			this.label_Explanation.Name = "label_Explanation";
			this.label_Explanation.Size = new System.Drawing.Size(440, 23);
			this.label_Explanation.TabIndex = 8;
			this.label_Explanation.Text = "Angiv login-information til datavarehusets SQL-server";
			this.label_Explanation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label_Heading
			// 
			this.label_Heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label_Heading.Location = new System.Drawing.Point(16, 16);
			this.label_Heading.Name = "label_Heading";
			this.label_Heading.Size = new System.Drawing.Size(368, 32);
			this.label_Heading.TabIndex = 7;
			this.label_Heading.Text = "Datavarehusets SQL-server";
			// 
			// lvlServerVersion
			// 
			this.lvlServerVersion.Location = new System.Drawing.Point(8, 32);
			this.lvlServerVersion.Name = "lvlServerVersion";
			this.lvlServerVersion.Size = new System.Drawing.Size(120, 16);
			this.lvlServerVersion.TabIndex = 7;
			this.lvlServerVersion.Text = "Produkt version:";
			// 
			// lblServerVersionInfo
			// 
			this.lblServerVersionInfo.Location = new System.Drawing.Point(128, 32);
			this.lblServerVersionInfo.Name = "lblServerVersionInfo";
			this.lblServerVersionInfo.Size = new System.Drawing.Size(256, 16);
			this.lblServerVersionInfo.TabIndex = 8;
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.lblSAuserValue);
			this.groupBox1.Controls.Add(this.lblSAuserText);
			this.groupBox1.Controls.Add(this.lblCLRenabled);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.lblSQLAgent);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.lblOleAutomationProcedures);
			this.groupBox1.Controls.Add(this.lblCommandShell);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.lblLicence);
			this.groupBox1.Controls.Add(this.lblLicenceInfo);
			this.groupBox1.Controls.Add(this.lblOnlyOneUserInfo);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.lblOSdfdfd);
			this.groupBox1.Controls.Add(this.lblOnlyWindowsUserInfo);
			this.groupBox1.Controls.Add(this.lblMemoryInfo);
			this.groupBox1.Controls.Add(this.lblLanguageInfo);
			this.groupBox1.Controls.Add(this.lblLanguage);
			this.groupBox1.Controls.Add(this.lblMemory);
			this.groupBox1.Controls.Add(this.lblCPU);
			this.groupBox1.Controls.Add(this.lblCPUInfo);
			this.groupBox1.Controls.Add(this.lblOS);
			this.groupBox1.Controls.Add(this.lblOSInfo);
			this.groupBox1.Controls.Add(this.lblCollationInfo);
			this.groupBox1.Controls.Add(this.lblProductInfo);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.lblCollation);
			this.groupBox1.Controls.Add(this.lvlServerVersion);
			this.groupBox1.Controls.Add(this.lblServerVersionInfo);
			this.groupBox1.Location = new System.Drawing.Point(16, 280);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(762, 160);
			this.groupBox1.TabIndex = 11;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Server info";
			// 
			// lblSAuserValue
			// 
			this.lblSAuserValue.Location = new System.Drawing.Point(708, 80);
			this.lblSAuserValue.Name = "lblSAuserValue";
			this.lblSAuserValue.Size = new System.Drawing.Size(32, 16);
			this.lblSAuserValue.TabIndex = 39;
			// 
			// lblSAuserText
			// 
			this.lblSAuserText.AutoSize = true;
			this.lblSAuserText.Location = new System.Drawing.Point(623, 80);
			this.lblSAuserText.Name = "lblSAuserText";
			this.lblSAuserText.Size = new System.Drawing.Size(57, 13);
			this.lblSAuserText.TabIndex = 38;
			this.lblSAuserText.Text = "SA bruger:";
			// 
			// lblCLRenabled
			// 
			this.lblCLRenabled.Location = new System.Drawing.Point(504, 136);
			this.lblCLRenabled.Name = "lblCLRenabled";
			this.lblCLRenabled.Size = new System.Drawing.Size(60, 16);
			this.lblCLRenabled.TabIndex = 35;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(384, 136);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(103, 13);
			this.label5.TabIndex = 34;
			this.label5.Text = "CLR tilgængelighed:";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 136);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(120, 16);
			this.label4.TabIndex = 33;
			this.label4.Text = "SQL Agent:";
			// 
			// lblSQLAgent
			// 
			this.lblSQLAgent.Location = new System.Drawing.Point(128, 136);
			this.lblSQLAgent.Name = "lblSQLAgent";
			this.lblSQLAgent.Size = new System.Drawing.Size(100, 16);
			this.lblSQLAgent.TabIndex = 32;
			// 
			// label7
			// 
			this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label7.Location = new System.Drawing.Point(8, 104);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(744, 16);
			this.label7.TabIndex = 31;
			this.label7.Text = "Indstillinger og services på serveren (som GARRORIO er afhængige af)";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 120);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(120, 16);
			this.label3.TabIndex = 30;
			this.label3.Text = "Ole Automation:";
			// 
			// lblOleAutomationProcedures
			// 
			this.lblOleAutomationProcedures.Location = new System.Drawing.Point(128, 120);
			this.lblOleAutomationProcedures.Name = "lblOleAutomationProcedures";
			this.lblOleAutomationProcedures.Size = new System.Drawing.Size(100, 16);
			this.lblOleAutomationProcedures.TabIndex = 29;
			// 
			// lblCommandShell
			// 
			this.lblCommandShell.Location = new System.Drawing.Point(504, 120);
			this.lblCommandShell.Name = "lblCommandShell";
			this.lblCommandShell.Size = new System.Drawing.Size(60, 16);
			this.lblCommandShell.TabIndex = 28;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(384, 120);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(120, 16);
			this.label6.TabIndex = 27;
			this.label6.Text = "Command shell:";
			// 
			// lblLicence
			// 
			this.lblLicence.Location = new System.Drawing.Point(8, 80);
			this.lblLicence.Name = "lblLicence";
			this.lblLicence.Size = new System.Drawing.Size(120, 16);
			this.lblLicence.TabIndex = 26;
			this.lblLicence.Text = "Licenstype:";
			// 
			// lblLicenceInfo
			// 
			this.lblLicenceInfo.Location = new System.Drawing.Point(128, 80);
			this.lblLicenceInfo.Name = "lblLicenceInfo";
			this.lblLicenceInfo.Size = new System.Drawing.Size(256, 16);
			this.lblLicenceInfo.TabIndex = 25;
			// 
			// lblOnlyOneUserInfo
			// 
			this.lblOnlyOneUserInfo.Location = new System.Drawing.Point(504, 82);
			this.lblOnlyOneUserInfo.Name = "lblOnlyOneUserInfo";
			this.lblOnlyOneUserInfo.Size = new System.Drawing.Size(32, 16);
			this.lblOnlyOneUserInfo.TabIndex = 24;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(384, 80);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(120, 16);
			this.label1.TabIndex = 23;
			this.label1.Text = "Kun en bruger:";
			// 
			// lblOSdfdfd
			// 
			this.lblOSdfdfd.Location = new System.Drawing.Point(384, 64);
			this.lblOSdfdfd.Name = "lblOSdfdfd";
			this.lblOSdfdfd.Size = new System.Drawing.Size(120, 16);
			this.lblOSdfdfd.TabIndex = 22;
			this.lblOSdfdfd.Text = "Kun Windows brugere:";
			// 
			// lblOnlyWindowsUserInfo
			// 
			this.lblOnlyWindowsUserInfo.Location = new System.Drawing.Point(504, 64);
			this.lblOnlyWindowsUserInfo.Name = "lblOnlyWindowsUserInfo";
			this.lblOnlyWindowsUserInfo.Size = new System.Drawing.Size(248, 16);
			this.lblOnlyWindowsUserInfo.TabIndex = 21;
			// 
			// lblMemoryInfo
			// 
			this.lblMemoryInfo.Location = new System.Drawing.Point(504, 48);
			this.lblMemoryInfo.Name = "lblMemoryInfo";
			this.lblMemoryInfo.Size = new System.Drawing.Size(248, 16);
			this.lblMemoryInfo.TabIndex = 20;
			// 
			// lblLanguageInfo
			// 
			this.lblLanguageInfo.Location = new System.Drawing.Point(504, 16);
			this.lblLanguageInfo.Name = "lblLanguageInfo";
			this.lblLanguageInfo.Size = new System.Drawing.Size(248, 16);
			this.lblLanguageInfo.TabIndex = 19;
			// 
			// lblLanguage
			// 
			this.lblLanguage.Location = new System.Drawing.Point(384, 16);
			this.lblLanguage.Name = "lblLanguage";
			this.lblLanguage.Size = new System.Drawing.Size(120, 16);
			this.lblLanguage.TabIndex = 18;
			this.lblLanguage.Text = "Sprog:";
			// 
			// lblMemory
			// 
			this.lblMemory.Location = new System.Drawing.Point(384, 48);
			this.lblMemory.Name = "lblMemory";
			this.lblMemory.Size = new System.Drawing.Size(120, 16);
			this.lblMemory.TabIndex = 17;
			this.lblMemory.Text = "Hukommelse:";
			// 
			// lblCPU
			// 
			this.lblCPU.Location = new System.Drawing.Point(384, 32);
			this.lblCPU.Name = "lblCPU";
			this.lblCPU.Size = new System.Drawing.Size(120, 16);
			this.lblCPU.TabIndex = 15;
			this.lblCPU.Text = "CPU (Type - Antal):";
			// 
			// lblCPUInfo
			// 
			this.lblCPUInfo.Location = new System.Drawing.Point(504, 32);
			this.lblCPUInfo.Name = "lblCPUInfo";
			this.lblCPUInfo.Size = new System.Drawing.Size(248, 16);
			this.lblCPUInfo.TabIndex = 16;
			// 
			// lblOS
			// 
			this.lblOS.Location = new System.Drawing.Point(8, 64);
			this.lblOS.Name = "lblOS";
			this.lblOS.Size = new System.Drawing.Size(120, 16);
			this.lblOS.TabIndex = 14;
			this.lblOS.Text = "Operativ system:";
			// 
			// lblOSInfo
			// 
			this.lblOSInfo.Location = new System.Drawing.Point(128, 64);
			this.lblOSInfo.Name = "lblOSInfo";
			this.lblOSInfo.Size = new System.Drawing.Size(256, 16);
			this.lblOSInfo.TabIndex = 13;
			// 
			// lblCollationInfo
			// 
			this.lblCollationInfo.Location = new System.Drawing.Point(128, 48);
			this.lblCollationInfo.Name = "lblCollationInfo";
			this.lblCollationInfo.Size = new System.Drawing.Size(256, 16);
			this.lblCollationInfo.TabIndex = 12;
			// 
			// lblProductInfo
			// 
			this.lblProductInfo.Location = new System.Drawing.Point(128, 16);
			this.lblProductInfo.Name = "lblProductInfo";
			this.lblProductInfo.Size = new System.Drawing.Size(256, 16);
			this.lblProductInfo.TabIndex = 11;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(120, 16);
			this.label2.TabIndex = 10;
			this.label2.Text = "Produkt:";
			// 
			// lblCollation
			// 
			this.lblCollation.Location = new System.Drawing.Point(8, 48);
			this.lblCollation.Name = "lblCollation";
			this.lblCollation.Size = new System.Drawing.Size(120, 16);
			this.lblCollation.TabIndex = 9;
			this.lblCollation.Text = "Collation:";
			// 
			// MainSQLServerDialog
			// 
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox_Login);
			this.Controls.Add(this.groupBox_SQLServer);
			this.Controls.Add(this.label_Heading);
			this.Controls.Add(this.label_Explanation);
			this.Name = "MainSQLServerDialog";
			this.Load += new System.EventHandler(this.MainSQLServer_Load);
			this.groupBox_Login.ResumeLayout(false);
			this.groupBox_Login.PerformLayout();
			this.groupBox_SQLServer.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}

		private void MainSQLServer_Load(object sender, System.EventArgs e)
		{
		}

        /// <summary>
        /// Both radio buttons sit in groupBox_Login, so checking either one changes
        /// radioButton_WindowsLogin and fires this handler. This handler alone toggles the user
        /// name and password fields; the SQL login handler is empty.
        /// </summary>
        private void radioButton_WindowsLogin_CheckedChanged(object sender, System.EventArgs e)
        {
            if (radioButton_WindowsLogin.Checked)
            {
                textBox_PassWord.Enabled = false;
                textBox_UserName.Enabled = false;
                label_SQLUserName.Enabled = false;
                label_PassWord.Enabled = false;
            }
            else
            {
                textBox_PassWord.Enabled = true;
                textBox_UserName.Enabled = true;
                label_SQLUserName.Enabled = true;
                label_PassWord.Enabled = true;
            }
        }


		#region ILDVDialog Members

        public GARRORIODialogInfo GARRORIODialogInfo
		{
			get
			{
				return new GARRORIO.Framework.Classes.GARRORIODialogInfo("Vælg SQL-server");
			}
		}

        public void PreEndDisplay(GARRORIO.Framework.Common.GARRORIODialogDirection direction)
        {
        }

        public void EndDisplay(GARRORIO.Framework.Common.GARRORIODialogDirection direction)
        {
            // Stores the page's values in shared state every time the page ends, whatever the
            // direction. GetBoundData also rewrites local server aliases to the machine name.
            _stateController.SQLServerInfo = GetBoundData();
        }
        /// <summary>
        /// Saml informationer fra brugersiden og returner et objekt til SQLServer.
        /// </summary>
        /// <returns>Et ISQLServer objekt.</returns>
        private ISQLServerInfo GetBoundData()
        {
            // Reuses the ISQLServerInfo already held in shared state when there is one, so
            // properties not set here keep their values; otherwise a new SQLServerInfo is created.
            ISQLServerInfo serverInfo = _stateController.SQLServerInfo;
            if (serverInfo == null)
            {
                serverInfo = new SQLServerInfo();
            }
            serverInfo.ServerName = cbbSQLServer.Text;
            // User name and password are stored even under Windows login, so StartDisplay can put
            // back what was typed.
            serverInfo.LoginName = textBox_UserName.Text;
            serverInfo.LoginPassword = textBox_PassWord.Text;

            if (radioButton_WindowsLogin.Checked)
            {
                serverInfo.IntegratedSecurity = true;
            }
            else
            {
                serverInfo.IntegratedSecurity = false;
            }

            // A local alias is replaced by the machine name, and only the first kind found is
            // handled. For example, "localhost\SQL2019" becomes "MACHINE\SQL2019", "(local)"
            // becomes "MACHINE", and ".\SQLEXPRESS" becomes "MACHINE\SQLEXPRESS". The upper-cased
            // copy only picks the branch; each Regex.Replace ignores case on its own.
            string CBB_ServerNameToUpper = serverInfo.ServerName.ToUpper();
            if (CBB_ServerNameToUpper.Contains("LOCALHOST"))
            {
                serverInfo.ServerName = Regex.Replace(serverInfo.ServerName, "localhost", System.Environment.MachineName,
                    RegexOptions.IgnoreCase);
            }
            else if (CBB_ServerNameToUpper.Contains("(LOCAL)"))
            {
                serverInfo.ServerName = Regex.Replace(serverInfo.ServerName, @"[(]local[)]", System.Environment.MachineName,
                    RegexOptions.IgnoreCase);
            }
            else if (CBB_ServerNameToUpper.Contains("."))
            {
                // The pattern matches a dot only at the start, followed by '\', '/' or the end of
                // the text. A name like "server.domain" enters this branch but is left unchanged.
                serverInfo.ServerName = Regex.Replace(serverInfo.ServerName, @"^\.(?=[\\/]|$)", System.Environment.MachineName,
                    RegexOptions.IgnoreCase);
            }


            return serverInfo;
        }

        public void StartDisplay(GARRORIO.Framework.Common.GARRORIODialogDirection direction)
        {
            // BindServers(false) runs first so the cached list shows and the machine name is
            // preselected. A saved ISQLServerInfo then overrides the selection and the login
            // fields. When shared state holds no server info, nothing else is set.
            BindServers(false);
            ISQLServerInfo serverInfo = _stateController.SQLServerInfo;
            if (serverInfo != null)
            {
				// The saved name is added only when no item matches it ignoring case.
				object matchingItem = null;
				foreach (object item in cbbSQLServer.Items)
				{
					if (String.Equals(item.ToString(), serverInfo.ServerName, StringComparison.OrdinalIgnoreCase))
					{
						matchingItem = item;
						break;
					}
				}
				if (matchingItem == null)
                {
					cbbSQLServer.Items.Add(serverInfo.ServerName);
					matchingItem = serverInfo.ServerName;
				}
				// SelectedItem is set to the matching item, and this fires the handlers that set
				// _instanceName.
				cbbSQLServer.SelectedItem = matchingItem;
                textBox_UserName.Text = serverInfo.LoginName;
                textBox_PassWord.Text = serverInfo.LoginPassword;
                // Setting radioButton_WindowsLogin.Checked to false does not check
                // radioButton_SQLServerLogin, but the toggle handler still enables the fields.
                // Every login branch in this class reads only radioButton_WindowsLogin.Checked, so
                // the SQL Server login path is taken.
                if (serverInfo.IntegratedSecurity)
                {
                    radioButton_WindowsLogin.Checked = true;
                }
                else
                {
                    radioButton_WindowsLogin.Checked = false;
                }
            }
		}

        public bool ValidateTermination(GARRORIO.Framework.Common.GARRORIODialogDirection direction)
        {
			bool valid = true;
            string errmesg = string.Empty;

            // Validation runs only for direction Initated; any other direction returns true
            // without checks. Labels are cleared first so a failed run shows no values from an
            // earlier server.
            if (direction == GARRORIODialogDirection.Initated)
            {
                BlankStateFieldsForValidateServer();
                lblTestMessage.Text = "";
                if (!ValidateConnection(out errmesg))
                {
                    // The connection error goes to lblTestMessage and to a message box, and
                    // ValidateServer is not reached.
                    lblTestMessage.Text = errmesg;
                    Functions.ShowMessageBox(this, errmesg, "Fejl ved login", System.Windows.Forms.MessageBoxIcon.Exclamation);
                    valid = false;
                }
                else
                {
                    // A fresh ISQLServer is built from GetBoundData's values. ValidateServer
                    // reports its own failures, so only success writes a message here. Exceptions
                    // from these calls are not caught in this method.
                    valid = ValidateServer(ServiceFacade.ServiceLocator.DatabaseServerLogicInternal().GetSQLServer(GetBoundData(), true));
                    if (valid)
                    {
                        lblTestMessage.Text = "Serverforbindelse ok!";
                    }
                }
            }
			return valid;
		}

        /// <summary>
        /// Reads server facts from master into the Server info labels and checks requirements in a
        /// fixed order: version, collation, not Windows-only logins, sa present, OLE Automation,
        /// command shell, CLR and then the SQL Agent state. The first failed requirement shows a
        /// message and returns false, and later labels are not updated. Information-only queries
        /// (edition, licence, OS, language, CPU, memory, single-user) clear their label on any
        /// exception and carry on. Every query reads only the first row, rs[0].
        /// </summary>
        private bool ValidateServer(ISQLServer server)
        {
            bool returnValue = true;
            Hashtable rs;
            string[] VersionNumberArray;
            int VersionNumberMajor;
            int VersionNumberMiddle;
            int VersionNumberPart;
            int AppSettingV2000MinMajorVerNum;
            int AppSettingV2000MinMiddleVerNum;
            int AppSettingV2000MinPartVerNum;
  
            //--------------
            //   V E R S I O N
            rs = server.DatabaseMaster.ExecuteWithResults(Const.SQL_MASTER_XP_MSVER.Replace("#OptionName#", "ProductVersion"));
            // This first query is outside any try, so an error here propagates to the caller. The
            // text is split on '.' and needs at least three numeric parts for the parses below.
            lblServerVersionInfo.Text = ((Hashtable)rs[0])["Character_Value"].ToString();
            VersionNumberArray = lblServerVersionInfo.Text.Split('.');
            VersionNumberMajor = int.Parse(VersionNumberArray[0]);
            VersionNumberMiddle = int.Parse(VersionNumberArray[1]);
            VersionNumberPart = int.Parse(VersionNumberArray[2]);
            // The minimum version parts come from the appSettings keys MSSQLMinMajorVersion,
            // MSSQLMinMiddleVersion and MSSQLMinMinorVersion. A missing or non-numeric key makes
            // int.Parse throw.
            AppSettingV2000MinMajorVerNum = int.Parse(ConfigurationManager.AppSettings.Get("MSSQLMinMajorVersion"));
            AppSettingV2000MinMiddleVerNum = int.Parse(ConfigurationManager.AppSettings.Get("MSSQLMinMiddleVersion"));
            AppSettingV2000MinPartVerNum = int.Parse(ConfigurationManager.AppSettings.Get("MSSQLMinMinorVersion"));

            // The version is accepted when the major number is above the configured minimum, when
            // the major equals the minimum and the middle is above it, or when major and middle
            // equal the minimum and the minor number is at least the minimum. Example with minimum
            // 10.50.1600: 10.50.2500, 10.51.0 and 11.0.0 pass; 10.0.5000 fails.
            if (((server.ServerMajorVersion == AppSettingV2000MinMajorVerNum)
                    && (server.ServerMiddleVersion == AppSettingV2000MinMiddleVerNum)
                    && (server.ServerMinorVersion >= AppSettingV2000MinPartVerNum))
                    || ((server.ServerMajorVersion == AppSettingV2000MinMajorVerNum)
                    && (server.ServerMiddleVersion > AppSettingV2000MinMiddleVerNum))
                    || (server.ServerMajorVersion > AppSettingV2000MinMajorVerNum))
            {
                returnValue = true;
            }
            else
            {
                returnValue = false;
                lblTestMessage.Text = "Fejl ved server opsætning";
                // The failure text comes from the MSSQLVersionText app setting; lblTestMessage
                // only gets a generic message.
                string mesg = ConfigurationManager.AppSettings.Get("MSSQLVersionText");
                Functions.ShowMessageBox(this, mesg, "Fejl ved server opsætning", System.Windows.Forms.MessageBoxIcon.Exclamation);
                return returnValue;
            }

            //--------------
            try
            {
                rs = server.DatabaseMaster.ExecuteWithResults(Const.SQL_HENT_SERVERPROPERTY.Replace("#Property#", "ProductLevel"));
                // Appends the product level in parentheses, for example "10.50.1600.1 (SP1)". If
                // this query fails, the whole version label is cleared, not just the suffix.
                lblServerVersionInfo.Text += " (" + ((Hashtable)rs[0])["ProductLevel"].ToString() + ")";
            }
            catch (Exception ex)
            {
                lblServerVersionInfo.Text = "";
            }

            
            //--------------
            //   P R O D U K T 
            try
            {
                rs = server.DatabaseMaster.ExecuteWithResults(Const.SQL_HENT_SERVERPROPERTY.Replace("#Property#", "Edition"));
                lblProductInfo.Text = "SQL Server " + ((Hashtable)rs[0])["Edition"].ToString();
            }
            catch (Exception ex)
            {
                lblProductInfo.Text = "";
            }
                            
            //--------------
            //   L I C E N T 
            try
            {
                rs = server.DatabaseMaster.ExecuteWithResults(Const.SQL_HENT_SERVERPROPERTY.Replace("#Property#", "LicenseType"));
                lblLicenceInfo.Text = ((Hashtable)rs[0])["LicenseType"].ToString();
            }
            catch (Exception ex)
            {
                lblLicenceInfo.Text = "";
            }


            //--------------
            //   O P E R A T I V   S Y S T E M 
            try
            {
                rs = server.DatabaseMaster.ExecuteWithResults(Const.SQL_MASTER_XP_MSVER.Replace("#OptionName#", "WindowsVersion"));
                lblOSInfo.Text = ((Hashtable)rs[0])["Character_Value"].ToString();
            }
            catch (Exception ex)
            {
                lblOSInfo.Text = "";
            }


            //--------------
            //   S P R O G
            try
            {
                rs = server.DatabaseMaster.ExecuteWithResults(Const.SQL_MASTER_XP_MSVER.Replace("#OptionName#", "Language"));
                // Shown as Character_Value followed by Internal_Value in parentheses, with no
                // space between them.
                lblLanguageInfo.Text = ((Hashtable)rs[0])["Character_Value"].ToString()
                    + "(" + ((Hashtable)rs[0])["Internal_Value"].ToString() + ")";
            }
            catch (Exception ex)
            {
                lblLanguageInfo.Text = "";
            }
                                       
            //--------------
            //   C O L L A T I O N
            try
            {
                rs = server.DatabaseMaster.ExecuteWithResults(Const.SQL_HENT_SERVERPROPERTY.Replace("#Property#", "Collation"));
                lblCollationInfo.Text = ((Hashtable)rs[0])["Collation"].ToString();
            }
            catch (Exception ex)
            {
                lblCollationInfo.Text = "";
            }
            // The collation must equal Danish_Greenlandic_100_CS_AS exactly, an ordinal
            // case-sensitive comparison. A failed query leaves the label empty, so it also fails
            // here. When the licence label reads DISABLED in any case, the message is shown but
            // the method returns true. In both cases the remaining checks are skipped.
            if (lblCollationInfo.Text != "Danish_Greenlandic_100_CS_AS")
            {
                string errmesg = String.Format("Den valgte server har en ikke collation Danish_Greenlandic_100_CS_AS. Nuværende collation er: {0}", lblCollationInfo.Text);
                if (lblLicenceInfo.Text.ToUpper() == "DISABLED")
                {
                    Functions.ShowMessageBox(this, errmesg, "Fejl ved server opsætning", System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
                else
                {
                    Functions.ShowMessageBox(this, errmesg, "Fejl ved server opsætning", System.Windows.Forms.MessageBoxIcon.Exclamation);
                    returnValue = false;
                }
                return returnValue;
            }


            //--------------
            //   P R O C E S S O R 
            try
            {
                rs = server.DatabaseMaster.ExecuteWithResults(Const.SQL_MASTER_XP_MSVER.Replace("#OptionName#", "ProcessorType"));
                lblCPUInfo.Text = ((Hashtable)rs[0])["Character_Value"].ToString();
            }
            catch (Exception ex)
            {
                lblCPUInfo.Text = "";
            }

            try
            {
                rs = server.DatabaseMaster.ExecuteWithResults(Const.SQL_MASTER_XP_MSVER.Replace("#OptionName#", "ProcessorCount"));
                lblCPUInfo.Text += " - " + ((Hashtable)rs[0])["Character_Value"].ToString();
            }
            catch (Exception ex)
            {
                // A failed count query also clears the processor type read just before it.
                lblCPUInfo.Text = "";
            }


            //--------------
            //   H U K O M M E L S E 
            try
            {
                rs = server.DatabaseMaster.ExecuteWithResults(Const.SQL_MASTER_XP_MSVER.Replace("#OptionName#", "PhysicalMemory"));
                lblMemoryInfo.Text = ((Hashtable)rs[0])["Character_Value"].ToString();
            }
            catch (Exception ex)
            {
                lblMemoryInfo.Text = "";
            }


            //--------------
            //   K U N    E N     B R U G E R 
            try
            {
                rs = server.DatabaseMaster.ExecuteWithResults(Const.SQL_HENT_SERVERPROPERTY.Replace("#Property#", "IsSingleUser"));
                // Only "0" and "1" are mapped; any other value leaves the label as it was.
                if (((Hashtable)rs[0])["IsSingleUser"].ToString() == "0")
                {
                    lblOnlyOneUserInfo.Text = "Nej";
                }
                else if (((Hashtable)rs[0])["IsSingleUser"].ToString() == "1")
                {
                    lblOnlyOneUserInfo.Text = "Ja";
                }
            }
            catch (Exception ex)
            {
                lblOnlyOneUserInfo.Text = "";
            }


            //--------------
            //   K U N    W I N D O W     B R U G E R S
            try
            {
                // Uses the CAST_TO_INT query variant, and the result is compared as the strings
                // "0" and "1". A value of "1" fails validation because mixed mode is required,
                // while a query error only clears the label.
                rs = server.DatabaseMaster.ExecuteWithResults(Const.SQL_HENT_SERVERPROPERTY_CAST_TO_INT.Replace("#Property#", "IsIntegratedSecurityOnly"));
                if (((Hashtable)rs[0])["IsIntegratedSecurityOnly"].ToString() == "0")
                {
                    lblOnlyWindowsUserInfo.Text = "Nej";
                }
                else if (((Hashtable)rs[0])["IsIntegratedSecurityOnly"].ToString() == "1")
                {
                    lblOnlyWindowsUserInfo.Text = "Ja";
                    Functions.ShowMessageBox(this, "Det er en forudsætning at SQL serveren er oprettet i 'Mixed mode'.",
                        "Mangel ved server opsætning", System.Windows.Forms.MessageBoxIcon.Exclamation); 
                    returnValue = false;
                    return returnValue;
                }
            }
            catch (Exception ex)
            {
                lblOnlyWindowsUserInfo.Text = "";
            }


            //--------------
            //   S A   B R U G E R ?
            try
            {
                rs = server.DatabaseMaster.ExecuteWithResults(Const.SQL_VALIDATE_SA_USER);
                // GetHashTableValueAsInt reads the Result column, and any value above zero counts
                // as sa present. Unlike the information queries, an exception here fails
                // validation without changing the label.
                if (Functions.GetHashTableValueAsInt(((Hashtable)rs[0]), "Result") > 0)
                {
                    lblSAuserValue.Text = "Ja";
                }
                else
                {
                    lblSAuserValue.Text = "Nej";
                    Functions.ShowMessageBox(this, "Det er en forudsætning at 'sa' brugeren er oprettet.",
                    "Mangel ved server opsætning", System.Windows.Forms.MessageBoxIcon.Exclamation);
                    returnValue = false;
                    return returnValue;
                }
            }
            catch (Exception)
            {
                returnValue = false;
                return returnValue;
            }


            //--------------
            //   O L E     A U T O M A T I O N 
            try
            {
                // The value column for the config id passed here must not be "0". A "1" marks it
                // enabled, any other value passes with the label unchanged, and an exception fails
                // validation.
                rs = server.DatabaseMaster.ExecuteWithResults(Const.SQL_HENT_SYSCURCONFIGS.Replace("#ConfigValue#", "16388"));
                if (((Hashtable)rs[0])["value"].ToString() == "0")
                {
                    lblOleAutomationProcedures.Text = "Slået fra";
                    Functions.ShowMessageBox(this, "Det er en forudsætning at OLE Automation er" 
                        + " slået til (enabled) i surface area configuration for features eller via kald af sp_configure.",
                        "Mangel ved server opsætning", System.Windows.Forms.MessageBoxIcon.Exclamation);
                    returnValue = false;
                    return returnValue;
                }
                else if (((Hashtable)rs[0])["value"].ToString() == "1")
                {
                    lblOleAutomationProcedures.Text = "Slået til";
                }
            }
            catch (Exception ex)
            {
                lblOleAutomationProcedures.Text = "";
                returnValue = false;
                return returnValue;
            }


            //--------------
            //   C O M M A N D   S H E L L 
            try
            {
                // Same rule as the OLE Automation check, applied to the command shell setting.
                rs = server.DatabaseMaster.ExecuteWithResults(Const.SQL_HENT_SYSCURCONFIGS.Replace("#ConfigValue#", "16390"));
                if (((Hashtable)rs[0])["value"].ToString() == "0")
                {
                    lblCommandShell.Text = "Slået fra";
                    Functions.ShowMessageBox(this, "Det er en forudsætning at xp_cmdshell er"
                        + " slået til (enabled) i surface area configuration for features eller via kald af sp_configure.", 
                        "Mangel ved server opsætning", System.Windows.Forms.MessageBoxIcon.Exclamation);
                    returnValue = false;
                    return returnValue;
                }
                else if (((Hashtable)rs[0])["value"].ToString() == "1")
                {
                    lblCommandShell.Text = "Slået til";
                }
            }
            catch (Exception ex)
            {
                lblCommandShell.Text = "";
                returnValue = false;
                return returnValue;
            }


            //--------------
            //   C L R    E N A B L E D
            try
            {
                // Same rule as the OLE Automation check, but it reads run_value from the
                // sp_configure 'clr enabled' row.
                rs = server.DatabaseMaster.ExecuteWithResults(Const.SQL_HENT_SP_CONFIGURE.Replace("#OptionName#", "clr enabled"));
                if (((Hashtable)rs[0])["run_value"].ToString() == "0")
                {
                    lblCLRenabled.Text = "Slået fra";
                    Functions.ShowMessageBox(this, "Det er en forudsætning at CLR integration er" 
                        + " slået til (enabled) i surface area configuration for features eller via kald af sp_configure.",
                        "Mangel ved server opsætning", System.Windows.Forms.MessageBoxIcon.Exclamation);
                    returnValue = false;
                    return returnValue;
                }
                else if (((Hashtable)rs[0])["run_value"].ToString() == "1")
                {
                    lblCLRenabled.Text = "Slået til";
                }
            }
            catch (Exception ex)
            {
                lblCLRenabled.Text = "";
                returnValue = false;
                return returnValue;
            }

            //--------------
            //   S Q L    A G E N T    K Ø R E R
            try
            {
                // _instanceName fills #instanceName#, so a named instance is queried only if the
                // combo handlers saw the '/' form. Only the exact texts "Stopped." and "Running."
                // are translated; other text is shown as returned. The agent state never fails
                // validation by its value; only an exception sets false.
                rs = server.DatabaseMaster.ExecuteWithResults(Const.SQL_HENT_SERVICE_STATE_SQLSERVERAGENT.Replace("#instanceName#", _instanceName));
                if (((Hashtable)rs[0])["state"].ToString() == "Stopped.")
                {
                    lblSQLAgent.Text = "Stoppet.";
                    btnStartSQLAgent.Visible = false;
                    btnStartSQLAgent.Enabled = false;
                }
                else if (((Hashtable)rs[0])["state"].ToString() == "Running.")
                {
                    btnStartSQLAgent.Visible = false;
                    lblSQLAgent.Text = "Kører.";
                }
                else
                {
                    lblSQLAgent.Text = ((Hashtable)rs[0])["state"].ToString();
                }
            }
            catch (Exception ex)
            {
                lblSQLAgent.Text = "";
                returnValue = false;
            }
                        
            return returnValue;
        }

        /// <summary>
        /// Clears every value label in the Server info group plus lblTestMessage; caption labels
        /// are untouched.
        /// </summary>
        private void BlankStateFieldsForValidateServer()
        {
            lblServerVersionInfo.Text = "";
            lblTestMessage.Text = "";
            lblServerVersionInfo.Text = "";
            lblProductInfo.Text = "";
            lblLicenceInfo.Text = "";
            lblOSInfo.Text = "";
            lblLanguageInfo.Text = "";
            lblCollationInfo.Text = "";
            lblCPUInfo.Text = "";
            lblMemoryInfo.Text = "";
            lblOnlyOneUserInfo.Text = "";
            lblOnlyWindowsUserInfo.Text = "";
            lblSAuserValue.Text = "";
            lblOleAutomationProcedures.Text = "";
            lblCommandShell.Text = "";
            lblCLRenabled.Text = "";
            lblSQLAgent.Text = "";

        }

        /// <summary>
        /// Overload that discards the error text.
        /// </summary>
        private bool ValidateConnection()
        {
            string errMesg = string.Empty;
            return ValidateConnection(out errMesg);
        }

        /// <summary>
        /// Returns true only when the combo text is not empty, the login test succeeds with the
        /// chosen method, and the login holds the sysadmin role. errMesg gets the text of the first
        /// failure and stays empty on success.
        /// </summary>
        private bool ValidateConnection(out string errMesg)
        {
            bool valid = false;
            errMesg = string.Empty;
            if (String.IsNullOrEmpty(cbbSQLServer.Text.ToString()))
            {
                valid = false;
                errMesg = "Angiv værdi for SQL server.";
            }
            else
            {
                IDatabaseServerLogic svrLogic = ServiceFacade.ServiceLocator.DatabaseServerLogicInternal();
                if (radioButton_WindowsLogin.Checked)
                {
                    valid = svrLogic.TestDBConnection(cbbSQLServer.Text.ToString());
                }
                else
                {
                    // SQL Server login passes the typed user name and password; Windows login
                    // passes only the server name.
                    valid = svrLogic.TestDBConnection(cbbSQLServer.Text.ToString(),
                        textBox_UserName.Text, textBox_PassWord.Text);
                }

                if (!valid)
                {
                    errMesg = "Kunne ikke kontakte eller logge ind på den angivne server med de angivne brugerdata.";
                }
                else
                {
                    // The role check uses an ISQLServer built from GetBoundData, with local
                    // aliases resolved, whereas the connection test above used the raw combo text.
                    if (!svrLogic.GetSQLServer(GetBoundData(), true).ValidateUserRolePermissions("sysadmin"))
                    {
                        valid = false;
                        errMesg = "Den anvendte login har ikke administrative rettigheder til SQL serveren.";
                    }
                }
            }
            return valid;
        }

        #endregion

        private void radioButton_SQLServerLogin_CheckedChanged(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Runs the same checks as ValidateTermination on demand. On failure the info labels are
        /// cleared, and any exception resets the cursor and is shown through
        /// Functions.ShowMessageBox.
        /// </summary>
        private void btnTestConnection_Click(object sender, System.EventArgs e)
        {
            string errMesg = string.Empty;
            try
            {
                lblTestMessage.Text = "";
                Functions.SetWaitCursor(ParentForm);

                bool flag = ValidateConnection(out errMesg);

                // The cursor is reset before ValidateServer, so the server queries run with the
                // normal cursor.
                Functions.SetNormalCursor(ParentForm);
                if (!flag)
                {
                    BlankStateFieldsForValidateServer();
                    lblTestMessage.Text = errMesg;
                    Functions.ShowMessageBox(this, errMesg, "Ingen forbindelse!", MessageBoxIcon.Warning);
                }
                else
                {
                    IDatabaseServerLogic svrLogic = ServiceFacade.ServiceLocator.DatabaseServerLogicInternal();
                    ISQLServer SQLServer = svrLogic.GetSQLServer(GetBoundData(), true);
                    flag = ValidateServer(SQLServer);
                    if (flag)
                    {
                        Functions.ShowMessageBox(this, "Serverforbindelse ok!", "Serverforbindelse ok!", 
                            System.Windows.Forms.MessageBoxIcon.Exclamation);
                        lblTestMessage.Text = "Serverforbindelse ok!";
                    }
                }

            }
            catch (System.Exception ex)
            {
                Functions.SetNormalCursor(ParentForm);
                Functions.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Forces a fresh server lookup, which replaces the cached list in shared state. The cursor
        /// is restored before the exception is rethrown with its original stack trace.
        /// </summary>
        private void btnRefreshServerList_Click(object sender, System.EventArgs e)
        {
            try
            {
                Functions.SetWaitCursor(ParentForm);
                BindServers(true);
                Functions.SetNormalCursor(ParentForm);
            }
            catch (Exception)
            {
                Functions.SetNormalCursor(ParentForm);
                throw;
            }
        }

        /// <summary>
        /// Starts the agent through the master database using _instanceName, then reruns the
        /// connection test so the agent label shows the new state.
        /// </summary>
        private void btnStartSQLAgent_Click(object sender, EventArgs e)
        {
            btnStartSQLAgent.Enabled = false;
            try
            {
                // Both buttons stay disabled while the start request runs.
                btnTestConnection.Enabled = false;
                IDatabaseServerLogic svrLogic = ServiceFacade.ServiceLocator.DatabaseServerLogicInternal();
                ISQLServer SQLServer = svrLogic.GetSQLServer(GetBoundData(), true);
                SQLServer.DatabaseMaster.ExecuteWithResults(Const.SQL_HENT_XP_SERVICECONTROL_START.Replace("#instanceName#", _instanceName));

                btnStartSQLAgent.Visible = false;
            }
            catch (Exception ex)
            {
                // Returning from the catch still runs the finally block, so the test also reruns
                // after a failed start.
                return;
            }
            finally
            {
                // Waits one second on the UI thread, so the form does not respond meanwhile.
                // Enabled must be true before PerformClick, which does nothing on a button that
                // cannot be selected.
                Thread.Sleep(1000);
                btnTestConnection.Enabled = true;
                btnTestConnection.PerformClick();
            }
        }

        /// <summary>
        /// Derives _instanceName from the second part of a split on '/'. Characters other than word
        /// characters, '#' and '$' are removed and '$' is put in front, so "SRV/SQL-2019" gives
        /// "$SQL2019". A name with a backslash, or with no separator, gives an empty string. The
        /// start button is disabled on every change.
        /// </summary>
        private void cbbSQLServer_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnStartSQLAgent.Enabled = false;
            if(cbbSQLServer.Text.IndexOf("/")>-1)
            {
                string[] serverAndInstanst=cbbSQLServer.Text.Split('/');
                _instanceName = "$" + Regex.Replace(serverAndInstanst[1], @"[^\w#$]", "");
            }
            else
            {
                _instanceName = "";
            }
           
        }

        /// <summary>
        /// Same computation as cbbSQLServer_SelectedIndexChanged, so typed names update
        /// _instanceName as well as selected ones.
        /// </summary>
        private void cbbSQLServer_TextChanged(object sender, EventArgs e)
        {
            btnStartSQLAgent.Enabled = false;
            if (cbbSQLServer.Text.IndexOf("/") > -1)
            {
                string[] serverAndInstanst = cbbSQLServer.Text.Split('/');
                _instanceName = "$" + Regex.Replace(serverAndInstanst[1], @"[^\w#$]", "");
            }
            else
            {
                _instanceName = "";
            }
        }
    }
}
