/*
 * Finds data set sources across every database on the server assigned through DBServer. DBServer
 * must be set before either method is called, and the server is connected on demand.
 * GetNSDataSetSources skips master. In each remaining database it looks for a marker table or
 * view, then lists sources whose version main part is among the requested '#'-delimited versions.
 * GetSLSDataSetSources checks a Const-defined object in each database, reads its payroll groups
 * and current version, and keeps groups when the requested version does not sort after that
 * version. Both return a list of DataSourceSetInfo. Any escaping error is rethrown as
 * FatalSystemException.
 */
using System;
using System.Collections;
using System.Configuration;
using GARRORIO.Framework.Interface;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Interfaces.DBHelper;
using GARRORIO.ServiceFacade;

namespace GARRORIO.Domain.DBHelper
{
    public class SQL2000AccountSourceHelper : IAccountSourceHelper
    {
        private IDatabaseServerHelper _DBHelper;
        /// <summary>
        /// Null until assigned through DBServer; every method dereferences it, so calling them
        /// first ends in the FatalSystemException from the outer catch.
        /// </summary>
        private ISQLServer _dbServer;

        private const string cKildeDatabaseStoredProcedureName = "System_HentDatabaseInfo";

        public SQL2000AccountSourceHelper()
        {
            this._DBHelper = ServiceLocator.DatabaseServerHelper();
            _dbServer = null;
        }

        public ISQLServer DBServer
        {
            get { return _dbServer; }
            set { _dbServer = value; }
        }

