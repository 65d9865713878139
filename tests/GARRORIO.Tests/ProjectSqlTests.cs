/*
 * Sets up an EDV and a datamart on the local server. Both databases are created with default
 * files, and then the internal start and end structure XML scripts run through ConfigXMLFileDAO.
 * Other test classes reuse NewDataWarehouse, and also ChosenDataWarehouse, which turns a connected
 * server into a DataWarehouseInfo. The tests check that both databases are recognised by type and
 * that an EDV flag round-trips. They also check that each Const.SQL_ name used in the non-test
 * sources that is a Const property has a non-blank value.
 */
using System;
using System.Collections;
using System.IO;
using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.ServiceFacade;
using Xunit;

namespace GARRORIO.Tests
{
    public class ProjectSqlTests
    {
        /// <summary>
        /// An EDV and a datamart on a new stand-in server with the internal plugins' structure
        /// scripts run through the project's ConfigXMLFileDAO, as the internal start plugin runs them.
        /// </summary>
        /// <summary>Datavarehuset på serveren, som guidens side vælger det: nyt (oprettes) eller eksisterende.</summary>
        internal static DataWarehouseInfo ChosenDataWarehouse(ISQLServer server, bool createNew)
        {
            DataWarehouseInfo dataWarehouseInfo = new DataWarehouseInfo();
            dataWarehouseInfo.ServerInfo = server.SQLServerInfo;
            // createNew sets both create flags together; the create infos and the selected names
            // all take the connected databases' names.
            dataWarehouseInfo.CreateNewEDV = dataWarehouseInfo.CreateNewDatamart = createNew;
            dataWarehouseInfo.CreateEDVInfo.DatabaseName = dataWarehouseInfo.SelectedEDVName = server.DatabaseEDV.Name;
            dataWarehouseInfo.CreateDatamartInfo.DatabaseName = dataWarehouseInfo.SelectedDatamartName = server.DatabaseDM.Name;
            return dataWarehouseInfo;
        }

        internal static ISQLServer NewDataWarehouse(string edv, string dm)
        {
            // A new GUID-named temp folder on every call; the program tests read this variable
            // back and pass it to the processes they start.
            Environment.SetEnvironmentVariable("SQLSERVER_STANDIN_DIR", Path.Combine(Path.GetTempPath(), "dw_" + Guid.NewGuid().ToString("N")));
            // The script paths below are relative, so they resolve against the test assembly's
            // folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            SQLServerInfo serverInfo = new SQLServerInfo("(local)");
            ISQLServer master = ServiceLocator.DatabaseServerHelper().GetSQLServer(serverInfo, true);
            foreach (string name in new string[] { edv, dm })
            {
                // The default files, as the wizard's database form gives them.
                CreateDatabaseInfo info = new CreateDatabaseInfo(name);
                info.DataFileCollection.Add(master.DefaultDatabaseFileInfo(DatabaseFileType.Data, name));
                info.LogFileCollection.Add(master.DefaultDatabaseFileInfo(DatabaseFileType.Log, name));
                // Each database gets one data file, one log file and the PRIMARY file group.
                info.FileGroups.Add("PRIMARY");
                ServiceLocator.DatabaseServerLogicInternal().CreateDatabase(info, serverInfo);
            }
            ISQLServer server = ServiceLocator.DatabaseServerHelper().GetSQLServer(serverInfo, edv, dm);
            server.DatabaseEDV.DataWareHouseType = DataWareHouseType.EDV;
            server.DatabaseDM.DataWareHouseType = DataWareHouseType.DataMart;
            ConfigXMLFileDAO scripts = new ConfigXMLFileDAO();
            // Start runs before End, and within each file the EDV is scripted before the datamart.
            foreach (string file in new string[] { @"SQL\GARRORIO\InternalStart.xml", @"SQL\GARRORIO\InternalEnd.xml" })
            {
                scripts.ExecutePluginConfigXMLFile(file, ExecutionMode.CreateNewEDV, server.DatabaseEDV);
                scripts.ExecutePluginConfigXMLFile(file, ExecutionMode.CreateNewDatamart, server.DatabaseDM);
            }
            // A new server object is returned, not the one whose types were set above.
            return ServiceLocator.DatabaseServerHelper().GetSQLServer(serverInfo, edv, dm);
        }

        [Fact]
        public void StructureScriptsMakeAnEdvAndADatamartThatTheCodeRecognises()
        {
            ISQLServer server = NewDataWarehouse("EDV1", "DM1");
            Assert.Equal(DataWareHouseType.EDV, server.DatabaseEDV.DataWareHouseType);
            Assert.Equal(DataWareHouseType.DataMart, server.DatabaseDM.DataWareHouseType);

            // The flag is written with both a text and a bit, and GetFlagEDV gives both back
            // unchanged.
            server.SetFlagEDV("GARRORIOAutoOpdateringsMappe", "Opdatering", true, true);
            string text;
            bool? bit;
            server.GetFlagEDV("GARRORIOAutoOpdateringsMappe", out text, out bit);
            Assert.Equal("Opdatering", text);
            Assert.True(bit);

            // Of EDV1 and DM1, exactly one data warehouse is listed, and it is EDV1.
            IList dataWarehouses = ServiceLocator.DatabaseServerLogicInternal().DatawareHouses(new SQLServerInfo("(local)"));
            Assert.Single(dataWarehouses);
            Assert.Equal("EDV1", ((ISQLDatabase)dataWarehouses[0]).Name);
        }

        [Fact]
        public void EveryConstStatementTheCodeUsesIsInTheStatementFile()
        {
            // The folder three levels above the test assembly's folder; every .cs file below it is
            // scanned.
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));
            System.Collections.Generic.SortedSet<string> keys = new System.Collections.Generic.SortedSet<string>();
            foreach (string file in Directory.GetFiles(root, "*.cs", SearchOption.AllDirectories))
            {
                // Files under a tests folder and files ending in .Older.cs are skipped.
                if (!file.Contains(Path.DirectorySeparatorChar + "tests" + Path.DirectorySeparatorChar) && !file.EndsWith(".Older.cs"))
                {
                    foreach (System.Text.RegularExpressions.Match match in System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(file), @"Const\.(SQL_\w+)"))
                    {
                        // The sorted set keeps each name once, however many files use it.
                        keys.Add(match.Groups[1].Value);
                    }
                }
            }
            Assert.NotEmpty(keys);
            foreach (string key in keys)
            {
                System.Reflection.PropertyInfo property = typeof(Const).GetProperty(key);
                // A name that is not a public property of Const makes GetProperty return null and
                // is passed over; each property found must not be null, empty or whitespace.
                if (property != null)
                {
                    Assert.False(string.IsNullOrWhiteSpace((string)property.GetValue(null, null)), key);
                }
            }
        }
    }
}
