/*
 * Saves wizard configuration to SQL databases and reads it back on the next run: chosen plugins
 * and modules, module roles, data set sources with their logins, dimension mappings, users with
 * their roles, and flags. Every statement is a SQL template whose #Name# placeholders are filled
 * by AddSQLParameter and run against the DM, EDV or master database of the given ISQLServer.
 * LoadAllPluginInfos and LoadChosenUsersInfo read the saved rows back and mark plugins and modules
 * as chosen in the last run. SaveAllPluginInfos writes everything in a fixed order, per plugin and
 * then globally. For the NS and SLS plugins it also runs a replacement of a stored source, driven
 * by string keys in the plugin info, which are emptied once the database update succeeds. Most
 * methods wrap any failure in a FatalSystemException with a Danish message.
 */
using System;
using System.Collections;
using GARRORIO.Domain.InfoClasses;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;
using GARRORIO.Interfaces.DataAccess;
using GARRORIO.Interfaces.Info;
using GARRORIO.Interfaces.Plugin;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;


namespace GARRORIO.DataAccess.Common
{
    /// <summary>
    /// Holds no instance fields, only key constants, so every call works solely on the server,
    /// plugin and state objects passed in.
    /// </summary>
    public class DataWarehouseInternalPluginConfigDAO : IDataWarehouseInternalConfigDAO
    {
        /// <summary>
        /// Keys in the plugin info's string store that describe NS source replacements; when the
        /// count key has a value, each key is read with the replacement index appended, e.g. the
        /// old-server key with suffix 0, then suffix 1.
        /// </summary>
        const string SourceReplacementOldServerKey = "NSBCSourceReplacementOldServer";
        const string SourceReplacementOldDatabaseKey = "NSBCSourceReplacementOldDatabase";
        const string SourceReplacementOldDataSetKey = "NSBCSourceReplacementOldDataSet";
        /// <summary>
        /// Optional key, not part of the completeness check: when it parses as a positive integer
        /// the update finds the old data set row by this ID instead of by server, database and
        /// name.
        /// </summary>
        const string SourceReplacementOldDataSetIdKey = "NSBCSourceReplacementOldDataSetID";
        const string SourceReplacementNewServerKey = "NSBCSourceReplacementNewServer";
        const string SourceReplacementNewDatabaseKey = "NSBCSourceReplacementNewDatabase";
        const string SourceReplacementNewDataSetKey = "NSBCSourceReplacementNewDataSet";
        const string SourceReplacementNewVersionKey = "NSBCSourceReplacementNewVersion";
        /// <summary>
        /// A non-empty value here switches all NS keys to indexed mode; its parsed value is the
        /// number of replacements.
        /// </summary>
        const string SourceReplacementCountKey = "NSBCSourceReplacementCount";
        /// <summary>
        /// Set to "1" after the linked-server setup and listed in NonPersistableInfo; it is not
        /// emptied by the clearing step.
        /// </summary>
        const string SourceReplacementLinkSetupCompleteKey = "NSBCSourceReplacementLinkSetupComplete";
        /// <summary>
        /// Keys for the SLS replacement, which handles a single replacement with no index or count;
        /// the new-version key must exist but may be empty.
        /// </summary>
        const string SLSSourceReplacementOldServerKey = "SLSSourceReplacementOldServer";
        const string SLSSourceReplacementOldDatabaseKey = "SLSSourceReplacementOldDatabase";
        const string SLSSourceReplacementOldDataSetKey = "SLSSourceReplacementOldDataSet";
        const string SLSSourceReplacementNewServerKey = "SLSSourceReplacementNewServer";
        const string SLSSourceReplacementNewDatabaseKey = "SLSSourceReplacementNewDatabase";
        const string SLSSourceReplacementNewDataSetKey = "SLSSourceReplacementNewDataSet";
        const string SLSSourceReplacementNewVersionKey = "SLSSourceReplacementNewVersion";
        const string SLSSourceReplacementLinkSetupCompleteKey = "SLSSourceReplacementLinkSetupComplete";

        #region Implementation of IDataWarehouseInternalConfigDAO

        /// <summary>
        /// Returns an empty string on every call and never touches the server.
        /// </summary>
        public string VersionTjek(ISQLServer server)
        {
            return "";
        }

        /// <summary>
        /// Runs one query for all user rows and then one role query per user, so N users cost N+1
        /// queries; users are added in the Hashtable's enumeration order, not in key order.
        /// </summary>
        public IUsersInfo LoadChosenUsersInfo(ISQLServer server)
        {
            try
            {
                Hashtable resultHashtable = server.DatabaseDM.ExecuteWithResults(Const.SQL_DM_HENT_BRUGERE_KONFIG);
                IUsersInfo usersInfo = new UsersInfo();

                // Each entry's Value is one result row as a column-name to value Hashtable.
                foreach (DictionaryEntry dictionaryEntry in resultHashtable)
                {
                    Hashtable userInfo = (Hashtable)dictionaryEntry.Value;
                    string login = Functions.GetHashTableValueAsString(userInfo, "Login");
                    string name = Functions.GetHashTableValueAsString(userInfo, "BrugerNavn");
                    string isWindowsLogin = Functions.GetHashTableValueAsString(userInfo, "ErWindowsBruger");
                    string isWindowsGroup = Functions.GetHashTableValueAsString(userInfo, "ErWindowsGruppe");
                    // Group flag goes first and login flag second, matching GetDataWareHouseType;
                    // an unrecognised login flag throws there and is rewrapped by the catch below.
                    DatawareHouseUserType userType = GetDataWareHouseType(isWindowsGroup, isWindowsLogin,login);
                    IDataWarehouseUserInfo userInfoEntry = new DataWarehouseUserInfo(name, login,userType);
                    userInfoEntry.Roles = LoadUserRoleInfo(server.DatabaseDM, login);
                    usersInfo.Users.Add(userInfoEntry);
                }
                return usersInfo;
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke læse brugere fra forrige wizardkørsel.", ex);
            }
        }

        /// <summary>
        /// Marks every internal plugin as chosen without any query; other plugins are reloaded only
        /// if a saved row exists for them, and plugins without one are left unmarked and not added
        /// to the chosen list.
        /// </summary>
        public void LoadAllPluginInfos(ISQLServer server, IWizardPluginManager pluginManager, IStateController stateController)
        {
            try
            {
                // The state's existing ChosenPluginInfos object is filled in place and assigned
                // back at the end.
                IChosenPluginInfos chosenPluginInfosInfo = stateController.ChosenPluginInfos;

                foreach (ILDVPlugin plugin in pluginManager.Plugins)
                {
                    if (!(plugin is IPluginInternal))
                    {
                        string sql = Const.SQL_DM_HENT_PLUGIN_KONFIG;
                        sql = AddSQLParameter(sql, "#PluginIdentityName#", plugin.PluginInfo.IdentityName);
                        Hashtable resultHashtable = server.DatabaseDM.ExecuteWithResults(sql);

                        // A null or empty result means this plugin was not saved in an earlier
                        // run, so nothing about it changes.
                        if (resultHashtable != null && resultHashtable.Count != 0)
                        {
                            plugin.PluginInfo.ChosenInLastWizardRun = true;
                            plugin.PluginInfo.ChosenDataSetSourcesInfos = LoadPluginDataSetSources(plugin.PluginInfo, server);

                            // An empty source list is replaced by null, so the save path, which
                            // skips null source lists, treats both the same.
                            if (plugin.PluginInfo.ChosenDataSetSourcesInfos.DataSetSources.Count == 0)
                            {
                                plugin.PluginInfo.ChosenDataSetSourcesInfos = null;
                            }

                            sql = Const.SQL_DM_HENT_PLUGINMODULER_KONFIG;
                            sql = AddSQLParameter(sql, "#PluginIdentityName#", plugin.PluginInfo.IdentityName);
                            Hashtable pluginModulesHashtable = server.DatabaseDM.ExecuteWithResults(sql);

                            foreach (DictionaryEntry dictionaryEntry in pluginModulesHashtable)
                            {
                                string pluginModuleName = Functions.GetHashTableValueAsString((Hashtable)dictionaryEntry.Value, "ModulNavn");
                                ILDVPluginModuleInfo pluginModuleInfo = plugin.PluginInfo.GetPluginModule(pluginModuleName);
                                // Saved module names that the plugin no longer knows are skipped
                                // without error.
                                if (pluginModuleInfo != null)
                                {
                                    pluginModuleInfo.ChosenInLastWizardRun = true;
                                    // Removing before the Add at the end of this block keeps the
                                    // module from appearing twice in ChosenPluginModulesInfos; it
                                    // ends up last in the list.
                                    plugin.PluginInfo.ChosenPluginModulesInfos.Remove(pluginModuleInfo);
                                    pluginModuleInfo.Roles = LoadPluginModuleRoles(plugin.PluginInfo.IdentityName, pluginModuleInfo.IdentityName, server);

                                    // Merges saved roles into DefaultRoles by exact
                                    // NativeRoleTitle, e.g. saved A,B with defaults B,C gives
                                    // defaults B,C,A; each added default is a new RoleInfo
                                    // carrying only the title.
                                    foreach (RoleInfo roleInfo in pluginModuleInfo.Roles)
                                    {
                                        bool existing = false;
                                        foreach (RoleInfo defaultRoleInfo in pluginModuleInfo.DefaultRoles)
                                        {
                                            // Once a match is found the flag stays true for the
                                            // rest of the inner loop; the comparison is
                                            // case-sensitive.
                                            existing = existing || defaultRoleInfo.NativeRoleTitle == roleInfo.NativeRoleTitle;
                                        }
                                        if (!existing)
                                        {
                                            pluginModuleInfo.DefaultRoles.Add(new RoleInfo(roleInfo.NativeRoleTitle));
                                        }
                                    }

                                    plugin.PluginInfo.ChosenPluginModulesInfos.Add(pluginModuleInfo);
                                }
                            }
                            chosenPluginInfosInfo.ChosenPluginInfosAll.Add(plugin.PluginInfo);
                        }
                    }
                    else
                    {
                        plugin.PluginInfo.ChosenInLastWizardRun = true;
                    }
                }

                stateController.ChosenPluginInfos = chosenPluginInfosInfo;

            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke læse plugins og moduler fra forrige wizardkørsel.", ex);
            }
        }

