using System.Collections;

namespace GARRORIO.Framework.Interface
{
    /// <summary>
    /// The name, files, file groups and options of a database that is to be created.
    /// </summary>
    public interface ICreateDatabaseInfo
    {
        string DatabaseName { get; set; }
        IList DataFileCollection { get; set; }
        IList LogFileCollection { get; set; }
        IList FileGroups { get; set; }
        IDatabaseOptionsInfo DatabaseOptions { get; set; }
    }
}
