using GARRORIO.Framework.Common;
using GARRORIO.Framework.Classes;

namespace GARRORIO.Framework.Interface
{
    /// <summary>
    /// One page of a plugin's wizard; each call is told which way the user is moving.
    /// </summary>
    public interface ILDVDialog
    {
        GARRORIODialogInfo GARRORIODialogInfo { get; }

        /// <summary>
        /// Takes the same direction argument as EndDisplay.
        /// </summary>
        void PreEndDisplay(GARRORIODialogDirection direction);

        /// <summary>
        /// let the plugin know the end of the display
        /// </summary>
        void EndDisplay(GARRORIODialogDirection direction);

        /// <summary>
        /// let the plugin know the start of the display
        /// </summary>
        void StartDisplay(GARRORIODialogDirection direction);


        /// <summary>
        /// let the plugin check if the moving is valid.
        /// </summary>
        bool ValidateTermination(GARRORIODialogDirection direction);
    }
}
