/*
 * Holds one program package row together with its unpacking and status values, and builds a
 * one-line text of them for logging. Rows are loaded by SQLFactory<SysProgramPakke>, whose Read
 * method copies each column into the writable property of the same name. It only copies a value
 * when the column's runtime type fits a string, bool, int or DateTime property. A column that is
 * missing or DBNull leaves the property at its default, so null for strings, 0 for ints and
 * DateTime.MinValue for dates.
 */
using System;

using System.IO;

namespace GARRORIO.Framework.Classes {
    public class SysProgramPakke {
        public SysProgramPakke() {
        }

        /// <summary>
        /// An int property also takes a string column that int.TryParse accepts. So "12" gives 12,
        /// while "x" leaves the value unchanged.
        /// </summary>
        public int ProgramPakkeID {
            get;
            set;
        }

        public string PluginNavn {
            get;
            set;
        }

        public string ProgramPakkeNavn {
            get;
            set;
        }

        public string ProgramPakkeType {
            get;
            set;
        }

        public string ProgramPakkeVersion {
            get;
            set;
        }

        public string VersionsType {
            get;
            set;
        }

        public string OverordnetGARRORIOVersion {
            get;
            set;
        }

        public bool SenesteProduktionsVersion {
            get;
            set;
        }

        /// <summary>
        /// Only filled from a DateTime column. Otherwise it stays at DateTime.MinValue, and that
        /// value is what LogBeskrivelse then prints.
        /// </summary>
        public DateTime FrigivetDato {
            get;
            set;
        }

        public string ProgramPakkeVersionFilNavn {
            get;
            set;
        }

        public string ProgramPakkeMappe {
            get;
            set;
        }

        public string UdpakMappe {
            get;
            set;
        }

        public int UdpakPrioritet {
            get;
            set;
        }

        public int ExecuteOrder {
            get;
            set;
        }
        #region Log properties
        public int StatusHentet {
            get;
            set;
        }

        public int StatusUdpakket {
            get;
            set;
        }

        public bool ErNyPakke {
            get;
            set;
        }

        public DateTime DatoNyPakke {
            get;
            set;
        }

        public int StatusUdfoert {
            get;
            set;
        }

        public DateTime DatoUdfoert {
            get;
            set;
        }

        public string StatusBeskrivelse {
            get;
            set;
        }
        #endregion
        /// <summary>
        /// No database column type fits FileInfo, so Read loads it through
        /// SQLFactory&lt;FileInfo&gt;.Get(this). If the dictionary has no query for that type, it
        /// gets null.
        /// </summary>
        public FileInfo SQLConfigFile {
            get;
            set;
        }

        public string LogMessages {
            get;
            set;
        }

        /// <summary>
        /// Read-only, so Read never tries to fill it. Each string that is null or empty prints as
        /// "null", for example "PluginNavn=null; ", and a null SQLConfigFile prints the same way.
        /// The other values use ToString.
        /// </summary>
        public string LogBeskrivelse {
            get {
                return "PluginNavn=" + (string.IsNullOrEmpty(PluginNavn) ? "null" : PluginNavn) + "; ProgramPakkeNavn=" + (string.IsNullOrEmpty(ProgramPakkeNavn) ? "null" : ProgramPakkeNavn) + "; ProgramPakkeType=" + (string.IsNullOrEmpty(ProgramPakkeType) ? "null" : ProgramPakkeType) + "; ProgramPakkeVersion=" + (string.IsNullOrEmpty(ProgramPakkeVersion) ? "null" : ProgramPakkeVersion.ToString()) + "; VersionsType=" + (string.IsNullOrEmpty(VersionsType) ? "null" : VersionsType) + "; OverordnetGARRORIOVersion=" + (string.IsNullOrEmpty(OverordnetGARRORIOVersion) ? "null" : OverordnetGARRORIOVersion) + "; SenesteProdVersion=" + (SenesteProduktionsVersion.ToString()) + "; FrigivetDato=" + (FrigivetDato.ToString()) + "; ProgramPakkeVersionFilNavn=" + (string.IsNullOrEmpty(ProgramPakkeVersionFilNavn) ? "null" : ProgramPakkeVersionFilNavn) + "; ProgramPakkeMappe=" + (string.IsNullOrEmpty(ProgramPakkeMappe) ? "null" : ProgramPakkeMappe) + "; UdpakMappe=" + (string.IsNullOrEmpty(UdpakMappe) ? "null" : UdpakMappe) + "; UdpakPrioritet=" + (UdpakPrioritet.ToString()) + "; ExecuteOrder= " + ExecuteOrder.ToString() + "; SQLConfigFile=" + (SQLConfigFile == null || string.IsNullOrEmpty(SQLConfigFile.FullName) ? "null" : SQLConfigFile.FullName) + "; StatusHentet=" + ((StatusHentet.ToString())) + "; StatusUdpakket=" + ((StatusUdpakket.ToString())) + "; ErNyPakke=" + (ErNyPakke.ToString()) + "; DatoNyPakke=" + (DatoNyPakke.ToString()) + "; StatusUdfoert=" + ((StatusUdfoert.ToString())) + "; DatoUdfoert=" + (DatoUdfoert.ToString()) + "; StatusBeskrivelse=" + (string.IsNullOrEmpty(StatusBeskrivelse) ? "null" : StatusBeskrivelse) + "; ";
            }
        }
    }
}
