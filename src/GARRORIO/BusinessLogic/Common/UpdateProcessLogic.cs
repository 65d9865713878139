/*
 * Manages the update transaction that stops two wizards from updating the same data warehouse at
 * once. BeginUpdateTransaction takes the caller's current server, if there is one, and returns the
 * server to use from then on. It keeps a live transaction on the same server and EDV, and
 * otherwise disconnects and asks the DAO for a new one. A new transaction is begun only when the
 * DAO reports no ongoing update process, and commit, rollback and that check go straight to the
 * DAO.
 */
using System;
using GARRORIO.Common.Exceptions;
using GARRORIO.Framework.Interface;
using GARRORIO.Interfaces.BusinessLogic;
using GARRORIO.Interfaces.DataAccess;

namespace GARRORIO.BusinessLogic.Common
{
	public class UpdateProcessLogic : IUpdateProcessLogic
	{
		private IUpdateProcessDAO _transactionDAO;

		#region Constructors

		public UpdateProcessLogic(IUpdateProcessDAO updateProcessCreatorDAO)
		{
			_transactionDAO = updateProcessCreatorDAO;
		}

		#endregion

		#region IUpdateProcessLogic Members

		public ISQLServer BeginUpdateTransaction(ISQLServer transactionServer, IDataWarehouseInfo transactionDataWarehouseInfo)
		{
			// With no warehouse info, or with a new datamart, the passed server is returned
			// unchanged and no transaction is started.
			if (transactionDataWarehouseInfo != null && !transactionDataWarehouseInfo.CreateNewDatamart)
			{
				if (transactionServer == null)
				{
					transactionServer = DoCreateUpdateTransaction(transactionDataWarehouseInfo);
				}
				else
				{
					// A server that is no longer in a transaction or no longer connected is
					// dropped, and a fresh transaction is sought.
					if (!transactionServer.IsInTransaction || !transactionServer.IsConnected())
					{
						transactionServer.Disconnect();
						transactionServer = DoCreateUpdateTransaction(transactionDataWarehouseInfo);
					}
					else
					{
						// A live transaction on another server or EDV is rolled back first. The
						// old server object is then passed on so that DoCreateUpdateTransaction
						// can compare it against the warehouse info.
						if (!SameServer(transactionServer, transactionDataWarehouseInfo))
						{
							RollbackUpdateTransaction(transactionServer);
							transactionServer.Disconnect();
							transactionServer = DoCreateUpdateTransaction(transactionServer, transactionDataWarehouseInfo);
						}
					}
				}
			}
			return transactionServer;
		}

		/// <summary>
		/// Compares the server name and the EDV database name without regard to case, using
		/// ToUpper. For example, server "dw01" with EDV "edv" matches ServerName "DW01" and EDV
		/// name "EDV". A null server gives false.
		/// </summary>
		public bool SameServer(ISQLServer transactionServer, IDataWarehouseInfo transactionDataWarehouseInfo)
		{
			return transactionServer != null &&
				   transactionServer.Name.ToUpper() == transactionDataWarehouseInfo.ServerInfo.ServerName.ToUpper() && transactionServer.DatabaseEDV.Name.ToUpper() == transactionDataWarehouseInfo.DataWarehouseEDVName.ToUpper();
		}

		public void CommitUpdateTransaction(ISQLServer transactionServer, IDataWarehouseInfo transactionDataWarehouseInfo)
		{
			_transactionDAO.CommitUpdateTransaction(transactionServer, transactionDataWarehouseInfo);
		}

		public void RollbackUpdateTransaction(ISQLServer transactionServer)
		{
			_transactionDAO.RollbackUpdateTransaction(transactionServer);
		}

		/// <summary>
		/// Returnerer true, hvis der i fht til datain findes en aktiv updateproces
		/// </summary>
		public bool HasOnGoingUpdateProcess(IDataWarehouseInfo transactionDataWarehouseInfo)
		{
			return _transactionDAO.HasOnGoingUpdateProcess(transactionDataWarehouseInfo);
		}

		#endregion

		#region Middlelaget

		/// <summary>
		/// Begins a transaction through the DAO when no update process is running. If one is
		/// running, the given server is returned as it is when it matches the warehouse, and
		/// otherwise a GUIException is thrown.
		/// </summary>
		private ISQLServer DoCreateUpdateTransaction(ISQLServer transactionServer, IDataWarehouseInfo transactionDataWarehouseInfo)
		{
			if (!HasOnGoingUpdateProcess(transactionDataWarehouseInfo))
			{
				transactionServer = _transactionDAO.BeginUpdateTransaction(transactionDataWarehouseInfo);
			}
			else
			{
				if (transactionServer == null || !SameServer(transactionServer, transactionDataWarehouseInfo))
				{
					throw new GUIException("Databasen er i brug af en anden Wizard og kan ikke opdateres nu.");
				}
			}
			return transactionServer;
		}

		/// <summary>
		/// Used when there is no server to compare, so a running update process always ends in the
		/// GUIException.
		/// </summary>
		private ISQLServer DoCreateUpdateTransaction(IDataWarehouseInfo transactionDataWarehouseInfo)
		{
			return DoCreateUpdateTransaction(null, transactionDataWarehouseInfo);
		}

		#endregion
	}
}
