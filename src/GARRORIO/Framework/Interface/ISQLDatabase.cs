/*
 * One database on a server: it wraps a native object, reports its type, server and names, runs SQL
 * commands with or without result sets, and reports transaction state.
 */
using GARRORIO.Framework.Common;
using GARRORIO.Common;

namespace GARRORIO.Framework.Interface
{
	public interface ISQLDatabase
	{
		object NativeSQLDatabaseObject { get; set; }
		GARRORIO.Common.DBType DBType { get; }

		DataWareHouseType DataWareHouseType { get; set; }

		ISQLServer Server { get; }

		string Name { get; }

        string EDVName { get; }

        void ExecuteImmediate(string strCommand);

		System.Data.DataSet ExecuteWithResultsAsDataSet(string strCommand);

        System.Collections.Hashtable ExecuteWithResults(string strCommand);
        System.Collections.Hashtable ExecuteWithResults(string strCommand, int resultSetIndex);

        bool IsInTransaction();
	}
}
