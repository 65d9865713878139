/*
 * Describes one database file: its logical name, full path, initial size, growth, file group and
 * DatabaseFileType. FileName and FileExtension are not stored but are cut from the full path each
 * time they are read.
 */
using System;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;

namespace GARRORIO.Framework.Classes
{
	/// <summary>
	/// Implementering af IDatabaseFileInfo interfacet.
	/// </summary>
	[Serializable]
	public class DatabaseFileInfo : Interface.IDatabaseFileInfo
	{
		#region Attributter
		private string _logicalFileName;
		private string _fullLocation;
		private int _initialSize;
		private int _fileGrowth;
		private string _fileGroupName;
		private DatabaseFileType _fileType;
		#endregion


		public DatabaseFileInfo(DatabaseFileType fileType)
		{
			_fileType = fileType;
			_logicalFileName = "";
			_fullLocation = "";
			// Defaults are 10 for both initial size and growth, with empty strings rather than
			// null.
			_initialSize = 10;
            _fileGroupName = "";
            _fileGrowth = 10;
		}
		/// <summary>
		/// This overload does not set _fileGrowth, so it stays 0 instead of the default of 10.
		/// </summary>
		public DatabaseFileInfo(DatabaseFileType fileType, string fileName, string location, int initialSize, string fileGroupName)
		{
			_logicalFileName = fileName;
			_fullLocation = location;
			_initialSize = initialSize;
			_fileType = fileType;
			_fileGroupName = fileGroupName;
		}

		#region Egenskaber
		public string LogicalName
		{
			get {return _logicalFileName;}
			set {_logicalFileName = value;}
		}
		public string FileName
		{
			// Returns the text after the last backslash; "C:\Data\db.mdf" gives "db.mdf". With no
			// backslash, LastIndexOf returns -1 and the whole path is returned.
			get {return _fullLocation.Substring(_fullLocation.LastIndexOf(@"\")+1,_fullLocation.Length-(_fullLocation.LastIndexOf(@"\")+1));}
		}
		public string FileExtension
		{
			// Returns the text after the last dot, so "C:\Data\db.mdf" gives "mdf". With no dot
			// the whole path comes back, and a dot only in a folder name gives the text after that
			// dot.
			get {return _fullLocation.Substring(_fullLocation.LastIndexOf(@".")+1,_fullLocation.Length-(_fullLocation.LastIndexOf(@".")+1));}
		}
		public string FullLocation
		{
			get {return _fullLocation;}
			set {_fullLocation = value;}
		}
		public int InitialSize
		{
			get {return _initialSize;}
			set {_initialSize = value;}
		}
		public int FileGrowth
		{
			get {return _fileGrowth;}
			set {_fileGrowth = value;}
		}
		public string FileGroupName
		{
			get {return _fileGroupName;}
			set {_fileGroupName = value;}
		}
		public DatabaseFileType FileType
		{
			get {return _fileType;}
			set {_fileType = value;}
		}
		#endregion
	}
}
