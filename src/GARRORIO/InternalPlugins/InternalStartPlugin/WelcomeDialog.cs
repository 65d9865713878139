/*
 * Shows the wizard's fixed first page: a heading and an explanation whose texts are all set in
 * InitializeComponent. The constructor builds the labels and keeps the state controller. Each
 * ILDVDialog hook is empty or returns a constant, so the page has no state of its own and lets the
 * user move on at once.
 */
namespace GARRORIO.InternalPlugins.InternalStartPlugin
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using GARRORIO.Interface.Common;
    using GARRORIO.Framework.Classes;
    using GARRORIO.Framework.Common;
    using GARRORIO.Framework.Interface;

    /// <summary>
    /// Guidens første side: fortæller, hvad guiden gør.
    /// </summary>
    public class WelcomeDialog : GARRORIOBaseDialog, ILDVDialog
    {
        private System.Windows.Forms.Label label_Heading;
        private System.Windows.Forms.Label label_Explanation;

        private IStateController _stateController;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public WelcomeDialog(IStateController stateController)
        {
            InitializeComponent();

            _stateController = stateController;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container needs explicit disposal; the labels sit in Controls and
            // are disposed by base.Dispose.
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
            this.label_Heading.Text = "Velkommen";
            // 
            // label_Explanation
            // 
            this.label_Explanation.Location = new System.Drawing.Point(16, 48);
            this.label_Explanation.Name = "label_Explanation";
            this.label_Explanation.Size = new System.Drawing.Size(544, 184);
            this.label_Explanation.TabIndex = 11;
            this.label_Explanation.Text = "Denne guide opretter eller opdaterer et datavarehus (EDV) og en datamart på en SQL-server og installerer de valgte moduler.\r\n\r\nTryk på Næste for at begynde.";
            // 
            // WelcomeDialog
            // 
            this.Controls.Add(this.label_Explanation);
            this.Controls.Add(this.label_Heading);
            this.Name = "WelcomeDialog";
            this.ResumeLayout(false);

        }
        #endregion

        #region ILDVDialog Members

        /// <summary>
        /// The title matches the heading label's text.
        /// </summary>
        public GARRORIODialogInfo GARRORIODialogInfo { get { return new GARRORIODialogInfo("Velkommen"); } }
        public void PreEndDisplay(GARRORIODialogDirection direction) { }
        public void EndDisplay(GARRORIODialogDirection direction) { }
        /// <summary>
        /// Nothing needs refreshing on display, as no text depends on state.
        /// </summary>
        public void StartDisplay(GARRORIODialogDirection direction) { }

        public bool ValidateTermination(GARRORIODialogDirection direction)
        {
            return true;
        }

        #endregion
    }
}
