/*
 * Holds the fixed registry that maps each service TypeId to a class name, an assembly, a singleton
 * flag and the TypeIds of its constructor dependencies. A static constructor fills the list once,
 * and GetTypeDef resolves names against it for both ServiceLocator.GetObject and
 * ServiceType.GetConstructorArgObjects. For example, DatabaseServerLogicNS resolves
 * DatabaseServerDAO and DataWarehouseNSPluginConfigDAO through this same list, builds them, and
 * passes them in that order to its constructor. Singleton results are cached in ServiceObjects
 * under the TypeId, so entries that share one class still get separate instances.
 */
using System.Collections.Generic;

namespace GARRORIO.ServiceFacade
{
    /// <summary>
    /// The ServiceTypeList contains a collection of ServiceTypes. To make the 
    /// ServiceTypeList a Singleton, the class has been declared sealed.
    /// </summary>
    public sealed class ServiceTypeList
    {
        #region singleton stuff
        private static readonly ServiceTypeList instance;

        /// <summary>
        /// Runs once, before the class is first used, so every entry is in place before any lookup.
        /// Dependency ids are resolved only at request time, which lets an entry name a TypeId
        /// registered further down, as the logic entries do with the DAO entries.
        /// </summary>
        static ServiceTypeList()
        {
            instance = new ServiceTypeList();
            // The list must exist before the Add calls below. The helper entries pass false for
            // isSingleton, so ServiceType.GetObject builds a new helper on each request and never
            // stores it in ServiceObjects.
            typeList = new List<ServiceType>();
            
            //Helpers
            typeList.Add(new ServiceType("DatabaseServerHelper", "GARRORIO.Domain.DBHelper.SQL2000ServerHelper", "GARRORIO.Domain",false));
            typeList.Add(new ServiceType("DataWarehouseHelper", "GARRORIO.Domain.DBHelper.SQL2000DatawareHouseHelper", "GARRORIO.Domain", false));
            typeList.Add(new ServiceType("AccountSourceHelper", "GARRORIO.Domain.DBHelper.SQL2000AccountSourceHelper", "GARRORIO.Domain", false));

            //Internal
            typeList.Add(new ServiceType("DatabaseServerLogicInternal", "GARRORIO.BusinessLogic.Common.DatabaseServerLogic", "GARRORIO.BusinessLogic", true,
                "DatabaseServerDAO", "DataWarehouseInternalPluginConfigDAO"));

            //NS
            typeList.Add(new ServiceType("DatabaseServerLogicNS", "GARRORIO.BusinessLogic.Common.DatabaseServerLogic", "GARRORIO.BusinessLogic", true,
                "DatabaseServerDAO", "DataWarehouseNSPluginConfigDAO"));

            //SLS
            typeList.Add(new ServiceType("DatabaseServerLogicSLS", "GARRORIO.BusinessLogic.Common.DatabaseServerLogic", "GARRORIO.BusinessLogic", true,
                "DatabaseServerDAO", "DataWarehouseSLSPluginConfigDAO"));

            //Common
            typeList.Add(new ServiceType("JobScheduleLogic", "GARRORIO.BusinessLogic.Common.JobScheduleLogic", "GARRORIO.BusinessLogic", true,
                "JobScheduleDAO"));
            // The strings after true become ConstructorArg indexes 0, 1 and 2, and their objects
            // are passed in that order. The order must therefore match a public constructor of the
            // target class for Activator to bind it.
            typeList.Add(new ServiceType("DataWarehouseInternalPluginConfigLogic", "GARRORIO.BusinessLogic.Common.DataWarehouseInternalPluginConfigLogic", "GARRORIO.BusinessLogic", true,
                "DataWarehouseInternalPluginConfigDAO", "DatabaseServerDAO", "JobScheduleDAO"));
            // DataWarehouseNSPluginConfigDAO is also the second dependency of
            // DatabaseServerLogicNS. Because its own entry is a singleton, both logic objects
            // receive the same instance.
            typeList.Add(new ServiceType("DataWarehouseNSPluginConfigLogic", "GARRORIO.BusinessLogic.Common.DataWarehouseNSPluginConfigLogic", "GARRORIO.BusinessLogic", true,
                "DataWarehouseNSPluginConfigDAO", "DatabaseServerDAO", "JobScheduleDAO"));
            typeList.Add(new ServiceType("DataWarehouseCubePluginConfigLogic", "GARRORIO.BusinessLogic.Common.DataWarehouseCubePluginConfigLogic", "GARRORIO.BusinessLogic", true,
                "DataWarehouseCubePluginConfigDAO", "DatabaseServerDAO", "JobScheduleDAO"));
            typeList.Add(new ServiceType("DataWarehouseSLSPluginConfigLogic", "GARRORIO.BusinessLogic.Common.DataWarehouseSLSPluginConfigLogic", "GARRORIO.BusinessLogic", true,
                "DataWarehouseSLSPluginConfigDAO", "DatabaseServerDAO", "JobScheduleDAO"));

            //CommonDA
            typeList.Add(new ServiceType("JobScheduleDAO", "GARRORIO.DataAccess.Common.JobScheduleDAO", "GARRORIO.DataAccess", true));
            // DatabaseServerDAO is listed as a dependency by three DatabaseServerLogic entries and
            // four config logic entries. Each of them is handed the one cached instance.
            typeList.Add(new ServiceType("DatabaseServerDAO", "GARRORIO.DataAccess.Common.DatabaseServerDAO", "GARRORIO.DataAccess", true));
            typeList.Add(new ServiceType("DataWarehouseInternalPluginConfigDAO", "GARRORIO.DataAccess.Common.DataWarehouseInternalPluginConfigDAO", "GARRORIO.DataAccess", true));
            typeList.Add(new ServiceType("DataWarehouseNSPluginConfigDAO", "GARRORIO.DataAccess.Common.DataWarehouseNSPluginConfigDAO", "GARRORIO.DataAccess", true));
            typeList.Add(new ServiceType("DataWarehouseSLSPluginConfigDAO", "GARRORIO.DataAccess.Common.DataWarehouseSLSPluginConfigDAO", "GARRORIO.DataAccess", true));
            typeList.Add(new ServiceType("DataWarehouseCubePluginConfigDAO", "GARRORIO.DataAccess.Common.DataWarehouseCubePluginConfigDAO", "GARRORIO.DataAccess", true));

            //Wizard
            typeList.Add(new ServiceType("WizardEngine", "GARRORIO.Wizard.WizardEngine", "GARRORIO.Wizard", true));

            //PluginLogic
            typeList.Add(new ServiceType("PluginManagerLogic", "GARRORIO.BusinessLogic.Plugin.PluginManagerLogic", "GARRORIO.BusinessLogic", true,
                "PluginManagerDAO", "PluginDAO"));
            // PluginDAO is also a dependency of PluginManagerLogic above, and both resolve to the
            // same singleton.
            typeList.Add(new ServiceType("PluginLogic", "GARRORIO.BusinessLogic.Plugin.PluginLogic", "GARRORIO.BusinessLogic", true,
                "PluginDAO"));

            //PlugInDA
            typeList.Add(new ServiceType("PluginManagerDAO", "GARRORIO.DataAccess.Plugin.PluginManagerDAO", "GARRORIO.DataAccess", true));
            typeList.Add(new ServiceType("PluginDAO", "GARRORIO.DataAccess.Plugin.PluginDAO", "GARRORIO.DataAccess", true));

            //Wizard
            typeList.Add(new ServiceType("PluginManager", "GARRORIO.Wizard.PluginManager", "GARRORIO.Wizard", true));

            //UpdateProcessLogic
            typeList.Add(new ServiceType("UpdateProcessLogic", "GARRORIO.BusinessLogic.Common.UpdateProcessLogic", "GARRORIO.BusinessLogic", true,
                "UpdateProcessDAO"));

            //UpdateProcessDA
            typeList.Add(new ServiceType("UpdateProcessDAO", "GARRORIO.DataAccess.Common.UpdateProcessDAO", "GARRORIO.DataAccess", true));
            
            //UserLogic
            typeList.Add(new ServiceType("UserLogic", "GARRORIO.BusinessLogic.Common.UserLogic", "GARRORIO.BusinessLogic", true,
                "UserDAO"));

            //UserDA
            typeList.Add(new ServiceType("UserDAO", "GARRORIO.DataAccess.Common.UserDAO", "GARRORIO.DataAccess", true));

        }

