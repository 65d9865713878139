using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace GARRORIO_StandardPlugin
{
    public partial class HelpStandardPluginForm
    {
        public System.Windows.Forms.RichTextBox rtbHelpMessage;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise <c>false</c>.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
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
            this.rtbHelpMessage = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // rtbHelpMessage
            // 
            this.rtbHelpMessage.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.rtbHelpMessage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.rtbHelpMessage.Location = new System.Drawing.Point(0, 0);
            this.rtbHelpMessage.Name = "rtbHelpMessage";
            this.rtbHelpMessage.ReadOnly = true;
            this.rtbHelpMessage.Size = new System.Drawing.Size(764, 436);
            this.rtbHelpMessage.TabIndex = 0;
            this.rtbHelpMessage.Text = "HelpStandardPlugin";
            // 
            // HelpStandardPluginForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(768, 438);
            this.Controls.Add(this.rtbHelpMessage);
            this.Name = "HelpStandardPluginForm";
            this.ShowInTaskbar = false;
            this.Text = "Hjælp";
            this.TopMost = true;
            this.ResumeLayout(false);

        }

        #endregion
    }
}
