/*
 * Turns plugin descriptions into plugin instances and decides the order in which the wizard runs
 * them. Folder and third-party discovery, the internal start and end plugins and the dummy plugins
 * come from the plugin-manager DAO, while individual instances are created by the plugin DAO.
 * InitializeFolderPlugins instantiates every described plugin and then repeatedly picks one whose
 * dependencies are already placed, so each plugin ends up after the plugins it depends on.
 * InitializeThirdPartyPlugin builds instances according to the plugin type and creates SQL-script
 * plugins directly from their files.
 */
using System;
using System.Collections.Generic;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.Interfaces.DataAccess;
using System.Collections;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;

using GARRORIO.ServiceFacade;
using GARRORIO.DataAccess.Plugin;
using GARRORIO.Common;
using GARRORIO.Interfaces;
using GARRORIO.Domain;
using GARRORIO.Common.Exceptions;
using GARRORIO.TALRENIXPlugin.SQLScript;
using GARRORIO.Interfaces.DBHelper;
using GARRORIO.Domain.DBHelper;
using System.IO;



namespace GARRORIO.BusinessLogic.Plugin
{
    public class PluginManagerLogic: IPluginManagerLogic
    {
        private IPluginManagerDAO _pluginManagerDAO;
        private IPluginDAO _pluginDAO;

        public PluginManagerLogic(IPluginManagerDAO pluginManagerDAO, IPluginDAO pluginDAO)
        {
            _pluginManagerDAO = pluginManagerDAO;
            _pluginDAO = pluginDAO;
        }

        #region IPluginManagerLogic Members

        public System.Collections.ArrayList InitializeTALRENIXFolderPlugins(string pluginFolderName, string pluginSchemaFolderName, GARRORIOState state)
        {
            return _pluginManagerDAO.InitializeIxraViaInFolder(pluginFolderName, pluginSchemaFolderName, state);
        }

        public System.Collections.ArrayList InitializeFolderPluginInfos(string pluginFolderName, string pluginSchemaFolderName)
        {
            return _pluginManagerDAO.InitializeThirdPartyPluginsInFolder(pluginFolderName, pluginSchemaFolderName);
        }

        public System.Collections.ArrayList InitializeFolderPlugins(System.Collections.ArrayList pluginInfos, GARRORIOState state)
        {
            ArrayList pluginsAll = new ArrayList();
            ArrayList plugins = new ArrayList();
            System.Collections.Hashtable foundPlugins = new System.Collections.Hashtable();

            // First pass: plugins with a non-blank DataSetDimensionSetSQL, excluding
            // GARRORIO_MiddlePlugin, so these come first in the queue. A repeated IdentityName
            // makes Hashtable.Add throw ArgumentException.
            foreach (GARRORIOPluginInfo pluginInfo in pluginInfos)
            {
                if (pluginInfo.DataSetDimensionSetSQL != null && pluginInfo.DataSetDimensionSetSQL.Trim() != "" && pluginInfo.IdentityName.Trim() != "GARRORIO_MiddlePlugin")
                {
                    ILDVPlugin plugin = _pluginDAO.InstanciatePlugin(pluginInfo, state);
                    pluginsAll.Add(plugin);
                    foundPlugins.Add(pluginInfo.IdentityName, false);

                } 
            }

            // Second pass: only the first GARRORIO_MiddlePlugin entry is queued, and break stops
            // the search there.
            foreach (GARRORIOPluginInfo pluginInfo in pluginInfos)
            {
                if (pluginInfo.IdentityName.Trim() == "GARRORIO_MiddlePlugin")
                {
                    ILDVPlugin plugin = _pluginDAO.InstanciatePlugin(pluginInfo, state);
                    pluginsAll.Add(plugin);
                    foundPlugins.Add(pluginInfo.IdentityName, false);
                    break;
                }
            }

            // Third pass: everything not yet queued, in input order. Each key starts as false,
            // meaning queued but not yet placed.
            foreach (GARRORIOPluginInfo pluginInfo in pluginInfos)
            {
                if (!foundPlugins.ContainsKey(pluginInfo.IdentityName))
                {
                    ILDVPlugin plugin = _pluginDAO.InstanciatePlugin(pluginInfo, state);
                    pluginsAll.Add(plugin);
                    foundPlugins.Add(pluginInfo.IdentityName, false);

                }
            }


            //Hvis listen pluginsAll er tom, er der intet at sortere.
            //Ellers skal der fortsættes i løkken derefter
            int i = 0;
            // Takes the first queued plugin whose dependencies are all marked true, then rescans
            // from the head. The scan ends when no remaining plugin can be placed, leaving
            // those plugins out of the result.
            while(i < pluginsAll.Count)
            {
                ILDVPlugin plugin = pluginsAll[i] as ILDVPlugin;
                i++;


                bool add = true;
               
                // A plugin with a null or empty dependency list is always placed when the scan
                // reaches it.
                if (plugin.PluginInfo.Dependencies != null && plugin.PluginInfo.Dependencies.Count > 0)
                {

                    foreach (string item in plugin.PluginInfo.Dependencies)
                    {
                        // SLS and NS are accepted as dependencies without any lookup. Every other
                        // dependency needs its plugin already placed, meaning its value is true.
                        if (item == "SLS" || item =="NS")
                            add &= true;
                        else
                        {
                                add &=
                                (foundPlugins.ContainsKey(item)
                                  && (bool)foundPlugins[item] == true
                                  );
                        }

                        // An identity that is not in foundPlugins can never become true, so this
                        // plugin stays unplaced. The message is logged each time the scan reaches
                        // the plugin again.
                        if ( item != "SLS" && item != "NS" && !foundPlugins.ContainsKey(item))
                        {
                            ExceptionLogging.Log("Pluginet " + plugin.PluginInfo.DisplayName 
                                + "(" + plugin.PluginInfo.IdentityName + ") forventer pluginet med identity:" + item + ", som ikke findes. Dette kan muligvis skyldes en stavefejl.");
                        }
                    }
                }


                // Example: queue [A, B], with A depending on B. A fails because B is false; B is
                // then placed, set to true and removed, and the scan restarts. A now passes,
                // giving [B, A]. If A and B depend on each other, neither passes, i runs past the
                // end and both are left out.
                if (add)
                {
                    //Luk rigtigt inde, da det kan være vi stadig
                    //ønsker at kører, hvis man aldrig kom ind i if (plugin.PluginInfo.Dependencies != null && plugin.PluginInfo.Dependencies.Count > 0)
                    foundPlugins[plugin.PluginInfo.IdentityName] = true;  //indsæt den nye liste med fundne pluigns

                        plugins.Add(plugin);
                        pluginsAll.Remove(plugin);
                        i = 0;
                }
                foreach (ILDVPlugin plg in plugins)
                {
                    if (pluginsAll.Contains(plg))
                    {
                        pluginsAll.Remove(plg);
                    }
                }
            }

            // The list holds only the placed plugins, in dependency order. Plugins with unmet or
            // circular dependencies are not returned, and no exception is raised for them.
            return plugins;
        }

