/*
 * Forwards plugin instantiation and the plugin-config-file check straight to the injected plugin
 * DAO, adding no logic of its own.
 */
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.Framework.Interface;
using GARRORIO.DataAccess.Plugin;
using GARRORIO.Interfaces.DataAccess;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework;
using GARRORIO.Interfaces;

namespace GARRORIO.BusinessLogic.Plugin
{
    public class PluginLogic : IPluginLogic
    {
        private IPluginDAO _pluginDAO;

        public PluginLogic(IPluginDAO pluginDAO)
        {
            _pluginDAO = pluginDAO;
        }
        #region IPluginLogic Members

        public GARRORIO.Framework.Interface.ILDVPlugin InstanciatePlugin(GARRORIOPluginInfo pluginInfo, GARRORIOState state)
        {
            return _pluginDAO.InstanciatePlugin(pluginInfo, state);
        }

        /// <summary>
        /// The schema folder name is passed through unchanged, and the DAO decides what counts as a
        /// module config file.
        /// </summary>
        public bool IsPluginModuleConfigFile(System.IO.FileInfo fileInfo, string strPluginSchemaFolderName)
        {
            return _pluginDAO.IsPluginModuleConfigFile(fileInfo, strPluginSchemaFolderName);
        }

        #endregion
    }
}
