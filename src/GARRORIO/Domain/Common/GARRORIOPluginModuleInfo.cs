/*
 * Holds the descriptive data for one plug-in module as a serializable, mutable object. Its
 * identity and display names, file, class and namespace, supplier and version, role lists and
 * selection flags are all read and written through plain properties. The constructor overloads
 * each fill in more of these fields, and every field they leave out starts as null or false. Each
 * overload copies the supplied default roles into a separate working Roles list, so the two lists
 * start with equal contents but can change independently.
 */
using System;
using System.Collections;
using GARRORIO.Framework.Interface;

namespace GARRORIO.Domain.Common
{
    /// <summary>
    /// Describes a plug-in module: names, file, class, roles, supplier, version and whether it is
    /// chosen.
    /// </summary>
    [Serializable()]
    public class GARRORIOPluginModuleInfo : ILDVPluginModuleInfo, ILDVCommonInfo
    {
        private string _identityname;
        private string _displayname;
        private string _filename;
        /// <summary>
        /// The working role list. The Roles setter replaces it by reference, so assigning the
        /// DefaultRoles list makes both properties share one list.
        /// </summary>
        private IList _lstRoles;
        private bool _defaultChosen;
        private bool _alwaysChosen;
        /// <summary>
        /// No constructor sets this, so it stays null until the PluginFolderName setter is called.
        /// </summary>
        private string _pluginFolderName;

        private string _manufactor;
        private string _version;

        //Copies of default fields
        private IList _lstDefaultRoles;
        

        //SOA
        private bool _chosenInLastWizardRun;
        /// <summary>
        /// Like _namespace below, this is set by no constructor and stays null until its setter
        /// runs.
        /// </summary>
        private string _className;
        private string _namespace;


        /// <summary>
        /// identityname is kept, so IdentityName and ToString return the supplied name.
        /// displayname is left null.
        /// </summary>
        public GARRORIOPluginModuleInfo(string identityname, IList defaultRoles)
        {
            _identityname = identityname;

            _displayname = null;
            _filename = null;
            _defaultChosen = false;
            _alwaysChosen = false;

            // Supplier and version get placeholder text until an overload or a setter provides
            // real values.
            _manufactor = "Ukendt leverandør";
            _version = "Ukendt version";

            // Only the reference is stored, so later changes the caller makes to defaultRoles show
            // through DefaultRoles but not through Roles.
            _lstDefaultRoles = defaultRoles;
            _chosenInLastWizardRun = false;
            // Roles starts as a separate copy of the defaults, so changing Roles does not change
            // DefaultRoles. A null defaultRoles makes the ArrayList constructor throw.
            _lstRoles = new ArrayList(_lstDefaultRoles);        //Copy IList     
        }

        /// <summary>
        /// Adds a display name to the minimal overload. File name, plug-in folder, class and
        /// namespace stay null, and both chosen flags start false.
        /// </summary>
        public GARRORIOPluginModuleInfo(string displayname, string identityname, IList defaultRoles)
        {
            _displayname = displayname;
            _identityname = identityname;

            _filename = null;
            _defaultChosen = false;
            _alwaysChosen = false;

            _manufactor = "Ukendt leverandør";
            _version = "Ukendt version";

            _lstDefaultRoles = defaultRoles;
            _chosenInLastWizardRun = false;
            _lstRoles = new ArrayList(_lstDefaultRoles);        //Copy IList   
        }

        /// <summary>
        /// Same as the previous overload, plus the file name.
        /// </summary>
        public GARRORIOPluginModuleInfo(string displayname, string identityname, string fileName, IList defaultRoles)
        {
            _displayname = displayname;
            _identityname = identityname;
            _filename = fileName;

            _defaultChosen = false;
            _alwaysChosen = false;

            _manufactor = "Ukendt leverandør";
            _version = "Ukendt version";

            _lstDefaultRoles = defaultRoles;
            _chosenInLastWizardRun = false;
            _lstRoles = new ArrayList(_lstDefaultRoles);        //Copy IList   
        }

