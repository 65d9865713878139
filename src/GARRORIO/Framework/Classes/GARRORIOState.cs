/*
 * Holds arbitrary objects under string keys in one Hashtable, passing every value through
 * Functions.GetObjectCopy both when it is stored and when it is read back.
 */
using System.Collections;
using System.Windows.Forms;
using GARRORIO.Common;

namespace GARRORIO.Framework.Classes
{
    /// <summary>
    /// Staterings object
    /// </summary>
    public class GARRORIOState
    {
        private Hashtable _state;

        public GARRORIOState()
        {
            this._state = new Hashtable();
        }

        public object this[string stateIdentifier]
        {
            get
            {
                // An absent key yields null from the Hashtable, and that null is still passed to
                // GetObjectCopy.
                return Functions.GetObjectCopy(_state[stateIdentifier]);
            }
            set
            {
                // Setting an existing key replaces its value; a null key makes Hashtable throw
                // ArgumentNullException.
                _state[stateIdentifier] = Functions.GetObjectCopy(value);
            }
        }
    }
}
