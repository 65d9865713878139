/*
 * Lists the databases of the server assigned through DBServer whose DataWareHouseType is EDW. The
 * finalizer disconnects that server.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using GARRORIO.Framework.Interface;
using GARRORIO.Framework.Classes;
using GARRORIO.Common;
using GARRORIO.Interfaces.DBHelper;
using GARRORIO.ServiceFacade;

namespace GARRORIO.Domain.DBHelper
{
    public class SQL2000DatawareHouseHelper : GARRORIO.Interfaces.DBHelper.IDatawareHouseHelper
	{
        private IDatabaseServerHelper _DBHelper;
        private ISQLServer _dbServer;

		public SQL2000DatawareHouseHelper()
		{
			this._DBHelper = ServiceLocator.DatabaseServerHelper();
            _dbServer = null;
		}

        ~SQL2000DatawareHouseHelper()
        {
            // The server passed in through DBServer is disconnected when this helper is finalized,
            // whoever else holds a reference to it.
            if (_dbServer != null)
                _dbServer.Disconnect();
        }

        public ISQLServer DBServer
        {
            get { return _dbServer; }
            set { _dbServer = value; }
        }

        public IList DatawareHouses
        {
            get 
            {
                // Each read builds a new list. DBServer must already be set.
                ArrayList lst = new ArrayList();
                foreach (ISQLDatabase db in _dbServer.Databases)
                {
                    if (db.DataWareHouseType == DataWareHouseType.EDW)
                        lst.Add(db);
                }
                
                return lst;
            }
        }
    }
}
