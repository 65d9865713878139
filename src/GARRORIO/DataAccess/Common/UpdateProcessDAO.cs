using System;
using System.Collections;
using GARRORIO.Common;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.DataAccess;
using GARRORIO.ServiceFacade;

namespace GARRORIO.DataAccess.Common
{
	/// <summary>
	/// Summary description for UpdateProcessDAO.
	/// </summary>
	public class UpdateProcessDAO : GARRORIO.Interfaces.DataAccess.IUpdateProcessDAO
	{
		#region Constructors
		public UpdateProcessDAO()
		{
		}
		#endregion

		/*******************************************************
		 * StartUpdateTransaction
		 * 
		 * Begin en transaktion, og placer et transaktionsflag på EDV
		 *******************************************************/
		public GARRORIO.Framework.Interface.ISQLServer BeginUpdateTransaction(GARRORIO.Framework.Interface.IDataWarehouseInfo transactionDataWarehouseInfo)
		{
			GARRORIO.Framework.Interface.ISQLServer sqlServer;

			// Opens its own connection to the selected EDV and datamart; the caller owns this
			// server object and must end it with CommitUpdateTransaction or
			// RollbackUpdateTransaction.
			sqlServer = GARRORIO.ServiceFacade.ServiceLocator.DatabaseServerHelper().GetSQLServer(transactionDataWarehouseInfo.ServerInfo,
				transactionDataWarehouseInfo.SelectedEDVName,transactionDataWarehouseInfo.SelectedDatamartName);

            // Setting Read Uncommitted isolation level and update lock timeouts
			sqlServer.DatabaseEDV.ExecuteImmediate(Const.SQL_REGISTER_UPDATE_TRANS_ISOLATION_LEVEL);
            sqlServer.DatabaseDM.ExecuteImmediate(Const.SQL_REGISTER_UPDATE_TRANS_ISOLATION_LEVEL);

			// The name "ONGOING_UPDATE" must match the name used by the commit and rollback
			// methods.
			sqlServer.BeginTransaction("ONGOING_UPDATE");

			// Backup the old lock timeout before setting it
            int backupLockTimeoutEDV = GetLockTimeOut(sqlServer.DatabaseEDV);
            // Read back before the change so it can be restored; a value of -1 means the timeout
            // could not be read.
            int backupLockTimeoutDM = GetLockTimeOut(sqlServer.DatabaseDM);

			// Setting the lock timeout of the datawarehouse
            sqlServer.DatabaseEDV.ExecuteImmediate(Const.SQL_SET_LOCK_TIMEOUT.Replace("#TimeOut#", 5000.ToString()));
            // A 5000 ms lock timeout makes a blocked statement fail after five seconds instead of
            // waiting indefinitely.
            sqlServer.DatabaseDM.ExecuteImmediate(Const.SQL_SET_LOCK_TIMEOUT.Replace("#TimeOut#", 5000.ToString()));
			
			try 
			{
				// The check runs on a separate connection, so it sees the flag as it was before
				// this transaction.
				if (HasOnGoingUpdateProcess(transactionDataWarehouseInfo) == false)
				{
					string strSql = Const.SQL_UPDATE_FLAG;
					// The flag is set inside the transaction; its row stays locked until the
					// transaction ends, so other wizards find the database in use.
					strSql = AddSQLParameter(strSql, "#Flag#", "opdatering_igang");
					strSql = AddSQLParameter(strSql, "#Vaerdi#", "1");
					sqlServer.DatabaseEDV.ExecuteImmediate(strSql);
				}
				else
				{
					// Thrown when another process holds the flag, or when the flag could not be
					// read because the check treats errors as "in use".
					throw new GARRORIO.Common.Exceptions.InUseException("Databasen er i brug af en anden Wizard, og der kan ikke foretages opdatering nu.");
				}
			} 
			catch (Exception ex) 
			{
				// The transaction begun here is rolled back and the lock timeouts restored before
				// the error is rethrown. Rethrowing with "throw ex" resets the stack trace.
				sqlServer.RollbackTransaction("ONGOING_UPDATE");
				sqlServer.DatabaseEDV.ExecuteImmediate(Const.SQL_SET_LOCK_TIMEOUT.Replace("#TimeOut#", backupLockTimeoutEDV.ToString()));
				sqlServer.DatabaseDM.ExecuteImmediate(Const.SQL_SET_LOCK_TIMEOUT.Replace("#TimeOut#", backupLockTimeoutDM.ToString()));
				sqlServer.Disconnect();
				throw ex;
			}

			// Revert to backed up lock timeouts
            sqlServer.DatabaseEDV.ExecuteImmediate(Const.SQL_SET_LOCK_TIMEOUT.Replace("#TimeOut#", backupLockTimeoutEDV.ToString()));
            // Restores the values read before the change; a read failure restores -1.
            sqlServer.DatabaseDM.ExecuteImmediate(Const.SQL_SET_LOCK_TIMEOUT.Replace("#TimeOut#", backupLockTimeoutDM.ToString()));
			return sqlServer;
		}

