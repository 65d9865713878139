/*
 * Describes one database file: logical name, location, initial size, growth, filegroup and file
 * type, with FileName and FileExtension read-only.
 */
using GARRORIO.Framework.Common;
using GARRORIO.Common;


namespace GARRORIO.Framework.Interface
{
	public interface IDatabaseFileInfo
	{
		string LogicalName { get; set; }
		string FileName {get;}
		string FileExtension {get;}
        string FullLocation { get; set; }
        int InitialSize { get; set; }
        int FileGrowth { get; set; }

        string FileGroupName{get;set;}

        DatabaseFileType FileType { get; set; }
        }
}
