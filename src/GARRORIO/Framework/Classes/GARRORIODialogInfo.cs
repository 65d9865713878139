using System;

namespace GARRORIO.Framework.Classes
{
    /// <summary>
    /// Used to send data about a dialog
    /// </summary>
    [Serializable]
    public class GARRORIODialogInfo
    {
        /// <summary>
        /// The dialog's title
        /// </summary>
        private string _title;

        /// <summary>
        /// default constructor
        /// </summary>
        public GARRORIODialogInfo()
        {
        }

        public GARRORIODialogInfo(string title)
        {
            // Stored as given; null is allowed and Title then returns null, while the default
            // constructor also leaves the title null.
            this._title = title;
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
    }
}
