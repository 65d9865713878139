/*
 * Fetches program packages from the database, orders them for execution, and writes their status
 * and log entries back through stored procedures. ProgramPakkerManager calls ProgramPakkerDB,
 * which runs System_HentListProgramPakkerProcedureName for a package type and new-package flag.
 * ProgramPakkerDB wraps each returned row in a ProgramPakker and numbers the rows 10, 20, 30 in
 * ExecuteOrder. The manager can then move packages whose names contain internalstart or
 * internalend to the front or back and sort with its private comparer. Status changes are written
 * by filling the System_GemProgramPakkerStatus command from a package's properties.
 * ProgramPakkerLog objects are collected in memory and written one command per entry by
 * ProgramPakkerLogDB.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Data;
using System.IO;
using GARRORIO.Framework.Interface;
using GARRORIO.Common.Exceptions;

namespace GARRORIO.ProgramPakker
{
    /// <summary>
    /// Typed view over one package row. Most properties read and write the row directly.
    /// ExecuteOrder, SQLConfigFile and LogMessages are held only on the object and are lost when
    /// the list is fetched again.
    /// </summary>
    public class ProgramPakker
    {
        #region Fields (1) 

        /// <summary>
        /// Row shared with the loaded DataSet. Setters modify it directly, and SaveStatus reads the
        /// status values back from it.
        /// </summary>
        private DataRow row;

        #endregion Fields 

        #region Constructors (1) 

        public ProgramPakker(DataRow dr)
        {
            this.row = dr;
        }

        #endregion Constructors 

        #region Properties (25) 

        public int ProgramPakkeID
        {
            get
            {
                try
                {
                    // A DBNull ID casts with InvalidCastException and is reported as 0, so 0 also
                    // means the row had no ID value.
                    return (int)row["ProgramPakkeID"];
                }
                catch (InvalidCastException)
                {
                    return 0;
                }
            }
            set
            {
                this.row["ProgramPakkeID"] = value;
            }
        }

        /// <summary>
        /// Not stored in the row. ProgramPakkerDB.GetList assigns it from the row position, and
        /// ProgramPakkerManager may override it before sorting.
        /// </summary>
        public int ExecuteOrder
        {
            get;
            set;
        }

        public string PluginNavn
        {
            get
            {
                try
                {
                    return (string)row["PluginNavn"];
                }
                catch (InvalidCastException)
                {
                    return String.Empty;
                }
            }
            set
            {
                this.row["PluginNavn"] = value;
            }
        }

        public string ProgramPakkeNavn
        {
            get
            {
                try
                {
                    return (string)row["ProgramPakkeNavn"];
                }
                catch (InvalidCastException)
                {
                    return String.Empty;
                }
            }
            set
            {
                this.row["ProgramPakkeNavn"] = value;
            }
        }

        public string ProgramPakkeType
        {
            get
            {
                try
                {
                    return (string)row["ProgramPakkeType"];
                }
                catch (InvalidCastException)
                {
                    return String.Empty;
                }
            }
            set
            {
                this.row["ProgramPakkeType"] = value;
            }
        }

        public string ProgramPakkeVersion
        {
            get
            {
                try
                {
                    return (string)row["ProgramPakkeVersion"];
                }
                catch (InvalidCastException)
                {
                    return String.Empty;
                }
            }
            set
            {
                this.row["ProgramPakkeVersion"] = value;
            }
        }

        public string VersionsType
        {
            get
            {
                try
                {
                    return (string)row["VersionsType"];
                }
                catch (InvalidCastException)
                {
                    return String.Empty;
                }
            }
            set
            {
                this.row["VersionsType"] = value;
            }
        }

        public string OverordnetGARRORIOVersion
        {
            get
            {
                try
                {
                    return (string)row["OverordnetGARRORIOVersion"];
                }
                catch (InvalidCastException)
                {
                    return String.Empty;
                }
            }
            set
            {
                this.row["OverordnetGARRORIOVersion"] = value;
            }
        }

        public Boolean SenesteProduktionsVersion
        {
            get
            {
                // No catch here, unlike the text and number properties, so a DBNull value raises
                // InvalidCastException. The same holds for ErNyPakke.
                return (Boolean)row["SenesteProduktionsVersion"];
            }
            set
            {
                this.row["SenesteProduktionsVersion"] = value;
            }
        }

        public DateTime FrigivetDato
        {
            get
            {
                try
                {
                    // A DBNull date becomes DateTime.MinValue, which callers can test for as "no
                    // date". DatoNyPakke and DatoUdfoert follow the same rule.
                    return (DateTime)row["FrigivetDato"];
                }
                catch (InvalidCastException)
                {
                    return DateTime.MinValue;
                }
            }
            set
            {
                this.row["FrigivetDato"] = value;
            }
        }

        public string ProgramPakkeVersionFilNavn
        {
            get
            {
                try
                {
                    return (string)row["ProgramPakkeVersionFilNavn"];
                }
                catch (InvalidCastException)
                {
                    return String.Empty;
                }
            }
            set
            {
                this.row["ProgramPakkeVersionFilNavn"] = value;
            }
        }

        public string ProgramPakkeMappe
        {
            get
            {
                try
                {
                    return (string)row["ProgramPakkeMappe"];
                }
                catch (InvalidCastException)
                {
                    return String.Empty;
                }
            }
            set
            {
                this.row["ProgramPakkeMappe"] = value;
            }
        }

        public string UdpakMappe
        {
            get
            {
                try
                {
                    return (string)row["UdpakMappe"];
                }
                catch (InvalidCastException)
                {
                    return String.Empty;
                }
            }
            set
            {
                this.row["UdpakMappe"] = value;
            }
        }
        
        public int UdpakPrioritet
        {
            get
            {
                try
                {
                    return (int)row["UdpakPrioritet"];
                }
                catch (InvalidCastException)
                {
                    return 0;
                }
            }
            set
            {
                this.row["UdpakPrioritet"] = value;
            }
        }

        /// <summary>
        /// Held only on the object and never loaded from the row. It must be set before
        /// LogBeskrivelse is read, because that getter uses FullName.
        /// </summary>
        public FileInfo SQLConfigFile
        {
            get;
            set;
        }

        public int StatusHentet
        {
            get
            {
                try
                {
                    return (int)row["StatusHentet"];
                }
                catch (InvalidCastException)
                {
                    return 0;
                }
            }
            set
            {
                this.row["StatusHentet"] = value;
            }
        }

        public int StatusUdpakket
        {
            get
            {
                try
                {
                    return (int)row["StatusUdpakket"];
                }
                catch (InvalidCastException)
                {
                    return 0;
                }
            }
            set
            {
                this.row["StatusUdpakket"] = value;
            }
        }

        public Boolean ErNyPakke
        {
            get
            {
                return (Boolean)row["ErNyPakke"];
            }
            set
            {
                this.row["ErNyPakke"] = value;
            }
        }

        public DateTime DatoNyPakke
        {
            get
            {
                try
                {
                    return (DateTime)row["DatoNyPakke"];
                }
                catch (InvalidCastException)
                {
                    return DateTime.MinValue;
                }
            }
            set
            {
                this.row["DatoNyPakke"] = value;
            }
        }

        public int StatusUdfoert
        {
            get
            {
                try
                {
                    return (int)row["StatusUdfoert"];
                }
                catch (InvalidCastException)
                {
                    return 0;
                }
            }
            set
            {
                this.row["StatusUdfoert"] = value;
            }
        }

        public DateTime DatoUdfoert
        {
            get
            {
                try
                {
                    return (DateTime)row["DatoUdfoert"];
                }
                catch (InvalidCastException)
                {
                    return DateTime.MinValue;
                }
            }
            set
            {
                this.row["DatoUdfoert"] = value;
            }
        }

        public string StatusBeskrivelse
        {
            get
            {
                try
                {
                    return (string)row["StatusBeskrivelse"];
                }
                catch (InvalidCastException)
                {
                    return String.Empty;
                }
            }
            set
            {
                this.row["StatusBeskrivelse"] = value;
            }
        }
        
        /// <summary>
        /// Free text kept only in memory; nothing in this code reads it or stores it in the
        /// database.
        /// </summary>
        public string LogMessages
        {
            get;
            set;
        }

        public string LogBeskrivelse
        {
            get
            {
                // Builds one "Name=value; " pair per property in a fixed order. Reading it
                // requires SQLConfigFile to be set and the two Boolean columns to be non-null, or
                // the getter throws. Dates use the current culture's DateTime.ToString format.
                return "PluginNavn=" + this.PluginNavn.ToString() +
                "; ProgramPakkeNavn=" + this.ProgramPakkeNavn.ToString() +
                "; ProgramPakkeType=" + this.ProgramPakkeType.ToString() +
                "; ProgramPakkeVersion=" + this.ProgramPakkeVersion.ToString() +
                "; VersionsType=" + this.VersionsType.ToString() +
                "; OverordnetGARRORIOVersion=" + this.OverordnetGARRORIOVersion.ToString() +
                "; SenesteProdVersion=" + this.SenesteProduktionsVersion.ToString() +
                "; FrigivetDato=" + this.FrigivetDato.ToString() +
                "; ProgramPakkeVersionFilNavn=" + this.ProgramPakkeVersionFilNavn.ToString() +
                "; ProgramPakkeMappe=" + this.ProgramPakkeMappe.ToString() +
                "; UdpakMappe=" + this.UdpakMappe.ToString() +
                "; UdpakPrioritet=" + this.UdpakPrioritet.ToString() +
                "; ExecuteOrder= " + this.ExecuteOrder.ToString() +
                "; SQLConfigFile=" + this.SQLConfigFile.FullName +
                "; StatusHentet=" + this.StatusHentet.ToString() +
                "; StatusUdpakket=" + this.StatusUdpakket.ToString() +
                "; ErNyPakke=" + this.ErNyPakke.ToString() +
                "; DatoNyPakke=" + this.DatoNyPakke.ToString() +
                "; StatusUdfoert=" + this.StatusUdfoert.ToString() +
                "; DatoUdfoert=" + this.DatoUdfoert.ToString() +
                "; StatusBeskrivelse=" + this.StatusBeskrivelse.ToString() + "; ";
            }
        }
        
        #endregion Properties 
    }

    public class ProgramPakkerCollection
        : Collection<ProgramPakker>
    {
        #region Constructors (1) 

        public ProgramPakkerCollection() : base() { }
        /// <summary>
        /// Copies the given items into a new List&lt;T&gt;, so the collection does not share
        /// storage with initialList.
        /// </summary>
        public ProgramPakkerCollection(IList<ProgramPakker> initialList) : base(new List<ProgramPakker>(initialList)) { }

        #endregion Constructors 

        #region Methods (1) 

        // Public Methods (1) 

        public void Sort(IComparer<ProgramPakker> comparer)
        {
            if (comparer == null)
            {
                throw new ArgumentNullException("comparer", "Comparer is null.");
            }

            // Both constructors give Collection<T> a List<T>, so the cast succeeds and the sort
            // rearranges the packages in place. List.Sort is not stable, so packages the comparer
            // rates as equal may change relative order.
            List<ProgramPakker> list = Items as List<ProgramPakker>;

            if (list == null)
            {
                return;
            }

            list.Sort(comparer);
        }

        #endregion Methods 
    }

    /// <summary>
    /// Builds stored-procedure commands by putting values into the #Name# placeholders of fixed
    /// command templates. It runs them on the supplied ISQLDatabase and wraps any failure in
    /// SQLException with the command text.
    /// </summary>
    public class ProgramPakkerDB
    {
        #region Constants (2) 

        private const string cSystemHentListProgramPakkerProcedureName = "EXEC System_HentListProgramPakker @ProgramPakkeType = '#ProgramPakkeType#', @ErNyPakke = '#ErNyPakke#'";
        private const string cSystemGemProgramPakkerProcedureName = "EXEC System_GemProgramPakker @PluginNavn='#PluginNavn#', @ProgramPakkeNavn='#ProgramPakkeNavn#', @ProgramPakkeType='#ProgramPakkeType#', @ProgramPakkeVersion='#ProgramPakkeVersion#', @VersionsType='#VersionsType#', @OverordnetGARRORIOVersion='#OverordnetGARRORIOVersion#', @SenesteProduktionsVersion='#SenesteProduktionsVersion#', @FrigivetDato='#FrigivetDato#', @ProgramPakkeVersionFilNavn='#ProgramPakkeVersionFilNavn#', @ProgramPakkeMappe='#ProgramPakkeMappe#', @UdpakMappe='#UdpakMappe#', @StatusHentet='#StatusHentet#', @StatusUdpakket='#StatusUdpakket#', @ErNyPakke='#ErNyPakke#', @DatoNyPakke='#DatoNyPakke#', @StatusUdfoert='#StatusUdfoert#', @DatoUdfoert='#DatoUdfoert#', @StatusBeskrivelse='#StatusBeskrivelse#'";
        private const string cSystemSystem_GemProgramPakkerStatusProcedureName = "EXEC System_GemProgramPakkerStatus @ProgramPakkeID='#ProgramPakkeID#', @StatusHentet='#StatusHentet#', @StatusUdpakket='#StatusUdpakket#', @ErNyPakke='#ErNyPakke#', @DatoNyPakke='#DatoNyPakke#', @StatusUdfoert='#StatusUdfoert#', @DatoUdfoert='#DatoUdfoert#', @StatusBeskrivelse='#StatusBeskrivelse#'";

        #endregion Constants 

        #region Constructors (1) 
        public ProgramPakkerDB()
        {
        }

        #endregion Constructors 

        #region Methods (2) 

        // Public Methods (2) 
        public ProgramPakkerCollection GetList(ISQLDatabase edvDatabase, string programPakkeType, Boolean erNyPakke)
        {
            ProgramPakkerCollection ProgramPakkerlist = new ProgramPakkerCollection();
            DataSet ds = null;
            string executeString = string.Empty;

            try
            {
                executeString = ProgramPakkerDB.cSystemHentListProgramPakkerProcedureName;
                // The package type and the Boolean flag fill the two placeholders of the list
                // template before the command is executed.
                executeString = Utilities.AddSQLParameter(executeString, "#ProgramPakkeType#", programPakkeType);
                executeString = Utilities.AddSQLParameterBoolean(executeString, "#ErNyPakke#", erNyPakke);

                ds = edvDatabase.ExecuteWithResultsAsDataSet(executeString);
                //Add ExecuteOrder to ProgramPakker list
                int iExecuteOrder = 10;
                const int tableIndex = 0;
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[tableIndex].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[tableIndex].Rows)
                    {
                        ProgramPakker ProgramPakkerItem = new ProgramPakker(dr);
                        ProgramPakkerItem.ExecuteOrder = iExecuteOrder;
                        ProgramPakkerlist.Add(ProgramPakkerItem);
                        iExecuteOrder = iExecuteOrder + 10;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any error in building, running or wrapping rows is rethrown with the full
                // command text. The collection built so far is discarded.
                throw new SQLException("Fejl i eksekvering af SQL scriptet (ProgramPakker 1): \"" + executeString + "\".", ex);
            }

            return ProgramPakkerlist;
        }

        /// <summary>
        /// Writes back only the ID and the status fields. A null package is ignored without an
        /// error, and the other columns in the template are not sent.
        /// </summary>
        public void SaveStatus(ISQLDatabase edvDatabase, ProgramPakker programPakkerItem)
        {
            if (programPakkerItem != null)
            {
                string executeString = string.Empty;

                try
                {
                    executeString = ProgramPakkerDB.cSystemSystem_GemProgramPakkerStatusProcedureName;
                    // Integer fields are converted with ToString. A DBNull ID or status cell
                    // therefore goes out as "0" because of the getters' fallback.
                    executeString = Utilities.AddSQLParameter(executeString, "#ProgramPakkeID#", programPakkerItem.ProgramPakkeID.ToString());
                    executeString = Utilities.AddSQLParameter(executeString, "#StatusHentet#", programPakkerItem.StatusHentet.ToString());
                    executeString = Utilities.AddSQLParameter(executeString, "#StatusUdpakket#", programPakkerItem.StatusUdpakket.ToString());
                    executeString = Utilities.AddSQLParameterBoolean(executeString, "#ErNyPakke#", programPakkerItem.ErNyPakke);
                    executeString = Utilities.AddSQLParameterDatetime(executeString, "#DatoNyPakke#", programPakkerItem.DatoNyPakke);
                    executeString = Utilities.AddSQLParameter(executeString, "#StatusUdfoert#", programPakkerItem.StatusUdfoert.ToString());
                    executeString = Utilities.AddSQLParameterDatetime(executeString, "#DatoUdfoert#", programPakkerItem.DatoUdfoert);
                    executeString = Utilities.AddSQLParameter(executeString, "#StatusBeskrivelse#", programPakkerItem.StatusBeskrivelse);

                    // Runs without reading results. Whether the row was really updated is not
                    // checked here.
                    edvDatabase.ExecuteImmediate(executeString);
                }
                catch (Exception ex)
                {
                    throw new SQLException("Fejl i eksekvering af SQL scriptet (ProgramPakker 2): \"" + executeString + "\".", ex);
                }
            }
        }

        #endregion Methods 
    }

    /// <summary>
    /// One log entry held in memory until ProgramPakkerLogDB writes it. Constructors stamp the
    /// entry with the local time of creation. Constructors without a logTilstand argument mark it
    /// as a plain log entry (cLogTilstandLog).
    /// </summary>
    public class ProgramPakkerLog
    {
        #region Constants (3) 

        public const string cLogTilstandLog = "log"; //log meddelelse som skrives til log tabellen
        public const string cLogTilstandAdvar = "advar"; //log meddelelse som skrives til log tabellen marked som en advarsel
        public const string cLogTilstandFejl = "FEJL"; //log meddelelse som skrives til log tabellen marked som en System fejl

        #region Constructors (7) 
        /// <summary>
        /// Leaves every property at its default: null strings, Level 0 and TimeStamp
        /// DateTime.MinValue. SaveList skips such an entry because LogProgram and Beskrivelse are
        /// empty.
        /// </summary>
        public ProgramPakkerLog()
        {
        }

        /// <summary>
        /// Level is not given here, so it stays 0. The package fields stay null and are later sent
        /// as empty strings.
        /// </summary>
        public ProgramPakkerLog(string logProgram, string logBatchNr, string beskrivelse)
        {
            this.LogProgram = logProgram;
            this.LogBatchNr = logBatchNr;
            this.LogTilstand = ProgramPakkerLog.cLogTilstandLog;            
            this.Beskrivelse = beskrivelse;
            // DateTime.Now is local time. This value is sent as @LogDatoTid and also printed at
            // the start of LogBeskrivelse.
            this.TimeStamp = DateTime.Now;
        }

        public ProgramPakkerLog(string logProgram, string logBatchNr, string beskrivelse, string logTilstand)
        {
            this.LogProgram = logProgram;
            this.LogBatchNr = logBatchNr;
            this.LogTilstand = logTilstand;           
            this.Beskrivelse = beskrivelse;
            this.TimeStamp = DateTime.Now;
        }

        public ProgramPakkerLog(string logProgram, string logBatchNr, string beskrivelse, int level)
        {
            this.LogProgram = logProgram;
            this.LogBatchNr = logBatchNr;
            this.LogTilstand = ProgramPakkerLog.cLogTilstandLog;
            this.Beskrivelse = beskrivelse;
            this.Level = level;
            this.TimeStamp = DateTime.Now;
        }

        public ProgramPakkerLog(string logProgram, string logBatchNr, string beskrivelse, int level, string logTilstand)
        {
            this.LogProgram = logProgram;
            this.LogBatchNr = logBatchNr;
            this.LogTilstand = logTilstand;            
            this.Beskrivelse = beskrivelse;
            this.Level = level;
            this.TimeStamp = DateTime.Now;
        }

        /// <summary>
        /// Constructor for entries tied to one package. The plugin, package name, type and version
        /// fill the matching columns of the log procedure.
        /// </summary>
        public ProgramPakkerLog(string logProgram, string logBatchNr, string pluginNavn, string programPakkeNavn, string programPakkeType, string programPakkeVersion, string beskrivelse, int level)
        {
            this.LogProgram = logProgram;
            this.LogBatchNr = logBatchNr;
            this.LogTilstand = ProgramPakkerLog.cLogTilstandLog;
            this.PluginNavn = pluginNavn;
            this.ProgramPakkeNavn = programPakkeNavn;
            this.ProgramPakkeType = programPakkeType;
            this.ProgramPakkeVersion = programPakkeVersion;
            this.Beskrivelse = beskrivelse;
            this.Level = level;
            this.TimeStamp = DateTime.Now;
        }

        public ProgramPakkerLog(string logProgram, string logBatchNr, string pluginNavn, string programPakkeNavn, string programPakkeType, string programPakkeVersion, string beskrivelse, int level, string logTilstand)
        {
            this.LogProgram = logProgram;
            this.LogBatchNr = logBatchNr;
            this.LogTilstand = logTilstand;            
            this.PluginNavn = pluginNavn;
            this.ProgramPakkeNavn = programPakkeNavn;
            this.ProgramPakkeType = programPakkeType;
            this.ProgramPakkeVersion = programPakkeVersion;
            this.Beskrivelse = beskrivelse;
            this.Level = level;
            this.TimeStamp = DateTime.Now;
        }

        #endregion Constructors 

        #endregion Constants 

        #region Properties (11) 

        public string LogProgram { get; set; }

        public string LogBatchNr { get; set; }

        public string LogTilstand { get; set; }

        public string PluginNavn { get; set; }

        public string ProgramPakkeNavn { get; set; }

        public string ProgramPakkeType { get; set; }

        public string ProgramPakkeVersion { get; set; }
        
        public string Beskrivelse {get; set;}

        public int Level {get; set;}

        public DateTime TimeStamp {get; set;} //LogDatoTid
        
        /// <summary>
        /// Prefixes the text with the timestamp. For example, TimeStamp 14:05:00 and Beskrivelse
        /// "Udpakket" give "&lt;date&gt; 14:05:00 : Udpakket" in the current culture's format. This
        /// combined text, not Beskrivelse alone, is what gets stored.
        /// </summary>
        public string LogBeskrivelse
        {
            get
            {
                return this.TimeStamp.ToString() + " : " + this.Beskrivelse;
            }
        }

        #endregion Properties 
    }

    /// <summary>
    /// Holds log entries in the order they were added; that order is the order SaveList writes them
    /// in.
    /// </summary>
    public class ProgramPakkerLogCollection
        : Collection<ProgramPakkerLog>
    {
        #region Constructors (1) 

        public ProgramPakkerLogCollection() : base() { }
        public ProgramPakkerLogCollection(IList<ProgramPakkerLog> initialList) : base(new List<ProgramPakkerLog>(initialList)) { }

        #endregion Constructors 

        #region Methods (1) 

        // Public Methods (1) 

        public void Sort(IComparer<ProgramPakkerLog> comparer)
        {
            if (comparer == null)
            {
                throw new ArgumentNullException("comparer", "Comparer is null.");
            }

            List<ProgramPakkerLog> list = Items as List<ProgramPakkerLog>;

            if (list == null)
            {
                return;
            }

            list.Sort(comparer);
        }

        #endregion Methods 
    }

    /// <summary>
    /// Writes log entries with one System_GemProgramPakkerLog command per entry. Each command is
    /// built by CreateDatavarehusQuery and run with ExecuteImmediate.
    /// </summary>
    public class ProgramPakkerLogDB
    {
        #region Constants (1) 

        private const string cSystemGemProgramPakkerLogProcedureName = "EXEC System_GemProgramPakkerLog @LogProgram='#LogProgram#', @LogBatchNr='#LogBatchNr#', @LogTilstand='#LogTilstand#', @PluginNavn='#PluginNavn#', @ProgramPakkeNavn='#ProgramPakkeNavn#', @ProgramPakkeType='#ProgramPakkeType#', @ProgramPakkeVersion='#ProgramPakkeVersion#', @Beskrivelse = '#Beskrivelse#', @LogDatoTid = '#LogDatoTid#'";

        #endregion Constants 

        #region Constructors (1) 

        public ProgramPakkerLogDB()
        {
        }

        #endregion Constructors 

        #region Methods (2) 

        // Public Methods (2) 

        public void Save(ISQLDatabase edvDatabase, ProgramPakkerLog programPakkerLogItem)
        {
            // A null entry is ignored. Unlike SaveList, an entry with empty LogProgram or
            // Beskrivelse is still written.
            if (programPakkerLogItem != null)
            {
                string executeString = string.Empty;

                try
                {
                    // If building the command throws, executeString is still empty, so the
                    // SQLException message shows an empty command.
                    executeString = CreateDatavarehusQuery(programPakkerLogItem);
                    edvDatabase.ExecuteImmediate(executeString);
                }
                catch (Exception ex)
                {
                    throw new SQLException("Fejl i eksekvering af SQL scriptet (ProgramPakkerLog 1): \"" + executeString + "\".", ex);
                }
            }
        }

        /// <summary>
        /// Writes entries one by one in collection order. The first failure throws, and entries
        /// before it have already been executed, while later ones are not written.
        /// </summary>
        public void SaveList(ISQLDatabase edvDatabase, ProgramPakkerLogCollection programPakkerLogList)
        {
            if (programPakkerLogList != null)
            {
                foreach (ProgramPakkerLog programPakkerLogItem in programPakkerLogList)
                {
                    // Entries without a program name or description are skipped silently, so a
                    // partly filled entry never produces a row.
                    if ((programPakkerLogItem != null) && 
                        (!String.IsNullOrEmpty(programPakkerLogItem.LogProgram)) &&
                        (!String.IsNullOrEmpty(programPakkerLogItem.Beskrivelse)))
                    {
                        string executeString = string.Empty;

                        try
                        {
                            executeString = CreateDatavarehusQuery(programPakkerLogItem);
                            edvDatabase.ExecuteImmediate(executeString);
                        }
                        catch (Exception ex)
                        {
                            throw new SQLException("Fejl i eksekvering af SQL scriptet (ProgramPakkerLog 2): \"" + executeString + "\".", ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills each placeholder of the log template. A null or empty optional field is replaced
        /// with "" so no #Name# marker is left in the command. LogProgram is passed as it is,
        /// without that check.
        /// </summary>
        private string CreateDatavarehusQuery(ProgramPakkerLog programPakkerLogItem)
        {
            string executeString = ProgramPakkerLogDB.cSystemGemProgramPakkerLogProcedureName;
            executeString = Utilities.AddSQLParameter(executeString, "#LogProgram#", programPakkerLogItem.LogProgram);

            if (!String.IsNullOrEmpty(programPakkerLogItem.LogBatchNr))
            {
                executeString = Utilities.AddSQLParameter(executeString, "#LogBatchNr#", programPakkerLogItem.LogBatchNr);
            }
            else
            {
                executeString = Utilities.AddSQLParameter(executeString, "#LogBatchNr#", "");
            }

            if (!String.IsNullOrEmpty(programPakkerLogItem.LogTilstand))
            {
                executeString = Utilities.AddSQLParameter(executeString, "#LogTilstand#", programPakkerLogItem.LogTilstand);
            }
            else
            {
                executeString = Utilities.AddSQLParameter(executeString, "#LogTilstand#", "");
            }
            
            if (!String.IsNullOrEmpty(programPakkerLogItem.PluginNavn))
            {
                executeString = Utilities.AddSQLParameter(executeString, "#PluginNavn#", programPakkerLogItem.PluginNavn);
            }
            else
            {
                executeString = Utilities.AddSQLParameter(executeString, "#PluginNavn#", "");
            }

            if (!String.IsNullOrEmpty(programPakkerLogItem.ProgramPakkeNavn))
            {
                executeString = Utilities.AddSQLParameter(executeString, "#ProgramPakkeNavn#", programPakkerLogItem.ProgramPakkeNavn);
            }
            else
            {
                executeString = Utilities.AddSQLParameter(executeString, "#ProgramPakkeNavn#", "");
            }

            if (!String.IsNullOrEmpty(programPakkerLogItem.ProgramPakkeType))
            {
                executeString = Utilities.AddSQLParameter(executeString, "#ProgramPakkeType#", programPakkerLogItem.ProgramPakkeType);
            }
            else
            {
                executeString = Utilities.AddSQLParameter(executeString, "#ProgramPakkeType#", "");
            }

            if (!String.IsNullOrEmpty(programPakkerLogItem.ProgramPakkeVersion))
            {
                executeString = Utilities.AddSQLParameter(executeString, "#ProgramPakkeVersion#", programPakkerLogItem.ProgramPakkeVersion);
            }
            else
            {
                executeString = Utilities.AddSQLParameter(executeString, "#ProgramPakkeVersion#", "");
            }
            
            // The timestamp goes into @LogDatoTid through the date-specific helper. @Beskrivelse
            // receives LogBeskrivelse, so the time appears in both columns.
            executeString = Utilities.AddSQLParameterDatetime(executeString, "#LogDatoTid#", programPakkerLogItem.TimeStamp);
            executeString = Utilities.AddSQLParameter(executeString, "#Beskrivelse#", programPakkerLogItem.LogBeskrivelse);
            return executeString;
        }        
        #endregion Methods 
    }
    /// <summary>
    /// Entry point for callers. It creates a fresh ProgramPakkerDB for each call, so each call runs
    /// its own query. It then optionally orders the result with the private ProgramPakkeComparer.
    /// </summary>
    public class ProgramPakkerManager
    {
        #region Constructors (1) 

        public ProgramPakkerManager()
        {
        }

        #endregion Constructors 

        #region Methods (4) 

        // Public Methods (4) 

        public ProgramPakkerCollection GetList(ISQLDatabase edvDatabase, string programPakkeType, Boolean erNyPakke, string sortExpression)
        {
            ProgramPakkerDB ProgramPakkerdb = new ProgramPakkerDB();
            ProgramPakkerCollection ProgramPakkerList = ProgramPakkerdb.GetList(edvDatabase, programPakkeType, erNyPakke);
            
            // With an empty sortExpression the list keeps the procedure's row order. Otherwise it
            // is sorted in place by the named column.
            if (ProgramPakkerList != null && !String.IsNullOrEmpty(sortExpression))
            {
                ProgramPakkerList.Sort(new ProgramPakkeComparer(sortExpression));
            }

            return ProgramPakkerList;
        }

        public ProgramPakkerCollection GetListOrderByExecuteOrder(ISQLDatabase edvDatabase, string programPakkeType, Boolean erNyPakke)
        {
            // Starts from the 10, 20, 30 numbering from ProgramPakkerDB and adjusts only the start
            // and end packages before sorting.
            ProgramPakkerDB ProgramPakkerdb = new ProgramPakkerDB();
            ProgramPakkerCollection ProgramPakkerList = ProgramPakkerdb.GetList(edvDatabase, programPakkeType, erNyPakke);
            const string sortExpression = "EXECUTEORDER";
            
            if (ProgramPakkerList != null)
            {
                //Make sure internalstart are at the first place
                //and internalend are at the last place
                foreach (ProgramPakker item in ProgramPakkerList)
                {
                    // Name test is case-insensitive. For example, rows "A", "InternalStart" and
                    // "B" get 10, 20 and 30. "InternalStart" then becomes 1 and sorts first.
                    // Several start packages would all share 1, and their order among themselves
                    // is not fixed.
                    if (item.ProgramPakkeNavn.ToLower().Contains("internalstart"))
                    {
                        item.ExecuteOrder = 1;
                    }
                    // Runs after the start check, so a name containing both "internalstart" and
                    // "internalend" ends with 999.
                    if (item.ProgramPakkeNavn.ToLower().Contains("internalend"))
                    {
                        //make sure that end is last
                        item.ExecuteOrder = 999;
                    }
                }

                if (!String.IsNullOrEmpty(sortExpression))
                {
                    // Sorts ascending by ExecuteOrder, because the expression has no " desc"
                    // suffix.
                    ProgramPakkerList.Sort(new ProgramPakkeComparer(sortExpression));
                }
            }      

            return ProgramPakkerList;
        }

        public void SaveStatus(ISQLDatabase edvDatabase, ProgramPakker programPakkeItem)
        {
            // Thin pass-through, so a null package is ignored by ProgramPakkerDB.SaveStatus.
            ProgramPakkerDB ProgramPakkerdb = new ProgramPakkerDB();
            ProgramPakkerdb.SaveStatus(edvDatabase, programPakkeItem);
        }

        /// <summary>
        /// Compares packages on one column chosen by name. A trailing " desc" reverses the order.
        /// Names the switch does not know make every pair compare as equal.
        /// </summary>
        private class ProgramPakkeComparer : IComparer<ProgramPakker>
        {
            #region Fields (2) 

            private string sortColumn;
            private bool reverse;

            #endregion Fields 

            #region Constructors (1) 

            public ProgramPakkeComparer(string sortExpression)
            {
                // The default "Id desc" yields column "Id", which no case handles. Every
                // comparison then returns 0 and the sort imposes no order.
                if (String.IsNullOrEmpty(sortExpression))
                {
                    sortExpression = "Id desc";
                }

                // Example: "ProgramPakkeNavn desc" ends with " desc" in any case. Reverse becomes
                // true, and dropping the last 5 characters leaves "ProgramPakkeNavn". Without the
                // suffix the whole text is the column name.
                this.reverse = sortExpression.ToUpperInvariant().EndsWith(" desc", StringComparison.OrdinalIgnoreCase);

                if (this.reverse)
                {
                    this.sortColumn = sortExpression.Substring(0, sortExpression.Length - 5);
                }
                else
                {
                    this.sortColumn = sortExpression;
                }
            }

            #endregion Constructors 

            #region Methods (1) 

            // Public Methods (1) 

            public int Compare(ProgramPakker x, ProgramPakker y)
            {
                int comparer = 0;

                // The column name is matched case-insensitively. An unmatched name leaves comparer
                // at 0 for every pair.
                switch (this.sortColumn.ToUpperInvariant())
                {
                    case "EXECUTEORDER":
                        comparer = x.ExecuteOrder.CompareTo(y.ExecuteOrder);
                        break;
                    case "PLUGINNAVN":
                        // Text columns compare ordinally, ignoring case. Culture rules do not
                        // apply, so "a" and "A" are equal.
                        comparer = String.Compare(x.PluginNavn, y.PluginNavn, StringComparison.OrdinalIgnoreCase);
                        break;
                    case "PROGRAMPAKKENAVN":
                        comparer = String.Compare(x.ProgramPakkeNavn, y.ProgramPakkeNavn, StringComparison.OrdinalIgnoreCase);
                        break;
                    case "PROGRAMPAKKEVERSION":
                        comparer = String.Compare(x.ProgramPakkeVersion, y.ProgramPakkeVersion, StringComparison.OrdinalIgnoreCase);
                        break;
                }

                int reverseModifier = 1;

                if (this.reverse)
                {
                    reverseModifier = -1;
                }
                // Multiplying by -1 flips the sign for descending order. For example, 10 versus 20
                // gives -1 ascending and 1 descending.
                return comparer * reverseModifier;
            }

            #endregion Methods 
        }

        #endregion Methods 
    }
}
