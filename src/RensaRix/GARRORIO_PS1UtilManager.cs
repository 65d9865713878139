/*
 * Deploys PS1 program packages from an EDV database to each of its datamarts and records what
 * happened. Setup must run first: it creates the log list and batch number and parses the
 * arguments, and DeployPS1 relies on all three. DeployPS1 reads the package list and each
 * package's script config. For each datamart it then either marks every package failed or replaces
 * the datamart's web scripts with the packages' script files. Finally it saves the package
 * statuses in the EDV database. Log entries accumulate in PPLogList throughout and are read back
 * by ReportLog and ReportErrors.
 */
using System;
using System.Text;
using System.Collections;
using System.IO;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.DBHelper;
using GARRORIO.ProgramPakker;

namespace RensaRix
{
    public class GARRORIO_PS1UtilManager
    {
        #region Data
        /// <summary>
        /// Log entries for the run. Level 1 marks progress, -1 an error and -2 an inner exception.
        /// </summary>
        public ProgramPakkerLogCollection PPLogList;
        /// <summary>
        /// A new GUID per Setup call, stamped on every log entry so that one run's entries can be
        /// grouped.
        /// </summary>
        public string LogBatchNr;
        private const string c_GARRORIOAutoOpdateringsMappe = "GARRORIOAutoOpdateringsMappe";
        private const string c_SQLProgramPakkeType = "ps1";
        private const string c_ThisProgramName = "SolteVel";

        public const string cLogTilstandFejl = "FEJL";
        public const string c_WebKonfigName = "WebKonfig";

        /// <summary>
        /// The package being processed; the catch in DeployPS1 uses it to decide which package gets
        /// the failed status. Null means the failure is not tied to one package.
        /// </summary>
        private ProgramPakker CurrentProgramPakkerItem;        
        public FenroRen.AppArguments appArguments;
        #endregion

        #region Properties
        public string ThisProgramName { get { return RensaRix.GARRORIO_PS1UtilManager.c_ThisProgramName; } }
        #endregion

        #region "Konstruktør"
        public GARRORIO_PS1UtilManager()
        {
        }
        #endregion

        /// <summary>
        /// Returns 0 on success and -2 on any failure, including argument errors, because the catch
        /// overwrites the -1 set before the throw.
        /// </summary>
        public int Setup(string[] args)
        {
            int result = 0;
            try
            {
                this.PPLogList = new ProgramPakkerLogCollection();
                this.LogBatchNr = Guid.NewGuid().ToString();
                appArguments = new FenroRen.AppArguments(args);
                if (appArguments.AnyErrors)
                {
                    result = -1;
                    // Thrown only to reach the catch below, which logs the messages together with
                    // the usage text.
                    throw new Exception(appArguments.Errors);
                }
            }
            catch (Exception Ex)
            {
                result = -2;
                this.PPLogList.Add(new ProgramPakkerLog(c_ThisProgramName, this.LogBatchNr, "FEJL i Setup(): " + Ex.Message, -1));
                if (Ex.InnerException != null)
                    this.PPLogList.Add(new ProgramPakkerLog(c_ThisProgramName, this.LogBatchNr, "FEJL i Setup().inerEx: " + Ex.InnerException.ToString(), -1));
                this.PPLogList.Add(new ProgramPakkerLog(c_ThisProgramName, this.LogBatchNr, "Anvendelse:", -1));
                // appArguments stays null when the AppArguments constructor itself threw, e.g. on
                // a repeated argument name.
                if (appArguments != null)
                    this.PPLogList.Add(new ProgramPakkerLog(c_ThisProgramName, this.LogBatchNr, appArguments.AppArgumentsUsages, -1));
                this.PPLogList.Add(new ProgramPakkerLog(c_ThisProgramName, this.LogBatchNr, "Anvendte parametre:", -1));
                if (appArguments != null)
                    this.PPLogList.Add(new ProgramPakkerLog(c_ThisProgramName, this.LogBatchNr, appArguments.SuppliedArgs, -1));
            }
            return result;
        }

