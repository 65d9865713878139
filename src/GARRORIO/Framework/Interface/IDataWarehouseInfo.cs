/*
 * Holds the data warehouse choices: whether to create a new EDV and a new datamart, the server,
 * creation settings for each, and the names of selected existing ones.
 */
using GARRORIO.Common;
namespace GARRORIO.Framework.Interface
{
    public interface IDataWarehouseInfo
    {
        bool CreateNewEDV { get; set; }
        bool CreateNewDatamart { get; set; }
        ISQLServerInfo ServerInfo { get; set; }
        ICreateDatabaseInfo CreateDatamartInfo { get; set; }
        ICreateDatabaseInfo CreateEDVInfo { get; set; }
        string SelectedDatamartName { get; set; }
        string SelectedEDVName { get; set; }
		string DataWarehouseEDVName { get;}
		string DataWarehouseDMName { get;}

    }
}
