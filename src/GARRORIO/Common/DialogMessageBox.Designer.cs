using System.Windows.Forms;

namespace GARRORIO.Common
{
  partial class DialogMessage
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DialogMessage));
      this.pnlMessage = new Panel();
      this.gbxHeadLine = new GroupBox();
      this.btnMessage3 = new Button();
      this.btnMessage2 = new Button();
      this.btnMessage1 = new Button();
      this.pbxMessage = new PictureBox();
      this.tbxMessage = new TextBox();
      this.pnlMessage.SuspendLayout();
      this.gbxHeadLine.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pbxMessage)).BeginInit();
      this.SuspendLayout();
      // 
      // pnlMessage
      // 
      this.pnlMessage.BackColor = System.Drawing.SystemColors.Control;
      this.pnlMessage.Controls.Add(this.gbxHeadLine);
      this.pnlMessage.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnlMessage.Location = new System.Drawing.Point(0, 0);
      this.pnlMessage.Name = "pnlMessage";
      this.pnlMessage.Size = new System.Drawing.Size(316, 238);
      this.pnlMessage.TabIndex = 15;
      // 
      // gbxHeadLine
      // 
      this.gbxHeadLine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
      this.gbxHeadLine.BackColor = System.Drawing.SystemColors.Control;
      this.gbxHeadLine.Controls.Add(this.btnMessage3);
      this.gbxHeadLine.Controls.Add(this.btnMessage2);
      this.gbxHeadLine.Controls.Add(this.btnMessage1);
      this.gbxHeadLine.Controls.Add(this.pbxMessage);
      this.gbxHeadLine.Controls.Add(this.tbxMessage);
      this.gbxHeadLine.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.gbxHeadLine.Location = new System.Drawing.Point(8, 8);
      this.gbxHeadLine.Name = "gbxHeadLine";
      this.gbxHeadLine.Size = new System.Drawing.Size(304, 224);
      this.gbxHeadLine.TabIndex = 6;
      this.gbxHeadLine.TabStop = false;
      this.gbxHeadLine.Text = "    Overskrift på meddelse";
      // 
      // btnMessage3
      // 
      this.btnMessage3.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
      this.btnMessage3.BackColor = System.Drawing.SystemColors.ControlLight;
      this.btnMessage3.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this.btnMessage3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.btnMessage3.Location = new System.Drawing.Point(8, 192);
      this.btnMessage3.Name = "btnMessage3";
      this.btnMessage3.Size = new System.Drawing.Size(75, 23);
      this.btnMessage3.TabIndex = 6;
      this.btnMessage3.Text = "Ja";
      this.btnMessage3.UseVisualStyleBackColor = false;
      this.btnMessage3.Visible = false;
      this.btnMessage3.Click += new System.EventHandler(this.btnMessage3_Click);
      // 
      // btnMessage2
      // 
      this.btnMessage2.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
      this.btnMessage2.BackColor = System.Drawing.SystemColors.ControlLight;
      this.btnMessage2.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this.btnMessage2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.btnMessage2.Location = new System.Drawing.Point(108, 192);
      this.btnMessage2.Name = "btnMessage2";
      this.btnMessage2.Size = new System.Drawing.Size(75, 23);
      this.btnMessage2.TabIndex = 0;
      this.btnMessage2.Text = "Ja";
      this.btnMessage2.UseVisualStyleBackColor = false;
      this.btnMessage2.Visible = false;
      this.btnMessage2.Click += new System.EventHandler(this.btnMessage2_Click);
      // 
      // btnMessage1
      // 
      this.btnMessage1.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
      this.btnMessage1.BackColor = System.Drawing.SystemColors.ControlLight;
      this.btnMessage1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this.btnMessage1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.btnMessage1.Location = new System.Drawing.Point(208, 192);
      this.btnMessage1.Name = "btnMessage1";
      this.btnMessage1.Size = new System.Drawing.Size(88, 23);
      this.btnMessage1.TabIndex = 0;
      this.btnMessage1.Text = "&OK";
      this.btnMessage1.UseVisualStyleBackColor = false;
      this.btnMessage1.Click += new System.EventHandler(this.btnMessage1_Click);
      // 
      // pbxMessage
      // 
      this.pbxMessage.Image = ((System.Drawing.Image)(resources.GetObject("pbxMessage.Image")));
      this.pbxMessage.Location = new System.Drawing.Point(8, 0);
      this.pbxMessage.Name = "pbxMessage";
      this.pbxMessage.Size = new System.Drawing.Size(16, 16);
      this.pbxMessage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
      this.pbxMessage.TabIndex = 2;
      this.pbxMessage.TabStop = false;
      // 
      // tbxMessage
      // 
      this.tbxMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tbxMessage.BackColor = System.Drawing.SystemColors.Control;
      this.tbxMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.tbxMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.tbxMessage.Location = new System.Drawing.Point(8, 48);
      this.tbxMessage.Multiline = true;
      this.tbxMessage.Name = "tbxMessage";
      this.tbxMessage.ReadOnly = true;
      this.tbxMessage.Size = new System.Drawing.Size(288, 136);
      this.tbxMessage.TabIndex = 5;
      this.tbxMessage.Text = "Besked til brugen";
      // 
      // DialogMessage
      // 
      this.Controls.Add(this.pnlMessage);
      this.Name = "DialogMessage";
      this.Size = new System.Drawing.Size(316, 238);
      this.pnlMessage.ResumeLayout(false);
      this.gbxHeadLine.ResumeLayout(false);
      this.gbxHeadLine.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pbxMessage)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    private Panel pnlMessage;
    private GroupBox gbxHeadLine;
    private PictureBox pbxMessage;
    private TextBox tbxMessage;

    private DialogResult _dialogResult;

    public Button btnMessage2;
    public Button btnMessage1;
    public Button btnMessage3;

    #region "Get Set"

    public string Title
    {
      get { return gbxHeadLine.Text.Trim(); }
    }

    public string Message
    {
      get { return tbxMessage.Text.Trim(); }
    }

    public DialogResult DialogResult
    {
      get { return _dialogResult; }
    }

    #endregion
  }
}
