/*
 * Holds a GARRORIOState object and exposes its entries as typed properties, each stored under the
 * name of a StateTypes value, so different steps share data by reading and writing the same state.
 * The helper methods build results from these entries. GetRolesUsers groups user logins by role
 * from UsersInfo. The GetDimensionsGenericLegal overloads walk ChosenPluginInfos to collect chosen
 * module keys and the renamed or mapped dimensions of report or cube plugins. A generic-collection
 * version and an ArrayList/Hashtable version of the dimension helpers apply the same logic, and
 * callers pass in the collections to be filled.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Common.Exceptions;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;

namespace DallaVel
{
    /// <summary>
    /// Denne klasse håndtere management af GARRORIO_state objektet, hvorpå alle de 
    /// informationer som skal videregives til den næste del af programmet gemmes.
    /// </summary>
    public class StateController
    {

        /// <summary>
        /// Every property below reads and writes through this single state object.
        /// </summary>
        private GARRORIOState _state;

        public StateController(GARRORIOState state)
        {
            _state = state;
        }

        public GARRORIOState State
        {
            get { return _state; }
        }


        #region Helper methodes


        /// <summary>
        /// Builds a Hashtable that maps each role's NativeRoleTitle to an ArrayList of distinct
        /// login names, then adds a "&lt;role&gt;#list" entry holding the same logins joined by
        /// semicolons. For example, users a and b in role R give R mapped to [a, b] and R#list
        /// mapped to "a;b".
        /// </summary>
        public Hashtable GetRolesUsers()
        {
            ArrayList roleList = new ArrayList();
            ArrayList rolesList = new ArrayList();
            Hashtable roles = new Hashtable();
            Hashtable rolesTemp = new Hashtable();

            foreach (IDataWarehouseUserInfo GARRORIOProfilUserinfo in this.UsersInfo.Users)
            {
                // Den indbyggede administrator behøver ikke rettigheder til data, da han haves undtage fra data sikkerheden.
                if (GARRORIOProfilUserinfo.UserType != DatawareHouseUserType.BuiltInAdministrator)
                {
                    foreach (IRoleInfo GARRORIOProfilRoleinfo in GARRORIOProfilUserinfo.Roles)
                    {
                        // A role entry is created the first time it is seen, and each login is
                        // added only once per role even if it appears again.
                        if (!roles.ContainsKey(GARRORIOProfilRoleinfo.NativeRoleTitle))
                            roles.Add(GARRORIOProfilRoleinfo.NativeRoleTitle, new ArrayList());

                        if (!((ArrayList)roles[GARRORIOProfilRoleinfo.NativeRoleTitle]).Contains(GARRORIOProfilUserinfo.LoginName))
                            ((ArrayList)roles[GARRORIOProfilRoleinfo.NativeRoleTitle]).Add(GARRORIOProfilUserinfo.LoginName);
                    }
                }
            }

            foreach (string rolesKey in roles.Keys)
            {
                string temp = "";
                foreach (string strKey in (ArrayList)roles[rolesKey])
                {
                    if (temp == "")
                        temp = strKey;
                    else
                        temp = temp + ";" + strKey;
                }
                rolesTemp.Add(rolesKey, temp);
            }

            // The #list entries are gathered in rolesTemp first because adding to roles while
            // enumerating roles.Keys would throw.
            foreach (string rolesKey in rolesTemp.Keys)
            {
                roles.Add(rolesKey + "#list", rolesTemp[rolesKey]);
            }

            return roles;
        }

        //Method that gets dimensions of a defined type
        private void GetDimensionsGenericLegal(string type, List<string> dimension, Dictionary<string, int> dimensionType, Dictionary<string, List<string>> DynDims, List<string> choosenModuleIndex)
        {
            // First appends "plugin#module" for every chosen module of every chosen plugin,
            // whatever the type. Earlier entries are not removed, so repeated calls add
            // duplicates.
            foreach (ILDVPluginInfo GARRORIOPlugInfo in this.ChosenPluginInfos.ChosenPluginInfosAll)
            {
                foreach (ILDVPluginModuleInfo GARRORIOPlugModInfo in GARRORIOPlugInfo.ChosenPluginModulesInfos)
                {
                    choosenModuleIndex.Add(GARRORIOPlugInfo.IdentityName + "#" + GARRORIOPlugModInfo.IdentityName);
                }
            }

            foreach (ILDVPluginInfo GARRORIOPlugInfo in this.ChosenPluginInfos.ChosenPluginInfosAll)
            {
                if (GARRORIOPlugInfo.ChosenDataSetSourcesInfos != null)
                {
                    if (GARRORIOPlugInfo.ChosenDataSetSourcesInfos.DataSetSources != null)
                    {
                        foreach (IDataSourceSetInfo datSourceSetInfo in GARRORIOPlugInfo.ChosenDataSetSourcesInfos.DataSetSources)
                        {
                            if (datSourceSetInfo.DataSetSourceDimensionSet.DimmensionSet.Count > 0)
                            {
                                foreach (DictionaryEntry dimSetDic in datSourceSetInfo.DataSetSourceDimensionSet.DimmensionSet)
                                {
                                    string sqlServer = datSourceSetInfo.SQLServerName;
                                    string database = datSourceSetInfo.DatabaseName;
                                    string datasetSource = datSourceSetInfo.DataSetSourceName;
                                    string dimensionKode = ((Hashtable)dimSetDic.Value)["Code"].ToString();
                                    // Each dimension entry is a Hashtable with Code and PC_Count
                                    // columns. PC_Count must parse as an Int32, or Int32.Parse
                                    // throws.
                                    int PC_Count = Int32.Parse(((Hashtable)dimSetDic.Value)["PC_Count"].ToString());
                                    string pluginName = GARRORIOPlugInfo.IdentityName;

                                    // A plugin contributes dimensions only when type is "Report"
                                    // and its ReportSource is true, or when type is "Cube" and its
                                    // CubeSource is true. Any other type string matches no plugin.
                                    if ((GARRORIOPlugInfo.ReportSource == true & type == "Report") ||
                                        (GARRORIOPlugInfo.CubeSource == true & type == "Cube"))
                                    {
                                        string indexKey = sqlServer + ":" + database + ":" + datasetSource + ":" + pluginName + ":" + dimensionKode;
                                        Hashtable dimSetsingle = (Hashtable)datSourceSetInfo.DataSetSourceDimensionSet.DimmensionSet[dimSetDic.Key];

                                        // Entries without a NewName or MappedName are skipped.
                                        // NewName is used when both exist.
                                        if (dimSetsingle.ContainsKey("NewName") || dimSetsingle.ContainsKey("MappedName"))
                                        {
                                            string newName;
                                            if (dimSetsingle.ContainsKey("NewName"))
                                                newName = dimSetsingle["NewName"].ToString();
                                            else
                                                newName = dimSetsingle["MappedName"].ToString();

                                            // DynDims maps a plugin's IdentityName to the names it
                                            // contributes. Names are appended on every occurrence,
                                            // so one plugin's list may contain repeats.
                                            if (!DynDims.ContainsKey(GARRORIOPlugInfo.IdentityName))
                                            {
                                                List<string> tempList = new List<string>();
                                                tempList.Add(newName);
                                                DynDims.Add(GARRORIOPlugInfo.IdentityName, tempList);
                                            }
                                            else
                                            {
                                                List<string> tempList = DynDims[GARRORIOPlugInfo.IdentityName] as List<string>;
                                                tempList.Add(newName);
                                                DynDims[GARRORIOPlugInfo.IdentityName] = tempList;
                                            }


                                            // dimension stays distinct while dimensionType sums
                                            // PC_Count over all occurrences. For example, a
                                            // dimension D with PC_Count 1 in one plugin and 2 in
                                            // another ends up with 3.
                                            if (!dimension.Contains(newName))
                                            {
                                                dimension.Add(newName);
                                                dimensionType.Add(newName, PC_Count);
                                            }
                                            else
                                            {
                                                dimensionType[newName] = (int)dimensionType[newName] + PC_Count;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same logic as the generic overload, but with ArrayList and Hashtable. An
        /// existing dimensionType value must be a boxed int for the cast when a name repeats.
        /// </summary>
        private void GetDimensionsGenericLegal(string type, ArrayList dimension, Hashtable dimensionType, Hashtable DynDims, ArrayList choosenModuleIndex)
        {
            foreach (ILDVPluginInfo GARRORIOPlugInfo in this.ChosenPluginInfos.ChosenPluginInfosAll)
            {
                foreach (ILDVPluginModuleInfo GARRORIOPlugModInfo in GARRORIOPlugInfo.ChosenPluginModulesInfos)
                {
                    choosenModuleIndex.Add(GARRORIOPlugInfo.IdentityName + "#" + GARRORIOPlugModInfo.IdentityName);
                }
            }

            foreach (ILDVPluginInfo GARRORIOPlugInfo in this.ChosenPluginInfos.ChosenPluginInfosAll)
            {
                if (GARRORIOPlugInfo.ChosenDataSetSourcesInfos != null)
                {
                    if (GARRORIOPlugInfo.ChosenDataSetSourcesInfos.DataSetSources != null)
                    {
                        foreach (IDataSourceSetInfo datSourceSetInfo in GARRORIOPlugInfo.ChosenDataSetSourcesInfos.DataSetSources)
                        {
                            if (datSourceSetInfo.DataSetSourceDimensionSet.DimmensionSet.Count > 0)
                            {
                                foreach (DictionaryEntry dimSetDic in datSourceSetInfo.DataSetSourceDimensionSet.DimmensionSet)
                                {
                                    string sqlServer = datSourceSetInfo.SQLServerName;
                                    string database = datSourceSetInfo.DatabaseName;
                                    string datasetSource = datSourceSetInfo.DataSetSourceName;
                                    string dimensionKode = ((Hashtable)dimSetDic.Value)["Code"].ToString();
                                    int PC_Count = Int32.Parse(((Hashtable)dimSetDic.Value)["PC_Count"].ToString());
                                    string pluginName = GARRORIOPlugInfo.IdentityName;

                                    if ((GARRORIOPlugInfo.ReportSource == true & type == "Report") ||
                                        (GARRORIOPlugInfo.CubeSource == true & type == "Cube"))
                                    {
                                        string indexKey = sqlServer + ":" + database + ":" + datasetSource + ":" + pluginName + ":" + dimensionKode;
                                        Hashtable dimSetsingle = (Hashtable)datSourceSetInfo.DataSetSourceDimensionSet.DimmensionSet[dimSetDic.Key];

                                        if (dimSetsingle.ContainsKey("NewName") || dimSetsingle.ContainsKey("MappedName"))
                                        {
                                            string newName;
                                            if (dimSetsingle.ContainsKey("NewName"))
                                                newName = dimSetsingle["NewName"].ToString();
                                            else
                                                newName = dimSetsingle["MappedName"].ToString();

                                            if (!DynDims.ContainsKey(GARRORIOPlugInfo.IdentityName))
                                            {
                                                ArrayList tempList = new ArrayList();
                                                tempList.Add(newName);
                                                DynDims.Add(GARRORIOPlugInfo.IdentityName, tempList);
                                            }
                                            else
                                            {
                                                ArrayList tempList = (ArrayList)DynDims[GARRORIOPlugInfo.IdentityName];
                                                tempList.Add(newName);
                                                DynDims[GARRORIOPlugInfo.IdentityName] = tempList;
                                            }

                                            if (!dimension.Contains(newName))
                                            {
                                                dimension.Add(newName);
                                                dimensionType.Add(newName, PC_Count);
                                            }
                                            else
                                            {
                                                dimensionType[newName] = (int)dimensionType[newName] + PC_Count;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The Report and Cube wrappers fix the type string, so only report-source or cube-source
        /// plugins add dimensions. The module index is filled in both cases.
        /// </summary>
        public void GetDimensionsGenericLegalReport(List<string> dimension, Dictionary<string, int> dimensionType, Dictionary<string, List<string>> DynDims, List<string> choosenModuleIndex)
        {
            GetDimensionsGenericLegal("Report", dimension, dimensionType, DynDims, choosenModuleIndex);
        }

        public void GetDimensionsGenericLegalCube(List<string> dimension, Dictionary<string, int> dimensionType, Dictionary<string, List<string>> DynDims, List<string> choosenModuleIndex)
        {
            GetDimensionsGenericLegal("Cube", dimension, dimensionType, DynDims, choosenModuleIndex);
        }

        public void GetDimensionsGenericLegalReport(ArrayList dimension, Hashtable dimensionType, Hashtable DynDims, ArrayList choosenModuleIndex)
        {
            GetDimensionsGenericLegal("Report", dimension, dimensionType, DynDims, choosenModuleIndex);
        }

        public void GetDimensionsGenericLegalCube(ArrayList dimension, Hashtable dimensionType, Hashtable DynDims, ArrayList choosenModuleIndex)
        {
            GetDimensionsGenericLegal("Cube", dimension, dimensionType, DynDims, choosenModuleIndex);
        }

        /// <summary>
        /// Always throws, whatever the arguments.
        /// </summary>
        [Obsolete]
        public void GetDimensions(ArrayList SLSDimension, ArrayList NSDimension, ArrayList dimension, Hashtable dimensionType, Hashtable DynDims, ArrayList choosenModuleIndex)
        {
            throw new GARRORIO.Common.Exceptions.SystemException("Brug af GetDimensions er forældet!.");
        }       
        #endregion
        
        public ISQLServerInfo SQLServerInfo
        {
            // Each property stores its value under its StateTypes name. Get uses as, so a stored
            // value of another type reads as null.
            get { return _state[StateTypes.ISQLServerInfo.ToString()] as ISQLServerInfo; }
            set { _state[StateTypes.ISQLServerInfo.ToString()] = value; }
        }

        public IDataWarehouseInfo DataWarehouseInfo
        {
            get { return _state[StateTypes.IDataWarehouseInfo.ToString()] as IDataWarehouseInfo; }
            set { _state[StateTypes.IDataWarehouseInfo.ToString()] = value; }
        }

        public IUsersInfo UsersInfo
        {
            get { return _state[StateTypes.IUsersInfo.ToString()] as IUsersInfo; }
            set { _state[StateTypes.IUsersInfo.ToString()] = value; }
        }

        public ICreateDatabaseInfo CreateDatabaseInfo
        {
            get { return _state[StateTypes.ICreateDatabaseInfo.ToString()] as ICreateDatabaseInfo; }
            set { _state[StateTypes.ICreateDatabaseInfo.ToString()] = value; }
        }

        public IChosenPluginInfos ChosenPluginInfos
        {

            get { return _state[StateTypes.IChosenPluginInfos.ToString()] as IChosenPluginInfos; }
            set { _state[StateTypes.IChosenPluginInfos.ToString()] = value; }
        }

        public IChosenDataSetSourcesInfos ChosenDataSetSourcesInfos
        {
            get { return _state[StateTypes.IChosenDataSetSourcesInfos.ToString()] as IChosenDataSetSourcesInfos; }
            set { _state[StateTypes.IChosenDataSetSourcesInfos.ToString()] = value; }
        }

        public ArrayList SQLServerList
        {
            // The list properties follow the same pattern: a stored object that is not an
            // ArrayList reads as null.
            get { return _state[StateTypes.ISQLServerList.ToString()] as ArrayList; }
            set { _state[StateTypes.ISQLServerList.ToString()] = value; }
        }

        public GARRORIORunResult RunResult
        {
            get { return _state[StateTypes.IRunResult.ToString()] as GARRORIORunResult; }
            set { _state[StateTypes.IRunResult.ToString()] = value; }
        }

        public ArrayList WindowsUserList
        {
            get { return _state[StateTypes.IWindowsUser.ToString()] as ArrayList; }
            set { _state[StateTypes.IWindowsUser.ToString()] = value; }
        }


        public System.Collections.IList EDVPluginList
        {
            // Typed as IList, so any list stored under the ISEDVPlugins name is returned.
            get { return _state[StateTypes.ISEDVPlugins.ToString()] as System.Collections.IList; }
            set { _state[StateTypes.ISEDVPlugins.ToString()] = value; }

        }


    }
}
