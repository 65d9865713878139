using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GARRORIO.Framework.Interface;
using GARRORIO.InternalPlugins.Common;

namespace GARRORIO.InternalPlugins.Common
{
    /// <summary>
    /// Text box with a "..." button for a path. File opens an OpenFileDialog, Folder a
    /// FolderBrowserDialog; FileOnSQLServer cannot browse the server's disk from here, so the
    /// button only puts the cursor in the text box and the path is typed.
    /// </summary>
    public class TextBoxFileFolderOpen : UserControl
    {
        public delegate void FileFolderChosenEvent(string strFile);

        /// <summary>
        /// Raised after the user picks a path; the text box already shows it.
        /// </summary>
        public event FileFolderChosenEvent FileFolderChosen;

        /// <summary>
        /// Raised when the "..." button is clicked, before any dialog opens.
        /// </summary>
        public event EventHandler Button_FileFolderOpen_Click;

        public TextBox textBox;
        public Button button_FileFolderOpen;
        private TextBoxFileFolderOpenType _type = TextBoxFileFolderOpenType.File;
        private bool _checkFileExists;
        private string _filter = "";
        private string _chosenPath;
        private ISQLServerInfo _sQLServerInfo;

        public TextBoxFileFolderOpen()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.textBox = new TextBox();
            this.button_FileFolderOpen = new Button();
            this.SuspendLayout();
            // textBox
            this.textBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBox.Location = new Point(0, 0);
            this.textBox.Name = "textBox";
            this.textBox.Size = new Size(175, 20);
            this.textBox.TabIndex = 0;
            // button_FileFolderOpen
            this.button_FileFolderOpen.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.button_FileFolderOpen.FlatStyle = FlatStyle.Flat;
            this.button_FileFolderOpen.ForeColor = SystemColors.ControlDarkDark;
            this.button_FileFolderOpen.Location = new Point(176, 0);
            this.button_FileFolderOpen.Name = "button_FileFolderOpen";
            this.button_FileFolderOpen.Size = new Size(24, 20);
            this.button_FileFolderOpen.TabIndex = 1;
            this.button_FileFolderOpen.Text = "...";
            this.button_FileFolderOpen.TextAlign = ContentAlignment.BottomCenter;
            this.button_FileFolderOpen.Click += new EventHandler(this.button_FileFolderOpen_Click);
            // TextBoxFileFolderOpen
            this.Controls.Add(this.button_FileFolderOpen);
            this.Controls.Add(this.textBox);
            this.Name = "TextBoxFileFolderOpen";
            this.Size = new Size(200, 20);
            this.ResumeLayout(false);
        }

        private void button_FileFolderOpen_Click(object sender, EventArgs e)
        {
            if (Button_FileFolderOpen_Click != null)
                Button_FileFolderOpen_Click(this, e);

            string path = null;
            if (_type == TextBoxFileFolderOpenType.File)
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    dialog.Filter = _filter;
                    dialog.CheckFileExists = _checkFileExists;
                    string folder = StartFolder();
                    if (folder != null)
                        dialog.InitialDirectory = folder;
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        path = dialog.FileName;
                }
            }
            else if (_type == TextBoxFileFolderOpenType.Folder)
            {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog())
                {
                    string folder = StartFolder();
                    if (folder != null)
                        dialog.SelectedPath = folder;
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        path = dialog.SelectedPath;
                }
            }
            else
            {
                textBox.Focus();
            }

            if (path != null)
            {
                _chosenPath = path;
                textBox.Text = path;
                if (FileFolderChosen != null)
                    FileFolderChosen(path);
            }
        }

        /// <summary>
        /// The local folder the dialogs start in: ChosenPath if it is a folder, else its folder;
        /// null when neither exists.
        /// </summary>
        private string StartFolder()
        {
            if (string.IsNullOrEmpty(_chosenPath))
                return null;
            if (Directory.Exists(_chosenPath))
                return _chosenPath;
            try
            {
                string folder = Path.GetDirectoryName(_chosenPath);
                return Directory.Exists(folder) ? folder : null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        public TextBoxFileFolderOpenType TextBoxFileFolderOpenType
        {
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// File only: the file dialog refuses names of files that do not exist.
        /// </summary>
        public bool CheckFileExists
        {
            get { return _checkFileExists; }
            set { _checkFileExists = value; }
        }

        /// <summary>
        /// File only: the file dialog's filter, e.g. "sql filer (*.sql)|*.sql".
        /// </summary>
        public string Filter
        {
            get { return _filter; }
            set { _filter = value ?? ""; }
        }

        /// <summary>
        /// Where the dialogs start; after a pick, the picked path.
        /// </summary>
        public string ChosenPath
        {
            get { return _chosenPath; }
            set { _chosenPath = value; }
        }

        /// <summary>
        /// The server whose disk a FileOnSQLServer path is on; it is only kept, as the disk
        /// cannot be browsed from here.
        /// </summary>
        public void SetSQLServerInfo(ISQLServerInfo sQLServerInfo)
        {
            _sQLServerInfo = sQLServerInfo;
        }

        public TextBox TextBox
        {
            get { return textBox; }
        }

        /// <summary>
        /// The text box's text.
        /// </summary>
        public override string Text
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }
    }
}
