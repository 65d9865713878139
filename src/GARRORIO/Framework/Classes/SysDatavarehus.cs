using System;

namespace GARRORIO.Framework.Classes
{
    public class SysDatavarehus{
        /// <summary>
        /// Constructor
        /// </summary>
        public SysDatavarehus() { }
        /// <summary>
        /// Property omkring datavarehusets Id
        /// </summary>
        public int DatavarehusID
        {
            // Read accepts either an int column or a numeric string column here.
            get;
            set;
        }
        /// <summary>
        /// Property omkring datavarehusets Navn
        /// </summary>
        public string DatavarehusNavn
        {
            get;
            set;
        }
        /// <summary>
        /// Property omkring datavarehusets TypeBeskrivelse
        /// </summary>
        public string DatavarehusTypeBeskrivelse
        {
            get;
            set;
        }
        /// <summary>
        /// Property omkring datavarehusets Type Id
        /// </summary>
        public int DatavarehusTypeID
        {
            get;
            set;
        }
        /// <summary>
        /// Property omkring datavarehusets Type Navn
        /// </summary>
        public string DatavarehusTypeNavn
        {
            // GetDatamartList keeps only rows where this is exactly "Datamart", compared
            // case-sensitively.
            get;
            set;
        }
        /// <summary>
        /// Property omkring hvorvidt der er en valgt database
        /// </summary>
        public bool ErAktuelleDB
        {
            // Set only from a bit column; other column types leave it false.
            get;
            set;
        }   
    }
}
