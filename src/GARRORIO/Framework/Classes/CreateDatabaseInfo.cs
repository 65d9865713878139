/*
 * Carries the settings for creating one database: its name, untyped lists of data files, log files
 * and file groups, and a database options object. The constructor gives each list an empty
 * ArrayList and the options a new DatabaseOptionsInfo, so none of them starts null. Every setter
 * replaces the whole reference, and nothing checks what is put into the lists.
 */
using System;
using System.Collections;
using GARRORIO.Common;
using GARRORIO.Framework;
using GARRORIO.Domain.InfoClasses;

namespace GARRORIO.Framework.Classes
{
	[Serializable]
	public class CreateDatabaseInfo : Interface.ICreateDatabaseInfo
	{
		#region Attributter
		private IList _dataFileCollection;
		private IList _logFileCollection;
		private IList _fileGroups;
		private Interface.IDatabaseOptionsInfo _databaseOptions;
		private string _databaseName;
		#endregion

		/// <summary>
		/// The name is stored as given, and an empty string is accepted; DataWarehouseInfo passes
		/// one for its defaults.
		/// </summary>
		public CreateDatabaseInfo(string databaseName)
		{
			_databaseName = databaseName;
			_databaseOptions = new DatabaseOptionsInfo();
			_dataFileCollection = new ArrayList();
			_logFileCollection = new ArrayList();
			_fileGroups = new ArrayList();
		}

		#region Egenskaber
		public string DatabaseName
		{
			get{return _databaseName;}
			set{_databaseName = value;}
		}
		public IList DataFileCollection
		{
			get{return _dataFileCollection;}
			set{_dataFileCollection = value;}
		}
		public IList LogFileCollection
		{
			get{return _logFileCollection;}
			set{_logFileCollection = value;}
		}
		public IList FileGroups
		{
			get{return _fileGroups;}
			set{_fileGroups = value;}
		}
		public Interface.IDatabaseOptionsInfo DatabaseOptions
		{
			get{return _databaseOptions;}
			set{_databaseOptions = value;}
		}
		#endregion
	}
}
