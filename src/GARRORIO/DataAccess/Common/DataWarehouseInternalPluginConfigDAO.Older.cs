/*
 * Stores the choices of a wizard run as rows in the DM, EDV and master databases and reads them
 * back on the next run. Each statement is a Const SQL template whose #Name# placeholders
 * AddSQLParameter fills by plain text replacement. LoadChosenUsersInfo and LoadAllPluginInfos
 * rebuild users, plugins, modules, roles and data set sources from DM and mark what was chosen
 * before. SaveAllPluginInfos writes the state controller's chosen plugins in a fixed order, then
 * the dimension mappings, dynamic dimensions and users. The class keeps no state between calls,
 * and most methods wrap any failure in a FatalSystemException with a Danish message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Domain.InfoClasses;
using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;
using GARRORIO.Interfaces.DataAccess;
using GARRORIO.Interfaces.Info;
using GARRORIO.Interfaces.Plugin;
using GARRORIO.Framework.Classes;

namespace GARRORIO.DataAccess.Common
{
	/// <summary>
	/// Holds no fields, so one instance can serve several servers; every method is given the server
	/// or database it works on.
	/// </summary>
	public class DataWarehouseInternalPluginConfigDAO: IDataWarehouseInternalConfigDAO
	{
		public DataWarehouseInternalPluginConfigDAO()
		{
		}

		#region IDataWarehouseConfigDAO Members

		public String VersionTjek(ISQLServer server)
		{
			return "";
		}


		public IUsersInfo LoadChosenUsersInfo(ISQLServer server)
		{
			try
			{
				// One query returns every saved user; the Hashtable maps each row key to a
				// column-name Hashtable, and its enumeration order sets the order of info.Users.
				Hashtable htValues = server.DatabaseDM.ExecuteWithResults(Const.SQL_DM_HENT_BRUGERE_KONFIG);
		
				IUsersInfo info = new UsersInfo();
				foreach (DictionaryEntry entry in htValues)
				{
					Hashtable domainValues = entry.Value as Hashtable;

					String strLogin = Functions.GetHashTableValueAsString(domainValues, "Login");
					String strFullName = Functions.GetHashTableValueAsString(domainValues, "BrugerNavn");
					String strWindowsUser = Functions.GetHashTableValueAsString(domainValues, "ErWindowsBruger");
					String strGroupType = Functions.GetHashTableValueAsString(domainValues, "ErWindowsGruppe");

					// The two Windows flag columns become one DatawareHouseUserType; a user-type
					// value other than true/false/1/0 makes GetDataWareHouseType throw, and that
					// aborts the whole load.
					DatawareHouseUserType domainType = GetDataWareHouseType(strGroupType, strWindowsUser, strLogin);
					IDataWarehouseUserInfo userInfo = new DataWarehouseUserInfo(strFullName, strLogin, domainType);
					// Roles are fetched with a separate query per login, so N users cost N + 1
					// queries.
					userInfo.Roles = LoadUserRoleInfo(server.DatabaseDM, strLogin);
					info.Users.Add(userInfo);
				}
				return info;
			}
			catch (Exception e)
			{
				throw new FatalSystemException("Kunne ikke læse brugere fra forrige wizardkørsel.", e);		
			}
		}

		public void LoadAllPluginInfos(ISQLServer server, IWizardPluginManager pluginManager, IStateController stateController)
		{
			try
			{
				IChosenPluginInfos pluginInfos = stateController.ChosenPluginInfos;

				foreach (ILDVPlugin plugin in pluginManager.Plugins)
				{
					// Internal plugins are only flagged as chosen and are never added to
					// ChosenPluginInfosAll; only external plugins are looked up in DM.
					if (plugin is IPluginInternal == false)
					{

						String strSql = Const.SQL_DM_HENT_PLUGIN_KONFIG;
						strSql = AddSQLParameter(strSql, "#PluginIdentityName#", plugin.PluginInfo.IdentityName);
						Hashtable htPluginValues = server.DatabaseDM.ExecuteWithResults(strSql);

						// A plugin without a saved row keeps its defaults and is left out of
						// ChosenPluginInfosAll.
						if (htPluginValues != null && htPluginValues.Count != 0)
						{
							plugin.PluginInfo.ChosenInLastWizardRun = true;

							// Hent og sæt datasæt på plugin
							plugin.PluginInfo.ChosenDataSetSourcesInfos = LoadPluginDataSetSources(plugin.PluginInfo, server);
							// An empty data set list is stored as null, and the save code checks
							// for null before it walks the list.
							if (plugin.PluginInfo.ChosenDataSetSourcesInfos.DataSetSources.Count == 0)
							{
								plugin.PluginInfo.ChosenDataSetSourcesInfos = null;
							}
				
							strSql = Const.SQL_DM_HENT_PLUGINMODULER_KONFIG;
							strSql = AddSQLParameter(strSql, "#PluginIdentityName#", plugin.PluginInfo.IdentityName);
							Hashtable htPluginModuleValues = server.DatabaseDM.ExecuteWithResults(strSql);

							foreach (DictionaryEntry pluginModuleEntry in htPluginModuleValues)
							{
								string strModuleName = Functions.GetHashTableValueAsString(pluginModuleEntry.Value as Hashtable, "ModulNavn");
					
								// A module name saved by an earlier run that this plugin no longer
								// has gives null and is skipped.
								ILDVPluginModuleInfo pluginModuleInfo = plugin.PluginInfo.GetPluginModule(strModuleName);

								if (pluginModuleInfo != null)
								{

									pluginModuleInfo.ChosenInLastWizardRun = true;

									// Fjern moduler, der ikke er valgt fra pluginmoduler, men behold den til sidst.
									plugin.PluginInfo.ChosenPluginModulesInfos.Remove(pluginModuleInfo);

									// Læs roller for modulet
									pluginModuleInfo.Roles = LoadPluginModuleRoles(plugin.PluginInfo.IdentityName,
										pluginModuleInfo.IdentityName, server);

									// Tilføj de roller til default roller
									foreach (RoleInfo roleInfo in pluginModuleInfo.Roles)
									{
										bool blnIsDefaultRole = false;
										// Merges the saved roles into DefaultRoles by
										// NativeRoleTitle: with saved roles {A, B} and defaults
										// {A}, only B is added, as a new RoleInfo holding just the
										// title, so DefaultRoles never gets a title twice from
										// this loop.
										foreach (RoleInfo roleInfoDefault in pluginModuleInfo.DefaultRoles)
										{
											blnIsDefaultRole = blnIsDefaultRole || roleInfoDefault.NativeRoleTitle == roleInfo.NativeRoleTitle;
										}

										if (blnIsDefaultRole == false)
										{
											pluginModuleInfo.DefaultRoles.Add(new RoleInfo(roleInfo.NativeRoleTitle));
										}
									}

									plugin.PluginInfo.ChosenPluginModulesInfos.Add(pluginModuleInfo);
								}
							}
							pluginInfos.ChosenPluginInfosAll.Add(plugin.PluginInfo);
						}
					}
					else
					{
						plugin.PluginInfo.ChosenInLastWizardRun = true;
					}
				}

				// The same ChosenPluginInfos object was changed in place above; it is assigned
				// back so the state controller's setter runs.
				stateController.ChosenPluginInfos = pluginInfos;
			}
			catch (Exception e)
			{
				throw new FatalSystemException("Kunne ikke læse plugins og moduler fra forrige wizardkørsel.", e);		
			}
		}

		public void SaveAllPluginInfos(ISQLServer sqlServer, IStateController stateController)
		{
			try
			{
				// Writes, per plugin, first the plugin row, then each module row with its roles,
				// then the data set sources, then the dimension mappings to EDV; the later
				// dynamic-dimension pass reads those EDV mappings back.
				foreach (ILDVPluginInfo pluginInfo in stateController.ChosenPluginInfos.ChosenPluginInfosAll)
				{
					// Save plugininfo
					string strSql = Const.SQL_DM_GEM_PLUGIN_KONFIG;
					strSql = AddSQLParameter(strSql, "#PluginIdentityName#", pluginInfo.IdentityName);
					strSql = AddSQLParameter(strSql, "#VisningsNavn#", pluginInfo.DisplayName);
					strSql = AddSQLParameter(strSql, "#PluginVersion#", pluginInfo.Version);
					strSql = AddSQLParameter(strSql, "#PluginUdgiverNavn#", pluginInfo.Manufactor);
					// The external flag is "1" unless the publisher equals the one literal name
					// here, compared case-sensitively.
					strSql = AddSQLParameter(strSql, "#ErEksterntPlugin#", pluginInfo.Manufactor != "Calrador" ? "1" : "0");
					sqlServer.DatabaseDM.ExecuteImmediate(strSql);

					// Save pluginmoduleinfo
					foreach (ILDVPluginModuleInfo pluginModuleInfo in pluginInfo.ChosenPluginModulesInfos)
					{
						strSql = Const.SQL_DM_GEM_PLUGINMODUL_KONFIG;
						strSql = AddSQLParameter(strSql, "#PluginIdentityName#", pluginInfo.IdentityName);
						strSql = AddSQLParameter(strSql, "#PluginModulIdentityName#", pluginModuleInfo.IdentityName);
						strSql = AddSQLParameter(strSql, "#PluginModulVersion#", pluginModuleInfo.Version);
						strSql = AddSQLParameter(strSql, "#PluginModulUdgiverNavn#", pluginModuleInfo.Manufactor);
						strSql = AddSQLParameter(strSql, "#VisningsNavn#", pluginModuleInfo.DisplayName);
						sqlServer.DatabaseDM.ExecuteImmediate(strSql);

						// Save pluginmodule roller
						SavePluginModuleRoles(sqlServer, pluginInfo.IdentityName, pluginModuleInfo.IdentityName, pluginModuleInfo.Roles);
					}

					// Save plugindatasaetsourceinfo
					SaveChosenDataSetSourcesInfos(pluginInfo.IdentityName, sqlServer, pluginInfo.ChosenDataSetSourcesInfos);

					// Save dimension mapping
					if (pluginInfo.ChosenDataSetSourcesInfos != null
						&& pluginInfo.ChosenDataSetSourcesInfos.DataSetSources != null)
					{
						foreach (IDataSourceSetInfo dsInfo in pluginInfo.ChosenDataSetSourcesInfos.DataSetSources)
						{
							// Data sets without dimensions produce no mapping rows.
							if (!(dsInfo.DataSetSourceDimensionSet.DimmensionSet.Count > 0))
							{
								continue;
							}

							foreach (DictionaryEntry entry in dsInfo.DataSetSourceDimensionSet.DimmensionSet)
							{
								string serverName = dsInfo.SQLServerName;
								// Only the data set's server name is upper-cased before it is
								// compared with sqlServer.Name: "srv1" against "SRV1" becomes
								// "(local)", so mappings for the configuration server are stored
								// under "(local)".
								if (serverName.ToUpper() == sqlServer.Name)
								{
									serverName = "(local)";
								}
								string databaseName = dsInfo.DatabaseName;
								string datasetNavn = dsInfo.DataSetSourceName;
								string dimensionName = ((Hashtable)entry.Value)["Code"].ToString();
								string pluginName = pluginInfo.IdentityName;

								// PC_Count is read as text; empty or non-numeric text leaves 0,
								// and the count is written with invariant digits.
								string pcCount = ((Hashtable) entry.Value)["PC_Count"].ToString();
								int intPCCount = 0;
								if (!string.IsNullOrEmpty(pcCount))
								{
									int.TryParse(pcCount, out intPCCount);
								}

								// A dimension with NewName is saved as renamed; isJunked equal to
								// "N", or missing, gives IsDiscarded 0, and any other value gives
								// 1.
								if (((Hashtable) entry.Value).ContainsKey("NewName"))
								{
									string newDimensionName = ((Hashtable) entry.Value)["NewName"].ToString();
									strSql = Const.SQL_EDV_GEM_DIMENSION_MAPNING;
									string blnJunkDim = "N";

									if (((Hashtable) entry.Value).ContainsKey("isJunked"))
									{
										blnJunkDim = ((Hashtable) entry.Value)["isJunked"].ToString();
									}

									strSql = AddSQLParameter(strSql, "#OriginalDimensionsNavn#", dimensionName);
									strSql = AddSQLParameter(strSql, "#NytDimensionsNavn#", newDimensionName);
									strSql = AddSQLParameter(strSql, "#PluginNavn#", pluginName);
									strSql = AddSQLParameter(strSql, "#ServerNavn#", serverName);
									strSql = AddSQLParameter(strSql, "#KildeDatasaetNavn#", datasetNavn);
									strSql = AddSQLParameter(strSql, "#KildeDatabaseNavn#", databaseName);
									strSql = AddSQLParameter(strSql, "#IsDiscarded#", blnJunkDim == "N" ? "0" : "1");
									strSql = AddSQLParameter(strSql, "#PC_Count#", intPCCount.ToString(CultureInfo.InvariantCulture));
									sqlServer.DatabaseEDV.ExecuteImmediate(strSql);
								}
								else
								{
									// Without NewName, a row is written only when isJunked is
									// present and MappedName is absent: an empty new name with
									// IsDiscarded 1; every other combination writes nothing.
									if (((Hashtable) entry.Value).ContainsKey("isJunked")
										&& !((Hashtable) entry.Value).ContainsKey("MappedName"))
									{ // this will remap existing dimension navn to empty dimension navn
										strSql = Const.SQL_EDV_GEM_DIMENSION_MAPNING;
										strSql = AddSQLParameter(strSql, "#OriginalDimensionsNavn#", dimensionName);
										strSql = AddSQLParameter(strSql, "#NytDimensionsNavn#", "");
										strSql = AddSQLParameter(strSql, "#PluginNavn#", pluginName);
										strSql = AddSQLParameter(strSql, "#ServerNavn#", serverName);
										strSql = AddSQLParameter(strSql, "#KildeDatasaetNavn#", datasetNavn);
										strSql = AddSQLParameter(strSql, "#KildeDatabaseNavn#", databaseName);
										strSql = AddSQLParameter(strSql, "#IsDiscarded#", "1");
										strSql = AddSQLParameter(strSql, "#PC_Count#", intPCCount.ToString(CultureInfo.InvariantCulture));
										sqlServer.DatabaseEDV.ExecuteImmediate(strSql);
									}
								}
							}
						}
					}
				}

				// Runs SQL_EDV_SLET_DYNAMISKE_DIMENSIONER on EDV after all mappings above are
				// written and before the mappings are read back below.
				sqlServer.DatabaseEDV.ExecuteImmediate(Const.SQL_EDV_SLET_DYNAMISKE_DIMENSIONER);

				// Gem dynamiske dimensioner
				string strSQLHentFlagData = Const.SQL_EDV_SYSTEM_HENT_FLAG.Replace(
					"#DataWarehouseEDVName#", stateController.DataWarehouseInfo.DataWarehouseEDVName);
				strSQLHentFlagData = strSQLHentFlagData.Replace("#Flag#", "Dimensionsdatatype");
				Hashtable htValues = sqlServer.DatabaseMaster.ExecuteWithResults(strSQLHentFlagData);
				// The dimension data type comes from the Dimensionsdatatype flag in master; no
				// row, a missing column or a null result all fall back to "INT".
				string strDimensionDataType = "INT";
				try
				{
					if (htValues.Count > 0)
					{
						strDimensionDataType = (htValues[0] as Hashtable)["FlagVarcharVaerdi"].ToString();
					}
				}
				catch (Exception)
				{
					strDimensionDataType = "INT";
				}

				Hashtable htDynamicDimValues = sqlServer.DatabaseEDV.ExecuteWithResults(Const.SQL_EDV_HENT_DIMENSION_MAPNING);
				// Sorting the keys makes the mapping rows go through in key order instead of
				// Hashtable order.
				ArrayList keyList = new ArrayList(htDynamicDimValues.Keys);
				keyList.Sort();

				foreach (object objKey in keyList)
				{
					Hashtable entry = (Hashtable)htDynamicDimValues[objKey];
					string mapServerName = entry["ServerNavn"].ToString();
					string mapDatabaseName = entry["DatabaseNavn"].ToString();
					string mapDatasetNavn = entry["DatasaetNavn"].ToString();
					string mapOriginalDimensionsNavn = entry["OriginalDimensionsNavn"].ToString();
					string mapPluginNavn = entry["PluginNavn"].ToString();
					string mapNewDimensionsNavn = entry["NytDimensionsNavn"].ToString();

					// A mapping with an empty new name is marked "Y", which fails the match below,
					// so discarded dimensions get no dynamic dimension row.
					string mapDimensionAction = string.IsNullOrEmpty(mapNewDimensionsNavn) ? "Y" : "N";
					bool blnFoundDimension = false;
					// Each mapping row is matched against the current choices on server, database,
					// data set, original dimension and plugin, with the server name turned into
					// "(local)" the same way as when it was saved.
					foreach (ILDVPluginInfo pluginInfo in stateController.ChosenPluginInfos.ChosenPluginInfosAll)
					{
						// Find pluginet
						if (!(pluginInfo.ChosenDataSetSourcesInfos != null
						      && pluginInfo.ChosenDataSetSourcesInfos.DataSetSources != null))
						{
							continue;
						}

						foreach (IDataSourceSetInfo dsInfo in pluginInfo.ChosenDataSetSourcesInfos.DataSetSources)
						{
							// Find datasættet
							if (!(dsInfo.DataSetSourceDimensionSet.DimmensionSet.Count > 0))
							{
								continue;
							}

							foreach (DictionaryEntry sqlEntry 
								in dsInfo.DataSetSourceDimensionSet.DimmensionSet)
							{
								string serverName = dsInfo.SQLServerName;
								if (serverName.ToUpper() == sqlServer.Name)
								{
									serverName = "(local)";
								}
								string databaseName = dsInfo.DatabaseName;
								string datasetNavn = dsInfo.DataSetSourceName;
								string dimensionName = ((Hashtable)sqlEntry.Value)["Code"].ToString();
								string pluginName = pluginInfo.IdentityName;

								string pcCount = ((Hashtable) sqlEntry.Value)["PC_Count"].ToString();
								int intPCCount = 0;
								if (!string.IsNullOrEmpty(pcCount))
									int.TryParse(pcCount, out intPCCount);

								// Find dimensionen
								if (mapServerName != serverName
									|| mapDatabaseName != databaseName
									|| mapDatasetNavn != datasetNavn
									|| mapOriginalDimensionsNavn != dimensionName
									|| mapPluginNavn != pluginName
								   	|| mapDimensionAction.Equals("Y"))
									continue;
									
								// A match writes one dynamic dimension: ErParentChild is "1" when
								// the PC count is above 0, the data type is the flag value, and
								// the table ID is always "0".
								strSql = Const.SQL_DM_GEM_DYNAMISKE_DIMENSIONER;
								strSql = AddSQLParameter(strSql, "#NytDimensionsNavn#", mapNewDimensionsNavn);
								strSql = AddSQLParameter(strSql, "#ErParentChild#", intPCCount > 0 ? "1" : "0");
								strSql = AddSQLParameter(strSql, "#DimensionsDatatype#", strDimensionDataType);
								strSql = AddSQLParameter(strSql, "#ID_DimensionTable#", "0");
								sqlServer.DatabaseDM.ExecuteImmediate(strSql);

								blnFoundDimension = true;

								// The break leaves the dimension loop and blnFoundDimension leaves
								// the data set loop; the plugin loop keeps going, but other
								// plugins fail the plugin name test unless they share the identity
								// name.
								break;
							} // end datasets

							if (blnFoundDimension)
								break;
						} // end dataset definitions
					} // end plugin loop
				} // Hvert entry

				// Save users
				SaveUsers(sqlServer, stateController.UsersInfo.Users);
			}
			catch (Exception e)
			{
				throw new FatalSystemException("Kunne ikke gemme de valgte moduler.", e);		
			}
		}

		private void SavePluginModuleRoles(ISQLServer server, string pluginIdentityName, string pluginModuleIdentityName, 
			IList pluginModuleRoles)
		{
			try
			{
				// Each role is a separate INSERT-style statement; a failure stops the remaining
				// roles and becomes a FatalSystemException.
				foreach (IRoleInfo roleInfo in pluginModuleRoles)
				{
					string strSql = Const.SQL_DM_GEM_PLUGINMODUL_ROLLE_KONFIG;
					strSql = AddSQLParameter(strSql, "#PluginIdentityName#", pluginIdentityName);
					strSql = AddSQLParameter(strSql, "#PluginModulIdentityName#", pluginModuleIdentityName);
					strSql = AddSQLParameter(strSql, "#RolleNavn#", roleInfo.NativeRoleTitle);
					server.DatabaseDM.ExecuteImmediate(strSql);
				}
			}
			catch (Exception e)
			{
				throw new FatalSystemException("Kunne ikke gemme pluginmodul roller.", e);
			}
		}


		private void SaveUsers(ISQLServer sqlServer, IList pluginModuleUsers)
		{
			try
			{
				// A null user list saves nothing.
				if (pluginModuleUsers != null)
				{
					foreach (IDataWarehouseUserInfo userInfo in pluginModuleUsers)
					{
						// Database users get ErWindowsBruger 1 and groups ErWindowsGruppe 1;
						// Windows and SQL users get 0 in both, which GetDataWareHouseType reads
						// back as Windows.
						bool blnIsNTUser    = (userInfo.UserType == DatawareHouseUserType.Database);
						bool blnIsNTUserGrp = (userInfo.UserType == DatawareHouseUserType.WindowsGroup);

						string strSql = Const.SQL_DM_GEM_BRUGER_KONFIG;
						strSql = AddSQLParameter(strSql, "#Login#", userInfo.LoginName);
						strSql = AddSQLParameter(strSql, "#BrugerNavn#", userInfo.FullName);
						strSql = AddSQLParameter(strSql, "#ErWindowsBruger#", blnIsNTUser ? "1" : "0");
						strSql = AddSQLParameter(strSql, "#ErWindowsGruppe#", blnIsNTUserGrp ? "1" : "0");
						// A SQLException on the user row becomes a SecurityException that is
						// caught right away, so that user and its roles are skipped and the next
						// user is still saved; other exceptions end the method.
						try
						{
							try
							{
								sqlServer.DatabaseDM.ExecuteImmediate(strSql);
							}
							catch (SQLException e)
							{
								throw new SecurityException("Kunne ikke gemme " + userInfo.LoginName + " - " +
									userInfo.FullName, e);
							}
							// Roles are saved only after the user row succeeded.
							SaveUserRoles(sqlServer, userInfo.LoginName, userInfo.Roles);
						}
						catch (SecurityException)
						{
						}
					}
				}
			}
			catch (Exception e)
			{
				throw new FatalSystemException("Kunne ikke gemme pluginmodul brugere.", e);
			}
		}


		private void SaveUserRoles(ISQLServer server, string userName, IList userRoles)
		{
			// Has no catch of its own beyond the per-role one: a SQLException skips just that
			// role, and any other exception goes up to SaveUsers, which wraps it.
			foreach (IRoleInfo roleInfo in userRoles)
			{
				try
				{
					try
					{
						string strSql = Const.SQL_DM_GEM_BRUGER_ROLLE_KONFIG;
						strSql = AddSQLParameter(strSql, "#Login#", userName);
						strSql = AddSQLParameter(strSql, "#RolleNavn#", roleInfo.NativeRoleTitle);
						server.DatabaseDM.ExecuteImmediate(strSql);
					}
					catch (SQLException e)
					{
						throw new SecurityException("Kunne ikke gemme " + userName + " - " +
							roleInfo.NativeRoleTitle, e);
					}
				}
				catch (SecurityException)
				{
				}
			}
		}

		public string LoadFlag(ISQLDatabase db, string flagName)
		{
			try
			{
				string strSQL = Const.SQL_SELECT_FLAG;
				strSQL = AddSQLParameter(strSQL, "#Flag#", flagName);
				Hashtable htTemp = db.ExecuteWithResults(strSQL);
				// Only the first row is read; with no row the flag counts as unset and null is
				// returned.
				if (htTemp.Count > 0)
				{
					return Functions.GetHashTableValueAsString(htTemp[0] as Hashtable, "Vaerdi");
				}
				else
				{
					return null;
				}
			}
			catch (Exception e)
			{
				throw new FatalSystemException("Kunne ikke læse flag ved navn '" + flagName + "' i " + db.Name + ".", e);
			}
		}

		public void SaveFlag(ISQLDatabase db, string flagName, string flagValue)
		{
			try
			{
				// The value is written with the same quote doubling as every other parameter.
				string strSQL = Const.SQL_UPDATE_FLAG;
				strSQL = AddSQLParameter(strSQL, "#Flag#", flagName);
				strSQL = AddSQLParameter(strSQL, "#Vaerdi#", flagValue);
				db.ExecuteImmediate(strSQL);
			}
			catch (Exception e)
			{
				throw new FatalSystemException("Kunne ikke gemmme flag ved navn '" + flagName + "' i " + db.Name + ".", e);
			}
		}

		#endregion

		/// <summary>
		/// Initially loads a list of roles a user is mapped to
		/// </summary>
		/// <param name="db">The database where information is to be read</param>
		/// <param name="strLogin">The login name</param>
		/// <returns></returns>
		private IList LoadUserRoleInfo(ISQLDatabase db, string strLogin)
		{
			try
			{
				IList roles = new ArrayList();
				string strSql = Const.SQL_DM_HENT_BRUGER_ROLLE_KONFIG;
				strSql = AddSQLParameter(strSql, "#Login#", strLogin);
				Hashtable htValues = db.ExecuteWithResults(strSql);

				// A null result gives an empty role list rather than an error.
				if (htValues != null)
				{
					foreach (DictionaryEntry entry in htValues)
					{
						IRoleInfo roleInfo = new RoleInfo(((Hashtable)entry.Value)["RolleNavn"].ToString());
						roles.Add(roleInfo);
					}
				}
				return roles;
			}
			catch (Exception e)
			{
				throw new FatalSystemException("Kunne ikke læse brugerens rolleliste.", e);		
			}
		}

		private static DatawareHouseUserType GetDataWareHouseType(String strGroupType, String strUserType, String strLogin)
		{
			DatawareHouseUserType type;

			bool blnUserType;
			// The user type accepts "true"/"false" in any case or "1"/"0"; anything else throws
			// InvariantException naming the login.
			if (strUserType.ToUpper() == "false".ToUpper() || strUserType == "0")
			{
				blnUserType = false;
			}
			else if (strUserType.ToUpper() == "true".ToUpper() || strUserType == "1")
			{
				blnUserType = true;
			}
			else
			{
				throw new InvariantException("Forkert brugertype for datavarehusbrugeren \"" + strLogin
					+ "\". Angivet brugertype: \"" + strUserType + "\"");
			}

			// The group flag is checked first, so it wins: group "1" with user "0" gives
			// WindowsGroup, group "0" with user "1" gives Database, and both "0" give Windows.
			if (strGroupType.ToUpper() == "TRUE" || strGroupType == "1")
			{
				type = DatawareHouseUserType.WindowsGroup;
			}
			else if(blnUserType)
			{
				type = DatawareHouseUserType.Database;
			}
			else
			{
				type = DatawareHouseUserType.Windows;
			}

			return type;

		}

		/// <summary>
		/// Replaces the parametervalue
		/// </summary>
		/// <param name="strSQL">SQL with a pramameter that we want replaced</param>
		/// <param name="parameterName">What to replace</param>
		/// <param name="parameterValue">With what to replace</param>
		/// <returns></returns>
		private string AddSQLParameter(string strSQL, string parameterName, string parameterValue)
		{
			// Doubles each single quote, so O'Neil goes in as O''Neil inside a quoted SQL literal;
			// the value must not be null, since Replace is called on it.
			parameterValue = parameterValue.Replace("'", "''");

			// Replaces every occurrence of the placeholder, and a placeholder missing from the
			// template leaves the SQL unchanged.
			strSQL = strSQL.Replace(parameterName, parameterValue);

			return strSQL;
		}

		/// <summary>
		/// Initially loads a list of datasets that are to be loaded by a plugin
		/// </summary>
		/// <param name="server">The server where information is to be read</param>
		/// <param name="info">The info where datasets should be added</param>
		/// <returns></returns>
		private IChosenDataSetSourcesInfos LoadPluginDataSetSources(ILDVPluginInfo info, ISQLServer server)
		{
			try
			{
				IChosenDataSetSourcesInfosNS chosenInfos = new ChosenDataSetSourcesInfosNS();
		
				String strSql = Const.SQL_DM_HENT_PLUGIN_DATASAETSOURCES_KONFIG;
				strSql = AddSQLParameter(strSql, "#PluginIdentityName#", info.IdentityName);
				Hashtable htDataSetSourceValues = server.DatabaseDM.ExecuteWithResults(strSql);

				foreach (DictionaryEntry ds in htDataSetSourceValues)
				{
					Hashtable htDataSetSource = ds.Value as Hashtable;

					IDataSourceSetInfo dataSetSourceInfo = new DataSourceSetInfo();

					String strDatasaetName = Functions.GetHashTableValueAsString(htDataSetSource, "DatasaetNavn");
					String strDatabaseName = Functions.GetHashTableValueAsString(htDataSetSource, "DatabaseNavn");
					String strServerName = Functions.GetHashTableValueAsString(htDataSetSource, "ServerNavn");
					bool integratedSecurity = Functions.GetHashTableValueAsBool(htDataSetSource, "ErWizardWindowsLogin");
					string loginName = Functions.GetHashTableValueAsString(htDataSetSource, "WizardLogin");
					string password = Functions.GetHashTableValueAsString(htDataSetSource, "WizardPassword");

					// Fills in missing credentials: with no saved login and no Windows login, a
					// data set on the configuration server, or on "(local)", borrows the server's
					// SQL login and password; any other server, or a server without a SQL login,
					// switches to Windows login.
					if (string.IsNullOrEmpty(loginName) && integratedSecurity == false)
					{
						if (!string.IsNullOrEmpty(server.LoginName))
						{
						 	// The server name is compared with server.Name case-sensitively, while
						 	// "(local)" is matched in any case.
						 	if (strServerName == server.Name || strServerName.ToUpper() == "(LOCAL)")
						 	{
						 		// Samme server og ikke windows-login - indsæt brugeroplysninger
						 		loginName = server.LoginName;
						 		password = server.LoginPassword;
						 	}
							else
							{
								integratedSecurity = true;
							}
						}
						else
						{
							integratedSecurity = true;
						}
					}

					dataSetSourceInfo.DataSetSourceName = strDatasaetName;
					dataSetSourceInfo.DatabaseName = strDatabaseName;
					// "(local)" in any case is turned into the configuration server's name, so the
					// info holds a real server name.
					dataSetSourceInfo.SQLServerInfo.ServerName = strServerName.ToUpper() == "(LOCAL)" ? 
						server.Name : strServerName;
					dataSetSourceInfo.SQLServerInfo.IntegratedSecurity = integratedSecurity;
					dataSetSourceInfo.SQLServerInfo.LoginName = loginName;
					dataSetSourceInfo.SQLServerInfo.LoginPassword = password;

					chosenInfos.DataSetSources.Add(dataSetSourceInfo);
				}
				return chosenInfos;
			}
			catch (Exception e)
			{
				throw new FatalSystemException("Kunne ikke læse datakilder fra forrige wizardkørsel.", e);		
			}
		}


		/// <summary>
		/// Initially loads a plugin module roles that a plugin module are programmed to accept
		/// </summary>
		/// <param name="server">The configuration server</param>
		/// <param name="pluginIdentityName">plugin identity name</param>
		/// <param name="pluginModuleIdentityName">plugin module identity name</param>
		/// <returns></returns>
		private IList LoadPluginModuleRoles(string pluginIdentityName, string pluginModuleIdentityName, ISQLServer server)
		{
			try
			{
				string strSql = Const.SQL_DM_HENT_PLUGINMODUL_ROLLER_KONFIG;
				IList roles = new ArrayList();

				strSql = AddSQLParameter(strSql, "#PluginIdentityName#", pluginIdentityName);
				strSql = AddSQLParameter(strSql, "#PluginModuleIdentityName#", pluginModuleIdentityName);
				Hashtable htValues = server.DatabaseDM.ExecuteWithResults(strSql);

				// Each result row becomes one RoleInfo holding only the RolleNavn value.
				foreach (DictionaryEntry entry in htValues)
				{
					IRoleInfo roleInfo = new RoleInfo(Functions.GetHashTableValueAsString(entry.Value as Hashtable, "RolleNavn"));
					roles.Add(roleInfo);
				}
				return roles;
			}
			catch (Exception e)
			{
				throw new FatalSystemException("Kunne ikke læse modulroller fra forrige wizardkørsel.", e);		
			}
		}

		private void SaveChosenDataSetSourcesInfos(string pluginIdentityName, ISQLServer sqlServer, IChosenDataSetSourcesInfos chosenDataSetSourceInfos)
		{
			try
			{
                // A null info or null data set list writes nothing, which is how plugins whose
                // list was set to null on load are handled.
                if (chosenDataSetSourceInfos != null && chosenDataSetSourceInfos.DataSetSources != null)
				{
					foreach (IDataSourceSetInfo dsInfo in chosenDataSetSourceInfos.DataSetSources)
					{
						string strSql = Const.SQL_DM_GEM_PLUGIN_DATASAET_KONFIG;
						strSql = AddSQLParameter(strSql, "#PluginIdentityName#", pluginIdentityName);
						// Uses the server name in SQLServerInfo, which the load turned from
						// "(local)" into the real name.
						strSql = AddSQLParameter(strSql, "#ServerName#", dsInfo.SQLServerInfo.ServerName);
						strSql = AddSQLParameter(strSql, "#DatabaseName#", dsInfo.DatabaseName);
						strSql = AddSQLParameter(strSql, "#DatasetName#", dsInfo.DataSetSourceName);
						strSql = AddSQLParameter(strSql, "#DatasetVersion#", dsInfo.DataSetSourceVersion);
						strSql = AddSQLParameter(strSql, "#IsWizWindowsLogin#", dsInfo.SQLServerInfo.IntegratedSecurity ? "1" : "0");
						strSql = AddSQLParameter(strSql, "#WizLogin#", dsInfo.SQLServerInfo.LoginName);
						// The password is written as "Encrypted:" followed by the
						// GARRORIOCrypt.EncryptString result for the password and the key literal
						// passed here.
						strSql = AddSQLParameter(strSql, "#WizPassword#", "Encrypted:" + GARRORIOCrypt.EncryptString(dsInfo.SQLServerInfo.LoginPassword, "STORED_ACCOUNT_KEY_PLACEHOLDER"));
						sqlServer.DatabaseDM.ExecuteImmediate(strSql);
					}
				}
			}
			catch (Exception e)
			{
				throw new FatalSystemException("Kunne ikke gemme datasæt på plugin.", e);		
			}
		}
	}
}