        public IList GetNSDataSetSources(string version, bool skipRights)
        {
            try
            {
                GARRORIO.Interfaces.BusinessLogic.IDatabaseServerLogic _databaseServerLogic = ServiceLocator.DatabaseServerLogicNS();
                ArrayList list = new ArrayList();
                if (!_dbServer.IsConnected())
                    _dbServer.Connect();
                foreach (ISQLDatabase sqlDatabase in _dbServer.Databases)
                {
                    // When skipRights is true the permission call is never made, because of
                    // short-circuit evaluation. The call takes the server and task but not the
                    // database, so it is repeated with the same arguments for each database.
                    if (sqlDatabase.Name != "master" && (skipRights || _databaseServerLogic.ValidateUserRolePermissions(_dbServer, ValidateUserRoleTasks.GetDatabaseInfo)))
                    {
                        // A non-blank value is pasted verbatim inside one pair of quotes in an IN
                        // list. Several collations must therefore be written as X','Y, which
                        // yields in ('X','Y').
                        string supportedCollations = ConfigurationManager.AppSettings.Get("NS70SupportedCollations");
                        // Doubling ']' keeps names with brackets valid inside [..]. For example,
                        // a]b becomes [a]]b]. The query finds a user table (U) or view (V) with
                        // the marker name in that database.
                        string objectSql = " use [" + sqlDatabase.Name.Replace("]", "]]") + "] select [id] as ObjectId from sysobjects where [xtype] in ('U','V') and ([name] = '$ndo$tenantproperty')";
                        if (supportedCollations != null && supportedCollations.Trim() != "")
                            objectSql = objectSql + " and CONVERT(VARCHAR(256),databasepropertyex(db_name(),'collation')) in ('" + supportedCollations + "')";
                        Hashtable objectResult = sqlDatabase.ExecuteWithResults(objectSql);
                        string objectId = "";
                        // An empty result leaves objectId as "", so the database is skipped.
                        if (objectResult.Count > 0)
                            objectId = Functions.GetHashTableValueAsString(objectResult[0] as Hashtable, "ObjectId");
                        if (objectId != "")
                        {
                            // The empty catch discards any error for this database. Rows already
                            // added stay in the list, and the loop goes on to the next database.
                            try
                            {
                                string SQL = Const.SQL_NS_DATASET_SOURCES;
                                // Rows come back as a Hashtable indexed by row number, and
                                // Hashtable enumeration order is unspecified, so the list order
                                // may not follow the query's row order.
                                foreach (DictionaryEntry dictionaryEntry in sqlDatabase.ExecuteWithResults(SQL))
                                {
                                    Hashtable row = dictionaryEntry.Value as Hashtable;
                                    IDataSourceSetInfo dataSourceSetInfo = new GARRORIO.Framework.Classes.DataSourceSetInfo();
                                    string accountSourceName = row["AccountSourceName"].ToString();
                                    // Puts the source name into the #DataSetName# placeholder of
                                    // the version query.
                                    string versionSql = Functions.AddSQLParameter(Const.SQL_NS_HENT_VERSIONSINFO, "#DataSetName#", accountSourceName);
                                    Hashtable versionResult = sqlDatabase.ExecuteWithResults(versionSql);
                                    string versionMainParts = "";
                                    // A source with no version row is left out entirely.
                                    if (versionResult.Count != 0)
                                    {
                                        if (((Hashtable)versionResult[0])["Version No_"] != null && ((Hashtable)versionResult[0])["Version No_"].ToString() != "")
                                            versionMainParts = Functions.GetVersionNoMainParts(((Hashtable)versionResult[0])["Version No_"].ToString());
                                        // version is a '#'-delimited list. A source matches when
                                        // "#" + main part + "#" occurs in it, so "X" matches
                                        // "#X#Y#". An empty main part is tested as "##".
                                        if (version.IndexOf("#" + versionMainParts + "#") > -1)
                                        {
                                            dataSourceSetInfo.SQLServerInfo = _dbServer.SQLServerInfo;
                                            dataSourceSetInfo.DatabaseName = sqlDatabase.Name;
                                            dataSourceSetInfo.DataSetSourceName = accountSourceName;
                                            dataSourceSetInfo.DataSetSourceVersion = versionMainParts;
                                            list.Add(dataSourceSetInfo);
                                        }
                                        else if (versionMainParts == "" && version.IndexOf("#NS3.60#") > -1)
                                        {
                                            dataSourceSetInfo.SQLServerInfo = _dbServer.SQLServerInfo;
                                            dataSourceSetInfo.DatabaseName = sqlDatabase.Name;
                                            dataSourceSetInfo.DataSetSourceName = accountSourceName;
                                            dataSourceSetInfo.DataSetSourceVersion = "NS3.60";
                                            list.Add(dataSourceSetInfo);
                                        }
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                // Wraps every failure, including those from connecting and enumerating databases,
                // so one bad database in the outer loop aborts the whole call.
                throw new FatalSystemException("Kunne ikke læse regnskaber.", ex);
            }
        }

        public IList GetSLSDataSetSources(string version, bool skipRights)
        {
            try
            {
                GARRORIO.Interfaces.BusinessLogic.IDatabaseServerLogic _databaseServerLogic = ServiceLocator.DatabaseServerLogicNS();
                ArrayList list = new ArrayList();
                Hashtable unusedTable = new Hashtable();
                if (!_dbServer.IsConnected())
                    _dbServer.Connect();
                string dataSetSourcesSql = Const.SQL_SLS_DATASET_SOURCES;
                foreach (ISQLDatabase sqlDatabase in _dbServer.Databases)
                {
                    // Unlike the NS method, master is not excluded here.
                    if (skipRights || _databaseServerLogic.ValidateUserRolePermissions(_dbServer, ValidateUserRoleTasks.GetDatabaseInfo))
                    {
                        // Substitutes the database name into the #databaseName# placeholder of the
                        // object query.
                        string objectSql = Const.SQL_SYSTEM_LOENSTATUS_OBJECT.Replace("#databaseName#", sqlDatabase.Name);
                        Hashtable objectResult = sqlDatabase.ExecuteWithResults(objectSql);
                        string name = sqlDatabase.Name;
                        // A missing first row or an empty ObjectID skips the database.
                        if (objectResult[0] != null && !string.IsNullOrEmpty(((Hashtable)objectResult[0])["ObjectID"].ToString()))
                        {
                            Hashtable sourcesResult = new Hashtable();
                            // The 'use' prefix makes the source query run in this database rather
                            // than the connection's current one.
                            string sourcesSql = " use [" + name.Replace("]", "]]") + "] " + dataSetSourcesSql;
                            try
                            {
                                sourcesResult = sqlDatabase.ExecuteWithResults(sourcesSql);
                            }
                            catch (Exception ex)
                            {
                                // The SQLException carries the script text. It then reaches the
                                // outer catch, so the first failing database ends the whole call.
                                throw new SQLException("Fejl i eksekvering af SQL scriptet: \"" + sourcesSql + "\".", ex);
                            }
                            string currentVersion = "";
                            string versionSql = string.Empty;
                            try
                            {
                                versionSql = Const.SQL_SLS_CURRENT_VERSION;
                                Hashtable versionResult = sqlDatabase.ExecuteWithResults(versionSql);
                                // currentVersion stays "" when there is no row or the value is
                                // empty.
                                if (versionResult.Count != 0 && !string.IsNullOrEmpty(((Hashtable)versionResult[0])["CurrentVersion"].ToString()))
                                    currentVersion = ((Hashtable)versionResult[0])["CurrentVersion"].ToString();
                            }
                            catch (Exception ex)
                            {
                                throw new SQLException("Fejl i eksekvering af SQL scriptet: \"" + versionSql + "\".", ex);
                            }
                            // The whole database is skipped unless the first row has a non-empty
                            // DatabaseType.
                            if (sourcesResult[0] != null && sourcesResult.Keys.Count > 0 && !string.IsNullOrEmpty(((Hashtable)sourcesResult[0])["DatabaseType"].ToString()))
                            {
                                foreach (DictionaryEntry dictionaryEntry in sourcesResult)
                                {
                                    Hashtable row = dictionaryEntry.Value as Hashtable;
                                    // CompareTo is a culture-sensitive string comparison, not a
                                    // numeric one. With version "5.1" and currentVersion "5.2" the
                                    // result is -1, so the group is kept. But "10.0" sorts before
                                    // "9.0", and any non-empty version sorts after an empty
                                    // currentVersion, so such groups are excluded.
                                    if (row["DatabaseType"].ToString() == "SLS" && !string.IsNullOrEmpty(row["LoenGruppeNavn"].ToString()) && version.CompareTo(currentVersion) <= 0)
                                    {
                                        IDataSourceSetInfo dataSourceSetInfo = new GARRORIO.Framework.Classes.DataSourceSetInfo();
                                        string payrollGroupName = row["LoenGruppeNavn"].ToString();
                                        dataSourceSetInfo.SQLServerInfo = _dbServer.SQLServerInfo;
                                        dataSourceSetInfo.DatabaseName = sqlDatabase.Name;
                                        dataSourceSetInfo.DataSetSourceVersion = currentVersion;
                                        dataSourceSetInfo.DataSetSourceName = payrollGroupName;
                                        list.Add(dataSourceSetInfo);
                                    }
                                }
                            }
                        }
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke læse løngrupper.", ex);
            }
        }
    }
}