        public ILDVPlugin InitializeInternalStartPlugin(GARRORIOState state)
        {
            return _pluginManagerDAO.InitializeInternalStartPlugin(state);
        }

        public ILDVPlugin InitializeInternalEndPlugin(GARRORIOState state)
        {
            return _pluginManagerDAO.InitializeInternalEndPlugin(state);
        }

        /// <summary>
        /// Returns the plugin infos the DAO derives from this third-party plugin and schema folder;
        /// InitializeThirdPartyPlugin builds its instances from this list.
        /// </summary>
        public System.Collections.ArrayList GetPluginInfos(ILDVPluginInfo pluginfo, string pluginSchemaFolderName)
        {
            ArrayList pluginInfos = _pluginManagerDAO.InitializeThirdPartyPlugin(pluginfo, pluginSchemaFolderName);
            return pluginInfos;
        }

        public System.Collections.ArrayList InitializeThirdPartyPlugin(ILDVPluginInfo pluginfo, string pluginSchemaFolderName, GARRORIOState state)
        {
            ArrayList pluginInfos = GetPluginInfos(pluginfo, pluginSchemaFolderName);
            ArrayList plugins = new ArrayList();

            // OEG plugins are all created by the plugin DAO. SQLScript plugins each get a new
            // StateController over state and their script file, with the info object attached. Any
            // other type throws InvariantException.
            switch (pluginfo.PluginType)
            {
                case GARRORIO.Common.PluginType.OEG:
                    foreach (GARRORIOPluginInfo info in pluginInfos)
                        plugins.Add(_pluginDAO.InstanciatePlugin(info, state));
                    break;
                case GARRORIO.Common.PluginType.SQLScript:
                    foreach (GARRORIOPluginInfo info in pluginInfos)
                    {
                        // The first missing script file throws a SystemException, and the plugins
                        // built before it are not returned.
                        if (File.Exists(info.Filename))
                        {
                            ILDVPlugin plugin = new SQLScriptPlugin(new GARRORIO.Domain.StateController.StateController(state), info.Filename);
                            plugin.PluginInfo = info;
                            plugins.Add(plugin);
                        }
                        else
                            throw new GARRORIO.Common.Exceptions.SystemException("SQL-filen eksisterer ikke.");
                    }
                    break;
                default:
                    throw new InvariantException("PluginType not supported: " + pluginfo.PluginType.ToString());
            }

            return plugins;
        }

        public ArrayList InitializeDummyPlugins(System.Collections.IList plugins, IDataWarehouseInfo dataWarehouseInfo, GARRORIOState state)
        {
            ISQLServerInfo SQLServerInfo = dataWarehouseInfo.ServerInfo;

            IDatabaseServerHelper databaseServerHelper = new SQL2000ServerHelper();
            ISQLServer SQLServer = databaseServerHelper.GetSQLServer(SQLServerInfo, dataWarehouseInfo.DataWarehouseEDVName, dataWarehouseInfo.DataWarehouseDMName);

            ArrayList errorInfos = new ArrayList();

            // Dummy plugins are requested only when an existing warehouse is being edited (both
            // create flags false); otherwise an empty list is returned.
            if (dataWarehouseInfo.CreateNewEDV == false && dataWarehouseInfo.CreateNewDatamart == false)
            {
                errorInfos = _pluginManagerDAO.InitializeDummyPlugins(plugins, SQLServer, state);
            }

            return errorInfos;
        }

        #endregion
    }
}
