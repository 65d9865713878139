/*
 * A wizard page that runs plugin post-processing when it is first loaded and reports progress
 * while it runs. SetPluginManager subscribes three handlers to the plugin manager, so it must be
 * called before Load or EndDisplay, since both use the manager. A forward StartDisplay arms a
 * flag, and the Load event then runs PostprocessPlugins synchronously. During that run the
 * handlers update the status label, step the progress bar and build an event tree.
 * ValidateTermination refuses to leave while the run is active, and EndDisplay asks the manager to
 * apply the update transaction.
 */
namespace GARRORIO.InternalPlugins.InternalEndPlugin
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.IO;
    using GARRORIO.Common;
    using GARRORIO.Interface.Common;
    using GARRORIO.Interfaces.Plugin;
    using GARRORIO.Framework.Classes;
    using GARRORIO.Framework.Common;
    using GARRORIO.Framework.Interface;

    public class InstallModulesDialog : GARRORIOBaseDialog, ILDVDialog, IDialogInternal
    {
        /// <summary>
        /// Assigned only in SetPluginManager; until then Load and EndDisplay have no manager to
        /// work with.
        /// </summary>
        private IWizardPluginManager _pluginManager;
        private System.Windows.Forms.ProgressBar progressBar;
        private IStateController _stateController;
        /// <summary>
        /// Set by a forward StartDisplay and cleared at the start of DoPostProcess, so each arming
        /// triggers at most one post-processing run.
        /// </summary>
        private bool _runPostProcess;
        /// <summary>
        /// True only while PostprocessPlugins is executing; ValidateTermination reads it to keep
        /// the wizard on this page mid-run.
        /// </summary>
        private bool _postProcessing;
        private System.Windows.Forms.Label label_Heading;
        private System.Windows.Forms.Label lblStatusText;
        private System.Windows.Forms.TreeView tvxEvents;
        private System.Windows.Forms.RichTextBox rtbMessage;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public InstallModulesDialog(IStateController stateController)
        {
            InitializeComponent();

            _stateController = stateController;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lblStatusText = new System.Windows.Forms.Label();
            this.label_Heading = new System.Windows.Forms.Label();
            this.tvxEvents = new System.Windows.Forms.TreeView();
            this.rtbMessage = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(16, 88);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(432, 23);
            this.progressBar.TabIndex = 3;
            // 
            // lblStatusText
            // 
            this.lblStatusText.Location = new System.Drawing.Point(16, 128);
            this.lblStatusText.Name = "lblStatusText";
            this.lblStatusText.Size = new System.Drawing.Size(440, 23);
            this.lblStatusText.TabIndex = 5;
            // 
            // label_Heading
            // 
            this.label_Heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label_Heading.Location = new System.Drawing.Point(16, 16);
            this.label_Heading.Name = "label_Heading";
            this.label_Heading.Size = new System.Drawing.Size(368, 32);
            this.label_Heading.TabIndex = 9;
            this.label_Heading.Text = "Status for opdatering";
            // 
            // tvxEvents
            // 
            this.tvxEvents.ImageIndex = -1;
            this.tvxEvents.Location = new System.Drawing.Point(16, 160);
            this.tvxEvents.Name = "tvxEvents";
            this.tvxEvents.SelectedImageIndex = -1;
            this.tvxEvents.Size = new System.Drawing.Size(720, 160);
            this.tvxEvents.TabIndex = 13;
            this.tvxEvents.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvxEvents_AfterSelect);
            // 
            // rtbMessage
            // 
            this.rtbMessage.Location = new System.Drawing.Point(16, 328);
            this.rtbMessage.Name = "rtbMessage";
            this.rtbMessage.Size = new System.Drawing.Size(720, 120);
            this.rtbMessage.TabIndex = 14;
            this.rtbMessage.Text = "";
            // 
            // InstallModulesDialog
            // 
            this.Controls.Add(this.rtbMessage);
            this.Controls.Add(this.tvxEvents);
            this.Controls.Add(this.label_Heading);
            this.Controls.Add(this.lblStatusText);
            this.Controls.Add(this.progressBar);
            this.Name = "InstallModulesDialog";
            this.Load += new System.EventHandler(this.InstallModulesDialog_Load);
            this.ResumeLayout(false);

        }
        #endregion

        #region ILDVDialog Members

        public GARRORIODialogInfo GARRORIODialogInfo { get { return new GARRORIODialogInfo("Installer plugins"); } }
        public void PreEndDisplay(GARRORIODialogDirection direction) { }

        public void EndDisplay(GARRORIODialogDirection direction)
        {
          // Passes the SQL Server and data warehouse info from the state controller and asks the
          // manager to apply the transaction's changes.
          _pluginManager.CheckUpdateTransaction(_stateController.SQLServerInfo,  _stateController.DataWarehouseInfo, TransactionAction.ApplyChanges);
        }

        private void Createfile(string filename, string output)
        {
            var fi = new FileInfo(filename);
            if (!fi.Exists)
            {
                var logFile = new StreamWriter(filename, false, System.Text.Encoding.GetEncoding(850));
                logFile.WriteLine(output);
                logFile.Flush();
                logFile.Close();
            }
        }

        public void StartDisplay(GARRORIODialogDirection direction)
        {
            // Only forward navigation arms post-processing, so stepping back onto this page does
            // not run it again.
            if (direction == GARRORIODialogDirection.Forwards)
                _runPostProcess = true;
        }

        public bool ValidateTermination(GARRORIODialogDirection direction)
        {
            return !_postProcessing;
        }

        #endregion

        private void DoPostProcess()
        {
            if (_runPostProcess)
            {
                _runPostProcess = false;
                progressBar.Minimum = 0;
                // One step per chosen plugin: with 4 plugins each PluginPostProcessed event adds
                // 1, and the fourth event reaches 4.
                progressBar.Maximum = _pluginManager.ChosenPlugins.Count;
                progressBar.Value = 0;
                progressBar.Step = 1;

                _postProcessing = true;
                try
                {
                    // Lets the freshly loaded form paint before the synchronous post-processing
                    // call occupies the UI thread.
                    Application.DoEvents();
                    _pluginManager.PostprocessPlugins();
                }
                finally
                {
                    // Reset in finally so an exception from PostprocessPlugins cannot leave
                    // ValidateTermination refusing forever.
                    _postProcessing = false;
                }
                // Fills the bar even when fewer plugin events arrived than the maximum, for
                // example after a failure.
                progressBar.Value = progressBar.Maximum;
            }
        }

        #region IDialogInternal Members

        public void SetPluginManager(IWizardPluginManager pluginManager)
        {
            _pluginManager = pluginManager;
            _pluginManager.PluginMessage += PluginManager_PluginMessage;
            _pluginManager.PluginPostProcessed += PluginManager_PluginPostProcessed;
            _pluginManager.PostProcessedPluginsFinished += PluginManager_PostProcessedPluginsFinished;
        }

        #endregion

        /// <summary>
        /// Shows the plugin's display name, repaints, then advances the bar by its step of 1.
        /// </summary>
        private void PluginManager_PluginPostProcessed(ILDVPlugin plugin)
        {
            lblStatusText.Text = "Installerer '" + plugin.PluginInfo.DisplayName + "'.";
            Application.DoEvents();
            progressBar.PerformStep();
        }

        /// <summary>
        /// Builds a three-deep tree from messages by level. Level -1 adds a node, shows a message
        /// box and exits the application. Level 1 starts a new top-level node. Level 2 adds a child
        /// under the last top-level node, so a level-1 message must come first. Level 3 adds a
        /// grandchild under the last child of that node. Any other level only repaints.
        /// </summary>
        private void PluginManager_PluginMessage(int level, string message)
        {
            if (level == -1)
            {
                // Collapses every expanded top-level node so only the newest entry stands open.
                foreach ( TreeNode node in tvxEvents.Nodes)
                {
                    if (node.IsExpanded)
                        node.Collapse();
                }
                tvxEvents.Nodes.Add(message);
                MessageBox.Show(message);
                Application.Exit();
            }
            else if (level == 1)
            {
                foreach (TreeNode node in tvxEvents.Nodes)
                {
                    if (node.IsExpanded)
                        node.Collapse();
                }
                tvxEvents.Nodes.Add(message);
            }
            else if (level == 2)
            {
                TreeNodeCollection list = tvxEvents.Nodes[tvxEvents.Nodes.Count - 1].Nodes;
                TreeNode node = new TreeNode(message);
                list.Add(node);
                // Selecting the new node raises AfterSelect, which copies the deepest text into
                // rtbMessage.
                tvxEvents.SelectedNode = node;
            }
            else if (level == 3)
            {
                TreeNodeCollection list = tvxEvents.Nodes[tvxEvents.Nodes.Count - 1].Nodes[tvxEvents.Nodes[tvxEvents.Nodes.Count - 1].Nodes.Count - 1].Nodes;
                // Level-3 messages prefixed with "[SQL:]" are dropped and never enter the tree.
                if (!message.StartsWith("[SQL:]"))
                {
                    TreeNode node = new TreeNode(message);
                    list.Add(node);
                    tvxEvents.SelectedNode = node;
                    
                    // Collapses the level-2 sibling before the current parent, keeping only the
                    // active branch expanded.
                    if (tvxEvents.SelectedNode.Parent.PrevNode != null && tvxEvents.SelectedNode.Parent.PrevNode.IsVisible)
                        tvxEvents.SelectedNode.Parent.PrevNode.Collapse();
                }
            }
            
            // Repaints between messages, because the handlers run while post-processing holds the
            // UI thread.
            Application.DoEvents();
        }

        private void PluginManager_PostProcessedPluginsFinished(ILDVPlugin plugin)
        {
            // A null plugin signals that every plugin finished; a non-null one names the plugin
            // whose post-processing failed.
            if (plugin == null)
                lblStatusText.Text = "Installationen er fuldført.";
            else
                lblStatusText.Text = "Der opstod en fejl i postprocesseringen af pluginet '" + plugin.PluginInfo.DisplayName + "'.";

            Application.DoEvents();
        }

        private void InstallModulesDialog_Load(object sender, EventArgs e)
        {
            DoPostProcess();
        }

        /// <summary>
        /// Follows first children down from the selected node to a leaf and shows that leaf's text.
        /// Selecting a top-level node therefore shows its first child's first child.
        /// </summary>
        private void tvxEvents_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeNode node = tvxEvents.SelectedNode;
            while (node.Nodes.Count > 0)
                node = node.Nodes[0];
            if (node != null)
            {
                rtbMessage.Clear();
                rtbMessage.AppendText(node.Text);
            }
        }
    }
}
