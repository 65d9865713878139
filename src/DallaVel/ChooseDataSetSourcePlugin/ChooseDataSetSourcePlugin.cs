/*
 * Abstract plugin base with no members of its own; interface members come from CALDALIA_Plugin.
 */
using System.Windows.Forms;
using GARRORIO.Framework.Classes;
using GARRORIO.Framework.Interface;

namespace DallaVel.ChooseDataSetSourcePlugin
{
    public abstract class ChooseDataSetSourcePlugin : CALDALIA_Plugin, ILDVStatePlugin, ILDVPlugin
    {
        /// <summary>
        /// Forwards both arguments unchanged to the base constructor.
        /// </summary>
        public ChooseDataSetSourcePlugin(GARRORIOPluginInfo thisPluginInfo, GARRORIOState state) : base(thisPluginInfo, state)
        {
        }
    }
}
