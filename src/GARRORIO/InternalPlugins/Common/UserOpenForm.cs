/*
 * A 200x20 control pairs a text box with a "..." button; clicking the button shows a modal
 * UserCheckedListBoxForm and, unless cancelled, copies that form's Text into the box. The
 * control's own Text reads and writes the box directly, and the dialog can be swapped through
 * GetUserCheckedListBoxForm before a click.
 */
using System;
using System.Windows.Forms;

namespace GARRORIO.InternalPlugins.Common
{
	public class UserOpenForm : System.Windows.Forms.UserControl
	{
        public UserCheckedListBoxForm _userCheckedListBoxForm;
        public string _text;
        public System.Windows.Forms.Button button_FileFolderOpen;
        public System.Windows.Forms.TextBox textBox1;
        private System.ComponentModel.Container components = null;

		public UserOpenForm() {
			InitializeComponent();
            // The dialog is created once and reused on every click.
            _userCheckedListBoxForm = new UserCheckedListBoxForm();
        }

        protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The box spans x 0 to 175 and the button x 176 to 200, filling the 200-pixel width; the
		/// anchors keep the box stretching and the button pinned right on resize.
		/// </summary>
		private void InitializeComponent()
		{
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button_FileFolderOpen = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // textBox1
            this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.textBox1.ForeColor = System.Drawing.SystemColors.Highlight;
            this.textBox1.Location = new System.Drawing.Point(0, 0);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(175, 20);
            this.textBox1.TabIndex = 1;
            this.textBox1.Text = "";
            // button_FileFolderOpen
            this.button_FileFolderOpen.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Right));
            this.button_FileFolderOpen.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button_FileFolderOpen.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.button_FileFolderOpen.Location = new System.Drawing.Point(176, 0);
            this.button_FileFolderOpen.Name = "button_FileFolderOpen";
            this.button_FileFolderOpen.Size = new System.Drawing.Size(24, 20);
            this.button_FileFolderOpen.TabIndex = 2;
            this.button_FileFolderOpen.Text = "...";
            this.button_FileFolderOpen.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.button_FileFolderOpen.Click += new System.EventHandler(this.button_FileFolderOpen_Click);
            // UserOpenForm
            this.Controls.Add(this.button_FileFolderOpen);
            this.Controls.Add(this.textBox1);
            this.Name = "UserOpenForm";
            this.Size = new System.Drawing.Size(200, 20);
            this.ResumeLayout(false);

        }
        private void button_FileFolderOpen_Click(object sender, EventArgs e)
        {  
             // Any result other than Cancel copies the dialog's Text into the box, so closing with
             // OK, Yes, No or Abort all overwrite it.
             if (_userCheckedListBoxForm.ShowDialog() != DialogResult.Cancel)
             {
                 textBox1.Text = _userCheckedListBoxForm.Text;
             }
        }

        /// <summary>
        /// Assigning here changes which dialog the next button click shows.
        /// </summary>
        public UserCheckedListBoxForm GetUserCheckedListBoxForm
        {
            get { return _userCheckedListBoxForm; }
            set { this._userCheckedListBoxForm = value; }
        }

        /// <summary>
        /// Text and the click handler both write to whichever box this holds.
        /// </summary>
        public TextBox TextBox1
        {
            get { return textBox1; }
            set { textBox1 = value; }
        }
        /// <summary>
        /// Text is the text box's text, so setting it before or after the dialog returns replaces
        /// the same value; _text is never read here.
        /// </summary>
        public override string Text
        {
            get { return TextBox1.Text; }
            set { TextBox1.Text = value; }
        }
  }
}
