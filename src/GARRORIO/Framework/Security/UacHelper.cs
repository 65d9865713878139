using System.Security.Principal;

namespace GARRORIO.Framework.Security
{
    /// <summary>
    /// Om processen kører med administratorrettigheder (under UAC: om den er startet med
    /// "kør som administrator").
    /// </summary>
    public static class UacHelper
    {
        public static bool IsProcessElevated
        {
            get { return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator); }
        }
    }
}
