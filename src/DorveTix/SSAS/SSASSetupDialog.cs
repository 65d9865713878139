/*
 * A wizard step that lets the user pick which dimensions and which plugin cubes go into a cube
 * database. BindData rebuilds the tab control on each bind. It asks the state controller for the
 * dimension names, fills a checked list on a "Dimensioner" tab, and adds one tab per chosen plugin
 * with a tree of that plugin's cubes. StartDisplay and EndDisplay put the database and server
 * names into the explanation label and later restore its template. GetBoundData writes the check
 * states back into each Cube's ErTilvalgt and into ConfigHelper.Config.DimensionList.
 * ValidateTermination blocks moving forward when the dimension choice is empty. Controls are found
 * again by their Name, so the names set in CreateTabPage and CreateDimensionTabPage must match the
 * lookup keys used elsewhere.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GARRORIO.Common;
using GARRORIO.Framework;
using GARRORIO.Framework.Classes.SSAS;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;

namespace DorveTix.SSAS
{
	/// <summary>
	/// Dialog step holding the cube and dimension selection; it reads and writes its choices
	/// through ConfigHelper and the state controller inherited from UserDialog.
	/// </summary>
	public class SSASSetupDialog:DallaVel.UserDialog
	{
        protected Label label_Heading;
        protected Label label_Explanation;

        private GroupBox gbxCubeDBSetup;
        private IContainer components;
        /// <summary>
        /// The plugin tab pages built by BindNamedCubeSetGeneric. BindData removes them from
        /// tpxCubes before rebuilding, and GetBoundData walks them to read the cube trees. It is
        /// null until the first bind.
        /// </summary>
        private List<TabPage> tabPageList;
        /// <summary>
        /// Every dimension name returned by the state controller, in the order it is shown in the
        /// checked list.
        /// </summary>
        List<string> Dimension { get; set; }
        Dictionary<string, int> DimensionType { get; set; }
        /// <summary>
        /// Maps a group name to its dimension names. ValidateTermination requires at least one
        /// checked dimension in each group.
        /// </summary>
        Dictionary<string, List<string>> DynDims { get; set; }

        List<string> ChoosenModuleIndex { get; set; }
        TabControl tpxCubes;
        /// <summary>
        /// Recreated on every BindData. Each method that looks up "clbDimensions" goes through this
        /// field, so BindData must have run before those methods are called.
        /// </summary>
        private TabPage tpxAllDimensions;

        /// <summary>
        /// Forklaringen der skal vises i skærmbilledet. Man kan udnytte replace til at ændre informationen i skærmbilledet.
        /// </summary>
        private string Explanation { get; set; }

        /// <summary>
        /// Both the source and the target of the saved choices: Config.DimensionList for
        /// dimensions, Config.PluginIndex and GetPlugin for the cube tree.
        /// </summary>
        private GARRORIO.Framework.Classes.SSAS.SSASConfigHelper ConfigHelper {get; set;}

        /// <summary>
        /// Only builds the controls. ConfigHelper stays unset, so the binding and validation
        /// methods need the three-argument constructor.
        /// </summary>
        public SSASSetupDialog():base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
        }

        /// <summary>
        /// Keeps the config helper that BindData reads and GetBoundData writes, and sets the dialog
        /// caption text and state fields after the base constructor has run.
        /// </summary>
        public SSASSetupDialog(string PluginIdentityName, DallaVel.StateController stateController,GARRORIO.Framework.Classes.SSAS.SSASConfigHelper configHelper) : base(PluginIdentityName, stateController)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            this.ConfigHelper = configHelper;

            this._dialogInfo = "Kube opsætning";
            this._stateController = stateController;
            this._PluginIdentityName = PluginIdentityName;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Standard dispose pattern: the designer container is released only on an explicit
			// Dispose, not from a finalizer.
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
        // Required by Windows Form Designer
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label_Heading = new System.Windows.Forms.Label();
            this.label_Explanation = new System.Windows.Forms.Label();
            this.gbxCubeDBSetup = new System.Windows.Forms.GroupBox();
            this.tpxCubes = new System.Windows.Forms.TabControl();
            ((System.ComponentModel.ISupportInitialize)(this.errProvider)).BeginInit();
            this.gbxCubeDBSetup.SuspendLayout();
            this.SuspendLayout();
            // 
            // label_Heading
            // 
            this.label_Heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Heading.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label_Heading.Location = new System.Drawing.Point(15, 16);
            this.label_Heading.Name = "label_Heading";
            this.label_Heading.Size = new System.Drawing.Size(344, 32);
            this.label_Heading.TabIndex = 14;
            this.label_Heading.Text = "Kube opsætning";
            // 
            // label_Explanation
            // 
            this.label_Explanation.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Explanation.Location = new System.Drawing.Point(15, 48);
            this.label_Explanation.Name = "label_Explanation";
            this.label_Explanation.Size = new System.Drawing.Size(712, 23);
            this.label_Explanation.TabIndex = 15;
            this.label_Explanation.Text = "Opsætning af kubedatabase {databasenavn} på server {servernavn}";
            this.label_Explanation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // gbxCubeDBSetup
            // 
            this.gbxCubeDBSetup.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.gbxCubeDBSetup.Controls.Add(this.tpxCubes);
            this.gbxCubeDBSetup.Location = new System.Drawing.Point(16, 80);
            this.gbxCubeDBSetup.Name = "gbxCubeDBSetup";
            this.gbxCubeDBSetup.Size = new System.Drawing.Size(760, 368);
            this.gbxCubeDBSetup.TabIndex = 18;
            this.gbxCubeDBSetup.TabStop = false;
            this.gbxCubeDBSetup.Text = "Kubedatabase opsætning";
            // 
            // tpxCubes
            // 
            this.tpxCubes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.tpxCubes.Location = new System.Drawing.Point(16, 24);
            this.tpxCubes.Name = "tpxCubes";
            this.tpxCubes.SelectedIndex = 0;
            this.tpxCubes.Size = new System.Drawing.Size(736, 328);
            this.tpxCubes.TabIndex = 17;
            // 
            // SSASSetupDialog
            // 
            this.Controls.Add(this.gbxCubeDBSetup);
            this.Controls.Add(this.label_Heading);
            this.Controls.Add(this.label_Explanation);
            this.Name = "SSASSetupDialog";
            ((System.ComponentModel.ISupportInitialize)(this.errProvider)).EndInit();
            this.gbxCubeDBSetup.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		#region Private Methods

        /// <summary>
        /// Copies the user's choices back into the model. Each cube node's check state goes to the
        /// Cube object in its Tag. Each dimension in the list becomes a dictionary entry whose
        /// value is true when the dimension is checked.
        /// </summary>
        protected override void GetBoundData()
        {
            foreach (TabPage tabPage in tabPageList)
            {
                // The tree is found by the name set in CreateTabPage. A tab page without that
                // control is skipped.
                TreeView treeView = (TreeView)tabPage.Controls["tvxPluginCubes"];

                if (treeView != null)
                {
                    // Only top-level nodes are read. Each Tag is the Cube object taken from the
                    // plugin's module list, so the flag is set on that shared object. Gray cubes
                    // from unchosen modules are forced unchecked, so they are saved as false here.
                    foreach (TreeNode node in treeView.Nodes)
                    {
                        ((GARRORIO.Framework.Classes.SSAS.Cube)node.Tag).ErTilvalgt = (bool)node.Checked;
                    }
                }
            }

            CheckedListBox listBox = (CheckedListBox)tpxAllDimensions.Controls["clbDimensions"];

            List<string> Checked = listBox.CheckedItems.OfType<string>().ToList();

            // Example: items A, B and C with A and C checked give {A: true, B: false, C: true}.
            // ToDictionary throws if two items have the same text.
            ConfigHelper.Config.DimensionList = listBox.Items.OfType<string>().ToList().ToDictionary(e => e, e => Checked.Contains(e));
        }
        /// <summary>
        /// Metoden kaldes automatisk fra base klassen. Denne metode displayer brugeren som en dialog.
        /// Der tilgås StateControllerens userDialogList kollektion og viser den næste skærmdialog.
        /// Denne kollektion bliver først kendt i metoden BuildDialogs i PluginCoreDlg klassen.
        /// </summary>
        /// <param name="direction">fortæller i hvilken retning man bevæger sig i dialogbehandling.</param>
        public override void StartDisplay(GARRORIODialogDirection direction)
        {
            // The base step runs first; then the label template is saved before its placeholders
            // are replaced.
            base.StartDisplay(direction);
            // Keeps the text with {databasenavn} and {servernavn} still in it, so EndDisplay can
            // restore it. Without that, a second display would find no placeholders and keep the
            // old names.
            Explanation = this.label_Explanation.Text;
            // Fills both placeholders from the plugin info values under the keys FrontEndPakke and
            // FrontEndServer.
            label_Explanation.Text = label_Explanation.Text.Replace("{databasenavn}", this.PluginInfo["FrontEndPakke"]).Replace("{servernavn}", this.PluginInfo["FrontEndServer"]);
            // Each display opens on the first tab, which is the first plugin tab because the
            // dimension tab is added last in BindData.
            tpxCubes.SelectedIndex = 0;
        }

        public override void EndDisplay(GARRORIODialogDirection direction)
        {
            // The base end handling runs only when moving forward. Going back skips it, but the
            // label is still restored below.
            if (direction == GARRORIODialogDirection.Forward)
            {
                base.EndDisplay(direction);
            }
            // Puts the placeholder template back for the next StartDisplay.
            label_Explanation.Text = Explanation;
        }

        protected override void BindData()
        {
            var count = ConfigHelper.Config.DimensionList == null ? 0 : ConfigHelper.Config.DimensionList.Count;

            // Removes the tabs of an earlier bind, so that binding again does not add duplicate
            // pages. On the first call tabPageList is null and this step is skipped.
            if (tabPageList != null)
            {
                foreach (var tabPage in tabPageList)
                {
                    if (tpxCubes.Controls.Contains(tabPage))
                    {
                        tpxCubes.Controls.Remove(tabPage);
                    }
                }
                tabPageList.Clear();
            }
            // The dimension tab is removed too, because a new one is created below and added again
            // at the end.
            if (tpxCubes.Controls.Contains(this.tpxAllDimensions))
            {
                tpxCubes.Controls.Remove(this.tpxAllDimensions);
            }

            // Fresh collections for each bind. The state controller call below fills them in place
            // through the references passed to it.
            Dimension = new List<string>();
            DimensionType = new Dictionary<string, int>();
            DynDims = new Dictionary<string, List<string>>();

            ChoosenModuleIndex = new List<string>();

            var sqlServerInfo = _stateController.SQLServerInfo;
            _stateController.GetDimensionsGenericLegalCube(Dimension, DimensionType, DynDims, ChoosenModuleIndex);

            // A new dimension tab with an empty "clbDimensions" list, which is filled right after
            // from Dimension.
            tpxAllDimensions = CreateDimensionTabPage();

            CheckedListBox clb = (CheckedListBox)tpxAllDimensions.Controls["clbDimensions"];
            clb.Items.Clear();
            clb.Items.AddRange(Dimension.ToArray());

            // Order matters. The list items must exist before BindDynamicDimensionSet checks them
            // by index. CreateTabPage adds each plugin tab to tpxCubes as it is built, so adding
            // the dimension tab afterwards places it after all plugin tabs.
            BindDynamicDimensionSet();
            BindNamedCubeSetGeneric();

            tpxCubes.Controls.Add(this.tpxAllDimensions);
        }
        /// <summary>
        /// Metoden kaldes automatisk fra base klassen. Metoden validerer og angiver med bool parameteren om det er i orden at 
        /// lukke dialogen. En fejlhåndtering skal ske med de GARRORIO specielle fejle kontroller (er beskrevet i håndbogen om dialer design)
        /// </summary>
        /// <param name="direction">fortæller i hvilken retning man bevæger sig i dialogbehandling.</param>
        public override bool ValidateTermination(GARRORIODialogDirection direction)
        {
            CheckedListBox listBox = (CheckedListBox)tpxAllDimensions.Controls["clbDimensions"];

            // The base result is taken first. The checks below can only turn it from true to
            // false; they cannot make a failed base result pass.
            bool retValue = base.ValidateTermination(direction);

            // Clears any earlier message, so a stale error does not stay on the list after the
            // user has fixed the choice.
            errProvider.SetError(listBox, "");

            //
            // Only validate for forward
            //
            if (direction == GARRORIODialogDirection.Forward)
            {
                //
                // Validate the form.
                //
                if (listBox.CheckedItems.Count == 0)
                {
                    retValue = false;
                    errProvider.SetError(listBox, "Du kan ikke fravælge alle dimensioner!");
                }

                // The group check runs only if the empty-list check and the base check passed.
                if (retValue)
                {
                    foreach (var item in DynDims.Keys)
                    {
                        var itemList = DynDims[item];

                        foreach (var subitem in itemList)
                        {
                            // Each group passes as soon as one of its names is checked. Example:
                            // group X with [a, b] and only b checked: a sets false, b sets true
                            // and the loop stops. With neither checked the result is false, the
                            // error names X, and no later group is checked. A group with no names
                            // keeps the previous value.
                            retValue = false;
                            if (listBox.CheckedItems.Contains(subitem))
                            {
                                retValue = true;
                                break;
                            }
                        }

                        if (!retValue)
                        {
                            errProvider.SetError(listBox, "Du kan ikke fravælge alle " + item + " dimensioner!");
                            break;
                        }
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Sets each dimension's check from the saved config. A dimension is unchecked only when
        /// the config has it with the value false. Example: with DimensionList null, every
        /// dimension is checked; with {B: false}, only B is unchecked, and new names missing from
        /// the dictionary start checked.
        /// </summary>
        private void BindDynamicDimensionSet()
        {
            CheckedListBox listBox = (CheckedListBox)tpxAllDimensions.Controls["clbDimensions"];

            foreach (var dim in Dimension)
            {
                bool Checked = ConfigHelper.Config.DimensionList == null || !ConfigHelper.Config.DimensionList.ContainsKey(dim) || ConfigHelper.Config.DimensionList[dim];

                // Items come from Dimension, so IndexOf finds each name. When a name appears
                // twice, the first index is used.
                listBox.SetItemChecked(listBox.Items.IndexOf(dim), Checked);
            }
        }

        /// <summary>
        /// Only adds checks, never removes them. When the plugin info has the given key with data,
        /// every dimension listed there is checked. When the key exists but has no data, nothing
        /// changes. When the key is missing, every dimension marked true in Config.DimensionList is
        /// checked.
        /// </summary>
        private void BindNamedDynamicSet(string dynamicDimensionSets)
        {
            CheckedListBox listBox = (CheckedListBox)tpxAllDimensions.Controls["clbDimensions"];

            if (ExistsInfoDataKey(dynamicDimensionSets))
            {
                if (ExistsInfoData(dynamicDimensionSets))
                {
                    List<string> choosenDimensions = GetInfoDataList(dynamicDimensionSets).ToList();

                    foreach (var item in choosenDimensions)
                    {
                        if (!listBox.CheckedItems.Contains(item))
                        {
                            // Each listed name must be an item of the list, because IndexOf gives
                            // -1 for a name that is not there.
                            listBox.SetItemChecked(listBox.Items.IndexOf(item), true);
                        }
                    }
                    return;
                }
            }
            else
            {
                foreach (var item in ConfigHelper.Config.DimensionList)
                {
                    if (item.Value && !listBox.CheckedItems.Contains(item.Key))
                    {
                        listBox.SetItemChecked(listBox.Items.IndexOf(item.Key), true);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one tab per plugin key in Config.PluginIndex that is also among the state
        /// controller's chosen plugins. The tab holds a tree node for each cube in each module of
        /// the plugin.
        /// </summary>
        private void BindNamedCubeSetGeneric()
        {
            tabPageList = new List<TabPage>();

            {
                foreach (var pluginName in ConfigHelper.Config.PluginIndex.Keys)
                {
                    if (_stateController.ChosenPluginInfos.GetSpecificPluginInfo(pluginName) == null)
                        continue;

                    var plugin = ConfigHelper.GetPlugin(pluginName);

                    string tabPageText = pluginName + " kuber";
                    // The tab caption can be overridden from plugin info. Example: plugin P shows
                    // "P kuber" unless the key "PtabPageText" exists, in which case its value is
                    // used.
                    if (this.PluginInfo.ConstainsKey(pluginName + "tabPageText"))
                    {
                        tabPageText = this.PluginInfo[pluginName + "tabPageText"];
                    }

                    TabPage tabPage = CreateTabPage(pluginName, tabPageText);
                    tabPageList.Add(tabPage);
                    TreeView treeView = (TreeView)tabPage.Controls["tvxPluginCubes"];
                    foreach (var modul in plugin.ModulList)
                    {
                        foreach (var cube in modul.CubeList)
                        {
                            TreeNode node = new TreeNode(cube.Name);
                            node.Tag = cube;
                            // Cubes keep their saved choice only when their module is chosen. The
                            // other cubes are shown gray and unchecked, and
                            // tvxGenericCubes_AfterCheck keeps them unchecked.
                            if (IsPluginModuleChosen(pluginName, modul.Name))
                            {
                                node.Checked = cube.ErTilvalgt;
                            }
                            else
                            {
                                node.Checked = false;
                                node.ForeColor = Color.Gray;
                            }
                            treeView.Nodes.Add(node);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Builds the dimension tab. The list is named "clbDimensions", which every other method
        /// uses to find it. It is multi-column, and a single click toggles an item.
        /// </summary>
        private TabPage CreateDimensionTabPage()
        {
            TabPage tabPage = new TabPage();
            tabPage.Location = new System.Drawing.Point(4, 22);
            tabPage.Name = "tpxDimensions";
            tabPage.Size = new System.Drawing.Size(728, 302);
            tabPage.TabIndex = 5;
            tabPage.Text = "Dimensioner";

            CheckedListBox listBox = new CheckedListBox();
            listBox.CheckOnClick = true;
            listBox.ColumnWidth = 200;
            listBox.Location = new System.Drawing.Point(16, 24);
            listBox.MultiColumn = true;
            listBox.Name = "clbDimensions";
            listBox.Size = new System.Drawing.Size(696, 259);
            listBox.TabIndex = 4;

            Label label = new Label();
            label.Location = new System.Drawing.Point(16, 8);
            label.Name = "label33";
            label.Size = new System.Drawing.Size(528, 16);
            label.TabIndex = 3;
            label.Text = "Afkrydset dimension medtages i kuberne. (Her der mulighed for at fravælge uønsket dimensioner)";

            tabPage.Controls.Add(listBox);
            tabPage.Controls.Add(label);

            return tabPage;
        }

        /// <summary>
        /// Builds a plugin tab with the cube tree on the left and detail labels on the right. Its
        /// control names are the keys that GetBoundData and tvxGenericCubes_AfterSelect look up.
        /// The tab is named after the plugin and adds itself to tpxCubes.
        /// </summary>
        private TabPage CreateTabPage(string tabPageName, string tabPageText)
        {
            TabPage tabPage = new TabPage();

            Label lblCubeHeaderText = new System.Windows.Forms.Label();
            lblCubeHeaderText.Location = new System.Drawing.Point(16, 8);
            lblCubeHeaderText.Name = "lblCubeHeaderText";
            lblCubeHeaderText.Size = new System.Drawing.Size(528, 16);
            lblCubeHeaderText.TabIndex = 19;
            lblCubeHeaderText.Text = "Afkrydset kuber medtages. (Her der mulighed for at fravælge uønsket kuber)";

            tabPage.Controls.Add(lblCubeHeaderText);
            
            Label lblCubePerspectiveList = new System.Windows.Forms.Label();
            lblCubePerspectiveList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            lblCubePerspectiveList.Location = new System.Drawing.Point(296, 72);
            lblCubePerspectiveList.Name = "lblCubePerspectiveList";
            lblCubePerspectiveList.Size = new System.Drawing.Size(416, 32);
            lblCubePerspectiveList.TabIndex = 18;

            tabPage.Controls.Add(lblCubePerspectiveList);

            Label lblPerspectivesText = new System.Windows.Forms.Label();
            lblPerspectivesText.Location = new System.Drawing.Point(184, 72);
            lblPerspectivesText.Name = "lblPerspectivesText";
            lblPerspectivesText.Size = new System.Drawing.Size(100, 23);
            lblPerspectivesText.TabIndex = 17;
            lblPerspectivesText.Text = "Perspectives";

            tabPage.Controls.Add(lblPerspectivesText);

            Label lblCubeDimensionList = new System.Windows.Forms.Label();
            lblCubeDimensionList.Location = new System.Drawing.Point(296, 112);
            lblCubeDimensionList.Name = "lblCubeDimensionList";
            lblCubeDimensionList.Size = new System.Drawing.Size(416, 23);
            lblCubeDimensionList.TabIndex = 7;
             
             tabPage.Controls.Add(lblCubeDimensionList);

             Label lblCubeMeasureList = new System.Windows.Forms.Label();
            lblCubeMeasureList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            // This label sits inside flpCubeMeasureList rather than directly on the tab, so
            // AfterSelect reaches it through the panel.
            lblCubeMeasureList.Location = new System.Drawing.Point(0, 0);
            lblCubeMeasureList.Name = "lblCubeMeasureList";
            lblCubeMeasureList.TabIndex = 6;
            lblCubeMeasureList.AutoSize = true; 

             System.Windows.Forms.FlowLayoutPanel flpCubeMeasureList = new System.Windows.Forms.FlowLayoutPanel();
            flpCubeMeasureList.Controls.Add(lblCubeMeasureList);
            flpCubeMeasureList.Location = new System.Drawing.Point(296, 152);
            flpCubeMeasureList.Name = "flpCubeMeasureList";
            flpCubeMeasureList.Size = new System.Drawing.Size(416, 48);
            flpCubeMeasureList.TabIndex = 0;

            tabPage.Controls.Add(flpCubeMeasureList);
             
            Label lblCubeDescription = new System.Windows.Forms.Label();
            lblCubeDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            lblCubeDescription.Location = new System.Drawing.Point(296, 32);
            lblCubeDescription.Name = "lblCubeDescription";
            lblCubeDescription.Size = new System.Drawing.Size(416, 32);
            lblCubeDescription.TabIndex = 5;

            tabPage.Controls.Add(lblCubeDescription);

            Label lblDimensionerText = new System.Windows.Forms.Label();
            lblDimensionerText.Location = new System.Drawing.Point(184, 112);
            lblDimensionerText.Name = "lblDimensionerText";
            lblDimensionerText.Size = new System.Drawing.Size(100, 23);
            lblDimensionerText.TabIndex = 4;
            lblDimensionerText.Text = "Dimensioner";

            tabPage.Controls.Add(lblDimensionerText);

            Label lblBeskrivelseText = new System.Windows.Forms.Label();
            lblBeskrivelseText.Location = new System.Drawing.Point(184, 32);
            lblBeskrivelseText.Name = "lblBeskrivelseText";
            lblBeskrivelseText.Size = new System.Drawing.Size(100, 23);
            lblBeskrivelseText.TabIndex = 3;
            lblBeskrivelseText.Text = "Beskrivelse";

            tabPage.Controls.Add(lblBeskrivelseText);
             
            Label lblMeasuresText = new System.Windows.Forms.Label();
            lblMeasuresText.Location = new System.Drawing.Point(184, 152);
            lblMeasuresText.Name = "lblMeasuresText";
            lblMeasuresText.Size = new System.Drawing.Size(100, 23);
            lblMeasuresText.TabIndex = 2;
            lblMeasuresText.Text = "Measures";

            tabPage.Controls.Add(lblMeasuresText);

            System.Windows.Forms.TreeView tvxPluginCubes = new System.Windows.Forms.TreeView();
            tvxPluginCubes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            tvxPluginCubes.CheckBoxes = true;
            tvxPluginCubes.Location = new System.Drawing.Point(16, 24);
            tvxPluginCubes.Name = "tvxPluginCubes";
            tvxPluginCubes.Size = new System.Drawing.Size(160, 264);
            tvxPluginCubes.TabIndex = 0;
            // Both handlers are shared by all plugin trees; AfterSelect finds the tab it works on
            // from the sender.
            tvxPluginCubes.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvxGenericCubes_AfterCheck);
            tvxPluginCubes.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvxGenericCubes_AfterSelect);
            tabPage.Controls.Add(tvxPluginCubes);

            tabPage.Location = new System.Drawing.Point(4, 22);
            tabPage.Name = tabPageName;
            tabPage.Size = new System.Drawing.Size(728, 302);
            tabPage.TabIndex = 1;
            tabPage.Text = tabPageText;

            // The page goes into tpxCubes here, so callers only keep it in tabPageList.
            tpxCubes.Controls.Add(tabPage);

            return tabPage;
        }

        /// <summary>
        /// Case-insensitive match of a plugin and module against _chosenPluginInfos. It stops at
        /// the first matching module. When no plugin or module matches, the result is false.
        /// </summary>
        private bool IsPluginModuleChosen(string pluginName, string moduleName)
        {
            bool Found = false;

            pluginName = pluginName.ToLower();
            moduleName = moduleName.ToLower();

            foreach (ILDVPluginInfo pluginInfo in _chosenPluginInfos.ChosenPluginInfosAll)
            {
                if (pluginInfo.IdentityName.ToLower() == pluginName)
                {
                    foreach (ILDVPluginModuleInfo modulInfo in pluginInfo.ChosenPluginModulesInfos)
                    {
                        if (modulInfo.IdentityName.ToLower() == moduleName)
                        {
                            Found = true;
                            break;
                        }
                    }
                    if (Found)
                        break;
                }
            }
            return Found;
        }

        #region Events

        /// <summary>
        /// Shows the selected cube's description, perspectives, measures and dimensions in the
        /// labels of the same tab. The tab is the parent of the tree. Any exception is swallowed,
        /// so the labels are just left unchanged.
        /// </summary>
        private void tvxGenericCubes_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                Cube cube = (Cube)e.Node.Tag;
                TabPage TabPage = sender as TreeView != null ? (sender as TreeView).Parent as TabPage : null;
                Label lblCubeMeasureList = (Label)((FlowLayoutPanel)TabPage.Controls["flpCubeMeasureList"]).Controls["lblCubeMeasureList"];
                Label lblCubePerspectiveList = (Label)TabPage.Controls["lblCubePerspectiveList"];
                Label lblCubeDescription = (Label)TabPage.Controls["lblCubeDescription"];
                Label lblCubeDimensionList = (Label)TabPage.Controls["lblCubeDimensionList"];

                lblCubeDescription.Text = cube.Desc;
                lblCubePerspectiveList.Text = cube.Perspectives;
                lblCubeMeasureList.Text = cube.Measures;
                lblCubeDimensionList.Text = cube.Dimensions;
            }
            catch { }
        }

        private void tvxGenericCubes_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Undoes a check on a gray (unchosen module) node. Setting Checked here raises
            // AfterCheck again, but the node is then unchecked, so the condition is false and
            // there is no further recursion.
            if (e.Node.Checked && e.Node.ForeColor == Color.Gray)
            {
                e.Node.Checked = false;
            }
        }
        #endregion
        #endregion
    }
}