		/// <summary>
		/// Starts a second transaction with the same name, clears the flag and commits both. Throws
		/// PreconditionException when transactionServer is null.
		/// </summary>
		public void CommitUpdateTransaction(GARRORIO.Framework.Interface.ISQLServer transactionServer, GARRORIO.Framework.Interface.IDataWarehouseInfo transactionDataWarehouseInfo)
		{
			if (transactionServer != null)
			{
                // Setting Read Uncommitted isolation level and update lock timeouts
                transactionServer.DatabaseEDV.ExecuteImmediate(Const.SQL_REGISTER_UPDATE_TRANS_ISOLATION_LEVEL);
                transactionServer.DatabaseDM.ExecuteImmediate(Const.SQL_REGISTER_UPDATE_TRANS_ISOLATION_LEVEL);

                transactionServer.BeginTransaction("ONGOING_UPDATE");

                // Backup the old lock timeout before setting it
                int backupLockTimeoutEDV = GetLockTimeOut(transactionServer.DatabaseEDV);
                int backupLockTimeoutDM = GetLockTimeOut(transactionServer.DatabaseDM);

                // Setting the lock timeout of the datawarehouse
                transactionServer.DatabaseEDV.ExecuteImmediate(Const.SQL_SET_LOCK_TIMEOUT.Replace("#TimeOut#", 5000.ToString()));
                transactionServer.DatabaseDM.ExecuteImmediate(Const.SQL_SET_LOCK_TIMEOUT.Replace("#TimeOut#", 5000.ToString()));

				try 
				{
					// The flag is cleared only when it is still set.
					if (HasOnGoingUpdateProcess(transactionDataWarehouseInfo))
					{
						string strSql = Const.SQL_UPDATE_FLAG;
						strSql = AddSQLParameter(strSql, "#Flag#", "opdatering_igang");
						strSql = AddSQLParameter(strSql, "#Vaerdi#", "0");
						transactionServer.DatabaseEDV.ExecuteImmediate(strSql);
					}

					// Both "ONGOING_UPDATE" levels are committed: the one begun above and the one
					// begun by BeginUpdateTransaction.
					transactionServer.CommitTransaction("ONGOING_UPDATE");
					transactionServer.CommitTransaction("ONGOING_UPDATE");
				} 
				catch (Exception) { throw; }
                
                // Revert to backed up lock timeouts
                transactionServer.DatabaseEDV.ExecuteImmediate(Const.SQL_SET_LOCK_TIMEOUT.Replace("#TimeOut#", backupLockTimeoutEDV.ToString()));
                transactionServer.DatabaseDM.ExecuteImmediate(Const.SQL_SET_LOCK_TIMEOUT.Replace("#TimeOut#", backupLockTimeoutDM.ToString()));
			} else 
				throw new GARRORIO.Common.Exceptions.PreconditionException("Der er ikke specificeret en SQL-server");
		}

		public void RollbackUpdateTransaction(GARRORIO.Framework.Interface.ISQLServer transactionServer)
		{
			if (transactionServer != null)
			{
				// Rolls back the transaction named "ONGOING_UPDATE". Throws PreconditionException
				// when transactionServer is null.
				transactionServer.RollbackTransaction("ONGOING_UPDATE");
			} else 
				throw new GARRORIO.Common.Exceptions.PreconditionException("Der er ikke specificeret en SQL-server");

		}


