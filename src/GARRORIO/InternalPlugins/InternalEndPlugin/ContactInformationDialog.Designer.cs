namespace GARRORIO.InternalPlugins.InternalEndPlugin
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using GARRORIO.Common;
    using GARRORIO.Framework.Classes;
    using GARRORIO.Framework.Common;
    using GARRORIO.Framework.Interface;
    using GARRORIO.ServiceFacade;
    using GARRORIO.Interface.Common;

    public partial class ContactInformationDialog
    {
        /// <summary>
        /// Erklæring på designervariabel..
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Ryd alle anvendte ressourcer.
        /// </summary>
        /// <param name="disposing">Sandt, hvis administrerede ressourcer skal bortskaffes, ellers falsk.</param>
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
        /// Metode til understøttelse af designeren - rediger ikke
        /// indholdet af denne metode i editoren.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label_Heading = new System.Windows.Forms.Label();
            this.label_Explanation = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tbxContactPerson = new System.Windows.Forms.TextBox();
            this.lblKontaktperson = new System.Windows.Forms.Label();
            this.tbxEdvGUID = new System.Windows.Forms.TextBox();
            this.lblEdvGUID = new System.Windows.Forms.Label();
            this.cbxHostingSupplier = new System.Windows.Forms.ComboBox();
            this.cbxPurpose = new System.Windows.Forms.ComboBox();
            this.tbxDatamartGUID = new System.Windows.Forms.TextBox();
            this.lblDatamartGUID = new System.Windows.Forms.Label();
            this.lblPurpose = new System.Windows.Forms.Label();
            this.tbxContactMobile = new System.Windows.Forms.TextBox();
            this.lblContactMobile = new System.Windows.Forms.Label();
            this.tbxContactEmail = new System.Windows.Forms.TextBox();
            this.lblContactEmail = new System.Windows.Forms.Label();
            this.tbxOperatingResponsible = new System.Windows.Forms.TextBox();
            this.lblOperatingResponsible = new System.Windows.Forms.Label();
            this.lblHostingSupplier = new System.Windows.Forms.Label();
            this.tbxInstitution = new System.Windows.Forms.TextBox();
            this.lblInstitution = new System.Windows.Forms.Label();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // label_Heading
            // 
            this.label_Heading.AutoSize = true;
            this.label_Heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Heading.Location = new System.Drawing.Point(16, 16);
            this.label_Heading.Name = "label_Heading";
            this.label_Heading.Size = new System.Drawing.Size(269, 29);
            this.label_Heading.TabIndex = 0;
            this.label_Heading.Text = "Registrer datavarehus";
            // 
            // label_Explanation
            // 
            this.label_Explanation.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Explanation.Location = new System.Drawing.Point(16, 48);
            this.label_Explanation.Name = "label_Explanation";
            this.label_Explanation.Size = new System.Drawing.Size(760, 23);
            this.label_Explanation.TabIndex = 1;
            this.label_Explanation.Text = "Registrer datavarehus med oplysninger der kan benyttes til at kontakte kunden el" +
    "ler hostingsleverandøren";
            this.label_Explanation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.tbxContactPerson);
            this.groupBox1.Controls.Add(this.lblKontaktperson);
            this.groupBox1.Controls.Add(this.tbxEdvGUID);
            this.groupBox1.Controls.Add(this.lblEdvGUID);
            this.groupBox1.Controls.Add(this.cbxHostingSupplier);
            this.groupBox1.Controls.Add(this.cbxPurpose);
            this.groupBox1.Controls.Add(this.tbxDatamartGUID);
            this.groupBox1.Controls.Add(this.lblDatamartGUID);
            this.groupBox1.Controls.Add(this.lblPurpose);
            this.groupBox1.Controls.Add(this.tbxContactMobile);
            this.groupBox1.Controls.Add(this.lblContactMobile);
            this.groupBox1.Controls.Add(this.tbxContactEmail);
            this.groupBox1.Controls.Add(this.lblContactEmail);
            this.groupBox1.Controls.Add(this.tbxOperatingResponsible);
            this.groupBox1.Controls.Add(this.lblOperatingResponsible);
            this.groupBox1.Controls.Add(this.lblHostingSupplier);
            this.groupBox1.Controls.Add(this.tbxInstitution);
            this.groupBox1.Controls.Add(this.lblInstitution);
            this.groupBox1.Location = new System.Drawing.Point(16, 80);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(760, 352);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Kontaktoplysninger";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(474, 151);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(154, 13);
            this.label1.TabIndex = 18;
            this.label1.Text = "Hvis anden end Kontaktperson";
            // 
            // tbxContactPerson
            // 
            this.tbxContactPerson.Location = new System.Drawing.Point(144, 70);
            this.tbxContactPerson.Name = "tbxContactPerson";
            this.tbxContactPerson.Size = new System.Drawing.Size(320, 20);
            this.tbxContactPerson.TabIndex = 3;
            // 
            // lblKontaktperson
            // 
            this.lblKontaktperson.AutoSize = true;
            this.lblKontaktperson.Location = new System.Drawing.Point(26, 70);
            this.lblKontaktperson.Name = "lblKontaktperson";
            this.lblKontaktperson.Size = new System.Drawing.Size(76, 13);
            this.lblKontaktperson.TabIndex = 17;
            this.lblKontaktperson.Text = "Kontaktperson";
            // 
            // tbxEdvGUID
            // 
            this.tbxEdvGUID.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbxEdvGUID.Location = new System.Drawing.Point(144, 291);
            this.tbxEdvGUID.Name = "tbxEdvGUID";
            this.tbxEdvGUID.ReadOnly = true;
            this.tbxEdvGUID.Size = new System.Drawing.Size(320, 13);
            this.tbxEdvGUID.TabIndex = 16;
            this.tbxEdvGUID.TabStop = false;
            this.tbxEdvGUID.Visible = false;
            // 
            // lblEdvGUID
            // 
            this.lblEdvGUID.AutoSize = true;
            this.lblEdvGUID.Location = new System.Drawing.Point(26, 291);
            this.lblEdvGUID.Name = "lblEdvGUID";
            this.lblEdvGUID.Size = new System.Drawing.Size(53, 13);
            this.lblEdvGUID.TabIndex = 15;
            this.lblEdvGUID.Text = "EdvGUID";
            this.lblEdvGUID.Visible = false;
            // 
            // cbxHostingSupplier
            // 
            this.cbxHostingSupplier.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxHostingSupplier.FormattingEnabled = true;
            this.cbxHostingSupplier.Location = new System.Drawing.Point(144, 44);
            this.cbxHostingSupplier.Name = "cbxHostingSupplier";
            this.cbxHostingSupplier.Size = new System.Drawing.Size(121, 21);
            this.cbxHostingSupplier.TabIndex = 2;
            // 
            // cbxPurpose
            // 
            this.cbxPurpose.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxPurpose.FormattingEnabled = true;
            this.cbxPurpose.Location = new System.Drawing.Point(144, 174);
            this.cbxPurpose.Name = "cbxPurpose";
            this.cbxPurpose.Size = new System.Drawing.Size(121, 21);
            this.cbxPurpose.TabIndex = 7;
            // 
            // tbxDatamartGUID
            // 
            this.tbxDatamartGUID.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbxDatamartGUID.ForeColor = System.Drawing.SystemColors.WindowText;
            this.tbxDatamartGUID.Location = new System.Drawing.Point(144, 265);
            this.tbxDatamartGUID.Name = "tbxDatamartGUID";
            this.tbxDatamartGUID.ReadOnly = true;
            this.tbxDatamartGUID.Size = new System.Drawing.Size(320, 13);
            this.tbxDatamartGUID.TabIndex = 14;
            this.tbxDatamartGUID.TabStop = false;
            this.tbxDatamartGUID.Visible = false;
            // 
            // lblDatamartGUID
            // 
            this.lblDatamartGUID.AutoSize = true;
            this.lblDatamartGUID.Location = new System.Drawing.Point(26, 265);
            this.lblDatamartGUID.Name = "lblDatamartGUID";
            this.lblDatamartGUID.Size = new System.Drawing.Size(77, 13);
            this.lblDatamartGUID.TabIndex = 13;
            this.lblDatamartGUID.Text = "DatamartGUID";
            this.lblDatamartGUID.Visible = false;
            // 
            // lblPurpose
            // 
            this.lblPurpose.AutoSize = true;
            this.lblPurpose.Location = new System.Drawing.Point(26, 174);
            this.lblPurpose.Name = "lblPurpose";
            this.lblPurpose.Size = new System.Drawing.Size(63, 13);
            this.lblPurpose.TabIndex = 10;
            this.lblPurpose.Text = "Anvendelse";
            // 
            // tbxContactMobile
            // 
            this.tbxContactMobile.Location = new System.Drawing.Point(144, 122);
            this.tbxContactMobile.MaxLength = 250;
            this.tbxContactMobile.Name = "tbxContactMobile";
            this.tbxContactMobile.Size = new System.Drawing.Size(320, 20);
            this.tbxContactMobile.TabIndex = 5;
            this.tbxContactMobile.TextChanged += new System.EventHandler(this.tbxContactMobile_TextChanged);
            // 
            // lblContactMobile
            // 
            this.lblContactMobile.AutoSize = true;
            this.lblContactMobile.Location = new System.Drawing.Point(26, 122);
            this.lblContactMobile.Name = "lblContactMobile";
            this.lblContactMobile.Size = new System.Drawing.Size(72, 13);
            this.lblContactMobile.TabIndex = 8;
            this.lblContactMobile.Text = "Kontakt Mobil";
            // 
            // tbxContactEmail
            // 
            this.tbxContactEmail.Location = new System.Drawing.Point(144, 96);
            this.tbxContactEmail.MaxLength = 250;
            this.tbxContactEmail.Name = "tbxContactEmail";
            this.tbxContactEmail.Size = new System.Drawing.Size(320, 20);
            this.tbxContactEmail.TabIndex = 4;
            // 
            // lblContactEmail
            // 
            this.lblContactEmail.AutoSize = true;
            this.lblContactEmail.Location = new System.Drawing.Point(26, 96);
            this.lblContactEmail.Name = "lblContactEmail";
            this.lblContactEmail.Size = new System.Drawing.Size(75, 13);
            this.lblContactEmail.TabIndex = 6;
            this.lblContactEmail.Text = "Kontakt E-mail";
            // 
            // tbxOperatingResponsible
            // 
            this.tbxOperatingResponsible.Location = new System.Drawing.Point(144, 148);
            this.tbxOperatingResponsible.MaxLength = 250;
            this.tbxOperatingResponsible.Name = "tbxOperatingResponsible";
            this.tbxOperatingResponsible.Size = new System.Drawing.Size(320, 20);
            this.tbxOperatingResponsible.TabIndex = 6;
            // 
            // lblOperatingResponsible
            // 
            this.lblOperatingResponsible.AutoSize = true;
            this.lblOperatingResponsible.Location = new System.Drawing.Point(26, 148);
            this.lblOperatingResponsible.Name = "lblOperatingResponsible";
            this.lblOperatingResponsible.Size = new System.Drawing.Size(71, 13);
            this.lblOperatingResponsible.TabIndex = 4;
            this.lblOperatingResponsible.Text = "Drift ansvarlig";
            // 
            // lblHostingSupplier
            // 
            this.lblHostingSupplier.AutoSize = true;
            this.lblHostingSupplier.Location = new System.Drawing.Point(26, 44);
            this.lblHostingSupplier.Name = "lblHostingSupplier";
            this.lblHostingSupplier.Size = new System.Drawing.Size(98, 13);
            this.lblHostingSupplier.TabIndex = 2;
            this.lblHostingSupplier.Text = "Hostingsleverandør";
            // 
            // tbxInstitution
            // 
            this.tbxInstitution.Location = new System.Drawing.Point(144, 18);
            this.tbxInstitution.MaxLength = 250;
            this.tbxInstitution.Name = "tbxInstitution";
            this.tbxInstitution.Size = new System.Drawing.Size(320, 20);
            this.tbxInstitution.TabIndex = 1;
            // 
            // lblInstitution
            // 
            this.lblInstitution.AutoSize = true;
            this.lblInstitution.Location = new System.Drawing.Point(24, 18);
            this.lblInstitution.Name = "lblInstitution";
            this.lblInstitution.Size = new System.Drawing.Size(52, 13);
            this.lblInstitution.TabIndex = 0;
            this.lblInstitution.Text = "Institution";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // ContactInformationDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label_Explanation);
            this.Controls.Add(this.label_Heading);
            this.Name = "ContactInformationDialog";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Label label_Heading;
        private Label label_Explanation;
        private GroupBox groupBox1;
        private Label lblInstitution;
        private TextBox tbxInstitution;
        private Label lblHostingSupplier;
        private TextBox tbxOperatingResponsible;
        private Label lblOperatingResponsible;
        private Label lblContactEmail;
        private TextBox tbxContactEmail;
        private Label lblContactMobile;
        private TextBox tbxContactMobile;
        private Label lblPurpose;
        private TextBox tbxDatamartGUID;
        private Label lblDatamartGUID;
        private ComboBox cbxPurpose;
        private ComboBox cbxHostingSupplier;
        private Label lblEdvGUID;
        private TextBox tbxEdvGUID;
        private Label lblKontaktperson;
        private TextBox tbxContactPerson;
        private Label label1;
        private ErrorProvider errorProvider1;
    }
}
