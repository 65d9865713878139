/*
 * Reads plugin, module, dimension, report version and server settings through SQL queries, and
 * unpacks report zip packages onto disk. SQLHelper wraps one server connection made in its
 * constructor. Every query goes through one of its three execute methods, each aimed at one
 * database of that server. The code reads each result as a Hashtable whose values are row
 * Hashtables keyed by column name. SSRSFiles deletes stale zips in the target folder, extracts the
 * chosen package, then extracts any zips that package left there.
 */
using System;
using System.Data.SqlClient;
using System.Collections;
using System.Windows.Forms;
using System.IO;

using System.IO.Compression;

using GARRORIO.Common;



using GARRORIO.Framework.Interface;

using GARRORIO.Interfaces.DBHelper;
using GARRORIO.Domain.DBHelper;

using GARRORIO.Framework;



namespace ZenraRel
{
    /// <summary>
    /// Holds connection objects built once by a constructor; there are no setters, so one instance
    /// stays bound to one server and its databases.
    /// </summary>
    internal class SQLHelper
    {
        /// <summary>
        /// Connection description (server name and optional login) handed to GetSQLServer; its
        /// ServerName also replaces "(local)" in dimension mapping rows.
        /// </summary>
        private ISQLServerInfo _serverInfo;
        private ISQLServer _server;
        /// <summary>
        /// Factory that creates _server; every constructor sets it to an SQL2000ServerHelper.
        /// </summary>
        private IDatabaseServerHelper _dbHelper;
        public ISQLServer Server
        {
            get { return _server; }
        }
        /// <summary>
        /// Fills the output collections in order: choosenModuleIndex gets "Plugin#Module" keys for
        /// the default modules of each configured plugin, dimension/dimensionType/DynDims come from
        /// the dimension mapping for plugins in legalPlugins, and maxVersion maps RapportID to
        /// CurrentVersion. At the end each DynDims list is replaced by LoadRapportDimensioner's
        /// result, so only the plugin keys gathered from the mapping carry over. Any exception in
        /// the try block is rethrown, and that last step is then skipped.
        /// </summary>
        public void GetDimensionsGenericLegal(ArrayList legalPlugins, ArrayList dimension, Hashtable dimensionType, Hashtable DynDims, ArrayList choosenModuleIndex, Hashtable maxVersion)
        {

            try
            {
                //Default moduler til denne rapport
                string SQLPlugin = Const.SQL_DM_HENT_PLUGINS_KONFIG;
                Hashtable myPluginTable = DMExecuteSQL(SQLPlugin);
                if (myPluginTable != null && myPluginTable.Count > 0)
                {
                    foreach (Hashtable collRow in myPluginTable.Values)
                    {
                        string PluginID = collRow["PluginNavn"].ToString();

                        string SQLDefault = Const.SQL_DM_HENT_PLUGINMODULER_KONFIG;
                        // Plain text substitution of the placeholder; e.g. plugin "P" with default
                        // modules "A" and "B" adds "P#A" and "P#B".
                        SQLDefault = SQLDefault.Replace("#PluginIdentityName#", PluginID);

                        Hashtable myDefaultModuleTable = DMExecuteSQL(SQLDefault);

                        foreach (Hashtable collRow1 in myDefaultModuleTable.Values)
                        {

                            string JSModul = collRow1["ModulNavn"].ToString();
                            choosenModuleIndex.Add(PluginID + "#" + JSModul);
                        }
                    }
                }
                //Opbygning af alle dimensioner der er tilladt
                Hashtable temp = EDVExecuteSQL(Const.SQL_EDV_HENT_DIMENSION_MAPNING);
                foreach (DictionaryEntry kvp in temp)
                {
                    Hashtable RapportRow = (Hashtable)kvp.Value;

                    string Servernavn = RapportRow["ServerNavn"].ToString();
                    // "(local)" in any letter case is swapped for this connection's server name.
                    if (Servernavn.ToUpper() == "(LOCAL)") Servernavn = _serverInfo.ServerName;
                    string Databasenavn = RapportRow["DatabaseNavn"].ToString();

                    string Datasaetnavn = RapportRow["DatasaetNavn"].ToString();
                    string OriginalDimensionsNavn = RapportRow["OriginalDimensionsNavn"].ToString();
                    string Pluginnavn = RapportRow["PluginNavn"].ToString();
                    string NytDimension = RapportRow["NytDimensionsNavn"].ToString();

                    int DimType = 0;


                    // Rows whose plugin is not in legalPlugins are ignored; DynDims gets one list
                    // per legal plugin, and a name repeats in it when several rows map to it.
                    if (legalPlugins.Contains(Pluginnavn))
                    {
                        if (!DynDims.ContainsKey(Pluginnavn)) DynDims.Add(Pluginnavn, new ArrayList());
                        ((ArrayList)DynDims[Pluginnavn]).Add(NytDimension);

                        // dimension holds each new name once; on a repeat the existing
                        // dimensionType entry is increased by DimType, because Hashtable.Add would
                        // throw on a duplicate key.
                        if (!dimension.Contains(NytDimension))
                        {

                            dimension.Add(NytDimension);
                            dimensionType.Add(NytDimension, DimType);
                        }
                        else
                        {
                            dimensionType[NytDimension] = (int)dimensionType[NytDimension] + DimType;
                        }
                    }
                }
                // Henter nyeste version af rapporterne
                Hashtable VersionTable = DMExecuteSQL(Const.SQL_DM_HENT_MAX_REPORT_VERSION);
                foreach (DictionaryEntry kvp in VersionTable)
                {

                    Hashtable Row = (Hashtable)kvp.Value;
                    string rapportID = Row["RapportID"].ToString();
                    string currentVersion = Row["CurrentVersion"].ToString();
                    // Hashtable.Add throws ArgumentException if the query returns the same
                    // RapportID twice.
                    maxVersion.Add(rapportID, currentVersion);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            // Henter andet dynamiske dimensioner for de rapporter der overholder ovenstående opsat krav
            foreach (string Plugin in new ArrayList(DynDims.Keys))
            {
                DynDims[Plugin] = LoadRapportDimensioner(Plugin);
            }
        }
        public Hashtable GetRolesUsers()
        {
            ExecuteSQL("");

            return new Hashtable();
        }
        /// <summary>
        /// Henter relateret Info fra plugin konfig fil
        /// </summary>
        /// <param name="InfoKey">Key der søges efter</param>
        /// <returns></returns>
        public string GetPluginInfo(string InfoKey)
        {
            string Info = "";
            return Info;
        }
        /// <summary>
        /// Metode til at kontrollere om pluginnet er installeret
        /// </summary>
        /// <param name="PluginID">plugin navn</param>
        /// <returns>True hvis pluginnet er installeret</returns>
        public bool CheckHasPlugin(string PluginID)
        {
            bool b = false;
            string SQLPluginVersion = Const.SQL_DM_HENT_PLUGIN_KONFIG;
            SQLPluginVersion = SQLPluginVersion.Replace("#PluginIdentityName#", PluginID);

            Hashtable myPluginVersionTable = DMExecuteSQL(SQLPluginVersion);
            // True only when the first row, looked up under key 0, has a PluginNavn column equal
            // to PluginID by exact, case-sensitive comparison; no rows or no such column gives
            // false.
            if (myPluginVersionTable != null && myPluginVersionTable.Count > 0 &&
                ((Hashtable)myPluginVersionTable[0]).ContainsKey("PluginNavn"))
            {
                b = ((Hashtable)myPluginVersionTable[0])["PluginNavn"].ToString() == PluginID;
            }
            return b;
        }

        /// <summary>
        /// Metode til at kontrollere om pluginnet er installeret
        /// </summary>
        /// <param name="PluginID">plugin navn</param>
        /// <param name="version">version</param>
        /// <returns>True hvis pluginnet er installeret</returns>
        public bool CheckHasPluginWithVersion(string PluginID, string version)
        {
            bool b = false;
            string SQLPluginVersion = Const.SQL_DM_HENT_PLUGIN_KONFIG;
            SQLPluginVersion = SQLPluginVersion.Replace("#PluginIdentityName#", PluginID);

            Hashtable myPluginVersionTable = DMExecuteSQL(SQLPluginVersion);
            if (myPluginVersionTable != null && myPluginVersionTable.Count > 0)
            {
                // Exact string comparison, so "1.0" against a stored "1.00" returns false.
                b = ((Hashtable)myPluginVersionTable[0])["Version"].ToString() == version;
            }
            return b;
        }

        /// <summary>
        /// Maps each dynamic dimension name to 0 when ErParentChild is true and 1 otherwise; empty
        /// names are skipped and for a repeated name the first row wins.
        /// </summary>
        public Hashtable LoadDimensionTyper()
        {
            string SQL = Const.SQL_HENT_LIST_DYNAMISKE_DIMENSIONER;
            Hashtable TempTable = DMExecuteSQL(SQL);
            Hashtable ret = new Hashtable();
            foreach (DictionaryEntry kvp in TempTable)
            {
                Hashtable Row = (Hashtable)kvp.Value;

                string Dim = Row["NytDimensionsNavn"].ToString();
                int DimType = (bool)Row["ErParentChild"] == true ? 0 : 1;
                if (!string.IsNullOrEmpty(Dim) && !ret.ContainsKey(Dim)) ret.Add(Dim, DimType);
            }
            return ret;
        }
        /// <summary>
        /// Returns the distinct, non-empty dimension names for one plugin in the order the query
        /// first returns them, with "1" given for the #SSRS# placeholder.
        /// </summary>
        public ArrayList LoadRapportDimensioner(string plugin)
        {
            string SQL = Const.SQL_HENT_LIST_DYNAMISKE_DIMENSIONER_FOR_RAPPORTER;
            SQL = Functions.AddSQLParameter(SQL, "#Plugin#", plugin);
            SQL = Functions.AddSQLParameter(SQL, "#SSRS#", "1");
            Hashtable TempTable = DMExecuteSQL(SQL);
            ArrayList ret = new ArrayList();
            foreach (DictionaryEntry kvp in TempTable)
            {
                Hashtable Row = (Hashtable)kvp.Value;

                string Dim = Row["NytDimensionsNavn"].ToString();

                if (!string.IsNullOrEmpty(Dim) && ret.IndexOf(Dim) == -1) ret.Add(Dim);
            }
            return ret;
        }

        /// <summary>
        /// SSRS konfiguration
        /// </summary>
        /// <param name="Info"> (FieldName, FieldValue)</param>
        public void LoadSSRSConfiguration(Hashtable Info)
        {
            string SQL = Const.SQL_HENT_SYSTEM_SSRS_INFO;
            Hashtable TempTable = DMExecuteSQL(SQL);
            foreach (DictionaryEntry kvp in TempTable)
            {
                Hashtable Row = (Hashtable)kvp.Value;
                string FieldName = Row["FieldName"].ToString();
                // A missing or null FieldValue is stored as an empty string, so later ToString
                // calls on Info entries do not fail.
                if (Row.ContainsKey("FieldValue") && Row["FieldValue"] != null)
                {
                    Info[FieldName] = Row["FieldValue"].ToString();
                }
                else
                {
                    Info[FieldName] = "";
                }


            }
            // Only the text "true", in any casing, triggers decryption; all three credential keys
            // must then be present, since a missing key yields null and ToString throws.
            if (Info.ContainsKey("SSRSUsingEncryption") && Info["SSRSUsingEncryption"].ToString().ToLower() == "true")
            {
                Info["SSRSBasicAuthUser"] = GARRORIOCrypt.DecryptString(Info["SSRSBasicAuthUser"].ToString(), "<DECRYPTION_KEY>");
                Info["SSRSBasicAuthPassword"] = GARRORIOCrypt.DecryptString(Info["SSRSBasicAuthPassword"].ToString(), "<DECRYPTION_KEY>");
                Info["SSRSBasicAuthDomain"] = GARRORIOCrypt.DecryptString(Info["SSRSBasicAuthDomain"].ToString(), "<DECRYPTION_KEY>");
            }
            // FrontEndServer takes precedence over tbxSSRSServerURL as the source of
            // cbxSSRSServerURL, and an existing cbxSSRSServerURL is never replaced; e.g.
            // FrontEndServer "A" with tbxSSRSServerURL "B" gives "A".
            if (!Info.ContainsKey("cbxSSRSServerURL") && Info.ContainsKey("FrontEndServer"))
            {
                if (Info.ContainsKey("FrontEndServer"))
                {
                    Info.Add("cbxSSRSServerURL", Info["FrontEndServer"]);
                }
                else
                {
                    Info["cbxSSRSServerURL"] = Info["FrontEndServer"];
                }
            }
            if (!Info.ContainsKey("cbxSSRSServerURL") && Info.ContainsKey("tbxSSRSServerURL")) Info.Add("cbxSSRSServerURL", Info["tbxSSRSServerURL"]);
            // FrontEndFolder, when present, always overrides tbxRaportFolder.
            if (Info.ContainsKey("FrontEndFolder"))
            {
                if (!Info.ContainsKey("tbxRaportFolder"))
                {
                    Info.Add("tbxRaportFolder", Info["FrontEndFolder"]);
                }
                else
                {
                    Info["tbxRaportFolder"] = Info["FrontEndFolder"];
                }
            }
        }
        /// <summary>
        /// SSAS konfiguration
        /// </summary>
        /// <param name="Info"> (FieldName, FieldValue)</param>
        public void LoadSSASConfiguration(Hashtable Info)
        {
            string SQL = Const.SQL_HENT_SYSTEM_SSAS_INFO;
            Hashtable TempTable = DMExecuteSQL(SQL);
            foreach (DictionaryEntry kvp in TempTable)
            {
                Hashtable Row = (Hashtable)kvp.Value;
                string FieldName = Row["FieldName"].ToString();
                if (Row.ContainsKey("FieldValue") && Row["FieldValue"] != null)
                {
                    Info[FieldName] = Row["FieldValue"].ToString();
                }
                else
                {
                    Info[FieldName] = "";
                }
            }

            if (!Info.ContainsKey("cbxSSRSServerURL") && Info.ContainsKey("tbxSSRSServerURL")) Info.Add("cbxSSRSServerURL", Info["tbxSSRSServerURL"]);
        }
        /// <summary>
        /// Beregner hvem der har adgang til rapporterne via windows login på dagbogsbrugerne
        /// </summary>
        /// <returns>Formatet Hashtable med nøgler i formatet Pluginnavn#Modulnavn med globale rapporter, samt med nøgler Pluginnavn#Modulnavn#RapporID for resterende lokale rapporter</returns>
        public Hashtable CalcWinUserAccess()
        {
            Hashtable ret = new Hashtable();
            // Joins users to modules through their roles, keeping non-deleted plugins that are not
            // DB-internal, non-deleted modules, and users flagged as Windows user or Windows
            // group; GROUP BY removes repeats, so a login appears once per key even when several
            // roles grant the same module.
            string SQLWinUser = "SELECT B.Login, P.PluginNavn, M.ModulNavn\r\n"
                + "FROM   dbo.System_Brugere AS B \r\n"
                + "INNER JOIN dbo.System_BrugerRoller AS BR \r\n"
                + "ON B.BrugerID = BR.BrugerID \r\n"
                + "INNER JOIN dbo.System_Roller AS R \r\n"
                + "ON BR.RolleID = R.RolleID \r\n"
                + "INNER JOIN dbo.System_RolleModuler AS RM \r\n"
                + "ON R.RolleID = RM.RolleID \r\n"
                + "INNER JOIN dbo.System_Moduler AS M \r\n"
                + "ON RM.ModulID = M.ModulID\r\n"
                + "INNER JOIN System_Plugins P \r\n"
                + "ON M.PluginID=P.PluginID\r\n"
                + "WHERE P.ErSlettet=0 \r\n"
                + "and P.ErDBInternt=0 \r\n"
                + "and M.ErSlettet=0\r\n"
                + "and (B.ErWindowsBruger=1 or B.ErWindowsGruppe=1) \r\n"
                + "group by B.Login, P.PluginNavn, M.ModulNavn\r\n";
            Hashtable myWinUsersTable = DMExecuteSQL(SQLWinUser);
            foreach (DictionaryEntry kvp in myWinUsersTable)
            {
                Hashtable row = (Hashtable)kvp.Value;
                // Rows without a login are skipped.
                if (row.ContainsKey("Login") && row["Login"] != null)
                {
                    string key = row["PluginNavn"].ToString() + "#" + row["ModulNavn"].ToString();
                    if (!ret.ContainsKey(key)) ret.Add(key, new ArrayList());
                    ((ArrayList)ret[key]).Add(row["Login"].ToString());
                }
            }
            return ret;
        }
        /// <summary>
        /// Connects without a login name or password; the three constructors differ only in how
        /// SQLServerInfo is built and whether database names reach GetSQLServer.
        /// </summary>
        public SQLHelper(string serverName)
        {
            _dbHelper = new SQL2000ServerHelper();

            _serverInfo = new SQLServerInfo(serverName);
            _server = _dbHelper.GetSQLServer(_serverInfo);
        }
        public SQLHelper(string serverName, string loginName, string loginPassword)
        {
            _dbHelper = new SQL2000ServerHelper();

            _serverInfo = new SQLServerInfo(serverName, loginName, loginPassword);
            _server = _dbHelper.GetSQLServer(_serverInfo);
        }
        public SQLHelper(string serverName, string loginName, string loginPassword, string DatabaseNameEDV, string DatabaseNameDM)
        {
            _dbHelper = new SQL2000ServerHelper();

            // The login name and password are passed on here when given, as in the three-argument
            // constructor; a Windows login gives none.
            _serverInfo = String.IsNullOrEmpty(loginName) ? new SQLServerInfo(serverName) : new SQLServerInfo(serverName, loginName, loginPassword);
            // The two database names go to GetSQLServer here; the other constructors call it
            // without them.
            _server = _dbHelper.GetSQLServer(_serverInfo, DatabaseNameEDV, DatabaseNameDM);
        }

        /// <summary>
        /// Runs SQL against _server's DatabaseDM; EDVExecuteSQL and ExecuteSQL below do the same
        /// against DatabaseEDV and DatabaseMaster.
        /// </summary>
        public Hashtable DMExecuteSQL(string SQL)
        {            

            return _server.DatabaseDM.ExecuteWithResults(SQL);
        }
        public Hashtable EDVExecuteSQL(string SQL)
        {            

            return _server.DatabaseEDV.ExecuteWithResults(SQL);
        }
        public Hashtable ExecuteSQL(string SQL)
        {            

            return _server.DatabaseMaster.ExecuteWithResults(SQL);
        }
    }

    /// <summary>
    /// Helper without state for extracting report packages; the constructor does nothing.
    /// </summary>
    public class SSRSFiles
    {
        public SSRSFiles()
        {
        }
        /// <summary>
        /// fullfileName is path to raport zip file
        /// </summary>
        /// <param name="fullfileName"></param>
        public void doUnzip(string fullfileName, String unzipFolder)
        {
            DirectoryInfo dir = new DirectoryInfo(unzipFolder);
            FileInfo inFile = new FileInfo(fullfileName);
            if (inFile.Exists)
            {
                // delete all zip files
                foreach (FileInfo file in dir.GetFiles("*.zip"))
                {
                    // Attributes are reset to Normal so read-only zips can be deleted; removing
                    // stale zips first means the second pass only sees zips from this package.
                    // Every other zip there is deleted, even when the package lies in another
                    // folder.
                    File.SetAttributes(file.FullName, FileAttributes.Normal);
                    if (file.FullName != fullfileName) file.Delete();
                }
                // unzipping first file
                Unzip(fullfileName, unzipFolder);
                // unzipping other files
                foreach (FileInfo file in dir.GetFiles("*.zip"))
                {
                    // Case-insensitive so the package itself is not extracted a second time.
                    if (file.FullName.ToLower() != fullfileName.ToLower())
                        Unzip(file.FullName, unzipFolder);
                }
            }
            else
            {
                // When the package is missing, an exception is thrown to the caller.
                Exception ex = new Exception("Kunne ikke finde rapport pakken: " + fullfileName);
                throw ex;
            }
        }
        /// <summary>
        /// Extracts every entry of one archive into unzipFolder, overwriting existing files; an
        /// error on one entry is swallowed so the rest still extract.
        /// </summary>
        private void Unzip(string fullfileName, string unzipFolder)
        {
            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(fullfileName))
                {
                    // Resolves the target to an absolute path ending in a separator, e.g. "C:\out"
                    // becomes "C:\out\", so the prefix test below cannot match a sibling such as
                    // "C:\output".
                    string baseFolder = Path.GetFullPath(Path.Combine(unzipFolder, "."));
                    if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        baseFolder += Path.DirectorySeparatorChar;
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        try
                        {
                            string destination = Path.GetFullPath(Path.Combine(unzipFolder, entry.FullName));
                            // Entries that resolve outside the target folder are skipped; e.g.
                            // "..\x.rdl" resolves to "C:\x.rdl" and is not written.
                            if (!destination.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                                continue;
                            // sikrer at alle directories til fil er oprettet
                            FileInfo fInfo = new FileInfo(destination);
                            // Creates missing folders on the entry's path. A folder entry such as
                            // "sub/" gets its folder created here, then ExtractToFile fails on it
                            // and that error is ignored.
                            if (!fInfo.Directory.Exists) fInfo.Directory.Create();
                            entry.ExtractToFile(destination, true);
                        }
                        catch (Exception)
                        { }
                    }
                }
            }
            catch (Exception unz)
            {
                // Errors while opening the archive are wrapped and thrown, so the caller is
                // told that extraction failed.
                Exception ex = new Exception("Fejl i forbindelse med unzipning: " + unz.Message, unz);
                throw ex;
            }
        }
    }
}
