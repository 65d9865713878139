// Stand-in for the Active Directory object picker library (Tulpep.ActiveDirectoryObjectPicker),
// written for this project. No directory is searched: names are typed by the user.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Tulpep.ActiveDirectoryObjectPicker
{
    /// <summary>
    /// The form behind DirectoryObjectPickerDialog: a text box for names, a users/groups choice
    /// and OK/Annuller. OK only closes when every line is a valid name.
    /// </summary>
    internal class PickerForm : Form
    {
        private readonly bool _multiSelect;
        private readonly int _attributeCount;
        private Label label_Names;
        private TextBox textBox_Names;
        private GroupBox groupBox_Type;
        private RadioButton radio_Users;
        private RadioButton radio_Groups;
        private Button button_OK;
        private Button button_Cancel;

        internal DirectoryObject[] Picked = new DirectoryObject[0];

        internal PickerForm(ObjectTypes allowed, ObjectTypes defaults, bool multiSelect, int attributeCount)
        {
            _multiSelect = multiSelect;
            _attributeCount = attributeCount;
            InitializeComponent();

            radio_Users.Enabled = (allowed & ObjectTypes.Users) != 0;
            radio_Groups.Enabled = (allowed & ObjectTypes.Groups) != 0;
            if (radio_Users.Enabled && ((defaults & ObjectTypes.Users) != 0 || !radio_Groups.Enabled))
                radio_Users.Checked = true;
            else if (radio_Groups.Enabled)
                radio_Groups.Checked = true;
        }

        private void InitializeComponent()
        {
            this.label_Names = new Label();
            this.textBox_Names = new TextBox();
            this.groupBox_Type = new GroupBox();
            this.radio_Users = new RadioButton();
            this.radio_Groups = new RadioButton();
            this.button_OK = new Button();
            this.button_Cancel = new Button();
            this.groupBox_Type.SuspendLayout();
            this.SuspendLayout();
            // label_Names
            this.label_Names.Location = new Point(8, 8);
            this.label_Names.Size = new Size(344, 32);
            this.label_Names.Text = _multiSelect
                ? "Skriv ét navn pr. linje, fx DOMÆNE\\navn eller navn@domæne.dk:"
                : "Skriv navnet, fx DOMÆNE\\navn eller navn@domæne.dk:";
            // textBox_Names
            this.textBox_Names.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.textBox_Names.Location = new Point(8, 44);
            this.textBox_Names.Multiline = _multiSelect;
            this.textBox_Names.AcceptsReturn = _multiSelect;
            this.textBox_Names.ScrollBars = _multiSelect ? ScrollBars.Vertical : ScrollBars.None;
            this.textBox_Names.Size = new Size(344, _multiSelect ? 120 : 20);
            this.textBox_Names.TabIndex = 0;
            // radio_Users
            this.radio_Users.Location = new Point(12, 20);
            this.radio_Users.Size = new Size(100, 20);
            this.radio_Users.TabIndex = 0;
            this.radio_Users.Text = "Brugere";
            // radio_Groups
            this.radio_Groups.Location = new Point(120, 20);
            this.radio_Groups.Size = new Size(100, 20);
            this.radio_Groups.TabIndex = 1;
            this.radio_Groups.Text = "Grupper";
            // groupBox_Type
            this.groupBox_Type.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox_Type.Controls.Add(this.radio_Users);
            this.groupBox_Type.Controls.Add(this.radio_Groups);
            this.groupBox_Type.Location = new Point(8, _multiSelect ? 172 : 72);
            this.groupBox_Type.Size = new Size(344, 48);
            this.groupBox_Type.TabIndex = 1;
            this.groupBox_Type.TabStop = false;
            this.groupBox_Type.Text = "Navnene er";
            // button_OK
            this.button_OK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button_OK.Location = new Point(196, _multiSelect ? 228 : 128);
            this.button_OK.Size = new Size(75, 23);
            this.button_OK.TabIndex = 2;
            this.button_OK.Text = "OK";
            this.button_OK.Click += new EventHandler(this.button_OK_Click);
            // button_Cancel
            this.button_Cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.button_Cancel.DialogResult = DialogResult.Cancel;
            this.button_Cancel.Location = new Point(277, _multiSelect ? 228 : 128);
            this.button_Cancel.Size = new Size(75, 23);
            this.button_Cancel.TabIndex = 3;
            this.button_Cancel.Text = "Annuller";
            // PickerForm
            this.AcceptButton = this.button_OK;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new Size(360, _multiSelect ? 259 : 159);
            this.Controls.Add(this.label_Names);
            this.Controls.Add(this.textBox_Names);
            this.Controls.Add(this.groupBox_Type);
            this.Controls.Add(this.button_OK);
            this.Controls.Add(this.button_Cancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = _multiSelect ? "Vælg brugere eller grupper" : "Vælg bruger eller gruppe";
            this.groupBox_Type.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void button_OK_Click(object sender, EventArgs e)
        {
            string error;
            DirectoryObject[] picked = Parse(textBox_Names.Text, out error);
            if (picked == null)
            {
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            Picked = picked;
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// One DirectoryObject per non-blank line, or null with a message for the user.
        /// </summary>
        private DirectoryObject[] Parse(string text, out string error)
        {
            error = null;
            if (!radio_Users.Checked && !radio_Groups.Checked)
            {
                error = "Vælg om navnene er brugere eller grupper.";
                return null;
            }
            string schemaClassName = radio_Users.Checked ? "user" : "group";

            List<DirectoryObject> picked = new List<DirectoryObject>();
            foreach (string rawLine in text.Split('\n'))
            {
                string line = rawLine.Trim();
                if (line.Length == 0)
                    continue;
                string name;
                string upn;
                if (!SplitName(line, out name, out upn))
                {
                    error = "Ugyldigt navn: \"" + line + "\". Skriv DOMÆNE\\navn eller navn@domæne.dk.";
                    return null;
                }
                // Every attribute slot stays null in this stub, unlike the library, where the
                // Windows object picker fills FetchedAttributes with the values read from the
                // directory for each name in AttributesToFetch.
                picked.Add(new DirectoryObject(name, schemaClassName, upn, new object[_attributeCount]));
            }

            if (picked.Count == 0)
            {
                error = "Skriv mindst ét navn.";
                return null;
            }
            if (!_multiSelect && picked.Count > 1)
            {
                error = "Skriv kun ét navn.";
                return null;
            }
            return picked.ToArray();
        }

        /// <summary>
        /// "DOMAIN\name" gives name and "name@DOMAIN"; "name@domain.tld" gives name and itself.
        /// False for anything else, such as an empty part or both "\" and "@".
        /// </summary>
        private static bool SplitName(string line, out string name, out string upn)
        {
            name = null;
            upn = null;
            int slash = line.IndexOf('\\');
            int at = line.IndexOf('@');
            if (slash >= 0 && at < 0 && slash == line.LastIndexOf('\\'))
            {
                string domain = line.Substring(0, slash);
                name = line.Substring(slash + 1);
                if (domain.Length == 0 || name.Length == 0)
                    return false;
                // This stub builds the UPN from the typed text alone, so "SALG\anna" gives
                // "anna@SALG". The library instead returns the user principal name that the
                // directory holds for the chosen object.
                upn = name + "@" + domain;
                return true;
            }
            if (at >= 0 && slash < 0 && at == line.LastIndexOf('@'))
            {
                name = line.Substring(0, at);
                if (name.Length == 0 || at == line.Length - 1)
                    return false;
                upn = line;
                return true;
            }
            return false;
        }
    }
}
