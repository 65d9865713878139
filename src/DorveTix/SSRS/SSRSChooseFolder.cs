/*
 * Shows the report server's folders as a tree and turns the user's choice into the path where the
 * report folder would go. The constructor lists every catalog item under "/" once, keeps only the
 * folders and hangs each one under its parent, then preselects the parent of the folder's current
 * place. OK combines the chosen folder with the root folder and asks the server whether that path
 * exists. Both steps save the helper's RootPath first and restore it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ReportService = ZenraRel.ReportService;

namespace DorveTix.SSRS
{
	/// <summary>
	/// Viser rapportserverens mapper som et træ, så brugeren kan vælge det sted, hvor rapportfolderen
	/// (rootFolder) lægges. SelectedPath er den valgte mappe + rootFolder; Accept er sand, når den folder
	/// allerede findes på serveren (dens rapporter bliver da overskrevet).
	/// </summary>
	public class SSRSChooseFolder : Form
	{
		private Label label1;
		private TreeView tvxFolders;
		private Button btnOK;
		private Button btnCancel;

		private string _rootFolder;
		private ReportServiceHelper _reportServiceHelper;

		public string SelectedPath { get; private set; }
		public bool Accept { get; private set; }

		public SSRSChooseFolder(string folder, string rootFolder, ReportServiceHelper reportServiceHelper)
		{
			InitializeComponent();
			SelectedPath = folder;
			_rootFolder = rootFolder;
			_reportServiceHelper = reportServiceHelper;

			// ListChildren flytter hjælperens RootPath; den sættes tilbage bagefter.
			string rootPath = _reportServiceHelper.RootPath;
			TreeNode root = new TreeNode("/") { Tag = "/" };
			Dictionary<string, TreeNode> nodes = new Dictionary<string, TreeNode>();
			nodes["/"] = root;
			foreach (ReportService.CatalogItem item in _reportServiceHelper.ListChildren("/", true))
			{
				if (item.Type == ReportService.ItemTypeEnum.Folder)
				{
					// Folders are keyed by their full path, and the node text is the last segment,
					// so "/Reports/Sales" shows "Sales".
					nodes[item.Path] = new TreeNode(item.Path.Substring(item.Path.LastIndexOf('/') + 1)) { Tag = item.Path };
				}
			}
			foreach (KeyValuePair<string, TreeNode> node in nodes)
			{
				if (node.Value != root)
				{
					// Cutting at the last slash gives the parent, so "/Reports/Sales" gives
					// "/Reports". A top-level "/Sales" gives "", which is not a key, so that
					// folder goes under root.
					string parent = node.Key.Substring(0, node.Key.LastIndexOf('/'));
					(nodes.ContainsKey(parent) ? nodes[parent] : root).Nodes.Add(node.Value);
				}
			}
			_reportServiceHelper.RootPath = rootPath;
			tvxFolders.Nodes.Add(root);
			root.Expand();

			// Mappen, som rapportfolderen ligger i nu, er valgt fra start.
			string current = folder.Substring(0, Math.Max(folder.LastIndexOf('/'), 0));
			tvxFolders.SelectedNode = nodes.ContainsKey(current) ? nodes[current] : root;
		}

		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.tvxFolders = new TreeView();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Size = new System.Drawing.Size(600, 23);
			this.label1.Text = "Vælg den mappe på rapportserveren, som rapportfolderen skal ligge i";
			// 
			// tvxFolders
			// 
			this.tvxFolders.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tvxFolders.HideSelection = false;
			this.tvxFolders.Location = new System.Drawing.Point(16, 40);
			this.tvxFolders.Name = "tvxFolders";
			this.tvxFolders.Size = new System.Drawing.Size(600, 300);
			this.tvxFolders.TabIndex = 0;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnOK.Location = new System.Drawing.Point(460, 350);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "&OK";
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnCancel.Location = new System.Drawing.Point(541, 350);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "&Annuller";
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			// 
			// SSRSChooseFolder
			// 
			this.ClientSize = new System.Drawing.Size(632, 384);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tvxFolders);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Name = "SSRSChooseFolder";
			this.Text = "Vælg rapportfolder";
			this.ResumeLayout(false);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// If no node is selected, the server root "/" is used.
			string location = tvxFolders.SelectedNode != null ? (string)tvxFolders.SelectedNode.Tag : "/";
			string rootPath = _reportServiceHelper.RootPath;
			SelectedPath = _reportServiceHelper.URLPathCombine(location, _rootFolder);
			Accept = _reportServiceHelper.CheckFolderExist(SelectedPath);
			_reportServiceHelper.RootPath = rootPath;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
	}
}
