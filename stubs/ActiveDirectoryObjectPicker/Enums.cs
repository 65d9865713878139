// Stand-in for the Active Directory object picker library (Tulpep.ActiveDirectoryObjectPicker),
// written for this project. No directory is searched: names are typed by the user.
using System;

namespace Tulpep.ActiveDirectoryObjectPicker
{
    /// <summary>
    /// Kinds of object the dialog can return.
    /// </summary>
    [Flags]
    public enum ObjectTypes
    {
        Users = 1,
        Groups = 2
    }

    /// <summary>
    /// Where the real picker would look. The stand-in searches nowhere; the value is only kept.
    /// </summary>
    public enum Locations
    {
        All,
        JoinedDomain
    }
}
