namespace GARRORIO.Framework.Classes
{
    public class SysInfo{
        /// <summary>
        /// Constructor
        /// </summary>
        public SysInfo() { }
        /// <summary>
        /// Property omkring Info navn
        /// </summary>
        public string FieldName
        {
            // Used as the key by SQLHelper.GetDictionary, so names must be unique and must not be
            // null.
            get;
            set;
        }
        /// <summary>
        /// Property omkring Info værdi
        /// </summary>
        public string FieldValue
        {
            get;
            set;
        }
    }
}
