/*
 * Restores a multidimensional Analysis Services database from a backup file, then trims and
 * extends it to match an XML setup file. RestoreOLAPDB (parameters from the caller) and Run
 * (command-line switches read by ParseArgs) both load the setup and let RetriveSetupFromXML fill
 * the shared lists and dictionaries declared at the end of the class. They then connect and call
 * CreateDatabase, which may be followed by ProcessDatabase. CreateDatabase keeps a fixed order:
 * restore, delete cubes, dimensions, measure groups and perspectives the setup does not name,
 * rename the data source and view, add schema tables and relations for the dynamic dimensions,
 * build those dimensions, bind them into every cube, update action texts and create roles. Most
 * steps read the collections filled earlier, so the setup must be read before CreateDatabase runs.
 * Run can also back up an existing database or just test a connection.
 */
using Microsoft.AnalysisServices;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARRORIO.Common;
using PriteTec;

namespace DorveTix.SSAS
{
    ///<summary>
    ///<include>
    ///Klasse til håndtering af SSAS manipulation.
    ///</include>
    ///</summary>
    public class SSASUtils
    {
        #region Fields
        /// <summary>
        /// Set only by RestoreOLAPDB; Run leaves it as it is, so on a fresh instance driven by Run
        /// it stays null and verboseWriteLine writes to the console only.
        /// </summary>
        private MessageDelegate _messageDelegate;

        // Navnet som datakilde og datasource view omdøbes til.
        private string DataSourceName { get { return CubeSetupXMLHelper.Config.DataSource.Name; } }

        // Navnet på datakilde og datasource view i den gendannede database.
        private string DataSourceModelName { get { return CubeSetupXMLHelper.Config.DataSource.ModelName; } }

        // Connectionstringen som datakilden sættes til.
        private string ConnectionString { get { return CubeSetupXMLHelper.Config.DataSource.ConnectionString; } }

        // Backupfilen som databasen gendannes fra.
        private string BackupFileName { get { return CubeSetupXMLHelper.Config.BackupRestoreFile.FileName; } }
        /// <summary>
        /// CreateDatabase joins this path directly to BackupFileName with no separator. A path
        /// "D:\Backup\" and file "Model.abf" give "D:\Backup\Model.abf", but a path without its
        /// trailing backslash would run into the file name. Like the other config-backed
        /// properties, it reads CubeSetupXMLHelper on every access, so it works only after Run or
        /// RestoreOLAPDB has created the helper.
        /// </summary>
        private string BackupFilePath { get { return CubeSetupXMLHelper.Config.BackupRestoreFile.path; } }

        // Se fil GARRORIO_Setup.XML mht. denne path.
        private string ReportServerPath { get { return CubeSetupXMLHelper.Config.ReportServer.path; } }

        // Se fil GARRORIO_Setup.XML mht. denne URL.
        private string ReportServerURL { get { return CubeSetupXMLHelper.Config.ReportServer.url; } }
        private string ReportServerType { get { return CubeSetupXMLHelper.Config.ReportServer.type; } }

        /// <summary>
        /// Setup cubes keyed by cube ID. Each entry's DimensionIndex and MeasureGroupIndex are read
        /// when relations and cube dimensions are built. A cube or measure group ID missing here
        /// makes those dictionary lookups throw KeyNotFoundException.
        /// </summary>
        private Dictionary<string, SetupCube> CubeIndex { get { return CubeSetupXMLHelper.Config.CubeIndex; } }

        /// <summary>
        /// Databasenavn på den nye kube database.
        /// </summary>
        private string DatabaseName { get; set; }
        /// <summary>
        /// XML-filen med GARRORIO setup.
        /// </summary>
        private string XMLLDVsetupFileName { get; set; }
        /// <summary>
        /// Servernavnet på serveren med SSAS instansen.
        /// </summary>
        private string Server { get; set; }

        /// <summary>
        /// Integer flag set to 1 by "/listdatabases"; only the value 1 counts as on.
        /// </summary>
        private int ListDatabases { get; set; }
        /// <summary>
        /// Default er "false" evt. med "/listdatabases".
        /// </summary>
        private bool ListDatabasesMode { get { return (this.ListDatabases == 1); } }
        /// <summary>
        /// Set by "/debugmode:n" or forced to 1 by an unknown switch. Only 1 turns on output, so
        /// "/debugmode:2" is as silent as leaving the switch out.
        /// </summary>
        private int Verbose { get; set; }
        /// <summary>
        /// Default er "false" evt. med "/DebugMode:1" som argument.
        /// </summary>
        private bool VerboseMode { get { return (this.Verbose == 1); } }
        /// <summary>
        /// Set to 1 by "/backup", which picks the backup branch in Run and skips loading the XML
        /// setup.
        /// </summary>
        private int Backup { get; set; }
        /// <summary>
        /// Default er "false" evt. med "/backup" switch.
        /// </summary>
        private bool BackupMode { get { return (this.Backup == 1); } }
        /// <summary>
        /// Default er "false" evt. med "/process" som argument.
        /// </summary>
        private int Process { get; set; }
        /// <summary>
        /// True only after ParseArgs has seen "/process". RestoreOLAPDB never sets it, so under
        /// that entry point processing happens only if Run parsed the switch earlier on the same
        /// instance.
        /// </summary>
        private bool ProcessMode { get { return (this.Process == 1); } }
        /// <summary>
        /// Created from the setup file name and the application base directory in Run or
        /// RestoreOLAPDB. Until then it is null, which is also the case throughout the backup and
        /// list branches of Run.
        /// </summary>
        private GenConfigXMLHelper<CubeSetup> CubeSetupXMLHelper { get; set; }

        #endregion
        #region Methods

        /// <summary>
        /// Entry point for callers that pass their own message delegate instead of switches. It
        /// recreates every shared collection first, so a second call on the same instance does not
        /// carry over cube or role data from the first. VerboseMode depends on the Verbose flag
        /// that only ParseArgs sets, so the delegate receives nothing unless Run parsed
        /// "/debugmode:1" earlier on this instance.
        /// </summary>
        public void RestoreOLAPDB(MessageDelegate messageDelegate, string server, string XMLLDVsetupFileName, string databaseName)
        {
            _messageDelegate = messageDelegate;
            DatabaseName = databaseName;
            Server = server;
            this.XMLLDVsetupFileName = XMLLDVsetupFileName;

            // Fresh collections are needed because RetriveSetupFromXML only adds entries that are
            // not yet present; stale entries from an earlier run would otherwise survive and mix
            // two setups.
            cubeList = new List<string>();
            preserveCubeList = new List<string>();
            pluginList = new List<string>();
            cubePerspectiveList = new Dictionary<string, List<string>>();
            cubeMeasureGroupList = new Dictionary<string, List<string>>();
            cubeVersionList = new Dictionary<string, string>();
            cubeDynDimList = new Dictionary<string, List<string>>();
            dynDimType = new Dictionary<string, string>();
            dynDimList = new List<string>();
            dynPCDimList = new List<string>();
            dimList = new List<string>();
            preserveDimList = new List<string>();
            measureGroup2DSVTable = new Dictionary<string, string>();
            MeasureGroupDrillthrough = new Dictionary<string, string>();
            measureGroupFactless = new Dictionary<string, string>();
            cubeID2PluginID = new Dictionary<string, string>();

            GARRORIORoleList = new List<GARRORIORole>();

            try
            {
                // A load failure is only written out, and only in verbose mode. Execution
                // continues, and the problem then shows up as an exception in RetriveSetupFromXML
                // when it reads the config.
                CubeSetupXMLHelper = new GenConfigXMLHelper<CubeSetup>(XMLLDVsetupFileName, AppDomain.CurrentDomain.BaseDirectory, "");
                CubeSetupXMLHelper.LoadConfig();
            }
            catch (Exception ex)
            {
                verboseWriteLine(ex.Message);
            }

            // This must run after the collections are reset and before CreateDatabase, which reads
            // the cube, measure group, dimension and role data gathered here.
            RetriveSetupFromXML();
            // The using block disposes the AMO server object even when CreateDatabase or a
            // rethrown connect error leaves the method early.
            using (Microsoft.AnalysisServices.Server svr = new Microsoft.AnalysisServices.Server())
            {
                try
                {
                    // A failure of this first attempt is only reported; the ConnectionInfo check
                    // below decides whether to try again.
                    svr.Connect(server);
                }
                catch (Exception ex)
                {
                    verboseWriteLine(ex.Message);
                }

                // A connection that was not established is tried once more; a second failure is
                // thrown to the caller.
                if (svr.ConnectionInfo == null)
                {
                    try
                    {
                        svr.Connect(server);
                    }
                    catch (Exception ex)
                    {
                        verboseWriteLine(ex.Message);
                        throw;
                    }
                }

                // Reached only after one of the two attempts produced connection info. Processing,
                // when requested, runs after the database has been built, so the new dynamic
                // dimensions are processed too.
                if (svr.ConnectionInfo != null)
                {
                    verboseWriteLine("Danner kube databasen");
                    CreateDatabase(svr);
                    if (this.ProcessMode)
                    {
                        ProcessDatabase(svr);
                    }
                    // Disconnects explicitly before the using block disposes the server object.
                    svr.Disconnect();
                }
            }

        }

