using System;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.Interfaces.DBHelper;
using GARRORIO.Interfaces.Plugin;
using GARRORIO.Common.Exceptions;

namespace GARRORIO.ServiceFacade
{
    /// <summary>
    /// Denne Facade klasse indkapsler instantieringen af service-objekter.
    /// 
    /// Der skelnes mellem to typer service-objekter:
    /// - singleton - dette er objekter der oprettes første gang de anmodes. De gemmes i ServiceObjects og der
    ///   leveres samme instans (objektreference) i alle efterfølgende anmodninger om samme service-objekt.
    /// - ikke singleton - som udgangspunkt kan der kun eksistere et enkelt objekt af hver type, deraf udtrykket
    ///   singleton. Dog vil der for nogle typer af service-objekter kunne udstedes en anmodning om et objekt af
    ///   typen hvor det er hensigtsmæssigt at oprette en ny instans af typen i stedet for at hente en singleton.
    ///   Indgangen til disse typer er denne klasse.
    /// 
    /// </summary>
    public sealed class ServiceLocator
    {
        /// <summary>
        /// The constructor is private and all members are static, so the class is only used through
        /// its static accessors.
        /// </summary>
        private ServiceLocator()
        {
        }

        /// <summary>
        /// Denne metode anvendes til at hente objekter af typen IPluginManagerLogic.
        /// </summary>
        /// <returns>IPluginManagerLogic-objekt.</returns>
        public static IPluginManagerLogic PluginManagerLogic()
        {
            // The string must match a TypeId registered in ServiceTypeList exactly, because the
            // lookup is case-sensitive; a mismatch only shows up at run time.
            return (IPluginManagerLogic)GetObject("PluginManagerLogic");
        }

        /// <summary>
        /// Denne metode anvendes til at hente objekter af typen IWizardPluginManager
        /// </summary>
        /// <returns>
        /// IWizardPluginManager-objekt
        /// </returns>
        public static IWizardPluginManager PluginManager()
        {
            return (IWizardPluginManager)GetObject("PluginManager");
        }

        /// <summary>
        /// DatabaseServerHelper is registered as non-singleton, so every call returns a new helper
        /// instance.
        /// </summary>
        public static IDatabaseServerHelper DatabaseServerHelper()
        {
            return (IDatabaseServerHelper)GetObject("DatabaseServerHelper");
        }

        public static IDatawareHouseHelper DataWarehouseHelper()
        {
            return (IDatawareHouseHelper)GetObject("DataWarehouseHelper");
        }

        public static IUserLogic UserLogic()
        {
            return (IUserLogic)GetObject("UserLogic");
        }

        public static IPluginLogic PluginLogic()
        {
            return (IPluginLogic)GetObject("PluginLogic");
        }

        public static IUpdateProcessLogic UpdateProcessLogic()
        {
            return (IUpdateProcessLogic)GetObject("UpdateProcessLogic");
        }

        /// <summary>
        /// DatabaseServerLogicInternal, NS and SLS are separate ids for the same implementation
        /// type, each built with a different config DAO, and each is cached under its own id.
        /// </summary>
        public static IDatabaseServerLogic DatabaseServerLogicInternal()
        {
            return (IDatabaseServerLogic)GetObject("DatabaseServerLogicInternal");
        }

        public static IDatabaseServerLogic DatabaseServerLogicNS()
        {
            return (IDatabaseServerLogic)GetObject("DatabaseServerLogicNS");
        }

        public static IDatabaseServerLogic DatabaseServerLogicSLS()
        {
            return (IDatabaseServerLogic)GetObject("DatabaseServerLogicSLS");
        }

        public static IAccountSourceHelper AccountSourceHelper()
        {
            return (IAccountSourceHelper)GetObject("AccountSourceHelper");
        }

        /// <summary>
        /// This returns a shared instance, so state set on it is seen by every caller.
        /// </summary>
        public static IDataWarehouseConfigLogic DataWarehouseInternalPluginConfigLogic()
        {
            return (IDataWarehouseConfigLogic)GetObject("DataWarehouseInternalPluginConfigLogic");
        }

        public static IWizardEngine WizardEngine()
        {
            return (IWizardEngine)GetObject("WizardEngine");
        }

        /// <summary>
        /// The method used to fetch an instance of the IJobScheduleLogic type.
        /// </summary>
        /// <returns>
        /// An object of type IJobScheduleLogic.
        /// </returns>
        public static IJobScheduleLogic JobScheduleLogic()
        {
            return (IJobScheduleLogic)GetObject("JobScheduleLogic");
        }

        public static IDataWarehouseConfigLogic DataWarehouseNSPluginConfigLogic()
        {
            return (IDataWarehouseConfigLogic)GetObject("DataWarehouseNSPluginConfigLogic");
        }

        public static IDataWarehouseConfigLogic DataWarehouseSLSPluginConfigLogic()
        {
            return (IDataWarehouseConfigLogic)GetObject("DataWarehouseSLSPluginConfigLogic");
        }

        public static IDataWarehouseConfigLogic DataWarehouseCubePluginConfigLogic()
        {
            return (IDataWarehouseConfigLogic)GetObject("DataWarehouseCubePluginConfigLogic");
        }

        /// <summary>
        /// Denne metode henter objektet for den pågældende type.
        /// </summary>
        /// <param name="name">Navnet på den ønskede type der indgår i ServiceTypeList.</param>
        /// <returns>Et objekt der repræsenterer en instans af den ønskede type.</returns>
        private static object GetObject(string name)
        {
            // Every failure, whether an unknown id, an assembly or type that cannot be loaded, or
            // a constructor exception, ends up as a FatalSystemException with the original as the
            // inner exception.
            try
            {
                object serviceObject = null;

                ServiceType serviceType = ServiceTypeList.GetInstance.GetTypeDef(name);
                if (serviceType != null)
                {
                    //typen er registreret, opret objektet.
                    serviceObject = serviceType.GetObject();
                }
                else
                {
                    // This exception is thrown inside the try block, so callers never see it
                    // directly; it is wrapped by the catch below.
                    throw new Exception(
                        string.Format("TypeId '{0}' er ikke registreret.", name));
                }
                return serviceObject;
            }
            catch (Exception exc)
            {
                throw new FatalSystemException("Error getting object '" + name + "'", exc);
            }
        }
    }
}
