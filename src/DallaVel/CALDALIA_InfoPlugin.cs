/*
 * Keeps a wizard plugin's front-end settings in data warehouse tables and reads them back. The
 * load methods run only when the plugin was chosen in the last wizard run and a DM database is
 * connected. They fill the plugin info with stored key/value pairs, the front-end server and
 * package, and the dynamic dimension lists. PostInfoProcess writes every plugin info key back
 * inside one named transaction, and other helpers record front-end packages, copy logo files
 * between disk and database, and flag dynamic dimensions. FrontEndID chooses between the SSAS and
 * SSRS statements, and the protected properties hold the SQL text, skip lists and transaction name
 * these methods read.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.IO;

using GARRORIO.Framework.Interface;

using GARRORIO.Common;
using GARRORIO.Common.Exceptions;

using GARRORIO.Framework.Classes;

namespace DallaVel
{
    /// <summary>
    /// Abstract base: derived classes must implement GrantAccessToServiceAccount and can override
    /// the virtual load, save and version-check methods.
    /// </summary>
    public abstract class CALDALIA_InfoPlugin : CALDALIA_Plugin
    {
        protected const string ServiceBrugerNavnFlag = "ServiceBrugerNavn";

        //State Properties
        protected string SQLFixMissingUnselectedInfo { get; set; }
        /// <summary>
        /// Query run by LoadInfoConfiguration; each result row needs a FieldName column and may
        /// carry a FieldValue column.
        /// </summary>
        protected string SQLGetInfo { get; set; }
        /// <summary>
        /// Field names that LoadInfoConfiguration ignores, so those plugin info entries are left as
        /// they were.
        /// </summary>
        protected List<string> SkipWordList { get; set; }
        protected string SecurityEntity { get; set; }
        /// <summary>
        /// Name passed to BeginTransaction, CommitTransaction and RollbackTransaction in
        /// PostInfoProcess, so all three calls must see the same value.
        /// </summary>
        protected string PostProcessingTransactionName { get; set; }
        /// <summary>
        /// Compared with "SSAS" and "SSRS" to pick statements; each method treats values other than
        /// the one it tests in its own way.
        /// </summary>
        protected string FrontEndID { get; set; }
        /// <summary>
        /// Plugin info keys that PostInfoProcess does not write to the database.
        /// </summary>
        protected List<string> SkipKeys { get; set; }
        /// <summary>
        /// Dimension names with no plugin, filled by LoadDynamiskeDimensioner and used by
        /// SaveDynamiskeDimensioner to decide each dimension's flag.
        /// </summary>
        protected List<string> DimensionList { get; set; }
        /// <summary>
        /// Integer per name in DimensionList, added in the same step so both always hold the same
        /// names.
        /// </summary>
        protected Dictionary<string, int> DimensionType { get; set; }
        /// <summary>
        /// Dimension names per plugin name, filled by LoadDynamiskeDimensioner.
        /// </summary>
        protected Dictionary<string, List<string>> DimensionListPlugin { get; set; }

        //Contructor
        public CALDALIA_InfoPlugin (GARRORIOPluginInfo thisPluginInfo, GARRORIOState state)
            : base(thisPluginInfo,state)
        {
            // The collections are created here so the load methods can add to them without null
            // checks; the SQL strings and FrontEndID stay null until set.
            DimensionList = new List<string>();
            DimensionType = new Dictionary<string, int>();

            DimensionListPlugin = new Dictionary<string, List<string>>();
            SkipKeys = new List<string>();
            SkipWordList = new List<string>();
        }

        /// <summary>
        /// PostInfoProcess calls this first and outside its try block, so an exception here
        /// propagates and no transaction is started.
        /// </summary>
        public abstract void GrantAccessToServiceAccount();

        //Methods
        public virtual void LoadInfoConfiguration()
        {
            // Nothing is loaded unless the plugin was chosen in the last wizard run; then the
            // plugin info keeps its current values.
            if (_pluginInfo.ChosenInLastWizardRun)
            {
                if (SQLServer.DatabaseDM != null)
                {

                    string sqlStatement = SQLGetInfo;

                    Hashtable rows;
                    try
                    {
                        // Any failure of the query is swallowed and treated as zero rows, so the
                        // plugin info is left unchanged.
                        rows = SQLServer.DatabaseDM.ExecuteWithResults(sqlStatement);
                    }
                    catch (System.Exception)
                    {
                        rows = new Hashtable();
                    }

                    foreach (DictionaryEntry row in rows)
                    {
                        Hashtable htColumns = (Hashtable)row.Value;

                        string FieldName = htColumns["FieldName"].ToString();

                        if (!SkipWordList.Contains(FieldName))
                        {


                            if (htColumns.ContainsKey("FieldValue") && htColumns["FieldValue"] != null)
                            {
                                // A missing or null FieldValue becomes an empty string instead, so
                                // every loaded field name ends up with a string value.
                                _pluginInfo[FieldName] = htColumns["FieldValue"].ToString();

                                // Sikre at der ikke opstår hybrider med både krypteret og den faktiske password gemt flere steder
                                if (FieldName.StartsWith("StoredEncrypted") && !_pluginInfo[FieldName].ToLower().StartsWith("encrypted:"))
                                    _pluginInfo[FieldName] = "Encrypted:" + GARRORIOCrypt.EncryptString(_pluginInfo[FieldName], "STORED_ACCOUNT_KEY_PLACEHOLDER");
                            }
                            else
                            {
                                _pluginInfo[FieldName] = "";
                            }
                        }


                    }
                }
            }
        }

        protected string GetDimensionsDataType()
        {
            // INT is the default returned when the flag lookup fails.
            string type = "INT";

            try
            {
                bool? flag;
                // The type is written through the out parameter, so if GetFlagEDV throws after
                // assigning it, that value is returned rather than INT.
                SQLServer.GetFlagEDV("Dimensionsdatatype", out type, out flag);
            }
            catch (Exception ex)
            {
                // The failure is only logged, and the caller still gets a type string.
                ExceptionLogging.Log(ex);
            }

            return type;
        }

       

        /// <summary>
        /// Replaces all stored info for the current front end with the plugin info: one delete
        /// followed by one insert per key, committed together or rolled back together.
        /// </summary>
        public virtual void PostInfoProcess()
        {

            GrantAccessToServiceAccount();

            try
            {
                
                SQLServer.BeginTransaction(PostProcessingTransactionName);

                // Progress messages go to the plugin manager before each statement is executed.
                PluginManager_PluginMessage(2, PostProcessingTransactionName);

                string sqlStatement = "";

                // Any FrontEndID other than "SSAS", null included, uses the SSRS delete and insert
                // statements.
                if (FrontEndID == "SSAS")
                {
                    sqlStatement = Const.SQL_DELETE_SYSTEM_SSAS_INFO;
                }
                else
                {
                    sqlStatement = Const.SQL_DELETE_SYSTEM_SSRS_INFO;
                }

                PluginManager_PluginMessage(3, sqlStatement);

                // The old rows are deleted inside the transaction, so a later failed insert rolls
                // the delete back as well.
                SQLServer.DatabaseDM.ExecuteImmediate(sqlStatement);


                foreach (string key in _pluginInfo.Keys)
                {
                    if (!SkipKeys.Contains(key))
                    {
                        // Each value is trimmed and NUL characters are removed before it is
                        // encrypted or escaped.
                        string val = _pluginInfo[key].Trim();
                        // Fjerne tegn, som kan fremkalde SQL fejl
                        val = val.Replace("\0", "");

                        if (FrontEndID == "SSAS")
                        {
                            sqlStatement = Const.SQL_INSERT_SYSTEM_SSAS_INFO;
                        }
                      
                        else
                        {
                            // SSRS og SSRS Basic
                            sqlStatement = Const.SQL_INSERT_SYSTEM_SSRS_INFO;
                        }

                        // SSRSBasic values are encrypted before the escaping below, so the
                        // encrypted text holds the value as entered.
                        if (key.StartsWith("SSRSBasic"))
                            val = GARRORIOCrypt.EncryptString(val, "BASIC_SSRS_KEY_PLACEHOLDER");

                        // Sikre at der ikke opstår hybrider med både krypteret og den faktiske password gemt flere steder
                        if (key.StartsWith("StoredEncrypted") && !val.ToLower().StartsWith("encrypted:"))
                            val = "Encrypted:" + GARRORIOCrypt.EncryptString(val, "STORED_ACCOUNT_KEY_PLACEHOLDER");

                        // Apostrophes are doubled and each CRLF becomes a string concatenation, so
                        // "a'b\r\nc" turns into a''b' + char(13) + char(10) + 'c inside the SQL
                        // literal.
                        val = val.Replace("'", "''");
                        val = val.Replace("\r\n", "' + char(13) + char(10) + '");

                        // Both placeholders are filled after the statement is chosen again for
                        // each key, so no key sees the values of the key before it.
                        sqlStatement = Functions.AddSQLParameter(sqlStatement, "#Noegle#", key);
                        sqlStatement = Functions.AddSQLParameter(sqlStatement, "#Vaerdi#", val);

                        PluginManager_PluginMessage(3, sqlStatement);
                        SQLServer.DatabaseDM.ExecuteImmediate(sqlStatement);

                    }
                }

                // The commit is reached only if every insert succeeded.
                SQLServer.CommitTransaction(PostProcessingTransactionName);
            }
            catch (System.Exception ex)
            {
                // Any exception is logged and reported, the transaction is rolled back, and the
                // post-process result is marked failed with the exception attached; nothing is
                // rethrown.
                ExceptionLogging.Log(ex);
                PluginManager_PluginMessage(3, ex.Message);
                SQLServer.RollbackTransaction(PostProcessingTransactionName);

                ((GARRORIORunResult)_postProcessResult).Exceptions.Add(ex);
                ((GARRORIORunResult)_postProcessResult).RunSucceeded = false;
            }


        }

        /// <summary>
        /// Clears the stored front-end information for the current FrontEndID.
        /// </summary>
        protected void ResetFrontEndInfo(ISQLDatabase db)
        {
            try
            {
                string sqlStatement = Const.SQL_NULSTIL_FRONT_END_INFO;
                sqlStatement = Functions.AddSQLParameter(sqlStatement, "#FrontEnd#", FrontEndID);
                db.ExecuteImmediate(sqlStatement);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a FatalSystemException that keeps the original as its
                // inner exception.
                throw new GARRORIO.Common.Exceptions.FatalSystemException("Kunne ikke nulstille informationerne vedr. FrontEnd", ex);
            }
        }
        /// <summary>
        /// Overload without a folder; it passes an empty folder, which is used only when FrontEndID
        /// is "SSRS".
        /// </summary>
        protected int SaveFrontEndInfo(ISQLDatabase db, string Server, string Type, string Pakke, string Version)
        {
            return SaveFrontEndInfo(db, Server, Type, Pakke, "", Version);
        }

        /// <summary>
        /// Records a front-end server and package and returns the FrontEndPakkeID that the
        /// statement's result reports.
        /// </summary>
        protected int SaveFrontEndInfo(ISQLDatabase db, string Server, string Type, string Pakke, string Folder, string Version)
        {

            string sqlStatement = Const.SQL_GEM_FRONT_END_SERVER;

            // Only "SSRS" uses the server statement that takes a folder; every other FrontEndID
            // uses the general statement, and the folder is ignored.
            if (FrontEndID == "SSRS")
            {
                sqlStatement = Const.SQL_GEM_SSRS_SERVER;
                sqlStatement = Functions.AddSQLParameter(sqlStatement, "#Folder#", Folder);
            }

            sqlStatement = Functions.AddSQLParameter(sqlStatement, "#FrontEndServer#", Server);
            sqlStatement = Functions.AddSQLParameter(sqlStatement, "#FrontEnd#", Type);
            sqlStatement = Functions.AddSQLParameter(sqlStatement, "#FrontEndPakke#", Pakke);
            sqlStatement = Functions.AddSQLParameter(sqlStatement, "#FrontEndPakkeVersion#", Version);

            // The entry under key 0 of the result is taken as the single row that holds the id.
            Hashtable htResult = (Hashtable)db.ExecuteWithResults(sqlStatement)[0];

            return Functions.GetHashTableValueAsInt(htResult, "FrontEndPakkeID");
        }

        /// <summary>
        /// Accepts major version 9 and above, so 8 returns false and 9 returns true; derived
        /// classes can override it.
        /// </summary>
        public virtual bool CheckServerMajorVersion(int serverMajorVersion)
        {
            return serverMajorVersion > 8;
        }

        /// <summary>
        /// Reads a file from the Logo folder under the application start path and inserts or
        /// updates it in System_SSRS_Logo under its file name; returns the ExecuteNonQuery count.
        /// </summary>
        protected int SaveLogoInDB(string logoFileName)
        {
           
            string logoFile = Path.Combine(Path.Combine(System.Windows.Forms.Application.StartupPath, "Logo"), logoFileName);
            FileInfo file = new FileInfo(logoFile);
            // A missing file makes this FileStream constructor throw, and nothing is written to
            // the database.
            FileStream stream = new FileStream(logoFile, FileMode.Open, FileAccess.Read, FileShare.Read);
            // Convert.ToInt32 throws OverflowException for a file longer than int.MaxValue bytes.
            byte[] data = new byte[Convert.ToInt32(file.Length)];
            stream.Read(data, 0, Convert.ToInt32(file.Length));
            stream.Close();

            string connectionString = "";

            IDataWarehouseInfo GARRORIODataWarehouseInfo = _stateController.DataWarehouseInfo;

            // With integrated security, Windows authentication is used; otherwise the stored login
            // name and password go into the connection string.
            if (GARRORIODataWarehouseInfo.ServerInfo.IntegratedSecurity)
                connectionString = "Data Source=" + GARRORIODataWarehouseInfo.ServerInfo.ServerName + ";Initial Catalog=" + GARRORIODataWarehouseInfo.DataWarehouseDMName + ";Integrated Security=SSPI;";
            else
                connectionString = "Data Source=" + GARRORIODataWarehouseInfo.ServerInfo.ServerName + ";Initial Catalog=" + GARRORIODataWarehouseInfo.DataWarehouseDMName + ";User Id=" + GARRORIODataWarehouseInfo.ServerInfo.LoginName + ";Password=" + GARRORIODataWarehouseInfo.ServerInfo.LoginPassword + ";";

            SqlConnection cn = new SqlConnection(connectionString);
            SqlCommand cmd = new SqlCommand();

            cmd.Connection = cn;

       

            cn.Open();

            // The command was just created and has no parameters, so this branch always runs and
            // sets the upsert text and both parameters.
            if (cmd.Parameters.Count == 0)
            {
                cmd.CommandText = @"
IF EXISTS(SELECT 1 from System_SSRS_Logo where LogoFilnavn=@LogoFilename)
BEGIN
	UPDATE System_SSRS_Logo SET Logo=@Logo WHERE LogoFilnavn=@LogoFilename
END
ELSE
BEGIN
	INSERT INTO System_SSRS_Logo(LogoFilnavn, Logo) values (@LogoFilename, @Logo)
END
";
                cmd.Parameters.Add("@LogoFilename", SqlDbType.VarChar, 256);
                // The logo bytes go in as an Image parameter, and the file name as a VarChar of at
                // most 256 characters.
                cmd.Parameters.Add("@Logo", System.Data.SqlDbType.Image);
            }

            cmd.Parameters["@LogoFilename"].Value = logoFileName;
            cmd.Parameters["@Logo"].Value = data;

            int i = cmd.ExecuteNonQuery();
            cn.Close();

            return i;
            
        }

        /// <summary>
        /// Restores a logo file from System_SSRS_Logo into the Logo folder, but only when no file
        /// of that name exists yet.
        /// </summary>
        protected void LoadLogoFromDB(string logoFileName)
        {

            string logoFile = Path.Combine(System.Windows.Forms.Application.StartupPath, "Logo");
            logoFile = Path.Combine(logoFile, logoFileName);

            string connectionString = "";

            IDataWarehouseInfo GARRORIODataWarehouseInfo = _stateController.DataWarehouseInfo;

            if (GARRORIODataWarehouseInfo.ServerInfo.IntegratedSecurity)
                connectionString = "Data Source=" + GARRORIODataWarehouseInfo.ServerInfo.ServerName + ";Initial Catalog=" + GARRORIODataWarehouseInfo.DataWarehouseDMName + ";Integrated Security=SSPI;";
            else
                connectionString = "Data Source=" + GARRORIODataWarehouseInfo.ServerInfo.ServerName + ";Initial Catalog=" + GARRORIODataWarehouseInfo.DataWarehouseDMName + ";User Id=" + GARRORIODataWarehouseInfo.ServerInfo.LoginName + ";Password=" + GARRORIODataWarehouseInfo.ServerInfo.LoginPassword + ";";

            // An existing file is kept as it is and the database is not read.
            if (!File.Exists(logoFile))
            {
                SqlConnection cn = new SqlConnection(connectionString);
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = cn;

                
                cmd.CommandText = "SELECT Logo FROM System_SSRS_Logo WHERE LogoFilnavn = @LogoFileName";
                cmd.Parameters.Add("@LogoFileName", SqlDbType.VarChar, 256);
                cmd.Parameters["@LogoFileName"].Value = logoFileName;

                try
                {
                    cn.Open();
                    // ExecuteScalar gives null when no row matches and DBNull when Logo is NULL;
                    // the as cast turns both into null, which selects the default logo below.
                    byte[] data = cmd.ExecuteScalar() as byte[];
                    cn.Close();

                    if (data != null)
                    {
                        // CreateNew creates the file only because the existence check above found
                        // none; a file created in between makes this throw IOException.
                        FileStream fs = new FileStream(logoFile, FileMode.CreateNew, FileAccess.Write);
                        fs.Write(data, 0, data.Length);
                        fs.Flush();
                        fs.Close();
                    }
                    else
                    {
                        // When no bytes are found, the logo path setting is pointed at the default
                        // logo file in the Logo folder.
                        _pluginInfo["tbxLogoFilePath"] = Path.Combine(Path.Combine(System.Windows.Forms.Application.StartupPath, "Logo"), "Galdeno_Logo.jpg");
                    }
                }
                catch (System.Data.SqlClient.SqlException)
                {   // Indsæt LDM logo som nød-logo hvis noget går galt.
                    // Only SqlException falls back to the default logo; file write errors
                    // propagate to the caller.
                    _pluginInfo["tbxLogoFilePath"] = Path.Combine(Path.Combine(System.Windows.Forms.Application.StartupPath, "Logo"), "Galdeno_Logo.jpg");
                }
            }
        }
        
        /// <summary>
        /// Reads the saved front-end server and package for the current FrontEndID into the plugin
        /// info.
        /// </summary>
        protected void LoadFrontEndInfo()
        {
            // Kommer frem til her i den sidste gennemløb hvis dette simple plugin var valgt
            if (_pluginInfo.ChosenInLastWizardRun)
            {
                if (SQLServer.DatabaseDM != null)
                {

                    // FrontEndID is quoted with its apostrophes doubled, and null is sent as an
                    // empty string.
                    string sqlStatement = "[dbo].[System_HentFrontEnd] @FrontEnd = '" + (FrontEndID ?? "").Replace("'", "''") + "'";

                    Hashtable rows;
                    try
                    {
                        // A failing call is treated as zero rows, so nothing is added.
                        rows = SQLServer.DatabaseDM.ExecuteWithResults(sqlStatement);
                    }
                    catch (System.Exception)
                    {
                        rows = new Hashtable();
                    }

                    foreach (DictionaryEntry row in rows)
                    {
                        Hashtable htColumns = (Hashtable)row.Value;

                        // Each column is added only when the row has it; with several rows,
                        // AddInfoData is called once for each of them.
                        if (htColumns.ContainsKey("FrontEndServer"))
                        {
                            string frontEndServer = htColumns["FrontEndServer"].ToString();
                            PluginInfo.AddInfoData("FrontEndServer", frontEndServer);
                        }

                        if (htColumns.ContainsKey("FrontEndPakke"))
                        {
                            
                            string frontEndPakke = htColumns["FrontEndPakke"].ToString();
                            PluginInfo.AddInfoData("FrontEndPakke", frontEndPakke);
                            
                        }
                    }


                }
            }
        }




        /// <summary>
        /// Fills DimensionList and DimensionType with dimensions that have no plugin, and
        /// DimensionListPlugin with the dimensions for each plugin, for the current front end.
        /// </summary>
        public void LoadDynamiskeDimensioner()
        {

            // Kommer frem til her i den sidste gennemløb hvis dette simple plugin var valgt
            if (_pluginInfo.ChosenInLastWizardRun)
            {
                if (SQLServer.DatabaseDM != null)
                {

                    string sqlStatement = Const.SQL_EDV_HENT_DIMENSION_MAPNING;

                    Hashtable rows;
                    // The dimension mapping is read from the EDV database, while the dimension
                    // lists below are read from DM.
                    rows = SQLServer.DatabaseEDV.ExecuteWithResults(sqlStatement);
                    
                    // Holds each distinct non-empty plugin name from the mapping, in the order
                    // first seen.
                    List<string> pluginList = new List<string>();
                    foreach (DictionaryEntry row in rows)
                    {
                        Hashtable htColumns = (Hashtable)row.Value;

                        // Hver selvstændig plugin
                        string pluginNavn = htColumns["PluginNavn"].ToString();
                        if (!string.IsNullOrEmpty(pluginNavn))
                        {
                            if (!pluginList.Contains(pluginNavn))
                                pluginList.Add(pluginNavn);
                        }
                    }

                    // Find alle dynamiske dimensioner - uddefineret plugin. 
                    if (FrontEndID == "SSRS")
                    {
                        sqlStatement = Const.SQL_HENT_LIST_DYNAMISKE_DIMENSIONER_FOR_RAPPORTER;
                        sqlStatement = Functions.AddSQLParameterBoolean(sqlStatement, "#SSRS#", true);
                        sqlStatement = Functions.AddSQLParameterObject(sqlStatement, "#Plugin#", null);
                    }

                    else if (FrontEndID == "SSAS")
                    {
                        sqlStatement = Const.SQL_HENT_LIST_DYNAMISKE_DIMENSIONER_FOR_KUBER;
                        sqlStatement = Functions.AddSQLParameterBoolean(sqlStatement, "#SSAS#", true);
                        sqlStatement = Functions.AddSQLParameterObject(sqlStatement, "#Plugin#", null);
                    }
                    // Removes the literal text @Plugin='', if the statement contains it, so the
                    // call is sent without that argument.
                    sqlStatement = sqlStatement.Replace("@Plugin='',", "");
                    rows = SQLServer.DatabaseDM.ExecuteWithResults(sqlStatement);
                    foreach (DictionaryEntry row in rows)
                    {
                        Hashtable htColumns = (Hashtable)row.Value;

                        string nytDimensionsNavn = htColumns["NytDimensionsNavn"].ToString();
                        int erParentChild = (bool)htColumns["ErParentChild"] ? 0 : 1;

                        if (!String.IsNullOrEmpty(nytDimensionsNavn))
                        {
                            // A name seen again keeps its first entry, so DimensionType.Add never
                            // meets a duplicate key.
                            if (!DimensionList.Contains(nytDimensionsNavn))
                            {
                                DimensionList.Add(nytDimensionsNavn);
                                DimensionType.Add(nytDimensionsNavn, erParentChild);
                            }
                        }
                    }
                    // Find alle dynamiske dimensioner - plugin bestemte
                    foreach (string Plugin in pluginList)
                    {

                        // Dictionary.Add throws on a plugin name already present, so a second call
                        // on the same instance fails here unless DimensionListPlugin is cleared
                        // first.
                        DimensionListPlugin.Add(Plugin, new List<string>());
                        List<string> pList = DimensionListPlugin[Plugin];

                        if (FrontEndID == "SSRS")
                        {

                            sqlStatement = Const.SQL_HENT_LIST_DYNAMISKE_DIMENSIONER_FOR_RAPPORTER;
                            sqlStatement = Functions.AddSQLParameter(sqlStatement, "#Plugin#", Plugin);
                            sqlStatement = Functions.AddSQLParameterBoolean(sqlStatement, "#SSRS#", true);

                        }

                        else if (FrontEndID == "SSAS")
                        {
                            sqlStatement = Const.SQL_HENT_LIST_DYNAMISKE_DIMENSIONER_FOR_KUBER;
                            sqlStatement = Functions.AddSQLParameter(sqlStatement, "#Plugin#", Plugin);
                            sqlStatement = Functions.AddSQLParameterBoolean(sqlStatement, "#SSAS#", true);
                        }


                        rows = SQLServer.DatabaseDM.ExecuteWithResults(sqlStatement);
                        foreach (DictionaryEntry row in rows)
                        {
                            Hashtable htColumns = (Hashtable)row.Value;

                            string nytDimensionsNavn = htColumns["NytDimensionsNavn"].ToString();

                            // Empty names and repeats are skipped, so each plugin's list holds
                            // distinct non-empty names.
                            if (!String.IsNullOrEmpty(nytDimensionsNavn))
                            {
                                if (!pList.Contains(nytDimensionsNavn))
                                {
                                    pList.Add(nytDimensionsNavn);
                                }
                            }
                        }
                    }



                }
            }
        }

        /// <summary>
        /// Sends one update per name in AllDimensions and marks it as selected exactly when
        /// DimensionList contains it.
        /// </summary>
        protected void SaveDynamiskeDimensioner(List<string> AllDimensions)
        {
            if (SQLServer.DatabaseDM != null)
            {
                // The whole loop is inside the try block, so the first failing update ends it
                // without any report, and the dimensions after it are not updated.
                try
                {
                    foreach (string dim in AllDimensions)
                    {
                        string sqlStatement = "";


                        // "SSRS" sets the reports flag; every other FrontEndID sets the cubes
                        // flag.
                        if (FrontEndID == "SSRS")
                        {
                            sqlStatement = Const.SQL_OPDATER_SSRS_DYNAMISKE_DIMENSIONER;
                            sqlStatement = Functions.AddSQLParameter(sqlStatement, "#Dimensionsnavn#", dim);
                            sqlStatement = Functions.AddSQLParameterBoolean(sqlStatement, "#ErTilValgtRapporter#", DimensionList.Contains(dim));
                        }
                        else
                        {
                            sqlStatement = Const.SQL_OPDATER_SSAS_DYNAMISKE_DIMENSIONER;
                            sqlStatement = Functions.AddSQLParameter(sqlStatement, "#Dimensionsnavn#", dim);
                            sqlStatement = Functions.AddSQLParameterBoolean(sqlStatement, "#ErTilValgtKuber#", DimensionList.Contains(dim));
                        }



                        SQLServer.DatabaseDM.ExecuteImmediate(sqlStatement);
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }
          
    }
}
