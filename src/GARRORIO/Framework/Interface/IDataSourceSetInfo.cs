/*
 * Describes a data source set: its SQL Server connection and database, its ID, name and version,
 * and its dimension set.
 */
using GARRORIO.Common;
using GARRORIO.Framework.Common;

namespace GARRORIO.Framework.Interface
{
	public interface IDataSourceSetInfo
	{
		ISQLServerInfo SQLServerInfo { get; set; }

		string SQLServerName { get; }
		string DatabaseName { get; set; }

		int DataSetSourceID { get; set; }
		string DataSetSourceName { get; set; }
		string DataSetSourceVersion { get; set; }

		IDataSourceSetDimensionInfo DataSetSourceDimensionSet { get; set; }
	}
}
