using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Framework.Interface;
using GARRORIO.ProgramPakker;
using Microsoft.SqlServer.Management.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace GARRORIO.Framework.Classes
{
    public abstract class BaseUtility : IUtility
    {
        public const String cLogTilstandFejl = "FEJL";
        public const String cLogTilstandStatus = "Status";

        public SQLHelper _SQLHelper;
        protected Dictionary<String, String> TypeMappingDic;

        /// <summary>
        /// Programmets navn. Det bruges i metoden WriteMessage(), som skriver det i beskeden, som printes.
        /// </summary>
        public abstract String ThisProgramName { get; }


        /// <summary>
        /// Nuværende plugin navn.
        /// </summary>
        public abstract String PluginNavn { get; protected set; }


        /// <summary>
        /// Nuværende programpakke navn.
        /// </summary>
        public abstract String ProgramPakkeNavn { get; protected set; }

        /// <summary>
        /// Nuværende programpakke type.
        /// </summary>
        public abstract String ProgramPakkeType { get; protected set; }

        /// <summary>
        /// Nuværende programpakke version.
        /// </summary>
        public abstract String ProgramPakkeVersion { get; protected set; }

        /// <summary>
        /// Mappenavn, som konfigurationsfilen skal være i.
        /// </summary>
        public abstract String Folder { get; protected set; }

        /// <summary>
        /// Initialiserer GARRORIOUtility til ikke at være forbundet til en datamart.
        /// </summary>
        public abstract Int32 Setup(String[] args);

        #region Public Properties
        public SQLHelper SQLHelper
        {
            get
            {
                return _SQLHelper;
            }
            protected set
            {
                // Replacing the helper always cleans up the previous one first, so each Setup,
                // DeployDatamart or EndUp call releases the earlier connection.
                if (_SQLHelper != null) { _SQLHelper.CleanUp(); }
                _SQLHelper = value;
            }
        }

        /// <summary>
        /// Den aktuelle SQL server, der er forbundet til.
        /// </summary>
        public ISQLServer SQLServer { get { return this.SQLHelper.Server; } }

        /// <summary>
        /// Debug tekst, som opdeles i 3 niveauer.
        /// </summary>
        public System.Text.StringBuilder DebugText { get; protected set; }

        /// <summary>
        /// Status og Fejl tekst.
        /// </summary>
        public System.Text.StringBuilder StatusText { get; protected set; }

        /// <summary>
        /// Liste over aktuelle datamarts.
        /// </summary>
        public List<String> DatamartList { get; protected set; }

        /// <summary>
        /// Process information fra info filen.
        /// </summary>
        public Dictionary<String, String> Info { get; protected set; }

        /// <summary>
        /// Specificerer GARRORIO hovedfolderen.
        /// </summary>
        public String RootFolder { get; protected set; }

        /// <summary>
        /// Indeholder applikationens parametre.
        /// </summary>
        public IUtilityArguments ApplicationArguments { get; protected set; }


        public String LogBatchNr { get; protected set; }
        private List<ProgramPakkerLog> PPLogList { get; set; }
        #endregion Public Properties


        public BaseUtility()
        {
            PPLogList = new List<ProgramPakkerLog>();
            // One GUID per run tags every log row, so all rows from a single execution can be
            // grouped in the warehouse.
            LogBatchNr = Guid.NewGuid().ToString();

            DebugText = new System.Text.StringBuilder();
            StatusText = new System.Text.StringBuilder();

            // Læs info filen, som er i samme mappe som programmet.
            if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ThisProgramName + "_Info.xml")))
            {
                // The info file is optional. When it is missing, Info is an empty dictionary
                // rather than null.
                GARRORIO.Common.GenConfigXMLHelper<InfoPropertyList> ic = new GARRORIO.Common.GenConfigXMLHelper<InfoPropertyList>(ThisProgramName + "_Info.xml", AppDomain.CurrentDomain.BaseDirectory, "");
                ic.LoadConfig();

                Info = ic.Config.GetInfo();
            }
            else
            {
                Info = new Dictionary<String, String>();
            }

            // Læs typemapping info fra SQLConfig.xml filen.
            var configFile = new GenConfigXMLHelper<SysSQLConfig>(ThisProgramName + "_SQLConfig.xml", AppDomain.CurrentDomain.BaseDirectory, Folder);
            configFile.LoadConfig();
            TypeMappingDic = configFile.Config.GetInfo();

            // Hent den nuværende root folder for GARRORIO
            DirectoryInfo info = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Both branches take the parent folder, so the result is the same whether or not the
            // program runs from a "system" folder. Setup may later override it with a value from
            // the EDV.
            if (info.Name.ToLower() == "system")
            {
                RootFolder = info.Parent.FullName;
            }
            else
            {
                RootFolder = info.Parent.FullName;
            }
        }


        /// <summary>
        /// Initialiserer BaseUtility til ikke at være forbundet til en datamart.
        /// </summary>
        public Int32 Setup<U>(String[] args) where U : IUtilityArguments, new()
        {
            Int32 retVal = 0; // 0 hvis alt er OK; negativ værdi ved fejl.
            try
            {
                ApplicationArguments = new U();
                // Arguments are parsed before anything connects. A parse error goes to the catch
                // with retVal -2, which replaces the -1 set just above.
                ApplicationArguments.Setup(args);

                if (ApplicationArguments.AnyErrors)
                {
                    retVal = -1;
                    throw new Exception(ApplicationArguments.Errors);
                }

                String info = String.Format("Starter {0}; ServerName = {1}; EDVDatabaseName = {2}; ErWindowsLogin = {3}; ", ThisProgramName, ApplicationArguments.ServerName, ApplicationArguments.EDVDatabaseName, ApplicationArguments.ErWindowsLogin);
                if (!String.IsNullOrEmpty(ApplicationArguments.Login))
                {
                    info += String.Format(" Login = {0}; ", ApplicationArguments.Login);
                }

                // the EDV SQLServer and it's information is obtained.
                this.SQLHelper = new SQLHelper(
                                    ApplicationArguments.ServerName, ApplicationArguments.Login, ApplicationArguments.Password,
                                    ApplicationArguments.EDVDatabaseName, "",
                                    TypeMappingDic);

                // Server can be null, in which case the datamart list and the root folder lookup
                // are skipped and DatamartList stays null.
                if (SQLHelper.Server != null)
                {
                    // Datamart liste
                    List<SysDatavarehus> a = SQLHelper.GetDatamartList();
                    DatamartList = new List<String>();
                    foreach (SysDatavarehus rec in a)
                    {
                        DatamartList.Add(rec.DatavarehusNavn);
                    }

                    // Find GARRORIO folder. Hent EDV flag informationen.
                    bool? bDummy;
                    String strFolder;

                    SQLServer.GetFlagEDV("GARRORIOAutoOpdateringsMappe", out strFolder, out bDummy);
                    // An empty flag value keeps the folder derived from the program directory.
                    if (!System.String.IsNullOrEmpty(strFolder)) { RootFolder = strFolder; }

                    info += String.Format(" HovedFolder = {0}; ", RootFolder);

                }
                WriteMessage(1, info);

            }
            catch (Exception e)
            {
                retVal = -2;
                // Setup errors go straight into the log list at level -1, bypassing WriteMessage;
                // the error lines carry the state "FEJL", so the status text shows why Setup failed.
                PPLogList.Add(new ProgramPakkerLog(ThisProgramName, LogBatchNr, "FEJL i Setup(): " + e.Message, -1, cLogTilstandFejl));
                if (e.InnerException != null) PPLogList.Add(new ProgramPakkerLog(ThisProgramName, LogBatchNr, "FEJL i Setup().inerEx: " + e.InnerException.ToString(), -1, cLogTilstandFejl));
                PPLogList.Add(new ProgramPakkerLog(ThisProgramName, LogBatchNr, "Anvendelse:", -1));
                // ApplicationArguments is set at the start of the try block, so it is non-null
                // here unless the U constructor itself threw.
                PPLogList.Add(new ProgramPakkerLog(ThisProgramName, LogBatchNr, ApplicationArguments.AppArgumentsUsages, -1));
                PPLogList.Add(new ProgramPakkerLog(ThisProgramName, LogBatchNr, "Anvendte parametre:", -1));
                PPLogList.Add(new ProgramPakkerLog(ThisProgramName, LogBatchNr, ApplicationArguments.SuppliedArgs, -1));
            }
            return retVal;
        }


        /// <summary>
        /// Initialiserer BaseUtility til at være forbundet til en enkelt datamart.
        /// </summary>
        public virtual Int32 DeployDatamart(String datamartName)
        {
            // 10 is returned regardless of outcome. Construction failures surface as exceptions.
            Int32 retVal = 10;

            // the datamart SQLServer and it's information is obtained.
            this.SQLHelper = new SQLHelper(
                                    ApplicationArguments.ServerName, ApplicationArguments.Login, ApplicationArguments.Password,
                                    ApplicationArguments.EDVDatabaseName, datamartName,
                                    TypeMappingDic);

            return retVal;
        }


        /// <summary>
        /// Afslutter GARRORIOUtility.
        /// </summary>
        public virtual Int32 EndUp()
        {
            Int32 retVal = 10;

            if (ApplicationArguments != null && SQLHelper != null)
            {
                // Reconnects to the EDV database without a datamart before saving the log, because
                // the log is written to the EDV. Without a connection from Setup there is none to
                // make again, and the log is only shown.
                this.SQLHelper = new SQLHelper(
                                      ApplicationArguments.ServerName, ApplicationArguments.Login, ApplicationArguments.Password,
                                      ApplicationArguments.EDVDatabaseName, "",
                                      TypeMappingDic);
            }

            // Write to filelog
            WriteMessage(1, "Afslutter " + ThisProgramName + " .");

            // The save must happen before ConvertLogToST, because a save failure adds a FEJL entry
            // that should also appear in the texts.
            if (SaveProgramPakkeLoggings() != 0) retVal = -1;

            ConvertLogToST();

            return retVal;
        }


        public void WriteMessage(Int32 level, String message)
        {
            // A negative level always marks the entry as an error. Non-negative levels use the
            // constructor's default state.
            if (level < 0)
            {
                WriteMessage(level, message, cLogTilstandFejl);
            }
            else if (!String.IsNullOrEmpty(PluginNavn))
                PPLogList.Add(new ProgramPakkerLog(ThisProgramName, LogBatchNr, PluginNavn, ProgramPakkeNavn, ProgramPakkeType, ProgramPakkeVersion, message, level));
            else
                PPLogList.Add(new ProgramPakkerLog(ThisProgramName, LogBatchNr, message, level));
        }

        private void WriteMessage(Int32 level, String message, String logTilstand)
        {
            if (!String.IsNullOrEmpty(PluginNavn))
                PPLogList.Add(new ProgramPakkerLog(ThisProgramName, LogBatchNr, PluginNavn, ProgramPakkeNavn, ProgramPakkeType, ProgramPakkeVersion, message, level, logTilstand));
            else
                PPLogList.Add(new ProgramPakkerLog(ThisProgramName, LogBatchNr, message, level, logTilstand));
        }


        /// <summary>
        /// Debug log files.
        /// </summary>
        private void ConvertLogToST()
        {
            // Both texts are rebuilt from the full log list each time, so calling this method
            // again does not duplicate lines.
            StatusText.Length = 0;
            foreach (ProgramPakkerLog item in PPLogList.Where(x =>  x.LogTilstand == BaseUtility.cLogTilstandStatus || x.LogTilstand == BaseUtility.cLogTilstandFejl))
            {
                StatusText.AppendLine(String.Format("[{0:yyyy-MM-dd HHmmss.fff}]", item.TimeStamp) + " : " + item.LogTilstand + " : " + item.Beskrivelse);
            }

            DebugText.Length = 0;
            foreach (ProgramPakkerLog item in PPLogList)
            {
                // Error entries are written once, with their state, whatever their level. Other
                // entries are indented by level 1 to 3, and any other level is left out.
                if (item.LogTilstand != cLogTilstandFejl) {
                    if (item.Level == 1)
                        DebugText.AppendLine(String.Format("[{0:yyyy-MM-dd HHmmss.fff}]", item.TimeStamp) + " : " + item.Beskrivelse);
                    else if (item.Level == 2)
                        DebugText.AppendLine("   " + String.Format("[{0:yyyy-MM-dd HHmmss.fff}]", item.TimeStamp) + " : " + item.Beskrivelse);
                    else if (item.Level == 3)
                        DebugText.AppendLine("      " + item.Beskrivelse);
                }
                if (item.LogTilstand == cLogTilstandFejl)
                {
                    DebugText.AppendLine(String.Format("[{0:yyyy-MM-dd HHmmss.fff}]", item.TimeStamp) + " : " + item.LogTilstand + " : " + item.Beskrivelse);
                }
            }
        }


        #region Private Methods

        /// <summary>
        /// Save process logging for ProgramPakker.
        /// </summary>
        private Int32 SaveProgramPakkeLoggings()
        {
            Int32 retVal = 0;

            if (PPLogList != null && PPLogList.Count > 0)
            {
                try
                {
                    if (SQLHelper != null && SQLServer != null)
                    {
                        if (!ApplicationArguments.DebugMode)
                        {
                            // Outside debug mode only levels 1 and below, including negative error
                            // levels, are saved to the warehouse.
                            SQLHelper.SaveListEDV(PPLogList.Where(x => x.Level <= 1).ToList());
                        }
                        else
                        {
                            SQLHelper.SaveListEDV(PPLogList);
                        }
                    }
                }
                catch (Exception ex)
                {
                    retVal = -1;
                    WriteMessage(-1, "SaveProgramPakkeLoggings(): " + ex.Message);
                }
            }
            return retVal;
        }
        #endregion Private Methods
    }
}
