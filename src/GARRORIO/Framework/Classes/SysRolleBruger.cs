using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace GARRORIO.Framework.Classes
{
    public class SysRolleBruger
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SysRolleBruger() { }
        /// <summary>
        /// Property omkring rollenavnet der tildeles til en SysBruger
        /// </summary>
        public string RolleNavn
        {
            get;
            set;
        }
        /// <summary>
        /// Property omkring propertyen der returnere rollenavnet med dv_ foran
        /// </summary>
        public string NativeRoleTitle
        {
            get
            {
                // Throws if RolleNavn is null; a name already starting with "dv_" is not prefixed
                // twice.
                return (this.RolleNavn.StartsWith("dv_") ? "" : "dv_") + this.RolleNavn;
            }
        }
        /// <summary>
        /// Property omkring propertyen der returnere rollenavnet med dv_ fjernet
        /// </summary>
        public string Title
        {
            get
            {
                // Strips exactly the three characters of "dv_", for example "dv_Admin" becomes
                // "Admin".
                return (this.RolleNavn.StartsWith("dv_") ? this.RolleNavn.Substring(3) : this.RolleNavn);
            }
        }
        /// <summary>
        /// Liste med SysBruger objekter
        /// </summary>
        public List<SysBruger> BrugerList;
        /// <summary>
        /// Property omkring hvilke brugere der tildeles en given rolle
        /// </summary>
        public string UserList
        {
            get
            {
                // Throws if BrugerList is null or a login is null; logins are joined with ";", for
                // example "a;b".
                return Join(";", this.BrugerList.Select(b => b.Login));
            }
        }

        /// <summary>
        /// Statisk metode til at joine en liste med et sepator tegn
        /// </summary>
        /// <param name="separator"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public static string Join(string separator, IEnumerable<string> list)
        {
            // The separator is skipped while the builder is empty, so a leading empty string also
            // drops the separator that follows it.
            var sb = new StringBuilder();
            foreach (var s in list)
                sb.Append((sb.Length == 0 ? "" : separator) + s.ToString());
            return sb.ToString();
        }
    }
}
