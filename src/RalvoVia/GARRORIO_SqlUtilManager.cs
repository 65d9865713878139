/*
 * Deploys SQL program packages in two phases and records how each one went. Setup selects the
 * packages still to run, orders them and runs each one's XML script configuration against the EDV
 * database. DeployDatamart then runs the same configuration against the datamart database for
 * packages whose EDV run succeeded, and EndUp saves the statuses. CurrentProgramPakkerItem tracks
 * the package in progress so that the overridden name, type and version properties describe it.
 * One ConfigXMLFileDAO, created in Setup, serves both phases: its ScriptFolder is reset for each
 * package and its messages go to WriteMessage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.ProgramPakker;

namespace RalvoVia
{
    public class GARRORIO_SqlUtilManager : BaseUtility
    {
        /// <summary>
        /// Package being processed. It is null between phases, and the four properties below then
        /// return empty strings.
        /// </summary>
        private SysProgramPakke CurrentProgramPakkerItem;
        private ConfigXMLFileDAO configXMLFileDAO;

        private List<SysProgramPakke> ProgramPakkeList { get; set; }

        /// <summary>
        /// Snapshot of each package's status taken right after DeployEDV returns, so every value is
        /// 1, 0 or -1. Later status changes therefore do not change which packages reach the
        /// datamart.
        /// </summary>
        private Dictionary<int, int> EDVUdfoertStatus { get; set; }

        public override string ThisProgramName
        {
            get { return "FendaVo"; }
        }

        public override string PluginNavn
        {
            get
            {
                if (CurrentProgramPakkerItem == null)
                {
                    return string.Empty;
                }
                return CurrentProgramPakkerItem.PluginNavn;
            }
            protected set { }
        }

        public override string ProgramPakkeNavn
        {
            get
            {
                if (CurrentProgramPakkerItem == null)
                {
                    return string.Empty;
                }
                return CurrentProgramPakkerItem.ProgramPakkeNavn;
            }
            protected set { }
        }

        public override string ProgramPakkeType
        {
            get
            {
                if (CurrentProgramPakkerItem == null)
                {
                    return string.Empty;
                }
                return CurrentProgramPakkerItem.ProgramPakkeType;
            }
            protected set { }
        }

        public override string ProgramPakkeVersion
        {
            get
            {
                if (CurrentProgramPakkerItem == null)
                {
                    return string.Empty;
                }
                return CurrentProgramPakkerItem.ProgramPakkeVersion;
            }
            protected set { }
        }

        public override string Folder
        {
            get { return ""; }
            protected set { }
        }

        public GARRORIO_SqlUtilManager() { }

        public override int Setup(string[] args)
        {
            // A non-zero result from the base argument handling is returned before any package is
            // read.
            int status = base.Setup<UtilityArgument>(args);
            if (status != 0)
            {
                return status;
            }
            try
            {
                // hent kun de der er aktive
                ProgramPakkeList = SQLHelper.GetProgramPakkeList().Where(x => (x.ErNyPakke || x.StatusUdfoert < 1) && x.ProgramPakkeType == "Sql").ToList();
                // The list holds only Sql packages that are new or have a status below 1. Orders
                // are spaced by ten from list position, so the third package gets 30.
                // InternalStart is pinned to 1, and InternalEnd to 100000, which keeps it last
                // while there are fewer than 10000 packages.
                foreach (SysProgramPakke pakke in ProgramPakkeList)
                {
                    pakke.ExecuteOrder = (ProgramPakkeList.IndexOf(pakke) + 1) * 10;
                    if (pakke.ProgramPakkeNavn == "InternalStart")
                    {
                        pakke.ExecuteOrder = 1;
                    }
                    if (pakke.ProgramPakkeNavn == "InternalEnd")
                    {
                        pakke.ExecuteOrder = 100000;
                    }
                }
                ProgramPakkeList = ProgramPakkeList.OrderBy(x => x.ExecuteOrder).ToList();

                if (ProgramPakkeList.Count > 0)
                {
                    configXMLFileDAO = new ConfigXMLFileDAO();
                    configXMLFileDAO.Message += WriteMessage;

                    // The EDV phase runs here. Its return value is discarded, so a failed package
                    // shows only through its status of -1.
                    DeployEDV(SQLServer, ProgramPakkeList, RootFolder, configXMLFileDAO);

                    EDVUdfoertStatus = new Dictionary<int, int>();
                    // A duplicate ID ends Setup through the catch below with status -1, after the
                    // EDV scripts have already run.
                    foreach (SysProgramPakke pakke in ProgramPakkeList)
                    {
                        if (!EDVUdfoertStatus.ContainsKey(pakke.ProgramPakkeID))
                        {
                            EDVUdfoertStatus.Add(pakke.ProgramPakkeID, pakke.StatusUdfoert);
                        }
                        else
                        {
                            throw new GARRORIO.Common.Exceptions.SystemException("Fejl: Forventet ProgramPakkeID(" + pakke.ProgramPakkeID.ToString() + ") på SystemProgramPakke (" + pakke.ProgramPakkeNavn + ") optræder ikke unikt.");
                        }
                    }
                }
                else
                {
                    WriteMessage(1, "Der er ikke registreret SQL-ProgramPakker til afvikling.");
                }
            }
            catch (Exception e)
            {
                // Any exception, DeployEDV's included, is reported rather than thrown and makes
                // Setup return -1.
                status = -1;
                WriteMessage(-1, "FEJL: " + e.Message);
                if (e.InnerException != null)
                {
                    WriteMessage(-2, "FEJL: " + e.InnerException.ToString());
                }
            }
            return status;
        }

        /// <summary>
        /// A negative base result is returned at once. Otherwise Math.Min lets a datamart failure
        /// pull the result down: base 0 with a datamart result of -1 gives -1. If Setup did not
        /// fill ProgramPakkeList, the call below throws and the result is -1.
        /// </summary>
        public override int DeployDatamart(string datamartName)
        {
            CurrentProgramPakkerItem = null;
            int status = base.DeployDatamart(datamartName);
            if (status < 0)
            {
                return status;
            }
            try
            {
                status = Math.Min(status, DeployDatamarts(SQLServer, ProgramPakkeList, EDVUdfoertStatus, RootFolder, configXMLFileDAO));
            }
            catch (Exception e)
            {
                status = -1;
                WriteMessage(-1, "FEJL i DeployDatamart(): " + e.Message);
                if (e.InnerException != null)
                {
                    WriteMessage(-1, "FEJL i DeployDatamart().inerEx: " + e.InnerException.ToString());
                }
            }
            return status;
        }

        /// <summary>
        /// Returns early when Setup never read the packages. Otherwise it lowers the result to at
        /// most -1 when any package ended below zero, flags those packages as new and saves the
        /// whole list. SQLHelper is cleared in finally whether or not saving succeeds.
        /// </summary>
        public override int EndUp()
        {
            CurrentProgramPakkerItem = null;
            int ret = base.EndUp();
            try
            {
                // A Setup that failed before it read the packages leaves no statuses to save.
                if (ProgramPakkeList == null) { return ret; }

                //Fejl i eksekvering
                if (ProgramPakkeList.Exists(x => x.StatusUdfoert < 0))
                {
                    ret = Math.Min(ret, -1);
                }

                foreach (SysProgramPakke pakke in ProgramPakkeList.Where(x => x.StatusUdfoert < 0).ToList())
                {
                    pakke.ErNyPakke = true;
                }

                SQLHelper.SaveListEDV<SysProgramPakke>(ProgramPakkeList);
            }
            catch (Exception e)
            {
                ExceptionLogging.Log(e);
                throw e;
            }
            finally
            {
                SQLHelper = null;
            }
            return ret;
        }

        /// <summary>
        /// Works in two passes. The first finds each package's config file and clears its
        /// description, so a missing config stops the run before any script executes. The second
        /// runs each package against the EDV database in list order, in a transaction named
        /// plugin_package_EDV. An unregistered plugin gives status 0, and a script failure gives
        /// status -1 and a result of -1, while the loop goes on to the next package.
        /// </summary>
        private int DeployEDV(ISQLServer server, List<SysProgramPakke> programPakkeList, string rootFolder, ConfigXMLFileDAO configXMLFileDAO)
        {
            int status = 0;
            CurrentProgramPakkerItem = null;

            if (programPakkeList.Count > 0)
            {
                foreach (SysProgramPakke pakke in programPakkeList)
                {
                    CurrentProgramPakkerItem = pakke;

                    // find de aktuelle filer
                    string msg = string.Empty;
                    string sqlScriptFilesLocation = Path.Combine(rootFolder, pakke.UdpakMappe);
                    // When no config is found this returns null and puts the reason in msg. The
                    // plain Exception thrown below then ends Setup through its catch.
                    pakke.SQLConfigFile = Utilities.GetSQLConfigFile(sqlScriptFilesLocation, out msg);
                    if (pakke.SQLConfigFile == null)
                    {
                        throw new Exception(msg);
                    }

                    WriteMessage(1, "Nulstiller Status ;" + pakke.LogBeskrivelse);
                    pakke.StatusBeskrivelse = "";
                }
                CurrentProgramPakkerItem = null;

                // deploy EDV tabellerne
                foreach (SysProgramPakke pakke in programPakkeList)
                {
                    CurrentProgramPakkerItem = pakke;
                    string sqlScriptFilesLocation = Path.Combine(rootFolder, pakke.UdpakMappe);
                    // Info can map a package's plugin name to another name for the registration
                    // check. Without an entry the name is used as it is.
                    string plugInName = Info.ContainsKey(pakke.PluginNavn) ? Info[pakke.PluginNavn] : pakke.PluginNavn;

                    if (!SQLHelper.CheckHasPluginEDV(plugInName))
                    {
                        pakke.StatusBeskrivelse = pakke.StatusBeskrivelse + "EDV=" + server.DatabaseEDV.Name + "; ";
                        pakke.StatusBeskrivelse = pakke.StatusBeskrivelse + "Plugin navn " + pakke.PluginNavn + "-" + plugInName + " er ikke registreret for Institutionen (" + server.DatabaseEDV.Name + "). Plugin behandles ikke.; ";
                        pakke.StatusUdfoert = 0;
                        pakke.DatoUdfoert = DateTime.Now;
                        pakke.ErNyPakke = false;
                        WriteMessage(1, pakke.LogBeskrivelse);
                    }
                    else
                    {
                        try
                        {
                            configXMLFileDAO.ScriptFolder = sqlScriptFilesLocation;
                            configXMLFileDAO.ExecutePluginConfigXMLFile(pakke.SQLConfigFile.FullName, ExecutionMode.Update, server.DatabaseEDV, pakke.PluginNavn + "_" + pakke.ProgramPakkeNavn + "_EDV");

                            // sæt status
                            pakke.StatusUdfoert = 1;
                            pakke.DatoUdfoert = DateTime.Now;
                            pakke.ErNyPakke = false;
                        }
                        catch (Exception e)
                        {
                            status = Math.Min(-1, status);
                            pakke.StatusUdfoert = -1;
                            pakke.DatoUdfoert = DateTime.Now;
                            pakke.ErNyPakke = false;

                            pakke.StatusBeskrivelse = pakke.StatusBeskrivelse + "EDV=" + server.DatabaseEDV.Name + "; FEJL: " + e.Message + "; ";
                            // Remove(n) keeps the first n characters, capping the description at
                            // 499. Shorter text loses only its last character, here the space
                            // after the final semicolon: "EDV=x; FEJL: y; " becomes "EDV=x; FEJL:
                            // y;".
                            pakke.StatusBeskrivelse = pakke.StatusBeskrivelse.Remove(Math.Min(499, pakke.StatusBeskrivelse.Length - 1));
                        }
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// Does nothing unless some package still has a positive status. It then picks packages by
        /// their EDV result in EDVUdfoertStatus, not by their current status. A success leaves
        /// StatusUdfoert as it was, an unregistered plugin sets it to 0 and a failure to -1, and
        /// descriptions are appended to rather than reset.
        /// </summary>
        private int DeployDatamarts(ISQLServer server, List<SysProgramPakke> programPakkeList, Dictionary<int, int> EDVUdfoertStatus, string rootFolder, ConfigXMLFileDAO configXMLFileDAO)
        {
            int status = 0;

            if (programPakkeList.Where(x => x.StatusUdfoert > 0).ToList().Count > 0)
            {
                // opdater datamart ..
                WriteMessage(1, "Datamartdatabase=" + server.DatabaseDM.Name);

                // The indexer needs an entry for every listed package, which Setup provides by
                // adding each ID once.
                foreach (SysProgramPakke pakke in programPakkeList.Where(x => EDVUdfoertStatus[x.ProgramPakkeID] > 0).ToList())
                {
                    CurrentProgramPakkerItem = pakke;
                    string sqlScriptFilesLocation = Path.Combine(rootFolder, pakke.UdpakMappe);
                    string plugInName = Info.ContainsKey(pakke.PluginNavn) ? Info[pakke.PluginNavn] : pakke.PluginNavn;

                    if (!SQLHelper.CheckHasPlugin(plugInName))
                    {
                        pakke.StatusBeskrivelse = pakke.StatusBeskrivelse + "Datamart=" + server.DatabaseDM.Name + "; ";
                        pakke.StatusBeskrivelse = pakke.StatusBeskrivelse + "Plugin navn " + pakke.PluginNavn + "-" + plugInName + " er ikke registreret for Institutionen (" + server.DatabaseDM.Name + "). Plugin behandles ikke. ";
                        // Status 0 is not below zero, so EndUp does not count this skip as an
                        // error, even after a successful EDV run.
                        pakke.StatusUdfoert = 0;
                        pakke.DatoUdfoert = DateTime.Now;
                        pakke.ErNyPakke = false;
                        WriteMessage(1, pakke.LogBeskrivelse);
                    }
                    else
                    {
                        try
                        {
                            configXMLFileDAO.ScriptFolder = sqlScriptFilesLocation;
                            configXMLFileDAO.ExecutePluginConfigXMLFile(pakke.SQLConfigFile.FullName, ExecutionMode.Update, server.DatabaseDM, pakke.PluginNavn + "_" + pakke.ProgramPakkeNavn + "_DM");
                            pakke.DatoUdfoert = DateTime.Now;
                            pakke.ErNyPakke = false;
                        }
                        catch (Exception e)
                        {
                            status = -1;
                            pakke.StatusUdfoert = -1;
                            pakke.DatoUdfoert = DateTime.Now;
                            pakke.ErNyPakke = false;

                            pakke.StatusBeskrivelse = pakke.StatusBeskrivelse + "Datamart=" + server.DatabaseDM.Name + "; FEJL: " + e.Message + ";";
                            // Same 499-character cap as in DeployEDV. Here shorter text loses its
                            // closing semicolon.
                            pakke.StatusBeskrivelse = pakke.StatusBeskrivelse.Remove(Math.Min(499, pakke.StatusBeskrivelse.Length - 1));
                        }
                    }
                }
            }

            return status;
        }
    }

}
