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
        Backward,

        // Other names the callers use for the two directions.
        Forwards = Forward,
        Next = Forward,
        MoveForward = Forward,
        Initated = Forward,
        Backwards = Backward,
        Previous = Backward,
        Reverse = Backward
    }


    /// <summary>
    /// Implicit values start at zero, so reordering changes any stored numeric value.
    /// </summary>
    public enum ExecutionMode
    {
        PreUpdate,
        PostUpdate,
        Create,

        // Other names the callers use: the first time a database gets a plugin's scripts (all
        // groups), an existing database (the Pre group) and the update after it (WizardOpdater).
        CreateNewEDV = Create,
        CreateNewDatamart = Create,
        CREATE = Create,
        InvariantFirstTime = Create,
        All = Create,
        CreateOnlyEDVStruc = PreUpdate,
        CreateOnlyDatamartStruc = PreUpdate,
        UPDATE = PreUpdate,
        InvariantAlways = PreUpdate,
        Upgrade = PreUpdate,
        Pre = PreUpdate,
        PostUpdateEDV = PostUpdate,
        PostUpdateDatamart = PostUpdate,
        POSTUPDATE = PostUpdate,
        Update = PostUpdate
    }
}