        /// <summary>
        /// Per chosen plugin it writes plugin, modules, module roles, runs both replacement paths,
        /// writes data set sources and EDV dimension mappings; then it rebuilds the dynamic
        /// dimension rows in DM and finally saves users. No transaction spans these calls in this
        /// method, so rows already written stay when a later step throws.
        /// </summary>
        public void SaveAllPluginInfos(ISQLServer sqlServer, IStateController stateController)
        {
            try
            {
                foreach (ILDVPluginInfo chosenPluginInfo in stateController.ChosenPluginInfos.ChosenPluginInfosAll)
                {
                    string sql = Const.SQL_DM_GEM_PLUGIN_KONFIG;
                    sql = AddSQLParameter(sql, "#PluginIdentityName#", chosenPluginInfo.IdentityName);
                    sql = AddSQLParameter(sql, "#VisningsNavn#", chosenPluginInfo.DisplayName);
                    sql = AddSQLParameter(sql, "#PluginVersion#", chosenPluginInfo.Version);
                    sql = AddSQLParameter(sql, "#PluginUdgiverNavn#", chosenPluginInfo.Manufactor);
                    // ErEksterntPlugin is "0" only when Manufactor exactly equals one fixed
                    // publisher name, compared case-sensitively, and "1" otherwise.
                    sql = AddSQLParameter(sql, "#ErEksterntPlugin#", chosenPluginInfo.Manufactor != "Calrador" ? "1" : "0");
                    sqlServer.DatabaseDM.ExecuteImmediate(sql);

                    foreach (ILDVPluginModuleInfo pluginModuleInfo in chosenPluginInfo.ChosenPluginModulesInfos)
                    {
                        sql = Const.SQL_DM_GEM_PLUGINMODUL_KONFIG;
                        sql = AddSQLParameter(sql, "#PluginIdentityName#", chosenPluginInfo.IdentityName);
                        sql = AddSQLParameter(sql, "#PluginModulIdentityName#", pluginModuleInfo.IdentityName);
                        sql = AddSQLParameter(sql, "#PluginModulVersion#", pluginModuleInfo.Version);
                        sql = AddSQLParameter(sql, "#PluginModulUdgiverNavn#", pluginModuleInfo.Manufactor);
                        sql = AddSQLParameter(sql, "#VisningsNavn#", pluginModuleInfo.DisplayName);
                        sqlServer.DatabaseDM.ExecuteImmediate(sql);

                        // Role rows for a module are written right after that module's own row.
                        SavePluginModuleRoles(sqlServer, chosenPluginInfo.IdentityName, pluginModuleInfo.IdentityName, pluginModuleInfo.Roles);
                    }

                    // Each prepare step runs before its update step, and both replacements run
                    // before SaveChosenDataSetSourcesInfos writes this plugin's source rows.
                    PrepareBusinessCentralSourceReplacement(chosenPluginInfo, sqlServer);
                    UpdateBusinessCentralSourceReplacement(chosenPluginInfo, sqlServer);
                    PrepareSLSSourceReplacement(chosenPluginInfo, sqlServer);
                    UpdateSLSSourceReplacement(chosenPluginInfo, sqlServer);

                    SaveChosenDataSetSourcesInfos(chosenPluginInfo.IdentityName, sqlServer, chosenPluginInfo.ChosenDataSetSourcesInfos);

                    if (chosenPluginInfo.ChosenDataSetSourcesInfos != null)
                    {
                        if (chosenPluginInfo.ChosenDataSetSourcesInfos.DataSetSources != null)
                        {
                            foreach (IDataSourceSetInfo dataSetInfo in chosenPluginInfo.ChosenDataSetSourcesInfos.DataSetSources)
                            {
                                #region Gem dimensionsmapning
                                // DimmensionSet holds entries whose Value is a Hashtable with
                                // "Code" and "PC_Count", and optionally "NewName", "isJunked" and
                                // "MappedName"; "Code" and "PC_Count" must be present because
                                // ToString is called on them.
                                if (dataSetInfo.DataSetSourceDimensionSet.DimmensionSet.Count > 0)
                                {
                                    foreach (DictionaryEntry item in dataSetInfo.DataSetSourceDimensionSet.DimmensionSet)
                                    {
                                        string serverName = dataSetInfo.SQLServerName;
                                        // Only the data set side is upper-cased, so the match
                                        // holds when sqlServer.Name is itself upper case: "srv1"
                                        // against Name "SRV1" becomes "(local)", against Name
                                        // "Srv1" it does not.
                                        if (serverName.ToUpper() == sqlServer.Name)
                                        {
                                            serverName = "(local)";
                                        }
                                        string databaseName = dataSetInfo.DatabaseName;
                                        string datasetName = dataSetInfo.DataSetSourceName;
                                        string originalDisplayName = ((Hashtable)item.Value)["Code"].ToString();
                                        string pluginName = chosenPluginInfo.IdentityName;

                                        string parentChildCount = (((Hashtable)item.Value)["PC_Count"]).ToString();
                                        int parentChild_Count = 0;

                                        if (!string.IsNullOrEmpty(parentChildCount))
                                        {
                                            int.TryParse(parentChildCount, out parentChild_Count);
                                        }

                                        // Three cases: with NewName a mapping with that name is
                                        // written; without NewName but with isJunked and no
                                        // MappedName a discarded mapping with an empty name is
                                        // written; otherwise nothing is written for this
                                        // dimension.
                                        if (((Hashtable)item.Value).ContainsKey("NewName"))
                                        {
                                            string customName = ((Hashtable)item.Value)["NewName"].ToString();
                                            string sqlDimensionMapping = Const.SQL_EDV_GEM_DIMENSION_MAPNING;
                                            // Default when isJunked is absent, which makes
                                            // IsDiscarded "0".
                                            string isJunkedDimension = "N";
                                            if (((Hashtable)item.Value).ContainsKey("isJunked"))
                                            {
                                                isJunkedDimension = ((Hashtable)item.Value)["isJunked"].ToString();
                                            }
                                            sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#OriginalDimensionsNavn#", originalDisplayName);
                                            sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#NytDimensionsNavn#", customName);
                                            sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#PluginNavn#", pluginName);
                                            sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#ServerNavn#", serverName);
                                            sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#KildeDatasaetNavn#", datasetName);
                                            sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#KildeDatasaetVersion#", dataSetInfo.DataSetSourceVersion);
                                            sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#KildeDatabaseNavn#", databaseName);
                                            // Any value other than exactly "N" counts as
                                            // discarded, e.g. "Y" gives "1" and "n" also gives
                                            // "1".
                                            sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#IsDiscarded#", (isJunkedDimension == "N") ? "0" : "1");
                                            // The raw PC_Count text is written, not the parsed
                                            // integer.
                                            sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#PC_Count#", parentChildCount);
                                            sqlServer.DatabaseEDV.ExecuteImmediate(sqlDimensionMapping);
                                        }
                                        else
                                        {
                                            // The empty new name written here is what the later
                                            // pass reads as discarded, so no dynamic dimension row
                                            // comes from these mappings.
                                            if (((Hashtable)item.Value).ContainsKey("isJunked") && (!((Hashtable)item.Value).ContainsKey("MappedName")))
                                            {
                                                string sqlDimensionMapping = Const.SQL_EDV_GEM_DIMENSION_MAPNING;
                                                sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#OriginalDimensionsNavn#", originalDisplayName);
                                                sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#NytDimensionsNavn#", "");
                                                sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#PluginNavn#", pluginName);
                                                sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#ServerNavn#", serverName);
                                                sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#KildeDatasaetNavn#", datasetName);
                                                sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#KildeDatasaetVersion#", dataSetInfo.DataSetSourceVersion);
                                                sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#KildeDatabaseNavn#", databaseName);
                                                sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#IsDiscarded#", "1");
                                                sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#PC_Count#", parentChildCount);
                                                sqlServer.DatabaseEDV.ExecuteImmediate(sqlDimensionMapping);
                                            }
                                        }
                                    }
                                }
                                #endregion
                            }
                        }
                    }
                }

                #region Slet alle dynamiske dimensionstabeller

                // Runs once after all plugins are saved and before the dynamic dimension rows are
                // rebuilt from the fresh mappings.
                sqlServer.DatabaseEDV.ExecuteImmediate(Const.SQL_EDV_SLET_DYNAMISKE_DIMENSIONER);

                #endregion


                #region fixing #39436 - Update of Separated AMR

                string sqlFlag = "";
                // Filled with plain Replace rather than AddSQLParameter, so single quotes in the
                // EDV name are not doubled; the query runs against the master database.
                sqlFlag = Const.SQL_EDV_SYSTEM_HENT_FLAG.Replace("#DataWarehouseEDVName#", stateController.DataWarehouseInfo.DataWarehouseEDVName).Replace("#Flag#", "Dimensionsdatatype");
                Hashtable dimensionsdatatypeHashtable = sqlServer.DatabaseMaster.ExecuteWithResults(sqlFlag);
                // Fallback used when the flag has no row or its value cannot be read.
                string dataType = "INT";
                try
                {
                    if (dimensionsdatatypeHashtable.Count > 0)
                    {
                        // Rows are keyed by integer index, so key 0 is the first row; a missing or
                        // null FlagVarcharVaerdi throws and falls back to "INT".
                        dataType = (dimensionsdatatypeHashtable[0] as Hashtable)["FlagVarcharVaerdi"].ToString();
                    }
                }
                catch (Exception)
                {
                    dataType = "INT";
                }

                // Keys are sorted so that the DM rows below are written in key order rather than
                // in Hashtable order.
                Hashtable newResultHashtable = sqlServer.DatabaseEDV.ExecuteWithResults(Const.SQL_EDV_HENT_DIMENSION_MAPNING);
                ArrayList newSortedList = new ArrayList(newResultHashtable.Keys);
                newSortedList.Sort();

                foreach (var key in newSortedList)
                {
                    Hashtable newRow = (Hashtable)newResultHashtable[key];
                    string serverNameNew = newRow["ServerNavn"].ToString();
                    string databaseNavnNew = newRow["DatabaseNavn"].ToString();
                    string datasaetNavnNew = newRow["DatasaetNavn"].ToString();
                    string originalDimensionsNavnNew = newRow["OriginalDimensionsNavn"].ToString();
                    string pluginNavnNew = newRow["PluginNavn"].ToString();
                    string NytdimensionNavnNew = newRow["NytDimensionsNavn"].ToString();
                    // A mapping with an empty new name counts as discarded; only rows marked "N"
                    // can produce a dynamic dimension row.
                    string IsDiscardedNew = string.IsNullOrEmpty(NytdimensionNavnNew) ? "Y" : "N";
                    bool breakOut = false;
                    #region Fix af dimension datatype


                    // Looks for a chosen dimension that matches this stored mapping on server,
                    // database, data set, original name and plugin, all compared case-sensitively.
                    foreach (ILDVPluginInfo chosenPluginInfo in stateController.ChosenPluginInfos.ChosenPluginInfosAll)
                    {
                        if (chosenPluginInfo.ChosenDataSetSourcesInfos != null)
                        {
                            if (chosenPluginInfo.ChosenDataSetSourcesInfos.DataSetSources != null)
                            {
                                foreach (IDataSourceSetInfo dataSetInfo in chosenPluginInfo.ChosenDataSetSourcesInfos.DataSetSources)
                                {
                                    #region Gem dimensionsmapning
                                    if (dataSetInfo.DataSetSourceDimensionSet.DimmensionSet.Count > 0)
                                    {
                                        foreach (DictionaryEntry item in dataSetInfo.DataSetSourceDimensionSet.DimmensionSet)
                                        {
                                            // Same "(local)" rewrite as in the save loop above, so
                                            // stored and in-memory server names compare alike.
                                            string serverName = dataSetInfo.SQLServerName;
                                            if (serverName.ToUpper() == sqlServer.Name)
                                            {
                                                serverName = "(local)";
                                            }
                                            string databaseName = dataSetInfo.DatabaseName;
                                            string datasetName = dataSetInfo.DataSetSourceName;
                                            string originalDisplayName = ((Hashtable)item.Value)["Code"].ToString();
                                            string pluginName = chosenPluginInfo.IdentityName;

                                            string parentChildCount = (((Hashtable)item.Value)["PC_Count"]).ToString();
                                            int parentChild_Count = 0;

                                            if (!string.IsNullOrEmpty(parentChildCount))
                                            {
                                                // A non-numeric PC_Count leaves the count at 0, e.g.
                                                // "3" gives ErParentChild "1" while "" or "abc"
                                                // gives "0".
                                                int.TryParse(parentChildCount, out parentChild_Count);
                                            }

                                            if (serverNameNew == serverName && databaseName == databaseNavnNew && datasetName == datasaetNavnNew && originalDimensionsNavnNew == originalDisplayName && pluginNavnNew == pluginName && IsDiscardedNew .Equals( "N"))
                                            {

                                                string sqlDimensionMapping = Const.SQL_DM_GEM_DYNAMISKE_DIMENSIONER;
                                                sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#NytDimensionsNavn#", NytdimensionNavnNew);
                                                sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#ErParentChild#", parentChild_Count > 0 ? "1" : "0");
                                                sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#DimensionsDatatype#", dataType);
                                                // Every dynamic dimension row is written with table
                                                // ID "0".
                                                sqlDimensionMapping = AddSQLParameter(sqlDimensionMapping, "#ID_DimensionTable#", "0");
                                                sqlServer.DatabaseDM.ExecuteImmediate(sqlDimensionMapping);
                                                // The flag and the break leave the dimension loop
                                                // and then the data set loop, so one mapping writes
                                                // at most one row per plugin; the plugin loop still
                                                // goes on, though a further match also needs the
                                                // plugin name to agree.
                                                breakOut = true;
                                                break;
                                            }
                                        }


                                        if (breakOut)
                                        {
                                            break;
                                        }


                                    }
                                    #endregion
                                }
                            }
                        }
                    }
                    #endregion
                }

                #endregion


                #region Save users

                    // Users go last, after every plugin and dimension row.
                    SaveUsers(sqlServer, stateController.UsersInfo.Users);

                #endregion Save users
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke gemme de valgte moduler.", ex);
            }

        }