        ///<summary> Kører værktøjet ud fra kommandolinje argumenterne. <para/>GARRORIO_SSASUtils.exe "/server:[SSAS servername]" "/xmlfile:[XML filename]" "/cubedatabasename:[New cubedatabase name]" [/process] [/hex] <para/>"/backup" danner en backup af kube databasen, evt. efter processering med "/process".<para/>"/listdatabases" forbinder til serveren.</summary>
        public int Run(string[] args)
        {
            // ParseArgs returns true when it met an unknown switch. The branches below pick a mode
            // by which values were given. Server, XML file and database name without "/backup" or
            // "/listdatabases" build a new database; server and database name with "/backup" make
            // a backup; server with "/listdatabases" only tests the connection. Anything else,
            // including both switches together, prints usage and returns -1. Unlike RestoreOLAPDB,
            // this path does not recreate the shared collections and relies on those of a fresh
            // instance.
            bool parseArgsError = this.ParseArgs(args);

            if (!parseArgsError && !string.IsNullOrEmpty(this.Server) && !string.IsNullOrEmpty(this.XMLLDVsetupFileName) && !string.IsNullOrEmpty(this.DatabaseName) && !this.BackupMode && !this.ListDatabasesMode)
            {
                try
                {
                    // As in RestoreOLAPDB, a load failure is only reported, and it surfaces later
                    // when RetriveSetupFromXML reads the config.
                    CubeSetupXMLHelper = new GenConfigXMLHelper<CubeSetup>(XMLLDVsetupFileName, AppDomain.CurrentDomain.BaseDirectory, "");
                    CubeSetupXMLHelper.LoadConfig();
                }
                catch (Exception ex)
                {
                    verboseWriteLine(ex.Message);
                }

                RetriveSetupFromXML();
                using (Microsoft.AnalysisServices.Server svr = new Microsoft.AnalysisServices.Server())
                {
                    try
                    {
                        svr.Connect(Server);
                    }
                    catch (Exception ex)
                    {
                        verboseWriteLine(ex.Message);
                    }

                    // A connection that was not established is tried once more. If both attempts
                    // fail, the method returns -1.
                    if (svr.ConnectionInfo == null)
                    {
                        try
                        {
                            svr.Connect(Server);
                        }
                        catch (Exception ex)
                        {
                            verboseWriteLine(ex.Message);
                        }
                    }

                    if (svr.ConnectionInfo != null)
                    {
                        verboseWriteLine("Danner kube databasen");
                        // CreateDatabase throws on a failed restore or when the restored database
                        // cannot be found, and that exception leaves Run rather than being turned
                        // into -1.
                        CreateDatabase(svr);
                        if (this.ProcessMode)
                        {
                            ProcessDatabase(svr);
                        }
                        svr.Disconnect();
                    }
                    else
                    {
                        return -1;
                    }
                }
                // Only a completed build or build-and-process reaches this return value.
                return 0;

            }
            else if (!parseArgsError && !string.IsNullOrEmpty(Server) && !string.IsNullOrEmpty(DatabaseName) && BackupMode && !ListDatabasesMode)
            {
                // The backup branch loads no XML setup, because BackupDatabase and ProcessDatabase
                // use only DatabaseName. Connect is not guarded here, so a connection failure
                // propagates to the caller. With "/process" the database is processed before the
                // backup file is written.
                using (Microsoft.AnalysisServices.Server svr = new Microsoft.AnalysisServices.Server())
                {
                    svr.Connect(Server);
                    if (this.ProcessMode)
                    {
                        this.ProcessDatabase(svr);
                    }
                    BackupDatabase(svr);
                    svr.Disconnect();
                    // Returns 0 even when no database with that name exists, since BackupDatabase
                    // then does nothing.
                    return 0;
                }
            }
            else if (!parseArgsError && !string.IsNullOrEmpty(Server) && !BackupMode && ListDatabasesMode)
            {
                // This branch connects and disconnects only. A failed connect returns -1 and a
                // successful one falls through to the final return 0.
                using (Microsoft.AnalysisServices.Server svr = new Microsoft.AnalysisServices.Server())
                {
                    bool connected = false;
                    try
                    {
                        svr.Connect(Server);
                        connected = svr.ConnectionInfo != null;
                    }
                    catch (Exception ex)
                    {
                        connected = false;
                        // Both lines, like all verboseWriteLine output, appear only in verbose
                        // mode.
                        this.verboseWriteLine("Fejl: kunne ikke connecte til serveren:" + Server);
                        this.verboseWriteLine("Fejl Besked: " + ex.Message);
                        return -1;
                    }
                    if (connected)
                    {
                        svr.Disconnect();
                    }
                }
            }

            else
            {
                // The usage lines are printed only in verbose mode. An unknown switch forces
                // Verbose to 1 in ParseArgs, so they appear after a bad switch but not when
                // required values are just missing and "/debugmode:1" is absent.
                verboseWriteLine("Anvendelse:");
                verboseWriteLine("Dan ny GARRORIO kube database GARRORIO_SSASUtils.exe \"/server:[SSAS servername]\" \"/xmlfile:[XML Setup filename]\" \"/cubedatabasename:[New cubedatabase name]\" [/process] [/hex]");
                verboseWriteLine("Dan en backup: GARRORIO_SSASUtils.exe \"/server:[SSAS servername]\" \"/cubedatabasename:[Cube database name to backup]\" /backup [/process] [/hex]");
                verboseWriteLine("List kubedatabasen på serveren: GARRORIO_SSASUtils.exe \"/server:[SSAS servername]\" /listdatabases [/hex]");
                return -1;
            }
            // Reached only by the list branch after a successful connection; the other branches
            // return inside their own blocks.
            return 0;
        }

