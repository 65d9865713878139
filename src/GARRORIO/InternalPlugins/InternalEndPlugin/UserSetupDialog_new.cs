/*
 * Lets the user pick Windows users and groups from the directory, give each one roles in a grid,
 * and store the result in the shared state controller as one step of a dialog sequence.
 * StartDisplay reads the users and chosen plugins from the state controller and merges the
 * modules' default roles into _userRoleInfos. It then builds _tblChosenUsers, with one row per
 * user, and each row's roles column is an editable checked list. EndDisplay and the sub-form
 * handlers call GetBoundChosenUsers, which parses each row's role text back into the user objects
 * before they are handed on. The advanced-roles and SQL-user forms are shown by swapping them into
 * this dialog's container and swapping back when they close.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using GARRORIO.Common;
using GARRORIO.Domain.InfoClasses;
using GARRORIO.Common.Exceptions;
using GARRORIO.Interface.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Framework;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.ServiceFacade;
using Tulpep.ActiveDirectoryObjectPicker;
using GARRORIO.InternalPlugins.Common;

namespace GARRORIO.InternalPlugins.InternalEndPlugin
{
	public class UserSetupDialog_new : GARRORIOBaseDialog, ILDVDialog
	{
		/// <summary>
		/// Ordinals double as column positions in _tblChosenUsers, because CreateDataTableColumns
		/// adds columns in enum order (Navn, Login, Roller, Brugertype). The roles column is named
		/// "Roller" rather than "RolesString", so it is reached by index, not by name.
		/// </summary>
		enum UserColumn { Navn, Login, RolesString, Brugertype } 

		/// <summary>
		/// Windows-type users taken from the loaded users in StartDisplay. The add and remove
		/// handlers change it alongside _allLoadedUsersInfo.Users.
		/// </summary>
		private IList _lstChosenWindowsUsers;
		/// <summary>
		/// Roles offered in every row's checked list. It is seeded from module defaults in
		/// StartDisplay and replaced by the advanced form's list when that form closes without
		/// cancel.
		/// </summary>
		private ArrayList _userRoleInfos;
		private Label label_Heading;
		private Label label_Explanation;

		private Button btnAdvanced;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private IStateController _stateController;
		private IUsersInfo _allLoadedUsersInfo;
		private IChosenPluginInfos _chosenPluginInfos;
		/// <summary>
		/// Sorted with the current comparer and stored back into the state controller's
		/// WindowsUserList by ValidateCache.
		/// </summary>
		private IList _lstCachedUsersAndGroups = new ArrayList();
		private IList _lstSourceFilteredUsersAndGroups = new ArrayList();
		private IList _lstMissingUserTypes = new ArrayList();
		private IUserLogic _userLogic;
		/// <summary>
		/// Rebuilt from scratch by each BindChosenUsers. GetBoundChosenUsers matches its rows back
		/// to users by the Login column.
		/// </summary>
		private DataTable _tblChosenUsers;

		/// <summary>
		/// Comparer used by both SortArrayList overloads. It starts as type/name/login, and the
		/// refresh handlers swap it, after which the choice holds for every later sort.
		/// </summary>
		private IComparer DWHUserInfoComparer = new IDataWarehouseUserInfoComparer();

		/// <summary>
		/// Orders by the key "UserTypeTitle#FullName#LoginName" compared case-insensitively, so the
		/// order runs by type, then full name, then login. For example, "Windows#anna#x" sorts
		/// before "Windows#Bo#a" because 'a' comes before 'b' when case is ignored.
		/// </summary>
		private class IDataWarehouseUserInfoComparer : IComparer 
		{
			int IComparer.Compare(Object x, Object y)
			{
				return new CaseInsensitiveComparer().Compare(((IDataWarehouseUserInfo)x).UserTypeTitle + "#" + 
															 ((IDataWarehouseUserInfo)x).FullName + "#" + 
															 ((IDataWarehouseUserInfo)x).LoginName,

															 ((IDataWarehouseUserInfo)y).UserTypeTitle + "#" + 
															 ((IDataWarehouseUserInfo)y).FullName + "#" +
															 ((IDataWarehouseUserInfo)y).LoginName
															 );
			}
		}

		/// <summary>
		/// Same scheme but leaves out FullName, so users of one type are ordered only by login.
		/// </summary>
		private class IDataWarehouseUserInfoComparerAD : IComparer 
		{
			int IComparer.Compare(Object x, Object y)
			{
				return new CaseInsensitiveComparer().Compare(((IDataWarehouseUserInfo)x).UserTypeTitle + "#" + 
															 ((IDataWarehouseUserInfo)x).LoginName,

															 ((IDataWarehouseUserInfo)y).UserTypeTitle + "#" + 
															 ((IDataWarehouseUserInfo)y).LoginName
															 );
			}
		}



		/// <summary>
		/// Separator of role titles in the roles column text. VerifyRoleOnAllUsers and
		/// AttachRolesToUsers split on it.
		/// </summary>
		private const char CONTROL_TEXT_DELIMITER = ',';
		private Button btnChooseSQLUsers;
		private GroupBox groupBox1;
		private Label label1;
		private Button btnRemoveUser;
		private Button btnAddUser;
		private DataGrid dgChosenUsers;
		/// <summary>
		/// Serves both as the DataTable name and as the table style's MappingName. DataGrid applies
		/// a table style only when its MappingName equals the bound table's name, so the two must
		/// stay equal.
		/// </summary>
		private const string MODULE_CHOSEN_USER_TABLE_NAME = "MODULE_CHOSEN_USER_TABLE_NAME";
		#region Methods

		#region Construction and Finalization

		/// <summary>
		/// The role list starts empty and is filled on the first StartDisplay.
		/// </summary>
		public UserSetupDialog_new(IStateController stateController)
		{
			InitializeComponent();
			_userRoleInfos = new ArrayList();
			_stateController = stateController;
			_userLogic = ServiceLocator.UserLogic();
		}

		#endregion

		/// <summary>
		/// Container that held this dialog before a sub-form was swapped in. The Closed handlers
		/// put this dialog back into it.
		/// </summary>
		private Control parentControl;
		private AdvancedUserSetupForm advancedUserSetupForm;
		private ChooseSQLUsersForm chooseSQLUsersForm;

		#region Properties Implementation of ILDVDialog

		public GARRORIODialogInfo GARRORIODialogInfo
		{
			get
			{
				return new GARRORIODialogInfo("Vælg brugere");
			}
		}

		public void PreEndDisplay(GARRORIODialogDirection direction)
		{
		
		}

		/// <summary>
		/// Writes the grid's role choices into the user objects and saves them to the state
		/// controller. A row whose login has no matching user throws InvariantException.
		/// </summary>
		public void EndDisplay(GARRORIODialogDirection direction)
		{
			GetBoundData();
		}

		/// <summary>
		/// Order matters: users and plugin infos must be loaded before the default roles are
		/// gathered (that step reads _chosenPluginInfos) and before BindData builds the rows and
		/// role lists. A null UsersInfo is replaced by an empty one.
		/// </summary>
		public void StartDisplay(GARRORIODialogDirection direction)
		{
			_allLoadedUsersInfo = _stateController.UsersInfo;
			if (_allLoadedUsersInfo == null)
			{
				_allLoadedUsersInfo = new UsersInfo();
			}

			_lstChosenWindowsUsers = _allLoadedUsersInfo.GetSpecificTypeUsers(DatawareHouseUserType.Windows);
			_chosenPluginInfos = _stateController.ChosenPluginInfos;

			GetDistinctDefaultRolesListFromModules();

			BindData();
			RefreshLabel();
		}

		/// <summary>
		/// Collects distinct NativeRoleTitle values from every module's default roles, then appends
		/// a new RoleInfo only for titles not already in _userRoleInfos, so repeated calls add no
		/// duplicates. For example, with module defaults {A,B} and {B,C} and an existing B, only A
		/// and C are added.
		/// </summary>
		private void GetDistinctDefaultRolesListFromModules()
		{
			
			ArrayList defaultRoles = new ArrayList();

			foreach (ILDVPluginInfo pluginInfo in _chosenPluginInfos.ChosenPluginInfosAll)
			{
				foreach (ILDVPluginModuleInfo moduleInfo in pluginInfo.PluginModuleInfos)
				{
					foreach (IRoleInfo roleInfo in moduleInfo.DefaultRoles)
					{
						if (!defaultRoles.Contains(roleInfo.NativeRoleTitle))
							defaultRoles.Add(roleInfo.NativeRoleTitle);
					}
				}
			}


			ArrayList bindingRoles  = new ArrayList();

			foreach (IRoleInfo roleInfo in _userRoleInfos)
			{
				bindingRoles.Add(roleInfo.NativeRoleTitle);
			}

			foreach (string roletitle in defaultRoles)
			{
				if (!bindingRoles.Contains(roletitle))
				{
					IRoleInfo foundRoleInfo = new RoleInfo(roletitle);
					
					_userRoleInfos.Add(foundRoleInfo);
				}
			}

			
			
		}

		/// <summary>
		/// Returns false if any row without errors has empty role text. Splitting "" yields one
		/// empty string, which the third test catches; "A" passes. Rows with errors are skipped.
		/// </summary>
		private bool VerifyRoleOnAllUsers()
		{
			bool success = true;
			foreach(DataRow row in _tblChosenUsers.Rows)
			{
				if(!row.HasErrors)
				{
					string[] roles = row.ItemArray[(int)UserColumn.RolesString].ToString().Split(CONTROL_TEXT_DELIMITER); 
					if(roles == null || roles.Length==0 || (roles.Length == 1 && roles[0] == ""))
					{
						success = false;
					}
				}
			}
			return success;
		}
		/// <summary>
		/// The user-count check applies only going forward, since Reverse forces it to pass. The
		/// role check then runs in both directions and can override the result, so two message
		/// boxes may appear in a row.
		/// </summary>
		public bool ValidateTermination(GARRORIODialogDirection direction)
		{
			bool success = false;
			string failedMessage = "Valgte brugere ikke godkendt";
			if(_allLoadedUsersInfo.Users.Count < 1)
			{
				success = false;
				failedMessage = "Du skal vælge mindst én bruger";
			}
			else
			{
				success = true;
			}

			if(direction==GARRORIODialogDirection.Reverse)
			{
				success = true;
			}
			if (!success)
			{
                Functions.ShowMessageBox(this, failedMessage, "Valgte brugere ikke godkendt", MessageBoxIcon.Exclamation); 
			}
			if (!VerifyRoleOnAllUsers())
			{
				success = false;
				Functions.ShowMessageBox(this, "Alle brugere har ikke fået tildelt mindst én rolle", "Roller mangler", MessageBoxIcon.Exclamation); 
			}

			return success;
		}

		#endregion	
    
        #region Methods implementing with ILDVDialog

		/// <summary>
		/// Roles are copied into the user objects first, so the state controller receives users
		/// that already carry the grid's choices.
		/// </summary>
		private void GetBoundData()
		{
			GetBoundChosenUsers();
			_stateController.UsersInfo = _allLoadedUsersInfo;
			_stateController.ChosenPluginInfos = _chosenPluginInfos;
		}

		/// <summary>
		/// Clears every loaded user's roles first, so afterwards roles reflect only the grid text,
		/// and a user without a row ends up with none. Each non-error row is matched to a user by
		/// exact login; a row with no matching user throws.
		/// </summary>
		private void GetBoundChosenUsers()
		{
			foreach (IDataWarehouseUserInfo user in _allLoadedUsersInfo.Users)
			{
				user.Roles.Clear();
			}
			foreach (DataRow row in _tblChosenUsers.Rows)
			{
				if(!row.HasErrors)
				{
					string loginName = row.ItemArray[(int)UserColumn.Login].ToString();
					IDataWarehouseUserInfo dataWarehouseUserInfo = GetUser(_allLoadedUsersInfo.Users, loginName);
					if(dataWarehouseUserInfo != null)
					{
						dataWarehouseUserInfo = AttachRolesToUsers(row, dataWarehouseUserInfo);
					}
					else
					{
						throw new InvariantException("Kunne ikke finde den valgte bruger med loginnavn \"" + loginName + "\".");
					}
				}
			}
		}

		/// <summary>
		/// For each known role, adds it when its Title exactly equals one of the split titles, with
		/// no trimming and case-sensitive. Roles therefore follow _userRoleInfos order, and titles
		/// not in that list are dropped. For example, text "A,B" with roles [B,A,C] adds B then A,
		/// and " B" would not match; "A,A" adds A twice.
		/// </summary>
		private IDataWarehouseUserInfo AttachRolesToUsers(DataRow row, IDataWarehouseUserInfo dataWarehouseUserInfo)
		{

			foreach (IRoleInfo roleInfo in _userRoleInfos)
			{
				string[] rolesList = row.ItemArray[(int)UserColumn.RolesString].ToString().Split(CONTROL_TEXT_DELIMITER);
				foreach (string role in rolesList)
				{
					if( role == roleInfo.Title)
						dataWarehouseUserInfo.Roles.Add(roleInfo);
				}
			}
			return dataWarehouseUserInfo;
		}

		/// <summary>
		/// Order: cache, then the filtered list, then the grid table.
		/// </summary>
		private void BindData()
		{
			UpdateCacheOnStart();
			BindFilteredUsers();
			BindChosenUsers();
		}

		/// <summary>
		/// Returns the first user whose login matches exactly (case-sensitive), or null when none
		/// does.
		/// </summary>
		private IDataWarehouseUserInfo GetUser(IList lstUsers, string login)
		{
			foreach (IDataWarehouseUserInfo user in lstUsers)
			{
				if (user.LoginName == login)
					return user;
			}
			return null;
		}

		/// <summary>
		/// Removes the first list entry with the same login, then the row at index, which must lie
		/// within the table's row count.
		/// </summary>
		private void RemoveDataGridUser(IList lstUser, IDataWarehouseUserInfo userToRemove, DataTable dataTable, int index)
		{
			RemoveUser(lstUser, userToRemove);
			dataTable.Rows.RemoveAt(index);
		}

		/// <summary>
		/// Expects the grid to be bound to a DataSet and removes the current row of that DataSet's
		/// first table.
		/// </summary>
		private void RemoveDataGridUser(IList lstUser, IDataWarehouseUserInfo userToRemove, DataGrid dataGrid)
		{
			RemoveUser(lstUser, userToRemove);
			(dataGrid.DataSource as DataSet).Tables[0].Rows.RemoveAt(dataGrid.CurrentRowIndex);
		}

		/// <summary>
		/// Builds a new, unattached user from the row. The Brugertype text is fed to Enum.Parse, so
		/// it must be a DatawareHouseUserType name, otherwise an ArgumentException is thrown.
		/// </summary>
		private IDataWarehouseUserInfo GetChosenUser(int index)
		{
			DataRow currentRow = (dgChosenUsers.DataSource as DataTable).Rows[index];
			string usertype = currentRow[(int)UserColumn.Brugertype].ToString();
			DataWarehouseUserInfo dataWarehouseUserInfo = new DataWarehouseUserInfo((DatawareHouseUserType) Enum.Parse(typeof(DatawareHouseUserType), usertype));
			dataWarehouseUserInfo.LoginName = currentRow[currentRow.Table.Columns.IndexOf("Login")].ToString();
			dataWarehouseUserInfo.FullName = currentRow[currentRow.Table.Columns.IndexOf("Navn")].ToString();
			return dataWarehouseUserInfo;
		}

		/// <summary>
		/// Each call replaces the table, so grid edits not yet copied by GetBoundChosenUsers are
		/// lost; the handlers therefore call that first. The styles are rebuilt too, so each row's
		/// checked list shows the current _userRoleInfos.
		/// </summary>
		private void BindChosenUsers()
		{
			_tblChosenUsers = new DataTable(MODULE_CHOSEN_USER_TABLE_NAME);

			CreateDataTableColumns();
			AddChosenUsersToTable();
			DataGridTableStyle roleDataGridTableStyle = CreateDataTableStyles();

			dgChosenUsers.TableStyles.Clear();
			dgChosenUsers.TableStyles.Add(roleDataGridTableStyle);
			dgChosenUsers.DataSource = _tblChosenUsers;
		}

		/// <summary>
		/// Adds exactly one column per enum value at the enum's position. Login disallows nulls and
		/// every column defaults to "".
		/// </summary>
		private void CreateDataTableColumns()
		{
			int roleColumnCount = Enum.GetValues(typeof(UserColumn)).GetLength(0);
			for (int i = 0; i < roleColumnCount; i++)
			{
				DataColumn dataColumn;
				if (i == (int)UserColumn.Login)
				{
					dataColumn = new DataColumn();
					dataColumn.ColumnName = UserColumn.Login.ToString();
					dataColumn.DataType = typeof (String);
					dataColumn.DefaultValue = "";
					dataColumn.AllowDBNull = false;
					_tblChosenUsers.Columns.Add(dataColumn);
				}
				if (i == (int)UserColumn.Navn)
				{
					dataColumn = new DataColumn();
					dataColumn.ColumnName = UserColumn.Navn.ToString();
					dataColumn.DataType = typeof(String);
					dataColumn.DefaultValue = "";
					dataColumn.AllowDBNull = true;
					_tblChosenUsers.Columns.Add(dataColumn);
				}
				if (i == (int)UserColumn.Brugertype)
				{
					dataColumn = new DataColumn();
					dataColumn.ColumnName = UserColumn.Brugertype.ToString();
					dataColumn.DataType = typeof(String);
					dataColumn.DefaultValue = "";
					dataColumn.AllowDBNull = true;
					_tblChosenUsers.Columns.Add(dataColumn);
				}
				if (i == (int)UserColumn.RolesString)
				{
					dataColumn = new DataColumn();
					dataColumn.ColumnName = "Roller";
					dataColumn.DataType = typeof(String);
					dataColumn.DefaultValue = "";
					dataColumn.AllowDBNull = true;
					_tblChosenUsers.Columns.Add(dataColumn);
				}
			}
		}

		/// <summary>
		/// Builds text columns 80 wide and one hosted-control column for the roles. Header and
		/// mapping both use the column name, so the roles column is headed "Roller". It must run
		/// after CreateDataTableColumns, because it loops over the existing columns.
		/// </summary>
		private DataGridTableStyle CreateDataTableStyles()
		{
			DataGridTableStyle roleDataGridTableStyle;
			roleDataGridTableStyle = new DataGridTableStyle();
			roleDataGridTableStyle.MappingName = MODULE_CHOSEN_USER_TABLE_NAME;

			DataGridColumnStyle dataGridColumnStyle = null;

			for (int i = 0; i < _tblChosenUsers.Columns.Count; i++)
			{
				if (i == (int)UserColumn.RolesString)
				{
					TextBoxCheckedListBoxOpen control = new TextBoxCheckedListBoxOpen();
					control.Height = 16;
					control.BackColor = System.Drawing.SystemColors.Window;

					control.button_Open.Size = new System.Drawing.Size(20, 16);
					control.button_Open.Location = new System.Drawing.Point(178, 0);

					control.textBox1.Location = new System.Drawing.Point(2, 2);
					control.textBox1.ReadOnly = true;
					control.textBox1.BackColor = System.Drawing.Color.White;
					control.textBox1.Size = new System.Drawing.Size(172, 14);
					control.textBox1.BorderStyle = BorderStyle.None;

					control.GetUserCheckedListBoxForm.GetCheckedListBox.CheckOnClick = true;
					// The list is filled from _userRoleInfos at this point, so roles changed later
					// appear only after BindChosenUsers rebuilds the styles.
					BindRoles(control.GetUserCheckedListBoxForm.GetCheckedListBox);
					
					dataGridColumnStyle = new ControlDataGridColumn(control);
					dataGridColumnStyle.WidthChanged += new EventHandler(dataGridColumnStyle_WidthChanged);
					(dataGridColumnStyle as ControlDataGridColumn).Control.Width = 145;
					dataGridColumnStyle.Width = (dataGridColumnStyle as ControlDataGridColumn).Control.Width; 
				}
				else
				{
					dataGridColumnStyle = new DataGridTextBoxColumn();
					dataGridColumnStyle.Width = 80;
				}
				dataGridColumnStyle.HeaderText = _tblChosenUsers.Columns[i].ColumnName;
				dataGridColumnStyle.MappingName = _tblChosenUsers.Columns[i].ColumnName;

				roleDataGridTableStyle.GridColumnStyles.Add(dataGridColumnStyle);
			}

			roleDataGridTableStyle.AllowSorting = dgChosenUsers.AllowSorting;
			return roleDataGridTableStyle;
		}

		/// <summary>
		/// Keeps the hosted control as wide as its grid column whenever the column is resized.
		/// </summary>
		private void dataGridColumnStyle_WidthChanged(object sender, EventArgs e)
		{
			if (sender is ControlDataGridColumn)
			{
				int i = (sender as ControlDataGridColumn).Control.Width;
				(sender as ControlDataGridColumn).Control.Width = (sender as ControlDataGridColumn).Width;
				i = (sender as ControlDataGridColumn).Width; 
			}
		}

		/// <summary>
		/// Every role is added unchecked and the selection is cleared.
		/// </summary>
		private void BindRoles(CheckedListBox checkedListBox)
		{
			checkedListBox.Items.Clear();
			
			foreach (IRoleInfo roleInfo in _userRoleInfos)
			{
				checkedListBox.Items.Add(roleInfo, false);
			}
			checkedListBox.SelectedItem = null;
		}

		/// <summary>
		/// Sorts Users in place with the current comparer, so row order equals list order. Nothing
		/// is added when Users is null.
		/// </summary>
		private void AddChosenUsersToTable()
		{
			if (_allLoadedUsersInfo.Users != null)
			{
				SortArrayList(_allLoadedUsersInfo.Users);


				foreach (IDataWarehouseUserInfo user in _allLoadedUsersInfo.Users)
				{
					DataRow newRow = _tblChosenUsers.NewRow();
					newRow[UserColumn.Login.ToString()] = user.LoginName;
					newRow[UserColumn.Navn.ToString()] = user.FullName;
					newRow[UserColumn.Brugertype.ToString()] = user.UserTypeTitle.ToString();
					newRow[(int)UserColumn.RolesString] = user.RolesString;
					_tblChosenUsers.Rows.Add(newRow);
				}
			}
		}

		private void UserSetupDialog_Load(object sender, System.EventArgs e)
		{
		}

		private void UpdateCacheOnStart()
		{
			IList storedWindowsUserList = _stateController.WindowsUserList;
			if (storedWindowsUserList != null && storedWindowsUserList.Count != 0)
			{
				_lstCachedUsersAndGroups = storedWindowsUserList;
			}
			IList lstCachedUsersAndGroups = new ArrayList();
			_lstCachedUsersAndGroups = lstCachedUsersAndGroups;
			
			SortArrayList(_lstCachedUsersAndGroups);

			ValidateCache();
		}
		/// <summary>
		/// When ValidateListForFilteredUser reports false, fetches the types listed in
		/// _lstMissingUserTypes, re-sorts, and publishes the list to the state controller.
		/// </summary>
		private void ValidateCache()
		{
			if (!ValidateListForFilteredUser(_lstCachedUsersAndGroups))
			{
				UpdateCacheFromAD();
				SortArrayList(_lstCachedUsersAndGroups);
				_stateController.WindowsUserList = _lstCachedUsersAndGroups;
			}
		}

		private void UpdateCacheFromAD()
		{
			foreach (DatawareHouseUserType userType in _lstMissingUserTypes)
			{
				LoadUserTypeFromAD(userType);
			}
		}

		/// <summary>
		/// Only Windows and WindowsGruppe fetch anything. Results are appended, so the same type
		/// loaded twice gives duplicate entries.
		/// </summary>
		private void LoadUserTypeFromAD(DatawareHouseUserType userType)
		{
			IList lstFoundUsers = new ArrayList();
			if(userType == DatawareHouseUserType.Windows)
				lstFoundUsers = _userLogic.GetWindowsUsers();
			if (userType == DatawareHouseUserType.WindowsGruppe)
				lstFoundUsers = _userLogic.GetWindowsGroups();
			
			foreach (IDataWarehouseUserInfo user in lstFoundUsers)
			{
				_lstCachedUsersAndGroups.Add(user);
			}
		}

		private bool ValidateListForFilteredUser(IList list)
		{
			bool success = false;
			_lstMissingUserTypes.Clear();
			ValidateUserInList(list, DatawareHouseUserType.Windows);
			ValidateUserInList(list, DatawareHouseUserType.WindowsGruppe);
			return success;
		}

		/// <summary>
		/// True as soon as one entry has the given type; an empty list gives false.
		/// </summary>
		private bool ValidateUserInList(IList list, DatawareHouseUserType userType)
		{
			bool success = false;
			if (!success)
			{
				if (list.Count >= 1)
				{
					foreach (IDataWarehouseUserInfo user in list)
					{
						if (user.UserType == userType)
							success = true;
					}
				}
			}
			return success;
		}
		/// <summary>
		/// Hosts AdvancedUserSetupForm in place of this dialog, passing it the same role list
		/// object and the chosen plugins. The swap only happens when this dialog sits directly in
		/// one of ParentForm's controls.
		/// </summary>
		private void btnAdvanced_Click(object sender, EventArgs e)
		{
			try
			{
				advancedUserSetupForm = new AdvancedUserSetupForm();
				advancedUserSetupForm.Roles = _userRoleInfos;
				advancedUserSetupForm.ChosenPlugins = _chosenPluginInfos.ChosenPluginInfosAll;
				Functions.SetNormalCursor(this.ParentForm);

				// A Form must stop being top-level before it can be added to another control's
				// Controls, otherwise WinForms throws.
				advancedUserSetupForm.TopLevel = false;
				advancedUserSetupForm.FormBorderStyle = FormBorderStyle.None;
				advancedUserSetupForm.Dock = DockStyle.Fill;
				advancedUserSetupForm.Visible = true;
				advancedUserSetupForm.Closed += new EventHandler(advancedUserSetupForm_Closed);

                foreach (Control c in this.ParentForm.Controls)
				{
                    if (c.Controls.IndexOf(this) > -1)
					{
                        parentControl = c;
                        c.Controls.Remove(this);
                        c.Controls.Add(advancedUserSetupForm);
					}
				}
			}
			catch (Exception eX)
			{
				Functions.SetNormalCursor(this.ParentForm);
				Functions.ShowMessageBox(eX);
			}
		}

		/// <summary>
		/// Grid roles are saved before _userRoleInfos is replaced, so they are matched against the
		/// old role list. BindChosenUsers then rebuilds the checked lists with the new roles. The
		/// casts throw if the form returns other collection types.
		/// </summary>
		private void advancedUserSetupForm_Closed(object sender, EventArgs e)
		{
			if (advancedUserSetupForm.DialogResult != DialogResult.Cancel)
			{
				GetBoundChosenUsers();
				_userRoleInfos = (ArrayList)advancedUserSetupForm.Roles;
				_chosenPluginInfos.ChosenPluginInfosAll = (GARRORIO.Framework.PluginInfoList) advancedUserSetupForm.ChosenPlugins;
				BindChosenUsers();
			}

			parentControl.Controls.Remove(advancedUserSetupForm);
			parentControl.Controls.Add(this);
		}

		/// <summary>
		/// Saves the grid's roles into the users first, so the SQL form gets user objects that
		/// carry them. The form is swapped in the same way as the advanced form.
		/// </summary>
		private void btnChooseSQLUsers_Click(object sender, EventArgs e)
		{
			try
			{
				Functions.SetWaitCursor(this.ParentForm);
				GetBoundChosenUsers();
				chooseSQLUsersForm = new ChooseSQLUsersForm(_stateController, _allLoadedUsersInfo, _chosenPluginInfos, _userRoleInfos);
				Functions.SetNormalCursor(this.ParentForm);

				chooseSQLUsersForm.TopLevel = false;
				chooseSQLUsersForm.FormBorderStyle = FormBorderStyle.None;
				chooseSQLUsersForm.Dock = DockStyle.Fill;
				chooseSQLUsersForm.Visible = true;
				chooseSQLUsersForm.Closed += new EventHandler(ChooseSQLUsersForm_Closed);

				foreach (Control c in this.ParentForm.Controls)
				{
					if (c.Controls.IndexOf(this) > -1)
					{
						parentControl = c;
						c.Controls.Remove(this);
						c.Controls.Add(chooseSQLUsersForm);
					}
				}
			}
			catch (Exception eX)
			{
				Functions.SetNormalCursor(this.ParentForm);
				Functions.ShowMessageBox(eX);
			}
		}

		/// <summary>
		/// On OK, rebuilds the grid from _allLoadedUsersInfo so it shows that object's current
		/// contents, then restores this dialog.
		/// </summary>
		private void ChooseSQLUsersForm_Closed(object sender, EventArgs e)
		{
			if (chooseSQLUsersForm.DialogResult != DialogResult.Cancel)
			{
				BindChosenUsers();
			}

			parentControl.Controls.Remove(chooseSQLUsersForm);
			parentControl.Controls.Add(this);
		}

		/// <summary>
		/// Compares logins exactly against a user rebuilt from each grid row in turn, stopping at
		/// the first match.
		/// </summary>
		private bool ChosenUserExists(IDataWarehouseUserInfo userToFind)
		{
			IDataWarehouseUserInfo foundUser = null;
			for (int i = 0; i < (dgChosenUsers.DataSource as DataTable).Rows.Count ; i++)
			{
				foundUser = GetChosenUser(i);
				if (userToFind.LoginName == foundUser.LoginName)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Removes only the first entry with an equal login, and does nothing when none matches.
		/// </summary>
		private static void RemoveUser(IList lstUser, IDataWarehouseUserInfo userToRemove)
		{
			int foundIndex = -1;
			for (int i = 0; foundIndex == -1 && (i < lstUser.Count); i++)
			{
				if ((lstUser[i] as IDataWarehouseUserInfo).LoginName == userToRemove.LoginName)
				{
					foundIndex = i;
				}
			}

			if (foundIndex > -1)
				lstUser.RemoveAt(foundIndex);
		}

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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.label_Heading = new System.Windows.Forms.Label();
            this.label_Explanation = new System.Windows.Forms.Label();
            this.btnChooseSQLUsers = new System.Windows.Forms.Button();
            this.btnAdvanced = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.dgChosenUsers = new System.Windows.Forms.DataGrid();
            this.label1 = new System.Windows.Forms.Label();
            this.btnRemoveUser = new System.Windows.Forms.Button();
            this.btnAddUser = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgChosenUsers)).BeginInit();
            this.SuspendLayout();
            // 
            // label_Heading
            // 
            this.label_Heading.Font = new System.Drawing.Font("Microsoft Sans Serif", 17F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Heading.Location = new System.Drawing.Point(16, 16);
            this.label_Heading.Name = "label_Heading";
            this.label_Heading.Size = new System.Drawing.Size(368, 32);
            this.label_Heading.TabIndex = 9;
            this.label_Heading.Text = "Vælg brugere";
            // 
            // label_Explanation
            // 
            this.label_Explanation.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_Explanation.Location = new System.Drawing.Point(16, 48);
            this.label_Explanation.Name = "label_Explanation";
            this.label_Explanation.Size = new System.Drawing.Size(424, 32);
            this.label_Explanation.TabIndex = 10;
            this.label_Explanation.Text = "Vælg de brugere, der skal have læseadgang til Datavarehuset. Der kan både vælges " +
                "SQL-brugere og Windowsdomain-brugere";
            this.label_Explanation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnChooseSQLUsers
            // 
            this.btnChooseSQLUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnChooseSQLUsers.Location = new System.Drawing.Point(336, 312);
            this.btnChooseSQLUsers.Name = "btnChooseSQLUsers";
            this.btnChooseSQLUsers.Size = new System.Drawing.Size(160, 23);
            this.btnChooseSQLUsers.TabIndex = 9;
            this.btnChooseSQLUsers.Text = "&Vælg SQL brugere...";
            this.btnChooseSQLUsers.Click += new System.EventHandler(this.btnChooseSQLUsers_Click);
            // 
            // btnAdvanced
            // 
            this.btnAdvanced.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAdvanced.Location = new System.Drawing.Point(504, 312);
            this.btnAdvanced.Name = "btnAdvanced";
            this.btnAdvanced.Size = new System.Drawing.Size(160, 23);
            this.btnAdvanced.TabIndex = 10;
            this.btnAdvanced.Text = "&Definér roller...";
            this.btnAdvanced.Click += new System.EventHandler(this.btnAdvanced_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.dgChosenUsers);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.btnRemoveUser);
            this.groupBox1.Controls.Add(this.btnAddUser);
            this.groupBox1.Controls.Add(this.btnAdvanced);
            this.groupBox1.Controls.Add(this.btnChooseSQLUsers);
            this.groupBox1.Location = new System.Drawing.Point(16, 88);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(760, 352);
            this.groupBox1.TabIndex = 14;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Vælg windows-brugere";
            // 
            // dgChosenUsers
            // 
            this.dgChosenUsers.AllowNavigation = false;
            this.dgChosenUsers.AllowSorting = false;
            this.dgChosenUsers.CaptionVisible = false;
            this.dgChosenUsers.DataMember = "";
            this.dgChosenUsers.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgChosenUsers.Location = new System.Drawing.Point(17, 40);
            this.dgChosenUsers.Name = "dgChosenUsers";
            this.dgChosenUsers.ParentRowsVisible = false;
            this.dgChosenUsers.ReadOnly = true;
            this.dgChosenUsers.RowHeadersVisible = false;
            this.dgChosenUsers.Size = new System.Drawing.Size(735, 264);
            this.dgChosenUsers.TabIndex = 16;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(344, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 16);
            this.label1.TabIndex = 15;
            this.label1.Text = "Alle valgte br&ugere";
            // 
            // btnRemoveUser
            // 
            this.btnRemoveUser.Location = new System.Drawing.Point(270, 312);
            this.btnRemoveUser.Name = "btnRemoveUser";
            this.btnRemoveUser.Size = new System.Drawing.Size(58, 23);
            this.btnRemoveUser.TabIndex = 5;
            this.btnRemoveUser.Text = "&Fjern";
            this.btnRemoveUser.Click += new System.EventHandler(this.btnRemoveUser_Click);
            // 
            // btnAddUser
            // 
            this.btnAddUser.Location = new System.Drawing.Point(206, 312);
            this.btnAddUser.Name = "btnAddUser";
            this.btnAddUser.Size = new System.Drawing.Size(58, 23);
            this.btnAddUser.TabIndex = 4;
            this.btnAddUser.Text = "&Tilføj";
            this.btnAddUser.Click += new System.EventHandler(this.btnAddUser_Click);
            // 
            // UserSetupDialog_new
            // 
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label_Heading);
            this.Controls.Add(this.label_Explanation);
            this.Name = "UserSetupDialog_new";
            this.Load += new System.EventHandler(this.UserSetupDialog_Load);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgChosenUsers)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Unlike GetChosenUser, expects a DataSet source whose Brugertype column holds an enum
		/// value that can be cast directly.
		/// </summary>
		private IDataWarehouseUserInfo GetDataGridUser(DataGrid dataGrid, int index)
		{
			DataRow drCurrent = (dataGrid.DataSource as DataSet).Tables[0].Rows[index];
			DatawareHouseUserType userType = (DatawareHouseUserType)drCurrent[drCurrent.Table.Columns.IndexOf("Brugertype")];
			object[] tmp = drCurrent.ItemArray;
			DataWarehouseUserInfo dataWarehouseUserInfo = new DataWarehouseUserInfo(userType);
			dataWarehouseUserInfo.LoginName = drCurrent[drCurrent.Table.Columns.IndexOf("Login")].ToString();
			dataWarehouseUserInfo.FullName = drCurrent[drCurrent.Table.Columns.IndexOf("Navn")].ToString();
			return dataWarehouseUserInfo;
		}

		/// <summary>
		/// Opens the directory picker for users and groups with multi-select. Any object whose
		/// schema class is not "user" counts as WindowsGruppe. Picked entries are appended without
		/// a lookup, so a login picked twice gets two rows, and GetUser later resolves both rows to
		/// the first entry.
		/// </summary>
		private void btnAddUser_Click(object sender, EventArgs e)
		{
			try
			{
				Functions.SetWaitCursor(this.ParentForm);
				DirectoryObjectPickerDialog p = new DirectoryObjectPickerDialog();
				p.AllowedObjectTypes = ObjectTypes.Users | ObjectTypes.Groups;
				p.DefaultObjectTypes = ObjectTypes.Users | ObjectTypes.Groups;
				p.AllowedLocations = Locations.All;
				p.DefaultLocations = Locations.JoinedDomain;
				p.MultiSelect = true;
				p.ShowAdvancedView = true;
				p.AttributesToFetch.Add("objectSid");
				p.AttributesToFetch.Add("SAM-Account-Name");
				p.AttributesToFetch.Add("sAMAccountName");
				p.AttributesToFetch.Add("Is-Deleted");
				p.AttributesToFetch.Add("lockoutTimr");

				if (p.ShowDialog() == DialogResult.OK)
				{
					foreach (DirectoryObject obj in p.SelectedObjects)
					{
						Console.WriteLine(obj.Name);
						DatawareHouseUserType userType = DatawareHouseUserType.Windows;
						if (obj.SchemaClassName != "user")
						{
							userType = DatawareHouseUserType.WindowsGruppe;
						}

						IDataWarehouseUserInfo dataWarehouseUserInfo = new DataWarehouseUserInfo(userType);

						if (userType == DatawareHouseUserType.WindowsGruppe)
						{
							Console.WriteLine(((object[])obj.FetchedAttributes).ToString());

							// A group's login is the current user's NetBIOS name, a backslash and
							// the group name; for example NetBIOS "CORP" and group "Sales" give
							// "CORP\Sales".
							string netBIOSName = _userLogic.GetNetBIOSNameForCurrentUser();
							dataWarehouseUserInfo.LoginName = netBIOSName + "\\" + obj.Name;
							dataWarehouseUserInfo.FullName = obj.Name;
						}
						else
						{
							// A user's login is produced by NameTranslator from the object's UPN.
							dataWarehouseUserInfo.LoginName = NameTranslator.TranslateUpnToDownLevel(obj.Upn);
							dataWarehouseUserInfo.FullName = obj.Name;
						}

						// Default roles are set by the user logic before the user is added, so the
						// new row's role text reflects them.
						_userLogic.SetDefaultRoller(dataWarehouseUserInfo);

						_lstChosenWindowsUsers.Add(dataWarehouseUserInfo);
						_allLoadedUsersInfo.Users.Add(dataWarehouseUserInfo);
					}

					SortArrayList(_lstChosenWindowsUsers);
					
					BindChosenUsers();
				}

				Functions.SetNormalCursor(this.ParentForm);
			}
			catch (Exception eX)
			{
				Functions.SetNormalCursor(this.ParentForm);
				Functions.ShowMessageBox(eX);
			}

			// Runs whether or not the picker succeeded.
			RefreshLabel();
		}

		/// <summary>
		/// The selected row is read into a user before the row is deleted, because GetChosenUser
		/// needs that row. The user is then removed by login from both lists, the state is saved,
		/// and everything is rebuilt. CurrentRowIndex -1 means no row is selected.
		/// </summary>
		private void btnRemoveUser_Click(object sender, EventArgs e)
		{
			try
			{
				Functions.SetWaitCursor(this.ParentForm);
				if (dgChosenUsers.CurrentRowIndex != -1)
				{
					IDataWarehouseUserInfo currentSelectedUser = GetChosenUser(dgChosenUsers.CurrentRowIndex);
					_lstSourceFilteredUsersAndGroups.Add(currentSelectedUser);
					RemoveDataGridUser(_lstChosenWindowsUsers, currentSelectedUser, dgChosenUsers.DataSource as DataTable, dgChosenUsers.CurrentRowIndex);
					RemoveUser(_allLoadedUsersInfo.Users, currentSelectedUser);
					SortArrayList(_allLoadedUsersInfo.Users);
					_stateController.UsersInfo = _allLoadedUsersInfo;
					RefreshUserList();
				}
				Functions.SetNormalCursor(this.ParentForm);
			}
			catch (Exception eX)
			{
				Functions.SetNormalCursor(this.ParentForm);
				Functions.ShowMessageBox(eX);
			}
		}

		/// <summary>
		/// Each of the three radio handlers rebuilds the list under a wait cursor.
		/// </summary>
		private void radioButton_ShowGroups_CheckedChanged(object sender, EventArgs e)
		{
			Functions.SetWaitCursor(this.ParentForm);
			RefreshUserList();
			Functions.SetNormalCursor(this.ParentForm);
		}

		private void radioButton_ShowUsers_CheckedChanged(object sender, EventArgs e)
		{
			Functions.SetWaitCursor(this.ParentForm);
			RefreshUserList();
			Functions.SetNormalCursor(this.ParentForm);
		}

		private void radioButton_ShowAll_CheckedChanged(object sender, EventArgs e)
		{
			Functions.SetWaitCursor(this.ParentForm);
			RefreshUserList();
			Functions.SetNormalCursor(this.ParentForm);
		}

		private void BindFilteredUsers()
		{
			try
			{
				ValidateCache();

				UpdateSourceFilteredUsers();
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Converts the list to a DataSet and renames LoginName, FullName and UserType to Login,
		/// Navn and Brugertype, the names GetDataGridUser reads. UserTypeTitle, SQLServerInfo and
		/// RolesString are dropped. Column width is 114 only for a grid named
		/// "dgChosenWindowsUsers", and 105 otherwise.
		/// </summary>
		private void SetDataGridUsers(DataGrid dataGrid, IList lstUsers, string dataTableName)
		{

			DataSet dataSet = Functions.ConvertIListToDataSet(lstUsers, null, dataTableName);
			if (dataSet.Tables[0].Columns["LoginName"] != null)
				dataSet.Tables[0].Columns["LoginName"].ColumnName = "Login";
			if (dataSet.Tables[0].Columns["FullName"] != null)
				dataSet.Tables[0].Columns["FullName"].ColumnName = "Navn";
			if (dataSet.Tables[0].Columns["UserType"] != null)
				dataSet.Tables[0].Columns["UserType"].ColumnName = "Brugertype";
			if (dataSet.Tables[0].Columns["UserTypeTitle"] != null)
				dataSet.Tables[0].Columns.Remove("UserTypeTitle");
			if (dataSet.Tables[0].Columns["SQLServerInfo"] != null)
				dataSet.Tables[0].Columns.Remove("SQLServerInfo");
			if (dataSet.Tables[0].Columns["RolesString"] != null)
				dataSet.Tables[0].Columns.Remove("RolesString");

			dataGrid.SuspendLayout();
			dataGrid.DataSource = dataSet;
			dataGrid.DataMember = dataTableName;
			if (dataGrid.Name == "dgChosenWindowsUsers")
			{
				dataGrid.PreferredColumnWidth = 114; 
			}
			else
			{
				dataGrid.PreferredColumnWidth = 105;
			}
			dataGrid.ResumeLayout();

		}

		private void UpdateSourceFilteredUsers()
		{
			_lstSourceFilteredUsersAndGroups.Clear();
		}

		private void AddNotSelectedUserTypeUsersToListFromList(IList toList, IList fromList, DatawareHouseUserType userType)
		{
			Dictionary<string, IDataWarehouseUserInfo> fromDictionary = new Dictionary<string, IDataWarehouseUserInfo>();

			foreach (IDataWarehouseUserInfo user in fromList)
			{
				fromDictionary.Add(user.LoginName, user);
			}

			foreach (IDataWarehouseUserInfo user in fromList)
			{
				if (user.UserType == userType && !fromDictionary.ContainsKey(user.LoginName))
				{
					fromDictionary.Add(user.LoginName, user);
					toList.Add(user);
				}
			}

			foreach (IDataWarehouseUserInfo user in _allLoadedUsersInfo.Users)
			{
				fromDictionary.Remove(user.LoginName);
			}

			toList.Clear();
			foreach (IDataWarehouseUserInfo user in fromDictionary.Values)
			{
				toList.Add(user);
			}
		}

		private void AddNotSelectedUserTypeUsersToListFromList_old(IList toList, IList fromList, DatawareHouseUserType userType)
		{
			foreach (IDataWarehouseUserInfo user in fromList)
			{
				if (user.UserType == userType)
				{
					toList.Add(user);
				}

				foreach(IDataWarehouseUserInfo userInfo in _allLoadedUsersInfo.Users)
				{
					RemoveUser(toList, userInfo);
				}
			}
		}

		private void RefreshLabel()
		{
		}

		/// <summary>
		/// The buttons are disabled during the rebuild. Grid roles are copied into the user objects
		/// before BindData rebuilds the table from those objects.
		/// </summary>
		private void RefreshUserList()
		{
			btnAddUser.Enabled = false;
			btnRemoveUser.Enabled = false;
			this.groupBox1.SuspendLayout();

			_lstCachedUsersAndGroups.Clear();
			GetBoundChosenUsers();
			BindData();

			RefreshLabel();
		
			btnAddUser.Enabled = true;
			btnRemoveUser.Enabled = true;
			this.groupBox1.ResumeLayout();
		}

		/// <summary>
		/// Switches to the type-then-login order before rebuilding.
		/// </summary>
		private void btnRefreshUserList_Click(object sender, System.EventArgs e)
		{
			Functions.SetWaitCursor(this.ParentForm);
			DWHUserInfoComparer = new IDataWarehouseUserInfoComparerAD();
			RefreshUserList();
			Functions.SetNormalCursor(this.ParentForm);
		}

		/// <summary>
		/// Restores the type, name and login order before rebuilding.
		/// </summary>
		private void btnRefreshUserListByName_Click(object sender, System.EventArgs e)
		{
			Functions.SetWaitCursor(this.ParentForm);
			DWHUserInfoComparer = new IDataWarehouseUserInfoComparer();
			RefreshUserList();
			Functions.SetNormalCursor(this.ParentForm);
		}

		/// <summary>
		/// The cast selects the ArrayList overload rather than recursing, and it throws
		/// InvalidCastException for any other IList type. Sorting happens in place.
		/// </summary>
		private void SortArrayList(IList DWHUserInfoList)
		{
			this.SortArrayList(((ArrayList)(DWHUserInfoList)));
		}

		private void btnRefreshADList_Click(object sender, System.EventArgs e)
		{
			RefreshUserList();
		}
		/// <summary>
		/// ArrayList.Sort is not stable, so entries with equal keys may change places between
		/// sorts.
		/// </summary>
		private void SortArrayList(ArrayList DWHUserInfoList)
		{
			DWHUserInfoList.Sort(DWHUserInfoComparer);
		}
		#endregion


		#endregion
	}
}