        private ServiceTypeList()
        {
        }
        #endregion

        #region private fields
        /// <summary>
        /// Filled only by the static constructor and read by GetTypeDef.
        /// </summary>
        private static List<ServiceType> typeList;
        #endregion
		
        #region properties
        /// <summary>
        /// The method to fetch the ServiceTypeList object.
        /// </summary>
        public static ServiceTypeList GetInstance
        {
            get
            {
                return instance;
            }
        }
        #endregion

        /// <summary>
        /// This method searches the ServiceTypeList for a specific ServiceType.
        /// </summary>
        /// <param name="typeId">The TypeId that identifies the ServiceType.</param>
        /// <returns>
        /// A refernece to the found ServiceType object - if nothing is found, then 
        /// null is returned.
        /// </returns>
        public ServiceType GetTypeDef(string typeId)
        {
            ServiceType serviceType = null;
            // Scans linearly in registration order. The first matching entry wins, so a duplicate
            // id further down would never be returned.
            foreach (ServiceType st in typeList)
            {
                // String == compares ordinally, so the lookup is case-sensitive.
                if (typeId == st.TypeId)
                {
                    serviceType = st;
                    break;
                }
            }

            // Returns null when nothing matches; ServiceLocator.GetObject turns that into an
            // exception naming the id.
            return serviceType;
        }

        /// <summary>
        /// Exposes the live list rather than a copy, so entries added or changed through it affect
        /// every later GetTypeDef call.
        /// </summary>
        public List<ServiceType> TypeList
        {
            get
            {
                return typeList;
            }
        }
    }
}
