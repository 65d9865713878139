/*
 * A modal dialog in which the user either picks an existing EDV database or names a new one, and
 * sets data files, log files and database options for that EDV and for a datamart, all held in one
 * IDataWarehouseInfo. The constructor reads the version flag of each EDV in the given list and
 * lists only those compatible with Configuration.HardVersion. The caller must then set
 * DataWarehouseInfo, whose setter hands the info's file collections to four DatabaseFileControl
 * instances and adds defaults to empty lists. Load binds the options, picks the radio state and
 * only then attaches the name-cleaning handler. OK runs Validate, checking EDV files (for a new
 * EDV) before datamart files, and copies screen state into the info through GetBoundData only when
 * both checks pass.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;

namespace GARRORIO.InternalPlugins.Common.CreateDatabase
{
    /// <summary>
    /// Summary description for CreateDatabaseForm.
    /// </summary>
    public class CreateDatabaseForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// The candidate databases given to the constructor; each entry is cast to ISQLDatabase
        /// while the EDV combo is filled.
        /// </summary>
        private System.Collections.IList _databases;
        /// <summary>
        /// Gets or sets the DataWarehouseInfo property. 
        /// When setting the DataWarehouseInfo property the defaults are
        /// set at to ensure, that there is at least one datafile and one logfile
        /// in both the DM and the EDV.
        /// </summary>
        private IDataWarehouseInfo _dataWarehouseInfo;
        private System.Windows.Forms.Label label_Heading;
        private System.Windows.Forms.Label label_Level;
        /// <summary>
        /// These four default file infos are stored by the constructor and handed to the file
        /// controls as their defaults; CheckDefaultDatabaseFiles puts them into any of the info's
        /// file lists that is empty.
        /// </summary>
        private IDatabaseFileInfo _defaultDMDataFileInfo;
        private IDatabaseFileInfo _defaultDMLogFileInfo;
        private IDatabaseFileInfo _defaultEDVDataFileInfo;
        private IDatabaseFileInfo _defaultEDVLogFileInfo;
        /// <summary>
        /// Never null once the constructor returns; the same instance is given to all four file
        /// controls.
        /// </summary>
        private ISQLServerInfo _sQLServerInfo;
        private System.Windows.Forms.Button button_OK;
        private System.Windows.Forms.Button button_Annuller;
        /// <summary>
        /// The two controls without EDV in their name hold the datamart files and the two with EDV
        /// hold the EDV files; Validate always checks a data control together with the log control
        /// of the same database.
        /// </summary>
        private DatabaseFileControl databaseFileDataFileControl;
        private DatabaseFileControl databaseFileLogFileControl;
        private DatabaseFileControl databaseFileEDVDataFileControl;
        private DatabaseFileControl databaseFileEDVLogFileControl;
        private System.Windows.Forms.GroupBox gbxChooseEDV;
        /// <summary>
        /// Holds plain name strings of the compatible EDVs, added only in the constructor;
        /// GetBoundData stores the selected item's ToString as SelectedEDVName.
        /// </summary>
        private System.Windows.Forms.ComboBox cbbChooseEDV;
        /// <summary>
        /// Name for a new EDV; its TextChanged handler is attached at the end of Load and cleans
        /// the text and pushes it to both EDV file controls.
        /// </summary>
        private System.Windows.Forms.TextBox tbxNewEDVname;
        private GroupBox gbxDataBaseOptions;
        private TabPage tpxEDV;
        /// <summary>
        /// The outer tab control with one page for the EDV and one for the datamart; Load always
        /// opens it on the EDV page.
        /// </summary>
        private TabControl tcxConfig;
        private TabPage tpxDatamart;
        /// <summary>
        /// Holds the EDV data file, log file and options pages; it is hidden while an existing EDV
        /// is chosen.
        /// </summary>
        private TabControl tabEDVControl;
        private TabPage tabPage_EDVDataFile;
        private GroupBox groupBox_EDVDatafileSetup;
        private TabPage tabPage_EDVLogFile;
        private TabPage tabPage_EDVOptions;
        private GroupBox groupBox_EDVSettings;
        private CheckBox checkBox_EDVQuotedIdentifiers;
        private CheckBox checkBox_EDVAutoCreateStatistics;
        private CheckBox checkBox_EDVAutoShrink;
        private CheckBox checkBox_EDVAutoClose;
        private CheckBox checkBox_EDVCrosDatabaseChaining;
        private CheckBox checkBox_EDVTornPagesDetection;
        private CheckBox checkBox_EDVAutoUpdateStatistics;
        private CheckBox checkBox_EDVRecursiveTriggers;
        private CheckBox checkBox_EDVANSI;
        private GroupBox groupBox_EDVRecovery;
        private Label label_EDVModel;
        private ComboBox comboBox_EDVRecoveryModel;
        /// <summary>
        /// This TabControl holds the datamart data file, log file and options pages, shown under
        /// the datamart page.
        /// </summary>
        private TabControl tabPage_DVLogFile;
        private TabPage tabPage_DataFile;
        private GroupBox groupBox_DatafileSetup;
        private Label lblChooseDatamart;
        private Label lblDatamartName;
        private GroupBox groupBox_LogfilSetup;
        private GroupBox groupBox_EDVLogfilSetup;
        private TabPage tabPage_LogFile;
        private TabPage tabPage_Options;
        private GroupBox groupBox_Settings;
        private CheckBox checkBox_QuotedIdentifiers;
        private CheckBox checkBox_AutoCreateStatistics;
        private CheckBox checkBox_AutoShrink;
        private CheckBox checkBox_AutoClose;
        private CheckBox checkBox_CrosDatabaseChaining;
        private CheckBox checkBox_TornPagesDetection;
        private CheckBox checkBox_AutoUpdateStatistics;
        private CheckBox checkBox_RecursiveTriggers;
        private CheckBox checkBox_ANSI;
        private GroupBox groupBox_Recovery;
        private Label label_Model;
        private ComboBox comboBox_RecoveryModel;
        private GroupBox gbxChooseDatamart;
        /// <summary>
        /// Both radio buttons sit in gbxChooseEDV, so checking one unchecks the other; both
        /// CheckedChanged events lead to handleCheckEDVChanged.
        /// </summary>
        private RadioButton rbxNewEDV;
        private RadioButton rbxChooseEDV;
        /// <summary>
        /// Its click handler, button1_Click, sends the datamart name from lblDatamartName to both
        /// datamart file controls.
        /// </summary>
        private Button btnRefeshDataFile;
        private bool _automode;
        private bool _listOnlyLatestEDVS;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Only EDV databases whose version fits Configuration.HardVersion are put in the combo.
        /// DataWarehouseInfo must still be set before the form is shown.
        /// </summary>
        public CreateDatabaseForm(System.Collections.IList databases,
            IDatabaseFileInfo defaultEDVDataFileInfo, IDatabaseFileInfo defaultEDVLogFileInfo,
            IDatabaseFileInfo defaultDMDataFileInfo, IDatabaseFileInfo defaultDMLogFileInfo,
            ISQLServerInfo sQLServerInfo, bool automode, bool listOnlyLatestEDVS)
        {
            // Must run first: the loop below adds to cbbChooseEDV and the later lines set
            // properties on the file controls, all of which are created here.
            InitializeComponent();

            _automode = automode;
            _listOnlyLatestEDVS = listOnlyLatestEDVS;
            _databases = databases;
                // A null list throws here, and every entry is cast to ISQLDatabase, so another
                // type throws InvalidCastException. The queries run before the null check on
                // sQLServerInfo below, and any exception from them leaves the constructor.
                foreach (ISQLDatabase database in _databases)

                {
                    // Databases of other types are neither queried nor listed.
                    if (database.DataWareHouseType == DataWareHouseType.EDV)
                    {
                        // do this ONLY for EDV's!!! versionstjek
                        var hardcodedVersion = Configuration.HardVersion;
                        // Both values start empty, so an EDV whose query returns no rows keeps ""
                        // and is skipped by the IsNullOrEmpty test below.
                        string versionOnEDV = "";
                        string hotfixOnEDV = "";
                        // The "#Flag#" placeholder in the query template is replaced with the flag
                        // name to read.
                        var EDVversionDT = database.ExecuteWithResults(Const.SQL_HENT_FLAG_PARAM.Replace("#Flag#", "Version"));
                        var EDVhotfixDT = database.ExecuteWithResults(Const.SQL_HENT_FLAG_PARAM.Replace("#Flag#", "Hotfix"));

                        // Each row overwrites the previous value, so the last row wins. With no
                        // rows the version stays "".
                        foreach (DictionaryEntry de in EDVversionDT)
                        {
                            // Each entry's value must be a Hashtable keyed by column name; any
                            // other value makes ExtHT null and the lookup on the next line throws.
                            var ExtHT = de.Value as Hashtable;
                            // If the column is missing or not a string, the value becomes null.
                            // The IsNullOrEmpty test below then leaves the EDV out of the list.
                            versionOnEDV = ExtHT["FlagVarcharVaerdi"] as string;
                        }
                        foreach (DictionaryEntry de in EDVhotfixDT)
                        {
                            var ExtHT = de.Value as Hashtable;
                            hotfixOnEDV = ExtHT["FlagVarcharVaerdi"] as string;
                        }

                        // hotfix from DW
                        var hardcodedMajorMinor = hardcodedVersion.Substring(0, hardcodedVersion.LastIndexOf("."));
                        // Both parts are cut at the last dot: for a HardVersion of "10.3.12" the
                        // part before is "10.3" and this line takes "12". A HardVersion without
                        // any dot makes the Substring call above throw
                        // ArgumentOutOfRangeException.
                        var hardcodedHotfix = hardcodedVersion.Substring(hardcodedMajorMinor.Length+1);

                        // An EDV with an empty or missing version flag is never listed.
                        if (!String.IsNullOrEmpty(versionOnEDV))
                        {
                            // hotfix from EDV
                            var HFEDV = versionOnEDV.Substring(versionOnEDV.LastIndexOf(".")+1);


                        // An EDV is offered only when its version starts with the same major.minor
                        // as Configuration.HardVersion and its hotfix is not newer. For example,
                        // with HardVersion "4.2.7" an EDV at "4.2.5" or "4.2.7" is listed, but
                        // "4.2.8" or "4.3.1" is not.
                        if (versionOnEDV == hardcodedMajorMinor + "." + HFEDV && (hardcodedHotfix.Length > HFEDV.Length || (hardcodedHotfix.Length == HFEDV.Length && string.CompareOrdinal(hardcodedHotfix, HFEDV) >= 0)))
                        {


                            // Hotfixes are compared as digit strings: a longer one counts as
                            // larger, and equal lengths compare character by character. So with a
                            // HardVersion hotfix of "10" an EDV at hotfix "9" is listed, but with
                            // "9" an EDV at "10" is not. A leading zero adds to the length, so
                            // "07" counts as larger than "9".
                            cbbChooseEDV.Items.Add(database.Name);
                        }
                        }
                        //end check
                    }
                }

            // A null server info is rejected. Every file control needs it.
            if (sQLServerInfo == null)
            {
                // Nothing has been stored in the fields yet when this throws, though the EDV
                // queries above have already run.
                throw new GARRORIO.Common.Exceptions.SystemException("CreateDatabaseForm kan ikke kaldes med sQLServerInfo == null");
            }

            _sQLServerInfo = sQLServerInfo;
            // CheckDefaultDatabaseFiles reads these fields from the DataWarehouseInfo setter, so
            // that setter works only on a constructed form.
            _defaultDMDataFileInfo = defaultDMDataFileInfo;
            _defaultDMLogFileInfo = defaultDMLogFileInfo;
            _defaultEDVDataFileInfo = defaultEDVDataFileInfo;
            _defaultEDVLogFileInfo = defaultEDVLogFileInfo;

            //Set SqlServeInfo property for every DataBaseFileControl on form
            this.databaseFileDataFileControl.SQlServerInfo = _sQLServerInfo;
            this.databaseFileLogFileControl.SQlServerInfo = _sQLServerInfo;
            this.databaseFileEDVDataFileControl.SQlServerInfo = _sQLServerInfo;
            this.databaseFileEDVLogFileControl.SQlServerInfo = _sQLServerInfo;


            //Set defaults
            this.databaseFileDataFileControl.DefaultDatabaseFileInfo = _defaultDMDataFileInfo;
            this.databaseFileLogFileControl.DefaultDatabaseFileInfo = _defaultDMLogFileInfo;
            this.databaseFileEDVDataFileControl.DefaultDatabaseFileInfo = _defaultEDVDataFileInfo;
            this.databaseFileEDVLogFileControl.DefaultDatabaseFileInfo = _defaultEDVLogFileInfo;


        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases the designer container; a finalizer call leaves
            // managed objects alone.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // The base Form disposes its child controls, including the four file controls.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabEDVControl = new System.Windows.Forms.TabControl();
            this.tabPage_EDVDataFile = new System.Windows.Forms.TabPage();
            this.groupBox_EDVDatafileSetup = new System.Windows.Forms.GroupBox();
            this.databaseFileEDVDataFileControl = new GARRORIO.InternalPlugins.Common.CreateDatabase.DatabaseFileControl();
            this.tabPage_EDVLogFile = new System.Windows.Forms.TabPage();
            this.groupBox_EDVLogfilSetup = new System.Windows.Forms.GroupBox();
            this.databaseFileEDVLogFileControl = new GARRORIO.InternalPlugins.Common.CreateDatabase.DatabaseFileControl();
            this.tabPage_EDVOptions = new System.Windows.Forms.TabPage();
            this.groupBox_EDVSettings = new System.Windows.Forms.GroupBox();
            this.checkBox_EDVQuotedIdentifiers = new System.Windows.Forms.CheckBox();
            this.checkBox_EDVAutoCreateStatistics = new System.Windows.Forms.CheckBox();
            this.checkBox_EDVAutoShrink = new System.Windows.Forms.CheckBox();
            this.checkBox_EDVAutoClose = new System.Windows.Forms.CheckBox();
            this.checkBox_EDVCrosDatabaseChaining = new System.Windows.Forms.CheckBox();
            this.checkBox_EDVTornPagesDetection = new System.Windows.Forms.CheckBox();
            this.checkBox_EDVAutoUpdateStatistics = new System.Windows.Forms.CheckBox();
            this.checkBox_EDVRecursiveTriggers = new System.Windows.Forms.CheckBox();
            this.checkBox_EDVANSI = new System.Windows.Forms.CheckBox();
            this.groupBox_EDVRecovery = new System.Windows.Forms.GroupBox();
            this.label_EDVModel = new System.Windows.Forms.Label();
            this.comboBox_EDVRecoveryModel = new System.Windows.Forms.ComboBox();
            this.label_Level = new System.Windows.Forms.Label();
            this.label_Heading = new System.Windows.Forms.Label();
            this.button_OK = new System.Windows.Forms.Button();
            this.button_Annuller = new System.Windows.Forms.Button();
            this.gbxDataBaseOptions = new System.Windows.Forms.GroupBox();
            this.tcxConfig = new System.Windows.Forms.TabControl();
            this.tpxEDV = new System.Windows.Forms.TabPage();
            this.gbxChooseEDV = new System.Windows.Forms.GroupBox();
            this.rbxChooseEDV = new System.Windows.Forms.RadioButton();
            this.rbxNewEDV = new System.Windows.Forms.RadioButton();
            this.tbxNewEDVname = new System.Windows.Forms.TextBox();
            this.cbbChooseEDV = new System.Windows.Forms.ComboBox();
            this.tpxDatamart = new System.Windows.Forms.TabPage();
            this.tabPage_DVLogFile = new System.Windows.Forms.TabControl();
            this.tabPage_DataFile = new System.Windows.Forms.TabPage();
            this.groupBox_DatafileSetup = new System.Windows.Forms.GroupBox();
            this.databaseFileDataFileControl = new GARRORIO.InternalPlugins.Common.CreateDatabase.DatabaseFileControl();
            this.tabPage_LogFile = new System.Windows.Forms.TabPage();
            this.groupBox_LogfilSetup = new System.Windows.Forms.GroupBox();
            this.databaseFileLogFileControl = new GARRORIO.InternalPlugins.Common.CreateDatabase.DatabaseFileControl();
            this.tabPage_Options = new System.Windows.Forms.TabPage();
            this.groupBox_Settings = new System.Windows.Forms.GroupBox();
            this.checkBox_QuotedIdentifiers = new System.Windows.Forms.CheckBox();
            this.checkBox_AutoCreateStatistics = new System.Windows.Forms.CheckBox();
            this.checkBox_AutoShrink = new System.Windows.Forms.CheckBox();
            this.checkBox_AutoClose = new System.Windows.Forms.CheckBox();
            this.checkBox_CrosDatabaseChaining = new System.Windows.Forms.CheckBox();
            this.checkBox_TornPagesDetection = new System.Windows.Forms.CheckBox();
            this.checkBox_AutoUpdateStatistics = new System.Windows.Forms.CheckBox();
            this.checkBox_RecursiveTriggers = new System.Windows.Forms.CheckBox();
            this.checkBox_ANSI = new System.Windows.Forms.CheckBox();
            this.groupBox_Recovery = new System.Windows.Forms.GroupBox();
            this.label_Model = new System.Windows.Forms.Label();
            this.comboBox_RecoveryModel = new System.Windows.Forms.ComboBox();
            this.gbxChooseDatamart = new System.Windows.Forms.GroupBox();
            this.btnRefeshDataFile = new System.Windows.Forms.Button();
            this.lblDatamartName = new System.Windows.Forms.Label();
            this.lblChooseDatamart = new System.Windows.Forms.Label();
            this.tabEDVControl.SuspendLayout();
            this.tabPage_EDVDataFile.SuspendLayout();
            this.groupBox_EDVDatafileSetup.SuspendLayout();
            this.tabPage_EDVLogFile.SuspendLayout();
            this.groupBox_EDVLogfilSetup.SuspendLayout();
            this.tabPage_EDVOptions.SuspendLayout();
            this.groupBox_EDVSettings.SuspendLayout();
            this.groupBox_EDVRecovery.SuspendLayout();
            this.gbxDataBaseOptions.SuspendLayout();
            this.tcxConfig.SuspendLayout();
            this.tpxEDV.SuspendLayout();
            this.gbxChooseEDV.SuspendLayout();
            this.tpxDatamart.SuspendLayout();
            this.tabPage_DVLogFile.SuspendLayout();
            this.tabPage_DataFile.SuspendLayout();
            this.groupBox_DatafileSetup.SuspendLayout();
            this.tabPage_LogFile.SuspendLayout();
            this.groupBox_LogfilSetup.SuspendLayout();
            this.tabPage_Options.SuspendLayout();
            this.groupBox_Settings.SuspendLayout();
            this.groupBox_Recovery.SuspendLayout();
            this.gbxChooseDatamart.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabEDVControl
            // 
            this.tabEDVControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabEDVControl.Controls.Add(this.tabPage_EDVDataFile);
            this.tabEDVControl.Controls.Add(this.tabPage_EDVLogFile);
            this.tabEDVControl.Controls.Add(this.tabPage_EDVOptions);
            this.tabEDVControl.Location = new System.Drawing.Point(10, 120);
            this.tabEDVControl.Name = "tabEDVControl";
            this.tabEDVControl.SelectedIndex = 0;
            this.tabEDVControl.Size = new System.Drawing.Size(710, 297);
            this.tabEDVControl.TabIndex = 1;
            // 
            // tabPage_EDVDataFile
            // 
            this.tabPage_EDVDataFile.Controls.Add(this.groupBox_EDVDatafileSetup);
            this.tabPage_EDVDataFile.Location = new System.Drawing.Point(4, 25);
            this.tabPage_EDVDataFile.Name = "tabPage_EDVDataFile";
            this.tabPage_EDVDataFile.Size = new System.Drawing.Size(702, 268);
            this.tabPage_EDVDataFile.TabIndex = 0;
            this.tabPage_EDVDataFile.Text = "Datafil";
            // 
            // groupBox_EDVDatafileSetup
            // 
            this.groupBox_EDVDatafileSetup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_EDVDatafileSetup.Controls.Add(this.databaseFileEDVDataFileControl);
            this.groupBox_EDVDatafileSetup.Location = new System.Drawing.Point(19, 18);
            this.groupBox_EDVDatafileSetup.Name = "groupBox_EDVDatafileSetup";
            this.groupBox_EDVDatafileSetup.Size = new System.Drawing.Size(673, 239);
            this.groupBox_EDVDatafileSetup.TabIndex = 1;
            this.groupBox_EDVDatafileSetup.TabStop = false;
            this.groupBox_EDVDatafileSetup.Text = "Datafilopsætning";
            // 
            // databaseFileEDVDataFileControl
            // 
            this.databaseFileEDVDataFileControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.databaseFileEDVDataFileControl.DatabaseFiles = null;
            this.databaseFileEDVDataFileControl.DatabaseFileType = GARRORIO.Common.DatabaseFileType.DataFile;
            this.databaseFileEDVDataFileControl.DefaultDatabaseFileInfo = null;
            this.databaseFileEDVDataFileControl.FileGroups = null;
            this.databaseFileEDVDataFileControl.Location = new System.Drawing.Point(19, 28);
            this.databaseFileEDVDataFileControl.Name = "databaseFileEDVDataFileControl";
            this.databaseFileEDVDataFileControl.Size = new System.Drawing.Size(641, 194);
            this.databaseFileEDVDataFileControl.SQlServerInfo = null;
            this.databaseFileEDVDataFileControl.TabIndex = 0;
            // 
            // tabPage_EDVLogFile
            // 
            this.tabPage_EDVLogFile.Controls.Add(this.groupBox_EDVLogfilSetup);
            this.tabPage_EDVLogFile.Location = new System.Drawing.Point(4, 25);
            this.tabPage_EDVLogFile.Name = "tabPage_EDVLogFile";
            this.tabPage_EDVLogFile.Size = new System.Drawing.Size(860, 355);
            this.tabPage_EDVLogFile.TabIndex = 1;
            this.tabPage_EDVLogFile.Text = "Logfil";
            // 
            // groupBox_EDVLogfilSetup
            // 
            this.groupBox_EDVLogfilSetup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_EDVLogfilSetup.Controls.Add(this.databaseFileEDVLogFileControl);
            this.groupBox_EDVLogfilSetup.Location = new System.Drawing.Point(19, 18);
            this.groupBox_EDVLogfilSetup.Name = "groupBox_EDVLogfilSetup";
            this.groupBox_EDVLogfilSetup.Size = new System.Drawing.Size(831, 320);
            this.groupBox_EDVLogfilSetup.TabIndex = 0;
            this.groupBox_EDVLogfilSetup.TabStop = false;
            this.groupBox_EDVLogfilSetup.Text = "Logfilopsætning";
            // 
            // databaseFileEDVLogFileControl
            // 
            this.databaseFileEDVLogFileControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.databaseFileEDVLogFileControl.DatabaseFiles = null;
            this.databaseFileEDVLogFileControl.DatabaseFileType = GARRORIO.Common.DatabaseFileType.LogFile;
            this.databaseFileEDVLogFileControl.DefaultDatabaseFileInfo = null;
            this.databaseFileEDVLogFileControl.FileGroups = null;
            this.databaseFileEDVLogFileControl.Location = new System.Drawing.Point(19, 28);
            this.databaseFileEDVLogFileControl.Name = "databaseFileEDVLogFileControl";
            this.databaseFileEDVLogFileControl.Size = new System.Drawing.Size(799, 285);
            this.databaseFileEDVLogFileControl.SQlServerInfo = null;
            this.databaseFileEDVLogFileControl.TabIndex = 0;
            // 
            // tabPage_EDVOptions
            // 
            this.tabPage_EDVOptions.Controls.Add(this.groupBox_EDVSettings);
            this.tabPage_EDVOptions.Controls.Add(this.groupBox_EDVRecovery);
            this.tabPage_EDVOptions.Location = new System.Drawing.Point(4, 25);
            this.tabPage_EDVOptions.Name = "tabPage_EDVOptions";
            this.tabPage_EDVOptions.Size = new System.Drawing.Size(860, 355);
            this.tabPage_EDVOptions.TabIndex = 2;
            this.tabPage_EDVOptions.Text = "Options";
            // 
            // groupBox_EDVSettings
            // 
            this.groupBox_EDVSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_EDVSettings.Controls.Add(this.checkBox_EDVQuotedIdentifiers);
            this.groupBox_EDVSettings.Controls.Add(this.checkBox_EDVAutoCreateStatistics);
            this.groupBox_EDVSettings.Controls.Add(this.checkBox_EDVAutoShrink);
            this.groupBox_EDVSettings.Controls.Add(this.checkBox_EDVAutoClose);
            this.groupBox_EDVSettings.Controls.Add(this.checkBox_EDVCrosDatabaseChaining);
            this.groupBox_EDVSettings.Controls.Add(this.checkBox_EDVTornPagesDetection);
            this.groupBox_EDVSettings.Controls.Add(this.checkBox_EDVAutoUpdateStatistics);
            this.groupBox_EDVSettings.Controls.Add(this.checkBox_EDVRecursiveTriggers);
            this.groupBox_EDVSettings.Controls.Add(this.checkBox_EDVANSI);
            this.groupBox_EDVSettings.Location = new System.Drawing.Point(19, 74);
            this.groupBox_EDVSettings.Name = "groupBox_EDVSettings";
            this.groupBox_EDVSettings.Size = new System.Drawing.Size(831, 273);
            this.groupBox_EDVSettings.TabIndex = 1;
            this.groupBox_EDVSettings.TabStop = false;
            this.groupBox_EDVSettings.Text = "Settings";
            // 
            // checkBox_EDVQuotedIdentifiers
            // 
            this.checkBox_EDVQuotedIdentifiers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox_EDVQuotedIdentifiers.Location = new System.Drawing.Point(494, 111);
            this.checkBox_EDVQuotedIdentifiers.Name = "checkBox_EDVQuotedIdentifiers";
            this.checkBox_EDVQuotedIdentifiers.Size = new System.Drawing.Size(279, 27);
            this.checkBox_EDVQuotedIdentifiers.TabIndex = 8;
            this.checkBox_EDVQuotedIdentifiers.Text = "Use quoted identifiers";
            // 
            // checkBox_EDVAutoCreateStatistics
            // 
            this.checkBox_EDVAutoCreateStatistics.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox_EDVAutoCreateStatistics.Location = new System.Drawing.Point(494, 83);
            this.checkBox_EDVAutoCreateStatistics.Name = "checkBox_EDVAutoCreateStatistics";
            this.checkBox_EDVAutoCreateStatistics.Size = new System.Drawing.Size(279, 28);
            this.checkBox_EDVAutoCreateStatistics.TabIndex = 7;
            this.checkBox_EDVAutoCreateStatistics.Text = "Auto create statistics";
            // 
            // checkBox_EDVAutoShrink
            // 
            this.checkBox_EDVAutoShrink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox_EDVAutoShrink.Location = new System.Drawing.Point(494, 55);
            this.checkBox_EDVAutoShrink.Name = "checkBox_EDVAutoShrink";
            this.checkBox_EDVAutoShrink.Size = new System.Drawing.Size(279, 28);
            this.checkBox_EDVAutoShrink.TabIndex = 6;
            this.checkBox_EDVAutoShrink.Text = "Auto shrink";
            // 
            // checkBox_EDVAutoClose
            // 
            this.checkBox_EDVAutoClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox_EDVAutoClose.Enabled = false;
            this.checkBox_EDVAutoClose.Location = new System.Drawing.Point(494, 24);
            this.checkBox_EDVAutoClose.Name = "checkBox_EDVAutoClose";
            this.checkBox_EDVAutoClose.Size = new System.Drawing.Size(279, 28);
            this.checkBox_EDVAutoClose.TabIndex = 5;
            this.checkBox_EDVAutoClose.Text = "Auto close";
            // 
            // checkBox_EDVCrosDatabaseChaining
            // 
            this.checkBox_EDVCrosDatabaseChaining.Location = new System.Drawing.Point(29, 138);
            this.checkBox_EDVCrosDatabaseChaining.Name = "checkBox_EDVCrosDatabaseChaining";
            this.checkBox_EDVCrosDatabaseChaining.Size = new System.Drawing.Size(297, 28);
            this.checkBox_EDVCrosDatabaseChaining.TabIndex = 4;
            this.checkBox_EDVCrosDatabaseChaining.Text = "Allow cros-database ownership caining";
            // 
            // checkBox_EDVTornPagesDetection
            // 
            this.checkBox_EDVTornPagesDetection.Location = new System.Drawing.Point(29, 111);
            this.checkBox_EDVTornPagesDetection.Name = "checkBox_EDVTornPagesDetection";
            this.checkBox_EDVTornPagesDetection.Size = new System.Drawing.Size(297, 27);
            this.checkBox_EDVTornPagesDetection.TabIndex = 3;
            this.checkBox_EDVTornPagesDetection.Text = "Torn pages detection";
            // 
            // checkBox_EDVAutoUpdateStatistics
            // 
            this.checkBox_EDVAutoUpdateStatistics.Location = new System.Drawing.Point(29, 83);
            this.checkBox_EDVAutoUpdateStatistics.Name = "checkBox_EDVAutoUpdateStatistics";
            this.checkBox_EDVAutoUpdateStatistics.Size = new System.Drawing.Size(297, 28);
            this.checkBox_EDVAutoUpdateStatistics.TabIndex = 2;
            this.checkBox_EDVAutoUpdateStatistics.Text = "Auto update statistics";
            // 
            // checkBox_EDVRecursiveTriggers
            // 
            this.checkBox_EDVRecursiveTriggers.Location = new System.Drawing.Point(29, 55);
            this.checkBox_EDVRecursiveTriggers.Name = "checkBox_EDVRecursiveTriggers";
            this.checkBox_EDVRecursiveTriggers.Size = new System.Drawing.Size(297, 28);
            this.checkBox_EDVRecursiveTriggers.TabIndex = 1;
            this.checkBox_EDVRecursiveTriggers.Text = "Recursive triggers";
            // 
            // checkBox_EDVANSI
            // 
            this.checkBox_EDVANSI.Location = new System.Drawing.Point(29, 24);
            this.checkBox_EDVANSI.Name = "checkBox_EDVANSI";
            this.checkBox_EDVANSI.Size = new System.Drawing.Size(297, 28);
            this.checkBox_EDVANSI.TabIndex = 0;
            this.checkBox_EDVANSI.Text = "ANSI NULL Default";
            // 
            // groupBox_EDVRecovery
            // 
            this.groupBox_EDVRecovery.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_EDVRecovery.Controls.Add(this.label_EDVModel);
            this.groupBox_EDVRecovery.Controls.Add(this.comboBox_EDVRecoveryModel);
            this.groupBox_EDVRecovery.Location = new System.Drawing.Point(19, 9);
            this.groupBox_EDVRecovery.Name = "groupBox_EDVRecovery";
            this.groupBox_EDVRecovery.Size = new System.Drawing.Size(831, 58);
            this.groupBox_EDVRecovery.TabIndex = 0;
            this.groupBox_EDVRecovery.TabStop = false;
            this.groupBox_EDVRecovery.Text = "Recovery";
            // 
            // label_EDVModel
            // 
            this.label_EDVModel.Location = new System.Drawing.Point(48, 18);
            this.label_EDVModel.Name = "label_EDVModel";
            this.label_EDVModel.Size = new System.Drawing.Size(202, 27);
            this.label_EDVModel.TabIndex = 1;
            this.label_EDVModel.Text = "Model:";
            this.label_EDVModel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBox_EDVRecoveryModel
            // 
            this.comboBox_EDVRecoveryModel.Items.AddRange(new object[] {
            "Bulk-Logged",
            "Full",
            "Simple"});
            this.comboBox_EDVRecoveryModel.Location = new System.Drawing.Point(355, 18);
            this.comboBox_EDVRecoveryModel.Name = "comboBox_EDVRecoveryModel";
            this.comboBox_EDVRecoveryModel.Size = new System.Drawing.Size(317, 24);
            this.comboBox_EDVRecoveryModel.TabIndex = 0;
            // 
            // label_Level
            // 
            this.label_Level.Location = new System.Drawing.Point(0, 0);
            this.label_Level.Name = "label_Level";
            this.label_Level.Size = new System.Drawing.Size(100, 23);
            this.label_Level.TabIndex = 0;
            // 
            // label_Heading
            // 
            this.label_Heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Heading.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label_Heading.Location = new System.Drawing.Point(19, 9);
            this.label_Heading.Name = "label_Heading";
            this.label_Heading.Size = new System.Drawing.Size(413, 37);
            this.label_Heading.TabIndex = 10;
            this.label_Heading.Text = "Avanceret databaseopsætning";
            // 
            // button_OK
            // 
            this.button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_OK.Location = new System.Drawing.Point(663, 540);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new System.Drawing.Size(90, 26);
            this.button_OK.TabIndex = 0;
            this.button_OK.Text = "&Ok";
            this.button_OK.Click += new System.EventHandler(this.button_OK_Click);
            // 
            // button_Annuller
            // 
            this.button_Annuller.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Annuller.CausesValidation = false;
            this.button_Annuller.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_Annuller.Location = new System.Drawing.Point(557, 540);
            this.button_Annuller.Name = "button_Annuller";
            this.button_Annuller.Size = new System.Drawing.Size(90, 26);
            this.button_Annuller.TabIndex = 1;
            this.button_Annuller.Text = "&Annullér";
            this.button_Annuller.Click += new System.EventHandler(this.button_Annuller_Click);
            // 
            // gbxDataBaseOptions
            // 
            this.gbxDataBaseOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbxDataBaseOptions.Controls.Add(this.tcxConfig);
            this.gbxDataBaseOptions.Location = new System.Drawing.Point(19, 46);
            this.gbxDataBaseOptions.Name = "gbxDataBaseOptions";
            this.gbxDataBaseOptions.Size = new System.Drawing.Size(759, 485);
            this.gbxDataBaseOptions.TabIndex = 2;
            this.gbxDataBaseOptions.TabStop = false;
            this.gbxDataBaseOptions.Text = "Database opsætning";
            // 
            // tcxConfig
            // 
            this.tcxConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tcxConfig.Controls.Add(this.tpxEDV);
            this.tcxConfig.Controls.Add(this.tpxDatamart);
            this.tcxConfig.Location = new System.Drawing.Point(10, 18);
            this.tcxConfig.Name = "tcxConfig";
            this.tcxConfig.SelectedIndex = 0;
            this.tcxConfig.Size = new System.Drawing.Size(739, 458);
            this.tcxConfig.TabIndex = 1;
            // 
            // tpxEDV
            // 
            this.tpxEDV.Controls.Add(this.tabEDVControl);
            this.tpxEDV.Controls.Add(this.gbxChooseEDV);
            this.tpxEDV.Location = new System.Drawing.Point(4, 25);
            this.tpxEDV.Name = "tpxEDV";
            this.tpxEDV.Size = new System.Drawing.Size(731, 429);
            this.tpxEDV.TabIndex = 0;
            this.tpxEDV.Text = "EDV";
            // 
            // gbxChooseEDV
            // 
            this.gbxChooseEDV.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbxChooseEDV.Controls.Add(this.rbxChooseEDV);
            this.gbxChooseEDV.Controls.Add(this.rbxNewEDV);
            this.gbxChooseEDV.Controls.Add(this.tbxNewEDVname);
            this.gbxChooseEDV.Controls.Add(this.cbbChooseEDV);
            this.gbxChooseEDV.Location = new System.Drawing.Point(10, 9);
            this.gbxChooseEDV.Name = "gbxChooseEDV";
            this.gbxChooseEDV.Size = new System.Drawing.Size(710, 102);
            this.gbxChooseEDV.TabIndex = 0;
            this.gbxChooseEDV.TabStop = false;
            this.gbxChooseEDV.Text = "Vælg EDV";
            // 
            // rbxChooseEDV
            // 
            this.rbxChooseEDV.Location = new System.Drawing.Point(10, 65);
            this.rbxChooseEDV.Name = "rbxChooseEDV";
            this.rbxChooseEDV.Size = new System.Drawing.Size(115, 27);
            this.rbxChooseEDV.TabIndex = 2;
            this.rbxChooseEDV.Text = "Vælg &EDV";
            this.rbxChooseEDV.CheckedChanged += new System.EventHandler(this.rbxChooseEDV_CheckedChanged);
            // 
            // rbxNewEDV
            // 
            this.rbxNewEDV.Location = new System.Drawing.Point(10, 28);
            this.rbxNewEDV.Name = "rbxNewEDV";
            this.rbxNewEDV.Size = new System.Drawing.Size(115, 27);
            this.rbxNewEDV.TabIndex = 0;
            this.rbxNewEDV.Text = "&Nyt EDV navn";
            this.rbxNewEDV.CheckedChanged += new System.EventHandler(this.rbxNewEDV_CheckedChanged);
            // 
            // tbxNewEDVname
            // 
            this.tbxNewEDVname.Location = new System.Drawing.Point(134, 28);
            this.tbxNewEDVname.Name = "tbxNewEDVname";
            this.tbxNewEDVname.Size = new System.Drawing.Size(346, 22);
            this.tbxNewEDVname.TabIndex = 1;
            // 
            // cbbChooseEDV
            // 
            this.cbbChooseEDV.Location = new System.Drawing.Point(134, 65);
            this.cbbChooseEDV.Name = "cbbChooseEDV";
            this.cbbChooseEDV.Size = new System.Drawing.Size(346, 24);
            this.cbbChooseEDV.TabIndex = 3;
            // 
            // tpxDatamart
            // 
            this.tpxDatamart.Controls.Add(this.tabPage_DVLogFile);
            this.tpxDatamart.Controls.Add(this.gbxChooseDatamart);
            this.tpxDatamart.Location = new System.Drawing.Point(4, 25);
            this.tpxDatamart.Name = "tpxDatamart";
            this.tpxDatamart.Size = new System.Drawing.Size(889, 516);
            this.tpxDatamart.TabIndex = 1;
            this.tpxDatamart.Text = "Datamart";
            // 
            // tabPage_DVLogFile
            // 
            this.tabPage_DVLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabPage_DVLogFile.Controls.Add(this.tabPage_DataFile);
            this.tabPage_DVLogFile.Controls.Add(this.tabPage_LogFile);
            this.tabPage_DVLogFile.Controls.Add(this.tabPage_Options);
            this.tabPage_DVLogFile.Location = new System.Drawing.Point(10, 120);
            this.tabPage_DVLogFile.Name = "tabPage_DVLogFile";
            this.tabPage_DVLogFile.SelectedIndex = 0;
            this.tabPage_DVLogFile.Size = new System.Drawing.Size(868, 384);
            this.tabPage_DVLogFile.TabIndex = 14;
            // 
            // tabPage_DataFile
            // 
            this.tabPage_DataFile.Controls.Add(this.groupBox_DatafileSetup);
            this.tabPage_DataFile.Location = new System.Drawing.Point(4, 25);
            this.tabPage_DataFile.Name = "tabPage_DataFile";
            this.tabPage_DataFile.Size = new System.Drawing.Size(860, 355);
            this.tabPage_DataFile.TabIndex = 0;
            this.tabPage_DataFile.Text = "Datafil";
            // 
            // groupBox_DatafileSetup
            // 
            this.groupBox_DatafileSetup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_DatafileSetup.Controls.Add(this.databaseFileDataFileControl);
            this.groupBox_DatafileSetup.Location = new System.Drawing.Point(19, 18);
            this.groupBox_DatafileSetup.Name = "groupBox_DatafileSetup";
            this.groupBox_DatafileSetup.Size = new System.Drawing.Size(831, 317);
            this.groupBox_DatafileSetup.TabIndex = 1;
            this.groupBox_DatafileSetup.TabStop = false;
            this.groupBox_DatafileSetup.Text = "Datafilopsætning";
            // 
            // databaseFileDataFileControl
            // 
            this.databaseFileDataFileControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.databaseFileDataFileControl.DatabaseFiles = null;
            this.databaseFileDataFileControl.DatabaseFileType = GARRORIO.Common.DatabaseFileType.DataFile;
            this.databaseFileDataFileControl.DefaultDatabaseFileInfo = null;
            this.databaseFileDataFileControl.FileGroups = null;
            this.databaseFileDataFileControl.Location = new System.Drawing.Point(19, 28);
            this.databaseFileDataFileControl.Name = "databaseFileDataFileControl";
            this.databaseFileDataFileControl.Size = new System.Drawing.Size(799, 281);
            this.databaseFileDataFileControl.SQlServerInfo = null;
            this.databaseFileDataFileControl.TabIndex = 2;
            // 
            // tabPage_LogFile
            // 
            this.tabPage_LogFile.Controls.Add(this.groupBox_LogfilSetup);
            this.tabPage_LogFile.Location = new System.Drawing.Point(4, 25);
            this.tabPage_LogFile.Name = "tabPage_LogFile";
            this.tabPage_LogFile.Size = new System.Drawing.Size(860, 355);
            this.tabPage_LogFile.TabIndex = 1;
            this.tabPage_LogFile.Text = "Logfil";
            this.tabPage_LogFile.Visible = false;
            // 
            // groupBox_LogfilSetup
            // 
            this.groupBox_LogfilSetup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_LogfilSetup.Controls.Add(this.databaseFileLogFileControl);
            this.groupBox_LogfilSetup.Location = new System.Drawing.Point(19, 18);
            this.groupBox_LogfilSetup.Name = "groupBox_LogfilSetup";
            this.groupBox_LogfilSetup.Size = new System.Drawing.Size(831, 320);
            this.groupBox_LogfilSetup.TabIndex = 0;
            this.groupBox_LogfilSetup.TabStop = false;
            this.groupBox_LogfilSetup.Text = "Logfilopsætning";
            // 
            // databaseFileLogFileControl
            // 
            this.databaseFileLogFileControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.databaseFileLogFileControl.DatabaseFiles = null;
            this.databaseFileLogFileControl.DatabaseFileType = GARRORIO.Common.DatabaseFileType.LogFile;
            this.databaseFileLogFileControl.DefaultDatabaseFileInfo = null;
            this.databaseFileLogFileControl.FileGroups = null;
            this.databaseFileLogFileControl.Location = new System.Drawing.Point(19, 28);
            this.databaseFileLogFileControl.Name = "databaseFileLogFileControl";
            this.databaseFileLogFileControl.Size = new System.Drawing.Size(799, 285);
            this.databaseFileLogFileControl.SQlServerInfo = null;
            this.databaseFileLogFileControl.TabIndex = 1;
            // 
            // tabPage_Options
            // 
            this.tabPage_Options.Controls.Add(this.groupBox_Settings);
            this.tabPage_Options.Controls.Add(this.groupBox_Recovery);
            this.tabPage_Options.Location = new System.Drawing.Point(4, 25);
            this.tabPage_Options.Name = "tabPage_Options";
            this.tabPage_Options.Size = new System.Drawing.Size(860, 355);
            this.tabPage_Options.TabIndex = 2;
            this.tabPage_Options.Text = "Options";
            this.tabPage_Options.Visible = false;
            // 
            // groupBox_Settings
            // 
            this.groupBox_Settings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Settings.Controls.Add(this.checkBox_QuotedIdentifiers);
            this.groupBox_Settings.Controls.Add(this.checkBox_AutoCreateStatistics);
            this.groupBox_Settings.Controls.Add(this.checkBox_AutoShrink);
            this.groupBox_Settings.Controls.Add(this.checkBox_AutoClose);
            this.groupBox_Settings.Controls.Add(this.checkBox_CrosDatabaseChaining);
            this.groupBox_Settings.Controls.Add(this.checkBox_TornPagesDetection);
            this.groupBox_Settings.Controls.Add(this.checkBox_AutoUpdateStatistics);
            this.groupBox_Settings.Controls.Add(this.checkBox_RecursiveTriggers);
            this.groupBox_Settings.Controls.Add(this.checkBox_ANSI);
            this.groupBox_Settings.Location = new System.Drawing.Point(19, 74);
            this.groupBox_Settings.Name = "groupBox_Settings";
            this.groupBox_Settings.Size = new System.Drawing.Size(826, 273);
            this.groupBox_Settings.TabIndex = 1;
            this.groupBox_Settings.TabStop = false;
            this.groupBox_Settings.Text = "Settings";
            // 
            // checkBox_QuotedIdentifiers
            // 
            this.checkBox_QuotedIdentifiers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox_QuotedIdentifiers.Location = new System.Drawing.Point(509, 111);
            this.checkBox_QuotedIdentifiers.Name = "checkBox_QuotedIdentifiers";
            this.checkBox_QuotedIdentifiers.Size = new System.Drawing.Size(278, 27);
            this.checkBox_QuotedIdentifiers.TabIndex = 8;
            this.checkBox_QuotedIdentifiers.Text = "Use quoted identifiers";
            // 
            // checkBox_AutoCreateStatistics
            // 
            this.checkBox_AutoCreateStatistics.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox_AutoCreateStatistics.Location = new System.Drawing.Point(509, 83);
            this.checkBox_AutoCreateStatistics.Name = "checkBox_AutoCreateStatistics";
            this.checkBox_AutoCreateStatistics.Size = new System.Drawing.Size(278, 28);
            this.checkBox_AutoCreateStatistics.TabIndex = 7;
            this.checkBox_AutoCreateStatistics.Text = "Auto create statistics";
            // 
            // checkBox_AutoShrink
            // 
            this.checkBox_AutoShrink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox_AutoShrink.Location = new System.Drawing.Point(509, 55);
            this.checkBox_AutoShrink.Name = "checkBox_AutoShrink";
            this.checkBox_AutoShrink.Size = new System.Drawing.Size(278, 28);
            this.checkBox_AutoShrink.TabIndex = 6;
            this.checkBox_AutoShrink.Text = "Auto shrink";
            // 
            // checkBox_AutoClose
            // 
            this.checkBox_AutoClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBox_AutoClose.Enabled = false;
            this.checkBox_AutoClose.Location = new System.Drawing.Point(509, 24);
            this.checkBox_AutoClose.Name = "checkBox_AutoClose";
            this.checkBox_AutoClose.Size = new System.Drawing.Size(278, 28);
            this.checkBox_AutoClose.TabIndex = 5;
            this.checkBox_AutoClose.Text = "Auto close";
            // 
            // checkBox_CrosDatabaseChaining
            // 
            this.checkBox_CrosDatabaseChaining.Location = new System.Drawing.Point(29, 138);
            this.checkBox_CrosDatabaseChaining.Name = "checkBox_CrosDatabaseChaining";
            this.checkBox_CrosDatabaseChaining.Size = new System.Drawing.Size(297, 28);
            this.checkBox_CrosDatabaseChaining.TabIndex = 4;
            this.checkBox_CrosDatabaseChaining.Text = "Allow cros-database ownership caining";
            // 
            // checkBox_TornPagesDetection
            // 
            this.checkBox_TornPagesDetection.Location = new System.Drawing.Point(29, 111);
            this.checkBox_TornPagesDetection.Name = "checkBox_TornPagesDetection";
            this.checkBox_TornPagesDetection.Size = new System.Drawing.Size(297, 27);
            this.checkBox_TornPagesDetection.TabIndex = 3;
            this.checkBox_TornPagesDetection.Text = "Torn pages detection";
            // 
            // checkBox_AutoUpdateStatistics
            // 
            this.checkBox_AutoUpdateStatistics.Location = new System.Drawing.Point(29, 83);
            this.checkBox_AutoUpdateStatistics.Name = "checkBox_AutoUpdateStatistics";
            this.checkBox_AutoUpdateStatistics.Size = new System.Drawing.Size(297, 28);
            this.checkBox_AutoUpdateStatistics.TabIndex = 2;
            this.checkBox_AutoUpdateStatistics.Text = "Auto update statistics";
            // 
            // checkBox_RecursiveTriggers
            // 
            this.checkBox_RecursiveTriggers.Location = new System.Drawing.Point(29, 55);
            this.checkBox_RecursiveTriggers.Name = "checkBox_RecursiveTriggers";
            this.checkBox_RecursiveTriggers.Size = new System.Drawing.Size(297, 28);
            this.checkBox_RecursiveTriggers.TabIndex = 1;
            this.checkBox_RecursiveTriggers.Text = "Recursive triggers";
            // 
            // checkBox_ANSI
            // 
            this.checkBox_ANSI.Location = new System.Drawing.Point(29, 24);
            this.checkBox_ANSI.Name = "checkBox_ANSI";
            this.checkBox_ANSI.Size = new System.Drawing.Size(297, 28);
            this.checkBox_ANSI.TabIndex = 0;
            this.checkBox_ANSI.Text = "ANSI NULL Default";
            // 
            // groupBox_Recovery
            // 
            this.groupBox_Recovery.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_Recovery.Controls.Add(this.label_Model);
            this.groupBox_Recovery.Controls.Add(this.comboBox_RecoveryModel);
            this.groupBox_Recovery.Location = new System.Drawing.Point(19, 9);
            this.groupBox_Recovery.Name = "groupBox_Recovery";
            this.groupBox_Recovery.Size = new System.Drawing.Size(826, 58);
            this.groupBox_Recovery.TabIndex = 0;
            this.groupBox_Recovery.TabStop = false;
            this.groupBox_Recovery.Text = "Recovery";
            // 
            // label_Model
            // 
            this.label_Model.Location = new System.Drawing.Point(48, 18);
            this.label_Model.Name = "label_Model";
            this.label_Model.Size = new System.Drawing.Size(202, 27);
            this.label_Model.TabIndex = 1;
            this.label_Model.Text = "Model:";
            this.label_Model.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBox_RecoveryModel
            // 
            this.comboBox_RecoveryModel.Items.AddRange(new object[] {
            "Bulk-Logged",
            "Full",
            "Simple"});
            this.comboBox_RecoveryModel.Location = new System.Drawing.Point(355, 18);
            this.comboBox_RecoveryModel.Name = "comboBox_RecoveryModel";
            this.comboBox_RecoveryModel.Size = new System.Drawing.Size(317, 24);
            this.comboBox_RecoveryModel.TabIndex = 0;
            // 
            // gbxChooseDatamart
            // 
            this.gbxChooseDatamart.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbxChooseDatamart.Controls.Add(this.btnRefeshDataFile);
            this.gbxChooseDatamart.Controls.Add(this.lblDatamartName);
            this.gbxChooseDatamart.Controls.Add(this.lblChooseDatamart);
            this.gbxChooseDatamart.Location = new System.Drawing.Point(10, 8);
            this.gbxChooseDatamart.Name = "gbxChooseDatamart";
            this.gbxChooseDatamart.Size = new System.Drawing.Size(868, 103);
            this.gbxChooseDatamart.TabIndex = 15;
            this.gbxChooseDatamart.TabStop = false;
            this.gbxChooseDatamart.Text = "Datamart";
            // 
            // btnRefeshDataFile
            // 
            this.btnRefeshDataFile.Location = new System.Drawing.Point(326, 46);
            this.btnRefeshDataFile.Name = "btnRefeshDataFile";
            this.btnRefeshDataFile.Size = new System.Drawing.Size(125, 27);
            this.btnRefeshDataFile.TabIndex = 5;
            this.btnRefeshDataFile.Text = "Opdater Filnavne";
            this.btnRefeshDataFile.Click += new System.EventHandler(this.button1_Click);
            // 
            // lblDatamartName
            // 
            this.lblDatamartName.Location = new System.Drawing.Point(58, 46);
            this.lblDatamartName.Name = "lblDatamartName";
            this.lblDatamartName.Size = new System.Drawing.Size(201, 27);
            this.lblDatamartName.TabIndex = 4;
            // 
            // lblChooseDatamart
            // 
            this.lblChooseDatamart.Location = new System.Drawing.Point(58, 18);
            this.lblChooseDatamart.Name = "lblChooseDatamart";
            this.lblChooseDatamart.Size = new System.Drawing.Size(201, 27);
            this.lblChooseDatamart.TabIndex = 2;
            this.lblChooseDatamart.Text = "Valgt Datamart:";
            this.lblChooseDatamart.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // CreateDatabaseForm
            // 
            this.AcceptButton = this.button_OK;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.CancelButton = this.button_Annuller;
            this.ClientSize = new System.Drawing.Size(790, 566);
            this.ControlBox = false;
            this.Controls.Add(this.button_Annuller);
            this.Controls.Add(this.label_Heading);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.gbxDataBaseOptions);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateDatabaseForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Avanceret databaseopsætning";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.CreateDatabaseForm_Load);
            this.tabEDVControl.ResumeLayout(false);
            this.tabPage_EDVDataFile.ResumeLayout(false);
            this.groupBox_EDVDatafileSetup.ResumeLayout(false);
            this.tabPage_EDVLogFile.ResumeLayout(false);
            this.groupBox_EDVLogfilSetup.ResumeLayout(false);
            this.tabPage_EDVOptions.ResumeLayout(false);
            this.groupBox_EDVSettings.ResumeLayout(false);
            this.groupBox_EDVRecovery.ResumeLayout(false);
            this.gbxDataBaseOptions.ResumeLayout(false);
            this.tcxConfig.ResumeLayout(false);
            this.tpxEDV.ResumeLayout(false);
            this.gbxChooseEDV.ResumeLayout(false);
            this.gbxChooseEDV.PerformLayout();
            this.tpxDatamart.ResumeLayout(false);
            this.tabPage_DVLogFile.ResumeLayout(false);
            this.tabPage_DataFile.ResumeLayout(false);
            this.groupBox_DatafileSetup.ResumeLayout(false);
            this.tabPage_LogFile.ResumeLayout(false);
            this.groupBox_LogfilSetup.ResumeLayout(false);
            this.tabPage_Options.ResumeLayout(false);
            this.groupBox_Settings.ResumeLayout(false);
            this.groupBox_Recovery.ResumeLayout(false);
            this.gbxChooseDatamart.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// DataWarehouseInfo must be set before the form loads, because every step here reads
        /// _dataWarehouseInfo and would throw NullReferenceException without it.
        /// </summary>
        private void CreateDatabaseForm_Load(System.Object sender, System.EventArgs e)
        {
            //Bind data to controls
            this.BindData();
            // BindEDVData runs only here, while BindData also runs from the setter, so the EDV
            // options on screen reflect the info as it stood when the form loaded.
            this.BindEDVData();
            // The file controls bind to the collection objects the DataWarehouseInfo setter handed
            // them, which already contain any defaults the setter added.
            this.databaseFileLogFileControl.BindData();
            this.databaseFileDataFileControl.BindData();
            this.databaseFileEDVDataFileControl.BindData();
            this.databaseFileEDVLogFileControl.BindData();
            this.databaseFileDataFileControl.Refresh();
            this.databaseFileEDVDataFileControl.Refresh();
            this.databaseFileEDVLogFileControl.Refresh();
            this.databaseFileLogFileControl.Refresh();

            //Set focus
            this.tcxConfig.SelectedTab = this.tpxEDV;

            // With no compatible EDV the user can only name a new one. The suggested name comes
            // from CreateEDVInfo.DatabaseName.
            if (cbbChooseEDV.Items.Count == 0)
            {
                rbxChooseEDV.Enabled = false;
                // Checking this raises CheckedChanged, so handleCheckEDVChanged enables the name
                // box, shows the EDV tabs and fills an empty box with CreateEDVInfo.DatabaseName;
                // the next line then sets that name directly.
                rbxNewEDV.Checked = true;
                tbxNewEDVname.Text = _dataWarehouseInfo.CreateEDVInfo.DatabaseName;
                tbxNewEDVname.Focus();
            }
            else if (_dataWarehouseInfo.CreateNewEDV == false && cbbChooseEDV.Items.Count > 0)
            {
                // An earlier choice of an existing EDV is restored. Checking the radio button
                // raises the handler, which reselects SelectedEDVName when the list still contains
                // it.
                rbxChooseEDV.Enabled = true;
                // Checking this raises handleCheckEDVChanged, which enables the combo, hides the
                // EDV tabs and selects the stored EDV or the first one.
                rbxChooseEDV.Checked = true;
                rbxNewEDV.Checked = false;
            }
            else
            {
                // Otherwise creating a new EDV is the default, and an existing one can still be
                // picked.
                rbxChooseEDV.Enabled = true;
                rbxChooseEDV.Checked = false;
                // Checking this raises handleCheckEDVChanged, which fills an empty name box with
                // CreateEDVInfo.DatabaseName.
                rbxNewEDV.Checked = true;
            }

            // Adds a default only to a list that has become empty since the setter ran; lists that
            // already hold files are left alone.
            CheckDefaultDatabaseFiles();

            // The handler is attached only after Load has filled in the proposed name. That way
            // the prefilled name is neither rewritten nor pushed into the EDV file controls.
            tbxNewEDVname.TextChanged += new System.EventHandler(this.tbxNewEDVname_TextChanged);
        }

        /// <summary>
        /// Cancel has CausesValidation off and DialogResult Cancel, so closing runs no checks and
        /// copies nothing into the info.
        /// </summary>
        private void button_Annuller_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Public, so the same validation and copy-back can be run without clicking OK.
        /// </summary>
        public void DoOKClick()
        {
            try
            {
                // Nothing is copied into _dataWarehouseInfo unless the checks pass. A failed check
                // leaves the dialog open with its message shown.
                if (this.Validate())
                {
                    // The info is filled before DialogResult is set, so it is complete when
                    // ShowDialog returns OK.
                    this.GetBoundData();
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
            }
            catch (System.Exception ex)
            {
                // An exception from validation or binding is shown and the dialog stays open. The
                // normal cursor is restored before the message box appears.
                Functions.SetNormalCursor(this);
                Functions.ShowMessageBox(ex);
            }
        }

        private void button_OK_Click(object sender, System.EventArgs e)
        {
            DoOKClick();
        }


        /// <summary>
        /// Because it is attached only at the end of Load, it also runs for later changes made in
        /// code, such as the fill in handleCheckEDVChanged, and not only for typing.
        /// </summary>
        private void tbxNewEDVname_TextChanged(object sender, System.EventArgs e)
        {
            /* Hvis ny database */
            if (this.tbxNewEDVname.Text.Length > 0)
            {
                /* Kontroller at det indtastede NewEDVname kun består af tilladte tegn */
                System.Text.RegularExpressions.Regex RE =
                    new System.Text.RegularExpressions.Regex(@"^(\w)+$");
                string strStrippedText = "";

                // In .NET, \w matches Unicode letters and digits as well as underscore, so a name
                // such as "Data_æø" passes unchanged, while spaces, hyphens and dots do not.
                if (!RE.IsMatch(this.tbxNewEDVname.Text))
                {
                    // The text is kept before Clear empties the box, so the cleaned value can be
                    // built from it.
                    strStrippedText = this.tbxNewEDVname.Text;

                    // Clear and AppendText each raise TextChanged again. The empty pass is skipped
                    // by the length test, and the cleaned text then matches the pattern, so the
                    // nesting stops after one level.
                    this.tbxNewEDVname.Clear();
                    // Trailing non-word characters are dropped first, and every remaining one
                    // becomes "_". For example, "my db-2!" becomes "my db-2" and then "my_db_2".
                    // Input made only of such characters ends up empty.
                    strStrippedText = Regex.Replace(strStrippedText, @"\W+$", "");
                    strStrippedText = Regex.Replace(strStrippedText, @"\W", "_");
                    // AppendText leaves the caret at the end of the cleaned text.
                    this.tbxNewEDVname.AppendText(strStrippedText);
                }

                // Both EDV file controls follow the typed name. An empty box leaves them with the
                // last name they were given.
                this.databaseFileEDVDataFileControl.DatabaseName = this.tbxNewEDVname.Text;
                this.databaseFileEDVLogFileControl.DatabaseName = this.tbxNewEDVname.Text;
            }
        }

        /// <summary>
        /// Both radio buttons sit in one group box, so one click raises CheckedChanged on both. The
        /// handler reads only the current state, so running it twice gives the same result.
        /// </summary>
        private void handleCheckEDVChanged()
        {
            // Choosing a new EDV enables its name box and shows the EDV file and option tabs, so
            // they can be edited and validated.
            if (this.rbxNewEDV.Checked)
            {
                this.cbbChooseEDV.Enabled = false;
                this.tbxNewEDVname.Enabled = true;

                this.tabEDVControl.Visible = true;
                this.tabEDVControl.Enabled = true;

                // Only an empty box gets the proposed name, so a name typed earlier survives
                // switching back and forth between the radio buttons.
                if (this.tbxNewEDVname.Text == "")
                {
                    // After Load this assignment raises TextChanged, so the proposed name is
                    // cleaned and passed to both EDV file controls.
                    this.tbxNewEDVname.Text = _dataWarehouseInfo.CreateEDVInfo.DatabaseName;
                }

                this.tbxNewEDVname.Focus();
            }
            else if (this.rbxChooseEDV.Checked)
            {
                this.cbbChooseEDV.Enabled = true;
                this.tbxNewEDVname.Enabled = false;

                // An existing EDV keeps its own files, so its file and option tabs are hidden
                // while it is chosen.
                this.tabEDVControl.Visible = false;
                this.tabEDVControl.Enabled = true;

                // Items.Contains compares with Equals, so the stored name must match a listed name
                // exactly, including case.
                if (!string.IsNullOrEmpty(_dataWarehouseInfo.SelectedEDVName) && cbbChooseEDV.Items.Contains(_dataWarehouseInfo.SelectedEDVName))
                {
                    this.cbbChooseEDV.SelectedItem = _dataWarehouseInfo.SelectedEDVName;
                }
                else
                {
                    // The list is not empty here. The choose option is disabled in Load when no
                    // EDV was listed, so this branch cannot be reached with an empty combo.
                    this.cbbChooseEDV.SelectedItem = this.cbbChooseEDV.Items[0];
                }

                this.cbbChooseEDV.Focus();
            }
        }

        private void rbxNewEDV_CheckedChanged(object sender, System.EventArgs e)
        {
            handleCheckEDVChanged();
        }

        private void rbxChooseEDV_CheckedChanged(object sender, System.EventArgs e)
        {
            handleCheckEDVChanged();
        }

        #region Properties
        
        public IDataWarehouseInfo DataWarehouseInfo
        {
            // Reading the property has side effects. It re-adds any missing default files and
            // copies the current on-screen choices into the info. A caller that reads it after
            // Cancel therefore still gets what is on screen.
            get
            {
                this.CheckDefaultDatabaseFiles();
                this.GetBoundData();
                // The object the caller set is returned, changed in place by GetBoundData rather
                // than replaced.
                return this._dataWarehouseInfo;
            }

            set
            {
                // The value and its CreateDatamartInfo and CreateEDVInfo are used without null
                // checks. This must be set before the form loads, because Load, BindData and
                // CheckDefaultDatabaseFiles all read _dataWarehouseInfo.
                this._dataWarehouseInfo = value;

                // Only the data file controls receive file groups; the log file controls get only
                // their file collections.
                this.databaseFileLogFileControl.DatabaseFiles = _dataWarehouseInfo.CreateDatamartInfo.LogFileCollection;
                this.databaseFileDataFileControl.DatabaseFiles = _dataWarehouseInfo.CreateDatamartInfo.DataFileCollection;
                this.databaseFileDataFileControl.FileGroups = _dataWarehouseInfo.CreateDatamartInfo.FileGroups;

                this.databaseFileEDVLogFileControl.DatabaseFiles = _dataWarehouseInfo.CreateEDVInfo.LogFileCollection;
                this.databaseFileEDVDataFileControl.DatabaseFiles = _dataWarehouseInfo.CreateEDVInfo.DataFileCollection;
                this.databaseFileEDVDataFileControl.FileGroups = _dataWarehouseInfo.CreateEDVInfo.FileGroups;

                // Defaults are added to the same collection objects that were just handed to the
                // file controls, so every list starts with at least one data file and one log
                // file.
                this.CheckDefaultDatabaseFiles();
                // BindData fills just the datamart name label and datamart options; the EDV
                // options are bound later in Load.
                this.BindData();
            }
        }
        #endregion

        #region Validate
        /// <summary>
        /// Validate() 
        /// validates the form, and issues an error message, if not valid.
        /// </summary>
        /// <returns>valid</returns>
        public bool Validate()
        {
            // The base validation runs first, so the focused control's pending edit is validated
            // before the file checks.
            base.Validate();

            // This method hides ContainerControl.Validate instead of overriding it, so the file
            // checks run only when it is called on a CreateDatabaseForm reference, as DoOKClick
            // does.
            bool isValidForm = true;
            string strError = null;

            // Valider med edv
            if (this.rbxNewEDV.Checked)
            {
                // With an existing EDV chosen, the EDV checks are skipped and isValidForm stays
                // true, so only the datamart files are checked.
                isValidForm = Validate(this.databaseFileEDVDataFileControl, this.databaseFileEDVLogFileControl, out strError);

                // This reads the name stored in CreateEDVInfo, not the text box; DoOKClick runs
                // Validate before GetBoundData, so a name just typed is not yet stored. If both
                // checks fail, only the name message is shown.
                if (this._dataWarehouseInfo.CreateEDVInfo.DatabaseName.Length == 0)
                {
                    isValidForm = false;
                    strError = "Der skal indtastes et navn for EDV databasen.";
                }
            }

            // EDV errors are reported first. The datamart files are checked only once the EDV part
            // passes, so at most one message box appears.
            if (!isValidForm)
            {
                Functions.ShowMessageBox(this, strError,
                "Databasefil for EDV fejler",
                MessageBoxIcon.Warning);
            }
            else
            {
                // The datamart files are checked whether the EDV is new or existing.
                isValidForm = Validate(this.databaseFileDataFileControl, this.databaseFileLogFileControl, out strError);

                if (!isValidForm)
                {
                    Functions.ShowMessageBox(this, strError,
                        "Databasefil for Datamarten fejler",
                        MessageBoxIcon.Warning);
                }
            }

            return isValidForm;
        }

        /// <summary>
        /// A data file set passes only if it meets all of these rules. There must be at least one
        /// data file and one log file. No two data files may share a full path or a logical name,
        /// compared without regard to case. Every data file must end in .mdf or .ndf. There must be
        /// an .mdf file in filegroup "Primary".
        /// </summary>
        private bool Validate(DatabaseFileControl databaseFileDataFileControl, DatabaseFileControl databaseFileLogFileControl, out string strError)
        {
            // Log files are checked only for being present; every rule below applies to the data
            // files.
            bool isValidForm = true;
            strError = "";

            /* Ingen datafiler eller logfiler */
            if (databaseFileLogFileControl.DatabaseFiles.Count < 1 || databaseFileDataFileControl.DatabaseFiles.Count < 1)
            {
                isValidForm = false;
                strError = "Der skal være mindst én datafil, og mindst én logfil";
            }
                /* Der er minimum én datafil og én logfil */
            else
            {
                // Each flag is set once any file meets its condition and stays set for the rest of
                // the outer loop.
                bool thereIsAPrimaryFileGroup = false;
                bool thereIsAPrimaryMDFFile = false;
                bool DataFileError = false;
                bool DataFileLogicalError = false;
                ArrayList DataFileLocation = new ArrayList();
                // The loops below cast every entry to the concrete DatabaseFileInfo, so an entry
                // of another IDatabaseFileInfo type throws InvalidCastException, which DoOKClick
                // catches and shows.
                ArrayList DataFileLogical = new ArrayList();

                /* For hver datafil */
                foreach (DatabaseFileInfo clsDatabaseFileInfo in databaseFileDataFileControl.DatabaseFiles)
                {
                    /* Hvis der findes en Primary filegroup */
                    if (clsDatabaseFileInfo.FileGroupName.ToLower() == "PRIMARY".ToLower())
                    {
                        // FileGroupName is compared without regard to case, so "primary",
                        // "Primary" and "PRIMARY" all count.
                        thereIsAPrimaryFileGroup = true;
                    }

                    /* Er der en mdf-fil i Primary filegroup er scriptet OK */
                    if (clsDatabaseFileInfo.FileExtension.ToLower() == "mdf" && clsDatabaseFileInfo.FileGroupName.ToLower() == "PRIMARY".ToLower())
                    {
                        // The FileExtension property is compared here without a dot, while the
                        // later type check takes its own extension from FullLocation, dot
                        // included.
                        thereIsAPrimaryMDFFile = true;
                    }

                    // These counters restart for each outer file.
                    int countDeclarations = 0;
                    int countDeclarationsLogical = 0;

                    // This loop also meets the file itself, so a count of 1 is the self-match and
                    // only a count above 1 means a clash. Two files at "d:\a.mdf" and "D:\A.mdf"
                    // each count 2, and the Contains test lists the location once.
                    foreach (DatabaseFileInfo clsDatabaseFileInfoNameCheck in databaseFileDataFileControl.DatabaseFiles)
                    {
                        /* Hvis der findes mere end een fil med samme path og navn */
                        /* er der fejl i scriptet, da fejl opstår ved kørsel af det */
                        if (clsDatabaseFileInfo.FullLocation.ToLower() == clsDatabaseFileInfoNameCheck.FullLocation.ToLower())
                        {
                            ++countDeclarations;
                            if (countDeclarations > 1)
                            {
                                isValidForm = false;
                                // Only this heading goes into strError now; the clashing paths
                                // collected in DataFileLocation are added after the loop.
                                strError = "Der kan ikke oprettes flere filer med samme navn på samme placering.\r\n" +
                                    "Følgende placering(er) deles af to eller flere filer:\r\n";
                                DataFileError = true;
                                if (!DataFileLocation.Contains(clsDatabaseFileInfo.FullLocation.ToLower()))
                                    DataFileLocation.Add(clsDatabaseFileInfo.FullLocation.ToLower());
                            }
                        }
                    }
                    // DataFileError spans the whole outer loop. Once any location clash is found,
                    // the logical-name and extension checks are skipped for every later file.
                    if (!DataFileError)
                    {
                        foreach (DatabaseFileInfo clsDatabaseFileInfoNameCheck2 in databaseFileDataFileControl.DatabaseFiles)
                        {
                            /* Hvis der findes mere end een fil med samme logiske navn */
                            /* er der fejl i scriptet, da fejl opstår ved sp_attach. */
                            if (clsDatabaseFileInfo.LogicalName.ToLower() == clsDatabaseFileInfoNameCheck2.LogicalName.ToLower() && !DataFileError)
                            {
                                // For example, logical names "DW_Data" and "dw_data" each reach a
                                // count of 2 in their own outer pass, and "dw_data" is listed
                                // once.
                                ++countDeclarationsLogical;
                                if (countDeclarationsLogical > 1)
                                {
                                    isValidForm = false;
                                    DataFileLogicalError = true;
                                    strError = "Der må ikke oprettes flere filer med samme logiske navn.\r\n" +
                                        "Følgende logiske filnavn(e) deles af to eller flere filer:\r\n";
                                    if (!DataFileLogical.Contains(clsDatabaseFileInfo.LogicalName.ToLower()))
                                        DataFileLogical.Add(clsDatabaseFileInfo.LogicalName.ToLower());
                                }
                            }
                        }
                    }

                    // The type check is skipped for every file that follows a location clash or a
                    // logical-name clash.
                    if (!DataFileLogicalError && !DataFileError)
                    {
                        /* Er der nogle databasefiler af forkerte typer er scriptet ikke OK */
                        int extensionIndex = clsDatabaseFileInfo.FullLocation.LastIndexOf(".");
                        // The extension is taken from the last dot onward, including the dot. For
                        // example, "D:\Data\dw.ndf" gives ".ndf", a path without a dot gives "",
                        // and "D:\Data.v1\dw" gives ".v1\dw". The last two are rejected.
                        string strDataFileExtension = extensionIndex >= 0
                            ? clsDatabaseFileInfo.FullLocation.Substring(extensionIndex, clsDatabaseFileInfo.FullLocation.Length - extensionIndex)
                            : "";

                        if (strDataFileExtension.ToLower() != ".mdf" && strDataFileExtension.ToLower() != ".ndf")
                        {
                            isValidForm = false;
                            // Setting DataFileError here also stops the logical-name checks for
                            // later files and hides collected logical names. A later location
                            // clash still replaces this message with its own heading.
                            DataFileError = true;
                            strError = "Datafiler bør være af typen \".mdf\" eller \".ndf\".";
                        }
                    }
                }
                // strError holds only the latest heading. The collected paths are appended under
                // it, one per line.
                foreach (string DatafileError in DataFileLocation)
                {
                    strError = strError + "\r\n" + DatafileError;
                }
                // Duplicate logical names are listed only when no path or extension error was
                // found.
                if (!DataFileError)
                {
                    foreach (string DatafileError in DataFileLogical)
                    {
                        strError = strError + "\r\n" + DatafileError;
                    }
                }
                /* Gennemløb er færdig, hvis der ikke er en datafil i Primary filegroup er scriptet ikke OK */
                if (!thereIsAPrimaryFileGroup && DataFileLocation.Count < 1 && DataFileLogical.Count < 1 && !DataFileError)
                {
                    // Reached only with no other error, so strError is "" here and the message
                    // starts with a line break. For one file "dw.mdf" in filegroup "Data", only
                    // this message appears.
                    isValidForm = false;
                    strError = strError + "\r\nDer skal være mindst én fil i filgruppen \"Primary\"";
                }

                /* Er der ikke en mdf-fil i Primary filegroup er scriptet ikke OK */
                if (!thereIsAPrimaryMDFFile)
                {
                    // The filegroup and .mdf messages are added only when no path, logical-name or
                    // extension error was found. The user fixes one kind of problem at a time.
                    if (thereIsAPrimaryFileGroup && DataFileLocation.Count < 1 && DataFileLogical.Count < 1 && !DataFileError)
                    {
                        isValidForm = false;
                        // For one file "dw.ndf" in "Primary", the filegroup is found but no .mdf,
                        // so this message appears; with no Primary filegroup the check above
                        // reports instead and this one stays silent.
                        strError = strError + "\r\nDer skal være en mdf-fil, og den skal tilhøre filgruppen \"Primary\"";
                    }
                }
            }

            return isValidForm;
        }
        #endregion

        #region Handle DefaultDatabaseFile
        /// <summary>
        /// Called from the setter, from Load and from the getter; it reads _dataWarehouseInfo with
        /// no null check, so it must not run before DataWarehouseInfo is set.
        /// </summary>
        private void CheckDefaultDatabaseFiles()
        {
            // The shared default instances themselves are added, not new ones, and only to a list
            // that is empty. Each list gets at most one default per call.
            if (_dataWarehouseInfo.CreateEDVInfo.DataFileCollection.Count < 1)
            {
                _dataWarehouseInfo.CreateEDVInfo.DataFileCollection.Add(_defaultEDVDataFileInfo);
            }

            if (_dataWarehouseInfo.CreateEDVInfo.LogFileCollection.Count < 1)
            {
                _dataWarehouseInfo.CreateEDVInfo.LogFileCollection.Add(_defaultEDVLogFileInfo);
            }

            if (_dataWarehouseInfo.CreateDatamartInfo.DataFileCollection.Count < 1)
            {
                _dataWarehouseInfo.CreateDatamartInfo.DataFileCollection.Add(_defaultDMDataFileInfo);
            }

            if (_dataWarehouseInfo.CreateDatamartInfo.LogFileCollection.Count < 1)
            {
                _dataWarehouseInfo.CreateDatamartInfo.LogFileCollection.Add(_defaultDMLogFileInfo);
            }
        }

        #endregion

        /// <summary>
        /// It runs from the setter and again from Load; the Items.Clear below stops the recovery
        /// combo from filling twice and also removes the designer's plain string items.
        /// </summary>
        private void BindData()
        {
            // Bind DatabaseInfo
            /* Datamart */
            lblDatamartName.Text = _dataWarehouseInfo.CreateDatamartInfo.DatabaseName;

            // Bind DatabaseOptions
            this.comboBox_RecoveryModel.Items.Clear();
            // Values 0 to count-1 are cast straight to Recoverymodel. This relies on the enum's
            // values running from 0 without gaps, or some models would be missing or invalid.
            int iEnumCountOptions = Enum.GetValues(typeof(Recoverymodel)).GetLength(0);

            for (int i = 0; i < iEnumCountOptions; i++)
            {
                EnumToStringClass enumToStringClassOptions = new EnumToStringClass((Recoverymodel)i);

                this.comboBox_RecoveryModel.Items.Add(enumToStringClassOptions);

                // If the stored model matches none of the values, no item is selected and
                // GetBoundDataDatabaseOptions then keeps the stored model.
                if (((Recoverymodel)i).Equals(_dataWarehouseInfo.CreateDatamartInfo.DatabaseOptions.RecoveryModel))
                {
                    this.comboBox_RecoveryModel.SelectedItem = enumToStringClassOptions;
                }
            }

            this.checkBox_ANSI.Checked = _dataWarehouseInfo.CreateDatamartInfo.DatabaseOptions.AnsiNullDefaults;
            // The AutoClose box is disabled in the designer, so this value is shown but cannot be
            // changed, and GetBoundData writes it back unchanged.
            this.checkBox_AutoClose.Checked = _dataWarehouseInfo.CreateDatamartInfo.DatabaseOptions.AutoClose;
            this.checkBox_AutoCreateStatistics.Checked = _dataWarehouseInfo.CreateDatamartInfo.DatabaseOptions.AutoCreateStatistics;
            this.checkBox_AutoShrink.Checked = _dataWarehouseInfo.CreateDatamartInfo.DatabaseOptions.AutoShrink;
            this.checkBox_AutoUpdateStatistics.Checked = _dataWarehouseInfo.CreateDatamartInfo.DatabaseOptions.AutoUpdateStatistics;
            // OwnershipChanging is shown by the cross-database chaining box, and
            // GetBoundDataDatabaseOptions maps it back the same way.
            this.checkBox_CrosDatabaseChaining.Checked = _dataWarehouseInfo.CreateDatamartInfo.DatabaseOptions.OwnershipChanging;
            this.checkBox_QuotedIdentifiers.Checked = _dataWarehouseInfo.CreateDatamartInfo.DatabaseOptions.QuotedIdentifiers;
            this.checkBox_RecursiveTriggers.Checked = _dataWarehouseInfo.CreateDatamartInfo.DatabaseOptions.RecursiveTriggers;
            this.checkBox_TornPagesDetection.Checked = _dataWarehouseInfo.CreateDatamartInfo.DatabaseOptions.TornPagesDetection;
        }

        /// <summary>
        /// The same binding as BindData for the EDV options; there is no EDV name label, since the
        /// name comes from the text box or the combo.
        /// </summary>
        private void BindEDVData()
        {
            // Bind DatabaseOptions

            /* EDV */
            this.comboBox_EDVRecoveryModel.Items.Clear();
            int iEnumCountOptionsEDV = Enum.GetValues(typeof(Recoverymodel)).GetLength(0);

            for (int i = 0; i < iEnumCountOptionsEDV; i++)
            {
                EnumToStringClass enumToStringClassOptionsEDV = new EnumToStringClass((Recoverymodel)i);

                this.comboBox_EDVRecoveryModel.Items.Add(enumToStringClassOptionsEDV);

                // As with the datamart combo, a stored model that matches no value leaves nothing
                // selected.
                if (((Recoverymodel)i).Equals(_dataWarehouseInfo.CreateEDVInfo.DatabaseOptions.RecoveryModel))
                {
                    this.comboBox_EDVRecoveryModel.SelectedItem = enumToStringClassOptionsEDV;
                }
            }

            this.checkBox_EDVANSI.Checked = _dataWarehouseInfo.CreateEDVInfo.DatabaseOptions.AnsiNullDefaults;
            // Disabled in the designer like the datamart AutoClose box, so its value is shown but
            // cannot be changed here.
            this.checkBox_EDVAutoClose.Checked = _dataWarehouseInfo.CreateEDVInfo.DatabaseOptions.AutoClose;
            this.checkBox_EDVAutoCreateStatistics.Checked = _dataWarehouseInfo.CreateEDVInfo.DatabaseOptions.AutoCreateStatistics;
            this.checkBox_EDVAutoShrink.Checked = _dataWarehouseInfo.CreateEDVInfo.DatabaseOptions.AutoShrink;
            this.checkBox_EDVAutoUpdateStatistics.Checked = _dataWarehouseInfo.CreateEDVInfo.DatabaseOptions.AutoUpdateStatistics;
            this.checkBox_EDVCrosDatabaseChaining.Checked = _dataWarehouseInfo.CreateEDVInfo.DatabaseOptions.OwnershipChanging;
            this.checkBox_EDVQuotedIdentifiers.Checked = _dataWarehouseInfo.CreateEDVInfo.DatabaseOptions.QuotedIdentifiers;
            this.checkBox_EDVRecursiveTriggers.Checked = _dataWarehouseInfo.CreateEDVInfo.DatabaseOptions.RecursiveTriggers;
            this.checkBox_EDVTornPagesDetection.Checked = _dataWarehouseInfo.CreateEDVInfo.DatabaseOptions.TornPagesDetection;
        }

        /// <summary>
        /// The EDV choice is stored before the file and option values. The file lists are then
        /// taken over from the controls as they stand.
        /// </summary>
        public void GetBoundData()
        {
            #region DatabaseInfo

            // If the matching input is empty, neither branch runs. CreateNewEDV, SelectedEDVName
            // and the EDV name then keep their previous values.
            if (this.cbbChooseEDV.SelectedIndex > -1 && this.rbxChooseEDV.Checked)
            {
                _dataWarehouseInfo.CreateNewEDV = false;
                // The combo holds only name strings added in the constructor, so ToString yields
                // the database name itself.
                _dataWarehouseInfo.SelectedEDVName = this.cbbChooseEDV.SelectedItem.ToString();
            }
            else if (this.tbxNewEDVname.Text.Length > 0 && this.rbxNewEDV.Checked)
            {
                _dataWarehouseInfo.CreateNewEDV = true;
                // The name is cleared for a new EDV, so if the user later switches to an existing
                // one, handleCheckEDVChanged selects the first listed EDV.
                _dataWarehouseInfo.SelectedEDVName = "";
                _dataWarehouseInfo.CreateEDVInfo.DatabaseName = this.tbxNewEDVname.Text;
            }
            #endregion

            // Bind DatabaseFiles
            GetBoundDataEDVDatabaseDataFiles();
            // The EDV files and options are copied back even when an existing EDV is chosen and
            // its tabs are hidden.
            GetBoundDataEDVDatabaseLogFiles();
            // Bind DatabaseOptions
            GetBoundDataEDVDatabaseOptions();

            // Bind DatabaseFiles
            GetBoundDataDatabaseDataFiles();
            // The datamart half writes only to CreateDatamartInfo and the EDV half only to
            // CreateEDVInfo, so their order does not change the result.
            GetBoundDataDatabaseLogFiles();
            // Bind DatabaseOptions
            GetBoundDataDatabaseOptions();
        }

        private void GetBoundDataEDVDatabaseLogFiles()
        {
            // The info now holds the control's collection reference, so later edits in the control
            // show up in the info as well.
            this._dataWarehouseInfo.CreateEDVInfo.LogFileCollection = databaseFileEDVLogFileControl.DatabaseFiles;
        }

        /// <summary>
        /// Data files and file groups are taken over together, so the info's file groups always
        /// match the data file list from the same control.
        /// </summary>
        private void GetBoundDataEDVDatabaseDataFiles()
        {
            this._dataWarehouseInfo.CreateEDVInfo.DataFileCollection = databaseFileEDVDataFileControl.DatabaseFiles;
            this._dataWarehouseInfo.CreateEDVInfo.FileGroups = databaseFileEDVDataFileControl.FileGroups;
        }

        private void GetBoundDataEDVDatabaseOptions()
        {
            // Only BindEDVData puts the EnumToStringClass items in the EDV combo, and only Load calls
            // BindEDVData. Text typed in the combo selects no item and keeps the recovery model.
            if (comboBox_EDVRecoveryModel.SelectedItem != null)
                this._dataWarehouseInfo.CreateEDVInfo.DatabaseOptions.RecoveryModel = (Recoverymodel)((comboBox_EDVRecoveryModel.SelectedItem as EnumToStringClass).EnumType);
            this._dataWarehouseInfo.CreateEDVInfo.DatabaseOptions.AnsiNullDefaults = this.checkBox_EDVANSI.Checked;
            this._dataWarehouseInfo.CreateEDVInfo.DatabaseOptions.AutoClose = this.checkBox_EDVAutoClose.Checked;
            this._dataWarehouseInfo.CreateEDVInfo.DatabaseOptions.AutoCreateStatistics = this.checkBox_EDVAutoCreateStatistics.Checked;
            this._dataWarehouseInfo.CreateEDVInfo.DatabaseOptions.AutoShrink = this.checkBox_EDVAutoShrink.Checked;
            this._dataWarehouseInfo.CreateEDVInfo.DatabaseOptions.AutoUpdateStatistics = this.checkBox_EDVAutoUpdateStatistics.Checked;
            this._dataWarehouseInfo.CreateEDVInfo.DatabaseOptions.OwnershipChanging = this.checkBox_EDVCrosDatabaseChaining.Checked;
            this._dataWarehouseInfo.CreateEDVInfo.DatabaseOptions.QuotedIdentifiers = this.checkBox_EDVQuotedIdentifiers.Checked;
            this._dataWarehouseInfo.CreateEDVInfo.DatabaseOptions.RecursiveTriggers = this.checkBox_EDVRecursiveTriggers.Checked;
            this._dataWarehouseInfo.CreateEDVInfo.DatabaseOptions.TornPagesDetection = this.checkBox_EDVTornPagesDetection.Checked;
        }

        private void GetBoundDataDatabaseLogFiles()
        {
            this._dataWarehouseInfo.CreateDatamartInfo.LogFileCollection = databaseFileLogFileControl.DatabaseFiles;
        }

        private void GetBoundDataDatabaseDataFiles()
        {
            this._dataWarehouseInfo.CreateDatamartInfo.DataFileCollection = databaseFileDataFileControl.DatabaseFiles;
            this._dataWarehouseInfo.CreateDatamartInfo.FileGroups = databaseFileDataFileControl.FileGroups;
        }

        /// <summary>
        /// The same copy-back as for the EDV options; after BindData the combo holds only
        /// EnumToStringClass items, so the cast below finds one.
        /// </summary>
        private void GetBoundDataDatabaseOptions()
        {
            if (comboBox_RecoveryModel.SelectedItem != null)
                this._dataWarehouseInfo.CreateDatamartInfo.DatabaseOptions.RecoveryModel = (Recoverymodel)((comboBox_RecoveryModel.SelectedItem as EnumToStringClass).EnumType);
            this._dataWarehouseInfo.CreateDatamartInfo.DatabaseOptions.AnsiNullDefaults = this.checkBox_ANSI.Checked;
            this._dataWarehouseInfo.CreateDatamartInfo.DatabaseOptions.AutoClose = this.checkBox_AutoClose.Checked;
            this._dataWarehouseInfo.CreateDatamartInfo.DatabaseOptions.AutoCreateStatistics = this.checkBox_AutoCreateStatistics.Checked;
            this._dataWarehouseInfo.CreateDatamartInfo.DatabaseOptions.AutoShrink = this.checkBox_AutoShrink.Checked;
            this._dataWarehouseInfo.CreateDatamartInfo.DatabaseOptions.AutoUpdateStatistics = this.checkBox_AutoUpdateStatistics.Checked;
            this._dataWarehouseInfo.CreateDatamartInfo.DatabaseOptions.OwnershipChanging = this.checkBox_CrosDatabaseChaining.Checked;
            this._dataWarehouseInfo.CreateDatamartInfo.DatabaseOptions.QuotedIdentifiers = this.checkBox_QuotedIdentifiers.Checked;
            this._dataWarehouseInfo.CreateDatamartInfo.DatabaseOptions.RecursiveTriggers = this.checkBox_RecursiveTriggers.Checked;
            this._dataWarehouseInfo.CreateDatamartInfo.DatabaseOptions.TornPagesDetection = this.checkBox_TornPagesDetection.Checked;
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            // The datamart file controls are given the datamart name shown in the label, which
            // BindData fills from CreateDatamartInfo.DatabaseName.
            this.databaseFileDataFileControl.DatabaseName = this.lblDatamartName.Text;
            // Unlike the EDV name, the datamart name reaches the file controls only through this
            // click.
            this.databaseFileLogFileControl.DatabaseName = this.lblDatamartName.Text;
        }
    }
}
