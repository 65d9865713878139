/*
 * Combines a text box and a narrow button, and its Text property reads and writes the text box. A
 * click shows the form modally, and only OK copies the form's Text into the box. The form is built
 * in the constructor and disposed with the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GARRORIO.InternalPlugins.Common
{
    /// <summary>
    /// Text box with a "..." button that opens a UserCheckedListBoxForm; after OK the text box
    /// shows the checked items joined with ",". The dialog is created once and reused.
    /// </summary>
    public class TextBoxCheckedListBoxOpen : UserControl
    {
        public TextBox textBox1;
        public Button button_Open;
        private UserCheckedListBoxForm _userCheckedListBoxForm;

        public TextBoxCheckedListBoxOpen()
        {
            InitializeComponent();
            _userCheckedListBoxForm = new UserCheckedListBoxForm();
        }

        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose releases the form. Nulling the field makes a second call
            // skip it.
            if (disposing && _userCheckedListBoxForm != null)
            {
                _userCheckedListBoxForm.Dispose();
                _userCheckedListBoxForm = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a 175-wide text box at x 0 and a 24-wide button at x 176 inside a 200 by 20
        /// control. The text box anchors left and right and the button anchors right, so on resize
        /// the box stretches and the button stays at the right edge.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBox1 = new TextBox();
            this.button_Open = new Button();
            this.SuspendLayout();
            // textBox1
            this.textBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBox1.Location = new Point(0, 0);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(175, 20);
            this.textBox1.TabIndex = 0;
            // button_Open
            this.button_Open.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.button_Open.FlatStyle = FlatStyle.Flat;
            this.button_Open.ForeColor = SystemColors.ControlDarkDark;
            this.button_Open.Location = new Point(176, 0);
            this.button_Open.Name = "button_Open";
            this.button_Open.Size = new Size(24, 20);
            this.button_Open.TabIndex = 1;
            this.button_Open.Text = "...";
            this.button_Open.TextAlign = ContentAlignment.BottomCenter;
            this.button_Open.Click += new EventHandler(this.button_Open_Click);
            // TextBoxCheckedListBoxOpen
            this.Controls.Add(this.button_Open);
            this.Controls.Add(this.textBox1);
            this.Name = "TextBoxCheckedListBoxOpen";
            this.Size = new Size(200, 20);
            this.ResumeLayout(false);
        }

        private void button_Open_Click(object sender, EventArgs e)
        {
            if (_userCheckedListBoxForm.ShowDialog(this) == DialogResult.OK)
            {
                // Copies the form's Text property, so whatever the form holds there after OK is
                // what the box shows. Cancel leaves the box unchanged.
                textBox1.Text = _userCheckedListBoxForm.Text;
            }
        }

        /// <summary>
        /// Returns the same form instance for the control's life, so callers can set it up before
        /// the user opens it. The property returns null after Dispose.
        /// </summary>
        public UserCheckedListBoxForm GetUserCheckedListBoxForm
        {
            get { return _userCheckedListBoxForm; }
        }

        public TextBox TextBox1
        {
            get { return textBox1; }
        }

        /// <summary>
        /// The text box's text.
        /// </summary>
        public override string Text
        {
            get { return textBox1.Text; }
            set { textBox1.Text = value; }
        }
    }
}
