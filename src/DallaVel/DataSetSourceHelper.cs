/*
 * Opens a SQL2000Server connection from the given server info when constructed and exposes it
 * through DBServer. The finalizer disconnects it if it is still connected, at whatever time
 * garbage collection runs.
 */
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;

namespace DallaVel
{
    public class DataSetSourceHelper
    {
        private ISQLServer _dbServer;

        public DataSetSourceHelper(ISQLServerInfo sqlServerInfo)
        {

            this._dbServer = new SQL2000Server(sqlServerInfo);

            if (!this._dbServer.IsConnected())
            {
                this._dbServer.Connect();
            }
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the helper, so the disconnect is not
        /// deterministic.
        /// </summary>
        ~DataSetSourceHelper()
        {
            if (this._dbServer != null)
            {
                if (this._dbServer.IsConnected())
                    this._dbServer.Disconnect();
            }
        }

        public ISQLServer DBServer
        {
            get { return this._dbServer; }
        }
}
}
