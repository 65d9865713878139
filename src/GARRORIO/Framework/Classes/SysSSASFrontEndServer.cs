namespace GARRORIO.Framework.Classes
{
    /// <summary>
    /// En front end server for en SSAS-kube: front end-oplysningerne samt kuben og dens version.
    /// </summary>
    public class SysSSASFrontEndServer : SysFrontEndServer
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public SysSSASFrontEndServer() { }
        /// <summary>
        /// Property omkring kubens navn (CubeID)
        /// </summary>
        public string SSASCube
        {
            get;
            set;
        }
        /// <summary>
        /// Property omkring kubens version
        /// </summary>
        public string SSASCubeVersion
        {
            get;
            set;
        }
    }
}