        /// <summary>
        /// Returns 0 on success, -2 when the WebKonfig setting is missing from the application
        /// config, and -1 when an exception is caught. Needs a successful Setup, since it reads
        /// appArguments and PPLogList.
        /// </summary>
        public int DeployPS1()
        {
            int result = 0;
            ISQLServerInfo serverInfo = null;
            IDatabaseServerHelper databaseServerInfo = null;
            ISQLServer sqlServer = null;
            ProgramPakkerManager ppManager = null;
            ProgramPakkerCollection ppList = null;
            try
            {
                string startMessage = "Start opdatering af PS1-ProgramPakker; ServerName = " + appArguments.ServerName + "; EDVDatabaseName = " + appArguments.EDVDatabaseName + "; ErWindowsLogin = " + appArguments.ErWindowsLogin.ToString() + "; ";
                // The start message names the login but never the password.
                if (!string.IsNullOrEmpty(appArguments.Login))
                    startMessage = startMessage + "Login = " + appArguments.Login + "; ";
                this.PPLogList.Add(new ProgramPakkerLog(c_ThisProgramName, this.LogBatchNr, startMessage, 1));
                serverInfo = new GARRORIO.Framework.Interface.SQLServerInfo();
                serverInfo.IntegratedSecurity = appArguments.ErWindowsLogin;
                serverInfo.ServerName = appArguments.ServerName;
                // Login name and password are set only for SQL login; with integrated security, no
                // credentials are passed.
                if (!appArguments.ErWindowsLogin)
                {
                    serverInfo.LoginName = appArguments.Login;
                    serverInfo.LoginPassword = appArguments.Password;
                }
                databaseServerInfo = new GARRORIO.Domain.DBHelper.SQL2000ServerHelper();
                sqlServer = databaseServerInfo.GetSQLServer(serverInfo, appArguments.EDVDatabaseName, "");
                // Stops before any package is read when the named database fails the EDV check.
                if (!new DatavarehusManager().CheckDatabaseIsEDVdatabase(sqlServer.DatabaseEDV, appArguments.EDVDatabaseName))
                    throw new Exception(string.Format("Database \"{0}\" er ikke en EDV database.", appArguments.EDVDatabaseName));
                ppManager = new ProgramPakkerManager();
                // Packages come back in execute order. Scripts are saved and statuses written in
                // that same order.
                ppList = ppManager.GetListOrderByExecuteOrder(sqlServer.DatabaseEDV, c_SQLProgramPakkeType, true);
                if (ppList.Count > 0)
                {
                    //Henter flagvalue for hovedmappen for alle programpakker        
                    String HovedMappe = new FlagDB().GetFlagValueFromSystem_Flag(sqlServer.DatabaseEDV, c_GARRORIOAutoOpdateringsMappe);
                    this.PPLogList.Add(new ProgramPakkerLog(c_ThisProgramName, this.LogBatchNr, "HovedMappe=" + HovedMappe, 1));

                    //Start opdatering
                    this.CurrentProgramPakkerItem = null;
                    //Vi finder scriptConfigFileNavnet i udpakningsmappen
                    foreach (ProgramPakker programpakkeItem in ppList)
                    {
                        this.CurrentProgramPakkerItem = programpakkeItem;
                        string errorMsg = String.Empty;
                        // Each package's unpack folder is resolved relative to the folder read
                        // from the system flag above.
                        String programpakkeMappeFull = System.IO.Path.Combine(HovedMappe, programpakkeItem.UdpakMappe);

                        // The whole run fails on the first package whose unpack folder yields no
                        // script config. GetScriptsConfigFile reports the reason through errorMsg.
                        programpakkeItem.SQLConfigFile = Utilities.GetScriptsConfigFile(programpakkeMappeFull, out errorMsg);
                        if (programpakkeItem.SQLConfigFile == null)
                            throw new Exception(errorMsg);

                        this.PPLogList.Add(new ProgramPakkerLog(c_ThisProgramName, this.LogBatchNr,
                            programpakkeItem.PluginNavn,
                            programpakkeItem.ProgramPakkeNavn,
                            programpakkeItem.ProgramPakkeType,
                            programpakkeItem.ProgramPakkeVersion,
                            programpakkeItem.LogBeskrivelse, 1));

                        // Clears the description so that the datamart and script notes appended
                        // below start fresh for this run.
                        programpakkeItem.StatusBeskrivelse = "";
                    }

                    //Opdatering af datamart.  
                    var dmList = new DatavarehusManager().GetListDatamarts(sqlServer.DatabaseEDV);
                    foreach (Datavarehus dmItem in dmList)
                    {
                        // Reset for each datamart, so a failure before any package becomes current
                        // marks every package as failed in the catch.
                        this.CurrentProgramPakkerItem = null;
                        // Opens a new connection and transaction per datamart. Each datamart
                        // commits on its own, so a later failure leaves earlier datamarts
                        // committed.
                        sqlServer = databaseServerInfo.GetSQLServer(serverInfo, appArguments.EDVDatabaseName, dmItem.DatavarehusNavn);
                        sqlServer.BeginTransaction();
                        this.PPLogList.Add(new ProgramPakkerLog(c_ThisProgramName, this.LogBatchNr,
                                "Datamartdatabase=" + sqlServer.DatabaseDM.Name,
                                1));

                        //Hent config værdien for WebKonfig fra RensaRix app. Dvs. plugin navnet for Web Konfigurations pluginet
                        String PluginID = System.Configuration.ConfigurationManager.AppSettings.Get(c_WebKonfigName);
                        String PluginErrorStatus = string.Empty;

                        bool statusIsOK = true;
                        int StatusUdfoert = 0;
                        bool ErNyPakke = false;

                        // The plugin ID comes from the application config, not the database, so it
                        // is the same for every datamart. A missing value fails every datamart.
                        if (string.IsNullOrEmpty(PluginID))
                        {
                            //Hvis Web Konfigurations pluginet ikke har en værdi registreret i systemet,
                            //så opdateres ikke planerne for GARRORIO Web Konfigurations pluginet, 
                            //og der oprettes en fejlbesked, så opdatering ikke skal klappe.    
                            PluginErrorStatus = PluginErrorStatus + "Plugin navn WebKonfig er ikke registreret i RensaRix config fil (" + sqlServer.DatabaseDM.Name + "). Plugin behandles ikke. ";
                            statusIsOK = false;

                            StatusUdfoert = -1; //Skal ikke track til system log i WebKonfig pluginet
                            ErNyPakke = true; //Så det ikke overskriver eksisterende programpakke version
                            // Only the catch's -1 replaces this return code; later datamarts leave
                            // it at -2.
                            result = -2; //Returkoden. 
                        }
                        else
                        {
                            //Check med database om den registrerede plugin, findes i databasen (DM).
                            //Hvis den ikke gør, der angives fejlstatus             
                            if (!this.CheckHasPlugin(sqlServer.DatabaseDM, PluginID))
                            {
                                //Fejlstatus for de pakker der skal deploys
                                PluginErrorStatus = PluginErrorStatus + "Plugin navn WebKonfig-" + PluginID + " er ikke registreret for Institutionen (" + sqlServer.DatabaseDM.Name + "). Plugin behandles ikke. ";
                                // A configured plugin that is absent in this datamart gives
                                // StatusUdfoert 0 and ErNyPakke false, unlike the case of a
                                // missing config value.
                                statusIsOK = false;

                                StatusUdfoert = 0; //Skal track til system log i WebKonfig pluginet i næste kørsel      
                                ErNyPakke = false;
                            }
                        }

                        //Hvis fejlstatus
                        if (!statusIsOK)
                        {
                            // Every package gets the same error text. With several datamarts, a
                            // later one overwrites what an earlier one set, because statuses are
                            // saved only once after the loop.
                            foreach (ProgramPakker programpakkeItem in ppList)
                            {
                                //Fejlstatus for de pakker der skal deploys
                                programpakkeItem.StatusBeskrivelse = PluginErrorStatus;
                                programpakkeItem.StatusUdfoert = StatusUdfoert;
                                programpakkeItem.DatoUdfoert = System.DateTime.Now;
                                programpakkeItem.ErNyPakke = ErNyPakke; //Så pakken kan opdateres i næste kørsel (VIGTIGT)
                                // Status -1 is logged at error level with the FEJL state, so
                                // ReportErrors includes it; status 0 is logged as progress.
                                if (StatusUdfoert >= 0)
                                {
                                    this.PPLogList.Add(new ProgramPakkerLog(c_ThisProgramName, this.LogBatchNr,
                                                programpakkeItem.PluginNavn,
                                                programpakkeItem.ProgramPakkeNavn,
                                                programpakkeItem.ProgramPakkeType,
                                                programpakkeItem.ProgramPakkeVersion,
                                                programpakkeItem.LogBeskrivelse, 1));
                                }
                                else
                                {
                                    this.PPLogList.Add(new ProgramPakkerLog(c_ThisProgramName, this.LogBatchNr,
                                                programpakkeItem.PluginNavn,
                                                programpakkeItem.ProgramPakkeNavn,
                                                programpakkeItem.ProgramPakkeType,
                                                programpakkeItem.ProgramPakkeVersion,
                                                programpakkeItem.LogBeskrivelse, -1, cLogTilstandFejl));
                                }
                            }                            
                        }
                        else 
                        {
                            //Slet alle eksisterende rows vedr. dette plugin WebKonfig-[PluginNavn]
                            new WebScriptsDB().Delete(sqlServer.DatabaseDM);

                            // The Delete call above runs once per datamart, before any package
                            // saves its scripts.
                            foreach (ProgramPakker programpakkeItem in ppList)
                            {
                                this.CurrentProgramPakkerItem = programpakkeItem;
                                programpakkeItem.StatusBeskrivelse = programpakkeItem.StatusBeskrivelse + " Datamart=" + sqlServer.DatabaseDM.Name + "; ";
                                                              
                                String programpakkeMappeFull = System.IO.Path.Combine(HovedMappe, programpakkeItem.UdpakMappe);
                                // The package's XML script config is loaded again for every
                                // datamart.
                                foreach (DorveTix.WebKonfiguration.WebKonfigurationPluginScripts WKPSItem in new DorveTix.WebKonfiguration.WebKonfigurationPluginScripts().GetPluginScripts(programpakkeItem.SQLConfigFile.FullName))
                                {
                                    string filePath = System.IO.Path.Combine(programpakkeMappeFull, WKPSItem.Sti);
                                    // The path is built as unpack folder, then Sti, then Fil, e.g.
                                    // HovedMappe\pkg with Sti s and Fil f gives
                                    // HovedMappe\pkg\s\f.
                                    filePath = System.IO.Path.Combine(filePath, WKPSItem.Fil);                                    
                                    string scriptValue = GetScriptFileContens(filePath);
                                    programpakkeItem.StatusBeskrivelse = programpakkeItem.StatusBeskrivelse + " Script=" + WKPSItem.Fil + "; ";
                                    // An empty string means either a missing file or an empty
                                    // file. Both throw below, which rolls back this datamart's
                                    // transaction.
                                    if (!String.IsNullOrEmpty(scriptValue))
                                    {
                                        new WebScriptsDB().Save(sqlServer.DatabaseDM, WKPSItem.Navn, WKPSItem.Type, scriptValue);
                                        this.PPLogList.Add(new ProgramPakkerLog(c_ThisProgramName, this.LogBatchNr,
                                                        this.CurrentProgramPakkerItem.PluginNavn,
                                                        this.CurrentProgramPakkerItem.ProgramPakkeNavn,
                                                        this.CurrentProgramPakkerItem.ProgramPakkeType,
                                                        this.CurrentProgramPakkerItem.ProgramPakkeVersion,
                                                        "Script=" + filePath, 1));
                                    }
                                    else
                                    {
                                        throw new Exception(string.Format("Script fil '{0}' findes ikke.", filePath));
                                    }
                                }
                                //Kald Webscripts opdaterings jobbet.
                                //Den afvikles af SQL Agenten kort tid efter. 
                                sqlServer.DatabaseDM.ExecuteImmediate("EXECUTE [dbo].[System_DanSQLAgentJob]");

                                // After its scripts are saved, each package runs the agent-job
                                // procedure inside the open datamart transaction. The package is
                                // marked done here, but SaveStatus persists this only after all
                                // datamarts are processed.
                                programpakkeItem.StatusUdfoert = 1;
                                programpakkeItem.DatoUdfoert = System.DateTime.Now;
                                programpakkeItem.ErNyPakke = false;
                            }//--- Slut for hver pakke
                        }
                        sqlServer.CommitTransaction();
                        sqlServer.Disconnect();
                    }//--- Slut for hvert datamart
                    this.PPLogList.Add(new ProgramPakkerLog(c_ThisProgramName, this.LogBatchNr, "Afsluttet opdatering af PS1-ProgramPakker.", 1));

                    //Update status og logs
                    this.CurrentProgramPakkerItem = null;
                    // Statuses go to the EDV database in one transaction, after every datamart has
                    // been committed.
                    sqlServer = databaseServerInfo.GetSQLServer(serverInfo, appArguments.EDVDatabaseName, "");
                    sqlServer.BeginTransaction();
                    foreach (ProgramPakker programpakkeItem in ppList)
                    {
                        ppManager.SaveStatus(sqlServer.DatabaseEDV, programpakkeItem);
                    }
                    sqlServer.CommitTransaction();
                    sqlServer.Disconnect();
                }
                else
                {
                    this.PPLogList.Add(new ProgramPakkerLog(c_ThisProgramName, this.LogBatchNr, "Der er ikke registreret nye PS1-ProgramPakker.", 1));
                }
                //Skriv debug logs 
                if (appArguments.DebugMode)
                {
                    if (this.PPLogList != null)
                    {
                        // Reached only in debug mode. On success, the log list is written to the
                        // EDV database only here, while the catch below writes it always.
                        sqlServer = databaseServerInfo.GetSQLServer(serverInfo, appArguments.EDVDatabaseName, "");
                        sqlServer.BeginTransaction();
                        new ProgramPakkerLogDB().SaveList(sqlServer.DatabaseEDV, this.PPLogList);
                        sqlServer.CommitTransaction();
                        sqlServer.Disconnect();
                    }
                }
                //Send Database disconnect
                sqlServer.Disconnect();
            }
            catch (Exception Ex)
            {
                result = -1;
                //Rollback hvis ikke gennemført
                if (sqlServer != null)
                {
                    // Rolls back only the connection that was open at the failure. Errors here are
                    // swallowed so that the status update below still runs.
                    try
                    {
                        sqlServer.RollbackTransaction();
                        sqlServer.Disconnect();
                    }
                    catch { }
                }
                // With a current package, the error entries carry its plugin and package details;
                // otherwise they carry only the message.
                if (this.CurrentProgramPakkerItem != null)
                {
                    this.PPLogList.Add(new ProgramPakkerLog(c_ThisProgramName, this.LogBatchNr,
                                                this.CurrentProgramPakkerItem.PluginNavn,
                                                this.CurrentProgramPakkerItem.ProgramPakkeNavn,
                                                this.CurrentProgramPakkerItem.ProgramPakkeType,
                                                this.CurrentProgramPakkerItem.ProgramPakkeVersion,
                                                "FEJL: " + Ex.Message, -1, cLogTilstandFejl));

                    if (Ex.InnerException != null)
                    {
                        this.PPLogList.Add(new ProgramPakkerLog(c_ThisProgramName, this.LogBatchNr,
                                                this.CurrentProgramPakkerItem.PluginNavn,
                                                this.CurrentProgramPakkerItem.ProgramPakkeNavn,
                                                this.CurrentProgramPakkerItem.ProgramPakkeType,
                                                this.CurrentProgramPakkerItem.ProgramPakkeVersion,
                                                "FEJL: " + Ex.InnerException.ToString(), -2, cLogTilstandFejl));
                    }
                }
                else
                {
                    this.PPLogList.Add(new ProgramPakkerLog(c_ThisProgramName, this.LogBatchNr, "FEJL: " + Ex.Message, -1, cLogTilstandFejl));
                    if (Ex.InnerException != null)
                        this.PPLogList.Add(new ProgramPakkerLog(c_ThisProgramName, this.LogBatchNr, "FEJL: " + Ex.InnerException.ToString(), -2, cLogTilstandFejl));
                }

                //Forsøget på at opdatere den fejlende programpakke
                try
                {
                    //Opdater eventuel fejlstatus
                    sqlServer = databaseServerInfo.GetSQLServer(serverInfo, appArguments.EDVDatabaseName, "");
                    // A new EDV connection with a named transaction records the failure apart from
                    // the work that was rolled back.
                    sqlServer.BeginTransaction("ErrorUpdate");
                    if (ppList != null)
                    {
                        foreach (ProgramPakker programpakkeItem in ppList)
                        {
                            // The failing package, or every package when none was current, gets -1
                            // and the message; the others are set to 0.
                            if (this.CurrentProgramPakkerItem == null ||
                                (this.CurrentProgramPakkerItem != null && this.CurrentProgramPakkerItem.ProgramPakkeID == programpakkeItem.ProgramPakkeID))
                            {
                                programpakkeItem.StatusUdfoert = -1;
                                programpakkeItem.StatusBeskrivelse = "FEJL: " + Ex.Message + "; ";
                            }
                            else
                            {
                                programpakkeItem.StatusUdfoert = 0;
                            }
                            programpakkeItem.DatoUdfoert = System.DateTime.Now;
                            ppManager.SaveStatus(sqlServer.DatabaseEDV, programpakkeItem);
                        }
                    }

                    //Skriv logs
                    if (this.PPLogList != null)
                    {
                        // Unlike the success path, logs are saved here regardless of DebugMode.
                        new GARRORIO.ProgramPakker.ProgramPakkerLogDB().SaveList(sqlServer.DatabaseEDV, this.PPLogList);
                    }
                    //Send transaction commit
                    sqlServer.CommitTransaction("ErrorUpdate");
                    sqlServer.Disconnect();
                }
                catch (Exception Ex2)
                {
                    // If the error update also fails, its message is only added to the in-memory
                    // log, which ReportLog and ReportErrors can still show.
                    this.PPLogList.Add(new ProgramPakkerLog(c_ThisProgramName, this.LogBatchNr, Ex2.Message, -1));
                    //Rollback hvis ikke gennemført
                    try
                    {
                        sqlServer.RollbackTransaction();
                        sqlServer.Disconnect();
                    }
                    catch { }
                }
            }
            return result;
        }
    
