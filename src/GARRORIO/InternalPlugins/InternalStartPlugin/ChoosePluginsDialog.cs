/*
 * Lets the user choose which plugins and plugin modules are selected, using two check-box trees:
 * one for data-source plugins with their modules and one for functionality plugins. StartDisplay
 * reads the current selection from the state controller, and BindPluginsList fills both trees from
 * the plugin manager, filtered by wizard version and SQL Server major version. Every user check
 * change rebuilds the selection through GetBoundData and re-validates plugin dependencies,
 * colouring plugin nodes black, gray or red. PreEndDisplay writes the selection back to the state
 * controller. ValidateTermination lets the wizard move forward only when a plugin with a module is
 * checked and every chosen plugin matches a loaded plugin. The runAfterCheckEventflag field is
 * shared by all code that sets Checked programmatically, so the AfterCheck handlers skip those
 * changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using GARRORIO.Common;
using GARRORIO.Framework.Common;
using GARRORIO.Interfaces.Plugin;

using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;

using GARRORIO.InternalPlugins.Common;
using GARRORIO.Interface.Common;

using GARRORIO.ServiceFacade;

namespace GARRORIO.InternalPlugins.InternalStartPlugin
{
    public class ChoosePluginsDialog : GARRORIOBaseDialog, ILDVDialog, IDialogInternal
    {
        private Label label_Heading;
        private Label label_Explanation;
        private GroupBox groupBox1;
        private Button btnAdvanced;
        private Label label2;
        private IStateController _stateController;
        /// <summary>
        /// Working copy of the selection. It is re-read from the state controller on StartDisplay
        /// and after the advanced form, and it is rebuilt by GetBoundData after every user check
        /// change.
        /// </summary>
        private IChosenPluginInfos _chosenPluginInfos;
        /// <summary>
        /// While false, both AfterCheck handlers do nothing. Code sets it false around each
        /// programmatic Checked change, so those changes are not handled as user clicks and cannot
        /// recurse.
        /// </summary>
        private bool runAfterCheckEventflag;
        private System.ComponentModel.Container components;
        private TreeView treeViewPluginsAndModules;
        private GroupBox groupBox2;
        private TreeView treeViewFuncPlugins;
        private IWizardPluginManager _pluginManager;
        /// <summary>
        /// Stays null if no loaded plugin has the middle-plugin identity name, and then
        /// GetBoundData adds nothing extra.
        /// </summary>
        private ILDVPlugin _middlePlugin;

        /// <summary>
        /// The state controller must be non-null, since its ChosenPluginInfos is read at once.
        /// </summary>
        public ChoosePluginsDialog(IStateController stateController)
        {
            // Required for Windows Form Designer support
            InitializeComponent();

            _stateController = stateController;
            _chosenPluginInfos = _stateController.ChosenPluginInfos;
            runAfterCheckEventflag = true;
        }

        private void btnAdvanced_Click(object sender, EventArgs e)
        {
            try
            {
                AdvancedPluginChoiceForm advancedPluginChoiceForm = new AdvancedPluginChoiceForm();
                advancedPluginChoiceForm.ChosenPluginInfo = _chosenPluginInfos;
                // Any result other than Cancel counts as acceptance. The form's ChosenPluginInfo
                // then replaces the selection in the state controller before third-party plugins
                // are initialized and the trees are rebuilt from it.
                if (advancedPluginChoiceForm.ShowDialog() != DialogResult.Cancel)
                {
                    _stateController.ChosenPluginInfos = advancedPluginChoiceForm.ChosenPluginInfo;
                    InitializeThirdPartyPlugins();
                    BindPluginsList();
                }
            }
            catch (Exception exception)
            {
                // Errors are caught and reported here rather than propagated out of the click
                // event.
                GARRORIO.Common.Functions.SetNormalCursor(this.ParentForm);

                GARRORIO.Common.Functions.ShowMessageBox(exception);
            }
        }


        /// <summary>
        /// Calls the plugin manager for every chosen plugin whose type is ThirdPartyDataSource or
        /// ThirdPartyModules. Other types are skipped, and a null selection skips the loop
        /// entirely.
        /// </summary>
        private void InitializeThirdPartyPlugins()
        {
            _chosenPluginInfos = _stateController.ChosenPluginInfos;

            if (_chosenPluginInfos != null)
            {
                foreach (ILDVPluginInfo pluginInfo in _chosenPluginInfos.ChosenPluginInfosAll)
                {
                    if (pluginInfo.PluginType == PluginType.ThirdPartyDataSource || pluginInfo.PluginType == PluginType.ThirdPartyModules)
                    {
                        _pluginManager.InitializeThirdPartyPlugins(pluginInfo);
                    }
                }
            }
            // Re-read after the initialization calls, so the field reflects whatever the state
            // controller holds once they have run.
            _chosenPluginInfos = _stateController.ChosenPluginInfos;
        }

        /// <summary>
        /// Rebuilds both trees from scratch, so any check state not already saved through
        /// GetBoundData(true) is lost. Check states come from the plugin and module flags and from
        /// the current selection.
        /// </summary>
        private void BindPluginsList()
        {
            treeViewPluginsAndModules.Nodes.Clear();
            treeViewFuncPlugins.Nodes.Clear();

            // The server's major version decides, plugin by plugin, whether that plugin's node is
            // added to either tree.
            ISQLServer sqlServer = ServiceLocator.DatabaseServerLogicInternal().GetSQLServer(_stateController.SQLServerInfo, true); //Find SQL version
            string wizardVersion = GARRORIO.Common.Configuration.HardVersion;

            // "GARRORIO_MiddlePlugin" is kept aside rather than listed. GetBoundData always adds
            // it to the selection, with all of its modules.
            foreach (ILDVPlugin plugin in _pluginManager.Plugins)
            {
                /* The below plugins aren't shown on the first page, as they can't
                 * be removed */
                if (plugin.PluginInfo.IdentityName == "GARRORIO_MiddlePlugin")
                {
                    _middlePlugin = plugin;
                    continue;
                }

                /* Internt plugins aren't shown on the first page, as they can't
                 * be removed */
                if (plugin is IPluginInternal || plugin.PluginInfo.IdentityName == "GARRORIOInternt")
                {
                    continue;
                }

                // Plugins are filtered to the current version and older

                if (!ExistsInfoDataKey("EarliestSupportedWizardVersion") || plugin.PluginInfo["EarliestSupportedWizardVersion"].CompareTo(wizardVersion) <= 0)
                {
                    // A plugin starts checked when AlwaysChosen is set or it has a copy from
                    // state. DefaultChosen counts only while the selection is null or empty: on a
                    // visit with nothing chosen, a DefaultChosen plugin is checked, but once
                    // anything is chosen it is not.
                    bool isChecked = plugin.PluginInfo.AlwaysChosen || plugin.PluginInfoCopyFromState != null || (_chosenPluginInfos.ChosenPluginInfosAll == null || _chosenPluginInfos.ChosenPluginInfosAll.Count == 0 ? plugin.PluginInfo.DefaultChosen : false);

                    TreeNode pluginTreeNode = new TreeNode(plugin.PluginInfo.DisplayName);
                    pluginTreeNode.Tag = plugin;
                    pluginTreeNode.Checked = isChecked;

                    // Functionality plugins, and third-party data sources without data-set source
                    // infos, go to the functionality tree. All others go to the
                    // plugins-and-modules tree, which is the only tree
                    // VerifyPluginAndModuleSelected looks at.
                    if (plugin.PluginInfo.PluginType == PluginType.Functionality || (plugin.PluginInfo.PluginType == PluginType.ThirdPartyDataSource && plugin.PluginInfo.ChosenDataSetSourcesInfos == null))
                    {
                        //Hvis SQL version passer til krav.
                        if (plugin.CheckServerMajorVersion(sqlServer.ServerMajorVersion))
                        {
                            treeViewFuncPlugins.Nodes.Add(pluginTreeNode);
                        }
                    }
                    else
                    {
                        //Hvis SQL version passer til krav.
                        if (plugin.CheckServerMajorVersion(sqlServer.ServerMajorVersion))
                        {    
                                treeViewPluginsAndModules.Nodes.Add(pluginTreeNode);
                        }
                    }

                    // Module nodes are built and attached to the plugin node even when the server
                    // version check kept that plugin node out of both trees.
                    foreach (ILDVPluginModuleInfo pluginModuleInfo in plugin.PluginInfo.PluginModuleInfos)
                    { 
                            TreeNode pluginModuleTreeNode = new TreeNode(pluginModuleInfo.DisplayName);
                            pluginModuleTreeNode.Tag = pluginModuleInfo;
                            // Same rule as for plugins, with PluginModuleAlreadyChecked taking the
                            // place of the state copy.
                            pluginModuleTreeNode.Checked = pluginModuleInfo.AlwaysChosen || PluginModuleAlreadyChecked(plugin.PluginInfo, pluginModuleInfo) || (_chosenPluginInfos.ChosenPluginInfosAll == null || _chosenPluginInfos.ChosenPluginInfosAll.Count == 0 ? pluginModuleInfo.DefaultChosen : false);
                            pluginTreeNode.Nodes.Add(pluginModuleTreeNode);


                    }

                    // The plugin's check state is then forced to agree with its modules, with the
                    // handlers muted. For example, 1 of 3 modules checked gives Partial, so the
                    // plugin is checked and gray. 0 of 3, or a plugin with no modules, gives None
                    // and unchecks it even if isChecked was true.
                    runAfterCheckEventflag = false;
                    switch (SelectedSubNodes(pluginTreeNode))
                    {
                        case AmmountOfSubNodesSelected.All:
                                pluginTreeNode.ForeColor = System.Drawing.Color.Black;
                                if (!pluginTreeNode.Checked)
                                {
                                    pluginTreeNode.Checked = true;
                                }
                            break;

                        case AmmountOfSubNodesSelected.Partial:
                                if (!pluginTreeNode.Checked)
                                {
                                    pluginTreeNode.Checked = true;
                                }
                                pluginTreeNode.ForeColor = System.Drawing.Color.Gray;
                            break;

                        case AmmountOfSubNodesSelected.None:
                                if (pluginTreeNode.Checked)
                                {
                                    pluginTreeNode.Checked = false;
                                }
                            pluginTreeNode.ForeColor = System.Drawing.Color.Black;
                            break;
                    }
                    runAfterCheckEventflag = true;
                }
            }
        }

        /// <summary>
        /// Unchecks each top node in treeNodes, together with all its modules, and marks it red
        /// when any identity name in its Dependencies is missing from the selection. Otherwise the
        /// node is only coloured from its modules. Example: with dependencies A and B and only A
        /// selected, B is outstanding, so the node is unchecked and red.
        /// </summary>
        private void ValidatePluginToSelectedPluginsDependencies(IChosenPluginInfos chosenPluginInfos, TreeNodeCollection treeNodes)
        {
            ArrayList listOfSelectedPlugins = new ArrayList();
            // The name list is built once from the passed selection, so a plugin unchecked by this
            // pass still counts as selected for the nodes checked after it.
            foreach (ILDVPluginInfo selectedPlugin in chosenPluginInfos.ChosenPluginInfosAll)
            {
                //adds the selected plugin to the list
                listOfSelectedPlugins.Add(selectedPlugin.IdentityName);
            }
            
            foreach (TreeNode treeNode in treeNodes)
            {
                List<string> listOfDependencies = ((ILDVPlugin)treeNode.Tag).PluginInfo.Dependencies;
                // Only the copy shrinks; the original list is just read, so the plugin's
                // Dependencies are left untouched.
                List<string> listOfDependenciesCheckd = new List<string>(listOfDependencies); //Copy the list over
                
                foreach (string dependency in listOfDependencies)
                {
                    foreach (object selectedPlugin in listOfSelectedPlugins)
                    {
                        if ((string)selectedPlugin == dependency)
                        {
                            listOfDependenciesCheckd.Remove(dependency);
                        }
                    }
                    
                }
                //if not all dependencies are accounted for
                if (listOfDependenciesCheckd.Count > 0)
                {
                    runAfterCheckEventflag = false;
                    treeNode.Checked = false;
                    runAfterCheckEventflag = true;
                    // For a top node the upward pass finds no parent and does nothing; the
                    // downward pass unchecks every module to match.
                    ChangeAllDependentCheckBoxStates(true, treeNode, treeNode.Checked);
                    ChangeAllDependentCheckBoxStates(false, treeNode, treeNode.Checked);
                    treeNode.ForeColor = System.Drawing.Color.Red;
                }
                else
                {
                    // Colour only; the check state is not changed on this branch.
                    switch (SelectedSubNodes(treeNode))
                    {
                        case AmmountOfSubNodesSelected.All:
                            treeNode.ForeColor = System.Drawing.Color.Black;
                            break;

                        case AmmountOfSubNodesSelected.Partial:
                            treeNode.ForeColor = System.Drawing.Color.Gray;
                            break;

                        case AmmountOfSubNodesSelected.None:
                            treeNode.ForeColor = System.Drawing.Color.Black;
                            break;
                    }

                }
            }
        }

        /// <summary>
        /// Returns true when the plugin appears among the chosen infos by identity name and the
        /// module's identity name is in the ChosenPluginModulesInfos of the pluginInfo argument. A
        /// null selection returns false.
        /// </summary>
        private bool PluginModuleAlreadyChecked(GARRORIOPluginInfo pluginInfo, ILDVPluginModuleInfo pluginModuleInfo)
        {
            if (_chosenPluginInfos != null)
            {
                foreach (GARRORIOPluginInfo existPluginInfo in _chosenPluginInfos.ChosenPluginInfosAll)
                {
                    if (pluginInfo.IdentityName == existPluginInfo.IdentityName)
                    {
                        foreach (ILDVPluginModuleInfo existPluginModuleInfo in pluginInfo.ChosenPluginModulesInfos)
                        {
                            if (pluginModuleInfo.IdentityName == existPluginModuleInfo.IdentityName)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Fits the System.Reflection.TypeFilter signature used by Type.FindInterfaces. A type
        /// matches when its ToString, the full type name, equals the criteria's string form, so
        /// criteriaObj must not be null.
        /// </summary>
        public static bool SomeInterfaceFilter(Type typeObj, object criteriaObj)
        {
            if (typeObj.ToString() == criteriaObj.ToString())
            {
                return true;
            }
            return false;
        }


        #region ILDVDialog Members

        /// <summary>
        /// A new info with the page title is created on each read.
        /// </summary>
        public GARRORIODialogInfo GARRORIODialogInfo
        {
            get
            {
                return new GARRORIODialogInfo("Vælg moduler");
            }
        }

        /// <summary>
        /// Saves the tree selection to the state controller whenever the page is left, in either
        /// direction.
        /// </summary>
        public void PreEndDisplay(GARRORIODialogDirection direction)
        {
            GetBoundData(true);
        }

        public void EndDisplay(GARRORIODialogDirection direction)
        {
            //not currently in use
        }

        /// <summary>
        /// Re-reads the selection before binding, so check states reflect changes made elsewhere in
        /// the wizard.
        /// </summary>
        public void StartDisplay(GARRORIODialogDirection direction)
        {
            _chosenPluginInfos = _stateController.ChosenPluginInfos;
            BindData();
        }
        #endregion

        private void BindData()
        {
            BindPluginsList();
        }

        /// <summary>
        /// Forward needs a checked plugin with a checked module and every chosen plugin registered,
        /// and each failure shows its own warning. Backward always passes, and any other direction
        /// returns false.
        /// </summary>
        public bool ValidateTermination(GARRORIODialogDirection direction)
        {
            bool canClose = false;

            if (direction == GARRORIODialogDirection.Forward)
            {
                if (!VerifyPluginAndModuleSelected())
                {
                    MinimumOnePluginModuleMessage();
                    canClose = false;
                }
                else
                {
                    // Reads _chosenPluginInfos, which the AfterCheck handlers keep current through
                    // GetBoundData(false).
                    canClose = IsChosenPluginRegistrated();
                    if (!canClose)
                    {
                        Functions.ShowMessageBox(this, "Der mangler plugin oplysninger for et eller flere plugins", "Manglende Plugin oplysninger",  MessageBoxIcon.Warning);
                    }
                }
            }
            else if (direction == GARRORIODialogDirection.Backward)
            {
                canClose = true;
            }

            return canClose;
        }

        private void MinimumOnePluginModuleMessage()
        {
            Functions.ShowMessageBox(this, "Du skal vælge mindst ét plugin og tilhørende modul.", "Plugin modul valg", MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Must be called before StartDisplay, since binding and the registration check enumerate
        /// _pluginManager.Plugins.
        /// </summary>
        public void SetPluginManager(IWizardPluginManager pluginManager)
        {
            _pluginManager = pluginManager;
        }

        /// <summary>
        /// Every chosen plugin must match a loaded plugin by identity name, and the match must not
        /// be a DummyPlugin. "GARRORIOInternt" counts as registered whenever at least one plugin is
        /// loaded. A chosen plugin that matches no candidate counts as unregistered. The loop stops
        /// at the first failure and logs only that plugin.
        /// </summary>
        private bool IsChosenPluginRegistrated()
        {
            // With an empty selection the loop never runs and the result is true.
            bool allChosenPluginsRegistrated = true;
            bool chosenPluginRegistrated = true;
            foreach (ILDVPluginInfo chosenPluginInfo in _chosenPluginInfos.ChosenPluginInfosAll)
            {
                chosenPluginRegistrated = false;
                foreach (ILDVPlugin pluginCandidate in _pluginManager.Plugins)
                {
                    if (chosenPluginInfo.IdentityName == "GARRORIOInternt")
                    {
                        chosenPluginRegistrated = true;
                        break;
                    }

                    if (pluginCandidate.PluginInfo.IdentityName == chosenPluginInfo.IdentityName)
                    {
                        chosenPluginRegistrated = pluginCandidate.GetType().Name != "DummyPlugin";
                        break;
                    }
                }
                allChosenPluginsRegistrated = allChosenPluginsRegistrated && chosenPluginRegistrated;
                if (!allChosenPluginsRegistrated)
                {
                    ExceptionLogging.Log("Kunne ikke matche \"" + chosenPluginInfo.DisplayName + "\" (" + chosenPluginInfo.IdentityName + ") med en dll.");
                    break;
                }
            }
            return allChosenPluginsRegistrated;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.treeViewPluginsAndModules = new System.Windows.Forms.TreeView();
            this.label2 = new System.Windows.Forms.Label();
            this.btnAdvanced = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.treeViewFuncPlugins = new System.Windows.Forms.TreeView();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label_Heading
            // 
            this.label_Heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Heading.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label_Heading.Location = new System.Drawing.Point(16, 16);
            this.label_Heading.Name = "label_Heading";
            this.label_Heading.Size = new System.Drawing.Size(344, 32);
            this.label_Heading.TabIndex = 10;
            this.label_Heading.Text = "Vælg moduler i datavarehuset";
            // 
            // label_Explanation
            // 
            this.label_Explanation.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Explanation.Location = new System.Drawing.Point(16, 48);
            this.label_Explanation.Name = "label_Explanation";
            this.label_Explanation.Size = new System.Drawing.Size(496, 23);
            this.label_Explanation.TabIndex = 11;
            this.label_Explanation.Text = "Vælg hvilke plugins, moduler og funktionaliteter, der skal være i datavarehuset";
            this.label_Explanation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.treeViewPluginsAndModules);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Location = new System.Drawing.Point(40, 104);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(306, 336);
            this.groupBox1.TabIndex = 12;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Vælg datakilder";
            // 
            // treeViewPluginsAndModules
            // 
            this.treeViewPluginsAndModules.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewPluginsAndModules.CheckBoxes = true;
            this.treeViewPluginsAndModules.ImageIndex = -1;
            this.treeViewPluginsAndModules.Location = new System.Drawing.Point(24, 48);
            this.treeViewPluginsAndModules.Name = "treeViewPluginsAndModules";
            this.treeViewPluginsAndModules.SelectedImageIndex = -1;
            this.treeViewPluginsAndModules.Size = new System.Drawing.Size(258, 272);
            this.treeViewPluginsAndModules.TabIndex = 8;
            this.treeViewPluginsAndModules.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeViewPluginsAndModules_AfterCheck);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(24, 32);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(168, 16);
            this.label2.TabIndex = 4;
            this.label2.Text = "(Vælg minimum ét plugin/modul)";
            // 
            // btnAdvanced
            // 
            this.btnAdvanced.Location = new System.Drawing.Point(648, 16);
            this.btnAdvanced.Name = "btnAdvanced";
            this.btnAdvanced.Size = new System.Drawing.Size(120, 23);
            this.btnAdvanced.TabIndex = 0;
            this.btnAdvanced.Text = "Tilføj Plugin...";
            this.btnAdvanced.Visible = false;
            this.btnAdvanced.Click += new System.EventHandler(this.btnAdvanced_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.treeViewFuncPlugins);
            this.groupBox2.Location = new System.Drawing.Point(432, 104);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(306, 336);
            this.groupBox2.TabIndex = 13;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Vælg funktionalitet(er)";
            // 
            // treeViewFuncPlugins
            // 
            this.treeViewFuncPlugins.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewFuncPlugins.CheckBoxes = true;
            this.treeViewFuncPlugins.ImageIndex = -1;
            this.treeViewFuncPlugins.Location = new System.Drawing.Point(24, 48);
            this.treeViewFuncPlugins.Name = "treeViewFuncPlugins";
            this.treeViewFuncPlugins.SelectedImageIndex = -1;
            this.treeViewFuncPlugins.Size = new System.Drawing.Size(258, 272);
            this.treeViewFuncPlugins.TabIndex = 8;
            this.treeViewFuncPlugins.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeViewFuncPlugins_AfterCheck);
            // 
            // ChoosePluginsDialog
            // 
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label_Heading);
            this.Controls.Add(this.label_Explanation);
            this.Controls.Add(this.btnAdvanced);
            this.Name = "ChoosePluginsDialog";
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Rebuilds _chosenPluginInfos.ChosenPluginInfosAll from the trees: the plugins-and-modules
        /// tree first, then the functionality tree, then the middle plugin. For each checked plugin
        /// it also rewrites that plugin info's ChosenPluginModulesInfos to match its checked module
        /// nodes, so the plugin infos themselves change. Unchecked plugins keep whatever module
        /// list they had.
        /// </summary>
        private void GetBoundData(bool saveToState)
        {
            // Clearing first means each checked plugin is added once per call, however often this
            // runs.
            _chosenPluginInfos.ChosenPluginInfosAll.Clear();

            foreach (TreeNode topNode in treeViewPluginsAndModules.Nodes)
            {
                // A checked plugin with no checked modules is still added, with an empty module
                // list.
                if (topNode.Checked && topNode.Tag is ILDVPlugin)
                {
                    // Also get all nodes that are checked.
                    ((ILDVPlugin)topNode.Tag).PluginInfo.ChosenPluginModulesInfos.Clear();
                    foreach (TreeNode pluginModuleNode in topNode.Nodes)
                    {
                        if (pluginModuleNode.Checked)
                        {
                            ((ILDVPlugin)topNode.Tag).PluginInfo.ChosenPluginModulesInfos.Add((ILDVPluginModuleInfo)pluginModuleNode.Tag);
                        }
                    }
            
                    _chosenPluginInfos.ChosenPluginInfosAll.Add(((ILDVPlugin)topNode.Tag).PluginInfo);
                }
            }

            // FuncPlugins are handled here
            foreach (TreeNode topNode in treeViewFuncPlugins.Nodes)
            {
                if (topNode.Checked && topNode.Tag is ILDVPlugin)
                {
                    // Also get all nodes that are checked.
                    ((ILDVPlugin)topNode.Tag).PluginInfo.ChosenPluginModulesInfos.Clear();
                    foreach (TreeNode pluginModuleNode in topNode.Nodes)
                    {
                        if (pluginModuleNode.Checked)
                        {
                            ((ILDVPlugin)topNode.Tag).PluginInfo.ChosenPluginModulesInfos.Add((ILDVPluginModuleInfo)pluginModuleNode.Tag);
                        }
                    }

                    _chosenPluginInfos.ChosenPluginInfosAll.Add(((ILDVPlugin)topNode.Tag).PluginInfo);
                }
            }

            // Added after the tree plugins with all of its PluginModuleInfos, whatever the check
            // states in the trees.
            if (_middlePlugin != null)
            {
                _middlePlugin.PluginInfo.ChosenPluginModulesInfos.Clear();
                _middlePlugin.PluginInfo.ChosenPluginModulesInfos.AddRange(_middlePlugin.PluginInfo.PluginModuleInfos);
                _chosenPluginInfos.ChosenPluginInfosAll.Add(_middlePlugin.PluginInfo);
            }

            // With false, as in the AfterCheck handlers, only the working copy changes; true also
            // hands it to the state controller.
            if (saveToState)
            {
                _stateController.ChosenPluginInfos = _chosenPluginInfos;
            }
        }

        /// <summary>
        /// In this tree a module cannot be toggled on its own; it always takes its plugin's check
        /// state. Every user change ends by rebuilding the selection and re-checking dependencies
        /// in both trees, since a change here can satisfy or break dependencies of plugins in the
        /// other tree.
        /// </summary>
        private void treeViewPluginsAndModules_AfterCheck(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (runAfterCheckEventflag)
                {
                    if (e.Node.Tag is ILDVPlugin && !(e.Node.Tag is ILDVPluginModuleInfo))
                    {
                        GARRORIOPluginInfo pluginInfo = ((ILDVPlugin)e.Node.Tag).PluginInfo;
                        //If plugin is alwaysChosen
                        if (pluginInfo.AlwaysChosen)
                        {
                            if (!e.Node.Checked)
                            {
                                // Unchecking an AlwaysChosen plugin is refused. A warning is shown
                                // and the check is restored with the handler muted, so the restore
                                // is not handled as a new click.
                                Functions.ShowMessageBox(this, "Pluginet '" + pluginInfo.DisplayName + "' kan ikke fravælges.", "Pluginvalg", MessageBoxIcon.Warning);
                                runAfterCheckEventflag = false;
                                e.Node.Checked = true;
                                runAfterCheckEventflag = true;
                            }
                        }
                        else //Plugin not alwaysChosen sets all underlying nodes to the same value.
                        {
                            // When the plugin is not AlwaysChosen, the upward pass does nothing
                            // for a top node, and the downward pass checks or unchecks every
                            // module to match.
                            ChangeAllDependentCheckBoxStates(true, e.Node, e.Node.Checked);
                            ChangeAllDependentCheckBoxStates(false, e.Node, e.Node.Checked);
                        }
                    }
                    else if (e.Node.Tag is ILDVPluginModuleInfo && e.Node.Checked != e.Node.Parent.Checked)
                    {
                        // Example: with the plugin checked, unchecking one of its modules raises
                        // this event and the module is checked again. With the plugin unchecked,
                        // checking a module is undone.
                        runAfterCheckEventflag = false;
                        e.Node.Checked = e.Node.Parent.Checked;
                        runAfterCheckEventflag = true;
                    }
                    GetBoundData(false);
                    ValidatePluginToSelectedPluginsDependencies(_chosenPluginInfos, treeViewPluginsAndModules.Nodes);
                    // Both trees are validated against the same selection, built just before.
                    ValidatePluginToSelectedPluginsDependencies(_chosenPluginInfos, treeViewFuncPlugins.Nodes);
                } //no else to avoid infinit recurssion.
            }
            catch (Exception exception)
            {
                // Any exception from the check handling is shown to the user instead of escaping
                // the event.
                GARRORIO.Common.Functions.SetNormalCursor(this.ParentForm);

                GARRORIO.Common.Functions.ShowMessageBox(exception);
            }
        }

        /// <summary>
        /// With direction true, it recomputes the parent's check and colour from its children and
        /// walks on to the grandparent until it reaches the root; checkStateToset is not used then.
        /// With direction false, it sets every descendant to checkStateToset and re-derives the
        /// node's own state after each child. Example going down to false over 3 checked modules:
        /// after the first, the node is checked and gray (Partial); after the last, it is unchecked
        /// and black (None).
        /// </summary>
        private void ChangeAllDependentCheckBoxStates(bool direction, TreeNode node, bool checkStateToset)//true is validate up, false is validate down.
        {
            if (direction)//ValidateUp
            {
                if (node.Parent != null)
                {
                    // The handler flag is restored before recursing and set false again by the
                    // next step, so each programmatic change stays muted.
                    runAfterCheckEventflag = false;
                    switch (SelectedSubNodes(node.Parent))
                    {
                        case AmmountOfSubNodesSelected.All:
                            node.Parent.Checked = true;
                            node.Parent.ForeColor = System.Drawing.Color.Black;

                            break;

                        case AmmountOfSubNodesSelected.Partial:
                            node.Parent.Checked = true;
                            node.Parent.ForeColor = System.Drawing.Color.Gray;
                            break;

                        case AmmountOfSubNodesSelected.None:
                            node.Parent.Checked = false;
                            node.Parent.ForeColor = System.Drawing.Color.Black;
                            break;
                    }
                    runAfterCheckEventflag = true;
                    ChangeAllDependentCheckBoxStates(direction, node.Parent, checkStateToset);//recurses up validation.
                }
            }
            else//ValidateDown
            {
                if (node.Nodes.Count > 0)
                {
                    foreach (TreeNode subNode in node.Nodes)
                    {
                        runAfterCheckEventflag = false;
                        subNode.Checked = checkStateToset;
                        switch (this.SelectedSubNodes(node))
                        {
                            case AmmountOfSubNodesSelected.All:
                                node.Checked = true;
                                node.ForeColor = System.Drawing.Color.Black;
                                break;

                            case AmmountOfSubNodesSelected.Partial:
                                node.Checked = true;
                                node.ForeColor = System.Drawing.Color.Gray;
                                break;

                            case AmmountOfSubNodesSelected.None:
                                node.Checked = false;
                                node.ForeColor = System.Drawing.Color.Black;
                                break;
                        }
                        runAfterCheckEventflag = true;
                        ChangeAllDependentCheckBoxStates(direction, subNode, checkStateToset); //recurses down validation.
                    }
                }
            }
        }

        /// <summary>
        /// Only the plugins-and-modules tree counts; a checked plugin in the functionality tree
        /// does not satisfy this check.
        /// </summary>
        private bool VerifyPluginAndModuleSelected()
        {
            bool PluginAndModulWasSelected = false;

            foreach (TreeNode topNode in treeViewPluginsAndModules.Nodes)
            {
                if (topNode.Checked)
                {
                    foreach(TreeNode subNode in topNode.Nodes)
                    {
                        if (subNode.Checked)
                        {
                            PluginAndModulWasSelected = true;
                        }
                    }
                } 
            }
            return PluginAndModulWasSelected;
        }

        /// <summary>
        /// Counts checked direct children: 0 of 3 gives None, 2 of 3 gives Partial, and 3 of 3
        /// gives All. With no children the loop never runs, so the result is None.
        /// </summary>
        private AmmountOfSubNodesSelected SelectedSubNodes(TreeNode parentNode)
        {
            AmmountOfSubNodesSelected ammountOfChildNodesSelected = AmmountOfSubNodesSelected.None;
            int count = 0;
            foreach (TreeNode subNode in parentNode.Nodes)
            {
                if (subNode.Checked)
                {
                    ammountOfChildNodesSelected = AmmountOfSubNodesSelected.Partial;
                    count++;
                }
                // Tested inside the loop, so it can hold only after every child has been seen.
                if (count == parentNode.Nodes.Count)
                {
                    ammountOfChildNodesSelected = AmmountOfSubNodesSelected.All;
                }
                
            }
            return ammountOfChildNodesSelected;
        }

        /// <summary>
        /// Unlike in the other tree, modules here can be toggled one by one and the plugin follows
        /// them: unchecking 1 of 2 modules leaves the plugin checked and gray. A module of an
        /// AlwaysChosen plugin cannot be unchecked. This handler mutes its own restores by
        /// detaching and reattaching itself, while changes made through
        /// ChangeAllDependentCheckBoxStates are muted by the flag.
        /// </summary>
        private void treeViewFuncPlugins_AfterCheck(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (runAfterCheckEventflag)
                {
                    if (e.Node.Tag is ILDVPlugin && !(e.Node.Tag is ILDVPluginModuleInfo))
                    {
                        GARRORIOPluginInfo pluginInfo = ((ILDVPlugin)e.Node.Tag).PluginInfo;
                        //If plugin is alwaysChosen
                        if (pluginInfo.AlwaysChosen)
                        {
                            if (!e.Node.Checked)
                            {
                                Functions.ShowMessageBox(this, "Pluginet '" + pluginInfo.DisplayName + "' kan ikke fravælges.", "Pluginvalg", MessageBoxIcon.Warning);
                                // Detaching the handler while the check is restored stops the
                                // restore from being processed as a new click.
                                treeViewFuncPlugins.AfterCheck -= this.treeViewFuncPlugins_AfterCheck;
                                e.Node.Checked = true;
                                treeViewFuncPlugins.AfterCheck += this.treeViewFuncPlugins_AfterCheck;
                            }
                        }
                        else //Plugin not alwaysChosen sets all underlying nodes to the same value.
                        {
                            ChangeAllDependentCheckBoxStates(true, e.Node, e.Node.Checked);
                            ChangeAllDependentCheckBoxStates(false, e.Node, e.Node.Checked);
                        }

                    }
                    else if (e.Node.Tag is ILDVPluginModuleInfo)
                    {
                        GARRORIOPluginInfo pluginInfo = ((ILDVPlugin)e.Node.Parent.Tag).PluginInfo;
                        if (pluginInfo.AlwaysChosen && !e.Node.Checked)
                        {
                            Functions.ShowMessageBox(this, "Pluginet '" + pluginInfo.DisplayName + "' kan ikke fravælges.", "Pluginvalg", MessageBoxIcon.Warning);
                            treeViewFuncPlugins.AfterCheck -= this.treeViewFuncPlugins_AfterCheck;
                            e.Node.Checked = true;
                            treeViewFuncPlugins.AfterCheck += this.treeViewFuncPlugins_AfterCheck;
                        }
                        // Runs even after a refused uncheck, re-deriving the plugin node's check
                        // and colour from its modules.
                        ChangeAllDependentCheckBoxStates(true, e.Node, e.Node.Checked);
                    }
                    GetBoundData(false);
                    ValidatePluginToSelectedPluginsDependencies(_chosenPluginInfos, treeViewPluginsAndModules.Nodes);
                    ValidatePluginToSelectedPluginsDependencies(_chosenPluginInfos, treeViewFuncPlugins.Nodes);
                } //no else to avoid infinit recurssion.
            }
            catch (Exception exception)
            {
                GARRORIO.Common.Functions.SetNormalCursor(this.ParentForm);

                GARRORIO.Common.Functions.ShowMessageBox(exception);
            }
        }

        /// <summary>
        /// Result type of SelectedSubNodes; the code only switches on these names and never uses
        /// their numeric values.
        /// </summary>
        private enum AmmountOfSubNodesSelected
        {
            None = 1,
            Partial = 2,
            All = 3
        }
    }
}
