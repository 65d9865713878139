using System.Collections;
using GARRORIO.Common;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.ServiceFacade;
using Xunit;

namespace GARRORIO.Tests
{
    public class WizardStartTests
    {
        [Fact]
        public void TheShippedPluginConfigsGiveTheInternalPluginsAndTheStandardPlugin()
        {
            GARRORIOState state = new GARRORIOState();
            IPluginManagerLogic logic = ServiceLocator.PluginManagerLogic();

            ILDVPlugin start = logic.InitializeInternalStartPlugin(state);
            Assert.Equal(Const.INTERNALSTART_PLUGIN_IDENTITYNAME, start.PluginInfo.IdentityName);
            Assert.EndsWith("InternalStart.xml", start.PluginInfo.PluginConfigEDVXMLFileLocation);
            Assert.Equal(PluginType.InternalEnd, logic.InitializeInternalEndPlugin(state).PluginInfo.PluginType);
            // The internal plugins' config files lie in the setup folder but are no TALRENIX plugins.
            Assert.Empty(logic.InitializeTALRENIXFolderPlugins(Configuration.SetupFolderName, Configuration.PluginSchemaFolderName, state));

            ArrayList plugins = logic.InitializeFolderPlugins(logic.InitializeFolderPluginInfos(Configuration.PluginFolderName, Configuration.PluginSchemaFolderName), state);
            ILDVPlugin standard = (ILDVPlugin)Assert.Single(plugins);
            Assert.Equal("Standard", standard.PluginInfo.IdentityName);
            Assert.Equal(PluginType.DataWareHouse, standard.PluginInfo.PluginType);
            Assert.Single(standard.PluginInfo.PluginModuleInfos);
        }
    }
}
