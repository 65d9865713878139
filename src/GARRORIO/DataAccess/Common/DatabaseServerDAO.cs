/*
 * Sets up SQL Server databases for a data warehouse. It runs SQL script files read from disk, and
 * it builds a CREATE DATABASE statement from data-file, filegroup and log-file descriptions, then
 * runs follow-up statements for owner, recovery model and options. Server access goes through the
 * helpers returned by ServiceFacade.ServiceLocator. Script-folder helpers join a folder with fixed
 * relative paths and install sets of stored-procedure scripts into a server's EDV and DM
 * databases. A second, SMO-based path creates the database, files and options through SMO objects.
 * Most failures are rethrown as FatalSystemException with a Danish message.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.DataAccess;

namespace GARRORIO.DataAccess.Common
{
    /// <summary>
    /// Klassen indeholder diverse data både til ETL og single-pakken
    /// </summary>
    public class DatabaseServerDAO : IDatabaseServerDAO
    {
        #region Constructors

        public DatabaseServerDAO()
        { }

        #endregion


        #region NonpublicMethods

        /// <summary>
        /// Kører et bestemt SQL-script mod den valgte database
        /// </summary>
        public void RunSQLScriptFile(ISQLDatabase database, string fileName)
        {
            // NewFileInfo and the file read sit outside the try block. Their exceptions therefore
            // reach the caller without being wrapped again.
            FileInfo fileInfo = NewFileInfo(fileName);
            string strSql = Functions.ReadFileContent(fileInfo);

            try
            {
                if (database != null)
                {
                    // The whole file content is sent as a single batch in one ExecuteImmediate
                    // call.
                    database.ExecuteImmediate(strSql);
                }
                else
                {
                    // This InvariantException is raised inside the try, so the caller receives it
                    // wrapped in a FatalSystemException that names the file.
                    throw new InvariantException("Der er ingen aktiv database");
                }
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke køre SQL scriptet i filen '" + fileInfo.FullName + "'.", ex);
            }
        }

        /// <summary>
        /// Opretter databasen i SQL-serveren med filer og filegrupper
        /// </summary>
        public void CreateDatabase(ICreateDatabaseInfo createDatabaseInfo, ISQLServerInfo sqlServInfo)
        {
            // The statement runs against master because the target database does not exist yet.
            ISQLServer sqlServ = ServiceFacade.ServiceLocator.DatabaseServerHelper().GetSQLServer(sqlServInfo, true);
            // The database name is put into the template as raw text, without brackets or
            // escaping.
            string strSQL = Const.SQL_CREATE_DATABASE.Replace("#dbname#", createDatabaseInfo.DatabaseName);
            ISQLDatabase dbMaster = sqlServ.GetSQLDatabase("master");

            //Opretter de fysiske datafiler
            foreach (GARRORIO.Framework.Classes.DatabaseFileInfo fileInfo in createDatabaseInfo.DataFileCollection)
            {
                // Primary-group files are added before any FILEGROUP clause, so they are the first
                // file specs after the template's opening text.
                if (fileInfo.FileGroupName == "PRIMARY")
                {
                    // NAME is the file name up to its last dot, so "Data.mdf" becomes "Data"; a
                    // name without a dot makes Substring(0, -1) throw. FILEGROWTH turns the growth
                    // percentage into whole MB, rounded up: size 255 at 10% gives (2550 + 99) /
                    // 100 = 26. The long cast keeps the product from overflowing int. Each spec
                    // ends in "), ".
                    strSQL += @"(
						NAME = "+ fileInfo.FileName.Substring(0, fileInfo.FileName.LastIndexOf(".")) + ", FILENAME = '" + fileInfo.FullLocation.Replace("'", "''") + "', SIZE = " + fileInfo.InitialSize + ", FILEGROWTH = " + (((long)fileInfo.InitialSize * fileInfo.FileGrowth + 99) / 100).ToString(CultureInfo.InvariantCulture) + @"MB), ";
                }
            }

            //Opretter filegrupper
            foreach (string s in createDatabaseInfo.FileGroups)
            {
                // Each non-primary group is written unquoted and followed by the matching data
                // files. A data file whose group is not listed in FileGroups is left out.
                if (s != ("PRIMARY"))
                {
                    strSQL += " FILEGROUP " + s + " ";
                    //Opretter datafilerne til hver filegruppe
                    foreach (GARRORIO.Framework.Classes.DatabaseFileInfo fileInfo in createDatabaseInfo.DataFileCollection)
                    {
                        if (fileInfo.FileGroupName == s)
                        {
                            strSQL += @"(
								NAME = " + fileInfo.FileName.ToString().Substring(0, fileInfo.FileName.ToString().LastIndexOf(".")) + ", FILENAME = '" + fileInfo.FullLocation.ToString().Replace("'", "''") + "', SIZE = " + fileInfo.InitialSize + ", FILEGROWTH = " + (((long)fileInfo.InitialSize * fileInfo.FileGrowth + 99) / 100).ToString(CultureInfo.InvariantCulture) + @"MB), ";
                        }
                    }
                }
            }
            // Removes trailing spaces and then one trailing comma, so the last file spec ends with
            // ")" before LOG ON is appended.
            strSQL = strSQL.TrimEnd(new[] { ' ' });
            if (strSQL.Substring(strSQL.Length - 1, 1) == ",")
                strSQL = strSQL.Substring(0, strSQL.Length - 1);

            //Opretter log-filerne
            strSQL += " LOG ON ";
            foreach (GARRORIO.Framework.Classes.DatabaseFileInfo fileInfo in createDatabaseInfo.LogFileCollection)
            {
                // Log files use the same NAME, FILENAME, SIZE and rounded-up FILEGROWTH rules as
                // the data files.
                strSQL += @"(
						NAME = " + fileInfo.FileName.ToString().Substring(0, fileInfo.FileName.ToString().LastIndexOf(".")) + ", FILENAME = '" + fileInfo.FullLocation.ToString().Replace("'", "''") + "', SIZE = " + fileInfo.InitialSize + ", FILEGROWTH = " + (((long)fileInfo.InitialSize * fileInfo.FileGrowth + 99) / 100).ToString(CultureInfo.InvariantCulture) + @"MB), ";
            }
            strSQL = strSQL.TrimEnd(new[] { ' ' });
            if (strSQL.Substring(strSQL.Length - 1, 1) == ",")
                strSQL = strSQL.Substring(0, strSQL.Length - 1);
            // A case-sensitive collation, the same one the SMO path sets in DoCreateDatabase.
            strSQL += " collate Danish_Greenlandic_100_CS_AS";
            //Sender kommandoen til sql serveren
            dbMaster.ExecuteImmediate(strSQL);
            string strRecoveryModel;

            // Values outside the three known models fall back to FULL, matching
            // ConvertRecoveryModel.
            switch (createDatabaseInfo.DatabaseOptions.RecoveryModel)
            {
                case Recoverymodel.BulkLogged:
                    strRecoveryModel = "BULK_LOGGED";
                    break;
                case Recoverymodel.Full:
                    strRecoveryModel = "FULL";
                    break;
                case Recoverymodel.Simple:
                    strRecoveryModel = "SIMPLE";
                    break;
                default:
                    strRecoveryModel = "FULL";
                    break;
            }
            // The name is bracketed, with "]" doubled to "]]", so it is quoted correctly. The
            // procedure runs in the new database's context and sets its owner to sa.
            dbMaster.ExecuteImmediate("EXEC [" + createDatabaseInfo.DatabaseName.Replace("]", "]]") + "].[sys].[sp_changedbowner] 'sa'");
            dbMaster.ExecuteImmediate(" ALTER DATABASE [" + createDatabaseInfo.DatabaseName.Replace("]", "]]") + "] SET RECOVERY " + strRecoveryModel);
            // TRUNCATEONLY releases unused space at the end of the files without moving any pages.
            dbMaster.ExecuteImmediate(" DBCC SHRINKDATABASE ([" + createDatabaseInfo.DatabaseName.Replace("]", "]]") + "],TRUNCATEONLY)");
            // All options go into one ALTER DATABASE SET statement, with each boolean written as
            // ON or OFF.
            string strSQL1 = "ALTER DATABASE [" + createDatabaseInfo.DatabaseName.Replace("]", "]]") + "] SET ANSI_NULL_DEFAULT " + (createDatabaseInfo.DatabaseOptions.AnsiNullDefaults ? "ON" : "OFF");
            strSQL1 += ", RECURSIVE_TRIGGERS " + (createDatabaseInfo.DatabaseOptions.RecursiveTriggers ? "ON" : "OFF");
            strSQL1 += ", AUTO_UPDATE_STATISTICS " + (createDatabaseInfo.DatabaseOptions.AutoUpdateStatistics ? "ON" : "OFF");
            strSQL1 += ", TORN_PAGE_DETECTION " + (createDatabaseInfo.DatabaseOptions.TornPagesDetection ? "ON" : "OFF");
            strSQL1 += ", AUTO_CLOSE " + (createDatabaseInfo.DatabaseOptions.AutoClose ? "ON" : "OFF");
            strSQL1 += ", AUTO_SHRINK " + (createDatabaseInfo.DatabaseOptions.AutoShrink ? "ON" : "OFF");
            strSQL1 += ", AUTO_CREATE_STATISTICS " + (createDatabaseInfo.DatabaseOptions.AutoCreateStatistics ? "ON" : "OFF");
            strSQL1 += ", QUOTED_IDENTIFIER " + (createDatabaseInfo.DatabaseOptions.QuotedIdentifiers ? "ON" : "OFF");
            strSQL1 += ", TRUSTWORTHY " + (createDatabaseInfo.DatabaseOptions.TrustWorthy ? "ON" : "OFF");
            // DB_CHAINING takes its value from the OwnershipChanging property.
            strSQL1 += ", DB_CHAINING " + (createDatabaseInfo.DatabaseOptions.OwnershipChanging ? "ON" : "OFF");
            
            dbMaster.ExecuteImmediate(strSQL1);
        }
        /// <summary> Forsøger at dræbe en database
        /// </summary>
        public void KillDatabase(ISQLServerInfo serverInfo, string databaseName)
        {
            // Delegates entirely to the server helper; any outcome or exception comes from there.
            ServiceFacade.ServiceLocator.DatabaseServerHelper().KillDatabase(serverInfo, databaseName);
        }
        #endregion

        #region Interface implementation

        public string DatabaseVersion(ISQLServerInfo serverInfo)
        {
            // Fetches the server object through the one-argument GetSQLServer overload and returns
            // its version string.
            return ServiceFacade.ServiceLocator.DatabaseServerHelper().GetSQLServer(serverInfo).DatabaseVersion();
        }

        public bool ValidateUserRolePermissions(ISQLServer server, string roleName)
        {
            return server.ValidateUserRolePermissions(roleName);
        }

        public bool TestDBConnection(string serverName)
        {
            return ServiceFacade.ServiceLocator.DatabaseServerHelper().TestDBConnection(serverName);
        }
        public bool TestDBConnection(string serverName, string loginName, string loginPassword)
        {
            return ServiceFacade.ServiceLocator.DatabaseServerHelper().TestDBConnection(serverName, loginName, loginPassword);
        }

        public IList GetAvailableDBServers()
        {
            return ServiceFacade.ServiceLocator.DatabaseServerHelper().DBServers;
        }

        /// <summary>
        /// The data warehouse helper's DBServer is set first, because the DatawareHouses list it
        /// returns is read from that server.
        /// </summary>
        public IList DatawareHouses(ISQLServerInfo sqlServerInfo)
        {
            Interfaces.DBHelper.IDatabaseServerHelper helper = ServiceFacade.ServiceLocator.DatabaseServerHelper();
            Interfaces.DBHelper.IDatawareHouseHelper dwhHelper = ServiceFacade.ServiceLocator.DataWarehouseHelper();
            dwhHelper.DBServer = helper.GetSQLServer(sqlServerInfo, true);
            return dwhHelper.DatawareHouses;
        }

        public IDatabaseFileInfo DefaultDatabaseFileInfo(ISQLServer server, DatabaseFileType databaseFileType, string dataWarehouseName)
        {
            return server.DefaultDatabaseFileInfo(databaseFileType, dataWarehouseName);
        }

        /// <summary>
        /// Gets a server opened with the warehouse's EDV and DM database names; both databases must
        /// be present. It then begins and commits a named transaction with no work in between. A
        /// commit failure triggers rollback and disconnect before rethrowing. The outer catch wraps
        /// every error, including the missing-database InvariantException, in one
        /// FatalSystemException.
        /// </summary>
        public void CheckInitializeCodeExistence(IDataWarehouseInfo dataWarehouse, string sqlScriptFolderName)
        {
            try
            {
                ISQLServer srv = ServiceFacade.ServiceLocator.DatabaseServerHelper().GetSQLServer(dataWarehouse.ServerInfo, dataWarehouse.DataWarehouseEDVName, dataWarehouse.DataWarehouseDMName);
               if ((srv.DatabaseEDV  != null) && (srv.DatabaseDM  != null))
                {
                    srv.BeginTransaction("CheckInitializeCodeExistence");
                    try
                    {
                        srv.CommitTransaction("CheckInitializeCodeExistence");
                    }
                    catch (Exception )
                    {
                        srv.RollbackTransaction("CheckInitializeCodeExistence");
                        srv.Disconnect();
                        throw;
                    }
                }
                else
                {
                    throw new InvariantException("Der er ingen aktiv database");
                }
                // Reached only when the commit succeeds.
                srv.Disconnect();
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke installere den nødvendig kode på SQL-serveren for at fortsætte installationen.", ex);
            }
        } 

        #endregion

        #region Multipurpose methods

        /// <summary>
        /// Installs the cleanup procedure script into EDV and then DM, and only after that runs the
        /// Const cleanup command in each. The procedure has to exist before it can be executed.
        /// </summary>
        private void RunCleanupConfigScript(string sqlScriptFolderName, ISQLServer server)
        {
            try
            {
                // The folder and the relative path are joined by plain string concatenation, which
                // is why every relative path starts with a backslash.
                RunSQLScriptFile(server.DatabaseEDV, sqlScriptFolderName, "\\NSDatavarehus\\Opret Datavarehus\\Stored Procedures\\zs_clean_dv_konfig.sql");
                RunSQLScriptFile(server.DatabaseDM, sqlScriptFolderName, "\\NSDatavarehus\\Opret Datavarehus\\Stored Procedures\\zs_clean_dv_konfig.sql");

                server.DatabaseEDV.ExecuteImmediate(Const.SQL_RUN_CLEANUP_KONFIG_SCRIPT);
                server.DatabaseDM.ExecuteImmediate(Const.SQL_RUN_CLEANUP_KONFIG_SCRIPT);
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke lave og køre oprydningsscript.", ex);
            }
        }

        /// <summary>
        /// For every PRIMARY data file, a new PRIMARY FileGroup object is created, then the
        /// DataFile inside it. All log files are added whatever their group. Size and Growth are
        /// passed through as given, unlike CreateDatabase, which converts growth from a percentage
        /// to MB.
        /// </summary>
        private void CreateDatabaseFiles(ICreateDatabaseInfo createDatabaseInfo, Microsoft.SqlServer.Management.Smo.Database database)
        {
            foreach (GARRORIO.Framework.Classes.DatabaseFileInfo fileInfo in createDatabaseInfo.DataFileCollection)
            {
                if (fileInfo.FileGroupName == "PRIMARY")
                {
                    Microsoft.SqlServer.Management.Smo.FileGroup fg = new Microsoft.SqlServer.Management.Smo.FileGroup(database, fileInfo.FileGroupName);
                    fg.Create();

                    Microsoft.SqlServer.Management.Smo.DataFile dbFile = new Microsoft.SqlServer.Management.Smo.DataFile(fg, fileInfo.FileName, fileInfo.FullLocation);
                    dbFile.Size = fileInfo.InitialSize;
                    dbFile.Growth = fileInfo.FileGrowth;
                    dbFile.Create();
                }
            }

            foreach (GARRORIO.Framework.Classes.DatabaseFileInfo fileInfo in createDatabaseInfo.LogFileCollection)
            {
                Microsoft.SqlServer.Management.Smo.LogFile logFile = new Microsoft.SqlServer.Management.Smo.LogFile(database, fileInfo.FileName, fileInfo.FullLocation);
                logFile.Size = fileInfo.InitialSize;
                logFile.Growth = fileInfo.FileGrowth;
                logFile.Create();
            }
        }

        /// <summary>
        /// Runs EDV first and then DM. A failure on EDV stops before DM is touched.
        /// </summary>
        private void CreateUpdateSaveInfoStoredProcedures(string sqlScriptFolderName, ISQLServer server)
        {
            CreateUpdateSaveInfoStoredProcedures(sqlScriptFolderName, server.DatabaseEDV);
            CreateUpdateSaveInfoStoredProcedures(sqlScriptFolderName, server.DatabaseDM);
        }
        /// <summary>
        /// Runs the ten save scripts in a fixed order. The first failing script stops the rest, and
        /// the error is wrapped once for the whole set.
        /// </summary>
        private void CreateUpdateSaveInfoStoredProcedures(string sqlScriptFolderName, ISQLDatabase db)
        {
            try
            {
                RunSQLScriptFile(db, sqlScriptFolderName, "\\NSDatavarehus\\Opret Datavarehus\\Stored Procedures\\zs_gem_regnskaber_konfig.sql");
                RunSQLScriptFile(db, sqlScriptFolderName, "\\NSDatavarehus\\Opret Datavarehus\\Stored Procedures\\zs_gem_linkserver_konfig.sql");
                RunSQLScriptFile(db, sqlScriptFolderName, "\\NSDatavarehus\\Opret Datavarehus\\Stored Procedures\\zs_gem_hovedart_konfig.sql");
                RunSQLScriptFile(db, sqlScriptFolderName, "\\NSDatavarehus\\Opret Datavarehus\\Stored Procedures\\zs_gem_bruger_konfig.sql");
                RunSQLScriptFile(db, sqlScriptFolderName, "\\NSDatavarehus\\Opret Datavarehus\\Stored Procedures\\zs_gem_bruger_rolle_konfig.sql");
                RunSQLScriptFile(db, sqlScriptFolderName, "\\NSDatavarehus\\Opret Datavarehus\\Stored Procedures\\zs_gem_roller_konfig.sql");
                RunSQLScriptFile(db, sqlScriptFolderName, "\\NSDatavarehus\\Opret Datavarehus\\Stored Procedures\\zs_gem_moduler_konfig.sql");
                RunSQLScriptFile(db, sqlScriptFolderName, "\\NSDatavarehus\\Opret Datavarehus\\Stored Procedures\\zs_gem_rolle_modul_konfig.sql");
                RunSQLScriptFile(db, sqlScriptFolderName, "\\NSDatavarehus\\Opret Datavarehus\\Stored Procedures\\zs_gem_modul_tabel_konfig.sql");
                RunSQLScriptFile(db, sqlScriptFolderName, "\\NSDatavarehus\\Opret Datavarehus\\Stored Procedures\\zs_gem_modul_defprod_konfig.sql");

            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke registrere GemInfo-SP'er.", ex);
            }
        }
        /// <summary>
        /// Same EDV-then-DM order as the save procedures; a failure on EDV skips DM.
        /// </summary>
        private void CreateUpdateLoadInfoStoredProcedures(string sqlScriptFolderName, ISQLServer server)
        {
            CreateUpdateLoadInfoStoredProcedures(sqlScriptFolderName, server.DatabaseEDV);
            CreateUpdateLoadInfoStoredProcedures(sqlScriptFolderName, server.DatabaseDM);
        }
        /// <summary>
        /// Runs the eight load scripts in a fixed order; the first failure stops the rest and is
        /// wrapped once.
        /// </summary>
        private void CreateUpdateLoadInfoStoredProcedures(string sqlScriptFolderName, ISQLDatabase db)
        {
            try
            {
                RunSQLScriptFile(db, sqlScriptFolderName, "\\NSDatavarehus\\Opret Datavarehus\\Stored Procedures\\zs_hent_regnskab_konfig.sql");
                RunSQLScriptFile(db, sqlScriptFolderName, "\\NSDatavarehus\\Opret Datavarehus\\Stored Procedures\\zs_hent_linkbruger_konfig.sql");
                RunSQLScriptFile(db, sqlScriptFolderName, "\\NSDatavarehus\\Opret Datavarehus\\Stored Procedures\\zs_Hent_hovedartindeling_konfig.sql");
                RunSQLScriptFile(db, sqlScriptFolderName, "\\NSDatavarehus\\Opret Datavarehus\\Stored Procedures\\zs_hent_bruger_konfig.sql");
                RunSQLScriptFile(db, sqlScriptFolderName, "\\NSDatavarehus\\Opret Datavarehus\\Stored Procedures\\zs_hent_bruger_rolle_konfig.sql");
                RunSQLScriptFile(db, sqlScriptFolderName, "\\NSDatavarehus\\Opret Datavarehus\\Stored Procedures\\zs_hent_rolle_konfig.sql");
                RunSQLScriptFile(db, sqlScriptFolderName, "\\NSDatavarehus\\Opret Datavarehus\\Stored Procedures\\zs_hent_moduler_konfig.sql");
                RunSQLScriptFile(db, sqlScriptFolderName, "\\NSDatavarehus\\Opret Datavarehus\\Stored Procedures\\zs_hent_rolle_module_konfig.sql");

            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke registrere LoadInfo-SP'er.", ex);
            }
        }

        #endregion
        /// <summary>
        /// Joins the folder and relative name into one path and hands it to the public
        /// RunSQLScriptFile.
        /// </summary>
        void RunSQLScriptFile(ISQLDatabase database, string sqlScriptFolderName, string fileName)
        {
            RunSQLScriptFile(database, sqlScriptFolderName + fileName);
        }
        /// <summary>
        /// Creating a FileInfo does not check that the file exists. Only constructor errors, such
        /// as an empty or malformed path, are wrapped here.
        /// </summary>
        private FileInfo NewFileInfo(string fileName)
        {
            try
            {
                return new FileInfo(fileName);
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke læse filen med filnavnet '" + fileName + "'.", ex);
            }
      }

        #region Private helper methods

        /// <summary>
        /// Maps the option's compatibility level to the SMO value; anything outside 60 to 90
        /// becomes Version90.
        /// </summary>
        private Microsoft.SqlServer.Management.Smo.CompatibilityLevel ConvertCompatibilityLevel(ICreateDatabaseInfo cdbInfo)
        {
            switch (cdbInfo.DatabaseOptions.CompatibilityLevel)
            {
                case Compatibilitylevel.Level60:
                    return Microsoft.SqlServer.Management.Smo.CompatibilityLevel.Version60;
                case Compatibilitylevel.Level65:
                    return Microsoft.SqlServer.Management.Smo.CompatibilityLevel.Version65;
                case Compatibilitylevel.Level70:
                    return Microsoft.SqlServer.Management.Smo.CompatibilityLevel.Version70;
                case Compatibilitylevel.Level80:
                    return Microsoft.SqlServer.Management.Smo.CompatibilityLevel.Version80;
                case Compatibilitylevel.Level90:
                    return Microsoft.SqlServer.Management.Smo.CompatibilityLevel.Version90;
                default:
                    return Microsoft.SqlServer.Management.Smo.CompatibilityLevel.Version90;
            }
        }

        /// <summary>
        /// Maps the option's recovery model to the SMO value, using FULL as the default, like the
        /// switch in CreateDatabase.
        /// </summary>
        private Microsoft.SqlServer.Management.Smo.RecoveryModel ConvertRecoveryModel(ICreateDatabaseInfo cdbInfo)
        {
            switch (cdbInfo.DatabaseOptions.RecoveryModel)
            {
                case Recoverymodel.BulkLogged:
                    return Microsoft.SqlServer.Management.Smo.RecoveryModel.BulkLogged;
                case Recoverymodel.Full:
                    return Microsoft.SqlServer.Management.Smo.RecoveryModel.Full;
                case Recoverymodel.Simple:
                    return Microsoft.SqlServer.Management.Smo.RecoveryModel.Simple;
                default:
                    return Microsoft.SqlServer.Management.Smo.RecoveryModel.Full;
            }
        }

        /// <summary>
        /// The native object is cast with "as". If it is not an SMO Database, the first assignment
        /// throws NullReferenceException, which is wrapped below. This method calls no Alter, so
        /// the new values reach the server only when Alter is later called on the object.
        /// </summary>
        private void SetDatabaseOptions(ICreateDatabaseInfo createDatabaseInfo, ISQLDatabase isdb)
        {
            try
            {
                Microsoft.SqlServer.Management.Smo.Database db = isdb.NativeSQLDatabaseObject as Microsoft.SqlServer.Management.Smo.Database;

                db.CompatibilityLevel = ConvertCompatibilityLevel(createDatabaseInfo);
                db.DatabaseOptions.RecoveryModel = ConvertRecoveryModel(createDatabaseInfo);
                db.DatabaseOptions.AutoShrink = createDatabaseInfo.DatabaseOptions.AutoShrink;
                db.DatabaseOptions.AutoClose = createDatabaseInfo.DatabaseOptions.AutoClose;
                db.DatabaseOptions.AutoCreateStatistics = createDatabaseInfo.DatabaseOptions.AutoCreateStatistics;
                db.DatabaseOptions.AutoUpdateStatistics = createDatabaseInfo.DatabaseOptions.AutoUpdateStatistics;
                db.DatabaseOptions.RecursiveTriggersEnabled = createDatabaseInfo.DatabaseOptions.RecursiveTriggers;
                db.DatabaseOptions.QuotedIdentifiersEnabled = createDatabaseInfo.DatabaseOptions.QuotedIdentifiers;
                db.DatabaseOptions.DatabaseOwnershipChaining = createDatabaseInfo.DatabaseOptions.OwnershipChanging;
                db.DatabaseOptions.AnsiNullDefault = createDatabaseInfo.DatabaseOptions.AnsiNullDefaults;
            }
            catch (Exception ex)
            {
                throw new FatalSystemException("Kunne ikke sætte databaseoptions.", ex);
            }
        }

        /// <summary>
        /// Refuses to go on if the server already has a database with this name. It then creates
        /// the database with the case-sensitive collation, adds the files, and calls Alter to
        /// persist them. Create must run before CreateDatabaseFiles, because the filegroups and
        /// files attach to an existing database.
        /// </summary>
        private bool DoCreateDatabase(ICreateDatabaseInfo createDatabaseInfo, ISQLServer sqlServ)
        {

            if (sqlServ.GetSQLDatabase(createDatabaseInfo.DatabaseName) != null)
            {
                throw new FatalSystemException("En database med det valgte datavarehusnavn findes allerede på serveren.");
            }

            Microsoft.SqlServer.Management.Smo.Database db = new Microsoft.SqlServer.Management.Smo.Database(sqlServ.NativeSQLServerObject as Microsoft.SqlServer.Management.Smo.Server, createDatabaseInfo.DatabaseName);
            //Sets database collation to case sensitive
            db.Collation = "Danish_Greenlandic_100_CS_AS";
            db.Create();

            CreateDatabaseFiles(createDatabaseInfo, db);

            db.Alter();

            // Returns true whenever it finishes; every failure surfaces as an exception instead.
            return true;
        }
        
        #endregion

    }
}
