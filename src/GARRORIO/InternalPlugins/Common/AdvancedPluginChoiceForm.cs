/*
 * The dialog turns the user's choice between a plugin config file and a titled SQL file into one
 * GARRORIOPluginInfo. The two radio buttons decide which inputs are enabled and highlighted. A
 * picked config file is checked against the plugin schema as soon as it is chosen, through
 * FileFolderChosen. btnOk_Click checks it again before building the entry and appending it to the
 * caller's collection. Every failed check shows a message box and leaves the dialog open without
 * setting DialogResult.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using GARRORIO.Common;
using GARRORIO.Domain;
using GARRORIO.Domain.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.InternalPlugins.Common;
using GARRORIO.ServiceFacade;

namespace GARRORIO.InternalPlugins.Common
{
	/// <summary>
	/// Dialog that appends one plugin entry to ChosenPluginInfo.ChosenPluginInfosAll and closes
	/// with OK. ChosenPluginInfo must be assigned before OK is clicked. Nothing is added on Cancel
	/// or when a check fails.
	/// </summary>
	public class AdvancedPluginChoiceForm : Form
	{
        private GroupBox         groupBox1;
        private RadioButton      radioReadPluginAssembly;
        private RadioButton      radioReadSQLFile;
        private Button           btnOk;
        private Button           btnCancel;
        private Label            label1;
        private Label            label2;
        private Label            label3;
    	private Container        components;
        private Label            label_Heading;
        private TextBox          txtSQLModuleTitle;
        /// <summary>
        /// Like txtPluginModuleConfigFile, its inner text box is set read-only in the designer, so
        /// a path reaches it through the control's file picker or from code, not by typing.
        /// </summary>
        private TextBoxFileFolderOpen txtSQLModuleFilename;
        private TextBoxFileFolderOpen txtPluginModuleConfigFile;
        /// <summary>
        /// Holds the caller's object as given through ChosenPluginInfo; the form only appends to
        /// its ChosenPluginInfosAll, so the caller sees new entries after the dialog closes.
        /// </summary>
        private IChosenPluginInfos _chosenPluginInfos;

        public IChosenPluginInfos ChosenPluginInfo
        {
            get { return _chosenPluginInfos; }
            set { _chosenPluginInfos = value; }
        }

		public AdvancedPluginChoiceForm()
		{
            InitializeComponent();
		}

        /// <summary>
        /// Both radio buttons raise CheckedChanged when the selection moves. Each handler therefore
        /// only switches its own inputs and leaves the other side to its sibling's handler.
        /// </summary>
        private void radioReadSQLFile_CheckedChanged(object sender, System.EventArgs e)
        {
            // Title and SQL file name are enabled exactly while this radio is checked, so
            // switching to the plugin option disables both again.
            this.txtSQLModuleTitle.Enabled    = radioReadSQLFile.Checked;
            this.txtSQLModuleFilename.Enabled = radioReadSQLFile.Checked;

            if (radioReadSQLFile.Checked)
            {
                // The inner boxes are read-only, so they keep the grey Control colour unless set
                // explicitly; white marks the box that is active.
                this.txtSQLModuleFilename.TextBox.BackColor = Color.White;
                this.txtPluginModuleConfigFile.TextBox.BackColor = SystemColors.Control;
            }
        }

        private void radioReadPluginAssembly_CheckedChanged(object sender, System.EventArgs e)
        {
            // Only the config file box is toggled here; the SQL inputs follow radioReadSQLFile in
            // its own handler.
            this.txtPluginModuleConfigFile.Enabled = radioReadPluginAssembly.Checked;
            if (radioReadPluginAssembly.Checked)
            {
                this.txtSQLModuleFilename.TextBox.BackColor = SystemColors.Control;
                this.txtPluginModuleConfigFile.TextBox.BackColor = Color.White;
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // The designer checks the plugin option at start, and the radios share one group
                // box, so one of the two branches normally runs.
                if (radioReadPluginAssembly.Checked)
                {
                    // File.Exists returns false for an empty path, so an empty box also ends in
                    // the file-does-not-exist message.
                    if (File.Exists(txtPluginModuleConfigFile.Text))
                    {
                        FileInfo fileInfo = new FileInfo(txtPluginModuleConfigFile.Text);
                        // The schema check runs again here. A file that exists but fails it is not
                        // added, and the dialog stays open.
                        if (IsPluginModuleConfigFile(fileInfo))
                        {
                            GARRORIOPluginInfo pluginInfo = new GARRORIOPluginInfo();
                            // Only the type and file name are filled for this kind; names and
                            // modules are left to whatever later reads the config file, unlike the
                            // SQL branch below.
                            pluginInfo.PluginType = PluginType.SingleAssemblyPlugin;
                            pluginInfo.Filename = txtPluginModuleConfigFile.Text;

                            // If ChosenPluginInfo was never assigned, this line throws, and the
                            // catch below reports the exception with the dialog still open.
                            _chosenPluginInfos.ChosenPluginInfosAll.Add(pluginInfo);

                            // The result is set before closing, so whatever opened the dialog
                            // modally receives OK.
                            DialogResult = DialogResult.OK;
                            Close();
                        }
                        else
                        {
                            Functions.ShowMessageBox(this, "Der blev ikke valgt en gyldig plugin-konfigurationsfil.", "Plugin-fil mangler", MessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        Functions.ShowMessageBox(this,"Filen eksisterer ikke.", "Plugin-fil mangler", MessageBoxIcon.Error);
                    }
                }
                else if (radioReadSQLFile.Checked)
                {
                    // Title and file name are only compared with the empty string, so text made of
                    // spaces passes this step.
                    if (txtSQLModuleFilename.Text != "" && txtSQLModuleTitle.Text != "" )
                    {
                        // Only existence is checked here; an existing file is accepted without any
                        // look at its contents, unlike the schema check in the plugin branch.
                        if (File.Exists(txtSQLModuleFilename.Text))
                        {
                            GARRORIOPluginInfo pluginInfo = new GARRORIOPluginInfo();
                            pluginInfo.PluginType     = PluginType.SQLSingleModulePlugin;
                            // The title is both the identity name and the display name of the
                            // plugin and of its single module.
                            pluginInfo.IdentityName   = txtSQLModuleTitle.Text;
                            pluginInfo.DisplayName    = txtSQLModuleTitle.Text;
                            pluginInfo.Filename       = txtSQLModuleFilename.Text; 

                            // The single module repeats the plugin's title and file, and is given
                            // a new empty list as its last argument.
                            pluginInfo.PluginModuleInfos.Add(
                                new GARRORIOPluginModuleInfo(txtSQLModuleTitle.Text, txtSQLModuleTitle.Text, txtSQLModuleFilename.Text, true, false, new ArrayList()));
                            _chosenPluginInfos.ChosenPluginInfosAll.Add(pluginInfo);

                            DialogResult = DialogResult.OK;
                            Close();
                        }
                        else
                        {
                            Functions.ShowMessageBox(this,"Filen eksisterer ikke.", "SQL-fil mangler", MessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        Functions.ShowMessageBox(this, 
                            "SQL-modulet skal være navngivet, og der skal være angivet en filsti og filnavn.", 
                            "Titel og/eller fil mangler", MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the checks, the service call or the list append ends here,
                // with DialogResult untouched, so the dialog stays open for another try.
                Functions.SetNormalCursor(this);
                Functions.ShowMessageBox(ex);
            }
        }

		/// <summary>
		/// Components are disposed only on an explicit dispose; the base call runs in both cases
		/// and releases the form's own handle.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtSQLModuleTitle = new System.Windows.Forms.TextBox();
            this.txtSQLModuleFilename = new TextBoxFileFolderOpen();
            this.txtPluginModuleConfigFile = new TextBoxFileFolderOpen();
            this.radioReadSQLFile = new System.Windows.Forms.RadioButton();
            this.radioReadPluginAssembly = new System.Windows.Forms.RadioButton();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label_Heading = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.txtSQLModuleTitle);
            this.groupBox1.Controls.Add(this.txtSQLModuleFilename);
            this.groupBox1.Controls.Add(this.radioReadSQLFile);
            this.groupBox1.Controls.Add(this.radioReadPluginAssembly);
            this.groupBox1.Controls.Add(this.txtPluginModuleConfigFile);
            this.groupBox1.Location = new System.Drawing.Point(16, 64);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(600, 328);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Indlæs nyt plugin / SQL-fil";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(72, 88);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(48, 17);
            this.label3.TabIndex = 7;
            this.label3.Text = "Filnavn";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(72, 240);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 16);
            this.label2.TabIndex = 6;
            this.label2.Text = "Filnavn";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(72, 208);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(32, 16);
            this.label1.TabIndex = 5;
            this.label1.Text = "Titel";
            // 
            // txtSQLModuleTitle
            // 
            this.txtSQLModuleTitle.Enabled = false;
            this.txtSQLModuleTitle.Location = new System.Drawing.Point(120, 208);
            this.txtSQLModuleTitle.Name = "txtSQLModuleTitle";
            this.txtSQLModuleTitle.Size = new System.Drawing.Size(152, 20);
            this.txtSQLModuleTitle.TabIndex = 4;
            this.txtSQLModuleTitle.Text = "";
            // 
            // txtSQLModuleFilename
            // 
            this.txtSQLModuleFilename.CheckFileExists = true;
            this.txtSQLModuleFilename.ChosenPath = null;
            this.txtSQLModuleFilename.Enabled = false;
            this.txtSQLModuleFilename.Filter = "sql filer (*.sql)|*.sql";
            this.txtSQLModuleFilename.Location = new System.Drawing.Point(120, 240);
            this.txtSQLModuleFilename.Name = "txtSQLModuleFilename";
            this.txtSQLModuleFilename.Size = new System.Drawing.Size(344, 20);
            this.txtSQLModuleFilename.TabIndex = 3;
            this.txtSQLModuleFilename.TextBoxFileFolderOpenType = TextBoxFileFolderOpenType.File;
            this.txtSQLModuleFilename.TextBox.ReadOnly = true;
            this.txtSQLModuleFilename.TextBox.BackColor = System.Drawing.SystemColors.Control;
            // 
            // txtPluginModuleConfigFile
            // 
            this.txtPluginModuleConfigFile.CheckFileExists = true;
            this.txtPluginModuleConfigFile.ChosenPath = null;
            this.txtPluginModuleConfigFile.Filter = "plugin config files (*.plugin.config)|*.plugin.config";
            this.txtPluginModuleConfigFile.Location = new System.Drawing.Point(120, 88);
            this.txtPluginModuleConfigFile.Name = "txtPluginModuleConfigFile";
            this.txtPluginModuleConfigFile.Size = new System.Drawing.Size(344, 20);
            this.txtPluginModuleConfigFile.TabIndex = 0;
            this.txtPluginModuleConfigFile.TextBoxFileFolderOpenType = TextBoxFileFolderOpenType.File;
            this.txtPluginModuleConfigFile.TextBox.ReadOnly = true;
            this.txtPluginModuleConfigFile.TextBox.BackColor = System.Drawing.Color.White;
            this.txtPluginModuleConfigFile.FileFolderChosen += new TextBoxFileFolderOpen.FileFolderChosenEvent(this.PluginModuleConfigFile_FileFolderChosen);
			// 
			// radioReadSQLFile
			// 
            this.radioReadSQLFile.Location = new System.Drawing.Point(56, 176);
            this.radioReadSQLFile.Name = "radioReadSQLFile";
            this.radioReadSQLFile.Size = new System.Drawing.Size(160, 24);
            this.radioReadSQLFile.TabIndex = 2;
            this.radioReadSQLFile.Text = "Indlæs SQL-fil";
            this.radioReadSQLFile.CheckedChanged += new System.EventHandler(this.radioReadSQLFile_CheckedChanged);
			// 
			// radioReadPluginAssembly
			// 
            this.radioReadPluginAssembly.Checked = true;
            this.radioReadPluginAssembly.Location = new System.Drawing.Point(56, 56);
            this.radioReadPluginAssembly.Name = "radioReadPluginAssembly";
            this.radioReadPluginAssembly.Size = new System.Drawing.Size(160, 24);
            this.radioReadPluginAssembly.TabIndex = 0;
            this.radioReadPluginAssembly.TabStop = true;
            this.radioReadPluginAssembly.Text = "Indlæs ny plugin.config";
            this.radioReadPluginAssembly.CheckedChanged += new System.EventHandler(this.radioReadPluginAssembly_CheckedChanged);
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(536, 408);
			this.btnOk.Name = "btnOk";
			this.btnOk.TabIndex = 1;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.CausesValidation = false;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(448, 408);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Annuller";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// label_Heading
			// 
			this.label_Heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label_Heading.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label_Heading.Location = new System.Drawing.Point(16, 16);
			this.label_Heading.Name = "label_Heading";
			this.label_Heading.Size = new System.Drawing.Size(344, 32);
			this.label_Heading.TabIndex = 12;
			this.label_Heading.Text = "Avanceret valg af plugin";
			// 
			// AdvancedPluginChoiceForm
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(632, 446);
			this.ControlBox = false;
			this.Controls.Add(this.label_Heading);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.groupBox1);
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(640, 480);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(640, 480);
			this.Name = "AdvancedPluginChoiceForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Avanceret valg af plugin";
			this.TopMost = true;
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
		}
		#endregion

        private bool IsPluginModuleConfigFile(FileInfo fileInfo)
        {
            // Delegates the schema test to the plugin logic service, with the schema folder name
            // from Configuration, and is shared by the pick-time and the OK-time checks.
            return ServiceLocator.PluginLogic().IsPluginModuleConfigFile(fileInfo, Configuration.PluginSchemaFolderName);
        }

        /// <summary>
        /// Runs when a file is picked. A non-empty choice that fails the plugin config check clears
        /// the text box, so a later OK reports that the file does not exist instead of adding it.
        /// </summary>
        private void PluginModuleConfigFile_FileFolderChosen(string strFile)
        {
            // A null or empty choice passes through without a check or a message, leaving the text
            // box as the control left it.
            if (strFile != null && strFile != "")
            {
                FileInfo fileInfo = new FileInfo(strFile);
                // A valid file keeps its path in the text box; only a failing one is cleared and
                // reported.
                if (!IsPluginModuleConfigFile(fileInfo))
                {
                    txtPluginModuleConfigFile.Text = "";
                    Functions.ShowMessageBox(this, "Den valgte fil er ikke en plugin.config-fil.", "Forkert filtype", MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Cancel closes through the DialogResult set on the button in the designer.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
        }
	}
}
