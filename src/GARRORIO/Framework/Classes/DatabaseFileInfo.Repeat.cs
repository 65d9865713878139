using System;
using GARRORIO.Common;
using GARRORIO.Common.Exceptions;
using GARRORIO.Framework.Interface;

namespace GARRORIO.Framework.Classes
{
    /// <summary>
    /// Specifies informationen for a database file.
    /// </summary>
    [Serializable]
    public class DatabaseFileInfo : IDatabaseFileInfo
    {
        private String _logicalFileName;
        private String _fullLocation;
        private Int32 _initialSize;
        private Int32 _fileGrowth;
        private String _fileGroupName;
        private DatabaseFileType _fileType;

        #region Constructors
        public DatabaseFileInfo(DatabaseFileType fileType)
        {
            _fileType = fileType;
            _logicalFileName = "";
            _fullLocation = "";
            // The type-only constructor defaults to 10 Mb initial size and 10 Mb growth. The full
            // constructor leaves FileGrowth at 0.
            _initialSize = 10;
            _fileGroupName = "";
            _fileGrowth = 10;
        }

        public DatabaseFileInfo(DatabaseFileType fileType, String fileName, String location, Int32 initialSize, String fileGroupName)
        {
            _logicalFileName = fileName;
            _fullLocation = location;
            _initialSize = initialSize;
            _fileType = fileType;
            _fileGroupName = fileGroupName;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// The logical name of the file.
        /// </summary>
        public String LogicalName
        {
            get { return _logicalFileName; }
            set
            {
                _logicalFileName = value;

            }
        }

        /// <summary>
        /// Filename without the file location.
        /// </summary>
        public String FileName
        {
            get
            {
                // Takes the text after the last backslash. For example, "D:\Data\x.ndf" gives
                // "x.ndf", and a path with no backslash is returned whole.
                return _fullLocation.Substring(_fullLocation.LastIndexOf("\\") + 1, _fullLocation.Length - (_fullLocation.LastIndexOf("\\") + 1));
            }
        }

        /// <summary>
        /// The extension of the file for instance .ndf, .mdf
        /// </summary>
        public String FileExtension
        {
            get
            {
                // Takes the text after the last dot, without the dot. For example, "D:\Data\x.ndf"
                // gives "ndf", and a path with no dot is returned whole.
                return _fullLocation.Substring(_fullLocation.LastIndexOf(".") + 1, _fullLocation.Length - (_fullLocation.LastIndexOf(".") + 1));
            }
        }

        /// <summary>
        /// The physical location of the file. If the file doesn't exist, the specified directory will be created when the filegroup is
        /// created.
        /// </summary>
        public String FullLocation
        {
            get { return _fullLocation; }
            set { _fullLocation = value; }
        }

        /// <summary>
        /// The initial size of the file in Mb.
        /// </summary>
        public Int32 InitialSize
        {
            get { return _initialSize; }
            set { _initialSize = value; }
        }
        
        /// <summary>
        /// The file growth when autogrowth is specified of the file in Mb.
        /// </summary>
        public Int32 FileGrowth
        {
            get { return _fileGrowth; }
            set { _fileGrowth = value; }
        }

        /// <summary>
        /// The name of the filegroup the file should be associated with.
        /// </summary>
        public String FileGroupName
        {
            get { return _fileGroupName; }
            set { _fileGroupName = value; }
        }

        /// <summary>
        /// The type of the file.
        /// </summary>
        public DatabaseFileType FileType
        {
            get { return _fileType; }
            set { _fileType = value; }
        }
        #endregion Public Properties
    }
}