        /// <summary>
        /// Writes one row per role; a null role list makes the foreach throw, which ends in a
        /// FatalSystemException.
        /// </summary>
        private void SavePluginModuleRoles(ISQLServer server, string pluginIdentityName, string pluginModuleIdentityName, IList pluginModuleRoles)
        {
            try
            {
                foreach (IRoleInfo roleInfo in pluginModuleRoles)
                {
                    string sql = Const.SQL_DM_GEM_PLUGINMODUL_ROLLE_KONFIG;
                    sql = AddSQLParameter(sql, "#PluginIdentityName#", pluginIdentityName);
                    sql = AddSQLParameter(sql, "#PluginModulIdentityName#", pluginModuleIdentityName);
                    sql = AddSQLParameter(sql, "#RolleNavn#", roleInfo.NativeRoleTitle);

                    server.DatabaseDM.ExecuteImmediate(sql);
                }
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke gemme pluginmodul roller.", ex);
            }

        }

        /// <summary>
        /// A null user list writes nothing; an SQLException on a user row is turned into a
        /// SecurityException and caught at once, so that user and its roles are skipped while the
        /// loop goes on, and any other error aborts with a FatalSystemException.
        /// </summary>
        private void SaveUsers(ISQLServer sqlServer, IList pluginModuleUsers)
        {
            try
            {
                if (pluginModuleUsers != null)
                {
                    foreach (IDataWarehouseUserInfo pluginModuleUser in pluginModuleUsers)
                    {
                        string sql = Const.SQL_DM_GEM_BRUGER_KONFIG;
                        sql = AddSQLParameter(sql, "#Login#", pluginModuleUser.LoginName);
                        sql = AddSQLParameter(sql, "#BrugerNavn#", pluginModuleUser.FullName);

                        // Maps the user type to two flags: WindowsUser gives 1/0, WindowsGroup
                        // gives 0/1 and Database gives 0/0.
                        bool ErWindowsBruger = pluginModuleUser.UserType == DatawareHouseUserType.WindowsUser;
                        bool ErWindowsGruppe = pluginModuleUser.UserType == DatawareHouseUserType.WindowsGroup;
                        sql = AddSQLParameter(sql, "#ErWindowsBruger#", ErWindowsBruger ? "1" : "0");
                        sql = AddSQLParameter(sql, "#ErWindowsGruppe#", ErWindowsGruppe ? "1" : "0");
                        
                        try
                        {
                            try
                            {
                                sqlServer.DatabaseDM.ExecuteImmediate(sql);
                            }
                            catch (SQLException ex)
                            {
                                throw new SecurityException("Kunne ikke gemme " + pluginModuleUser.LoginName + " - " + pluginModuleUser.FullName, ex);
                            }

                            // Roles are written only once the user row itself has succeeded; a
                            // non-SQL error here reaches the outer catch.
                            SaveUserRoles(sqlServer, pluginModuleUser.LoginName, pluginModuleUser.Roles);
                        }
                        catch (SecurityException)
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke gemme pluginmodul brugere.", ex);
            }
        }

        /// <summary>
        /// Each role is written independently: an SQLException skips only that role, while any
        /// other exception leaves this method and the remaining roles are not written.
        /// </summary>
        private void SaveUserRoles(ISQLServer server, string userName, IList userRoles)
        {
            foreach (IRoleInfo roleInfo in userRoles)
            {
                try
                {
                    try
                    {
                        string sql = Const.SQL_DM_GEM_BRUGER_ROLLE_KONFIG;
                        sql = AddSQLParameter(sql, "#Login#", userName);
                        sql = AddSQLParameter(sql, "#RolleNavn#", roleInfo.NativeRoleTitle);

                        server.DatabaseDM.ExecuteImmediate(sql);
                    }
                    catch (SQLException ex)
                    {
                        throw new SecurityException("Kunne ikke gemme " + userName + " - " + roleInfo.NativeRoleTitle, ex);
                    }
                }
                catch (SecurityException)
                {
                }
            }
        }

        /// <summary>
        /// Henter en Varchar flag værdi.
        /// </summary>
        /// <param name="flagName">Flag id</param>
        /// <returns>Flag værdi</returns>
        public string LoadFlag(ISQLDatabase db, string flagName)
        {
            // Only the first row, key 0, is read; when no row matches the method returns null
            // instead of an empty string.
            try
            {
                string sql = Const.SQL_SELECT_FLAG;
                sql = AddSQLParameter(sql, "#Flag#", flagName);
                Hashtable resultHashtable = db.ExecuteWithResults(sql);

                if (resultHashtable.Count > 0)
                {
                    return Functions.GetHashTableValueAsString((Hashtable)resultHashtable[0], "Vaerdi");
                }
                
                return null;
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke læse flag ved navn '" + flagName + "' i " + db.Name + ".", ex);
            }
        }

        /// <summary>
        /// Slette og gem en Varchar flag værdi.
        /// </summary>
        /// <param name="flagName">Flag id</param>
        /// <param name="flagValue">Flag værdi</param>
        public void SaveFlag(ISQLDatabase db, string flagName, string flagValue)
        {
            try
            {
                // A null flagValue throws inside AddSQLParameter and is reported as a failure to
                // save the flag.
                string sql = Const.SQL_UPDATE_FLAG;
                sql = AddSQLParameter(sql, "#Flag#", flagName);
                sql = AddSQLParameter(sql, "#Vaerdi#", flagValue);
                db.ExecuteImmediate(sql);
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke gemmme flag ved navn '" + flagName + "' i " + db.Name + ".", ex);
            }
        }

        #endregion

        #region Metoder til læsning af brugerkonfiguration

        /// <summary>
        /// A null result gives an empty list; every row must carry RolleNavn because ToString is
        /// called on it directly.
        /// </summary>
        private IList LoadUserRoleInfo(ISQLDatabase db, string strLogin)
        {
            try
            {
                ArrayList roles = new ArrayList();

                string sql = Const.SQL_DM_HENT_BRUGER_ROLLE_KONFIG;
                sql = AddSQLParameter(sql, "#Login#", strLogin);

                Hashtable resultHashtable = db.ExecuteWithResults(sql);

                if (resultHashtable != null)
                {
                    foreach (DictionaryEntry dictionaryEntry in resultHashtable)
                    {
                        IRoleInfo roleInfo = new RoleInfo(((Hashtable)dictionaryEntry.Value)["RolleNavn"].ToString());
                        roles.Add(roleInfo);
                    }
                }

                return roles;
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke læse brugerens rolleliste.", ex);
            }
        }

        /// <summary>
        /// Group wins over login type: ("1","0") gives WindowsGroup, ("0","1") WindowsUser,
        /// ("0","0") Database; the login type is checked first, so ("1","") still throws even
        /// though the user is a group.
        /// </summary>
        private static DatawareHouseUserType GetDataWareHouseType(string strGroupType, string strUserType, string strLogin)
        {
            DatawareHouseUserType userType;
            bool isUserWindows;
            // Accepts "false" in any case or "0"; any other text, including empty, falls to the
            // exception below.
            if (strUserType.ToUpper() == "false".ToUpper() || strUserType == "0")
            {
                isUserWindows = false;
            }
            else if (strUserType.ToUpper() == "true".ToUpper() || strUserType == "1")
            {
                isUserWindows = true;
            }
            else
            {
                throw new InvariantException("Forkert brugertype for datavarehusbrugeren \"" + strLogin + "\". Angivet brugertype: \"" + strUserType + "\"");
            }

            // A group value other than "true" in any case or "1" means not a group, without an
            // error.
            if (strGroupType.ToUpper() == "TRUE" || strGroupType == "1")
            {
                userType = DatawareHouseUserType.WindowsGroup;
            }
            else if (isUserWindows)
            {
                userType = DatawareHouseUserType.WindowsUser;
            }
            else
            {
                userType = DatawareHouseUserType.Database;
            }

            return userType;
        }

        #endregion

        #region Helper metoder

        /// <summary>
        /// Doubles single quotes so the value stays inside a quoted T-SQL literal, e.g. O'Brien
        /// becomes O''Brien, then replaces every occurrence of the placeholder; a null value
        /// throws, and text substituted earlier is still searched by later placeholder
        /// replacements.
        /// </summary>
        private string AddSQLParameter(string strSQL, string parameterName, string parameterValue)
        {
            parameterValue = parameterValue.Replace("'", "''");
            strSQL = strSQL.Replace(parameterName, parameterValue);
            return strSQL;
        }

        /// <summary>
        /// Builds one DataSourceSetInfo per saved source row and resolves the login each source
        /// will use, falling back to the wizard's own server login or to integrated security.
        /// </summary>
        private IChosenDataSetSourcesInfos LoadPluginDataSetSources(ILDVPluginInfo info, ISQLServer server)
        {
            try
            {
                IChosenDataSetSourcesInfosNS result = new ChosenDataSetSourcesInfosNS();

                string sql = Const.SQL_DM_HENT_PLUGIN_DATASAETSOURCES_KONFIG;
                sql = AddSQLParameter(sql, "#PluginIdentityName#", info.IdentityName);

                Hashtable resultHashtable = server.DatabaseDM.ExecuteWithResults(sql);

                foreach (DictionaryEntry dictionaryEntry in resultHashtable)
                {
                    Hashtable dataSetSourcesRow = (Hashtable)dictionaryEntry.Value;

                    IDataSourceSetInfo dataSourceSet = new DataSourceSetInfo();

                    string strDatasaetNavn = Functions.GetHashTableValueAsString(dataSetSourcesRow, "DatasaetNavn");
                    string strDatasaetVersion = Functions.GetHashTableValueAsString(dataSetSourcesRow, "DatasaetVersion");
                    int intDatasaetID = Functions.GetHashTableValueAsInt(dataSetSourcesRow, "DatasaetID");
                    string strDatabasenavn = Functions.GetHashTableValueAsString(dataSetSourcesRow, "DatabaseNavn");
                    string strServernavn = Functions.GetHashTableValueAsString(dataSetSourcesRow, "ServerNavn");
                    bool boolIsWizWindowsLogin = Functions.GetHashTableValueAsBool(dataSetSourcesRow, "ErWizardWindowsLogin");
                    string strWizLogin = Functions.GetHashTableValueAsString(dataSetSourcesRow, "WizardLogin");
                    string strWizPassword = Functions.GetHashTableValueAsString(dataSetSourcesRow, "WizardPassword");
                    // The prefix check is case-insensitive and strips exactly its own length
                    // before decrypting with the same fixed key string that
                    // SaveChosenDataSetSourcesInfos encrypts with.
                    if (strWizPassword.ToLower().StartsWith("encrypted:"))
                        strWizPassword = GARRORIOCrypt.DecryptString(strWizPassword.Substring("Encrypted:".Length), "STORED_ACCOUNT_KEY_PLACEHOLDER");

                    // Without a stored login and without Windows login: a source on this server or
                    // "(local)" reuses the server's login and password; when the server has no
                    // login name, or the source is on another server, integrated security is used.
                    if (string.IsNullOrEmpty(strWizLogin) && !boolIsWizWindowsLogin)
                    {
                        if (!string.IsNullOrEmpty(server.LoginName))
                        {
                            // The exact name comparison is case-sensitive, while "(local)" is
                            // matched in any case.
                            if ((strServernavn == server.Name) ||
                                (strServernavn.ToUpper() == "(LOCAL)"))
                            {
                                strWizLogin = server.LoginName;
                                strWizPassword = server.LoginPassword;
                            }
                            else
                            {
                                boolIsWizWindowsLogin = true;
                            }
                        }
                        else
                        {
                            boolIsWizWindowsLogin = true;
                        }
                    }

                    dataSourceSet.DataSetSourceID = intDatasaetID;
                    dataSourceSet.DataSetSourceName = strDatasaetNavn;
                    dataSourceSet.DataSetSourceVersion = strDatasaetVersion;
                    dataSourceSet.DatabaseName = strDatabasenavn;
                    // The stored "(local)" marker is turned back into the real server name for use
                    // in memory.
                    dataSourceSet.SQLServerInfo.ServerName = strServernavn.ToUpper() == "(LOCAL)" ? server.Name : strServernavn;
                    dataSourceSet.SQLServerInfo.IntegratedSecurity = boolIsWizWindowsLogin;
                    dataSourceSet.SQLServerInfo.LoginName = strWizLogin;
                    dataSourceSet.SQLServerInfo.LoginPassword = strWizPassword;

                    result.DataSetSources.Add(dataSourceSet);
                }

                return result;

            }
            catch (Exception ex)
            {

                throw new FatalSystemException("Kunne ikke læse datakilder fra forrige wizardkørsel.", ex);
            }
        }

        /// <summary>
        /// Returns one RoleInfo per stored role row of the module; an empty result gives an empty
        /// list.
        /// </summary>
        private IList LoadPluginModuleRoles(string pluginIdentityName, string pluginModuleIdentityName, ISQLServer server)
        {
            try
            {
                string sql = Const.SQL_DM_HENT_PLUGINMODUL_ROLLER_KONFIG;
                IList roles = new ArrayList();

                sql = AddSQLParameter(sql, "#PluginIdentityName#", pluginIdentityName);
                sql = AddSQLParameter(sql, "#PluginModuleIdentityName#", pluginModuleIdentityName);

                Hashtable resultHashtable = server.DatabaseDM.ExecuteWithResults(sql);

                foreach (DictionaryEntry dictionaryEntry in resultHashtable)
                {
                    IRoleInfo roleInfo = new RoleInfo(Functions.GetHashTableValueAsString((Hashtable)dictionaryEntry.Value, "RolleNavn"));

                    roles.Add(roleInfo);
                }

                return roles;

            }
            catch (Exception ex)
            {

                throw new FatalSystemException("Kunne ikke læse modulroller fra forrige wizardkørsel.", ex);
            }
        }

        /// <summary>
        /// Passwords are always stored with the "Encrypted:" prefix that LoadPluginDataSetSources
        /// checks before decrypting, so a saved source round-trips through load.
        /// </summary>
        private void SaveChosenDataSetSourcesInfos(string pluginIdentityName, ISQLServer sqlServer, IChosenDataSetSourcesInfos chosenDataSetSourceInfos)
        {
            try
            {
                if (chosenDataSetSourceInfos != null)
                {
                    if (chosenDataSetSourceInfos.DataSetSources != null)
                    {
                        foreach (IDataSourceSetInfo dataSetInfo in chosenDataSetSourceInfos.DataSetSources)
                        {
                            // Each chosen source writes one row, including its wizard login and
                            // encrypted password. A null list or null DataSetSources writes nothing.
                            string sql = Const.SQL_DM_GEM_PLUGIN_DATASAET_KONFIG;
                            sql = AddSQLParameter(sql, "#PluginIdentityName#", pluginIdentityName);
                            sql = AddSQLParameter(sql, "#ServerName#", dataSetInfo.SQLServerInfo.ServerName);
                            sql = AddSQLParameter(sql, "#DatabaseName#", dataSetInfo.DatabaseName);
                            sql = AddSQLParameter(sql, "#DatasetName#", dataSetInfo.DataSetSourceName);
                            sql = AddSQLParameter(sql, "#DatasetVersion#", dataSetInfo.DataSetSourceVersion);
                            sql = AddSQLParameter(sql, "#IsWizWindowsLogin#", dataSetInfo.SQLServerInfo.IntegratedSecurity ? "1" : "0");
                            sql = AddSQLParameter(sql, "#WizLogin#", dataSetInfo.SQLServerInfo.LoginName);
                            sql = AddSQLParameter(sql, "#WizPassword#", "Encrypted:" + GARRORIOCrypt.EncryptString(dataSetInfo.SQLServerInfo.LoginPassword, "STORED_ACCOUNT_KEY_PLACEHOLDER"));
                            sqlServer.DatabaseDM.ExecuteImmediate(sql);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke gemme datasæt på plugin.", ex);
            }
        }

        /// <summary>
        /// Acts only for the NS plugin with at least one complete replacement; it makes sure each
        /// new server has a row, runs the linked-server setup over all chosen sources and marks the
        /// setup as complete, while the data set rows themselves are changed later by the NS update
        /// step.
        /// </summary>
        private void PrepareBusinessCentralSourceReplacement(ILDVPluginInfo pluginInfo, ISQLServer sqlServer)
        {
            int replacementCount = GetBusinessCentralSourceReplacementCount(pluginInfo);

            if (pluginInfo.IdentityName != "NS" ||
                replacementCount == 0 ||
                !HasBusinessCentralSourceReplacement(pluginInfo))
                return;

            // Needs at least as many chosen sources as replacements, e.g. two replacements with
            // only one chosen source throws; the save path rewraps this exception.
            if (pluginInfo.ChosenDataSetSourcesInfos == null ||
                pluginInfo.ChosenDataSetSourcesInfos.DataSetSources == null ||
                pluginInfo.ChosenDataSetSourcesInfos.DataSetSources.Count < replacementCount)
                throw new FatalSystemException("Business Central source replacement requires the selected replacement sources.");

            bool indexedReplacements = HasIndexedBusinessCentralSourceReplacements(pluginInfo);

            for (int replacementIndex = 0; replacementIndex < replacementCount; replacementIndex++)
            {
                string newServerKey = GetBusinessCentralSourceReplacementKey(
                    SourceReplacementNewServerKey,
                    replacementIndex,
                    indexedReplacements);

                EnsureBusinessCentralReplacementServer(
                    pluginInfo[newServerKey],
                    sqlServer);
            }

            // Receives the whole chosen source list, not only the replacement sources.
            sqlServer.LinkServerSetup(
                pluginInfo.ChosenDataSetSourcesInfos.DataSetSources,
                pluginInfo);

            MarkBusinessCentralSourceReplacementLinkSetupComplete(pluginInfo);
        }

        /// <summary>
        /// The batch upper-cases the name and stores this server's own names as "(local)", then
        /// inserts a server row with empty credentials and Windows login only when none exists;
        /// UPDLOCK and HOLDLOCK keep the range locked, so two runs cannot both insert, and the
        /// CATCH rolls back and re-raises the message so ExecuteImmediate throws.
        /// </summary>
        private void EnsureBusinessCentralReplacementServer(
            string newServerName,
            ISQLServer sqlServer)
        {
            string sql = @"
DECLARE @NewServerName varchar(255) = '#NewServerName#'

SET @NewServerName = UPPER(@NewServerName)
IF @NewServerName = UPPER(@@SERVERNAME) OR @NewServerName = '(LOCAL)' OR @NewServerName = 'LOCALHOST'
       SET @NewServerName = '(local)'

BEGIN TRY
       BEGIN TRANSACTION

       IF NOT EXISTS
       (
               SELECT 1
               FROM dbo.System_Servere WITH (UPDLOCK, HOLDLOCK)
               WHERE UPPER(ServerNavn) = UPPER(@NewServerName)
       )
       BEGIN
               INSERT INTO dbo.System_Servere (ServerNavn, WizardLogin, WizardPassword, ErWizardWindowsLogin)
               VALUES (@NewServerName, '', '', 1)
       END

       COMMIT TRANSACTION
END TRY
BEGIN CATCH
       IF @@TRANCOUNT > 0
               ROLLBACK TRANSACTION

       DECLARE @ErrorMessage nvarchar(4000)
       SET @ErrorMessage = ERROR_MESSAGE()
       RAISERROR('%s', 16, 1, @ErrorMessage)
END CATCH";

            // The name sits inside a quoted literal, which is why AddSQLParameter doubles its
            // quotes.
            sql = AddSQLParameter(sql, "#NewServerName#", newServerName);

            try
            {
                sqlServer.DatabaseEDV.ExecuteImmediate(sql);
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Could not prepare the Business Central linked-server configuration.", ex);
            }
        }

        /// <summary>
        /// Sets the completion key to "1" and lists it in NonPersistableInfo only once, whatever
        /// the number of calls.
        /// </summary>
        private void MarkBusinessCentralSourceReplacementLinkSetupComplete(ILDVPluginInfo pluginInfo)
        {
            pluginInfo[SourceReplacementLinkSetupCompleteKey] = "1";

            if (!pluginInfo.NonPersistableInfo.Contains(SourceReplacementLinkSetupCompleteKey))
                pluginInfo.NonPersistableInfo.Add(SourceReplacementLinkSetupCompleteKey);
        }

        /// <summary>
        /// Builds one batch that updates all NS replacements inside a single transaction, so one
        /// failing replacement rolls back all of them; the replacement keys are emptied only when
        /// the whole batch succeeds.
        /// </summary>
        private void UpdateBusinessCentralSourceReplacement(ILDVPluginInfo pluginInfo, ISQLServer sqlServer)
        {
            int replacementCount = GetBusinessCentralSourceReplacementCount(pluginInfo);

            if (pluginInfo.IdentityName != "NS" ||
                replacementCount == 0 ||
                !HasBusinessCentralSourceReplacement(pluginInfo))
                return;

            bool indexedReplacements = HasIndexedBusinessCentralSourceReplacements(pluginInfo);
            System.Text.StringBuilder sql = new System.Text.StringBuilder();
            sql.AppendLine("DECLARE @PluginID int");
            sql.AppendLine("BEGIN TRY");
            sql.AppendLine("       BEGIN TRANSACTION");
            // A missing NS plugin leaves @PluginID null and raises an error, which the CATCH
            // appended below rolls back.
            sql.AppendLine("       SELECT @PluginID = PluginID FROM dbo.System_Plugins WHERE PluginNavn = 'NS'");
            sql.AppendLine("       IF @PluginID IS NULL RAISERROR('Business Central source replacement requires the NS plugin.', 16, 1)");

            for (int replacementIndex = 0; replacementIndex < replacementCount; replacementIndex++)
            {
                string index = replacementIndex.ToString();
                // Per replacement the T-SQL finds the old data set row by expected ID or by
                // server, database and name, raises an error when it is missing, finds or inserts
                // the new server and database, rejects a new location already used by another data
                // set of the plugin, and then repoints the row and clears DatasaetKode.
                string updateSql = @"
		       DECLARE @ExpectedOldDataSetID#Index# int = #ExpectedOldDataSetID#
		       DECLARE @OldServerName#Index# varchar(255) = '#OldServerName#'
		       DECLARE @OldDatabaseName#Index# varchar(255) = '#OldDatabaseName#'
		       DECLARE @OldDataSetName#Index# varchar(255) = '#OldDataSetName#'
		       DECLARE @NewServerName#Index# varchar(255) = '#NewServerName#'
		       DECLARE @NewDatabaseName#Index# varchar(255) = '#NewDatabaseName#'
		       DECLARE @NewDataSetName#Index# varchar(255) = '#NewDataSetName#'
		       DECLARE @NewDataSetVersion#Index# varchar(255) = '#NewDataSetVersion#'
		       DECLARE @OldDataSetID#Index# int
		       DECLARE @NewServerID#Index# int
		       DECLARE @NewDatabaseID#Index# int

		       SET @OldServerName#Index# = UPPER(@OldServerName#Index#)
		       IF @OldServerName#Index# = UPPER(@@SERVERNAME) OR @OldServerName#Index# = '(LOCAL)' OR @OldServerName#Index# = 'LOCALHOST'
			       SET @OldServerName#Index# = '(local)'

		       SET @NewServerName#Index# = UPPER(@NewServerName#Index#)
		       IF @NewServerName#Index# = UPPER(@@SERVERNAME) OR @NewServerName#Index# = '(LOCAL)' OR @NewServerName#Index# = 'LOCALHOST'
			       SET @NewServerName#Index# = '(local)'

		       IF ISNULL(@ExpectedOldDataSetID#Index#, 0) > 0
		       BEGIN
			       SELECT @OldDataSetID#Index# = Ds.KildeDatasaetID
			       FROM dbo.System_KildeDatasaets Ds WITH (UPDLOCK, HOLDLOCK)
			       WHERE Ds.KildeDatasaetID = @ExpectedOldDataSetID#Index#
			         AND Ds.PluginID = @PluginID
			         AND Ds.DatasaetNavn = @OldDataSetName#Index#
		       END
		       ELSE
		       BEGIN
			       SELECT @OldDataSetID#Index# = Ds.KildeDatasaetID
			       FROM dbo.System_KildeDatasaets Ds WITH (UPDLOCK, HOLDLOCK)
			       INNER JOIN dbo.System_KildeDatabaser Db ON Ds.KildeDatabaseID = Db.KildeDatabaseID
			       INNER JOIN dbo.System_Servere S ON Db.ServerID = S.ServerID
			       WHERE Ds.PluginID = @PluginID
			         AND UPPER(S.ServerNavn) = UPPER(@OldServerName#Index#)
			         AND Db.DatabaseNavn = @OldDatabaseName#Index#
			         AND Ds.DatasaetNavn = @OldDataSetName#Index#
		       END

		       IF @OldDataSetID#Index# IS NULL
			       RAISERROR('The configured NS source to replace was not found.', 16, 1)

		       SELECT @NewServerID#Index# = ServerID
		       FROM dbo.System_Servere
		       WHERE UPPER(ServerNavn) = UPPER(@NewServerName#Index#)

		       IF @NewServerID#Index# IS NULL
		       BEGIN
			       INSERT INTO dbo.System_Servere (ServerNavn, WizardLogin, WizardPassword, ErWizardWindowsLogin)
			       VALUES (@NewServerName#Index#, '', '', 1)
			       SET @NewServerID#Index# = @@IDENTITY
		       END

		       SELECT @NewDatabaseID#Index# = KildeDatabaseID
		       FROM dbo.System_KildeDatabaser
		       WHERE ServerID = @NewServerID#Index#
			 AND DatabaseNavn = @NewDatabaseName#Index#

		       IF @NewDatabaseID#Index# IS NULL
		       BEGIN
			       INSERT INTO dbo.System_KildeDatabaser (ServerID, DatabaseNavn)
			       VALUES (@NewServerID#Index#, @NewDatabaseName#Index#)
			       SET @NewDatabaseID#Index# = @@IDENTITY
		       END

		       IF EXISTS
		       (
			       SELECT 1
			       FROM dbo.System_KildeDatasaets
			       WHERE PluginID = @PluginID
				 AND KildeDatabaseID = @NewDatabaseID#Index#
				 AND DatasaetNavn = @NewDataSetName#Index#
				 AND KildeDatasaetID <> @OldDataSetID#Index#
		       )
			       RAISERROR('The selected Business Central source is already configured.', 16, 1)

		       UPDATE dbo.System_KildeDatasaets
		       SET KildeDatabaseID = @NewDatabaseID#Index#,
			       DatasaetNavn = @NewDataSetName#Index#,
			       DatasaetVersion = @NewDataSetVersion#Index#,
			       DatasaetKode = ''
		       WHERE KildeDatasaetID = @OldDataSetID#Index#
		";

                // The index suffix is applied first so each block declares its own variables, e.g.
                // index 1 gives @OldServerName1; without it a second block would declare the same
                // names again in one batch.
                updateSql = updateSql.Replace("#Index#", index);
                string expectedOldDataSetIdKey = GetBusinessCentralSourceReplacementKey(SourceReplacementOldDataSetIdKey, replacementIndex, indexedReplacements);
                int expectedOldDataSetIdValue;
                // The ID is placed unquoted, so only a value that parses as an int is passed and
                // reformatted, e.g. "42" gives 42; a missing, empty or non-numeric key gives NULL,
                // and NULL or any value up to 0 selects the lookup by name.
                string expectedOldDataSetId = pluginInfo.ConstainsKey(expectedOldDataSetIdKey) && !pluginInfo.IsNullOrEmpty(expectedOldDataSetIdKey)
                    && int.TryParse(pluginInfo[expectedOldDataSetIdKey], out expectedOldDataSetIdValue)
                    ? expectedOldDataSetIdValue.ToString()
                    : "NULL";
                updateSql = AddSQLParameter(updateSql, "#ExpectedOldDataSetID#", expectedOldDataSetId);
                updateSql = AddSQLParameter(updateSql, "#OldServerName#", pluginInfo[GetBusinessCentralSourceReplacementKey(SourceReplacementOldServerKey, replacementIndex, indexedReplacements)]);
                updateSql = AddSQLParameter(updateSql, "#OldDatabaseName#", pluginInfo[GetBusinessCentralSourceReplacementKey(SourceReplacementOldDatabaseKey, replacementIndex, indexedReplacements)]);
                updateSql = AddSQLParameter(updateSql, "#OldDataSetName#", pluginInfo[GetBusinessCentralSourceReplacementKey(SourceReplacementOldDataSetKey, replacementIndex, indexedReplacements)]);
                updateSql = AddSQLParameter(updateSql, "#NewServerName#", pluginInfo[GetBusinessCentralSourceReplacementKey(SourceReplacementNewServerKey, replacementIndex, indexedReplacements)]);
                updateSql = AddSQLParameter(updateSql, "#NewDatabaseName#", pluginInfo[GetBusinessCentralSourceReplacementKey(SourceReplacementNewDatabaseKey, replacementIndex, indexedReplacements)]);
                updateSql = AddSQLParameter(updateSql, "#NewDataSetName#", pluginInfo[GetBusinessCentralSourceReplacementKey(SourceReplacementNewDataSetKey, replacementIndex, indexedReplacements)]);
                updateSql = AddSQLParameter(updateSql, "#NewDataSetVersion#", pluginInfo[GetBusinessCentralSourceReplacementKey(SourceReplacementNewVersionKey, replacementIndex, indexedReplacements)]);
                sql.AppendLine(updateSql);
            }

            // Closes the transaction and adds a CATCH that rolls back and re-raises the original
            // message, so ExecuteImmediate throws on any failed block.
            sql.AppendLine("       COMMIT TRANSACTION");
            sql.AppendLine("END TRY");
            sql.AppendLine("BEGIN CATCH");
            sql.AppendLine("       IF @@TRANCOUNT > 0 ROLLBACK TRANSACTION");
            sql.AppendLine("       DECLARE @ErrorMessage nvarchar(4000)");
            sql.AppendLine("       SET @ErrorMessage = ERROR_MESSAGE()");
            sql.AppendLine("       RAISERROR('%s', 16, 1, @ErrorMessage)");
            sql.AppendLine("END CATCH");

            try
            {
                sqlServer.DatabaseEDV.ExecuteImmediate(sql.ToString());
                // Emptying runs only after a successful execution; when the batch throws, the keys
                // stay so the next save can retry.
                ClearBusinessCentralSourceReplacement(pluginInfo, replacementCount, indexedReplacements);
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Could not update the NS dataset to Business Central.", ex);
            }
        }

        /// <summary>
        /// True only when every required key exists and is non-empty for every index, e.g. two
        /// indexed replacements check 14 keys; the old data set ID key is not required.
        /// </summary>
        private bool HasBusinessCentralSourceReplacement(ILDVPluginInfo pluginInfo)
        {
            int replacementCount = GetBusinessCentralSourceReplacementCount(pluginInfo);
            if (replacementCount == 0)
                return false;

            bool indexedReplacements = HasIndexedBusinessCentralSourceReplacements(pluginInfo);
            string[] keys = new string[]
            {
                SourceReplacementOldServerKey,
                SourceReplacementOldDatabaseKey,
                SourceReplacementOldDataSetKey,
                SourceReplacementNewServerKey,
                SourceReplacementNewDatabaseKey,
                SourceReplacementNewDataSetKey,
                SourceReplacementNewVersionKey
            };

            for (int replacementIndex = 0; replacementIndex < replacementCount; replacementIndex++)
            {
                for (int keyIndex = 0; keyIndex < keys.Length; keyIndex++)
                {
                    string key = GetBusinessCentralSourceReplacementKey(keys[keyIndex], replacementIndex, indexedReplacements);
                    if (!pluginInfo.ConstainsKey(key) || pluginInfo.IsNullOrEmpty(key))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// In indexed mode the count key is parsed, e.g. "3" gives 3 while "0", "-1" or "x" give 0;
        /// otherwise it returns 1 when all seven unindexed keys are filled and 0 when any is
        /// missing or empty.
        /// </summary>
        private int GetBusinessCentralSourceReplacementCount(ILDVPluginInfo pluginInfo)
        {
            if (HasIndexedBusinessCentralSourceReplacements(pluginInfo))
            {
                int replacementCount;
                if (!int.TryParse(pluginInfo[SourceReplacementCountKey], out replacementCount) || replacementCount <= 0)
                    return 0;

                return replacementCount;
            }

            string[] keys = new string[]
            {
                SourceReplacementOldServerKey,
                SourceReplacementOldDatabaseKey,
                SourceReplacementOldDataSetKey,
                SourceReplacementNewServerKey,
                SourceReplacementNewDatabaseKey,
                SourceReplacementNewDataSetKey,
                SourceReplacementNewVersionKey
            };

            for (int keyIndex = 0; keyIndex < keys.Length; keyIndex++)
            {
                if (!pluginInfo.ConstainsKey(keys[keyIndex]) || pluginInfo.IsNullOrEmpty(keys[keyIndex]))
                    return 0;
            }

            return 1;
        }

        /// <summary>
        /// Indexed mode depends only on the count key being non-empty, so a count of "0" still
        /// means indexed mode, with zero replacements.
        /// </summary>
        private bool HasIndexedBusinessCentralSourceReplacements(ILDVPluginInfo pluginInfo)
        {
            return pluginInfo.ConstainsKey(SourceReplacementCountKey)
                && !pluginInfo.IsNullOrEmpty(SourceReplacementCountKey);
        }

        /// <summary>
        /// Appends the plain decimal index, e.g. index 2 gives the key followed by "2"; in
        /// non-indexed mode the key is used unchanged.
        /// </summary>
        private string GetBusinessCentralSourceReplacementKey(string key, int index, bool indexedReplacements)
        {
            if (!indexedReplacements)
                return key;

            return key + index.ToString();
        }

        /// <summary>
        /// Sets keys to empty rather than removing them, which makes the completeness checks fail
        /// next time; once the count key is empty, later checks fall back to the unindexed keys,
        /// and the old data set ID and completion keys keep their values.
        /// </summary>
        private void ClearBusinessCentralSourceReplacement(ILDVPluginInfo pluginInfo, int replacementCount, bool indexedReplacements)
        {
            if (pluginInfo.ConstainsKey(SourceReplacementCountKey))
                pluginInfo[SourceReplacementCountKey] = string.Empty;

            string[] keys = new string[]
            {
                SourceReplacementOldServerKey,
                SourceReplacementOldDatabaseKey,
                SourceReplacementOldDataSetKey,
                SourceReplacementNewServerKey,
                SourceReplacementNewDatabaseKey,
                SourceReplacementNewDataSetKey,
                SourceReplacementNewVersionKey
            };

            for (int replacementIndex = 0; replacementIndex < replacementCount; replacementIndex++)
            {
                for (int keyIndex = 0; keyIndex < keys.Length; keyIndex++)
                {
                    string key = GetBusinessCentralSourceReplacementKey(keys[keyIndex], replacementIndex, indexedReplacements);
                    if (pluginInfo.ConstainsKey(key))
                        pluginInfo[key] = string.Empty;
                }
            }
        }

        /// <summary>
        /// Acts only for the SLS plugin with a complete replacement: it checks the chosen sources,
        /// points a local replacement source at the real server name, ensures the server row, runs
        /// the linked-server setup and marks it complete.
        /// </summary>
        private void PrepareSLSSourceReplacement(ILDVPluginInfo pluginInfo, ISQLServer sqlServer)
        {
            if (pluginInfo.IdentityName != "SLS" ||
                !HasSLSSourceReplacement(pluginInfo))
                return;

            IDataSourceSetInfo replacementDataSet = ValidateSLSSourceReplacement(pluginInfo, sqlServer.Name);
            // A local replacement source gets a new server info carrying this server's name and
            // the same credentials and certificate setting, instead of the existing info object
            // being modified.
            if (IsLocalSLSServerName(replacementDataSet.SQLServerName, sqlServer.Name))
            {
                ISQLServerInfo currentServerInfo = replacementDataSet.SQLServerInfo;
                ISQLServerInfo localServerInfo = new SQLServerInfo();
                localServerInfo.ServerName = sqlServer.Name;
                localServerInfo.IntegratedSecurity = currentServerInfo.IntegratedSecurity;
                localServerInfo.LoginName = currentServerInfo.LoginName;
                localServerInfo.LoginPassword = currentServerInfo.LoginPassword;
                localServerInfo.TrustServerCertificate = currentServerInfo.TrustServerCertificate;
                replacementDataSet.SQLServerInfo = localServerInfo;
            }

            EnsureSLSReplacementServer(pluginInfo, sqlServer);

            sqlServer.LinkServerSetup(
                pluginInfo.ChosenDataSetSourcesInfos.DataSetSources,
                pluginInfo);

            MarkSLSSourceReplacementLinkSetupComplete(pluginInfo);
        }

        /// <summary>
        /// Requires matching normalised old and new data set names, a different server or database,
        /// no chosen source still at the old location, and exactly one chosen source at the new
        /// location and with the new name; that source is returned.
        /// </summary>
        private IDataSourceSetInfo ValidateSLSSourceReplacement(ILDVPluginInfo pluginInfo, string localServerName)
        {
            if (pluginInfo.ChosenDataSetSourcesInfos == null ||
                pluginInfo.ChosenDataSetSourcesInfos.DataSetSources == null)
                throw new FatalSystemException("SLS source replacement requires selected SLS sources.");

            string oldDataSetName = NormalizeSLSDataSetName(
                pluginInfo[SLSSourceReplacementOldDataSetKey]);
            string newDataSetName = NormalizeSLSDataSetName(
                pluginInfo[SLSSourceReplacementNewDataSetKey]);

            if (!string.Equals(oldDataSetName, newDataSetName, StringComparison.OrdinalIgnoreCase))
                throw new FatalSystemException("SLS source replacement requires the old and new dataset names to match.");

            // E.g. old "(local)"/DB1 and new "localhost"/db1 normalise to the same source and are
            // rejected.
            if (IsSameSLSSource(
                pluginInfo[SLSSourceReplacementOldServerKey],
                pluginInfo[SLSSourceReplacementOldDatabaseKey],
                oldDataSetName,
                pluginInfo[SLSSourceReplacementNewServerKey],
                pluginInfo[SLSSourceReplacementNewDatabaseKey],
                newDataSetName,
                localServerName))
                throw new FatalSystemException("SLS source replacement requires a different server or database.");

            int oldMatches = 0;
            int newMatches = 0;
            int nameMatches = 0;
            IDataSourceSetInfo replacementDataSet = null;

            foreach (IDataSourceSetInfo dataSet in pluginInfo.ChosenDataSetSourcesInfos.DataSetSources)
            {
                string selectedDataSetName = NormalizeSLSDataSetName(dataSet.DataSetSourceName);

                if (string.Equals(selectedDataSetName, newDataSetName, StringComparison.OrdinalIgnoreCase))
                    nameMatches++;

                if (IsSameSLSSource(
                    dataSet.SQLServerName,
                    dataSet.DatabaseName,
                    selectedDataSetName,
                    pluginInfo[SLSSourceReplacementOldServerKey],
                    pluginInfo[SLSSourceReplacementOldDatabaseKey],
                    oldDataSetName,
                    localServerName))
                    oldMatches++;

                if (IsSameSLSSource(
                    dataSet.SQLServerName,
                    dataSet.DatabaseName,
                    selectedDataSetName,
                    pluginInfo[SLSSourceReplacementNewServerKey],
                    pluginInfo[SLSSourceReplacementNewDatabaseKey],
                    newDataSetName,
                    localServerName))
                {
                    replacementDataSet = dataSet;
                    newMatches++;
                }
            }

            // E.g. chosen sources SRV2/DB1/G12345 and SRV3/DB1/12345 give a name count of 2 and
            // throw, even though one of them matches the new location.
            if (oldMatches != 0 || newMatches != 1 || nameMatches != 1)
                throw new FatalSystemException("SLS source replacement requires exactly one selected replacement and no ambiguous dataset source.");

            return replacementDataSet;
        }

        /// <summary>
        /// Server names are normalised, database names compared case-insensitively and data set
        /// names normalised before comparing.
        /// </summary>
        private static bool IsSameSLSSource(
            string firstServer,
            string firstDatabase,
            string firstDataSet,
            string secondServer,
            string secondDatabase,
            string secondDataSet,
            string localServerName)
        {
            return string.Equals(
                    NormalizeSLSServerName(firstServer, localServerName),
                    NormalizeSLSServerName(secondServer, localServerName),
                    StringComparison.OrdinalIgnoreCase)
                && string.Equals(firstDatabase, secondDatabase, StringComparison.OrdinalIgnoreCase)
                && string.Equals(NormalizeSLSDataSetName(firstDataSet), NormalizeSLSDataSetName(secondDataSet), StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsLocalSLSServerName(string serverName, string localServerName)
        {
            return string.Equals(NormalizeSLSServerName(serverName, localServerName), "(LOCAL)", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Null or empty gives an empty string; "(local)", "localhost", "." or the local server
        /// name in any case give "(LOCAL)"; any other name is upper-cased, e.g. "srv1" gives
        /// "SRV1".
        /// </summary>
        private static string NormalizeSLSServerName(string serverName, string localServerName)
        {
            if (string.IsNullOrEmpty(serverName))
                return string.Empty;

            if (string.Equals(serverName, "(local)", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(serverName, "localhost", StringComparison.OrdinalIgnoreCase) ||
                serverName == "." ||
                string.Equals(serverName, localServerName, StringComparison.OrdinalIgnoreCase))
                return "(LOCAL)";

            return serverName.ToUpperInvariant();
        }

        /// <summary>
        /// A leading G in any case is dropped and at most five following characters are kept,
        /// matching the T-SQL SUBSTRING(name, 2, 5) in the SLS update; e.g. "G12345X" gives
        /// "12345", "g12" gives "12", "ABCDEFG" gives "ABCDEFG".
        /// </summary>
        private static string NormalizeSLSDataSetName(string dataSetName)
        {
            if (string.IsNullOrEmpty(dataSetName))
                return string.Empty;

            string normalized = dataSetName;
            if (normalized.StartsWith("G", StringComparison.OrdinalIgnoreCase))
            {
                normalized = normalized.Substring(1);
                if (normalized.Length > 5)
                    normalized = normalized.Substring(0, 5);
            }

            return normalized.ToUpperInvariant();
        }

        /// <summary>
        /// Same insert-if-missing batch as the NS version, but it also treats
        /// SERVERPROPERTY('ServerName') and "." as this server.
        /// </summary>
        private void EnsureSLSReplacementServer(ILDVPluginInfo pluginInfo, ISQLServer sqlServer)
        {
            string sql = @"
DECLARE @NewServerName varchar(255) = '#NewServerName#'

SET @NewServerName = UPPER(@NewServerName)
IF @NewServerName = UPPER(@@SERVERNAME) OR @NewServerName = UPPER(CONVERT(varchar(255), SERVERPROPERTY('ServerName'))) OR @NewServerName = '(LOCAL)' OR @NewServerName = 'LOCALHOST' OR @NewServerName = '.'
	SET @NewServerName = '(local)'

BEGIN TRY
	BEGIN TRANSACTION

	IF NOT EXISTS
	(
		SELECT 1
		FROM dbo.System_Servere WITH (UPDLOCK, HOLDLOCK)
		WHERE UPPER(ServerNavn) = UPPER(@NewServerName)
	)
	BEGIN
		INSERT INTO dbo.System_Servere (ServerNavn, WizardLogin, WizardPassword, ErWizardWindowsLogin)
		VALUES (@NewServerName, '', '', 1)
	END

	COMMIT TRANSACTION
END TRY
BEGIN CATCH
	IF @@TRANCOUNT > 0
		ROLLBACK TRANSACTION

	DECLARE @ErrorMessage nvarchar(4000)
	SET @ErrorMessage = ERROR_MESSAGE()
	RAISERROR('%s', 16, 1, @ErrorMessage)
END CATCH";

            sql = AddSQLParameter(sql, "#NewServerName#", pluginInfo[SLSSourceReplacementNewServerKey]);

            try
            {
                sqlServer.DatabaseEDV.ExecuteImmediate(sql);
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Could not prepare the SLS linked-server configuration.", ex);
            }
        }

        /// <summary>
        /// Same marking as for NS, using the SLS completion key.
        /// </summary>
        private void MarkSLSSourceReplacementLinkSetupComplete(ILDVPluginInfo pluginInfo)
        {
            pluginInfo[SLSSourceReplacementLinkSetupCompleteKey] = "1";

            if (!pluginInfo.NonPersistableInfo.Contains(SLSSourceReplacementLinkSetupCompleteKey))
                pluginInfo.NonPersistableInfo.Add(SLSSourceReplacementLinkSetupCompleteKey);
        }

        /// <summary>
        /// Repoints the single old SLS data set row in one transaction: it requires exactly one SLS
        /// plugin and exactly one old row, refuses duplicate server or database rows, inserts
        /// missing ones, rejects a taken new location and requires exactly one updated row; the
        /// keys are emptied only on success.
        /// </summary>
        private void UpdateSLSSourceReplacement(ILDVPluginInfo pluginInfo, ISQLServer sqlServer)
        {
            if (pluginInfo.IdentityName != "SLS" ||
                !HasSLSSourceReplacement(pluginInfo))
                return;

            string sql = @"
DECLARE @OldServerName varchar(255) = '#OldServerName#'
DECLARE @OldDatabaseName varchar(255) = '#OldDatabaseName#'
DECLARE @OldDataSetName varchar(255) = '#OldDataSetName#'
DECLARE @NewServerName varchar(255) = '#NewServerName#'
DECLARE @NewDatabaseName varchar(255) = '#NewDatabaseName#'
DECLARE @NewDataSetName varchar(255) = '#NewDataSetName#'
DECLARE @NewDataSetVersion varchar(255) = '#NewDataSetVersion#'
DECLARE @PluginID int
DECLARE @PluginCount int
DECLARE @OldDataSetID int
DECLARE @OldDataSetCount int
DECLARE @NewServerID int
DECLARE @NewServerCount int
DECLARE @NewDatabaseID int
DECLARE @NewDatabaseCount int

IF LEFT(@OldDataSetName, 1) = 'G'
	SET @OldDataSetName = SUBSTRING(@OldDataSetName, 2, 5)
IF LEFT(@NewDataSetName, 1) = 'G'
	SET @NewDataSetName = SUBSTRING(@NewDataSetName, 2, 5)

SET @OldServerName = UPPER(@OldServerName)
IF @OldServerName = UPPER(@@SERVERNAME) OR @OldServerName = UPPER(CONVERT(varchar(255), SERVERPROPERTY('ServerName'))) OR @OldServerName = '(LOCAL)' OR @OldServerName = 'LOCALHOST' OR @OldServerName = '.'
	SET @OldServerName = '(local)'

SET @NewServerName = UPPER(@NewServerName)
IF @NewServerName = UPPER(@@SERVERNAME) OR @NewServerName = UPPER(CONVERT(varchar(255), SERVERPROPERTY('ServerName'))) OR @NewServerName = '(LOCAL)' OR @NewServerName = 'LOCALHOST' OR @NewServerName = '.'
	SET @NewServerName = '(local)'

BEGIN TRY
	BEGIN TRANSACTION

	SELECT @PluginID = MIN(PluginID), @PluginCount = COUNT(*)
	FROM dbo.System_Plugins
	WHERE PluginNavn = 'SLS'

	IF @PluginCount <> 1
		RAISERROR('SLS source replacement requires exactly one SLS plugin.', 16, 1)

	SELECT @OldDataSetID = MIN(Ds.KildeDatasaetID), @OldDataSetCount = COUNT(*)
	FROM dbo.System_KildeDatasaets Ds WITH (UPDLOCK, HOLDLOCK)
	INNER JOIN dbo.System_KildeDatabaser Db ON Ds.KildeDatabaseID = Db.KildeDatabaseID
	INNER JOIN dbo.System_Servere S ON Db.ServerID = S.ServerID
	WHERE Ds.PluginID = @PluginID
	  AND UPPER(S.ServerNavn) = UPPER(@OldServerName)
	  AND Db.DatabaseNavn = @OldDatabaseName
	  AND Ds.DatasaetNavn = @OldDataSetName

	IF @OldDataSetCount <> 1
		RAISERROR('The configured SLS source to replace was not found uniquely.', 16, 1)

	SELECT @NewServerID = MIN(ServerID), @NewServerCount = COUNT(*)
	FROM dbo.System_Servere WITH (UPDLOCK, HOLDLOCK)
	WHERE UPPER(ServerNavn) = UPPER(@NewServerName)

	IF @NewServerCount > 1
		RAISERROR('The selected SLS server is configured more than once.', 16, 1)

	IF @NewServerCount = 0
	BEGIN
		INSERT INTO dbo.System_Servere (ServerNavn, WizardLogin, WizardPassword, ErWizardWindowsLogin)
		VALUES (@NewServerName, '', '', 1)
		SET @NewServerID = CONVERT(int, SCOPE_IDENTITY())
	END

	SELECT @NewDatabaseID = MIN(KildeDatabaseID), @NewDatabaseCount = COUNT(*)
	FROM dbo.System_KildeDatabaser WITH (UPDLOCK, HOLDLOCK)
	WHERE ServerID = @NewServerID
	  AND DatabaseNavn = @NewDatabaseName

	IF @NewDatabaseCount > 1
		RAISERROR('The selected SLS source database is configured more than once.', 16, 1)

	IF @NewDatabaseCount = 0
	BEGIN
		INSERT INTO dbo.System_KildeDatabaser (ServerID, DatabaseNavn)
		VALUES (@NewServerID, @NewDatabaseName)
		SET @NewDatabaseID = CONVERT(int, SCOPE_IDENTITY())
	END

	IF EXISTS
	(
		SELECT 1
		FROM dbo.System_KildeDatasaets WITH (UPDLOCK, HOLDLOCK)
		WHERE PluginID = @PluginID
		  AND KildeDatabaseID = @NewDatabaseID
		  AND DatasaetNavn = @NewDataSetName
		  AND KildeDatasaetID <> @OldDataSetID
	)
		RAISERROR('The selected SLS source is already configured.', 16, 1)

	UPDATE dbo.System_KildeDatasaets
	SET KildeDatabaseID = @NewDatabaseID,
		DatasaetNavn = @NewDataSetName,
		DatasaetVersion = @NewDataSetVersion,
		DatasaetKode = ''
	WHERE KildeDatasaetID = @OldDataSetID

	IF @@ROWCOUNT <> 1
		RAISERROR('The configured SLS source could not be updated.', 16, 1)

	COMMIT TRANSACTION
END TRY
BEGIN CATCH
	IF @@TRANCOUNT > 0
		ROLLBACK TRANSACTION

	DECLARE @ErrorMessage nvarchar(4000)
	SET @ErrorMessage = ERROR_MESSAGE()
	RAISERROR('%s', 16, 1, @ErrorMessage)
END CATCH";

            // Names are passed raw; the batch normalises data set and server names itself in the
            // same way as the normalisation methods in C#.
            sql = AddSQLParameter(sql, "#OldServerName#", pluginInfo[SLSSourceReplacementOldServerKey]);
            sql = AddSQLParameter(sql, "#OldDatabaseName#", pluginInfo[SLSSourceReplacementOldDatabaseKey]);
            sql = AddSQLParameter(sql, "#OldDataSetName#", pluginInfo[SLSSourceReplacementOldDataSetKey]);
            sql = AddSQLParameter(sql, "#NewServerName#", pluginInfo[SLSSourceReplacementNewServerKey]);
            sql = AddSQLParameter(sql, "#NewDatabaseName#", pluginInfo[SLSSourceReplacementNewDatabaseKey]);
            sql = AddSQLParameter(sql, "#NewDataSetName#", pluginInfo[SLSSourceReplacementNewDataSetKey]);
            sql = AddSQLParameter(sql, "#NewDataSetVersion#", pluginInfo[SLSSourceReplacementNewVersionKey]);

            try
            {
                sqlServer.DatabaseEDV.ExecuteImmediate(sql);
                // Runs only when the batch succeeds; on failure the keys stay for a later retry.
                ClearSLSSourceReplacement(pluginInfo);
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Could not update the existing SLS dataset source.", ex);
            }
        }

        /// <summary>
        /// Needs the six name keys present and non-empty; the version key only has to exist, so an
        /// empty version still counts as complete.
        /// </summary>
        private bool HasSLSSourceReplacement(ILDVPluginInfo pluginInfo)
        {
            string[] keys = new string[]
            {
                SLSSourceReplacementOldServerKey,
                SLSSourceReplacementOldDatabaseKey,
                SLSSourceReplacementOldDataSetKey,
                SLSSourceReplacementNewServerKey,
                SLSSourceReplacementNewDatabaseKey,
                SLSSourceReplacementNewDataSetKey
            };

            for (int keyIndex = 0; keyIndex < keys.Length; keyIndex++)
            {
                if (!pluginInfo.ConstainsKey(keys[keyIndex]) ||
                    pluginInfo.IsNullOrEmpty(keys[keyIndex]))
                    return false;
            }

            return pluginInfo.ConstainsKey(SLSSourceReplacementNewVersionKey);
        }

        /// <summary>
        /// Empties all seven keys, so the completeness check fails on later saves; the completion
        /// key is left as it is.
        /// </summary>
        private void ClearSLSSourceReplacement(ILDVPluginInfo pluginInfo)
        {
            pluginInfo[SLSSourceReplacementOldServerKey] = string.Empty;
            pluginInfo[SLSSourceReplacementOldDatabaseKey] = string.Empty;
            pluginInfo[SLSSourceReplacementOldDataSetKey] = string.Empty;
            pluginInfo[SLSSourceReplacementNewServerKey] = string.Empty;
            pluginInfo[SLSSourceReplacementNewDatabaseKey] = string.Empty;
            pluginInfo[SLSSourceReplacementNewDataSetKey] = string.Empty;
            pluginInfo[SLSSourceReplacementNewVersionKey] = string.Empty;
        }

        #endregion
    }
}
