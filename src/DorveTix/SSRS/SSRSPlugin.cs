/*
 * Adds SQL Server Reporting Services support to the host's plugin framework. The constructor
 * builds one report-service helper from the plugin settings, creates the SSRS folder under the
 * application base directory and gives that helper to the two dialogs it registers.
 * LoadConfiguration restores dimensions, info settings and the logo file from the data warehouse,
 * but only when the plugin was chosen in the previous wizard run. PostProcess runs the base pass,
 * grants the configured service account a role on the report root folder, then saves the front-end
 * record, the dynamic dimensions and the logo row. Failures in these steps are logged and recorded
 * in the shared post-process result rather than thrown, and logo bytes move between the Logo
 * folder under the startup path and the System_SSRS_Logo table.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Reflection;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web.Services.Protocols;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Win32;

using GARRORIO;
using GARRORIO.Framework;
using GARRORIO.Framework.Classes;
using GARRORIO.Common;
using GARRORIO.Framework.Interface;
using System.Data.SqlClient;

namespace DorveTix.SSRS
{
    public class SSRSPlugin : DallaVel.CALDALIA_InfoPlugin
    {
        #region Fields

        /// <summary>
        /// Points at SSRSConfig.xml with the same startup folder and SSRS subfolder parts used for
        /// _SSRSfolder; created once in the constructor and handed to the setup dialog.
        /// </summary>
        private SSRSConfigXMLHelper _configXMLHelper;
        /// <summary>
        /// Both dialogs get this instance when the constructor runs, so assigning a new helper
        /// through the property later does not reach the dialogs.
        /// </summary>
        private ReportServiceHelper _reportServiceHelper;
        /// <summary>
        /// Filled from the FrontEndFolder setting during PostProcess and saved as the front-end
        /// root folder.
        /// </summary>
        private string _RootFolder;
        private string _ExecutingAssemblyPath = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName;
        private string _StartUpFolder = AppDomain.CurrentDomain.BaseDirectory;
        private string _SSRSPath = "SSRS";
        private string _SSRSfolder = "";

        #endregion

        #region Properties

        public ReportServiceHelper reportServiceHelper
        {
            get { return _reportServiceHelper; }
            set { _reportServiceHelper = value; }
        }

        #endregion

        #region Constructors

        public SSRSPlugin(GARRORIOPluginInfo thisPluginInfo, GARRORIOState state)
            : base(thisPluginInfo, state)
        {
            // For a base directory of C:\App\ this gives C:\App\SSRS.
            _SSRSfolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _SSRSPath);

            FrontEndID = "SSRS";

            SQLGetInfo = Const.SQL_HENT_SYSTEM_SSRS_INFO; //Henter fra DW

            DirectoryInfo _SSRSFolderInfo = new DirectoryInfo(_SSRSfolder);

            // The folder is created up front, so a first run on a new machine still has the SSRS
            // subfolder in place.
            if (!_SSRSFolderInfo.Exists)
            {
                _SSRSFolderInfo.Create();
            }

            // Basic authentication is used only when all four keys exist and the mode is "basic"
            // in any letter case; if any credential key is missing, the parameterless helper is
            // used even when the mode says basic.
            if (_pluginInfo.ConstainsKey("SSRSAuthentication")
                    && _pluginInfo.ConstainsKey("SSRSBasicAuthUser")
                    && _pluginInfo.ConstainsKey("SSRSBasicAuthPassword")
                    && _pluginInfo.ConstainsKey("SSRSBasicAuthDomain")
                    && _pluginInfo["SSRSAuthentication"].ToLower() == "basic")
            {
                string username = _pluginInfo["SSRSBasicAuthUser"];
                string password = _pluginInfo["SSRSBasicAuthPassword"];
                string domain = _pluginInfo["SSRSBasicAuthDomain"];
                this.reportServiceHelper = new ReportServiceHelper(username, password, domain);
            }
            else
            {
                this.reportServiceHelper = new ReportServiceHelper();
            }

            /* Skal ikke gemmes i konfigurationsdatabasen */
            this.SkipWordList.Add("SSRSBasicAuthUser");
            this.SkipWordList.Add("SSRSBasicAuthPassword");
            this.SkipWordList.Add("SSRSBasicAuthDomain");



            // The dialog's helper is set right after construction, so it reaches the report server
            // with the credentials chosen above.
            SSRSDialog _ssrsDialog = new SSRSDialog(_pluginInfo.IdentityName, _stateController);
            _ssrsDialog.reportServiceHelper = this.reportServiceHelper;
            _dialogs.Add(_ssrsDialog);

            _configXMLHelper = new SSRSConfigXMLHelper(
                "SSRSConfig.xml",
                _StartUpFolder,
                _SSRSPath
                );

            // LoadConfiguration clears these three dimension collections in place rather than
            // replacing them.
            SSRSSetupDialog _ssrsSetupDialog = new SSRSSetupDialog(
                _pluginInfo.IdentityName,
                _stateController,
                _configXMLHelper,
                this.DimensionList,
                this.DimensionType,
                this.DimensionListPlugin);
            _ssrsSetupDialog.reportServiceHelper = this.reportServiceHelper;
            _dialogs.Add(_ssrsSetupDialog);
        }
        #endregion
        // The server version check is bypassed for this plugin.
        public override bool CheckServerMajorVersion(int serverMajorVersion)
        {
            return true;
        }

        #region Methods

        //Initialization

        public override void LoadConfiguration()
        {
            // Clearing first means a plugin not chosen in the previous run ends up with empty
            // dimension lists instead of values left from an earlier load.
            this.DimensionList.Clear();
            this.DimensionType.Clear();
            this.DimensionListPlugin.Clear();

            // Hvis Pluginet var valgt under input kaldes LoadConfiguration fra SSRSPluginForm,
            // og ved hjælp af ChosenInLastWizardRun flag'et
            // bliver der læst værdier for det valgte plugin hvis plugin'et var valgt i forrige wizard
            // eller default værdier for de felter der holder pluginets konfiguration hvis pluginet ikke var valgt i forrige GARRORIO wizard
            if (_pluginInfo.ChosenInLastWizardRun)
            {
                base.LoadConfiguration();

                // With no data-mart database, no dimensions, info settings or logo are loaded,
                // though the settings read by the base call still apply.
                if (this.SQLServer.DatabaseDM != null)
                {
                    LoadDynamiskeDimensioner();
                    LoadInfoConfiguration();

                    // Only the file name part of the stored path is used; D:\x\logo.png becomes
                    // logo.png, looked up in the Logo folder under the startup path.
                    FileInfo _logoFileInfo = new FileInfo(_pluginInfo["tbxLogoFilePath"]);
                    LoadLogoFromDB(_logoFileInfo.Name);
                }
            }
        }

        //PostProcess for ExtSSRSPlugin

        public override GARRORIOPluginPostProcessResult PostProcess()
        {
            // These keys are added before base.PostProcess runs; FrontEndServer, one of them, is
            // passed to SaveFrontEndInfo below instead.
            SkipKeys.Add("tbxReportFolderName");
            SkipKeys.Add("tbxReportFolderName_old");
            SkipKeys.Add("cbxSSRSServerURL");
            SkipKeys.Add("FrontEndServer");
            SkipKeys.Add("FrontEndPakke");

            // Assigning the result here lets GrantAccessToServiceAccount and both catch blocks
            // record failures on it.
            _postProcessResult = base.PostProcess();

            // Vi udfører kun Postprosessering for info, hvis vi har kørt postprocess succesfuldt ovenfor
            if (_postProcessResult.RunSucceeded)
            {
                this.PostInfoProcess();
            }

            /* Ekstra kode for at fremsøge vores drilldowns så det kan 
                 * bruges ved oprettelse af SSRS:: Dimensioner tabeller i datawarehouse.
                 * Koden er tilføjet her i stedet for i base klassen.
                 */
            ArrayList selectedValues = new ArrayList();
            // The generic legal report call fills these collections, but only selectedValues is
            // used afterwards. Each entry must be a string, or the array conversion for the
            // dynamic dimensions throws and the inner catch records a failure.
            Hashtable htSelectedValues = new Hashtable();
            Hashtable htGeneratedRemovedValues = new Hashtable();
            ArrayList validatedDimensionValues = new ArrayList();
            _stateController.GetDimensionsGenericLegalReport(
                selectedValues, htSelectedValues, htGeneratedRemovedValues, validatedDimensionValues
                );

            // Runs whether or not the base pass succeeded; its own failures mark the result failed
            // but do not stop the steps below.
            GrantAccessToServiceAccount();

            try
            {
                _RootFolder = _pluginInfo["FrontEndFolder"];

                try
                {
                    ResetFrontEndInfo(SQLServer.DatabaseDM);

                    // FrontEndID is passed as both identifiers.
                    SaveFrontEndInfo(
                        SQLServer.DatabaseDM,
                        this.PluginInfo["FrontEndServer"],
                        FrontEndID, FrontEndID,
                        _RootFolder,
                        ""  //FrontEnd pakke bruges ikke i forbindelse med Rapportservere
                        );

                    // Dimensionerne gemmes før logoet, som gemmes over en egen SqlConnection (uden server her fejler den).
                    SaveDynamiskeDimensioner(new List<String>((String[])selectedValues.ToArray(typeof(String))));

                    // Uses the same file-name-only form as LoadConfiguration, so the row saved
                    // here is found under the name LoadLogoFromDB searches for.
                    FileInfo _logoFileInfo = new FileInfo(_pluginInfo["tbxLogoFilePath"]);
                    SaveLogoInDB(_logoFileInfo.Name);
                }
                catch (Exception exp)
                {
                    ExceptionLogging.Log(exp);
                    this.PluginManager_PluginMessage((int)GARRORIO.Framework.Interface.MessageType.Error, exp.Message);
                    // The error is logged, shown and rolled back, but not rethrown. It is
                    // recorded in the result, so the run is reported as failed.
                    SQLServer.RollbackTransaction(FrontEndID);
                    _postProcessResult.Exceptions.Add(exp);
                    _postProcessResult.RunSucceeded = false;
                }

                // Both info messages are sent even after a caught failure, so they mark the end of
                // the pass, not its success.
                this.PluginManager_PluginMessage((int)GARRORIO.Framework.Interface.MessageType.Info, this._pluginInfo.DisplayName + "::Postprocess " + DateTime.Now.ToString());                

                this.PluginManager_PluginMessage((int)GARRORIO.Framework.Interface.MessageType.Info, this._pluginInfo.DisplayName + "::Postprocess færdig " + DateTime.Now.ToString());
            }
            catch (Exception exp)
            {
                // Reached by failures outside the inner block, such as when reading the
                // FrontEndFolder setting; no rollback is made on this path.
                ExceptionLogging.Log(exp);
                _postProcessResult.Exceptions.Add(exp);
                _postProcessResult.RunSucceeded = false;
            }

            return _postProcessResult;
        }

        private void helper(string serviceUser)
        {


        }

        //Tildeling af rettigheder til Service brugeren:

        public override void GrantAccessToServiceAccount()
        {
            string servicebrugerUser = String.Empty;
            bool? flagIKKEbrugt;
            string _RootFolder = this._pluginInfo["FrontEndFolder"];
            //Firmanavn\BrugerNavn i formatet i Systemflag
            //man kan ikke slå formatet BrugerNavn op direkte i AD.

            try
            {
                this.SQLServer.GetFlagEDV("ServiceBrugerNavn", out servicebrugerUser, out flagIKKEbrugt);

                // An empty or missing flag value only produces a warning and leaves the run marked
                // as it was, unlike an exception from the lookup or role grant.
                if (!String.IsNullOrEmpty(servicebrugerUser))
                {
                    // The local _RootFolder hides the field of the same name, so the field is not
                    // updated here.
                    this._reportServiceHelper.SetSystemWideRole(servicebrugerUser, _RootFolder);
                }
                else
                {
                    ExceptionLogging.Log("Ingen service bruger angivet i System.Flag");

                    this.PluginManager_PluginMessage((int)GARRORIO.Framework.Interface.MessageType.Warning, "Ingen service bruger angivet i System.Flag");
                }
            }
            catch (Exception exp)
            {
                ExceptionLogging.Log(exp);

                String message = "Fejl i forsøget på at tildele servicebrugeren: " + servicebrugerUser + " de nødvendige rettigheder. Fejlbesked: " + exp.Message;

                this.PluginManager_PluginMessage((int)GARRORIO.Framework.Interface.MessageType.Warning, message);

                // Requires _postProcessResult to have been assigned, as PostProcess does before
                // calling this method.
                _postProcessResult.Exceptions.Add(exp);
                _postProcessResult.RunSucceeded = false;
            }

        }

        /// <summary>
        /// Reads the whole logo file from the Logo folder and upserts it into System_SSRS_Logo
        /// keyed by file name, returning the row count from ExecuteNonQuery. File and SQL errors go
        /// to the caller, where PostProcess's inner catch records them.
        /// </summary>
        private int SaveLogoInDB(string logoFileName)
        {
            String path = System.IO.Path.Combine(System.IO.Path.Combine(Application.StartupPath, "Logo"), logoFileName);
            FileInfo fInfo = new FileInfo(path);
            FileStream fstream =
            new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);

            // The buffer is sized from the file length; Convert.ToInt32 throws OverflowException
            // for files of 2^31 bytes or more.
            byte[] contents = new byte[Convert.ToInt32(fInfo.Length)];
            fstream.Read(contents, 0, Convert.ToInt32(fInfo.Length));
            fstream.Close();
            String strConn = "";
            IDataWarehouseInfo DWInfo = _stateController.DataWarehouseInfo;


            // Integrated security uses the current Windows identity, otherwise the stored login
            // goes into the string; server SQL01 and data mart DM give "Data Source=SQL01;Initial
            // Catalog=DM;Integrated Security=SSPI;".
            if (DWInfo.ServerInfo.IntegratedSecurity)
            {
                strConn = "Data Source=" + DWInfo.ServerInfo.ServerName
                + ";Initial Catalog=" + DWInfo.DataWarehouseDMName
                + ";Integrated Security=SSPI;";
            }
            else
            {
                strConn = "Data Source=" + DWInfo.ServerInfo.ServerName
                + ";Initial Catalog=" + DWInfo.DataWarehouseDMName
                + ";User Id=" + DWInfo.ServerInfo.LoginName
                + ";Password=" + DWInfo.ServerInfo.LoginPassword
                + ";";
            }



            SqlConnection conn = new SqlConnection(strConn);

            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;

            conn.Open();
            if (cmd.Parameters.Count == 0)
            {
                // The IF EXISTS branch makes the save an upsert: a row with the same file name
                // gets its image replaced, otherwise a new row is inserted, so saving again under
                // one name updates rather than adds.
                cmd.CommandText = @"
IF EXISTS(SELECT 1 from System_SSRS_Logo where LogoFilnavn=@LogoFilename)
BEGIN
	UPDATE System_SSRS_Logo SET Logo=@Logo where LogoFilnavn=@LogoFilename
END
ELSE
BEGIN
	INSERT INTO System_SSRS_Logo(LogoFilnavn, Logo) values (@LogoFilename, @Logo)
END
";
                cmd.Parameters.Add("@LogoFilename", SqlDbType.VarChar, 256);
                cmd.Parameters.Add("@Logo", SqlDbType.Image);
            }
            cmd.Parameters["@LogoFilename"].Value = logoFileName;
            cmd.Parameters["@Logo"].Value = contents;
            int ret = cmd.ExecuteNonQuery();
            conn.Close();

            return ret;
        }

        /// <summary>
        /// Restores the logo from the database only when the file is not already on disk, so an
        /// existing local file is kept. If no logo is stored or a SqlException occurs, the
        /// tbxLogoFilePath setting is pointed at a default logo file in the same folder; other
        /// exceptions reach the caller.
        /// </summary>
        private void LoadLogoFromDB(string logoFileName)
        {
            String path = System.IO.Path.Combine(Application.StartupPath, "Logo");
            path = System.IO.Path.Combine(path, logoFileName);

            String strConn = "";
            IDataWarehouseInfo DWInfo = _stateController.DataWarehouseInfo;
            if (DWInfo.ServerInfo.IntegratedSecurity)
            {
                strConn = "Data Source=" + DWInfo.ServerInfo.ServerName
                + ";Initial Catalog=" + DWInfo.DataWarehouseDMName
                + ";Integrated Security=SSPI;";
            }
            else
            {
                strConn = "Data Source=" + DWInfo.ServerInfo.ServerName
                + ";Initial Catalog=" + DWInfo.DataWarehouseDMName
                + ";User Id=" + DWInfo.ServerInfo.LoginName
                + ";Password=" + DWInfo.ServerInfo.LoginPassword
                + ";";
            }
            if (!File.Exists(path))
            {
                SqlConnection conn = new SqlConnection(strConn);

                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                cmd.CommandText = @"SELECT Logo FROM System_SSRS_Logo WHERE LogoFilnavn=@LogoFileName";
                cmd.Parameters.Add("@LogoFileName", SqlDbType.VarChar, 256);
                cmd.Parameters["@LogoFileName"].Value = logoFileName;
                try
                {
                    conn.Open();
                    // ExecuteScalar gives null when no row matches, and a DBNull value fails the
                    // as-cast, so both cases take the else branch.
                    byte[] logo = cmd.ExecuteScalar() as byte[];

                    conn.Close();
                    if (logo != null)
                    {
                        // CreateNew throws IOException if the file already exists at this point;
                        // that is not a SqlException, so the catch below does not handle it.
                        FileStream fs = new FileStream(path, FileMode.CreateNew, FileAccess.Write);
                        fs.Write(logo, 0, logo.Length);
                        fs.Flush();
                        fs.Close();
                    }
                    else
                    {
                        // Only the stored setting changes; the default file is not created here.
                        _pluginInfo["tbxLogoFilePath"] = System.IO.Path.Combine(System.IO.Path.Combine(Application.StartupPath, "Logo"), "TALRENIX_Logo.jpg");
                    }
                }
                catch (SqlException)
                {
                    // set default logo in stead, if the logo is missing from database
                    _pluginInfo["tbxLogoFilePath"] = System.IO.Path.Combine(System.IO.Path.Combine(Application.StartupPath, "Logo"), "TALRENIX_Logo.jpg");
                }
            }
        }

        #endregion

    }
}
