using System.Collections.Generic;

namespace GARRORIO.Framework.Classes {
    /// <summary>
    /// En beskrivelse af en instantiering af en cube
    /// </summary>
    public class SysCube {
        /// <summary>
        /// Constructor
        /// </summary>
        public SysCube() {
        }

        /// <summary>
        /// Property omkring cubets navn
        /// </summary>
        public string CubeNavn {
            // Set by SQLFactory.Read only when the result column of the same name holds a string;
            // a DBNull value leaves it null.
            get;
            set;
        }

        /// <summary>
        /// Property omkring cubets beskrivelse
        /// </summary>
        public string Beskrivelse {
            get;
            set;
        }
        /// <summary>
        /// Property omkring cubets perspektiver
        /// </summary>
        public string Perspectives {
            get;
            set;
        }

        /// <summary>
        /// Property omkring cubets dimensioner
        /// </summary>
        public string Dimensions {
            get;
            set;
        }

        /// <summary>
        /// Property omkring cubets version
        /// </summary>
        public string Version {
            get;
            set;
        }

        /// <summary>
        /// En public variabel til at holde reference til parent objektet
        /// </summary>
        public object Parent;

        /// <summary>
        /// Property omkring hvorvidt cubet er tilvalgt
        /// </summary>
        public bool ErTilvalgt {
            // Read copies this only from a bit column; an int column of 0 or 1 is skipped and the
            // value stays false.
            get;
            set;
        }

        /// <summary>
        /// Filled by SQLFactory.Read, which fills every public generic field through a GetList
        /// query keyed by the SysCube path, so a matching query must exist in the dictionary.
        /// </summary>
        public List<SysMeasure> MeasureList;
    }

    /// <summary>
    /// En beskrivelse af et measure i en instantiering af en cube
    /// </summary>
    public class SysMeasure {
        /// <summary>
        /// Constructor
        /// </summary>
        public SysMeasure() {
        }
        /// <summary>
        /// Property omkring measurens measure navn
        /// </summary>
        public string MeasureNavn {
            get;
            set;
        }

        /// <summary>
        /// Property omkring measurens Id
        /// </summary>
        public string ID {
            get;
            set;
        }
        /// <summary>
        /// Property omkring measurens dsv id
        /// </summary>
        public string DSVID {
            get;
            set;
        }

        /// <summary>
        /// Property omkring measurens drillthrough
        /// </summary>
        public string Drillthrough {
            get;
            set;
        }

        /// <summary>
        /// Property omkring measurens factless status
        /// </summary>
        public bool Factless {
            // Only a bool column value is copied here, so a numeric factless flag leaves this
            // false.
            get;
            set;
        }
        /// <summary>
        /// En public variabel til at holde reference til parent objektet
        /// </summary>
        public object Parent;
    }
}
