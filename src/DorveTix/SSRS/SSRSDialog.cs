/*
 * A wizard page that lets the user choose a report server URL, test a connection to it through
 * reportServiceHelper, and name the folder the reports are placed in. BindData fills the URL combo
 * box and the folder text box from stored info values, expanding placeholders on the way in.
 * GetBoundData writes the choices back, turning the startup path into a placeholder again. The
 * Test button and Forward validation both run doUseChosenServer, and editing the URL resets the
 * helper's Connected flag so the next Forward tests again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Text.RegularExpressions;

using GARRORIO;
using GARRORIO.Common;
using GARRORIO.Framework.Common;
using GARRORIO.Common.Exceptions;
using DallaVel;

namespace DorveTix.SSRS
{
	public class SSRSDialog : UserDialog
	{
		private GroupBox groupBox_SQLServer;
        private RichTextBox rtbMessage;
        private Button btnUseChosenServer;
        protected Label label_Heading;
        protected Label label_Explanation;
		private Label label1;
		private ProgressBar pbxSSRSServer;
		private Label label5;
		private GroupBox gbxRootFolder;
		private Label label7;
		private Label label8;
		private Label lblLocalhostWarning;
		private TextBox tbxRootFolderName;
		private ToolTip ttxHoverInfo;
		private ComboBox cbxSSRSServerURL;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Set from outside the dialog. When it is null, ValidateTermination never reports success,
		/// so Forward stays blocked. doUseChosenServer calls it without a null check, so it must be
		/// set before the Test button is pressed.
		/// </summary>
		public ReportServiceHelper reportServiceHelper { get; set; }

		#region Constructors
		public SSRSDialog()
		{
			InitializeComponent();
		}
		public SSRSDialog(string PluginIdentityName, StateController stateController)
			: base(PluginIdentityName, stateController)
		{
			InitializeComponent();
			// Assigned after InitializeComponent, so the base constructor's own setup runs first.
			_dialogInfo = "SSRS Dialog";
		}
		#endregion

		#region Windows Forms

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				// components owns the tooltip created in InitializeComponent, so disposing it also
				// releases ttxHoverInfo.
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SSRSDialog));
            this.groupBox_SQLServer = new System.Windows.Forms.GroupBox();
            this.cbxSSRSServerURL = new System.Windows.Forms.ComboBox();
            this.lblLocalhostWarning = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnUseChosenServer = new System.Windows.Forms.Button();
            this.pbxSSRSServer = new System.Windows.Forms.ProgressBar();
            this.label5 = new System.Windows.Forms.Label();
            this.rtbMessage = new System.Windows.Forms.RichTextBox();
            this.label_Heading = new System.Windows.Forms.Label();
            this.label_Explanation = new System.Windows.Forms.Label();
            this.gbxRootFolder = new System.Windows.Forms.GroupBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.tbxRootFolderName = new System.Windows.Forms.TextBox();
            this.ttxHoverInfo = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errProvider)).BeginInit();
            this.groupBox_SQLServer.SuspendLayout();
            this.gbxRootFolder.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_SQLServer
            // 
            this.groupBox_SQLServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox_SQLServer.Controls.Add(this.cbxSSRSServerURL);
            this.groupBox_SQLServer.Controls.Add(this.lblLocalhostWarning);
            this.groupBox_SQLServer.Controls.Add(this.label1);
            this.groupBox_SQLServer.Controls.Add(this.btnUseChosenServer);
            this.groupBox_SQLServer.Controls.Add(this.pbxSSRSServer);
            this.groupBox_SQLServer.Controls.Add(this.label5);
            this.groupBox_SQLServer.Location = new System.Drawing.Point(16, 80);
            this.groupBox_SQLServer.Name = "groupBox_SQLServer";
            this.groupBox_SQLServer.Size = new System.Drawing.Size(760, 104);
            this.groupBox_SQLServer.TabIndex = 2;
            this.groupBox_SQLServer.TabStop = false;
            this.groupBox_SQLServer.Text = "Vælg rapportserver";
            // 
            // cbxSSRSServerURL
            // 
            this.cbxSSRSServerURL.FormattingEnabled = true;
            this.cbxSSRSServerURL.Location = new System.Drawing.Point(152, 16);
            this.cbxSSRSServerURL.Name = "cbxSSRSServerURL";
            this.cbxSSRSServerURL.Size = new System.Drawing.Size(424, 21);
            this.cbxSSRSServerURL.TabIndex = 3;
            this.cbxSSRSServerURL.TextChanged += new System.EventHandler(this.cbxSSRSServerURL_TextChanged);
            // 
            // lblLocalhostWarning
            // 
            this.lblLocalhostWarning.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLocalhostWarning.Location = new System.Drawing.Point(24, 72);
            this.lblLocalhostWarning.Name = "lblLocalhostWarning";
            this.lblLocalhostWarning.Size = new System.Drawing.Size(696, 23);
            this.lblLocalhostWarning.TabIndex = 0;
            this.lblLocalhostWarning.Text = "Bemærk det er ikke en god ide at benytte localhost. Da URL\'en også skal kunne be" +
    "nyttes i for eksempel kube dimensioner";
            this.lblLocalhostWarning.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(24, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "Rapportserver URL:";
            // 
            // btnUseChosenServer
            // 
            this.btnUseChosenServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUseChosenServer.Cursor = System.Windows.Forms.Cursors.Default;
            this.btnUseChosenServer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnUseChosenServer.Image = ((System.Drawing.Image)(resources.GetObject("btnUseChosenServer.Image")));
            this.btnUseChosenServer.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnUseChosenServer.Location = new System.Drawing.Point(584, 16);
            this.btnUseChosenServer.Name = "btnUseChosenServer";
            this.btnUseChosenServer.Size = new System.Drawing.Size(106, 23);
            this.btnUseChosenServer.TabIndex = 2;
            this.btnUseChosenServer.Text = "&Test forbindelse";
            this.btnUseChosenServer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.ttxHoverInfo.SetToolTip(this.btnUseChosenServer, "Benyt denne knap til at teste forbindelse til den indtastet SSRS server URL");
            this.btnUseChosenServer.Click += new System.EventHandler(this.btnUseChosenServer_Click);
            // 
            // pbxSSRSServer
            // 
            this.pbxSSRSServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pbxSSRSServer.Location = new System.Drawing.Point(152, 48);
            this.pbxSSRSServer.Maximum = 2;
            this.pbxSSRSServer.Name = "pbxSSRSServer";
            this.pbxSSRSServer.Size = new System.Drawing.Size(424, 16);
            this.pbxSSRSServer.Step = 1;
            this.pbxSSRSServer.TabIndex = 0;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(24, 48);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(120, 16);
            this.label5.TabIndex = 0;
            this.label5.Text = "Checker forbindelsen:";
            // 
            // rtbMessage
            // 
            this.rtbMessage.Location = new System.Drawing.Point(432, 16);
            this.rtbMessage.Name = "rtbMessage";
            this.rtbMessage.ReadOnly = true;
            this.rtbMessage.Size = new System.Drawing.Size(304, 20);
            this.rtbMessage.TabIndex = 0;
            this.rtbMessage.TabStop = false;
            this.rtbMessage.Text = "Der er endnu ikke valgt en server";
            this.rtbMessage.Visible = false;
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
            this.label_Explanation.Size = new System.Drawing.Size(512, 23);
            this.label_Explanation.TabIndex = 0;
            this.label_Explanation.Text = "Vælg den rapportserver (SSRS) som rapporterne skal lægges på";
            this.label_Explanation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gbxRootFolder
            // 
            this.gbxRootFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbxRootFolder.Controls.Add(this.label7);
            this.gbxRootFolder.Controls.Add(this.label8);
            this.gbxRootFolder.Controls.Add(this.tbxRootFolderName);
            this.gbxRootFolder.Location = new System.Drawing.Point(16, 190);
            this.gbxRootFolder.Name = "gbxRootFolder";
            this.gbxRootFolder.Size = new System.Drawing.Size(760, 72);
            this.gbxRootFolder.TabIndex = 3;
            this.gbxRootFolder.TabStop = false;
            this.gbxRootFolder.Text = "Foldernavngivning";
            // 
            // label7
            // 
            this.label7.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(24, 40);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(696, 23);
            this.label7.TabIndex = 0;
            this.label7.Text = "Det anbefales at benytte datamartnavnet eller omskrivning heraf";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(24, 16);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(120, 23);
            this.label8.TabIndex = 0;
            this.label8.Text = "Foldernavn:";
            // 
            // tbxRootFolderName
            // 
            this.tbxRootFolderName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbxRootFolderName.Location = new System.Drawing.Point(152, 16);
            this.tbxRootFolderName.Name = "tbxRootFolderName";
            this.tbxRootFolderName.Size = new System.Drawing.Size(424, 20);
            this.tbxRootFolderName.TabIndex = 1;
            this.tbxRootFolderName.Text = "[datamartname]";
            this.ttxHoverInfo.SetToolTip(this.tbxRootFolderName, "Navngivning af folderen hvor rapportmapperne lægges i");
            this.tbxRootFolderName.TextChanged += new System.EventHandler(this.tbxRootFolderName_TextChanged);
            // 
            // SSRSDialog
            // 
            this.Controls.Add(this.label_Heading);
            this.Controls.Add(this.label_Explanation);
            this.Controls.Add(this.groupBox_SQLServer);
            this.Controls.Add(this.rtbMessage);
            this.Controls.Add(this.gbxRootFolder);
            this.Name = "SSRSDialog";
            ((System.ComponentModel.ISupportInitialize)(this.errProvider)).EndInit();
            this.groupBox_SQLServer.ResumeLayout(false);
            this.gbxRootFolder.ResumeLayout(false);
            this.gbxRootFolder.PerformLayout();
            this.ResumeLayout(false);

        }
		#endregion

        #region SQLServer Choice
        /// <summary>
        /// The progress bar holds the state: 0 means failed, 1 means testing, 2 means connected. A
        /// value still at 1 after the try block means Connect did not throw.
        /// </summary>
        private void doUseChosenServer()
        {
            // Must be paired with SetNormalCursor at the end of the method, which turns the wait
            // cursor off again.
            SetWaitCursor(ParentForm, true);

            pbxSSRSServer.Value = 1;
            // Clears an earlier error first, so a successful retest leaves no error marker on the
            // button.
            errProvider.SetError(btnUseChosenServer, "");
            try
            {
                 // Failure is reported by CouldNotConnectException. ValidateTermination judges
                 // success by reportServiceHelper.Connected, not by the progress bar.
                 reportServiceHelper.Connect(cbxSSRSServerURL.Text);
            }
            catch (CouldNotConnectException e)
            {
                pbxSSRSServer.Value = 0;
                btnUseChosenServer.Image = GARRORIO.Common.Functions.GetEmbeddedBitmap(GetType().Assembly, "DorveTix.SSRS.SSRSPlugin.images.goButton.png");
                ShowMessage("Der opstod en fejl ved valgte SSRS url, hold musen over den røde cirkel for at se fejl beskeden"
                    , "Kunne ikke opnå forbindelse til SSRS URL", MessageBoxIcon.Exclamation);
                // The error provider shows this message when the mouse hovers over its icon, as
                // the message box above tells the user.
                errProvider.SetError(btnUseChosenServer, e.Message);
            }
            if (pbxSSRSServer.Value == 1)
            {
                pbxSSRSServer.Value = 2;
                btnUseChosenServer.Image = GARRORIO.Common.Functions.GetEmbeddedBitmap(GetType().Assembly, "DorveTix.SSRS.SSRSPlugin.images.OK.gif");
            }
            SetNormalCursor(ParentForm, true);
        }
        #endregion
        #region binding stuff
        protected override void GetBoundData()
        {
            base.GetBoundData();

            // The stored path uses "/" as separator, unlike the "\" keys used by the config's
            // folder index.
            string rootFolder = GetInfoData("FrontEndFolder");
            // Keeps everything up to and including the last "/", so the user's folder name
            // replaces only the last part. For example, "/A/B" with text "C" gives "/A/C".
            if (rootFolder.LastIndexOf("/") > -1)
            {
                rootFolder = rootFolder.Substring(0, rootFolder.LastIndexOf("/") + 1);
            }
            // The startup path is stored as a placeholder and expanded again in BindData, so the
            // saved value still works if the application is installed somewhere else.
            SetInfoData("SSRSFolder",GetInfoData("SSRSFolder").Replace(Application.StartupPath,"[ApplicationStartUpPath]"));
            string frontEndFolder = rootFolder + tbxRootFolderName.Text;

            SetInfoData("FrontEndFolder", frontEndFolder);

            // The combo box itself is passed here, not its Text.
            SetInfoData("FrontEndServer", cbxSSRSServerURL);
        }
        protected override void BindData()
        {
            base.BindData();
            // Reverses the placeholder written by GetBoundData, so the working value is an
            // absolute path while the page is shown.
            SetInfoData("SSRSFolder", GetInfoData("SSRSFolder").Replace("[ApplicationStartUpPath]", Application.StartupPath));
            // The version placeholder is filled with the running application's product version in
            // both URLs.
            SetInfoData("ManuelServerURL", GetInfoData("ManuelServerURL").Replace("[WIZversion]", Application.ProductVersion));
            SetInfoData("PackageDownloadURL", GetInfoData("PackageDownloadURL").Replace("[WIZversion]", Application.ProductVersion));
            //Folder labels
            string folder = GetInfoData("FrontEndFolder");
            // The text box shows only the part after the last "/", the part GetBoundData later
            // replaces.
            if (folder.LastIndexOf("/") > -1)
            {
                folder = folder.Substring(folder.LastIndexOf("/") + 1);
            }
            tbxRootFolderName.Text = folder;

            // Both placeholder spellings become the datamart name. The designer's default text
            // "[datamartname]" therefore shows the real name on first display.
            tbxRootFolderName.Text = tbxRootFolderName.Text.Replace("[datamartname]", _stateController.DataWarehouseInfo.DataWarehouseDMName);
            tbxRootFolderName.Text = tbxRootFolderName.Text.Replace("_datamartname", _stateController.DataWarehouseInfo.DataWarehouseDMName);

            string UrlRedirect = GetInfoData("DefaultSSRSServerURL");
            // The default URL template can name the local machine through "[localhost]", which
            // becomes the machine name here.
            UrlRedirect = UrlRedirect.Replace("[localhost]", Environment.MachineName);
            string localhostInstName = "";
            // For a named instance such as "SRV\INST", this gives "_INST". A default instance
            // gives an empty string, so "_[instanceName]" is removed from the URL.
            if (_stateController.DataWarehouseInfo.ServerInfo.ServerName.IndexOf(@"\") > -1) {
                localhostInstName = "_" + _stateController.DataWarehouseInfo.ServerInfo.ServerName.Split('\\')[1];
            }
            UrlRedirect = UrlRedirect.Replace("_[instanceName]", localhostInstName);

            string FrontEndServer = String.Empty;
            // A server saved by an earlier GetBoundData is preferred over the default and is also
            // passed to the URL helper.
            if (ExistsInfoDataKey("FrontEndServer"))
            {
                FrontEndServer = GetInfoData("FrontEndServer");
            }
            // SelectedIndex = 0 below assumes the URL helper returned at least one URL. With an
            // empty list it throws.
            cbxSSRSServerURL.Items.Clear(); cbxSSRSServerURL.SelectedText = String.Empty; cbxSSRSServerURL.Text = String.Empty;
            foreach (string url in GARRORIO.Common.Functions.GetReportServerUrls(UrlRedirect, FrontEndServer))
            {
                cbxSSRSServerURL.Items.Add(url);
            }
            if (!String.IsNullOrEmpty(FrontEndServer))
            {
                // Text was cleared above, so this inserts the saved URL as the whole text, even
                // when it is not one of the listed items.
                cbxSSRSServerURL.SelectedText = FrontEndServer;
            }
            else
            {
                cbxSSRSServerURL.SelectedIndex = 0;
            }
        }
        #endregion        

        public override bool ValidateTermination(GARRORIODialogDirection direction)
        {
            bool result = base.ValidateTermination(direction);
            errProvider.SetError(tbxRootFolderName, "");
            // Only Forward (Next) runs these checks: a live report server connection and a non-empty
            // folder name. Any other direction returns just the base result.
            if (direction == GARRORIODialogDirection.Forward)
            {
                // On Forward an untested URL is tested automatically, so the user does not have to
                // press Test first.
                if ((reportServiceHelper != null) && (!reportServiceHelper.Connected))
                {
                    doUseChosenServer();
                }
                result = result && (reportServiceHelper != null && reportServiceHelper.Connected);
                if (result)
                {
                    // The folder name is checked only once the connection succeeds, so at most one
                    // of the two errors is shown at a time.
                    result = result && (tbxRootFolderName.Text != "");
                    if (!result)
                    {
                        errProvider.SetError(tbxRootFolderName, "Der skal angives et foldernavn");
                    }
                }
            }
            return result;
        }
        #endregion
        private void btnUseChosenServer_Click(object sender, EventArgs e)
        {
            doUseChosenServer();
        }

        private void tbxRootFolderName_TextChanged(object sender, EventArgs e)
        {
            // Empty text is skipped. This also stops the Clear call below from starting a second
            // rewrite.
            if (tbxRootFolderName.Text.Length > 0)
            {
                // Any text that is not all word characters is rebuilt. Trailing non-word
                // characters are removed, then every other one becomes "_", so "my dm!" becomes
                // "my_dm". Setting the text again fires this handler once more, and the clean text
                // then passes the check.
                Regex objAlphaNumericPattern = new Regex(@"^(\w)+$");
                string checkString = "";
                if (!objAlphaNumericPattern.IsMatch(tbxRootFolderName.Text))
                {
                    checkString = tbxRootFolderName.Text;
                    tbxRootFolderName.Clear();

                    // Trailing non-word characters are removed first so they do not become
                    // trailing underscores. For example, "a-b!!" becomes "a-b" and then "a_b".
                    checkString = Regex.Replace(checkString, @"\W+$", "");
                    checkString = Regex.Replace(checkString, @"\W", "_");

                    // AppendText puts the caret at the end of the rewritten text, and its
                    // TextChanged event re-runs this handler, which now passes the regex.
                    tbxRootFolderName.AppendText(checkString);
                }
            }
        }

        private void cbxSSRSServerURL_TextChanged(object sender, EventArgs e)
        {
            if (cbxSSRSServerURL.Text.ToLower().IndexOf("localhost") > -1)
            {
                lblLocalhostWarning.Visible = true;
            }
            else
            {
                lblLocalhostWarning.Visible = false;
            }
            // Editing the URL drops a test already passed, so the user has to test the new address
            // before moving on.
            if ((reportServiceHelper != null) && (reportServiceHelper.Connected))
            {
                reportServiceHelper.Connected = false;
                // Setting the bar to 0 and the button image back to the go icon shows the untested
                // state again.
                pbxSSRSServer.Value = 0;
                btnUseChosenServer.Image = GARRORIO.Common.Functions.GetEmbeddedBitmap(GetType().Assembly, "DorveTix.SSRS.SSRSPlugin.images.goButton.png");
            }
        }
    }
}
