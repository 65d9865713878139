/*
 * Deploys a datamart and, when the SSAS Cube plugin is registered in it, installs the cubes. The
 * cube choices stored in the datamart are merged into the module settings from
 * SSASCubeModules.xml, and those settings are written back as SQL. SSAS info is then refreshed,
 * and a cube setup XML file is written that is named after the frontend package. A frontend server
 * row is saved for each cube, and the Analysis Services database is restored from that XML file.
 * The CubeConfig property and Info must be set before CreateCubeConfig runs, and every failure is
 * reported through WriteMessage and returned as -1.
 */
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Classes.SSAS;
using DorveTix.SSAS;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace TelraDex
{
    public class SSASCubeUtils : BaseUtility
    {
        /// <summary>
        /// Null until DeployDatamart loads it; SaveSSASInfo reads CubeDatabaseVersion from it, so
        /// cube saving only works after that load.
        /// </summary>
        private SSASConfigHelper CubeConfig { get; set; }
        public override string ThisProgramName { get { return "LorroLor"; } }
        public override string PluginNavn { get { return "SSAS Cube"; } protected set { } }
        public override string ProgramPakkeNavn { get; protected set; }
        public override string ProgramPakkeType { get { return "SSAS"; } protected set { } }
        public override string ProgramPakkeVersion { get; protected set; }
        public override string Folder { get { return ""; } protected set { } }
        public string StartupPath { get { return Application.StartupPath; } }
        /// <summary>
        /// If the startup folder is X, this is X\SSAS, because ProgramPakkeType is always "SSAS".
        /// </summary>
        public string SSASPath { get { return Path.Combine(StartupPath, ProgramPakkeType); } }

        public SSASCubeUtils() : base()
        {
        }

        public override int Setup(string[] args)
        {
            return Setup<UtilityArgument>(args);
        }
        public override int DeployDatamart(string datamartName)
        {
            // A negative result from the base deployment is returned at once, so no cube work is
            // attempted.
            int retval = base.DeployDatamart(datamartName);
            if (retval < 0) { return retval; }

            try
            {
                // hvis det er et cube så...
                if (SQLServer != null && SQLServer.DatabaseDM != null && SQLHelper.CheckHasPlugin(PluginNavn))
                {
                    // Module settings are read from SSASCubeModules.xml in the SSAS folder under
                    // the startup path.
                    CubeConfig = new SSASConfigHelper("SSASCubeModules.xml", StartupPath, ProgramPakkeType);
                    // The file does not hold the cube choice, so the wizard's choice (ErTilvalgt in
                    // System_SSASCube) is carried over before the module settings are saved again.
                    foreach (DataRow kube in SQLServer.DatabaseDM.ExecuteWithResultsAsDataSet(Const.SQL_HENT_LIST_SSAS_CUBE).Tables[0].Rows)
                    {
                        Plugin plugin;
                        Modul modul;
                        Cube cube;
                        // A row is applied only if its plugin, module and cube names all exist in
                        // the loaded settings; any other row is skipped. A DBNull in these columns
                        // makes the cast throw, and the outer catch turns that into -1.
                        if (CubeConfig.Config.PluginIndex.TryGetValue((string)kube["PluginNavn"], out plugin)
                            && plugin.ModulIndex.TryGetValue((string)kube["ModulNavn"], out modul)
                            && modul.CubeIndex.TryGetValue((string)kube["Navn"], out cube))
                        {
                            cube.ErTilvalgt = (bool)kube["ErTilvalgt"];
                        }
                    }
                    // The merged settings are stored first, so the stored procedure and the
                    // GetSSASInfo call below work on the current cube choices.
                    SQLServer.DatabaseDM.ExecuteImmediate(CubeConfig.Config.ToSQL());
                    SQLServer.DatabaseDM.ExecuteImmediate("EXECUTE [dbo].[System_OpdaterSSASLegacyInfo];");
                    Info = SQLHelper.GetSSASInfo();

                    string txt = " KubeServer = ";
                    try
                    {
                        // If reading either Info entry throws, a message is written and the
                        // exception is rethrown to the outer catch.
                        txt = " KubeServer = " + Info["FrontEndServer"] + " KubeDatabase = " + Info["FrontEndPakke"];
                    }
                    catch (Exception ex)
                    {
                        txt = "Mangler Info:FrontEndServer eller KubeDatabase";
                        WriteMessage(1, txt);
                        throw ex;
                    }
                    WriteMessage(1, txt);

                    // This must follow the Info refresh, because the XML file it writes is named
                    // from FrontEndPakke and is the file restored below.
                    CreateCubeConfig();

                    // installér eksisterende database fra xml fil
                    MessageDelegate m = new MessageDelegate(WriteMessage);
                    // For a FrontEndPakke of "Sales", the database is restored from
                    // SSASPath\Sales.xml on the FrontEndServer.
                    new SSASUtils().RestoreOLAPDB(m, Info["FrontEndServer"], Path.Combine(SSASPath, Info["FrontEndPakke"] + ".xml"), Info["FrontEndPakke"]);
                    WriteMessage(2, "Analysis database oprettet.\r\n");
                    WriteMessage(1, "Kuber installeret");
                }
                // hvis det ikke er en plugin til SSAS, men er der nu
                else if (SQLServer != null && SQLServer.DatabaseDM != null)
                {
                    // A datamart without the plugin is not an error, so 0 is returned even if the
                    // base returned a positive value.
                    retval = 0;
                    WriteMessage(1, "Fandt ikke " + PluginNavn + " plugin for Datamart = " + SQLServer.DatabaseDM.Name);
                }
                // hvis der ikke er noget at lave, så er her dog en for orden en da.
                else
                {
                    retval = -1;
                    WriteMessage(1, "Fandt ikke SQL server eller datamart.");
                }
            }
            catch (Exception e)
            {
                // Any failure in the steps above ends here: the result is -1, and the message and
                // any inner exception are logged.
                retval = -1;
                WriteMessage(-1, "FEJL i DeployDatamart(): " + e.Message);
                if (e.InnerException != null) { WriteMessage(-1, "FEJL i DeployDatamart().inerEx: " + e.InnerException.ToString()); }
            }
            return retval;
        }
        public override int EndUp() 
        {
            int retval = 0;
            try
            {
                // Only a NullReferenceException from the base is mapped to -1; other exceptions
                // propagate and skip clearing SQLHelper.
                retval = base.EndUp();
            }
            catch (NullReferenceException)
            {
                retval = -1;
            }
            SQLHelper = null;
            return retval;
        }
        
        private void CreateCubeConfig()
        {
            try
            {
                // lav forbindelse til datamart, og læs config tabellerne
                SQLFactory<CubeSetup> fac = new SQLFactory<CubeSetup>(SQLServer.DatabaseDM, TypeMappingDic);
                // GetList is called on the factory before Get returns the single CubeSetup read
                // from the datamart.
                fac.GetList();
                // This local hides the CubeConfig property only inside this method; SaveSSASInfo
                // still uses the property.
                CubeSetup CubeConfig = fac.Get();

                // skriv konfigurationen til xml
                GenConfigXMLHelper<CubeSetup> xml = new GenConfigXMLHelper<CubeSetup>(Info["FrontEndPakke"] + ".xml", StartupPath, ProgramPakkeType);
                xml.Config = CubeConfig;
                xml.SaveConfig(Info["FrontEndPakke"] + ".xml", StartupPath, ProgramPakkeType);

                // gem oplysninger om SSASCubes
                SaveSSASInfo(CubeConfig.CubeList);
            }
            catch (Exception e)
            {
                // Any failure in reading, writing or saving is wrapped, so DeployDatamart reports
                // it as -1.
                throw new GARRORIO.Common.Exceptions.SystemException("Fejl i oprettelse af xml datafil.", e);
            }
        }
        /// <summary>
        /// One SysSSASFrontEndServer row is saved per cube, and every row shares the same server,
        /// package and database version.
        /// </summary>
        private void SaveSSASInfo(List<SetupCube> CubeList)
        {
            foreach (var c in CubeList)
            {
                // lav konfigurationen
                SysSSASFrontEndServer conf = new SysSSASFrontEndServer();
                // Frontend, navngivning og versionering
                conf.FrontEndServer = Info["FrontEndServer"];
                conf.FrontEnd = ProgramPakkeType;
                conf.FrontEndPakke = Info["FrontEndPakke"];
                conf.FrontEndPakkeVersion = CubeConfig.Config.CubeDatabaseVersion;
                conf.SSASCube = c.CubeID;
                conf.SSASCubeVersion = c.Version;

                // gem konfigurationen
                try
                {
                    SQLHelper.SaveDatamart(conf);
                }
                catch (Exception e)
                {
                    // The loop stops at the first failed save, so rows already saved for earlier
                    // cubes remain.
                    throw new SQLException("Kunne ikke gemmme opsætningen af Cube ved navn " + c.CubeID, e);
                }
            }
        }
    }

}
