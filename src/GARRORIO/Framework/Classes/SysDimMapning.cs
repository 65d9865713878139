namespace GARRORIO.Framework.Classes
{
    public  class SysDimMapning
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SysDimMapning() { }
        /// <summary>
        /// Property omkring DimMapning Pluginnavn
        /// </summary>
        public string PluginNavn
        {
            get;
            set;
        }
        /// <summary>
        /// Property omkring DimMapning Servernavn
        /// </summary>
        public string ServerNavn
        {
            get;
            set;
        }
        /// <summary>
        /// Property omkring DimMapning Datasaetnavn
        /// </summary>
        public string DatasaetNavn
        {
            get;
            set;
        }
        /// <summary>
        /// Property omkring DimMapning Databasenavn
        /// </summary>
        public string DatabaseNavn
        {
            get;
            set;
        }
        /// <summary>
        /// Property omkring DimMapning Nytdimensionsnavn
        /// </summary>
        public string NytDimensionsNavn
        {
            // An empty or null name causes the mapping to be skipped by GetDimensionsGenericLegal.
            get;
            set;
        }
        /// <summary>
        /// Property omkring DimMapning Originaldimensionsnavn
        /// </summary>
        public string OriginalDimensionsNavn
        {
            get;
            set;
        }
        /// <summary>
        /// Property omkring DimMapning Er parentchild
        /// </summary>
        public int ErParentChild
        {
            // Used as a count: GetDimensionsGenericLegal adds the values for a dimension together
            // across mappings.
            get;
            set;
        }
        /// <summary>
        /// Property omkring DimMapning Er parentchild (boolsk værdi)
        /// </summary>
        public bool ErParentChildBool
        {
            get
            {
                // Any positive value counts as parent-child, so a summed total above 1 is still
                // true.
                return ErParentChild > 0;
            }
        }
    }
}
