/*
 * Runs a wizard step in which Windows users and groups are picked from a directory list and each
 * chosen user gets roles through a checklist grid. StartDisplay reads the users and chosen plugins
 * from the shared state controller and collects default roles from the chosen modules. It then
 * binds a left grid of unchosen directory entries, filtered by the type radio buttons and the
 * search text and loaded through the user logic service when a type is missing, and a right grid
 * of chosen users. Role edits live only in the grid table until GetBoundChosenUsers copies them
 * onto the user objects, so the add, refresh and both child-form paths call it before the grid is
 * rebuilt. ValidateTermination and EndDisplay then check the users and write them back.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Domain;
using GARRORIO.Domain.InfoClasses;
using GARRORIO.Framework;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.InternalPlugins.Common;
using GARRORIO.Interface.Common;
using System.Collections.Generic;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.ServiceFacade;

namespace GARRORIO.InternalPlugins.InternalEndPlugin
{
    /// <summary>
    /// A wizard step that the framework drives through StartDisplay, ValidateTermination and
    /// EndDisplay. The state controller is the shared store between steps: the users, the chosen
    /// plugins and the cached directory list are read from it and written back to it.
    /// </summary>
    public class UserSetupDialog : GARRORIOBaseDialog, ILDVDialog
    {
        /// <summary>
        /// Holds the Windows-type users taken from the loaded UsersInfo at StartDisplay.
        /// btnAddUser_Click also appends each newly added user here.
        /// </summary>
        private IList _lstChosenWindowsUsers;
        /// <summary>
        /// Holds directory entries of both types after the search filter. UpdateCacheOnStart
        /// replaces it with a new filtered list on every bind.
        /// </summary>
        private IList _lstCachedUsersAndGroups = new ArrayList();
        /// <summary>
        /// Holds the roles offered in the checklist column. AttachRolesToUsers matches the grid
        /// text against the Title of each role in this list.
        /// </summary>
        private ArrayList _userRoleInfos;
        /// <summary>
        /// Holds the rows shown in the left grid: cached entries of the shown types, minus users
        /// already chosen.
        /// </summary>
        private IList _lstSourceFilteredUsersAndGroups = new ArrayList();
        /// <summary>
        /// Filled by ValidateListForFilteredUser and read by UpdateCacheFromAD. It lists the types
        /// that must be fetched from the directory.
        /// </summary>
        private IList _lstMissingUserTypes = new ArrayList();
        private Label label_Heading;
        private Label label_Explanation;
        private Button btnAdvanced;
        private Container components;
        private IStateController _stateController;
        /// <summary>
        /// Holds the chosen users of the wizard. After GetBoundChosenUsers, each object corresponds
        /// to one row of _tblChosenUsers, matched by login.
        /// </summary>
        private IUsersInfo _allLoadedUsersInfo;
        private IChosenPluginInfos _chosenPluginInfos;
        private IUserLogic _userLogic;
        /// <summary>
        /// Recreated on each BindChosenUsers call. GetBoundChosenUsers and VerifyRoleOnAllUsers
        /// read rows from it by column position.
        /// </summary>
        private DataTable _tblChosenUsers;
        private const char CONTROL_TEXT_DELIMITER = ',';
        private Button btnChooseSQLUsers;
        private GroupBox groupBox1;
        private RadioButton radioButton_ShowGroups;
        private RadioButton radioButton_ShowUsers;
        private RadioButton radioButton_ShowAll;
        private Button btnRefreshUserList;
        private Label label2;
        private Label label1;
        private Button btnRemoveUser;
        private Button btnAddUser;
        private DataGrid dgAllWindowsUsers;
        private DataGrid dgChosenUsers;

        /// <summary>
        /// Member values double as column ordinals in _tblChosenUsers, because
        /// CreateDataTableColumns adds one column per member in value order.
        /// </summary>
        enum UserColumn
        {
            Navn,
            Login,
            RolesString,
            Brugertype
        }

        /// <summary>
        /// Used both as the chosen-users table name and as the table style MappingName, which binds
        /// the style to the table.
        /// </summary>
        private const string MODULE_CHOSEN_USER_TABLE_NAME = "MODULE_CHOSEN_USER_TABLE_NAME";
        /// <summary>
        /// Each call to SortArrayList uses this comparer. The two sort buttons replace it; the
        /// default orders by type, name and login.
        /// </summary>
        private IComparer DWHUserInfoComparer = new IDataWarehouseUserInfoComparer();
        private Button btnRefreshUserListByName;
        private TextBox tbxFilter;
        private Label label3;
        private Label label4;
        private AdvancedUserSetupForm advancedUserSetupForm;
        private ChooseSQLUsersForm chooseSQLUsersForm;
        /// <summary>
        /// Holds the container the step was removed from while a child form is shown, so the Closed
        /// handlers can put the step back.
        /// </summary>
        private Control parentControl;
        private Button btnRefreshADList;

        /// <summary>
        /// The role list starts empty and is kept across StartDisplay calls, so roles defined in
        /// the advanced form survive later visits to the step.
        /// </summary>
        public UserSetupDialog(IStateController stateController)
        {
            InitializeComponent();

            _userRoleInfos = new ArrayList();
            _stateController = stateController;
            // The user logic is used for directory queries and for the default roles given to
            // newly added users.
            _userLogic = ServiceLocator.UserLogic();
        }

        public GARRORIODialogInfo GARRORIODialogInfo
        {
            // A new info object is built on each read, always with the same step title.
            get { return new GARRORIODialogInfo("Vælg brugere"); }
        }

        public void PreEndDisplay(GARRORIODialogDirection direction)
        {
        }

        /// <summary>
        /// Copies the grid roles onto the users and stores the users and plugin infos in the state
        /// controller. An unmatched grid row throws InvariantException from GetBoundChosenUsers.
        /// </summary>
        public void EndDisplay(GARRORIODialogDirection direction)
        {
            GetBoundData();
        }

        public void StartDisplay(GARRORIODialogDirection direction)
        {
            // A missing UsersInfo is replaced by an empty one, so the rest of the step can assume
            // it is not null.
            _allLoadedUsersInfo = _stateController.UsersInfo;
            if (_allLoadedUsersInfo == null)
            {
                _allLoadedUsersInfo = new UsersInfo();
            }
            // A chosen-users list separate from Users. Additions go to both lists, and removals go
            // to both by login.
            _lstChosenWindowsUsers = _allLoadedUsersInfo.GetSpecificTypeUsers(DatawareHouseUserType.Windows);
            _chosenPluginInfos = _stateController.ChosenPluginInfos;
            // Must run before BindData, because BindChosenUsers fills the role checklist from
            // _userRoleInfos.
            GetDistinctDefaultRolesListFromModules();
            BindData();
            // Must follow BindData, because RefreshLabel reads the DataSet that BindFilteredUsers
            // binds to the left grid.
            RefreshLabel();
        }

        /// <summary>
        /// Builds the union of default roles across all chosen modules, keyed by NativeRoleTitle.
        /// Roles already in _userRoleInfos are kept; only titles not yet present are appended, in
        /// order of first appearance. With modules giving [A,B] and [B,C] and an existing list [B],
        /// the result is [B,A,C].
        /// </summary>
        private void GetDistinctDefaultRolesListFromModules()
        {
            var nativeTitles = new ArrayList();
            foreach (ILDVPluginInfo pluginInfo in _chosenPluginInfos.ChosenPluginInfosAll)
            {
                foreach (ILDVPluginModuleInfo moduleInfo in pluginInfo.PluginModuleInfos)
                {
                    foreach (IRoleInfo roleInfo in moduleInfo.DefaultRoles)
                    {
                        if (!nativeTitles.Contains(roleInfo.NativeRoleTitle))
                        {
                            nativeTitles.Add(roleInfo.NativeRoleTitle);
}
}
}
}

            // li collects the titles already held, so calling StartDisplay again adds no duplicate
            // roles.
            var li = new ArrayList();
            foreach (IRoleInfo roleInfo2 in _userRoleInfos)
            {
                li.Add(roleInfo2.NativeRoleTitle);
            }

            foreach (string title in nativeTitles)
            {
                if (!li.Contains(title))
                {
                    // A role created here carries only the title. Any other role data is set in
                    // the advanced form.
                    IRoleInfo roleInfo = new RoleInfo(title);
                    _userRoleInfos.Add(roleInfo);
                }
            }

        }

        /// <summary>
        /// Reads the "Roller" column (index 2) of every row. With no rows it returns true; the
        /// zero-user case is caught separately in ValidateTermination.
        /// </summary>
        private bool VerifyRoleOnAllUsers()
        {
            bool valid = true;
            foreach (DataRow row in _tblChosenUsers.Rows)
            {
                if (!row.HasErrors)
                {
                    // A roles string of "" splits into one empty element, so the last test is what
                    // treats a user with no roles as invalid. Rows with errors are skipped and
                    // never fail the check.
                    string[] roles = row.ItemArray[2].ToString().Split(',');
                    if (roles == null || roles.Length == 0 || (roles.Length == 1 && roles[0]==""))
                    {
                        valid = false;
                    }
                }
            }
            return valid;
        }

        public bool ValidateTermination(GARRORIODialogDirection direction)
        {
            bool validated = false;
            string dialogMessage = "Valgte brugere ikke godkendt";
            // Zero chosen users fails only a forward move; the Backwards branch below overrides
            // it.
            if (_allLoadedUsersInfo.Users.Count < 1)
            {
                validated = false;
                dialogMessage = "Du skal vælge mindst én bruger";
            }
            else
            {
                validated = true;
            }

            if (direction == GARRORIODialogDirection.Backwards)
            {
                validated = true;
            }

            // Only a forward move with zero users reaches this point with validated false, so the
            // box always shows the at-least-one-user text.
            if (!validated)
            {
                Functions.ShowMessageBox(this, dialogMessage, "Valgte brugere ikke godkendt", MessageBoxIcon.Exclamation);
            }
            // The role check runs after the direction override, so even a backwards move is
            // refused while any user lacks a role.
            if(!VerifyRoleOnAllUsers())
            {
                validated = false;
                Functions.ShowMessageBox(this, "Alle brugere har ikke fået tildelt mindst én rolle", "Roller mangler", MessageBoxIcon.Exclamation);
            }

            // A forward move with zero users that also fails the role check shows two message
            // boxes in turn.
            return validated;
        }

        private void GetBoundData()
        {
            GetBoundChosenUsers();
            // The same UsersInfo object read at StartDisplay goes back, now with roles rebuilt
            // from the grid.
            _stateController.UsersInfo = _allLoadedUsersInfo;
            _stateController.ChosenPluginInfos = _chosenPluginInfos;
        }

        private void GetBoundChosenUsers()
        {
            // Roles are cleared on every user and then rebuilt from the grid, so the grid text is
            // the only source of roles after this runs. A user with no grid row ends with no
            // roles.
            foreach (IDataWarehouseUserInfo user in _allLoadedUsersInfo.Users)
            {
                user.Roles.Clear();
            }
            foreach (DataRow row in _tblChosenUsers.Rows)
            {
                if (!row.HasErrors)
                {
                    // Column 1 is "Login", by the column order fixed in CreateDataTableColumns.
                    string login = row.ItemArray[1].ToString();
                    IDataWarehouseUserInfo user = GetUser(_allLoadedUsersInfo.Users, login);
                    if (user != null)
                    {
                        // AttachRolesToUsers returns the same object it was given, so this
                        // assignment does not change which user is updated.
                        user = AttachRolesToUsers(row, user);
                    }
                    else
                    {
                        // Every grid row must match a loaded user by exact login; a row without
                        // one aborts the write-back with InvariantException.
                        throw new InvariantException("Kunne ikke finde den valgte bruger med loginnavn \"" + login + "\".");
                    }
                }
            }
        }

        /// <summary>
        /// The outer loop runs over _userRoleInfos, so roles are added in that list's order, not in
        /// the text's order. For the text "Writer,Reader" and roles [Reader, Writer, Admin], Reader
        /// is added before Writer. A title written twice in the text is added twice.
        /// </summary>
        private IDataWarehouseUserInfo AttachRolesToUsers(DataRow row, IDataWarehouseUserInfo dataWarehouseUserInfo)
        {
            foreach (IRoleInfo roleInfo in _userRoleInfos)
            {
                // Roles are split on ',' with no trimming, so a role attaches only when its text
                // equals the role Title exactly; " Reader" with a leading space matches nothing.
                string rollesString = row.ItemArray[2].ToString();
                foreach (string role in rollesString.Split(','))
                {
                    if (role == roleInfo.Title)
                    {
                        dataWarehouseUserInfo.Roles.Add(roleInfo);  
                    }
                }
            }
            return dataWarehouseUserInfo;
        }

        /// <summary>
        /// The order matters. The cache is prepared first, the left grid is filtered from that
        /// cache, and the chosen grid is rebuilt last from _allLoadedUsersInfo.
        /// </summary>
        private void BindData()
        {
            UpdateCacheOnStart();
            BindFilteredUsers();
            BindChosenUsers();
        }

        /// <summary>
        /// Returns the first entry whose login equals the given one exactly, with case counting, or
        /// null when none does.
        /// </summary>
        private IDataWarehouseUserInfo GetUser(IList lstUsers, string login)
        {
            foreach (IDataWarehouseUserInfo user in lstUsers)
            {
                if (user.LoginName == login)
                {
                    return user;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the list entry by login and the table row by position. The two are independent,
        /// so the caller must pass the index of the row for the same user.
        /// </summary>
        private void RemoveDataGridUser(IList lstUser, IDataWarehouseUserInfo userToRemove, DataTable dataTable, int index)
        {
            RemoveUser(lstUser, userToRemove);
            dataTable.Rows.RemoveAt(index);

        }

        /// <summary>
        /// Same as the overload above, but the row comes from the first table of the grid's DataSet
        /// at the grid's current row.
        /// </summary>
        private void RemoveDataGridUser(IList lstUser, IDataWarehouseUserInfo userToRemove, DataGrid dataGrid)
        {
            RemoveUser(lstUser, userToRemove);
            (dataGrid.DataSource as DataSet).Tables[0].Rows.RemoveAt(dataGrid.CurrentRowIndex);

        }

        /// <summary>
        /// Builds a new user object from the row, with type, login and name only. Its roles are not
        /// read, and it is not the object held in _allLoadedUsersInfo.
        /// </summary>
        private IDataWarehouseUserInfo GetChosenUser(int index)
        {
            DataRow row = (dgChosenUsers.DataSource as DataTable).Rows[index];
            // The chosen-users table stores the type as text, so it is parsed back; text that is
            // not an enum member name makes Enum.Parse throw ArgumentException.
            string userType = row["Brugertype"].ToString();
            IDataWarehouseUserInfo dataWarehouseUserInfo = new DataWarehouseUserInfo(
                (DatawareHouseUserType)DatawareHouseUserType.Parse(typeof(DatawareHouseUserType), userType)
                );

            // Columns are looked up by name here, so renaming "Login" or "Navn" in
            // CreateDataTableColumns would give IndexOf -1 and the row indexer would throw.
            dataWarehouseUserInfo.LoginName = row[row.Table.Columns.IndexOf("Login")].ToString();
            dataWarehouseUserInfo.FullName = row[row.Table.Columns.IndexOf("Navn")].ToString();
            return dataWarehouseUserInfo;
        }

        /// <summary>
        /// A new table on each call discards any unsaved grid edits, so callers that need them run
        /// GetBoundChosenUsers first. The style is built after the columns exist, because
        /// CreateDataTableStyles loops over them.
        /// </summary>
        private void BindChosenUsers()
        {
            _tblChosenUsers = new DataTable(MODULE_CHOSEN_USER_TABLE_NAME);
            CreateDataTableColumns();
            AddChosenUsersToTable();
            DataGridTableStyle tableStyle = CreateDataTableStyles();
            // Clearing first leaves only the style just built for this table name.
            dgChosenUsers.TableStyles.Clear();
            dgChosenUsers.TableStyles.Add((tableStyle));
            dgChosenUsers.DataSource = _tblChosenUsers;
        }


        private void CreateDataTableColumns()
        {
            // Columns are added in UserColumn order, so each column's ordinal equals its enum
            // value: Navn=0, Login=1, Roller=2, Brugertype=3. ItemArray[1] and ItemArray[2]
            // elsewhere depend on this order.
            int totalNumCols = Enum.GetValues(typeof(UserColumn)).GetLength(0);
            for (int counter = 0; counter < totalNumCols; counter++)
            {
                DataColumn dataColumn;
                if (counter == (int)UserColumn.Login)
                {
                    dataColumn = new DataColumn();
                    dataColumn.ColumnName = "Login";
                    dataColumn.DataType = typeof(string);
                    dataColumn.DefaultValue = "";
                    // Login is the one column that rejects null. Its default "" applies when no
                    // value is given.
                    dataColumn.AllowDBNull = false;
                    _tblChosenUsers.Columns.Add((dataColumn));                   
                }
                if (counter == (int)UserColumn.Navn)
                {
                    dataColumn = new DataColumn();
                    dataColumn.ColumnName = "Navn";
                    dataColumn.DataType = typeof(string);
                    dataColumn.DefaultValue = "";
                    dataColumn.AllowDBNull = true;
                    _tblChosenUsers.Columns.Add((dataColumn));
                }
                if (counter == (int)UserColumn.Brugertype)
                {
                    dataColumn = new DataColumn();
                    dataColumn.ColumnName = "Brugertype"; 
                    dataColumn.DataType = typeof(string);
                    dataColumn.DefaultValue = ""; 
                    dataColumn.AllowDBNull = true;
                    _tblChosenUsers.Columns.Add((dataColumn)); 
                }
                if (counter == (int)UserColumn.RolesString)
                {
                    dataColumn = new DataColumn();
                    // This column is named "Roller" although its enum member is RolesString; every
                    // other lookup reaches it by index 2, never by name.
                    dataColumn.ColumnName = "Roller";
                    dataColumn.DataType = typeof(string);
                    dataColumn.DefaultValue = ""; 
                    dataColumn.AllowDBNull = true;
                    _tblChosenUsers.Columns.Add((dataColumn)); 
                }
            }
        }

        /// <summary>
        /// Builds one column style per table column. Column 2 hosts the role checklist control; the
        /// others are plain text columns 80 pixels wide.
        /// </summary>
        private DataGridTableStyle CreateDataTableStyles()
        {
            DataGridTableStyle tableStyle = new DataGridTableStyle();
            // The style is applied only when MappingName equals the bound table's name, so it must
            // stay MODULE_CHOSEN_USER_TABLE_NAME.
            tableStyle.MappingName = MODULE_CHOSEN_USER_TABLE_NAME;
            DataGridColumnStyle columnStyle = null;
            for (int counter = 0; counter < _tblChosenUsers.Columns.Count; counter++)
            {
                if (counter == (int)UserColumn.RolesString)
                {
                    TextBoxCheckedListBoxOpen checkedListBoxOpen = new TextBoxCheckedListBoxOpen();
                    
                    checkedListBoxOpen.Height = 16;
                    
                    checkedListBoxOpen.BackColor = SystemColors.Window;
                    //Open knap
                    checkedListBoxOpen.button_Open.Size = new System.Drawing.Size(20, 16);
                    // The text box starts at x 2 and is 172 wide, ending at 174. The 20-pixel
                    // button at x 178 sits just to its right, with a 4-pixel gap.
                    checkedListBoxOpen.button_Open.Location = new Point(178, 0);
                    //Textbox
                    checkedListBoxOpen.textBox1.Location = new System.Drawing.Point(2, 2);
                    checkedListBoxOpen.textBox1.ReadOnly = true;
                    checkedListBoxOpen.textBox1.BackColor = Color.White;
                    checkedListBoxOpen.textBox1.Size = new System.Drawing.Size(172, 14);
                    checkedListBoxOpen.textBox1.BorderStyle = BorderStyle.None;
                    
                    checkedListBoxOpen.GetUserCheckedListBoxForm.GetCheckedListBox.CheckOnClick = true;
                    // Every role in _userRoleInfos is offered unchecked; per-row checks come from
                    // the cell value.
                    BindRoles(checkedListBoxOpen.GetUserCheckedListBoxForm.GetCheckedListBox);

                    columnStyle = new ControlDataGridColumn(checkedListBoxOpen);
                    // Keeps the hosted control the same width as its column when the user resizes
                    // the column.
                    columnStyle.WidthChanged += new EventHandler(dataGridColumnStyle_WidthChanged);
                    ((ControlDataGridColumn)columnStyle).Control.Width = 145;
                    columnStyle.Width =  ((ControlDataGridColumn)columnStyle).Control.Width;
                }
                else
                {
                    columnStyle = new DataGridTextBoxColumn();
                    columnStyle.Width = 80; 
                }
                // The header shows the column name, so the roles column is titled "Roller".
                columnStyle.HeaderText = _tblChosenUsers.Columns[counter].ColumnName;
                // MappingName links each column style to its data column by name. A style whose
                // name matches no column is not shown.
                columnStyle.MappingName =_tblChosenUsers.Columns[counter].ColumnName;
                tableStyle.GridColumnStyles.Add((columnStyle));
            }
            // Copies the grid's setting, which the designer sets to false.
            tableStyle.AllowSorting = dgChosenUsers.AllowSorting;
            return tableStyle;
        }

        /// <summary>
        /// Only ControlDataGridColumn senders are handled; for any other sender the event does
        /// nothing.
        /// </summary>
        private void dataGridColumnStyle_WidthChanged(object sender, EventArgs e)
        {

            if (sender is ControlDataGridColumn)
            {
                (sender as ControlDataGridColumn).Control.Width = (sender as ControlDataGridColumn).Width;
            }
        }

        /// <summary>
        /// Every role becomes an unchecked item that holds the IRoleInfo object itself. Clearing
        /// SelectedItem leaves no item highlighted.
        /// </summary>
        private void BindRoles(CheckedListBox checkedListBox)
        {
            checkedListBox.Items.Clear();
            foreach(IRoleInfo roleInfo in _userRoleInfos)
            {
                checkedListBox.Items.Add(roleInfo, false);
            }
            checkedListBox.SelectedItem = null;
        }

        /// <summary>
        /// Users is sorted in place with the current comparer before rows are added, so the grid
        /// rows follow the list order. The sort needs Users to be an ArrayList.
        /// </summary>
        private void AddChosenUsersToTable()
        {
            if (_allLoadedUsersInfo.Users != null)
            {
                SortArrayList(_allLoadedUsersInfo.Users);
                foreach (IDataWarehouseUserInfo userInfo in _allLoadedUsersInfo.Users)
                {
                    DataRow dataRow = _tblChosenUsers.NewRow();
                    dataRow[(int)UserColumn.Login] = userInfo.LoginName;
                    dataRow[(int)UserColumn.Navn] = userInfo.FullName;
                    // Stored as text. GetChosenUser parses it back with Enum.Parse when a row is
                    // read or removed.
                    dataRow[(int)UserColumn.Brugertype] = userInfo.UserTypeTitle.ToString();                    
                    // This text is what VerifyRoleOnAllUsers checks and what AttachRolesToUsers
                    // splits on ',' to match role titles.
                    dataRow[(int)UserColumn.RolesString] = userInfo.RolesString;
                    _tblChosenUsers.Rows.Add(dataRow);
                }
            }
        }

        /// <summary>
        /// Wired to Load in InitializeComponent; it does nothing.
        /// </summary>
        private void UserSetupDialog_Load(object sender, EventArgs e)
        {
       
        }

        /// <summary>
        /// The search text is applied to the cache on every bind. With filter "an", an entry named
        /// "Anna" or with login "jan" is kept, and "Bo" with login "b2" is dropped.
        /// </summary>
        private void UpdateCacheOnStart()
        {
            // A non-empty cached list in the state controller is used first, so the directory is
            // queried only when the types shown are missing.
            IList storedCache = _stateController.WindowsUserList;
            if (storedCache != null && storedCache.Count > 0)
            {
                _lstCachedUsersAndGroups = storedCache;
            }
            ArrayList newList = new ArrayList();
            // The cast requires the cache to be an ArrayList. Matching is a case-insensitive
            // substring test on full name or login; an empty filter matches every entry because
            // IndexOf("") returns 0.
            foreach (IDataWarehouseUserInfo userInfo in (ArrayList)_lstCachedUsersAndGroups)
            {
                if(userInfo.FullName.ToLower().IndexOf(tbxFilter.Text.ToLower()) > -1 ||
                   userInfo.LoginName.ToLower().IndexOf(tbxFilter.Text.ToLower()) > -1
                    )
                {
                    newList.Add(userInfo);
                }
            }
            // The local cache now holds only the filtered entries. Entries outside the filter are
            // gone from it until it is refilled.
            _lstCachedUsersAndGroups = newList;
            SortArrayList(_lstCachedUsersAndGroups);
            ValidateCache();
          
        }

        private void ValidateCache()
        {
            // ValidateListForFilteredUser fills _lstMissingUserTypes as a side effect, and
            // UpdateCacheFromAD reads it, so the two calls must stay in this order.
            if (!ValidateListForFilteredUser(_lstCachedUsersAndGroups))
            {
                UpdateCacheFromAD();
                SortArrayList(_lstCachedUsersAndGroups);
                // The reloaded list is stored back so later steps and refreshes reuse it instead
                // of querying again.
                _stateController.WindowsUserList = _lstCachedUsersAndGroups;
            }
        }

        /// <summary>
        /// Appends the fetched entries to the current cache without checking for logins already
        /// present. Only the types recorded as missing are fetched.
        /// </summary>
        private void UpdateCacheFromAD()
        {

            foreach (DatawareHouseUserType type in _lstMissingUserTypes)
            {
                LoadUserTypeFromAD(type);
            }
        }

        /// <summary>
        /// Windows fetches users, and WindowsGroup fetches groups. The results are appended to the
        /// local cache.
        /// </summary>
        private void LoadUserTypeFromAD(DatawareHouseUserType userType)
        {
            // Any other type leaves the list empty and adds nothing to the cache.
            IList list = new ArrayList();
            if (userType == DatawareHouseUserType.Windows)
            {
                list = _userLogic.GetWindowsUsers();
            }
            if (userType == DatawareHouseUserType.WindowsGroup)
            {
                list = _userLogic.GetWindowsGroups();
            }

            // Each returned item is cast to IDataWarehouseUserInfo; an item of any other type
            // throws InvalidCastException.
            foreach(IDataWarehouseUserInfo userInfo in list)
            {
                _lstCachedUsersAndGroups.Add(userInfo);
            }

        }

        /// <summary>
        /// Returns whether the list already holds entries of each type the selected radio button
        /// shows, and records each missing type. Exactly one radio button is checked, so only one
        /// branch takes effect.
        /// </summary>
        private bool ValidateListForFilteredUser(IList list)
        {
            // Stays false unless the branch for the checked radio button sets it.
            bool valid = false;
            _lstMissingUserTypes.Clear();
            // Both types are checked every time, whichever radio button is selected.
            bool validatedWindowsUser = ValidateUserInList(list, DatawareHouseUserType.Windows);
            bool validatedWindowsGroup = ValidateUserInList(list, DatawareHouseUserType.WindowsGroup);
           

            if (radioButton_ShowAll.Checked)
            {
                if (validatedWindowsUser && validatedWindowsGroup)
                {
                    valid = true;
                }
                if (!validatedWindowsUser)
                {
                    _lstMissingUserTypes.Add(DatawareHouseUserType.Windows);
                }
                if (!validatedWindowsGroup)
                {
                    _lstMissingUserTypes.Add(DatawareHouseUserType.WindowsGroup);
                }

            }
            if (radioButton_ShowGroups.Checked)
            {
                valid = validatedWindowsGroup;
                if (!validatedWindowsGroup)
                {
                    _lstMissingUserTypes.Add(DatawareHouseUserType.WindowsGroup);
                }
            }
            if (radioButton_ShowUsers.Checked)
            {
                valid = validatedWindowsUser;
                if (!validatedWindowsUser)
                {
                    _lstMissingUserTypes.Add(DatawareHouseUserType.Windows);
                }
            }

            return valid;
        }

        /// <summary>
        /// Returns true when at least one entry has the given type. An empty list returns false, so
        /// an empty cache always counts as missing the requested types.
        /// </summary>
        private bool ValidateUserInList(IList list, DatawareHouseUserType userType)
        {
            bool valid = false;
            if (valid == false && list.Count >= 1)
            {
                foreach (IDataWarehouseUserInfo user in list)
                {
                    if (user.UserType == userType)
                    {
                        valid = true;
                    }
                }
            }
            return valid;
        }

        /// <summary>
        /// Shows the role definition form in place of this step. The form receives the role list
        /// and the chosen plugins; the results are read back in advancedUserSetupForm_Closed.
        /// </summary>
        private void btnAdvanced_Click(object sender, EventArgs e)
        {
            try
            {
                advancedUserSetupForm = new AdvancedUserSetupForm();
                advancedUserSetupForm.Roles = _userRoleInfos;

                advancedUserSetupForm.ChosenPlugins = _chosenPluginInfos.ChosenPluginInfosAll;
                Functions.SetNormalCursor(ParentForm);

                // A form can be added to another control's Controls only when TopLevel is false.
                // Docking makes it fill the container the step leaves.
                advancedUserSetupForm.TopLevel = false;
                advancedUserSetupForm.FormBorderStyle = FormBorderStyle.None;
                advancedUserSetupForm.Dock = DockStyle.Fill;
                advancedUserSetupForm.Visible = true;
                // A new form and a new handler are created on each click, so each form raises its
                // own Closed event once.
                advancedUserSetupForm.Closed += new EventHandler(advancedUserSetupForm_Closed);
                // The step swaps itself for the hosted form inside the same container;
                // parentControl remembers that container so the Closed handler can swap back.
                foreach (Control control in ParentForm.Controls)
                {
                    if (control.Controls.IndexOf(this) > -1)
                    {
                        parentControl = control;
                        control.Controls.Remove(this);
                        control.Controls.Add(advancedUserSetupForm);
                    }
                }
            }
            catch (Exception ex)
            {
                Functions.SetNormalCursor(ParentForm);
                Functions.ShowMessageBox(ex);
            }
        }

        private void advancedUserSetupForm_Closed(object sender, EventArgs e)
        {
            if (advancedUserSetupForm.DialogResult != DialogResult.Cancel)
            {
                // Grid roles are written back while _userRoleInfos still holds the old role
                // objects, because AttachRolesToUsers matches against that list; replacing the
                // list first would drop roles that were renamed or removed.
                GetBoundChosenUsers();
                // The casts require the form to return an ArrayList of roles and a PluginInfoList
                // of plugins.
                _userRoleInfos = (ArrayList)advancedUserSetupForm.Roles;
                _chosenPluginInfos.ChosenPluginInfosAll = (PluginInfoList)advancedUserSetupForm.ChosenPlugins;
                // Rebuilding the grid refills the checklist from the new role list and the row
                // texts from the user objects updated just before.
                BindChosenUsers();
            }
            // Runs on both OK and Cancel, so the step is always restored to its container.
            parentControl.Controls.Remove(advancedUserSetupForm);
            parentControl.Controls.Add(this);
        }

        private void btnChooseSQLUsers_Click(object sender, EventArgs e)
        {
            try
            {
                Functions.SetWaitCursor(ParentForm);

                // Grid edits are saved to the user objects before the SQL user form receives them,
                // so roles changed in the grid are not lost.
                GetBoundChosenUsers();

                // The form receives the state controller, the users, the chosen plugins and the
                // current roles.
                chooseSQLUsersForm = new ChooseSQLUsersForm(_stateController, _allLoadedUsersInfo, _chosenPluginInfos, _userRoleInfos);
                
                Functions.SetNormalCursor(ParentForm);

                chooseSQLUsersForm.TopLevel = false;
                chooseSQLUsersForm.FormBorderStyle = FormBorderStyle.None;
                chooseSQLUsersForm.Dock = DockStyle.Fill;
                chooseSQLUsersForm.Visible = true;
                // On close, ChooseSQLUsersForm_Closed rebinds the grid unless the form was
                // cancelled, then restores the step.
                chooseSQLUsersForm.Closed += new EventHandler(ChooseSQLUsersForm_Closed);
                foreach (Control control in ParentForm.Controls)
                {
                    if (control.Controls.IndexOf(this) > -1)
                    {
                        parentControl = control;
                        control.Controls.Remove(this);
                        control.Controls.Add(chooseSQLUsersForm);
                    }
                }
            }
            catch (Exception ex)
            {
                Functions.SetNormalCursor(ParentForm);
                Functions.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// On any result but Cancel, the chosen grid is rebuilt from _allLoadedUsersInfo, so it
        /// shows that object's users as they stand when the form closes. On Cancel the grid is left
        /// as it was.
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
        /// Compares logins exactly against each chosen grid row. Every row passes through
        /// GetChosenUser, so a row whose type text does not parse throws before a later match is
        /// found.
        /// </summary>
        private bool ChosenUserExists(IDataWarehouseUserInfo userToFind)
        {

            IDataWarehouseUserInfo user = null;

            for (int counter = 0; counter < (dgChosenUsers.DataSource as DataTable).Rows.Count; counter++)
            {
                user = GetChosenUser(counter);
                if (userToFind.LoginName == user.LoginName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// An entry that is not an IDataWarehouseUserInfo makes the as cast yield null, and the
        /// LoginName access then throws.
        /// </summary>
        private static void RemoveUser(IList lstUser, IDataWarehouseUserInfo userToRemove)
        {

            int index = -1;

            // Only the first entry with a matching login is removed; a missing login leaves the
            // list unchanged.
            for (int counter = 0; (index == -1 && counter < lstUser.Count); counter++)
            {
                if ((lstUser[counter] as IDataWarehouseUserInfo).LoginName == userToRemove.LoginName)
                {
                    index = counter;
                }
            }

            if (index > -1)
            {
                lstUser.RemoveAt(index);
            }

        }

        #region Windows Form Designer generated code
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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserSetupDialog));
            this.label_Heading = new System.Windows.Forms.Label();
            this.label_Explanation = new System.Windows.Forms.Label();
            this.btnChooseSQLUsers = new System.Windows.Forms.Button();
            this.btnAdvanced = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.btnRefreshADList = new System.Windows.Forms.Button();
            this.tbxFilter = new System.Windows.Forms.TextBox();
            this.btnRefreshUserListByName = new System.Windows.Forms.Button();
            this.dgChosenUsers = new System.Windows.Forms.DataGrid();
            this.radioButton_ShowGroups = new System.Windows.Forms.RadioButton();
            this.radioButton_ShowUsers = new System.Windows.Forms.RadioButton();
            this.radioButton_ShowAll = new System.Windows.Forms.RadioButton();
            this.btnRefreshUserList = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnRemoveUser = new System.Windows.Forms.Button();
            this.btnAddUser = new System.Windows.Forms.Button();
            this.dgAllWindowsUsers = new System.Windows.Forms.DataGrid();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgChosenUsers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgAllWindowsUsers)).BeginInit();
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
            this.label_Explanation.Text = "Vælg de brugere, der skal have læseadgang til Datavarehuset. Der kan både vælges" +
    " SQL-brugere og Windowsdomain-brugere";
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
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.btnRefreshADList);
            this.groupBox1.Controls.Add(this.tbxFilter);
            this.groupBox1.Controls.Add(this.btnRefreshUserListByName);
            this.groupBox1.Controls.Add(this.dgChosenUsers);
            this.groupBox1.Controls.Add(this.radioButton_ShowGroups);
            this.groupBox1.Controls.Add(this.radioButton_ShowUsers);
            this.groupBox1.Controls.Add(this.radioButton_ShowAll);
            this.groupBox1.Controls.Add(this.btnRefreshUserList);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.btnRemoveUser);
            this.groupBox1.Controls.Add(this.btnAddUser);
            this.groupBox1.Controls.Add(this.dgAllWindowsUsers);
            this.groupBox1.Controls.Add(this.btnAdvanced);
            this.groupBox1.Controls.Add(this.btnChooseSQLUsers);
            this.groupBox1.Location = new System.Drawing.Point(16, 88);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(760, 352);
            this.groupBox1.TabIndex = 14;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Vælg windows-brugere";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(66, 27);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(80, 16);
            this.label4.TabIndex = 11;
            this.label4.Text = "S&ortering efter";
            this.label4.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label3.Location = new System.Drawing.Point(16, 320);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(26, 20);
            this.label3.TabIndex = 1;
            this.label3.Text = "&Søg";
            // 
            // btnRefreshADList
            // 
            this.btnRefreshADList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnRefreshADList.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnRefreshADList.BackgroundImage")));
            this.btnRefreshADList.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnRefreshADList.Location = new System.Drawing.Point(232, 320);
            this.btnRefreshADList.Name = "btnRefreshADList";
            this.btnRefreshADList.Size = new System.Drawing.Size(20, 20);
            this.btnRefreshADList.TabIndex = 3;
            this.btnRefreshADList.Click += new System.EventHandler(this.btnRefreshADList_Click);
            // 
            // tbxFilter
            // 
            this.tbxFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.tbxFilter.Location = new System.Drawing.Point(48, 320);
            this.tbxFilter.Name = "tbxFilter";
            this.tbxFilter.Size = new System.Drawing.Size(184, 20);
            this.tbxFilter.TabIndex = 2;
            this.tbxFilter.MaxLength = 256;
            // 
            // btnRefreshUserListByName
            // 
            this.btnRefreshUserListByName.Enabled = false;
            this.btnRefreshUserListByName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRefreshUserListByName.Image = ((System.Drawing.Image)(resources.GetObject("btnRefreshUserListByName.Image")));
            this.btnRefreshUserListByName.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnRefreshUserListByName.Location = new System.Drawing.Point(208, 24);
            this.btnRefreshUserListByName.Name = "btnRefreshUserListByName";
            this.btnRefreshUserListByName.Size = new System.Drawing.Size(56, 23);
            this.btnRefreshUserListByName.TabIndex = 14;
            this.btnRefreshUserListByName.Text = "&Navn";
            this.btnRefreshUserListByName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnRefreshUserListByName.Click += new System.EventHandler(this.btnRefreshUserListByName_Click);
            // 
            // dgChosenUsers
            // 
            this.dgChosenUsers.AllowNavigation = false;
            this.dgChosenUsers.AllowSorting = false;
            this.dgChosenUsers.CaptionVisible = false;
            this.dgChosenUsers.DataMember = "";
            this.dgChosenUsers.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgChosenUsers.Location = new System.Drawing.Point(336, 40);
            this.dgChosenUsers.Name = "dgChosenUsers";
            this.dgChosenUsers.ParentRowsVisible = false;
            this.dgChosenUsers.ReadOnly = true;
            this.dgChosenUsers.RowHeadersVisible = false;
            this.dgChosenUsers.Size = new System.Drawing.Size(416, 264);
            this.dgChosenUsers.TabIndex = 16;
            // 
            // radioButton_ShowGroups
            // 
            this.radioButton_ShowGroups.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.radioButton_ShowGroups.Checked = true;
            this.radioButton_ShowGroups.Location = new System.Drawing.Point(19, 270);
            this.radioButton_ShowGroups.Name = "radioButton_ShowGroups";
            this.radioButton_ShowGroups.Size = new System.Drawing.Size(72, 20);
            this.radioButton_ShowGroups.TabIndex = 6;
            this.radioButton_ShowGroups.TabStop = true;
            this.radioButton_ShowGroups.Text = "&Grupper";
            this.radioButton_ShowGroups.CheckedChanged += new System.EventHandler(this.radioButton_ShowGroups_CheckedChanged);
            // 
            // radioButton_ShowUsers
            // 
            this.radioButton_ShowUsers.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.radioButton_ShowUsers.Location = new System.Drawing.Point(107, 270);
            this.radioButton_ShowUsers.Name = "radioButton_ShowUsers";
            this.radioButton_ShowUsers.Size = new System.Drawing.Size(72, 20);
            this.radioButton_ShowUsers.TabIndex = 7;
            this.radioButton_ShowUsers.Text = "&Brugere";
            this.radioButton_ShowUsers.CheckedChanged += new System.EventHandler(this.radioButton_ShowUsers_CheckedChanged);
            // 
            // radioButton_ShowAll
            // 
            this.radioButton_ShowAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.radioButton_ShowAll.Location = new System.Drawing.Point(195, 270);
            this.radioButton_ShowAll.Name = "radioButton_ShowAll";
            this.radioButton_ShowAll.Size = new System.Drawing.Size(48, 20);
            this.radioButton_ShowAll.TabIndex = 8;
            this.radioButton_ShowAll.Text = "&Alle";
            this.radioButton_ShowAll.CheckedChanged += new System.EventHandler(this.radioButton_ShowAll_CheckedChanged);
            // 
            // btnRefreshUserList
            // 
            this.btnRefreshUserList.BackColor = System.Drawing.SystemColors.Control;
            this.btnRefreshUserList.Image = ((System.Drawing.Image)(resources.GetObject("btnRefreshUserList.Image")));
            this.btnRefreshUserList.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnRefreshUserList.Location = new System.Drawing.Point(152, 24);
            this.btnRefreshUserList.Name = "btnRefreshUserList";
            this.btnRefreshUserList.Size = new System.Drawing.Size(56, 23);
            this.btnRefreshUserList.TabIndex = 13;
            this.btnRefreshUserList.Text = "&Login";
            this.btnRefreshUserList.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnRefreshUserList.UseVisualStyleBackColor = false;
            this.btnRefreshUserList.Click += new System.EventHandler(this.btnRefreshUserList_Click);
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label2.Location = new System.Drawing.Point(16, 296);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(248, 16);
            this.label2.TabIndex = 0;
            this.label2.Text = "0 grupper";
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
            this.btnRemoveUser.Location = new System.Drawing.Point(270, 168);
            this.btnRemoveUser.Name = "btnRemoveUser";
            this.btnRemoveUser.Size = new System.Drawing.Size(58, 23);
            this.btnRemoveUser.TabIndex = 5;
            this.btnRemoveUser.Text = "<< &Fjern";
            this.btnRemoveUser.Click += new System.EventHandler(this.btnRemoveUser_Click);
            // 
            // btnAddUser
            // 
            this.btnAddUser.Location = new System.Drawing.Point(270, 128);
            this.btnAddUser.Name = "btnAddUser";
            this.btnAddUser.Size = new System.Drawing.Size(58, 23);
            this.btnAddUser.TabIndex = 4;
            this.btnAddUser.Text = "&Tilføj >>";
            this.btnAddUser.Click += new System.EventHandler(this.btnAddUser_Click);
            // 
            // dgAllWindowsUsers
            // 
            this.dgAllWindowsUsers.AllowSorting = false;
            this.dgAllWindowsUsers.CaptionVisible = false;
            this.dgAllWindowsUsers.DataMember = "";
            this.dgAllWindowsUsers.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.dgAllWindowsUsers.Location = new System.Drawing.Point(16, 48);
            this.dgAllWindowsUsers.Name = "dgAllWindowsUsers";
            this.dgAllWindowsUsers.PreferredColumnWidth = 105;
            this.dgAllWindowsUsers.ReadOnly = true;
            this.dgAllWindowsUsers.RowHeadersVisible = false;
            this.dgAllWindowsUsers.Size = new System.Drawing.Size(248, 216);
            this.dgAllWindowsUsers.TabIndex = 12;
            // 
            // UserSetupDialog
            // 
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label_Heading);
            this.Controls.Add(this.label_Explanation);
            this.Name = "UserSetupDialog";
            this.Load += new System.EventHandler(this.UserSetupDialog_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgChosenUsers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgAllWindowsUsers)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion


        /// <summary>
        /// Reads a row of the left grid's DataSet and builds a new user object with type, login and
        /// name. Its roles are not set.
        /// </summary>
        private IDataWarehouseUserInfo GetDataGridUser(DataGrid dataGrid, int index)
        {
            DataRow row = (dataGrid.DataSource as DataSet).Tables[0].Rows[index];
            // The cast needs the Brugertype column to hold the enum value itself, as the renamed
            // UserType column from SetDataGridUsers does.
            DatawareHouseUserType userType = (DatawareHouseUserType)row[row.Table.Columns.IndexOf("Brugertype")];

            IDataWarehouseUserInfo dataWarehouseUserInfo = new DataWarehouseUserInfo(userType);

            dataWarehouseUserInfo.LoginName = row[row.Table.Columns.IndexOf("Login")].ToString();
            dataWarehouseUserInfo.FullName = row[row.Table.Columns.IndexOf("Navn")].ToString();
            return dataWarehouseUserInfo;
        }

        /// <summary>
        /// Moves the current row of the left grid into the chosen users. A login already chosen is
        /// refused with a message box, and every exception is shown instead of being thrown.
        /// </summary>
        private void btnAddUser_Click(object sender, EventArgs e)
        {
            try
            {
                Functions.SetWaitCursor(ParentForm);

                // CurrentRowIndex is -1 when the grid has no current row; then nothing happens
                // apart from the cursor and label updates.
                if (dgAllWindowsUsers.CurrentRowIndex != -1)
                {

                    IDataWarehouseUserInfo dataWarehouseUserInfo = GetDataGridUser(dgAllWindowsUsers, dgAllWindowsUsers.CurrentRowIndex);
                    bool found = false;
                    // Logins are compared exactly, so the same login with different case counts as
                    // a new user.
                    foreach (object obj in _allLoadedUsersInfo.Users)
                    {
                        if ( (obj as IDataWarehouseUserInfo).LoginName == dataWarehouseUserInfo.LoginName)
                        {
                            found = true;
                        }
                    }

                    //Hvis ikke brugeren findes i listen af tilføjede users
                    if (!found)
                    {
                        // Saves grid role edits before BindChosenUsers rebuilds the table from the
                        // user objects; without this, unsaved role changes would be discarded.
                        GetBoundChosenUsers();
                        // A newly added user starts with the default roles, so it passes the role
                        // check without further edits.
                        _userLogic.SetDefaultRoller(dataWarehouseUserInfo);
                        // The user is added both to the Windows-type list and to the full Users
                        // list, and the Windows list is re-sorted.
                        _lstChosenWindowsUsers.Add(dataWarehouseUserInfo);
                        SortArrayList(_lstChosenWindowsUsers);
                        _allLoadedUsersInfo.Users.Add(dataWarehouseUserInfo);
                        RemoveDataGridUser(_lstChosenWindowsUsers, dataWarehouseUserInfo,
                                           (dgAllWindowsUsers.DataSource as DataSet).Tables[0],
                                           dgAllWindowsUsers.CurrentRowIndex);
                        // Rebuilding the chosen grid gives the new user a row, whose role text
                        // comes from the defaults set above.
                        BindChosenUsers();
                        // The state controller is updated at once, not only in EndDisplay.
                        _stateController.UsersInfo = _allLoadedUsersInfo;
                    }
                    else
                    {
                        Functions.ShowMessageBox(this, "Brugers login findes allerede i listen over tilføjede brugere.",
                                                 "Login allerede valgt!", MessageBoxIcon.Exclamation);
                    }
                }

                Functions.SetNormalCursor(ParentForm);
            }
            catch (Exception ex)
            {
                Functions.SetNormalCursor(ParentForm);
                Functions.ShowMessageBox(ex);
            }
            // Runs even after an exception. It counts the left grid's rows, so after a successful
            // add the count is one lower.
            RefreshLabel();
        }

        /// <summary>
        /// Takes the current row of the chosen grid out of the chosen users and then rebuilds both
        /// grids through RefreshUserList.
        /// </summary>
        private void btnRemoveUser_Click(object sender, EventArgs e)
        {
            try
            {
                Functions.SetWaitCursor(ParentForm);

                if (dgChosenUsers.CurrentRowIndex != -1)
                {

                    // A new object built from the row; every removal below matches it by login,
                    // not by reference.
                    IDataWarehouseUserInfo dataWarehouseUserInfo = GetChosenUser(dgChosenUsers.CurrentRowIndex);

                    // The removed user is put back into the source list; RefreshUserList then
                    // rebuilds that list from the cache anyway.
                    _lstSourceFilteredUsersAndGroups.Add(dataWarehouseUserInfo);
                    // The row index is taken before the table changes, so the user and the row
                    // removed are the same entry.
                    RemoveDataGridUser(_lstChosenWindowsUsers, dataWarehouseUserInfo, (dgChosenUsers.DataSource as DataTable), dgChosenUsers.CurrentRowIndex);
                    // Users must hold an entry with this login for the row and the list to stay in
                    // step. RemoveUser removes the first match and ignores a missing login.
                    RemoveUser(_allLoadedUsersInfo.Users, dataWarehouseUserInfo);
                    // Re-sorting keeps Users in the same order that AddChosenUsersToTable uses
                    // when the grid is rebuilt.
                    SortArrayList(_allLoadedUsersInfo.Users);
                    _stateController.UsersInfo = _allLoadedUsersInfo;
                    // The removed user shows up in the left grid again if its type is shown, it is
                    // in the cache and it matches the search text.
                    RefreshUserList();
                }
                Functions.SetNormalCursor(ParentForm);
            }
            catch (Exception ex)
            {
                Functions.SetNormalCursor(ParentForm);
                Functions.ShowMessageBox(ex);
            }
        }

       



        /// <summary>
        /// CheckedChanged fires both for the radio button being cleared and for the one being set,
        /// so switching between two buttons runs RefreshUserList twice.
        /// </summary>
        private void radioButton_ShowGroups_CheckedChanged(object sender, EventArgs e)
        {
            Functions.SetWaitCursor(ParentForm);
            RefreshUserList();
            Functions.SetNormalCursor(ParentForm);
        }

        private void radioButton_ShowUsers_CheckedChanged(object sender, EventArgs e)
        {
            Functions.SetWaitCursor(ParentForm);
            RefreshUserList();
            Functions.SetNormalCursor(ParentForm);
        }

        private void radioButton_ShowAll_CheckedChanged(object sender, EventArgs e)
        {
            Functions.SetWaitCursor(ParentForm);
            RefreshUserList();
            Functions.SetNormalCursor(ParentForm);

        }

        /// <summary>
        /// ValidateCache must run before UpdateSourceFilteredUsers so the filter works on a list
        /// that holds the requested types.
        /// </summary>
        private void BindFilteredUsers()
        {
            // The catch rethrows the same exception unchanged, so errors reach the caller as if
            // there were no try.
            try
            {
                ValidateCache();
                UpdateSourceFilteredUsers();
                // The table name "WindowsUsers" must match the name RefreshLabel looks up.
                SetDataGridUsers(dgAllWindowsUsers, _lstSourceFilteredUsersAndGroups, "WindowsUsers");
            }
            catch (Exception)
            {
                
                throw;
            }
        }

        /// <summary>
        /// Converts the list into a DataSet through Functions.ConvertIListToDataSet and binds it
        /// under the given table name. Each rename or removal runs only when that column exists.
        /// </summary>
        private void SetDataGridUsers(DataGrid dataGrid, IList lstUsers, string dataTableName)
        {
            DataSet dataSet = Functions.ConvertIListToDataSet(lstUsers, null, dataTableName);

            // The renames give the grid the "Login", "Navn" and "Brugertype" names that
            // GetDataGridUser looks up; the removed columns are not shown in the source grid.
            if (dataSet.Tables[0].Columns["LoginName"] != null)
            {
                dataSet.Tables[0].Columns["LoginName"].ColumnName = "Login";
            }
            if (dataSet.Tables[0].Columns["FullName"] != null)
            {
                dataSet.Tables[0].Columns["FullName"].ColumnName = "Navn";
            }
            if (dataSet.Tables[0].Columns["UserType"] != null)
            {
                dataSet.Tables[0].Columns["UserType"].ColumnName = "Brugertype";
            }
            if (dataSet.Tables[0].Columns["UserTypeTitle"] != null)
            {
                dataSet.Tables[0].Columns.Remove("UserTypeTitle");
            }
            if (dataSet.Tables[0].Columns["SQLServerInfo"] != null)
            {
                dataSet.Tables[0].Columns.Remove("SQLServerInfo");
            }
            if (dataSet.Tables[0].Columns["RolesString"] != null)
            {
                dataSet.Tables[0].Columns.Remove("RolesString");
            }
            // Layout is suspended while the data source and member change, and resumed once the
            // column width is set.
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

        /// <summary>
        /// The source list is cleared and refilled for the checked type. With "Alle", Windows users
        /// are added first and groups second into the same list; the second call keeps the first
        /// call's entries.
        /// </summary>
        private void UpdateSourceFilteredUsers()
        {
            _lstSourceFilteredUsersAndGroups.Clear(); 
            if (radioButton_ShowAll.Checked)
            {
                AddNotSelectedUserTypeUsersToListFromList(_lstSourceFilteredUsersAndGroups, _lstCachedUsersAndGroups, DatawareHouseUserType.Windows);
                AddNotSelectedUserTypeUsersToListFromList(_lstSourceFilteredUsersAndGroups, _lstCachedUsersAndGroups, DatawareHouseUserType.WindowsGroup);
            }
            if (radioButton_ShowGroups.Checked)
            {
                AddNotSelectedUserTypeUsersToListFromList(_lstSourceFilteredUsersAndGroups, _lstCachedUsersAndGroups, DatawareHouseUserType.WindowsGroup);
            }
            if (radioButton_ShowUsers.Checked)
            {
                AddNotSelectedUserTypeUsersToListFromList(_lstSourceFilteredUsersAndGroups, _lstCachedUsersAndGroups, DatawareHouseUserType.Windows);
            }
        }

        /// <summary>
        /// Entries already in toList are kept, and fromList entries of userType are added when
        /// their login is not yet present. Dictionary.Add throws ArgumentException on a repeated
        /// login, so toList must hold each login only once. Chosen users are removed by login, and
        /// toList is cleared and refilled with the result.
        /// </summary>
        private void AddNotSelectedUserTypeUsersToListFromList(IList toList, IList fromList, DatawareHouseUserType userType)
        {
            
            // For toList empty, fromList [a Windows, g WindowsGroup, b Windows], userType Windows
            // and chosen users [b], the dictionary ends as {a} and toList becomes [a].
            Dictionary<string, IDataWarehouseUserInfo> theUsersToAdd = new Dictionary<string, IDataWarehouseUserInfo>();

            foreach (IDataWarehouseUserInfo user in toList)
            {
                theUsersToAdd.Add(user.LoginName, user);
            }

            foreach (IDataWarehouseUserInfo userFromCachedList in fromList)
            {
                // Kun hvis denne kriatur er i den korrekte type
                if (userFromCachedList.UserType == userType && !theUsersToAdd.ContainsKey(userFromCachedList.LoginName))
                {
                    theUsersToAdd.Add(userFromCachedList.LoginName, userFromCachedList);
                    toList.Add(userFromCachedList);
                }
            }

            // Fjern de allerede valgte brugere
            foreach (IDataWarehouseUserInfo user in _allLoadedUsersInfo.Users)
            {
                // Remove on a login not in the dictionary just returns false, so chosen users
                // absent from the cache are harmless.
                theUsersToAdd.Remove(user.LoginName);
            }
            
            // Remove all from toList
            toList.Clear();

            // Add all, som er tilbage
            foreach (IDataWarehouseUserInfo user in theUsersToAdd.Values)
            {
                toList.Add(user);
            }
        }


        private void AddNotSelectedUserTypeUsersToListFromList_old(IList toList, IList fromList, DatawareHouseUserType userType)
        {
            // Find alle brugertyper
            foreach (IDataWarehouseUserInfo user in fromList)
            {
                if (user.UserType == userType)
                {
                    toList.Add(user);
                }

                // fjern allerede valgte brugere
                foreach (IDataWarehouseUserInfo userToRemove in _allLoadedUsersInfo.Users)
                {
                    RemoveUser(toList, userToRemove);
                }
            }
        }

        /// <summary>
        /// Shows the row count of the left grid's table with a word for the checked type. For
        /// example, 12 rows with "Grupper" checked gives "12 Grupper"; the "Alle" case falls to the
        /// last branch.
        /// </summary>
        private void RefreshLabel()
        {
            if (radioButton_ShowGroups.Checked)
            {
                // The cast expects a DataSet holding a "WindowsUsers" table, so this must run only
                // after BindFilteredUsers has bound the grid.
                label2.Text = ((dgAllWindowsUsers.DataSource as DataSet)
                    .Tables["WindowsUsers"]).Rows.Count + " Grupper";
            }
            else if (radioButton_ShowUsers.Checked)
            {
                label2.Text = ((dgAllWindowsUsers.DataSource as DataSet)
                    .Tables["WindowsUsers"]).Rows.Count + " Windows brugere";
            }
            else
            {
                label2.Text = ((dgAllWindowsUsers.DataSource as DataSet)
                    .Tables["WindowsUsers"]).Rows.Count + " AD elementer";
            }
        }

        /// <summary>
        /// Rebuilds both grids and the label. It is the common path for the radio buttons, the sort
        /// buttons, the directory refresh button and removal.
        /// </summary>
        private void RefreshUserList()
        {
            // Controls stay disabled while the lists are rebuilt, so a click cannot act on a
            // half-bound grid.
            btnAddUser.Enabled = false;
            btnRemoveUser.Enabled = false;
            btnRefreshADList.Enabled = false;
            radioButton_ShowAll.Enabled = false;
            radioButton_ShowGroups.Enabled = false;
            radioButton_ShowUsers.Enabled = false;
            this.groupBox1.SuspendLayout();
            // Emptying the local cache makes UpdateCacheOnStart take the state controller's list,
            // or reload from the directory when that list is empty.
            _lstCachedUsersAndGroups.Clear();
            // Saves role edits from the chosen-users grid before BindData rebuilds it from the
            // user objects.
            GetBoundChosenUsers();
            // BindData runs after the local cache is emptied, so the cache is refilled and the
            // search text is applied afresh.
            BindData();
            // Runs after BindData so the label counts the newly bound left grid.
            RefreshLabel();
            btnAddUser.Enabled = true;
            btnRemoveUser.Enabled = true;
            btnRefreshADList.Enabled = true;
            radioButton_ShowAll.Enabled = true;
            radioButton_ShowGroups.Enabled = true;
            radioButton_ShowUsers.Enabled = true;
            // Resumes the layout suspended at the start, now that both grids are bound.
            this.groupBox1.ResumeLayout();

        }

        /// <summary>
        /// The "Login" button sorts entries by type and login. It disables itself and enables the
        /// "Navn" button, so only the order not in use can be chosen.
        /// </summary>
        private void btnRefreshUserList_Click(object sender, EventArgs e)
        {
            Functions.SetWaitCursor(ParentForm);

            this.btnRefreshUserList.Enabled = false;
            // Sorting is switched by replacing the comparer; the list is re-sorted during
            // RefreshUserList. Only the button for the other order stays enabled.
            DWHUserInfoComparer = new IDataWarehouseUserInfoComparerAD();
            RefreshUserList();
            btnRefreshUserListByName.Enabled = true;
            Functions.SetNormalCursor(ParentForm);
        }

        /// <summary>
        /// The "Navn" button restores the default order by type, name and login, and enables the
        /// "Login" button again.
        /// </summary>
        private void btnRefreshUserListByName_Click(object sender, EventArgs e)
        {
            Functions.SetWaitCursor(ParentForm);

            this.btnRefreshUserListByName.Enabled = false;
            DWHUserInfoComparer = new IDataWarehouseUserInfoComparer();
            RefreshUserList();
            btnRefreshUserList.Enabled = true;
            Functions.SetNormalCursor(ParentForm);
        }

        /// <summary>
        /// The default comparer. Compare is an explicit interface member, and both arguments must
        /// be IDataWarehouseUserInfo, or the casts throw InvalidCastException.
        /// </summary>
        class IDataWarehouseUserInfoComparer : IComparer
        {


                int IComparer.Compare(object x, object y)
                {
                    CaseInsensitiveComparer caseInsensitiveComparer = new System.Collections.CaseInsensitiveComparer();

                    // Sort key is type title, full name and login joined by "#", compared
                    // case-insensitively; "Windows#anna#a1" sorts before "Windows#Bo#b2".
                    return caseInsensitiveComparer.Compare(
                        ((IDataWarehouseUserInfo)x).UserTypeTitle + "#" + ((IDataWarehouseUserInfo)x).FullName + "#" + ((IDataWarehouseUserInfo)x).LoginName,
                        ((IDataWarehouseUserInfo)y).UserTypeTitle + "#" + ((IDataWarehouseUserInfo)y).FullName + "#" + ((IDataWarehouseUserInfo)y).LoginName);
                }
            
        }

        /// <summary>
        /// Same contract as the comparer above, but the full name is left out of the key.
        /// </summary>
        class IDataWarehouseUserInfoComparerAD : IComparer
        {


            int IComparer.Compare(object x, object y)
            {
                CaseInsensitiveComparer caseInsensitiveComparer = new System.Collections.CaseInsensitiveComparer();

                // Sort key is type title and login only, so entries of one type are ordered by
                // login.
                return caseInsensitiveComparer.Compare(
                    ((IDataWarehouseUserInfo)x).UserTypeTitle + "#" + ((IDataWarehouseUserInfo)x).LoginName,
                    ((IDataWarehouseUserInfo)y).UserTypeTitle + "#" + ((IDataWarehouseUserInfo)y).LoginName);
            }

        }

        private void SortArrayList(IList DWHUserInfoList)
        {
            // The cast requires an ArrayList; any other IList throws InvalidCastException.
            SortArrayList((ArrayList)DWHUserInfoList);
        }

        /// <summary>
        /// Does not force a directory query by itself. RefreshUserList empties the local cache, and
        /// UpdateCacheOnStart then uses the stored list or reloads the missing types.
        /// </summary>
        private void btnRefreshADList_Click(object sender, EventArgs e)
        {
            RefreshUserList();
        }

        /// <summary>
        /// ArrayList.Sort is not stable, so entries with equal keys may change relative order
        /// between sorts.
        /// </summary>
        private void SortArrayList(ArrayList DWHUserInfoList)
        {
            DWHUserInfoList.Sort(DWHUserInfoComparer);
        }


    }
}