        /// <summary>
        /// Also takes both selection flags. Supplier and version still get the placeholder text.
        /// </summary>
        public GARRORIOPluginModuleInfo(string displayname, string identityname, string fileName, bool defaultChosen, bool alwaysChosen, IList defaultRoles)
        {
            _displayname = displayname;
            _identityname = identityname;
            _filename = fileName;

            _defaultChosen = defaultChosen;
            _alwaysChosen = alwaysChosen;

            _manufactor = "Ukendt leverandør";
            _version = "Ukendt version";

            _lstDefaultRoles = defaultRoles;
            _chosenInLastWizardRun = false;
            _lstRoles = new ArrayList(_lstDefaultRoles);        //Copy IList   
        }

        /// <summary>
        /// The only overload that takes supplier and version directly. Null arguments are stored as
        /// they are, with no fallback to the placeholder text.
        /// </summary>
        public GARRORIOPluginModuleInfo(string displayname, string identityname, string fileName, bool defaultChosen, bool alwaysChosen, IList defaultRoles, string manufactor, string version)
        {
            _displayname = displayname;
            _identityname = identityname;
            _filename = fileName;

            _defaultChosen = defaultChosen;
            _alwaysChosen = alwaysChosen;

            _manufactor = manufactor;
            _version = version;

            _lstDefaultRoles = defaultRoles;
            _chosenInLastWizardRun = false;
            _lstRoles = new ArrayList(_lstDefaultRoles);        //Copy IList   
        }

        #region TypeStart
        
        #region ILDVPluginModuleInfo Members

        /// <summary>
        /// Null when the object was built with the identity-name-only constructor. ToString does
        /// not use this value.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return _displayname;                               
            }
            set
            {
                _displayname = value;
            }
        }

        public string PluginFolderName
        {
            get
            {
                return _pluginFolderName;
            }
            set
            {
                _pluginFolderName = value;
            }
        }

        public string IdentityName
        {
            get
            {
                return _identityname;               
            }
            set
            {
                _identityname = value;
            }
        }

        public string Filename
        {
            get
            {
                return _filename;               
            }
            set
            {
                _filename = value;
            }
        }

        public string ClassName
        {
            get { return _className; }
            set { _className = value; }
        }

        public string Namespace
        {
            get { return _namespace; }
            set { _namespace = value; }
        }

        #region Roles

        /// <summary>
        /// The setter writes the defaults, not Roles.
        /// </summary>
        public IList DefaultRoles
        {
            // Roles keeps the copy taken at construction, so the object does not copy this list
            // again when the getter or setter is used.
            get
            {
                return _lstDefaultRoles;
            }
            set
            {
                _lstDefaultRoles = value;
            }
        }

        /// <summary>
        /// The getter returns the live list, so adding or removing items through it changes this
        /// object's roles directly.
        /// </summary>
        public IList Roles
        {
            get
            {
                return _lstRoles;
            }
            set
            {
                _lstRoles = value;
            }
        }

        #endregion Roles

        #region Manufactor

        public string Manufactor
        {
            get
            {
                return _manufactor;
            }
            set
            {
                _manufactor = value;
            }
        }

        #endregion Manufactor

        #region Version

        public string Version
        {
            get
            {
                return _version;
            }
            set
            {
                _version = value;
            }
        }

        #endregion Version

        #endregion

        /// <summary>
        /// The identity name is the display text wherever this object is shown as a string, for
        /// example in a list.
        /// </summary>
        public override string ToString()
        {
            // Returns null when the identity name was null at construction or was later set to
            // null.
            return IdentityName;
        }

        /// <summary>
        /// This flag and AlwaysChosen are independent fields. Setting one here never changes the
        /// other.
        /// </summary>
        public bool DefaultChosen
        {
            get
            {
                return _defaultChosen;
            }
            set
            {
                _defaultChosen = value;
            }
        }

        public bool AlwaysChosen
        {
            get
            {
                return _alwaysChosen;
            }
            set
            {
                _alwaysChosen = value;
            }
        }

        /// <summary>
        /// Every constructor starts this at false, so only this setter can make it true.
        /// </summary>
        public bool ChosenInLastWizardRun
        {
            get { return _chosenInLastWizardRun; }
            set { _chosenInLastWizardRun = value; }
        }

        #endregion

    }
}