		/*******************************************************
		 * HasOnGoingUpdateProcess
		 * 
		 * Undersøger hvorvidt EDV kommer fra et database-server
		 * hvor der er en anden proces som har igangsat en 
		 * opdatering af prøveprojektet.
		 *******************************************************/
		public bool HasOnGoingUpdateProcess(GARRORIO.Framework.Interface.IDataWarehouseInfo dataWarehouseInfo)
		{
			GARRORIO.Framework.Interface.ISQLServer sqlServer;
			bool HasOngoingUpdateProcess = false;
			// Uses its own connection and disconnects it at the end, independent of any
			// transaction the caller holds.
			sqlServer= GARRORIO.ServiceFacade.ServiceLocator.DatabaseServerHelper().GetSQLServer(dataWarehouseInfo.ServerInfo,
				dataWarehouseInfo.SelectedEDVName,dataWarehouseInfo.SelectedDatamartName);
			
			// Back up the current lock timeout
			int backupLockTimeoutEDV = GetLockTimeOut(sqlServer.DatabaseEDV);
			int backupLockTimeoutDM = GetLockTimeOut(sqlServer.DatabaseDM);

			// Setting the lock timeout of the datawarehouse
			sqlServer.DatabaseEDV.ExecuteImmediate(Const.SQL_SET_LOCK_TIMEOUT.Replace("#TimeOut#", 5000.ToString()));
			sqlServer.DatabaseDM.ExecuteImmediate(Const.SQL_SET_LOCK_TIMEOUT.Replace("#TimeOut#", 5000.ToString()));
			
			try 
			{
				// Defaults to "1", so when no flag row exists the result is true.
				string databaseFlagBitValue = "1";

				// Finding "opdatering_igang" value
				string strSql = Const.SQL_HENT_FLAG.Replace("#Flag#", "opdatering_igang");
				Hashtable resultTable = sqlServer.DatabaseEDV.ExecuteWithResults(strSql);

				if (resultTable.Count > 0)
				{
					// Only the first row is read; the value is compared as a string, so any value
					// other than "1" (for example "True") counts as not set.
					databaseFlagBitValue = (resultTable[0] as Hashtable)["FlagBitVaerdi"].ToString();
				}
		
				HasOngoingUpdateProcess = databaseFlagBitValue == "1";
			} 
			catch (Exception) 
			{
				// No need to log, since if db. is locked, a exception will be thrown.
				HasOngoingUpdateProcess = true;
			}

			// Revert to backed up lock timeout
			sqlServer.DatabaseEDV.ExecuteImmediate(Const.SQL_SET_LOCK_TIMEOUT.Replace("#TimeOut#", backupLockTimeoutEDV.ToString()));
			// Restored on both the success and error paths because the exception is caught above.
			sqlServer.DatabaseDM.ExecuteImmediate(Const.SQL_SET_LOCK_TIMEOUT.Replace("#TimeOut#", backupLockTimeoutDM.ToString()));

			sqlServer.Disconnect();
			
			return HasOngoingUpdateProcess;
		}

        /// <summary>
        /// Returns -1 when there is no result row or the "TimeOut" value does not parse as an
        /// integer.
        /// </summary>
        private int GetLockTimeOut(GARRORIO.Framework.Interface.ISQLDatabase database)
        {
            int returnValue = -1;

            Hashtable resultTable = database.ExecuteWithResults(Const.SQL_SELECT_LOCK_TIMEOUT);
            if (resultTable.Count > 0)
            {
                Hashtable lockTimeOut = resultTable[0] as Hashtable;
                try
                {
                    returnValue = int.Parse(lockTimeOut["TimeOut"].ToString());
                }
                catch (Exception)
                {
                    returnValue = -1;
                }
            }

            return returnValue;
        }

		/*******************************************************
		 * Help methods
		 * *****************************************************/
		private string AddSQLParameter(string strSQL, string parameterName, string parameterValue)
		{
			// Vi undkommer "single quotes" ved hjælp af ''
			parameterValue = parameterValue.Replace("'", "''");

			// Tilføj parameter samt værdi til SQL-streng.
			strSQL = strSQL.Replace(parameterName, parameterValue);

			return strSQL;
		}
	}
}
