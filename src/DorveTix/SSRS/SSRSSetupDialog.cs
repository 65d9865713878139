/*
 * Implements a wizard page that gathers the report server settings: the report folder, the
 * execution user, the logo placement shown as a scaled preview, and which dimensions go into the
 * reports. BindData reads stored values through the base class's GetInfoData and the state
 * controller, then fills the dimension check list. GetBoundData writes the values back through
 * SetInfoData and sets the helper's RootPath. StartDisplay needs reportServiceHelper to be
 * assigned, and ValidateTermination blocks forward moves until overwriting is accepted and every
 * dynamic set keeps a checked level. DimensionList is shared state: it is rebuilt from the check
 * marks before saving and before the folder chooser replaces this page, and it restores the marks
 * afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using System.Text.RegularExpressions;

using GARRORIO.Common;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Framework.Classes;

using DallaVel;
using ReportService = ZenraRel.ReportService;
using Tulpep.ActiveDirectoryObjectPicker;
using GARRORIO.Framework;
using System.Reflection;

namespace DorveTix.SSRS
{
    /// <summary>
    /// This wizard page collects the report folder, the execution user, the logo placement, the
    /// included dimensions and the overwrite choices for report server publishing.
    /// </summary>
    public class SSRSSetupDialog : UserDialog
    {
        /// <summary>
        /// This is the key prefix under which the checked levels of each dynamic dimension set are
        /// stored.
        /// </summary>
        public const string _dynamicSet = "DynamicSet:";
        /// <summary>
        /// IsPluginModuleChosen compares this value with a lower-cased module name, so it must stay
        /// lower case or it can never match.
        /// </summary>
        private const string _FAELLES_MODULE = "fælles";
        /// <summary>
        /// This is pixels per centimetre at 96 dpi (96 / 2.54).
        /// </summary>
        private const decimal _CM2PX = 37.795275591M;
        /// <summary>
        /// DimensionList holds the names of the checked dimensions. It is the same list object the
        /// constructor received, so Clear and Add in GetNamedDynamicSet change the caller's list in
        /// place. BindData fills it when it is empty.
        /// </summary>
        public List<String> DimensionList { get; set; }
        public Dictionary<String, int> DimensionType { get; set; }
        public Dictionary<String, List<String>> DimensionListPlugin { get; set; }

        #region Inits
        // executing assemby name
        string _ExecutingAssemblyPath = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).DirectoryName;
        // startup folder for this executiong
        string _StartUpFolder = System.AppDomain.CurrentDomain.BaseDirectory;
       
        /// <summary>
        /// The state controller fills this in BindData. Its entries, cast to strings, become the
        /// items of the dimension check list, so every entry must be a string.
        /// </summary>
        private ArrayList _Dimension = new ArrayList();
        private Hashtable _DimensionType = new Hashtable();
        /// <summary>
        /// Maps each dynamic set key to an ArrayList of level names. BindData fills it.
        /// ValidateTermination and the folder button handler walk it to find the checked levels of
        /// each set.
        /// </summary>
        private Hashtable _DynDims = new Hashtable();
        /// <summary>
        /// Passed to GetDimensionsGenericLegalReport together with the other three collections.
        /// </summary>
        private ArrayList _ChoosenModuleIndex = new ArrayList();
        /// <summary>
        /// Combined with each dynamic set key to form the SetInfoData key for that set's checked
        /// levels.
        /// </summary>
        private string DatamartDynamicSetPrefix { get { return _dynamicSet; } }

        protected System.Windows.Forms.Label label_Heading;
        protected System.Windows.Forms.Label label_Explanation;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private TabPage tpxSetup;
        private TextBox tbxRaportFolder;
        private Label label4;
        private CheckBox cbxAccept;
        private TabPage tpxRoller;
        private ListView lvxSSRSUserRoles;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader5;
        private Label label13;
        private Label label12;
        private Label label11;
        private ListView lvxSSRSAdminRoles;
        private ColumnHeader chxSSRSRoleName;
        private ColumnHeader chxSSRSRoleDesc;
        private TabPage tpxConnections;
        private TabPage tpxReports;
        private TabPage tpxCustomizing;
        private Button btnLoadLogo;
        private Label label26;
        private ComboBox cbxHorizontalPlacement;
        private Label label24;
        private Label label25;
        private ComboBox cbxHorizotalMarginMM;
        private ComboBox cbxHorizotalMarginCM;
        private Label label22;
        private Label label23;
        private ComboBox cbxHeightMM;
        private ComboBox cbxHeightCM;
        private Panel pnlPaper;
        private Panel pnlLogoRectangle;
        private PictureBox pbxLogo;
        private Label label21;
        private Label label20;
        private ComboBox cbxTopMarginMM;
        private Label label19;
        private CheckBox chbPreserveLogoSize;
        private Label label18;
        private Label label17;
        private Label label16;
        private ComboBox cbxTopMarginCM;
        private TextBox tbxLogoFilePath;
        private Label label15;
        private TabPage tpxDimensions;
        private TabControl tcxRaports;
        private Label label29;
        private GroupBox groupBox1;
        private Label label10;
        private TextBox tbxDataSourceDesc;
        private TextBox tbxDataSourceName;
        private Label label3;
        private Label label2;
        private TextBox tbxDataSourceFolder;
        private Label label1;
        private Label label5;
        private TextBox tbxConnectionString;
        private ListView lvxDataSourceCredentials;
        private ColumnHeader columnHeader4;
        private ComboBox cbxDataSources;
        private CheckedListBox clbDimensions;
        private ToolTip ttxHoverInfo;
        private Button btnSSRSChooseFolder;
        private Label label14;
        private CheckBox cbxSetSSRSPolicies;
        private GroupBox groupBox2;
        /// <summary>
        /// A new chooser is created on each press of the folder button. chooseFolder_Closed reads
        /// its result, path and Accept flag.
        /// </summary>
        private SSRSChooseFolder chooseFolder;
        private Label lblDimensions;
        private CheckBox chbOverwriteExistingDataSource;
        /// <summary>
        /// Remembers the container this page is removed from while the folder chooser is shown.
        /// chooseFolder_Closed needs it to put the page back.
        /// </summary>
        private Control parentControl;
        private System.ComponentModel.IContainer components;
        private GroupBox gbxExecutionUser;
        private TextBox tbxPBIServiceUserPassword;
        private Button button1;
        private Label label7;
        private TextBox tbxPBIServiceUserLogin;
        private Label label6;
        private Label label8;
        private TextBox tbxPBIServiceUserName;
        GroupBox gbxCubeDBSetup;

        /// <summary>
        /// Must be assigned before StartDisplay, GetBoundData, checkDataSources or the folder
        /// button run, because they call it without a null check.
        /// </summary>
        public ReportServiceHelper reportServiceHelper { set; get; }

        /// <summary>
        /// Builds only the controls. DimensionList stays null, and BindData and GetNamedDynamicSet
        /// dereference it, so this form is only usable once that property is set.
        /// </summary>
        public SSRSSetupDialog()
            : base()
        {
            InitializeComponent();
        }
        public SSRSSetupDialog(string PluginIdentityName, StateController stateController
                            , SSRSConfigXMLHelper configXMLHelper
                            , List<String> dimensionList, Dictionary<String, int> dimensionType, Dictionary<String, List<String>> dimensionListPlugin
                              )
            : base(PluginIdentityName, stateController)
        {
            // The controls must exist before anything else touches the page. The dimension
            // collections are then taken by reference from the caller.
            InitializeComponent();
            this.DimensionList = dimensionList;
            this.DimensionType = dimensionType;
            this.DimensionListPlugin = dimensionListPlugin;
            _dialogInfo = "SSRS Setup";

        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The container owns the tooltip created in InitializeComponent, so disposing it also
            // releases the tooltip.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ListViewItem listViewItem18 = new System.Windows.Forms.ListViewItem("Test");
            System.Windows.Forms.ListViewItem listViewItem19 = new System.Windows.Forms.ListViewItem(new string[] {
            "Test",
            "TestDes"}, -1);
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("Windows Authentication (integrated Security)");
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("Via indtastet brugernavn og password");
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem("Prompt for brugernavn og password");
            System.Windows.Forms.ListViewItem listViewItem4 = new System.Windows.Forms.ListViewItem("Ingen bruger identification");
            this.gbxCubeDBSetup = new System.Windows.Forms.GroupBox();
            this.tcxRaports = new System.Windows.Forms.TabControl();
            this.tpxSetup = new System.Windows.Forms.TabPage();
            this.tbxPBIServiceUserName = new System.Windows.Forms.TextBox();
            this.gbxExecutionUser = new System.Windows.Forms.GroupBox();
            this.label8 = new System.Windows.Forms.Label();
            this.tbxPBIServiceUserPassword = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.tbxPBIServiceUserLogin = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.btnSSRSChooseFolder = new System.Windows.Forms.Button();
            this.tbxRaportFolder = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cbxAccept = new System.Windows.Forms.CheckBox();
            this.tpxCustomizing = new System.Windows.Forms.TabPage();
            this.btnLoadLogo = new System.Windows.Forms.Button();
            this.label26 = new System.Windows.Forms.Label();
            this.cbxHorizontalPlacement = new System.Windows.Forms.ComboBox();
            this.label24 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.cbxHorizotalMarginMM = new System.Windows.Forms.ComboBox();
            this.cbxHorizotalMarginCM = new System.Windows.Forms.ComboBox();
            this.label22 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.cbxHeightMM = new System.Windows.Forms.ComboBox();
            this.cbxHeightCM = new System.Windows.Forms.ComboBox();
            this.pnlPaper = new System.Windows.Forms.Panel();
            this.pnlLogoRectangle = new System.Windows.Forms.Panel();
            this.pbxLogo = new System.Windows.Forms.PictureBox();
            this.label21 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.cbxTopMarginMM = new System.Windows.Forms.ComboBox();
            this.label19 = new System.Windows.Forms.Label();
            this.chbPreserveLogoSize = new System.Windows.Forms.CheckBox();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.cbxTopMarginCM = new System.Windows.Forms.ComboBox();
            this.tbxLogoFilePath = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.tpxDimensions = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.chbOverwriteExistingDataSource = new System.Windows.Forms.CheckBox();
            this.label14 = new System.Windows.Forms.Label();
            this.cbxSetSSRSPolicies = new System.Windows.Forms.CheckBox();
            this.lblDimensions = new System.Windows.Forms.Label();
            this.clbDimensions = new System.Windows.Forms.CheckedListBox();
            this.tpxRoller = new System.Windows.Forms.TabPage();
            this.lvxSSRSUserRoles = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.label13 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.lvxSSRSAdminRoles = new System.Windows.Forms.ListView();
            this.chxSSRSRoleName = new System.Windows.Forms.ColumnHeader();
            this.chxSSRSRoleDesc = new System.Windows.Forms.ColumnHeader();
            this.tpxConnections = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tbxDataSourceDesc = new System.Windows.Forms.TextBox();
            this.tbxDataSourceFolder = new System.Windows.Forms.TextBox();
            this.lvxDataSourceCredentials = new System.Windows.Forms.ListView();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.label2 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tbxDataSourceName = new System.Windows.Forms.TextBox();
            this.tbxConnectionString = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cbxDataSources = new System.Windows.Forms.ComboBox();
            this.label29 = new System.Windows.Forms.Label();
            this.tpxReports = new System.Windows.Forms.TabPage();
            this.label_Heading = new System.Windows.Forms.Label();
            this.label_Explanation = new System.Windows.Forms.Label();
            this.ttxHoverInfo = new System.Windows.Forms.ToolTip(this.components);
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.errProvider)).BeginInit();
            this.gbxCubeDBSetup.SuspendLayout();
            this.tcxRaports.SuspendLayout();
            this.tpxSetup.SuspendLayout();
            this.gbxExecutionUser.SuspendLayout();
            this.tpxCustomizing.SuspendLayout();
            this.pnlPaper.SuspendLayout();
            this.pnlLogoRectangle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbxLogo)).BeginInit();
            this.tpxDimensions.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tpxRoller.SuspendLayout();
            this.tpxConnections.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();

            // gbxCubeDBSetup
            this.gbxCubeDBSetup.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.gbxCubeDBSetup.Controls.Add(this.tcxRaports);
            this.gbxCubeDBSetup.Enabled = false;
            this.gbxCubeDBSetup.Location = new System.Drawing.Point(16, 72);
            this.gbxCubeDBSetup.Name = "gbxCubeDBSetup";
            this.gbxCubeDBSetup.Size = new System.Drawing.Size(760, 376);
            this.gbxCubeDBSetup.TabIndex = 0;
            this.gbxCubeDBSetup.TabStop = false;
            this.gbxCubeDBSetup.Text = "Rapport opsætning";
            // 
            // tcxRaports
            // 
            this.tcxRaports.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.tcxRaports.Controls.Add(this.tpxSetup);
            this.tcxRaports.Controls.Add(this.tpxCustomizing);
            this.tcxRaports.Controls.Add(this.tpxDimensions);
            this.tcxRaports.ItemSize = new System.Drawing.Size(64, 18);
            this.tcxRaports.Location = new System.Drawing.Point(16, 16);
            this.tcxRaports.Name = "tcxRaports";
            this.tcxRaports.SelectedIndex = 0;
            this.tcxRaports.Size = new System.Drawing.Size(736, 352);
            this.tcxRaports.TabIndex = 0;
            this.tcxRaports.SelectedIndexChanged += new System.EventHandler(this.tcxRaports_SelectedIndexChanged);
            // 
            // tpxSetup
            // 
            this.tpxSetup.Controls.Add(this.tbxPBIServiceUserName);
            this.tpxSetup.Controls.Add(this.gbxExecutionUser);
            this.tpxSetup.Controls.Add(this.btnSSRSChooseFolder);
            this.tpxSetup.Controls.Add(this.tbxRaportFolder);
            this.tpxSetup.Controls.Add(this.label4);
            this.tpxSetup.Controls.Add(this.cbxAccept);
            this.tpxSetup.Location = new System.Drawing.Point(4, 22);
            this.tpxSetup.Margin = new System.Windows.Forms.Padding(0);
            this.tpxSetup.Name = "tpxSetup";
            this.tpxSetup.Size = new System.Drawing.Size(728, 326);
            this.tpxSetup.TabIndex = 0;
            this.tpxSetup.Text = "Opsætning";
            this.tpxSetup.UseVisualStyleBackColor = true;
            // 
            // tbxPBIServiceUserName
            // 
            this.tbxPBIServiceUserName.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.tbxPBIServiceUserName.Location = new System.Drawing.Point(144, 169);
            this.tbxPBIServiceUserName.Name = "tbxPBIServiceUserName";
            this.tbxPBIServiceUserName.ReadOnly = true;
            this.tbxPBIServiceUserName.Size = new System.Drawing.Size(550, 20);
            this.tbxPBIServiceUserName.TabIndex = 38;
            this.ttxHoverInfo.SetToolTip(this.tbxPBIServiceUserName, "Klik på knappen til højre for at finde brugeren i AD\'et");
            this.ttxHoverInfo.SetToolTip(this.tbxPBIServiceUserPassword, "Dobbeltklik. Hvis du ønsker at rette denne");
            this.tbxPBIServiceUserName.Visible = false;
            // 
            // gbxExecutionUser
            // 
            this.gbxExecutionUser.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.gbxExecutionUser.Controls.Add(this.label8);
            this.gbxExecutionUser.Controls.Add(this.tbxPBIServiceUserPassword);
            this.gbxExecutionUser.Controls.Add(this.button1);
            this.gbxExecutionUser.Controls.Add(this.label7);
            this.gbxExecutionUser.Controls.Add(this.tbxPBIServiceUserLogin);
            this.gbxExecutionUser.Controls.Add(this.label6);
            this.gbxExecutionUser.Location = new System.Drawing.Point(6, 63);
            this.gbxExecutionUser.Name = "gbxExecutionUser";
            this.gbxExecutionUser.Size = new System.Drawing.Size(714, 100);
            this.gbxExecutionUser.TabIndex = 32;
            this.gbxExecutionUser.TabStop = false;
            this.gbxExecutionUser.Text = "Rapportafviklingsbruger";
            // 
            // label8
            // 
            this.label8.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.label8.Location = new System.Drawing.Point(135, 14);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(553, 23);
            this.label8.TabIndex = 37;
            this.label8.Text = "Bemærk den valgte afviklingsbruger får læse adgang til datamarten. Brugeren skal " +
    "være oprettet i AD\'et.";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbxPBIServiceUserPassword
            // 
            this.tbxPBIServiceUserPassword.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.tbxPBIServiceUserPassword.Location = new System.Drawing.Point(138, 65);
            this.tbxPBIServiceUserPassword.Name = "tbxPBIServiceUserPassword";
            this.tbxPBIServiceUserPassword.PasswordChar = '*';
            this.tbxPBIServiceUserPassword.Size = new System.Drawing.Size(550, 20);
            this.tbxPBIServiceUserPassword.TabIndex = 36;
            this.ttxHoverInfo.SetToolTip(this.tbxPBIServiceUserPassword, "Password bliver gemt krypteret i datamarten");
            this.tbxPBIServiceUserPassword.TextChanged += new System.EventHandler(this.tbxPBIServiceUserPassword_TextChanged);
            this.tbxPBIServiceUserPassword.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.tbxPBIServiceUserPassword_MouseDoubleClick);
            // 
            // button1
            // 
            this.button1.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.button1.Font = new System.Drawing.Font("Courier New", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button1.Location = new System.Drawing.Point(688, 40);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(20, 20);
            this.button1.TabIndex = 34;
            this.button1.Text = "…";
            this.ttxHoverInfo.SetToolTip(this.button1, "Klik her vælge afviklingsbrugeren");
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(6, 63);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(120, 23);
            this.label7.TabIndex = 35;
            this.label7.Text = "Password";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbxPBIServiceUserLogin
            // 
            this.tbxPBIServiceUserLogin.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.tbxPBIServiceUserLogin.Location = new System.Drawing.Point(138, 40);
            this.tbxPBIServiceUserLogin.Name = "tbxPBIServiceUserLogin";
            this.tbxPBIServiceUserLogin.ReadOnly = true;
            this.tbxPBIServiceUserLogin.Size = new System.Drawing.Size(550, 20);
            this.tbxPBIServiceUserLogin.TabIndex = 34;
            this.ttxHoverInfo.SetToolTip(this.tbxPBIServiceUserLogin, "Klik på knappen til højre for at finde brugeren i AD\'et");
            this.tbxPBIServiceUserLogin.DoubleClick += new System.EventHandler(this.textBox1_DoubleClick);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(6, 40);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(120, 23);
            this.label6.TabIndex = 34;
            this.label6.Text = "Login";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnSSRSChooseFolder
            // 
            this.btnSSRSChooseFolder.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.btnSSRSChooseFolder.Font = new System.Drawing.Font("Courier New", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSSRSChooseFolder.Location = new System.Drawing.Point(694, 8);
            this.btnSSRSChooseFolder.Name = "btnSSRSChooseFolder";
            this.btnSSRSChooseFolder.Size = new System.Drawing.Size(20, 20);
            this.btnSSRSChooseFolder.TabIndex = 31;
            this.btnSSRSChooseFolder.Text = "…";
            this.ttxHoverInfo.SetToolTip(this.btnSSRSChooseFolder, "Klik her for at vælge et andet sted på SSRS server at ligge raporterne");
            this.btnSSRSChooseFolder.Click += new System.EventHandler(this.btnSSRSChooseFolder_Click);
            // 
            // tbxRaportFolder
            // 
            this.tbxRaportFolder.Location = new System.Drawing.Point(144, 8);
            this.tbxRaportFolder.Name = "tbxRaportFolder";
            this.tbxRaportFolder.ReadOnly = true;
            this.tbxRaportFolder.Size = new System.Drawing.Size(550, 20);
            this.tbxRaportFolder.TabIndex = 0;
            this.tbxRaportFolder.Text = "/[DatamartName]";
            this.ttxHoverInfo.SetToolTip(this.tbxRaportFolder, "Klik på knappen til højre for at vælge en anden rod folder");
            this.tbxRaportFolder.TextChanged += new System.EventHandler(this.tbxRaportFolder_TextChanged);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(16, 8);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(120, 23);
            this.label4.TabIndex = 20;
            this.label4.Text = "Rapport folder";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbxAccept
            // 
            this.cbxAccept.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.cbxAccept.Enabled = false;
            this.cbxAccept.Location = new System.Drawing.Point(144, 32);
            this.cbxAccept.Name = "cbxAccept";
            this.cbxAccept.Size = new System.Drawing.Size(560, 24);
            this.cbxAccept.TabIndex = 2;
            this.cbxAccept.Text = "Jeg &accepterer at eksisterende SSRS rapporter bliver overskrevet.";
            this.ttxHoverInfo.SetToolTip(this.cbxAccept, "Hvis du afkrydser din accept bliver rapporterne i  ovenstående folder overskrevet" +
        ". Det er muligt at vælge en anden rodfolder eller et andet foldernavn");
            this.cbxAccept.Visible = false;
            this.cbxAccept.EnabledChanged += new System.EventHandler(this.cbxAccept_EnabledChanged);
            // 
            // tpxCustomizing
            // 
            this.tpxCustomizing.Controls.Add(this.btnLoadLogo);
            this.tpxCustomizing.Controls.Add(this.label26);
            this.tpxCustomizing.Controls.Add(this.cbxHorizontalPlacement);
            this.tpxCustomizing.Controls.Add(this.label24);
            this.tpxCustomizing.Controls.Add(this.label25);
            this.tpxCustomizing.Controls.Add(this.cbxHorizotalMarginMM);
            this.tpxCustomizing.Controls.Add(this.cbxHorizotalMarginCM);
            this.tpxCustomizing.Controls.Add(this.label22);
            this.tpxCustomizing.Controls.Add(this.label23);
            this.tpxCustomizing.Controls.Add(this.cbxHeightMM);
            this.tpxCustomizing.Controls.Add(this.cbxHeightCM);
            this.tpxCustomizing.Controls.Add(this.pnlPaper);
            this.tpxCustomizing.Controls.Add(this.label21);
            this.tpxCustomizing.Controls.Add(this.label20);
            this.tpxCustomizing.Controls.Add(this.cbxTopMarginMM);
            this.tpxCustomizing.Controls.Add(this.label19);
            this.tpxCustomizing.Controls.Add(this.chbPreserveLogoSize);
            this.tpxCustomizing.Controls.Add(this.label18);
            this.tpxCustomizing.Controls.Add(this.label17);
            this.tpxCustomizing.Controls.Add(this.label16);
            this.tpxCustomizing.Controls.Add(this.cbxTopMarginCM);
            this.tpxCustomizing.Controls.Add(this.tbxLogoFilePath);
            this.tpxCustomizing.Controls.Add(this.label15);
            this.tpxCustomizing.Location = new System.Drawing.Point(4, 22);
            this.tpxCustomizing.Name = "tpxCustomizing";
            this.tpxCustomizing.Size = new System.Drawing.Size(728, 326);
            this.tpxCustomizing.TabIndex = 5;
            this.tpxCustomizing.Text = "Logo";
            // 
            // btnLoadLogo
            // 
            this.btnLoadLogo.Font = new System.Drawing.Font("Courier New", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLoadLogo.Location = new System.Drawing.Point(700, 8);
            this.btnLoadLogo.Name = "btnLoadLogo";
            this.btnLoadLogo.Size = new System.Drawing.Size(20, 20);
            this.btnLoadLogo.TabIndex = 1;
            this.btnLoadLogo.Text = "…";
            this.ttxHoverInfo.SetToolTip(this.btnLoadLogo, "Klik for at angive placering af logofilen.");
            this.btnLoadLogo.Click += new System.EventHandler(this.btnLoadLogo_Click);
            // 
            // label26
            // 
            this.label26.Location = new System.Drawing.Point(328, 88);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(128, 16);
            this.label26.TabIndex = 23;
            this.label26.Text = "Horisontal placering";
            // 
            // cbxHorizontalPlacement
            // 
            this.cbxHorizontalPlacement.ItemHeight = 13;
            this.cbxHorizontalPlacement.Items.AddRange(new object[] {
            "Venstre",
            "Midt",
            "Højre"});
            this.cbxHorizontalPlacement.Location = new System.Drawing.Point(456, 80);
            this.cbxHorizontalPlacement.Name = "cbxHorizontalPlacement";
            this.cbxHorizontalPlacement.Size = new System.Drawing.Size(168, 21);
            this.cbxHorizontalPlacement.TabIndex = 9;
            this.ttxHoverInfo.SetToolTip(this.cbxHorizontalPlacement, "Logoet kan sættes til venstre, midt eller ");
            this.cbxHorizontalPlacement.SelectedIndexChanged += new System.EventHandler(this.cbxHorizontalPlacement_SelectedIndexChanged);
            // 
            // label24
            // 
            this.label24.Location = new System.Drawing.Point(264, 88);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(24, 16);
            this.label24.TabIndex = 21;
            this.label24.Text = "mm";
            this.ttxHoverInfo.SetToolTip(this.label24, "Milimeter");
            // 
            // label25
            // 
            this.label25.Location = new System.Drawing.Point(192, 88);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(24, 16);
            this.label25.TabIndex = 20;
            this.label25.Text = "cm";
            this.ttxHoverInfo.SetToolTip(this.label25, "Centimeter");
            // 
            // cbxHorizotalMarginMM
            // 
            this.cbxHorizotalMarginMM.ItemHeight = 13;
            this.cbxHorizotalMarginMM.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9"});
            this.cbxHorizotalMarginMM.Location = new System.Drawing.Point(216, 80);
            this.cbxHorizotalMarginMM.Name = "cbxHorizotalMarginMM";
            this.cbxHorizotalMarginMM.Size = new System.Drawing.Size(48, 21);
            this.cbxHorizotalMarginMM.TabIndex = 7;
            this.cbxHorizotalMarginMM.SelectedIndexChanged += new System.EventHandler(this.cbxHorizotalMarginMM_SelectedIndexChanged);
            // 
            // cbxHorizotalMarginCM
            // 
            this.cbxHorizotalMarginCM.ItemHeight = 13;
            this.cbxHorizotalMarginCM.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9"});
            this.cbxHorizotalMarginCM.Location = new System.Drawing.Point(144, 80);
            this.cbxHorizotalMarginCM.Name = "cbxHorizotalMarginCM";
            this.cbxHorizotalMarginCM.Size = new System.Drawing.Size(48, 21);
            this.cbxHorizotalMarginCM.TabIndex = 6;
            this.cbxHorizotalMarginCM.SelectedIndexChanged += new System.EventHandler(this.cbxHorizotalMarginCM_SelectedIndexChanged);
            // 
            // label22
            // 
            this.label22.Location = new System.Drawing.Point(264, 64);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(24, 16);
            this.label22.TabIndex = 17;
            this.label22.Text = "mm";
            this.ttxHoverInfo.SetToolTip(this.label22, "Milimeter");
            // 
            // label23
            // 
            this.label23.Location = new System.Drawing.Point(192, 64);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(24, 16);
            this.label23.TabIndex = 16;
            this.label23.Text = "cm";
            this.ttxHoverInfo.SetToolTip(this.label23, "Centimeter");
            // 
            // cbxHeightMM
            // 
            this.cbxHeightMM.ItemHeight = 13;
            this.cbxHeightMM.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9"});
            this.cbxHeightMM.Location = new System.Drawing.Point(216, 56);
            this.cbxHeightMM.Name = "cbxHeightMM";
            this.cbxHeightMM.Size = new System.Drawing.Size(48, 21);
            this.cbxHeightMM.TabIndex = 5;
            this.cbxHeightMM.SelectedIndexChanged += new System.EventHandler(this.cbxHeightMM_SelectedIndexChanged);
            // 
            // cbxHeightCM
            // 
            this.cbxHeightCM.ItemHeight = 13;
            this.cbxHeightCM.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9"});
            this.cbxHeightCM.Location = new System.Drawing.Point(144, 56);
            this.cbxHeightCM.Name = "cbxHeightCM";
            this.cbxHeightCM.Size = new System.Drawing.Size(48, 21);
            this.cbxHeightCM.TabIndex = 4;
            this.cbxHeightCM.SelectedIndexChanged += new System.EventHandler(this.cbxHeightCM_SelectedIndexChanged);
            // 
            // pnlPaper
            // 
            this.pnlPaper.BackColor = System.Drawing.SystemColors.Window;
            this.pnlPaper.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlPaper.Controls.Add(this.pnlLogoRectangle);
            this.pnlPaper.Location = new System.Drawing.Point(16, 128);
            this.pnlPaper.Name = "pnlPaper";
            this.pnlPaper.Size = new System.Drawing.Size(704, 272);
            this.pnlPaper.TabIndex = 0;
            this.ttxHoverInfo.SetToolTip(this.pnlPaper, "Det hvide område svarer til de øvereste 6 cm af  rapporten");
            // 
            // pnlLogoRectangle
            // 
            this.pnlLogoRectangle.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.pnlLogoRectangle.BackColor = System.Drawing.Color.WhiteSmoke;
            this.pnlLogoRectangle.Controls.Add(this.pbxLogo);
            this.pnlLogoRectangle.Location = new System.Drawing.Point(16, 16);
            this.pnlLogoRectangle.Name = "pnlLogoRectangle";
            this.pnlLogoRectangle.Size = new System.Drawing.Size(672, 56);
            this.pnlLogoRectangle.TabIndex = 0;
            this.ttxHoverInfo.SetToolTip(this.pnlLogoRectangle, "Viser logoets størrelse");
            // 
            // pbxLogo
            // 
            this.pbxLogo.BackColor = System.Drawing.Color.White;
            this.pbxLogo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbxLogo.Location = new System.Drawing.Point(272, 0);
            this.pbxLogo.Name = "pbxLogo";
            this.pbxLogo.Size = new System.Drawing.Size(120, 40);
            this.pbxLogo.TabIndex = 0;
            this.pbxLogo.TabStop = false;
            this.ttxHoverInfo.SetToolTip(this.pbxLogo, "Logoet");
            this.pbxLogo.Click += new System.EventHandler(this.pbxLogo_Click);
            // 
            // label21
            // 
            this.label21.Location = new System.Drawing.Point(264, 36);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(24, 16);
            this.label21.TabIndex = 12;
            this.label21.Text = "mm";
            this.ttxHoverInfo.SetToolTip(this.label21, "Milimeter");
            // 
            // label20
            // 
            this.label20.Location = new System.Drawing.Point(192, 36);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(24, 16);
            this.label20.TabIndex = 11;
            this.label20.Text = "cm";
            this.ttxHoverInfo.SetToolTip(this.label20, "Centimeter");
            // 
            // cbxTopMarginMM
            // 
            this.cbxTopMarginMM.ItemHeight = 13;
            this.cbxTopMarginMM.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9"});
            this.cbxTopMarginMM.Location = new System.Drawing.Point(216, 32);
            this.cbxTopMarginMM.Name = "cbxTopMarginMM";
            this.cbxTopMarginMM.Size = new System.Drawing.Size(48, 21);
            this.cbxTopMarginMM.TabIndex = 3;
            this.cbxTopMarginMM.SelectedIndexChanged += new System.EventHandler(this.cbxTopMarginMM_SelectedIndexChanged);
            // 
            // label19
            // 
            this.label19.Location = new System.Drawing.Point(16, 64);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(128, 16);
            this.label19.TabIndex = 0;
            this.label19.Text = "Højde";
            this.ttxHoverInfo.SetToolTip(this.label19, "logoets højde i centimeter");
            // 
            // chbPreserveLogoSize
            // 
            this.chbPreserveLogoSize.Location = new System.Drawing.Point(328, 40);
            this.chbPreserveLogoSize.Name = "chbPreserveLogoSize";
            this.chbPreserveLogoSize.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.chbPreserveLogoSize.Size = new System.Drawing.Size(144, 16);
            this.chbPreserveLogoSize.TabIndex = 8;
            this.chbPreserveLogoSize.Text = "Bevar &logoets størrelse";
            this.chbPreserveLogoSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.ttxHoverInfo.SetToolTip(this.chbPreserveLogoSize, "Logoet bliver kun skaleret hvis det er for stort.");
            this.chbPreserveLogoSize.CheckedChanged += new System.EventHandler(this.chbPreserveLogoSize_CheckedChanged);
            // 
            // label18
            // 
            this.label18.Location = new System.Drawing.Point(16, 112);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(216, 16);
            this.label18.TabIndex = 0;
            this.label18.Text = "Placering på rapporten (A4 210x297 mm)";
            // 
            // label17
            // 
            this.label17.Location = new System.Drawing.Point(16, 88);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(128, 16);
            this.label17.TabIndex = 0;
            this.label17.Text = "Horisontal margin";
            this.ttxHoverInfo.SetToolTip(this.label17, "Størrelsen på bredden indtil logoet i højre og venstre side");
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(16, 40);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(128, 16);
            this.label16.TabIndex = 0;
            this.label16.Text = "Top margin";
            this.ttxHoverInfo.SetToolTip(this.label16, "Afstanden fra toppen af rapporten ned til logoet");
            // 
            // cbxTopMarginCM
            // 
            this.cbxTopMarginCM.ItemHeight = 13;
            this.cbxTopMarginCM.Items.AddRange(new object[] {
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9"});
            this.cbxTopMarginCM.Location = new System.Drawing.Point(144, 32);
            this.cbxTopMarginCM.Name = "cbxTopMarginCM";
            this.cbxTopMarginCM.Size = new System.Drawing.Size(48, 21);
            this.cbxTopMarginCM.TabIndex = 2;
            this.cbxTopMarginCM.SelectedIndexChanged += new System.EventHandler(this.cbxTopMarginCM_SelectedIndexChanged);
            // 
            // tbxLogoFilePath
            // 
            this.tbxLogoFilePath.Location = new System.Drawing.Point(144, 8);
            this.tbxLogoFilePath.Name = "tbxLogoFilePath";
            this.tbxLogoFilePath.ReadOnly = true;
            this.tbxLogoFilePath.Size = new System.Drawing.Size(556, 20);
            this.tbxLogoFilePath.TabIndex = 1;
            this.tbxLogoFilePath.TabStop = false;
            this.ttxHoverInfo.SetToolTip(this.tbxLogoFilePath, "Angiver filstien hvor logoet bliver uploaded til SSRS fra");
            this.tbxLogoFilePath.TextChanged += new System.EventHandler(this.tbxLogoFilePath_TextChanged);
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(16, 8);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(128, 24);
            this.label15.TabIndex = 0;
            this.label15.Text = "Logo";
            this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ttxHoverInfo.SetToolTip(this.label15, "Indtast placeringen på det logo som ønskes benyttet i rapporten");
            // 
            // tpxDimensions
            // 
            this.tpxDimensions.Controls.Add(this.groupBox2);
            this.tpxDimensions.Controls.Add(this.lblDimensions);
            this.tpxDimensions.Controls.Add(this.clbDimensions);

            this.tpxDimensions.Location = new System.Drawing.Point(4, 22);
            this.tpxDimensions.Name = "tpxDimensions";
            this.tpxDimensions.Size = new System.Drawing.Size(728, 326);
            this.tpxDimensions.TabIndex = 7;
            this.tpxDimensions.Text = "Avanceret";
            this.tpxDimensions.ToolTipText = "Kan benyttes til at fravælge rapport dimensioner efter GARRORIO\'et er oprettet";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.chbOverwriteExistingDataSource);
            this.groupBox2.Controls.Add(this.label14);
            this.groupBox2.Controls.Add(this.cbxSetSSRSPolicies);
            this.groupBox2.Location = new System.Drawing.Point(16, 216);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(696, 104);
            this.groupBox2.TabIndex = 49;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Wizard adfærd";
            // 
            // chbOverwriteExistingDataSource
            // 
            this.chbOverwriteExistingDataSource.AutoSize = true;
            this.chbOverwriteExistingDataSource.Location = new System.Drawing.Point(8, 66);
            this.chbOverwriteExistingDataSource.Name = "chbOverwriteExistingDataSource";
            this.chbOverwriteExistingDataSource.Size = new System.Drawing.Size(365, 17);
            this.chbOverwriteExistingDataSource.TabIndex = 49;
            this.chbOverwriteExistingDataSource.Text = "Fælles datakilder til rapporterne overskrives med standard opsætningen.";
            this.chbOverwriteExistingDataSource.UseVisualStyleBackColor = true;
            this.chbOverwriteExistingDataSource.Visible = false;
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(8, 40);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(568, 23);
            this.label14.TabIndex = 48;
            this.label14.Text = "(Fjern check mark hvis du selv sætter rettighederne på rapportserveren)";
            // 
            // cbxSetSSRSPolicies
            // 
            this.cbxSetSSRSPolicies.Checked = true;
            this.cbxSetSSRSPolicies.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbxSetSSRSPolicies.Location = new System.Drawing.Point(8, 16);
            this.cbxSetSSRSPolicies.Name = "cbxSetSSRSPolicies";
            this.cbxSetSSRSPolicies.Size = new System.Drawing.Size(328, 32);
            this.cbxSetSSRSPolicies.TabIndex = 47;
            this.cbxSetSSRSPolicies.Text = "GARRORIO wizarden tilføjer &rollerne som angivet.";
            // 
            // lblDimensions
            // 
            this.lblDimensions.Location = new System.Drawing.Point(16, 8);
            this.lblDimensions.Name = "lblDimensions";
            this.lblDimensions.Size = new System.Drawing.Size(696, 16);
            this.lblDimensions.TabIndex = 0;
            this.lblDimensions.Text = "Afkrydset dimension medtages i rapporterne. Bemærk dimmensionsvalget gælder kun for" +
    "  ";
            // 
            // clbDimensions
            // 
            this.clbDimensions.CheckOnClick = true;
            this.clbDimensions.ColumnWidth = 200;
            this.clbDimensions.Location = new System.Drawing.Point(16, 24);
            this.clbDimensions.MultiColumn = true;
            this.clbDimensions.Name = "clbDimensions";
            this.clbDimensions.Size = new System.Drawing.Size(696, 169);
            this.clbDimensions.TabIndex = 2;
            this.ttxHoverInfo.SetToolTip(this.clbDimensions, "Afkrydset dimensioner medtages i rapporter. Dette er giver muligheden for at fjern" +
        "e \"tomme\" dimensioner ");
            // 
            // tpxRoller
            // 
            this.tpxRoller.Controls.Add(this.lvxSSRSUserRoles);
            this.tpxRoller.Controls.Add(this.label13);
            this.tpxRoller.Controls.Add(this.label12);
            this.tpxRoller.Controls.Add(this.label11);
            this.tpxRoller.Controls.Add(this.lvxSSRSAdminRoles);
            this.tpxRoller.Location = new System.Drawing.Point(4, 22);
            this.tpxRoller.Name = "tpxRoller";
            this.tpxRoller.Size = new System.Drawing.Size(728, 334);
            this.tpxRoller.TabIndex = 3;
            this.tpxRoller.Text = "Sikkerhed";
            // 
            // lvxSSRSUserRoles
            // 
            this.lvxSSRSUserRoles.CheckBoxes = true;
            this.lvxSSRSUserRoles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3,
            this.columnHeader5});
            this.lvxSSRSUserRoles.Enabled = false;
            this.lvxSSRSUserRoles.GridLines = true;
            this.lvxSSRSUserRoles.HideSelection = false;
            listViewItem18.Checked = true;
            listViewItem18.StateImageIndex = 1;
            this.lvxSSRSUserRoles.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem18});
            this.lvxSSRSUserRoles.Location = new System.Drawing.Point(16, 216);
            this.lvxSSRSUserRoles.Name = "lvxSSRSUserRoles";
            this.lvxSSRSUserRoles.Size = new System.Drawing.Size(704, 112);
            this.lvxSSRSUserRoles.TabIndex = 35;
            this.lvxSSRSUserRoles.TabStop = false;
            this.ttxHoverInfo.SetToolTip(this.lvxSSRSUserRoles, "Viser den standard rolle der tildeles til (AD) brugere, som har adgang til rapport" +
        "erne");
            this.lvxSSRSUserRoles.UseCompatibleStateImageBehavior = false;
            this.lvxSSRSUserRoles.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Rolle tildeling";
            this.columnHeader3.Width = 194;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Beskrivelse";
            this.columnHeader5.Width = 505;
            // 
            // label13
            // 
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(16, 8);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(704, 16);
            this.label13.TabIndex = 33;
            this.label13.Text = "Her kan du se hvilke SSRS folder/rapport rettigheder, der gives til windows brugern" +
    "e, som knyttes  en rapport eller folder";
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(16, 200);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(704, 16);
            this.label12.TabIndex = 32;
            this.label12.Text = "Almindelige brugere (Bemærk denne rolle tildeles automatisk hvis brugeren har adga" +
    "ng til data)";
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(16, 72);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(704, 16);
            this.label11.TabIndex = 31;
            this.label11.Text = "Rapport adminstrator (Bemærk denne rolle skal tildeles aktivt i rolle dialogen)";
            // 
            // lvxSSRSAdminRoles
            // 
            this.lvxSSRSAdminRoles.CheckBoxes = true;
            this.lvxSSRSAdminRoles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chxSSRSRoleName,
            this.chxSSRSRoleDesc});
            this.lvxSSRSAdminRoles.Enabled = false;
            this.lvxSSRSAdminRoles.GridLines = true;
            this.lvxSSRSAdminRoles.HideSelection = false;
            listViewItem19.Checked = true;
            listViewItem19.StateImageIndex = 1;
            this.lvxSSRSAdminRoles.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem19});
            this.lvxSSRSAdminRoles.Location = new System.Drawing.Point(16, 88);
            this.lvxSSRSAdminRoles.Name = "lvxSSRSAdminRoles";
            this.lvxSSRSAdminRoles.Size = new System.Drawing.Size(704, 112);
            this.lvxSSRSAdminRoles.TabIndex = 28;
            this.lvxSSRSAdminRoles.TabStop = false;
            this.ttxHoverInfo.SetToolTip(this.lvxSSRSAdminRoles, "Viser den adminstrator rolle der kan tildeles til (AD) brugere senere i rettighed" +
        "svinduet");
            this.lvxSSRSAdminRoles.UseCompatibleStateImageBehavior = false;
            this.lvxSSRSAdminRoles.View = System.Windows.Forms.View.Details;
            // 
            // chxSSRSRoleName
            // 
            this.chxSSRSRoleName.Text = "Rolle tildeling";
            this.chxSSRSRoleName.Width = 194;
            // 
            // chxSSRSRoleDesc
            // 
            this.chxSSRSRoleDesc.Text = "Beskrivelse";
            this.chxSSRSRoleDesc.Width = 505;
            // 
            // tpxConnections
            // 
            this.tpxConnections.Controls.Add(this.groupBox1);
            this.tpxConnections.Controls.Add(this.cbxDataSources);
            this.tpxConnections.Controls.Add(this.label29);
            this.tpxConnections.Location = new System.Drawing.Point(4, 22);
            this.tpxConnections.Name = "tpxConnections";
            this.tpxConnections.Size = new System.Drawing.Size(728, 334);
            this.tpxConnections.TabIndex = 4;
            this.tpxConnections.Text = "Data kilde";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tbxDataSourceDesc);
            this.groupBox1.Controls.Add(this.tbxDataSourceFolder);
            this.groupBox1.Controls.Add(this.lvxDataSourceCredentials);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.tbxDataSourceName);
            this.groupBox1.Controls.Add(this.tbxConnectionString);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(8, 32);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(712, 256);
            this.groupBox1.TabIndex = 46;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Valgte datakilde";
            // 
            // tbxDataSourceDesc
            // 
            this.tbxDataSourceDesc.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.tbxDataSourceDesc.Location = new System.Drawing.Point(144, 72);
            this.tbxDataSourceDesc.Multiline = true;
            this.tbxDataSourceDesc.Name = "tbxDataSourceDesc";
            this.tbxDataSourceDesc.ReadOnly = true;
            this.tbxDataSourceDesc.Size = new System.Drawing.Size(560, 48);
            this.tbxDataSourceDesc.TabIndex = 33;
            this.tbxDataSourceDesc.TabStop = false;
            // 
            // tbxDataSourceFolder
            // 
            this.tbxDataSourceFolder.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.tbxDataSourceFolder.Location = new System.Drawing.Point(144, 24);
            this.tbxDataSourceFolder.Name = "tbxDataSourceFolder";
            this.tbxDataSourceFolder.ReadOnly = true;
            this.tbxDataSourceFolder.Size = new System.Drawing.Size(560, 20);
            this.tbxDataSourceFolder.TabIndex = 28;
            this.tbxDataSourceFolder.TabStop = false;
            this.tbxDataSourceFolder.Text = "/[DatamartName]/[XMLDataSourceFolder]";
            // 
            // lvxDataSourceCredentials
            // 
            this.lvxDataSourceCredentials.CheckBoxes = true;
            this.lvxDataSourceCredentials.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader4});
            this.lvxDataSourceCredentials.Enabled = false;
            this.lvxDataSourceCredentials.HideSelection = false;
            listViewItem1.StateImageIndex = 0;
            listViewItem2.StateImageIndex = 0;
            listViewItem3.StateImageIndex = 0;
            listViewItem4.StateImageIndex = 0;
            this.lvxDataSourceCredentials.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2,
            listViewItem3,
            listViewItem4});
            this.lvxDataSourceCredentials.Location = new System.Drawing.Point(144, 168);
            this.lvxDataSourceCredentials.MultiSelect = false;
            this.lvxDataSourceCredentials.Name = "lvxDataSourceCredentials";
            this.lvxDataSourceCredentials.Size = new System.Drawing.Size(272, 80);
            this.lvxDataSourceCredentials.TabIndex = 39;
            this.lvxDataSourceCredentials.TabStop = false;
            this.lvxDataSourceCredentials.UseCompatibleStateImageBehavior = false;
            this.lvxDataSourceCredentials.View = System.Windows.Forms.View.SmallIcon;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Width = 120;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 16);
            this.label2.TabIndex = 29;
            this.label2.Text = "DataSource navn";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(8, 176);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(100, 16);
            this.label10.TabIndex = 42;
            this.label10.Text = "Credentials";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 72);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(128, 16);
            this.label3.TabIndex = 30;
            this.label3.Text = "DataSource beskrivelse";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbxDataSourceName
            // 
            this.tbxDataSourceName.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.tbxDataSourceName.Location = new System.Drawing.Point(144, 48);
            this.tbxDataSourceName.Name = "tbxDataSourceName";
            this.tbxDataSourceName.ReadOnly = true;
            this.tbxDataSourceName.Size = new System.Drawing.Size(560, 20);
            this.tbxDataSourceName.TabIndex = 31;
            this.tbxDataSourceName.TabStop = false;
            this.tbxDataSourceName.Text = "/[DatamartName]/[XMLDataSourceFolder]";
            // 
            // tbxConnectionString
            // 
            this.tbxConnectionString.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.tbxConnectionString.Location = new System.Drawing.Point(144, 120);
            this.tbxConnectionString.Multiline = true;
            this.tbxConnectionString.Name = "tbxConnectionString";
            this.tbxConnectionString.ReadOnly = true;
            this.tbxConnectionString.Size = new System.Drawing.Size(560, 48);
            this.tbxConnectionString.TabIndex = 22;
            this.tbxConnectionString.TabStop = false;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(8, 120);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(100, 16);
            this.label5.TabIndex = 23;
            this.label5.Text = "Connection string";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 16);
            this.label1.TabIndex = 27;
            this.label1.Text = "DataSource folder";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbxDataSources
            // 
            this.cbxDataSources.Location = new System.Drawing.Point(152, 8);
            this.cbxDataSources.Name = "cbxDataSources";
            this.cbxDataSources.Size = new System.Drawing.Size(400, 21);
            this.cbxDataSources.TabIndex = 1;
            this.ttxHoverInfo.SetToolTip(this.cbxDataSources, "Benyt denne til at vælge datakilde");
            this.cbxDataSources.SelectedIndexChanged += new System.EventHandler(this.cbxDataSources_SelectedIndexChanged);
            // 
            // label29
            // 
            this.label29.Location = new System.Drawing.Point(16, 8);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(100, 24);
            this.label29.TabIndex = 44;
            this.label29.Text = "Datakilde";
            this.label29.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tpxReports
            // 
            this.tpxReports.Location = new System.Drawing.Point(4, 22);
            this.tpxReports.Name = "tpxReports";
            this.tpxReports.Size = new System.Drawing.Size(728, 334);
            this.tpxReports.TabIndex = 2;
            this.tpxReports.Text = "Rapporter";
            this.tpxReports.Visible = false;
            // 
            // label_Heading
            // 
            this.label_Heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Heading.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label_Heading.Location = new System.Drawing.Point(8, 16);
            this.label_Heading.Name = "label_Heading";
            this.label_Heading.Size = new System.Drawing.Size(344, 32);
            this.label_Heading.TabIndex = 0;
            this.label_Heading.Text = "Opsætning af rapporter";
            // 
            // label_Explanation
            // 
            this.label_Explanation.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Explanation.Location = new System.Drawing.Point(8, 48);
            this.label_Explanation.Name = "label_Explanation";
            this.label_Explanation.Size = new System.Drawing.Size(768, 23);
            this.label_Explanation.TabIndex = 0;
            this.label_Explanation.Text = "Foretag opsætning af rapportserver:";
            this.label_Explanation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileOk += new System.ComponentModel.CancelEventHandler(this.openFileDialog1_FileOk);
            // 

            #endregion

            this.Controls.Add(this.label_Heading);
            this.Controls.Add(this.label_Explanation);
            this.Controls.Add(this.gbxCubeDBSetup);

            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "SSRSSetupDialog";
            this.Load += new System.EventHandler(this.SSRSSetupDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.errProvider)).EndInit();
            this.gbxCubeDBSetup.ResumeLayout(false);
            this.tcxRaports.ResumeLayout(false);
            this.tpxSetup.ResumeLayout(false);
            this.tpxSetup.PerformLayout();
            this.gbxExecutionUser.ResumeLayout(false);
            this.gbxExecutionUser.PerformLayout();
            this.tpxCustomizing.ResumeLayout(false);
            this.tpxCustomizing.PerformLayout();
            this.pnlPaper.ResumeLayout(false);
            this.pnlLogoRectangle.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbxLogo)).EndInit();
            this.tpxDimensions.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tpxRoller.ResumeLayout(false);
            this.tpxConnections.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);


        }
        #endregion

        #region UserDialog Implementation

        // Help methods for UserDialog impl!
        #region GetBoundData, BindData

        protected override void GetBoundData()
        {
            // The base values are gathered first, then this page's controls are added under their
            // own keys.
            base.GetBoundData();

            // DimensionList is refreshed from the check marks before the settings are saved.
            GetNamedDynamicSet();


            // Each control is passed to SetInfoData under a string key, and BindData reads the
            // same keys back. Renaming a key here means renaming it there too, or the stored value
            // is no longer found.
            base.SetInfoData("ConnectionString", tbxConnectionString);

            base.SetInfoData("cbxTopMarginCM", cbxTopMarginCM);
            base.SetInfoData("cbxTopMarginMM", cbxTopMarginMM);
            base.SetInfoData("cbxHeightCM", cbxHeightCM);
            base.SetInfoData("cbxHeightMM", cbxHeightMM);
            base.SetInfoData("cbxHorizotalMarginCM", cbxHorizotalMarginCM);
            base.SetInfoData("cbxHorizotalMarginMM", cbxHorizotalMarginMM);
            base.SetInfoData("cbxHorizontalPlacement", cbxHorizontalPlacement);
            base.SetInfoData("chbPreserveLogoSize", chbPreserveLogoSize);
            base.SetInfoData("tbxLogoFilePath", tbxLogoFilePath);

            // The keys keep the ReportService names even though the controls are named
            // PBIServiceUser. Existing stored data depends on these key strings.
            base.SetInfoData("tbxReportServiceUserLogin", tbxPBIServiceUserLogin);
            base.SetInfoData("tbxReportServiceUserName", tbxPBIServiceUserName);
            // This key holds the password in its stored, encrypted form.
            base.SetInfoData("StoredEncryptedtbxReportServiceUserPassword", tbxPBIServiceUserPassword); // enkrypted value
            base.SetInfoData("cbxSetSSRSPolicies", cbxSetSSRSPolicies);

            //folder og dso
            base.SetInfoData("FrontEndFolder", tbxRaportFolder);

            // overwrite existing storedobjects at folder=dso
            base.SetInfoData("chbOverwriteExistingDataSource", chbOverwriteExistingDataSource);

            // RootPath keeps everything up to and including the last '/'. For example, "/A/B"
            // gives "/A/". Text without a '/' gives an empty string.
            reportServiceHelper.RootPath = tbxRaportFolder.Text.Substring(0, tbxRaportFolder.Text.LastIndexOf('/') + 1);
        }

        // BindData------------------

        protected override void BindData()
        {
            // The base data is bound first, so GetInfoData has values before this page reads them.
            base.BindData();

            // This is the stored folder path. For example, "/Rapporter/Salg" gives the root name
            // "Salg". A value with no '/' is used whole.
            string rapportFolder = base.GetInfoData("FrontEndFolder");
            if (rapportFolder.LastIndexOf('/') > -1)
            {
                // Only the last path segment is kept as the root folder name. For example, "/A/B"
                // gives "B".
                rapportFolder = rapportFolder.Substring(rapportFolder.LastIndexOf('/') + 1);
            }
            // The root folder name is later handed to SSRSChooseFolder when the folder button is
            // pressed.
            _RootFolder = rapportFolder;

            // Fills the four collections. It must run before DimensionList is defaulted and before
            // the check list is built, because both read _Dimension.
            _stateController.GetDimensionsGenericLegalReport(this._Dimension, this._DimensionType, this._DynDims, this._ChoosenModuleIndex);

            // An empty DimensionList is filled with every dimension, so on first display all
            // dimensions start checked.
            if (DimensionList.Count == 0)
            {
                // The cast to string[] throws if any entry of _Dimension is not a string.
                DimensionList.AddRange((string[])_Dimension.ToArray(typeof(string)));
            }

            // Setting this text fires tbxRaportFolder_TextChanged, which copies the folder path
            // into the dimension label.
            base.GetInfoData("FrontEndFolder", tbxRaportFolder);

            base.GetInfoData("ConnectionString", tbxConnectionString);

            // If these loads change the combos, their handlers call DisplayLogoSettings. That
            // method does nothing unless the logo tab is selected.
            base.GetInfoData("cbxTopMarginCM", cbxTopMarginCM);
            base.GetInfoData("cbxTopMarginMM", cbxTopMarginMM);
            base.GetInfoData("cbxHeightCM", cbxHeightCM);
            base.GetInfoData("cbxHeightMM", cbxHeightMM);
            base.GetInfoData("cbxHorizotalMarginCM", cbxHorizotalMarginCM);
            base.GetInfoData("cbxHorizotalMarginMM", cbxHorizotalMarginMM);
            base.GetInfoData("cbxHorizontalPlacement", cbxHorizontalPlacement);
            base.GetInfoData("chbPreserveLogoSize", chbPreserveLogoSize);
            base.GetInfoData("tbxLogoFilePath", tbxLogoFilePath);

            base.GetInfoData("tbxReportServiceUserLogin", tbxPBIServiceUserLogin);
            base.GetInfoData("tbxReportServiceUserName", tbxPBIServiceUserName);
            // Loading a value with the "encrypted:" prefix fires the TextChanged handler, which
            // makes the box read-only.
            base.GetInfoData("StoredEncryptedtbxReportServiceUserPassword", tbxPBIServiceUserPassword); // enkrypted value

            // Stored logo paths may hold these placeholders; they are expanded to real folders
            // before the file is opened.
            tbxLogoFilePath.Text = tbxLogoFilePath.Text.Replace("[ExecutingAssemblyPath]", _ExecutingAssemblyPath);
            // The placeholders are replaced only after the stored path is loaded. Each one is
            // replaced on its own, so a path may use either placeholder.
            tbxLogoFilePath.Text = tbxLogoFilePath.Text.Replace("[StartUpFolder]", _StartUpFolder);
            base.GetInfoData("cbxSetSSRSPolicies", cbxSetSSRSPolicies);
            base.GetInfoData("chbOverwriteExistingDataSource", chbOverwriteExistingDataSource);


            StreamHelper streamHelper = new StreamHelper(AppDomain.CurrentDomain.BaseDirectory + "\\SSRS\\");
            try
            {
                Stream stream;
                // If the logo cannot be read, the error is only written to the console and the
                // preview stays empty.
                stream = File.OpenRead(this.tbxLogoFilePath.Text);
                // A separate Bitmap is built from the stream's image, so the preview does not
                // depend on the stream that is closed on the next line.
                this.pbxLogo.Image = new Bitmap(System.Drawing.Image.FromStream(stream));
                stream.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            // The list is cleared before it is filled, so calling BindData again does not
            // duplicate the dimensions.
            this.clbDimensions.Items.Clear();
            object[] dims =  (string[])this._Dimension.ToArray(typeof(string));
            this.clbDimensions.Items.AddRange(dims);
            // Only names that are both in DimensionList and among the listed dimensions get
            // checked; unknown names are ignored.
            foreach (string levelname in this.DimensionList)
            {
                if (this.clbDimensions.Items.Contains(levelname))
                {
                    // IndexOf returns the first match, so if a name appears twice in the list,
                    // only its first copy is checked.
                    this.clbDimensions.SetItemChecked(this.clbDimensions.Items.IndexOf(levelname), true);
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns true when the module is shared or is among the chosen modules of the named
        /// plugin.
        /// </summary>
        private bool IsPluginModuleChosen(string pluginName, string moduleName)
        {
            bool chosen = false;
            // Both names are lower-cased once here, so every comparison below ignores case.
            pluginName = pluginName.ToLower();
            moduleName = moduleName.ToLower();
            // The shared module counts as chosen for every plugin. Names are compared
            // case-insensitively.
            if (moduleName.ToLower() == _FAELLES_MODULE)
            {
                chosen = true;
            }
            else
            {
                // Walks the chosen plugins until one with a matching identity name contains the
                // module. The outer loop stops as soon as a match is found.
                foreach (ILDVPluginInfo garrorioPluginInfo in _chosenPluginInfos.ChosenPluginInfosAll)
                {
                    if (garrorioPluginInfo.IdentityName.ToLower() == pluginName)
                    {
                        foreach (ILDVPluginModuleInfo garrorioChosenModuleInfo in garrorioPluginInfo.ChosenPluginModulesInfos)
                        {
                            if (garrorioChosenModuleInfo.IdentityName.ToLower() == moduleName)
                            {
                                chosen = true;
                                break;
                            }
                        }

                        // Without this second break, the outer loop would keep scanning plugins
                        // after the module was already found.
                        if (chosen)
                        {
                            break;
                        }
                    }
                }
            }
            return chosen;
        }

        #region Start and End Display events

        public override void StartDisplay(GARRORIODialogDirection direction)
        {
            // The wait cursor covers the server folder check and the logo copy below.
            this.Cursor = Cursors.WaitCursor;
            base.StartDisplay(direction);
            // The setup group is disabled in InitializeComponent and only enabled once the page is
            // displayed.
            this.gbxCubeDBSetup.Enabled = true;
            // The server URL is appended directly after the colon with no separator.
            this.label_Explanation.Text = "Foretag opsætning af rapportserver:" + this.reportServiceHelper.URL;
            // Each display starts on the first tab, which holds the folder and the accept box.
            tcxRaports.SelectedIndex = 0;
            // Combining with an empty segment turns the folder text into the server path that
            // CheckFolderExist is asked about.
            string myFolder = this.reportServiceHelper.URLPathCombine(this.tbxRaportFolder.Text, "");
            // The accept box is enabled only when the target folder already exists on the server.
            // Its EnabledChanged handler also makes it visible.
            this.cbxAccept.Enabled = this.reportServiceHelper.CheckFolderExist(myFolder);

            //Check, if the chosen logo file is part of the prerequisitilde toointerface. If the logo is not in the plugin folder, any new version of the plugin will not contain the new logo.

            FileInfo fi = new FileInfo(this.tbxLogoFilePath.Text);
            // The copy target is the Logo folder beside the application. btnLoadLogo_Click uses
            // the same folder.
            string logoFolder = Path.Combine(Application.StartupPath, "Logo");

            // A logo outside the Logo folder under the startup path is copied there, replacing any
            // file with the same name, and the path box is pointed at the copy.
            if (fi.Exists && fi.DirectoryName.ToLower() != logoFolder.ToLower())
            {
                // The logo is not allready copied
                
                //create the logodirectory, if not exist
                if (!Directory.Exists(logoFolder)) Directory.CreateDirectory(logoFolder);

                // The variable now holds the full target file path. Unlike btnLoadLogo_Click, the
                // file name is kept unchanged here, without removing characters.
                logoFolder = Path.Combine(logoFolder, fi.Name);

                //copy to folder

                fi.CopyTo(logoFolder, true);
                // Changing the path fires tbxLogoFilePath_TextChanged, which redraws the preview
                // if the logo tab is showing.
                tbxLogoFilePath.Text = logoFolder;
                //Reset the current directory to the startup folder
                Directory.SetCurrentDirectory(Application.StartupPath);

            }
            this.Cursor = Cursors.Default;
        }

        public override void PreEndDisplay(GARRORIODialogDirection direction)
        {
            base.PreEndDisplay(direction);
            // Only forward moves copy the controls into the stored settings, via GetBoundData.
            if (direction == GARRORIODialogDirection.Forward)
            {
                // Settings are written back only when moving forward; going back discards edits
                // made on this page.
                GetBoundData();
            }
        }

        public override bool ValidateTermination(GARRORIODialogDirection direction)
        {
            // The base result is kept, and this page's checks can only turn it false.
            bool ok = base.ValidateTermination(direction);
            // Errors from an earlier attempt are cleared first, so only the problems found now are
            // shown.
            errProvider.SetError(this.cbxAccept, "");
            errProvider.SetError(this.clbDimensions, "");

            // Moving backward skips every check on this page and returns only the base result.
            if (direction == GARRORIODialogDirection.Forward)
            {
                // Existing reports would be overwritten, so moving forward is blocked until the
                // overwrite is accepted. The first tab is then shown.
                if (cbxAccept.Enabled && !cbxAccept.Checked)
                {
                    ok = false;
                    errProvider.SetError(cbxAccept, "Du skal angive, at det er ok, at overskrive eksisterende rapporter!");
                    this.tcxRaports.SelectedIndex = 0;
                }
                else if (this.clbDimensions.CheckedItems.Count == 0)
                {
                    // Because this is an else branch, only one of the two errors is reported at a
                    // time. The accept box is checked first.
                    ok = false;
                    errProvider.SetError(clbDimensions, "Du kan ikke fravælge alle dimensioner!");
                    // Index 2 is the "Avanceret" tab that holds the dimension list.
                    this.tcxRaports.SelectedIndex = 2;
                }
                // make sure all dyndim is choosen
                if (ok)
                {
                    // Each dynamic set must keep at least one checked level. The joined string is
                    // empty only when none of its levels is checked.
                    foreach (string key in this._DynDims.Keys)
                    {
                        // For example, a set with levels "A" and "B" where neither is checked
                        // joins to "" and blocks the move. If "B" is checked, the result is "B"
                        // and the move passes.
                        ArrayList array = (ArrayList)this._DynDims[key];
                        ArrayList checkedList = new ArrayList();

                        foreach (string levelname in array)
                        {
                            if (clbDimensions.CheckedItems.Contains(levelname)&& !checkedList.Contains(levelname))
                            {
                                checkedList.Add(levelname);
                            }
                        }
                        string listString = String.Join("#", (string[])checkedList.ToArray(typeof(string)));
                        if (listString == "")
                        {
                            ok = false;
                            errProvider.SetError(clbDimensions, "Du kan ikke fravælge alle " + key + " dimensioner!");
                            this.tcxRaports.SelectedIndex = 2;
                            break;
                        }
                    }
                }
            }
            // False when the base rejected the move, when overwriting was not accepted, when no
            // dimension is checked, or when a dynamic set has no checked level.
            return ok;
        }

        #endregion

        private void btnSSRSChooseFolder_Click(object sender, EventArgs e)
        {
            // The chooser receives the current folder, the root folder name from BindData and the
            // shared helper.
            chooseFolder = new SSRSChooseFolder(this.tbxRaportFolder.Text, this._RootFolder, this.reportServiceHelper);
            // A Form can only be added to another control's Controls when TopLevel is false. The
            // border is removed and the form fills the parent like a page.
            chooseFolder.TopLevel = false;
            chooseFolder.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            chooseFolder.Dock = System.Windows.Forms.DockStyle.Fill;
            chooseFolder.Visible = true;
            // Closing the chooser brings control back through chooseFolder_Closed, which restores
            // this page.
            chooseFolder.Closed += new EventHandler(chooseFolder_Closed);


            // Checked dimensions are saved to DimensionList and to the info data before this page
            // is removed, so they can be restored when the folder chooser closes.
            GetNamedDynamicSet();
            // This collects the same per-set checked levels as ValidateTermination, but stores
            // them under prefixed keys instead of validating them.
            foreach (string key in this._DynDims.Keys)
            {
                ArrayList array = (ArrayList)this._DynDims[key];
                ArrayList checkedList = new ArrayList();

                foreach (string levelname in array)
                {

                    if (clbDimensions.CheckedItems.Contains(levelname)&& !checkedList.Contains(levelname))
                    {
                        checkedList.Add(levelname);
                    }

                }
                // Each dynamic set is stored under the DynamicSet: prefix followed by its key.
                base.SetInfoData(DatamartDynamicSetPrefix + key, checkedList);
            }
            // The parent is kept so chooseFolder_Closed can swap this page back in.
            parentControl = this.Parent;
            // The page is taken out of its parent so that the chooser can take its place.
            parentControl.Controls.Remove(this);
            // The folder chooser is shown in place of this page, inside the same parent.
            parentControl.Controls.Add(chooseFolder);
        }

        private void chooseFolder_Closed(object sender, EventArgs e)
        {

            // Only an OK result changes the folder. On any other result the folder stays the same,
            // but the check marks below are still rebuilt.
            if (chooseFolder.DialogResult == DialogResult.OK)
            {
                this.tbxRaportFolder.Text = chooseFolder.SelectedPath;
                // The chooser reports whether the chosen folder needs an overwrite acceptance.
                // Setting Enabled also updates the visibility through cbxAccept_EnabledChanged.
                this.cbxAccept.Enabled = chooseFolder.Accept;
                // A new folder needs a fresh acceptance, so the check is cleared even when
                // overwriting is still required.
                this.cbxAccept.Checked = false;
                // Refreshes the data source fields, because they are derived from the new report
                // folder.
                checkDataSources((DataSource)this.cbxDataSources.SelectedItem);
            }
            // The check marks are rebuilt from DimensionList, which was saved before the chooser
            // opened.
            for (int i = 0; i < this.clbDimensions.Items.Count; i++)
            {
                // Every mark is cleared first, so items missing from DimensionList end up
                // unchecked.
                this.clbDimensions.SetItemChecked(i, false);
            }
            foreach (string levelname in this.DimensionList)
            {
                if (this.clbDimensions.Items.Contains(levelname))
                {
                    this.clbDimensions.SetItemChecked(this.clbDimensions.Items.IndexOf(levelname), true);
                }
            }
            // Reverses the swap made in btnSSRSChooseFolder_Click, so the page returns to the same
            // parent.
            parentControl.Controls.Remove(chooseFolder);
            parentControl.Controls.Add(this);
        }

        private void tbxRaportFolder_TextChanged(object sender, EventArgs e)
        {
            this.lblDimensions.Text =  "Afkrydset dimension medtages i rapporterne. Bemærk dimmensionsvalget gælder kun for " + this.tbxRaportFolder.Text;
        }
        private void cbxAccept_EnabledChanged(object sender, EventArgs e)
        {
            // The overwrite-data-source option is shown only while overwriting existing reports is
            // possible.
            cbxAccept.Visible = cbxAccept.Enabled;
            chbOverwriteExistingDataSource.Visible = cbxAccept.Enabled;
        }

        private void tvxFileFolders_AfterSelect(object sender, TreeViewEventArgs e)
        {

        }

        /// <summary>
        /// A placeholder used until BindData replaces it with the last segment of the stored
        /// folder.
        /// </summary>
        private String _RootFolder = "[datamartName]";

        #endregion

        /// <summary>
        /// Shows the data source folder, name and description for the current report folder, and
        /// reads the connection string and credential mode from the server when the source exists.
        /// </summary>
        private void checkDataSources(DataSource ds)
        {
            // The data source lives in a "Datakilder" subfolder of the report folder and is named
            // "GARRORIO-" followed by the datamart name.
            String rapportFolder = this.reportServiceHelper.URLPathCombine(tbxRaportFolder.Text, "Datakilder");
            // For example, a datamart named "Salg" gives the data source name "GARRORIO-Salg".
            string dataSourceName = "GARRORIO-[DatamartNavn]";
            dataSourceName = dataSourceName.Replace("[DatamartNavn]", this._stateController.DataWarehouseInfo.DataWarehouseDMName);


            this.tbxDataSourceFolder.Text = rapportFolder;
            this.tbxDataSourceName.Text = dataSourceName;
            this.tbxDataSourceDesc.Text = "Datakilde til GARRORIO datamart [DatamartNavn]";
            this.tbxDataSourceDesc.Text = this.tbxDataSourceDesc.Text.Replace("[DatamartNavn]", this._stateController.DataWarehouseInfo.DataWarehouseDMName);

            // The connection string is read only when both the folder and the data source exist.
            // Otherwise the box keeps its previous text.
            if (this.reportServiceHelper.CheckFolderExist(rapportFolder) && reportServiceHelper.CheckExist(ReportService.ItemTypeEnum.DataSource, rapportFolder, dataSourceName))
            {
                var dsDef = this.reportServiceHelper.ReadDataSource(rapportFolder, dataSourceName);
                this.tbxConnectionString.Text = dsDef.ConnectString;
            }
            // All credential items are unchecked and greyed first, so only the mode set below
            // stays checked.
            foreach (ListViewItem item in this.lvxDataSourceCredentials.Items)
            {
                    item.Checked = false;
                    item.BackColor = SystemColors.Control;
            }
            if (!chbOverwriteExistingDataSource.Checked)
            {
                // Here the folder is looked up by its full path with an empty parent, while the
                // data source is looked up inside that folder.
                if (reportServiceHelper.CheckExist(ReportService.ItemTypeEnum.Folder,"",rapportFolder) && reportServiceHelper.CheckExist(ReportService.ItemTypeEnum.DataSource,rapportFolder, dataSourceName))
                {
                    var dsDef = this.reportServiceHelper.ReadDataSource(rapportFolder, dataSourceName);
                    this.tbxConnectionString.Text = dsDef.ConnectString;
                    // CredentialRetrieval is used as an index into lvxDataSourceCredentials. The
                    // four items added in InitializeComponent must stay in the same order as that
                    // enum.
                    this.lvxDataSourceCredentials.Items[(int)dsDef.CredentialRetrieval].Checked = true;

                }

            }
            else
            {
                // When the data source is to be overwritten, the first credential item is checked
                // as the default.
                lvxDataSourceCredentials.Items[0].Checked = true;
            }


        }

        /// <summary>
        /// Refreshes the data source fields from the current selection.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            checkDataSources((DataSource)this.cbxDataSources.SelectedItem);
        }



        /// <summary>
        /// Draws the logo preview on the paper panel from the margin, height, placement and
        /// preserve-size settings.
        /// </summary>
        private void DisplayLogoSettings()
        {
            // The preview depends on the laid-out panels of the logo tab, so nothing is drawn
            // while another tab is selected.
            if (this.tcxRaports.SelectedTab != null && this.tcxRaports.SelectedTab.Name == "tpxCustomizing")
            {
                try
                {
                    // displayed paper width corresponds to A4 width (210 mm) in pixels
                    decimal factor = _CM2PX * (this.pnlPaper.Width / 793.7007874110M);
                    // decimal.Parse throws on an empty or non-numeric combo text. The catch below
                    // then leaves the preview as it was, so an unset margin or height shows no
                    // change.
                    int _topMargin = decimal.ToInt32((decimal.Parse(this.cbxTopMarginCM.Text) + decimal.Parse(this.cbxTopMarginMM.Text) * 0.1M) * factor);
                    // The same centimetre-plus-tenths formula as the top margin. For example, with
                    // a 704 px paper panel the factor is 704 / 21 ≈ 33.52 px per cm, so 1 cm 5 mm
                    // gives 1.5 × 33.52 = 50.29, which ToInt32 truncates to 50 px.
                    int _horMargin = decimal.ToInt32((decimal.Parse(this.cbxHorizotalMarginCM.Text) + decimal.Parse(this.cbxHorizotalMarginMM.Text) * 0.1M) * factor);
                    // The logo height uses the same formula and factor as the margins.
                    int _height = decimal.ToInt32((decimal.Parse(this.cbxHeightCM.Text) + decimal.Parse(this.cbxHeightMM.Text) * 0.1M) * factor);

                    // The rectangle starts at the horizontal margin from the left edge and at the
                    // top margin from the paper top.
                    this.pnlLogoRectangle.Location = new Point(_horMargin, _topMargin);
                    // The horizontal margin is applied on both sides, so the rectangle width is
                    // the paper width minus twice the margin.
                    this.pnlLogoRectangle.Width = this.pnlPaper.Width - 2 * _horMargin;
                    // The logo stays hidden unless an image is loaded and placed below.
                    this.pbxLogo.Visible = false;
                    //maksimal størrelse
                    this.pbxLogo.SizeMode = PictureBoxSizeMode.AutoSize;
                    // A path ending in a backslash names a folder, not a file, so no image is
                    // loaded.
                    if (this.tbxLogoFilePath.Text != "" && !this.tbxLogoFilePath.Text.EndsWith("\\"))
                    {
                        Stream stream;
                        // If the file cannot be opened or read, the catch below leaves the logo
                        // hidden.
                        stream = File.OpenRead(this.tbxLogoFilePath.Text);
                        this.pbxLogo.Image = new Bitmap(System.Drawing.Image.FromStream(stream));
                        stream.Close();

                        // Keeps the logo's aspect ratio at the chosen height. For example, a
                        // 300x100 image at a height of 50 px becomes 150 px wide.
                        int _width = decimal.ToInt32((decimal)(this.pbxLogo.Image.Width * _height) / (decimal)this.pbxLogo.Image.Height);
                        // The rectangle is as tall as the chosen logo height, whether or not the
                        // image is later shrunk.
                        this.pnlLogoRectangle.Height = _height;
                        this.pbxLogo.SizeMode = PictureBoxSizeMode.StretchImage;
                        if (!this.chbPreserveLogoSize.Checked)
                        {
                            this.pbxLogo.Height = _height;
                            this.pbxLogo.Width = _width;
                        }
                        else
                        {

                            // With preserve checked, each side is the smaller of the target size
                            // and the image's natural size scaled to the preview. The logo is
                            // therefore only ever shrunk, never enlarged.
                            this.pbxLogo.Height = (int)Math.Min(_height, (decimal)this.pbxLogo.Image.Size.Height * (this.pnlPaper.Width / 793.7007874110M));
                            // For example, a 240x120 image on a 704 px panel scales by 704 / 793.7
                            // ≈ 0.887 to about 212x106. With a target of 150x50, the result is
                            // 150x50; with a target of 400x200, it stays 212x106.
                            this.pbxLogo.Width = (int)Math.Min(_width, (decimal)this.pbxLogo.Image.Size.Width * (this.pnlPaper.Width / 793.7007874110M));

                        }

                        // A SelectedIndex of -1, with no placement chosen, matches none of the
                        // three branches, so the logo keeps its previous location.
                        if (this.cbxHorizontalPlacement.SelectedIndex == 0)
                        {
                            this.pbxLogo.Location = new Point(0, 0);
                        }
                        if (this.cbxHorizontalPlacement.SelectedIndex == 1)
                        {
                            // For example, a 640 px rectangle and a 150 px logo give a left
                            // position of (640 − 150) / 2 = 245.
                            this.pbxLogo.Location = new Point((int)((decimal)(pnlLogoRectangle.Width - pbxLogo.Width) / 2.0M), 0);
                        }
                        if (this.cbxHorizontalPlacement.SelectedIndex == 2)
                        {
                            // The extra pixel keeps the right border of the picture box inside the
                            // rectangle.
                            this.pbxLogo.Location = new Point(pnlLogoRectangle.Width - (pbxLogo.Width + 1), 0);
                        }

                        // The logo is shown only after its size and position are set, so it never
                        // appears at a stale position.
                        this.pbxLogo.Visible = true;

                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }
        private void btnLoadLogo_Click(object sender, EventArgs e)
        {
            //open a file dialog
            openFileDialog1.Title = "Find Logo";
            // Only bitmap, JPEG, GIF, PNG and TIFF files are offered.
            openFileDialog1.Filter = "Logo Filer(*.bmp;*.jpg;*.gif;*.png;*.tif)|*.BMP;*.JPG;*.GIF;*.PNG;*.TIF";
            
            // FileOk fires inside ShowDialog before the path box changes, so that preview still
            // uses the old path. Setting the text below redraws it with the new one.
            if(openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                //If we reach this point, the user has allready selected en valid logo filename. 

                //move the file to the prerequisitilde for interface - logo folder
                //this file will be zipped together with other files, and loadet
                //when customer loades the plugin via the interface
                FileInfo fi = new FileInfo(openFileDialog1.FileName);

                //hvis logodirectory, ikke eksisterer oprett biblioteket
                string logoFolder = Path.Combine(Application.StartupPath, "Logo");
                
                //create the logodirectory, if not exist
                if (!Directory.Exists(logoFolder)) Directory.CreateDirectory(logoFolder);

                //Replace unwanted characters
                var sanitisedFileName = Regex.Replace(fi.Name, @"[^a-zA-ZæøåÆØÅ0-9_\.\-]", "");

                // The name is cleaned of characters outside the allowed set. For example, "my logo
                // (1).png" becomes "mylogo1.png".
                logoFolder = Path.Combine(logoFolder, sanitisedFileName);

                //copy the file, only if the logo i allready copied to prerequisitelde for interface - logo directory
                if (logoFolder.ToLower() != openFileDialog1.FileName.ToLower())
                {
                    // Paths are compared case-insensitively. A file that already sits at the
                    // target path is not copied onto itself, and an existing copy with the same
                    // name is overwritten.
                    fi.CopyTo(logoFolder, true);
                }
                
                tbxLogoFilePath.Text = logoFolder;
            }
           
            //Reset the current directory to the startup folder
            Directory.SetCurrentDirectory(Application.StartupPath);

            openFileDialog1.Dispose();
        }

        /// <summary>
        /// Every logo setting change, whether the margins, height, placement, preserve-size flag or
        /// path, goes through DisplayLogoSettings, which redraws the whole preview from all
        /// controls.
        /// </summary>
        private void cbxTopMarginMM_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.DisplayLogoSettings();
        }

        private void cbxTopMarginCM_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.DisplayLogoSettings();
        }

        private void btnTestLogo_Click(object sender, EventArgs e)
        {
            this.DisplayLogoSettings();
        }

        private void pbxLogo_Click(object sender, EventArgs e)
        {
            this.DisplayLogoSettings();
        }

        private void openFileDialog1_FileOk(object sender, CancelEventArgs e)
        {
            this.DisplayLogoSettings();
        }

        private void tbxLogoFilePath_TextChanged(object sender, EventArgs e)
        {
            this.DisplayLogoSettings();
        }

        private void chbPreserveLogoSize_CheckedChanged(object sender, EventArgs e)
        {
            this.DisplayLogoSettings();
        }

        private void cbxHorizontalPlacement_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.DisplayLogoSettings();
        }

        private void cbxHeightCM_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.DisplayLogoSettings();
        }

        private void cbxHeightMM_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.DisplayLogoSettings();
        }

        private void cbxHorizotalMarginCM_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.DisplayLogoSettings();
        }

        private void cbxHorizotalMarginMM_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.DisplayLogoSettings();
        }

        private void tcxRaports_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The preview is recalculated only when the logo tab is shown, because it depends on
            // the laid-out panel widths.
            if (this.tcxRaports.SelectedTab.Name == "tpxCustomizing")
            {
                this.DisplayLogoSettings();
            }
        }

        private void cbxDataSources_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Refreshes the data source fields from the newly selected item.
            checkDataSources((DataSource)this.cbxDataSources.SelectedItem);
        }

        private void GetNamedDynamicSet()
        {

            // Clearing and refilling the list changes the caller's list, because it is the same
            // object passed to the constructor.
            this.DimensionList.Clear();
            // DimensionList is replaced with the checked items, in list order.
            foreach (string levelname in this.clbDimensions.CheckedItems)
            {
                this.DimensionList.Add(levelname);
            }

        }

        private void SSRSSetupDialog_Load(object sender, EventArgs e)
        {
            // Redraws the tab control once the page has loaded.
            this.tcxRaports.Refresh();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The picker allows a single user to be chosen from any location and starts in the
            // joined domain.
            var dialog = new DirectoryObjectPickerDialog
            {
                AllowedObjectTypes = ObjectTypes.Users,
                DefaultObjectTypes = ObjectTypes.Users,
                AllowedLocations = Locations.All,
                DefaultLocations = Locations.JoinedDomain,
                MultiSelect = false,
                ShowAdvancedView = false
            };
            // The using block disposes the picker once the selection has been read.
            using (dialog)
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    foreach (DirectoryObject result in dialog.SelectedObjects)
                    {
                        // Only user objects are accepted; any other selected object is ignored.
                        if (result.SchemaClassName == "user") // Only show users, since group membership cannot be read this way
                        {
                            // The UPN is translated to the down-level login form.
                            this.tbxPBIServiceUserLogin.Text = NameTranslator.TranslateUpnToDownLevel(result.Upn);
                            // The display name goes into a hidden box, but it is still stored
                            // through SetInfoData together with the login.
                            this.tbxPBIServiceUserName.Text = result.Name;
                            // The password is cleared so that it cannot be paired with a different
                            // user.
                            tbxPBIServiceUserPassword.Text = String.Empty;

                        }
                    }

                }
            }
        }

        private void textBox1_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking the read-only login box clears it, since only the picker can fill it
            // again.
            this.tbxPBIServiceUserLogin.Text = "";
        }

        private void tbxPBIServiceUserPassword_TextChanged(object sender, EventArgs e)
        {
            // A value with the "encrypted:" prefix is a stored, encrypted password. It is kept
            // read-only until a double-click clears it.
            if (this.tbxPBIServiceUserPassword.Text.ToLower().StartsWith("encrypted:"))
                this.tbxPBIServiceUserPassword.ReadOnly = true;
            else
                this.tbxPBIServiceUserPassword.ReadOnly = false;
        }

        private void tbxPBIServiceUserPassword_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Clearing the text fires the TextChanged handler, which makes the box editable again
            // so a new password can be typed.
            this.tbxPBIServiceUserPassword.Text = String.Empty;
        }
    }
}
