/*
 * Builds the SSAS cube front-end plugin, which keeps its cube setup in an SSASCubeModules.xml
 * configuration held by ConfigHelper. Loading reads the newest versioned copy of that file under
 * the auto-update folder whose WizardSoftVersion matches the running software version, then sets
 * each cube's selection from its Choosen flag. If the plugin was chosen in the last wizard run,
 * base and info loading run first, and cube and dynamic-dimension rows from the data mart are
 * merged in afterwards. Post-processing runs the base step, then writes front-end info and the
 * configuration's SQL to the data mart, collecting failures in the inherited _postProcessResult.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Classes.SSAS;
using GARRORIO.Framework.Interface;
using DallaVel;

namespace DorveTix.SSAS
{
    /// <summary>
    /// Works through members inherited from its base class (_dialogs, _pluginInfo,
    /// _stateController, _postProcessResult and the dimension collections) rather than fields of
    /// its own.
    /// </summary>
    public class SSASCubePlugin : CALDALIA_InfoPlugin, ILDVPlugin
    {
        /// <summary>
        /// Created once in the constructor from the startup folder; LoadSetup may replace its
        /// Config with one read from a versioned folder.
        /// </summary>
        private SSASConfigHelper ConfigHelper { get; set; }

        #region Constructor
        public SSASCubePlugin(GARRORIOPluginInfo thisPluginInfo, GARRORIOState state)
            : base(thisPluginInfo, state)
        {
            _dialogs = new ArrayList();
            FrontEndID = "SSAS";
            // FrontEndID has to be assigned before this line because the helper is built with it.
            ConfigHelper = new SSASConfigHelper("SSASCubeModules.xml", Application.StartupPath, FrontEndID);

            _dialogs.Add(new SSASDialog(_pluginInfo.IdentityName, _stateController));
            _dialogs.Add(new SSASSetupDialog(_pluginInfo.IdentityName, _stateController, ConfigHelper));
            SQLFixMissingUnselectedInfo = "";
            SQLGetInfo = Const.SQL_HENT_SYSTEM_SSAS_INFO;
            SkipWordList = new List<string>();
            SkipWordList.Add("KubeServer");
            // Used as the key into _pluginInfo that gives the server GrantAccessToServiceAccount
            // connects to.
            SecurityEntity = "FrontEndServer";
            PostProcessingTransactionName = "ExtSSASPlugin";
        }
        #endregion Constructor

        #region Properties

        #endregion Properties

        /// <summary>
        /// Each data mart cube row is placed under its plugin and module, and missing entries are
        /// created by name. Every lookup comes straight after an Add, so the Index dictionaries
        /// must already contain the new item or the indexer throws.
        /// </summary>
        public void MergeSetupWithDMInfo()
        {
            DataSet dsListCube = SQLServer.DatabaseDM.ExecuteWithResultsAsDataSet(Const.SQL_HENT_LIST_SSAS_CUBE);
            // A missing or empty result skips only the cube merge; dynamic dimensions are still
            // read below.
            if (dsListCube != null && dsListCube.Tables.Count > 0 && dsListCube.Tables[0].Rows.Count > 0)
            {
                DataTable dtListCube = dsListCube.Tables[0];
                Plugin modulPlugin = null;
                Modul ssasModul = null;
                Cube ssasCube = null;
                foreach (DataRow cube in dtListCube.Rows)
                {
                    // The (string) and (bool) casts throw InvalidCastException if a column holds
                    // DBNull.
                    if (!ConfigHelper.Config.PluginIndex.ContainsKey((string)cube["PluginNavn"]))
                    {
                        ConfigHelper.Config.PluginList.Add(new Plugin() { Name = (string)cube["PluginNavn"] } );
                    }
                    modulPlugin = ConfigHelper.Config.PluginIndex[((string)cube["PluginNavn"])];

                    if (!modulPlugin.ModulIndex.ContainsKey((string)cube["ModulNavn"]))
                    {
                        modulPlugin.ModulList.Add(new Modul() {Name = (string)cube["ModulNavn"] });
                    }
                    ssasModul = modulPlugin.ModulIndex[((string)cube["ModulNavn"])];
                    if (!ssasModul.CubeIndex.ContainsKey((string)cube["Navn"]))
                    {
                        // A cube that exists only in the data mart takes name, description,
                        // perspectives and version from the row; its ErTilvalgt is not set from
                        // the row here.
                        ssasCube = new Cube()
                            {
                                Name = (string)cube["Navn"],
                                Desc = (string)cube["Beskrivelse"],
                                Perspectives = (string)cube["Perspectives"],
                                Version = (string)cube["Version"]
                            };
                        ssasModul.CubeList.Add(ssasCube);
                    }
                    else
                    {
                        ssasCube = ssasModul.CubeIndex[((string)cube["Navn"])];
                        // Versions are compared part by part as numbers: "2.10.0" sorts above "2.9.0".
                        // When the data mart version is equal or newer, its description,
                        // perspectives and selection win.
                        if (SSASConfigHelper.CompareVersions(ssasCube.Version, (string)cube["Version"]) <= 0)
                        {

                            ssasCube.Desc = (string)cube["Beskrivelse"];
                            ssasCube.Perspectives = (string)cube["Perspectives"];
                            ssasCube.Version = (string)cube["Version"];
                            ssasCube.ErTilvalgt = (bool)cube["ErTilvalgt"];
                        }
                        else
                        {
                            // The file holds the newer version, so its own Choosen flag decides
                            // the selection and the row is ignored.
                            ssasCube.ErTilvalgt = ssasCube.Choosen == "Y";
                        }
                    }
                }
            }
            DataSet dsListDimension = SQLServer.DatabaseDM.ExecuteWithResultsAsDataSet(Const.SQL_HENT_LIST_DYNAMISKE_DIMENSIONER);
            if (dsListDimension != null && dsListDimension.Tables.Count > 0 && dsListDimension.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dimension in dsListDimension.Tables[0].Rows)
                {
                    // Dictionary.Add throws on a duplicate name; LoadSetup replaces DimensionList
                    // with an empty dictionary first, so repeated loads do not collide.
                    ConfigHelper.Config.DimensionList.Add((string)dimension["NytDimensionsNavn"], (bool)dimension["ErTilValgtKuber"]);
                }
            }
        }

        /// <summary>
        /// Any exception in the folder search is swallowed, which leaves the startup-folder
        /// configuration in place.
        /// </summary>
        public void LoadSetup()
        {
            //First we want the latest setup file existing - overridden by info stored in the database if we don't have a Wizard selected.
            try
            {
                if (Directory.Exists(Path.Combine(Path.Combine(Configuration.GARRORIOAutoOpdateringsMappe, FrontEndID), Path.Combine(@"SSASKube", @"Kuber"))))
                {
                    Dictionary<int, DirectoryInfo> dirList = new Dictionary<int, DirectoryInfo>();
                    foreach (DirectoryInfo vDirInfo in
                        new DirectoryInfo(Path.Combine(Path.Combine(Configuration.GARRORIOAutoOpdateringsMappe, FrontEndID), Path.Combine(@"SSASKube", @"Kuber"))).GetDirectories("*.*.*"))
                    {
                        // Folder "2.3.1" gives 2*1000000 + 3*10000 + 1*1 = 2030001. A part that is
                        // not a number makes int.Parse throw, and that ends the whole search.
                        string[] versionArray = vDirInfo.Name.Split('.');
                        int[] versionMatrix = { 1000000, 10000, 1, 0 }; // match 2.3.1 til værdi
                        int versionValue = 0;
                        for (int i = 0; i < 3; i++)
                            versionValue = versionValue + int.Parse(versionArray[i]) * versionMatrix[i];
                        dirList.Add(versionValue, vDirInfo);
                    }
                    //Expected working environment ORDER BY version
                    foreach (KeyValuePair<int, DirectoryInfo> item in dirList.OrderByDescending(pair => pair.Key))
                    {
                        // The file is looked for at <version
                        // folder>\<FrontEndID>\SSASCubeModules.xml; version folders without it are
                        // skipped.
                        if (File.Exists(Path.Combine(item.Value.FullName, Path.Combine(FrontEndID, "SSASCubeModules.xml"))))
                        {
                            SSASConfigHelper helper = new SSASConfigHelper("SSASCubeModules.xml", item.Value.FullName, FrontEndID);
                            if (string.IsNullOrEmpty(helper.Config.WizardSoftVersion))
                            {
                                // A file with no WizardSoftVersion is treated as "2.3.1".
                                helper.Config.WizardSoftVersion = "2.3.1";
                            }

                            // Only a file made for the running software version is used; folders
                            // are tried from the highest version down, so the break keeps the
                            // newest match.
                            if (helper.Config.WizardSoftVersion == Configuration.SoftVersion)
                            {
                                ConfigHelper.Config = ConfigHelper.ReturnNewestConfig(helper);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Ignore
            }

            // Cleared here so that MergeSetupWithDMInfo fills it only from the data mart.
            ConfigHelper.Config.DimensionList = new Dictionary<string, bool>();
            foreach (var plugin in ConfigHelper.Config.PluginList)
            {
                foreach (var modul in plugin.ModulList)
                {
                    foreach (var cube in modul.CubeList)
                    {
                        // Any Choosen value other than "Y", null included, leaves the cube
                        // unselected.
                        cube.ErTilvalgt = cube.Choosen == "Y";
                    }
                }
            }
        }

        #region Overrides
        /// <summary>
        /// The inherited dimension collections are emptied on every load, whichever branch runs.
        /// </summary>
        public override void LoadConfiguration()
        {
            DimensionList.Clear();
            DimensionType.Clear();
            DimensionListPlugin.Clear();

            if (_pluginInfo.ChosenInLastWizardRun)
            {
                base.LoadConfiguration();

                //First we get the Setup from the Backend if it's a new run... 
                LoadInfoConfiguration();

                //... then we override the individuel settings, not to be confused by user eariler selections
                LoadFrontEndInfo();

                // LoadSetup must come before the merge because it resets DimensionList and
                // overwrites every ErTilvalgt; in the reverse order the data mart values would be
                // lost.
                LoadSetup();
                MergeSetupWithDMInfo();
            }
            else
            {
                // A plugin not chosen in the last wizard run gets only the file-based setup, with
                // no data mart merge.
                LoadSetup();
            }

        }  // LoadConfiguration
       

        
        public override GARRORIOPluginPostProcessResult PostProcess()
        {
            string textMessage = _pluginInfo.DisplayName + "::Postprocess " + DateTime.Now.ToString();
            PluginManager_PluginMessage((int)DallaVel.CALDALIA_Plugin.UserMessageTypeEnum.Information, textMessage);
            _postProcessResult = base.PostProcess();

            // PostInfoProcess is outside the try below, so an exception from it propagates to the
            // caller.
            if (_postProcessResult.RunSucceeded)
            {
                PostInfoProcess();
            }
            try
            {
                // Checked again after PostInfoProcess before anything is written to the data mart.
                if (_postProcessResult.RunSucceeded)
                {
                    // Existing front-end info is reset before the new server, package and cube
                    // database version are saved.
                    ResetFrontEndInfo(SQLServer.DatabaseDM);
                    SaveFrontEndInfo(SQLServer.DatabaseDM, PluginInfo["FrontEndServer"], FrontEndID, PluginInfo["FrontEndPakke"], ConfigHelper.Config.CubeDatabaseVersion);
                    // The whole configuration, converted to SQL, goes to the data mart in one
                    // ExecuteImmediate call.
                    SQLServer.DatabaseDM.ExecuteImmediate(ConfigHelper.Config.ToSQL());
                    textMessage = _pluginInfo.DisplayName + "::Postprocess færdig " + DateTime.Now.ToString();
                    PluginManager_PluginMessage((int)DallaVel.CALDALIA_Plugin.UserMessageTypeEnum.Information, textMessage);
                    _postProcessResult.RunSucceeded = true;
                }
            }
            catch (Exception e)
            {
                // Failures from the database writes are added to the result and not rethrown.
                _postProcessResult.Exceptions.Add(e);
                _postProcessResult.RunSucceeded = false;
            }
            return _postProcessResult;
        } // PostProcess
        #endregion Overrides
        /// <summary>
        /// Reads the service account name from the ServiceBrugerNavn flag and adds it as a user on
        /// the server named by _pluginInfo[SecurityEntity].
        /// </summary>
        public override void GrantAccessToServiceAccount()
        {
            
            string sBruger = string.Empty;
            try
            {
                bool? ReturnSetting;
                SQLServer.GetFlagEDV("ServiceBrugerNavn", out sBruger, out ReturnSetting);
                SSASUtil ssasUtil = new SSASUtil(_pluginInfo[SecurityEntity]);
                ssasUtil.AddUser(sBruger);
            }
            catch (Exception e)
            {
                ExceptionLogging.Log(e);
                // Sent as a line under the status line (level 2): a level 3 detail needs a level 2 line before it.
                PluginManager_PluginMessage((int)MessageType.Warning, e.Message);
                // The failure is recorded in the shared _postProcessResult and not rethrown.
                _postProcessResult.Exceptions.Add(e);
                _postProcessResult.RunSucceeded = false;
            }
        }

        #region ILDVPlugin-methods
        /// <summary>
        /// Explicit interface implementation that only forwards to the base class check.
        /// </summary>
        bool ILDVPlugin.CheckServerMajorVersion(int serverMajorVersion)
        {
            return base.CheckServerMajorVersion(serverMajorVersion);
        }
        #endregion ILDVPlugin-methods
    }
}
