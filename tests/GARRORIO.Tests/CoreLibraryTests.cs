/*
 * Tests three pieces of the core library: how the plugin manager finds plugins in a folder and
 * orders them by dependency, how SQL templates are filled from an object's properties, and how
 * booleans are parsed. The plugin test uses WritePluginConfig to write config files into a new
 * temporary folder. It reads them back with ServiceLocator.PluginManagerLogic, then builds plugins
 * from the infos it got. Each config names TestPlugin in this namespace as its class. The other
 * two tests call static Functions helpers directly and share no state.
 */
using System;
using System.Collections;
using System.IO;
using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.ServiceFacade;
using Xunit;

namespace GARRORIO.Tests
{
    /// <summary>A plugin with no pages, made by the plugin finder from a plugin config file.</summary>
    public class TestPlugin : ILDVPlugin
    {
        /// <summary>
        /// The state argument is not used. Only the info is kept, and the ordering test reads it
        /// back through PluginInfo.IdentityName.
        /// </summary>
        public TestPlugin(GARRORIOPluginInfo pluginInfo, GARRORIOState state) { PluginInfo = pluginInfo; }
        public GARRORIOPluginInfo PluginInfo { get; set; }
        /// <summary>
        /// Returns the same info object, not a copy, so a change made through either property shows
        /// in both.
        /// </summary>
        public GARRORIOPluginInfo PluginInfoCopyFromState { get { return PluginInfo; } }
        public ISQLServer SQLServer { get; set; }
        public void StartRender() { }
        /// <summary>
        /// The render, post-process and dialog members return null or do nothing. The test only
        /// builds the plugin and reads its info.
        /// </summary>
        public GARRORIOPluginRenderResult EndRender() { return null; }
        public GARRORIOPluginRenderResult CancelRender() { return null; }
        public GARRORIOPluginPostProcessResult PostProcess() { return null; }
        public bool Validate() { return true; }
        public bool CheckServerMajorVersion(int serverMajorVersion) { return true; }
        public ILDVDialog GetFirstDialog() { return null; }
        public ILDVDialog GetNextDialog() { return null; }
        public ILDVDialog GetPreviousDialog() { return null; }
        public ILDVDialog GetLastDialog() { return null; }
        public bool ContainsHelp { get { return false; } }
        public bool CanCancel { get { return true; } }
        public void Help() { }
        public bool MoreNextDialogs() { return false; }
        public bool MorePreviousDialogs() { return false; }
    }

    public class CoreLibraryTests
    {
        /// <summary>
        /// Writes &lt;folder&gt;/&lt;identity&gt;/&lt;identity&gt;.plugin.config with TestPlugin as
        /// class, the identity as both title and identity, a Farve info property marked not
        /// persistable, and one dependency element per dependency. The extra text goes verbatim
        /// into the opening plugin tag, so it must be valid attribute text or empty.
        /// </summary>
        private static void WritePluginConfig(string folder, string identity, string extra, params string[] dependencies)
        {
            string dir = Path.Combine(folder, identity);
            Directory.CreateDirectory(dir);
            // With no dependencies, deps stays empty and the plugin element has no dependency
            // children; dependencies {"B"} gives <dependency>B</dependency>.
            string deps = "";
            foreach (string dependency in dependencies)
            {
                deps += "<dependency>" + dependency + "</dependency>";
            }
            File.WriteAllText(Path.Combine(dir, identity + ".plugin.config"),
                "<plugin class=\"TestPlugin\" namespace=\"GARRORIO.Tests\" title=\"" + identity + "\" identity=\"" + identity + "\" plugin_type=\"DataWareHouse\" " + extra + ">"
                + "<infoproperty name=\"Farve\" value=\"blå\" persistable=\"false\" /><assembly filename=\"GARRORIO.Tests.dll\" />" + deps + "</plugin>");
        }

        [Fact]
        public void FolderPluginsAreFoundAndOrderedByTheirDependencies()
        {
            // Each run gets its own GUID-named folder under the temp path, so repeated runs do not
            // see each other's configs.
            string folder = Path.Combine(Path.GetTempPath(), "plugins_" + Guid.NewGuid().ToString("N"));
            WritePluginConfig(folder, "A", "", "B");
            WritePluginConfig(folder, "B", "", "NS");
            WritePluginConfig(folder, "GARRORIO_MiddlePlugin", "");
            // C afhænger af et plugin, der ikke findes (en stavefejl), og kan ikke placeres.
            WritePluginConfig(folder, "C", "", "Mangler");
            // Five configs now exist. Four infos are expected, so this one, which has no class or
            // namespace, is dropped when infos are read. C still yields an info and is left out
            // only when plugins are built.
            File.WriteAllText(Path.Combine(folder, "ugyldig.plugin.config"), "<plugin title=\"mangler class\" />");

            ArrayList infos = ServiceLocator.PluginManagerLogic().InitializeFolderPluginInfos(folder, "Setup");
            // Every config gets the same Farve property and plugin type, so checking the first
            // info covers them.
            Assert.Equal(4, infos.Count);
            GARRORIOPluginInfo a = (GARRORIOPluginInfo)infos[0];
            Assert.Equal("blå", a["Farve"]);
            // The persistable="false" attribute in the config is what puts Farve in
            // NonPersistableInfo.
            Assert.Contains("Farve", a.NonPersistableInfo);
            Assert.Equal(PluginType.DataWareHouse, a.PluginType);

            ArrayList plugins = ServiceLocator.PluginManagerLogic().InitializeFolderPlugins(infos, new GARRORIOState());
            string order = "";
            foreach (ILDVPlugin plugin in plugins)
            {
                order += plugin.PluginInfo.IdentityName + " ";
            }
            // The middle plugin first, then each plugin after the ones it depends on; C stays out.
            Assert.Equal("GARRORIO_MiddlePlugin B A ", order);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SqlParametersAreFilledFromAnObjectAndQuotesAreDoubled()
        {
            // Each #Name# marker is replaced by the matching property of the anonymous object. The
            // text value has its single quote doubled inside the quotes that the template
            // supplies, true becomes 1, and the int 7 is written as is.
            string sql = Functions.AddSQLParameterObject("UPDATE t SET Navn = '#Navn#', Aktiv = #Aktiv# WHERE Id = #Id#",
                new { Navn = "O'Hara", Aktiv = true, Id = 7 });
            Assert.Equal("UPDATE t SET Navn = 'O''Hara', Aktiv = 1 WHERE Id = 7", sql);
        }

        [Fact]
        public void ParseBoolFallsBackOnEmptyAndRejectsOtherText()
        {
            // Empty text returns the given default (true). "False" parses whatever the default is.
            // Text that is not a boolean throws the library's own FormatException, not
            // System.FormatException.
            Assert.True(Functions.ParseBool("", true));
            Assert.False(Functions.ParseBool("False", true));
            Assert.Throws<GARRORIO.Common.Exceptions.FormatException>(() => Functions.ParseBool("ja", false));
        }
    }
}
