/*
 * A final wizard page that reports the outcome of the run in a single label. When the form loads,
 * it reads RunResult from the state controller and shows its error messages if the run failed.
 * Otherwise it shows one of two completion texts. Which text appears depends on whether
 * JobDMScheduleInfo.RunNow says the database update starts immediately or follows the run
 * calendar. Its navigation hooks do nothing, and leaving the page is always allowed.
 */
namespace GARRORIO.InternalPlugins.InternalEndPlugin
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using GARRORIO.Interface.Common;
    using GARRORIO.Framework.Classes;
    using GARRORIO.Framework.Common;
    using GARRORIO.Framework.Interface;

    public class InstallationStatusDialog : GARRORIOBaseDialog, ILDVDialog
    {
        private System.Windows.Forms.Label label_Heading;
        private System.Windows.Forms.Label lblStatusText;

        /// <summary>
        /// Source of both RunResult and JobDMScheduleInfo, read once when the form loads.
        /// </summary>
        private IStateController _stateController;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public InstallationStatusDialog(IStateController stateController)
        {
            InitializeComponent();

            _stateController = stateController;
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

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label_Heading = new System.Windows.Forms.Label();
            this.lblStatusText = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label_Heading
            // 
            this.label_Heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label_Heading.Location = new System.Drawing.Point(16, 16);
            this.label_Heading.Name = "label_Heading";
            this.label_Heading.Size = new System.Drawing.Size(544, 32);
            this.label_Heading.TabIndex = 10;
            this.label_Heading.Text = "Status for opdatering";
            // 
            // lblStatusText
            // 
            this.lblStatusText.Location = new System.Drawing.Point(16, 48);
            this.lblStatusText.Name = "lblStatusText";
            this.lblStatusText.Size = new System.Drawing.Size(544, 184);
            this.lblStatusText.TabIndex = 11;
            // 
            // InstallationStatusDialog
            // 
            this.Controls.Add(this.lblStatusText);
            this.Controls.Add(this.label_Heading);
            this.Name = "InstallationStatusDialog";
            this.Load += new System.EventHandler(this.InstallationStatusDialog_Load);
            this.ResumeLayout(false);

        }
        #endregion

        #region ILDVDialog Members

        public GARRORIODialogInfo GARRORIODialogInfo { get { return new GARRORIODialogInfo("Installation status"); } }
        public void PreEndDisplay(GARRORIODialogDirection direction) { }
        public void EndDisplay(GARRORIODialogDirection direction) { }
        public void StartDisplay(GARRORIODialogDirection direction) { }

        public bool ValidateTermination(GARRORIODialogDirection direction)
        {
            // Nothing on this page can block navigation, so termination is unconditionally
            // accepted.
            return true;
        }

        #endregion

        private void InstallationStatusDialog_Load(object sender, System.EventArgs e)
        {
          // Runs on Load, so the text reflects the state controller at the moment the form is
          // first shown.
          GARRORIORunResult RunResult = _stateController.RunResult;
          bool ErrorOccured = false;

          // A null RunResult is treated like success and falls through to the completion messages.
          if (RunResult != null)
          {
            if (!RunResult.RunSucceeded)
            {
              ErrorOccured = true;
              lblStatusText.Text = RunResult.ErrorMessages;
            }
          }

          if (!ErrorOccured)
          {
            // RunNow chooses between saying the database update is already running and saying it
            // will start according to the run calendar.
            if (_stateController.JobDMScheduleInfo.RunNow)
              lblStatusText.Text = "Installationen er udført, og opdateringen af indhold i databasen er i gang.";
            else
              lblStatusText.Text = "Installationen er udført, og opdateringen af indhold på databasen startes jævnfør kørselskalenderen.";
          }
        }
    }
}