        /// <summary>
        /// True only when the first returned row has a PluginNavn equal to PluginID, compared
        /// case-sensitively. No rows, a null result or a missing column all give false.
        /// </summary>
        public bool CheckHasPlugin(ISQLDatabase sqlDatabase, string PluginID)
        {
            bool result = false;
            string strSQL = GARRORIO.Common.Const.SQL_DM_HENT_PLUGIN_KONFIG;
            // Single quotes in the ID are doubled before it goes into the SQL text, e.g. O'K
            // becomes O''K, and a null ID becomes an empty string.
            strSQL = strSQL.Replace("#PluginIdentityName#", (PluginID ?? string.Empty).Replace("'", "''"));
            Hashtable htbl = sqlDatabase.ExecuteWithResults(strSQL);
            if (htbl != null)
            {
                if (htbl.Count > 0 && ((Hashtable)htbl[0]).ContainsKey("PluginNavn"))
                {
                    result = ((Hashtable)htbl[0])["PluginNavn"].ToString() == PluginID;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns an empty string for a missing file, so callers see a missing file and an empty
        /// file the same way.
        /// </summary>
        public string GetScriptFileContens(string fileFullName)
        {
            string result = string.Empty;
            FileInfo fi = NewFileInfo(fileFullName);
            if (fi.Exists)
            {
                result = GARRORIO.Common.Functions.ReadFileContent(fi);
            }
            return result;
        }

        #region Helpers
        /// <summary>
        /// Wraps any failure of the FileInfo constructor, such as an invalid path, in an exception
        /// naming the file, keeping the original as inner.
        /// </summary>
        private FileInfo NewFileInfo(string fileName)
        {
            try
            {
                return new FileInfo(fileName);
            }
            catch (Exception ex)
            {
                throw new Exception("Kunne ikke læse filen med filnavnet '" + fileName + "'.", ex);
            }
        }
        #endregion

        #region Report
        /// <summary>
        /// Writes the batch number first, then one line per log entry. The time is formatted with
        /// no separators between hour, minute and second.
        /// </summary>
        public string ReportLog()
        {
            //Verifikation af status
            StringBuilder result = new StringBuilder();
            result.AppendLine("LogBatchNr=" + this.LogBatchNr);
            foreach (ProgramPakkerLog ppUpdItem in this.PPLogList)
            {
                result.AppendLine(String.Format("{0:yyyy-MM-dd HHmmss.fff}", ppUpdItem.TimeStamp) + " : " + ppUpdItem.Beskrivelse);
            }
            return result.ToString();
        }

        /// <summary>
        /// Collects level -1 messages only, so inner-exception entries at level -2 are left out.
        /// The batch number line is added even when there are no errors.
        /// </summary>
        public string ReportErrors()
        {
            StringBuilder result = new StringBuilder();
            foreach (ProgramPakkerLog PPLogItem in this.PPLogList)
            {
                if (PPLogItem.Level == -1)
                    result.AppendLine(PPLogItem.Beskrivelse);
            }
            result.AppendLine(";  SolteVel-LogBatchNr=" + this.LogBatchNr);
            return result.ToString();
        }
        #endregion
    }
}
