using System.Collections.Generic;

namespace GARRORIO.Framework.Classes {
    public class SysPlugin {
        /// <summary>
        /// Constructor
        /// </summary>
        public SysPlugin() {
        }

        /// <summary>
        /// Property omkring pluginets Id
        /// </summary>
        public int PluginID {
            get;
            set;
        }

        /// <summary>
        /// Property omkring pluginets teknisk navn
        /// </summary>
        public string PluginNavn {
            get;
            set;
        }

        /// <summary>
        /// Property omkring pluginets visningsnavn
        /// </summary>
        public string VisningsNavn {
            get;
            set;
        }

        /// <summary>
        /// Property omkring pluginets version
        /// </summary>
        public string Version {
            get;
            set;
        }

        /// <summary>
        /// Property omkring pluginets udgiver
        /// </summary>
        public string UdgiverNavn {
            get;
            set;
        }
        /// <summary>
        /// Liste med Modul objekter
        /// </summary>
        public List<SysModul> ModulList;
    }
}
