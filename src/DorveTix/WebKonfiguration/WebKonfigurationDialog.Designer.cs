namespace DorveTix.WebKonfiguration
{
  partial class WebKonfigurationDialog
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.Label label_Heading;
    private System.Windows.Forms.Label label_Explanation;
    private System.Windows.Forms.GroupBox gbxWebConfig;
    private System.Windows.Forms.Label lblWebsiteUrl;
    private System.Windows.Forms.TextBox tbxWebsiteUrl;
    private System.Windows.Forms.TextBox tbxWebsitePrefix;
    private System.Windows.Forms.Label lblWebsitePrefix;
    private System.Windows.Forms.Label lblURLCheck;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
      this.label_Heading = new System.Windows.Forms.Label();
      this.label_Explanation = new System.Windows.Forms.Label();
      this.gbxWebConfig = new System.Windows.Forms.GroupBox();
      this.lblURLCheck = new System.Windows.Forms.Label();
      this.lblWebsitePrefix = new System.Windows.Forms.Label();
      this.tbxWebsitePrefix = new System.Windows.Forms.TextBox();
      this.lblWebsiteUrl = new System.Windows.Forms.Label();
      this.tbxWebsiteUrl = new System.Windows.Forms.TextBox();
      ((System.ComponentModel.ISupportInitialize)(this.errProvider)).BeginInit();
      this.gbxWebConfig.SuspendLayout();
      this.SuspendLayout();
      // 
      // label_Heading
      // 
      this.label_Heading.AutoSize = true;
      this.label_Heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.label_Heading.Location = new System.Drawing.Point(15, 16);
      this.label_Heading.Name = "label_Heading";
      this.label_Heading.Size = new System.Drawing.Size(421, 29);
      this.label_Heading.TabIndex = 0;
      this.label_Heading.Text = "Registrer web konfigurationsserver";
      // 
      // label_Explanation
      // 
      this.label_Explanation.AutoSize = true;
      this.label_Explanation.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.label_Explanation.Location = new System.Drawing.Point(15, 48);
      this.label_Explanation.Name = "label_Explanation";
      this.label_Explanation.Size = new System.Drawing.Size(680, 17);
      this.label_Explanation.TabIndex = 1;
      this.label_Explanation.Text = "Registrer webserver URL og overordnet mappe (Prefix) for generel web konfiguratio" +
          "nsserver";
      this.label_Explanation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // gbxWebConfig
      // 
      this.gbxWebConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.gbxWebConfig.Controls.Add(this.lblURLCheck);
      this.gbxWebConfig.Controls.Add(this.lblWebsitePrefix);
      this.gbxWebConfig.Controls.Add(this.tbxWebsitePrefix);
      this.gbxWebConfig.Controls.Add(this.lblWebsiteUrl);
      this.gbxWebConfig.Controls.Add(this.tbxWebsiteUrl);
      this.gbxWebConfig.Location = new System.Drawing.Point(16, 80);
      this.gbxWebConfig.Name = "gbxWebConfig";
      this.gbxWebConfig.Size = new System.Drawing.Size(760, 352);
      this.gbxWebConfig.TabIndex = 2;
      this.gbxWebConfig.TabStop = false;
      this.gbxWebConfig.Text = "Webserver oplysninger";
      // 
      // lblURLCheck
      // 
      this.lblURLCheck.AutoSize = true;
      this.lblURLCheck.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblURLCheck.Location = new System.Drawing.Point(24, 123);
      this.lblURLCheck.Name = "lblURLCheck";
      this.lblURLCheck.Size = new System.Drawing.Size(0, 15);
      this.lblURLCheck.TabIndex = 4;
      // 
      // lblWebsitePrefix
      // 
      this.lblWebsitePrefix.AutoSize = true;
      this.lblWebsitePrefix.Location = new System.Drawing.Point(24, 70);
      this.lblWebsitePrefix.Name = "lblWebsitePrefix";
      this.lblWebsitePrefix.Size = new System.Drawing.Size(94, 13);
      this.lblWebsitePrefix.TabIndex = 3;
      this.lblWebsitePrefix.Text = "Webserver &mappe";
      // 
      // tbxWebsitePrefix
      // 
      this.tbxWebsitePrefix.Location = new System.Drawing.Point(146, 70);
      this.tbxWebsitePrefix.Name = "tbxWebsitePrefix";
      this.tbxWebsitePrefix.Size = new System.Drawing.Size(320, 20);
      this.tbxWebsitePrefix.TabIndex = 2;
      // 
      // lblWebsiteUrl
      // 
      this.lblWebsiteUrl.AutoSize = true;
      this.lblWebsiteUrl.Location = new System.Drawing.Point(24, 36);
      this.lblWebsiteUrl.Name = "lblWebsiteUrl";
      this.lblWebsiteUrl.Size = new System.Drawing.Size(84, 13);
      this.lblWebsiteUrl.TabIndex = 1;
      this.lblWebsiteUrl.Text = "Webserver &URL";
      // 
      // tbxWebsiteUrl
      // 
      this.tbxWebsiteUrl.Location = new System.Drawing.Point(146, 36);
      this.tbxWebsiteUrl.Name = "tbxWebsiteUrl";
      this.tbxWebsiteUrl.Size = new System.Drawing.Size(320, 20);
      this.tbxWebsiteUrl.TabIndex = 0;
      // 
      // WebKonfigurationDialog
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.gbxWebConfig);
      this.Controls.Add(this.label_Explanation);
      this.Controls.Add(this.label_Heading);
      this.Name = "WebKonfigurationDialog";
      ((System.ComponentModel.ISupportInitialize)(this.errProvider)).EndInit();
      this.gbxWebConfig.ResumeLayout(false);
      this.gbxWebConfig.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
  }
}
