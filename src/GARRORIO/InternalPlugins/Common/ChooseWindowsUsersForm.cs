/*
 * Runs a dialog in which Windows users and groups are moved between an available grid and a chosen
 * grid. On load it takes the state controller's shared list as its cache. It checks that the cache
 * holds at least one entry of each type the checked radio button shows, loads only the missing
 * types through the user logic service, and stores the cache back. Each bind rebuilds the
 * available list from the cache minus the chosen logins, converts both lists to DataSets and binds
 * the grids. Add and remove then move one entry at a time, editing the list and the grid row
 * together.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;
using System.Data;
using GARRORIO.ServiceFacade;
using GARRORIO.Common;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.Domain.InfoClasses;

namespace GARRORIO.InternalPlugins.Common
{
	/// <summary>
	/// Dialog that moves Windows users and groups between an available list and the chosen list.
	/// The available list is drawn from a cache shared through the state controller.
	/// </summary>
	public class ChooseWindowsUsersForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnRemoveUser;
		private System.Windows.Forms.Button btnAddUser;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.DataGrid dgChosenWindowsUsers;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Obtained from ServiceLocator in the constructor; the source of directory users and
		/// groups for every load in this form.
		/// </summary>
		private GARRORIO.Interfaces.BusinessLogic.IUserLogic _userLogic;
		/// <summary>
		/// These four lists serve the BindAllWindowUsers and QualifyAllWindowsUsersAndGroups path.
		/// The radio-driven binding uses the cache fields below instead.
		/// </summary>
		private IList _lstAllWindowsUsers;
		private IList _lstAllWindowsGroups;
		private IList _lstAllWindowsUsersOnly;
		private IList _lstAllWindowsUsersAndGroups;
		private System.Windows.Forms.DataGrid dgAllWindowsUsers;
		private IList _lstChosenWindowsUsers;
		private System.Windows.Forms.Button btnRefreshUserList;
		private System.Windows.Forms.RadioButton radioButton_ShowAll;
		private System.Windows.Forms.RadioButton radioButton_ShowUsers;
		private System.Windows.Forms.RadioButton radioButton_ShowGroups;
		/// <summary>
		/// Its WindowsUserList carries the cache between dialogs; this form both reads and replaces
		/// it.
		/// </summary>
		private GARRORIO.Interface.Common.IStateController _stateController;

        /// <summary>
        /// Must be set to a non-null list before the form loads. The form adds to and removes from
        /// this same list, so the caller sees the changes directly.
        /// </summary>
        public IList ChosenWindowsUsers
		{
			set { this._lstChosenWindowsUsers = value; }
			get { return this._lstChosenWindowsUsers; }
		}
		/// <summary>
		/// After load this can be the very list object held by the state controller, so changes
		/// here are shared with it.
		/// </summary>
		private IList _lstCachedUsersAndGroups = new ArrayList();
		/// <summary>
		/// Cleared and refilled on every bind, so it stays the same list object. It is the
		/// available grid's source, and add and remove edit it in place between binds.
		/// </summary>
		private IList _lstSourceFilteredUsersAndGroups = new ArrayList();

		/// <summary>
		/// Filled by ValidateListForFilteredUser and read by UpdateCacheFromAD.
		/// </summary>
		private IList _lstMissingUserTypes = new ArrayList();
        /// <summary>
        /// The designer checks "Grupper" before its CheckedChanged handler is attached, so no bind
        /// fires during construction and the first load validates groups only.
        /// </summary>
        public ChooseWindowsUsersForm(IStateController stateController)
		{
			InitializeComponent();
			this._userLogic = ServiceLocator.UserLogic();
			this._stateController = stateController;
		}
		/// <summary>
		/// Loads
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ChooseWindowsUsersForm_Load(object sender, System.EventArgs e)
		{
			// UpdateCacheOnStart validates once and BindFilteredUsers validates again. The second
			// call loads nothing unless the directory returned no entries of a needed type the
			// first time.
			UpdateCacheOnStart();
			BindFilteredUsers();
		}
		private void BindFilteredUsers()
		{
			try
			{
				// On failure the cursor is reset and the exception is rethrown to whoever
				// triggered the bind, the Load event or a radio or refresh handler.
				Functions.SetWaitCursor(this);
				groupBox1.SuspendLayout();
				ValidateCache();
				UpdateSourceFilteredUsers();
				// Distinct table names let each grid's DataMember point at its own table.
				SetDataGridUsers(dgAllWindowsUsers, this._lstSourceFilteredUsersAndGroups, "WindowsUsers");
				SetDataGridUsers(this.dgChosenWindowsUsers, this._lstChosenWindowsUsers, "ChosenUsers");
				groupBox1.ResumeLayout();
				Functions.SetNormalCursor(this);
			}
			catch (Exception)
			{
				Functions.SetNormalCursor(this);
				throw;
			}
		}
		/// <summary>
		/// A cache with at least one entry of each needed type counts as complete, so partly loaded
		/// lists are never topped up.
		/// </summary>
		private void ValidateCache()
		{
			if (!this.ValidateListForFilteredUser(this._lstCachedUsersAndGroups))
			{
				UpdateCacheFromAD();
				// Hands the cache back to the state controller so later dialogs reuse the loaded
				// entries instead of querying the directory again.
				_stateController.WindowsUserList = _lstCachedUsersAndGroups;
			}
		}
		private void UpdateCacheFromAD()
		{
			// Reads the types recorded by the most recent ValidateListForFilteredUser call, which
			// must have just run on this cache.
			foreach (DatawareHouseUserType userType in _lstMissingUserTypes)
			{
				this.LoadUserTypeFromAD(userType);
			}
		}
		private void LoadUserTypeFromAD(DatawareHouseUserType userType)
		{
			IList lst = new ArrayList();
			// Any other user type leaves the list empty and adds nothing.
			if (userType == (DatawareHouseUserType.Windows))
			{
				lst = this._userLogic.GetWindowsUsers();
			}
			if (userType == (DatawareHouseUserType.WindowsUsergroup))
			{
				lst = this._userLogic.GetWindowsGroups();
			}
			foreach (IDataWarehouseUserInfo datawarehouseUser in lst)
			{
				// Entries are appended to what the cache already holds, and only missing types are
				// loaded, so a type already present is not duplicated.
				_lstCachedUsersAndGroups.Add(datawarehouseUser);
			}
		}
		/// <summary>
		/// Copies entries of one type, then strips every chosen login from toList after each source
		/// entry. Example: 3 source entries and 2 chosen entries make 6 RemoveUser calls. Because
		/// the strip runs on the whole toList, it also clears entries added by an earlier call. An
		/// empty fromList strips nothing.
		/// </summary>
		private void AddNotSelectedUserTypeUsersToListFromList(IList toList, IList fromList, DatawareHouseUserType userType)
		{
			foreach (IDataWarehouseUserInfo user in fromList)
			{
				if (user.UserType == userType)
				{
					toList.Add(user);
				}
				// Chosen entries are matched by LoginName, so an entry already chosen never shows
				// in the available list.
				foreach (IDataWarehouseUserInfo user1 in this._lstChosenWindowsUsers)
				{
					this.RemoveUser(toList, user1);
				}
			}
		}
		/// <summary>
		/// Builds the available list in users-then-groups order under "Alle", or a single type
		/// otherwise. It reads only the cache, never the directory.
		/// </summary>
		private void UpdateSourceFilteredUsers()
		{
			_lstSourceFilteredUsersAndGroups.Clear();
			// The radio buttons are exclusive, so only one branch runs. With "Alle", users are
			// listed before groups.
			if (radioButton_ShowAll.Checked)
			{
				AddNotSelectedUserTypeUsersToListFromList(_lstSourceFilteredUsersAndGroups, _lstCachedUsersAndGroups, DatawareHouseUserType.Windows);
				AddNotSelectedUserTypeUsersToListFromList(_lstSourceFilteredUsersAndGroups, _lstCachedUsersAndGroups, DatawareHouseUserType.WindowsUsergroup);
			}
			if (radioButton_ShowGroups.Checked)
			{
				AddNotSelectedUserTypeUsersToListFromList(_lstSourceFilteredUsersAndGroups, _lstCachedUsersAndGroups, DatawareHouseUserType.WindowsUsergroup);
			}
			if (radioButton_ShowUsers.Checked)
			{
				AddNotSelectedUserTypeUsersToListFromList(_lstSourceFilteredUsersAndGroups, _lstCachedUsersAndGroups, DatawareHouseUserType.Windows);
			}
		}
		private void UpdateCacheOnStart()
		{
			IList stateList = _stateController.WindowsUserList;
			// A null or empty state list leaves the form's own empty list as the cache, so
			// ValidateCache loads from the directory.
			if (stateList != null && stateList.Count != 0)
			{
				_lstCachedUsersAndGroups = stateList;
			}
			ValidateCache();  
		}

		/// <summary>
		/// Also refills _lstMissingUserTypes, which UpdateCacheFromAD reads next, so this must run
		/// before any reload. A type counts as present if at least one entry of it exists. Example:
		/// a cache holding only groups with "Alle" checked returns false and leaves missing =
		/// [Windows].
		/// </summary>
		private bool ValidateListForFilteredUser(IList list)
		{
			bool validated = false;
			_lstMissingUserTypes.Clear();
			bool usersFound = ValidateUserInList(list, DatawareHouseUserType.Windows);
			bool groupsFound = ValidateUserInList(list, DatawareHouseUserType.WindowsUsergroup);
			// Only the checked branch sets validated. Under "Alle" both types are needed: users
			// present and groups absent gives false with missing = [WindowsUsergroup].
			if (radioButton_ShowAll.Checked)
			{
				if (usersFound && groupsFound)
				{
					validated = true;
				}
				if (!(usersFound))
				{
					_lstMissingUserTypes.Add(DatawareHouseUserType.Windows);
				}
				if (!(groupsFound))
				{
					_lstMissingUserTypes.Add(DatawareHouseUserType.WindowsUsergroup);
				}
			}
			if (radioButton_ShowGroups.Checked)
			{
				validated = groupsFound;
				if (!(groupsFound))
				{
					_lstMissingUserTypes.Add(DatawareHouseUserType.WindowsUsergroup);
				}
			}
			if (radioButton_ShowUsers.Checked)
			{
				validated = usersFound;
				if (!(usersFound))
				{
					_lstMissingUserTypes.Add(DatawareHouseUserType.Windows);
				}
			}
			return validated;
		}

		/// <summary>
		/// Scans the whole list without stopping at the first match. The first guard test is always
		/// true at that point, so only the count matters. An empty list returns false, and an entry
		/// that is not IDataWarehouseUserInfo fails the cast.
		/// </summary>
		private bool ValidateUserInList(IList list, DatawareHouseUserType userType)
		{
			bool providedUserFound = false;
			if (!(providedUserFound) && list.Count >= 1)
			{
				foreach (object obj_loopVariable in list)
				{
                    if (((IDataWarehouseUserInfo)obj_loopVariable).UserType == userType)
					{
						providedUserFound = true;
					}
				}
			}
			return providedUserFound;
		}

		/// <summary>
		/// Errors here are shown in a message box rather than rethrown, so the dialog stays open.
		/// </summary>
		private void btnAddUser_Click(object sender, System.EventArgs e)
		{
			try
			{
				// CurrentRowIndex is -1 when the grid has no current row, for example when it is
				// empty.
				if (this.dgAllWindowsUsers.CurrentRowIndex != -1)
				{
					// The entry added to the chosen list is a new object built from the row, not
					// the cache instance. Later matching against it works only by LoginName.
					IDataWarehouseUserInfo user = this.GetDataGridUser(this.dgAllWindowsUsers, this.dgAllWindowsUsers.CurrentRowIndex);
					this._lstChosenWindowsUsers.Add(user);
					this.SetDataGridUsers(this.dgChosenWindowsUsers, this._lstChosenWindowsUsers, "ChosenUsers");
					// Must run after the user was read from the current row. The grid row is
					// removed in place rather than rebound, which keeps the remaining rows and
					// their order.
					this.RemoveDataGridUser(_lstSourceFilteredUsersAndGroups, user, this.dgAllWindowsUsers);
				}
			}
			catch (Exception ex)
			{
				Functions.SetNormalCursor(this);
				Functions.ShowMessageBox(ex);
			}
		}
		/// <summary>
		/// Mirrors the add handler in the other direction. The entry is added back even if its type
		/// is not the shown one; the next bind rebuilds the list from the cache under the current
		/// filter.
		/// </summary>
		private void btnRemoveUser_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (this.dgChosenWindowsUsers.CurrentRowIndex != -1)
				{
					IDataWarehouseUserInfo user = this.GetDataGridUser(this.dgChosenWindowsUsers, this.dgChosenWindowsUsers.CurrentRowIndex);
					// The entry goes back at the end of the available list, not at its earlier
					// position.
					_lstSourceFilteredUsersAndGroups.Add(user);
					// The available grid is rebound before the chosen row is removed, because
					// RemoveDataGridUser reads the chosen grid's CurrentRowIndex, which this
					// rebind leaves untouched.
					this.SetDataGridUsers(this.dgAllWindowsUsers, this._lstSourceFilteredUsersAndGroups, "WindowsUsers");
					this.RemoveDataGridUser(this._lstChosenWindowsUsers, user, this.dgChosenWindowsUsers);
				}
			}
			catch (Exception ex)
			{
				Functions.SetNormalCursor(this);
				Functions.ShowMessageBox(ex);
			}
		}

		/// <summary>
		/// Keeps the list and the bound table in step. The list loses the first entry with the same
		/// login, and the table loses the row at the grid's current position. Example: current row
		/// 2 of 5 leaves 4 rows, and the entry taken from row 2 leaves the list.
		/// </summary>
		private void RemoveDataGridUser( IList lstUser, IDataWarehouseUserInfo userToRemove, DataGrid dataGrid)
		{
			this.RemoveUser(lstUser, userToRemove);
			DataSet dataSet = ((DataSet)dataGrid.DataSource);
			// Assumes the grid is bound to a table of the DataSet, and that CurrentRowIndex still
			// points at the moved row in the grid's view.
			CurrencyManager cm = (CurrencyManager)dataGrid.BindingContext[dataGrid.DataSource, dataGrid.DataMember];
			dataSet.Tables[0].Rows.Remove(((DataRowView)cm.List[dataGrid.CurrentRowIndex]).Row);
		}

		private void RemoveUser(IList lstUser, IDataWarehouseUserInfo userToRemove)
		{
			//Find user
			int index = -1;
			// The loop stops at the first match, so with duplicate login names only the first
			// entry is removed. The comparison is an exact, case-sensitive string match.
			for (int i = 0; (index == -1) && (i < lstUser.Count); i++)
			{
				if (((IDataWarehouseUserInfo)lstUser[i]).LoginName == userToRemove.LoginName)
				{
					index = i;
				}
			}
			//found
			if (index > -1)
			{
				lstUser.RemoveAt(index);
			}
		}
		/// <summary>
		/// index is a position in the CurrencyManager's view, which follows the grid's row order.
		/// </summary>
		private IDataWarehouseUserInfo GetDataGridUser(DataGrid dataGrid, int index)
		{
			DataSet dataSet = (DataSet)dataGrid.DataSource;
			CurrencyManager cm = (CurrencyManager)dataGrid.BindingContext[dataGrid.DataSource, dataGrid.DataMember];
			DataRow dr = ((DataRowView)cm.List[index]).Row;
			// These column names exist only because SetDataGridUsers renames them; both places
			// must change together. The returned object is newly built from the row and carries
			// only type, login and name.
			DatawareHouseUserType userType = ((DatawareHouseUserType)dr[dr.Table.Columns.IndexOf("Brugertype")]);
			IDataWarehouseUserInfo us = new DataWarehouseUserInfo(userType);
			us.LoginName = dr[dr.Table.Columns.IndexOf("Login")].ToString();
			us.FullName = dr[dr.Table.Columns.IndexOf("Navn")].ToString();
			return us;
		}
		/// <summary>
		/// Binds through the other loading path, which reuses the state list and does not check
		/// per-type presence.
		/// </summary>
		private void BindData()
		{
			BindAllWindowUsers(false);
		}
		/// <summary>
		/// Reuses the state list unless it is null, empty or forceRefresh is set. Otherwise groups
		/// are appended to the list returned for users, and the result is not stored back to the
		/// state controller.
		/// </summary>
		private void RefreshAllWindowsUsersAndGroups(bool forceRefresh)
		{
			_lstAllWindowsUsers = _stateController.WindowsUserList;
			if (_lstAllWindowsUsers == null || (_lstAllWindowsUsers.Count == 0) || forceRefresh)
			{
				_lstAllWindowsUsers = _userLogic.GetWindowsUsers();
				IList winGroups = _userLogic.GetWindowsGroups();
				foreach (IDataWarehouseUserInfo winGroup in winGroups)
				{
					_lstAllWindowsUsers.Add(winGroup);
				}
			}
		}
		private void GetWindowsUsersFromAD()
		{
			_lstAllWindowsUsersOnly = _userLogic.GetWindowsUsers();
		}
		private void GetWindowsGroupsFromAD()
		{
			_lstAllWindowsGroups = _userLogic.GetWindowsUsers();
		}

		/// <summary>
		/// Both helpers pass the list object itself, so the form and the state controller then
		/// share it.
		/// </summary>
		private void SaveFilteredUsersAndGroupsToState()
		{
			_stateController.WindowsUserList = _lstAllWindowsUsersAndGroups;
		}

		private void LoadFilteredUsersAndGroupsFromState()
		{
			_lstAllWindowsUsersAndGroups = _stateController.WindowsUserList;
		}

		/// <summary>
		/// A null or empty combined list takes the fetched list object itself, so later appends
		/// modify that object. A non-empty one gets the entries appended. The users branch returns
		/// early after taking the list so it is not appended to itself.
		/// </summary>
		private void AddUsersOrGroupsToAllWindowsUsersAndGroups(DatawareHouseUserType userType)
		{
			if (userType == DatawareHouseUserType.WindowsUsergroup)
			{
				if (_lstAllWindowsUsersAndGroups == null || (_lstAllWindowsUsersAndGroups.Count == 0))
				{
					_lstAllWindowsUsersAndGroups = _lstAllWindowsGroups;
				}
				else
				{
					foreach (IDataWarehouseUserInfo group in _lstAllWindowsGroups)
					{
						_lstAllWindowsUsersAndGroups.Add(group);
					}

				}
			}
			if (userType == DatawareHouseUserType.Windows)
			{
				if (_lstAllWindowsUsersAndGroups == null || (_lstAllWindowsUsersAndGroups.Count == 0))
				{
					_lstAllWindowsUsersAndGroups = _lstAllWindowsUsersOnly;
					return;
				}
				foreach (IDataWarehouseUserInfo user in _lstAllWindowsUsersOnly)
				{
					_lstAllWindowsUsersAndGroups.Add(user);
				}
			}
		}
		/// <summary>
		/// Groups are checked before users. Under "Alle" an empty combined list first takes the
		/// groups, and the users are appended after them.
		/// </summary>
		private void QualifyAllWindowsUsersAndGroups()
		{
			bool showAll = false;
			if (this.radioButton_ShowAll.Checked)
			{
				showAll = true;
			}
			//Group
			if (this.radioButton_ShowGroups.Checked || showAll)
			{
				if (!(ValidateUsersAndGroupsInListAllWindowsUsersAndGrous(DatawareHouseUserType.WindowsUsergroup)))
				{
					GetWindowsGroupsFromAD();
					AddUsersOrGroupsToAllWindowsUsersAndGroups(DatawareHouseUserType.WindowsUsergroup);
				}
			}
			//Users
			if (this.radioButton_ShowUsers.Checked || showAll)
			{
				if (!(ValidateUsersAndGroupsInListAllWindowsUsersAndGrous(DatawareHouseUserType.Windows)))
				{
					GetWindowsUsersFromAD();
					AddUsersOrGroupsToAllWindowsUsersAndGroups(DatawareHouseUserType.Windows);
				}
			}
		}

		/// <summary>
		/// _lstAllWindowsUsersAndGroups must be non-null here; foreach over null throws. The result
		/// is true when at least one entry has the type.
		/// </summary>
		private bool ValidateUsersAndGroupsInListAllWindowsUsersAndGrous(DatawareHouseUserType userType)
		{
			bool providedUserFound = false;
			foreach (object obj_loopVariable in _lstAllWindowsUsersAndGroups)
			{
				if (((IDataWarehouseUserInfo)obj_loopVariable).UserType == userType)
				{
					providedUserFound = true;
				}
			}
			return providedUserFound;
		}
		/// <summary>
		/// Reuses the state list unless it is null, empty or forced. A reload follows the radio
		/// buttons: users, groups, or users with groups appended, and the result is stored to
		/// state. Chosen logins are then removed from that possibly shared list. After that the
		/// chosen list itself is cleared, so the caller's ChosenWindowsUsers ends empty.
		/// </summary>
		private void BindAllWindowUsers(bool forceRefresh)
		{
			//Get all from logic 
			try
			{
				Functions.SetWaitCursor(this);
				_lstAllWindowsUsers = this._stateController.WindowsUserList;
				if (_lstAllWindowsUsers == null || (_lstAllWindowsUsers.Count == 0) || forceRefresh)
				{
					if (this.radioButton_ShowAll.Checked || this.radioButton_ShowUsers.Checked)
					{
						this._lstAllWindowsUsers = this._userLogic.GetWindowsUsers();

					}
					if (this.radioButton_ShowGroups.Checked)
					{
						this._lstAllWindowsUsers = this._userLogic.GetWindowsGroups();
					}
					if (this.radioButton_ShowAll.Checked)
					{
						IList winGroups = this._userLogic.GetWindowsGroups();
						foreach (IDataWarehouseUserInfo winGroup in winGroups)
						{
							_lstAllWindowsUsers.Add(winGroup);
						}
					}
					this._stateController.WindowsUserList = this._lstAllWindowsUsers;
				}
				//Remove alrady selected user and groups
				foreach (IDataWarehouseUserInfo user in _lstChosenWindowsUsers)
				{
					this.RemoveUser(_lstAllWindowsUsers, user);
				}
				this._lstChosenWindowsUsers.Clear();
				//Bind
				this.SetDataGridUsers(this.dgAllWindowsUsers, this._lstAllWindowsUsers, "WindowsUsers");
				Functions.SetNormalCursor(this);
			}
			catch (Exception)
			{
				Functions.SetNormalCursor(this);
				throw;
			}
		}
		private void SetDataGridUsers(DataGrid dataGrid, IList lstUsers, string dataTableName)
		{
			// The grid binds to the table named dataTableName, so the converter's table must carry
			// that name for the DataMember set below.
			DataSet dsAllWindowsUser = Functions.ConvertIListToDataSet(lstUsers, null, dataTableName);
			// Columns are renamed to the names GetDataGridUser looks up, and columns not meant for
			// display are dropped. Each step is skipped if the converter did not produce that
			// column.
			if (dsAllWindowsUser.Tables[0].Columns["LoginName"] != null)
			{
				dsAllWindowsUser.Tables[0].Columns["LoginName"].ColumnName = "Login";
			}
			if (dsAllWindowsUser.Tables[0].Columns["FullName"] != null)
			{
				dsAllWindowsUser.Tables[0].Columns["FullName"].ColumnName = "Navn";
			}
			if (dsAllWindowsUser.Tables[0].Columns["UserType"] != null)
			{
				dsAllWindowsUser.Tables[0].Columns["UserType"].ColumnName = "Brugertype";
			}
			if (dsAllWindowsUser.Tables[0].Columns["UserTypeTitle"] != null)
			{
				dsAllWindowsUser.Tables[0].Columns.Remove("UserTypeTitle");
			}
			if (dsAllWindowsUser.Tables[0].Columns["SQLServerInfo"] != null)
			{
				dsAllWindowsUser.Tables[0].Columns.Remove("SQLServerInfo");
			}
			if (dsAllWindowsUser.Tables[0].Columns["RolesString"] != null)
			{
				dsAllWindowsUser.Tables[0].Columns.Remove("RolesString");
			}
			// DataSource is set before DataMember so the member name resolves against the new
			// DataSet.
			dataGrid.DataSource = dsAllWindowsUser;
			dataGrid.DataMember = dataTableName;
			// The chosen grid gets wider columns than the available grid; this matches the
			// designer values.
			if (dataGrid.Name == "dgChosenWindowsUsers")
			{
				// Branching on the control's Name ties this to the designer names: renaming the
				// chosen grid would give it the narrower width.
				dataGrid.PreferredColumnWidth = 114;
			}
			else
			{
				dataGrid.PreferredColumnWidth = 105;
			}
		}
		/// <summary>
		/// Releases designer-created components only on an explicit dispose, then lets the base
		/// form release its controls.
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
		#region InitializeComponent
        /// <summary>
        /// Designer-generated layout. OK and Cancel set DialogResult, so either button closes the
        /// dialog with that result without a click handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButton_ShowGroups = new System.Windows.Forms.RadioButton();
            this.radioButton_ShowUsers = new System.Windows.Forms.RadioButton();
            this.radioButton_ShowAll = new System.Windows.Forms.RadioButton();
            this.btnRefreshUserList = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnRemoveUser = new System.Windows.Forms.Button();
            this.btnAddUser = new System.Windows.Forms.Button();
            this.dgChosenWindowsUsers = new System.Windows.Forms.DataGrid();
            this.dgAllWindowsUsers = new System.Windows.Forms.DataGrid();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgChosenWindowsUsers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgAllWindowsUsers)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(448, 416);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Annuller";
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(536, 416);
            this.btnOk.Name = "btnOk";
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.radioButton_ShowGroups);
            this.groupBox1.Controls.Add(this.radioButton_ShowUsers);
            this.groupBox1.Controls.Add(this.radioButton_ShowAll);
            this.groupBox1.Controls.Add(this.btnRefreshUserList);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.btnRemoveUser);
            this.groupBox1.Controls.Add(this.btnAddUser);
            this.groupBox1.Controls.Add(this.dgChosenWindowsUsers);
            this.groupBox1.Controls.Add(this.dgAllWindowsUsers);
            this.groupBox1.Location = new System.Drawing.Point(16, 16);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(600, 392);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Vælg windows-brugere";
            // 
            // radioButton_ShowGroups
            // 
            this.radioButton_ShowGroups.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.radioButton_ShowGroups.Checked = true;
            this.radioButton_ShowGroups.Location = new System.Drawing.Point(32, 328);
            this.radioButton_ShowGroups.Name = "radioButton_ShowGroups";
            this.radioButton_ShowGroups.Size = new System.Drawing.Size(72, 24);
            this.radioButton_ShowGroups.TabIndex = 27;
            this.radioButton_ShowGroups.TabStop = true;
            this.radioButton_ShowGroups.Text = "Grupper";
            this.radioButton_ShowGroups.CheckedChanged += new System.EventHandler(this.radioButton_ShowGroups_CheckedChanged);
            // 
            // radioButton_ShowUsers
            // 
            this.radioButton_ShowUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.radioButton_ShowUsers.Location = new System.Drawing.Point(120, 328);
            this.radioButton_ShowUsers.Name = "radioButton_ShowUsers";
            this.radioButton_ShowUsers.Size = new System.Drawing.Size(72, 24);
            this.radioButton_ShowUsers.TabIndex = 26;
            this.radioButton_ShowUsers.Text = "Brugere";
            this.radioButton_ShowUsers.CheckedChanged += new System.EventHandler(this.radioButton_ShowUsers_CheckedChanged);
            // 
            // radioButton_ShowAll
            // 
            this.radioButton_ShowAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.radioButton_ShowAll.Location = new System.Drawing.Point(208, 328);
            this.radioButton_ShowAll.Name = "radioButton_ShowAll";
            this.radioButton_ShowAll.Size = new System.Drawing.Size(48, 24);
            this.radioButton_ShowAll.TabIndex = 25;
            this.radioButton_ShowAll.Text = "Alle";
            this.radioButton_ShowAll.CheckedChanged += new System.EventHandler(this.radioButton_ShowAll_CheckedChanged);
            // 
            // btnRefreshUserList
            // 
            this.btnRefreshUserList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnRefreshUserList.Location = new System.Drawing.Point(24, 360);
            this.btnRefreshUserList.Name = "btnRefreshUserList";
            this.btnRefreshUserList.Size = new System.Drawing.Size(232, 23);
            this.btnRefreshUserList.TabIndex = 24;
            this.btnRefreshUserList.Text = "Opdater brugerliste";
            this.btnRefreshUserList.Click += new System.EventHandler(this.btnRefreshUserList_Click);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(24, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 16);
            this.label2.TabIndex = 23;
            this.label2.Text = "Windows brugere";
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Location = new System.Drawing.Point(344, 24);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 16);
            this.label1.TabIndex = 22;
            this.label1.Text = "Valgte brugere";
            // 
            // btnRemoveUser
            // 
            this.btnRemoveUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRemoveUser.Location = new System.Drawing.Point(270, 208);
            this.btnRemoveUser.Name = "btnRemoveUser";
            this.btnRemoveUser.Size = new System.Drawing.Size(58, 23);
            this.btnRemoveUser.TabIndex = 21;
            this.btnRemoveUser.Text = "<< Fjern";
            this.btnRemoveUser.Click += new System.EventHandler(this.btnRemoveUser_Click);
            // 
            // btnAddUser
            // 
            this.btnAddUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAddUser.Location = new System.Drawing.Point(270, 168);
            this.btnAddUser.Name = "btnAddUser";
            this.btnAddUser.Size = new System.Drawing.Size(58, 23);
            this.btnAddUser.TabIndex = 20;
            this.btnAddUser.Text = "Tilføj >>";
            this.btnAddUser.Click += new System.EventHandler(this.btnAddUser_Click);
            // 
            // dgChosenWindowsUsers
            // 
            this.dgChosenWindowsUsers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dgChosenWindowsUsers.DataMember = "";
            this.dgChosenWindowsUsers.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgChosenWindowsUsers.Location = new System.Drawing.Point(344, 48);
            this.dgChosenWindowsUsers.Name = "dgChosenWindowsUsers";
            this.dgChosenWindowsUsers.PreferredColumnWidth = 114;
            this.dgChosenWindowsUsers.ReadOnly = true;
            this.dgChosenWindowsUsers.RowHeadersVisible = false;
            this.dgChosenWindowsUsers.Size = new System.Drawing.Size(232, 280);
            this.dgChosenWindowsUsers.TabIndex = 19;
            // 
            // dgAllWindowsUsers
            // 
            this.dgAllWindowsUsers.AllowSorting = false;
            this.dgAllWindowsUsers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.dgAllWindowsUsers.DataMember = "";
            this.dgAllWindowsUsers.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgAllWindowsUsers.Location = new System.Drawing.Point(24, 48);
            this.dgAllWindowsUsers.Name = "dgAllWindowsUsers";
            this.dgAllWindowsUsers.PreferredColumnWidth = 105;
            this.dgAllWindowsUsers.ReadOnly = true;
            this.dgAllWindowsUsers.RowHeadersVisible = false;
            this.dgAllWindowsUsers.Size = new System.Drawing.Size(232, 280);
            this.dgAllWindowsUsers.TabIndex = 18;
            // 
            // ChooseWindowsUsersForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(632, 446);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChooseWindowsUsersForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Vælg Windows-brugere";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.ChooseWindowsUsersForm_Load);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgChosenWindowsUsers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgAllWindowsUsers)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
		
		private void btnRefreshUserList_Click(object sender, EventArgs e)
		{
			// Clearing the cache also empties the list held in the state controller when both
			// refer to the same list object, which they do after a non-empty state list was taken
			// over on load. BindFilteredUsers then finds every shown type missing, reloads it from
			// the directory and stores the list back in the state controller.
			_lstCachedUsersAndGroups.Clear();
			this.BindFilteredUsers();
		}
		/// <summary>
		/// CheckedChanged fires both for the button turning on and for the one turning off, so one
		/// switch rebinds twice.
		/// </summary>
		private void radioButton_ShowGroups_CheckedChanged(object sender, System.EventArgs e)
		{
			BindFilteredUsers();
		}
		private void radioButton_ShowUsers_CheckedChanged(object sender, System.EventArgs e)
		{
			// Every rebind reruns ValidateCache, so switching to a filter whose type is not yet
			// cached loads that type from the directory at that moment.
			BindFilteredUsers();
		}
		private void radioButton_ShowAll_CheckedChanged(object sender, System.EventArgs e)
		{
			// Under "Alle" both types must be present in the cache, so this switch can trigger one
			// or two directory loads.
			BindFilteredUsers();
		}
	}
}
