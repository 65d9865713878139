/*
 * Describes one data set source: the SQL Server it lives on, its database, ID, name and version,
 * and its set of dimensions. Two instances are equal when server name, database name and source
 * name all match ignoring case. ID, version and dimensions play no part in equality.
 */
using System;

namespace GARRORIO.Framework.Classes
{
	[Serializable]
	public class DataSourceSetInfo : Interface.IDataSourceSetInfo
	{
		#region Attributter
		private Interface.ISQLServerInfo _sqlServer;
		private string _databaseName;
		private int _dataSetSourceID;
		private string _dataSetSourceName;
		/// <summary>
		/// The version starts as an empty string, while the database name and source name start as
		/// null.
		/// </summary>
		private string _dataSetSourceVersion = "";
		private Interface.IDataSourceSetDimensionInfo _DataSetSourceDimensionSet;
		#endregion
		public DataSourceSetInfo()
		{
			// Server info and dimension set start as fresh objects, so a new instance always has
			// an empty dimension set.
			_sqlServer = new Interface.SQLServerInfo();
			_DataSetSourceDimensionSet = new DataSourceSetDimensionInfo();
		}

		#region Egenskaber
		public Interface.ISQLServerInfo SQLServerInfo
		{
			get {return _sqlServer;}
			set {_sqlServer = value;}
		}
		public string SQLServerName
		{
			get
			{
				// Returns an empty string when SQLServerInfo has been set to null.
				if (_sqlServer!=null)
				{
					return _sqlServer.ServerName;
				}
				else
				{
					return "";
				}
			}
		}
		public string DatabaseName
		{
			get {return _databaseName;}
			set {_databaseName = value;}
		}
		public int DataSetSourceID
		{
			get {return _dataSetSourceID;}
			set {_dataSetSourceID = value;}
		}
		public string DataSetSourceName
		{
			get {return _dataSetSourceName;}
			set {_dataSetSourceName = value;}
		}
		public string DataSetSourceVersion
		{
			get {return _dataSetSourceVersion;}
			set {_dataSetSourceVersion = value;}
		}
		public Interface.IDataSourceSetDimensionInfo DataSetSourceDimensionSet
		{
			get {return _DataSetSourceDimensionSet;}
			set {_DataSetSourceDimensionSet = value;}
		}

		#endregion
		public override int GetHashCode()
		{
            return base.GetHashCode();
		}
		public override bool Equals(object obj) {
			// Any object that implements IDataSourceSetInfo can compare equal, not only this
			// class; null or any other type gives false.
			Interface.IDataSourceSetInfo otherObject = obj as Interface.IDataSourceSetInfo;
			if (otherObject == null)
				return false;
			// Each value is upper-cased before comparing, so server "sql01" matches "SQL01". A
			// null server info or a null name on either side throws NullReferenceException.
			return (SQLServerInfo.ServerName.ToUpper() == otherObject.SQLServerInfo.ServerName.ToUpper() && DatabaseName.ToUpper() == otherObject.DatabaseName.ToUpper() && DataSetSourceName.ToUpper() == otherObject.DataSetSourceName.ToUpper());
		}
	}
}
