using System;
using System.Drawing;
using System.Windows.Forms;

namespace GARRORIO.InternalPlugins.Common
{
    /// <summary>
    /// Small dialog with a CheckedListBox and OK/Annuller. The caller fills GetCheckedListBox,
    /// calls ShowDialog and reads Text. Annuller (or closing the window) puts the ticks back as
    /// they were when the dialog opened.
    /// </summary>
    public class UserCheckedListBoxForm : Form
    {
        private const string Caption = "Vælg";

        private CheckedListBox checkedListBox;
        private Button button_OK;
        private Button button_Cancel;
        private bool[] _checkedWhenShown = new bool[0];

        public UserCheckedListBoxForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.checkedListBox = new CheckedListBox();
            this.button_OK = new Button();
            this.button_Cancel = new Button();
            this.SuspendLayout();
            // checkedListBox
            this.checkedListBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.checkedListBox.IntegralHeight = false;
            this.checkedListBox.Location = new Point(8, 8);
            this.checkedListBox.Name = "checkedListBox";
            this.checkedListBox.Size = new Size(248, 220);
            this.checkedListBox.TabIndex = 0;
            // button_OK
            this.button_OK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button_OK.DialogResult = DialogResult.OK;
            this.button_OK.Location = new Point(100, 236);
            this.button_OK.Name = "button_OK";
            this.button_OK.Size = new Size(75, 23);
            this.button_OK.TabIndex = 1;
            this.button_OK.Text = "OK";
            // button_Cancel
            this.button_Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button_Cancel.DialogResult = DialogResult.Cancel;
            this.button_Cancel.Location = new Point(181, 236);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new Size(75, 23);
            this.button_Cancel.TabIndex = 2;
            this.button_Cancel.Text = "Annuller";
            // UserCheckedListBoxForm
            this.AcceptButton = this.button_OK;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new Size(264, 267);
            this.Controls.Add(this.checkedListBox);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(200, 150);
            this.Name = "UserCheckedListBoxForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            base.Text = Caption;
            this.ResumeLayout(false);
        }

        public CheckedListBox GetCheckedListBox
        {
            get { return checkedListBox; }
        }

        /// <summary>
        /// The checked items joined with ",", e.g. "A,B"; "" when nothing is checked. Setting it
        /// sets the window caption only.
        /// </summary>
        public override string Text
        {
            get
            {
                // The base constructor reads Text before the list exists.
                if (checkedListBox == null)
                    return "";
                string[] items = new string[checkedListBox.CheckedItems.Count];
                for (int i = 0; i < items.Length; i++)
                {
                    items[i] = checkedListBox.CheckedItems[i].ToString();
                }
                return string.Join(",", items);
            }
            set { base.Text = value; }
        }

        /// <summary>
        /// Keeps the window caption from being taken from the overridden Text.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.Caption = base.Text;
                return cp;
            }
        }

        /// <summary>
        /// Notes the ticks each time the dialog is shown (it is reused), so Annuller can undo.
        /// The last result is cleared too: Mono keeps it between ShowDialog calls, so closing
        /// the window after an earlier OK would otherwise give OK again.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
            {
                DialogResult = DialogResult.None;
                _checkedWhenShown = new bool[checkedListBox.Items.Count];
                for (int i = 0; i < _checkedWhenShown.Length; i++)
                {
                    _checkedWhenShown[i] = checkedListBox.GetItemChecked(i);
                }
            }
            base.OnVisibleChanged(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
            {
                for (int i = 0; i < _checkedWhenShown.Length && i < checkedListBox.Items.Count; i++)
                {
                    checkedListBox.SetItemChecked(i, _checkedWhenShown[i]);
                }
            }
            base.OnFormClosed(e);
        }
    }
}
