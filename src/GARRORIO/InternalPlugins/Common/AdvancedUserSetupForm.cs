/*
 * Lets the user edit a list of roles and the plugin modules each role grants, in a two-column
 * DataGrid backed by a DataTable. Roles and ChosenPlugins must both be set before the form loads:
 * on Load the table gets one row per role, and its modules cell lists every chosen module that
 * already holds a role with the same native title. The modules column hosts a read-only text box
 * with a checked list of "plugin - module" names, and each committed row change re-validates both
 * cells, marking row and column errors. Only when OK is pressed with no errors are the role list
 * and every module's role list cleared and rebuilt from the grid rows; Cancel changes neither.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using GARRORIO.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.ServiceFacade;

namespace GARRORIO.InternalPlugins.Common
{
	public class AdvancedUserSetupForm : Form
	{
		private Button btnCancel;
		private Button btnOk;

		private GroupBox groupBox1;

        private DataGrid dgRoles;

        private Container        components;
        private Label            label_Heading;

        /// <summary>
        /// The caller's list itself, not a copy: it is read to fill the grid and, on OK, cleared
        /// and refilled in place, so the caller sees the new roles through the same reference.
        /// </summary>
        private IList _lstRoles;
        /// <summary>
        /// Created in BindData, so it is null until the form has loaded.
        /// </summary>
        private DataTable _tblRoles;
        /// <summary>
        /// Each item is cast to ILDVPluginInfo. The role lists of its modules are rewritten on OK.
        /// </summary>
        private IList _lstChosenPlugins;
        private Label label_Explanation;

        /// <summary>
        /// The member order gives the DataTable column ordinals, so (int)RoleColumns indexes both
        /// row cells and table columns.
        /// </summary>
        private enum RoleColumns
        {
            RoleTitle,
            Modules
        };
        /// <summary>
        /// Separates the "plugin - module" entries inside one Modules cell, both when the cell is
        /// built and when it is split again on OK.
        /// </summary>
        private const char CONTROL_TEXT_DELIMITER = ',';
        /// <summary>
        /// Also used as the grid table style's MappingName; the DataGrid applies a style only to
        /// the table whose name matches it.
        /// </summary>
        private const string MODULE_ROLE_TABLE_NAME = "MODULE_ROLE_TABLE_NAME";

        public IList Roles
        {
            get { return _lstRoles; }
            set { _lstRoles = value; }
        }
        /// <summary>
        /// Must be non-null before Load, because binding the checked list loops over it without a
        /// null check.
        /// </summary>
        public IList ChosenPlugins
        {
            get { return _lstChosenPlugins; }
            set { _lstChosenPlugins = value; }
        }

		public AdvancedUserSetupForm()
		{
            InitializeComponent();
		}
		private void ChooseWindowsUsersForm_Load(object sender, EventArgs e)
		{
            BindData();
		}

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                Functions.SetWaitCursor(this);
                // If validation fails or any row still has errors, the dialog stays open with the
                // cursor restored and nothing is copied back.
                if (Validate() && !_tblRoles.HasErrors)
                {
                    GetBoundData();
                    DialogResult = DialogResult.OK;
                    Close();
                }
                Functions.SetNormalCursor(this);
            }
            catch (Exception ex)
            {
                Functions.SetNormalCursor(this);
                Functions.ShowMessageBox(ex);
            }
        }

        private void _tblRoles_ColumnChanging(object sender, DataColumnChangeEventArgs e)
        {
        }

        private void _tblRoles_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            // While Cancel has focus, no validation runs, so no warning box appears as the dialog
            // is being dismissed.
            if (!btnCancel.Focused)
            {
                // Every column of the changed row is checked, not only the edited one. A new row
                // with both cells blank gets errors on both columns, but only the title warning is
                // shown (see ValidateColumn).
                for (int i = 0; i < e.Row.ItemArray.GetLength(0); i++)
                {
                    object value = e.Row.ItemArray[i];
                    DataColumnChangeEventArgs eDataColumn = new DataColumnChangeEventArgs(e.Row, _tblRoles.Columns[i], value);
                    ValidateColumn(eDataColumn);
                }
            }
        }

        private void AdvancedUserSetupForm_Validating(object sender, CancelEventArgs e)
        {
            e.Cancel = _tblRoles.HasErrors;
        }

        private void GetBoundData()
        {
            // The old contents are dropped first. Rows with errors are skipped below, so such a
            // role would be lost, not kept in its old form.
            _lstRoles.Clear();
            
            // clear roles on plugin modules
            foreach (object objPluginInfo in _lstChosenPlugins)
            {
                // Clears the roles of every module of each chosen plugin, not only the chosen
                // modules, before roles are re-attached from the grid.
                foreach (ILDVPluginModuleInfo pluginModuleInfo in ((ILDVPluginInfo)objPluginInfo).PluginModuleInfos)
                {
                    pluginModuleInfo.Roles.Clear();
                }
            }

            foreach (DataRow row in _tblRoles.Rows)
            {
                if (!row.HasErrors)
                {
                    // Each role is a new object built from the row's title; the role objects
                    // passed in through Roles are not reused.
                    IRoleInfo navRoleInfo = CreateNewRole(row);

                    _lstRoles.Add(navRoleInfo);
                    AttachModulesToRole(row, navRoleInfo);
                }
            }
        }

        private void BindData()
        {
            _tblRoles = new DataTable(MODULE_ROLE_TABLE_NAME);
            // Columns must exist before AddRolesToTable writes row[0] and row[1].
            CreateDataTableColumns();

            AddRolesToTable();

            DataGridTableStyle tableStyles = CreateDataTableStyles();
            dgRoles.TableStyles.Clear();
            dgRoles.TableStyles.Add(tableStyles);

            // Hooked only after the initial rows are added, so loading existing roles does not
            // trigger validation or warning boxes.
            _tblRoles.ColumnChanging += new DataColumnChangeEventHandler(_tblRoles_ColumnChanging);
            _tblRoles.RowChanged += new DataRowChangeEventHandler(_tblRoles_RowChanged);

            dgRoles.DataSource = _tblRoles;
        }
        
        private void AddRolesToTable()
        {
            if (_lstRoles != null)
            {
                foreach (IRoleInfo roleInfo in _lstRoles)
                {
                    DataRow row = _tblRoles.NewRow();
                    row[0] = roleInfo.Title; // title
                    row[1] = RoleModulesDelimited(roleInfo);

                    _tblRoles.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Builds one entry for each role on a chosen module whose NativeRoleTitle matches. With
        /// two matches the result is "Sales - Orders,Sales - Invoices,", and the trailing delimiter
        /// is cut to give "Sales - Orders,Sales - Invoices". With no match the string stays ""
        /// because LastIndexOf returns -1.
        /// </summary>
        private string RoleModulesDelimited(IRoleInfo RoleInfo)
        {
            string roleModules = "";
           
            foreach (ILDVPluginInfo pluginInfo in _lstChosenPlugins)
            {
                foreach (ILDVPluginModuleInfo pluginModuleInfo in pluginInfo.ChosenPluginModulesInfos)
                {
                    foreach (object role in pluginModuleInfo.Roles)
                    {
                        if (((IRoleInfo)role).NativeRoleTitle == RoleInfo.NativeRoleTitle)
                        {
                            roleModules = roleModules + pluginInfo.IdentityName + " - " + pluginModuleInfo.IdentityName + CONTROL_TEXT_DELIMITER;
                        }
                    }
                }
            }
            if (roleModules.LastIndexOf(CONTROL_TEXT_DELIMITER) > -1)
            {
                roleModules = roleModules.Substring(0, roleModules.LastIndexOf(CONTROL_TEXT_DELIMITER));
            }

            return roleModules;
        }

        private DataGridTableStyle CreateDataTableStyles()
        {
            DataGridTableStyle dtStyleNavModuleRoleRows = new DataGridTableStyle();
            dtStyleNavModuleRoleRows.MappingName = MODULE_ROLE_TABLE_NAME;
            DataGridColumnStyle colStyleCheckedBoxColumn = null;

            for (int i = 0; i < _tblRoles.Columns.Count; i++)
            {
                // The modules cell hosts a custom control whose text box is read-only, so modules
                // are changed only through its checked list.
                if (i == (int)RoleColumns.Modules)
                {
                    TextBoxCheckedListBoxOpen frmTxtFileFolderOpen = new TextBoxCheckedListBoxOpen();

                    frmTxtFileFolderOpen.Height                  = 16;
                    frmTxtFileFolderOpen.BackColor               = SystemColors.Window;
                    frmTxtFileFolderOpen.button_Open.Size        = new System.Drawing.Size(20, 16);
                    frmTxtFileFolderOpen.button_Open.Location    = new System.Drawing.Point(178, 0);
                    frmTxtFileFolderOpen.textBox1.Location       = new System.Drawing.Point(2, 2); 
                    frmTxtFileFolderOpen.textBox1.ReadOnly       = true;
                    frmTxtFileFolderOpen.textBox1.BackColor      = Color.White;
                    frmTxtFileFolderOpen.textBox1.Size           = new System.Drawing.Size(172, 14);
                    frmTxtFileFolderOpen.textBox1.BorderStyle = BorderStyle.None;
                    frmTxtFileFolderOpen.GetUserCheckedListBoxForm.GetCheckedListBox.CheckOnClick = true;
                    BindModules(frmTxtFileFolderOpen.GetUserCheckedListBoxForm.GetCheckedListBox); 

                    colStyleCheckedBoxColumn = new ControlDataGridColumn(frmTxtFileFolderOpen);
                    // Keeps the hosted control as wide as the column when the user resizes it;
                    // both start at 320.
                    colStyleCheckedBoxColumn.WidthChanged += new System.EventHandler(this.dataGridColumnStyle_WidthChanged);
                    (colStyleCheckedBoxColumn as ControlDataGridColumn).Control.Width = 320;
                    colStyleCheckedBoxColumn.Width = (colStyleCheckedBoxColumn as ControlDataGridColumn).Control.Width;
                }
                else
                {
                    colStyleCheckedBoxColumn = new DataGridTextBoxColumn();
                    colStyleCheckedBoxColumn.Width = 193;
                }

                // The MappingName must equal the DataColumn name, or the grid shows no data in
                // that column.
                colStyleCheckedBoxColumn.HeaderText = _tblRoles.Columns[i].ColumnName;
                colStyleCheckedBoxColumn.MappingName = _tblRoles.Columns[i].ColumnName;
                dtStyleNavModuleRoleRows.GridColumnStyles.Add(colStyleCheckedBoxColumn);
            }

            // Copies the grid's setting, which the designer sets to false.
            dtStyleNavModuleRoleRows.AllowSorting = dgRoles.AllowSorting;

            return dtStyleNavModuleRoleRows;
        }

        private void dataGridColumnStyle_WidthChanged(object sender, EventArgs e)
        {
            if (sender is ControlDataGridColumn)
            {
                (sender as ControlDataGridColumn).Control.Width = (sender as ControlDataGridColumn).Width;
            }
        }

        /// <summary>
        /// Items use the same "plugin - module" text that AttachModulesToRole matches against. The
        /// plugin named GARRORIO_MiddlePlugin is left out, and every item starts unchecked.
        /// </summary>
        private void BindModules(CheckedListBox checkedListBox)
        {
            checkedListBox.Items.Clear();
            foreach (ILDVPluginInfo pluginInfo in _lstChosenPlugins)
            {
                if (pluginInfo.IdentityName != "GARRORIO_MiddlePlugin")
                {
                    foreach (ILDVPluginModuleInfo pluginModuleInfo in pluginInfo.ChosenPluginModulesInfos)
                    {
                        checkedListBox.Items.Add(pluginInfo.IdentityName + " - " + pluginModuleInfo.IdentityName, false);
                    }
                }
            }
            checkedListBox.SelectedItem = null;
        }

        private void CreateDataTableColumns()
        {
            // Columns are added in enum order, so column ordinals match RoleColumns values.
            int iEnumHowMany = Enum.GetValues(typeof(RoleColumns)).Length;

            for (int i = 0; i < iEnumHowMany; i++)
            {
                if (i == (int)RoleColumns.RoleTitle)
                {
                    DataColumn dataColumn = new DataColumn();
                    dataColumn.ColumnName = "Rolletitel";
                    dataColumn.DataType = typeof(System.String);
                    dataColumn.DefaultValue = "";
                    // Title rejects DBNull at table level, while Modules allows it; blank values
                    // of either are still flagged by ValidateColumn.
                    dataColumn.AllowDBNull = false;
                    _tblRoles.Columns.Add(dataColumn);
                }

                if (i == (int)RoleColumns.Modules)
                {
                    DataColumn dataColumn = new DataColumn();
                    dataColumn.ColumnName = "Modul(er)";
                    dataColumn.DataType = typeof(System.String);
                    dataColumn.DefaultValue = "";
                    dataColumn.AllowDBNull = true;
                    _tblRoles.Columns.Add(dataColumn);
                }
            }
        }

        private void AttachModulesToRole(DataRow row, IRoleInfo Role)
        {
            foreach (ILDVPluginInfo pluginInfo in _lstChosenPlugins)
            {
                foreach (ILDVPluginModuleInfo pluginModuleInfo in pluginInfo.PluginModuleInfos)
                {
                    // The cell is split on the delimiter with no trimming, so only entries in the
                    // exact "plugin - module" form attach a module. A role appears on a module
                    // once for each matching entry.
                    string[] rowArr = row.ItemArray[(int)RoleColumns.Modules].ToString().Split(CONTROL_TEXT_DELIMITER);
                    foreach (string rowItem in rowArr)
                    {
                        if (rowItem == pluginInfo.IdentityName + " - " + pluginModuleInfo.IdentityName)
                        {
                            pluginModuleInfo.Roles.Add(Role);
                        }
                    }
                }
            }
        }

        private IRoleInfo CreateNewRole(DataRow rw)
        {
            string RoleTitle   = rw.ItemArray[(int)RoleColumns.RoleTitle].ToString();
            
            IRoleInfo RoleInfo = ServiceLocator.UserLogic().NewUserRoleInfo(RoleTitle);

            return RoleInfo;
        }

        private void ValidateColumn(DataColumnChangeEventArgs e)
        {
            string strHeading = "";
            object objValueToCheck = (e as DataColumnChangeEventArgs).ProposedValue;
            // The overload returns true when the value is in error and fills strHeading with the
            // message.
            if (ValidateColumn(e.Column, objValueToCheck, ref strHeading))
            {
                if (!ColumnAlreadyHasError(e.Row, e.Column))
                {
                    // The warning box appears only for the first error on a row. Later column
                    // errors are marked silently, even though their text differs.
                    if (e.Row.GetColumnsInError().Length == 0)
                    {
                        Functions.ShowMessageBox(this, strHeading, "Fejl i kolonne", MessageBoxIcon.Warning);
                    }
                }
                // The row-level error keeps the table's HasErrors true, which blocks OK and makes
                // the form's Validating handler cancel.
                e.Row.RowError = "Fejl";
                e.Row.SetColumnError(e.Column, strHeading);
            }
            else
            {
                e.Row.SetColumnError(e.Column, null);
                if ((e.Row.GetColumnsInError()).GetLength(0) == 0)
                {
                    // Clearing the row error as well is needed: otherwise the "Fejl" row error
                    // would keep HasErrors true after every column became valid.
                    e.Row.ClearErrors();
                }
            }
        }

        private bool ColumnAlreadyHasError(DataRow row, DataColumn column)
        {
            DataColumn[] datacolumnArr = row.GetColumnsInError();
            foreach (DataColumn datacolumn in datacolumnArr)
            {
                // Compares by ordinal, the same index used for RoleColumns.
                if (datacolumn.Ordinal == column.Ordinal)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true for an error, not for a valid value. DBNull is treated like an empty
        /// string, because the `as String` casts yield null for it, and whitespace-only text also
        /// fails. Messages are appended with a line break to the ref string.
        /// </summary>
        private bool ValidateColumn(DataColumn dataColumn, object objValueToCheck, ref string strFejlBesked)
        {
            bool blFejl = false;
            switch ((RoleColumns)dataColumn.Ordinal)
            {
                case RoleColumns.RoleTitle:
                    string title = objValueToCheck as String;
                    if (title == null || title.Trim() == "")
                    {
                        strFejlBesked = strFejlBesked + "Rollenavnet skal være udfyldt! \r\n";
                        blFejl = true;
                    }
                    break;
                case RoleColumns.Modules:
                    string modules = objValueToCheck as String;
                    if (modules == null || String.IsNullOrEmpty(modules.Trim()))
                    {
                        strFejlBesked = strFejlBesked + "Modul(ler) skal være udfyldt! \r\n";
                        blFejl = true;
                    }
                    break;
            }

            return blFejl;
        }

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.dgRoles = new System.Windows.Forms.DataGrid();
            this.label_Heading = new System.Windows.Forms.Label();
            this.label_Explanation = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgRoles)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.CausesValidation = false;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(448, 408);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Annuller";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(536, 408);
            this.btnOk.Name = "btnOk";
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.dgRoles);
            this.groupBox1.Location = new System.Drawing.Point(16, 96);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(600, 296);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Roller";
            // 
            // dgRoles
            // 
            this.dgRoles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgRoles.AllowSorting = false;
            this.dgRoles.CaptionVisible = false;
            this.dgRoles.DataMember = "";
            this.dgRoles.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgRoles.Location = new System.Drawing.Point(24, 32);
            this.dgRoles.Name = "dgRoles";
            this.dgRoles.Size = new System.Drawing.Size(552, 240);
            this.dgRoles.TabIndex = 0;
            // 
            // label_Heading
            // 
            this.label_Heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label_Heading.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label_Heading.Location = new System.Drawing.Point(16, 24);
            this.label_Heading.Name = "label_Heading";
            this.label_Heading.Size = new System.Drawing.Size(512, 32);
            this.label_Heading.TabIndex = 12;
            this.label_Heading.Text = "Avanceret rolleopsætning til Pluginmoduler";
            // 
            // label_Explanation
            // 
            this.label_Explanation.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label_Explanation.Location = new System.Drawing.Point(16, 48);
            this.label_Explanation.Name = "label_Explanation";
            this.label_Explanation.Size = new System.Drawing.Size(544, 32);
            this.label_Explanation.TabIndex = 13;
            this.label_Explanation.Text = "Her kan der ændres eller opsættes nye roller, der giver adgang til pluginmoduler";
            this.label_Explanation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // AdvancedUserSetupForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(632, 446);
            this.ControlBox = false;
            this.Controls.Add(this.label_Heading);
            this.Controls.Add(this.label_Explanation);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AdvancedUserSetupForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Avanceret rolleopsætning til Navisionmoduler";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.ChooseWindowsUsersForm_Load);
            this.Validating += new System.ComponentModel.CancelEventHandler(this.AdvancedUserSetupForm_Validating);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgRoles)).EndInit();
            this.ResumeLayout(false);
        }
		#endregion

        /// <summary>
        /// The role lists are left as they were, since only OK calls GetBoundData. The designer
        /// turns off CausesValidation on this button, so grid errors do not block it.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
	}
}
