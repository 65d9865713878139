// Stand-in for the Active Directory object picker library (Tulpep.ActiveDirectoryObjectPicker),
// written for this project. No directory is searched: names are typed by the user.

namespace Tulpep.ActiveDirectoryObjectPicker
{
    /// <summary>
    /// Turns a user principal name into the down-level logon name, from the text alone.
    /// </summary>
    public static class NameTranslator
    {
        /// <summary>
        /// "user@domain.tld" gives "DOMAIN\user" (the first part of the domain, upper case). A name
        /// that already has a backslash, has no "@", or has nothing on either side of it is
        /// returned as it is.
        /// </summary>
        public static string TranslateUpnToDownLevel(string upn)
        {
            if (upn == null || upn.IndexOf('\\') >= 0)
                return upn;
            int at = upn.LastIndexOf('@');
            if (at <= 0 || at == upn.Length - 1)
                return upn;
            string user = upn.Substring(0, at);
            string domain = upn.Substring(at + 1);
            int dot = domain.IndexOf('.');
            if (dot == 0)
                return upn;
            if (dot > 0)
                domain = domain.Substring(0, dot);
            return domain.ToUpperInvariant() + "\\" + user;
        }
    }
}
