/*
 * Loads and saves the settings of a single plugin whose dataset sources are held in a
 * ChosenDataSetSourcesInfosNS. Loading applies defaults unless the plugin was chosen in the last
 * run and both the EDV and the datamart already exist. In that case the stored settings are read,
 * and the plugin is added to the state controller's chosen plugins if the loaded info marks it as
 * chosen. The defaults amount to rebuilding the Hovedarter list from an XML file in the
 * application's base directory. Saving passes this plugin's info to the DAO, and the end-of-run
 * save does nothing for this plugin.
 */
using System;
using GARRORIO.Common.Exceptions;
using GARRORIO.Domain;
using GARRORIO.Domain.DBHelper;
using GARRORIO.Domain.InfoClasses;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;
using GARRORIO.Interface.Common;
using GARRORIO.Interfaces;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.Interfaces.DataAccess;
using GARRORIO.Interfaces.DBHelper;
using System.Collections; 

namespace GARRORIO.BusinessLogic.Common
{
	/// <summary>
	/// Summary description for DataWarehouseNSPluginConfigLogic.
	/// </summary>
	public class DataWarehouseNSPluginConfigLogic : IDataWarehouseConfigLogic
	{

		/// <summary>
		/// Reads and writes the settings of one plugin at a time, unlike the warehouse-wide DAO
		/// used for the internal configuration.
		/// </summary>
		private GARRORIO.Interfaces.DataAccess.IDataWarehouseTALRENIXPluginConfigDAO _dataWarehouseConfigDAO;
		private GARRORIO.Interfaces.DataAccess.IDatabaseServerDAO _databaseServerDAO;
        private GARRORIO.Interfaces.DataAccess.IJobScheduleDAO _jobScheduleDAO;

		public DataWarehouseNSPluginConfigLogic(GARRORIO.Interfaces.DataAccess.IDataWarehouseTALRENIXPluginConfigDAO dataWarehouseConfigDAO, GARRORIO.Interfaces.DataAccess.IDatabaseServerDAO databaseServerDAO, GARRORIO.Interfaces.DataAccess.IJobScheduleDAO jobScheduleDAO)
		{
			_dataWarehouseConfigDAO = dataWarehouseConfigDAO;
			_databaseServerDAO = databaseServerDAO;
            _jobScheduleDAO = jobScheduleDAO;
		}

        public void SetDefaultValues(IWizardPluginManager pluginManager, ILDVPluginInfo plugininfo)
        {
            // The Hovedarter list is the only default this plugin sets.
            this.SetDefaultHovedart(plugininfo); 
        }

		public void SaveConfiguration(ILDVPluginInfo pluginInfo, IStateController stateController)
		{
			IDataWarehouseInfo dataWarehouseInfo = stateController.DataWarehouseInfo;
			IDatabaseServerHelper sqlServerHelper = new SQL2000ServerHelper();
			ISQLServer sqlServer = sqlServerHelper.GetSQLServer(dataWarehouseInfo.ServerInfo, dataWarehouseInfo.DataWarehouseEDVName, dataWarehouseInfo.DataWarehouseDMName);
			if (dataWarehouseInfo != null)
			{
				// Only this plugin's info is saved, not the whole state controller.
				SaveChosenPluginInfo(sqlServer, pluginInfo);
			}
			else
			{
				throw new InvariantException("Der er ikke valgt et datavarehus.");
			}
			sqlServer.Disconnect();
		}

		public string VersionTjek(IDataWarehouseInfo DWInfo)
		{
			throw new NotImplementedException();
		}

