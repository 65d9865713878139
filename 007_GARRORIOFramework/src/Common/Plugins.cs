using System.Windows.Forms;
using System.Xml.Serialization;
using GARRORIO.Common;

namespace GARRORIO.Framework.Common
{
    /// <summary>
    /// Implicit values start at zero, so reordering changes any stored numeric value.
    /// </summary>
    public enum GARRORIODialogDirection
    {
        Forward,
        Backward
    }


    /// <summary>
    /// Implicit values start at zero, so reordering changes any stored numeric value.
    /// </summary>
    public enum ExecutionMode
    {
        PreUpdate,
        PostUpdate,
        Create
    }
}
