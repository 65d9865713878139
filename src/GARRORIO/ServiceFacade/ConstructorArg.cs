using System;

namespace GARRORIO.ServiceFacade
{
    /// <summary>
    /// Denne klasse indkapsler en modtaget parameter i en constructor.
    /// </summary>
    public class ConstructorArg
    {
        /// <summary>
        /// Constructor parameterens placering i parameterlisten.
        /// </summary>
        private int argIndex;

        /// <summary>
        /// Type id for den constructor parameter der skal sendes.
        /// </summary>
        private string argTypeId;

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public ConstructorArg()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="argIndex">Constructor parameterens placering i parameterlisten.</param>
        /// <param name="argTypeId">Type id for den constructor parameter der skal sendes.</param>
        public ConstructorArg(int argIndex, string argTypeId)
        {
            // No check is made that the index or type id is valid; a bad type id only fails later,
            // when the argument object is resolved.
            this.argIndex = argIndex;
            this.argTypeId = argTypeId;
        }

        #endregion

        #region properties
        /// <summary>
        /// Constructor parameterens placering i parameterlisten.
        /// </summary>
        public int ArgIndex
        {
            set{ argIndex = value;}
            get { return argIndex; }
        }

        /// <summary>
        /// Type id for den constructor parameter der skal sendes.
        /// </summary>
        public string ArgTypeId
        {
            set { argTypeId = value; }
            get { return argTypeId; }
        }
        #endregion
    }
}
