using System;

using GARRORIO.Framework.Classes;

namespace GARRORIO.Framework.Classes
{
    /// <summary>
    /// Used by plug-in controls to return error messages and run results to the host.
    /// </summary>
    [Serializable]
    public class GARRORIOPluginPostProcessResult : GARRORIORunResult
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public GARRORIOPluginPostProcessResult(): base()
        {
        }
    }
}
