using System.Collections.Generic;

namespace GARRORIO.Framework.Classes
{
    public  class SysModul
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SysModul() { }
        /// <summary>
        /// Property omkring modulets Id
        /// </summary>
        public int ModulID
        {
            get;
            set;
        }
        /// <summary>
        /// Property omkring modulets navn
        /// </summary>
        public string ModulNavn
        {
            get;
            set;
        }
        /// <summary>
        /// Property omkring modulets version
        /// </summary>
        public string ModulVersion
        {
            get;
            set;
        }
        /// <summary>
        /// Liste med SysRolle objekter
        /// </summary>
        public List<SysRolle> RolleList;
        /// <summary>
        /// En public variabel til at holde reference til parent objektet
        /// </summary>
        public object Parent;
    }
}
