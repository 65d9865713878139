// Stand-in for the Active Directory object picker library (Tulpep.ActiveDirectoryObjectPicker),
// written for this project. No directory is searched: names are typed by the user.
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Tulpep.ActiveDirectoryObjectPicker
{
    /// <summary>
    /// Asks for user or group names. The user types them (one per line, "DOMAIN\name" or
    /// "name@domain.tld") and says whether they are users or groups; nothing is looked up.
    /// </summary>
    public class DirectoryObjectPickerDialog : IDisposable
    {
        private ObjectTypes _allowedObjectTypes = ObjectTypes.Users | ObjectTypes.Groups;
        private ObjectTypes _defaultObjectTypes = ObjectTypes.Users | ObjectTypes.Groups;
        private Locations _allowedLocations = Locations.All;
        private Locations _defaultLocations = Locations.JoinedDomain;
        private bool _multiSelect;
        private bool _showAdvancedView;
        private readonly Collection<string> _attributesToFetch = new Collection<string>();
        private DirectoryObject[] _selectedObjects = new DirectoryObject[0];

        /// <summary>
        /// The types the user may choose between.
        /// </summary>
        public ObjectTypes AllowedObjectTypes
        {
            get { return _allowedObjectTypes; }
            set { _allowedObjectTypes = value; }
        }

        /// <summary>
        /// The type chosen when the dialog opens; Users wins when both are given.
        /// </summary>
        public ObjectTypes DefaultObjectTypes
        {
            get { return _defaultObjectTypes; }
            set { _defaultObjectTypes = value; }
        }

        /// <summary>
        /// Kept only; no location is searched.
        /// </summary>
        public Locations AllowedLocations
        {
            get { return _allowedLocations; }
            set { _allowedLocations = value; }
        }

        /// <summary>
        /// Kept only; no location is searched.
        /// </summary>
        public Locations DefaultLocations
        {
            get { return _defaultLocations; }
            set { _defaultLocations = value; }
        }

        /// <summary>
        /// Whether more than one name may be given.
        /// </summary>
        public bool MultiSelect
        {
            get { return _multiSelect; }
            set { _multiSelect = value; }
        }

        /// <summary>
        /// Kept only; the form looks the same either way.
        /// </summary>
        public bool ShowAdvancedView
        {
            get { return _showAdvancedView; }
            set { _showAdvancedView = value; }
        }

        /// <summary>
        /// Attribute names; each DirectoryObject gets one (null) FetchedAttributes entry per name.
        /// </summary>
        public Collection<string> AttributesToFetch
        {
            get { return _attributesToFetch; }
        }

        /// <summary>
        /// The names from the last OK, in the order typed; empty before that or after a cancel.
        /// </summary>
        public DirectoryObject[] SelectedObjects
        {
            get { return _selectedObjects; }
        }

        public DialogResult ShowDialog()
        {
            _selectedObjects = new DirectoryObject[0];
            using (PickerForm form = new PickerForm(_allowedObjectTypes, _defaultObjectTypes, _multiSelect, _attributesToFetch.Count))
            {
                DialogResult result = form.ShowDialog();
                if (result == DialogResult.OK)
                    _selectedObjects = form.Picked;
                return result;
            }
        }

        /// <summary>
        /// Nothing to free: the form is disposed when ShowDialog returns.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
