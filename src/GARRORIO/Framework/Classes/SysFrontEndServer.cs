namespace GARRORIO.Framework.Classes
{
    public  class SysFrontEndServer
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SysFrontEndServer() { }
        /// <summary>
        /// Property omkring FrontEndServernavnet
        /// </summary>
        public string FrontEndServer
        {
            // All four properties are strings and are filled only from string columns of the same
            // name.
            get;
            set;
        }
        /// <summary>
        /// Property omkring hvilken FrontEnd der tilhøre en given front end server
        /// </summary>
        public string FrontEnd
        {
            get;
            set;
        }
        /// <summary>
        /// Property omkring hvilket Pluginpakkenavn der tilhøre en given front end server
        /// </summary>
        public string FrontEndPakke
        {
            get;
            set;
        }
        /// <summary>
        /// Property omkring hvilket Pluginpakke version der tilhøre en given front end server
        /// </summary>
        public string FrontEndPakkeVersion
        {
            get;
            set;
        }
    }
}