		public void LoadConfiguration(IWizardPluginManager pluginManager, IStateController stateController, ILDVPluginInfo thisPluginInfo)
		{
			IDataWarehouseInfo dataWarehouseInfo = stateController.DataWarehouseInfo;
			IChosenPluginInfos chosenPluginInfos = stateController.ChosenPluginInfos;

			try
			{
                // A plugin that was not chosen in the last run gets defaults whatever the database
                // choices are, so its stored settings are not read.
                if (!thisPluginInfo.ChosenInLastWizardRun)
                {
                    SetDefaultValues(pluginManager, thisPluginInfo);
                }
				else if (dataWarehouseInfo.CreateNewEDV && dataWarehouseInfo.CreateNewDatamart)
				{
					SetDefaultValues(pluginManager, thisPluginInfo);
				}
				else if (!dataWarehouseInfo.CreateNewEDV && dataWarehouseInfo.CreateNewDatamart)
				{					
					SetDefaultValues(pluginManager, thisPluginInfo);
				}
				else if (!dataWarehouseInfo.CreateNewEDV && !dataWarehouseInfo.CreateNewDatamart)
				{
					IDatabaseServerHelper _sqlServerHelper = new SQL2000ServerHelper();

					// A connection is opened only in this branch, since the other branches do not
					// read from the database.
					ISQLServer server = _sqlServerHelper.GetSQLServer(dataWarehouseInfo.ServerInfo, dataWarehouseInfo.DataWarehouseEDVName, dataWarehouseInfo.DataWarehouseDMName);
					thisPluginInfo = this.LoadSpecificPluginInfo(server, thisPluginInfo);
                    if (thisPluginInfo.ChosenInLastWizardRun)
                    {
                        chosenPluginInfos.ChosenPluginInfosAll.Add(thisPluginInfo);
                        stateController.ChosenPluginInfos = chosenPluginInfos;
                    }

					server.Disconnect();
				}
				else
				{
					throw new InvariantException("Der er ingen aktiv database");
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public void SaveEndConfiguration(ILDVPluginInfo pluginInfo, IStateController stateController)
		{
		}

		#region Intern funktionalitet
		
		//SpecificPluginInfo

		private void SaveChosenPluginInfo(ISQLServer sqlServer, ILDVPluginInfo pluginInfo)
		{
			_dataWarehouseConfigDAO.SaveSpecificPluginInfo(sqlServer, pluginInfo);
		}

		private ILDVPluginInfo LoadSpecificPluginInfo(GARRORIO.Framework.Interface.ISQLServer server, ILDVPluginInfo thisPluginInfo)
		{
			return _dataWarehouseConfigDAO.LoadSpecificPluginInfo(server, thisPluginInfo);
		}

        /// <summary>
        /// Makes sure the plugin has a ChosenDataSetSourcesInfosNS, creating one if it is null, and
        /// empties its Hovedarter list. It then loads the Hovedarter from
        /// HovedartInfo_kontoplan.xml when the list is empty or has no entry with template name
        /// "Gl. standard". The casts expect ChosenDataSetSourcesInfos to be a
        /// ChosenDataSetSourcesInfosNS, and any other type raises InvalidCastException.
        /// </summary>
        private void SetDefaultHovedart(ILDVPluginInfo plugininfo)
        {
            if (plugininfo.ChosenDataSetSourcesInfos == null)
            {
                plugininfo.ChosenDataSetSourcesInfos = new ChosenDataSetSourcesInfosNS();
            }

            HovedartConfigXMLHelper hovedartInfoXMLHelper;
            ((ChosenDataSetSourcesInfosNS)plugininfo.ChosenDataSetSourcesInfos).Hovedarter.Clear();
            // Stays true unless an entry with the template name "Gl. standard" is found.
            bool defaultHovedarter = true;

            if (((ChosenDataSetSourcesInfosNS) plugininfo.ChosenDataSetSourcesInfos).Hovedarter.Count != 0)
            {
                foreach (HovedartInfo hAinfo in ((ChosenDataSetSourcesInfosNS) plugininfo.ChosenDataSetSourcesInfos).Hovedarter)
                {
                    if (hAinfo.TemplateName == "Gl. standard")
                    {
                        if (defaultHovedarter)
                        {
                            defaultHovedarter = false;
                        }
                    }
                }
            }

            if (((ChosenDataSetSourcesInfosNS)plugininfo.ChosenDataSetSourcesInfos).Hovedarter.Count == 0 || defaultHovedarter)
            {
                // The file is looked up in AppDomain.CurrentDomain.BaseDirectory, so it has to be
                // deployed next to the application.
                hovedartInfoXMLHelper = new HovedartConfigXMLHelper("HovedartInfo_kontoplan.xml",
                                                                    AppDomain.CurrentDomain.BaseDirectory, "");

                ((ChosenDataSetSourcesInfosNS) plugininfo.ChosenDataSetSourcesInfos).Hovedarter =
                    (IList) hovedartInfoXMLHelper.HovedartsConfig.Hovedarter();
            }
        }

		#endregion
	}
}
