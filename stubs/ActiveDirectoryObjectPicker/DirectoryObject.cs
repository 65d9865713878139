// Stand-in for the Active Directory object picker library (Tulpep.ActiveDirectoryObjectPicker),
// written for this project. No directory is searched: names are typed by the user.

namespace Tulpep.ActiveDirectoryObjectPicker
{
    /// <summary>
    /// One name the user typed in the picker dialog.
    /// </summary>
    public class DirectoryObject
    {
        private readonly string _name;
        private readonly string _schemaClassName;
        private readonly string _upn;
        private readonly object[] _fetchedAttributes;

        internal DirectoryObject(string name, string schemaClassName, string upn, object[] fetchedAttributes)
        {
            _name = name;
            _schemaClassName = schemaClassName;
            _upn = upn;
            _fetchedAttributes = fetchedAttributes;
        }

        /// <summary>
        /// The account name without its domain, e.g. "user" for "DOMAIN\user".
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// "user" or "group", as chosen in the dialog.
        /// </summary>
        public string SchemaClassName
        {
            get { return _schemaClassName; }
        }

        /// <summary>
        /// "user@domain.tld" as typed; "DOMAIN\user" gives "user@DOMAIN".
        /// </summary>
        public string Upn
        {
            get { return _upn; }
        }

        /// <summary>
        /// One entry per name in AttributesToFetch, in that order; all null, as nothing is looked up.
        /// </summary>
        public object[] FetchedAttributes
        {
            get { return _fetchedAttributes; }
        }
    }
}