        ///<summary>La "/hex" være med at parse, men håndteres i calleren.</summary>
        private bool ParseArgs(string[] args)
        {
            // Starts as no error and turns true at the first unknown switch. Parsing carries on
            // over the remaining arguments, so later valid switches are still applied.
            bool ret = false;
            foreach (string argument in args)
            {
                // Splitting at the first colon only keeps colons in the value.
                // "/xmlfile:C:\Setup\GARRORIO.xml" gives the name "/xmlfile" and the value
                // "C:\Setup\GARRORIO.xml". A value switch written without a colon leaves split
                // with one element, and reading split[1] then throws IndexOutOfRangeException.
                string[] split = argument.Split(new char[] { ':' }, 2);
                // Only the switch name is lowercased, so switches match in any case while server,
                // file and database values keep their case.
                switch (split[0].ToLower())
                {
                    case "/hex":
                        break;
                    case "/server":
                        this.Server = split[1];
                        break;
                    case "/xmlfile":
                        this.XMLLDVsetupFileName = split[1];
                        break;
                    case "/cubedatabasename":
                        this.DatabaseName = split[1];
                        break;
                    case "/backup":
                        this.Backup = 1;
                        break;
                    case "/process":
                        //Hvis der også anvendes "/backup" processeres databasen inden backup.
                        this.Process = 1;
                        break;
                    case "/listdatabases":
                        this.ListDatabases = 1;
                        break;
                    case "/debugmode":
                        // Int32.Parse throws FormatException for a value that is not a number, for
                        // example "/debugmode:yes"; only the value 1 switches output on.
                        this.Verbose = Int32.Parse(split[1]);
                        break;
                    default:
                        // Verbose is forced on before the message is written, so the unknown
                        // switch is always reported and the usage text in Run becomes visible.
                        this.Verbose = 1;
                        verboseWriteLine("Ukendt parameter:" + argument);
                        ret = true;
                        break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds the lookups used by every later step from the setup's cube and role lists. Each
        /// ContainsKey or Contains guard means the first occurrence of an ID wins and later
        /// duplicates are ignored. Perspective, measure group, version and plugin data are keyed by
        /// cube ID, while dynamic dimension lists are keyed by plugin ID, so cubes sharing a plugin
        /// share and extend one list. The measure group maps are global, so a measure group ID used
        /// in two cubes keeps the DSV table, drillthrough and factless values from the first cube
        /// that lists it.
        /// </summary>
        private void RetriveSetupFromXML()
        {
            foreach (var cube in CubeSetupXMLHelper.Config.CubeList)
            {
                if (!preserveCubeList.Contains(cube.CubeID))
                {
                    preserveCubeList.Add(cube.CubeID);
                }

                if (!cubeVersionList.ContainsKey(cube.CubeID))
                {
                    cubeVersionList.Add(cube.CubeID, cube.Version);
                }

                if (!cubeID2PluginID.ContainsKey(cube.CubeID))
                {
                    cubeID2PluginID.Add(cube.CubeID, cube.PluginID);
                }

                if (!cubePerspectiveList.ContainsKey(cube.CubeID))
                {
                    cubePerspectiveList.Add(cube.CubeID, new List<string>());
                }

                if (!cubeMeasureGroupList.ContainsKey(cube.CubeID))
                {
                    cubeMeasureGroupList.Add(cube.CubeID, new List<string>());
                }

                if (!cubeDynDimList.ContainsKey(cube.PluginID))
                {
                    cubeDynDimList.Add(cube.PluginID, new List<string>());
                }

                if (!pluginList.Contains(cube.PluginID))
                {
                    pluginList.Add(cube.PluginID);
                }

                // These locals are the same list objects that are stored in the dictionaries, so
                // adding to them fills the stored entries directly.
                List<string> CubePerspectiveList = cubePerspectiveList[cube.CubeID];
                List<string> CubeMeasureGroupList = cubeMeasureGroupList[cube.CubeID];
                List<string> CubeDimList = cubeDynDimList[cube.PluginID];
                foreach (var perspective in cube.PerspectiveList)
                {
                    if (!CubePerspectiveList.Contains(perspective.Name))
                    {
                        CubePerspectiveList.Add(perspective.Name);
                    }
                }
                foreach (var measureGroup in cube.MeasureGroupList)
                {
                    if (!CubeMeasureGroupList.Contains(measureGroup.ID))
                    {
                        CubeMeasureGroupList.Add(measureGroup.ID);
                    }

                    if (!measureGroup2DSVTable.ContainsKey(measureGroup.ID))
                    {
                        measureGroup2DSVTable.Add(measureGroup.ID, measureGroup.DSVID);
                    }

                    // Only measure groups with a non-empty drillthrough string get an entry, and
                    // AddDynDimDimensionToCube checks for that entry before touching drillthrough
                    // actions.
                    if (measureGroup.Drillthrough.Length > 0 && !MeasureGroupDrillthrough.ContainsKey(measureGroup.ID))
                    {
                        MeasureGroupDrillthrough.Add(measureGroup.ID, measureGroup.Drillthrough);
                    }

                    if (!measureGroupFactless.ContainsKey(measureGroup.ID))
                    {
                        // An empty or missing factless flag is stored as "N". Later steps leave
                        // out only measure groups whose flag is exactly "Y", so any other value
                        // counts as a measure group with facts.
                        measureGroupFactless.Add(measureGroup.ID, string.IsNullOrEmpty(measureGroup.Factless) ? "N" : measureGroup.Factless);
                    }
                }

                foreach (var dimension in cube.DimensionList)
                {
                    if (!CubeDimList.Contains(dimension.ID))
                    {
                        CubeDimList.Add(dimension.ID);
                    }
                    if (!dynDimType.ContainsKey(dimension.ID))
                    {
                        // The first datatype seen for a dimension ID is kept. ConvertDimDataType
                        // understands only "VARCHAR", "INT" and "BIGINT".
                        dynDimType.Add(dimension.ID, dimension.Datatype);
                    }
                    // Any PC value other than "0", including null, puts the dimension in the
                    // parent-child list. The two guards are independent, so a dimension marked "1"
                    // in one cube and "0" in another ends up in both lists.
                    if (dimension.PC != "0")
                    {
                        if (!dynPCDimList.Contains(dimension.ID))
                        {
                            dynPCDimList.Add(dimension.ID);
                        }
                    }
                    else
                    {
                        if (!dynDimList.Contains(dimension.ID))
                        {
                            dynDimList.Add(dimension.ID);
                        }
                    }
                }
            }

            verboseWriteLine("Læser database roller.");
            // Each setup role is copied into a GARRORIORole that CreateRolesAndPermissions turns
            // into a database role with members and permissions.
            foreach (var role in CubeSetupXMLHelper.Config.Roles)
            {
                GARRORIORole theRole = new GARRORIORole();
                theRole.Name = role.Name;
                verboseWriteLine("Læser rolle:" + theRole.Name + " fra XML setupfilen");

                theRole.CubePermision = role.CubePermision;

                // A newly constructed struct has null reference fields, so both collections are
                // created here before they are filled.
                if (theRole.GARRORIOCubeAccessItems == null)
                {
                    theRole.GARRORIOCubeAccessItems = new Dictionary<string, SetupCubeAccessItem>();
                }

                if (theRole.ADItems == null)
                {
                    theRole.ADItems = new List<string>();
                }

                foreach (var adItem in role.ADItemList)
                {
                    theRole.ADItems.Add(adItem.Name);
                    verboseWriteLine("Fandt " + theRole.ADItems[theRole.ADItems.Count - 1] + " som rolemember");
                }

                foreach (var cubeAccessItem in role.CubeAccessList)
                {
                    // Dictionary.Add throws ArgumentException if one role lists the same cube
                    // access ID twice.
                    theRole.GARRORIOCubeAccessItems.Add(cubeAccessItem.ID, cubeAccessItem);
                }

                GARRORIORoleList.Add(theRole);
            }
        }

        /// <summary>
        /// Angiv en string i parameteren str til visning i den alm. message box for forløbet.
        /// Der vil også som standard blive skrevet til Console UI.
        /// En timestamp med aktuel tid bliver vedhæftet strengen.
        /// HUSK via "/DebugMode:1" at indstille debug mode, ellers skrives intet.
        /// Hvis eksekveringen ikke sender en delegate med vil kun Console UI blive anvendt.
        /// </summary>
        /// <param name="str">Den opdaterende besked som vil blive skrevet.</param>
        private void verboseWriteLine(string str)
        {
            // Nothing is written unless Verbose is exactly 1. With a delegate, the text goes to
            // the delegate with the value 3 and also to the console. The "G" format gives the
            // current culture's short date and long time. The timestamp is taken separately for
            // each output, so the two may differ when a second passes between them.
            if (VerboseMode)
            {
                if (_messageDelegate != null)
                {
                    _messageDelegate(3, "[" + DateTime.Now.ToString("G") + "] " + str);
                    Console.WriteLine("[" + DateTime.Now.ToString("G") + "] " + str);
                }
                else
                {
                    Console.WriteLine("[" + DateTime.Now.ToString("G") + "] " + str);
                }
            }
        }

        /// <summary>
        /// Returns an empty string without reading any input; callers do not use the result.
        /// </summary>
        private string verboseReadLine()
        {
            return "";
        }

        /// <summary>
        /// Writes without a timestamp or line break so that a following verboseWriteLine can finish
        /// the same console line, as in AlterDataSource. A delegate receives the two pieces as
        /// separate messages.
        /// </summary>
        private void verboseWrite(string str)
        {
            if (VerboseMode)
            {
                if (_messageDelegate != null)
                {
                    _messageDelegate(3, str);
                    Console.Write(str);
                }
                else
                {
                    Console.Write(str);
                }
            }
        }

        /// <summary>
        /// Undersøger dimensions datatypen for String (varchar), Int32 (int) eller Int64 (bigint) og omsætter til systemtypen.
        /// </summary>
        /// <param name="dimDataType">DB datatypen</param>
        /// <returns>.net systemtypen</returns>
        private Type ConvertDimDataType(string dimDataType)
        {
            // The comparison is exact and case-sensitive. "VARCHAR" gives String, "INT" gives
            // Int32 and "BIGINT" gives Int64, while "varchar", "DECIMAL" or null return null.
            Type retval = null;
            if (dimDataType == "VARCHAR")
            {
                retval = System.Type.GetType("System.String");
            }
            else if (dimDataType == "INT")
            {
                retval = System.Type.GetType("System.Int32");
            }
            else if (dimDataType == "BIGINT")
            {
                retval = System.Type.GetType("System.Int64");
            }
            return retval;
        }

        private string ReplaceSQL(string SQL, string dimName)
        {
            string newSQL = SQL;
            if (!string.IsNullOrEmpty(newSQL))
            {
                // This inserts the ID column just before the first "FROM", in any letter
                // case. For example, "SELECT a FROM t" with dimName "Land" becomes "SELECT a ,
                // [LandID] FROM t". An empty SQL string is returned unchanged.
                int fromIndex = System.Text.RegularExpressions.Regex.Match(SQL, @"\bFROM\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase).Index;
                // When the SQL has no standalone FROM, the failed match reports index 0. The ID
                // column is then placed in front of the whole text, so "SELECT 1" with dimName
                // "Land" becomes ", [LandID] SELECT 1". The word boundaries stop "FROMDATO" from
                // matching.
                string aSel = newSQL.Substring(0, fromIndex);
                string aFrom = newSQL.Substring(fromIndex);
                newSQL = aSel + ", [" + dimName + "ID] " + aFrom;
            }
            return newSQL;
        }

        /// <summary>
        /// Adds the dimension ID column to every SELECT of a query that may combine several SELECTs
        /// with UNION. The keywords are first escaped through ParsingUtil and afterwards unescaped
        /// with the same word, marker and replacement triples, and the splitting below works on the
        /// escaped text. Text containing no "SELECT" in any case is returned unchanged.
        /// </summary>
        private string ReplaceUnionSQL(string SQL, string dimName)
        {
            string newSQL = SQL;
            string cSelect = "";
            if (newSQL.ToUpper().IndexOf("SELECT") > -1)
            {
                newSQL = ParsingUtil.BalancedEscapeWord(newSQL, "where", "#", "hvor");
                newSQL = ParsingUtil.BalancedEscapeWord(newSQL, "from", "#", "fra");
                newSQL = ParsingUtil.BalancedEscapeWord(newSQL, "select", "#", "tag");
                newSQL = ParsingUtil.BalancedEscapeWord(newSQL, "group", "#", "gruppe");
                newSQL = ParsingUtil.BalancedEscapeWord(newSQL, "order", "#", "inddel");
                newSQL = ParsingUtil.BalancedEscapeWord(newSQL, "union", "#", "fælles");
                // Everything in front of the first SELECT is set aside in cSelect and put back in
                // front of the result unchanged.
                cSelect = newSQL.Substring(0, newSQL.ToUpper().IndexOf("SELECT"));
                newSQL = newSQL.Substring(cSelect.Length);
                
                string sTemp = "";
                // Each pass cuts off one segment up to and including "UNION" and gives it to
                // ReplaceSQL, which inserts the column before that segment's FROM. Escaped text
                // "SELECT a FROM t UNION SELECT a FROM u" with dimName "D" gives "SELECT a , [DID]
                // FROM t UNION" and then " SELECT a , [DID] FROM u". The check skips the first
                // five characters and needs more than five, so a remainder of five characters or
                // fewer ends the loop.
                while (newSQL.Length > 5 && newSQL.Substring(5).ToUpper().IndexOf("UNION") > -1)
                {
                    string tTemp = newSQL.Substring(0, newSQL.ToUpper().IndexOf("UNION") + 5);
                    newSQL = newSQL.Substring(tTemp.Length);
                    sTemp = sTemp + ReplaceSQL(tTemp, dimName);
                }
                // The last segment, or the whole text when there is no UNION, gets its column
                // here.
                newSQL = ReplaceSQL(newSQL, dimName);

                newSQL = cSelect + sTemp + newSQL;
                newSQL = ParsingUtil.UnEscapeWord(newSQL, "where", "#", "hvor");
                newSQL = ParsingUtil.UnEscapeWord(newSQL, "from", "#", "fra");
                newSQL = ParsingUtil.UnEscapeWord(newSQL, "select", "#", "tag");
                newSQL = ParsingUtil.UnEscapeWord(newSQL, "group", "#", "gruppe");
                newSQL = ParsingUtil.UnEscapeWord(newSQL, "order", "#", "inddel");
                newSQL = ParsingUtil.UnEscapeWord(newSQL, "union", "#", "fælles");
            }
            else
            {
                newSQL = SQL;
            }
            return newSQL;
        }

        private void BackupDatabase(Microsoft.AnalysisServices.Server svr)
        {
            verboseWriteLine("Looking for " + DatabaseName);

            // Looks the database up by name, not ID. When none is found the method does nothing
            // and no file is written.
            Microsoft.AnalysisServices.Database db = svr.Databases.FindByName(DatabaseName);
            if (db != null)
            {
                verboseWriteLine("Danner backup navngivet backup_" + DatabaseName + ".abf");
                // The file name is "backup_" plus the database name with no directory part, and
                // the second argument allows an existing file of that name to be overwritten.
                db.Backup("backup_" + DatabaseName + ".abf", true);
                verboseWriteLine("Done.\r\n");
                verboseReadLine();
            }
        }

        private void ProcessDatabase(Microsoft.AnalysisServices.Server svr, Microsoft.AnalysisServices.Database db)
        {
            // The server argument is not read; only the database object is processed.
            db.Process();
        }

        private void ProcessDatabase(Microsoft.AnalysisServices.Server svr)
        {
            // FindByName returns null for an unknown name, and the Process call in the overload
            // above then throws NullReferenceException.
            Microsoft.AnalysisServices.Database db = svr.Databases.FindByName(DatabaseName);
            ProcessDatabase(svr, db);
        }

        /// <summary>
        /// Builds the target database from the backup in a fixed order. Later steps depend on
        /// objects renamed or created by earlier ones, so the order of calls below must be kept.
        /// </summary>
        private void CreateDatabase(Microsoft.AnalysisServices.Server svr)
        {
            verboseWriteLine("Gendanner :" + DatabaseName + " fra backup som " + DatabaseName + ".");
            verboseWriteLine("Fra :" + this.BackupFilePath + this.BackupFileName);

            try
            {
                // The final true lets the restore overwrite an existing database of the same name.
                svr.Restore(this.BackupFilePath + this.BackupFileName, DatabaseName, true);
            }
            catch (System.Exception ex)
            {
                // The inputs are logged before the exception is wrapped, so the log shows the
                // exact file and database names that failed.
                ExceptionLogging.Log("BackupFilePath: " + BackupFilePath);
                ExceptionLogging.Log("BackupFileName: " + BackupFileName);
                ExceptionLogging.Log("DatabaseName: " + DatabaseName);
                ExceptionLogging.Log(ex);
                throw new GARRORIO.Common.Exceptions.SystemException("Fejl i restore fra " + this.BackupFilePath + this.BackupFileName, ex);
            }

            verboseWriteLine("Sender Refresh til serveren:" + svr.Name + " så gendannet database optræder.");
            // The refresh reloads the server's database list so the FindByName below can see the
            // database just restored.
            svr.Refresh();

            verboseWriteLine("Loader ny gendannet:" + DatabaseName + " fra serveren.");
            Microsoft.AnalysisServices.Database db = svr.Databases.FindByName(DatabaseName);
            if (db == null)
            {
                if (VerboseMode)
                {
                    verboseWriteLine("Fejl. ingen kube database fundet.");
                    this.verboseReadLine();
                }
                throw new GARRORIO.Common.Exceptions.SystemException("Database ikke fundet.");
            }

            // The ID snapshots are rebuilt after each deletion pass, so each later step iterates
            // only over objects that still exist. DeleteExcessCubes also fills preserveDimList
            // with the dimensions of the kept cubes, and the first dimension pass drops every
            // other dimension. After measure groups and perspectives are trimmed, preserveDimList
            // is rebuilt from measure group links only, and the second pass drops dimensions no
            // remaining measure group uses, ignoring drop failures. DeleteExcessMeasureGroups and
            // DeleteExcessPerspectives look up each remaining cube in setup dictionaries, which
            // only works once cubes missing from the setup are gone.
            ExtractMetaData(db);
            DeleteExcessCubes(db);
            ExtractMetaData(db);
            DeleteExcessDimensions(db, DropOptions.Default);
            ExtractMetaData(db);
            DeleteExcessMeasureGroups(db);
            DeleteExcessPerspectives(db);
            ExtractPreserveDimListFromMeasureGroups(db);
            DeleteExcessDimensions(db, DropOptions.IgnoreFailures);

            // The data source and its view are renamed before CreateDynDataSourceViews, which
            // looks the view up by the new DataSourceName.
            AlterDataSource(db);

            AlterDataSourceView(db);
            CreateDynDataSourceViews(db);

            verboseWriteLine("Refeshing database objektet");
            // The database object is refreshed after the view update so the new dimensions below
            // are built against the changed schema.
            db.Refresh();

            // Dimensions must exist before CreateDynCubeDims binds them into cubes. Roles come
            // last, so the dimension permissions they grant also cover the new dimensions.
            CreateDynDims(db);
            CreateDynCubeDims(db);
            ModifyActions(db);
            CreateRolesAndPermissions(db);
            verboseWriteLine("Færdig.");
            verboseReadLine();
        }

        private void ExtractMetaData(Microsoft.AnalysisServices.Database db)
        {
            verboseWriteLine("(Gen)Udtrækker kube og dimension id'er");
            // Both lists are cleared before they are filled, so each call mirrors exactly what the
            // database holds at that moment.
            cubeList.Clear();
            foreach (Microsoft.AnalysisServices.Cube cube in db.Cubes)
            {
                cubeList.Add(cube.ID);
            }
            dimList.Clear();
            foreach (Microsoft.AnalysisServices.Dimension dimension in db.Dimensions)
            {
                dimList.Add(dimension.ID);
            }
        }

        /// <summary>
        /// Listen med dimID'er konstrueres ud fra alle measuregroups i kuberne.
        /// </summary>
        /// <param name="db"></param>
        private void ExtractPreserveDimListFromMeasureGroups(Microsoft.AnalysisServices.Database db)
        {
            // Only dimensions that some measure group of a remaining cube links to are kept. A
            // cube dimension without any measure group link becomes a drop candidate in the second
            // DeleteExcessDimensions pass.
            preserveDimList.Clear();
            foreach (string cubeID in cubeList)
            {
                foreach (Microsoft.AnalysisServices.MeasureGroup measureGroup in db.Cubes.Find(cubeID).MeasureGroups)
                {
                    foreach (MeasureGroupDimension dimension in measureGroup.Dimensions)
                    {
                        if (!preserveDimList.Contains(dimension.Dimension.ID))
                        {
                            preserveDimList.Add(dimension.Dimension.ID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Slet de kuber som ikke matcher med XML setuppets kube id'er.
        /// </summary>
        /// <param name="db"></param>
        private void DeleteExcessCubes(Microsoft.AnalysisServices.Database db)
        {
            verboseWriteLine("Sletter overskydende kuber:");
            // The loop runs over the cubeList snapshot rather than db.Cubes, so dropping a cube
            // does not change the collection being enumerated.
            foreach (string cubeID in cubeList)
            {
                Microsoft.AnalysisServices.Cube cube = db.Cubes.Find(cubeID);

                if (!preserveCubeList.Contains(cubeID))
                {
                    verboseWriteLine("Sletter kube:" + cube.Name);
                    cube.Drop();
                }
                else
                {
                    // For a kept cube, the database dimension behind each of its cube dimensions
                    // is added to preserveDimList, which shields it from the first dimension pass.
                    foreach (CubeDimension dimension in cube.Dimensions)
                    {
                        if (!preserveDimList.Contains(dimension.Dimension.ID))
                        {
                            preserveDimList.Add(dimension.Dimension.ID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Slet de measuregroups som ikke matcher med XML setuppets id'er.
        /// </summary>
        private void DeleteExcessMeasureGroups(Microsoft.AnalysisServices.Database db)
        {
            verboseWriteLine("Sletter overskydende measuregroups:");
            foreach (string cubeID in cubeList)
            {
                Microsoft.AnalysisServices.Cube cube = db.Cubes.Find(cubeID);
                // The dictionary indexer throws KeyNotFoundException for a cube that the setup
                // does not list. This works here because DeleteExcessCubes has already removed
                // such cubes and cubeList was re-extracted.
                List<string> CubeMeasureGroupList = cubeMeasureGroupList[cubeID];
                List<string> cubeMeasureGroupsToRemove = new List<string>(); //Collectionen må ikke ændres under foreach
                foreach (Microsoft.AnalysisServices.MeasureGroup measureGroup in cube.MeasureGroups)
                {
                    if (CubeMeasureGroupList != null)
                        if (!CubeMeasureGroupList.Contains(measureGroup.ID))
                            cubeMeasureGroupsToRemove.Add(measureGroup.ID);
                }

                foreach (string cubeMeasureGroupToRemove in cubeMeasureGroupsToRemove)
                {
                    Microsoft.AnalysisServices.MeasureGroup measureGroup = cube.MeasureGroups.Find(cubeMeasureGroupToRemove);

                    verboseWriteLine("Sletter group:" + measureGroup.ID + " i kube:" + cube.Name);
                    // Drop failures are ignored, so one measure group that cannot be dropped does
                    // not stop the rest of the pass.
                    measureGroup.Drop(DropOptions.IgnoreFailures);
                }
            }
        }

        /// <summary>
        /// Slet de dimensioner som i forbindelse med sletning af kuber ikke mere skal anvendes.
        /// </summary>
        /// <param name="db"></param>
        private void DeleteExcessDimensions(Microsoft.AnalysisServices.Database db, DropOptions dropOptions)
        {
            verboseWriteLine("Sletter overskydende dimensioner:");
            // The dimList snapshot is iterated, so dropping does not change the collection being
            // enumerated. Default uses the plain Drop, while the second pass in CreateDatabase
            // passes IgnoreFailures.
            foreach (string dimID in dimList)
            {
                if (!preserveDimList.Contains(dimID))
                {
                    Microsoft.AnalysisServices.Dimension dim = db.Dimensions.Find(dimID);
                    verboseWriteLine("Sletter dimension:" + dim.ID);
                    if (dropOptions == DropOptions.Default)
                    {
                        dim.Drop();
                    }
                    else
                    {
                        dim.Drop(dropOptions);
                    }
                }
            }
        }

        /// <summary>
        /// Slet de kube perspectives som ikke matcher med XML setuppets navne eller som ikke har measuregroups.
        /// </summary>
        private void DeleteExcessPerspectives(Microsoft.AnalysisServices.Database db)
        {
            verboseWriteLine("Sletter overskydende perspectives:");
            foreach (string cubeID in cubeList)
            {
                Microsoft.AnalysisServices.Cube cube = db.Cubes.Find(cubeID);

                List<string> CubePerspectiveList = cubePerspectiveList[cubeID];
                List<string> cubePerspectivesToRemove = new List<string>();
                foreach (Microsoft.AnalysisServices.Perspective perspective in cube.Perspectives)
                {
                    // A perspective is removed when the setup does not name it, or when it has no
                    // measure groups left after DeleteExcessMeasureGroups, which is why this pass
                    // runs after that one. Perspectives are matched by Name, while measure groups
                    // are matched by ID.
                    if ((!CubePerspectiveList.Contains(perspective.Name)) || (perspective.MeasureGroups.Count == 0))
                    {
                        cubePerspectivesToRemove.Add(perspective.Name);
                    }
                }

                foreach (string cubePerspectiveToRemove in cubePerspectivesToRemove)
                {
                    Microsoft.AnalysisServices.Perspective perspective = cube.Perspectives.FindByName(cubePerspectiveToRemove);

                    verboseWriteLine("Sletter prespective:" + perspective.Name + " i kube:" + cube.Name);
                    perspective.Drop(DropOptions.IgnoreFailures);
                }
            }
        }

        /// <summary>
        /// Angiv ny kildetilslutning til GARRORIO database.
        /// </summary>
        /// <param name="db"></param>
        private void AlterDataSource(Microsoft.AnalysisServices.Database db)
        {
            // The restored database is expected to hold a data source named after
            // DataSourceModelName; without one, FindByName returns null and the next line throws
            // NullReferenceException.
            Microsoft.AnalysisServices.DataSource ads = db.DataSources.FindByName(DataSourceModelName);
            ads.ConnectionString = ConnectionString;

            verboseWrite("Ændrer datasourcename:" + ads.Name + " til ");
            ads.Name = DataSourceName;
            // With console output only, this completes the line started by verboseWrite, for
            // example "Ændrer datasourcename:Model til DW.".
            verboseWriteLine(ads.Name + ".");

            ads.Update();
        }

        /// <summary>
        /// Angiv nyt navn på datasource view til brug for GARRORIO database.
        /// </summary>
        /// <param name="db"></param>
        private void AlterDataSourceView(Microsoft.AnalysisServices.Database db)
        {
            // The view is looked up by the same model name as the data source, and it gets the
            // same new name.
            Microsoft.AnalysisServices.DataSourceView ads = db.DataSourceViews.FindByName(DataSourceModelName);

            verboseWrite("Ændrer datasource view navn:" + ads.Name + " til ");
            ads.Name = DataSourceName;
            verboseWriteLine(ads.Name + ".");
            ads.Update();
        }

        /// <summary>
        /// Tilføjelse af nye schematables og relationer til Dataview.
        /// </summary>
        /// <param name="db"></param>
        private void CreateDynDataSourceViews(Microsoft.AnalysisServices.Database db)
        {
            verboseWriteLine("Tilføjer relational schema for dynamiske dimensioner til datasourceviews:");
            string dimPrefix = "Dim_";
            // The view is found by DataSourceName, so AlterDataSourceView must already have
            // renamed it. Parent-child dimensions are handled before regular ones. For each
            // dimension the IDKode table is added first, because CreateDynDataSourceView relates
            // that table to the view table it adds. A dimension ID present in both lists would add
            // tables with the same name twice, which the DataSet rejects with an exception.
            Microsoft.AnalysisServices.DataSourceView dsv = db.DataSourceViews.FindByName(DataSourceName);

            foreach (string dimName in dynPCDimList)
            {
                string dimDatatype = dynDimType[dimName];
                // Opretter IDKode schematable for dimensionen og binder den til measuregroup tabellerne.
                CreateDynDataIDKodeSourceView(dsv, db, dimName, dimPrefix, dimDatatype);
                // Opretter dimensionens view schematable.
                CreateDynDataSourceView(dsv, db, dimName, dimPrefix, dimDatatype);
            }
            foreach (string dimName in dynDimList)
            {
                string dimDatatype = dynDimType[dimName];
                // Opretter IDKode schematable for dimensionen og binder den til measuregroup tabellerne.
                CreateDynDataIDKodeSourceView(dsv, db, dimName, dimPrefix, dimDatatype);
                // Opretter dimensionens view schematable.
                CreateDynDataSourceView(dsv, db, dimName, dimPrefix, dimDatatype);
            }

            // Opretter dimensions kombinationstabellen i DataSourceView DW
            CreateDimensionsKombinationToSourceView(dsv, db, dimPrefix);

            // All tables, columns, query changes and relations added to the schema are sent to the
            // server in this single update.
            dsv.Update();
        }

        /// <summary>
        /// Metoden opretter en view schematable for dimensionen med kode, navn, sortering, visning og parent kolonner.
        /// </summary>
        /// <param name="dsv">Metoden indgives DW data-lag</param>
        /// <param name="db">Metoden indgives den pågældende kube Database</param>
        /// <param name="dimName">Metoden modtager navn på dimensionen som skal danne baggrund for schematablen</param>
        /// <param name="dimPrefix">Metoden modtager en Dimensionsprefix som identificerer specifikke tabeller i DW'en.</param>
        private void CreateDynDataSourceView(Microsoft.AnalysisServices.DataSourceView dsv, Microsoft.AnalysisServices.Database db,
            string dimName, string dimPrefix, string dimDataType)
        {
            // Builds a logical table named prefix plus dimension, for example "Dim_Land", whose
            // rows come from the query below and not from a physical table of that name. The Kode
            // and ParrentKode columns take the type from ConvertDimDataType, while the name and
            // display columns are strings of up to 8000 characters.
            System.Data.DataTable tbl = new System.Data.DataTable(dimPrefix + dimName);
            System.Data.DataColumn col = new System.Data.DataColumn(dimName + "Kode");
            col.DataType = ConvertDimDataType(dimDataType);
            tbl.Columns.Add(col);

            col = new System.Data.DataColumn(dimName + "Navn");
            col.DataType = System.Type.GetType("System.String");
            col.MaxLength = 8000;
            tbl.Columns.Add(col);

            col = new System.Data.DataColumn("SortValue");
            col.DataType = System.Type.GetType("System.String");
            col.MaxLength = 8000;
            tbl.Columns.Add(col);

            col = new System.Data.DataColumn("DisplayValue");
            col.DataType = System.Type.GetType("System.String");
            col.MaxLength = 8000;
            tbl.Columns.Add(col);

            col = new System.Data.DataColumn("ParrentKode");
            col.DataType = ConvertDimDataType(dimDataType);
            tbl.Columns.Add(col);

            col = new System.Data.DataColumn("ParrentNavn");
            col.DataType = System.Type.GetType("System.String");
            col.MaxLength = 8000;
            tbl.Columns.Add(col);

            col = new System.Data.DataColumn("DatasaetID");
            col.DataType = System.Type.GetType("System.Int32");
            tbl.Columns.Add(col);

            // These extended properties mark the table as a named query in the view. The SQL keeps
            // only rows with ErAnvendt = 1. SortValue pads the code with spaces to nine
            // characters, so code 42 becomes seven spaces plus "42" and sorts after 7 as text.
            // DisplayValue joins code and name, giving "42-Oslo".
            tbl.ExtendedProperties.Add("IsLogical", "True");
            tbl.ExtendedProperties.Add("Description", "");
            tbl.ExtendedProperties.Add("QueryDefinition", @"
SELECT " + dimName + @"Kode
       , " + dimName + @"Navn
       , SPACE(9 - { fn LENGTH(rtrim(ltrim(CONVERT(varchar, " + dimName + @"Kode)))) }) + rtrim(ltrim(CONVERT(varchar, " + dimName + @"Kode))) as SortValue
       , convert(varchar," + dimName + @"Kode) + '-' +" + dimName + @"Navn as DisplayValue
       , ParrentKode
       , ParrentNavn
       , DatasaetID 
FROM [dbo].[" + dimPrefix + dimName + @"] 
WHERE ErAnvendt = 1");
            tbl.ExtendedProperties.Add("TableType", "View");
            dsv.Schema.Tables.Add(tbl);

            //Bind schematable til datalaget.
            if (!dsv.Schema.Relations.Contains("FK_" + dimPrefix + dimName))
            {
                // Relates the IDKode table (child) to this view table (parent) on the Kode and
                // Navn pair. The relation name built by AddCompositeRelation is
                // "FK_Dim_<dim>IDKode_<dim>Kode_<dim>Navn".
                AddCompositeRelation(dsv, dimPrefix + dimName + "IDKode", dimPrefix + dimName, dimName + "Kode", dimName + "Navn");
            }
        }

        private void CreateDimensionsKombinationToSourceView(Microsoft.AnalysisServices.DataSourceView dsv, Microsoft.AnalysisServices.Database db, string dimPrefix)
        {
            //Kombinationstabel dimensioner.
            List<string> combinedDimList = new List<string>();
            // Parent-child dimensions come first and duplicates are skipped, so each dimension
            // gets one column in the combination table and the column order matches
            // CreateDynDimension's order.
            foreach (string dyn in dynPCDimList)
            {
                if (!combinedDimList.Contains(dyn)) { combinedDimList.Add(dyn); }
            }
            foreach (string dyn in dynDimList)
            {
                if (!combinedDimList.Contains(dyn)) { combinedDimList.Add(dyn); }
            }
            //Meta tabellen DimensionsKombination

            System.Data.DataTable tblKombination = new System.Data.DataTable(c_DimensionsKombination);
            tblKombination.ExtendedProperties.Add("TableType", "Table");
            tblKombination.ExtendedProperties.Add("DbSchemaName", "dbo");
            tblKombination.ExtendedProperties.Add("DbTableName", c_DimensionsKombination);
            tblKombination.ExtendedProperties.Add("FriendlyName", c_DimensionsKombination);
            // Builds the column list for the query. For dimensions A and B the loop gives "AID,
            // BID, ", TrimEnd leaves "AID, BID," and the comma is cut to "AID, BID". With no
            // dynamic dimensions the query reads "SELECT  FROM Meta.DimensionsKombination".
            string dimColumns = String.Empty;
            foreach (string dyn in combinedDimList)
            {
                System.Data.DataColumn col = new System.Data.DataColumn(dyn + "ID");
                col.DataType = Type.GetType("System.Int32");
                tblKombination.Columns.Add(col);
                dimColumns += dyn + "ID, ";
            }
            dimColumns = dimColumns.TrimEnd();
            if (dimColumns.EndsWith(","))
            {
                dimColumns = dimColumns.Substring(0, dimColumns.Length - 1);
            }

            tblKombination.ExtendedProperties.Add("QueryDefinition", "SELECT " + dimColumns + " FROM " + c_DimensionsKombination);
            dsv.Schema.Tables.Add(tblKombination);

            // Bind tabellen til datalaget.
            foreach (string dimName in combinedDimList)
            {
                // This name equals the one AddRelation builds from the same table and column, so
                // each dimension ID column gets one relation to its IDKode table, which acts as
                // the parent.
                string Foreign_name = "FK_" + c_DimensionsKombination + "_" + dimName + "ID";
                if (!dsv.Schema.Relations.Contains(Foreign_name))
                {
                    AddRelation(dsv, c_DimensionsKombination, dimName + "ID", dimPrefix + dimName + "IDKode", dimName + "ID");
                }
            }
            // For every dimension and every setup cube, the cube's measure groups with facts are
            // collected. When the cube's setup DimensionIndex contains the dimension, each measure
            // group table belonging to the cube's plugin, or to a plugin whose dynamic list holds
            // the dimension, is related to the combination table.
            foreach (string dimName in combinedDimList)
            {
                foreach (KeyValuePair<string, string> cubeID2PluginIDKVP in cubeID2PluginID)
                {
                    List<string> cubeMeasureGroupIDs = cubeMeasureGroupList[cubeID2PluginIDKVP.Key];
                    List<string> cubeDimnames = CubeIndex[cubeID2PluginIDKVP.Key].DimensionIndex.Keys.ToList();
                    
                    Dictionary<string, string> theMeasureGroup2DSVTable = new Dictionary<string, string>();
                    foreach (string cubeMeasureGroupID in cubeMeasureGroupIDs)
                    {
                        // Only measure groups not flagged "Y" take part; the ContainsKey guard
                        // skips IDs that RetriveSetupFromXML never stored.
                        if (measureGroupFactless.ContainsKey(cubeMeasureGroupID) && measureGroupFactless[cubeMeasureGroupID].ToString() != "Y")
                        {
                            theMeasureGroup2DSVTable.Add(cubeMeasureGroupID, measureGroup2DSVTable[cubeMeasureGroupID]);
                        }
                    }
                    if (cubeDimnames.Contains(dimName))
                    {
                        foreach (KeyValuePair<string, string> measureGroup2DSVTableKVP in theMeasureGroup2DSVTable)
                        {
                            // The measure group's plugin comes from the setup's MeasureGroupIndex,
                            // which throws KeyNotFoundException for a measure group the cube's
                            // index does not hold.
                            string anotherPluginID = CubeIndex[cubeID2PluginIDKVP.Key].MeasureGroupIndex[measureGroup2DSVTableKVP.Key].PluginID;
                            if (cubeID2PluginIDKVP.Value == anotherPluginID || cubeDynDimList[anotherPluginID].Contains(dimName))
                            {
                                // The DataTableCollection indexer returns null for a name it does
                                // not hold, so measure groups whose DSV table is not in the schema
                                // are skipped.
                                System.Data.DataTable dbTable = dsv.Schema.Tables[measureGroup2DSVTableKVP.Value];
                                if (dbTable != null)
                                {
                                    System.Data.DataColumn dbColumn = new System.Data.DataColumn();
                                    dbColumn.ColumnName = dimName + "ID";

                                    if (!dsv.Schema.Relations.Contains("FK_" + dbTable.TableName.ToString() + "_" + c_DimensionsKombination + "_" + dbColumn.ToString()))
                                    {
                                        // AddCompositeRelationList checks its own relation name,
                                        // so a fact table gets at most one composite relation to
                                        // the combination table even though this loop reaches it
                                        // once per dimension.
                                        AddCompositeRelationList(dsv, dbTable.TableName, c_DimensionsKombination, combinedDimList);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Metoden opretter IDKode schematable for dimensionen og binder dimensionens id til tilhørende measuregroup tabeller.
        /// </summary>
        /// <param name="dsv">Metoden indgives DW data-lag</param>
        /// <param name="db">Metoden indgives den pågældende kube Database</param>
        /// <param name="dimName">Metoden modtager navn på dimensionen som skal danne baggrund for schematablen</param>
        /// <param name="dimPrefix">Metoden modtager en Dimensionsprefix som identificerer specifikke tabeller i DW'en.</param>
        private void CreateDynDataIDKodeSourceView(DataSourceView dsv, Microsoft.AnalysisServices.Database db, string dimName, string dimPrefix, string dimDataType)
        {
            // Builds the bridge table "Dim_<dim>IDKode" with the integer ID, the code and the
            // name. Its query reads those three columns straight from the "Dim_<dim>" source
            // table. The loop below then adds the ID column to the measure group tables and
            // relates them to this table.
            System.Data.DataTable tbl = new System.Data.DataTable(dimPrefix + dimName + "IDKode");

            System.Data.DataColumn col = new System.Data.DataColumn(dimName + "ID");
            col.DataType = System.Type.GetType("System.Int32");
            tbl.Columns.Add(col);

            col = new System.Data.DataColumn(dimName + "Kode");
            col.DataType = ConvertDimDataType(dimDataType);
            tbl.Columns.Add(col);

            col = new System.Data.DataColumn(dimName + "Navn");
            col.DataType = System.Type.GetType("System.String");
            col.MaxLength = 8000;
            tbl.Columns.Add(col);

            tbl.ExtendedProperties.Add("TableType", "Table");
            tbl.ExtendedProperties.Add("DbSchemaName", "dbo");
            tbl.ExtendedProperties.Add("DbTableName", dimPrefix + dimName + "IDKode");
            tbl.ExtendedProperties.Add("FriendlyName", dimPrefix + dimName + "IDKode");
            tbl.ExtendedProperties.Add("QueryDefinition", "SELECT " + dimName + "ID, " + dimName + "Kode, " + dimName + "Navn FROM " + dimPrefix + dimName);
            dsv.Schema.Tables.Add(tbl);

            //Bind schematable til measure group tabeller.
            foreach (KeyValuePair<string, string> cubeID2PluginIDKVP in cubeID2PluginID)
            {
                List<string> cubeMeasureGroupIDs = cubeMeasureGroupList[cubeID2PluginIDKVP.Key];
                // Here the dimensions that apply to a cube come from its plugin's dynamic list,
                // while CreateDimensionsKombinationToSourceView uses the cube's setup
                // DimensionIndex.
                List<string> cubeDimnames = cubeDynDimList[cubeID2PluginIDKVP.Value];

                Dictionary<string, string> theMeasureGroup2DSVTable = new Dictionary<string, string>();
                foreach (string cubeMeasureGroupID in cubeMeasureGroupIDs)
                {
                    if (measureGroupFactless.ContainsKey(cubeMeasureGroupID) && measureGroupFactless[cubeMeasureGroupID].ToString() != "Y")
                    {
                        theMeasureGroup2DSVTable.Add(cubeMeasureGroupID, measureGroup2DSVTable[cubeMeasureGroupID]);
                    }
                }
                if (cubeDimnames.Contains(dimName))
                {
                    foreach (KeyValuePair<string, string> measureGroup2DSVTableKVP in theMeasureGroup2DSVTable)
                    {
                        System.Data.DataTable dbTable = dsv.Schema.Tables[measureGroup2DSVTableKVP.Value];
                        if (dbTable != null)
                        {
                            string anotherPluginID = CubeIndex[cubeID2PluginIDKVP.Key].MeasureGroupIndex[measureGroup2DSVTableKVP.Key].PluginID;
                            if (cubeID2PluginIDKVP.Value == anotherPluginID || cubeDynDimList[anotherPluginID].Contains(dimName))
                            {
                                System.Data.DataColumn dbColumn = new System.Data.DataColumn();
                                dbColumn.ColumnName = dimName + "ID";
                                verboseWriteLine("Opdaterer:" + dbTable.TableName + " med data column " + dbColumn.ColumnName);
                                dbColumn.DataType = Type.GetType("System.Int32");
                                // The ID column is added only once per table, so a table shared by
                                // several measure groups or cubes is changed once. Its query is
                                // rewritten at the same time to select that column, as in
                                // ReplaceSQL's example "SELECT a FROM t" becoming "SELECT a ,
                                // [LandID] FROM t".
                                if (!dbTable.Columns.Contains(dbColumn.ToString()))
                                {
                                    dbTable.Columns.Add(dbColumn);
                                    // The property lookup returns null when the table has no
                                    // QueryDefinition, and ToString then throws
                                    // NullReferenceException, so each table reached here must
                                    // carry that property. An empty query is left as it is.
                                    string querryDef = dbTable.ExtendedProperties["QueryDefinition"].ToString();
                                    if (!querryDef.Equals(""))
                                    {
                                        dbTable.ExtendedProperties.Remove("QueryDefinition");
                                        dbTable.ExtendedProperties.Add("QueryDefinition", ReplaceUnionSQL(querryDef, dimName));
                                    }
                                }
                                // The checked name equals the one AddRelation builds, so each fact
                                // table and ID column pair is related to the IDKode table once.
                                if (!dsv.Schema.Relations.Contains("FK_" + dbTable.TableName.ToString() + "_" + dbColumn.ToString()))
                                {
                                    AddRelation(dsv, dbTable.TableName, dbColumn.ToString(), dimPrefix + dimName + "IDKode", dbColumn.ToString());
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opret dynamiske dimensioner.
        /// </summary>
        /// <param name="db"></param>
        private void CreateDynDims(Microsoft.AnalysisServices.Database db)
        {
            verboseWriteLine("Danner dynamiske dimensioner.");
            // Parent-child dimensions are built with the parent attribute and regular ones without
            // it; a dimension in both lists would be added twice.
            string dimPrefix = "Dim_";

            foreach (string dynPCDim in dynPCDimList)
            {
                verboseWriteLine("Danner Parent-Child dimension:" + dynPCDim);
                CreateDynDimension(db, dynPCDim, dimPrefix, true);
            }

            foreach (string dynDim in dynDimList)
            {
                verboseWriteLine("Danner dimension:" + dynDim);
                CreateDynDimension(db, dynDim, dimPrefix, false);
            }
        }

        /// <summary>
        /// Creates two database dimensions per dynamic dimension: a hidden bridge
        /// "Dim_&lt;dim&gt;IDKode" keyed on the integer ID, and the browsable "Dim_&lt;dim&gt;"
        /// keyed on code plus name. AddDynDimDimensionToCube reaches attributes by index:
        /// Attributes[0] and [1] of the bridge, and Attributes[0] and [1] of the main dimension.
        /// Reordering the Attributes.Add calls below therefore changes which attributes the cube
        /// relations and perspectives use.
        /// </summary>
        private void CreateDynDimension(Microsoft.AnalysisServices.Database db, string dimName, string dimPrefix, Boolean PCdimension)
        {
            Microsoft.AnalysisServices.Dimension dim = db.Dimensions.Add(dimPrefix + dimName + "IDKode");
            dim.Type = Microsoft.AnalysisServices.DimensionType.Regular;
            dim.UnknownMember = Microsoft.AnalysisServices.UnknownMemberBehavior.Visible;

            // Both dimensions bind to the first data source view and read their columns through
            // CreateDataItem. A table missing from that view's schema makes CreateDataItem throw
            // NullReferenceException.
            dim.Source = new Microsoft.AnalysisServices.DataSourceViewBinding(db.DataSourceViews[0].ID);
            dim.StorageMode = Microsoft.AnalysisServices.DimensionStorageMode.Molap;

            //ID attribute
            Microsoft.AnalysisServices.DimensionAttribute attribute = dim.Attributes.Add(dimName);
            attribute.AttributeHierarchyVisible = false;
            attribute.Usage = Microsoft.AnalysisServices.AttributeUsage.Key;
            attribute.KeyColumns.Add(CreateDataItem(db.DataSourceViews[0], dimPrefix + dimName + "IDKode", dimName + "ID"));

            //KodeNavn attribute
            Microsoft.AnalysisServices.DimensionAttribute attributeKodeNavn = dim.Attributes.Add(dimPrefix + dimName);
            attributeKodeNavn.AttributeHierarchyVisible = false;
            attributeKodeNavn.Usage = Microsoft.AnalysisServices.AttributeUsage.Regular;
            attributeKodeNavn.KeyColumns.Add(CreateDataItem(db.DataSourceViews[0], dimPrefix + dimName + "IDKode", dimName + "Kode"));
            attributeKodeNavn.KeyColumns.Add(CreateDataItem(db.DataSourceViews[0], dimPrefix + dimName + "IDKode", dimName + "Navn"));
            attributeKodeNavn.NameColumn = CreateDataItem(db.DataSourceViews[0], dimPrefix + dimName + "IDKode", dimName + "Navn");

            // The bridge dimension is sent to the server before the main dimension is added to the
            // collection.
            dim.Update();

            dim = db.Dimensions.Add(dimPrefix + dimName);
            dim.Type = Microsoft.AnalysisServices.DimensionType.Regular;
            dim.UnknownMember = Microsoft.AnalysisServices.UnknownMemberBehavior.Visible;
            dim.AttributeAllMemberName = "Alle valgte";

            dim.Source = new Microsoft.AnalysisServices.DataSourceViewBinding(db.DataSourceViews[0].ID);
            dim.StorageMode = Microsoft.AnalysisServices.DimensionStorageMode.Molap;

            // Edit Key attributed
            Microsoft.AnalysisServices.DimensionAttribute keyAttribute = dim.Attributes.Add(dimName);
            keyAttribute.Usage = Microsoft.AnalysisServices.AttributeUsage.Key;
            keyAttribute.OrderBy = Microsoft.AnalysisServices.OrderBy.Key;
            keyAttribute.KeyColumns.Add(CreateDataItem(db.DataSourceViews[0], dimPrefix + dimName, dimName + "Kode"));
            keyAttribute.KeyColumns.Add(CreateDataItem(db.DataSourceViews[0], dimPrefix + dimName, dimName + "Navn"));
            // Members are keyed on code plus name but shown by DisplayValue, such as "42-Oslo".
            keyAttribute.NameColumn = CreateDataItem(db.DataSourceViews[0], dimPrefix + dimName, "DisplayValue");

            //Create Kode attribute.
            Microsoft.AnalysisServices.DimensionAttribute codeAttribute = dim.Attributes.Add(dimName + "Kode");
            codeAttribute.Usage = Microsoft.AnalysisServices.AttributeUsage.Regular;
            codeAttribute.OrderBy = Microsoft.AnalysisServices.OrderBy.Key;
            codeAttribute.Type = Microsoft.AnalysisServices.AttributeType.Text;
            codeAttribute.KeyColumns.Add(CreateDataItem(db.DataSourceViews[0], dimPrefix + dimName, dimName + "Kode"));

            //Create Navn attribute.
            Microsoft.AnalysisServices.DimensionAttribute nameAttribute = dim.Attributes.Add(dimName + "Navn");
            nameAttribute.Usage = Microsoft.AnalysisServices.AttributeUsage.Regular;
            nameAttribute.OrderBy = Microsoft.AnalysisServices.OrderBy.Key;
            nameAttribute.Type = Microsoft.AnalysisServices.AttributeType.Text;
            nameAttribute.KeyColumns.Add(CreateDataItem(db.DataSourceViews[0], dimPrefix + dimName, dimName + "Navn"));

            // create Parrent dimension hierarchy:
            if (PCdimension == true)
            {
                //Create PC attribute.
                Microsoft.AnalysisServices.DimensionAttribute PCAttribute = dim.Attributes.Add(dimPrefix + dimName);

                PCAttribute.Usage = Microsoft.AnalysisServices.AttributeUsage.Parent;
                PCAttribute.OrderBy = Microsoft.AnalysisServices.OrderBy.Key;
                PCAttribute.MembersWithData = Microsoft.AnalysisServices.MembersWithData.NonLeafDataVisible;
                // The parent attribute has two key columns, ParrentKode and ParrentNavn, matching
                // the two key columns Kode and Navn of the key attribute. CreateDataItemPC sets
                // the name column without an OLE DB type.
                PCAttribute.KeyColumns.Add(CreateDataItem(db.DataSourceViews[0], dimPrefix + dimName, "ParrentKode"));
                PCAttribute.KeyColumns.Add(CreateDataItem(db.DataSourceViews[0], dimPrefix + dimName, "ParrentNavn"));
                PCAttribute.NameColumn = CreateDataItemPC(db.DataSourceViews[0], dimPrefix + dimName, "ParrentKode");
                PCAttribute.NamingTemplate = dimName + " Niveau "+"*";
            }

            dim.Update();
        }

        /// <summary>
        /// Tilføj de dynamiske dimensioner til alle kuber. Den til dimensioner tilhørende measuregroups udtrækkes fra XMLsetup filen.
        /// </summary>
        /// <param name="db"></param>
        private void CreateDynCubeDims(Microsoft.AnalysisServices.Database db)
        {
            verboseWriteLine("Danner dynamisk kube dimensioner.");
            // Every cube gets KeyNotFound set to IgnoreError, so processing does not stop on fact
            // rows whose new ID has no matching dimension member. Cubes that cubeID2PluginID does
            // not list keep an empty plugin ID and get no dynamic dimensions unless the empty
            // string is itself a plugin ID.
            foreach (Microsoft.AnalysisServices.Cube cube in db.Cubes)
            {
                if (cube.ErrorConfiguration == null)
                {
                    cube.ErrorConfiguration = new ErrorConfiguration();
                }
                cube.ErrorConfiguration.KeyNotFound = ErrorOption.IgnoreError;
                string CubePluginID = "";
                if (cubeID2PluginID.ContainsKey(cube.ID))
                {
                    CubePluginID = CubeIndex[cube.ID].PluginID;
                }
                if (pluginList.Contains(CubePluginID))
                {
                    foreach (string dynDim in cubeDynDimList[CubePluginID])
                    {
                        AddDynDimDimensionToCube(cube, dynDim);
                    }
                    // ExpandFull sends the cube together with its measure groups, perspectives and
                    // dimension changes in one update.
                    cube.Update(UpdateOptions.ExpandFull);
                }
            }
        }

        /// <summary>
        /// Binder de nye dynamiske dimensioner til cubedimensions samlingerne, alle perspektiverne og measuregroups.
        /// Drillthrough actions angivet i XML setup filen for measuregroupen får tilføjet dimensionen.
        /// </summary>
        /// <param name="cube"></param>
        /// <param name="dimID"></param>
        private void AddDynDimDimensionToCube(Microsoft.AnalysisServices.Cube cube, string dimID)
        {
            // Adds the main and the bridge dimension to the cube as a pair; the bridge carries the
            // fact relation and the main dimension is reached through it.
            CubeDimension cbDim = new CubeDimension("Dim_" + dimID, "Dim_" + dimID, cube.Name + " - Dim_" + dimID);
            CubeDimension cbDimIDKode = new CubeDimension("Dim_" + dimID + "IDKode", "Dim_" + dimID + "IDKode", cube.Name + " - Dim_" + dimID + "IDKode");
            verboseWriteLine("Tilføjer dimension " + cbDim.Name + " til kube " + cube.Name);
            verboseWriteLine("Tilføjer dimension " + cbDimIDKode.Name + " til kube " + cube.Name);
            cube.Dimensions.Add(cbDim);
            cube.Dimensions.Add(cbDimIDKode);

            verboseWriteLine("Opdaterer kube perspectives, measures og drillthrough");
            // Every perspective of the cube gets the main dimension with its Attributes[1], which
            // CreateDynDimension made the Kode attribute.
            foreach (Microsoft.AnalysisServices.Perspective perspective in cube.Perspectives)
            {
                PerspectiveDimension pd = new PerspectiveDimension(cbDim.ID);
                pd.Attributes.Add(cbDim.Dimension.Attributes[1].ID);
                perspective.Dimensions.Add(pd);
            }
            foreach (Microsoft.AnalysisServices.MeasureGroup measureGroup in cube.MeasureGroups)
            {
                // The measure group's plugin is read from the setup's MeasureGroupIndex, which
                // throws KeyNotFoundException for a measure group the setup does not list for this
                // cube.
                string cubePluginID = CubeIndex[cube.ID].MeasureGroupIndex[measureGroup.ID].PluginID;
                if (cubeDynDimList[cubePluginID].Contains(dimID))
                {
                    string CurrentMeasureGroupID = measureGroup.ID;

                    if (measureGroupFactless.ContainsKey(CurrentMeasureGroupID) && measureGroupFactless[CurrentMeasureGroupID].ToString() != "Y")
                    {
                        // Non-factless measure groups get a regular relation to the bridge at the
                        // granularity of its ID attribute (Attributes[0]), which the ID column
                        // added to the fact table supplies. They also get a reference relation to
                        // the main dimension's key through the bridge's code and name attribute
                        // (Attributes[1]).
                        RegularMeasureGroupDimension rd = new RegularMeasureGroupDimension(cbDimIDKode.ID);
                        measureGroup.Dimensions.Add(rd);
                        rd.Attributes.Add(cbDimIDKode.Dimension.Attributes[0].ID).Type = MeasureGroupAttributeType.Granularity;

                        ReferenceMeasureGroupDimension rmd = new ReferenceMeasureGroupDimension();
                        rmd.CubeDimensionID = cbDim.ID;
                        rmd.Attributes.Add(cbDim.Dimension.Attributes[0].ID).Type = MeasureGroupAttributeType.Granularity;
                        rmd.IntermediateCubeDimensionID = cbDimIDKode.ID;
                        rmd.IntermediateGranularityAttributeID = cbDimIDKode.Dimension.Attributes[1].ID;
                        measureGroup.Dimensions.Add(rmd);

                        if (this.MeasureGroupDrillthrough.ContainsKey(measureGroup.ID))
                        {
                            foreach (Microsoft.AnalysisServices.Action action in cube.Actions)
                            {
                                if (action.Type == ActionType.DrillThrough)
                                {
                                    DrillThroughAction drillthroughAction = ((DrillThroughAction)action);
                                    // The measure group's drillthrough setting is a
                                    // comma-separated list of action names, compared after
                                    // removing the text "Drillthrough Action" and trimming. The
                                    // setting "A Drillthrough Action, B" gives ["A", "B"], so an
                                    // action named "A Drillthrough Action" matches through "A".
                                    List<string> drillthroughActionMGIDs = new List<string>(this.MeasureGroupDrillthrough[measureGroup.ID].ToString().Split(','));
                                    for (int i = 0; i < drillthroughActionMGIDs.Count; i++)
                                    {
                                        drillthroughActionMGIDs[i] = drillthroughActionMGIDs[i].ToString().Replace("Drillthrough Action", "").Trim();
                                    }
                                    if (drillthroughActionMGIDs.IndexOf(action.Name.Replace("Drillthrough Action", "").Trim()) > -1)
                                    {
                                        //Tilføj drillthrough attribute for den pågældende dimension.
                                        CubeAttributeBinding columnBind = new CubeAttributeBinding();
                                        columnBind.CubeID = cube.ID;
                                        // The cube dimension is looked up by the text
                                        // rmd.ToString() returns. The attribute ID is what follows
                                        // the first "Dim_" in that text, so a text ending in
                                        // "Dim_Land" yields "Land".
                                        columnBind.CubeDimensionID = cube.Dimensions.FindByName(rmd.ToString()).ID;
                                        string sPath = rmd.ToString();
                                        string sDrillthroughAttributeID = sPath.Substring(sPath.IndexOf("Dim_") + 4);
                                        columnBind.AttributeID = sDrillthroughAttributeID;
                                        columnBind.Type = AttributeBindingType.All;
                                        drillthroughAction.Columns.Add(columnBind);
                                    }
                                }
                            }
                            verboseWriteLine("Tilføjer drillthrough til measuregroup " + measureGroup.Name.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opretter roller og rettigheder ud fra XML setup filen.
        /// Rollerne får læseadgang til databasen, kubeadgang efter setup og læseadgang til alle dimensioner.
        /// </summary>
        private void CreateRolesAndPermissions(Microsoft.AnalysisServices.Database db)
        {
            // Roles are created in setup order. Each role always gets database read access, and
            // each flag below is granted only when the setup value is exactly "Y".
            foreach (GARRORIORole theRole in GARRORIORoleList)
            {
                Microsoft.AnalysisServices.Role r = db.Roles.Add(theRole.Name);
                verboseWriteLine("Tilføjer rolle:" + r.Name);

                foreach (string activeDirectoryItem in theRole.ADItems)
                {
                    verboseWriteLine("Tilføjer member " + activeDirectoryItem + " til rolle " + r.Name);
                    r.Members.Add(new RoleMember(activeDirectoryItem));
                }
                // Members are saved before the database permission is added, since that permission
                // refers to the role by ID.
                r.Update();

                DatabasePermission dp = db.DatabasePermissions.Add(r.ID);
                dp.Read = ReadAccess.Allowed;
                
                if (theRole.CubePermision.ReadDefinition == "Y")
                {
                    dp.ReadDefinition = ReadDefinitionAccess.Allowed;
                }

                dp.Process = theRole.CubePermision.ProcessDataBase == "Y";
                dp.Administer = theRole.CubePermision.FullControl == "Y";

                verboseWriteLine("Sætter rolle adgange.");
                dp.Update();

                verboseWriteLine("Sætter rolle kube adgang.");
                foreach (Microsoft.AnalysisServices.Cube cube in db.Cubes)
                {
                    // A permission is added for every cube. Read, write and drillthrough settings
                    // are applied only when the role's setup lists the cube; a cube the role does
                    // not list gets a permission with no access settings made here.
                    Microsoft.AnalysisServices.CubePermission cp = cube.CubePermissions.Add(r.ID);
                    if (theRole.GARRORIOCubeAccessItems.ContainsKey(cube.ID))
                    {
                        SetupCubeAccessItem theGARRORIOCubeAccessItem = theRole.GARRORIOCubeAccessItems[cube.ID];
                        // Exact strings decide access: "Read/Write" gives read and write, "Read"
                        // gives read only, and any other value gives neither.
                        if (theGARRORIOCubeAccessItem.Access == "Read/Write")
                        {
                            cp.Read = ReadAccess.Allowed;
                            cp.Write = WriteAccess.Allowed;
                        }
                        else if (theGARRORIOCubeAccessItem.Access == "Read")
                        {
                            cp.Read = ReadAccess.Allowed;
                            cp.Write = WriteAccess.None;
                        }
                        else
                        {
                            cp.Read = ReadAccess.None;
                            cp.Write = WriteAccess.None;
                        }

                        // "Drillthrough/Local" allows source data and definition, "Drillthrough"
                        // allows source data only, and any other value allows neither.
                        if (theGARRORIOCubeAccessItem.LocalCube == "Drillthrough/Local")
                        {
                            cp.ReadSourceData = ReadSourceDataAccess.Allowed;
                            cp.ReadDefinition = ReadDefinitionAccess.Allowed;
                        }
                        else if (theGARRORIOCubeAccessItem.LocalCube == "Drillthrough")
                        {
                            cp.ReadSourceData = ReadSourceDataAccess.Allowed;
                            cp.ReadDefinition = ReadDefinitionAccess.None;
                        }
                        else
                        {
                            cp.ReadSourceData = ReadSourceDataAccess.None;
                            cp.ReadDefinition = ReadDefinitionAccess.None;
                        }

                        cp.Process = theGARRORIOCubeAccessItem.Process == "Y";
                    }

                    //Giv læseadgang til alle dimensioner og deres attributter.
                    verboseWriteLine("Sætter \"ReadAccess allowed\" på dimensionerne og dimension attibute permissions for rollen.");
                    // Each cube permission gets read access to every database dimension, with an
                    // attribute permission added for each attribute and no allowed or denied sets.
                    foreach (Microsoft.AnalysisServices.Dimension dim in db.Dimensions)
                    {
                        Microsoft.AnalysisServices.CubeDimensionPermission cdp = cp.DimensionPermissions.Add(dim.ID);
                        cdp.Read = ReadAccess.Allowed;

                        foreach (Microsoft.AnalysisServices.DimensionAttribute dimAttribute in dim.Attributes)
                        {
                            cdp.AttributePermissions.Add(dimAttribute.ID);
                        }
                    }

                    cp.Update();
                }
            }
        }

        private DataItem CreateDataItem(Microsoft.AnalysisServices.DataSourceView dsv, string tableName, string columnName)
        {
            // The column's .NET type is turned into an OLE DB type by OleDbTypeConverter. A
            // missing table or column yields null and then a NullReferenceException.
            System.Data.DataColumn dc = dsv.Schema.Tables[tableName].Columns[columnName];
            DataItem di = new DataItem(tableName, columnName, OleDbTypeConverter.GetRestrictedOleDbType(dc.DataType));
            return di;
        }

        private DataItem CreateDataItemPC(Microsoft.AnalysisServices.DataSourceView dsv, string tableName, string columnName)
        {
            // Same lookup as CreateDataItem, but the DataItem is created without a data type, and
            // the column found is not used further.
            System.Data.DataColumn dc = dsv.Schema.Tables[tableName].Columns[columnName];
            DataItem di = new DataItem(tableName, columnName);
            return di;
        }

        /// <summary>
        /// Opdaterer kubernes metadata med den nye version og tilpasser actions.
        /// </summary>
        private void ModifyActions(Microsoft.AnalysisServices.Database db)
        {
            verboseWriteLine("Sætter actions og versionsinfo.");
            // Every cube in the database is handled, so each one must have a version in
            // cubeVersionList; the dictionary lookup in the overload below throws
            // KeyNotFoundException otherwise.
            foreach (Microsoft.AnalysisServices.Cube cube in db.Cubes)
            {
                ModifyActions(cube);
            }
        }

        /// <summary>
        /// Opdaterer kubens beskrivelse med den nye version, tilpasser "Statusrapport" action til rapportserveren
        /// eller fjerner den, og opdaterer versionen i "Beskrivelse" action.
        /// </summary>
        private void ModifyActions(Microsoft.AnalysisServices.Cube cube)
        {
            // Fills in the version and rewrites or removes the "Statusrapport" action. A null
            // description becomes the placeholder first. Version "2.1" turns ". {DynVersion}" into
            // ". Version 2.1", and any other "{DynVersion}" into "version 2.1".
            string strVersion = this.cubeVersionList[cube.ID].ToString();
            Microsoft.AnalysisServices.Action action = null;
            if (cube != null)
            {
                if (cube.Description == null)
                {
                    cube.Description = ". {DynVersion}";
                }
                cube.Description = cube.Description.Replace(". {DynVersion}", ". Version " + strVersion).Replace("{DynVersion}", "version " + strVersion);
                if (cube.Actions != null)
                {
                    action = cube.Actions.FindByName("Statusrapport");
                }
            }

            // The status report action is kept only when it is a URL action and both
            // ReportServerURL and ReportServerPath are non-empty; otherwise it is removed from the
            // cube.
            if (cube != null && action != null && action.Type == ActionType.Url && ReportServerURL != null && ReportServerURL != "" && ReportServerPath != null && ReportServerPath != "")
            {
                // An expression without "?" is replaced by a default that has the placeholder host
                // and folder, so the split below always yields at least two parts.
                if (((Microsoft.AnalysisServices.StandardAction)action).Expression.IndexOf("?") == -1)
                {
                    ((Microsoft.AnalysisServices.StandardAction)action).Expression = @"http://localhost/Reportserver?%2fRapportFolder%2fDokumentation%2fKube+status&rs:Command=Render";
                }
                // The part before the first "?" gets ReportServerURL in place of the placeholder
                // host, and the part after it gets ReportServerPath in place of "%2fReportFolder"
                // or "%2fRapportFolder". Join puts any further "?" back unchanged.
                string[] strACreplace = ((Microsoft.AnalysisServices.StandardAction)action).Expression.Split('?');
                //Her sættes rapportserverens URL og path fra XML setup filen.
                strACreplace[0] = strACreplace[0].Replace("http://localhost/Reportserver", ReportServerURL);
                strACreplace[1] = strACreplace[1].Replace("%2fReportFolder", ReportServerPath).Replace("%2fRapportFolder", ReportServerPath);
                ((Microsoft.AnalysisServices.StandardAction)action).Expression = string.Join("?", strACreplace);
            }
            else
            {
                if (action != null)
                {
                    cube.Actions.Remove(action, true);
                }
            }

            // The "Beskrivelse" caption gets the same version replacement as the description, but
            // only for a URL action and a non-empty version.
            Microsoft.AnalysisServices.Action action2 = cube.Actions.FindByName("Beskrivelse");
            if (cube != null && action2 != null && action2.Type == ActionType.Url && strVersion != null && strVersion != "")
            {
                action2.Caption = action2.Caption.Replace(". {DynVersion}", ". Version " + strVersion).Replace("{DynVersion}", "version " + strVersion);
            }
            // ExpandFull sends the changed description and actions along with the cube.
            cube.Update(UpdateOptions.ExpandFull);
        }

        private void AddCompositeRelation(Microsoft.AnalysisServices.DataSourceView dsv, string fkTableName, string pkTableName, string columnName1, string columnName2)
        {
            // Relates two columns of the pk table (parent) to the same-named columns of the fk
            // table (child). Passing true creates the constraints, so the parent's column pair
            // must be unique in any data the DataSet holds.
            DataColumn[] fkCols = new DataColumn[2];
            fkCols[0] = dsv.Schema.Tables[fkTableName].Columns[columnName1];
            fkCols[1] = dsv.Schema.Tables[fkTableName].Columns[columnName2];
            DataColumn[] pkCols = new DataColumn[2];
            pkCols[0] = dsv.Schema.Tables[pkTableName].Columns[columnName1];
            pkCols[1] = dsv.Schema.Tables[pkTableName].Columns[columnName2];
            dsv.Schema.Relations.Add("FK_" + fkTableName + "_" + columnName1 + "_" + columnName2, pkCols, fkCols, true);
        }

        /// <summary>
        /// Binder de nye dynamiske dimensioner til schema tabellerne.
        /// </summary>
        /// <param name="dsv">DataSourceView</param>
        /// <param name="fkTableName">Foreign key tabel</param>
        /// <param name="fkColumnName">Foreign key kolonne</param>
        /// <param name="pkTableName">Primærnøgle tabel</param>
        /// <param name="pkColumnName">Primærnøgle kolonne</param>
        private void AddRelation(Microsoft.AnalysisServices.DataSourceView dsv, string fkTableName, string fkColumnName, string pkTableName, string pkColumnName)
        {
            // The name "FK_<fkTable>_<fkColumn>" matches the checks in the callers, which prevents
            // adding a relation with the same name twice; a missing table makes the lookup throw
            // NullReferenceException.
            DataColumn fkCol = dsv.Schema.Tables[fkTableName].Columns[fkColumnName];
            DataColumn pkCol = dsv.Schema.Tables[pkTableName].Columns[pkColumnName];
            dsv.Schema.Relations.Add("FK_" + fkTableName + "_" + fkColumnName, pkCol, fkCol, true);
        }

        private void AddCompositeRelationList(Microsoft.AnalysisServices.DataSourceView dsv, string fkTableName, string pkTableName, List<string> columnNameList)
        {
            // The relation name joins all dimension names, whether or not the fact table has their
            // columns. Only columns "<dim>ID" that exist on the fact table are paired with the
            // combination table's columns, and the arrays are cut to that count. For the list A,
            // B, C and a fact table holding AID and CID, the relation covers (AID, CID) and is
            // named "FK_<table>_A_B_C".
            if (!dsv.Schema.Relations.Contains("FK_" + fkTableName + "_" + String.Join("_", columnNameList.ToArray())))
            {
                DataColumn[] fkCols = new DataColumn[columnNameList.Count];
                DataColumn[] pkCols = new DataColumn[columnNameList.Count];
                int i = 0;
                foreach (string columnName in columnNameList)
                {
                    if (dsv.Schema.Tables[fkTableName].Columns[columnName + "ID"] != null)
                    {
                        fkCols[i] = dsv.Schema.Tables[fkTableName].Columns[columnName + "ID"];
                        pkCols[i] = dsv.Schema.Tables[pkTableName].Columns[columnName + "ID"];
                        i++;
                    }
                }
                Array.Resize(ref fkCols, i);
                Array.Resize(ref pkCols, i);

                dsv.Schema.Relations.Add("FK_" + fkTableName + "_" + String.Join("_", columnNameList.ToArray()), pkCols, fkCols, true);
            }
        }
        #endregion
        #region Private routines and definitions

        /// <summary>
        /// This is a struct, so all fields are set on the local copy before it is added to
        /// GARRORIORoleList.
        /// </summary>
        private struct GARRORIORole
        {
            public String Name;
            public SetupCubePermision CubePermision;
            public List<String> ADItems;
            public Dictionary<string, SetupCubeAccessItem> GARRORIOCubeAccessItems;
        };
        // Navnet på dimensions kombinationstabellen i DW.
        private string c_DimensionsKombination = "Meta.DimensionsKombination";
        /// <summary>
        /// IDs of the cubes that are currently in the database, rebuilt by ExtractMetaData after
        /// each deletion pass.
        /// </summary>
        private List<string> cubeList = new List<string>();
        /// <summary>
        /// Cube IDs from the setup; cubes whose ID is not here are dropped by DeleteExcessCubes.
        /// </summary>
        private List<string> preserveCubeList = new List<string>();
        private List<string> pluginList = new List<string>();
        private Dictionary<string, List<string>> cubePerspectiveList = new Dictionary<string, List<string>>();
        private Dictionary<string, List<string>> cubeMeasureGroupList = new Dictionary<string, List<string>>();
        private Dictionary<string, string> cubeVersionList = new Dictionary<string, string>();
        /// <summary>
        /// Dynamic dimension IDs keyed by plugin ID, not cube ID, so all cubes with one plugin get
        /// the same dimensions.
        /// </summary>
        private Dictionary<string, List<string>> cubeDynDimList = new Dictionary<string, List<string>>();
        private Dictionary<string, string> dynDimType = new Dictionary<string, string>();
        /// <summary>
        /// Dynamic dimensions whose setup PC value is "0"; the parent-child ones are in
        /// dynPCDimList.
        /// </summary>
        private List<string> dynDimList = new List<string>();
        private List<string> dynPCDimList = new List<string>();
        /// <summary>
        /// IDs of the dimensions currently in the database, the drop candidates checked against
        /// preserveDimList.
        /// </summary>
        private List<string> dimList = new List<string>();
        /// <summary>
        /// Dimension IDs that must survive the current DeleteExcessDimensions pass; it is filled
        /// first from kept cubes and later from measure group links.
        /// </summary>
        private List<string> preserveDimList = new List<string>();
        /// <summary>
        /// Measure group ID to DSV table name; the first cube that lists a measure group decides
        /// the table.
        /// </summary>
        private Dictionary<string, string> measureGroup2DSVTable = new Dictionary<string, string>();
        private Dictionary<string, string> MeasureGroupDrillthrough = new Dictionary<string, string>();
        /// <summary>
        /// Measure group ID to factless flag, where "N" is the default and only "Y" excludes a
        /// group from dynamic dimension binding.
        /// </summary>
        private Dictionary<string, string> measureGroupFactless = new Dictionary<string, string>();
        private Dictionary<string, string> cubeID2PluginID = new Dictionary<string, string>();
        /// <summary>
        /// Roles in setup order, filled by RetriveSetupFromXML and read by
        /// CreateRolesAndPermissions.
        /// </summary>
        private List<GARRORIORole> GARRORIORoleList = new List<GARRORIORole>();
        #endregion
    }
}
