/*
 * Shows the user a summary of what is about to be installed, as a page in the wizard framework.
 * The constructor builds the two labels and keeps the state controller; the ILDVDialog members are
 * the hooks the framework calls. Only StartDisplay does real work: it reads the server, database
 * and module choices from the controller and rebuilds the explanation text from scratch on every
 * call, so it never shows stale values. ValidateTermination returns true, so the page never holds
 * the user back.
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

    /// <summary>
    /// Siden før installationen: viser de valg, der installeres, så brugeren kan bekræfte dem.
    /// </summary>
    public class ConfirmDialog : GARRORIOBaseDialog, ILDVDialog
    {
        private System.Windows.Forms.Label label_Heading;
        private System.Windows.Forms.Label label_Explanation;

        private IStateController _stateController;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public ConfirmDialog(IStateController stateController)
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
            this.label_Explanation = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label_Heading
            // 
            this.label_Heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label_Heading.Location = new System.Drawing.Point(16, 16);
            this.label_Heading.Name = "label_Heading";
            this.label_Heading.Size = new System.Drawing.Size(544, 32);
            this.label_Heading.TabIndex = 10;
            this.label_Heading.Text = "Bekræft installation";
            // 
            // label_Explanation
            // 
            this.label_Explanation.Location = new System.Drawing.Point(16, 48);
            this.label_Explanation.Name = "label_Explanation";
            this.label_Explanation.Size = new System.Drawing.Size(544, 184);
            this.label_Explanation.TabIndex = 11;
            // 
            // ConfirmDialog
            // 
            this.Controls.Add(this.label_Explanation);
            this.Controls.Add(this.label_Heading);
            this.Name = "ConfirmDialog";
            this.ResumeLayout(false);

        }
        #endregion

        #region ILDVDialog Members

        public GARRORIODialogInfo GARRORIODialogInfo { get { return new GARRORIODialogInfo("Bekræft installation"); } }
        public void PreEndDisplay(GARRORIODialogDirection direction) { }
        public void EndDisplay(GARRORIODialogDirection direction) { }

        /// <summary>
        /// Viser server, databaser og valgte moduler, som de står i state nu.
        /// </summary>
        public void StartDisplay(GARRORIODialogDirection direction)
        {
            IDataWarehouseInfo dataWarehouseInfo = _stateController.DataWarehouseInfo;
            // For example, server S1, EDV E with CreateNewEDV true and datamart D with
            // CreateNewDatamart false give "Server: S1", "EDV: E (ny)" and "Datamart: D" on
            // separate lines, then a blank line and "Moduler:".
            string text = "Server: " + dataWarehouseInfo.ServerInfo.ServerName + "\r\n"
                + "EDV: " + dataWarehouseInfo.DataWarehouseEDVName + (dataWarehouseInfo.CreateNewEDV ? " (ny)" : "") + "\r\n"
                + "Datamart: " + dataWarehouseInfo.DataWarehouseDMName + (dataWarehouseInfo.CreateNewDatamart ? " (ny)" : "") + "\r\n\r\nModuler:";
            // With no chosen plugins the Moduler heading still appears, with nothing under it.
            if (_stateController.ChosenPluginInfos != null)
            {
                foreach (ILDVPluginInfo pluginInfo in _stateController.ChosenPluginInfos.ChosenPluginInfosAll)
                {
                    // Each module goes on its own line, indented four spaces under the heading.
                    text += "\r\n    " + pluginInfo.DisplayName;
                }
            }
            label_Explanation.Text = text + "\r\n\r\nTryk på Næste for at installere.";
        }

        /// <summary>
        /// Nothing on this page can be invalid, so leaving is allowed in either direction.
        /// </summary>
        public bool ValidateTermination(GARRORIODialogDirection direction)
        {
            return true;
        }

        #endregion
    }
}
