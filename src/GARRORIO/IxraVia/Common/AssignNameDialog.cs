/*
 * Shows a form that asks for a template name and accepts the name only if it is non-empty, not
 * already in the caller's list of names, and free of a fixed set of punctuation characters. The OK
 * handler runs the private Validate check. On success it closes with DialogResult.OK; otherwise it
 * shows a warning and the form stays open. Cancel closes the form without setting a result, and
 * the caller reads the entered text through NewTemplateName.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using GARRORIO.Framework.Common;
using GARRORIO.Common;


namespace GARRORIO.IxraVia.Common
{
    public class AssignNameDialog : System.Windows.Forms.Form
    {
        
        private System.Windows.Forms.TextBox textBox_TemplateName;
        private System.Windows.Forms.Button button_Ok;
        private System.Windows.Forms.Button button_Cancel;
        private System.Windows.Forms.Label label_Describtion;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Names already in use, supplied by the caller. They are compared with exact,
        /// case-sensitive equality, so "Budget" and "budget" count as different names.
        /// </summary>
        private IList _uniqueTemplateNames;
        public AssignNameDialog(IList uniqueTemplateNames)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            _uniqueTemplateNames = uniqueTemplateNames;
        }
        /// <summary>
        /// Clean up any resources being used.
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
            this.textBox_TemplateName = new System.Windows.Forms.TextBox();
            this.button_Ok = new System.Windows.Forms.Button();
            this.button_Cancel = new System.Windows.Forms.Button();
            this.label_Describtion = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textBox_TemplateName
            // 
            this.textBox_TemplateName.Location = new System.Drawing.Point(24, 88);
            this.textBox_TemplateName.Name = "textBox_TemplateName";
            this.textBox_TemplateName.Size = new System.Drawing.Size(216, 20);
            this.textBox_TemplateName.TabIndex = 0;
            this.textBox_TemplateName.Text = "";
            // 
            // button_Ok
            // 
            this.button_Ok.Location = new System.Drawing.Point(160, 160);
            this.button_Ok.Name = "button_Ok";
            this.button_Ok.TabIndex = 1;
            this.button_Ok.Text = "Ok";
            this.button_Ok.Click += new System.EventHandler(this.button_Ok_Click);
            // 
            // button_Cancel
            // 
            this.button_Cancel.Location = new System.Drawing.Point(24, 160);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.TabIndex = 2;
            this.button_Cancel.Text = "Cancel";
            this.button_Cancel.Click += new System.EventHandler(this.button_Cancel_Click);
            // 
            // label_Describtion
            // 
            this.label_Describtion.Location = new System.Drawing.Point(24, 32);
            this.label_Describtion.Name = "label_Describtion";
            this.label_Describtion.Size = new System.Drawing.Size(184, 23);
            this.label_Describtion.TabIndex = 3;
            this.label_Describtion.Text = "Angiv navn på template";
            // 
            // AssignNameDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(256, 206);
            this.Controls.Add(this.label_Describtion);
            this.Controls.Add(this.button_Cancel);
            this.Controls.Add(this.button_Ok);
            this.Controls.Add(this.textBox_TemplateName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "AssignNameDialog";
            this.Text = "Navn";
            this.ResumeLayout(false);

        }
		#endregion
        private void button_Ok_Click(object sender, System.EventArgs e)
        {
            try
            {
                // This call resolves to the private Validate below, which hides Form.Validate, so
                // the name rules are applied here.
                if (Validate())
                {
                    // DialogResult is set before Close so that a caller waiting for the form's
                    // result sees OK.
                    this.DialogResult = System.Windows.Forms.DialogResult.OK;
                    this.Close();
                }
                else
                {
                    Functions.ShowMessageBox(this, "Det angivne navn er enten allerede i brug eller indeholder ulovlige tegn. Angiv venligst et andet navn.", "Invalid NewTemplateName", System.Windows.Forms.MessageBoxIcon.Warning);
                }
            }
            catch (Exception exp)
            {
                // The cursor is reset before the error box is shown.
                Functions.SetNormalCursor(this);
                Functions.ShowMessageBox(exp);
            }
        }
        private void button_Cancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Calls the base Validate first so pending control validation runs. It then requires that
        /// every listed name differs from the text, that the text is not empty, and that no
        /// character is in the blocked set. For example, "Q1-2024" fails because of '-'.
        /// </summary>
        private new bool Validate()
        {
            base.Validate();
            bool valid = true;
            ArrayList invalidChars = new ArrayList();
            foreach (char ch in new char[] { '<', '>', '/', '\\', '*', '[', ']', '(', ')', '{', '}', '-', '?', '&', '%', '¤', '#', '\'', '!', ',', '.' })
            {
                invalidChars.Add(ch);
            }
            string newTemplateName = this.textBox_TemplateName.Text;
            foreach (string templateName in this._uniqueTemplateNames)
            {
                if (newTemplateName == templateName || newTemplateName == null || newTemplateName == "")
                    valid = false;
            }
            // This separate check still rejects an empty name when the list is empty and the loop
            // above never runs.
            if (string.IsNullOrEmpty(newTemplateName))
                valid = false;
            if (valid)
            {
                // The character scan runs only if the earlier checks passed, which also guarantees
                // the text is non-empty here.
                foreach (char badchar in newTemplateName)
                {
                    if (invalidChars.Contains(badchar))
                        valid = false;
                }
            }
            return valid;
        }
        public string NewTemplateName 
        { 
            get 
            { 
                return this.textBox_TemplateName.Text; 
            } 
            set 
            { 
                this.textBox_TemplateName.Text = value; 
            } 
        }
	}
}
