using System.Collections.Generic;

namespace GARRORIO.Framework.Classes
{
    public class SysBruger
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SysBruger(){}
        /// <summary>
        /// Property omkring brugerens login
        /// </summary>
        public string Login
        {
            // Joined with ";" into SysRolleBruger.UserList, so a null login throws there.
            get;
            set;
        }
        /// <summary>
        /// Property omkring brugerens brugernavn
        /// </summary>
        public string BrugerNavn
        {
            get;
            set;
        }
        /// <summary>
        /// Property omkring brugeren er en windows bruger
        /// </summary>
        public bool ErWindowsBruger
        {
            get;
            set;
        }
        /// <summary>
        /// Property omkring brugeren er en windows bruger gruppe
        /// </summary>
        public bool ErWindowsGruppe
        {
            get;
            set;
        }
        /// <summary>
        /// Liste med sysrolle objekter
        /// </summary>
        public List<SysRolle> RolleList;
    }
}
