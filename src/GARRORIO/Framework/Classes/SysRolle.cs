using System;

namespace GARRORIO.Framework.Classes
{
    public class SysRolle
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SysRolle(){}
        /// <summary>
        /// Property omkring rollenavnet
        /// </summary>
        public string RolleNavn
        {
            get;
            set;
        }

        /// <summary>
        /// Property der reurnerer rollenavnet med dv_ foran, så det kan matche det der er på SQL serveren
        /// </summary>
        public string NativeRoleTitle
        {
            get
            {
                // Throws if RolleNavn is null; a name that already starts with "dv_" is returned
                // unchanged.
                return (this.RolleNavn.StartsWith("dv_") ? "" : "dv_") + this.RolleNavn;
            }
        }
        /// <summary>
        /// Property der reurnerer rollenavnet med dv_ fjernet, så det kan matche det der er på GARRORIO serveren
        /// </summary>
        public string Title
        {
            get
            {
                // Removes only the leading three-character "dv_" prefix.
                return (this.RolleNavn.StartsWith("dv_") ? this.RolleNavn.Substring(3) : this.RolleNavn);
            }
        }
        /// <summary>
        /// En public variabel til at holde reference til parent objektet
        /// </summary>
        public object Parent;     
    }
}
