/*
 * Finds the databases on a SQL Server that hold a configured data set and turns each matching row
 * into a data set source entry. The list property connects if needed, then checks every database
 * on the server. When the rights check passes, it looks up each configured identifying object with
 * OBJECT_ID. Only a database where all of them resolve gets the configured select run in its
 * context. Rows that carry a DataSetName become DataSourceSetInfo entries tied to this server and
 * database.
 */
using System;
using System.Collections;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Framework.Interface;
using DallaVel;
using GARRORIO.Framework.Classes;

namespace GARRORIO_StandardPlugin
{
    public class StandardDataSetSourceHelper : DataSetSourceHelper
    {
        private StandardPluginSetup standardPluginSetup;
        private ILDVPluginInfo PluginInfo;

        public StandardDataSetSourceHelper(ISQLServerInfo sqlServerInfo, StandardPluginSetup standardPluginSetup, ILDVPluginInfo pluginInfo)
            : base(sqlServerInfo)
        {
            this.standardPluginSetup = standardPluginSetup;
            this.PluginInfo = pluginInfo;
        }

        /// <summary>
        /// The list is rebuilt on every read, so each access queries the server again. A failure
        /// anywhere throws, and no partial list is returned.
        /// </summary>
        public IList StandardPluginDataSetSources
        {
            get
            {
                ArrayList dataSetSourceInfos = new ArrayList();

                string objectID;
                string dataSetName;
                string dataSetVersion;
                System.Collections.Hashtable tableResult = null;
                System.Collections.Hashtable rowResult;
                string[] dbObjectsForIdentifyingDatabase = null;
                Boolean foundAllOBjects;

                try
                {
                    System.Collections.Hashtable tableForObjectID = new System.Collections.Hashtable();

                    // A null setting makes Split throw, which ends as the FatalSystemException
                    // below. For example, "dbo.Customer, dbo.Orders" gives two entries, trimmed in
                    // the loop to dbo.Customer and dbo.Orders.
                    dbObjectsForIdentifyingDatabase = this.standardPluginSetup.DatabaseObjectsForIdentifyingDatabase.Split(',');

                    if (!DBServer.IsConnected())
                    {
                        DBServer.Connect();
                    }

                    foreach (ISQLDatabase database in DBServer.Databases)
                    {
                        // This test depends only on the server, not the database: either the
                        // plugin skips rights checks for this server name or the user has the
                        // sysadmin role; otherwise every database is passed over.
                        if (this.PluginInfo.SkipRightsCheck(DBServer.Name) ||
                            DBServer.ValidateUserRolePermissions("sysadmin"))
                        {
                            foundAllOBjects = false;

                            // check if all objects needed for is in database
                            foreach (String tempDBobject in dbObjectsForIdentifyingDatabase)
                            {
                                // The database name sits in brackets inside a string literal, so
                                // both ] and ' are doubled; database a]b with object dbo.T gives
                                // SELECT OBJECT_ID('[a]]b].dbo.T') AS ObjectID.
                                string selectForObjectID = "SELECT OBJECT_ID('[" + database.Name.Replace("]", "]]").Replace("'", "''") + "]." + tempDBobject.TrimStart().TrimEnd().Replace("'", "''") + "') AS ObjectID";

                                tableForObjectID = database.ExecuteWithResults(selectForObjectID);
                                objectID = "";
                                // Rows are keyed by index, so key 0 is the first row; an empty
                                // result leaves objectID empty and counts as not found.
                                if (tableForObjectID.Count > 0)
                                {
                                    objectID = (Functions.GetHashTableValueAsString(tableForObjectID[(object)0] as Hashtable, "ObjectID"));
                                }
                                if (!string.IsNullOrEmpty(objectID))
                                {
                                    foundAllOBjects = true;
                                }
                                else
                                {
                                    // One missing object rejects the database and stops checking
                                    // the rest.
                                    foundAllOBjects = false;
                                    break;
                                }
                            }
                            if (foundAllOBjects)
                            {
                                tableResult = new Hashtable();
                                // The use prefix runs the configured select inside this database,
                                // and its rows are read for DataSetName and DataSetVersion
                                // columns.
                                string selectExtendedPropertyValue = " use [" + database.Name.Replace("]", "]]") + "] " + this.standardPluginSetup.SelectForIndentifyingDataset;

                                try
                                {
                                    tableResult = database.ExecuteWithResults(selectExtendedPropertyValue);
                                }
                                catch (Exception exception)
                                {
                                    // The message carries the full script text, and the outer
                                    // catch wraps this again as a FatalSystemException.
                                    throw new SQLException("Fejl i eksekvering af SQL scriptet: \"" + selectExtendedPropertyValue + "\".", exception);
                                }

                                dataSetName = "";
                                dataSetVersion = "";

                                // Only the first row decides whether the database is taken at all
                                // and which version applies.
                                if (tableResult.Count > 0)
                                {
                                    rowResult = tableResult[(object)0] as Hashtable;
                                    dataSetName = Functions.GetHashTableValueAsString(rowResult, "DataSetName");
                                    dataSetVersion = Functions.GetHashTableValueAsString(rowResult, "DataSetVersion");
                                }

                                if (!string.IsNullOrEmpty(dataSetName))
                                {
                                    // Hashtable enumeration has no fixed order, so entries are not
                                    // added in row order; rows with a null DataSetName are
                                    // skipped.
                                    foreach (DictionaryEntry de in tableResult)
                                    {
                                        Hashtable row = de.Value as Hashtable;

                                        if (row["DataSetName"] != null)
                                        {
                                            IDataSourceSetInfo dataSource = new DataSourceSetInfo();
                                            string dataSetSourceName = (string)row["DataSetName"].ToString();

                                            dataSource.SQLServerInfo = DBServer.SQLServerInfo;
                                            dataSource.DatabaseName = database.Name;
                                            dataSource.DataSetSourceName = dataSetSourceName;

                                            // The version read from the first row is given to
                                            // every entry, and an empty version leaves the
                                            // property unset.
                                            if (!string.IsNullOrEmpty(dataSetVersion))
                                            {
                                                dataSource.DataSetSourceVersion = dataSetVersion;
                                            }

                                            dataSetSourceInfos.Add(dataSource);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    throw new FatalSystemException("Kunne ikke læse DataSetSources.", exception);
                }

                return dataSetSourceInfos;
            }
        }
    }
}
