/*
 * Runs a dialog in which SQL users of the current data warehouse are moved between an available
 * grid on the left and a chosen grid on the right, and each chosen user gets roles from a checked
 * list box in the Roller column. The available users come from IUserLogic.GetSQLUsers and are kept
 * in _lstSQLUsers without any login already in _allLoadedUsersInfo. The chosen grid is a DataTable
 * rebuilt from _allLoadedUsersInfo by BindChosenSQLUsers. Add and remove move user objects between
 * the two lists and update the affected grid. Role edits live only in the chosen table's Roller
 * cells until GetBoundChosenSQLUsers copies them onto the user objects, before every add and on
 * OK; a non-null IUsersInfo passed in is changed in place.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Framework;
using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.Domain.InfoClasses;
using System.Data;

namespace GARRORIO.InternalPlugins.Common
{
	public class ChooseSQLUsersForm : System.Windows.Forms.Form
	{
		const char CONTROL_TEXT_DELIMITER = ',';
		/// <summary>
		/// Used both as the chosen table's name and as the table style's MappingName, so the style
		/// in CreateDataTableStyles binds to that table.
		/// </summary>
		const string MODULE_CHOSEN_USER_TABLE_NAME = "MODULE_CHOSEN_USER_TABLE_NAME";
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnRemoveUser;
		private System.Windows.Forms.Button btnAddUser;
		private System.Windows.Forms.DataGrid dgChosenSQLUsers;
		private System.Windows.Forms.DataGrid dgSQLUsers;


		IUserLogic _userLogic = null;
		IStateController _stateController = null;

		/// <summary>
		/// Roles offered in every row's checklist; AttachRolesToUsers matches cell text against
		/// their Title.
		/// </summary>
		ArrayList _userRoleInfos = null;
		
		/// <summary>
		/// Users shown in the left grid: the server's SQL users minus those already chosen.
		/// </summary>
		IList _lstSQLUsers = null;

		IUsersInfo _allLoadedUsersInfo = null;
		

		private Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		
		System.Data.DataTable _tblChosenSQLUsers = null;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		IChosenPluginInfos _chosenPluginInfos;

		#region private void InitializeComponent()
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.btnRemoveUser = new System.Windows.Forms.Button();
			this.btnAddUser = new System.Windows.Forms.Button();
			this.dgChosenSQLUsers = new System.Windows.Forms.DataGrid();
			this.dgSQLUsers = new System.Windows.Forms.DataGrid();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgChosenSQLUsers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dgSQLUsers)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right))); 
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.btnRemoveUser);
			this.groupBox1.Controls.Add(this.btnAddUser);
			this.groupBox1.Controls.Add(this.dgChosenSQLUsers);
			this.groupBox1.Controls.Add(this.dgSQLUsers);
			this.groupBox1.Location = new System.Drawing.Point(16, 24);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(758, 359); 
			this.groupBox1.TabIndex = 12;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "SQL brugere";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(24, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.TabIndex = 19;
			this.label2.Text = "SQL brugere";
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.label1.Location = new System.Drawing.Point(326, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(104, 16);
			this.label1.TabIndex = 18;
			this.label1.Text = "Valgte SQL brugere";
			// 
			// btnRemoveUser
			// 
			this.btnRemoveUser.Location = new System.Drawing.Point(248, 168);
			this.btnRemoveUser.Name = "btnRemoveUser";
			this.btnRemoveUser.Size = new System.Drawing.Size(56, 23);
			this.btnRemoveUser.TabIndex = 17;
			this.btnRemoveUser.Text = "Fjern";
			this.btnRemoveUser.Click += new System.EventHandler(this.btnRemoveUser_Click);
			// 
			// btnAddUser
			// 
			this.btnAddUser.Location = new System.Drawing.Point(248, 128);
			this.btnAddUser.Name = "btnAddUser";
			this.btnAddUser.Size = new System.Drawing.Size(56, 23);
			this.btnAddUser.TabIndex = 16;
			this.btnAddUser.Text = "Tilføj >>";
			this.btnAddUser.Click += new System.EventHandler(this.btnAddUser_Click);
			// 
			// dgChosenSQLUsers
			// 
			this.dgChosenSQLUsers.AllowNavigation = false;
			this.dgChosenSQLUsers.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.dgChosenSQLUsers.CaptionVisible = false;
			this.dgChosenSQLUsers.DataMember = "";
			this.dgChosenSQLUsers.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgChosenSQLUsers.Location = new System.Drawing.Point(318, 48);
			this.dgChosenSQLUsers.Name = "dgChosenSQLUsers";
			this.dgChosenSQLUsers.ParentRowsVisible = false;
			this.dgChosenSQLUsers.ReadOnly = true;
			this.dgChosenSQLUsers.RowHeadersVisible = false; 
			this.dgChosenSQLUsers.Size = new System.Drawing.Size(424, 277);
			this.dgChosenSQLUsers.TabIndex = 15;
			// 
			// dgSQLUsers
			// 
			this.dgSQLUsers.AllowNavigation = false;
			this.dgSQLUsers.AllowSorting = false;
			this.dgSQLUsers.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left)));
			this.dgSQLUsers.CaptionVisible = false;
			this.dgSQLUsers.DataMember = "";
			this.dgSQLUsers.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgSQLUsers.Location = new System.Drawing.Point(16, 48);
			this.dgSQLUsers.Name = "dgSQLUsers";
			this.dgSQLUsers.ParentRowsVisible = false;
			this.dgSQLUsers.PreferredColumnWidth = 106;
			this.dgSQLUsers.ReadOnly = true;
			this.dgSQLUsers.RowHeadersVisible = false;
			this.dgSQLUsers.Size = new System.Drawing.Size(216, 277);
			this.dgSQLUsers.TabIndex = 14;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(582, 399); 
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 14;
			this.btnCancel.Text = "Annuller";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(670, 399); 
			this.btnOk.Name = "btnOk";
			this.btnOk.TabIndex = 13;
			this.btnOk.Text = "OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// ChooseSQLUsersForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(790, 440);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.groupBox1);
			this.Name = "ChooseSQLUsersForm";
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgChosenSQLUsers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dgSQLUsers)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#region protected override void Dispose( bool disposing )
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region public ChooseSQLUsersForm(IStateController stateController)
		public ChooseSQLUsersForm(IStateController stateController,
								  IUsersInfo allLoadedUsersInfo, 
								  IChosenPluginInfos chosenPluginInfos,
								  ArrayList userRoleInfos)
		{
			// Runs first because the bind calls below set data sources on the grids it creates.
			InitializeComponent();
			
			_userRoleInfos = userRoleInfos;
		    _stateController = stateController;
			_userLogic = GARRORIO.ServiceFacade.ServiceLocator.UserLogic();
			_lstSQLUsers = _userLogic.GetSQLUsers(_stateController.DataWarehouseInfo);

			// A null user set becomes an empty one, so later loops over Users and
			// GetSpecificTypeUsers have something to enumerate.
			_allLoadedUsersInfo = allLoadedUsersInfo ?? new UsersInfo();

			this._chosenPluginInfos = chosenPluginInfos;
			BindSQLUsers();
			BindChosenSQLUsers();
		}
		#endregion

		#region private void btnAddUser_Click(object sender, System.EventArgs e)
		private void btnAddUser_Click(object sender, System.EventArgs e)
		{
			try
			{
				Functions.SetWaitCursor(ParentForm); 

				// CurrentRowIndex is -1 when the grid has no current row, for example when it is
				// empty; then nothing happens.
				if(dgSQLUsers.CurrentRowIndex != -1)
				{                  
					// Copies role edits from the current chosen table onto the user objects, since
					// BindChosenSQLUsers below replaces that table with a new one.
					GetBoundChosenSQLUsers();
					// The grid row index is used directly as a table row index; dgSQLUsers has
					// AllowSorting off, so grid order equals table order.
					IDataWarehouseUserInfo userInfo = GetSQLUser((dgSQLUsers.DataSource as System.Data.DataSet).Tables[0], dgSQLUsers.CurrentRowIndex);
					bool found = false;
					// Compares against every loaded user whatever its type, so a login already
					// chosen under any type is refused.
					foreach (IDataWarehouseUserInfo iSqlWarehouseUser in _allLoadedUsersInfo.Users)
					{
						if ((iSqlWarehouseUser).LoginName == userInfo.LoginName)
							found = true;
					}

					if (found == false)
					{
						_userLogic.SetDefaultRoller(userInfo);
						_allLoadedUsersInfo.Users.Add(userInfo);
						BindChosenSQLUsers();
						// Drops the user from the available list and deletes the same row from the
						// bound table, so the left grid updates without a rebind.
						RemoveDataGridUser(_lstSQLUsers, userInfo, (dgSQLUsers.DataSource as System.Data.DataSet).Tables[0], dgSQLUsers.CurrentRowIndex);
					}
					else
					{
						Functions.ShowMessageBox(this, "Brugers login findes allerede i listen over tilføjede brugere.", "Login allerede valgt!", MessageBoxIcon.Warning); 
					}
				}
				Functions.SetNormalCursor(ParentForm); 
			}
			catch(Exception exception)
			{
				Functions.SetNormalCursor(ParentForm); 
				Functions.ShowMessageBox(exception); 
			}
		}
		#endregion

		#region private void btnRemoveUser_Click(object sender, System.EventArgs e)
		private void btnRemoveUser_Click(object sender, System.EventArgs e)
		{
			try
			{
				Functions.SetWaitCursor(ParentForm); 

				if(dgChosenSQLUsers.CurrentRowIndex != -1)
				{
					System.Data.DataTable chosenTable = dgChosenSQLUsers.DataSource as System.Data.DataTable;
					// The chosen grid may be sorted, so the view row is mapped back to its table
					// row: if sorted view row 0 is table row 2, rowIndex is 2.
					int rowIndex = chosenTable.Rows.IndexOf(chosenTable.DefaultView[dgChosenSQLUsers.CurrentRowIndex].Row);
					// Builds a new user object from the row's Login, Navn and Brugertype cells
					// rather than fetching the stored one.
					IDataWarehouseUserInfo userInfo = GetChosenUser(rowIndex);

					RemoveDataGridUser(_allLoadedUsersInfo.Users, userInfo, chosenTable, rowIndex);
					// Queries the server list again; the user only goes back to the available list
					// if its login is still there, otherwise it is just dropped.
					if (GetUser(_userLogic.GetSQLUsers(_stateController.DataWarehouseInfo), userInfo.LoginName) != null)
					{
						_lstSQLUsers.Add(userInfo);		
						BindSQLUsers();
					}
				}

				Functions.SetNormalCursor(ParentForm); 
			}
			catch(Exception exception)
			{
				Functions.SetNormalCursor(ParentForm); 
				Functions.ShowMessageBox(exception); 
			}
		}
		#endregion

		#region private void btnOK_Click(object sender, System.EventArgs e)
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// Roles are copied onto the users before closing, so the caller reads the edited
			// roles.
			GetBoundData();
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
		#endregion


		#region private void GetDistinctDefaultRolesListFromModules()
		/// <summary>
		/// Collects each distinct NativeRoleTitle from the default roles of every module of every
		/// chosen plugin, then refills _userRoleInfos, the caller's list object, with one new
		/// RoleInfo per title in first-seen order.
		/// </summary>
		private void GetDistinctDefaultRolesListFromModules()
		{
			System.Collections.ArrayList strRoleList = new ArrayList();
			
			foreach(ILDVPluginInfo pluginInfo in _chosenPluginInfos.ChosenPluginInfosAll)
			{
				foreach(ILDVPluginModuleInfo moduleInfo in pluginInfo.PluginModuleInfos)
				{
					foreach(IRoleInfo iRoleInfo in moduleInfo.DefaultRoles)
					{
						if (strRoleList.Contains(iRoleInfo.NativeRoleTitle) == false)
							strRoleList.Add(iRoleInfo.NativeRoleTitle);
					}
				}
			}
			_userRoleInfos.Clear();

			foreach(string strDefRole in strRoleList)
			{
				IRoleInfo roleInfo = new RoleInfo(strDefRole);
				_userRoleInfos.Add(roleInfo);
			}
		}
		#endregion
		#region private IUserInfo GetChosenUser(int index)
		/// <summary>
		/// index is a row index in the table, not a position in a sorted view.
		/// </summary>
		private IDataWarehouseUserInfo GetChosenUser(int index)
		{
			DataRow row = (dgChosenSQLUsers.DataSource as System.Data.DataTable).Rows[index];
			string strType = row["Brugertype"].ToString();
			
			// The Brugertype text must be a DatawareHouseUserType name; Enum.Parse throws
			// otherwise, and the button handlers' catch shows it.
			IDataWarehouseUserInfo user = new DataWarehouseUserInfo((DatawareHouseUserType)Enum.Parse(typeof(DatawareHouseUserType), strType));

			user.LoginName = row[row.Table.Columns.IndexOf("Login")].ToString();
			user.FullName = row[row.Table.Columns.IndexOf("Navn")].ToString();

			return user;
		}
		#endregion
		#region private void BindSQLUsers()
		private void BindSQLUsers()
		{
			ArrayList lstLoadedUserNames = new ArrayList();
			// First pass removes the first available entry for each chosen login and records the
			// login.
			foreach (IDataWarehouseUserInfo sqlUser in _allLoadedUsersInfo.GetSpecificTypeUsers(DatawareHouseUserType.SQL))
            {
				RemoveUser(_lstSQLUsers, sqlUser);
				lstLoadedUserNames.Add(sqlUser.LoginName);
			}

			ArrayList lstRemoveUsers = new ArrayList();
			// Second pass finds any further entries with a chosen login; they are gathered and
			// removed afterwards because the list is being enumerated here.
			foreach (IDataWarehouseUserInfo sqlUser in _lstSQLUsers)
			{
				if (lstLoadedUserNames.Contains(sqlUser.LoginName))
				{
					lstRemoveUsers.Add(sqlUser);
				}
			}

			foreach (IDataWarehouseUserInfo remUser in lstRemoveUsers)
			{
				RemoveUser(_lstSQLUsers, remUser);
			}

			
			BindSQLGridUsers(this.dgSQLUsers, _lstSQLUsers, "SQLUsers");
		}
		#endregion

		/// <summary>
		/// Rebuilds each chosen row with GetChosenUser and returns true on the first login match,
		/// so a row with an unparsable Brugertype throws.
		/// </summary>
		private bool ChosenUserExists(IDataWarehouseUserInfo userToFind)
		{
            IDataWarehouseUserInfo addedUser = null;
			for (int i=0; i<(dgChosenSQLUsers.DataSource as System.Data.DataTable).Rows.Count; i++)
			{
				addedUser = GetChosenUser(i);
				if (userToFind.LoginName == addedUser.LoginName)
					return true;
			}
			return false;
		}

		#region private void BindChosenSQLUsers()
		private void BindChosenSQLUsers()
		{
			// A fresh table each time, so role edits in the old table are lost unless
			// GetBoundChosenSQLUsers has run first.
			_tblChosenSQLUsers = new System.Data.DataTable(MODULE_CHOSEN_USER_TABLE_NAME);
			CreateDataTableColumns();
			AddChosenSQLUsersToTable();
			DataGridTableStyle tableStyle = CreateDataTableStyles();
			this.dgChosenSQLUsers.TableStyles.Clear();
			this.dgChosenSQLUsers.TableStyles.Add(tableStyle);
			this.dgChosenSQLUsers.DataSource = _tblChosenSQLUsers;
		}


		
		#endregion        


		private void AddChosenSQLUsersToTable()
		{
			if (_allLoadedUsersInfo.GetSpecificTypeUsers(DatawareHouseUserType.SQL) != null)
			{
				foreach (IDataWarehouseUserInfo sqlUser in _allLoadedUsersInfo.GetSpecificTypeUsers(DatawareHouseUserType.SQL))
				{
					System.Data.DataRow newRow = _tblChosenSQLUsers.NewRow();
					// Indexes follow UserColumn order: 0 Navn, 1 Login, 2 Roller, 3 Brugertype.
					newRow[1] = sqlUser.LoginName;
					newRow[0] = sqlUser.FullName;
					newRow[3] = sqlUser.UserTypeTitle.ToString();
					newRow[2] = sqlUser.RolesString;

					_tblChosenSQLUsers.Rows.Add(newRow);
				}
			}
		}

		private void CreateDataTableColumns()
		{
			// i is compared with each enum value, so columns are added in the enum's declared
			// order, not in the order of the if blocks below.
			Array arrUserColumns = Enum.GetValues(typeof(ChooseSQLUsersForm.UserColumn));
			for (int i=0; i<arrUserColumns.GetLength(0);i++)
            {
				if (i == (int)UserColumn.Login)
				{
					System.Data.DataColumn login = new DataColumn();
					login.ColumnName = "Login";
					login.DataType = typeof(string);
					login.DefaultValue = "";
					// Login is the only column that rejects DBNull.
					login.AllowDBNull = false;
					_tblChosenSQLUsers.Columns.Add(login);
				}
				if (i == (int)UserColumn.Navn)
				{
					System.Data.DataColumn navn = new DataColumn();
					navn.ColumnName = "Navn";
					navn.DataType = typeof(string);
					navn.DefaultValue = "";
					navn.AllowDBNull = true;
					_tblChosenSQLUsers.Columns.Add(navn);
				}
				if (i == (int)UserColumn.Brugertype)
				{
					System.Data.DataColumn type = new DataColumn();
					type.ColumnName = "Brugertype";
					type.DataType = typeof(string);
					type.DefaultValue = "";
					type.AllowDBNull = true;
					_tblChosenSQLUsers.Columns.Add(type);
				}
				if (i == (int)UserColumn.RolesString)
				{
					System.Data.DataColumn rolesString = new DataColumn();
					rolesString.ColumnName = "Roller";
					rolesString.DataType = typeof(string);
					rolesString.DefaultValue = "";
					rolesString.AllowDBNull = true;
					_tblChosenSQLUsers.Columns.Add(rolesString);
				}
			}
		}

		/// <summary>
		/// The value order fixes the column positions read by index in AddChosenSQLUsersToTable,
		/// GetBoundChosenSQLUsers and AttachRolesToUsers; reordering it shifts all of them.
		/// </summary>
		private enum UserColumn
		{
			Navn,
			Login,
			RolesString,
			Brugertype
		}

		private System.Windows.Forms.DataGridTableStyle CreateDataTableStyles()
		{
			DataGridTableStyle tableStyle = new DataGridTableStyle();
			tableStyle.MappingName = MODULE_CHOSEN_USER_TABLE_NAME;

			DataGridColumnStyle dataGridStyle = null;
			for (int i=0; i<_tblChosenSQLUsers.Columns.Count; i++)
            {
				if(i == (int)UserColumn.RolesString)
				{
					// The Roller column hosts a text box with a button that opens a checked list
					// of roles, instead of a plain text cell.
					TextBoxCheckedListBoxOpen textBoxCheckedListBoxOpen = new TextBoxCheckedListBoxOpen();
					textBoxCheckedListBoxOpen.Height = 16;
					textBoxCheckedListBoxOpen.BackColor = SystemColors.Window;
					textBoxCheckedListBoxOpen.button_Open.Size = new System.Drawing.Size(20, 16);
					textBoxCheckedListBoxOpen.button_Open.Location = new System.Drawing.Point(178,0);
					textBoxCheckedListBoxOpen.textBox1.Location = new System.Drawing.Point(2,2);
					textBoxCheckedListBoxOpen.textBox1.ReadOnly = true;
					textBoxCheckedListBoxOpen.textBox1.BackColor = Color.White;
					textBoxCheckedListBoxOpen.textBox1.Size = new System.Drawing.Size(172,14);
					textBoxCheckedListBoxOpen.textBox1.BorderStyle = BorderStyle.None;
					textBoxCheckedListBoxOpen.GetUserCheckedListBoxForm.GetCheckedListBox.CheckOnClick = true;

					// Each new style gets the full role list, all unchecked.
					BindRoles(textBoxCheckedListBoxOpen.GetUserCheckedListBoxForm.GetCheckedListBox);
					dataGridStyle = new ControlDataGridColumn(textBoxCheckedListBoxOpen);
					// Keeps the hosted control as wide as the column whenever the user resizes it.
					dataGridStyle.WidthChanged += new EventHandler(dataGridColumnStyle_WidthChanged); 
					(dataGridStyle as ControlDataGridColumn).Control.Width = 145;
					dataGridStyle.Width =  (dataGridStyle as ControlDataGridColumn).Control.Width;

				}
				else
				{
					dataGridStyle = new DataGridTextBoxColumn();
					dataGridStyle.Width = 80; 
				}
				// MappingName must equal the table column name for the grid to bind this style to
				// that column.
				dataGridStyle.HeaderText = _tblChosenSQLUsers.Columns[i].ColumnName;
				dataGridStyle.MappingName = _tblChosenSQLUsers.Columns[i].ColumnName;


				  
				tableStyle.GridColumnStyles.Add(dataGridStyle);
			}

			// Sorting of the chosen grid follows the grid's own setting, which is why
			// btnRemoveUser_Click maps view rows through DefaultView.
			tableStyle.AllowSorting = dgChosenSQLUsers.AllowSorting;
			return tableStyle;
		}

		private void dataGridColumnStyle_WidthChanged(object sender, EventArgs e)
		{
			if (sender is ControlDataGridColumn)
			{
				int width1 = (sender as ControlDataGridColumn).Control.Width;
				(sender as ControlDataGridColumn).Control.Width = (sender as ControlDataGridColumn).Width;
				int width = (sender as ControlDataGridColumn).Width;
			}
	
		}

		private void BindRoles(System.Windows.Forms.CheckedListBox checkedListBox)
		{
			checkedListBox.Items.Clear();
			foreach(IRoleInfo iRoleInfo in _userRoleInfos)
				checkedListBox.Items.Add(iRoleInfo, false);
			// Clears the selection so no role appears selected when the list opens.
			checkedListBox.SelectedItem = null;
		}

		#region private void BindUsers(System.Windows.Forms.DataGrid dataGrid, IList lstUsers, string dataTableName) 
		private void BindSQLGridUsers(System.Windows.Forms.DataGrid dataGrid, IList lstUsers, string dataTableName)
		{
			DataSet ds = Functions.ConvertIListToDataSet(lstUsers, null, dataTableName);
			// Renaming to Login lets GetSQLUser find the login column by the same name the chosen
			// table uses.
			if(ds.Tables[0].Columns["LoginName"] != null)
				ds.Tables[0].Columns["LoginName"].ColumnName = "Login";
			if (ds.Tables[0].Columns["FullName"] != null)
				ds.Tables[0].Columns["FullName"].ColumnName = "Navn";

			if (ds.Tables[0].Columns["UserTypeTitle"] != null)
				ds.Tables[0].Columns["UserTypeTitle"].ColumnName = "Brugertype";

			if (ds.Tables[0].Columns["UserType"] != null)
				ds.Tables[0].Columns.Remove("UserType");
			// Only the grid named dgSQLUsers loses the Brugertype column.
			if (dataGrid.Name == "dgSQLUsers")
				if(ds.Tables[0].Columns["Brugertype"] != null)
					ds.Tables[0].Columns.Remove("Brugertype");

			if (ds.Tables[0].Columns["UserTypeTitle"] != null)
				ds.Tables[0].Columns.Remove("UserTypeTitle");
			if (ds.Tables[0].Columns["RolesString"] != null)
				ds.Tables[0].Columns.Remove("RolesString");

			if (ds.Tables[0].Columns["SQLServerInfo"] != null)
				ds.Tables[0].Columns.Remove("SQLServerInfo");
			
			dataGrid.DataSource = ds;
			// DataMember picks the table by the name given to ConvertIListToDataSet.
			dataGrid.DataMember = dataTableName;
			dataGrid.PreferredColumnWidth = 106;
		}
		#endregion

		private IDataWarehouseUserInfo GetSQLUser(System.Data.DataTable dataTable, int index)
		{
			DataRow row = dataTable.Rows[index];
			return GetUser(_lstSQLUsers, row[row.Table.Columns.IndexOf("Login")].ToString());
		}

		
		#region private IUserInfo GetUser(IList lstUsers, string login)
		/// <summary>
		/// Linear search by login; returns the first match, or null when none matches.
		/// </summary>
		private IDataWarehouseUserInfo GetUser(IList lstUsers, string login)
		{
            foreach (IDataWarehouseUserInfo iSqlWarehouseUser in lstUsers)
            {
                if ((iSqlWarehouseUser).LoginName == login)
					return iSqlWarehouseUser;
			}
			return null;
		}

		#region private static void RemoveUser(IList lstUser, IUserInfo userToRemove)
		private static void RemoveUser(IList lstUser, IDataWarehouseUserInfo userToRemove)
		{
			int removeUserPos = -1;
            // Stops at the first match, so each call removes at most one entry even if the login
            // appears twice.
            for (int i=0; removeUserPos == -1 && i<lstUser.Count;i++)
            {
                if ((lstUser[i] as IDataWarehouseUserInfo).LoginName == userToRemove.LoginName)
                    removeUserPos = i;
            }
            if (removeUserPos > -1)
                lstUser.RemoveAt(removeUserPos);
		}
		#endregion

		private void RemoveDataGridUser(IList lstUser, IDataWarehouseUserInfo userToRemove, System.Data.DataTable dataTable, int index)
		{
			RemoveUser(lstUser, userToRemove);
			// index must be the row's position in dataTable.Rows; list and row removal are
			// independent and do not check each other.
			dataTable.Rows.RemoveAt(index);

		}
		#endregion

		
		#region private void GetBoundData()
		private void GetBoundData()
		{
			GetBoundChosenSQLUsers();
		}
		#endregion

		#region private void GetBoundSQLUsers()
		private void GetBoundChosenSQLUsers()
		{


			// Roles are cleared first, so harvesting again on every add and on OK does not add
			// them twice.
			foreach (IDataWarehouseUserInfo userInfo in _allLoadedUsersInfo.GetSpecificTypeUsers(DatawareHouseUserType.SQL))
                userInfo.Roles.Clear();

			foreach (DataRow row in _tblChosenSQLUsers.Rows)
			{
				// Rows with errors are skipped, leaving their users with no roles.
				if (row.HasErrors == false)
				{
					// Item 1 is the Login column.
					string login = row.ItemArray[1].ToString();
					IDataWarehouseUserInfo userInfo = GetUser(_allLoadedUsersInfo.GetSpecificTypeUsers(DatawareHouseUserType.SQL), login);
					if (userInfo != null)
					{
						userInfo = AttachRolesToUsers(row, userInfo);
					}
					else throw new InvariantException("Kunne ikke finde den valgte bruger med loginnavn \"" + login + "\".");
				}
			}
		}
		#endregion

		#region private void AttachRolesToSQLUsers(DataRow row, IDataWarehouseUserInfo SqlWarehouseUser)
		private IDataWarehouseUserInfo AttachRolesToUsers(DataRow row, IDataWarehouseUserInfo dataWarehouseUserInfo)
		{
			foreach (IRoleInfo iRoleInfo in _userRoleInfos)
            {
                // Splits the Roller cell on commas and adds each role whose Title equals a piece
                // exactly: cell "Reader,Writer" with roles Reader and Admin adds only Reader.
                // Pieces are not trimmed, so " Writer" matches nothing.
                String[] roleList = row.ItemArray[2].ToString().Split(new char[]{','});
                foreach(String checkedRole in roleList)
                {
                    if (checkedRole == iRoleInfo.Title)
                        dataWarehouseUserInfo.Roles.Add(iRoleInfo);
                }
			}
			return dataWarehouseUserInfo;
		}
		#endregion

		#region private void btnCancel_Click(object sender, System.EventArgs e)
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Role edits are not copied back, but adds and removes already applied to the user set
			// remain.
			DialogResult = DialogResult.Cancel;
			Close();
		}
		#endregion
	}
}
