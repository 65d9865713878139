/*
 * Holds the choices for the data warehouse that modules work in: the target server and, for the
 * EDV and the datamart databases, either a new database to create or an existing one picked by
 * name. One flag per database decides which applies, and DataWarehouseEDVName and
 * DataWarehouseDMName return the name in effect. The constructor sets empty create infos and empty
 * selected names. Both flags start false, so by default both resolved names are empty strings
 * rather than null.
 */
using System;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Framework;
using GARRORIO.Framework.Classes;

namespace GARRORIO.Framework.Interface
{
	/// <summary>
	/// Information omkring den data warehouse hvori DK1 moduler (plugins) kan lave operationer i.
	/// </summary>
	[Serializable]
	public class DataWarehouseInfo : IDataWarehouseInfo
	{
		#region Attributter
		private bool _createNewEDV;
		private bool _createNewDatamart;
		private ISQLServerInfo _serverInfo;
		private ICreateDatabaseInfo _createDatamartInfo;
		private ICreateDatabaseInfo _createEDVInfo;
		private string _selectedDatamartName;
		private string _selectedEDVName;
		#endregion
		public DataWarehouseInfo()
		{
			_serverInfo = new SQLServerInfo();
            _createDatamartInfo = new CreateDatabaseInfo("");
            _createEDVInfo = new CreateDatabaseInfo("");
            _selectedDatamartName = "";
            _selectedEDVName = "";
		}
		#region Egenskaber
		public bool CreateNewEDV
		{
			get {return _createNewEDV;}
			set {_createNewEDV = value;}
		}
		public bool CreateNewDatamart
		{
			get {return _createNewDatamart;}
			set {_createNewDatamart = value;}
		}
		public ISQLServerInfo ServerInfo
		{
			get {return _serverInfo;}
			set {_serverInfo = value;}
		}
		public ICreateDatabaseInfo CreateDatamartInfo
		{
			get {return _createDatamartInfo;}
			set {_createDatamartInfo = value;}
		}
		public ICreateDatabaseInfo CreateEDVInfo
		{
			get {return _createEDVInfo;}
			set {_createEDVInfo = value;}
		}
		public string SelectedDatamartName
		{
			get {return _selectedDatamartName;}
			set {_selectedDatamartName = value;}
		}
		public string SelectedEDVName
		{
			get {return _selectedEDVName;}
			set {_selectedEDVName = value;}
		}
		public string DataWarehouseEDVName
		{
			get
			{
				// With the flag set, the name comes from the create info, or is null if that info
				// was set to null. Otherwise the selected name is used, even when a create info
				// name has been filled in.
				if (_createNewEDV==true)
				{
					if (_createEDVInfo!=null)
					{
						return _createEDVInfo.DatabaseName;
					}
					else
					{
						return null;
					}
				}
				else
				{
					return _selectedEDVName;
				}
			}
		}
		public string DataWarehouseDMName
		{
			get
			{
				// Follows the same rule as the EDV name: with CreateNewDatamart true and
				// CreateDatamartInfo.DatabaseName "DM1", the result is "DM1" whatever
				// SelectedDatamartName holds.
				if (_createNewDatamart==true)
				{
					if (_createDatamartInfo!=null)
					{
						return _createDatamartInfo.DatabaseName;
					}
					else
					{
						return null;
					}
				}
				else
				{
					return _selectedDatamartName;
				}
			}
		}
		#endregion
	}
}
