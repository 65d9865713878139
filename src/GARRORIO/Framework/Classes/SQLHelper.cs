using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Domain.DBHelper;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.DBHelper;

namespace GARRORIO.Framework.Classes {
    public class SQLHelper {
        /// <summary>
        /// Holds plugin lists per helper instance and is never cleared, so changes in the database
        /// after the first load are not seen.
        /// </summary>
        Dictionary<string, object> Cashe {
            get;
            set;
        }
        private const String cUsersListPostfix = "#UsersList";
        public void GetDimensionsGenericLegal(ArrayList legalPlugins, ArrayList dimension, Hashtable dimensionType, Hashtable DynDims, ArrayList choosenModuleIndex) {
            try {
                //Dimensions laves validleringen skal anvendte plugins så der laves logik på choosenModuleIndex objektet, som returneres tilbage til hvem der bruger det
                foreach (var plugin in GetPluginList()) {
                    if (!legalPlugins.Contains(plugin.PluginNavn))
                        continue;

                    foreach (var modul in plugin.ModulList) {
                        // Adds every module of every plugin in legalPlugins
                        // as "plugin#module".
                        choosenModuleIndex.Add(plugin.PluginNavn + "#" + modul.ModulNavn);
                    }
                }


                //DynamicDimensions laves logikken på de dimensioner som mappninger fra cubene har
                var tmpDimMapningFactory = new SQLFactory<SysDimMapning>(this.Server.DatabaseDM, this.TypeQueryDictionary);
                var dimMapList = tmpDimMapningFactory.GetList();

                foreach (SysDimMapning dimMapping in dimMapList) {
                    if (legalPlugins.Contains(dimMapping.PluginNavn)) {
                        if (!string.IsNullOrEmpty(dimMapping.NytDimensionsNavn)) {
                            if (!DynDims.ContainsKey(dimMapping.PluginNavn)) {
                                DynDims.Add(dimMapping.PluginNavn, new ArrayList());
                            }

                            ((ArrayList) (DynDims[dimMapping.PluginNavn])).Add(dimMapping.NytDimensionsNavn);
                            if (!dimension.Contains(dimMapping.NytDimensionsNavn)) {
                                dimension.Add(dimMapping.NytDimensionsNavn);
                                // The first mapping stores its ErParentChild; later mappings add
                                // to it, so the value counts parent-child mappings.
                                dimensionType.Add(dimMapping.NytDimensionsNavn, dimMapping.ErParentChild);
                            }
                            else {
                                dimensionType[dimMapping.NytDimensionsNavn] =
                                    ((int) dimensionType[dimMapping.NytDimensionsNavn] + dimMapping.ErParentChild);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Rethrowing with "throw ex" resets the stack trace.
                throw ex;
            }
        }

        /// <summary>
        /// Property til omkring SQL keywords og hvorledes SQL sproget afgøre hvilke programpakker der skal indlæses
        /// </summary>
        public Dictionary<string, string> TypeQueryDictionary {
            get;
            set;
        }

        public List<SysProgramPakke> GetProgramPakkeList() {
            return
                new SQLFactory<SysProgramPakke>(this.Server.DatabaseEDV, this.TypeQueryDictionary).
                    GetList();
        }

        /// <summary>
        /// metode til at henter pluginliste
        /// </summary>
        /// <returns></returns>
        public List<SysPlugin> GetPluginList() {
            List<SysPlugin> l;
            // The first call caches the list, and later calls return the same list instance, so
            // changes made by callers persist.
            if (!Cashe.ContainsKey("GetPluginList")) {
                l = GetPluginList(this.Server.DatabaseDM);
                Cashe.Add("GetPluginList", l);
            }
            else
                l = (List<SysPlugin>) Cashe["GetPluginList"];
            return l;
        }
        /// <summary>
        /// metode til at henter pluginliste fra EDV
        /// </summary>
        /// <returns></returns>
        public List<SysPlugin> GetPluginListEDV() {
            List<SysPlugin> l;
            if (!Cashe.ContainsKey("GetPluginListEDV")) {
                l = GetPluginList(this.Server.DatabaseEDV);
                Cashe.Add("GetPluginListEDV", l);
            }
            else
                l = (List<SysPlugin>) Cashe["GetPluginListEDV"];
            return l;
        }
        /// <summary>
        /// metode til at henter pluginliste
        /// </summary>
        /// <returns></returns>
        public List<SysPlugin> GetPluginList(ISQLDatabase database) {
            return new SQLFactory<SysPlugin>(database, this.TypeQueryDictionary).GetList();
        }


        /// <summary>
        /// metode til at henter pluginliste
        /// </summary>
        /// <returns></returns>
        public bool CheckHasPlugin(string PluginID) {
            // Compares PluginNavn against the parameter named PluginID, with an exact,
            // case-sensitive match.
            return GetPluginList().Any(x => x.PluginNavn == PluginID);
        }
        /// <summary>
        /// metode til at henter pluginliste fra EDV
        /// </summary>
        /// <returns></returns>
        public bool CheckHasPluginEDV(string PluginID) {
            return GetPluginListEDV().Any(x => x.PluginNavn == PluginID);
        }
        /// <summary>
        /// metode til at henter pluginliste
        /// </summary>
        /// <returns></returns>
        public bool CheckHasPluginWithVersion(string PluginID, string version) {
            return GetPluginList().Any(x => x.PluginNavn == PluginID && x.Version == version);
        }
        /// <summary>
        /// metode til at hente rolleliste på tværs af plugins og deres moduler
        /// </summary>
        /// <returns></returns>
        public List<string> GetDistinctRolleList() {
            List<string> rollList = new List<string>();

            foreach (SysPlugin tmpPlugin in GetPluginList()) {
                foreach (SysModul tmpModul in tmpPlugin.ModulList) {
                    foreach (SysRolle tmpRolle in tmpModul.RolleList) {
                        // Returns the names in first-seen order; the comparison is exact, so names
                        // differing in case or in the "dv_" prefix are both kept.
                        if (!rollList.Contains(tmpRolle.RolleNavn)) {
                            rollList.Add(tmpRolle.RolleNavn);
                        }
                    }
                }
            }

            return rollList;
        }


        /// <summary>
        /// metode til at henter all Datavarehuse
        /// </summary>
        /// <returns></returns>
        public List<SysDatavarehus> GetDatavarehusList() {
            return
                new SQLFactory<SysDatavarehus>(this.Server.DatabaseEDV, this.TypeQueryDictionary).
                    GetList();
        }

        /// <summary>
        /// metode til at henter alle Datamarts
        /// </summary>
        /// <returns></returns>
        public List<SysDatavarehus> GetDatamartList() {
            return GetDatavarehusList().Where(x => x.DatavarehusTypeNavn == "Datamart").ToList();
        }


        /// <summary>
        /// metode til, at fremskaffe ssrs serverinformationer
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetSSRSInfo() {
            Dictionary<string, string> ssrsList = new SQLFactory<SysSSRSInfo>(this.Server.DatabaseDM,
                this.TypeQueryDictionary).
                GetDictionary("FieldName", "FieldValue");

            // Falls back to the textbox URL only when the combobox key is missing.
            if (!ssrsList.ContainsKey("cbxSSRSServerURL") && ssrsList.ContainsKey("tbxSSRSServerURL")) {
                ssrsList.Add("cbxSSRSServerURL", ssrsList["tbxSSRSServerURL"]);
                    
            }


            return ssrsList;
        }

        /// <summary>
        /// propery til at håndtere SQL serveren
        /// </summary>
        public ISQLServer Server {
            get;
            protected set;
        }


        /// <summary>
        /// metode til, at fremskaffe ssas serverinformationer
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetSSASInfo() {
            return new SQLFactory<SysSSASInfo>(this.Server.DatabaseDM,
                this.TypeQueryDictionary).
                GetDictionary("FieldName", "FieldValue");
        }

        private string GetQuery(string prefix, Type t, string postfix) {
            string res = string.Empty;
            string mapName = prefix + t.Name + postfix;
            if (TypeQueryDictionary != null) {
                if (TypeQueryDictionary.ContainsKey(mapName)) {
                    res = TypeQueryDictionary[mapName];
                }
            }
            else {
                throw new SQLException("TypeQueryDictionary property er null på " + this.GetType().Name);
            }
            return res;
        }


        /// <summary>
        /// Den generiske metode der skriver den pågældende type til Datamart databasen
        /// </summary>
        /// <returns></returns>
        public void SaveDatamart(object item) {
            Save(this.Server.DatabaseDM, item);
        }

        /// <summary>
        /// Den generiske metode der skriver den pågældende type til EDV databasen
        /// </summary>
        /// <returns></returns>
        public void SaveEDV(object item) {
            Save(this.Server.DatabaseEDV, item);
        }

        /// <summary>
        /// Den generiske metode der skriver den pågældende type til den pågældende database
        /// </summary>
        /// <returns></returns>
        public void Save(ISQLDatabase db, object item) {
            string prefix = Enum.GetName(typeof(DataWareHouseType), db.DataWareHouseType)
                + ".";

            // Looks up the key "<warehouse>.<type>.Save"; this one has no parent path, unlike the
            // SQLFactory GetList keys.
            string q = GetQuery(prefix, item.GetType(), ".Save");
            //
            // udfør sql kommando
            //
            if (!string.IsNullOrEmpty(q)) {
                // Parameters are filled from the item's own properties.
                q = Functions.AddSQLParameterObject(q, item);
                db.ExecuteImmediate(q);
            }
            //
            // hvis objektet har en liste af underordnede så skriv dem til
            //
            foreach (System.Reflection.FieldInfo field in item.GetType().GetFields()) {
                // For generic fields, this looks up a Save(dbType, object) method on SQLFactory,
                // and the field gets whatever that call returns.
                if (field.FieldType.IsGenericType) {
                    Type genType = field.FieldType.GetGenericArguments()[0];
                    Type genericType = typeof (SQLFactory<>).MakeGenericType(new Type[] {genType});
                    object o = Activator.CreateInstance(genericType, new object[] {db, this.TypeQueryDictionary});
                    object genericList =
                        genericType.GetMethod("Save", new Type[] {db.GetType(), typeof (object)}).Invoke(o, new object[] {db, item});
                    field.SetValue(item, genericList);
                }
            }
        }

        public void SaveList<T>(ISQLDatabase db, List<T> list) {
            foreach (T subitem in list) {
                Save(db, subitem);
            }
        }

        public void SaveListDatamart<T>(List<T> list) {
            this.SaveList(this.Server.DatabaseDM, list);
        }

        public void SaveListEDV<T>(List<T> list) {
            this.SaveList(this.Server.DatabaseEDV, list);
        }

        /// <summary>
        /// Constructor der tager højde for at instantiere en ny SQL database instans og en ny dictionary til SQL kommandoer
        /// </summary>
        /// <param name="serverName"></param>
        /// <param name="typeQueryDictionary"></param>
        public SQLHelper(string serverName, Dictionary<string, string> typeQueryDictionary) {
            // All three constructors create a new Cashe, so cached lists never cross helper
            // instances.
            IDatabaseServerHelper serverHelper = new SQL2000ServerHelper();
            ISQLServerInfo info = new SQLServerInfo(serverName);
            this.Server = serverHelper.GetSQLServer(info);
            this.TypeQueryDictionary = typeQueryDictionary;
            Cashe = new Dictionary<string, object>();
        }

        /// <summary>
        /// Constructor der tager højde for at instantiere en ny SQL database instans med passende brugernavn og password og en ny dictionary til SQL kommandoer
        /// </summary>
        /// <param name="serverName"></param>
        /// <param name="loginName"></param>
        /// <param name="loginPassword"></param>
        /// <param name="typeQueryDictionary"></param>
        public SQLHelper(string serverName, string loginName, string loginPassword,
                         Dictionary<string, string> typeQueryDictionary) {
            IDatabaseServerHelper serverHelper = new SQL2000ServerHelper();
            ISQLServerInfo info = new SQLServerInfo(serverName, loginName, loginPassword);
            this.Server = serverHelper.GetSQLServer(info);
            this.TypeQueryDictionary = typeQueryDictionary;
            Cashe = new Dictionary<string, object>();
        }

        /// <summary>
        /// Constructor der tager højde for at instantiere en ny SQL database instans med databasenavn til EDV og Datamart og en ny dictionary til SQL kommandoer
        /// </summary>
        /// <param name="serverName"></param>
        /// <param name="loginName"></param>
        /// <param name="loginPassword"></param>
        /// <param name="DatabaseNameEDV"></param>
        /// <param name="DatabaseNameDM"></param>
        /// <param name="typeQueryDictionary"></param>
        public SQLHelper(string serverName, string loginName, string loginPassword,string DatabaseNameEDV, string DatabaseNameDM,
                         Dictionary<string, string> typeQueryDictionary) {
            IDatabaseServerHelper serverHelper = new SQL2000ServerHelper();
            ISQLServerInfo info = String.IsNullOrEmpty(loginName) ? new SQLServerInfo(serverName) : new SQLServerInfo(serverName, loginName, loginPassword);
            this.Server = serverHelper.GetSQLServer(info, DatabaseNameEDV, DatabaseNameDM);
            this.TypeQueryDictionary = typeQueryDictionary;
            Cashe = new Dictionary<string, object>();
        }

        /// <summary>
        /// Oprydnings metode til at rydde op i SQL databaseinformationer
        /// </summary>
        public void CleanUp() {
            // A pending transaction is rolled back and not committed before the helper
            // disconnects.
            if (this.Server.IsInTransaction) {
                this.Server.RollbackTransaction();
            }
            this.Server.Disconnect();
        }
    }
}
